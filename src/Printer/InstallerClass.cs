/*
 * Runs the printer setup from Windows Installer. The constructor forces silent mode and the
 * PSCRIPT_64 driver, and Install, Rollback and Uninstall each run the base step before handing off
 * to PritaVanPrinterInstaller. The class also serves as that installer's log.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;

using System.Collections;
using System.IO;


namespace PritaVan.Printer
{
	/// <summary>
	/// RunInstaller(true) lets installer tools find and run this class.
	/// </summary>
	[RunInstaller(true)]
	public class InstallerClass : System.Configuration.Install.Installer, ILog
	{
		PritaVanPrinterInstaller digitizer;
		PritaVanPrinterOptions options;
		IntPtr hWnd;
		int nLine = 0;
      private System.ComponentModel.IContainer components;

		public InstallerClass() : base()
		{
			hWnd = IntPtr.Zero;
			InitializeComponent();

			// Options start from the process command line, then silent mode and the driver key are
			// overridden so PritaVanPrinterInstaller's switch picks Driver_PScript5_64.
			options = new PritaVanPrinterOptions(Environment.GetCommandLineArgs());
			options.fSilent = true;
			options.stDriver = "PSCRIPT_64";
			digitizer = new PritaVanPrinterInstaller(hWnd, options, this);
			digitizer.fSilentMode = true;
		}

		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);
			digitizer.Install();
		}

		public override void Rollback(IDictionary savedState)
		{
			// Rollback runs the same full removal as Uninstall.
			base.Rollback(savedState);
			digitizer.Uninstall();
		}

		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);
			digitizer.Uninstall();
		}

		public void LogEvent(String stEvent)
		{
			// Events are numbered per instance, so the first line written reads "1: ...".
			nLine++;

			stEvent = nLine.ToString() + ": " + stEvent + "\r\n";


			FileStream OutputFileStream = File.Open("c:\\DADigitizer\\Trace.txt", 
				   FileMode.OpenOrCreate, 
				   FileAccess.Write);

			// Seeking to the end makes the write an append; OpenOrCreate alone starts at offset 0
			// and would overwrite earlier lines.
			OutputFileStream.Seek(0, SeekOrigin.End);
			StreamWriter OutputStream = new StreamWriter(OutputFileStream);
			OutputStream.WriteLine(stEvent);
			OutputStream.Flush();
			OutputFileStream.Close();
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
         components = new System.ComponentModel.Container();
		}
		#endregion
      protected override void Dispose( bool disposing )
      {
         if( disposing && components != null )
         {
            components.Dispose();
         }
         base.Dispose( disposing );
      }
	}
}
