/*
 * These tests run the library end to end and check the saved file. Most build a document through
 * the shared Write helper, and a few drive the open and close steps by hand. Each then reopens the
 * file with PdfReader and checks pages, text, metadata, encryption or PDF/A structure. Setup such
 * as layout, margins, metadata, compression and encryption is done before Open. Text checks look
 * for literal strings in parentheses, which is how content streams write text operands.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using iTextSharp.text.pdf;
using Torvavo.CustomPdfGenerator;
using Xunit;

namespace CustomPdfGenerator.Tests;

public class DocumentTests : PdfTest
{
	[Fact]
	public void Job1_WritesAReadableDocument()
	{
		// A single paragraph on a default document must give exactly one page whose content holds
		// the literal operand (Hello).
		PdfReader reader = Write((pdf, doc) => pdf.AddParagraph(doc, "Hello", HorizontalAlign.Left));

		Assert.Equal(1, reader.NumberOfPages);
		Assert.Contains("(Hello)", Text(reader, 1));
	}

	[Fact]
	public void Job1_WrongToolkitCodeThrowsAndWritesNoFile()
	{
		// The constructor itself checks the toolkit code, so the failure comes before Open and no
		// output file may appear at the target path.
		LvException error = Assert.Throws<LvException>(() => new CustomPDF("wrong", PathOf("out.pdf"), "", PdfType.PDF, false));

		Assert.Equal(LvErrorCode.NotAuthorised, error.Code);
		Assert.False(File.Exists(PathOf("out.pdf")));
	}

	[Fact]
	public void Job2_LicenceInformationComesFromThisMachineAndTheProduct()
	{
		// Without an installed licence, both calls report Unlicensed; they differ only in the last
		// constructor argument.
		Assert.Equal("Unlicensed", NewPdf().GetLicenseType());
		Assert.Equal("Unlicensed", new CustomPDF(Auth, PathOf("d.pdf"), "", PdfType.PDF, true).GetLicenseType());
		Assert.Equal(Environment.MachineName, CustomPDF.GetMachineName());
		Assert.NotEmpty(CustomPDF.GetMachineID());
		Assert.Contains(Path.Combine("Developer", "3.0.0"), CustomPDF.GetLocalLicensePath(false));
		Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CustomPDF.GetSystemLicensePath(true));
		Assert.Contains("Deployment", CustomPDF.GetSystemLicensePath(true));

		// Made-up credentials must make the download fail with some exception, and that failure
		// must leave no licence file at the local path checked next.
		Assert.ThrowsAny<Exception>(() => CustomPDF.DownloadLicense("user", "password", "company", "1234", false));
		Assert.False(File.Exists(CustomPDF.GetLocalLicensePath(false)));
	}

	[Fact]
	public void Job6_MetadataIsWrittenAndEmptyValuesAreSkipped()
	{
		// Values arrive as UTF-16 byte arrays (Encoding.Unicode). The empty subject must be
		// dropped rather than written, so the Info dictionary gets no Subject key at all.
		PdfReader reader = Write((pdf, doc) => pdf.AddParagraph(doc, "x", HorizontalAlign.Left),
			pdf => pdf.AddMetaData(Encoding.Unicode.GetBytes("Title"), Encoding.Unicode.GetBytes(""), Encoding.Unicode.GetBytes("k1 k2"), Encoding.Unicode.GetBytes("Author"), Encoding.Unicode.GetBytes("Creator")));

		Assert.Equal("Title", reader.Info["Title"]);
		Assert.Equal("k1 k2", reader.Info["Keywords"]);
		Assert.Equal("Author", reader.Info["Author"]);
		Assert.Equal("Creator", reader.Info["Creator"]);
		Assert.False(reader.Info.ContainsKey("Subject"));
	}

	[Fact]
	public void Job12_PageSizesOrientationsAndBreaks()
	{
		PdfReader reader = Write((pdf, doc) =>
		{
			pdf.AddParagraph(doc, "a4", HorizontalAlign.Left);
			// A layout applies to the next page created. A4 with true from setup gives page 1 at
			// 595 by 842 points. Letter with false gives page 2 at 792 by 612, which is landscape.
			// The 300 by 400 overload sizes page 3.
			pdf.SetNextPageLayout(Torvavo.CustomPdfGenerator.PageSize.Letter, false);
			pdf.NewPage(doc);
			pdf.AddParagraph(doc, "letter", HorizontalAlign.Left);
			pdf.SetNextPageLayout(300, 400);
			pdf.NewPage(doc);
			pdf.AddParagraph(doc, "custom", HorizontalAlign.Left);
		}, pdf =>
		{
			pdf.SetMargin(20, 20, 20, 20);
			pdf.SetNextPageLayout(Torvavo.CustomPdfGenerator.PageSize.A4, true);
		});

		Assert.Equal(3, reader.NumberOfPages);
		Assert.Equal((595f, 842f), (reader.GetPageSize(1).Width, reader.GetPageSize(1).Height));
		Assert.Equal((792f, 612f), (reader.GetPageSize(2).Width, reader.GetPageSize(2).Height));
		Assert.Equal((300f, 400f), (reader.GetPageSize(3).Width, reader.GetPageSize(3).Height));
		Assert.Contains("(letter)", Text(reader, 2));
	}

	[Fact]
	public void Job16_EncryptedFileOpensOnlyWithThePasswordAlsoWithAFooter()
	{
		CustomPDF pdf = NewPdf();
		pdf.SetEncryption(PdfWriter.STANDARD_ENCRYPTION_128, "user", "owner", PdfWriter.AllowPrinting);
		pdf.AddSimpleHeaderFooter("Head", "", "", "Foot");
		pdf.Open();
		pdf.AddParagraph(pdf.GetDocumentContext(), "secret", HorizontalAlign.Left);
		// Encryption must be set before Open. This second call is refused, while the first
		// settings still govern the file closed below.
		LvException error = Assert.Throws<LvException>(() => pdf.SetEncryption(PdfWriter.STANDARD_ENCRYPTION_128, "u", "o", 0));
		pdf.Close();

		Assert.Equal(LvErrorCode.SetEncryptionBeforeOpen, error.Code);
		// Opening without a password fails. The user password alone is enough to read both the
		// body text and the footer drawn for the page.
		Assert.Throws<BadPasswordException>(() => new PdfReader(PathOf("out.pdf")));
		PdfReader reader = new PdfReader(PathOf("out.pdf"), Encoding.ASCII.GetBytes("user"));
		Assert.Contains("(Foot)", Text(reader, 1));
		Assert.Contains("(secret)", Text(reader, 1));
	}

	[Fact]
	public void Job17_CompressedFileStillReads()
	{
		// Compress(true) must make the writer use object streams, which show as /ObjStm in the raw
		// bytes. Latin-1 maps each byte to one char, so the search works on binary data.
		PdfReader reader = Write((pdf, doc) => pdf.AddParagraph(doc, "small", HorizontalAlign.Left), pdf => pdf.Compress(true));

		Assert.Contains("/ObjStm", File.ReadAllText(PathOf("out.pdf"), Encoding.Latin1));
		Assert.Contains("(small)", Text(reader, 1));
	}

	[Fact]
	public void Job18_PdfA1bHasTheOutputIntentXmpAndEmbeddedFonts()
	{
		PdfReader reader = Write((pdf, doc) =>
		{
			Context chapter = pdf.CreateChapter(doc, 1, "Chapter", null);
			// A PDF/A-1b document refuses a section with a custom bookmark title, yet accepts the
			// same section without one.
			LvException error = Assert.Throws<LvException>(() => pdf.CreateSection(chapter, "Section", 0, 2, "Custom", null));
			Assert.Equal(LvErrorCode.NoCustomBookmarkPDFA, error.Code);
			pdf.CreateSection(chapter, "Section", 0, 2, null);
			pdf.AddBookmarkSection(chapter);
		}, pdf => pdf.AddMetaData("Title", "Subject", "one two", "Author", "Creator"), type: PdfType.PDF_A_1b);

		PdfDictionary intent = reader.Catalog.GetAsArray(PdfName.Outputintents).GetAsDict(0);
		// The embedded output profile must match the sRGB.icc resource byte for byte. The relative
		// path climbs four folders from the test run directory to reach src.
		byte[] profile = PdfReader.GetStreamBytes((PrStream)PdfReader.GetPdfObject(intent.Get(PdfName.Destoutputprofile)));
		Assert.Equal(File.ReadAllBytes("../../../../src/Resources/sRGB.icc"), profile);
		string xmp = Encoding.UTF8.GetString(reader.Metadata);
		Assert.Contains("<pdf:Keywords>one two</pdf:Keywords>", xmp);
		Assert.Contains("pdfaid:part", xmp);
		// Each font on page 1 must have a FontFile2 entry, which is an embedded TrueType program,
		// since PDF/A needs every font embedded.
		Assert.All(Fonts(reader, 1), font => Assert.NotNull(font.GetAsDict(PdfName.Fontdescriptor).Get(PdfName.Fontfile2)));
	}

	[Fact]
	public void Job19_EveryPageCarriesTheUnlicensedNotice()
	{
		PdfReader reader = Write((pdf, doc) =>
		{
			pdf.AddParagraph(doc, "one", HorizontalAlign.Left);
			pdf.NewPage(doc);
			pdf.AddParagraph(doc, "two", HorizontalAlign.Left);
		});

		Assert.Equal(2, reader.NumberOfPages);
		// Without a licence, the notice is stamped on each page, not only on the first.
		Assert.All(new[] { 1, 2 }, page => Assert.Contains("(Created with an unlicensed copy)", Text(reader, page)));
	}
}
