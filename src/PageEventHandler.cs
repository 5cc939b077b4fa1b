using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Torvavo.CustomPdfGenerator
{
	/// <summary>
	/// A page whose header or footer is hidden, or which is left out of the page count.
	/// </summary>
	public class PageExclusion
	{
		private readonly int _pageNumber;
		public int PageNumber
		{
			get { return _pageNumber; }
		}

		private readonly bool _excludeFromPageTotal;
		public bool ExcludeFromPageTotal
		{
			get { return _excludeFromPageTotal; }
		}

		private readonly bool _showHeader;
		public bool ShowHeader
		{
			get { return _showHeader; }
		}

		private readonly bool _showFooter;
		public bool ShowFooter
		{
			get { return _showFooter; }
		}

		public PageExclusion(int pageNumber, bool excludeFromPageTotal, bool showHeader, bool showFooter)
		{
			_pageNumber = pageNumber;
			_excludeFromPageTotal = excludeFromPageTotal;
			_showHeader = showHeader;
			_showFooter = showFooter;
		}
	}

	/// <summary>
	/// What the header and footer tokens are replaced with.
	/// </summary>
	public class HeaderFooterData
	{
		private readonly List<PageExclusion> _pageExclusions = new List<PageExclusion>();
		public List<PageExclusion> PageExclusions
		{
			get { return _pageExclusions; }
		}

		private DateTime _documentTimestamp;
		/// <summary>
		/// The time the document was opened.
		/// </summary>
		public DateTime DocumentTimestamp
		{
			get { return _documentTimestamp; }
			set { _documentTimestamp = value; }
		}

		private int _pageTotal;
		public int PageTotal
		{
			get { return _pageTotal; }
			set { _pageTotal = value; }
		}

		private int _currentPage;
		public int CurrentPage
		{
			get { return _currentPage; }
			set { _currentPage = value; }
		}

		/// <summary>
		/// Turns a "&lt;TIMESTAMP fmt&gt;" match into the document timestamp written in format fmt.
		/// </summary>
		public string CustomTimestamp(Match match)
		{
			return _documentTimestamp.ToString(match.Groups[1].Value);
		}
	}

	/// <summary>
	/// The writer's page event: draws the watermark and, for an unlicensed copy, the unlicensed
	/// notice on every page. Headers and footers are stamped after closing, by
	/// CustomPDF.ProcessHeaderFooter.
	/// </summary>
	public class PageEventHandler : PdfPageEventHelper
	{
		private readonly PdfWriter _writer;
		private readonly bool _unlicensed;
		private readonly Font _noticeFont;
		private bool _watermark;
		private Image _watermarkImage;

		private Font _headerFooterFont;
		/// <summary>
		/// The font of the simple header and footer.
		/// </summary>
		public Font HeaderFooterFont
		{
			get { return _headerFooterFont; }
			set { _headerFooterFont = value; }
		}

		/// <summary>
		/// The page being written.
		/// </summary>
		public int PageNumber
		{
			get { return _writer.PageNumber; }
		}

		/// <param name="watermark">Whether the watermark is drawn from the start.</param>
		/// <param name="unlicensed">Every page then carries the unlicensed notice, in the embedded font given.</param>
		public PageEventHandler(PdfWriter writer, PdfType type, bool watermark, bool unlicensed, Font headerFooterFont, HeaderFooterData headerFooterData)
		{
			_writer = writer;
			_watermark = watermark;
			_unlicensed = unlicensed;
			_noticeFont = headerFooterFont;
			_headerFooterFont = headerFooterFont;
		}

		/// <summary>
		/// Turns the watermark on or off.
		/// </summary>
		public void Watermark(bool on)
		{
			_watermark = on;
		}

		/// <summary>
		/// The watermark becomes this image, at this scale and absolute position, on every page.
		/// </summary>
		public void ChangeWatermark(string fileName, float scalePercent, float x, float y)
		{
			Image image = Image.GetInstance(fileName);
			image.ScalePercent(scalePercent);
			image.SetAbsolutePosition(x, y);
			_watermarkImage = image;
		}

		/// <summary>
		/// The watermark becomes this image, scaled to fit the page and centred on it.
		/// </summary>
		public void ChangeWatermark(PdfWriter writer, string fileName)
		{
			Rectangle page = writer.PageSize;
			Image image = Image.GetInstance(fileName);
			image.ScaleToFit(page.Width, page.Height);
			image.SetAbsolutePosition((page.Width - image.ScaledWidth) / 2, (page.Height - image.ScaledHeight) / 2);
			_watermarkImage = image;
		}

		public override void OnEndPage(PdfWriter writer, Document document)
		{
			if (_watermark && _watermarkImage != null)
				writer.DirectContentUnder.AddImage(_watermarkImage);

			if (_unlicensed)
			{
				Rectangle page = document.PageSize;
				Phrase notice = new Phrase("Created with an unlicensed copy", _noticeFont);
				ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_CENTER, notice, page.Width / 2, page.Height - 12, 0);
			}
		}
	}
}
