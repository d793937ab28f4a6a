// Stand-in for the paid Aspose.Cells library, covering only what this project's callers use; Cells, Cell,
// Row, Column and Range are views on an NPOI sheet (rows and columns zero-based). Formulas are kept
// as written when cells are copied or moved (NPOI does not rewrite their references).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using NPOI.SS;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;

namespace Aspose.Cells
{
    public class Cells
    {
        internal readonly Worksheet Sheet;
        internal Cells(Worksheet sheet) { Sheet = sheet; }
        internal ISheet S { get { return Sheet.Npoi; } }
        internal Workbook Book { get { return Sheet.Book; } }

        public Cell this[int row, int column] { get { return new Cell(Sheet, row, column); } }
        public Cell this[string cellName]
        {
            get { var r = new CellReference(cellName); return new Cell(Sheet, r.Row, r.Col); }
        }
        /// <summary>The index-th existing cell, row by row.</summary>
        public Cell this[int index]
        {
            get
            {
                for (int r = 0; r <= S.LastRowNum; r++)
                {
                    IRow row = S.GetRow(r);
                    if (row == null) continue;
                    if (index < row.PhysicalNumberOfCells)
                        foreach (ICell c in row) if (index-- == 0) return new Cell(Sheet, r, c.ColumnIndex);
                    index -= row.PhysicalNumberOfCells;
                }
                throw new ArgumentOutOfRangeException("index");
            }
        }
        public RowCollection Rows { get { return new RowCollection(this); } }
        public ColumnCollection Columns { get { return new ColumnCollection(this); } }

        /// <summary>Number of cells that exist (hold a value or a format).</summary>
        public int Count
        {
            get { int n = 0; for (int r = 0; r <= S.LastRowNum; r++) { IRow row = S.GetRow(r); if (row != null) n += row.PhysicalNumberOfCells; } return n; }
        }

        /// <summary>Last row holding any cell; -1 for an empty sheet.</summary>
        public int MaxRow { get { return S.PhysicalNumberOfRows == 0 ? -1 : S.LastRowNum; } }
        public int MaxColumn
        {
            get { int m = -1; for (int r = 0; r <= S.LastRowNum; r++) { IRow row = S.GetRow(r); if (row != null) m = Math.Max(m, row.LastCellNum - 1); } return m; }
        }
        /// <summary>Last row holding a value; -1 when there is none.</summary>
        public int MaxDataRow
        {
            get
            {
                for (int r = S.LastRowNum; r >= 0; r--)
                {
                    IRow row = S.GetRow(r);
                    if (row == null) continue;
                    foreach (ICell c in row) if (HasValue(c)) return r;
                }
                return -1;
            }
        }
        public int MaxDataColumn
        {
            get
            {
                int m = -1;
                for (int r = 0; r <= S.LastRowNum; r++)
                {
                    IRow row = S.GetRow(r);
                    if (row == null) continue;
                    foreach (ICell c in row) if (HasValue(c)) m = Math.Max(m, c.ColumnIndex);
                }
                return m;
            }
        }
        internal static bool HasValue(ICell c)
        {
            return c.CellType != CellType.Blank && !(c.CellType == CellType.String && c.StringCellValue.Length == 0);
        }

        /// <summary>The last cell (last row, last column); null for an empty sheet.</summary>
        public Cell End { get { return MaxRow < 0 ? null : this[MaxRow, Math.Max(0, MaxColumn)]; } }

        /// <summary>The lowest cell of the column holding a value; null when there is none.</summary>
        public Cell EndCellInColumn(short column)
        {
            for (int r = S.LastRowNum; r >= 0; r--)
            {
                ICell c = S.GetRow(r)?.GetCell(column);
                if (c != null && HasValue(c)) return this[r, column];
            }
            return null;
        }

        // ---- sizes -------------------------------------------------------------------------
        const double CharPx = 7.0017;
        public void SetColumnWidth(int column, double width) { S.SetColumnWidth(column, (int)Math.Round(Math.Min(255, width) * 256)); }
        public double GetColumnWidth(int column) { return S.GetColumnWidth(column) / 256.0; }
        public void SetColumnWidthPixel(int column, int pixels) { S.SetColumnWidth(column, (int)Math.Round(Math.Min(255 * 256, Math.Max(0, pixels) / CharPx * 256))); }
        public int GetColumnWidthPixel(int column) { return (int)Math.Round(S.GetColumnWidth(column) / 256.0 * CharPx); }
        public double GetColumnWidthInch(int column) { return GetColumnWidthPixel(column) / 96.0; }

        public void SetRowHeight(int row, double height) { Row(row).HeightInPoints = (float)height; }
        public double GetRowHeight(int row)
        {
            IRow r = S.GetRow(row);
            return r != null ? r.HeightInPoints : S.DefaultRowHeightInPoints;
        }
        public void SetRowHeightPixel(int row, int pixels) { SetRowHeight(row, pixels * 72.0 / 96.0); }
        public int GetRowHeightPixel(int row) { return (int)Math.Round(GetRowHeight(row) * 96.0 / 72.0); }
        public double GetRowHeightInch(int row) { return GetRowHeight(row) / 72.0; }

