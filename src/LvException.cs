/*
 * Defines the error codes that the library hands to a LabVIEW caller, plus an exception that
 * carries one of them. The exception's message is the fixed text for its code unless the thrower
 * supplies its own. The codes count up from 5000 in declaration order, so NotAuthorised is 5001
 * and NoCustomBookmarkPDFA is 5016.
 */
using System;

namespace Torvavo.CustomPdfGenerator
{
	/// <summary>
	/// Error codes handed to the LabVIEW caller with an <see cref="LvException"/>.
	/// </summary>
	public enum LvErrorCode
	{
		Unknown = 5000,
		/// <summary>
		/// Every member after Unknown takes the next integer, so inserting or reordering members
		/// here changes the numbers that callers already check for.
		/// </summary>
		NotAuthorised,
		SetEncryptionBeforeOpen,
		SetHeaderFooterOffsetBeforeOpen,
		AddSimpleHeaderFooterBeforeOpen,
		SetSimpleHeaderFooterFontBeforeOpen,
		SetHeaderBeforeOpen,
		SetFooterBeforeOpen,
		PageExclusionExists,
		HeaderTokenError,
		FooterTokenError,
		WatermarkNoLicense,
		PageRangeNaN,
		PageRangeInvalidOrder,
		PageRangeInvalidCount,
		InvalidScaleOption,
		NoCustomBookmarkPDFA
	}

	/// <summary>
	/// An exception that carries its <see cref="LvErrorCode"/> for the caller.
	/// </summary>
	public class LvException : Exception
	{
		private readonly LvErrorCode _code;
		public LvErrorCode Code
		{
			get { return _code; }
		}

		/// <summary>
		/// Takes the fixed text for the code from GetMessage. A code with no case there, Unknown
		/// included, gets "Unknown error.".
		/// </summary>
		public LvException(LvErrorCode code) : this(code, GetMessage(code))
		{
		}

		/// <summary>
		/// Lets a thrower replace the fixed text while keeping the code, which Code still reports.
		/// </summary>
		public LvException(LvErrorCode code, string message) : base(message)
		{
			_code = code;
		}

		private static string GetMessage(LvErrorCode code)
		{
			// Unknown has no case of its own and falls to default. So does any integer cast to
			// LvErrorCode that lies outside the declared members, so such a value still gets a
			// message and does not throw.
			switch (code)
			{
			case LvErrorCode.NotAuthorised:
				return "The toolkit is not authorised to use this library.";
			case LvErrorCode.SetEncryptionBeforeOpen:
				return "Encryption must be set before the document is opened.";
			case LvErrorCode.SetHeaderFooterOffsetBeforeOpen:
				return "Header and footer offsets must be set before the document is opened.";
			case LvErrorCode.AddSimpleHeaderFooterBeforeOpen:
				return "A simple header and footer must be added before the document is opened.";
			case LvErrorCode.SetSimpleHeaderFooterFontBeforeOpen:
				return "The simple header and footer font must be set before the document is opened.";
			case LvErrorCode.SetHeaderBeforeOpen:
				return "The header must be set before the document is opened.";
			case LvErrorCode.SetFooterBeforeOpen:
				return "The footer must be set before the document is opened.";
			case LvErrorCode.PageExclusionExists:
				return "A page exclusion already exists for this page.";
			case LvErrorCode.HeaderTokenError:
				return "A page token cannot be shown in the header of a page excluded from the page total.";
			case LvErrorCode.FooterTokenError:
				return "A page token cannot be shown in the footer of a page excluded from the page total.";
			case LvErrorCode.WatermarkNoLicense:
				return "Watermarks need a licence.";
			case LvErrorCode.PageRangeNaN:
				return "A page in the page list is not a number.";
			case LvErrorCode.PageRangeInvalidOrder:
				return "A page range must give the lower page first.";
			case LvErrorCode.PageRangeInvalidCount:
				return "A page range must give two pages.";
			case LvErrorCode.InvalidScaleOption:
				return "The scale option is not valid.";
			case LvErrorCode.NoCustomBookmarkPDFA:
				return "Custom bookmark titles are not available for PDF/A-1b.";
			default:
				return "Unknown error.";
			}
		}
	}
}
