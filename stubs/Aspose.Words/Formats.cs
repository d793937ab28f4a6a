// Stand-in for the paid Aspose.Words library, covering only what this project's callers use. Each format
// object reads and writes one properties element of the document XML (w:rPr, w:pPr, w:tcPr, w:trPr,
// w:sectPr); sizes are in points as the callers pass them (the XML holds twips, half-points, eighths).
using System;
using System.Globalization;
using System.Xml;
using Color = System.Drawing.Color;
#if !OLDWORD
using Aspose.Words.Tables;
#endif

#if OLDWORD
namespace Aspose.Word
{
#else
namespace Aspose.Words
{
#endif
    public enum ParagraphAlignment { Left, Center, Right, Justify }
    // AtLeast: what a paragraph with a minimum line height reads as.
    public enum LineSpacingRule { AtLeast, Exactly, Multiple }
    public enum BorderType { Bottom, Left, Right, Top }
    // None: what a missing border reads as.
    public enum LineStyle { None, Single }
    public enum BreakType { PageBreak, SectionBreakContinuous, SectionBreakNewPage }
    // Continuous, NewPage and (read from a document only) the values of the other kinds of section starts.
    public enum SectionStart { Continuous, NewPage }
    // Heading n has the value n.
    public enum StyleIdentifier { Normal = 0, Heading1 = 1 }

    /// <summary>Character formatting (w:rPr).</summary>
    public class Font
    {
        internal readonly XmlElement RPr;
        internal Font(XmlElement rPr) { RPr = rPr; }

        public string Name
        {
            get
            {
                XmlElement f = Xml.Child(RPr, "rFonts");
                return f == null ? "Times New Roman" : Xml.Attr(f, "eastAsia") ?? Xml.Attr(f, "ascii") ?? Xml.Attr(f, "hAnsi") ?? "Times New Roman";
            }
            set
            {
                XmlElement f = Xml.Ensure(RPr, "rFonts", false);
                foreach (string a in new[] { "ascii", "hAnsi", "eastAsia", "cs" }) Xml.SetAttr(f, a, value);
                foreach (string a in new[] { "asciiTheme", "hAnsiTheme", "eastAsiaTheme", "cstheme" }) Xml.RemoveAttr(f, a);
            }
        }
        public double Size
        {
            get { XmlElement s = Xml.Child(RPr, "sz"); return s == null ? 10.5 : Xml.Num(Xml.Attr(s, "val")) / 2; }
            set
            {
                string v = Xml.Int(value * 2);
                Xml.SetAttr(Xml.Ensure(RPr, "sz", false), "val", v);
                Xml.SetAttr(Xml.Ensure(RPr, "szCs", false), "val", v);
            }
        }
        public bool Bold { get { return Xml.Flag(RPr, "b"); } set { Xml.SetFlag(RPr, "b", value); Xml.SetFlag(RPr, "bCs", value); } }
        public bool Italic { get { return Xml.Flag(RPr, "i"); } set { Xml.SetFlag(RPr, "i", value); Xml.SetFlag(RPr, "iCs", value); } }
        public Color Color
        {
            get { return Xml.ColorOf(Xml.Attr(Xml.Child(RPr, "color"), "val")); }
            set { Xml.SetAttr(Xml.Ensure(RPr, "color", false), "val", Xml.Hex(value)); }
        }
        /// <summary>Extra space between characters, in points.</summary>
        public double Spacing
        {
            get { return Xml.Num(Xml.Attr(Xml.Child(RPr, "spacing"), "val")) / 20; }
            set { Xml.SetAttr(Xml.Ensure(RPr, "spacing", false), "val", Xml.Int(value * 20)); }
        }
        /// <summary>Character width in percent.</summary>
        public int Scaling
        {
            get { XmlElement w = Xml.Child(RPr, "w"); return w == null ? 100 : (int)Xml.Num(Xml.Attr(w, "val")); }
            set { Xml.SetAttr(Xml.Ensure(RPr, "w", false), "val", value.ToString(CultureInfo.InvariantCulture)); }
        }
    }

