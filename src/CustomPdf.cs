using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Torvavo.License;

namespace Torvavo.CustomPdfGenerator
{
	/// <summary>
	/// A base <see cref="Context"/> on which content can be added.  For the addition
	/// of content to a different base, use <see cref="CustomPDF.CreateChapter"/>.
	/// </summary>
	public class CustomPDF
	{
		private string licenseAuth = "LICENSE_AUTH_PLACEHOLDER";
		private License.License.LicenseState licenseState = License.License.LicenseState.Unlicensed;

		internal HeaderFooterData headerFooterData = new HeaderFooterData();
		private iTextSharp.text.Font currentFont;
		private PdfType pdfType;
		private float _marginLeft = 40F;
		private float _marginTop = 65F;
		private float _marginRight = 40F;
		private float _marginBottom = 55F;
		private float _offsetHeader = 30F;
		private float _offsetFooter = 42F;
		private iTextSharp.text.Document document;
		private DocumentContext documentContext;
		private PdfWriter writer;
		private EmbeddedFonts fontStore;
		private PageEventHandler pageEventHandler;

		public string Path
		{
			get { return _path; }
		}

		private string _path = string.Empty;
		private string ownerPassword;
		private int encryptionStrength;
		private string userPassword;
		private int permissions;
		private int pageNum;
		private PdfPTable _headerTable = null;
		private PdfPTable _footerTable = null;
		private readonly bool enterpriseEdition;
		private readonly string enterpriseTag = "";
		private readonly string enterpriseCreator = "";

		/// <summary>
		/// The licence is resolved first because both the unlicensed flag passed to the page event
		/// handler and the watermark checks depend on it. Authorise throws before any file is
		/// created when the key does not match.
		/// </summary>
		public CustomPDF(string authKey, string filePath, string licensePath, PdfType type, bool deployment)
		{
			Authorise(authKey);

			//check license
			if (enterpriseEdition)
			{
				licenseState = License.License.LicenseState.Deployment;
			}
			else if (deployment)
			{
				licenseState = License.License.GetLicenseState(licenseAuth, "Custom PDF Generator for LabVIEW - Deployment", "3.0.0", true, "DEPLOYMENT_KEY_PLACEHOLDER", licensePath);
			}
			else
			{
				licenseState = License.License.GetLicenseState(licenseAuth, "Custom PDF Generator for LabVIEW - Developer", "3.0.0", false, "", licensePath);
			}

			pdfType = type;

			//create new iTextSharp document & PdfWriter
			_path = filePath;

			document = new iTextSharp.text.Document();
			// FileMode.Create truncates any existing file at the path as soon as the object is
			// constructed.
			writer = PdfWriter.GetInstance(document, new FileStream(_path, FileMode.Create));
			writer.ViewerPreferences = PdfWriter.PageModeUseOutlines; //Bookmarks visible by default opening document

			fontStore = new EmbeddedFonts(type);

			//Create the output intent
			if (type == PdfType.PDF_A_1b) writer.PdfxConformance = PdfWriter.PDFA1B;

			//general context parameters
			currentFont = fontStore.GetFont("Arial", 10, FontStyle.Normal, 0, FontUtility.GetFontEncodingString(FontEncoding.Cp1252));
			documentContext = new DocumentContext(document, new CustomPdfFont(currentFont));

			//set page margins
			document.SetMargins(_marginLeft, _marginRight, _marginTop, _marginBottom);

			if (enterpriseEdition)
			{
				document.AddCreator(enterpriseCreator);
			}

			//link events
			pageEventHandler = new PageEventHandler(writer, type, false, (licenseState == License.License.LicenseState.Unlicensed), fontStore.GetFont("Arial", 8, FontStyle.Normal, 0x646464, FontUtility.GetFontEncodingString(FontEncoding.Cp1252)), headerFooterData);
			writer.PageEvent = pageEventHandler;
		}

		/// <summary>
		/// Open the Document.
		/// </summary>
		public void Open()
		{
			// The document timestamp is taken here, so every "<TIMESTAMP>" token shows the time
			// the document was opened, not the time of printing.
			document.Open();
			headerFooterData.DocumentTimestamp = DateTime.Now;

			#region PDF/A-1b
			//Create the output intent 
			if (pdfType == PdfType.PDF_A_1b)
			{
				PdfDictionary outputIntent = new PdfDictionary(PdfName.Outputintent);
				// PDF/A-1b needs an output intent with an embedded ICC profile. The sRGB profile
				// from the resources is added to the body and referenced from the catalog.
				outputIntent.Put(PdfName.Outputconditionidentifier, new PdfString("sRGB IEC61966-2.1"));
				outputIntent.Put(PdfName.Info, new PdfString("sRGB IEC61966-2.1"));
				outputIntent.Put(PdfName.S, PdfName.GtsPdfa1);
				PdfIccBased profile = new PdfIccBased(IccProfile.GetInstance(Resources.sRGB));
				profile.Remove(PdfName.Alternate);
				outputIntent.Put(PdfName.Destoutputprofile, writer.AddToBody(profile).IndirectReference);
				writer.ExtraCatalog.Put(PdfName.Outputintents, new PdfArray(outputIntent));
			}
			#endregion
		}

		/// <summary>
		/// For PDF/A-1b the XMP packet is rewritten before closing. After closing, headers and
		/// footers are stamped in a second pass.
		/// </summary>
		public void Close()
		{
			if (pdfType == PdfType.PDF_A_1b)
			{
				// The metadata is generated here so that it can be read back, edited and replaced
				// before the document is closed.
				writer.CreateXmpMetadata();
				byte[] metadata = new byte[65536];
				MemoryStream stream = new MemoryStream(writer.XmpMetadata, true);
				writer.XmpMetadata.CopyTo(metadata, 0);

				#region Edit xmp metadata to turn into proper PDF/A format (including specified namespace tag)
				//Create xml document from metadata
				XmlDocument xmpMetadata = new XmlDocument();
				xmpMetadata.Load(stream);
				XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmpMetadata.NameTable);
				nsmgr.AddNamespace("rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");

				//Add language attribute to all descriptive nodes in metadata
				foreach (XmlNode liNode in xmpMetadata.SelectNodes("//rdf:li", nsmgr))
				{
					XmlAttribute langAttribute = xmpMetadata.CreateAttribute("xml:lang");
					langAttribute.Value = "x-default";
					liNode.Attributes.Append(langAttribute);
				}

				//Change keywords tags to acceptable pdf properties (since iTextSharps pdf:keywords not acceptable by pdf/a-1b standards)
				nsmgr.AddNamespace("pdf", "http://ns.adobe.com/pdf/1.3/"); //set new namespace
				// Each pdf:keywords element is replaced by pdf:Keywords with the same content,
				// inserted at the same position.
				foreach (XmlNode keywordNode in xmpMetadata.SelectNodes("//pdf:keywords", nsmgr))
				{
					XmlNode newKeywordNode = xmpMetadata.CreateElement("pdf", "Keywords", "http://ns.adobe.com/pdf/1.3/");
					newKeywordNode.InnerXml = keywordNode.InnerXml;
					keywordNode.ParentNode.InsertBefore(newKeywordNode, keywordNode);
					keywordNode.ParentNode.RemoveChild(keywordNode);
				}

				//Extra stuff for the end
				MemoryStream newXmlStream = new MemoryStream();
				xmpMetadata.Save(newXmlStream);
				byte[] newMetadata = newXmlStream.ToArray();
				writer.XmpMetadata = newMetadata;
				#endregion
			}


