/*
 * Tests the registry wrappers inside a Sandbox, which starts with empty SOFTWARE and SYSTEM keys.
 * Each test writes values, reads them back through the wrapper's getters, and then removes them,
 * checking both the registry and the folders on disk. The HP8550 test needs no sandbox because it
 * only reads the driver's file names.
 */
using System.IO;
using PritaVan.Printer;
using PritaVan.Registry;
using Xunit;

namespace PritaVan.Tests
{
	public class RegistryTests
	{
		[Fact]
		public void PDFDigitizerRegistry_writes_reads_back_and_removes_its_folders()
		{
			using (new Sandbox())
			{
				PDFDigitizerRegistry reg = new PDFDigitizerRegistry();
				// A fresh Sandbox has deleted SOFTWARE, so nothing is installed yet.
				Assert.False(reg.IsInstalled());

				// Writing the install folder also sets the output folder to its Out subfolder, and
				// the paper size defaults to letter.
				Assert.True(reg.WriteFoldersToRegistry(@"C:\Digitizer"));
				Assert.True(reg.IsInstalled());
				Assert.Equal(@"C:\Digitizer", reg.GetInstallFolder());
				Assert.Equal(@"C:\Digitizer\Out", reg.GetPrinterOutputFolder());
				Assert.Equal("letter", reg.GetPaperSize());
				Assert.True(reg.SavePaperSize("legal"));
				Assert.Equal("legal", reg.GetPaperSize());

				// Removal deletes the Out folder as well as the keys. GetPaperSize then returns an
				// empty string, not the letter default.
				Assert.True(reg.RemoveFoldersFromRegistry("", true));
				Assert.False(reg.IsInstalled());
				Assert.False(Directory.Exists(@"C:\Digitizer\Out"));
				Assert.Equal("", reg.GetPaperSize());
			}
		}

		[Fact]
		public void WHSWebServiceRegistry_writes_SqlExpress_and_OleDb_connection_strings()
		{
			using (new Sandbox())
			{
				WHSWebServiceRegistry reg = new WHSWebServiceRegistry();

				// With true, the connection string is a SQL Express AttachDbFilename string, and
				// GetDatabasePath reads the file path back out of it.
				Assert.True(reg.WriteConnectionString(@"D:\Data\Store.mdf", true));
				Assert.Equal(@"Data Source=.\SQLEXPRESS;AttachDbFilename=D:\Data\Store.mdf;Integrated Security=True;" +
					"User Instance=True;Asynchronous Processing=true", reg.GetConnectionString());
				Assert.Equal(@"D:\Data\Store.mdf", reg.GetDatabasePath());

				// An empty path falls back to the default database
				Assert.True(reg.WriteConnectionString("", false));
				Assert.Equal(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\Inetpub\wwwroot\DAWebService\App_Data\PritaVanStore.mdb;" +
					"Persist Security Info=True", reg.GetConnectionString());
				Assert.Equal(@"C:\Inetpub\wwwroot\DAWebService\App_Data\PritaVanStore.mdb", reg.GetDatabasePath());
			}
		}

		[Fact]
		public void WHSRegistry_removal_keeps_the_data_when_asked()
		{
			using (new Sandbox())
			{
				WHSRegistry reg = new WHSRegistry(@"C:\Home");
				// The Vault folder is expected to exist under C:\Home once both writes have run.
				Assert.True(reg.WriteFoldersToRegistry(""));
				Assert.True(new WHSWebServiceRegistry().WriteConnectionString("", true));
				Assert.True(Directory.Exists(@"C:\Home\Vault"));

				// With true, removal keeps the Vault folder and the install folder value. A second
				// call with false deletes both folders and clears the value.
				Assert.True(reg.RemoveFoldersFromRegistry("", true));
				Assert.True(Directory.Exists(@"C:\Home\Vault"));
				Assert.Equal(@"C:\Home", reg.GetInstallFolder());

				Assert.True(reg.RemoveFoldersFromRegistry("", false));
				Assert.False(Directory.Exists(@"C:\Home\Vault"));
				Assert.False(Directory.Exists(@"C:\Home"));
				Assert.Equal("", reg.GetInstallFolder());
			}
		}

		[Fact]
		public void PrinterDriver_resolves_the_HP8550_file_set()
		{
			PrinterDriver driver = new Driver_HP8550();

			Assert.Equal("hpbf402g.dll", driver.stDriverFile);
			Assert.Equal("hpbf402i.pmd", driver.stDataFile);
			Assert.Equal("hpbf402e.dll", driver.stConfigFile);
			Assert.Equal("hpbf402e.hlp", driver.stHelpFile);
			// Dependent files form a single NUL-separated list that ends with a double NUL.
			Assert.Equal("hpbafd32.dll\0hpbftm32.dll\0HPLJ8550.cfg\0hpcdmc32.dll\0hpbcfgre.dll\0hpdcmon.dll\0\0",
				driver.stDependentFiles);
		}
	}
}