        public void HideColumn(int column) { S.SetColumnHidden(column, true); }
        public void HideColumns(int column, int totalColumns) { for (int i = 0; i < totalColumns; i++) S.SetColumnHidden(column + i, true); }

        internal IRow Row(int r) { return S.GetRow(r) ?? S.CreateRow(r); }

        // ---- merging -----------------------------------------------------------------------
        /// <summary>Merges the area; merged areas it overlaps are unmerged first.</summary>
        public void Merge(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            if (totalRows < 1 || totalColumns < 1 || totalRows * totalColumns == 1) return;
            var a = new CellRangeAddress(firstRow, firstRow + totalRows - 1, firstColumn, firstColumn + totalColumns - 1);
            for (int i = S.NumMergedRegions - 1; i >= 0; i--)
                if (S.GetMergedRegion(i).Intersects(a)) S.RemoveMergedRegion(i);
            S.AddMergedRegionUnsafe(a);
        }

        internal static CellRangeAddress MergedAt(ISheet s, int row, int col)
        {
            for (int i = 0; i < s.NumMergedRegions; i++)
            {
                CellRangeAddress a = s.GetMergedRegion(i);
                if (a.IsInRange(row, col)) return a;
            }
            return null;
        }

        // ---- ranges ------------------------------------------------------------------------
        public Range CreateRange(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            return new Range(Sheet, firstRow, firstColumn, totalRows, totalColumns, null);
        }
        public Range CreateRange(string upperLeftCell, string lowerRightCell)
        {
            var a = new CellReference(upperLeftCell); var b = new CellReference(lowerRightCell);
            return new Range(Sheet, a.Row, a.Col, b.Row - a.Row + 1, b.Col - a.Col + 1, null);
        }
        /// <summary>Whole rows (isVertical false) or whole columns (true).</summary>
        public Range CreateRange(int firstIndex, int number, bool isVertical)
        {
            SpreadsheetVersion v = Book.Npoi.SpreadsheetVersion;
            return isVertical ? new Range(Sheet, 0, firstIndex, v.MaxRows, number, null)
                              : new Range(Sheet, firstIndex, 0, number, v.MaxColumns, null);
        }

        // ---- styles ------------------------------------------------------------------------
        public Style GetCellStyle(int row, int column) { return this[row, column].GetStyle(); }

        /// <summary>Puts the flagged settings of style on the column and on each of its cells.</summary>
        public void ApplyColumnStyle(int column, Style style, StyleFlag flag)
        {
            var colStyle = new Style(Book.Npoi, S.GetColumnStyle(column), null);
            foreach (var kv in style.Set) if (flag.Takes(kv.Key)) colStyle.Set[kv.Key] = kv.Value;
            S.SetDefaultColumnStyle(column, colStyle.ToNpoi(Book));
            for (int r = 0; r <= S.LastRowNum; r++)
            {
                ICell c = S.GetRow(r)?.GetCell(column);
                if (c == null) continue;
                var cs = new Style(Book.Npoi, c.CellStyle, null);
                foreach (var kv in style.Set) if (flag.Takes(kv.Key)) cs.Set[kv.Key] = kv.Value;
                c.CellStyle = cs.ToNpoi(Book);
            }
        }

        internal static ICellStyle Import(ICellStyle style, Workbook from, Workbook to)
        {
            return from == to ? style : new Style(from.Npoi, style, null).ToNpoi(to);
        }

        internal static void CopyCell(ICell src, ICell dst, Workbook from, Workbook to)
        {
            dst.CellStyle = Import(src.CellStyle, from, to);
            switch (src.CellType)
            {
                case CellType.String: dst.SetCellValue(src.StringCellValue); break;
                case CellType.Numeric: dst.SetCellValue(src.NumericCellValue); break;
                case CellType.Boolean: dst.SetCellValue(src.BooleanCellValue); break;
                case CellType.Formula: dst.SetCellFormula(src.CellFormula); break;
                case CellType.Error: dst.SetCellErrorValue(src.ErrorCellValue); break;
                default: dst.SetBlank(); break;
            }
        }

