using System;

namespace PritaVan.Printer
{
   public class Driver_PScript5_64 : PrinterDriver
   {

      protected override void SetFiles()
      {
         stPrinterModel = "PostScript";

         stFolder = "PSCRIPT5";

         AddFile("pscript5.dll", PrinterFile.Type.Driver, true);
         AddFile("pscript.hlp", PrinterFile.Type.Help, true);
         AddFile("pscript.ntf", PrinterFile.Type.Config, true);
         AddFile("ntf002.gpd", PrinterFile.Type.Data, true);
         AddFile("ntf003.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf004.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf005.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf006.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf007.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf008.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf009.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf010.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf011.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf012.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf013.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf014.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf015.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf016.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf017.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf018.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf019.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf020.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf021.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf022.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf023.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf024.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf025.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf026.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf027.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf028.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf029.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf030.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf031.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf032.gpd", PrinterFile.Type.Generic, true);
         AddFile("ntf033.gpd", PrinterFile.Type.Generic, true);

         base.SetFiles(); // Folders set above so we call the Base class to complete the path strings
      }
   }


}
