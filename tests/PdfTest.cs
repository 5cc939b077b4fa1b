using System;
using System.IO;
using System.Linq;
using System.Text;
using iTextSharp.text.pdf;
using Torvavo.CustomPdfGenerator;

namespace CustomPdfGenerator.Tests;

/// <summary>
/// Calls the library as a LabVIEW program does and reads the written file back.
/// </summary>
public abstract class PdfTest : IDisposable
{
	protected const string Auth = "TOOLKIT_AUTH_PLACEHOLDER";
	protected readonly string Folder = Directory.CreateTempSubdirectory("customPdf").FullName;

	protected string PathOf(string name) => Path.Combine(Folder, name);

	protected CustomPDF NewPdf(string name = "out.pdf", PdfType type = PdfType.PDF) => new CustomPDF(Auth, PathOf(name), "", type, false);

	/// <summary>
	/// Create, set up before Open, Open, add content, Close, read back.
	/// </summary>
	protected PdfReader Write(Action<CustomPDF, Context> content, Action<CustomPDF> before = null, string name = "out.pdf", PdfType type = PdfType.PDF)
	{
		CustomPDF pdf = NewPdf(name, type);
		before?.Invoke(pdf);
		pdf.Open();
		content(pdf, pdf.GetDocumentContext());
		pdf.Close();
		return new PdfReader(PathOf(name));
	}

	/// <summary>
	/// The page's content streams with those of the forms it draws, as Latin-1 text.
	/// </summary>
	protected static string Text(PdfReader reader, int page)
	{
		StringBuilder text = new StringBuilder(Encoding.Latin1.GetString(reader.GetPageContent(page)));
		foreach (PdfObject form in XObjects(reader, page))
			text.Append(Encoding.Latin1.GetString(PdfReader.GetStreamBytes((PrStream)form)));
		return text.ToString();
	}

	protected static PdfObject[] XObjects(PdfReader reader, int page)
	{
		PdfDictionary xobjects = reader.GetPageN(page).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
		return xobjects == null ? new PdfObject[0] : xobjects.Keys.Select(k => PdfReader.GetPdfObject(xobjects.Get(k))).ToArray();
	}

	protected static PdfDictionary[] Fonts(PdfReader reader, int page)
	{
		PdfDictionary fonts = reader.GetPageN(page).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Font);
		return fonts.Keys.Select(k => fonts.GetAsDict(k)).ToArray();
	}

	/// <summary>
	/// A one-pixel GIF image file.
	/// </summary>
	protected string Gif()
	{
		string path = PathOf("image.gif");
		File.WriteAllBytes(path, Convert.FromBase64String("R0lGODlhAQABAIAAAP8AAAAAACwAAAAAAQABAAACAkQBADs="));
		return path;
	}

	public void Dispose() => Directory.Delete(Folder, true);
}
