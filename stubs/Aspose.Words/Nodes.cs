// Stand-in for the paid Aspose.Words library (compiled a second time as the older Aspose.Word, see
// ../Aspose.Word/Aspose.Word.csproj), covering only what this project's callers use. The document is the
// WordprocessingML (.docx) XML itself: every Node wraps one element of it (w:p, w:r, w:tbl, w:tr,
// w:tc ...), so whatever the callers do not touch is kept as it was in the template. NPOI's
// OpenXml4Net package reads and writes the .docx container (see Document.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
#if !OLDWORD
using Aspose.Words.Tables;
using Aspose.Words.Drawing;
using Aspose.Words.Fields;
#endif

#if OLDWORD
namespace Aspose.Word
{
#else
namespace Aspose.Words
{
#endif
    public enum NodeType
    {
        Any, Document, Section, Body, Paragraph, Run, Table, Row, Cell, BookmarkStart, BookmarkEnd,
        FieldStart, Shape, DrawingML, SpecialChar
    }

    public abstract class Node
    {
        internal readonly Document Doc;
        internal XmlElement El;
        internal Node(Document doc, XmlElement el) { Doc = doc ?? (Document)this; El = el; if (el != null) Doc.Map[el] = this; }

        public abstract NodeType NodeType { get; }

        public CompositeNode ParentNode
        {
            get
            {
                if (this is Body) return ((Body)this).Section;
                if (this is Section) return ((Section)this).Owner;
                for (XmlNode p = El.ParentNode; p != null; p = p.ParentNode)
                {
                    var n = Doc.Wrap(p as XmlElement) as CompositeNode;
                    if (n != null) return n;
                    if (!(p is XmlElement) || !Xml.IsTransparent((XmlElement)p)) return null;
                }
                return null;
            }
        }

        public Node NextSibling
        {
            get
            {
                CompositeNode p = ParentNode;
                if (p == null) return null;
                IList<Node> kids = p.Kids();
                int i = kids.IndexOf(this);
                return i >= 0 && i + 1 < kids.Count ? kids[i + 1] : null;
            }
        }

        public virtual void Remove()
        {
            if (El.ParentNode != null) { El.ParentNode.RemoveChild(El); Doc.Version++; }
        }

        /// <summary>The node's text with Word's control characters: \r ends a paragraph, \a a cell or row, \f a page break.</summary>
        public virtual string GetText() { return ""; }

        /// <summary>Plain text: paragraphs end with a line break, control characters removed.</summary>
        public string ToTxt()
        {
            var sb = new StringBuilder();
            foreach (char ch in GetText())
            {
                if (ch == '\r' || ch == '\a') sb.Append("\r\n");
                else if (ch == '\f' || ch == '\v') sb.Append("\r\n");
                else if (ch >= ' ' || ch == '\t') sb.Append(ch);
            }
            string s = sb.ToString();
            while (s.EndsWith("\r\n\r\n")) s = s.Substring(0, s.Length - 2);
            return s;
        }

        public Range Range { get { return new Range(this); } }

        /// <summary>A copy of this node (with its content when isCloneChildren) that belongs to no parent yet.</summary>
        public virtual Node Clone(bool isCloneChildren)
        {
            var copy = (XmlElement)El.CloneNode(isCloneChildren);
            return Doc.Wrap(copy);
        }
    }

    public abstract class CompositeNode : Node
    {
        internal CompositeNode(Document doc, XmlElement el) : base(doc, el) { }

        /// <summary>The element that holds this node's children.</summary>
        internal virtual XmlElement Container { get { return El; } }

        /// <summary>Direct child nodes, in order.</summary>
        internal virtual IList<Node> Kids()
        {
            var list = new List<Node>();
            Collect(Container, list);
            return list;
        }
        void Collect(XmlElement parent, List<Node> list)
        {
            foreach (XmlNode x in parent.ChildNodes)
            {
                var e = x as XmlElement;
                if (e == null) continue;
                if (Xml.IsTransparent(e)) { Collect(e, list); continue; }
                Node n = Doc.Wrap(e);
                if (n != null) list.Add(n);
            }
        }

        public NodeCollection ChildNodes { get { return new NodeCollection(this, NodeType.Any, false); } }
        public Node FirstChild { get { IList<Node> k = Kids(); return k.Count > 0 ? k[0] : null; } }
        public Node LastChild { get { IList<Node> k = Kids(); return k.Count > 0 ? k[k.Count - 1] : null; } }