        // ---- rows and columns --------------------------------------------------------------
        public void InsertRow(int rowIndex) { InsertRows(rowIndex, 1); }
        public void InsertRows(int rowIndex, int totalRows)
        {
            if (totalRows > 0 && rowIndex <= S.LastRowNum && S.PhysicalNumberOfRows > 0)
                S.ShiftRows(rowIndex, S.LastRowNum, totalRows, true, false);
        }
        public void DeleteRow(int rowIndex) { DeleteRows(rowIndex, 1); }
        public void DeleteRows(int rowIndex, int totalRows)
        {
            if (totalRows < 1) return;
            int last = rowIndex + totalRows - 1;
            for (int i = S.NumMergedRegions - 1; i >= 0; i--)
            {
                CellRangeAddress a = S.GetMergedRegion(i);
                if (a.FirstRow >= rowIndex && a.LastRow <= last) S.RemoveMergedRegion(i);
            }
            for (int r = rowIndex; r <= last; r++) { IRow row = S.GetRow(r); if (row != null) S.RemoveRow(row); }
            if (last < S.LastRowNum) S.ShiftRows(last + 1, S.LastRowNum, -totalRows, true, false);
        }

        public void InsertColumn(int columnIndex) { ShiftColumns(columnIndex, 1); }
        public void DeleteColumn(int columnIndex)
        {
            for (int r = 0; r <= S.LastRowNum; r++)
            {
                ICell c = S.GetRow(r)?.GetCell(columnIndex);
                if (c != null) c.Row.RemoveCell(c);
            }
            for (int i = S.NumMergedRegions - 1; i >= 0; i--)
            {
                CellRangeAddress a = S.GetMergedRegion(i);
                if (a.FirstColumn == columnIndex && a.LastColumn == columnIndex) S.RemoveMergedRegion(i);
            }
            ShiftColumns(columnIndex + 1, -1);
        }

        /// <summary>Moves every column from start on by n (positive: right, negative: left).</summary>
        private void ShiftColumns(int start, int n)
        {
            int maxCol = Math.Max(MaxColumn, start);
            for (int r = 0; r <= S.LastRowNum; r++)
            {
                IRow row = S.GetRow(r);
                if (row == null) continue;
                var cols = new List<int>();
                foreach (ICell c in row) if (c.ColumnIndex >= start) cols.Add(c.ColumnIndex);
                cols.Sort();
                if (n > 0) cols.Reverse();
                foreach (int col in cols)
                {
                    ICell src = row.GetCell(col);
                    ICell dst = row.GetCell(col + n) ?? row.CreateCell(col + n);
                    CopyCell(src, dst, Book, Book);
                    if (src.Hyperlink != null) dst.Hyperlink = src.Hyperlink;
                    row.RemoveCell(src);
                }
            }
            if (n > 0) for (int c = maxCol; c >= start; c--) { S.SetColumnWidth(c + n, (int)S.GetColumnWidth(c)); S.SetColumnHidden(c + n, S.IsColumnHidden(c)); }
            else for (int c = start; c <= maxCol; c++) { S.SetColumnWidth(c + n, (int)S.GetColumnWidth(c)); S.SetColumnHidden(c + n, S.IsColumnHidden(c)); }
            var moved = new List<CellRangeAddress>();
            for (int i = S.NumMergedRegions - 1; i >= 0; i--)
            {
                CellRangeAddress a = S.GetMergedRegion(i);
                if (a.FirstColumn >= start) { S.RemoveMergedRegion(i); moved.Add(new CellRangeAddress(a.FirstRow, a.LastRow, a.FirstColumn + n, a.LastColumn + n)); }
                else if (a.LastColumn >= start) { S.RemoveMergedRegion(i); moved.Add(new CellRangeAddress(a.FirstRow, a.LastRow, a.FirstColumn, Math.Max(a.FirstColumn, a.LastColumn + n))); }
            }
            foreach (var a in moved) if (a.NumberOfCells > 1) S.AddMergedRegionUnsafe(a);
        }

        /// <summary>Copies a row (values, styles, height, merges inside the row) from source onto row destinationRow.</summary>
        public void CopyRow(Cells sourceCells, int sourceRowIndex, int destinationRowIndex)
        {
            IRow src = sourceCells.S.GetRow(sourceRowIndex);
            IRow old = S.GetRow(destinationRowIndex);
            if (old != null) S.RemoveRow(old);
            for (int i = S.NumMergedRegions - 1; i >= 0; i--)
            {
                CellRangeAddress a = S.GetMergedRegion(i);
                if (a.FirstRow == destinationRowIndex && a.LastRow == destinationRowIndex) S.RemoveMergedRegion(i);
            }
            if (src == null) return;
            IRow dst = S.CreateRow(destinationRowIndex);
            dst.Height = src.Height;
            if (src.IsFormatted && src.RowStyle != null) dst.RowStyle = Import(src.RowStyle, sourceCells.Book, Book);
            foreach (ICell c in src) CopyCell(c, dst.CreateCell(c.ColumnIndex), sourceCells.Book, Book);
            for (int i = 0; i < sourceCells.S.NumMergedRegions; i++)
            {
                CellRangeAddress a = sourceCells.S.GetMergedRegion(i);
                if (a.FirstRow == sourceRowIndex && a.LastRow == sourceRowIndex)
                    S.AddMergedRegionUnsafe(new CellRangeAddress(destinationRowIndex, destinationRowIndex, a.FirstColumn, a.LastColumn));
            }
        }

