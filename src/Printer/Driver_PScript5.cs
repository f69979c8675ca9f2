/*
 * Supplies the PostScript 5 file set: the model name, the folder, the driver, data, config and
 * help files, and one shared generic file. It then calls the base class, which completes the path
 * strings from the folder set here.
 */
using System;
using System.IO;

namespace PritaVan.Printer
{
	/// <summary>
	/// Driver_PScript5
	/// 
	/// File set for the PostScript 5 printer driver.
	/// 
	/// </summary>
	public class Driver_PScript5 : PrinterDriver
	{
		#region Printer Driver Virtual Function Overrides

		/// <summary>
		/// SetFiles
		/// </summary>
		protected override void SetFiles()
		{
			stPrinterModel = "DADigitizer";
			stFolder = "PSCRIPT5";
			AddFile("PScript5.dll", PrinterFile.Type.Driver, false);
			AddFile("DADigitizer.ppd", PrinterFile.Type.Data, false);
			AddFile("PS5UI.dll", PrinterFile.Type.Config, false);
			AddFile("PSCRIPT.hlp", PrinterFile.Type.Help, false);
			AddFile("PSCRIPT.NTF", PrinterFile.Type.Generic, true);

			base.SetFiles();
		}

		#endregion
	}
}
