// Stand-in for the paid Aspose.Cells library, covering only what this project's callers use; NPOI keeps
// the real cell styles. A Style starts from an NPOI cell style (or the workbook default) and records
// the properties the caller changes; it becomes an NPOI style (cached, so equal styles are shared)
// when it is put on a cell, row or column. Styles read from a cell, row or column write each change
// straight back to it, as the callers expect from `cells[r, c].Style.Font.IsBold = true`.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NpoiH = NPOI.SS.UserModel.HorizontalAlignment;
using NpoiV = NPOI.SS.UserModel.VerticalAlignment;

namespace Aspose.Cells
{
    // General: what a cell without an alignment of its own reads as.
    public enum TextAlignmentType { General, Left, Center, Right, Justify, Top, Bottom, CenterAcross }
    // Values are NPOI's BorderStyle values, so any border read from a file passes through unchanged.
    public enum CellBorderType { None = 0, Thin = 1 }
    public enum BorderType { LeftBorder, RightBorder, TopBorder, BottomBorder }
    // Values are NPOI's FillPattern values.
    public enum BackgroundType { Solid = 1 }

    public class Style
    {
        internal ICellStyle Base;                 // NPOI style this one starts from (null: workbook default)
        internal IWorkbook BaseBook;
        internal SortedDictionary<string, object> Set = new SortedDictionary<string, object>(StringComparer.Ordinal);
        internal Action<Style, string> Owner;     // writes a change back to the cell/row/column it came from
        private Font _font;
        private BorderCollection _borders;

        internal Style(IWorkbook book, ICellStyle baseStyle, Action<Style, string> owner)
        { BaseBook = book; Base = baseStyle; Owner = owner; }

        internal void Changed(string key, object value) { Set[key] = value; if (Owner != null) Owner(this, key); }
        internal T Get<T>(string key, Func<ICellStyle, T> fromBase, T dflt)
        {
            object v;
            if (Set.TryGetValue(key, out v)) return (T)v;
            return Base != null ? fromBase(Base) : dflt;
        }

        public TextAlignmentType HorizontalAlignment
        {
            get { return FromH(Get("HAlign", b => b.Alignment, NpoiH.General)); }
            set { Changed("HAlign", ToH(value)); }
        }
        public TextAlignmentType VerticalAlignment
        {
            get { return FromV(Get("VAlign", b => b.VerticalAlignment, NpoiV.Bottom)); }
            set { Changed("VAlign", ToV(value)); }
        }
        public bool IsTextWrapped { get { return Get("Wrap", b => b.WrapText, false); } set { Changed("Wrap", value); } }
        public bool ShrinkToFit { get { return Get("Shrink", b => b.ShrinkToFit, false); } set { Changed("Shrink", value); } }
        public BackgroundType Pattern
        {
            get { return (BackgroundType)(int)Get("Pattern", b => b.FillPattern, FillPattern.NoFill); }
            set { Changed("Pattern", (FillPattern)(int)value); }
        }
        public Color ForegroundColor
        {
            get { return Get("Fore", b => Colors.FromIndex(BaseBook, b.FillForegroundColor), Color.Empty); }
            set { Changed("Fore", value); }
        }
        public Color BackgroundColor
        {
            get { return Get("Back", b => Colors.FromIndex(BaseBook, b.FillBackgroundColor), Color.Empty); }
            set { Changed("Back", value); }
        }
        /// <summary>Custom number format string, e.g. "0.00" or "@".</summary>
        public string Custom
        {
            get { return Get("Format", b => b.GetDataFormatString(), "General"); }
            set { Changed("Format", value); }
        }
        public Font Font { get { return _font ?? (_font = new Font(this)); } }
        public BorderCollection Borders { get { return _borders ?? (_borders = new BorderCollection(this)); } }

        /// <summary>Takes over every setting of the other style.</summary>
        public void Copy(Style style)
        {
            Base = style.Base; BaseBook = style.BaseBook;
            Set = new SortedDictionary<string, object>(style.Set, StringComparer.Ordinal);
            if (Owner != null) Owner(this, null);
        }

        /// <summary>Copies one changed setting from src onto this style (with key null: becomes a copy of src).</summary>
        internal void Take(Style src, string key)
        {
            if (key == null)
            {
                Base = src.Base; BaseBook = src.BaseBook;
                Set = new SortedDictionary<string, object>(src.Set, StringComparer.Ordinal);
                return;
            }
            object v;
            if (src.Set.TryGetValue(key, out v)) Set[key] = v;
        }

