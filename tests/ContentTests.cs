/*
 * Checks that content added through CustomPDF lands in the written file: embedded and cached
 * fonts, plain and raised text, links, chapter and section bookmarks, simple tables and images.
 * Each test builds its content in a callback given to Write. It then reads the produced PDF back
 * with iTextSharp's PdfReader and checks the raw page content, the annotations, the bookmarks or
 * the font dictionaries.
 */
using System;
using System.Linq;
using System.Text;
using iTextSharp.text.pdf;
using Torvavo.CustomPdfGenerator;
using Xunit;

namespace CustomPdfGenerator.Tests;

public class ContentTests : PdfTest
{
	[Fact]
	public void Job3_FontsAreEmbeddedCachedAndReportedBack()
	{
		CustomPDF pdf = NewPdf();
		Assert.Contains("arial", pdf.GetAllowedFonts(), StringComparer.OrdinalIgnoreCase);
		// GetFont reads colours as 0xbbggrr, so 0x0000ff puts 255 in the red component, as checked
		// below. A second call with identical parameters must return the very same Font object
		// from the cache.
		CustomPdfFont red = pdf.GetFont("Arial", 12, FontStyle.Normal, 0x0000ff, FontEncoding.Cp1252);
		Assert.Same(red.Font, pdf.GetFont("Arial", 12, FontStyle.Normal, 0x0000ff, FontEncoding.Cp1252).Font);
		Assert.Equal((255, 0, 0), (red.Font.Color.R, red.Font.Color.G, red.Font.Color.B));
		Assert.True(red.Font.BaseFont.IsEmbedded());

		pdf.Open();
		Context doc = pdf.GetDocumentContext();
		// SetFont records the name, size, style, colour and encoding on the context, so GetFont
		// reports them back exactly as given, with the colour unconverted.
		pdf.SetFont(doc, "Arial", 14, FontStyle.Bold, 0x00ff00, FontEncoding.Cp1252);
		pdf.GetFont(doc, out string name, out float size, out FontStyle style, out uint colour, out FontEncoding encoding);
		Assert.Equal(("Arial", 14f, FontStyle.Bold, 0x00ff00u, FontEncoding.Cp1252), (name, size, style, colour, encoding));
		Assert.Contains("Bold", doc.Font.Font.BaseFont.PostscriptFontName);
		// Setting a ready CustomPdfFont makes the context use that same Font object.
		pdf.SetFont(doc, red);
		Assert.Same(red.Font, doc.Font.Font);
	}

	[Fact]
	public void Job4_TextIsOnThePage()
	{
		PdfReader reader = Write((pdf, doc) =>
		{
			pdf.AddPhrase(doc, "plain");
			pdf.AddPhrase(doc, "raised", 5);
			// A NaN or infinite rise must drop the phrase entirely, so neither its text nor the
			// byte version's text may appear on the page.
			pdf.AddPhrase(doc, "never", float.NaN);
			// The byte overloads are fed Encoding.Unicode bytes, which are UTF-16 little-endian.
			pdf.AddPhrase(doc, Encoding.Unicode.GetBytes("bytes"), float.PositiveInfinity);
			pdf.AddParagraph(doc, "centred", HorizontalAlign.Center);
			pdf.SetFont(doc, "Arial", 10, FontStyle.Normal, 0, FontEncoding.IdentityH);
			pdf.AddParagraph(doc, Encoding.Unicode.GetBytes("Ω"), HorizontalAlign.Right);
		});

		string text = Text(reader, 1);
		Assert.Contains("(plain)", text);
		// Ts is the PDF text-rise operator, here carrying the rise of 5 given to the second
		// phrase.
		Assert.Contains("5 Ts", text);
		Assert.Contains("(centred)", text);
		Assert.DoesNotContain("never", text);
		Assert.DoesNotContain("bytes", text);
		// Omega lies outside Cp1252, so the IdentityH font set just before it must appear among
		// the page's font resources.
		Assert.Contains(Fonts(reader, 1), font => font.Get(PdfName.Encoding).ToString() == "/Identity-H");
	}

	[Fact]
	public void Job5_ExternalAndInternalLinks()
	{
		PdfReader reader = Write((pdf, doc) =>
		{
			pdf.AddPhrase(doc, "target", "dest");
			pdf.AddInternalLink(doc, Encoding.Unicode.GetBytes("go"), Encoding.Unicode.GetBytes("dest"));
			pdf.AddExternalLink(doc, "web", "http://example.com/");
		});

		PdfDictionary[] actions = reader.GetPageN(1).GetAsArray(PdfName.Annots).ArrayList
			.Select(a => ((PdfDictionary)PdfReader.GetPdfObject(a)).GetAsDict(PdfName.A)).ToArray();
		Assert.Contains(actions, a => PdfName.Uri.Equals(a.Get(PdfName.S)) && a.GetAsString(PdfName.Uri).ToString() == "http://example.com/");
		PdfDictionary goTo = Assert.Single(actions, a => PdfName.Goto.Equals(a.Get(PdfName.S)));
		// The GoTo action's destination must resolve to the named destination "dest" that the
		// first phrase created.
		Assert.Equal(reader.GetNamedDestination()["dest"].ToString(), PdfReader.GetPdfObject(goTo.Get(PdfName.D)).ToString());
	}