    /// <summary>Paragraph formatting (w:pPr).</summary>
    public class ParagraphFormat
    {
        private readonly Paragraph _p;
        private readonly XmlElement _detached;
        internal ParagraphFormat(Paragraph p) { _p = p; }
        internal ParagraphFormat(XmlElement pPr) { _detached = pPr; }
        XmlElement PPr { get { return _p != null ? _p.PPr : _detached; } }

        public ParagraphAlignment Alignment
        {
            get
            {
                switch (Xml.Attr(Xml.Child(PPr, "jc"), "val"))
                {
                    case "center": return ParagraphAlignment.Center;
                    case "right": case "end": return ParagraphAlignment.Right;
                    case "both": case "distribute": return ParagraphAlignment.Justify;
                    default: return ParagraphAlignment.Left;
                }
            }
            set
            {
                string[] v = { "left", "center", "right", "both" };
                Xml.SetAttr(Xml.Ensure(PPr, "jc", false), "val", v[(int)value]);
            }
        }

        public LineSpacingRule LineSpacingRule
        {
            get
            {
                XmlElement s = Xml.Child(PPr, "spacing");
                if (s == null || Xml.Attr(s, "line") == null) return LineSpacingRule.Multiple;
                string r = Xml.Attr(s, "lineRule");
                return r == "exact" ? LineSpacingRule.Exactly : r == "atLeast" ? LineSpacingRule.AtLeast : LineSpacingRule.Multiple;
            }
            set
            {
                double pts = LineSpacing;
                XmlElement s = Xml.Ensure(PPr, "spacing", false);
                Xml.SetAttr(s, "lineRule", value == LineSpacingRule.Exactly ? "exact" : value == LineSpacingRule.AtLeast ? "atLeast" : "auto");
                LineSpacing = pts;
            }
        }
        /// <summary>In points; with the Multiple rule 12 points is single spacing.</summary>
        public double LineSpacing
        {
            get
            {
                XmlElement s = Xml.Child(PPr, "spacing");
                string line = Xml.Attr(s, "line");
                if (line == null) return 12;
                return LineSpacingRule == LineSpacingRule.Multiple ? Xml.Num(line) / 240 * 12 : Xml.Num(line) / 20;
            }
            set
            {
                XmlElement s = Xml.Ensure(PPr, "spacing", false);
                if (Xml.Attr(s, "lineRule") == null) Xml.SetAttr(s, "lineRule", "auto");
                bool multiple = Xml.Attr(s, "lineRule") == "auto";
                Xml.SetAttr(s, "line", Xml.Int(multiple ? value / 12 * 240 : value * 20));
            }
        }
        public double LeftIndent { get { return Twips("ind", "left", "start"); } set { SetTwips("ind", "left", value); Xml.RemoveAttr(Xml.Child(PPr, "ind"), "start"); } }
        public double RightIndent { get { return Twips("ind", "right", "end"); } set { SetTwips("ind", "right", value); Xml.RemoveAttr(Xml.Child(PPr, "ind"), "end"); } }
        /// <summary>Negative values hang the first line.</summary>
        public double FirstLineIndent
        {
            get { XmlElement i = Xml.Child(PPr, "ind"); return Xml.Attr(i, "hanging") != null ? -Twips("ind", "hanging", null) : Twips("ind", "firstLine", null); }
            set
            {
                XmlElement i = Xml.Ensure(PPr, "ind", false);
                foreach (string a in new[] { "hanging", "firstLine", "firstLineChars", "hangingChars" }) Xml.RemoveAttr(i, a);
                Xml.SetAttr(i, value < 0 ? "hanging" : "firstLine", Xml.Int(Math.Abs(value) * 20));
            }
        }
        public double SpaceBefore { get { return Twips("spacing", "before", null); } set { SetTwips("spacing", "before", value); } }
        public bool SpaceBeforeAuto { get { return Xml.IsOn(Xml.Attr(Xml.Child(PPr, "spacing"), "beforeAutospacing")); } set { Xml.SetAttr(Xml.Ensure(PPr, "spacing", false), "beforeAutospacing", value ? "1" : "0"); } }
        public bool SpaceAfterAuto { get { return Xml.IsOn(Xml.Attr(Xml.Child(PPr, "spacing"), "afterAutospacing")); } set { Xml.SetAttr(Xml.Ensure(PPr, "spacing", false), "afterAutospacing", value ? "1" : "0"); } }

