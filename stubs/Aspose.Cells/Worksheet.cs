// Stand-in for the paid Aspose.Cells library, covering only what this project's callers use; each
// Worksheet wraps one NPOI sheet. Auto-fit has no font renderer behind it: column widths and row
// heights are estimated from the text length (CJK characters count double) and the font size.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Aspose.Cells.Drawing;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Aspose.Cells
{
    public enum PageOrientationType { Landscape, Portrait }
    // Values are the Excel paper size codes.
    public enum PaperSizeType { PaperA4 = 9, PaperB5 = 13 }

    public class Worksheet
    {
        internal readonly Workbook Book;
        internal readonly ISheet Npoi;
        private Cells _cells;
        private PictureCollection _pictures;
        internal readonly List<IComment> CommentList = new List<IComment>();

        internal Worksheet(Workbook book, ISheet sheet) { Book = book; Npoi = sheet; }

        public Cells Cells { get { return _cells ?? (_cells = new Cells(this)); } }
        public PageSetup PageSetup { get { return new PageSetup(Npoi); } }
        public PictureCollection Pictures { get { return _pictures ?? (_pictures = new PictureCollection(this)); } }
        public HyperlinkCollection Hyperlinks { get { return new HyperlinkCollection(this); } }
        public CommentCollection Comments { get { return new CommentCollection(this); } }
        public HPageBreakCollection HPageBreaks { get { return new HPageBreakCollection(Npoi); } }
        public VPageBreakCollection VPageBreaks { get { return new VPageBreakCollection(Npoi); } }

        public int Index { get { return Book.Npoi.GetSheetIndex(Npoi); } }
        public string Name
        {
            get { return Npoi.SheetName; }
            set { Book.Npoi.SetSheetName(Index, value); }
        }

        /// <summary>Moves the sheet to position index.</summary>
        public void Move(int index)
        {
            Book.Npoi.SetSheetOrder(Npoi.SheetName, index);
            Book.Worksheets.Sync();
        }

        /// <summary>Replaces this sheet's content with a copy of the source sheet's.</summary>
        public void Copy(Worksheet sourceSheet)
        {
            SheetCopier.Copy(sourceSheet.Npoi, Npoi, sourceSheet.Book, Book);
        }

        /// <summary>Replaces text in every text cell of the sheet.</summary>
        public void Replace(string oldString, string newString)
        {
            for (int r = Npoi.FirstRowNum; r <= Npoi.LastRowNum; r++)
            {
                IRow row = Npoi.GetRow(r);
                if (row == null) continue;
                foreach (ICell c in row)
                    if (c.CellType == CellType.String && c.StringCellValue.Contains(oldString))
                        c.SetCellValue(c.StringCellValue.Replace(oldString, newString));
            }
        }

        public void AutoFitRow(int rowIndex) { AutoFitRow(rowIndex, 0, 255); }
        public void AutoFitRow(int rowIndex, int firstColumn, int lastColumn) { AutoFitRow(rowIndex, rowIndex, firstColumn, lastColumn); }
        public void AutoFitRow(int startRow, int endRow, int firstColumn, int lastColumn)
        {
            for (int r = startRow; r <= endRow; r++) Fit.Row(this, r, firstColumn, lastColumn);
        }
        public void AutoFitRows() { AutoFitRows(0, Npoi.LastRowNum); }
        public void AutoFitRows(int startRow, int endRow) { AutoFitRow(startRow, endRow, 0, 255); }

        public void AutoFitColumn(int columnIndex) { AutoFitColumn(columnIndex, 0, Npoi.LastRowNum); }
        public void AutoFitColumn(int columnIndex, int firstRow, int lastRow) { Fit.Column(this, columnIndex, firstRow, lastRow); }
        public void AutoFitColumns() { AutoFitColumns(0, Cells.MaxColumn); }
        public void AutoFitColumns(int firstColumn, int lastColumn)
        {
            for (int c = firstColumn; c <= lastColumn; c++) AutoFitColumn(c);
        }
    }

    /// <summary>Estimated auto-fit (no font metrics): CJK characters are two units wide.</summary>
    internal static class Fit
    {
        internal static double TextUnits(string s)
        {
            double n = 0;
            foreach (char ch in s) n += ch > 0x2E80 ? 2 : 1;
            return n;
        }

        internal static double FontPoints(Worksheet ws, ICell c) { return c.CellStyle.GetFont(ws.Book.Npoi).FontHeightInPoints; }

        internal static void Column(Worksheet ws, int col, int firstRow, int lastRow)
        {
            var fmt = new DataFormatter();
            double best = 0;
            for (int r = firstRow; r <= lastRow; r++)
            {
                ICell c = ws.Npoi.GetRow(r)?.GetCell(col);
                if (c == null || Cells.MergedAt(ws.Npoi, r, col) != null) continue;
                foreach (string line in Cell.Display(c, fmt).Split('\n'))
                    best = Math.Max(best, TextUnits(line) * FontPoints(ws, c) / 11.0);
            }
            if (best > 0) ws.Npoi.SetColumnWidth(col, (int)Math.Min(255 * 256, (best + 1.5) * 256));
        }

        internal static void Row(Worksheet ws, int r, int firstColumn, int lastColumn)
        {
            IRow row = ws.Npoi.GetRow(r);
            if (row == null) return;
            var fmt = new DataFormatter();
            double points = 0;
            foreach (ICell c in row)
            {
                if (c.ColumnIndex < firstColumn || c.ColumnIndex > lastColumn) continue;
                double size = FontPoints(ws, c);
                string text = Cell.Display(c, fmt);
                int lines = 0;
                double width = ws.Npoi.GetColumnWidth(c.ColumnIndex) / 256.0;
                CellRangeAddress m = Cells.MergedAt(ws.Npoi, r, c.ColumnIndex);
                if (m != null)
                {
                    if (m.FirstRow != m.LastRow) continue;
                    width = 0;
                    for (int k = m.FirstColumn; k <= m.LastColumn; k++) width += ws.Npoi.GetColumnWidth(k) / 256.0;
                }
                double perLine = Math.Max(1, width * 11.0 / size);
                foreach (string line in text.Split('\n'))
                    lines += c.CellStyle.WrapText ? Math.Max(1, (int)Math.Ceiling(TextUnits(line) / perLine)) : 1;
                points = Math.Max(points, lines * size * 1.35);
            }
            if (points > 0) row.HeightInPoints = (float)Math.Min(409, Math.Max(points, ws.Npoi.DefaultRowHeightInPoints));
        }
    }

    /// <summary>Copies one sheet's cells, styles, merges, sizes and page set-up onto another.</summary>
    internal static class SheetCopier
    {
        internal static void Copy(ISheet src, ISheet dst, Workbook srcBook, Workbook dstBook)
        {
            for (int r = dst.LastRowNum; r >= 0; r--) { IRow row = dst.GetRow(r); if (row != null) dst.RemoveRow(row); }
            while (dst.NumMergedRegions > 0) dst.RemoveMergedRegion(0);
            int maxCol = 0;
            for (int r = src.FirstRowNum; r <= src.LastRowNum; r++)
            {
                IRow sr = src.GetRow(r);
                if (sr == null) continue;
                IRow dr = dst.CreateRow(r);
                if (sr.IsFormatted && sr.RowStyle != null) dr.RowStyle = Cells.Import(sr.RowStyle, srcBook, dstBook);
                dr.Height = sr.Height;
                foreach (ICell sc in sr)
                {
                    Cells.CopyCell(sc, dr.CreateCell(sc.ColumnIndex), srcBook, dstBook);
                    maxCol = Math.Max(maxCol, sc.ColumnIndex);
                }
            }
            for (int c = 0; c <= maxCol; c++)
            {
                dst.SetColumnWidth(c, (int)src.GetColumnWidth(c));
                dst.SetColumnHidden(c, src.IsColumnHidden(c));
            }
            for (int i = 0; i < src.NumMergedRegions; i++) dst.AddMergedRegionUnsafe(src.GetMergedRegion(i).Copy());
            dst.PrintSetup.Landscape = src.PrintSetup.Landscape;
            dst.PrintSetup.PaperSize = src.PrintSetup.PaperSize;
            foreach (MarginType m in new[] { MarginType.LeftMargin, MarginType.RightMargin, MarginType.TopMargin, MarginType.BottomMargin })
                dst.SetMargin(m, src.GetMargin(m));
            dst.HorizontallyCenter = src.HorizontallyCenter;
            dst.VerticallyCenter = src.VerticallyCenter;
            dst.Header.Left = src.Header.Left; dst.Header.Center = src.Header.Center; dst.Header.Right = src.Header.Right;
            dst.Footer.Left = src.Footer.Left; dst.Footer.Center = src.Footer.Center; dst.Footer.Right = src.Footer.Right;
            if (src.RepeatingRows != null) dst.RepeatingRows = src.RepeatingRows;
        }
    }

    /// <summary>Print settings. Margins are in centimetres.</summary>
    public class PageSetup
    {
        private readonly ISheet _sheet;
        internal PageSetup(ISheet sheet) { _sheet = sheet; }

        public PageOrientationType Orientation
        {
            get { return _sheet.PrintSetup.Landscape ? PageOrientationType.Landscape : PageOrientationType.Portrait; }
            set { _sheet.PrintSetup.Landscape = value == PageOrientationType.Landscape; }
        }
        public PaperSizeType PaperSize
        {
            get { return (PaperSizeType)_sheet.PrintSetup.PaperSize; }
            set { _sheet.PrintSetup.PaperSize = (short)value; }
        }
        public bool CenterHorizontally { get { return _sheet.HorizontallyCenter; } set { _sheet.HorizontallyCenter = value; } }
        public bool CenterVertically { get { return _sheet.VerticallyCenter; } set { _sheet.VerticallyCenter = value; } }

        public double LeftMargin { get { return Get(MarginType.LeftMargin); } set { Put(MarginType.LeftMargin, value); } }
        public double RightMargin { get { return Get(MarginType.RightMargin); } set { Put(MarginType.RightMargin, value); } }
        public double TopMargin { get { return Get(MarginType.TopMargin); } set { Put(MarginType.TopMargin, value); } }
        public double BottomMargin { get { return Get(MarginType.BottomMargin); } set { Put(MarginType.BottomMargin, value); } }
        public double HeaderMargin { get { return Get(MarginType.HeaderMargin); } set { Put(MarginType.HeaderMargin, value); } }
        double Get(MarginType m) { return _sheet.GetMargin(m) * 2.54; }
        void Put(MarginType m, double cm) { _sheet.SetMargin(m, cm / 2.54); }

        /// <summary>Rows repeated on every printed page, as "$1:$2"; empty clears them.</summary>
        public string PrintTitleRows
        {
            get
            {
                CellRangeAddress a = _sheet.RepeatingRows;
                return a == null ? "" : "$" + (a.FirstRow + 1) + ":$" + (a.LastRow + 1);
            }
            set
            {
                if (string.IsNullOrEmpty(value)) { _sheet.RepeatingRows = null; return; }
                string[] p = value.Replace("$", "").Split(':');
                int first = int.Parse(p[0]) - 1, last = int.Parse(p[p.Length - 1]) - 1;
                _sheet.RepeatingRows = new CellRangeAddress(first, last, -1, -1);
            }
        }

        /// <summary>section 0 = left, 1 = centre, 2 = right.</summary>
        public void SetHeader(int section, string headerScript) { SetPart(_sheet.Header, section, headerScript); }
        public string GetHeader(int section) { return GetPart(_sheet.Header, section); }
        public void SetFooter(int section, string footerScript) { SetPart(_sheet.Footer, section, footerScript); }

        static void SetPart(IHeaderFooter hf, int section, string text)
        {
            text = text ?? "";
            if (section == 0) hf.Left = text; else if (section == 1) hf.Center = text; else hf.Right = text;
        }
        static string GetPart(IHeaderFooter hf, int section) { return section == 0 ? hf.Left : section == 1 ? hf.Center : hf.Right; }
    }

    /// <summary>Manual page breaks above a row.</summary>
    public class HPageBreakCollection
    {
        private readonly ISheet _sheet;
        internal HPageBreakCollection(ISheet sheet) { _sheet = sheet; }
        public int Add(int row, int column) { if (row > 0) _sheet.SetRowBreak(row - 1); return _sheet.RowBreaks.Length - 1; }
        public int Add(int row, int startColumn, int endColumn) { return Add(row, startColumn); }
        public int Add(string cellName) { var r = new CellReference(cellName); return Add(r.Row, r.Col); }
    }

    /// <summary>Manual page breaks left of a column.</summary>
    public class VPageBreakCollection
    {
        private readonly ISheet _sheet;
        internal VPageBreakCollection(ISheet sheet) { _sheet = sheet; }
        public int Add(int row, int column) { if (column > 0) _sheet.SetColumnBreak(column - 1); return _sheet.ColumnBreaks.Length - 1; }
        public int Add(int startRow, int endRow, int column) { return Add(startRow, column); }
        public int Add(string cellName) { var r = new CellReference(cellName); return Add(r.Row, r.Col); }
    }

    public class HyperlinkCollection
    {
        private readonly Worksheet _ws;
        internal HyperlinkCollection(Worksheet ws) { _ws = ws; }

        /// <summary>Links the top-left cell of the area to address: "Sheet!A1" inside the workbook, a URL, or a file.</summary>
        public int Add(int firstRow, int firstColumn, int totalRows, int totalColumns, string address)
        {
            HyperlinkType type = address.Contains("://") || address.StartsWith("mailto:") ? HyperlinkType.Url
                : address.Contains("!") ? HyperlinkType.Document : HyperlinkType.File;
            IHyperlink link = _ws.Book.Npoi.GetCreationHelper().CreateHyperlink(type);
            if (type == HyperlinkType.Document)
            {
                int bang = address.LastIndexOf('!');
                string sheet = address.Substring(0, bang).Trim('\'');
                address = "'" + sheet + "'!" + address.Substring(bang + 1);
            }
            link.Address = address;
            ICell cell = _ws.Cells[firstRow, firstColumn].GetOrCreate();
            cell.Hyperlink = link;
            return _ws.Npoi.GetHyperlinkList().Count - 1;
        }
    }

    public class Comment
    {
        private readonly IComment _c;
        internal Comment(IComment c) { _c = c; }
        public string Note
        {
            get { return _c.String == null ? "" : _c.String.String; }
            set { _c.String = Rich(value); }
        }
        IRichTextString Rich(string v)
        {
            return _c is NPOI.XSSF.UserModel.XSSFComment ? (IRichTextString)new NPOI.XSSF.UserModel.XSSFRichTextString(v) : new NPOI.HSSF.UserModel.HSSFRichTextString(v);
        }
    }

    public class CommentCollection
    {
        private readonly Worksheet _ws;
        internal CommentCollection(Worksheet ws) { _ws = ws; }
        List<IComment> List { get { return _ws.CommentList; } }

        /// <summary>Adds an empty comment to the cell and returns its index.</summary>
        public int Add(int row, int column)
        {
            IDrawing d = _ws.Npoi.DrawingPatriarch ?? _ws.Npoi.CreateDrawingPatriarch();
            IClientAnchor a = _ws.Book.Npoi.GetCreationHelper().CreateClientAnchor();
            a.Col1 = column + 1; a.Row1 = row; a.Col2 = column + 4; a.Row2 = row + 4;
            IComment c = d.CreateCellComment(a);
            c.Row = row; c.Column = column;
            _ws.Cells[row, column].GetOrCreate().CellComment = c;
            List.Add(c);
            return List.Count - 1;
        }
        public Comment this[int index] { get { return new Comment(List[index]); } }
    }
}