			// The document and writer must both be closed first, because ProcessHeaderFooter
			// reopens the file from disk.
			document.Close();
			writer.Close();
			ProcessHeaderFooter();
		}

		/// <summary>
		/// Second pass over the closed PDF that draws the header and footer tables on every page.
		/// It does nothing when neither table is set. A page exclusion can hide either table on its
		/// own page.
		/// </summary>
		private void ProcessHeaderFooter()
		{
			if (_headerTable != null || _footerTable != null)
			{
				// The header and footer are stamped onto the finished file, so this runs only
				// after the document and writer are closed. The output is copied to a ".tmp" file
				// that is read back, and the original path is recreated as the stamped output.
				File.Copy(_path, _path + ".tmp");
				File.Delete(_path);

				FileStream newFile = new FileStream(_path + ".tmp", FileMode.Open);
				FileStream output = new FileStream(_path, FileMode.Create);

				try
				{
					PdfReader reader = null;
					PdfStamper stamper = null;
					// Encrypted output can only be reopened with the owner password. Because the
					// stamper writes a fresh file, the same encryption settings have to be applied to
					// it again.
					if (ownerPassword != null)
					{
						reader = new PdfReader(newFile, GetISOBytes(ownerPassword));
						stamper = new PdfStamper(reader, output);
						stamper.SetEncryption(encryptionStrength, userPassword, ownerPassword, permissions);
					}
					else
					{
						reader = new PdfReader(newFile);
						stamper = new PdfStamper(reader, output);
					}

					// Must be set before the page loop so that "<PT>" tokens resolve against the full
					// page count of the finished file.
					headerFooterData.PageTotal = reader.NumberOfPages;

					for (int i = 1; i <= reader.NumberOfPages; i++)
					{
						PdfContentByte overContent = stamper.GetOverContent(i);
						Rectangle pageSize = reader.GetPageSizeWithRotation(i);
						headerFooterData.CurrentPage = i;

						bool showHeader = true;
						bool showFooter = true;

						// At most one exclusion exists per page, because AddHeaderFooterExclusion
						// rejects duplicates, so Find returns that single entry.
						if (headerFooterData.PageExclusions.Exists(x => x.PageNumber == i))
						{
							PageExclusion currentExclusion = headerFooterData.PageExclusions.Find(x => x.PageNumber == i);
							showHeader = currentExclusion.ShowHeader;
							showFooter = currentExclusion.ShowFooter;
						}

						//HEADER
						if (_headerTable != null && showHeader)
						{
							// Each page works on a copy of the template so that token replacement
							// never changes the stored table, which is needed again for the next page.
							PdfPTable instance = ProcessTokens(new PdfPTable(_headerTable), HeaderFooter.Header, headerFooterData);

							overContent.SetRgbColorFill(0, 0, 0);
							// The width follows the page being stamped, so mixed page sizes each get a
							// table spanning their own area between the margins.
							instance.TotalWidth = (pageSize.Width) - (document.LeftMargin + document.RightMargin);

							instance.SetWidthPercentage(instance.RelativeWidths, pageSize);
							// The header's top edge sits _offsetHeader points below the page top, and
							// its left edge sits at _marginLeft.
							instance.WriteSelectedRows(0, -1, pageSize.GetLeft(_marginLeft), pageSize.GetTop(_offsetHeader), overContent);
						}

						//FOOTER
						if (_footerTable != null && showFooter)
						{
							PdfPTable instance = ProcessTokens(new PdfPTable(_footerTable), HeaderFooter.Footer, headerFooterData);

							overContent.SetRgbColorFill(0, 0, 0);
							instance.TotalWidth = (pageSize.Width) - (document.LeftMargin + document.RightMargin);

							instance.SetWidthPercentage(instance.RelativeWidths, pageSize);
							// The footer's top edge sits _offsetFooter points above the page bottom,
							// so the table grows downward toward the edge.
							instance.WriteSelectedRows(0, -1, pageSize.GetLeft(_marginLeft), pageSize.GetBottom(_offsetFooter), overContent);
						}
					}

					stamper.Close();
					reader.Close();
				}
				finally
				{
					// A token error leaves the stamper open, so the streams are closed and the
					// temporary copy removed here, or the next Close at this path fails on copy.
					output.Close();
					newFile.Close();

					File.Delete(_path + ".tmp");
				}
			}
		}

		/// <summary>
		/// Replaces header and footer tokens in every phrase cell, recursing into nested tables.
		/// "&lt;TIMESTAMP&gt;" becomes the time of Open; "&lt;TIMESTAMP fmt&gt;" goes through
		/// CustomTimestamp; "&lt;P&gt;" becomes the page number and "&lt;PT&gt;" the page total,
		/// both skipping pages excluded from the total.
		/// </summary>
		internal static PdfPTable ProcessTokens(PdfPTable templateInstance, HeaderFooter currentlyProcessing, HeaderFooterData headerFooterData)
		{
			Regex timestampRegex = new Regex("<TIMESTAMP (.*?)>");

			foreach (PdfPRow row in templateInstance.Rows)
			{
				foreach (PdfPCell cell in row.GetCells())
				{
					if (cell != null)
					{
						if (cell.Table != null)
						{
							// Nested tables are processed recursively so tokens inside them are
							// replaced as well.
							cell.Table = ProcessTokens(cell.Table, currentlyProcessing, headerFooterData);
							continue;
						}
						else if (cell.Phrase != null)
						{
							string cellContent = cell.Phrase.Content;

							#region Page Token Error Handling
							// A page number or total cannot be shown on a page that is itself left
							// out of the count, so a visible header or footer with such a token on
							// that page throws.
							if ((cellContent.Contains("<P>") || cellContent.Contains("<PT>")) && headerFooterData.PageExclusions.Exists(x => x.PageNumber == headerFooterData.CurrentPage))
							{
								PageExclusion currentExclusion = headerFooterData.PageExclusions.Find(x => x.PageNumber == headerFooterData.CurrentPage);

								switch (currentlyProcessing)
								{
								case HeaderFooter.Header:
									if (currentExclusion.ExcludeFromPageTotal && currentExclusion.ShowHeader)
										throw new LvException(LvErrorCode.HeaderTokenError);
									break;

								case HeaderFooter.Footer:
									if (currentExclusion.ExcludeFromPageTotal && currentExclusion.ShowFooter)
										throw new LvException(LvErrorCode.FooterTokenError);
									break;
								}
							}
							#endregion

							if (cellContent.Contains("<TIMESTAMP>"))
							{
								// The bare token is replaced first. It has no space after the
								// name, so the regex below never matches it.
								cellContent = cellContent.Replace("<TIMESTAMP>", headerFooterData.DocumentTimestamp.ToString());
							}

							if (cellContent.Contains("<TIMESTAMP "))
							{
								// "(.*?)" is lazy, so each "<TIMESTAMP ...>" ends at its own first
								// ">", and several tokens in one cell stay separate.
								cellContent = timestampRegex.Replace(cellContent, headerFooterData.CustomTimestamp);
							}

							if (cellContent.Contains("<P>"))
							{
								// Counts excluded pages up to and including this one. For example,
								// on page 5 with pages 1 and 3 excluded, "<P>" becomes 5 - 2 = 3.
								int pagesToExclude = headerFooterData.PageExclusions.Count(x => x.ExcludeFromPageTotal && x.PageNumber <= headerFooterData.CurrentPage);
								cellContent = cellContent.Replace("<P>", (headerFooterData.CurrentPage - pagesToExclude).ToString());
							}

							if (cellContent.Contains("<PT>"))
							{
								// Only the text before the first "<PT>" and the text between the
								// first and second are kept. The total is inserted once, between
								// them. For example, 10 pages with 2 excluded give "8".
								string[] pTokenSplit = cellContent.Split(new string[]{ "<PT>" }, StringSplitOptions.None);
								// The phrase is rebuilt with the original leading and font so the
								// replaced text keeps the template's look.
								cell.Phrase = new Phrase(cell.Phrase.Leading, pTokenSplit[0], cell.Phrase.Font);
								int pageTotalResult = headerFooterData.PageTotal - headerFooterData.PageExclusions.Count(x => x.ExcludeFromPageTotal);
								cell.Phrase.Add(new Chunk(pageTotalResult.ToString(), cell.Phrase.Font));
								cell.Phrase.Add(new Chunk(pTokenSplit[1], cell.Phrase.Font));
							}

							else
							{
								cell.Phrase = new Phrase(cell.Phrase.Leading, cellContent, cell.Phrase.Font);
							}
						}
					}
				}

			}
			return templateInstance;
		}