        /// <summary>Heading styles also get their outline level, so a table of contents finds them.</summary>
        public StyleIdentifier StyleIdentifier
        {
            get
            {
                string s = Xml.Attr(Xml.Child(PPr, "pStyle"), "val");
                int n;
                if (s != null && s.StartsWith("Heading") && int.TryParse(s.Substring(7), out n)) return (StyleIdentifier)n;
                return StyleIdentifier.Normal;
            }
            set
            {
                if (value == StyleIdentifier.Normal) { Xml.Remove(PPr, "pStyle"); Xml.Remove(PPr, "outlineLvl"); return; }
                Xml.SetAttr(Xml.Ensure(PPr, "pStyle", false), "val", "Heading" + (int)value);
                Xml.SetAttr(Xml.Ensure(PPr, "outlineLvl", false), "val", ((int)value - 1).ToString());
            }
        }

        double Twips(string el, string attr, string alt)
        {
            XmlElement e = Xml.Child(PPr, el);
            string v = Xml.Attr(e, attr) ?? (alt == null ? null : Xml.Attr(e, alt));
            return v == null ? 0 : Xml.Num(v) / 20;
        }
        void SetTwips(string el, string attr, double pts) { Xml.SetAttr(Xml.Ensure(PPr, el, false), attr, Xml.Int(pts * 20)); }
    }

    /// <summary>Page set-up of a section (w:sectPr).</summary>
    public class PageSetup
    {
        internal readonly XmlElement SectPr;
        internal PageSetup(XmlElement sectPr) { SectPr = sectPr; }

        public TextColumnCollection TextColumns { get { return new TextColumnCollection(SectPr); } }
        public SectionStart SectionStart
        {
            get
            {
                switch (Xml.Attr(Xml.Child(SectPr, "type"), "val"))
                {
                    case "continuous": return SectionStart.Continuous;
                    case "nextColumn": return (SectionStart)2;
                    default: return SectionStart.NewPage;
                }
            }
            set { Xml.SetAttr(Xml.Ensure(SectPr, "type", false), "val", value == SectionStart.Continuous ? "continuous" : "nextPage"); }
        }
        public bool RestartPageNumbering
        {
            get { return Xml.Attr(Xml.Child(SectPr, "pgNumType"), "start") != null; }
            set
            {
                if (value) { if (!RestartPageNumbering) PageStartingNumber = 1; }
                else Xml.RemoveAttr(Xml.Child(SectPr, "pgNumType"), "start");
            }
        }
        public int PageStartingNumber
        {
            get { string s = Xml.Attr(Xml.Child(SectPr, "pgNumType"), "start"); return s == null ? 1 : (int)Xml.Num(s); }
            set { Xml.SetAttr(Xml.Ensure(SectPr, "pgNumType", false), "start", value.ToString()); }
        }
    }

    public class TextColumnCollection
    {
        private readonly XmlElement _sectPr;
        internal TextColumnCollection(XmlElement sectPr) { _sectPr = sectPr; }
        XmlElement Cols { get { return Xml.Ensure(_sectPr, "cols", false); } }

        /// <summary>Sets the number of equal-width text columns.</summary>
        public void SetCount(int newCount)
        {
            XmlElement c = Cols;
            while (c.HasChildNodes) c.RemoveChild(c.FirstChild);
            Xml.SetAttr(c, "num", newCount.ToString());
            Xml.SetAttr(c, "equalWidth", "1");
        }
        /// <summary>Space between columns, in points.</summary>
        public double Spacing { get { return Xml.Num(Xml.Attr(Cols, "space")) / 20; } set { Xml.SetAttr(Cols, "space", Xml.Int(value * 20)); } }
        public bool LineBetween { get { return Xml.IsOn(Xml.Attr(Cols, "sep")); } set { Xml.SetAttr(Cols, "sep", value ? "1" : "0"); } }
    }

