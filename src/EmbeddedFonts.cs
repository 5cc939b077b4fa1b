using System.Collections.Generic;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Torvavo.CustomPdfGenerator
{
	/// <summary>
	/// Gives fonts from the machine's font folders, always embedded, since PDF/A-1b refuses a
	/// font that is not. A font once made is kept and given again for the same parameters.
	/// </summary>
	internal class EmbeddedFonts
	{
		private const string LinuxFontFolder = "/usr/share/fonts";
		private static readonly object registerLock = new object();
		private static List<string> standardFamilies;

		private readonly Dictionary<string, Font> fontCache = new Dictionary<string, Font>();

		/// <summary>
		/// Every font is embedded whatever the type, so the type changes nothing here.
		/// </summary>
		public EmbeddedFonts(PdfType type)
		{
			RegisterFonts();
		}

		/// <summary>
		/// Registers the machine's font folders with iTextSharp's FontFactory once. The families
		/// known before that are iTextSharp's built-in fonts, which cannot be embedded. Where
		/// Arial is absent (Linux), Liberation Sans, made to Arial's metrics, is registered as
		/// the Arial family.
		/// </summary>
		private static void RegisterFonts()
		{
			lock (registerLock)
			{
				if (standardFamilies != null)
					return;

				standardFamilies = new List<string>(FontFactory.RegisteredFamilies);
				FontFactory.RegisterDirectories();
				// The served RegisterDirectories does not go into sub-folders, where Linux keeps
				// its fonts.
				if (Directory.Exists(LinuxFontFolder))
				{
					foreach (string folder in Directory.GetDirectories(LinuxFontFolder, "*", SearchOption.AllDirectories))
						FontFactory.RegisterDirectory(folder);
				}

				if (!FontFactory.IsRegistered("arial") && FontFactory.IsRegistered("liberation sans"))
				{
					foreach (string face in new string[] { "", " bold", " italic", " bold italic" })
						FontFactory.RegisterFamily("arial", "liberation sans" + face, null);
				}
			}
		}

		/// <summary>
		/// An embedded font.
		/// </summary>
		/// <param name="colour">Colour value expressed in 0xbbggrr (e.g.  red = 0x0000ff)</param>
		/// <param name="encoding">An iTextSharp encoding name, e.g. "Cp1252" or "Identity-H"</param>
		public Font GetFont(string fontName, float size, FontStyle style, uint colour, string encoding)
		{
			string key = string.Join("|", fontName.ToLowerInvariant(), size, (int)style, colour, encoding);
			Font font;
			if (!fontCache.TryGetValue(key, out font))
			{
				BaseColor color = new BaseColor((int)(colour & 0xff), (int)((colour >> 8) & 0xff), (int)((colour >> 16) & 0xff));
				font = FontFactory.GetFont(fontName, encoding, BaseFont.EMBEDDED, size, (int)style, color);
				fontCache.Add(key, font);
			}
			return font;
		}

		/// <summary>
		/// The font family names that <see cref="GetFont"/> takes.
		/// </summary>
		public string[] GetAllowedFonts()
		{
			return FontFactory.RegisteredFamilies.Except(standardFamilies).OrderBy(x => x).ToArray();
		}
	}
}