		private static string toolkitAuth = "TOOLKIT_AUTH_PLACEHOLDER";
		private static void Authorise(string code)
		{
			if (code != toolkitAuth)
				throw new LvException(LvErrorCode.NotAuthorised);
		}

		public string GetLicenseType()
		{
			return licenseState.ToString();
		}
		public static string GetMachineID()
		{
			return License.License.GetMachineID();
		}
		public static string GetMachineName()
		{
			return License.License.GetMachineName();
		}
		public static string GetLocalLicensePath(bool deployment)
		{
			string prodVersion = "3.0.0";
			string prodName;
			if (deployment) prodName = "Custom PDF Generator for LabVIEW - Deployment";
			else prodName = "Custom PDF Generator for LabVIEW - Developer";

			return License.License.GetLocalLicensePath(prodName, prodVersion);
		}
		public static string GetSystemLicensePath(bool deployment)
		{
			string prodVersion = "3.0.0";
			string prodName;
			if (deployment) prodName = "Custom PDF Generator for LabVIEW - Deployment";
			else prodName = "Custom PDF Generator for LabVIEW - Developer";

			return License.License.GetSystemLicensePath(prodName, prodVersion);
		}

		public static void DownloadLicense(string username, string password, string company, string licenseNumber, bool deployment)
		{
			string prodVersion = "3.0.0";
			string prodName;
			if (deployment) prodName = "Custom PDF Generator for LabVIEW - Deployment";
			else prodName = "Custom PDF Generator for LabVIEW - Developer";

			string licenseText = License.License.GetLicense(username, password, company, licenseNumber, License.License.GetMachineName(), License.License.GetMachineID());
			License.License.StoreLicense(prodName, prodVersion, licenseText);
		}

		#region Fonts

		/// <summary>
		/// Set font style for new text added to <see cref="Context"/>
		/// </summary>
		/// <param name="context"></param>
		/// <param name="fontName">Avialable fonts can be obtained from <see cref="CustomPDF.GetAllowedFonts"/></param>
		/// <param name="size"></param>
		/// <param name="style"></param>
		/// <param name="colour"></param>
		public void SetFont(Context context, string fontName, float size, FontStyle style, uint colour, FontEncoding fontEncoding)
		{
			// Stores the font parameters on the context as well, so the GetFont overload below can
			// report them back.
			context.Font.Font = GetFont(fontName, size, style, colour, fontEncoding).Font;

			context._fontName = fontName;
			context._fontSize = size;
			context._fontStyle = style;
			context._fontColour = colour;
			context._fontEncoding = fontEncoding;
		}

		/// <summary>
		/// Get current font style from <see cref="Context"/>
		/// </summary>
		/// <param name="context"></param>
		/// <param name="fontName">Avialable fonts can be obtained from <see cref="CustomPDF.GetAllowedFonts"/></param>
		/// <param name="size"></param>
		/// <param name="style"></param>
		/// <param name="colour"></param>
		public void GetFont(Context context, out string fontName, out float size, out FontStyle style, out uint colour, out FontEncoding fontEncoding)
		{
			fontName = context._fontName;
			size = context._fontSize;
			style = context._fontStyle;
			colour = context._fontColour;
			fontEncoding = context._fontEncoding;
		}

		/// <summary>
		/// Set font style for new text added to <see cref="Context"/>
		/// </summary>
		/// <param name="context"></param>
		/// <param name="font"><see cref="CustomPdfFont"/> generated from <seealso cref="GetFont(string, float, FontStyle, uint, FontEncoding)"/></param>
		public void SetFont(Context context, CustomPdfFont font)
		{
			context.Font.Font = font.Font;
		}

		/// <summary>
		/// Generates an embedded <see cref="CustomPdfFont"/>.  Once the font is generated,
		/// it can be retrieved from cache with subsequent calls with the same parameters.
		/// </summary>
		/// <param name="fontName">Avialable fonts can be obtained from <see cref="CustomPDF.GetAllowedFonts"/></param>
		/// <param name="size"></param>
		/// <param name="style"></param>
		/// <param name="colour">Colour value expressed in 0xbbggrr (e.g.  red = 0x0000ff)</param>
		/// <returns></returns>
		public CustomPdfFont GetFont(string fontName, float size, FontStyle style, uint colour, FontEncoding fontEncoding)
		{
			// Takes the colour as 0xbbggrr, as documented above. The encoding enum is turned into
			// iTextSharp's encoding name.
			return new CustomPdfFont(fontStore.GetFont(fontName, size, style, colour, FontUtility.GetFontEncodingString(fontEncoding)));
		}

		/// <summary>
		/// Retrieves a listing of allowed font names to use in <see cref="GetFont(string, float, FontStyle, uint, FontEncoding)"/>
		/// </summary>
		/// <returns></returns>
		public string[] GetAllowedFonts()
		{
			return fontStore.GetAllowedFonts();
		}

		#endregion

		#region Content

		public void AddPhrase(Context context, string text)
		{
			context.Add(new Phrase(CreateTextChunk(text, null, context.Font.Font)));
		}
		public void AddPhrase(Context context, string text, float rise)
		{
			// A NaN or infinite rise is not an error: nothing is added and no exception is raised.
			if (!float.IsNaN(rise) && !float.IsInfinity(rise))
			{
				context.Add(new Phrase(CreateTextChunk(text, null, context.Font.Font, rise)));
			}
		}
		public void AddPhrase(Context context, string text, string link)
		{
			context.Add(new Phrase(CreateTextChunk(text, link, context.Font.Font)));
		}
		public void AddPhrase(Context context, string text, string link, float rise)
		{
			if (!float.IsNaN(rise) && !float.IsInfinity(rise))
			{
				context.Add(new Phrase(CreateTextChunk(text, link, context.Font.Font, rise)));
			}
		}
		public void AddPhrase(Context context, byte[] text)
		{
			// All byte[] overloads decode their input as UTF-16 little-endian, so each character
			// takes two bytes.
			string convertedText = System.Text.Encoding.Unicode.GetString(text);
			AddPhrase(context, convertedText);
		}
		public void AddPhrase(Context context, byte[] text, float rise)
		{
			string convertedText = System.Text.Encoding.Unicode.GetString(text);
			AddPhrase(context, convertedText, rise);
		}
		public void AddPhrase(Context context, byte[] text, byte[] link)
		{
			string convertedText = System.Text.Encoding.Unicode.GetString(text);
			string convertedLink = System.Text.Encoding.Unicode.GetString(link);
			AddPhrase(context, convertedText, convertedLink);
		}
		public void AddPhrase(Context context, byte[] text, byte[] link, float rise)
		{
			string convertedText = System.Text.Encoding.Unicode.GetString(text);
			string convertedLink = System.Text.Encoding.Unicode.GetString(link);
			AddPhrase(context, convertedText, convertedLink, rise);
		}
		public void AddParagraph(Context context, string text, HorizontalAlign align)
		{
			iTextSharp.text.Paragraph para = new iTextSharp.text.Paragraph(CreateTextChunk(text, null, context.Font.Font));
			para.Alignment = EnumConverters.ToElementInt(align);
			context.Add(para);
		}
		public void AddParagraph(Context context, string text, HorizontalAlign align, string link)
		{
			iTextSharp.text.Paragraph para = new iTextSharp.text.Paragraph(CreateTextChunk(text, link, context.Font.Font));
			para.Alignment = EnumConverters.ToElementInt(align);
			context.Add(para);
		}
		public void AddParagraph(Context context, byte[] text, HorizontalAlign align)
		{
			string convertedText = System.Text.Encoding.Unicode.GetString(text);
			AddParagraph(context, convertedText, align);
		}

