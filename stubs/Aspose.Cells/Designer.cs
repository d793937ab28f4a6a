// Stand-in for the paid Aspose.Cells library, covering only what this project's callers use: the
// template filler ("smart markers") as the callers use it, on NPOI sheets. A cell holding exactly
// "&=$Name" gets the value set under Name (a list or array fills downwards); cells "&=Table.Field"
// in a row are filled from the rows of the data source Table: the row is repeated once per data
// row (rows inserted below it, with the marker row's styles, height and merges) unless a marker
// has the "noadd" option, e.g. "&=T.F(noadd)". Process(true) keeps markers without a data source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Aspose.Cells
{
    public class WorkbookDesigner
    {
        private readonly Dictionary<string, object> _sources = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public WorkbookDesigner() { Workbook = new Workbook(); }

        public Workbook Workbook { get; set; }

        public void Open(string fileName) { Workbook = new Workbook(); Workbook.Open(fileName); }

        public void SetDataSource(DataSet dataSet) { foreach (DataTable t in dataSet.Tables) SetDataSource(t); }
        public void SetDataSource(DataTable dataTable) { SetDataSource(dataTable.TableName, dataTable); }
        public void SetDataSource(DataView dataView) { SetDataSource(dataView.Table.TableName, dataView); }
        public void SetDataSource(string dataSourceName, object dataSource) { _sources[dataSourceName] = dataSource; }

        public void Process() { Process(false); }

        public void Process(bool isPreserved)
        {
            foreach (Worksheet ws in Workbook.Worksheets)
            {
                ISheet s = ws.Npoi;
                for (int r = 0; r <= s.LastRowNum; r++)
                {
                    IRow row = s.GetRow(r);
                    if (row == null) continue;
                    r += ProcessRow(ws, row, isPreserved);
                }
            }
        }

        static string Marker(ICell c)
        {
            if (c == null || c.CellType != CellType.String) return null;
            string v = c.StringCellValue.Trim();
            return v.StartsWith("&=") ? v.Substring(2) : null;
        }

        static string StripOptions(string m, out string options)
        {
            int p = m.IndexOf('(');
            options = p < 0 ? "" : m.Substring(p + 1).TrimEnd(')').ToLowerInvariant();
            return p < 0 ? m : m.Substring(0, p);
        }

        /// <summary>Fills the markers of one row; returns how many rows were added below it.</summary>
        private int ProcessRow(Worksheet ws, IRow row, bool preserved)
        {
            int r = row.RowNum;
            var fields = new List<KeyValuePair<int, string[]>>();   // column, {table, field}
            bool noAdd = false;
            var cols = new List<int>();
            foreach (ICell c in row) cols.Add(c.ColumnIndex);
            foreach (int col in cols)
            {
                ICell c = row.GetCell(col);
                string m = Marker(c);
                if (m == null) continue;
                string options;
                if (m.StartsWith("$"))
                {
                    string name = StripOptions(m.Substring(1), out options);
                    object v;
                    if (_sources.TryGetValue(name, out v))
                    {
                        IList list = v as IList;
                        if (list != null && !(v is string) && !(v is byte[]))
                            for (int i = 0; i < list.Count; i++) ws.Cells[r + i, col].PutValue(list[i]);
                        else ws.Cells[r, col].PutValue(v);
                    }
                    else if (!preserved) c.SetBlank();
                    continue;
                }
                string body = StripOptions(m, out options);
                int dot = body.IndexOf('.');
                if (dot < 0) continue;
                string table = body.Substring(0, dot).Trim('[', ']');
                if (!_sources.ContainsKey(table)) { if (!preserved) c.SetBlank(); continue; }
                if (options.Contains("noadd")) noAdd = true;
                fields.Add(new KeyValuePair<int, string[]>(col, new[] { table, body.Substring(dot + 1) }));
            }
            if (fields.Count == 0) return 0;

            var tables = new Dictionary<string, DataView>(StringComparer.OrdinalIgnoreCase);
            int count = 0;
            foreach (var f in fields)
            {
                if (tables.ContainsKey(f.Value[0])) continue;
                object src = _sources[f.Value[0]];
                DataView view = src as DataView ?? (src as DataTable)?.DefaultView;
                tables[f.Value[0]] = view;
                if (view != null) count = Math.Max(count, view.Count);
            }

            int added = 0;
            if (count > 1 && !noAdd)
            {
                added = count - 1;
                ws.Cells.InsertRows(r + 1, added);
                for (int i = 1; i <= added; i++) CopyRowFormat(ws, row, r + i);
            }
            foreach (var f in fields)
            {
                DataView view = tables[f.Value[0]];
                int n = view == null ? 0 : view.Count;
                if (n == 0) { ws.Cells[r, f.Key].PutValue((object)null); continue; }
                DataColumn dc = view.Table.Columns[f.Value[1]];
                for (int i = 0; i < n; i++)
                    ws.Cells[r + i, f.Key].PutValue(dc == null ? null : view[i][dc.Ordinal]);
            }
            return added;
        }

        static void CopyRowFormat(Worksheet ws, IRow src, int target)
        {
            ISheet s = ws.Npoi;
            IRow dst = s.GetRow(target) ?? s.CreateRow(target);
            dst.Height = src.Height;
            foreach (ICell c in src)
            {
                ICell d = dst.GetCell(c.ColumnIndex) ?? dst.CreateCell(c.ColumnIndex);
                d.CellStyle = c.CellStyle;
            }
            for (int i = 0; i < s.NumMergedRegions; i++)
            {
                CellRangeAddress a = s.GetMergedRegion(i);
                if (a.FirstRow == src.RowNum && a.LastRow == src.RowNum)
                    s.AddMergedRegionUnsafe(new CellRangeAddress(target, target, a.FirstColumn, a.LastColumn));
            }
        }
    }
}