        /// <summary>Copies a column (values, styles, width) from source onto column destinationColumn.</summary>
        public void CopyColumn(Cells sourceCells, int sourceColumnIndex, int destinationColumnIndex)
        {
            for (int r = 0; r <= Math.Max(S.LastRowNum, sourceCells.S.LastRowNum); r++)
            {
                ICell sc = sourceCells.S.GetRow(r)?.GetCell(sourceColumnIndex);
                ICell dc = S.GetRow(r)?.GetCell(destinationColumnIndex);
                if (sc == null) { if (dc != null) dc.Row.RemoveCell(dc); continue; }
                CopyCell(sc, dc ?? Row(r).CreateCell(destinationColumnIndex), sourceCells.Book, Book);
            }
            S.SetColumnWidth(destinationColumnIndex, (int)sourceCells.S.GetColumnWidth(sourceColumnIndex));
        }

        // ---- data tables -------------------------------------------------------------------
        /// <summary>Writes the table from (firstRow, firstColumn), with a row of column names first when isFieldNameShown.</summary>
        public int ImportDataTable(DataTable dataTable, bool isFieldNameShown, int firstRow, int firstColumn)
        {
            int r = firstRow;
            if (isFieldNameShown)
            {
                for (int c = 0; c < dataTable.Columns.Count; c++) this[r, firstColumn + c].PutValue(dataTable.Columns[c].ColumnName);
                r++;
            }
            foreach (DataRow dr in dataTable.Rows) ImportDataRow(dr, r++, firstColumn);
            return r - firstRow;
        }
        public int ImportDataTable(DataTable dataTable, bool isFieldNameShown, string firstCellName)
        {
            var a = new CellReference(firstCellName);
            return ImportDataTable(dataTable, isFieldNameShown, a.Row, a.Col);
        }

        public void ImportDataRow(DataRow dataRow, int row, int firstColumn)
        {
            for (int c = 0; c < dataRow.Table.Columns.Count; c++) this[row, firstColumn + c].PutValue(dataRow[c]);
        }

        /// <summary>Writes one column of the table downwards from (firstRow, firstColumn).</summary>
        public void ImportDataColumn(DataTable dataTable, bool isFieldNameShown, int firstRow, int firstColumn, int columnIndex, bool insertRows)
        {
            int r = firstRow;
            if (insertRows) InsertRows(firstRow, dataTable.Rows.Count + (isFieldNameShown ? 1 : 0));
            if (isFieldNameShown) this[r++, firstColumn].PutValue(dataTable.Columns[columnIndex].ColumnName);
            foreach (DataRow dr in dataTable.Rows) this[r++, firstColumn].PutValue(dr[columnIndex]);
        }

        /// <summary>Reads the area into a new table (columns Column1, Column2 ..., typed by their values).</summary>
        public DataTable ExportDataTable(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            var dt = new DataTable();
            object[,] v = ExportArray(firstRow, firstColumn, totalRows, totalColumns);
            for (int c = 0; c < totalColumns; c++)
            {
                Type t = null;
                for (int r = 0; r < totalRows; r++)
                {
                    if (v[r, c] == null) continue;
                    Type vt = v[r, c].GetType();
                    t = t == null || t == vt ? vt : typeof(string);
                }
                dt.Columns.Add("Column" + (c + 1), t ?? typeof(string));
            }
            for (int r = 0; r < totalRows; r++)
            {
                DataRow dr = dt.NewRow();
                for (int c = 0; c < totalColumns; c++)
                    dr[c] = v[r, c] == null ? DBNull.Value : dt.Columns[c].DataType == typeof(string) ? (object)v[r, c].ToString() : v[r, c];
                dt.Rows.Add(dr);
            }
            return dt;
        }
        /// <summary>Fills the given table's columns in order from the area (totalRows rows).</summary>
        public void ExportDataTable(DataTable dataTable, int firstRow, int firstColumn, int totalRows, bool exportColumnName)
        {
            int cols = dataTable.Columns.Count;
            object[,] v = ExportArray(firstRow, firstColumn, totalRows, cols);
            int start = exportColumnName ? 1 : 0;
            for (int r = start; r < totalRows; r++)
            {
                DataRow dr = dataTable.NewRow();
                for (int c = 0; c < cols; c++)
                {
                    object x = v[r, c];
                    if (x == null) { dr[c] = DBNull.Value; continue; }
                    Type t = dataTable.Columns[c].DataType;
                    dr[c] = t == typeof(object) || t == x.GetType() ? x : Convert.ChangeType(t == typeof(string) ? x.ToString() : x, t);
                }
                dataTable.Rows.Add(dr);
            }
        }

        public object[,] ExportArray(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            var v = new object[totalRows, totalColumns];
            for (int r = 0; r < totalRows; r++)
                for (int c = 0; c < totalColumns; c++)
                    v[r, c] = this[firstRow + r, firstColumn + c].Value;
            return v;
        }

