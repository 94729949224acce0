using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;

namespace NORDEREN.Text {
	/// <summary>
	/// PDF-Formularfeld mit Name, Wert und Typ.
	/// </summary>
	/// <param name="Name">Feldname.</param>
	/// <param name="Wert">Feldwert als string (nicht type-safe).</param>
	/// <param name="Typ">Typ des Felds.</param>
	public record PdfFeld (string Name, string Typ, string Wert, string Standardwert, string Kommentar)
    {
	    /// <summary>
	    /// Typ is the field's .NET class name; Wert is the text of a string value (a name such as
	    /// /Yes stays as it is) and null when the field has no value, and
	    /// Standardwert and Kommentar come from /DV and /TU.
	    /// </summary>
	    public static PdfFeld Make(PdfAcroField f) => new(f.Name, f.GetType().Name, f.Value is PdfString s ? s.Value : f.Value?.ToString(), f.Elements.GetString(PdfAcroField.Keys.DV), f.Elements.GetString(PdfAcroField.Keys.TU));
	}

}