namespace Aspose.Cells.Drawing
{
    public enum PlacementType { Move }

    /// <summary>Pictures placed on the sheet through NPOI's drawing layer.</summary>
    public class PictureCollection : IEnumerable
    {
        private readonly Worksheet _ws;
        private readonly List<Picture> _list = new List<Picture>();
        internal PictureCollection(Worksheet ws) { _ws = ws; }

        /// <summary>Picture at its natural size with its top-left corner in the cell.</summary>
        public int Add(int upperLeftRow, int upperLeftColumn, string fileName)
        {
            return Add(upperLeftRow, upperLeftColumn, -1, -1, File.ReadAllBytes(fileName));
        }
        /// <summary>Picture stretched over the cells up to (lowerRightRow, lowerRightColumn), exclusive.</summary>
        public int Add(int upperLeftRow, int upperLeftColumn, int lowerRightRow, int lowerRightColumn, string fileName)
        {
            return Add(upperLeftRow, upperLeftColumn, lowerRightRow, lowerRightColumn, File.ReadAllBytes(fileName));
        }

        internal int Add(int r1, int c1, int r2, int c2, byte[] data)
        {
            IWorkbook wb = _ws.Book.Npoi;
            int idx = wb.AddPicture(data, Picture.TypeOf(data));
            IDrawing d = _ws.Npoi.DrawingPatriarch ?? _ws.Npoi.CreateDrawingPatriarch();
            IClientAnchor a = wb.GetCreationHelper().CreateClientAnchor();
            a.Row1 = r1; a.Col1 = c1;
            a.Row2 = r2 < 0 ? r1 + 1 : r2; a.Col2 = c2 < 0 ? c1 + 1 : c2;
            a.AnchorType = AnchorType.MoveDontResize;
            IPicture p = d.CreatePicture(a, idx);
            var pic = new Picture(_ws, p, a, data);
            if (r2 < 0) pic.Place();
            _list.Add(pic);
            return _list.Count - 1;
        }