	[Fact]
	public void Job9_ChaptersAndSectionsAreTextAndBookmarks()
	{
		PdfReader reader = Write((pdf, doc) =>
		{
			Context chapter = pdf.CreateChapter(doc, 1, "Intro", null);
			pdf.AddParagraph(chapter, "chapter text", HorizontalAlign.Left);
			Context section = pdf.CreateSection(chapter, "Part", 10, 2, null);
			pdf.AddParagraph(section, "section text", HorizontalAlign.Left);
			pdf.CreateSection(chapter, Encoding.Unicode.GetBytes("Second"), 10, 2, Encoding.Unicode.GetBytes("Custom"), null);
			// Passing the section adds its whole chapter, because SectionContext.AddToDoc defers
			// to its ChapterContext. The bookmark tree is therefore one chapter with two kids.
			pdf.AddBookmarkSection(section);
		});

		var chapterMark = Assert.Single(SimpleBookmark.GetBookmark(reader));
		// The chapter bookmark carries the number prefix "1. ", and the first section becomes
		// "1.1. Part". The second section's bookmark shows its custom title instead.
		Assert.Equal("1. Intro", chapterMark["Title"]);
		var kids = (System.Collections.Generic.IList<System.util.INullValueDictionary<string, object>>)chapterMark["Kids"];
		Assert.Equal(new[] { "1.1. Part", "Custom" }, kids.Select(k => (string)k["Title"]));
		string text = Text(reader, 1);
		Assert.Contains("(Intro)", text);
		Assert.Contains("(Second)", text);
		Assert.Contains("(section text)", text);
	}

	[Fact]
	public void Job10_SimpleTablesHaveBoldHeadersRowsAndAlternateColours()
	{
		SimpleTableBuilder builder = new SimpleTableBuilder();
		builder.SetHeaders(new[] { "H1", "H2" });
		builder.AddRow(new[] { "b1", "b2" });
		builder.AddRow(new[] { "short" });
		// The short row is padded to the longest row's width with an empty string.
		Assert.Equal("", builder.GetStringTable()[1, 1]);

		PdfReader reader = Write((pdf, doc) =>
		{
			pdf.SetFont(doc, "Arial", 10, FontStyle.Normal, 0x0000ff, FontEncoding.Cp1252);
			pdf.AddSimpleTable(doc, new[] { "A", "B", "C" }, new float[] { 1, 1, 1 }, new[,] { { "r0", "x" }, { "r1", "y" }, { "r2", "z" } }, true, 0x336699, true, HorizontalAlign.Center, VerticalAlign.Middle, 20, 1);
			pdf.AddSimpleTable(doc, builder, new float[] { 1, 1 }, true, 0xcccccc, false, HorizontalAlign.Left, VerticalAlign.Top, 0, 0);
		});

		string text = Text(reader, 1);
		Assert.All(new[] { "(A)", "(C)", "(r2)", "(H2)", "(b2)", "(short)" }, cell => Assert.Contains(cell, text));
		// Read as 0xRRGGBB, 0x336699 becomes the fill 0.2 0.4 0.6 and 0xcccccc becomes 0.8 0.8
		// 0.8. The three counts fix how many cell backgrounds each colour and white fill.
		Assert.Equal(6, text.Split("0.2 0.4 0.6 rg").Length - 1);
		Assert.Equal(3, text.Split("1 1 1 rg").Length - 1);
		Assert.Equal(4, text.Split("0.8 0.8 0.8 rg").Length - 1);
		Assert.Contains(Fonts(reader, 1), font => font.Get(PdfName.Basefont).ToString().EndsWith("Bold"));
		// The context font colour 0x0000ff, read as 0xbbggrr, is red. A 0 0 1 rg fill would mean
		// it had been read as 0xRRGGBB instead, giving blue.
		Assert.DoesNotContain("0 0 1 rg", text);
	}

	[Fact]
	public void Job13_ImagesAlignedAndAtAnAbsolutePosition()
	{
		string image = Gif();
		PdfReader reader = Write((pdf, doc) =>
		{
			pdf.AddImage(doc, image, HorizontalAlign.Right, 1000, true);
			pdf.AddParagraph(doc, "wrapped", HorizontalAlign.Left);
			pdf.AddImage(doc, image, 2000, 100, 200);
		});

		string text = Text(reader, 1);
		// Each image placement draws an XObject with the Do operator, so the two AddImage calls
		// give exactly two.
		Assert.Equal(2, text.Split(" Do").Length - 1);
		// In this cm matrix, 20 0 0 20 is the image's drawn size and 100 200 is the absolute
		// position passed to the second AddImage.
		Assert.Contains("20 0 0 20 100 200 cm", text);
	}
}