        static TextAlignmentType FromH(NpoiH h)
        {
            switch (h)
            {
                case NpoiH.Left: return TextAlignmentType.Left;
                case NpoiH.Center: return TextAlignmentType.Center;
                case NpoiH.Right: return TextAlignmentType.Right;
                case NpoiH.Justify: return TextAlignmentType.Justify;
                case NpoiH.CenterSelection: return TextAlignmentType.CenterAcross;
                default: return TextAlignmentType.General;
            }
        }
        static NpoiH ToH(TextAlignmentType t)
        {
            switch (t)
            {
                case TextAlignmentType.Left: return NpoiH.Left;
                case TextAlignmentType.Center: return NpoiH.Center;
                case TextAlignmentType.Right: return NpoiH.Right;
                case TextAlignmentType.Justify: return NpoiH.Justify;
                case TextAlignmentType.CenterAcross: return NpoiH.CenterSelection;
                default: return NpoiH.General;
            }
        }
        static TextAlignmentType FromV(NpoiV v)
        {
            switch (v)
            {
                case NpoiV.Top: return TextAlignmentType.Top;
                case NpoiV.Center: return TextAlignmentType.Center;
                case NpoiV.Justify: return TextAlignmentType.Justify;
                default: return TextAlignmentType.Bottom;
            }
        }
        static NpoiV ToV(TextAlignmentType t)
        {
            switch (t)
            {
                case TextAlignmentType.Top: return NpoiV.Top;
                case TextAlignmentType.Center: return NpoiV.Center;
                case TextAlignmentType.Justify: return NpoiV.Justify;
                default: return NpoiV.Bottom;
            }
        }

        /// <summary>The NPOI style for this Style in workbook wb; equal styles share one NPOI style.</summary>
        internal ICellStyle ToNpoi(Workbook book)
        {
            IWorkbook wb = book.Npoi;
            ICellStyle baseStyle = Base;
            if (baseStyle == null || BaseBook == null)
                baseStyle = book.DefaultCellStyle;
            else if (BaseBook != wb)
            {
                string bk = "X" + BaseBook.GetHashCode() + ":" + Base.Index;
                ICellStyle imported;
                if (!book.StyleCache.TryGetValue(bk, out imported))
                {
                    imported = wb.CreateCellStyle();
                    if (BaseBook.GetType() == wb.GetType()) imported.CloneStyleFrom(Base);
                    else CopyAcross(Base, BaseBook, imported, wb);
                    book.StyleCache[bk] = imported;
                }
                baseStyle = imported;
            }
            if (Set.Count == 0) return baseStyle;
            string key = baseStyle.Index + "|" + string.Join("|", Set.Select(kv => kv.Key + "=" + Key(kv.Value)));
            ICellStyle cs;
            if (book.StyleCache.TryGetValue(key, out cs)) return cs;
            cs = wb.CreateCellStyle();
            cs.CloneStyleFrom(baseStyle);
            bool fontChanged = false;
            foreach (var kv in Set)
            {
                object v = kv.Value;
                switch (kv.Key)
                {
                    case "HAlign": cs.Alignment = (NpoiH)v; break;
                    case "VAlign": cs.VerticalAlignment = (NpoiV)v; break;
                    case "Wrap": cs.WrapText = (bool)v; break;
                    case "Shrink": cs.ShrinkToFit = (bool)v; break;
                    case "Pattern": cs.FillPattern = (FillPattern)v; break;
                    case "Fore": cs.FillForegroundColor = Colors.ToIndex((Color)v); break;
                    case "Back": cs.FillBackgroundColor = Colors.ToIndex((Color)v); break;
                    case "Format": cs.DataFormat = wb.CreateDataFormat().GetFormat((string)v); break;
                    case "Border.Left": cs.BorderLeft = (BorderStyle)v; break;
                    case "Border.Right": cs.BorderRight = (BorderStyle)v; break;
                    case "Border.Top": cs.BorderTop = (BorderStyle)v; break;
                    case "Border.Bottom": cs.BorderBottom = (BorderStyle)v; break;
                    case "BorderColor.Left": cs.LeftBorderColor = Colors.ToIndex((Color)v); break;
                    case "BorderColor.Right": cs.RightBorderColor = Colors.ToIndex((Color)v); break;
                    case "BorderColor.Top": cs.TopBorderColor = Colors.ToIndex((Color)v); break;
                    case "BorderColor.Bottom": cs.BottomBorderColor = Colors.ToIndex((Color)v); break;
                    case "Border.Diagonal":
                        cs.BorderDiagonalLineStyle = (BorderStyle)v;
                        cs.BorderDiagonal = (BorderStyle)v == BorderStyle.None ? BorderDiagonal.None : BorderDiagonal.Both;
                        break;
                    default: if (kv.Key.StartsWith("Font.")) fontChanged = true; break;
                }
            }
            if (fontChanged)
            {
                IFont bf = baseStyle.GetFont(wb);
                string fkey = "F" + bf.Index + "|" + string.Join("|", Set.Where(kv => kv.Key.StartsWith("Font.")).Select(kv => kv.Key + "=" + Key(kv.Value)));
                IFont f;
                if (!book.FontCache.TryGetValue(fkey, out f))
                {
                    f = wb.CreateFont();
                    f.CloneStyleFrom(bf);
                    foreach (var kv in Set)
                    {
                        switch (kv.Key)
                        {
                            case "Font.Name": f.FontName = (string)kv.Value; break;
                            case "Font.Size": f.FontHeightInPoints = (double)kv.Value; break;
                            case "Font.Bold": f.IsBold = (bool)kv.Value; break;
                            case "Font.Color": f.Color = Colors.ToIndex((Color)kv.Value); break;
                        }
                    }
                    book.FontCache[fkey] = f;
                }
                cs.SetFont(f);
            }
            book.StyleCache[key] = cs;
            return cs;
        }

