// Stand-in for the paid Aspose.Cells library, covering only what this project's callers use; NPOI
// (NuGet NPOI 2.7.2) does the reading and writing of the real files. Formats: .xls (HSSF) and .xlsx
// (XSSF) are read and written; a new Workbook is an .xls workbook and Save converts it when the file
// name ends in .xlsx (and back). NPOI cannot write PDF: Save with SaveFormat.Pdf writes a plain text
// PDF (each sheet's cell texts, row by row, see PlainPdf), SaveFormat.Html the same text as a page.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace Aspose.Cells
{
    public enum FileFormatType { Excel97To2003, Excel2003 }
    public enum SaveType { OpenInExcel }
    public enum SaveFormat { Pdf, Html }

    /// <summary>
    /// Licence files are not shipped with this system and no key is made: a path to a missing file
    /// fails (FileNotFoundException); an existing file, an empty path or a null stream is taken
    /// and the library works unlicensed, which changes nothing in what it writes.
    /// </summary>
    public class License
    {
        public void SetLicense(string licenseName)
        {
            if (string.IsNullOrEmpty(licenseName)) return;
            if (!File.Exists(licenseName)) throw new FileNotFoundException("License file not found.", licenseName);
        }
        public void SetLicense(Stream stream) { }
    }

    public class Workbook
    {
        internal IWorkbook Npoi;
        internal readonly Dictionary<string, ICellStyle> StyleCache = new Dictionary<string, ICellStyle>();
        internal readonly Dictionary<string, IFont> FontCache = new Dictionary<string, IFont>();
        private WorksheetCollection _sheets;
        private Styles _styles;

        /// <summary>A new Excel 97-2003 workbook with one empty sheet, "Sheet1".</summary>
        public Workbook()
        {
            Npoi = new HSSFWorkbook();
            Npoi.CreateSheet("Sheet1");
        }

        internal Workbook(IWorkbook wb) { Npoi = wb; }

        public void Open(string fileName)
        {
            var ms = new MemoryStream(File.ReadAllBytes(fileName));
            Npoi = WorkbookFactory.Create(ms);
            StyleCache.Clear(); FontCache.Clear();
            _sheets = null; _styles = null;
        }

        public WorksheetCollection Worksheets { get { return _sheets ?? (_sheets = new WorksheetCollection(this)); } }
        public Styles Styles { get { return _styles ?? (_styles = new Styles(this)); } }

        internal ICellStyle DefaultCellStyle
        {
            get { return Npoi is HSSFWorkbook && Npoi.NumCellStyles > 15 ? Npoi.GetCellStyleAt(15) : Npoi.GetCellStyleAt(0); }
        }

        /// <summary>The workbook's default style: font changes go to the workbook's default font.</summary>
        public Style DefaultStyle
        {
            get
            {
                return new Style(Npoi, DefaultCellStyle, (s, key) =>
                {
                    IFont f = Npoi.GetFontAt(0);
                    if (s.Set.ContainsKey("Font.Name")) f.FontName = (string)s.Set["Font.Name"];
                    if (s.Set.ContainsKey("Font.Size")) f.FontHeightInPoints = (double)s.Set["Font.Size"];
                    if (s.Set.ContainsKey("Font.Bold")) f.IsBold = (bool)s.Set["Font.Bold"];
                    if (s.Set.ContainsKey("Font.Color")) f.Color = Colors.ToIndex((System.Drawing.Color)s.Set["Font.Color"]);
                });
            }
        }

        /// <summary>Recomputes every formula and stores the results in the cells.</summary>
        public void CalculateFormula()
        {
            Npoi.GetCreationHelper().CreateFormulaEvaluator().EvaluateAll();
        }

        /// <summary>Appends copies of the other workbook's sheets.</summary>
        public void Combine(Workbook secondWorkbook)
        {
            foreach (Worksheet src in secondWorkbook.Worksheets)
            {
                string name = src.Name;
                int n = 1;
                while (Npoi.GetSheet(name) != null) name = src.Name + "(" + (++n) + ")";
                ISheet dst = Npoi.CreateSheet(name);
                SheetCopier.Copy(src.Npoi, dst, secondWorkbook, this);
            }
            Worksheets.Sync();
        }

        /// <summary>Saves in the format the file name asks for: .xlsx gives Office Open XML, .pdf a plain PDF, anything else .xls.</summary>
        public void Save(string fileName)
        {
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            if (ext == ".pdf") { Save(fileName, SaveFormat.Pdf); return; }
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                Write(fs, ext == ".xlsx" || ext == ".xlsm");
        }

        /// <summary>Both formats the callers name are Excel 97-2003 (.xls).</summary>
        public void Save(string fileName, FileFormatType type)
        {
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write)) Write(fs, false);
        }

        /// <summary>PDF: a plain text PDF; HTML: a page with the same text, each sheet in one block.</summary>
        public void Save(string fileName, SaveFormat format)
        {
            if (format == SaveFormat.Html)
            {
                var html = new System.Text.StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"></head><body>\n");
                foreach (var page in SheetPages())
                    html.Append("<pre>").Append(System.Net.WebUtility.HtmlEncode(string.Join("\n", page))).Append("</pre>\n");
                File.WriteAllText(fileName, html.Append("</body></html>\n").ToString());
                return;
            }
            File.WriteAllBytes(fileName, AsposeStandIn.PlainPdf.Build(SheetPages()));
        }

        /// <summary>Sends the workbook (.xls) to the browser as a download named fileName.</summary>
        public void Save(string fileName, FileFormatType type, SaveType saveType, HttpResponse response)
        {
            var ms = new MemoryStream();
            Write(ms, false);
            response.Clear();
            response.ContentType = "application/vnd.ms-excel";
            response.AddHeader("Content-Disposition", "attachment; filename=" + fileName);
            response.BinaryWrite(ms.ToArray());
            response.End();
        }

        private void Write(Stream stream, bool xlsx)
        {
            IWorkbook wb = Npoi;
            if (xlsx != (Npoi is XSSFWorkbook))
            {
                // Convert: copy every sheet into a workbook of the other kind.
                var other = new Workbook(xlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook());
                foreach (Worksheet src in Worksheets)
                    SheetCopier.Copy(src.Npoi, other.Npoi.CreateSheet(src.Name), this, other);
                other.Npoi.SetActiveSheet(Npoi.ActiveSheetIndex);
                wb = other.Npoi;
            }
            wb.Write(stream, true);
        }

        private IEnumerable<IEnumerable<string>> SheetPages()
        {
            foreach (Worksheet ws in Worksheets) yield return SheetLines(ws);
        }

        private static IEnumerable<string> SheetLines(Worksheet ws)
        {
            var fmt = new DataFormatter();
            {
                yield return "[" + ws.Name + "]";
                for (int r = 0; r <= ws.Npoi.LastRowNum; r++)
                {
                    IRow row = ws.Npoi.GetRow(r);
                    if (row == null) { yield return ""; continue; }
                    var parts = new List<string>();
                    for (int c = 0; c < row.LastCellNum; c++)
                    {
                        ICell cell = row.GetCell(c);
                        parts.Add(cell == null ? "" : Cell.Display(cell, fmt));
                    }
                    yield return string.Join("  ", parts).TrimEnd();
                }
            }
        }
    }

    public class WorksheetCollection : IEnumerable
    {
        private readonly Workbook _book;
        private readonly List<Worksheet> _list = new List<Worksheet>();
        internal WorksheetCollection(Workbook book) { _book = book; Sync(); }

        /// <summary>Keeps one Worksheet object per NPOI sheet, in the workbook's order.</summary>
        internal void Sync()
        {
            var old = new List<Worksheet>(_list);
            _list.Clear();
            for (int i = 0; i < _book.Npoi.NumberOfSheets; i++)
            {
                ISheet s = _book.Npoi.GetSheetAt(i);
                Worksheet w = old.Find(x => x.Npoi == s) ?? new Worksheet(_book, s);
                _list.Add(w);
            }
        }

        public Worksheet this[int index] { get { return _list[index]; } }
        public Worksheet this[string sheetName]
        {
            get
            {
                foreach (var w in _list) if (string.Equals(w.Name, sheetName, StringComparison.OrdinalIgnoreCase)) return w;
                return null;
            }
        }
        public int Count { get { return _list.Count; } }
        public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }

        public int ActiveSheetIndex
        {
            get { return _book.Npoi.ActiveSheetIndex; }
            set { _book.Npoi.SetActiveSheet(value); _book.Npoi.SetSelectedTab(value); }
        }

        /// <summary>Appends an empty sheet named "SheetN" and returns its index.</summary>
        public int Add()
        {
            int n = _book.Npoi.NumberOfSheets + 1;
            while (_book.Npoi.GetSheet("Sheet" + n) != null) n++;
            return Add("Sheet" + n).Index;
        }
        internal Worksheet Add(string sheetName)
        {
            _book.Npoi.CreateSheet(sheetName);
            Sync();
            return _list[_list.Count - 1];
        }

        /// <summary>Appends a copy of the sheet at sheetIndex and returns the copy's index.</summary>
        public int AddCopy(int sheetIndex)
        {
            _book.Npoi.CloneSheet(sheetIndex);
            Sync();
            return _list.Count - 1;
        }

        public void RemoveAt(int index)
        {
            _book.Npoi.RemoveSheetAt(index);
            Sync();
        }
        public void RemoveAt(string sheetName) { RemoveAt(this[sheetName].Index); }

        public void Clear()
        {
            while (_book.Npoi.NumberOfSheets > 0) _book.Npoi.RemoveSheetAt(0);
            Sync();
        }

        /// <summary>Every workbook name that refers to a cell area, as a Range.</summary>
        public Range[] GetNamedRanges()
        {
            var list = new List<Range>();
            foreach (IName n in _book.Npoi.GetAllNames())
            {
                Range r = RangeOf(n);
                if (r != null) list.Add(r);
            }
            return list.Count == 0 ? null : list.ToArray();
        }

        public Range GetRangeByName(string rangeName)
        {
            foreach (IName n in _book.Npoi.GetAllNames())
                if (string.Equals(n.NameName, rangeName, StringComparison.OrdinalIgnoreCase)) return RangeOf(n);
            return null;
        }

        private Range RangeOf(IName n)
        {
            try
            {
                if (n.IsFunctionName || string.IsNullOrEmpty(n.RefersToFormula)) return null;
                var area = new AreaReference(n.RefersToFormula, _book.Npoi.SpreadsheetVersion);
                CellReference first = area.FirstCell, last = area.LastCell;
                Worksheet ws = this[first.SheetName ?? n.SheetName];
                if (ws == null) return null;
                return new Range(ws, first.Row, first.Col, last.Row - first.Row + 1, last.Col - first.Col + 1, n.NameName);
            }
            catch (Exception) { return null; }
        }
    }

    /// <summary>Converts between cell names ("B3") and zero-based indexes.</summary>
    public static class CellsHelper
    {
        public static void CellNameToIndex(string cellName, out int row, out int column)
        {
            var r = new CellReference(cellName);
            row = r.Row; column = r.Col;
        }
        public static string CellIndexToName(int row, int column) { return new CellReference(row, column).FormatAsString(); }
        public static string RowIndexToName(int row) { return (row + 1).ToString(); }
        public static int RowNameToIndex(string rowName) { return int.Parse(rowName) - 1; }
        public static string ColumnIndexToName(int column) { return CellReference.ConvertNumToColString(column); }
        public static int ColumnNameToIndex(string columnName) { return CellReference.ConvertColStringToIndex(columnName); }
    }
}