        // ---- finding -----------------------------------------------------------------------
        public Cell FindString(string inputString, Cell previousCell) { return Find(previousCell, c => c.IsText && c.StringValue == inputString); }
        public Cell FindStringContains(string inputString, Cell previousCell) { return Find(previousCell, c => c.IsText && c.StringValue.Contains(inputString)); }
        public Cell FindStringStartsWith(string inputString, Cell previousCell) { return Find(previousCell, c => c.IsText && c.StringValue.StartsWith(inputString)); }
        public Cell FindStringEndsWith(string inputString, Cell previousCell) { return Find(previousCell, c => c.IsText && c.StringValue.EndsWith(inputString)); }
        public Cell FindNumber(double inputNumber, Cell previousCell) { return Find(previousCell, c => c.Value is double && (double)c.Value == inputNumber); }
        /// <summary>A cell whose formula (with its leading '=') equals or, lacking one, contains the text.</summary>
        public Cell FindFormula(string formula, Cell previousCell)
        {
            return Find(previousCell, c => c.IsFormula && (c.Formula == formula || c.Formula.Contains(formula)));
        }
        /// <summary>A cell whose formula contains the text.</summary>
        public Cell FindFormulaContains(string formula, Cell previousCell) { return Find(previousCell, c => c.IsFormula && c.Formula.Contains(formula)); }

        private Cell Find(Cell previous, Func<Cell, bool> match)
        {
            for (int r = previous == null ? 0 : previous.Row; r <= S.LastRowNum; r++)
            {
                IRow row = S.GetRow(r);
                if (row == null) continue;
                foreach (ICell c in row)
                {
                    if (previous != null && r == previous.Row && c.ColumnIndex <= previous.Column) continue;
                    var cell = new Cell(Sheet, r, c.ColumnIndex);
                    if (match(cell)) return cell;
                }
            }
            return null;
        }
    }

    public class Cell
    {
        private readonly Worksheet _ws;
        private readonly int _row, _col;
        internal Cell(Worksheet ws, int row, int column) { _ws = ws; _row = row; _col = column; }

        public int Row { get { return _row; } }
        internal int Column { get { return _col; } }
        internal Worksheet Worksheet { get { return _ws; } }

        internal ICell Npoi { get { return _ws.Npoi.GetRow(_row)?.GetCell(_col); } }
        internal ICell GetOrCreate()
        {
            IRow row = _ws.Npoi.GetRow(_row) ?? _ws.Npoi.CreateRow(_row);
            ICell c = row.GetCell(_col);
            if (c != null) return c;
            c = row.CreateCell(_col);
            ICellStyle s = row.IsFormatted ? row.RowStyle : _ws.Npoi.GetColumnStyle(_col);
            if (s != null) c.CellStyle = s;
            return c;
        }

        /// <summary>double, string, bool or DateTime (date-formatted numbers); for a formula its last result; null when empty.</summary>
        public object Value
        {
            get
            {
                ICell c = Npoi;
                if (c == null) return null;
                CellType t = c.CellType == CellType.Formula ? c.CachedFormulaResultType : c.CellType;
                switch (t)
                {
                    case CellType.Numeric:
                        if (DateUtil.IsCellDateFormatted(c)) return c.DateCellValue;
                        return c.NumericCellValue;
                    case CellType.String: return c.StringCellValue;
                    case CellType.Boolean: return c.BooleanCellValue;
                    case CellType.Error: return NPOI.SS.Formula.Eval.ErrorEval.GetText(c.ErrorCellValue);
                    default: return null;
                }
            }
        }

        /// <summary>The value as Excel shows it.</summary>
        public string StringValue { get { ICell c = Npoi; return c == null ? "" : Display(c, new DataFormatter()); } }

        internal bool IsText
        {
            get { ICell c = Npoi; return c != null && (c.CellType == CellType.String || c.CellType == CellType.Formula && c.CachedFormulaResultType == CellType.String); }
        }

        internal static string Display(ICell c, DataFormatter fmt)
        {
            if (c.CellType == CellType.Formula)
            {
                switch (c.CachedFormulaResultType)
                {
                    case CellType.String: return c.StringCellValue;
                    case CellType.Boolean: return c.BooleanCellValue ? "TRUE" : "FALSE";
                    case CellType.Numeric: return fmt.FormatRawCellContents(c.NumericCellValue, c.CellStyle.DataFormat, c.CellStyle.GetDataFormatString());
                    default: return "";
                }
            }
            return fmt.FormatCellValue(c);
        }

        public bool IsFormula { get { ICell c = Npoi; return c != null && c.CellType == CellType.Formula; } }
        /// <summary>The formula with its leading '='; null when the cell has none.</summary>
        public string Formula
        {
            get { return IsFormula ? "=" + Npoi.CellFormula : null; }
            set { GetOrCreate().SetCellFormula(value.TrimStart('=')); }
        }

