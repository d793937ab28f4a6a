// Stand-in for the paid Aspose.Words library, covering only what this project's callers use: tables
// (w:tbl / w:tr / w:tc of the document XML) and pictures (w:drawing and VML w:pict runs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
#if !OLDWORD
using Aspose.Words.Tables;
using Aspose.Words.Drawing;
#endif

#if OLDWORD
namespace Aspose.Word
{
#else
namespace Aspose.Words.Tables
{
#endif
    public enum AutoFitBehavior { FixedColumnWidths }

    public class Table : CompositeNode
    {
        internal Table(Document doc, XmlElement el) : base(doc, el) { }
        internal Table(Document doc) : base(doc, Xml.NewTable(doc.Xdoc)) { }

        public override NodeType NodeType { get { return NodeType.Table; } }
#if OLDWORD
        public Rows Rows { get { return new Rows(this); } }
#else
        public RowCollection Rows { get { return new RowCollection(this); } }
#endif
        public Row FirstRow { get { return Kids().OfType<Row>().FirstOrDefault(); } }
        public Row LastRow { get { return Kids().OfType<Row>().LastOrDefault(); } }

        /// <summary>FixedColumnWidths: the column widths stay as set, whatever the content.</summary>
        public void AutoFit(AutoFitBehavior behavior)
        {
            Xml.SetAttr(Xml.Ensure(Xml.Ensure(El, "tblPr", true), "tblLayout", false), "type", "fixed");
        }
    }

    public class Row : CompositeNode
    {
        internal Row(Document doc, XmlElement el) : base(doc, el) { }
        internal Row(Document doc) : base(doc, Xml.New(doc.Xdoc, "tr")) { }

        public override NodeType NodeType { get { return NodeType.Row; } }
#if OLDWORD
        public Cells Cells { get { return new Cells(this); } }
#else
        public CellCollection Cells { get { return new CellCollection(this); } }
#endif
        public Cell FirstCell { get { return Kids().OfType<Cell>().FirstOrDefault(); } }
        public Cell LastCell { get { return Kids().OfType<Cell>().LastOrDefault(); } }
        public RowFormat RowFormat { get { return new RowFormat(El); } }
        public override string GetText() { return base.GetText() + "\a"; }
    }

    public class Cell : CompositeNode
    {
        internal Cell(Document doc, XmlElement el) : base(doc, el) { }
        public Cell(Document doc) : base(doc, Xml.New(doc.Xdoc, "tc")) { }

        public override NodeType NodeType { get { return NodeType.Cell; } }
        public CellFormat CellFormat { get { return new CellFormat(Xml.Ensure(El, "tcPr", true)); } }
#if OLDWORD
        public Paragraphs Paragraphs { get { return new Paragraphs(this); } }
#else
        public ParagraphCollection Paragraphs { get { return new ParagraphCollection(this); } }
#endif
        public Paragraph FirstParagraph { get { return Kids().OfType<Paragraph>().FirstOrDefault(); } }
        public Row ParentRow { get { return ParentNode as Row; } }
        public override string GetText() { return base.GetText() + "\a"; }
    }

#if OLDWORD
    public class Rows
#else
    public class RowCollection
#endif
    {
        private readonly NodeCollection _c;
#if OLDWORD
        internal Rows(CompositeNode parent) { _c = new NodeCollection(parent, NodeType.Row, false); }
#else
        internal RowCollection(CompositeNode parent) { _c = new NodeCollection(parent, NodeType.Row, false); }
#endif
        public int Count { get { return _c.Count; } }
        public Row this[int index] { get { return (Row)_c[index]; } }
        public void RemoveAt(int index) { this[index].Remove(); }
    }

#if OLDWORD
    public class Cells
#else
    public class CellCollection
#endif
    {
        private readonly NodeCollection _c;
#if OLDWORD
        internal Cells(CompositeNode parent) { _c = new NodeCollection(parent, NodeType.Cell, false); }
#else
        internal CellCollection(CompositeNode parent) { _c = new NodeCollection(parent, NodeType.Cell, false); }
#endif
        public int Count { get { return _c.Count; } }
        public Cell this[int index] { get { return (Cell)_c[index]; } }
    }
#if !OLDWORD
}

namespace Aspose.Words.Drawing
{
#endif
    public enum WrapType { Inline, Through }

    /// <summary>A picture held in a run (w:pict in documents from older Word versions, or one this library inserts).</summary>
    public class Shape : Node
    {
        internal Shape(Document doc, XmlElement el) : base(doc, el) { }
        public override NodeType NodeType { get { return NodeType.Shape; } }
        public ImageData ImageData { get { return new ImageData(this); } }

        /// <summary>Through makes the picture float at its place with the text flowing around and through it.</summary>
        public WrapType WrapType
        {
            set { Xml.SetWrap(this, value); Doc.Version++; }
        }
    }

    /// <summary>A DrawingML picture (w:drawing) from a document made by newer Word versions.</summary>
    public class DrawingML : Node
    {
        internal DrawingML(Document doc, XmlElement el) : base(doc, el) { }
        public override NodeType NodeType { get { return NodeType.DrawingML; } }
        public ImageData ImageData { get { return new ImageData(this); } }
    }

    public class ImageData
    {
        private readonly Node _owner;
        internal ImageData(Node owner) { _owner = owner; }

        /// <summary>Writes the picture's bytes as they are stored in the document.</summary>
        public void Save(string fileName)
        {
            byte[] b = _owner.Doc.ImageOf(_owner.El);
            if (b == null) throw new InvalidOperationException("The shape holds no picture.");
            File.WriteAllBytes(fileName, b);
        }
    }
}
