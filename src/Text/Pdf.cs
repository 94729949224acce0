using DinkToPdf;
using DinkToPdf.Contracts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.IO;
using NORDEREN.Reflection;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
namespace NORDEREN.Text {
	public class Pdf {

		static Pdf() {
			// PDFsharp reads text fields with an XFont; where it finds no fonts of its own (Linux),
			// its fail-safe resolver steps in, while Windows keeps its own fonts.
			PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver ??= new PdfSharp.Snippets.Font.FailsafeFontResolver();
		}

		public static byte[] ConvertHTMLToPDF(string HTMLCode, Uri RequestUri, PaperKind format = PaperKind.A4) {
			var converter = new BasicConverter(new PdfTools());
			var doc = new HtmlToPdfDocument() {
				GlobalSettings = new GlobalSettings() {
				PaperSize = (PechkinPaperSize)format,
				Orientation = Orientation.Portrait,
				DPI = 300,
				Out = "-",
			},
				Objects = {
				new ObjectSettings() {
					PagesCount = true,
					HtmlContent = MakeImgTagsAbsolute(HTMLCode, RequestUri),
					WebSettings = {
						DefaultEncoding = "utf-8",
						LoadImages = true,
						EnableJavascript = true,
						EnableIntelligentShrinking = true,
					},
				}
			}
			};


			return converter.Convert(doc);
		}


		public static byte[] FormFillAll(object data, byte[] PDF) {
			var datavals = Reflection.Reflection.ExtractValues(data, null);
			return FormFillAll(datavals.ToDictionary(kv => kv.Key, kv => (object)kv.Value), PDF, null, false);
		}



		/// <summary>
		/// Fills each AcroForm field from data; a field name split on '$' names several keys whose
		/// values are joined or fed to a format string.
		/// </summary>
		public static byte[] FormFillAll( IDictionary<string, object> data, byte[] pdfBytes, string pw, bool flatten, bool ignoreCase = false) {
			using var ms = new MemoryStream(pdfBytes);
			// Without a password the document opens with the reader's default mode; the permission
			// check below then rejects files that forbid modification.
			using var pdf = pw == null ? PdfReader.Open(ms) : PdfReader.Open(ms, pw, PdfDocumentOpenMode.Modify);
			if (!pdf.SecuritySettings.PermitModifyDocument) {
				throw new InvalidOperationException("PDF darf nicht verschlüsselt sein.");
			}
			if (HasFields(pdf) && pdf.AcroForm.Fields.Count > 0) {
				// Tells viewers to rebuild field appearances, since the old /AP streams are
				// removed below and none are generated here.
				pdf.AcroForm.Elements.SetBoolean("/NeedAppearances", true);
				foreach (var item in pdf.AcroForm.Fields) {
					PdfDictionary? dict = item switch {
						PdfReference r => r.Value as PdfDictionary,
						PdfDictionary d => d,
						_ => null
					};
					if (dict is null) continue;
					var ft = dict.Elements.GetString("/FT");
					var name = dict.Elements.GetString("/T");
					if (string.IsNullOrEmpty(name)) continue;
					var currentValue = dict.Elements.ContainsKey("/V") ? dict.Elements.GetString("/V") : null;



					// A name like "Street$City" pulls two values, in that order, as arguments {0}
					// and {1}.
					var sourceNames = name.Split('$');
					var vals = GetValues(data, ignoreCase, sourceNames);

					string newValue ;

					// Format not declared
					if (string.IsNullOrWhiteSpace(currentValue)) {
						// Formatstring als Strings behandeln
						newValue = string.Join("",vals);
					} else {
						// Argument-Array zusammenbauen
						newValue =string.Format(currentValue, [.. vals] );
					}

					switch (ft) {
						case "/Tx":          // Textfeld
							dict.Elements.SetString("/V", newValue);
							
							// The default value is set too, so a form reset keeps the filled text.
							dict.Elements.SetString("/DV", newValue);
							if (!dict.Elements.ContainsKey("/DA")) dict.Elements.SetString("/DA","/Helv 0 Tf 0 g");
							dict.Elements.Remove("/AP"); // alte Darstellung löschen
							// Clearing /Ff drops all field flags, including read-only and
							// required.
							if(!flatten) dict.Elements.SetInteger("/Ff", 0);  // editierbar lassen
							break;

						case "/Btn":         // Checkbox oder Radiobutton
							// Matching is case-insensitive after trimming, so " Yes " and "X"
							// check the box; anything else, including an empty join, unchecks it.
							var trueish =  new[] { "true", "1", "yes", "on" ,"x"};
							bool isTrue = trueish.Contains(newValue.Trim().ToLowerInvariant());
							// The on state is always /Yes, whatever name the widget's appearance
							// uses.
							PdfName onState = new PdfName("/Yes");
							PdfName offState = new PdfName("/Off");
							dict.Elements["/V"] = isTrue ? onState : offState;
							dict.Elements["/AS"] = isTrue ? onState : offState;
							dict.Elements.Remove("/AP"); // Darstellung löschen, 
							// Only the read-only bit is cleared, so radio groups keep their flag.
							if(!flatten) dict.Elements.SetInteger("/Ff", dict.Elements.GetInteger("/Ff") & ~1);  // editierbar lassen
							break;

						default:
							break;
					}
				}

				// Flatten: die Formularfelder entfernen, indem die AcroFields gelöscht werden.
				if (flatten) Flatten(pdf);
			}
			using var outStream = new MemoryStream();
			pdf.Save(outStream);
			return outStream.ToArray();
		}
		/// <summary>
		/// Yields at most one value per source name even if several keys match it ignoring case;
		/// keys missing from data yield nothing, not null.
		/// </summary>
		static IEnumerable<object> GetValues(IDictionary<string, object> data , bool ignoreCase, string[] sourceNames) {
			var seen = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			foreach (var sourceName in sourceNames) {
				foreach (var key in data.Keys) {
					if (string.Equals(key.ToString(), sourceName, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture)) {
						// The set ignores case regardless of ignoreCase, so a repeated source name
						// in the field name is returned only once.
						if (!seen.Add(sourceName)) continue;
						yield return data[key];
					}
				}
			}
		}


