/*
 * Installs and removes a virtual PDF printer on Windows. The pieces are a port monitor DLL, a
 * port, printer driver files and the driver, the printer itself, registry values for the port and
 * for Ghostscript, and a Ghostscript response file. The constructor builds every name, path and
 * registry key from the install path and the driver's 64-bit flag. It then asks the spooler for
 * its driver directory and creates a PrinterDriverManager, and every other method reads these
 * fields. Most methods report success as a bool and log through Log instead of throwing. The
 * monitor must be registered before AddPortX can open it, and AddPrinterX refers to the port and
 * driver by name.
 */
using System;
using System.IO;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using PritaVan.Registry;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security.Cryptography;


namespace PritaVan.Printer
{
	public class PritaVanPrinter
	{
		/// <summary>
		/// Winspool printer attribute bits; AddPrinterX puts LOCAL, or LOCAL plus SHARED, into
		/// PRINTER_INFO_2A.Attributes.
		/// </summary>
		const int PRINTER_ATTRIBUTE_QUEUED = 0x00000001;
		const int PRINTER_ATTRIBUTE_DIRECT = 0x00000002;
		const int PRINTER_ATTRIBUTE_DEFAULT = 0x00000004;
		const int PRINTER_ATTRIBUTE_SHARED = 0x00000008;
		const int PRINTER_ATTRIBUTE_NETWORK = 0x00000010;
		const int PRINTER_ATTRIBUTE_HIDDEN = 0x00000020;
		const int PRINTER_ATTRIBUTE_LOCAL = 0x00000040;
		/// <summary>
		/// Receives every progress and error message; the constructor already calls it, so it must
		/// be set before construction.
		/// </summary>
		public ILog Log;

		#region Module Level Variables

		/// <summary>
		/// Joined directly with folder names such as "gs\" and "Redirector\", so it is expected to
		/// end with a backslash.
		/// </summary>
		public string	stBaseInstallPath = "";
		/// <summary>
		/// Spooler environment string chosen from Driver.f64bit; passed to
		/// GetPrinterDriverDirectory, AddMonitor, DeleteMonitorA and the driver info.
		/// </summary>
		public string	stEnvironment = "";

		/// <summary>
		/// Always ends with a backslash; the monitor DLL and the uninstall program are copied here.
		/// </summary>
		protected string	stSystemDirectory = "";
		protected string	stPrinterName = "";
		protected string	stLastError = "";
		protected string	stPrintProcessor = "";
		public string stRSPOutPathAndFile = "";

		protected string	stDriverName = "";
		protected string	stDriverSourcePath = "";
		protected string	stDriverDirectory = "";
		protected string	stMonitorName = "";
		protected string	stMonitorDesc = "";
		protected string	stMonitorDllNT = "";
		protected string	stMonitorPath = "";
		protected string	stMonitorDisplayNameKey = "";
		protected string	stMonitorTitle = "";
		protected string	stMonitorHelp = "";

		protected string	stPortName = "";
		/// <summary>
		/// Registry paths ending in "\Ports\"; RegPort and UnregPort append stPortName to pick one
		/// port's key.
		/// </summary>
		protected string	stPortKey0 = "";
		protected string	stPortKey1 = "";

		protected string stGhostInstallPath = "";
		protected string stGhostScriptVer = "";
		protected string stGhostScriptVerPath = "";

		/// <summary>
		/// Key1 is the Ghostscript base key and Key2 the per-version key below it; UnregGhostScript
		/// removes them in that nesting order.
		/// </summary>
		protected string stGhostScriptBaseKey = "";
		protected string stGhostScriptKey1 = "";
		protected string stGhostScriptKey2 = "";

		protected string stGsDllKey		= "";
		protected string stGsDllKeyValue = "";

		protected string stGsLibKey = "";
		protected string stGsLibKeyValue = "";

		protected string stRSPFile = "";
		protected string stCommand = "";
		protected string stArgs = "";
		/// <summary>
		/// Set to true by RegPort only when writing the port values throws, not when the port key
		/// cannot be obtained.
		/// </summary>
		public bool fUnauthorized = false;
		protected PrinterDriver Driver;
		public PrinterDriverManager DriverManager;

		#endregion

		#region Structures

		/// <summary>
		/// Layout must match one level-1 record as EnumMonitorsA writes it; AddPrinterMonitorX
		/// reads the records by index times the size of this struct.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct MONITOR_INFO_1A
		{
			[MarshalAs(UnmanagedType.LPStr)] public string pName; //Printer Monitor Name
		} // MONITOR_INFO_1;

		/// <summary>
		/// Passed to AddMonitor at level 2; all three strings are marshalled as ANSI pointers.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct MONITOR_INFO_2A
		{
			[MarshalAs(UnmanagedType.LPStr)] public string pName; //Printer Monitor Name
			[MarshalAs(UnmanagedType.LPStr)] public string pEnvironment; //Environment(Windows x86, etc);
			[MarshalAs(UnmanagedType.LPStr)] public string pDLLName; //Printer Monitor DLL Name
		} // MONITOR_INFO_2;

		// Printer Information Level 2
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct PRINTER_INFO_2A
		{
			[MarshalAs(UnmanagedType.LPStr)] public string pServerName;  // NULL indicates the local computer
			[MarshalAs(UnmanagedType.LPStr)] public string pPrinterName;  // Name for the new Printer
			[MarshalAs(UnmanagedType.LPStr)] public string pShareName;
			[MarshalAs(UnmanagedType.LPStr)] public string pPortName;  // Name of the existing local printer port to use
			[MarshalAs(UnmanagedType.LPStr)] public string pDriverName;  // Driver Name
			[MarshalAs(UnmanagedType.LPStr)] public string pComment;
			[MarshalAs(UnmanagedType.LPStr)] public string pLocation;
			[MarshalAs(UnmanagedType.LPStr)] public string pDevMode;  // DEVMODE used to initialize the Printer, if NULL use defaults
			[MarshalAs(UnmanagedType.LPStr)] public string pSepFile;
			[MarshalAs(UnmanagedType.LPStr)] public string pPrintProcessor;
			[MarshalAs(UnmanagedType.LPStr)] public string pDatatype;
			[MarshalAs(UnmanagedType.LPStr)] public string pParameters;
			[MarshalAs(UnmanagedType.LPStr)] public string pSecurityDescriptor; // Valid if EXT_SECURITY_INFO2 Defined
			/// <summary>
			/// Holds the PRINTER_ATTRIBUTE_* bits set by AddPrinterX.
			/// </summary>
			public uint   Attributes;
			public uint   Priority;
			public uint   DefaultPriority;
			public uint   StartTime;
			public uint   UntilTime;
			public uint   Status;
			public uint cJobs;
			public uint AveragePPM;
		} // PRINTER_INFO_2;

