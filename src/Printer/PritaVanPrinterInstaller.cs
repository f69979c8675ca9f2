/*
 * Installs or removes the printer in steps: the monitor, the port, the driver and the printer,
 * then the GhostScript registry entries and response file. Removal runs these steps largely in
 * reverse. The constructor maps options.stDriver to a driver file set and builds the
 * PritaVanPrinter that performs each step. Every step is logged and, when not silent, shown on the
 * progress bar and label passed to SetUIObjects. Install records the result for each part in the
 * public flags.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace PritaVan.Printer
{
	/// <summary>
	/// 1. Install the Monitor first.
	/// 2. Install the Port for the new Monitor.  
	/// 3. Install the printer driver.  
	/// 4. Install the printer using the driver just installed.
	/// </summary>

	public class PritaVanPrinterInstaller
	{
		public PritaVanPrinter prn;
		public bool fMonitorInstalled;
		public bool fPortInstalled;
		public bool fDriverInstalled;
		public bool fPrinterInstalled;
		public String stOutFilePath = "";
		public bool fSilentMode = true;

		protected String stBaseInstallPath = "";
		protected PritaVanPrinterOptions options;
		protected ILog Log;
		protected PrinterDriver driver;
		protected IntPtr hWnd;

		// GUI Objects
		protected Cursor cursor;
		protected ProgressBar pbar;
		protected Label status;


		public PritaVanPrinterInstaller(IntPtr myhWnd, PritaVanPrinterOptions myOptions, ILog myEventLog)
		{
			hWnd = myhWnd;
			options = myOptions;
			Log = myEventLog;
			fSilentMode = options.fSilent;
			stBaseInstallPath = options.stBasePath;
			// A base path of "C:\\App\\" and an out file of "a.ps" give "C:\\App\\out\\a.ps", so
			// the base path needs a trailing separator.
			stOutFilePath = stBaseInstallPath + "out\\" + options.stOutFile;

			switch (options.stDriver)
			{
				case "HP8550":
					driver = new Driver_HP8550();
					break;
				case "PSCRIPT":
					driver = new Driver_PScript5();
					break;
            case "PSCRIPT_64":
               driver = new Driver_PScript5_64();
               break;
			}

			prn = new PritaVanPrinter(options.stPrinterName, stBaseInstallPath, driver, Log);
		}

		/// <summary>
		/// Must be called before any non-silent Install or Uninstall, because the step methods use
		/// pbar and status; each step moves the bar one unit out of seven.
		/// </summary>
		public void SetUIObjects(Cursor myCursor, ProgressBar mypbar, Label myLabel)
		{
			cursor = myCursor;
			pbar = mypbar;
			pbar.Step = 1;
			pbar.Minimum = 0;
			pbar.Maximum = 7;

			
			status = myLabel;
			// This forces silent mode, so a caller that wants visible progress sets fSilentMode to
			// false afterwards.
			fSilentMode = true;
		}

		/// <summary>
		/// Always logs the step. On screen it advances the bar one step, repaints the bar and its
		/// parent so the change shows while the UI thread is busy, then sleeps for nDelay
		/// milliseconds.
		/// </summary>
		public void IncrementStep(String stStatus, int nDelay)
		{
			Log.LogEvent(stStatus);
			
			if (!fSilentMode)
			{
				status.Text = stStatus;
				pbar.PerformStep();
				pbar.Update();
				pbar.Parent.Update();
				System.Threading.Thread.Sleep(nDelay);
			}
		}

		public void DecrementStep(String stStatus, int nDelay)
		{
			Log.LogEvent(stStatus);
			
			if (!fSilentMode)
			{
				status.Text = stStatus;
				pbar.Value -= pbar.Step;
				pbar.Update();
				pbar.Parent.Update();
				System.Threading.Thread.Sleep(nDelay);
			}
		}




		public bool Install()
		{
			bool fSuccess = false;
			Log.LogEvent("=======================");
			Log.LogEvent("Install Begin");
			if (!fSilentMode)
			{
				pbar.Value = 0;
				cursor = Cursors.WaitCursor;
			}
			try
			{
				IncrementStep("Installing Printer Monitor", 1000);
				fMonitorInstalled = prn.AddPrinterMonitorX();
				IncrementStep("Installing Printer Port", 1000);
				fPortInstalled = prn.AddPortX();
				// Ports 0 and 1 are registered only if the port was added. If either fails,
				// Install returns false at once, before the driver and printer steps and the
				// closing log lines.
				if (fPortInstalled)
				{
					fSuccess = prn.RegPort(0);
					if (!fSuccess)
					{
						// Exit if Reg Port 0 fails to install properly
						return fSuccess; 
					}

					fSuccess = prn.RegPort(1);
					if (!fSuccess)
					{
						// Exit if Reg Port 1 fails to install properly
						return fSuccess; 
					}
				}

				IncrementStep("Installing Driver Files", 1000);
				prn.CopyPrintDriverFiles2SystemEx();

				IncrementStep("Installing Driver", 1000);
				// A failed driver registration only logs the system error; the printer is still
				// added.
				fDriverInstalled = prn.DriverManager.AddPrinterDriverEx();
				if (!fDriverInstalled)
					prn.LogLastSystemError();

				IncrementStep("Adding Printer", 0);
				fPrinterInstalled = prn.AddPrinterX(options.fShared);

				IncrementStep("Updating GhostScript Registry", 2000);
				prn.RegGhostScript();

				IncrementStep("Creating GhostScript RSP File", 2000);
				prn.CreateGhostScriptRSPFile(options.stPaperSize, this.stOutFilePath);

				IncrementStep("Installation Complete", 0);

				// if it gets this far return true
				fSuccess = true;

				// The options are saved whenever every step returned without throwing, whatever
				// the flags hold.
				if (fSuccess) options.WriteRegistry(); // Only write registry if successful
			}

			catch (Exception e)
			{
				// Any exception ends the sequence and makes Install return false; steps already
				// done stay in place.
				IncrementStep("Installation NOT Complete " + e.Message, 0);
				fSuccess = false;
			}

			if (!fSilentMode)
				cursor = Cursors.Default;

			Log.LogEvent("Install End");
			Log.LogEvent("=======================");


			return fSuccess;
		}

		public bool Uninstall()
		{
			bool fSuccess = false;
			Log.LogEvent("=======================");
			Log.LogEvent("Uninstall Begin");
			if (!fSilentMode)
			{
				pbar.Value = pbar.Maximum;
				cursor = Cursors.WaitCursor;
			}
			try
			{
				IncrementStep("Deleting GhostScript RSP File", 0);
				prn.DeleteGhostScriptRSPFile();

				IncrementStep("Unregistering GhostScript", 2000);
				prn.UnregGhostScript();

				IncrementStep("Deleting Printer", 0);
				// The ports are removed in the opposite order to Install, 1 then 0, before the
				// printer is deleted.
				prn.UnregPort(1);
				prn.UnregPort(0);
				prn.DeletePrinterX();

				IncrementStep("Deleting Driver", 0);
				prn.DriverManager.DeletePrinterDriverX();

				IncrementStep("Deleting Printer Port", 0);
				prn.DeletePortX(hWnd);

				IncrementStep("Deleting Printer Monitor", 0);
				prn.DeleteMonitorX();

				if (!fSilentMode)
					cursor = Cursors.Default;

				// Finally remove the registry entries
				options.RemoveRegistry();
				fSuccess = true;
			}

			catch
			{
				// An exception skips the remaining removals and the registry cleanup, and
				// Uninstall returns false.
				IncrementStep("Uninstall NOT Complete", 0);
			}

			Log.LogEvent("Uninstall End");
			Log.LogEvent("=======================");
			return fSuccess;
		}
	}
}