		public  static byte[] Concatenate(byte[][] args) {
			using var outStream = new MemoryStream();
			var target = new PdfDocument();
			foreach (var bytes in args) {
				if (bytes == null || bytes.Length == 0) {
					continue;
				}
				using var inStream = new MemoryStream(bytes);
				// Import mode is needed for pages to be added to another document; the output
				// holds the pages in argument order, skipping null or empty inputs.
				var src = PdfReader.Open(inStream, PdfDocumentOpenMode.Import);

				for (int i = 0; i < src.PageCount; i++) target.AddPage(src.Pages[i]);
			}
			target.Save(outStream);
			return outStream.ToArray();

		}

		public static byte[] Concatenate2(byte[][] args) {
			var doc = new SelectPdf.PdfDocument();  // SelectPdf PDF-Dokument anlegen
			foreach (var bytes in args) { // Durchlaufen des byteArrays
				if (bytes == null || bytes.Length == 0) {
					continue;
				}
				using var inStream = new MemoryStream(bytes);

				SelectPdf.PdfDocument d = new SelectPdf.PdfDocument(inStream); // Lade PDF in SelectPdf-Objekt
				doc.Append(d);   // Seiten hinten anhängen
				// Each source is closed after appending, while the combined document stays open
				// until saved.
				d.Close();
			}
			using var outStream = new MemoryStream();
			doc.Save(outStream);
			doc.Close();

			return outStream.ToArray();
		}