		// Winspool.h
		[Flags]
		public enum PrinterAccess : int
		{
			ServerAdmin         = 0x00000001,
			ServerEnum          = 0x00000002,
			PrinterAdmin = 0x00000004,
			PrinterUse = 0x00000008,
			JobAdmin = 0x00000010,
			JobRead = 0x00000020,
			/// <summary>
			/// Combined with PrinterAdmin and PrinterUse below, which gives PrinterAllAccess =
			/// 0x000F000C.
			/// </summary>
			StandardRightsRequired = 0x000F0000,
			// Combines all the rights above plus STANDARD_RIGHTS_REQUIRED
			PrinterAllAccess = (StandardRightsRequired | PrinterAdmin | PrinterUse)
		}

		// Printer Defaults, passed to OpenPrinter Function
		public struct PrinterDefaults
		{
			[MarshalAs(UnmanagedType.LPStr)] public string pDataType;
			[MarshalAs(UnmanagedType.LPStr)] public string pDevMode;
			/// <summary>
			/// The only member callers set here: ServerAdmin for the XcvMonitor handle,
			/// PrinterAllAccess to open or delete the printer.
			/// </summary>
			public PrinterAccess DesiredAccess;
		}

		#endregion

		#region API

		/// <summary>
		/// Used only while copying the monitor DLL; the value written to pOldValue must be handed
		/// back unchanged to the revert call.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint="Wow64DisableWow64FsRedirection", SetLastError = true)]
		public static extern bool Wow64DisableWow64FsRedirection(ref IntPtr pOldValue);

		[DllImport("kernel32.dll", EntryPoint="Wow64RevertWow64FsRedirection", SetLastError = true)]
		public static extern bool Wow64RevertWow64FsRedirection(IntPtr pOldValue);

		// Printer API
		[DllImport("winspool.drv", EntryPoint="OpenPrinter")]
		public static extern int OpenPrinter(string pPrinterName, out int phPrinter, ref PrinterDefaults pDefault );

		/// <summary>
		/// Printer handles are carried as int in these imports; for the int-returning calls, zero
		/// means failure.
		/// </summary>
		[DllImport("winspool.drv", EntryPoint="ClosePrinter")]
		public static extern int ClosePrinter(int hPrinter);

		[DllImport("winspool.drv", EntryPoint="DeletePrinter")]
		public static extern int DeletePrinter(int hPrinter);

		[DllImport("winspool.drv", EntryPoint="AddPort")]
		public static extern bool AddPort(string stServerName, IntPtr hWnd, string stPortName);

		[DllImport("winspool.drv", EntryPoint="DeletePortA")]
		public static extern bool DeletePortA(string stServerName, IntPtr hWnd, string stPortName);

		/// <summary>
		/// Passing a ref to element 0 hands the array's address to the spooler. If the 4 KB buffer
		/// is too small the call returns false, nNeeded gives the required size, and no monitor is
		/// examined.
		/// </summary>
		[DllImport("winspool.drv", EntryPoint="EnumMonitorsA")]
		public static extern bool EnumMonitorsA(string stServerName, int nLevel, ref byte pMonitorBuf, int nBufferSize, ref int pNeeded, ref int pReturned);

		/// <summary>
		/// Returns zero on failure, which AddPrinterMonitorX checks.
		/// </summary>
		[DllImport("winspool.drv", EntryPoint="AddMonitor")]
		public static extern int AddMonitor(string stServerName, int nLevel, ref MONITOR_INFO_2A pMonitors);

		[DllImport("winspool.drv", EntryPoint="DeleteMonitorA")]
		public static extern bool DeleteMonitorA(string stServerName, string stEnvironment, string stMonitorName);

		/// <summary>
		/// Wide-character entry point, so every byte count passed in is the character count times
		/// two.
		/// </summary>
		[DllImport("winspool.drv", EntryPoint="XcvDataW")]
		public static extern bool XcvData(int hPrinter, [MarshalAs(UnmanagedType.LPWStr)]string stAction, [MarshalAs(UnmanagedType.LPWStr)]string stInBuffer, int nInCount, [MarshalAs(UnmanagedType.LPWStr)]string stOutBuffer, int nOutCount, ref int nNumNeeded, ref int nStatus);

		/// <summary>
		/// GetDriverDirectory passes a 260-character string as the output buffer and its length
		/// times two as the byte count.
		/// </summary>
		[DllImport("winspool.drv", EntryPoint="GetPrinterDriverDirectoryW")]
		public static extern bool GetPrinterDriverDirectory([MarshalAs(UnmanagedType.LPWStr)]string stServer, [MarshalAs(UnmanagedType.LPWStr)]string stEnvironment, int nLevel, [MarshalAs(UnmanagedType.LPWStr)]string stPath, int nOutCount, ref int nNumNeeded);

		/// <summary>
		/// Returns a handle to the new printer, or zero on failure.
		/// </summary>
		[DllImport("winspool.drv", EntryPoint="AddPrinter")]
		public static extern int AddPrinterA(string stServerName, int nLevel, [MarshalAs(UnmanagedType.Struct)] ref PRINTER_INFO_2A pPrinter );

		[DllImport("KERNEL32.dll")]
		private static extern void ZeroMemory(ref PRINTER_INFO_2A pPrinter, int length);
		[DllImport("KERNEL32.dll")]
		static private extern int GetLastError();

		#endregion

		#region Public Methods

