/*
 * Builds small AcroForm PDFs with PDFsharp and checks that Pdf.ExtractPdfFields lists their fields
 * and that Pdf.FormFillAll fills them from a dictionary or an object, flattens them and refuses
 * protected files. Each filled result is read back through ExtractPdfFields, so the two methods
 * are tested against each other.
 */
using NORDEREN.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.Annotations;
using Xunit;

namespace NORDEREN.Tests;

public class PdfFormTests
{
    /// <summary>One page with the form fields Name, Strasse$Ort (format '{0}, {1}'), Aktiv (checkbox) and Geboren.</summary>
    static byte[] Formular(Action<PdfDocument> vorSpeichern = null)
    {
        // Each widget is both a page annotation and an entry in /AcroForm /Fields, so it counts as
        // a form field placed on the page; /V on Strasse$Ort holds the format that joins Strasse
        // and Ort.
        var doc = new PdfDocument();
        var page = doc.AddPage();
        var felder = new PdfArray(doc);
        var annots = new PdfArray(doc);
        foreach (var (name, ft, v) in new[] { ("Name", "/Tx", null), ("Strasse$Ort", "/Tx", "{0}, {1}"), ("Aktiv", "/Btn", null), ("Geboren", "/Tx", null) })
        {
            var f = new PdfDictionary(doc);
            f.Elements["/Type"] = new PdfName("/Annot");
            f.Elements["/Subtype"] = new PdfName("/Widget");
            f.Elements["/FT"] = new PdfName(ft);
            f.Elements["/T"] = new PdfString(name);
            if (v != null) f.Elements["/V"] = new PdfString(v);
            // Fields are stacked 30 points apart by their index.
            f.Elements["/Rect"] = new PdfRectangle(new XRect(10, 10 + felder.Elements.Count * 30, 200, 20));
            f.Elements["/P"] = page.Reference;
            doc.Internals.AddObject(f);
            felder.Elements.Add(f.Reference);
            annots.Elements.Add(f.Reference);
        }
        page.Elements["/Annots"] = annots;
        var form = new PdfDictionary(doc);
        form.Elements["/Fields"] = felder;
        doc.Internals.AddObject(form);
        doc.Internals.Catalog.Elements["/AcroForm"] = form.Reference;
        // Lets a test change field flags or security settings before the document is saved.
        vorSpeichern?.Invoke(doc);
        var ms = new MemoryStream();
        doc.Save(ms);
        return ms.ToArray();
    }

    /// <summary>
    /// Finds a widget on the first page by its /T name; throws unless exactly one matches.
    /// </summary>
    static PdfDictionary Feld(PdfDocument doc, string name) =>
        doc.Pages[0].Elements.GetArray("/Annots").Elements.Select(r => (PdfDictionary)((PdfReference)r).Value).Single(f => f.Elements.GetString("/T") == name);

    static Dictionary<string, string> Werte(byte[] pdf) => Pdf.ExtractPdfFields(pdf).ToDictionary(f => f.Name, f => f.Wert);

    [Fact]
    public void ExtractPdfFields_listet_Name_und_Typ()
    {
        Assert.Equal(
            ["Name/PdfTextField", "Strasse$Ort/PdfTextField", "Aktiv/PdfCheckBoxField", "Geboren/PdfTextField"],
            Pdf.ExtractPdfFields(Formular()).Select(f => f.Name + "/" + f.Typ));
        // A PDF without a form yields no fields.
        Assert.Empty(Pdf.ExtractPdfFields(PdfTests.Seiten(595)));
    }