        public Picture this[int index] { get { return _list[index]; } }
        public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }
    }

    /// <summary>
    /// One picture. Sizes in centimetres (at 96 dpi); Left/Top and UpperDeltaX/Y are offsets inside
    /// the top-left cell (pixels, and 1/1024 of the cell width / 1/256 of its height).
    /// </summary>
    public class Picture
    {
        private readonly Worksheet _ws;
        private readonly IPicture _p;
        private readonly IClientAnchor _a;
        private readonly int _pxW, _pxH;
        private double _wPx, _hPx;

        internal Picture(Worksheet ws, IPicture p, IClientAnchor a, byte[] data)
        {
            _ws = ws; _p = p; _a = a;
            try
            {
                using (var img = System.Drawing.Image.FromStream(new MemoryStream(data)))
                { _pxW = img.Width; _pxH = img.Height; }
            }
            catch (Exception) { _pxW = 100; _pxH = 100; }
            _wPx = _pxW; _hPx = _pxH;
        }

        internal static PictureType TypeOf(byte[] d)
        {
            if (d.Length > 3 && d[0] == 0x89 && d[1] == 0x50) return PictureType.PNG;
            if (d.Length > 2 && d[0] == 0x42 && d[1] == 0x4D) return PictureType.DIB;
            return PictureType.JPEG;
        }

        public int UpperLeftRow { get { return _a.Row1; } set { _a.Row1 = value; Place(); } }
        public int UpperLeftColumn { get { return _a.Col1; } set { _a.Col1 = value; Place(); } }
        public bool IsLockAspectRatio { get; set; }
        /// <summary>Move: the picture moves with its cells but keeps its size.</summary>
        public PlacementType Placement
        {
            get { return PlacementType.Move; }
            set { _a.AnchorType = AnchorType.MoveDontResize; }
        }

        public double WidthCM
        {
            get { return _wPx / 96.0 * 2.54; }
            set { double old = _wPx; _wPx = value / 2.54 * 96; if (IsLockAspectRatio && old > 0) _hPx = _hPx * _wPx / old; Place(); }
        }
        public double HeightCM
        {
            get { return _hPx / 96.0 * 2.54; }
            set { double old = _hPx; _hPx = value / 2.54 * 96; if (IsLockAspectRatio && old > 0) _wPx = _wPx * _hPx / old; Place(); }
        }
        public double LeftCM { get { return Left / 96.0 * 2.54; } set { Left = (int)(value / 2.54 * 96); } }
        public double TopCM { get { return Top / 96.0 * 2.54; } set { Top = (int)(value / 2.54 * 96); } }

        private int _left, _top;
        public int Left { get { return _left; } set { _left = value; Place(); } }
        public int Top { get { return _top; } set { _top = value; Place(); } }
        public int UpperDeltaX
        {
            get { return (int)(_left * 1024.0 / Math.Max(1, ColPx(_a.Col1))); }
            set { Left = (int)(value / 1024.0 * ColPx(_a.Col1)); }
        }
        public int UpperDeltaY
        {
            get { return (int)(_top * 256.0 / Math.Max(1, RowPx(_a.Row1))); }
            set { Top = (int)(value / 256.0 * RowPx(_a.Row1)); }
        }

        double ColPx(int c) { return _ws.Npoi.GetColumnWidthInPixels(c); }
        double RowPx(int r)
        {
            IRow row = _ws.Npoi.GetRow(r);
            return (row != null ? row.HeightInPoints : _ws.Npoi.DefaultRowHeightInPoints) * 96.0 / 72.0;
        }

        bool Xssf { get { return _ws.Npoi is NPOI.XSSF.UserModel.XSSFSheet; } }
        int Dx(double px, int col) { return Xssf ? (int)(px * 9525) : (int)Math.Min(1023, px * 1024.0 / Math.Max(1, ColPx(col))); }
        int Dy(double px, int row) { return Xssf ? (int)(px * 9525) : (int)Math.Min(255, px * 256.0 / Math.Max(1, RowPx(row))); }

        /// <summary>Sets the anchor's end cell and offsets so the picture has its size at its offset.</summary>
        internal void Place()
        {
            double left = Math.Max(0, Math.Min(_left, ColPx(_a.Col1) - 1)), top = Math.Max(0, Math.Min(_top, RowPx(_a.Row1) - 1));
            _a.Dx1 = Dx(left, _a.Col1);
            _a.Dy1 = Dy(top, _a.Row1);
            double x = left + _wPx; int c = _a.Col1;
            while (x > ColPx(c) && c < _a.Col1 + 1000) { x -= ColPx(c); c++; }
            double y = top + _hPx; int r = _a.Row1;
            while (y > RowPx(r) && r < _a.Row1 + 5000) { y -= RowPx(r); r++; }
            _a.Col2 = c; _a.Dx2 = Dx(x, c);
            _a.Row2 = r; _a.Dy2 = Dy(y, r);
        }
    }
}
