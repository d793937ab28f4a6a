// Stand-in for the paid Aspose.Words library, covering only what this project's callers use: mail merge
// over the document's MERGEFIELD fields. A field "Name" gets the value's text (formatted as the
// field's result was); "Image:Name" gets a picture (bytes or a file name as the value, or the stream
// the callback gives); fields TableStart:T ... TableEnd:T mark a region repeated once per row of table T (whole
// table rows when the markers sit in a table, else whole paragraphs). Field switches are not applied.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
#if !OLDWORD
using Aspose.Words.Tables;
using Aspose.Words.Fields;
#endif

#if OLDWORD
namespace Aspose.Word.Reporting
{
#else
namespace Aspose.Words.Reporting
{
#endif
    public enum MergeFieldType { TextField, ImageField }

    public interface IFieldMergingCallback
    {
        void FieldMerging(FieldMergingArgs args);
        void ImageFieldMerging(ImageFieldMergingArgs args);
    }

    public abstract class FieldMergingArgsBase
    {
        public Document Document { get; internal set; }
        public object FieldValue { get; set; }
        public Field Field { get; internal set; }
    }

    public class FieldMergingArgs : FieldMergingArgsBase
    {
        internal string Text { get; set; }
    }

    public class ImageFieldMergingArgs : FieldMergingArgsBase
    {
        public Stream ImageStream { get; set; }
    }

#if OLDWORD
    public class MergeImageFieldEventArgs : EventArgs
    {
        public object FieldValue { get; set; }
        public string ImageFileName { get; set; }
    }
#endif

    public class MailMerge
    {
        private readonly Document _doc;
        internal MailMerge(Document doc) { _doc = doc; }

        public IFieldMergingCallback FieldMergingCallback { get; set; }
        /// <summary>Regions without data rows are removed (otherwise left as they are).</summary>
        public bool RemoveEmptyRegions { get; set; }

        IEnumerable<FieldStart> Fields(IEnumerable<Node> nodes)
        {
            return nodes.SelectMany(n => n is CompositeNode ? ((CompositeNode)n).Descendants().Prepend(n) : new[] { n })
                        .OfType<FieldStart>().Where(f => f.MergeName != null).ToList();
        }
        IEnumerable<FieldStart> AllFields { get { return Fields(_doc.Sections.List.Cast<Node>()); } }

        /// <summary>Names of all merge fields in the document, in order, as written in the fields.</summary>
        public string[] GetFieldNames() { return AllFields.Select(f => f.MergeName).ToArray(); }

        public void Execute(string[] fieldNames, object[] values)
        {
            var data = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < fieldNames.Length && i < values.Length; i++)
                if (!data.ContainsKey(fieldNames[i])) data[fieldNames[i]] = values[i];
            MergeFields(AllFields, data, null, 0);
        }
        public void Execute(DataRow row) { MergeFields(AllFields, RowData(row), row.Table.TableName, 0); }
        /// <summary>The whole document once per row (each copy in new sections).</summary>
        public void Execute(DataTable table) { ExecuteRows(table.Rows.Cast<DataRow>().ToList()); }
        public void Execute(DataView view) { ExecuteRows(view.Cast<DataRowView>().Select(v => v.Row).ToList()); }
        public void Execute(IDataReader reader) { var t = new DataTable(); t.Load(reader); Execute(t); }

        void ExecuteRows(List<DataRow> rows)
        {
            if (rows.Count == 0) return;
            List<Section> template = _doc.Sections.List.Select(s => (Section)s.Clone(true)).ToList();
            MergeFields(AllFields, RowData(rows[0]), rows[0].Table.TableName, 0);
            for (int i = 1; i < rows.Count; i++)
            {
                var copies = template.Select(s => (Section)s.Clone(true)).ToList();
                foreach (Section s in copies) _doc.Sections.Add(s);
                MergeFields(Fields(copies.Cast<Node>()), RowData(rows[i]), rows[i].Table.TableName, i);
            }
        }

        static Dictionary<string, object> RowData(DataRow row)
        {
            var d = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (DataColumn c in row.Table.Columns) d[c.ColumnName] = row[c];
            return d;
        }

        public void ExecuteWithRegions(DataSet dataSet) { foreach (DataTable t in dataSet.Tables) ExecuteWithRegions(t); }
        public void ExecuteWithRegions(DataView dataView) { Region(dataView.Table.TableName, dataView.Cast<DataRowView>().Select(v => v.Row).ToList()); }
        public void ExecuteWithRegions(DataTable dataTable) { Region(dataTable.TableName, dataTable.Rows.Cast<DataRow>().ToList()); }
        public void ExecuteWithRegions(IDataReader dataReader, string tableName)
        {
            var t = new DataTable(tableName); t.Load(dataReader);
            ExecuteWithRegions(t);
        }

