/*
 * Checks that PritaVanPrinterOptions reads its arguments in order, so a later option overrides an
 * earlier one.
 */
using System;
using PritaVan.Printer;
using Xunit;

namespace PritaVan.Tests
{
	public class OptionsTests
	{
		[Fact]
		public void Options_are_parsed_in_order_and_an_empty_value_keeps_the_default()
		{
			PritaVanPrinterOptions options = new PritaVanPrinterOptions(new[] {
				"Printer.exe", "/silent", "/uninstall", "/driver:HP8550", "/outfile:Scan.pdf", "/shared", "-legal", "/prompt", "/notshared" });

			Assert.False(options.fInstall);
			Assert.Equal("HP8550", options.stDriver);
			Assert.Equal("Scan.pdf", options.stOutFile);
			Assert.Equal("legal", options.stPaperSize);
			Assert.False(options.fSilent);
			Assert.False(options.fShared);
			Assert.Equal(Environment.CurrentDirectory + "\\", options.stBasePath);

			// An empty /outfile: value keeps the default name, DigitizerOut.PDF.
			Assert.Equal("DigitizerOut.PDF", new PritaVanPrinterOptions(new[] { "/outfile:" }).stOutFile);
		}
	}
}
