// Part of the stand-ins for the paid Aspose libraries (covering what this project's callers use): NPOI
// cannot write PDF, so "save as PDF" writes this plainest working PDF: the document's text, line by
// line, on A4 pages in the reader's built-in Chinese font STSong-Light (no layout, no pictures).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AsposeStandIn
{
    internal static class PlainPdf
    {
        const int LinesPerPage = 56, CharsPerLine = 100;

        /// <summary>pages: each page's lines (a line longer than the page is wide is wrapped).</summary>
        internal static byte[] Build(IEnumerable<IEnumerable<string>> pages)
        {
            var pageLines = new List<List<string>>();
            foreach (var page in pages)
            {
                var cur = new List<string>();
                pageLines.Add(cur);
                foreach (string raw in page)
                    foreach (string line in Wrap(raw ?? ""))
                    {
                        if (cur.Count == LinesPerPage) { cur = new List<string>(); pageLines.Add(cur); }
                        cur.Add(line);
                    }
            }
            if (pageLines.Count == 0) pageLines.Add(new List<string>());

            var objs = new List<string>();
            int n = pageLines.Count;
            var kids = new StringBuilder();
            for (int i = 0; i < n; i++) kids.Append(6 + 2 * i).Append(" 0 R ");
            objs.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objs.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + n + " >>");
            objs.Add("<< /Type /Font /Subtype /Type0 /BaseFont /STSong-Light /Encoding /UniGB-UCS2-H /DescendantFonts [4 0 R] >>");
            objs.Add("<< /Type /Font /Subtype /CIDFontType0 /BaseFont /STSong-Light /CIDSystemInfo << /Registry (Adobe) /Ordering (GB1) /Supplement 2 >> /FontDescriptor 5 0 R /DW 1000 /W [1 95 500] >>");
            objs.Add("<< /Type /FontDescriptor /FontName /STSong-Light /Flags 6 /FontBBox [-25 -254 1000 880] /ItalicAngle 0 /Ascent 880 /Descent -120 /CapHeight 880 /StemV 93 >>");
            foreach (var lines in pageLines)
            {
                var sb = new StringBuilder("BT /F1 10 Tf 14 TL 40 800 Td\n");
                foreach (string l in lines)
                {
                    sb.Append('<');
                    foreach (char ch in l) sb.Append(((int)ch).ToString("X4"));
                    sb.Append("> Tj T*\n");
                }
                sb.Append("ET");
                string content = sb.ToString();
                objs.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objs.Count + 2) + " 0 R >>");
                objs.Add("<< /Length " + Encoding.ASCII.GetByteCount(content) + " >>\nstream\n" + content + "\nendstream");
            }

            var ms = new MemoryStream();
            var offsets = new List<long>();
            Write(ms, "%PDF-1.4\n");
            for (int i = 0; i < objs.Count; i++)
            {
                offsets.Add(ms.Length);
                Write(ms, (i + 1) + " 0 obj\n" + objs[i] + "\nendobj\n");
            }
            long xref = ms.Length;
            var x = new StringBuilder("xref\n0 " + (objs.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long o in offsets) x.Append(o.ToString("D10")).Append(" 00000 n \n");
            x.Append("trailer\n<< /Size " + (objs.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            Write(ms, x.ToString());
            return ms.ToArray();
        }

        static IEnumerable<string> Wrap(string s)
        {
            s = s.Replace("\t", "    ");
            if (s.Length == 0) { yield return ""; yield break; }
            var sb = new StringBuilder(); int w = 0;
            foreach (char ch in s)
            {
                if (char.IsSurrogate(ch) || ch < 0x20) continue;
                int cw = ch > 0x2E80 ? 2 : 1;
                if (w + cw > CharsPerLine) { yield return sb.ToString(); sb.Clear(); w = 0; }
                sb.Append(ch); w += cw;
            }
            if (sb.Length > 0) yield return sb.ToString();
        }

        static void Write(Stream s, string t) { byte[] b = Encoding.ASCII.GetBytes(t); s.Write(b, 0, b.Length); }
    }
}