		/// <summary>
		/// Derives all state from the arguments. For example, stInstallPath "C:\App\" gives the
		/// command "C:\App\gs\gs8.54\bin\gswin32c.exe" and the arguments
		/// "@"C:\App\gs\DADigitizer.rsp" -". myDriver and myLog are used at once, so neither may be
		/// null.
		/// </summary>
		public PritaVanPrinter(string stName, string stInstallPath, PrinterDriver myDriver, ILog myLog)
		{
			this.stPrinterName = stName;
			this.stBaseInstallPath = stInstallPath;
			this.Driver = myDriver;
			this.Log = myLog;

			this.stSystemDirectory = System.Environment.SystemDirectory + @"\";

			// Placeholder values; both branches below assign the monitor name and description
			// again.
			stMonitorName = @"DA Digitizer Monitor";
			stMonitorDesc = @"DA Workspace PDF Digitizer";

			// The 64-bit flag selects the spooler environment, the monitor DLL and the monitor
			// name; both cases use the same help file name.
			if (!Driver.f64bit)
			{
				stEnvironment = @"Windows NT x86";
				stMonitorDllNT = @"damon32.dll";
				stMonitorHelp = @"damon32.hlp";

				stMonitorName = @"DA Digitizer Monitor";
				stMonitorDesc = @"DA Workspace PDF Digitizer";
			}
			else
			{
				stEnvironment = @"Windows x64";
				stMonitorDllNT = @"damon64.dll";
				stMonitorHelp = @"damon32.hlp";
                
                // The x64 monitor gets its own name, so its port registry keys built below differ
                // from the 32-bit ones as well.
                stMonitorName = @"DA Digitizer Monitor x64";
                stMonitorDesc = @"DA Workspace PDF Digitizer x64";
			}

			//
			// Ghostscript
			//
			stGhostInstallPath = stBaseInstallPath + @"gs\";
			// The version appears in both the folder path "gs8.54\" and the registry key
			// "SOFTWARE\AFPL Ghostscript\8.54".
			stGhostScriptVer = "8.54";
			stGhostScriptVerPath = stGhostInstallPath + @"gs" + stGhostScriptVer + @"\";

			stGhostScriptBaseKey = @"SOFTWARE\AFPL Ghostscript";
			stGhostScriptKey1 = stGhostScriptBaseKey;
			stGhostScriptKey2 = stGhostScriptBaseKey + @"\" + stGhostScriptVer;

			stGsDllKey = "GS_DLL";
			stGsDllKeyValue = stGhostScriptVerPath + @"bin\gsdll32.dll";

			stGsLibKey = "GS_LIB";
			// GS_LIB is a semicolon-separated search list of lib, the shared fonts folder and
			// Resource.
			stGsLibKeyValue = stGhostScriptVerPath + "lib;";
			stGsLibKeyValue += stGhostInstallPath + @"fonts;";
			stGsLibKeyValue += stGhostScriptVerPath + "Resource";

			//
			// Printer Stuff
			//
			stPrintProcessor = @"WinPrint";
			stDriverName = myDriver.stPrinterModel;
			stRSPFile = @"DADigitizer.rsp";

			stPortName = @"DADigitizer:";

			// For the 32-bit case this gives "SYSTEM\CurrentControlSet\Control\Print\Monitors\DA
			// Digitizer Monitor\Ports\"; the port name is appended later.
			stPortKey0 = @"SYSTEM\CurrentControlSet\Control\Print\Monitors"	+	@"\" + this.stMonitorName + @"\Ports\";
			stPortKey1 = @"SYSTEM\ControlSet001\Control\Print\Monitors"	+	@"\" + this.stMonitorName + @"\Ports\";

			stCommand = stGhostScriptVerPath	+	@"bin\gswin32c.exe";
			// The leading "@" makes Ghostscript read its options from the response file, and the
			// trailing "-" makes it read its input from standard input.
			stArgs = "@\"" + stGhostInstallPath + stRSPFile + "\" -";

			stMonitorPath = stBaseInstallPath + @"Redirector\";
			stDriverSourcePath = stBaseInstallPath + @"Drivers\" + Driver.stFolder + @"\";
			// Needs stEnvironment, which is already set above; if the spooler call fails,
			// GetDriverDirectory returns "", so this field holds only the backslash.
			stDriverDirectory = GetDriverDirectory() + "\\";
			// The manager receives the same driver directory and environment that this class uses.
			DriverManager = new PrinterDriverManager(Driver, stDriverDirectory, stEnvironment, Log);
			Log.LogEvent("Start Digitizer Setup");
		} // New