		public void AddParagraph(Context context, byte[] text, HorizontalAlign align, byte[] link)
		{
			string convertedText = System.Text.Encoding.Unicode.GetString(text);
			string convertedLink = System.Text.Encoding.Unicode.GetString(link);
			AddParagraph(context, convertedText, align, convertedLink);
		}

		/// <summary>
		/// Add a simple header and footer table.  This uses the current page size and
		/// simplifies the addition of a header and footer.
		/// </summary>
		/// <param name="headerTitle"></param>
		/// <param name="headerLeft"></param>
		/// <param name="headerRight"></param>
		/// <param name="footerTitle"></param>
		public void AddSimpleHeaderFooter(string headerTitle, string headerLeft, string headerRight, string footerTitle)
		{
			// Header and footer settings are only accepted before Open. After that the call
			// throws.
			if (!document.IsOpen())
			{
				Rectangle page = document.PageSize;

				PdfPTable headerTable = new PdfPTable(3); //3 columns

				headerTable.DefaultCell.VerticalAlignment = Element.ALIGN_MIDDLE;
				// The widths are sized to the current page size minus the margins. Pages of
				// another size get their width recomputed when the tables are stamped.
				headerTable.TotalWidth = (page.Width) - (document.LeftMargin + document.RightMargin);
				headerTable.SetWidthPercentage(new float[] { 20F, 60F, 20F }, page);

				//Left
				PdfPCell headerLeftCell = new PdfPCell(new Phrase(8, headerLeft, pageEventHandler.HeaderFooterFont));
				headerLeftCell.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
				headerLeftCell.Padding = 0;
				headerLeftCell.PaddingBottom = 8;
				headerLeftCell.BorderWidth = 0;
				headerTable.AddCell(headerLeftCell);

				//Centre
				PdfPCell headerCenterCell = new PdfPCell(new Phrase(8, headerTitle, pageEventHandler.HeaderFooterFont));
				headerCenterCell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
				headerCenterCell.Padding = 0;
				headerCenterCell.PaddingBottom = 8;
				headerCenterCell.BorderWidth = 0;
				headerTable.AddCell(headerCenterCell);

				//Right
				PdfPCell headerRightCell = new PdfPCell(new Phrase(8, headerRight, pageEventHandler.HeaderFooterFont));
				headerRightCell.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
				headerRightCell.Padding = 0;
				headerRightCell.PaddingBottom = 8;
				headerRightCell.BorderWidth = 0;
				headerTable.AddCell(headerRightCell);


				PdfPTable footerTable = new PdfPTable(3); //3 columns

				footerTable.DefaultCell.VerticalAlignment = Element.ALIGN_MIDDLE;
				footerTable.TotalWidth = (page.Width) - (document.LeftMargin + document.RightMargin);
				footerTable.SetWidthPercentage(new float[] { 15F, 70F, 15F }, page);

				//Left
				PdfPCell footerLeftCell = new PdfPCell(new Phrase(8, "Page <P> of <PT>", pageEventHandler.HeaderFooterFont));
				footerLeftCell.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
				footerLeftCell.VerticalAlignment = Element.ALIGN_MIDDLE;
				footerLeftCell.Padding = 0;
				footerLeftCell.PaddingBottom = 8;
				footerLeftCell.BorderWidth = 0;
				footerTable.AddCell(footerLeftCell);

				//Centre
				PdfPCell footerCenterCell = new PdfPCell(new Phrase(8, footerTitle, pageEventHandler.HeaderFooterFont));
				footerCenterCell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
				footerCenterCell.VerticalAlignment = Element.ALIGN_MIDDLE;
				footerCenterCell.Padding = 0;
				footerCenterCell.PaddingBottom = 8;
				footerCenterCell.BorderWidth = 0;
				footerCenterCell.MinimumHeight = 40F;
				footerTable.AddCell(footerCenterCell);

				//Right
				PdfPCell footerRightCell = new PdfPCell(new Phrase(8, "<TIMESTAMP>", pageEventHandler.HeaderFooterFont));
				footerRightCell.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
				footerRightCell.VerticalAlignment = Element.ALIGN_MIDDLE;

				footerRightCell.Padding = 0;
				footerRightCell.PaddingBottom = 8;
				footerRightCell.BorderWidth = 0;
				footerTable.AddCell(footerRightCell);

				_headerTable = headerTable;
				_footerTable = footerTable;
			}
			else
				throw new LvException(LvErrorCode.AddSimpleHeaderFooterBeforeOpen);
		}

		public void AddSimpleHeaderFooter(byte[] headerTitle, byte[] headerLeft, byte[] headerRight, byte[] footerTitle)
		{
			string headerTitleConverted = System.Text.Encoding.Unicode.GetString(headerTitle);
			string headerLeftConverted = System.Text.Encoding.Unicode.GetString(headerLeft);
			string headerRightConverted = System.Text.Encoding.Unicode.GetString(headerRight);
			string footerTitleConverted = System.Text.Encoding.Unicode.GetString(footerTitle);
			AddSimpleHeaderFooter(headerTitleConverted, headerLeftConverted, headerRightConverted, footerTitleConverted);
		}

		public void SetSimpleHeaderFooterFont(CustomPdfFont font)
		{
			if (!document.IsOpen())
				pageEventHandler.HeaderFooterFont = font.Font;
			else
				throw new LvException(LvErrorCode.SetSimpleHeaderFooterFontBeforeOpen);
		}

		public void SetSimpleHeaderFooterFont(string fontName, float size, FontStyle style, uint colour, FontEncoding fontEncoding)
		{
			if (!document.IsOpen())
				pageEventHandler.HeaderFooterFont = GetFont(fontName, size, style, colour, fontEncoding).Font;
			else
				throw new LvException(LvErrorCode.SetSimpleHeaderFooterFontBeforeOpen);
		}

		/// <summary>
		/// Add an external link on to the current context
		/// </summary>
		/// <param name="context"></param>
		/// <param name="text"></param>
		/// <param name="linkURL"></param>
		public void AddExternalLink(Context context, string text, string linkURL)
		{
			// The link keeps the family and size of the context font but is always blue and
			// underlined.
			Font linkFont = iTextSharp.text.FontFactory.GetFont(context.Font.Font.Familyname, context.Font.Font.Size, Font.UNDERLINE, new iTextSharp.text.BaseColor(0, 0, 255)); //Create a blue, underlined font
			Anchor link = new Anchor(text, linkFont); //Create a "hyperlink" (limbo item for now)
			link.Reference = linkURL; //Change limbo item to working hyperlink
			context.Add(link); //Add hyperlink to document content (appears when current Context added to document)
		}