        /// <summary>Copies a style between an .xls and an .xlsx workbook (NPOI clones only within one kind).</summary>
        static void CopyAcross(ICellStyle s, IWorkbook from, ICellStyle d, IWorkbook to)
        {
            d.Alignment = s.Alignment; d.VerticalAlignment = s.VerticalAlignment;
            d.WrapText = s.WrapText; d.ShrinkToFit = s.ShrinkToFit; d.Indention = s.Indention;
            d.BorderLeft = s.BorderLeft; d.BorderRight = s.BorderRight; d.BorderTop = s.BorderTop; d.BorderBottom = s.BorderBottom;
            d.LeftBorderColor = s.LeftBorderColor; d.RightBorderColor = s.RightBorderColor;
            d.TopBorderColor = s.TopBorderColor; d.BottomBorderColor = s.BottomBorderColor;
            d.FillPattern = s.FillPattern;
            d.FillForegroundColor = Colors.Index(s.FillForegroundColorColor, s.FillForegroundColor);
            d.FillBackgroundColor = Colors.Index(s.FillBackgroundColorColor, s.FillBackgroundColor);
            d.DataFormat = to.CreateDataFormat().GetFormat(s.GetDataFormatString());
            IFont sf = s.GetFont(from), df = to.CreateFont();
            df.FontName = sf.FontName; df.FontHeightInPoints = sf.FontHeightInPoints; df.IsBold = sf.IsBold;
            df.IsItalic = sf.IsItalic; df.Underline = sf.Underline; df.IsStrikeout = sf.IsStrikeout; df.Color = sf.Color;
            d.SetFont(df);
        }

        static string Key(object v) { return v is Color ? ((Color)v).ToArgb().ToString() : Convert.ToString(v); }
    }

    public class Font
    {
        private readonly Style _style;
        internal Font(Style style) { _style = style; }
        IFont BaseFont(ICellStyle b) { return b.GetFont(_style.BaseBook); }

        public string Name { get { return _style.Get("Font.Name", b => BaseFont(b).FontName, "Arial"); } set { _style.Changed("Font.Name", value); } }
        public int Size
        {
            get { return (int)_style.Get("Font.Size", b => BaseFont(b).FontHeightInPoints, 10.0); }
            set { _style.Changed("Font.Size", (double)value); }
        }
        public bool IsBold { get { return _style.Get("Font.Bold", b => BaseFont(b).IsBold, false); } set { _style.Changed("Font.Bold", value); } }
        public Color Color
        {
            get { return _style.Get("Font.Color", b => Colors.FromIndex(_style.BaseBook, BaseFont(b).Color), Color.Black); }
            set { _style.Changed("Font.Color", value); }
        }
    }

    public class Border
    {
        private readonly Style _style;
        private readonly string _side;
        internal Border(Style style, string side) { _style = style; _side = side; }