        public bool IsMerged { get { return Cells.MergedAt(_ws.Npoi, _row, _col) != null; } }

        public void PutValue(string stringValue) { SetText(stringValue); }
        /// <summary>With isConverted, text that reads as a number, date or boolean is stored as one.</summary>
        public void PutValue(string stringValue, bool isConverted)
        {
            double d; DateTime dt; bool b;
            if (isConverted && double.TryParse(stringValue, out d)) PutValue(d);
            else if (isConverted && bool.TryParse(stringValue, out b)) PutValue(b);
            else if (isConverted && DateTime.TryParse(stringValue, out dt)) PutValue(dt);
            else SetText(stringValue);
        }
        public void PutValue(int intValue) { GetOrCreate().SetCellValue(intValue); }
        public void PutValue(double doubleValue) { GetOrCreate().SetCellValue(doubleValue); }
        public void PutValue(bool boolValue) { GetOrCreate().SetCellValue(boolValue); }
        /// <summary>A date: stored as an Excel date, shown as yyyy-m-d when the cell has no number format yet.</summary>
        public void PutValue(DateTime dateTime)
        {
            ICell c = GetOrCreate();
            c.SetCellValue(dateTime);
            if (!DateUtil.IsCellDateFormatted(c))
            {
                var s = new Style(_ws.Book.Npoi, c.CellStyle, null);
                s.Set["Format"] = "yyyy-m-d";
                c.CellStyle = s.ToNpoi(_ws.Book);
            }
        }
        /// <summary>Stores by the value's type; null and DBNull empty the cell.</summary>
        public void PutValue(object objectValue)
        {
            if (objectValue == null || objectValue is DBNull) { ICell c = Npoi; if (c != null) c.SetBlank(); return; }
            if (objectValue is string) PutValue((string)objectValue);
            else if (objectValue is DateTime) PutValue((DateTime)objectValue);
            else if (objectValue is bool) PutValue((bool)objectValue);
            else if (objectValue is byte[]) _ws.Pictures.Add(_row, _col, _row + 1, _col + 1, (byte[])objectValue);
            else if (objectValue is IConvertible && IsNumber(objectValue)) PutValue(Convert.ToDouble(objectValue));
            else PutValue(objectValue.ToString());
        }

        static bool IsNumber(object o)
        {
            return o is int || o is long || o is short || o is byte || o is sbyte || o is uint || o is ulong || o is ushort
                || o is float || o is double || o is decimal;
        }

        void SetText(string s)
        {
            ICell c = GetOrCreate();
            if (s == null) { c.SetBlank(); return; }
            if (s.Length > 32767) s = s.Substring(0, 32767);
            c.SetCellValue(s);
        }

        /// <summary>The cell's style; changes made to it go straight to the cell.</summary>
        public Style Style
        {
            get
            {
                ICell c = Npoi;
                ICellStyle baseStyle = c != null ? c.CellStyle : (_ws.Npoi.GetRow(_row)?.RowStyle ?? _ws.Npoi.GetColumnStyle(_col));
                return new Style(_ws.Book.Npoi, baseStyle, (s, key) => GetOrCreate().CellStyle = s.ToNpoi(_ws.Book));
            }
            set { SetStyle(value); }
        }
        /// <summary>A copy of the cell's style; SetStyle puts it back.</summary>
        public Style GetStyle() { Style s = Style; s.Owner = null; return s; }
        public void SetStyle(Style style) { GetOrCreate().CellStyle = style.ToNpoi(_ws.Book); }

        /// <summary>Font of part of the text (rich text).</summary>
        public FontSetting Characters(int startIndex, int length) { return new FontSetting(this, startIndex, length); }

        internal void ApplyFont(int start, int length, Style fontStyle)
        {
            ICell c = GetOrCreate();
            IWorkbook wb = _ws.Book.Npoi;
            string text = c.CellType == CellType.String ? c.StringCellValue : StringValue;
            IRichTextString rich = c.CellType == CellType.String ? c.RichStringCellValue : null;
            if (rich == null || rich.String != text)
                rich = wb is XSSFWorkbook ? (IRichTextString)new XSSFRichTextString(text) : new HSSFRichTextString(text);
            IFont f = fontStyle.ToNpoi(_ws.Book).GetFont(wb);
            int end = Math.Min(text.Length, start + length);
            if (end > start) rich.ApplyFont(start, end, f);
            c.SetCellValue(rich);
        }
    }

    /// <summary>Font of a run of characters inside one cell.</summary>
    public class FontSetting
    {
        private readonly Style _style;
        internal FontSetting(Cell cell, int start, int length)
        {
            ICell c = cell.Npoi;
            _style = new Style(cell.Worksheet.Book.Npoi, c?.CellStyle, null);
            _style.Owner = (s, key) => cell.ApplyFont(start, length, s);
        }
        public Font Font { get { return _style.Font; } }
    }

