/*
 * Holds the install settings for the PDF digitizer printer and fills them from command-line
 * switches. The constructor sets the base path from the registry helper's default folder, then
 * parses the arguments in order. Later switches override earlier ones, and anything absent keeps
 * its default. WriteRegistry and RemoveRegistry pass the base path to PDFDigitizerRegistry with
 * leading and trailing backslashes trimmed.
 */
using System;
using PritaVan.Registry;

namespace PritaVan.Printer
{
    public class PritaVanPrinterOptions
    {
        public bool fShared;

        // parameters
        public string stManufacturerName = "Northwind Imaging Works";
        public bool fSilent = true;
        public bool fInstall = true;
        public string stBasePath = "";
        public string stPrinterName = "Digital PritaVan PDF Digitizer";
        public string stPaperSize = "letter";
        public string stDriver = "PSCRIPT";
        public string stOutFile = "DigitizerOut.PDF";

        public PDFDigitizerRegistry PdfReg = new PDFDigitizerRegistry();

        public PritaVanPrinterOptions(string[] stOptions)
        {
            PdfReg = new PDFDigitizerRegistry();
            // The trailing backslash added here is stripped again by Trim before either registry
            // call.
            stBasePath = PDFDigitizerRegistry.stDefaultFolder + "\\";
            ParseCommandLineOptions(stOptions);
        }

        public void WriteRegistry()
        {
            PdfReg.WriteFoldersToRegistry(stBasePath.Trim(new [] { '\\' }));
        }

        public void RemoveRegistry()
        {
            PdfReg.RemoveFoldersFromRegistry((stBasePath.Trim(new[] { '\\' })), true);
        }

        public bool IsPaperLetterSize()
        {
            // This is an exact, case-sensitive match, so a value taken from /papersize:Letter
            // leaves the result false.
            return (stPaperSize == "letter");
        }

        public void ParseCommandLineOptions(string[] stOptions)
        {
            foreach (string stOption in stOptions)
            {
                // Every '-' in the whole argument becomes '/', values included, and splitting on
                // ':' cuts a value at its first colon. For example, "-outfile:C:\out.pdf" gives
                // key "/outfile" and value "C".
                string[] stLine = stOption.Replace('-', '/').Split(':');
                // Only the key is lowercased. Unrecognized keys, and the switches /defaults, /path
                // and /rsp, fall through with no effect.
                switch (stLine[0].ToLower())
                {
                    case "/silent":
                        fSilent = true;
                        // Silent mode also replaces the registry default base path with the
                        // working directory.
                        stBasePath = Environment.CurrentDirectory + "\\";
                        break;
                    case "/install":
                        fInstall = true;
                        break;
                    case "/defaults":
                        break;
                    case "/uninstall":
                        fInstall = false;
                        break;
                    case "/path":
                        break;
                    case "/outfile":
                        stOutFile = GetValue(stLine, stOutFile);
                        break;
                    case "/driver":
                        stDriver = GetValue(stLine, stDriver);
                        break;
                    case "/rsp":
                        break;
                    case "/nopromptfile":
                        fSilent = true;
                        break;
                    case "/prompt":
                        fSilent = false;
                        break;
                    case "/papersize":
                        stPaperSize = GetValue(stLine, stPaperSize);
                        break;
                    case "/letter":
                        stPaperSize = "letter";
                        break;
                    case "/legal":
                        stPaperSize = "legal";
                        break;

                    case "/shared":
                        fShared = true;
                        break;
                    case "/notshared":
                        fShared = false;
                        break;
                        
                }
            }
        }

        /// <summary>
        /// Returns the text between the first and second colon, or stDefault when there is no colon
        /// or nothing follows it. For example, "/driver:" keeps the current driver.
        /// </summary>
        private string GetValue(string[] stLine, string stDefault)
        {
            string stValue = stDefault;
            if (stLine.GetLength(0) > 1 && stLine[1].Length > 0)
            {
                stValue = stLine[1];
            }
            return stValue;
        }
    }


}
