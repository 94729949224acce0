/*
 * Stand-in for the package DinkToPdf, which no registry here serves. BasicConverter.Convert hands
 * the HTML of each object and the settings to Debian's wkhtmltopdf program and returns the PDF it
 * writes. Only the members that NORDEREN calls are here.
 */
using System.Diagnostics;
using System.Globalization;
using DinkToPdf.Contracts;

namespace DinkToPdf.Contracts
{
    public interface ITools
    {
        /// <summary>Der Pfad des Programms wkhtmltopdf.</summary>
        string Program { get; }
    }

    public interface IDocument
    {
    }
}

namespace DinkToPdf
{
    public enum PaperKind { Letter, Legal, A3, A4, A5 }

    public enum Orientation { Landscape, Portrait }

    public class PechkinPaperSize(string Width, string Height)
    {
        public string Width { get; } = Width;
        public string Height { get; } = Height;

        public static explicit operator PechkinPaperSize(PaperKind kind) => kind switch
        {
            PaperKind.Letter => new("215.9mm", "279.4mm"),
            PaperKind.Legal => new("215.9mm", "355.6mm"),
            PaperKind.A3 => new("297mm", "420mm"),
            PaperKind.A5 => new("148mm", "210mm"),
            _ => new("210mm", "297mm"),
        };
    }

    public class GlobalSettings
    {
        public PechkinPaperSize? PaperSize { get; set; }
        public Orientation? Orientation { get; set; }
        public int? DPI { get; set; }
        /// <summary>Ausgabedatei; leer oder "-" liefert das PDF als Rückgabewert.</summary>
        public string? Out { get; set; }
    }

    public class WebSettings
    {
        public string? DefaultEncoding { get; set; }
        public bool? LoadImages { get; set; }
        public bool? EnableJavascript { get; set; }
        public bool? EnableIntelligentShrinking { get; set; }
    }

    public class ObjectSettings
    {
        /// <summary>Wird angenommen, aber nicht an wkhtmltopdf weitergegeben.</summary>
        public bool? PagesCount { get; set; }
        public string? HtmlContent { get; set; }
        public WebSettings WebSettings { get; set; } = new();
    }

    public class HtmlToPdfDocument : IDocument
    {
        public GlobalSettings GlobalSettings { get; set; } = new();
        public List<ObjectSettings> Objects { get; } = [];
    }

    public class PdfTools : ITools
    {
        public string Program { get; set; } = "wkhtmltopdf";
    }

    public class BasicConverter(ITools tools)
    {
        /// <summary>
        /// The real DinkToPdf converts in-process through the native wkhtmltox library; this stub
        /// instead writes each object's HTML to a temporary file and runs the wkhtmltopdf program
        /// once per call, so that program must be installed.
        /// </summary>
        public byte[] Convert(IDocument document)
        {
            var doc = (HtmlToPdfDocument)document;
            var g = doc.GlobalSettings;
            var dir = Directory.CreateTempSubdirectory("dinktopdf");
            try
            {
                var args = new List<string> { "--quiet" };
                if (g.PaperSize != null) args.AddRange(["--page-width", g.PaperSize.Width, "--page-height", g.PaperSize.Height]);
                if (g.Orientation != null) args.AddRange(["--orientation", g.Orientation.ToString()!]);
                if (g.DPI != null) args.AddRange(["--dpi", g.DPI.Value.ToString(CultureInfo.InvariantCulture)]);
                for (var i = 0; i < doc.Objects.Count; i++)
                {
                    var o = doc.Objects[i];
                    var html = Path.Combine(dir.FullName, $"{i}.html");
                    File.WriteAllText(html, o.HtmlContent ?? "");
                    args.Add(html);
                    var w = o.WebSettings;
                    if (w.DefaultEncoding != null) args.AddRange(["--encoding", w.DefaultEncoding]);
                    if (w.LoadImages != null) args.Add(w.LoadImages.Value ? "--images" : "--no-images");
                    if (w.EnableJavascript != null) args.Add(w.EnableJavascript.Value ? "--enable-javascript" : "--disable-javascript");
                    if (w.EnableIntelligentShrinking != null)
                        args.Add(w.EnableIntelligentShrinking.Value ? "--enable-smart-shrinking" : "--disable-smart-shrinking");
                }
                var toFile = !string.IsNullOrEmpty(g.Out) && g.Out != "-";
                var pdf = toFile ? g.Out! : Path.Combine(dir.FullName, "out.pdf");
                args.Add(pdf);

                var psi = new ProcessStartInfo(tools.Program) { RedirectStandardError = true, UseShellExecute = false };
                foreach (var a in args) psi.ArgumentList.Add(a);
                // wkhtmltopdf braucht ohne X-Server die Qt-Plattform offscreen.
                psi.Environment.TryAdd("QT_QPA_PLATFORM", "offscreen");
                using var p = Process.Start(psi)!;
                var err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0 || !File.Exists(pdf))
                    throw new InvalidOperationException($"wkhtmltopdf fehlgeschlagen ({p.ExitCode}): {err}");
                return toFile ? [] : File.ReadAllBytes(pdf);
            }
            finally
            {
                dir.Delete(true);
            }
        }
    }
}