		/// <summary>
		/// Rewrites non-absolute img src values to start with the request's scheme and authority,
		/// so the converter can load them; only root-relative paths give valid URLs.
		/// </summary>
		private static string MakeImgTagsAbsolute(string html, Uri requestUri) {
			if (string.IsNullOrWhiteSpace(html)) return string.Empty;

			// src='...' oder src="..."
			var result =  Regex.Replace(
				html,
				@"<img[^>]+?>",
				match => {
					var imgTag = match.Value;

					var srcMatch = Regex.Match(
						imgTag,
						"src=['\"](?<src>.+?)['\"]",
						RegexOptions.IgnoreCase);

					if (!srcMatch.Success)
						return imgTag;

					var src = srcMatch.Groups["src"].Value;

					// schon absolute URL? → nicht anfassen
					if (Uri.IsWellFormedUriString(src, UriKind.Absolute))
						return imgTag;

					// root-relative URL zu absolut machen
					var newSrc = $"src=\"{requestUri.Scheme}://{requestUri.Authority}{src}\"";

					// Replaces every src attribute in the tag, not just the first one matched.
					return Regex.Replace(
						imgTag,
						"src=['\"](?<src>.+?)['\"]",
						newSrc,
						RegexOptions.IgnoreCase);
				},
				RegexOptions.IgnoreCase);

			return result;
		}


        public static IEnumerable<PdfFeld> ExtractPdfFields(byte[] pdfBytes) {
			using var ms = new MemoryStream(pdfBytes);
			var pdf = PdfReader.Open(ms, PdfDocumentOpenMode.Import);

			var form = HasFields(pdf) ? pdf.AcroForm : null;
			// Covers both a missing AcroForm and one with no fields.
			if (!(form?.Fields.Count > 0)) yield break;
			foreach (var item in form!.Fields) {
				// 1) Direkt im AcroForm stehen entweder die PdfAcroField-Objekte ...
				if (item is PdfAcroField acroField) {
					yield return PdfFeld.Make(acroField);
					continue;
				}

				// 2) ... oder (häufiger bei "fremden" PDFs) Widget-Dictionaries,
				//    die auf die eigentlichen Felder mit /T und /FT zeigen.
				if (item is PdfReference { Value: PdfDictionary dict } &&
					// Wir lassen uns den zur /T im AcroForm passenden Feldobjekt-Typ holen
					GetAcroFieldFromDictionary(dict, form) is { } acro) {
					yield return PdfFeld.Make(acro);
				}
			}
		}


		/// <summary>
		/// PDFsharp throws on reading a missing AcroForm or its missing /Fields (as flatten leaves
		/// it), so both are checked first.
		/// </summary>
		private static bool HasFields(PdfDocument pdf) =>
			pdf.Internals.Catalog.Elements.GetDictionary("/AcroForm")?.Elements.ContainsKey("/Fields") == true;

		/// <summary>
		/// Hilfsfunktion: liest /T aus dem Feldwörterbuch und sucht den passenden
		/// Eintrag in form.Fields, um den korrekten PdfAcroField-Typ zu bekommen.
		/// </summary>
		private static PdfAcroField? GetAcroFieldFromDictionary(PdfDictionary dict, PdfAcroForm form) {
			// Der Feldname (T-Attribut)
			string name = dict.Elements.GetString("/T");
			if (string.IsNullOrEmpty(name))
				return null;

			// Suche im AcroForm nach dem Feld mit exakt diesem Namen
			return form.Fields[name];
		}



		/// <summary>
		/// Sets the read-only flag of text and button fields then drops the /Fields array, so viewers
		/// no longer list them as form fields.
		/// </summary>
		internal static void Flatten(PdfDocument document) {
			var form = document.AcroForm;
			if (form is null)  return;

			// Pass 1: Text- und Schaltflächenfelder markieren
			foreach (var item in form.Fields!) {
				PdfDictionary? dict = item switch {
					PdfReference r => r.Value as PdfDictionary,
					PdfDictionary d => d,
					_ => null
				};
				if (dict is null) continue;
				var ft = dict.Elements.GetString("/FT");
				if (ft == "/Tx"|| ft == "/Btn")
					dict.Elements.SetInteger("/Ff", dict.Elements.GetInteger("/Ff") | 1);
			}

			// Pass 2: remove the form fields
			form.Elements.Remove("/Fields");
		}
	}
}