		/// <summary>
		/// Add an external link on to the current context
		/// </summary>
		/// <param name="context"></param>
		/// <param name="text"></param>
		/// <param name="linkURL"></param>
		public void AddExternalLink(Context context, byte[] text, byte[] linkURL)
		{
			string textConverted = System.Text.Encoding.Unicode.GetString(text);
			string linkConverted = System.Text.Encoding.Unicode.GetString(linkURL);
			AddExternalLink(context, textConverted, linkConverted);
		}

		/// <summary>
		/// Adds metadata about the document
		/// </summary>
		/// <param name="title"></param>
		/// <param name="subject"></param>
		/// <param name="keywords"></param>
		/// <param name="author"></param>
		/// <param name="creator"></param>
		public void AddMetaData(string title, string subject, string keywords, string author, string creator)
		{
			// Null or empty values are skipped, so an empty string never clears a field that is
			// already set.
			if (!string.IsNullOrEmpty(title)) document.AddTitle(title);
			if (!string.IsNullOrEmpty(subject)) document.AddSubject(subject);
			if (!string.IsNullOrEmpty(keywords)) document.AddKeywords(keywords);
			if (!string.IsNullOrEmpty(author)) document.AddAuthor(author);
			if (!string.IsNullOrEmpty(creator))
			{
				// In the enterprise edition the creator text always has the tag appended after a
				// space.
				if (enterpriseEdition)
					document.AddCreator(creator + " " + enterpriseTag);
				else
					document.AddCreator(creator);
			}
		}

		/// <summary>
		/// Adds metadata about the document
		/// </summary>
		/// <param name="title"></param>
		/// <param name="subject"></param>
		/// <param name="keywords"></param>
		/// <param name="author"></param>
		/// <param name="creator"></param>
		public void AddMetaData(byte[] title, byte[] subject, byte[] keywords, byte[] author, byte[] creator)
		{
			string titleConverted = System.Text.Encoding.Unicode.GetString(title);
			string subjectConverted = System.Text.Encoding.Unicode.GetString(subject);
			string keywordsConverted = System.Text.Encoding.Unicode.GetString(keywords);
			string authorConverted = System.Text.Encoding.Unicode.GetString(author);
			string creatorConverted = System.Text.Encoding.Unicode.GetString(creator);
			AddMetaData(titleConverted, subjectConverted, keywordsConverted, authorConverted, creatorConverted);
		}

		/// <summary>
		/// Add an internal link on to the current context
		/// </summary>
		/// <param name="context"></param>
		/// <param name="text"></param>
		/// <param name="linkName"></param>
		public void AddInternalLink(Context context, string text, string linkName)
		{
			Font linkFont = iTextSharp.text.FontFactory.GetFont(context.Font.Font.Familyname, context.Font.Font.Size, Font.UNDERLINE, new iTextSharp.text.BaseColor(0, 0, 255));
			// Jumps to a destination with this name. AddPhrase with a link creates such
			// destinations through SetLocalDestination.
			Chunk chunk = new Chunk(text, linkFont).SetLocalGoto(linkName);
			context.Add(chunk);
		}

		/// <summary>
		/// Add an internal link on to the current context
		/// </summary>
		/// <param name="context"></param>
		/// <param name="text"></param>
		/// <param name="linkName"></param>
		public void AddInternalLink(Context context, byte[] text, byte[] linkName)
		{
			string textConverted = System.Text.Encoding.Unicode.GetString(text);
			string linkConverted = System.Text.Encoding.Unicode.GetString(linkName);
			AddInternalLink(context, textConverted, linkConverted);
		}

		/// <summary>
		/// Create a new context supporting chapters and bookmarking.  This function should only
		/// be used for chapters.  Any sub-bookmarks should use <see cref="CustomPDF.CreateSection"/>
		/// </summary>
		/// <param name="docContext"></param>
		/// <param name="chapterNumber"></param>
		/// <param name="title"></param>
		/// <param name="titleFont"></param>
		/// <returns></returns>
		public Context CreateChapter(Context docContext, int chapterNumber, string title, CustomPdfFont titleFont)
		{
			// A null title font falls back to the context's current font.
			if (titleFont == null)
				titleFont = new CustomPdfFont(docContext.Font.Font);

			Font font = docContext.Font.Font;
			Paragraph paragraph = new Paragraph(new Chunk(title, titleFont.Font));
			// docContext must be the DocumentContext; any other Context fails the cast.
			return new ChapterContext((DocumentContext)docContext, font, paragraph, chapterNumber);
		}

		public Context CreateChapter(Context docContext, int chapterNumber, byte[] title, CustomPdfFont titleFont)
		{
			string titleConverted = System.Text.Encoding.Unicode.GetString(title);
			return CreateChapter(docContext, chapterNumber, titleConverted, titleFont);
		}
		/// <summary>
		/// Create a new context (a sub-bookmark) which is included in the chapter's bookmark.
		/// For a section context to work, it must be contained by a chapter
		/// context (<see cref="CustomPDF.CreateChapter"/>).  Use <see cref="CustomPDF.AddBookmarkSection"/>
		/// to add the chapter to the document.
		/// </summary>
		/// <param name="chapter"></param>
		/// <param name="title"></param>
		/// <param name="indent"></param>
		/// <param name="depth"></param>
		/// <param name="titleFont"></param>
		/// <returns></returns>
		public Context CreateSection(Context chapter, string title, float indent, int depth, CustomPdfFont titleFont)
		{
			if (titleFont == null)
				titleFont = chapter.Font;

			CustomPdfFont defaultFont = chapter.Font;
			Paragraph paragraph = new Paragraph(new Chunk(title, titleFont.Font));
			return new SectionContext((ChapterContext)chapter, defaultFont, indent, paragraph, depth);
		}

		public Context CreateSection(Context chapter, byte[] title, float indent, int depth, CustomPdfFont titleFont)
		{
			string titleConverted = System.Text.Encoding.Unicode.GetString(title);
			return CreateSection(chapter, titleConverted, indent, depth, titleFont);
		}
		/// <summary>
		/// Create a new context (a sub-bookmark) which is included in the chapter's bookmark.
		/// For a section context to work, it must be contained by a chapter
		/// context (<see cref="CustomPDF.CreateChapter"/>).  Use <see cref="CustomPDF.AddBookmarkSection"/>
		/// to add the chapter to the document.  This version includes support for
		/// custom bookmark titles within the sections (not available for PDF/A-1b).
		/// </summary>
		/// <param name="chapter"></param>
		/// <param name="title"></param>
		/// <param name="indent"></param>
		/// <param name="depth"></param>
		/// <param name="titleFont"></param>
		/// <returns></returns>
		public Context CreateSection(Context chapter, string title, float indent, int depth, string bookmarkTitle, CustomPdfFont titleFont)
		{
			// Custom bookmark titles are rejected for PDF/A-1b.
			if (pdfType == PdfType.PDF_A_1b)
				throw new LvException(LvErrorCode.NoCustomBookmarkPDFA);

			if (titleFont == null)
				titleFont = chapter.Font;

			CustomPdfFont defaultFont = chapter.Font;
			Paragraph paragraph = new Paragraph(new Chunk(title, titleFont.Font));
			return new SectionContext((ChapterContext)chapter, defaultFont, indent, paragraph, depth, bookmarkTitle);
		}

