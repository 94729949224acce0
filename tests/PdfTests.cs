/*
 * Checks HTML-to-PDF conversion and PDF concatenation by reading the results back with PDFsharp
 * and comparing page counts and widths. Lesen and Seiten are shared with PdfFormTests.
 */
using NORDEREN.Text;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace NORDEREN.Tests;

public class PdfTests
{
    internal static PdfDocument Lesen(byte[] pdf) => PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);

    /// <summary>
    /// Creates one blank page per width in points; the widths mark the pages so their order can be
    /// checked after merging.
    /// </summary>
    internal static byte[] Seiten(params int[] breiten)
    {
        var doc = new PdfDocument();
        foreach (var b in breiten)
            doc.AddPage().Width = XUnit.FromPoint(b);
        var ms = new MemoryStream();
        doc.Save(ms);
        return ms.ToArray();
    }

    static IEnumerable<int> Breiten(byte[] pdf) => Lesen(pdf).Pages.Cast<PdfPage>().Select(p => (int)p.Width.Point);

    [Fact]
    public void ConvertHTMLToPDF_liefert_eine_Seite()
    {
        var pdf = Pdf.ConvertHTMLToPDF("<h1>Hallo Welt</h1><p>äöü</p>", new Uri("http://localhost/"));
        var doc = Lesen(pdf);
        Assert.Equal(1, doc.PageCount);
        // 595 points is the width of an A4 page.
        Assert.Equal(595, (int)doc.Pages[0].Width.Point);
    }

    [Fact]
    public void Concatenate_haengt_Seiten_in_Reihenfolge_an()
    {
        // Null and empty inputs are skipped, the remaining pages keep their order, and both
        // concatenation methods must agree.
        byte[][] quellen = [Seiten(100), null, [], Seiten(200, 201)];
        Assert.Equal([100, 200, 201], Breiten(Pdf.Concatenate(quellen)));
        Assert.Equal([100, 200, 201], Breiten(Pdf.Concatenate2(quellen)));
    }
}