		/// <summary>
		/// Returns true only when the monitor was missing and AddMonitor then succeeded. If the
		/// monitor is already registered it returns false, so false does not always mean an error.
		/// </summary>
		public bool AddPrinterMonitorX()
		{
			bool retCode = false;
			bool fFound = false;
			int	nNeeded = 0;
			int nReturned = 0;
			// Fixed 4 KB buffer; the enumeration is not retried with nNeeded.
			byte[] monBuf = new Byte[4 * 1024];
			int nBufferSize = monBuf.Length;
			MONITOR_INFO_1A monitor1 = new MONITOR_INFO_1A();
			int nIndex;

			Log.LogEvent("Enumerating Printer Monitors: Searching for " + this.stMonitorName);

			if ( EnumMonitorsA(null, 1, ref monBuf[0] , nBufferSize, ref nNeeded, ref nReturned) )
			{
				for(nIndex = 0; nIndex < nReturned; nIndex++)
				{
					// Record nIndex starts at nIndex times the struct size, which is one pointer:
					// 4 bytes in a 32-bit process, so the third record starts at offset 8.
					monitor1 = (MONITOR_INFO_1A) RawDeserialize( monBuf, nIndex * Marshal.SizeOf(monitor1) , monitor1.GetType() );
					// Matches when stMonitorName starts with the enumerated name. An installed "DA
					// Digitizer Monitor" therefore also matches "DA Digitizer Monitor x64", and an
					// enumerated empty name returns 0 as well.
					if ( this.stMonitorName.IndexOf(monitor1.pName) == 0 )
					{
						fFound = true;
						Log.LogEvent("Printer Monitor found: " + this.stMonitorName);
						break;
					} // If monitor matches
				} // For each monitor
			} // If good enumeration

			if ( !fFound )
			{
				Log.LogEvent("Printer Monitor NOT found: " + this.stMonitorName);
				// Only a file name is given for the DLL, so the spooler loads it from the system
				// directory; the copy below puts it there.
				MONITOR_INFO_2A monitor2 = new MONITOR_INFO_2A();
				monitor2.pName = this.stMonitorName;
				monitor2.pEnvironment = this.stEnvironment;
				monitor2.pDLLName = this.stMonitorDllNT;

                IntPtr pOldValue = new IntPtr();
                bool fRedirectionDisabled = false;
                try
                {
                    //NOTE: Disable/Revert 
                    //The redirector on Windows x64 is accessible in the SysWOW64 directory and doesn't exist in the System32 directory

                    fRedirectionDisabled = Wow64DisableWow64FsRedirection(ref pOldValue);
                    Log.LogEvent("Is Wow64Fs Redirection disabled:\t" + fRedirectionDisabled);

                    Log.LogEvent("Copying Printer Monitor DLL File: " + stMonitorPath + monitor2.pDLLName);
                    // An existing DLL in the system directory is left in place; the copy also
                    // needs the redirection to have been disabled, otherwise it is skipped and
                    // AddMonitor still runs.
                    if (!File.Exists(this.stSystemDirectory + this.stMonitorDllNT)) //Update only if not already found.
                    {
                        if (fRedirectionDisabled == true)
                        {
                            File.Copy(this.stMonitorPath + monitor2.pDLLName, this.stSystemDirectory + this.stMonitorDllNT, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed copy is only logged; execution continues to AddMonitor.
                    Log.LogEvent("Exception: " + ex.Message);
                }
                finally
                {
                    // Placed in finally so redirection is restored even if File.Copy throws, and
                    // only when it was actually disabled.
                    if (fRedirectionDisabled == true)
                    {
                        bool fRedirectionReverted = Wow64RevertWow64FsRedirection(pOldValue);
                        Log.LogEvent("Is Wow64Fs Redirection reverted:\t" + fRedirectionReverted);
                    }
                }

				Log.LogEvent("Adding New Printer Monitor: " + this.stMonitorName);

				if ( AddMonitor(null, 2, ref monitor2) == 0)
				{
					Log.LogEvent("Add New Printer Monitor Failed: ");
				}
				else
				{
					retCode = true;
				}
			} // If not exists

			return retCode;
		} // AddPrinterMonitor



		/// <summary>
		/// Only when unredmon.exe exists in the Redirector folder does this copy it to the system
		/// directory and add an uninstall entry with a display name and an uninstall command;
		/// otherwise nothing happens. Exceptions are logged, not thrown.
		/// </summary>
		public void RegRedirectionMonitorUninstall()
		{
			try
			{
				stMonitorTitle =  "DA Digitizer Port Monitor - Title";
				string stMonitorDisplayNameKey =  "DisplayName";

				string stMonitorKey = "DA Digitizer Monitor - Key";
				string stUninstallBaseKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";		
				string stUninstallKey1 = "UninstallString";
				string stUninstallProgram = "unredmon.exe";

				if (File.Exists(this.stMonitorPath + stUninstallProgram))
				{
					Log.LogEvent("Copying Printer Redirection Monitor Uninstall Program File: "	+	this.stMonitorPath + stUninstallProgram);
					File.Copy(this.stMonitorPath + stUninstallProgram, this.stSystemDirectory + stUninstallProgram, true);

					RegistryKey Uninstalls = RegistryHelper.GuaranteeRegKey( stUninstallBaseKey );
                    if (Uninstalls != null)
                    {
                        // CreateSubKey opens the key if it already exists, so running this twice
                        // just overwrites the two values.
                        RegistryKey Uninstall = Uninstalls.CreateSubKey(stMonitorKey);
                        if (Uninstall != null)
                        {
                            Uninstall.SetValue(stMonitorDisplayNameKey, stMonitorTitle);
                            Uninstall.SetValue(stUninstallKey1, this.stSystemDirectory + stUninstallProgram);

                            Log.LogEvent("Redirection Monitor Successfully Registered and Installed");
                        }
                    } // If keys successfully added


				} // If File to uninstall, then register uninstall key
			}
			catch (Exception ex)
			{
				Log.LogEvent("Redirection Monitor Files not Copied or Registered: " + ex.Message);
			}

		} // RegRedirectionMonitorUninstall

		/// <summary>
		/// Recursively removes the Redirector folder; the copies already placed in the system
		/// directory are not touched.
		/// </summary>
		public void DeleteRedirectorFiles()
		{
			try
			{
				if (Directory.Exists(stMonitorPath))
				{
					Directory.Delete(stMonitorPath, true);
				}
			}
			catch (Exception ex)
			{
				Log.LogEvent("Redirection Monitor Files not Deleted: " + ex.Message);
			}
		} // Delete Redirector Files

		/// <summary>
		/// Removes only the uninstall entry written by RegRedirectionMonitorUninstall; the copied
		/// uninstall program stays in the system directory.
		/// </summary>
		public bool UnregRedirectionMonitorUninstall()
		{
			bool retCode = false;
			string stUninstallBaseKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";		
			string stMonitorKey = "DA Digitizer Monitor - Key";

			if ( RegistryHelper.RemoveRegKey(stUninstallBaseKey + @"\" + stMonitorKey) )
			{
				Log.LogEvent("Printer Registry Keys Removed");
				retCode = true;
			}
			else
			{
				Log.LogEvent("Printer Registry Keys NOT Removed");
			}

			return retCode;

		} // UnregRedirectionMonitorUninstall

		/// <summary>
		/// Always returns true; failures to write the file or create the output folder appear only
		/// in the log.
		/// </summary>
		public bool CreateGhostScriptRSPFile(string stPaperSize, string stOutPathAndFile)
		{
			bool	retCode = true;
			string	stRSPFilePath = stGhostInstallPath + stRSPFile;
			string	stGhostScriptResourceList = "";
			// With base "C:\App\" the list is "C:\App\gs\gs8.54\lib";"C:\App\gs\fonts", quoted so
			// paths containing spaces survive.
			stGhostScriptResourceList = "\"" + stGhostScriptVerPath + @"lib" + "\"";
			stGhostScriptResourceList += @";";
			stGhostScriptResourceList += "\"" + stGhostInstallPath + @"fonts" + "\"";

			// Any old response file is removed first, so stale options cannot survive a failed
			// write.
			DeleteGhostScriptRSPFile();

			Log.LogEvent("Creating RSP File: " + stRSPFilePath);

			try
			{
				StreamWriter sw = File.CreateText(stRSPFilePath);

				sw.WriteLine("-I" + stGhostScriptResourceList);

				// pdfwrite produces the PDF; -dNOPAUSE and -dBATCH let Ghostscript run without
				// prompts and exit when the input ends.
				sw.WriteLine(" -sDEVICE=pdfwrite");
				sw.WriteLine(" -q");
				sw.WriteLine(" -dPDFSETTINGS=/prepress");
					
				sw.WriteLine(" -dAutoRotatePages=/All");
				sw.WriteLine(" -dCompatibilityLevel=1.4");
				sw.WriteLine(" -dNOPAUSE");
				sw.WriteLine(" -dSAFER");
				sw.WriteLine(" -dBATCH");                
				// Inserted as given, e.g. "letter" or "a4"; no validation is done.
				sw.WriteLine(" -sPAPERSIZE=" + stPaperSize);
				
				// Quoted so an output path containing spaces stays one argument.
				sw.WriteLine(" -sOutputFile=\""		+ stOutPathAndFile + "\"");
				sw.WriteLine();

				sw.Close();
			}
			catch (Exception ex)
			{
				Log.LogEvent("Exception: " + ex.Message);
			}

			try
			{
				// Keeps everything before the last backslash, so "C:\Out\doc.pdf" gives "C:\Out".
				// A path without a backslash makes Substring throw, and that exception is caught
				// and logged below.
				string	stAppDataDir = stOutPathAndFile.Substring(0, stOutPathAndFile.LastIndexOf('\\'));
				// Does nothing if the folder already exists.
				Directory.CreateDirectory(stAppDataDir );
			}
			catch	(Exception ex)
			{
				Log.LogEvent("Exception: " + ex.Message);
			}

			return retCode;
		} // CreateGhostScriptRSPFile

		public void DeleteGhostScriptRSPFile()
		{
			string	stRSPFilePath = stGhostInstallPath + stRSPFile;
			if ( File.Exists(stRSPFilePath) )
			{
				Log.LogEvent("Deleting Existing RSP File: " + stRSPFilePath);
				try
				{
					File.Delete(stRSPFilePath);
				}
				catch (Exception ex)
				{
					Log.LogEvent("Exception: " + ex.Message);
				}
			}

		} // DeleteGhostScriptRSPFile

		/// <summary>
		/// Adds stPortName on the local machine through the classic AddPort call, passing the
		/// parent window handle to the monitor.
		/// </summary>
		public bool AddPortLiteEx(IntPtr hWnd)
		{
			bool retCode = false;

			retCode = AddPort(null, hWnd ,this.stPortName);
			if (retCode)
			{
				Log.LogEvent("Printer Port Added: " + this.stPortName);
			}
			else
			{
				Log.LogEvent("Printer Port NOT Added: " + this.stPortName);
			}

			return retCode;
		} // AddPortLite

		/// <summary>
		/// Adds the port through the monitor's XcvMonitor interface instead of AddPort, so the
		/// monitor must already be registered under stMonitorName.
		/// </summary>
		public bool AddPortX()
		{
			bool retCode = false;
			PrinterDefaults	Defaults = new PrinterDefaults();
			Defaults.DesiredAccess = PrinterAccess.ServerAdmin;
			int hPrinter = -1;
			// The leading comma means the local server, e.g. ",XcvMonitor DA Digitizer Monitor".
			string stMonitorAndPort = ",XcvMonitor " + this.stMonitorName;

			Log.LogEvent("Open Printer (XcvMonitor): " + stMonitorAndPort);

			retCode = !(OpenPrinter(	stMonitorAndPort,
										out hPrinter,
										ref Defaults) == 0);


			if ( retCode ) // Open Printer Successful?
			{
				int	nPortStatus = 0;
				int	nNeeded = 0;
				string	stPortAction = "AddPort";
				// UTF-16 byte count including the terminator: "DADigitizer:" has 12 characters,
				// giving 26 bytes.
				int	nInCount = (this.stPortName.Length * 2) + 2;

				// Fill output buffer with 260 characters
				string	stOutBuffer = new	String	('x',	260);
				// 260 characters give 520 bytes.
				int	nOutCount = stOutBuffer.Length * 2;

				Log.LogEvent("Adding Port Binding (XcvData): " + hPrinter.ToString() + ", " + stPortAction + ", " + this.stPortName);

				// Success is judged by the XcvData return value alone; nPortStatus receives the
				// monitor's status but is not examined.
				retCode = XcvData (			hPrinter,
											stPortAction,
											this.stPortName, 
											nInCount,
											stOutBuffer,
											nOutCount,
											ref nNeeded,
											ref nPortStatus);

				if ( !retCode )
				{
					Log.LogEvent("XcvData Failed: ");
				}

				// The handle is closed whether or not XcvData succeeded.
				ClosePrinter(hPrinter);
			} // If printer opened
			else
			{
				Log.LogEvent("Open Printer (XcvMonitor) Failed: ");
			}

			return retCode;
		} // AddPort

		/// <summary>
		/// Returns the spooler's driver directory for stEnvironment with no trailing backslash, or
		/// "" if the call fails.
		/// </summary>
		public string GetDriverDirectory()
		{
			//
			// GetDriverDirectory for AddPrinterDriver
			//
			string	stDriverPath = new	String	('x',	260);
			int	nOutCount = stDriverPath.Length * 2;
			int	nNeeded = 0;

			bool retCode = GetPrinterDriverDirectory(null, stEnvironment, 1, stDriverPath, nOutCount, ref nNeeded);

			// The API ends the path with a NUL inside the filled buffer; cutting there drops the
			// leftover 'x' characters.
			int nEndDir = stDriverPath.IndexOf("\0");
			if (nEndDir >= 0)
				stDriverPath = stDriverPath.Substring (0, nEndDir);

			// When the call fails no NUL is written and the string would still be 260 'x'
			// characters, so it is replaced by "".
			if (!retCode)
			{
				stDriverPath = "";
			}

			return stDriverPath;
		} // GetDriverDirectory

		/// <summary>
		/// Copies a fixed list of ten files, the same set AddPrinterDriverOldX registers, from
		/// stDriverSourcePath into the spooler's driver directory.
		/// </summary>
		public bool CopyPrintDriverFiles2SystemX()
		{
			bool retCode = false;

			FileReplicator printerFR = new FileReplicator(stDriverSourcePath, stDriverDirectory);

			if (stDriverDirectory.Length > 0)
			{
				printerFR.CopyFile(@"hpbf402g.dll");
				printerFR.CopyFile(@"hpbf402i.pmd");
				printerFR.CopyFile(@"hpbf402e.dll");
				printerFR.CopyFile(@"hpbf402e.hlp");
				printerFR.CopyFile(@"hpbafd32.dll");
				printerFR.CopyFile(@"hpbftm32.dll");
				printerFR.CopyFile(@"HPLJ8550.cfg");
				printerFR.CopyFile(@"hpcdmc32.dll");
				printerFR.CopyFile(@"hpbcfgre.dll");
				printerFR.CopyFile(@"hpdcmon.dll");
				retCode = true;
			}
			else
			{
				Log.LogEvent("Get Driver Directory Error on: " + stDriverDirectory);
			}

			return retCode;
		} // CopyPrintDriverFiles2System

		/// <summary>
		/// Copies every file listed in Driver.Files; true only means the loop ran, not that each
		/// copy worked.
		/// </summary>
		public bool CopyPrintDriverFiles2SystemEx()
		{
			bool retCode = false;

			FileReplicator printerFR = new FileReplicator(stDriverSourcePath, stDriverDirectory);
			if (stDriverDirectory.Length > 0)
			{
				foreach (PrinterFile file in Driver.Files)
				{
					printerFR.CopyFile(file.stFile);
				}
				retCode = true;
			}
			else
			{
				Log.LogEvent("Copy Driver File Error");
			}

			return retCode;
		} // CopyPrintDriverFiles2SystemEx

		/// <summary>
		/// Removes each Driver.Files entry from the driver directory, then deletes the whole source
		/// folder recursively. The folder is deleted even when the first part is skipped.
		/// </summary>
		public bool DeletePrinterDriverFiles()
		{
			bool retCode = false;

			FileReplicator printerFR = new FileReplicator(stDriverSourcePath, stDriverDirectory);
			if (stDriverDirectory.Length > 0)
			{
				foreach (PrinterFile file in Driver.Files)
				{
					printerFR.DeleteFile(file.stFile);
				}
				retCode = true;
			}
			else
			{
				Log.LogEvent("Delete Driver File Error");
			}

			try
			{
				if (Directory.Exists(stDriverSourcePath))
				{
					Directory.Delete(stDriverSourcePath, true);
				}
			}
			catch(Exception ex)
			{
				Log.LogEvent("Delete Driver Directory Error: " + ex.Message);
			}
			return retCode;
		} // DeletePrinterDriverFiles

		/// <summary>
		/// Registers the driver at level 3 with hard-coded file names. Config, data, driver and
		/// help files get full paths under stDriverDirectory, while dependent files are bare names.
		/// </summary>
		public bool AddPrinterDriverOldX()
		{
			bool retCode = false;
			PrinterDriverManager.DRIVER_INFO_3A DriverInfo = new PrinterDriverManager.DRIVER_INFO_3A();

			DriverInfo.cVersion = 3;
			DriverInfo.pConfigFile = stDriverDirectory + @"hpbf402e.dll";
			DriverInfo.pDataFile  = stDriverDirectory + @"hpbf402i.pmd";
			// Dependent files form a list in which each name ends with a NUL and one more NUL
			// closes the list.
			DriverInfo.pDependentFiles  = "hpbafd32.dll" + "\0"
				+ "hpbftm32.dll" + "\0"
				+ "HPLJ8550.cfg" + "\0"
				+ "hpcdmc32.dll" + "\0" 
				+ "hpbcfgre.dll" + "\0" 
				+ "hpdcmon.dll" + "\0" 
				+ "\0";

			DriverInfo.pDriverPath = stDriverDirectory +  @"hpbf402g.dll";
			DriverInfo.pEnvironment = stEnvironment;
			DriverInfo.pHelpFile = stDriverDirectory + @"hpbf402e.hlp";
			DriverInfo.pMonitorName = null;  //win9x
			DriverInfo.pName = stDriverName;
			// RAW is given as the default data type for jobs sent to this driver.
			DriverInfo.pDefaultDataType = "RAW";

			retCode = PrinterDriverManager.AddPrinterDriverA(null, 3, ref DriverInfo);
			if (retCode)
			{
				Log.LogEvent("Printer Driver Added: " + this.stDriverName);
			}
			else
			{
				Log.LogEvent("Error: Printer Driver NOT Added: " + this.stDriverName);
			}

			return retCode;
		} // AddPrinterDriverOld

		/// <summary>
		/// Same as AddPrinterDriverOldX but takes the file names from Driver. stDependentFiles is
		/// passed unchanged, so it must already be in the NUL-separated, double-NUL-terminated
		/// form.
		/// </summary>
		public bool NoLongerUsed_AddPrinterDriverEx()
		{
			bool retCode = false;
			PrinterDriverManager.DRIVER_INFO_3A DriverInfo = new PrinterDriverManager.DRIVER_INFO_3A();

			DriverInfo.cVersion = 3;
			DriverInfo.pConfigFile = stDriverDirectory + Driver.stConfigFile;
			DriverInfo.pDataFile  = stDriverDirectory + Driver.stDataFile;
			DriverInfo.pDependentFiles  = Driver.stDependentFiles;

			DriverInfo.pDriverPath = stDriverDirectory + Driver.stDriverFile; 
			DriverInfo.pEnvironment = stEnvironment;
			DriverInfo.pHelpFile = stDriverDirectory + Driver.stHelpFile;
			DriverInfo.pMonitorName = null;  //win9x
			DriverInfo.pName = stDriverName;
			DriverInfo.pDefaultDataType = "RAW";

			retCode = PrinterDriverManager.AddPrinterDriverA(null, 3, ref DriverInfo);
			if (retCode)
			{
				Log.LogEvent("Printer Driver Added: " + this.stDriverName);
			}
			else
			{
				Log.LogEvent("Error: Printer Driver NOT Added: " + this.stDriverName);
				LogLastSystemError();
			}

			return retCode;
		} // AddPrinterDriverEx

		/// <summary>
		/// Creates the printer on the local machine from the port, driver and print processor names
		/// set in the constructor, so those must already exist in the spooler.
		/// </summary>
		public bool AddPrinterX(bool fShared)
		{
			bool	retCode = false;
			PRINTER_INFO_2A	PrinterInformation = new PRINTER_INFO_2A	();

			int	hPrinter = 0;
			string	pServerName = null;
			int Level = 2;

			// Clears the struct before the needed fields are set; members not set stay null or
			// zero.
			ZeroMemory(ref PrinterInformation, Marshal.SizeOf(PrinterInformation));
			PrinterInformation.pServerName = pServerName;	// NULL indicates the local computer
			PrinterInformation.pPrinterName = this.stPrinterName;	// Name for the new Printer
			PrinterInformation.pPortName = this.stPortName;	// Name of the existing local printer port to use
			PrinterInformation.pDriverName = this.stDriverName;	// Driver Name
			PrinterInformation.pPrintProcessor = this.stPrintProcessor;
			PrinterInformation.pDatatype = null;
			// Attributes is 0x40 for a local printer; shared gives 0x40 | 0x08 = 0x48.
			PrinterInformation.Attributes = PRINTER_ATTRIBUTE_LOCAL;
			if (fShared)
			{
				PrinterInformation.pShareName = this.stPrinterName;	// If Shared then printer will be visible in network neibhborhood
				PrinterInformation.Attributes = PRINTER_ATTRIBUTE_LOCAL | PRINTER_ATTRIBUTE_SHARED; // If Shared then printer will be visible in network neibhborhood
			}
			// Only the creation matters here, so a returned handle is closed at once.
			hPrinter = AddPrinterA(pServerName, Level, ref PrinterInformation);
			if (hPrinter != 0) // Add Printer Successful?
			{
				ClosePrinter(hPrinter);
				Log.LogEvent("Printer Added: " + this.stPrinterName);
				retCode = true;
			}
			else
			{
				Log.LogEvent("Error: Printer NOT Added: " + this.stPrinterName);
				LogLastSystemError();
			}

			return retCode;
		} // AddPrinter

		/// <summary>
		/// Writes the port's configuration values under the monitor's Ports key. nControlSet 0 uses
		/// CurrentControlSet and 1 uses ControlSet001. Any other value leaves the key path as "".
		/// </summary>
		public bool RegPort(int nControlSet)
		{
			bool retCode = false;
			string stPortKey = "";
			RegistryKey hKey;
			UInt32 PortValue;

			switch(nControlSet)
			{
				case 0:
					stPortKey = this.stPortKey0+this.stPortName;
					break;
				case 1:
					stPortKey = this.stPortKey1+this.stPortName;
					break;
				default:
					break;
			}

			hKey = RegistryHelper.GuaranteeRegKey(stPortKey);
            if (hKey != null) // getting key for Registry Port update successful.
            {
                try
                {
                    // Command and Arguments hold the Ghostscript executable and its response-file
                    // arguments built in the constructor.
                    hKey.SetValue("Command", this.stCommand, RegistryValueKind.String);
                    hKey.SetValue("Arguments", this.stArgs, RegistryValueKind.String);
                    // Description is required for whitelisting
                    hKey.SetValue("Description", this.stMonitorDesc, RegistryValueKind.String);
                    //Show Window Minimized = 2
                    PortValue = 2;
                    hKey.SetValue("ShowWindow", PortValue, RegistryValueKind.DWord);
                    PortValue = 0;
                    // RunUser and Delay are written as DWORDs with the values 0 and 300.
                    hKey.SetValue("RunUser", PortValue, RegistryValueKind.DWord);
                    PortValue = 300;
                    hKey.SetValue("Delay", PortValue, RegistryValueKind.DWord);

                    
                    Log.LogEvent("Printer Port Registry Keys Written " + stPortKey);
                    retCode = true;
                }
                catch (Exception ex)
                {
                    // Failing to write any value is treated as missing administrator rights; the
                    // user is told and fUnauthorized is set.
                    Log.LogEvent("Printer Port Registry Keys NOT Written " + stPortKey + ".  " + ex.Message);
                    MessageBox.Show("The Digital PritaVan PDF Digitizer must have Administrator privileges for proper installation.  Please rerun this application with Administrator privileges for a complete installation.");
                    fUnauthorized = true;
                }
            }
            else
            {
                Log.LogEvent("Printer Port Registry Keys NOT Written " + stPortKey);
                MessageBox.Show("The Digital PritaVan PDF Digitizer must have Administrator privileges for proper installation.  Please rerun this application with Administrator privileges for a complete installation.");
            }

			return retCode;
		} // RegPort
		
		/// <summary>
		/// Deletes the same port key RegPort writes, with the same nControlSet rule; any other
		/// number gives an empty key path.
		/// </summary>
		public bool UnregPort(int nControlSet)
		{
			bool retCode = false;
			string stPortKey = "";

			switch(nControlSet)
			{
				case 0:
					stPortKey = this.stPortKey0+this.stPortName;
					break;
				case 1:
					stPortKey = this.stPortKey1+this.stPortName;
					break;
				default:
					break;
			}

			if ( RegistryHelper.RemoveRegKey(stPortKey) )
			{
				Log.LogEvent("Printer Port Registry Keys Removed " + stPortKey);
				retCode = true;
			}
			else
			{
				Log.LogEvent("Printer Port Registry Keys NOT Removed " + stPortKey);
			}

			return retCode;
		} // UnregPort

		/// <summary>
		/// Creates the base key and then the version key, but checks only the version key before
		/// writing GS_DLL and GS_LIB.
		/// </summary>
		public bool RegGhostScript()
		{
			bool retCode = false;
			RegistryKey hKey = null;

			//
			// AFPL Ghostscript Base Key
			//
			hKey = RegistryHelper.GuaranteeRegKey(stGhostScriptKey1);

			//
			// AFPL Ghostscript Version Key
			//
			hKey = RegistryHelper.GuaranteeRegKey(stGhostScriptKey2);
			if (hKey != null) // Key created?
			{
				// GS_DLL points at the 32-bit Ghostscript DLL, e.g.
				// "C:\App\gs\gs8.54\bin\gsdll32.dll".
				hKey.SetValue(stGsDllKey, stGsDllKeyValue, RegistryValueKind.String);
				hKey.SetValue(stGsLibKey, stGsLibKeyValue, RegistryValueKind.String);

				Log.LogEvent("GhostScript Registry Keys Written");
				retCode = true;
			}
			else
			{
				Log.LogEvent("GhostScript Registry Keys NOT Written");
			}

			return retCode;
		} // RegGhostScript

		/// <summary>
		/// The &amp;&amp; stops early, so the base key is looked at only if the version key was
		/// removed. The result is true only when the base key was also removed; if another version
		/// remains under it, false is returned although the version key is gone.
		/// </summary>
		public bool UnregGhostScript()
		{
			bool retCode = false;

			//
			// Remove AFPL Ghostscript version key, then the base key if no other version is left under it
			//
			if ( RegistryHelper.RemoveRegKey(stGhostScriptKey2) && RegistryHelper.GuaranteeRegKey(stGhostScriptKey1).SubKeyCount == 0 )
			{
				retCode = RegistryHelper.RemoveRegKey(stGhostScriptKey1);
			}

			if ( retCode )
			{
				Log.LogEvent("GhostScript Registry Keys Removed");
			}
			else
			{
				Log.LogEvent("GhostScript Registry Keys NOT Removed");
			}

			return retCode;
		} // UnregGhostScript

		/// <summary>
		/// Any OpenPrinter failure, including lack of access for PrinterAllAccess, reads as the
		/// printer not existing.
		/// </summary>
		public bool PrinterExists()
		{
			bool retCode = false;
			int hPrinter = -1;

			PrinterDefaults	Defaults = new PrinterDefaults();
			Defaults.DesiredAccess = PrinterAccess.PrinterAllAccess;

			retCode = !(OpenPrinter(	this.stPrinterName,
										out hPrinter,
										ref Defaults) == 0);

			if ( !retCode )
			{
				Log.LogEvent("Open Printer " + this.stPrinterName + " Failed: ");
			}
			else
			{
				Log.LogEvent("Printer Exists: " + this.stPrinterName);
			}

			return retCode;
		} // PrinterExists

		/// <summary>
		/// Opens the printer by name and deletes it; if it cannot be opened, false is returned and
		/// nothing is logged.
		/// </summary>
		public bool DeletePrinterX()
		{
			bool retCode = false;
			int hPrinter = -1;

			PrinterDefaults	Defaults = new PrinterDefaults();
			Defaults.DesiredAccess = PrinterAccess.PrinterAllAccess;

			retCode = !(OpenPrinter(	this.stPrinterName,
										out hPrinter,
										ref Defaults) == 0);


			if ( retCode ) // Printer found?				
			{
				retCode = !( DeletePrinter(hPrinter) == 0);
				if (retCode)
				{
					Log.LogEvent("Printer Deleted: " + this.stPrinterName);
				}
				else
				{
					Log.LogEvent("Error: Printer NOT Deleted: " + this.stPrinterName);
				}

				// The returned value comes from ClosePrinter, so only the log line shows whether
				// DeletePrinter itself worked.
				retCode = !( ClosePrinter(hPrinter) == 0);
			}

			return retCode;
		} // DeletePrinter

		/// <summary>
		/// Removes stPortName on the local machine, passing the parent window handle.
		/// </summary>
		public bool DeletePortX(IntPtr hWnd)
		{
			bool retCode = false;

			retCode = DeletePortA(null, hWnd, this.stPortName);

			if (retCode)
			{
				Log.LogEvent("Printer Port Deleted: " + this.stPortName);
			}
			else
			{
				Log.LogEvent("Error: Printer Port NOT Deleted: " + this.stPortName);
			}

			return retCode;
		} // DeletePortEx

		/// <summary>
		/// Unregisters the monitor and then deletes its DLL from the system directory, even if
		/// unregistering failed. A missing DLL does not cause an exception.
		/// </summary>
		public bool DeleteMonitorX()
		{
			bool retCode = false;

			retCode = DeleteMonitorA(null, this.stEnvironment, this.stMonitorName);
			if (retCode)
			{
				Log.LogEvent("Printer Monitor Deleted: " + this.stMonitorName);
			}
			else
			{
				Log.LogEvent("Error: Printer Monitor NOT Deleted: " + this.stMonitorName);
			}

			try
			{
				File.Delete(this.stSystemDirectory + this.stMonitorDllNT);
				Log.LogEvent("Printer Monitor DLL Deleted: " + this.stSystemDirectory + this.stMonitorDllNT);
			}
			catch (Exception ex)
			{
				Log.LogEvent("Printer Monitor DLL NOT Deleted: " + this.stSystemDirectory + this.stMonitorDllNT);
				Log.LogEvent(ex.Message);
			}

			return retCode;
		} // DeleteMonitor

		#endregion



		#region Helper Functions

		/// <summary>
		/// Turns the thread's last Win32 error code into its system message and logs it; it must be
		/// called right after the failing API call.
		/// </summary>
		public void LogLastSystemError()
		{
			Win32Exception NetException;

			NetException = new Win32Exception ( GetLastError() );
		
			string stError = NetException.Message;
			Log.LogEvent(stError);
		} // LogLastSystemError

		/// <summary>
		/// Same as the overload above, with stPrefix placed before the message.
		/// </summary>
		public void LogLastSystemError(string stPrefix)
		{
			Win32Exception NetException;

			NetException = new Win32Exception ( GetLastError() );
		
			string stError = stPrefix + NetException.Message;
			Log.LogEvent(stError);
		} // LogLastSystemError

		#endregion

		#region Serialize

		/// <summary>
		/// Copies rawsize bytes from position into unmanaged memory and marshals them into a new
		/// instance of anyType. The size is checked only against the whole array, so a position too
		/// close to the end makes Marshal.Copy throw.
		/// </summary>
		public static System.Object RawDeserialize(byte[] rawData,int position,Type anyType)
		{
			int rawsize = Marshal.SizeOf(anyType); 
			if(rawsize > rawData.Length) 
				return null; 
			IntPtr buffer = Marshal.AllocHGlobal(rawsize); 
			Marshal.Copy(rawData,position,buffer,rawsize); 
			object retobj = Marshal.PtrToStructure(buffer, anyType); 
			// Freed only after PtrToStructure has built the managed object, including copies of
			// any marshalled strings.
			Marshal.FreeHGlobal(buffer); 
			return retobj; 
		} // D E S E R I A L I Z E 

		/// <summary>
		/// The reverse of RawDeserialize: marshals the object into fresh unmanaged memory and
		/// returns those bytes. false is passed because the new buffer holds no old structure to
		/// release.
		/// </summary>
		public static byte[] RawSerialize(object anything)
		{ 
			int rawSize = Marshal.SizeOf(anything);
			IntPtr buffer = Marshal.AllocHGlobal(rawSize); 
			Marshal.StructureToPtr(anything,buffer,false); 
			byte[] rawDatas = new byte[rawSize];
			Marshal.Copy(buffer,rawDatas,0,rawSize); 
			Marshal.FreeHGlobal(buffer); 
			return rawDatas;
		}   // S E R I A L I Z E


		#endregion

	}

} // PritaVan.Printer
