/*
 * Writes a short PDF to the path in the first argument, or to example.pdf in the working folder,
 * and then prints the full path of the file it wrote.
 */
using System;
using Torvavo.CustomPdfGenerator;

namespace Example
{
	/// <summary>
	/// Plays the LabVIEW caller: writes a short document to the path it is given.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			string path = args.Length > 0 ? args[0] : "example.pdf";
			CustomPDF pdf = new CustomPDF("TOOLKIT_AUTH_PLACEHOLDER", path, "", PdfType.PDF, false);
			// This call comes before Open, because LvErrorCode.AddSimpleHeaderFooterBeforeOpen
			// requires a simple header and footer to be added before the document is opened.
			pdf.AddSimpleHeaderFooter("Example report", "Left", "Right", "Footer");
			pdf.Open();

			Context document = pdf.GetDocumentContext();
			pdf.AddParagraph(document, "A paragraph written as a LabVIEW program writes it.", HorizontalAlign.Left);

			Context chapter = pdf.CreateChapter(document, 1, "Measurements", null);
			Context section = pdf.CreateSection(chapter, "Results", 10, 2, null);
			pdf.AddSimpleTable(section, new string[] { "Channel", "Value" }, new float[] { 50, 50 }, new string[,] { { "A", "1.5" }, { "B", "2.5" } }, true, 0xdddddd, true, HorizontalAlign.Center, VerticalAlign.Middle, 0, 1);
			pdf.AddBookmarkSection(chapter);

			pdf.Close();
			// GetFullPath resolves a relative path against the working folder, so the caller sees
			// exactly where the file went.
			Console.WriteLine(System.IO.Path.GetFullPath(path));
		}
	}
}
