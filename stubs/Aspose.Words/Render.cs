// Part of the stand-in for the paid Aspose.Words library (covering what this project's callers use).
// There is no page layout engine: pages are cut only at page breaks and new-page section breaks,
// and PDF, HTML and JPEG output is the plainest working form of the document: its text (tables as
// rows of cells), without fonts, pictures or layout.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
#if !OLDWORD
using Aspose.Words.Tables;
#endif

#if OLDWORD
namespace Aspose.Word
#else
namespace Aspose.Words
#endif
{
    internal static class Render
    {
        /// <summary>The document's text lines, page by page.</summary>
        internal static List<List<string>> Pages(Document doc)
        {
            var pages = new List<List<string>> { new List<string>() };
            for (int i = 0; i < doc.Sections.Count; i++)
            {
                Section s = doc.Sections[i];
                if (i > 0 && s.PageSetup.SectionStart == SectionStart.NewPage)
                    pages.Add(new List<string>());
                foreach (Node n in s.Body.Kids()) Lines(n, pages);
            }
            return pages;
        }

        static void Lines(Node n, List<List<string>> pages)
        {
            if (n is Table)
            {
                foreach (Row r in ((Table)n).Kids().OfType<Row>())
                    pages[pages.Count - 1].Add(string.Join(" | ", r.Kids().OfType<Cell>().Select(c => c.ToTxt().Replace("\r\n", " "))));
                return;
            }
            string[] parts = n.GetText().TrimEnd('\r').Split('\f');
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0) pages.Add(new List<string>());
                if (i > 0 && parts[i].Length == 0) continue;
                foreach (string line in parts[i].Split('\v', '\r')) pages[pages.Count - 1].Add(line);
            }
        }

        internal static string Html(Document doc)
        {
            var sb = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"></head><body>\n");
            foreach (Section s in doc.Sections.List) foreach (Node n in s.Body.Kids()) Html(n, sb);
            return sb.Append("</body></html>\n").ToString();
        }

        static void Html(Node n, StringBuilder sb)
        {
            if (n is Table)
            {
                sb.Append("<table border=\"1\" style=\"border-collapse:collapse\">\n");
                foreach (Row r in ((Table)n).Kids().OfType<Row>())
                {
                    sb.Append("<tr>");
                    foreach (Cell c in r.Kids().OfType<Cell>())
                    {
                        sb.Append("<td>");
                        foreach (Node k in c.Kids()) Html(k, sb);
                        sb.Append("</td>");
                    }
                    sb.Append("</tr>\n");
                }
                sb.Append("</table>\n");
                return;
            }
            string text = n.GetText().TrimEnd('\r', '\a');
            sb.Append("<p>").Append(WebUtility.HtmlEncode(text).Replace("\v", "<br>").Replace("\f", "</p><hr><p>").Replace("\t", "&emsp;")).Append("</p>\n");
        }

        /// <summary>One page's text drawn on a white A4 picture (96 dpi).</summary>
        internal static void Jpeg(Document doc, int pageIndex, Stream output)
        {
            List<List<string>> pages = Pages(doc);
            List<string> lines = pageIndex < pages.Count ? pages[pageIndex] : new List<string>();
            using (var bmp = new Bitmap(794, 1123))
            using (Graphics g = Graphics.FromImage(bmp))
            using (var font = new System.Drawing.Font(FontFamily.GenericSansSerif, 10.5f, GraphicsUnit.Point))
            {
                g.Clear(Color.White);
                float y = 96;
                foreach (string line in lines)
                {
                    g.DrawString(line, font, Brushes.Black, new RectangleF(96, y, 602, 1000), StringFormat.GenericTypographic);
                    y += g.MeasureString(line.Length == 0 ? " " : line, font, 602).Height + 4;
                    if (y > 1123 - 96) break;
                }
                bmp.Save(output, ImageFormat.Jpeg);
            }
        }
    }
}
