/*
 * Describes printer driver packages as lists of named files and reduces each list to single-file
 * fields plus a null-separated dependent-file string. The PrinterDriver constructor calls the
 * virtual SetFiles. A subclass override sets model, folder and bitness, adds files with AddFile,
 * and then calls base.SetFiles, which runs ResolveFiles over the files collected so far. Files
 * added after that call never reach the string fields.
 */
using System;
using System.Collections.Generic;
using PritaVan.Printer;

namespace PritaVan.Printer
{
    public class PrinterFile
    {
        public enum Type
        {
            Generic,
            Driver,
            Config,
            Data,
            Help
        };

        /// <summary>
        /// When true, ResolveFiles appends this file to stDependentFiles, whatever its type.
        /// </summary>
        public bool fDependent = false;

        public Type nType = Type.Generic;
        public string stFile = "";

        public PrinterFile(string stMyfile, Type nMyType, bool fMyDependent)
        {
            stFile = stMyfile;
            nType = nMyType;
            fDependent = fMyDependent;
        }
    }

    public class PrinterDriver
    {
        public bool f64bit = false;
        /// <summary>
        /// Filled by SetFiles overrides during construction. List order decides which file wins
        /// when two files share a type.
        /// </summary>
        public List<PrinterFile> Files = new List<PrinterFile>();
        public string stPrinterModel = "";

        public string stConfigFile = "";
        public string stDataFile = "";
        public string stDriverFile = "";
        public string stHelpFile = "";

        /// <summary>
        /// ResolveFiles builds this as each dependent name followed by a null character, plus one
        /// closing null. For example, Driver_PScript5_64 gives "PSCRIPT.NTF\0\0", and a package
        /// with no dependent files gives a lone "\0".
        /// </summary>
        public string stDependentFiles = "";

        public string stFolder = "";

        public PrinterDriver()
        {
            // This virtual call runs a derived override before any derived constructor body. Field
            // initializers have already run, but constructor-assigned state has not.
            SetFiles();
        }

        public string Name
        {
            get
            {
                return stPrinterModel;
            }
        }

        protected virtual void SetFiles()
        {
            ResolveFiles();
        }

        public void AddFile(string stFileName, PrinterFile.Type nType, bool fDependent)
        {
            Files.Add(new PrinterFile(stFileName, nType, fDependent));
        }
        
        protected void ResolveFiles()
        {
            // A later file of the same type overwrites an earlier one. Generic files set no field
            // and only matter through fDependent.
            foreach (PrinterFile file in Files)
            {
                switch (file.nType)
                {
                    case PrinterFile.Type.Config:
                        stConfigFile = file.stFile;
                        break;
                    case PrinterFile.Type.Driver:
                        stDriverFile = file.stFile;
                        break;
                    case PrinterFile.Type.Data:
                        stDataFile = file.stFile;
                        break;
                    case PrinterFile.Type.Help:
                        stHelpFile = file.stFile;
                        break;
                    default:
                        break;
                }
                if (file.fDependent)
                {
                    stDependentFiles += file.stFile + '\0';
                }
            }
            // The extra null ends the list, so the string finishes with two nulls. Each call
            // appends to the existing value instead of resetting it.
            stDependentFiles += '\0';
        }
    }

    public class Driver_HPUniversal64 : PrinterDriver
    {
        protected override void SetFiles()
        {
            f64bit = true;

            stPrinterModel = "HPPostScript";
            stFolder = "HP8550";

            AddFile("hpbf402g.dll", PrinterFile.Type.Driver, false);
            AddFile("hpbf402i.pmd", PrinterFile.Type.Data, false);
            AddFile("hpbf402e.dll", PrinterFile.Type.Config, false);
            AddFile("hpbf402e.hlp", PrinterFile.Type.Help, false);

            AddFile("hpbafd32.dll", PrinterFile.Type.Generic, true);
            AddFile("hpbftm32.dll", PrinterFile.Type.Generic, true);
            AddFile("HPLJ8550.cfg", PrinterFile.Type.Generic, true);
            AddFile("hpcdmc32.dll", PrinterFile.Type.Generic, true);
            AddFile("hpbcfgre.dll", PrinterFile.Type.Generic, true);
            AddFile("hpdcmon.dll", PrinterFile.Type.Generic, true);

            // Must follow the AddFile calls, because only files already in the list are resolved.
            base.SetFiles();
        }
    }

    public class Driver_PScript5_64 : PrinterDriver
    {
        protected override void SetFiles()
        {
            stPrinterModel = "DADigitizer";
            stFolder = "PSCRIPT5_64";
            f64bit = true;

            AddFile("PScript5.dll", PrinterFile.Type.Driver, false);
            AddFile("DADigitizer.ppd", PrinterFile.Type.Data, false);
            AddFile("PS5UI.dll", PrinterFile.Type.Config, false);
            AddFile("PSCRIPT.hlp", PrinterFile.Type.Help, false);
            AddFile("PSCRIPT.NTF", PrinterFile.Type.Generic, true);
            
            base.SetFiles();
        }
    }
}
