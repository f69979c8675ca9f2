using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using PritaVan.Printer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PritaVan.Tests
{
	using Registry = Microsoft.Win32.Registry;

	/// <summary>
	/// A fresh working folder (where the installer's C:\DADigitizer\... paths land), spooler
	/// stand-in folder and registry for one test; also the installer's log.
	/// </summary>
	public class Sandbox : ILog, IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "pritavan-" + Guid.NewGuid().ToString("N"));
		public readonly List<string> Events = new List<string>();
		/// <summary>An event that the log fails on, as a step that throws.</summary>
		public string stFailOn;

		/// <summary>
		/// Runs once per process, so every test in the run uses this one registry folder.
		/// </summary>
		static Sandbox()
		{
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH",
				Path.Combine(Path.GetTempPath(), "pritavan-registry-" + Guid.NewGuid().ToString("N")));
		}

		public Sandbox()
		{
			Directory.CreateDirectory(Folder);
			// The installer's fixed C:\DADigitizer paths resolve inside this folder.
			Directory.SetCurrentDirectory(Folder);
			Environment.SetEnvironmentVariable("SPOOLER_DIR", Path.Combine(Folder, "spooler"));
			// false means no error when the key is absent; clearing both keys stops one test's
			// keys from reaching the next.
			Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE", false);
			Registry.LocalMachine.DeleteSubKeyTree("SYSTEM", false);
		}

		/// <summary>The base folder's driver files (none where driver is null) and monitor DLL.</summary>
		public void AddBaseFiles(PrinterDriver driver, string stMonitorDll)
		{
			// A null driver gives an empty loop, so driver.stFolder is never read.
			foreach (PrinterFile file in driver == null ? new List<PrinterFile>() : driver.Files)
				File.WriteAllText(@"C:\DADigitizer\Drivers\" + driver.stFolder + @"\" + file.stFile, file.stFile);
			File.WriteAllText(@"C:\DADigitizer\Redirector\" + stMonitorDll, stMonitorDll);
		}

		/// <summary>The spooler stand-in's records, a line each.</summary>
		public string[] Spooler
		{
			get
			{
				string stState = Path.Combine(Folder, "spooler", "spooler.txt");
				// No file yet reads as no records.
				return File.Exists(stState) ? File.ReadAllLines(stState) : new string[0];
			}
		}

		public void LogEvent(string stEvent)
		{
			// Throws instead of recording, so the step logging this event fails; a null stFailOn
			// matches only a null event.
			if (stEvent == stFailOn)
				throw new IOException(stEvent);
			Events.Add(stEvent);
		}

		public void Dispose()
		{
			// On Windows the folder cannot be deleted while it is the current directory.
			Directory.SetCurrentDirectory(Path.GetTempPath());
			Directory.Delete(Folder, true);
		}
	}
}
