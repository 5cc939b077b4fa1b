using System.IO;

namespace Torvavo.CustomPdfGenerator
{
	/// <summary>
	/// Files shipped inside the library.
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// The sRGB ICC profile for the PDF/A-1b output intent (Resources/sRGB.icc).
		/// </summary>
		internal static byte[] sRGB
		{
			get
			{
				using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("Torvavo.CustomPdfGenerator.sRGB.icc"))
				using (MemoryStream bytes = new MemoryStream())
				{
					stream.CopyTo(bytes);
					return bytes.ToArray();
				}
			}
		}
	}
}
