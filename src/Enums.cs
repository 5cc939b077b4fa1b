using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Torvavo.CustomPdfGenerator
{
	/// <summary>
	/// The kind of PDF file to write.
	/// </summary>
	public enum PdfType
	{
		PDF,
		PDF_A_1b
	}

	/// <summary>
	/// How an imported PDF page is scaled onto the page (<see cref="CustomPDF.AddExistingPDFContent(string, ScaleOption)"/>).
	/// </summary>
	public enum ScaleOption
	{
		None,
		AutoFit,
		AutoFitToDocumentArea,
		AutoFitMaintainAspectRatio,
		AutoFitToDocumentAreaMaintainAspectRatio
	}

	/// <summary>
	/// Page sizes, each named as the iTextSharp page size it stands for.
	/// </summary>
	public enum PageSize
	{
		A0,
		A1,
		A2,
		A3,
		A4,
		A5,
		A6,
		B4,
		B5,
		Letter,
		Legal,
		Executive,
		Ledger,
		Tabloid
	}

	public enum HorizontalAlign
	{
		Left,
		Center,
		Right
	}

	public enum VerticalAlign
	{
		Top,
		Middle,
		Bottom
	}

	public enum BorderSide
	{
		Left,
		Top,
		Right,
		Bottom
	}

	/// <summary>
	/// Font styles, valued as iTextSharp's Font style constants.
	/// </summary>
	public enum FontStyle
	{
		Normal = Font.NORMAL,
		Bold = Font.BOLD
	}

	/// <summary>
	/// Font encodings. Text beyond Cp1252 is shown only through IdentityH.
	/// </summary>
	public enum FontEncoding
	{
		Cp1252,
		IdentityH
	}

	/// <summary>
	/// Which table of the page a header/footer pass is working on.
	/// </summary>
	public enum HeaderFooter
	{
		Header,
		Footer
	}

	public static class EnumConverters
	{
		/// <summary>
		/// The iTextSharp Element.ALIGN_* value of a horizontal alignment.
		/// </summary>
		public static int ToElementInt(HorizontalAlign align)
		{
			switch (align)
			{
			case HorizontalAlign.Center:
				return Element.ALIGN_CENTER;
			case HorizontalAlign.Right:
				return Element.ALIGN_RIGHT;
			default:
				return Element.ALIGN_LEFT;
			}
		}

		/// <summary>
		/// The iTextSharp Element.ALIGN_* value of a vertical alignment.
		/// </summary>
		public static int ToElementInt(VerticalAlign align)
		{
			switch (align)
			{
			case VerticalAlign.Middle:
				return Element.ALIGN_MIDDLE;
			case VerticalAlign.Bottom:
				return Element.ALIGN_BOTTOM;
			default:
				return Element.ALIGN_TOP;
			}
		}
	}

	public static class FontUtility
	{
		/// <summary>
		/// The iTextSharp encoding name of a <see cref="FontEncoding"/>.
		/// </summary>
		public static string GetFontEncodingString(FontEncoding fontEncoding)
		{
			if (fontEncoding == FontEncoding.IdentityH)
				return BaseFont.IDENTITY_H;
			return BaseFont.CP1252;
		}
	}
}