        public Node AppendChild(Node newChild)
        {
            Adopt(newChild);
            XmlElement c = Container;
            XmlElement tail = TailElement();
            if (tail != null) c.InsertBefore(newChild.El, tail); else c.AppendChild(newChild.El);
            Doc.Version++;
            return newChild;
        }
        internal Node InsertAfter(Node newChild, Node refChild)
        {
            Adopt(newChild);
            refChild.El.ParentNode.InsertAfter(newChild.El, refChild.El);
            Doc.Version++;
            return newChild;
        }
        internal Node InsertBefore(Node newChild, Node refChild)
        {
            if (refChild == null) return AppendChild(newChild);
            Adopt(newChild);
            refChild.El.ParentNode.InsertBefore(newChild.El, refChild.El);
            Doc.Version++;
            return newChild;
        }
        public Node RemoveChild(Node oldChild) { oldChild.Remove(); return oldChild; }

        /// <summary>Element that must stay last in the container (a cell's or paragraph's properties never are).</summary>
        internal virtual XmlElement TailElement() { return null; }

        void Adopt(Node n)
        {
            if (n.Doc != Doc) throw new ArgumentException("The node belongs to another document; import it first.");
            if (n.El.ParentNode != null) n.El.ParentNode.RemoveChild(n.El);
        }

        /// <summary>The index-th node of the type among the children (or all descendants when isDeep).</summary>
        public Node GetChild(NodeType nodeType, int index, bool isDeep)
        {
            IList<Node> list = new NodeCollection(this, nodeType, isDeep).List;
            if (index < 0) index += list.Count;
            return index >= 0 && index < list.Count ? list[index] : null;
        }
        public NodeCollection GetChildNodes(NodeType nodeType, bool isDeep) { return new NodeCollection(this, nodeType, isDeep); }

        /// <summary>Supports the forms the callers use: "//Type" (all nodes of the type in the document) and "Type" (children).</summary>
        public NodeList SelectNodes(string xpath)
        {
            string p = xpath.Trim();
            bool all = p.StartsWith("//"), below = p.StartsWith(".//");
            string name = p.TrimStart('.', '/');
            var type = (NodeType)Enum.Parse(typeof(NodeType), name, true);
            CompositeNode root = all ? (CompositeNode)Doc : this;
            return new NodeList(new NodeCollection(root, type, all || below).List);
        }

        internal IEnumerable<Node> Descendants()
        {
            foreach (Node k in Kids())
            {
                yield return k;
                var c = k as CompositeNode;
                if (c != null) foreach (Node d in c.Descendants()) yield return d;
            }
        }

        public override string GetText()
        {
            var sb = new StringBuilder();
            foreach (Node k in Kids()) sb.Append(k.GetText());
            return sb.ToString();
        }
    }

    /// <summary>A live list of nodes of one type below a node.</summary>
    public class NodeCollection : IEnumerable
    {
        private readonly CompositeNode _root;
        private readonly NodeType _type;
        private readonly bool _deep;
        private List<Node> _cache;
        private int _version = -1;
        internal NodeCollection(CompositeNode root, NodeType type, bool deep) { _root = root; _type = type; _deep = deep; }

        internal List<Node> List
        {
            get
            {
                if (_cache != null && _version == _root.Doc.Version) return _cache;
                IEnumerable<Node> all = _deep ? _root.Descendants() : _root.Kids();
                _cache = all.Where(n => _type == NodeType.Any || n.NodeType == _type).ToList();
                _version = _root.Doc.Version;
                return _cache;
            }
        }
        public int Count { get { return List.Count; } }
        public Node this[int index] { get { return List[index < 0 ? index + List.Count : index]; } }
        public IEnumerator GetEnumerator() { return List.ToList().GetEnumerator(); }
    }

    /// <summary>Nodes found by SelectNodes (a fixed list).</summary>
    public class NodeList
    {
        private readonly List<Node> _list;
        internal NodeList(List<Node> list) { _list = list; }
        public int Count { get { return _list.Count; } }
        public Node this[int index] { get { return _list[index]; } }
    }

    public class Section : CompositeNode
    {
        internal Document Owner;          // set while the section is in the document
        internal XmlElement SectPr { get { return Xml.Child(El, "sectPr"); } }

        internal Section(Document doc, XmlElement el) : base(doc, el) { }
        /// <summary>A new empty section (one empty paragraph, the page set-up of the document's first section).</summary>
        public Section(Document doc) : base(doc, doc.NewSectionElement()) { }