        public CellBorderType LineStyle
        {
            get { return (CellBorderType)(int)_style.Get("Border." + _side, b => SideStyle(b), BorderStyle.None); }
            set { _style.Changed("Border." + _side, (BorderStyle)(int)value); }
        }
        public Color Color
        {
            get { return _style.Get("BorderColor." + _side, b => Colors.FromIndex(_style.BaseBook, SideColor(b)), Color.Black); }
            set { _style.Changed("BorderColor." + _side, value); }
        }
        BorderStyle SideStyle(ICellStyle b)
        {
            switch (_side)
            {
                case "Left": return b.BorderLeft;
                case "Right": return b.BorderRight;
                case "Top": return b.BorderTop;
                case "Bottom": return b.BorderBottom;
                default: return b.BorderDiagonalLineStyle;
            }
        }
        short SideColor(ICellStyle b)
        {
            switch (_side)
            {
                case "Left": return b.LeftBorderColor;
                case "Right": return b.RightBorderColor;
                case "Top": return b.TopBorderColor;
                case "Bottom": return b.BottomBorderColor;
                default: return b.BorderDiagonalColor;
            }
        }
    }

    public class BorderCollection
    {
        private readonly Style _style;
        internal BorderCollection(Style style) { _style = style; }

        public Border this[BorderType type] { get { return new Border(_style, Side(type)); } }

        /// <summary>Line style of both diagonals.</summary>
        public CellBorderType DiagonalStyle
        {
            get { return new Border(_style, "Diagonal").LineStyle; }
            set { new Border(_style, "Diagonal").LineStyle = value; }
        }

        /// <summary>Sets the four outer borders to one line style.</summary>
        public void SetStyle(CellBorderType style)
        {
            foreach (var t in new[] { BorderType.LeftBorder, BorderType.RightBorder, BorderType.TopBorder, BorderType.BottomBorder })
                this[t].LineStyle = style;
        }

        internal static string Side(BorderType type)
        {
            switch (type)
            {
                case BorderType.LeftBorder: return "Left";
                case BorderType.RightBorder: return "Right";
                case BorderType.TopBorder: return "Top";
                default: return "Bottom";
            }
        }
    }

    /// <summary>Which settings ApplyColumnStyle takes from the style.</summary>
    public class StyleFlag
    {
        public bool WrapText { get; set; }
        internal bool Takes(string key) { return key == "Wrap" && WrapText; }
    }

    /// <summary>The workbook's named styles (Workbook.Styles): Add makes a new style, the indexer returns it.</summary>
    public class Styles
    {
        private readonly Workbook _book;
        private readonly List<Style> _list = new List<Style>();
        internal Styles(Workbook book) { _book = book; }

        public int Add() { _list.Add(new Style(_book.Npoi, null, null)); return _list.Count - 1; }
        public Style this[int index] { get { return _list[index]; } }
    }

    /// <summary>System.Drawing colours to and from NPOI's indexed (Excel 97) palette.</summary>
    internal static class Colors
    {
        static Dictionary<int, HSSFColor> _palette;
        static Dictionary<int, HSSFColor> Palette { get { return _palette ?? (_palette = HSSFColor.GetIndexHash()); } }

        internal static short ToIndex(Color c)
        {
            if (c.IsEmpty) return HSSFColor.Automatic.Index;
            int best = HSSFColor.Black.Index; long bestD = long.MaxValue;
            foreach (var kv in Palette)
            {
                if (kv.Key == HSSFColor.Automatic.Index) continue;
                byte[] t = kv.Value.RGB;
                long d = Sq(t[0] - c.R) + Sq(t[1] - c.G) + Sq(t[2] - c.B);
                if (d < bestD) { bestD = d; best = kv.Key; }
            }
            return (short)best;
        }
        static long Sq(int x) { return (long)x * x; }

        /// <summary>Palette index of a style colour (its RGB when it has one).</summary>
        internal static short Index(IColor c, short index)
        {
            byte[] rgb = c == null ? null : c.RGB;
            return rgb != null && rgb.Length >= 3 ? ToIndex(Color.FromArgb(rgb[rgb.Length - 3], rgb[rgb.Length - 2], rgb[rgb.Length - 1])) : index;
        }

        internal static Color FromIndex(IWorkbook wb, short index)
        {
            if (index == HSSFColor.Automatic.Index || index == 0) return Color.Black;
            var h = wb as HSSFWorkbook;
            if (h != null)
            {
                HSSFColor pc = h.GetCustomPalette().GetColor(index);
                if (pc != null) { byte[] t = pc.RGB; return Color.FromArgb(t[0], t[1], t[2]); }
            }
            HSSFColor c;
            if (Palette.TryGetValue(index, out c)) { byte[] t = c.RGB; return Color.FromArgb(t[0], t[1], t[2]); }
            return Color.Black;
        }
    }
}