    public class Row
    {
        private readonly Cells _cells;
        private readonly int _index;
        internal Row(Cells cells, int index) { _cells = cells; _index = index; }


        /// <summary>The row's style; a change is made on the row and on each of its cells.</summary>
        public Style Style
        {
            get
            {
                IRow r = _cells.S.GetRow(_index);
                return new Style(_cells.Book.Npoi, r != null && r.IsFormatted ? r.RowStyle : null, (s, key) => Apply(s, key));
            }
            set { Apply(value, null); }
        }

        void Apply(Style s, string key)
        {
            IRow r = _cells.Row(_index);
            var rs = new Style(_cells.Book.Npoi, r.IsFormatted ? r.RowStyle : null, null);
            rs.Take(s, key);
            r.RowStyle = rs.ToNpoi(_cells.Book);
            foreach (ICell c in r)
            {
                var cs = new Style(_cells.Book.Npoi, c.CellStyle, null);
                cs.Take(s, key);
                c.CellStyle = cs.ToNpoi(_cells.Book);
            }
        }
    }

    public class Column
    {
        private readonly Cells _cells;
        private readonly int _index;
        internal Column(Cells cells, int index) { _cells = cells; _index = index; }


        /// <summary>The column's style; a change is made on the column and on each of its cells.</summary>
        public Style Style
        {
            get { return new Style(_cells.Book.Npoi, _cells.S.GetColumnStyle(_index), (s, key) => Apply(s, key)); }
            set { Apply(value, null); }
        }

        void Apply(Style s, string key)
        {
            var cs0 = new Style(_cells.Book.Npoi, _cells.S.GetColumnStyle(_index), null);
            cs0.Take(s, key);
            _cells.S.SetDefaultColumnStyle(_index, cs0.ToNpoi(_cells.Book));
            for (int r = 0; r <= _cells.S.LastRowNum; r++)
            {
                ICell c = _cells.S.GetRow(r)?.GetCell(_index);
                if (c == null) continue;
                var cs = new Style(_cells.Book.Npoi, c.CellStyle, null);
                cs.Take(s, key);
                c.CellStyle = cs.ToNpoi(_cells.Book);
            }
        }
    }

    public class RowCollection
    {
        private readonly Cells _cells;
        internal RowCollection(Cells cells) { _cells = cells; }
        public Row this[int rowIndex] { get { return new Row(_cells, rowIndex); } }
        /// <summary>Rows up to the last one that exists.</summary>
        public int Count { get { return _cells.S.PhysicalNumberOfRows == 0 ? 0 : _cells.S.LastRowNum + 1; } }
        /// <summary>Deletes the row; the rows below move up.</summary>
        public void RemoveAt(int index) { _cells.DeleteRow(index); }
    }

    public class ColumnCollection
    {
        private readonly Cells _cells;
        internal ColumnCollection(Cells cells) { _cells = cells; }
        public Column this[int columnIndex] { get { return new Column(_cells, columnIndex); } }
        /// <summary>Columns up to the last one holding a cell.</summary>
        public int Count { get { return _cells.MaxColumn + 1; } }
    }

    /// <summary>A rectangular area of one sheet.</summary>
    public class Range
    {
        private readonly Worksheet _ws;
        private string _name;
        internal Range(Worksheet ws, int firstRow, int firstColumn, int rowCount, int columnCount, string name)
        {
            _ws = ws; FirstRow = firstRow; FirstColumn = firstColumn; RowCount = rowCount; ColumnCount = columnCount; _name = name;
        }

        public int FirstRow { get; private set; }
        public int FirstColumn { get; private set; }
        internal int RowCount { get; private set; }
        internal int ColumnCount { get; private set; }
        public Worksheet Worksheet { get { return _ws; } }

        int LastRow { get { return FirstRow + RowCount - 1; } }
        int LastColumn { get { return FirstColumn + ColumnCount - 1; } }
        internal string Address
        {
            get
            {
                return "'" + _ws.Name.Replace("'", "''") + "'!" + new CellReference(FirstRow, FirstColumn, true, true).FormatAsString()
                    + ":" + new CellReference(LastRow, LastColumn, true, true).FormatAsString();
            }
        }

        /// <summary>Setting a name defines a workbook name for the area.</summary>
        public string Name
        {
            get { return _name; }
            set
            {
                IWorkbook wb = _ws.Book.Npoi;
                IName n = wb.GetName(value) ?? wb.CreateName();
                n.NameName = value;
                n.RefersToFormula = Address;
                _name = value;
            }
        }