		public Context CreateSection(Context chapter, byte[] title, float indent, int depth, byte[] bookmarkTitle, CustomPdfFont titleFont)
		{
			string titleConverted = System.Text.Encoding.Unicode.GetString(title);
			string bookmarkTitleConverted = System.Text.Encoding.Unicode.GetString(bookmarkTitle);
			return CreateSection(chapter, titleConverted, indent, depth, bookmarkTitleConverted, titleFont);
		}
		/// <summary>
		/// Adds a table with the provided headers and data.  This table
		/// type will stretch across the entire page.  Column widths can
		/// be specified.  It is up to the caller to ensure the heights,
		/// widths, and counts match for headers and data.  Use the "Context"
		/// to visually format the table contents.
		/// </summary>
		/// <param name="context">Context to add table to</param>
		/// <param name="headers">Table headers</param>
		/// <param name="columnWidths">Width of columns to display headers and data under (the lengths are specified as a percentage of the screen width for each column</param>
		/// <param name="data">Data to display under headers</param>
		/// <param name="showHeader"></param>
		/// <param name="bgColour"></param>
		/// <param name="colourAlternateLines">colour every other line of data</param>
		/// <param name="horizAlign"></param>
		/// <param name="vertAlign"></param>
		/// <param name="minHeight"></param>
		/// <param name="borderWidth"></param>
		public void AddSimpleTable(Context context, string[] headers, float[] columnWidths, string[,] data, bool showHeader, uint bgColour, bool colourAlternateLines, HorizontalAlign horizAlign, VerticalAlign vertAlign, float minHeight, float borderWidth)
		{
			int dataWidth;

			string cellText = "";

			// A null or empty data array counts as zero data columns.
			if (data != null)
			{
				if (data.Length > 0)
					dataWidth = data.GetLength(1);
				else
					dataWidth = 0;
			}
			else
				dataWidth = 0;

			int maxWidth;
			// With the header shown, the column count is the larger of the header count and the
			// data width, and missing cells are filled with "". columnWidths has to give one entry
			// per column.
			if (showHeader)
				maxWidth = Math.Max(headers.GetLength(0), dataWidth);
			else
				maxWidth = dataWidth;

			PdfPTable table = new PdfPTable(maxWidth); //build table
			table.SetWidths(columnWidths);
			table.WidthPercentage = 100;

			byte[] rgbColour = GetColour(bgColour);
			iTextSharp.text.BaseColor backgroundColour = new iTextSharp.text.BaseColor(255, 255, 255);


			//build header row
			if (borderWidth < 0) borderWidth = 0;
			if (showHeader)
			{
				for (int i = 0; i < maxWidth; i++)
				{
					if (i >= headers.GetLength(0))
						cellText = "";
					else
						cellText = headers[i];

					// Header cells reuse the context font's family, size, colour (given as 0xbbggrr)
					// and encoding, but are always bold.
					BaseColor colour = context.Font.Font.Color;
					PdfPCell cell = new PdfPCell(new Phrase(cellText, fontStore.GetFont(context.Font.Font.Familyname, context.Font.Font.Size, FontStyle.Bold, (uint)(colour.B << 16 | colour.G << 8 | colour.R), context.Font.Font.BaseFont.Encoding)));
					cell.UseAscender = true;
					cell.HorizontalAlignment = EnumConverters.ToElementInt(horizAlign);
					cell.VerticalAlignment = EnumConverters.ToElementInt(vertAlign);
					cell.MinimumHeight = minHeight;
					if (borderWidth == 0)
					{
						cell.BorderWidthLeft = 0;
						cell.BorderWidthRight = 0;
						cell.BorderWidthTop = 1;
						cell.BorderWidthBottom = 1;
					}
					else
						cell.BorderWidth = borderWidth;

					table.AddCell(cell);
				}
				// The header row repeats on every page, but only when there is at least one data
				// row.
				if (dataWidth > 0) table.HeaderRows = 1;
			}

			//build body rows
			table.DefaultCell.BorderWidth = 1;
			// Without alternation every row gets the chosen colour. With alternation rows 0, 2, 4
			// get it and the others stay white.
			if (!colourAlternateLines) backgroundColour = new iTextSharp.text.BaseColor(rgbColour[2], rgbColour[1], rgbColour[0]);

			for (int row = 0; data != null && row < data.GetLength(0); row++)
			{
				if (colourAlternateLines && (row % 2) == 0) backgroundColour = new iTextSharp.text.BaseColor(rgbColour[2], rgbColour[1], rgbColour[0]);

				for (int column = 0; column < maxWidth; column++)
				{
					if (column >= data.GetLength(1))
						cellText = "";
					else
						cellText = data[row, column];

					PdfPCell cell = new PdfPCell(new Phrase(cellText, context.Font.Font));
					cell.UseAscender = true;
					cell.HorizontalAlignment = EnumConverters.ToElementInt(horizAlign);
					cell.VerticalAlignment = EnumConverters.ToElementInt(vertAlign);
					cell.MinimumHeight = minHeight;
					cell.BackgroundColor = backgroundColour;
					cell.BorderWidth = borderWidth;
					table.AddCell(cell);
				}

				if (colourAlternateLines && (row % 2) == 0) backgroundColour = new iTextSharp.text.BaseColor(255, 255, 255);
			}

			context.Add(table);
		}
		/// <summary>
		/// Adds a table with the provided headers and data.  This table
		/// type will stretch across the entire page.  Column widths can
		/// be specified.  It is up to the caller to ensure the heights,
		/// widths, and counts match for headers and data.  Use the "Context"
		/// to visually format the table contents.  Use <see cref="SimpleTableBuilder"/>
		/// to create the table data type accepted by this function.
		/// </summary>
		/// <param name="context">The context to add the table to.</param>
		/// <param name="table">Table data to include in context</param>
		/// <param name="columnWidths"></param>
		/// <param name="showHeader"></param>
		/// <param name="bgColour"></param>
		/// <param name="colourAlternateLines">Colour every other row</param>
		/// <param name="horizAlign"></param>
		/// <param name="vertAlign"></param>
		/// <param name="minHeight"></param>
		/// <param name="borderWidth"></param>
		public void AddSimpleTable(Context context, SimpleTableBuilder table, float[] columnWidths, bool showHeader, uint bgColour, bool colourAlternateLines, HorizontalAlign horizAlign, VerticalAlign vertAlign, float minHeight, float borderWidth)
		{
			AddSimpleTable(context, table.GetStringHeaders(), columnWidths, table.GetStringTable(), showHeader, bgColour, colourAlternateLines, horizAlign, vertAlign, minHeight, borderWidth);
		}

		public void AddTable(Context context, TableBuilder table)
		{
			context.Add(table.Table);
		}

		public void SetHeader(TableBuilder headerTable)
		{
			if (!document.IsOpen())
			{
				_headerTable = headerTable.Table;
			}
			else
				throw new LvException(LvErrorCode.SetHeaderBeforeOpen);
		}

		public void SetFooter(TableBuilder footerTable)
		{
			if (!document.IsOpen())
			{
				_footerTable = footerTable.Table;
			}
			else
				throw new LvException(LvErrorCode.SetFooterBeforeOpen);
		}

		#endregion

