// Stand-in for the paid Aspose.Words library, covering only what this project's callers use: a cursor
// (a paragraph and the node it stands before) that writes text, breaks, tables, bookmarks, a table
// of contents field (Word fills it in when the document is opened) and pictures at its place.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
#if !OLDWORD
using Aspose.Words.Tables;
using Aspose.Words.Drawing;
using Aspose.Words.Fields;
#endif

#if OLDWORD
namespace Aspose.Word
#else
namespace Aspose.Words
#endif
{
    public class DocumentBuilder
    {
        private readonly Document _doc;
        private Paragraph _para;
        private Node _before;                                  // insert before this node of _para; null: at its end
        private XmlElement _rPr, _tcPr, _trHolder;
        private readonly Stack<Row[]> _rows = new Stack<Row[]>();   // open tables: {row being built}
        private readonly Stack<Table> _tables = new Stack<Table>();

        public DocumentBuilder(Document doc)
        {
            _doc = doc;
            _rPr = Xml.New(doc.Xdoc, "rPr");
            _tcPr = Xml.New(doc.Xdoc, "tcPr");
            _trHolder = Xml.New(doc.Xdoc, "tr");
            Paragraph p = doc.FirstSection.Body.FirstParagraph;
            MoveTo(p);
            _before = p.Kids().FirstOrDefault(n => !(n is Paragraph));
        }

        public Font Font { get { return new Font(_rPr); } }
        public ParagraphFormat ParagraphFormat { get { return new ParagraphFormat(_para); } }
        public CellFormat CellFormat { get { return new CellFormat(_tcPr); } }
        public RowFormat RowFormat { get { return new RowFormat(_trHolder); } }
        public PageSetup PageSetup { get { return CurrentSection.PageSetup; } }
        Section CurrentSection
        {
            get { for (Node n = _para; n != null; n = n.ParentNode) if (n is Section) return (Section)n; return _doc.LastSection; }
        }

        // ---- text --------------------------------------------------------------------------
        void Insert(Node inline)
        {
            if (_before != null && _before.ParentNode == _para) _para.InsertBefore(inline, _before);
            else _para.AppendChild(inline);
        }

        Run NewRun(string text)
        {
            var r = new Run(_doc);
            if (_rPr.HasChildNodes) r.El.PrependChild(_rPr.CloneNode(true));
            r.Text = text;
            return r;
        }

        /// <summary>Writes text at the cursor with the builder's font; \r and \n start new paragraphs.</summary>
        public void Write(string text)
        {
            string[] parts = (text ?? "").Replace("\r\n", "\r").Split('\r', '\n');
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0) InsertParagraph();
                if (parts[i].Length > 0) Insert(NewRun(parts[i]));
            }
        }
        public void Writeln(string text) { Write(text); InsertParagraph(); }
        public void Writeln() { InsertParagraph(); }

        /// <summary>Splits the paragraph at the cursor; the cursor moves to the start of the new paragraph.</summary>
        Paragraph InsertParagraph()
        {
            Paragraph old = _para;
            var p = new Paragraph(_doc);
            XmlElement pPr = Xml.Child(old.El, "pPr");
            if (pPr != null) p.El.AppendChild(pPr.CloneNode(true));
            if (_before != null && _before.ParentNode == old)
            {
                List<Node> kids = old.Kids().ToList();
                foreach (Node n in kids.Skip(kids.IndexOf(_before))) p.AppendChild(n);
            }
            old.ParentNode.InsertAfter(p, old);
            _para = p;
            return old;
        }

        public void InsertBreak(BreakType breakType)
        {
            if (breakType == BreakType.PageBreak) { Insert(NewRun("\f")); return; }
            // Section breaks: what follows the cursor goes to a new section with this one's page set-up.
            Section cur = CurrentSection;
            InsertParagraph();
            Node block = _para;
            while (block.ParentNode != null && !(block.ParentNode is Body)) block = block.ParentNode;
            var sect = (XmlElement)cur.El.CloneNode(true);
            XmlElement body = Xml.Child(sect, "body");
            while (body.HasChildNodes) body.RemoveChild(body.FirstChild);
            var next = new Section(_doc, sect);
            for (Node n = block; n != null; )
            {
                Node following = n.NextSibling;
                next.Body.AppendChild(n);
                n = following;
            }
            cur.Body.EnsureMinimum();
            _doc.Sections.Insert(_doc.Sections.List.IndexOf(cur) + 1, next);
            next.PageSetup.SectionStart = breakType == BreakType.SectionBreakContinuous ? SectionStart.Continuous : SectionStart.NewPage;
        }

        // ---- moving ------------------------------------------------------------------------
        /// <summary>To a paragraph (its end), or before an inline node; the font becomes the text's at that place.</summary>
        public void MoveTo(Node node)
        {
            if (node is Section) node = ((Section)node).Body;
            while (node is CompositeNode && !(node is Paragraph))
            {
                Node first = ((CompositeNode)node).Kids().FirstOrDefault();
                if (first == null) { var p = new Paragraph(_doc); ((CompositeNode)node).AppendChild(p); first = p; }
                node = first;
            }
            if (node is Paragraph) { _para = (Paragraph)node; _before = null; }
            else { _para = (Paragraph)node.ParentNode; _before = node; }
            TakeFont();
        }

        void TakeFont()
        {
            List<Node> kids = _para.Kids().ToList();
            int at = _before == null ? kids.Count : kids.IndexOf(_before);
            Run run = _before as Run ?? kids.Take(at).OfType<Run>().LastOrDefault();
            XmlElement src = run != null ? Xml.Child(run.El, "rPr") : Xml.Child(Xml.Child(_para.El, "pPr"), "rPr");
            _rPr = src != null ? (XmlElement)src.CloneNode(true) : Xml.New(_doc.Xdoc, "rPr");
        }

        /// <summary>To a character of a cell's first paragraph (0: its start, -1: its end).</summary>
        public void MoveToCell(int tableIndex, int rowIndex, int columnIndex, int characterIndex)
        {
            var table = (Table)CurrentSection.Body.GetChild(NodeType.Table, tableIndex, true);
            var row = (Row)table.GetChild(NodeType.Row, rowIndex, false);
            var cell = (Cell)row.GetChild(NodeType.Cell, columnIndex, false);
            MoveTo(cell.FirstParagraph ?? (Paragraph)cell.AppendChild(new Paragraph(_doc)));
            if (characterIndex >= 0) MoveToCharacter(characterIndex);
        }

        void MoveToCharacter(int index)
        {
            int pos = 0;
            foreach (Node n in _para.Kids().ToList())
            {
                string t = n.GetText();
                if (index <= pos) { _before = n; TakeFont(); return; }
                if (n is Run && index < pos + t.Length)
                {
                    var r = (Run)n;
                    Run tail = (Run)r.Clone(true);
                    tail.Text = t.Substring(index - pos);
                    r.Text = t.Substring(0, index - pos);
                    _para.InsertAfter(tail, r);
                    _before = tail; TakeFont();
                    return;
                }
                pos += t.Length;
            }
            _before = null;
        }

        /// <summary>To just after the start of the bookmark; false when there is no such bookmark.</summary>
        public bool MoveToBookmark(string bookmarkName)
        {
            BookmarkStart mark = _doc.Elements("bookmarkStart").Select(e => _doc.Wrap(e)).OfType<BookmarkStart>()
                .FirstOrDefault(s => string.Equals(s.Name, bookmarkName, StringComparison.OrdinalIgnoreCase));
            if (mark == null) return false;
            if (!(mark.ParentNode is Paragraph)) { MoveTo(mark.NextSibling ?? mark.ParentNode); return true; }
            _para = (Paragraph)mark.ParentNode;
            _before = mark.NextSibling;
            TakeFont();
            return true;
        }

        public void MoveToField(Field field, bool isAfter)
        {
            _para = (Paragraph)field.Start.ParentNode;
            _before = isAfter ? field.Start.NextSibling : field.Start;
            TakeFont();
        }

        // ---- bookmarks and fields ----------------------------------------------------------
        public void StartBookmark(string bookmarkName)
        {
            int id = _doc.Elements("bookmarkStart").Select(e => (int)Xml.Num(Xml.Attr(e, "id"))).DefaultIfEmpty(0).Max() + 1;
            XmlElement s = Xml.New(_doc.Xdoc, "bookmarkStart");
            Xml.SetAttr(s, "id", id.ToString()); Xml.SetAttr(s, "name", bookmarkName);
            Insert(_doc.Wrap(s));
        }
        public void EndBookmark(string bookmarkName)
        {
            BookmarkStart start = _doc.Elements("bookmarkStart").Select(e => (BookmarkStart)_doc.Wrap(e)).LastOrDefault(b => b.Name == bookmarkName);
            if (start == null) throw new InvalidOperationException("No bookmark started with the name " + bookmarkName);
            XmlElement e2 = Xml.New(_doc.Xdoc, "bookmarkEnd");
            Xml.SetAttr(e2, "id", Xml.Attr(start.El, "id"));
            Insert(_doc.Wrap(e2));
        }

        /// <summary>A TOC field with the given switches, marked for Word to fill in when it opens the document.</summary>
        public void InsertTableOfContents(string switches)
        {
            foreach (string kind in new[] { "begin", "instr", "separate", "end" })
            {
                Run r = NewRun("");
                if (kind == "instr")
                {
                    XmlElement t = Xml.New(_doc.Xdoc, "instrText");
                    t.SetAttribute("xml:space", "preserve");
                    t.InnerText = " TOC " + switches + " ";
                    r.El.AppendChild(t);
                }
                else
                {
                    XmlElement f = Xml.New(_doc.Xdoc, "fldChar");
                    Xml.SetAttr(f, "fldCharType", kind);
                    if (kind == "begin") Xml.SetAttr(f, "dirty", "1");
                    r.El.AppendChild(f);
                }
                Insert(r);
            }
            InsertParagraph();
        }

        // ---- tables ------------------------------------------------------------------------
        /// <summary>Starts a table before the paragraph at the cursor (the paragraph is split when the cursor is inside it).</summary>
        public Table StartTable()
        {
            List<Node> kids = _para.Kids().ToList();
            int at = _before == null || _before.ParentNode != _para ? kids.Count : kids.IndexOf(_before);
            if (at > 0) InsertParagraph();
            var t = new Table(_doc);
            _para.ParentNode.InsertBefore(t, _para);
            _tables.Push(t);
            _rows.Push(new Row[1]);
            return t;
        }

        /// <summary>A new cell (with the builder's cell format) in the current row; the cursor moves into it.</summary>
        public Cell InsertCell()
        {
            if (_tables.Count == 0) StartTable();
            Row[] cur = _rows.Peek();
            if (cur[0] == null)
            {
                cur[0] = new Row(_doc);
                _tables.Peek().AppendChild(cur[0]);
                ApplyRowFormat(cur[0]);
            }
            var cell = new Cell(_doc);
            cell.El.AppendChild(_tcPr.CloneNode(true));
            var p = new Paragraph(_doc);
            XmlElement pPr = Xml.Child(_para.El, "pPr");
            if (pPr != null) p.El.AppendChild(pPr.CloneNode(true));
            cell.AppendChild(p);
            cur[0].AppendChild(cell);
            _para = p; _before = null;
            return cell;
        }

        void ApplyRowFormat(Row row)
        {
            Xml.Remove(row.El, "trPr");
            XmlElement trPr = Xml.Child(_trHolder, "trPr");
            if (trPr == null) return;
            var copy = (XmlElement)trPr.CloneNode(true);
            XmlElement auto = Xml.Child(copy, "x-autofit");
            if (auto != null)
            {
                copy.RemoveChild(auto);
                if (Xml.Attr(auto, "val") == "0") row.RowFormat.AllowAutoFit = false;
            }
            row.El.PrependChild(copy);
        }

        public Row EndRow()
        {
            Row[] cur = _rows.Peek();
            Row row = cur[0];
            if (row != null) ApplyRowFormat(row);
            cur[0] = null;
            return row;
        }

        /// <summary>Finishes the table (merged cells, column grid); the cursor goes to the paragraph after it.</summary>
        public Table EndTable()
        {
            Table t = _tables.Pop();
            _rows.Pop();
            JoinMergedCells(t);
            XmlElement grid = Xml.Child(t.El, "tblGrid");
            while (grid.HasChildNodes) grid.RemoveChild(grid.FirstChild);
            Row first = t.FirstRow;
            if (first != null)
                foreach (Cell c in first.Kids().OfType<Cell>())
                {
                    int span = Math.Max(1, (int)Xml.Num(Xml.Attr(Xml.Child(Xml.Child(c.El, "tcPr"), "gridSpan"), "val")));
                    double w = c.CellFormat.Width;
                    for (int i = 0; i < span; i++)
                    {
                        XmlElement col = Xml.New(_doc.Xdoc, "gridCol");
                        Xml.SetAttr(col, "w", Xml.Int((w > 0 ? w : 72) * 20 / span));
                        grid.AppendChild(col);
                    }
                }
            Node next = t.NextSibling;
            if (!(next is Paragraph)) { next = new Paragraph(_doc); t.ParentNode.InsertAfter(next, t); }
            _para = (Paragraph)next;
            _before = _para.FirstChild;
            return t;
        }

        static void JoinMergedCells(Table t)
        {
            foreach (Row r in t.Kids().OfType<Row>())
            {
                Cell keep = null;
                foreach (Cell c in r.Kids().OfType<Cell>().ToList())
                {
                    CellMerge m = c.CellFormat.HorizontalMerge;
                    if (m == CellMerge.Previous && keep != null)
                    {
                        XmlElement pr = Xml.Ensure(keep.El, "tcPr", true);
                        XmlElement span = Xml.Ensure(pr, "gridSpan", false);
                        int own = Math.Max(1, (int)Xml.Num(Xml.Attr(Xml.Child(Xml.Child(c.El, "tcPr"), "gridSpan"), "val")));
                        Xml.SetAttr(span, "val", (Math.Max(1, (int)Xml.Num(Xml.Attr(span, "val"))) + own).ToString());
                        keep.CellFormat.Width = keep.CellFormat.Width + c.CellFormat.Width;
                        c.Remove();
                        continue;
                    }
                    c.CellFormat.HorizontalMerge = CellMerge.None;
                    keep = c;
                }
            }
        }

        // ---- pictures ----------------------------------------------------------------------
        public Shape InsertImage(string fileName) { return InsertImage(File.ReadAllBytes(fileName), -1, -1); }
        /// <summary>Width and height in points.</summary>
        public Shape InsertImage(string fileName, double width, double height) { return InsertImage(File.ReadAllBytes(fileName), width, height); }
        /// <summary>The fourth argument (null in every caller) is not used.</summary>
        public Shape InsertImage(string fileName, double width, double height, object unused) { return InsertImage(fileName, width, height); }
        public Shape InsertImage(System.Drawing.Image image, double width, double height, object unused)
        {
            var ms = new MemoryStream();
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            return InsertImage(ms.ToArray(), width, height);
        }
        internal Shape InsertImage(byte[] imageBytes) { return InsertImage(imageBytes, -1, -1); }

        private Shape InsertImage(byte[] bytes, double width, double height)
        {
            if (width <= 0 || height <= 0)
            {
                try
                {
                    using (var img = System.Drawing.Image.FromStream(new MemoryStream(bytes)))
                    {
                        width = img.Width * 72.0 / (img.HorizontalResolution > 0 ? img.HorizontalResolution : 96);
                        height = img.Height * 72.0 / (img.VerticalResolution > 0 ? img.VerticalResolution : 96);
                    }
                }
                catch (Exception) { width = 72; height = 72; }
            }
            string key = _doc.AddImage(bytes);
            long cx = (long)(width * 12700), cy = (long)(height * 12700);
            int id = new Random().Next(1000, int.MaxValue);
            string xml =
                "<w:r xmlns:w=\"" + Xml.W + "\"><w:drawing><wp:inline distT=\"0\" distB=\"0\" distL=\"0\" distR=\"0\" xmlns:wp=\"" + Xml.WP + "\">" +
                "<wp:extent cx=\"" + cx + "\" cy=\"" + cy + "\"/><wp:effectExtent l=\"0\" t=\"0\" r=\"0\" b=\"0\"/>" +
                "<wp:docPr id=\"" + id + "\" name=\"Picture " + id + "\"/>" +
                "<a:graphic xmlns:a=\"" + Xml.A + "\"><a:graphicData uri=\"" + Xml.PIC + "\"><pic:pic xmlns:pic=\"" + Xml.PIC + "\">" +
                "<pic:nvPicPr><pic:cNvPr id=\"0\" name=\"image\"/><pic:cNvPicPr/></pic:nvPicPr>" +
                "<pic:blipFill><a:blip r:embed=\"" + key + "\" xmlns:r=\"" + Xml.R + "\"/><a:stretch><a:fillRect/></a:stretch></pic:blipFill>" +
                "<pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"" + cx + "\" cy=\"" + cy + "\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></pic:spPr>" +
                "</pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing></w:r>";
            var frag = new XmlDocument();
            frag.LoadXml(xml);
            var run = (XmlElement)_doc.Xdoc.ImportNode(frag.DocumentElement, true);
            if (_rPr.HasChildNodes) run.PrependChild(_rPr.CloneNode(true));
            var shape = new Shape(_doc, run);
            Insert(shape);
            return shape;
        }
    }
}
