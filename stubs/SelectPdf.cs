/*
 * Stand-in for the package Select.Pdf.NetCore, which no registry here serves. PdfDocument hands
 * its pages on to PDFsharp; only the members that NORDEREN calls are here.
 */
using PdfSharp.Pdf.IO;

namespace SelectPdf;

public class PdfDocument
{
    private PdfSharp.Pdf.PdfDocument doc;

    public PdfDocument()
    {
        doc = new PdfSharp.Pdf.PdfDocument();
    }

    public PdfDocument(Stream stream)
    {
        doc = PdfReader.Open(stream, PdfDocumentOpenMode.Import);
    }

    /// <summary>Hängt die Seiten von <paramref name="other"/> hinten an.</summary>
    public void Append(PdfDocument other)
    {
        foreach (var page in other.doc.Pages)
            doc.AddPage(page);
    }

    public void Save(Stream stream) => doc.Save(stream, false);

    public void Close() => doc.Close();
}