		#region Document Layout
		/// <summary>
		/// Stores the settings because the header/footer stamping pass has to reopen the file with
		/// the owner password and encrypt it again.
		/// </summary>
		public void SetEncryption(int Encryption_Strength, string userPassword, string ownerPassword, int permissions)
		{
			if (!document.IsOpen())
			{
				this.ownerPassword = ownerPassword;
				this.userPassword = userPassword;
				this.encryptionStrength = Encryption_Strength;
				this.permissions = permissions;
				writer.SetEncryption(Encryption_Strength, userPassword, ownerPassword, permissions);
			}
			else
				throw new LvException(LvErrorCode.SetEncryptionBeforeOpen);
		}

		/// <summary>
		/// Sets the layout margins (for kay coordinates e.g. headers & footers).  They need to be resent when headers are set
		/// </summary>
		/// <param name="marginLeft"></param>
		/// <param name="marginRight"></param>
		/// <param name="marginTop"></param>
		/// <param name="marginBottom"></param>
		public void SetMargin(float marginLeft, float marginRight, float marginTop, float marginBottom)
		{
			_marginLeft = marginLeft;
			_marginTop = marginTop;
			_marginRight = marginRight;
			_marginBottom = marginBottom;
			document.SetMargins(_marginLeft, _marginRight, _marginTop, _marginBottom);
		}

		/// <summary>
		/// Sets the offset for the header and footer
		/// </summary>
		/// <param name="offsetHeader"></param>
		/// <param name="offsetFooter"></param>
		public void SetHeaderFooterOffsets(float offsetHeader, float offsetFooter)
		{
			if (!document.IsOpen())
			{
				_offsetHeader = offsetHeader;
				_offsetFooter = offsetFooter;
			}
			else
				throw new LvException(LvErrorCode.SetHeaderFooterOffsetBeforeOpen);
		}

		/// <summary>
		/// At most one exclusion per page number; a second one for the same page throws.
		/// </summary>
		public void AddHeaderFooterExclusion(int pageNumber, bool showHeader, bool showFooter, bool excludeFromPageTotal)
		{
			if (headerFooterData.PageExclusions.Exists(x => x.PageNumber == pageNumber))
				throw new LvException(LvErrorCode.PageExclusionExists, "PageExclusion already exists for page " + pageNumber);

			headerFooterData.PageExclusions.Add(new PageExclusion(pageNumber, excludeFromPageTotal, showHeader, showFooter));
		}

		/// <summary>
		/// Set the page size to the specified setting for the next page.
		/// </summary>
		/// <param name="pageSize"></param>
		/// <param name="portrait"></param>
		public void SetNextPageLayout(PageSize pageSize, bool portrait)
		{
			document.SetPageSize(FindPageSize(pageSize, portrait));
		}

		public void SetNextPageLayout(float x, float y)
		{
			document.SetPageSize(new Rectangle(x, y));
		}

		/// <summary>
		/// Adds a page break to the context.
		/// </summary>
		/// <param name="context"></param>
		public void NewPage(Context context)
		{
			context.NewPage();
		}
		#endregion

		/// <summary>
		/// Adds an image to the context file.  Images on the right hand side and left hand side can
		/// be wrapped with text.  All other options produce an image with no text wrap.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="filePath"></param>
		/// <param name="align"></param>
		/// <param name="scalePercent"></param>
		/// <param name="wrapText"></param>
		public void AddImage(Context context, string filePath, HorizontalAlign align, float scalePercent, bool wrapText)
		{
			// The alignment flags come from the same mapping used for paragraphs. Text wrap is
			// added on top, with a 10 pt gap on the side facing the text for left and right
			// images.
			iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(filePath);
			image.ScalePercent(scalePercent);
			image.Alignment = GetImageAlignment(align);

			if (wrapText && align == HorizontalAlign.Right)
				image.IndentationLeft = 10;
			if (wrapText && align == HorizontalAlign.Left)
				image.IndentationRight = 10;
			if (wrapText)
				image.Alignment = image.Alignment | iTextSharp.text.Image.TEXTWRAP;

			context.Add(image);
			// The empty paragraph after the image ends the wrap region for the content that
			// follows.
			context.Add(new Paragraph());
		}

		public void AddImage(Context context, string filePath, float scalePercent, float absoluteX, float absoluteY)
		{
			iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(filePath);
			image.ScalePercent(scalePercent);
			// The position is in PDF points measured from the bottom-left corner of the page.
			image.SetAbsolutePosition(absoluteX, absoluteY);
			context.Add(image);
		}

		public void AddWatermark(string fileName, float scalePercent, float positionX, float positionY)
		{
			// Watermarks need a licence; an unlicensed state throws.
			if (licenseState == License.License.LicenseState.Unlicensed)
				throw new LvException(LvErrorCode.WatermarkNoLicense);

			pageEventHandler.Watermark(true);
			pageEventHandler.ChangeWatermark(fileName, scalePercent, positionX, positionY);
		}

		/// <summary>
		/// Use Autoscale and AutoPosition features for Watermark
		/// </summary>
		/// <param name="fileName"></param>
		public void AddWatermark_AutoScale_AutoPosition(string fileName)
		{
			if (licenseState == License.License.LicenseState.Unlicensed)
				throw new LvException(LvErrorCode.WatermarkNoLicense);

			pageEventHandler.Watermark(true);
			pageEventHandler.ChangeWatermark(writer, fileName);
		}