    [Fact]
    public void FormFillAll_fuellt_Felder_aus_dem_Dictionary()
    {
        var daten = new Dictionary<string, object> { ["Name"] = "Anna", ["Strasse"] = "Hauptstr. 1", ["Ort"] = "Bremen", ["Aktiv"] = "x" };
        // The arguments after the data are the password, here null, and flatten, here false.
        var werte = Werte(Pdf.FormFillAll(daten, Formular(), null, false));
        Assert.Equal("Anna", werte["Name"]);
        // Strasse$Ort takes Strasse and Ort from the data and joins them through its "{0}, {1}"
        // value.
        Assert.Equal("Hauptstr. 1, Bremen", werte["Strasse$Ort"]);
        // A checkbox given "x" is set to /Yes; "nein" sets /Off.
        Assert.Equal("/Yes", werte["Aktiv"]);

        // 1 << 15 (32768) is the Radio bit of the PDF field flags; it turns the button into a
        // radio button field, which extraction then reports as PdfRadioButtonField.
        var radio = Formular(doc => Feld(doc, "Aktiv").Elements.SetInteger("/Ff", 1 << 15));
        Assert.Equal("PdfRadioButtonField", Pdf.ExtractPdfFields(Pdf.FormFillAll(daten, radio, null, false)).Single(f => f.Name == "Aktiv").Typ);

        daten["Aktiv"] = "nein";
        Assert.Equal("/Off", Werte(Pdf.FormFillAll(daten, Formular(), null, false))["Aktiv"]);

        var klein = new Dictionary<string, object> { ["name"] = "Berta", ["Strasse"] = "", ["Ort"] = "" };
        // Keys match field names case-sensitively by default, so "name" leaves Name empty; with
        // the fifth argument true it fills Name anyway.
        Assert.Equal("", Werte(Pdf.FormFillAll(klein, Formular(), null, false))["Name"]);
        Assert.Equal("Berta", Werte(Pdf.FormFillAll(klein, Formular(), null, false, true))["Name"]);
    }

    public record Kunde(string Name, string Strasse, string Ort, bool Aktiv, DateTime Geboren);

    [Fact]
    public void FormFillAll_fuellt_Felder_aus_einem_Objekt()
    {
        // Properties are matched to fields by name; true sets the checkbox and the DateTime is
        // written as 04.03.1990.
        var werte = Werte(Pdf.FormFillAll(new Kunde("Anna", "Hauptstr. 1", "Bremen", true, new DateTime(1990, 3, 4)), Formular()));
        Assert.Equal("Anna", werte["Name"]);
        Assert.Equal("Hauptstr. 1, Bremen", werte["Strasse$Ort"]);
        Assert.Equal("/Yes", werte["Aktiv"]);
        Assert.Equal("04.03.1990", werte["Geboren"]);
    }

    [Fact]
    public void FormFillAll_flatten_entfernt_die_Felder()
    {
        var pdf = Pdf.FormFillAll(new Dictionary<string, object> { ["Strasse"] = "Hauptstr. 1", ["Ort"] = "Bremen" }, Formular(), null, true);
        // After flattening no form fields are listed, yet the widget stays on the single page with
        // /Ff 1, the read-only bit.
        Assert.Empty(Pdf.ExtractPdfFields(pdf));
        Assert.Equal(1, PdfTests.Lesen(pdf).PageCount);
        Assert.Equal(1, Feld(PdfTests.Lesen(pdf), "Name").Elements.GetInteger("/Ff"));
    }

    [Fact]
    public void FormFillAll_lehnt_geschuetzte_PDF_ab()
    {
        var geschuetzt = Formular(doc =>
        {
            // An owner password with modification denied makes PDFsharp save the file encrypted.
            doc.SecuritySettings.OwnerPassword = "geheim";
            doc.SecuritySettings.PermitModifyDocument = false;
        });
        // With the password the file opens but is refused with this message; without it PDFsharp's
        // reader already throws.
        var ex = Assert.Throws<InvalidOperationException>(() => Pdf.FormFillAll(new Dictionary<string, object>(), geschuetzt, "geheim", false));
        Assert.Equal("PDF darf nicht verschlüsselt sein.", ex.Message);
        Assert.Throws<PdfSharp.Pdf.IO.PdfReaderException>(() => Pdf.FormFillAll(new Dictionary<string, object>(), geschuetzt, null, false));
    }
}
