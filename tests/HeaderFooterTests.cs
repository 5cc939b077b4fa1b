/*
 * These tests cover page decorations: simple and table-based headers and footers, page and
 * timestamp tokens, per-page exclusions, watermarks and imported pages. Pages fills a document
 * with numbered body pages, and Band wraps text in a one-column table used as a header or footer.
 * Decorations are configured before Open. Each page's content, with the forms it draws, is then
 * searched for the expected literal strings.
 */
using System;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Torvavo.CustomPdfGenerator;
using Xunit;

namespace CustomPdfGenerator.Tests;

public class HeaderFooterTests : PdfTest
{
	/// <summary>
	/// A new page is started before every paragraph except the first, so count equals the page
	/// total and page N holds (bodyN).
	/// </summary>
	private static void Pages(CustomPDF pdf, Context doc, int count)
	{
		for (int page = 1; page <= count; page++)
		{
			if (page > 1)
				pdf.NewPage(doc);
			pdf.AddParagraph(doc, "body" + page, HorizontalAlign.Left);
		}
	}

	private static TableBuilder Band(string text)
	{
		// One column at 100 percent width with one relative width, so the single added cell fills
		// the whole band.
		TableFormatting formatting = new TableFormatting { NumberOfColumns = 1, WidthPercentage = 100, RelativeWidths = new float[] { 1 } };
		return new TableBuilder(formatting).AddCell(new CellFormatting(), text);
	}

	[Fact]
	public void Job7_SimpleHeaderAndFooterOnEveryPage()
	{
		CustomPDF late = null;
		PdfReader reader = Write((pdf, doc) =>
		{
			late = pdf;
			Pages(pdf, doc, 2);
			// Inside the content callback the document is already open, so both simple
			// header/footer calls must be refused, each with its own code.
			Assert.Equal(LvErrorCode.AddSimpleHeaderFooterBeforeOpen, Assert.Throws<LvException>(() => pdf.AddSimpleHeaderFooter("a", "b", "c", "d")).Code);
			Assert.Equal(LvErrorCode.SetSimpleHeaderFooterFontBeforeOpen, Assert.Throws<LvException>(() => pdf.SetSimpleHeaderFooterFont("Arial", 8, FontStyle.Normal, 0, FontEncoding.Cp1252)).Code);
		}, pdf =>
		{
			pdf.SetSimpleHeaderFooterFont("Arial", 9, FontStyle.Bold, 0, FontEncoding.Cp1252);
			pdf.AddSimpleHeaderFooter("Title", "Left", "Right", "Foot");
		});

		for (int page = 1; page <= 2; page++)
		{
			string text = Text(reader, page);
			// Every page shows all four simple texts plus a page-of-total line, and the total is 2
			// for this two-page document.
			Assert.All(new[] { "(Title)", "(Left)", "(Right)", "(Foot)", "(Page " + page + " of 2)" }, part => Assert.Contains(part, text));
			// The date is matched loosely as digits/digits/four-digit year, so the check does not
			// depend on today's date.
			Assert.Matches(@"\(\d+/\d+/\d{4}", text);
		}
	}

	[Fact]
	public void Job8_OwnHeaderAndFooterTokensAndExclusions()
	{
		PdfReader reader = Write((pdf, doc) => Pages(pdf, doc, 3), pdf =>
		{
			// Going by the asserts below, <P> and <PT> become the page number and page total, and
			// <TIMESTAMP yyyy> becomes the year.
			pdf.SetHeader(Band("<P>/<PT> <TIMESTAMP yyyy>"));
			pdf.SetFooter(Band("Footer <TIMESTAMP>"));
			pdf.SetHeaderFooterOffsets(20, 30);
			// This exclusion removes both header and footer from page 2. A second exclusion for
			// the same page is refused rather than merged.
			pdf.AddHeaderFooterExclusion(2, false, false, true);
			Assert.Equal(LvErrorCode.PageExclusionExists, Assert.Throws<LvException>(() => pdf.AddHeaderFooterExclusion(2, true, true, false)).Code);
		});

		string year = DateTime.Now.Year.ToString();
		// Numbering counts only decorated pages. Of three pages, page 1 shows 1/2 and page 3 shows
		// 2/2, because the excluded page 2 is skipped.
		Assert.Contains("(1/2 " + year + ")", Text(reader, 1));
		Assert.DoesNotContain("Footer", Text(reader, 2));
		Assert.DoesNotContain(year + ")", Text(reader, 2));
		Assert.Contains("(2/2 " + year + ")", Text(reader, 3));
		// A bare <TIMESTAMP> expands to a date followed by a space and more text, unlike the
		// year-only form.
		Assert.Matches(@"\(Footer \d+/\d+/\d{4} ", Text(reader, 3));
	}

	[Fact]
	public void PageTokenOnAShownExcludedPageThrows()
	{
		CustomPDF pdf = NewPdf();
		// A footer page token with page 1 wholly excluded makes Close fail with FooterTokenError.
		pdf.SetFooter(Band("<P>"));
		pdf.AddHeaderFooterExclusion(1, true, true, true);
		pdf.Open();
		pdf.AddParagraph(pdf.GetDocumentContext(), "x", HorizontalAlign.Left);

		Assert.Equal(LvErrorCode.FooterTokenError, Assert.Throws<LvException>(() => pdf.Close()).Code);
		// The failed Close must leave no .tmp file beside the target. The fresh document written
		// next must still work, so no state carries over.
		Assert.False(System.IO.File.Exists(PathOf("out.pdf.tmp")));
		Assert.Contains("(again)", Text(Write((again, doc) => again.AddParagraph(doc, "x", HorizontalAlign.Left), again => again.SetFooter(Band("again"))), 1));
	}