        void Region(string name, List<DataRow> rows)
        {
            while (true)
            {
                FieldStart start = AllFields.FirstOrDefault(f => f.MergeName.Equals("TableStart:" + name, StringComparison.OrdinalIgnoreCase));
                if (start == null) return;
                FieldStart end = AllFields.SkipWhile(f => f != start).FirstOrDefault(f => f.MergeName.Equals("TableEnd:" + name, StringComparison.OrdinalIgnoreCase));
                if (end == null) return;
                List<Node> block = RegionNodes(start, end);
                if (rows.Count == 0 && !RemoveEmptyRegions) { start.Remove(); end.Remove(); continue; }
                Node after = block[block.Count - 1];
                CompositeNode parent = after.ParentNode;
                for (int i = 0; i < rows.Count; i++)
                {
                    var copies = block.Select(n => n.Clone(true)).ToList();
                    foreach (Node c in copies) { parent.InsertAfter(c, after); after = c; }
                    var fields = Fields(copies).ToList();
                    foreach (FieldStart f in fields.Where(f => f.MergeName.StartsWith("TableStart:", StringComparison.OrdinalIgnoreCase) || f.MergeName.StartsWith("TableEnd:", StringComparison.OrdinalIgnoreCase)))
                        f.Remove();
                    MergeFields(fields.Where(f => f.El.ParentNode != null), RowData(rows[i]), name, i);
                }
                foreach (Node n in block) n.Remove();
            }
        }

        /// <summary>The table rows, or else the paragraphs/tables, from the region start to its end.</summary>
        static List<Node> RegionNodes(FieldStart start, FieldStart end)
        {
            Row rs = Ancestor<Row>(start), re = Ancestor<Row>(end);
            Node a, b;
            if (rs != null && re != null && rs.ParentNode == re.ParentNode) { a = rs; b = re; }
            else
            {
                a = start.ParentNode; b = end.ParentNode;
                while (a != null && b != null && a.ParentNode != b.ParentNode)
                {
                    if (Depth(a) >= Depth(b)) a = a.ParentNode; else b = b.ParentNode;
                }
            }
            var list = new List<Node>();
            for (Node n = a; n != null; n = n.NextSibling) { list.Add(n); if (n == b) break; }
            return list;
        }
        static T Ancestor<T>(Node n) where T : Node
        {
            for (Node p = n.ParentNode; p != null; p = p.ParentNode) if (p is T) return (T)p;
            return null;
        }
        static int Depth(Node n) { int d = 0; for (Node p = n.ParentNode; p != null; p = p.ParentNode) d++; return d; }

        void MergeFields(IEnumerable<FieldStart> fields, Dictionary<string, object> data, string table, int record)
        {
            foreach (FieldStart f in fields.ToList())
            {
                if (f.El.ParentNode == null) continue;
                string docName = f.MergeName;
                bool image = docName.StartsWith("Image:", StringComparison.OrdinalIgnoreCase);
                string name = image ? docName.Substring(6) : docName;
                object value;
                if (!data.TryGetValue(name, out value)) continue;
                if (value is DBNull) value = null;
                if (image) MergeImage(f, value);
                else MergeText(f, value);
            }
        }

        void MergeText(FieldStart f, object value)
        {
            var args = new FieldMergingArgs { Document = _doc, FieldValue = value, Field = new Field(f), Text = value == null ? "" : value.ToString() };
            if (FieldMergingCallback != null) FieldMergingCallback.FieldMerging(args);
            if (f.El.ParentNode == null) return;
            XmlElement run = Xml.New(_doc.Xdoc, "r");
            XmlElement rPr = f.El.GetElementsByTagName("rPr", Xml.W).Cast<XmlElement>().FirstOrDefault();
            if (rPr != null) run.AppendChild(rPr.CloneNode(true));
            Xml.SetRunText(run, (args.Text ?? "").Replace("\r\n", "\v").Replace('\r', '\v'));
            f.El.ParentNode.ReplaceChild(run, f.El);
            _doc.Version++;
        }

        void MergeImage(FieldStart f, object value)
        {
            var args = new ImageFieldMergingArgs { Document = _doc, FieldValue = value, Field = new Field(f) };
            if (FieldMergingCallback != null) FieldMergingCallback.ImageFieldMerging(args);
            if (f.El.ParentNode == null) return;
            byte[] bytes = null;
            if (args.ImageStream != null) { var ms = new MemoryStream(); args.ImageStream.CopyTo(ms); bytes = ms.ToArray(); }
            else if (value is byte[]) bytes = (byte[])value;
            else if (value is string && File.Exists((string)value)) bytes = File.ReadAllBytes((string)value);
            if (bytes == null) { f.Remove(); return; }
            var builder = new DocumentBuilder(_doc);
            builder.MoveToField(args.Field, false);
            builder.InsertImage(bytes);
            f.Remove();
        }

        /// <summary>Removes the merge fields (with their shown text) that are left in the document.</summary>
        public void DeleteFields() { foreach (FieldStart f in AllFields) f.Remove(); }
    }
}