    /// <summary>One border line: an element such as w:top inside w:tcBorders.</summary>
    public class Border
    {
        private readonly XmlElement _borders;
        private readonly string _side;
        internal Border(XmlElement borders, string side) { _borders = borders; _side = side; }
        XmlElement E
        {
            get
            {
                XmlElement e = Xml.Child(_borders, _side);
                if (e == null)
                {
                    e = Xml.Ensure(_borders, _side, false);
                    Xml.SetAttr(e, "val", "single"); Xml.SetAttr(e, "sz", "4"); Xml.SetAttr(e, "space", "0"); Xml.SetAttr(e, "color", "auto");
                }
                return e;
            }
        }

        public Color Color { get { return Xml.ColorOf(Xml.Attr(Xml.Child(_borders, _side), "color")); } set { Xml.SetAttr(E, "color", Xml.Hex(value)); } }
        /// <summary>Line width in points.</summary>
        public double LineWidth { get { return Xml.Num(Xml.Attr(Xml.Child(_borders, _side), "sz")) / 8; } set { Xml.SetAttr(E, "sz", Xml.Int(value * 8)); } }
        internal LineStyle LineStyle
        {
            get { string v = Xml.Attr(Xml.Child(_borders, _side), "val"); return v == null || v == "nil" || v == "none" ? LineStyle.None : LineStyle.Single; }
            set { Xml.SetAttr(E, "val", value == LineStyle.None ? "nil" : "single"); }
        }
    }

    public class BorderCollection
    {
        private readonly XmlElement _borders;
        internal BorderCollection(XmlElement borders) { _borders = borders; }

        public Border this[BorderType type]
        {
            get
            {
                string[] sides = { "bottom", "left", "right", "top" };
                return new Border(_borders, sides[(int)type]);
            }
        }
        Border[] Outer { get { return new[] { this[BorderType.Top], this[BorderType.Left], this[BorderType.Bottom], this[BorderType.Right] }; } }
        /// <summary>Setting changes the four outer borders.</summary>
        public Color Color { get { return this[BorderType.Top].Color; } set { foreach (Border b in Outer) b.Color = value; } }
        public double LineWidth { get { return this[BorderType.Top].LineWidth; } set { foreach (Border b in Outer) b.LineWidth = value; } }
        public LineStyle LineStyle { get { return this[BorderType.Top].LineStyle; } set { foreach (Border b in Outer) b.LineStyle = value; } }
    }
#if !OLDWORD
}

namespace Aspose.Words.Tables
{
#endif
    public enum CellMerge { None, First, Previous }
    // Bottom: what a cell aligned to its bottom reads as.
    public enum CellVerticalAlignment { Top, Center, Bottom }

    /// <summary>A cell width: Word stores it in twips (dxa).</summary>
    public class PreferredWidth
    {
        internal readonly double Points;
        private PreferredWidth(double points) { Points = points; }
        public static PreferredWidth FromPoints(double points) { return new PreferredWidth(points); }
    }

    /// <summary>Cell formatting (w:tcPr).</summary>
    public class CellFormat
    {
        internal readonly XmlElement TcPr;
        internal CellFormat(XmlElement tcPr) { TcPr = tcPr; }

        /// <summary>Width in points.</summary>
        public double Width
        {
            get { XmlElement w = Xml.Child(TcPr, "tcW"); return w == null || Xml.Attr(w, "type") == "pct" ? 0 : Xml.Num(Xml.Attr(w, "w")) / 20; }
            set { XmlElement w = Xml.Ensure(TcPr, "tcW", false); Xml.SetAttr(w, "w", Xml.Int(value * 20)); Xml.SetAttr(w, "type", "dxa"); }
        }
        public PreferredWidth PreferredWidth
        {
            get { return PreferredWidth.FromPoints(Width); }
            set { Width = value.Points; }
        }
        public double LeftPadding { get { return Mar("left"); } set { SetMar("left", value); } }
        public double RightPadding { get { return Mar("right"); } set { SetMar("right", value); } }
        public double TopPadding { get { return Mar("top"); } set { SetMar("top", value); } }
        public double BottomPadding { get { return Mar("bottom"); } set { SetMar("bottom", value); } }
        double Mar(string side) { return Xml.Num(Xml.Attr(Xml.Child(Xml.Child(TcPr, "tcMar"), side), "w")) / 20; }
        void SetMar(string side, double pts)
        {
            XmlElement m = Xml.Ensure(Xml.Ensure(TcPr, "tcMar", false), side, false);
            Xml.SetAttr(m, "w", Xml.Int(pts * 20)); Xml.SetAttr(m, "type", "dxa");
        }