	[Fact]
	public void Job14_WatermarksAreRefusedWhileUnlicensed()
	{
		CustomPDF pdf = NewPdf();

		// Both watermark entry points reject an unlicensed copy with the same code.
		Assert.Equal(LvErrorCode.WatermarkNoLicense, Assert.Throws<LvException>(() => pdf.AddWatermark(Gif(), 100, 0, 0)).Code);
		Assert.Equal(LvErrorCode.WatermarkNoLicense, Assert.Throws<LvException>(() => pdf.AddWatermark_AutoScale_AutoPosition(Gif())).Code);
	}

	[Fact]
	public void WatermarkIsDrawnFittedAndCentredOnEveryPage()
	{
		// The handler is wired to a raw iTextSharp writer, so the watermark drawing runs without
		// going through CustomPDF and the licence refusal shown above.
		Document document = new Document(iTextSharp.text.PageSize.A4);
		PdfWriter writer = PdfWriter.GetInstance(document, new System.IO.FileStream(PathOf("mark.pdf"), System.IO.FileMode.Create));
		PageEventHandler handler = new PageEventHandler(writer, PdfType.PDF, false, false, new Font(), new HeaderFooterData());
		writer.PageEvent = handler;
		// Watermarking is switched on and the image set before the document opens, so the handler
		// draws it on both pages.
		handler.Watermark(true);
		handler.ChangeWatermark(writer, Gif());
		document.Open();
		document.Add(new Paragraph("one"));
		document.NewPage();
		document.Add(new Paragraph("two"));
		document.Close();

		PdfReader reader = new PdfReader(PathOf("mark.pdf"));
		// The one-pixel image is scaled to the A4 width, 595 by 595 points, and centred
		// vertically. (842 - 595) / 2 = 123.5 gives the y offset in the cm matrix.
		Assert.All(new[] { 1, 2 }, page => Assert.Contains("595 0 0 595 0 123.5 cm", Text(reader, page)));
	}

	[Fact]
	public void Job15_ImportedPagesWithListsPasswordsScalingAndFooterChoices()
	{
		// Two source files are built: plain with two pages, and locked with four pages and only an
		// owner password.
		foreach ((string name, string owner, int count) in new[] { ("plain.pdf", (string)null, 2), ("locked.pdf", "owner", 4) })
		{
			CustomPDF source = NewPdf(name);
			if (owner != null)
				source.SetEncryption(PdfWriter.STANDARD_ENCRYPTION_128, null, owner, PdfWriter.AllowPrinting);
			source.Open();
			Pages(source, source.GetDocumentContext(), count);
			source.Close();
		}
		string locked = PathOf("locked.pdf");

		PdfReader reader = Write((pdf, doc) =>
		{
			pdf.AddExistingPDFContent(PathOf("plain.pdf"));
			// Pages 1, 3 and 4 of the locked file are imported with the owner password and fitted
			// while keeping their aspect ratio.
			pdf.AddExistingPDFContent(locked, "1,3-4", "owner", true, false, true, ScaleOption.AutoFitMaintainAspectRatio);
			// Malformed ranges are each refused with their own code: a non-number, a descending
			// range, and a range with more than one dash.
			foreach ((string pages, LvErrorCode code) in new[] { ("a", LvErrorCode.PageRangeNaN), ("4-2", LvErrorCode.PageRangeInvalidOrder), ("1-2-3", LvErrorCode.PageRangeInvalidCount) })
				Assert.Equal(code, Assert.Throws<LvException>(() => pdf.AddExistingPDFContent(locked, pages, "owner", true, true, false, ScaleOption.None)).Code);
		}, pdf =>
		{
			pdf.SetNextPageLayout(Torvavo.CustomPdfGenerator.PageSize.A5, true);
			pdf.AddSimpleHeaderFooter("Head", "", "", "Foot");
		});

		// Two plain pages plus three chosen locked pages give five pages.
		Assert.Equal(5, reader.NumberOfPages);
		// The plain pages carry the simple footer numbered against 2 pages. Per the asserts below,
		// the locked pages keep the header but show no footer.
		Assert.Contains("(Page 2 of 2)", Text(reader, 2));
		Assert.Contains("(body2)", Text(reader, 2));
		Assert.Contains("(body1)", Text(reader, 3));
		Assert.Contains("(body3)", Text(reader, 4));
		Assert.Contains("(body4)", Text(reader, 5));
		Assert.All(new[] { 3, 4, 5 }, page => Assert.DoesNotContain("(Foot)", Text(reader, page)));
		Assert.Contains("(Head)", Text(reader, 5));
		// A5 is 420 by 595 points, and 0.70588 is 420/595. That factor fits a 595-point-wide
		// source to the A5 width, and the same factor on both axes keeps the aspect ratio.
		Assert.Contains("0.70588 0 0 0.70588 0 0 cm", Text(reader, 3));
	}
}