        public override NodeType NodeType { get { return NodeType.Section; } }
        public Body Body { get { return (Body)Doc.Wrap(Xml.Child(El, "body")); } }
        public PageSetup PageSetup { get { return new PageSetup(SectPr); } }

        internal override IList<Node> Kids() { return new List<Node> { Body }; }

        /// <summary>Appends a copy of the other section's content to this section's body.</summary>
        public void AppendContent(Section sourceSection)
        {
            XmlElement body = Body.El;
            foreach (XmlNode n in sourceSection.Body.El.ChildNodes)
                body.AppendChild(Doc.Import(n, sourceSection.Doc));
            Doc.Version++;
        }

        public Section Clone() { return (Section)Clone(true); }
        public override Node Clone(bool isCloneChildren)
        {
            return new Section(Doc, (XmlElement)El.CloneNode(true));
        }

        public override void Remove() { if (Owner != null) Owner.Sections.Remove(this); }
        public override string GetText() { return Body.GetText() + "\f"; }
    }

    public class Body : CompositeNode
    {
        internal Section Section;
        internal Body(Document doc, XmlElement el) : base(doc, el) { }
        public override NodeType NodeType { get { return NodeType.Body; } }

        public Paragraph FirstParagraph { get { return Kids().OfType<Paragraph>().FirstOrDefault(); } }
        public Paragraph LastParagraph { get { return Kids().OfType<Paragraph>().LastOrDefault(); } }
#if OLDWORD
        public Paragraphs Paragraphs { get { return new Paragraphs(this); } }
        public Tables Tables { get { return new Tables(this); } }
#else
        public ParagraphCollection Paragraphs { get { return new ParagraphCollection(this); } }
        public TableCollection Tables { get { return new TableCollection(this); } }
#endif
        /// <summary>Makes sure the body ends with a paragraph.</summary>
        internal void EnsureMinimum() { if (!(LastChild is Paragraph)) AppendChild(new Paragraph(Doc)); }
    }

    public class Paragraph : CompositeNode
    {
        internal Paragraph(Document doc, XmlElement el) : base(doc, el) { }
        internal Paragraph(Document doc) : base(doc, Xml.New(doc.Xdoc, "p")) { }

        public override NodeType NodeType { get { return NodeType.Paragraph; } }
        internal XmlElement PPr { get { return Xml.Ensure(El, "pPr", true); } }
        public ParagraphFormat ParagraphFormat { get { return new ParagraphFormat(this); } }
#if OLDWORD
        /// <summary>Formatting of the paragraph mark.</summary>
        public Font Font { get { return new Font(Xml.Ensure(PPr, "rPr", false)); } }
        public Runs Runs { get { return new Runs(this); } }
#else
        public RunCollection Runs { get { return new RunCollection(this); } }
#endif
        public bool IsInCell { get { return ParentNode is Cell; } }
        public bool IsEndOfCell { get { return ParentNode is Cell && ParentNode.LastChild == this; } }

        public override string GetText() { return base.GetText() + (IsEndOfCell ? "" : "\r"); }
    }

    public class Run : Node
    {
        internal Run(Document doc, XmlElement el) : base(doc, el) { }
        internal Run(Document doc) : this(doc, "") { }
        public Run(Document doc, string text) : base(doc, Xml.New(doc.Xdoc, "r")) { Text = text; }

        public override NodeType NodeType { get { return NodeType.Run; } }
        public Font Font { get { return new Font(Xml.Ensure(El, "rPr", true)); } }
        public Paragraph ParentParagraph { get { return ParentNode as Paragraph; } }

        /// <summary>Text of the run; tabs, line breaks (\v) and page breaks (\f) are kept as characters.</summary>
        public string Text
        {
            get { return Xml.RunText(El); }
            set { Xml.SetRunText(El, value ?? ""); Doc.Version++; }
        }
        public override string GetText() { return Text; }
    }

    internal class BookmarkStart : Node
    {
        internal BookmarkStart(Document doc, XmlElement el) : base(doc, el) { }
        public override NodeType NodeType { get { return NodeType.BookmarkStart; } }
        internal string Name { get { return Xml.Attr(El, "name"); } }
    }

    internal class BookmarkEnd : Node
    {
        internal BookmarkEnd(Document doc, XmlElement el) : base(doc, el) { }
        public override NodeType NodeType { get { return NodeType.BookmarkEnd; } }
    }

