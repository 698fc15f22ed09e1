// Stands in for the GALMEREX report page's PDF rendering: a plain-text PDF of a report's fields.
using System.Text;
using System.Xml.Linq;

namespace GalmerexServer;

public static class Pdf
{
    /// <summary>
    /// One line a field, indented by depth; image data (base64) is shown by its size.
    /// </summary>
    public static List<string> Lines(XElement report, string title)
    {
        var lines = new List<string> { title, "" };
        void Walk(XElement e, int depth)
        {
            string pad = new(' ', depth * 4);
            if (e.HasElements)
            {
                lines.Add(pad + e.Name.LocalName);
                foreach (var c in e.Elements()) Walk(c, depth + 1);
            }
            else
                lines.Add($"{pad}{e.Name.LocalName}: {(e.Value.Length > 200 ? $"[image, {e.Value.Length * 3 / 4} bytes]" : e.Value)}");
        }
        Walk(report, 0);
        return lines;
    }

    /// <summary>
    /// A4 pages of 50 lines in Helvetica 10.
    /// </summary>
    public static byte[] Render(List<string> lines)
    {
        var pages = lines.SelectMany(l => l.Length == 0 ? new[] { l } : l.Chunk(100).Select(c => new string(c))).Chunk(50).ToList();
        var objs = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>",
            $"<< /Type /Pages /Kids [{string.Join(" ", pages.Select((_, i) => $"{4 + 2 * i} 0 R"))}] /Count {pages.Count} >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
        foreach (var page in pages)
        {
            string text = "BT /F1 10 Tf 14 TL 40 800 Td " + string.Concat(page.Select(l => $"({Escape(l)}) Tj T* ")) + "ET";
            objs.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objs.Count + 2} 0 R >>");
            objs.Add($"<< /Length {text.Length} >>\nstream\n{text}\nendstream");
        }
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objs.Count; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n");
        }
        int xref = pdf.Length;
        pdf.Append($"xref\n0 {objs.Count + 1}\n0000000000 65535 f \n");
        foreach (int o in offsets) pdf.Append($"{o:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objs.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }

    static string Escape(string s) => string.Concat(s.Select(c => c switch
    {
        '\\' or '(' or ')' => "\\" + c,
        < ' ' or > '\u00ff' => "?",
        _ => c.ToString(),
    }));
}