        /// <summary>The area's cells that exist, row by row (whole-row/column areas stop at the used area).</summary>
        IEnumerable<int[]> Positions(bool existingOnly)
        {
            ISheet s = _ws.Npoi;
            int lastRow = Math.Min(LastRow, s.LastRowNum);
            for (int r = FirstRow; r <= lastRow; r++)
            {
                IRow row = s.GetRow(r);
                if (existingOnly)
                {
                    if (row == null) continue;
                    var cols = new List<int>();
                    foreach (ICell c in row) if (c.ColumnIndex >= FirstColumn && c.ColumnIndex <= LastColumn) cols.Add(c.ColumnIndex);
                    foreach (int c in cols) yield return new[] { r, c };
                }
                else
                {
                    int lastCol = Math.Min(LastColumn, Math.Max(FirstColumn, _ws.Cells.MaxColumn));
                    for (int c = FirstColumn; c <= lastCol; c++) yield return new[] { r, c };
                }
            }
        }

        /// <summary>Copies values, styles and merged areas of source here (top-left aligned).</summary>
        public void Copy(Range range) { CopyFrom(range, true); }
        /// <summary>Copies only the styles of source here.</summary>
        public void CopyStyle(Range range) { CopyFrom(range, false); }

        void CopyFrom(Range src, bool values)
        {
            ISheet ss = src._ws.Npoi, ds = _ws.Npoi;
            int dr0 = FirstRow - src.FirstRow, dc0 = FirstColumn - src.FirstColumn;
            var srcCells = new List<int[]>(src.Positions(false));
            foreach (int[] p in srcCells)
            {
                ICell sc = ss.GetRow(p[0])?.GetCell(p[1]);
                var dst = _ws.Cells[p[0] + dr0, p[1] + dc0];
                if (sc == null)
                {
                    ICell dc = dst.Npoi;
                    if (dc != null && values) dc.Row.RemoveCell(dc);
                    continue;
                }
                if (values) Cells.CopyCell(sc, dst.GetOrCreate(), src._ws.Book, _ws.Book);
                else dst.GetOrCreate().CellStyle = Cells.Import(sc.CellStyle, src._ws.Book, _ws.Book);
            }
            if (src.ColumnCount >= _ws.Book.Npoi.SpreadsheetVersion.MaxColumns)
                for (int r = src.FirstRow; r <= Math.Min(src.LastRow, ss.LastRowNum); r++)
                {
                    IRow sr = ss.GetRow(r);
                    if (sr != null) _ws.Cells.Row(r + dr0).Height = sr.Height;
                }
            if (src.RowCount >= _ws.Book.Npoi.SpreadsheetVersion.MaxRows)
                for (int c = src.FirstColumn; c <= src.LastColumn && c <= src._ws.Cells.MaxColumn; c++)
                    ds.SetColumnWidth(c + dc0, (int)ss.GetColumnWidth(c));
            if (!values) return;
            var target = new CellRangeAddress(FirstRow, FirstRow + src.RowCount - 1, FirstColumn, FirstColumn + src.ColumnCount - 1);
            for (int i = 0; i < ss.NumMergedRegions; i++)
            {
                CellRangeAddress a = ss.GetMergedRegion(i);
                if (a.FirstRow >= src.FirstRow && a.LastRow <= src.LastRow && a.FirstColumn >= src.FirstColumn && a.LastColumn <= src.LastColumn)
                    _ws.Cells.Merge(a.FirstRow + dr0, a.FirstColumn + dc0, a.LastRow - a.FirstRow + 1, a.LastColumn - a.FirstColumn + 1);
            }
        }

        /// <summary>Draws one side of the border around the area.</summary>
        public void SetOutlineBorder(BorderType borderEdge, CellBorderType borderStyle, Color borderColor)
        {
            int lastRow = Math.Min(LastRow, FirstRow + 65535), lastCol = Math.Min(LastColumn, FirstColumn + 255);
            var cells = new List<Cell>();
            switch (borderEdge)
            {
                case BorderType.TopBorder: for (int c = FirstColumn; c <= lastCol; c++) cells.Add(_ws.Cells[FirstRow, c]); break;
                case BorderType.BottomBorder: for (int c = FirstColumn; c <= lastCol; c++) cells.Add(_ws.Cells[lastRow, c]); break;
                case BorderType.LeftBorder: for (int r = FirstRow; r <= lastRow; r++) cells.Add(_ws.Cells[r, FirstColumn]); break;
                case BorderType.RightBorder: for (int r = FirstRow; r <= lastRow; r++) cells.Add(_ws.Cells[r, lastCol]); break;
            }
            foreach (Cell cell in cells)
            {
                Style s = cell.GetStyle();
                s.Borders[borderEdge].LineStyle = borderStyle;
                s.Borders[borderEdge].Color = borderColor;
                cell.SetStyle(s);
            }
        }

        /// <summary>Setting puts the style on every cell of the area.</summary>
        public Style Style
        {
            get { return _ws.Cells[FirstRow, FirstColumn].GetStyle(); }
            set { foreach (int[] p in new List<int[]>(Positions(false))) _ws.Cells[p[0], p[1]].SetStyle(value); }
        }

    }
}
