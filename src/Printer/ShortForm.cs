/*
 * Reads options from the process command line and gives the installer this window's handle,
 * cursor, progress bar, status label and itself as its log. On first show it runs the install or
 * uninstall on the UI thread, then closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PritaVan.Printer
{
	/// <summary>
	/// ShortForm - the installer window: runs the install (or the uninstall) once shown, then closes.
	/// </summary>
	public class ShortForm : Form, ILog
	{
		PritaVanPrinterInstaller digitizer;
		PritaVanPrinterOptions options;
		PictureBox picture;
		Label status;
		ProgressBar pbar;
		/// <summary>
		/// Numbers Trace.txt lines from 1 for this window's lifetime.
		/// </summary>
		int nLine = 0;

		public ShortForm()
		{
			InitializeComponent();

			options = new PritaVanPrinterOptions(Environment.GetCommandLineArgs());
			digitizer = new PritaVanPrinterInstaller(Handle, options, this);
			digitizer.SetUIObjects(Cursor, pbar, status);
			digitizer.fSilentMode = options.fSilent;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Application.DoEvents(); // paint the window before the steps hold the thread

			if (options.fInstall)
				digitizer.Install();
			else
				digitizer.Uninstall();

			// Reached only after the step returns, since it runs synchronously.
			Close();
		}

		public void LogEvent(String stEvent)
		{
			nLine++;
			File.AppendAllText(options.stBasePath + "Trace.txt", nLine.ToString() + ": " + stEvent + "\r\n");
		}

		private void InitializeComponent()
		{
			picture = new PictureBox();
			status = new Label();
			pbar = new ProgressBar();

			picture.Image = VelvoNix.Properties.Resources.PritaVanDigitizer;
			picture.SizeMode = PictureBoxSizeMode.Zoom;
			picture.SetBounds(12, 12, 360, 120);

			status.SetBounds(12, 144, 360, 20);
			status.TextChanged += delegate { status.Refresh(); };
			pbar.SetBounds(12, 172, 360, 20);

			Controls.AddRange(new Control[] { picture, status, pbar });
			ClientSize = new Size(384, 204);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Icon = VelvoNix.Properties.Resources.DAPDFDigitizer;
			Text = "Digital PritaVan PDF Digitizer";
		}
	}
}
