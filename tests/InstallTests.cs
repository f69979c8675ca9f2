/*
 * Tests the printer installer against a Sandbox. Each test places driver and monitor files, runs
 * an install or uninstall step, then checks the results: spooler record lines, registry values,
 * the response file and the logged events. The installer is built directly through the Installer
 * helper, driven as InstallerClass with a state dictionary, or started as Printer.exe under mono.
 * Failures are forced by leaving out driver files, by making the log throw on a chosen event, or
 * by pointing SPOOLER_DIR at an overlong folder.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using PritaVan.Printer;
using Xunit;

namespace PritaVan.Tests
{
	using Registry = Microsoft.Win32.Registry;

	public class InstallTests
	{
		/// <summary>
		/// The fixed first fields of the spooler's tab-separated printer record; each test appends
		/// the fields that its options change.
		/// </summary>
		const string stPrinter = "printer\tDigital PritaVan PDF Digitizer\tDADigitizer:\tDADigitizer\t";
		const string stRspFile = @"C:\DADigitizer\gs\DADigitizer.rsp";

		/// <summary>
		/// The Sandbox is also the installer's log, so each event it logs lands in box.Events.
		/// </summary>
		static PritaVanPrinterInstaller Installer(Sandbox box, params string[] stOptions)
		{
			return new PritaVanPrinterInstaller(IntPtr.Zero, new PritaVanPrinterOptions(stOptions), box);
		}

		/// <summary>
		/// Returns null when the key is missing, so an absent key and an absent value fail an
		/// Assert.Equal in the same way.
		/// </summary>
		static string RegValue(string stKey, string stName)
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey(stKey);
			return key == null ? null : (string)key.GetValue(stName);
		}

		[Fact]
		public void Install_then_Uninstall_through_the_spooler_and_the_registry()
		{
			using (Sandbox box = new Sandbox())
			{
				box.AddBaseFiles(new Driver_PScript5(), "damon32.dll");
				PritaVanPrinterInstaller installer = Installer(box, "/shared");
				// The trailing backslash lets each driver file name be appended directly, building
				// the full paths that the driver record is expected to hold.
				string stDrivers = Path.Combine(box.Folder, "spooler", "drivers", "W32X86") + "\\";

				Assert.True(installer.Install());
				Assert.Equal(new[] {
					"monitor\tDA Digitizer Monitor\tWindows NT x86\tdamon32.dll",
					"port\tDADigitizer:\tDA Digitizer Monitor",
					"driver\tDADigitizer\tWindows NT x86\t" + stDrivers + "PScript5.dll\t" + stDrivers + "DADigitizer.ppd\t" +
						stDrivers + "PS5UI.dll\t" + stDrivers + "PSCRIPT.hlp\tPSCRIPT.NTF",
					stPrinter + "Digital PritaVan PDF Digitizer\t72" }, box.Spooler);
				Assert.True(File.Exists(stDrivers + "DADigitizer.ppd"));
				// The monitor DLL is expected at this rooted path after Install; Uninstall must
				// delete it again.
				Assert.True(File.Exists(@"\damon32.dll"));
				// The port's Arguments value must be written under both control sets, not only the
				// current one.
				foreach (string stSet in new[] { "CurrentControlSet", "ControlSet001" })
					Assert.Equal("@\"C:\\DADigitizer\\gs\\DADigitizer.rsp\" -", RegValue(@"SYSTEM\" + stSet +
						@"\Control\Print\Monitors\DA Digitizer Monitor\Ports\DADigitizer:", "Arguments"));
				Assert.Equal(@"C:\DADigitizer\gs\gs8.54\bin\gsdll32.dll", RegValue(@"SOFTWARE\AFPL Ghostscript\8.54", "GS_DLL"));
				Assert.Equal(@"C:\DADigitizer\Out", RegValue(@"SOFTWARE\DorvoVik\Digital PritaVan\PDF Digitizer", "Output Folder"));
				Assert.Contains(" -sOutputFile=\"C:\\DADigitizer\\out\\DigitizerOut.PDF\"", File.ReadAllLines(stRspFile));

				// Every record, file and key that Install added must be gone afterwards, including
				// the whole AFPL Ghostscript key.
				Assert.True(installer.Uninstall());
				Assert.Empty(box.Spooler);
				Assert.False(File.Exists(@"\damon32.dll"));
				Assert.Null(Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Print\Monitors\DA Digitizer Monitor\Ports\DADigitizer:"));
				Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\AFPL Ghostscript"));
				Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DorvoVik\Digital PritaVan\PDF Digitizer"));
				Assert.False(File.Exists(stRspFile));
			}
		}

		[Fact]
		public void Not_shared_legal_install_reaches_the_printer_and_the_response_file()
		{
			using (Sandbox box = new Sandbox())
			{
				box.AddBaseFiles(new Driver_PScript5(), "damon32.dll");
				// Options are read in order, so /notshared cancels /shared. The printer record
				// then ends in 64 rather than the 72 seen with /shared alone.
				Installer(box, "/shared", "/notshared", "/legal").Install();

				Assert.Contains(stPrinter + "\t64", box.Spooler);
				Assert.Contains(" -sPAPERSIZE=legal", File.ReadAllLines(stRspFile));
			}
		}

		[Fact]
		public void InstallerClass_installs_and_uninstalls_the_x64_set()
		{
			using (Sandbox box = new Sandbox())
			{
				box.AddBaseFiles(new Driver_PScript5_64(), "damon64.dll");
				// Only the x64 driver and damon64.dll are placed, and the x64 monitor record is
				// expected. The same state dictionary must be passed to Install and to Uninstall.
				InstallerClass installer = new InstallerClass();
				IDictionary state = new Hashtable();

				installer.Install(state);
				Assert.Contains("monitor\tDA Digitizer Monitor x64\tWindows x64\tdamon64.dll", box.Spooler);
				Assert.Contains(stPrinter + "\t64", box.Spooler);
				Assert.Contains("Install End", File.ReadAllText(@"c:\DADigitizer\Trace.txt"));

				installer.Uninstall(state);
				Assert.Empty(box.Spooler);
			}
		}

		[Fact]
		public void Window_runs_its_install_and_closes()
		{
			using (Sandbox box = new Sandbox())
			{
				box.AddBaseFiles(new Driver_PScript5(), "damon32.dll");
				// UseShellExecute must be false for the EnvironmentVariables setting to apply. The
				// child process inherits SPOOLER_DIR from the test but gets its own registry
				// folder inside the sandbox.
				ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Printer.exe") + "\" /prompt");
				start.UseShellExecute = false;
				start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(box.Folder, "registry");

				using (Process program = Process.Start(start))
				{
					// Waits up to 120000 ms, two minutes, for the program to exit with code 0.
					Assert.True(program.WaitForExit(120000));
					Assert.Equal(0, program.ExitCode);
				}
				Assert.Contains(stPrinter + "\t64", box.Spooler);
				Assert.Contains("Installation Complete", File.ReadAllText(@"C:\DADigitizer\Trace.txt"));
			}
		}

		[Fact]
		public void Missing_driver_files_log_the_system_error_and_add_no_printer()
		{
			using (Sandbox box = new Sandbox())
			{
				// A null driver places no driver files, so the driver step fails. Its system error
				// text, taken from Win32Exception for code 2, is expected in the log.
				box.AddBaseFiles(null, "damon32.dll");
				PritaVanPrinterInstaller installer = Installer(box);

				installer.Install();
				Assert.False(installer.fDriverInstalled);
				Assert.False(installer.fPrinterInstalled);
				Assert.Contains(new Win32Exception(2).Message, box.Events);
				Assert.DoesNotContain(box.Spooler, stLine => stLine.StartsWith("printer"));
			}
		}

		[Fact]
		public void A_step_that_throws_makes_Install_report_failure()
		{
			using (Sandbox box = new Sandbox())
			{
				box.AddBaseFiles(new Driver_PScript5(), "damon32.dll");
				PritaVanPrinterInstaller installer = Installer(box);
				// LogEvent throws an IOException when it is asked to log this event. Install must
				// catch that exception and return false, and the failure event that follows is
				// still logged.
				box.stFailOn = "Adding Printer";

				Assert.False(installer.Install());
				Assert.Contains("Installation NOT Complete Adding Printer", box.Events);
			}
		}

		[Fact]
		public void Failed_driver_directory_call_leaves_the_folder_empty()
		{
			using (Sandbox box = new Sandbox())
			{
				// Makes the driver-directory call fail; GetDriverDirectory must then return an
				// empty string, not throw.
				Environment.SetEnvironmentVariable("SPOOLER_DIR", Path.Combine(box.Folder, new string('s', 300)));

				Assert.Equal("", Installer(box).prn.GetDriverDirectory());
			}
		}

		[Fact]
		public void Uninstall_removes_its_own_keys_and_no_other_program_s()
		{
			using (Sandbox box = new Sandbox())
			{
				string stUninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
				// Other keys are set up first, so the test can show that the uninstall steps
				// delete only their own entries.
				File.WriteAllText(@"C:\DADigitizer\Redirector\unredmon.exe", "");
				Registry.LocalMachine.CreateSubKey(stUninstall + "Other Program").Close();
				Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AFPL Ghostscript\8.53").Close();
				PritaVanPrinter prn = Installer(box).prn;
				prn.RegRedirectionMonitorUninstall();
				prn.RegGhostScript();

				Assert.True(prn.UnregRedirectionMonitorUninstall());
				Assert.Null(Registry.LocalMachine.OpenSubKey(stUninstall + "DA Digitizer Monitor - Key"));
				Assert.NotNull(Registry.LocalMachine.OpenSubKey(stUninstall + "Other Program"));
				prn.UnregGhostScript();
				Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\AFPL Ghostscript\8.54"));
				Assert.NotNull(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\AFPL Ghostscript\8.53"));
			}
		}

		[Fact]
		public void Installed_monitor_is_found_and_not_added_again()
		{
			using (Sandbox box = new Sandbox())
			{
				PritaVanPrinter prn = Installer(box).prn;

				// The second call finds the monitor that the first call added, returns false and
				// logs the find, which leaves a single spooler record.
				Assert.True(prn.AddPrinterMonitorX());
				Assert.False(prn.AddPrinterMonitorX());
				Assert.Contains("Printer Monitor found: DA Digitizer Monitor", box.Events);
				Assert.Single(box.Spooler);
			}
		}
	}
}