		/// <summary>
		/// Adds the specified content to the context file.  This should only
		/// be used to add a full page scan of a document.
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="pages">List of pages - e.g. "1,2,3,8-15"</param>
		/// <param name="ownerPassword"></param>
		/// <param name="showHeader"></param>
		/// <param name="showFooter"></param>
		/// <param name="excludeFromPageTotal"></param>
		public void AddExistingPDFContent(string filePath, string pages, string ownerPassword, bool showHeader, bool showFooter, bool excludeFromPageTotal, ScaleOption scaleOption)
		{
			//allow PDFs with global passwords specified
			PdfReader reader;
			if (ownerPassword != null)
			{
				// The password bytes are ASCII, so non-ASCII characters are replaced before the
				// file is opened.
				byte[] bytes = System.Text.Encoding.ASCII.GetBytes(ownerPassword);
				reader = new PdfReader(filePath, bytes);
			}
			else
				reader = new PdfReader(filePath);

			int n = reader.NumberOfPages;

			//if allpages is specified or pages is specified, only consider page listing specified pages if those pages contain valid data.
			bool allPages = false;
			List<int> validPages = new List<int>();
			if (pages != null)
			{
				if (pages.Trim() != "")
				{
					// The page list is comma separated. Each item is either a single number or
					// "low-high". Numbers beyond the file's page count are ignored because the
					// loop below only visits existing pages. A page listed twice is still imported
					// once.
					string[] pagesList = pages.Split(',');

					foreach (string singlePage in pagesList)
					{
						if (singlePage.Contains("-"))
						{
							string[] pageElements = singlePage.Split('-');
							if (pageElements.Length == 2)
							{
								int lowerBound;
								int upperBound;
								try
								{
									lowerBound = Convert.ToInt32(pageElements[0].Trim());
									upperBound = Convert.ToInt32(pageElements[1].Trim());
								}
								catch
								{
									throw new LvException(LvErrorCode.PageRangeNaN, "Error in page range expression: \"" + singlePage + "\" - could not convert page value to a number");
								}

								// A range needs low strictly below high, so "5-5" throws. Write a
								// single page as "5".
								if (lowerBound >= upperBound)
									throw new LvException(LvErrorCode.PageRangeInvalidOrder, "Error in page range expression: \"" + singlePage + "\" - lower page number must be entered first followed by higher page number (e.g. \"5-10\")");

								for (int i = lowerBound; i <= upperBound; i++)
								{
									validPages.Add(i);
								}
							}
							else
								throw new LvException(LvErrorCode.PageRangeInvalidCount, "Error in page range expression: \"" + singlePage + "\" - two values must be specified in page range expressions");
						}
						else
						{
							try
							{
								validPages.Add(Convert.ToInt32(singlePage));
							}
							catch
							{
								throw new LvException(LvErrorCode.PageRangeNaN, "Error in page range expression: \"" + singlePage + "\" - could not covert page value to a number");
							}
						}
					}
				}
				else
					allPages = true;
			}
			else
				allPages = true;

			PdfContentByte cb = writer.DirectContent;

			// pageNum is a field, not a local, because FindPage reads it. It runs from 1 to n,
			// matching the 1-based page numbers used by PdfReader.
			pageNum = 0;
			while (pageNum < n)
			{
				pageNum++;
				if (allPages || validPages.FindIndex(FindPage) >= 0)
				{
					PdfImportedPage page = writer.GetImportedPage(reader, pageNum);

					float scaleX = 1F;
					float scaleY = 1F;
					float translateX = 0F;
					float translateY = 0F;

					switch (scaleOption)
					{
					case ScaleOption.AutoFit:
						// Stretches the page to fill the whole page independently on each axis.
						// For example, a 612 x 792 source on a 595 x 842 page gives roughly 0.972
						// x 1.063.
						scaleX = (document.PageSize.Width) / (page.Width);
						scaleY = (document.PageSize.Height) / (page.Height);
						translateX = 0;
						translateY = 0;
						break;
					case ScaleOption.AutoFitToDocumentArea:
						// Fits the page inside the margins, with its origin moved to the
						// bottom-left margin corner.
						scaleX = (document.PageSize.Width - (document.LeftMargin + document.RightMargin)) / (page.Width);
						scaleY = (document.PageSize.Height - (document.TopMargin + document.BottomMargin)) / (page.Height);
						translateX = document.LeftMargin;
						translateY = document.BottomMargin;
						break;
					case ScaleOption.None:
						scaleX = 1;
						scaleY = 1;
						translateX = 0;
						translateY = 0;
						break;
					case ScaleOption.AutoFitMaintainAspectRatio:
						// Uses the smaller factor so the page fits without distortion. For the
						// example above the factor is about 0.972 on both axes.
						scaleX = scaleY = Math.Min(document.PageSize.Width / (page.Width), document.PageSize.Height / (page.Height));
						translateX = 0;
						translateY = 0;
						break;
					case ScaleOption.AutoFitToDocumentAreaMaintainAspectRatio:
						scaleX = scaleY = Math.Min((document.PageSize.Width - (document.LeftMargin + document.RightMargin)) / (page.Width), (document.PageSize.Height - (document.TopMargin + document.BottomMargin)) / (page.Height));
						translateX = document.LeftMargin;
						translateY = document.BottomMargin;
						break;
					default:
						throw new LvException(LvErrorCode.InvalidScaleOption);
					}



					// A new page is started before the rotation check, so a rejected 90/270 page
					// leaves an empty page behind it.
					document.NewPage();
					int pageRotation = reader.GetPageRotation(pageNum);
					if (pageRotation == 90 || pageRotation == 270)
					{
						throw new LvException(LvErrorCode.Unknown, "Unknown Error; please contact Northwind Labs. [Rotation 90/270]");
					}
					cb.AddTemplate(page, scaleX, 0, 0, scaleY, translateX, translateY);

					// Registers the exclusion for the page just written. Importing the same page
					// number twice would throw PageExclusionExists.
					AddHeaderFooterExclusion(pageEventHandler.PageNumber, showHeader, showFooter, excludeFromPageTotal);
				}
			}
		}
		public void AddExistingPDFContent(string filePath)
		{
			AddExistingPDFContent(filePath, "", null, true, true, false, ScaleOption.None);
		}
		public void AddExistingPDFContent(string filePath, string pages)
		{
			AddExistingPDFContent(filePath, pages, null, true, true, false, ScaleOption.None);
		}
		public void AddExistingPDFContent(string filePath, ScaleOption scaleOption)
		{
			AddExistingPDFContent(filePath, "", null, true, true, false, scaleOption);
		}

		public void Compress(bool Compress)
		{
			if (Compress)
			{
				writer.SetFullCompression();
			}
		}

		/// <summary>
		/// Retrieves the document context allowing
		/// direct access to the underlying document.  NOTE - It is
		/// recommended to create a chapter to place content in so
		/// that it can be included in the final document bookmarks.
		/// </summary>
		/// <returns></returns>
		public Context GetDocumentContext()
		{
			return documentContext;
		}

		/// <summary>
		/// Adds the chapter context to the document (should only be used for chapters).
		/// Use this function when a chapter has sections but will not end with a section
		/// and therefore will not automatically be closed.
		/// </summary>
		/// <param name="chapter"></param>
		public void AddBookmarkSection(Context chapter)
		{
			chapter.AddToDoc();
		}

		//helpers
		private static byte[] GetISOBytes(string text)
		{
			if (text == null)
				return null;

			int length = text.Length;
			byte[] bytes = new byte[length];

			for (int k = 0; k < length; ++k)
				bytes[k] = (byte)text[k];

			return bytes;
		}
		private Rectangle FindPageSize(PageSize pageSize, bool portrait)
		{
			// The served PageSize.GetRectangle upper-cases the name and so misses fields such as
			// Letter; the field of that name is read instead.
			Rectangle targetPage = (Rectangle)typeof(iTextSharp.text.PageSize).GetField(pageSize.ToString()).GetValue(null);
			if (portrait)
				return targetPage;
			else
				return RotateSimple(targetPage);
		}
		/// <summary>
		/// Swaps the axes of a rectangle with its origin at 0,0 to turn portrait into landscape.
		/// For example, 595 x 842 becomes 842 x 595.
		/// </summary>
		public Rectangle RotateSimple(Rectangle page)
		{
			return new Rectangle(page.Bottom, page.Left, page.Top, page.Right);
		}
		/// <summary>
		/// Splits an ARGB value into B, G, R, A order. For example, 0xFF336699 gives {0x99, 0x66,
		/// 0x33, 0xFF}, and callers read indices 2, 1, 0 to get RGB (0x33, 0x66, 0x99).
		/// </summary>
		private byte[] GetColour(uint colour)
		{
			byte[] bgra = { 0x00, 0x00, 0x00, (byte)((colour & 0xff000000) >> 24) }; //backgroundColour is already stored as ARGB need to swap around form bgrA
			bgra[2] = (byte)((colour & 0x00ff0000) >> 16);
			bgra[1] = (byte)((colour & 0x0000ff00) >> 8);
			bgra[0] = (byte)((colour & 0x000000ff));

			return bgra;
		}
		private int GetImageAlignment(HorizontalAlign align)
		{
			return EnumConverters.ToElementInt(align);
		}

		/// <summary>
		/// A NaN rise means "no rise", which is why the public overloads reject NaN themselves. A
		/// null link adds no destination.
		/// </summary>
		private iTextSharp.text.Chunk CreateTextChunk(string text, string link, iTextSharp.text.Font font, float rise = float.NaN)
		{
			iTextSharp.text.Chunk textChunk = new Chunk(text, font);
			if (!float.IsNaN(rise))
				textChunk.SetTextRise(rise);
			if (link != null)
				textChunk.SetLocalDestination(link);
			return textChunk;
		}

		//helper method to find matching page from provided list of page numbers
		private bool FindPage(int pageNumber)
		{
			return (pageNumber == pageNum);
		}
	}
}