    /// <summary>A field (w:fldSimple): its code, e.g. "MERGEFIELD Name", and its shown result.</summary>
    internal class FieldStart : Node
    {
        internal FieldStart(Document doc, XmlElement el) : base(doc, el) { }
        public override NodeType NodeType { get { return NodeType.FieldStart; } }
        internal string Code { get { return Xml.Attr(El, "instr") ?? ""; } }
        /// <summary>The merge field name (after MERGEFIELD), or null for other fields.</summary>
        internal string MergeName
        {
            get
            {
                string c = Code.Trim();
                if (!c.StartsWith("MERGEFIELD", StringComparison.OrdinalIgnoreCase)) return null;
                string rest = c.Substring(10).Trim();
                if (rest.StartsWith("\""))
                {
                    int q = rest.IndexOf('"', 1);
                    return q > 0 ? rest.Substring(1, q - 1) : rest.Trim('"');
                }
                int sp = rest.IndexOf(' ');
                return sp < 0 ? rest : rest.Substring(0, sp);
            }
        }
        public override string GetText()
        {
            var sb = new StringBuilder();
            foreach (XmlElement r in El.GetElementsByTagName("r", Xml.W)) sb.Append(Xml.RunText(r));
            return sb.ToString();
        }
    }

    /// <summary>An inline element the model keeps as it is (a hyperlink, a formula ...).</summary>
    internal class OtherInline : Node
    {
        internal OtherInline(Document doc, XmlElement el) : base(doc, el) { }
        public override NodeType NodeType { get { return NodeType.SpecialChar; } }
        public override string GetText() { return El.InnerText; }
    }

#if OLDWORD
    public class Paragraphs : IEnumerable
#else
    public class ParagraphCollection : IEnumerable
#endif
    {
        private readonly NodeCollection _c;
#if OLDWORD
        internal Paragraphs(CompositeNode parent) { _c = new NodeCollection(parent, NodeType.Paragraph, false); }
#else
        internal ParagraphCollection(CompositeNode parent) { _c = new NodeCollection(parent, NodeType.Paragraph, false); }
#endif
        public int Count { get { return _c.Count; } }
        public Paragraph this[int index] { get { return (Paragraph)_c[index]; } }
        public IEnumerator GetEnumerator() { return _c.GetEnumerator(); }
    }

#if OLDWORD
    public class Runs : IEnumerable
#else
    public class RunCollection : IEnumerable
#endif
    {
        private readonly NodeCollection _c;
#if OLDWORD
        internal Runs(CompositeNode parent) { _c = new NodeCollection(parent, NodeType.Run, false); }
#else
        internal RunCollection(CompositeNode parent) { _c = new NodeCollection(parent, NodeType.Run, false); }
#endif
        public int Count { get { return _c.Count; } }
        public Run this[int index] { get { return (Run)_c[index]; } }
        public IEnumerator GetEnumerator() { return _c.GetEnumerator(); }
    }

#if OLDWORD
    public class Tables
#else
    public class TableCollection
#endif
    {
        private readonly NodeCollection _c;
#if OLDWORD
        internal Tables(CompositeNode parent) { _c = new NodeCollection(parent, NodeType.Table, false); }
#else
        internal TableCollection(CompositeNode parent) { _c = new NodeCollection(parent, NodeType.Table, false); }
#endif
        public int Count { get { return _c.Count; } }
        public Table this[int index] { get { return (Table)_c[index]; } }
    }

    public class SectionCollection
    {
        private readonly Document _doc;
        internal readonly List<Section> List = new List<Section>();
        internal SectionCollection(Document doc) { _doc = doc; }

        internal int Count { get { return List.Count; } }
        public Section this[int index] { get { return List[index]; } }

        public void Add(Section section)
        {
            if (section.Doc != _doc) throw new ArgumentException("The section belongs to another document; import it first.");
            if (section.Owner != null) section.Owner.Sections.Remove(section);
            section.Owner = _doc;
            List.Add(section);
            _doc.Version++;
        }
        internal void Insert(int index, Section section) { Add(section); List.Remove(section); List.Insert(index, section); }
        internal void Remove(Section s) { if (List.Remove(s)) { s.Owner = null; _doc.Version++; } }
        public void RemoveAt(int index) { Remove(List[index]); }
        public void Clear() { foreach (Section s in List.ToList()) Remove(s); }
    }
#if !OLDWORD
}

namespace Aspose.Words.Fields
{
#endif
    /// <summary>The merge field being filled; Remove takes it out of the document.</summary>
    public class Field
    {
        internal readonly FieldStart Start;
        internal Field(FieldStart start) { Start = start; }
        public void Remove() { Start.Remove(); }
    }
}