        public BorderCollection Borders { get { return new BorderCollection(Xml.Ensure(TcPr, "tcBorders", false)); } }

        public CellVerticalAlignment VerticalAlignment
        {
            get
            {
                string v = Xml.Attr(Xml.Child(TcPr, "vAlign"), "val");
                return v == "center" ? CellVerticalAlignment.Center : v == "bottom" ? CellVerticalAlignment.Bottom : CellVerticalAlignment.Top;
            }
            set { Xml.SetAttr(Xml.Ensure(TcPr, "vAlign", false), "val", value == CellVerticalAlignment.Center ? "center" : value == CellVerticalAlignment.Bottom ? "bottom" : "top"); }
        }
        public CellMerge VerticalMerge { get { return GetMerge("vMerge"); } set { SetMerge("vMerge", value); } }
        /// <summary>Cells merged with the previous one become one wider cell (w:gridSpan) when the builder ends the table.</summary>
        public CellMerge HorizontalMerge { get { return GetMerge("hMerge"); } set { SetMerge("hMerge", value); } }
        CellMerge GetMerge(string name)
        {
            XmlElement m = Xml.Child(TcPr, name);
            if (m == null) return CellMerge.None;
            return Xml.Attr(m, "val") == "restart" ? CellMerge.First : CellMerge.Previous;
        }
        void SetMerge(string name, CellMerge v)
        {
            if (v == CellMerge.None) { Xml.Remove(TcPr, name); return; }
            XmlElement m = Xml.Ensure(TcPr, name, false);
            if (v == CellMerge.First) Xml.SetAttr(m, "val", "restart"); else Xml.RemoveAttr(m, "val");
        }
        public bool FitText { get { return Xml.Flag(TcPr, "tcFitText"); } set { Xml.SetFlag(TcPr, "tcFitText", value); } }
    }

    /// <summary>Row formatting (w:trPr).</summary>
    public class RowFormat
    {
        internal readonly XmlElement Tr;     // the w:tr element, or a detached holder for the builder
        internal RowFormat(XmlElement tr) { Tr = tr; }
        XmlElement TrPr { get { return Xml.Ensure(Tr, "trPr", true); } }

        /// <summary>Height in points (at least this high).</summary>
        public double Height
        {
            get { return Xml.Num(Xml.Attr(Xml.Child(Xml.Child(Tr, "trPr"), "trHeight"), "val")) / 20; }
            set
            {
                XmlElement h = Xml.Ensure(TrPr, "trHeight", false);
                Xml.SetAttr(h, "val", Xml.Int(value * 20));
                if (Xml.Attr(h, "hRule") == null) Xml.SetAttr(h, "hRule", "atLeast");
            }
        }
        public bool HeadingFormat { get { return Xml.Flag(Xml.Child(Tr, "trPr"), "tblHeader"); } set { Xml.SetFlag(TrPr, "tblHeader", value); } }
        public bool AllowBreakAcrossPages { get { return !Xml.Flag(Xml.Child(Tr, "trPr"), "cantSplit"); } set { Xml.SetFlag(TrPr, "cantSplit", !value); } }
        /// <summary>false gives the row's table fixed column widths.</summary>
        public bool AllowAutoFit
        {
            get { return Xml.Attr(Xml.Child(Xml.Child(Tr, "trPr"), "x-autofit"), "val") != "0"; }
            set
            {
                XmlElement tbl = Tr.ParentNode as XmlElement;
                if (tbl != null && tbl.LocalName == "tbl")
                    Xml.SetAttr(Xml.Ensure(Xml.Ensure(tbl, "tblPr", true), "tblLayout", false), "type", value ? "autofit" : "fixed");
                else Xml.SetAttr(Xml.Ensure(TrPr, "x-autofit", false), "val", value ? "1" : "0");
            }
        }
    }
}
