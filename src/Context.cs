using iTextSharp.text;

namespace Torvavo.CustomPdfGenerator
{
	/// <summary>
	/// Holds an iTextSharp font, so that a <see cref="Context"/> can have its font replaced.
	/// </summary>
	public class CustomPdfFont
	{
		private Font _font;
		public Font Font
		{
			get { return _font; }
			set { _font = value; }
		}

		public CustomPdfFont(Font font)
		{
			_font = font;
		}
	}

	/// <summary>
	/// A place that content is added to: the document itself, a chapter or a section.
	/// </summary>
	public abstract class Context
	{
		// Written by CustomPDF.SetFont, so that CustomPDF.GetFont can report them back.
		internal string _fontName;
		internal float _fontSize;
		internal FontStyle _fontStyle;
		internal uint _fontColour;
		internal FontEncoding _fontEncoding;

		private readonly CustomPdfFont _font;
		/// <summary>
		/// The font of new text added to this context.
		/// </summary>
		public CustomPdfFont Font
		{
			get { return _font; }
		}

		protected Context(CustomPdfFont font)
		{
			_font = font;
		}

		public abstract void Add(IElement element);

		public abstract void NewPage();

		/// <summary>
		/// Adds the content held by this context to the document.
		/// </summary>
		public abstract void AddToDoc();
	}

	/// <summary>
	/// Content goes straight to the document.
	/// </summary>
	public class DocumentContext : Context
	{
		private readonly Document _document;

		public DocumentContext(Document document, CustomPdfFont font) : base(font)
		{
			_document = document;
		}

		public override void Add(IElement element)
		{
			_document.Add(element);
		}

		public override void NewPage()
		{
			_document.NewPage();
		}

		/// <summary>
		/// Nothing to do: the content is in the document already.
		/// </summary>
		public override void AddToDoc()
		{
		}
	}

	/// <summary>
	/// Content goes to a chapter, which makes a bookmark with its sections once it is added to
	/// the document.
	/// </summary>
	public class ChapterContext : Context
	{
		private readonly DocumentContext _documentContext;
		private readonly Chapter _chapter;
		internal Chapter Chapter
		{
			get { return _chapter; }
		}

		public ChapterContext(DocumentContext documentContext, Font font, Paragraph title, int number) : base(new CustomPdfFont(font))
		{
			_documentContext = documentContext;
			_chapter = new Chapter(title, number);
		}

		public override void Add(IElement element)
		{
			_chapter.Add(element);
		}

		public override void NewPage()
		{
			_chapter.NewPage();
		}

		/// <summary>
		/// Adds the chapter with its sections to the document.
		/// </summary>
		public override void AddToDoc()
		{
			_documentContext.Add(_chapter);
		}
	}

	/// <summary>
	/// Content goes to a section of a chapter.
	/// </summary>
	public class SectionContext : Context
	{
		private readonly ChapterContext _chapterContext;
		private readonly Section _section;

		public SectionContext(ChapterContext chapterContext, CustomPdfFont font, float indent, Paragraph title, int depth) : base(new CustomPdfFont(font.Font))
		{
			_chapterContext = chapterContext;
			_section = chapterContext.Chapter.AddSection(indent, title, depth);
		}

		/// <summary>
		/// A section whose bookmark shows bookmarkTitle in place of its title.
		/// </summary>
		public SectionContext(ChapterContext chapterContext, CustomPdfFont font, float indent, Paragraph title, int depth, string bookmarkTitle) : this(chapterContext, font, indent, title, depth)
		{
			_section.BookmarkTitle = bookmarkTitle;
		}

		public override void Add(IElement element)
		{
			_section.Add(element);
		}

		public override void NewPage()
		{
			_section.NewPage();
		}

		/// <summary>
		/// Adds the section's chapter, with all its sections, to the document.
		/// </summary>
		public override void AddToDoc()
		{
			_chapterContext.AddToDoc();
		}
	}
}
