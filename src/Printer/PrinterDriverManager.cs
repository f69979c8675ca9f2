/*
 * Registers and removes a printer driver with the Windows spooler through winspool.drv. The
 * constructor keeps the driver's file set, the directory its files sit in and the environment
 * name. AddPrinterDriverEx builds a level-3 driver-info structure from these for
 * AddPrinterDriverA, and DeletePrinterDriverX removes the driver by name and environment. Each
 * method logs the outcome and returns the spooler's success flag, leaving the caller to decide how
 * to react.
 */
using System;
using System.Runtime.InteropServices;


namespace PritaVan.Printer
{
   public class PrinterDriverManager
   {
      /// <summary>
      /// The fields must stay in the spooler's DRIVER_INFO_3 order, because Sequential layout
      /// marshals them in declaration order; each string is sent as an ANSI pointer to match the A
      /// entry points.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
      public struct DRIVER_INFO_3A
      {
         public UInt32 cVersion;
         [MarshalAs(UnmanagedType.LPStr)]
         public String pName;
         [MarshalAs(UnmanagedType.LPStr)]
         public String pEnvironment;
         [MarshalAs(UnmanagedType.LPStr)]
         public String pDriverPath;
         [MarshalAs(UnmanagedType.LPStr)]
         public String pDataFile;
         [MarshalAs(UnmanagedType.LPStr)]
         public String pConfigFile;
         [MarshalAs(UnmanagedType.LPStr)]
         public String pHelpFile;
         [MarshalAs(UnmanagedType.LPStr)]
         public String pDependentFiles;
         [MarshalAs(UnmanagedType.LPStr)]
         public String pMonitorName;
         [MarshalAs(UnmanagedType.LPStr)]
         public String pDefaultDataType;
      }


      /// <summary>
      /// Level 3 makes the spooler read the structure as DRIVER_INFO_3, and a null server name
      /// means the local machine.
      /// </summary>
      [DllImport("winspool.drv", EntryPoint = "AddPrinterDriverA")]
      public static extern bool AddPrinterDriverA(
        String stServerName,               // Ansi string containing the server name
        int nLevel,                        // Specifies the version of the structure to which cvtDriverInfo points
        [In, Out, MarshalAs(UnmanagedType.Struct)]
                  ref DRIVER_INFO_3A driverInfo     // pointer to DRIVER_INFO_3A structure
         );

      [DllImport("winspool.drv", EntryPoint = "DeletePrinterDriverA")]
      public static extern bool DeletePrinterDriverA(
        String stServerName,               // Ansi string containing the server name
        String stEnvironment,              // Ansi string containing the environment
        String stDriverName                // Ansi string containing the driver name
         );

      /// <summary>
      /// File names are appended directly to this directory, so it needs a trailing separator:
      /// "C:\\Drivers\\" plus "PScript5.dll" gives a full path.
      /// </summary>
      protected String stDriverDirectory = "";
      protected String stEnvironment = "";
      protected PrinterDriver Driver;
      protected ILog Log;


      public PrinterDriverManager(PrinterDriver printerDriver, string stDriverDir,
         string stEnv, ILog log)
      {

         Driver = printerDriver;
         stDriverDirectory = stDriverDir;
         stEnvironment = stEnv;
         Log = log;
      }

      public bool AddPrinterDriverEx()
      {
         DRIVER_INFO_3A driverInfo = new DRIVER_INFO_3A ();
         driverInfo.cVersion     = 3 ;
         driverInfo.pConfigFile  = stDriverDirectory + Driver.stConfigFile;
         driverInfo.pDataFile    = stDriverDirectory + Driver.stDataFile;
         // Unlike the four main files, the dependent files get no directory prefix here.
         driverInfo.pDependentFiles = Driver.stDependentFiles;
         driverInfo.pDriverPath  = stDriverDirectory + Driver.stDriverFile;
         driverInfo.pEnvironment = stEnvironment;
         driverInfo.pHelpFile    = stDriverDirectory + Driver.stHelpFile;
         driverInfo.pMonitorName = null;
         driverInfo.pName        = Driver.Name;
         // RAW makes the spooler pass jobs to the port unchanged by default.
         driverInfo.pDefaultDataType = "RAW";

         bool Rc = AddPrinterDriverA(null, 3, ref driverInfo);

         if (Rc)
            Log.LogEvent("Printer Driver Added: " + Driver.Name);
         else
            Log.LogEvent("Error: Printer Driver NOT Added: " + Driver.Name);

         return Rc;
      }

      public bool DeletePrinterDriverX()
      {
         bool Rc = false;

         Rc = DeletePrinterDriverA(null, stEnvironment, Driver.Name);

         if( Rc)
            Log.LogEvent("Printer Driver Deleted: " + Driver.Name);
         else
            Log.LogEvent("Error: Printer Driver NOT Deleted: " + Driver.Name);

         return Rc;
      }

      /// <summary>
      /// Works like AddPrinterDriverEx, but uses the HP8550 file names written out here instead of
      /// Driver's properties; only the name comes from Driver.
      /// </summary>
      public bool AddPrinterDriverOldX()
      {
         DRIVER_INFO_3A driverInfo = new DRIVER_INFO_3A();
         driverInfo.cVersion = 3;
         driverInfo.pConfigFile = stDriverDirectory + "hpbf402e.dll";
         driverInfo.pDataFile = stDriverDirectory + "hpbf402i.pmd";
         // The names are separated by null characters and the list ends with one more, which is
         // the double-null form the spooler expects.
         driverInfo.pDependentFiles = "hpbafd32.dll\0hpbftm32.dll\0HPLJ8550.cfg\0hpcdmc32.dll\0hpbcfgre.dll\0hpdcmon.dll\0\0";
         driverInfo.pDriverPath = stDriverDirectory + "hpbf402g.dll";
         driverInfo.pEnvironment = stEnvironment;
         driverInfo.pHelpFile = stDriverDirectory + "hpbf402e.hlp";
         driverInfo.pMonitorName = null;
         driverInfo.pName = Driver.Name;
         driverInfo.pDefaultDataType = "RAW"; 

         bool Rc = AddPrinterDriverA(null, 3, ref driverInfo);

         if (Rc)
            Log.LogEvent("Printer Driver Added: " + Driver.Name);
         else
            Log.LogEvent("Error: Printer Driver NOT Added: " + Driver.Name);

         return Rc;
      }

   }

}
