using System;

namespace PritaVan.Printer
{
   public class Driver_HP8550 : PrinterDriver
   {
      /// <summary>
      /// Declares the HP8550 file set. Model and folder must be assigned and files added before
      /// base.SetFiles runs at the end.
      /// </summary>
      protected override void SetFiles()
      {
         stPrinterModel = "HPPostScript";

         stFolder = "HP8550";
         
         AddFile("hpbf402g.dll", PrinterFile.Type.Driver, false);
         AddFile("hpbf402i.pmd", PrinterFile.Type.Data, false);
         AddFile("hpbf402e.dll", PrinterFile.Type.Config, false);

         // Generic means that the file does not belong to this driver specifically
         // and should not be deleted if still in use by another driver or program.
         AddFile("hpbf402e.hlp", PrinterFile.Type.Help, false);
         // These names and their order match the set hard-coded in
         // PrinterDriverManager.AddPrinterDriverOldX, so change both together.
         AddFile("hpbafd32.dll", PrinterFile.Type.Generic, true);
         AddFile("hpbftm32.dll", PrinterFile.Type.Generic, true);
         AddFile("HPLJ8550.cfg", PrinterFile.Type.Generic, true);
         AddFile("hpcdmc32.dll", PrinterFile.Type.Generic, true);
         AddFile("hpbcfgre.dll", PrinterFile.Type.Generic, true);
         AddFile("hpdcmon.dll", PrinterFile.Type.Generic, true);

         base.SetFiles(); // Folders set above so we call the Base class to complete the path strings
      }
   }

}
