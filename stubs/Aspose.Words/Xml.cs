// Part of the stand-in for the paid Aspose.Words library (covering what this project's callers use):
// helpers for the WordprocessingML XML the document model lives in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using Color = System.Drawing.Color;
#if !OLDWORD
using Aspose.Words.Drawing;
#endif

#if OLDWORD
namespace Aspose.Word
#else
namespace Aspose.Words
#endif
{
    internal static class Xml
    {
        internal const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        internal const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        internal const string WP = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";
        internal const string A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        internal const string PIC = "http://schemas.openxmlformats.org/drawingml/2006/picture";
        internal const string V = "urn:schemas-microsoft-com:vml";
        internal const string X = "urn:stand-in:sections";     // the model's own wrapper of a section (never saved)

        // Schema order of the property elements the model writes (Word rejects out-of-order children).
        static readonly Dictionary<string, string[]> Order = new Dictionary<string, string[]>
        {
            { "rPr", new[] { "rStyle", "rFonts", "b", "bCs", "i", "iCs", "caps", "smallCaps", "strike", "dstrike", "outline", "shadow", "emboss", "imprint", "noProof", "snapToGrid", "vanish", "webHidden", "color", "spacing", "w", "kern", "position", "sz", "szCs", "highlight", "u", "effect", "bdr", "shd", "fitText", "vertAlign", "rtl", "cs", "em", "lang", "eastAsianLayout", "specVanish", "oMath" } },
            { "pPr", new[] { "pStyle", "keepNext", "keepLines", "pageBreakBefore", "framePr", "widowControl", "numPr", "suppressLineNumbers", "pBdr", "shd", "tabs", "suppressAutoHyphens", "kinsoku", "wordWrap", "overflowPunct", "topLinePunct", "autoSpaceDE", "autoSpaceDN", "bidi", "adjustRightInd", "snapToGrid", "spacing", "ind", "contextualSpacing", "mirrorIndents", "suppressOverlap", "jc", "textDirection", "textAlignment", "textboxTightWrap", "outlineLvl", "divId", "cnfStyle", "rPr", "sectPr", "pPrChange" } },
            { "tcPr", new[] { "cnfStyle", "tcW", "gridSpan", "hMerge", "vMerge", "tcBorders", "shd", "noWrap", "tcMar", "textDirection", "tcFitText", "vAlign", "hideMark" } },
            { "tblPr", new[] { "tblStyle", "tblpPr", "tblOverlap", "bidiVisual", "tblStyleRowBandSize", "tblStyleColBandSize", "tblW", "jc", "tblCellSpacing", "tblInd", "tblBorders", "shd", "tblLayout", "tblCellMar", "tblLook" } },
            { "tcBorders", new[] { "top", "left", "start", "bottom", "right", "end", "insideH", "insideV", "tl2br", "tr2bl" } },
            { "tblBorders", new[] { "top", "left", "start", "bottom", "right", "end", "insideH", "insideV" } },
            { "tcMar", new[] { "top", "left", "start", "bottom", "right", "end" } },
            { "sectPr", new[] { "headerReference", "footerReference", "footnotePr", "endnotePr", "type", "pgSz", "pgMar", "paperSrc", "pgBorders", "lnNumType", "pgNumType", "cols", "formProt", "vAlign", "noEndnote", "titlePg", "textDirection", "bidi", "rtlGutter", "docGrid", "printerSettings" } },
        };

        internal static XmlElement New(XmlDocument d, string name) { return d.CreateElement("w", name, W); }

        internal static XmlElement NewTable(XmlDocument d)
        {
            XmlElement t = New(d, "tbl");
            XmlElement pr = Ensure(t, "tblPr", true);
            XmlElement w = Ensure(pr, "tblW", false); SetAttr(w, "w", "0"); SetAttr(w, "type", "auto");
            XmlElement b = Ensure(pr, "tblBorders", false);
            foreach (string s in new[] { "top", "left", "bottom", "right", "insideH", "insideV" })
            {
                XmlElement e = Ensure(b, s, false);
                SetAttr(e, "val", "single"); SetAttr(e, "sz", "4"); SetAttr(e, "space", "0"); SetAttr(e, "color", "auto");
            }
            t.AppendChild(New(d, "tblGrid"));
            return t;
        }

        internal static XmlElement Child(XmlElement parent, string name)
        {
            if (parent == null) return null;
            foreach (XmlNode n in parent.ChildNodes)
                if (n is XmlElement && n.LocalName == name && (n.NamespaceURI == W || n.NamespaceURI == X)) return (XmlElement)n;
            return null;
        }
        internal static XmlElement Find(XmlElement parent, string name, string ns)
        {
            XmlNodeList l = parent.GetElementsByTagName(name, ns);
            return l.Count > 0 ? (XmlElement)l[0] : null;
        }

        /// <summary>The child element, created if missing (as first child, or in schema order).</summary>
        internal static XmlElement Ensure(XmlElement parent, string name, bool first)
        {
            XmlElement c = Child(parent, name);
            if (c != null) return c;
            c = New(parent.OwnerDocument, name);
            if (first) { parent.PrependChild(c); return c; }
            string[] order;
            if (Order.TryGetValue(parent.LocalName, out order))
            {
                int me = Array.IndexOf(order, name);
                foreach (XmlNode n in parent.ChildNodes)
                {
                    int other = Array.IndexOf(order, n.LocalName);
                    if (me >= 0 && other > me) { parent.InsertBefore(c, n); return c; }
                }
            }
            parent.AppendChild(c);
            return c;
        }
        internal static void Remove(XmlElement parent, string name)
        {
            XmlElement c = Child(parent, name);
            if (c != null) parent.RemoveChild(c);
        }

        internal static string Attr(XmlElement e, string name)
        {
            if (e == null) return null;
            XmlAttribute a = e.GetAttributeNode(name, W);
            return a == null ? null : a.Value;
        }
        internal static void SetAttr(XmlElement e, string name, string value)
        {
            XmlAttribute a = e.GetAttributeNode(name, W);
            if (a == null) { a = e.OwnerDocument.CreateAttribute("w", name, W); e.Attributes.Append(a); }
            a.Value = value;
        }
        internal static void RemoveAttr(XmlElement e, string name) { if (e != null) e.RemoveAttribute(name, W); }

        internal static bool IsOn(string v) { return v != null && v != "0" && v != "false" && v != "off"; }
        /// <summary>An on/off property such as w:b: present (without val="0") means on.</summary>
        internal static bool Flag(XmlElement parent, string name)
        {
            XmlElement e = Child(parent, name);
            return e != null && (Attr(e, "val") == null || IsOn(Attr(e, "val")));
        }
        internal static void SetFlag(XmlElement parent, string name, bool on)
        {
            XmlElement e = Ensure(parent, name, false);
            if (on) RemoveAttr(e, "val"); else SetAttr(e, "val", "0");
        }

        internal static double Num(string s)
        {
            double d;
            return s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }
        internal static string Int(double d) { return ((long)Math.Round(d)).ToString(CultureInfo.InvariantCulture); }
        internal static string Hex(Color c) { return c.IsEmpty ? "auto" : c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2"); }
        internal static Color ColorOf(string hex)
        {
            if (hex == null || hex == "auto" || hex.Length != 6) return Color.Empty;
            return Color.FromArgb(int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber), int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber), int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber));
        }

        /// <summary>Wrapper elements whose content belongs to the enclosing node.</summary>
        internal static bool IsTransparent(XmlElement e)
        {
            if (e.NamespaceURI != W) return false;
            switch (e.LocalName)
            {
                case "sdt": case "sdtContent": case "customXml": case "smartTag": case "ins": return true;
                default: return false;
            }
        }

        /// <summary>Text of a run: w:t, tabs as \t, page breaks as \f, other breaks as \v.</summary>
        internal static string RunText(XmlElement r)
        {
            var sb = new StringBuilder();
            foreach (XmlNode n in r.ChildNodes)
            {
                if (!(n is XmlElement) || n.NamespaceURI != W) continue;
                switch (n.LocalName)
                {
                    case "t": sb.Append(n.InnerText); break;
                    case "tab": sb.Append('\t'); break;
                    case "cr": sb.Append('\v'); break;
                    case "noBreakHyphen": sb.Append('-'); break;
                    case "br": sb.Append(Attr((XmlElement)n, "type") == "page" ? '\f' : '\v'); break;
                }
            }
            return sb.ToString();
        }
        internal static void SetRunText(XmlElement r, string text)
        {
            var drop = new List<XmlNode>();
            foreach (XmlNode n in r.ChildNodes)
                if (n is XmlElement && n.NamespaceURI == W && (n.LocalName == "t" || n.LocalName == "tab" || n.LocalName == "br" || n.LocalName == "cr" || n.LocalName == "noBreakHyphen")) drop.Add(n);
            foreach (XmlNode n in drop) r.RemoveChild(n);
            var sb = new StringBuilder();
            Action flush = () =>
            {
                if (sb.Length == 0) return;
                XmlElement t = New(r.OwnerDocument, "t");
                t.SetAttribute("xml:space", "preserve");
                t.InnerText = sb.ToString();
                r.AppendChild(t);
                sb.Clear();
            };
            foreach (char ch in text)
            {
                if (ch == '\t') { flush(); r.AppendChild(New(r.OwnerDocument, "tab")); }
                else if (ch == '\f') { flush(); XmlElement b = New(r.OwnerDocument, "br"); SetAttr(b, "type", "page"); r.AppendChild(b); }
                else if (ch == '\v' || ch == '\n') { flush(); r.AppendChild(New(r.OwnerDocument, "br")); }
                else if (ch >= ' ' || char.IsSurrogate(ch)) sb.Append(ch);
            }
            flush();
        }

        /// <summary>Turns an inline picture into a floating one that text flows through (or back).</summary>
        internal static void SetWrap(Shape shape, WrapType wrap)
        {
            XmlElement inline = Find(shape.El, "inline", WP), anchor = Find(shape.El, "anchor", WP);
            XmlElement holder = inline ?? anchor;
            if (holder == null) return;
            XmlDocument d = holder.OwnerDocument;
            XmlElement target = d.CreateElement("wp", wrap == WrapType.Inline ? "inline" : "anchor", WP);
            string[] keep = { "extent", "effectExtent", "docPr", "cNvGraphicFramePr", "graphic" };
            if (wrap != WrapType.Inline)
            {
                foreach (var a in new[] { "distT", "distB", "distL", "distR", "simplePos", "relativeHeight", "behindDoc", "locked", "layoutInCell", "allowOverlap" })
                    target.SetAttribute(a, a == "relativeHeight" ? "1" : a == "layoutInCell" || a == "allowOverlap" ? "1" : "0");
                XmlElement sp = d.CreateElement("wp", "simplePos", WP); sp.SetAttribute("x", "0"); sp.SetAttribute("y", "0"); target.AppendChild(sp);
                foreach (var axis in new[] { "positionH", "positionV" })
                {
                    XmlElement pos = d.CreateElement("wp", axis, WP);
                    pos.SetAttribute("relativeFrom", axis == "positionH" ? "column" : "paragraph");
                    XmlElement off = d.CreateElement("wp", "posOffset", WP); off.InnerText = "0";
                    pos.AppendChild(off); target.AppendChild(pos);
                }
            }
            foreach (string name in keep)
            {
                XmlNodeList l = holder.GetElementsByTagName(name, name == "graphic" ? A : WP);
                if (l.Count == 0) continue;
                target.AppendChild(l[0].CloneNode(true));
                if (name == "effectExtent" && wrap != WrapType.Inline)
                {
                    XmlElement wr = d.CreateElement("wp", "wrapThrough", WP);
                    wr.SetAttribute("wrapText", "bothSides");
                    XmlElement poly = d.CreateElement("wp", "wrapPolygon", WP); poly.SetAttribute("edited", "0");
                    int[,] pts = { { 0, 0 }, { 0, 21600 }, { 21600, 21600 }, { 21600, 0 }, { 0, 0 } };
                    for (int i = 0; i < 5; i++)
                    {
                        XmlElement p = d.CreateElement("wp", i == 0 ? "start" : "lineTo", WP);
                        p.SetAttribute("x", pts[i, 0].ToString()); p.SetAttribute("y", pts[i, 1].ToString());
                        poly.AppendChild(p);
                    }
                    wr.AppendChild(poly);
                    target.AppendChild(wr);
                }
            }
            holder.ParentNode.ReplaceChild(target, holder);
        }
    }
}
