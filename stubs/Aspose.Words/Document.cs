// Stand-in for the paid Aspose.Words library, covering only what this project's callers use; the .docx
// container is read and written with NPOI (OpenXml4Net package, XWPF for a new blank document).
// Formats: .docx is read and written. NPOI has no reader or writer for Word 97-2003 .doc: a file
// given as .doc is read when its content is .docx (templates must be saved as .docx), otherwise
// NotSupportedException; saving under a .doc (or any other) name writes .docx content, which Word
// opens. PDF, HTML and JPEG are written plainly: the text only, page by page (see Render.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using NPOI.OpenXml4Net.OPC;
using NPOI.XWPF.UserModel;
#if !OLDWORD
using Aspose.Words.Tables;
using Aspose.Words.Drawing;
using Aspose.Words.Saving;
using Aspose.Words.Reporting;
#else
using Aspose.Word.Reporting;
#endif

#if OLDWORD
namespace Aspose.Word
{
#else
namespace Aspose.Words
{
#endif
    // Docx: the format every other file name gets.
    public enum SaveFormat { Docx, Pdf, Html, Jpeg }
    public enum ImportFormatMode { KeepSourceFormatting }

    /// <summary>
    /// Licence files are not shipped and no key is made: a path to a missing file fails
    /// (FileNotFoundException); an existing file, an empty path or a null stream is taken and the
    /// library works unlicensed, which changes nothing in what it writes.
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

    public static class ConvertUtil
    {
        public static double InchToPoint(double inches) { return inches * 72; }
    }

    /// <summary>The document's styles (the styles part of the .docx is kept as it is).</summary>
    public class StyleCollection
    {
        internal StyleCollection() { }
    }

    public class Document : CompositeNode
    {
        internal readonly Dictionary<XmlElement, Node> Map = new Dictionary<XmlElement, Node>();
        internal readonly Dictionary<string, byte[]> Images = new Dictionary<string, byte[]>();
        internal int Version;
        internal XmlDocument Xdoc;
        private byte[] _package;                    // the .docx this document was read from (or a blank one)
        private SectionCollection _sections;
        private MailMerge _mailMerge;
        private static int _imageSeq;

        /// <summary>A blank document: one section (A4) with one empty paragraph.</summary>
        public Document() : base(null, null)
        {
            var ms = new MemoryStream();
            new XWPFDocument().Write(ms);
            Load(ms.ToArray());
            if (Sections.Count == 0 || Sections[0].Body.FirstParagraph == null)
            {
                Sections.Clear();
                Sections.Add(new Section(this));
            }
        }
        public Document(string fileName) : base(null, null) { Load(File.ReadAllBytes(fileName)); }
        public Document(Stream stream) : base(null, null)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            Load(ms.ToArray());
        }
        private Document(Document src) : base(null, null)
        {
            _package = src._package;
            Xdoc = (XmlDocument)src.Xdoc.CloneNode(true);
            El = Xdoc.DocumentElement;
            Map[El] = this;
            foreach (var kv in src.Images) Images[kv.Key] = kv.Value;
            foreach (Section s in src.Sections.List) Sections.Add((Section)Wrap((XmlElement)Xdoc.ImportNode(s.El, true)));
        }

        public override NodeType NodeType { get { return NodeType.Document; } }
        public SectionCollection Sections { get { return _sections ?? (_sections = new SectionCollection(this)); } }
        public Section FirstSection { get { return Sections.Count > 0 ? Sections[0] : null; } }
        public Section LastSection { get { return Sections.Count > 0 ? Sections[Sections.Count - 1] : null; } }
        public MailMerge MailMerge { get { return _mailMerge ?? (_mailMerge = new MailMerge(this)); } }
        public StyleCollection Styles { get { return new StyleCollection(); } }
        internal override IList<Node> Kids() { return Sections.List.Cast<Node>().ToList(); }
        public override string GetText() { return string.Concat(Sections.List.Select(s => s.GetText())); }

        /// <summary>Pages by explicit breaks only (page breaks and new-page sections); there is no layout engine.</summary>
        public int PageCount { get { return Render.Pages(this).Count; } }

        /// <summary>Marks every field to be recalculated by Word when the document is opened.</summary>
        public void UpdateFields()
        {
            foreach (XmlElement f in Elements("fldSimple")) Xml.SetAttr(f, "dirty", "1");
            foreach (XmlElement f in Elements("fldChar"))
                if (Xml.Attr(f, "fldCharType") == "begin") Xml.SetAttr(f, "dirty", "1");
        }

        /// <summary>Elements of the name in the document's sections.</summary>
        internal IEnumerable<XmlElement> Elements(string localName)
        {
            foreach (Section sec in Sections.List.ToList())
                foreach (XmlElement e in sec.El.GetElementsByTagName(localName, Xml.W).Cast<XmlElement>().ToList()) yield return e;
        }

        public Document Clone() { return new Document(this); }
        public override Node Clone(bool isCloneChildren) { return Clone(); }

        /// <summary>Appends copies of the other document's sections.</summary>
        public void AppendDocument(Document srcDoc, ImportFormatMode importFormatMode)
        {
            foreach (Section s in srcDoc.Sections.List.ToList()) Sections.Add((Section)Wrap((XmlElement)Import(s.El, srcDoc)));
        }

        // ---- nodes -------------------------------------------------------------------------
        internal Node Wrap(XmlElement e)
        {
            if (e == null) return null;
            Node n;
            if (Map.TryGetValue(e, out n)) return n;
            if (e.NamespaceURI == Xml.X && e.LocalName == "sect") return new Section(this, e);
            if (e.NamespaceURI != Xml.W)
                return e.LocalName == "oMath" || e.LocalName == "oMathPara" ? new OtherInline(this, e) : null;
            switch (e.LocalName)
            {
                case "p": return new Paragraph(this, e);
                case "r":
                    if (e.GetElementsByTagName("drawing", Xml.W).Count > 0) return new DrawingML(this, e);
                    if (e.GetElementsByTagName("pict", Xml.W).Count > 0 || e.GetElementsByTagName("object", Xml.W).Count > 0) return new Shape(this, e);
                    return new Run(this, e);
                case "tbl": return new Table(this, e);
                case "tr": return new Row(this, e);
                case "tc": return new Cell(this, e);
                case "fldSimple": return new FieldStart(this, e);
                case "bookmarkStart": return new BookmarkStart(this, e);
                case "bookmarkEnd": return new BookmarkEnd(this, e);
                case "hyperlink": return new OtherInline(this, e);
                case "body":
                    var b = new Body(this, e);
                    b.Section = Wrap(e.ParentNode as XmlElement) as Section;
                    return b;
                default: return null;
            }
        }

        /// <summary>Copies XML from another document into this one, with its pictures.</summary>
        internal XmlNode Import(XmlNode n, Document src)
        {
            XmlNode copy = Xdoc.ImportNode(n, true);
            if (src == this || !(copy is XmlElement)) return copy;
            var e = (XmlElement)copy;
            foreach (XmlAttribute a in AllAttributes(e))
            {
                byte[] img;
                if (a.NamespaceURI == Xml.R && src.Images.TryGetValue(a.Value, out img)) Images[a.Value] = img;
            }
            // References to the other package's parts (headers, links, objects) cannot come along.
            foreach (XmlElement r in e.SelectNodes(".//*[local-name()='headerReference' or local-name()='footerReference']").Cast<XmlElement>().ToList())
                r.ParentNode.RemoveChild(r);
            foreach (XmlElement h in e.GetElementsByTagName("hyperlink", Xml.W).Cast<XmlElement>().ToList())
                if (h.GetAttributeNode("id", Xml.R) != null) h.RemoveAttribute("id", Xml.R);
            return copy;
        }

        static IEnumerable<XmlAttribute> AllAttributes(XmlElement e)
        {
            foreach (XmlAttribute a in e.Attributes) yield return a;
            foreach (XmlElement d in e.GetElementsByTagName("*"))
                foreach (XmlAttribute a in d.Attributes) yield return a;
        }

        internal byte[] ImageOf(XmlElement run)
        {
            foreach (XmlAttribute a in AllAttributes(run))
            {
                byte[] b;
                if (a.NamespaceURI == Xml.R && Images.TryGetValue(a.Value, out b)) return b;
            }
            return null;
        }

        /// <summary>Stores picture bytes and returns the key the XML refers to them by until saved.</summary>
        internal string AddImage(byte[] bytes)
        {
            string key = "saimg" + System.Threading.Interlocked.Increment(ref _imageSeq);
            Images[key] = bytes;
            return key;
        }

        internal XmlElement NewSectionElement()
        {
            XmlElement sect = Xdoc.CreateElement("x", "sect", Xml.X);
            XmlElement body = Xml.New(Xdoc, "body");
            sect.AppendChild(body);
            body.AppendChild(Xml.New(Xdoc, "p"));
            Section first = Sections.Count > 0 ? Sections[0] : null;
            sect.AppendChild(first != null ? first.SectPr.CloneNode(true) : DefaultSectPr());
            return sect;
        }

        XmlElement DefaultSectPr()
        {
            XmlElement s = Xml.New(Xdoc, "sectPr");
            XmlElement sz = Xml.Ensure(s, "pgSz", false); Xml.SetAttr(sz, "w", "11906"); Xml.SetAttr(sz, "h", "16838");
            XmlElement m = Xml.Ensure(s, "pgMar", false);
            foreach (var kv in new[] { "top=1440", "right=1800", "bottom=1440", "left=1800", "header=851", "footer=992", "gutter=0" })
                Xml.SetAttr(m, kv.Split('=')[0], kv.Split('=')[1]);
            return s;
        }

        // ---- reading -----------------------------------------------------------------------
        const string OfficeDocRel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
        const string ImageRel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";

        private void Load(byte[] bytes)
        {
            if (bytes.Length < 4 || bytes[0] != 'P' || bytes[1] != 'K')
                throw new NotSupportedException("Only .docx content can be read: NPOI has no reader for Word 97-2003 .doc files. Save the template as .docx (the file name may stay .doc).");
            _package = bytes;
            OPCPackage pkg = OPCPackage.Open(new MemoryStream(bytes));
            try
            {
                PackagePart main = pkg.GetPartsByRelationshipType(OfficeDocRel)[0];
                Xdoc = new XmlDocument { PreserveWhitespace = true };
                using (Stream s = main.GetInputStream()) Xdoc.Load(s);
                El = Xdoc.DocumentElement;
                Map[El] = this;
                // Pictures: keep their bytes under a key of their own, so they can move between documents.
                foreach (XmlAttribute a in AllAttributes(Xdoc.DocumentElement).ToList())
                {
                    if (a.NamespaceURI != Xml.R || (a.LocalName != "embed" && a.LocalName != "id")) continue;
                    string p = a.OwnerElement.LocalName;
                    if (p != "blip" && p != "imagedata") continue;
                    PackageRelationship rel = main.GetRelationship(a.Value);
                    if (rel == null || rel.RelationshipType != ImageRel) continue;
                    PackagePart part = main.GetRelatedPart(rel);
                    var ms = new MemoryStream();
                    using (Stream s = part.GetInputStream()) s.CopyTo(ms);
                    a.Value = AddImage(ms.ToArray());
                }
            }
            finally { pkg.Revert(); }
            Normalize();
        }

        /// <summary>Brings the body into the shape the model works on: sections, simple fields, one picture per run.</summary>
        private void Normalize()
        {
            XmlElement body = Xml.Child(Xdoc.DocumentElement, "body");
            foreach (string name in new[] { "proofErr", "lastRenderedPageBreak", "del", "permStart", "permEnd" })
                foreach (XmlElement e in body.GetElementsByTagName(name, Xml.W).Cast<XmlElement>().ToList())
                    e.ParentNode.RemoveChild(e);
            foreach (XmlElement p in body.GetElementsByTagName("p", Xml.W).Cast<XmlElement>().ToList())
            {
                SimplifyFields(p);
                SplitPictureRuns(p);
            }
            // Sections: a w:sectPr inside a paragraph ends a section; the last one is the body's own.
            XmlElement sect = null;
            foreach (XmlNode n in body.ChildNodes.Cast<XmlNode>().ToList())
            {
                if (sect == null) { sect = NewEmptySect(); }
                var e = n as XmlElement;
                if (e != null && e.LocalName == "sectPr") { sect.AppendChild(e); AddSect(sect); sect = null; continue; }
                Xml.Child(sect, "body").AppendChild(n);
                XmlElement pSect = e != null && e.LocalName == "p" ? Xml.Child(Xml.Child(e, "pPr"), "sectPr") : null;
                if (pSect != null) { pSect.ParentNode.RemoveChild(pSect); sect.AppendChild(pSect); AddSect(sect); sect = null; }
            }
            if (sect != null && (Xml.Child(sect, "body").ChildNodes.OfType<XmlElement>().Any() || Sections.Count == 0)) { sect.AppendChild(DefaultSectPr()); AddSect(sect); }
        }

        XmlElement NewEmptySect()
        {
            XmlElement sect = Xdoc.CreateElement("x", "sect", Xml.X);
            sect.AppendChild(Xml.New(Xdoc, "body"));
            return sect;
        }
        void AddSect(XmlElement sect)
        {
            XmlElement b = Xml.Child(sect, "body");
            if (!b.ChildNodes.Cast<XmlNode>().Any(x => x.LocalName == "p" || x.LocalName == "tbl")) b.AppendChild(Xml.New(Xdoc, "p"));
            Sections.Add((Section)Wrap(sect));
        }

        /// <summary>Field codes spread over runs (begin / instrText / separate / result / end) become one w:fldSimple.</summary>
        static void SimplifyFields(XmlElement p)
        {
            while (true)
            {
                List<XmlElement> runs = p.ChildNodes.OfType<XmlElement>().Where(x => x.LocalName == "r").ToList();
                int begin = runs.FindIndex(r => FldChar(r) == "begin");
                if (begin < 0) return;
                var instr = new System.Text.StringBuilder();
                int sep = -1, end = -1;
                for (int i = begin + 1; i < runs.Count; i++)
                {
                    string fc = FldChar(runs[i]);
                    if (fc == "begin") return;                     // nested fields stay as they are
                    if (fc == "separate") sep = i;
                    else if (fc == "end") { end = i; break; }
                    else if (sep < 0) foreach (XmlNode t in runs[i].GetElementsByTagName("instrText", Xml.W)) instr.Append(t.InnerText);
                }
                if (end < 0) return;
                XmlElement fld = Xml.New(p.OwnerDocument, "fldSimple");
                Xml.SetAttr(fld, "instr", " " + instr.ToString().Trim() + " ");
                if (sep >= 0)
                    for (int i = sep + 1; i < end; i++) if (runs[i].ParentNode == p) fld.AppendChild(runs[i]);
                if (!fld.HasChildNodes)
                {
                    XmlElement r = Xml.New(p.OwnerDocument, "r");
                    XmlElement rPr = Xml.Child(runs[begin], "rPr");
                    if (rPr != null) r.AppendChild(rPr.CloneNode(true));
                    fld.AppendChild(r);
                }
                p.InsertBefore(fld, runs[begin]);
                // Remove the field's code runs (those between begin and end that were not moved into the result).
                XmlNode cur = fld.NextSibling;
                while (cur != null)
                {
                    XmlNode next = cur.NextSibling;
                    bool last = cur == runs[end];
                    if (cur is XmlElement && cur.LocalName == "r") p.RemoveChild(cur);
                    if (last) break;
                    cur = next;
                }
            }
        }
        static string FldChar(XmlElement r)
        {
            XmlElement f = Xml.Child(r, "fldChar");
            return f == null ? null : Xml.Attr(f, "fldCharType");
        }

        /// <summary>A run holding a picture holds nothing else, so the picture is a node of its own.</summary>
        static void SplitPictureRuns(XmlElement p)
        {
            foreach (XmlElement r in p.GetElementsByTagName("r", Xml.W).Cast<XmlElement>().ToList())
            {
                List<XmlElement> items = r.ChildNodes.OfType<XmlElement>().Where(x => x.LocalName != "rPr").ToList();
                if (items.Count < 2 || !items.Any(x => x.LocalName == "drawing" || x.LocalName == "pict" || x.LocalName == "object")) continue;
                XmlElement rPr = Xml.Child(r, "rPr");
                XmlNode after = r;
                XmlElement cur = null;
                foreach (XmlElement it in items)
                {
                    bool pic = it.LocalName == "drawing" || it.LocalName == "pict" || it.LocalName == "object";
                    if (cur == null || pic || cur.GetAttribute("pic") == "1")
                    {
                        cur = Xml.New(p.OwnerDocument, "r");
                        if (rPr != null) cur.AppendChild(rPr.CloneNode(true));
                        r.ParentNode.InsertAfter(cur, after);
                        after = cur;
                        if (pic) cur.SetAttribute("pic", "1");
                    }
                    cur.AppendChild(it);
                }
                foreach (XmlElement n in p.GetElementsByTagName("r", Xml.W)) n.RemoveAttribute("pic");
                r.ParentNode.RemoveChild(r);
            }
        }

        // ---- writing -----------------------------------------------------------------------
        /// <summary>Saves by the file name: .pdf, .htm(l) and .jpg as such, anything else as .docx content.</summary>
        public void Save(string fileName)
        {
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            SaveFormat f = ext == ".pdf" ? SaveFormat.Pdf : ext == ".html" || ext == ".htm" ? SaveFormat.Html
                : ext == ".jpg" || ext == ".jpeg" ? SaveFormat.Jpeg : SaveFormat.Docx;
            Save(fileName, f);
        }
        public void Save(string fileName, SaveFormat saveFormat)
        {
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write)) Write(fs, saveFormat, 0);
        }
        public void Save(string fileName, SaveOptions saveOptions)
        {
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                Write(fs, saveOptions.SaveFormat, (saveOptions as ImageSaveOptions)?.PageIndex ?? 0);
        }

        private void Write(Stream stream, SaveFormat format, int pageIndex)
        {
            switch (format)
            {
                case SaveFormat.Pdf: Bytes(stream, AsposeStandIn.PlainPdf.Build(Render.Pages(this))); return;
                case SaveFormat.Html: Bytes(stream, System.Text.Encoding.UTF8.GetBytes(Render.Html(this))); return;
                case SaveFormat.Jpeg: Render.Jpeg(this, pageIndex, stream); return;
                default: Bytes(stream, Docx()); return;
            }
        }
        static void Bytes(Stream s, byte[] b) { s.Write(b, 0, b.Length); }

        /// <summary>The document as .docx: the package it was read from, with the body written anew.</summary>
        private byte[] Docx()
        {
            var outDoc = (XmlDocument)Xdoc.CloneNode(true);
            XmlElement body = Xml.Child(outDoc.DocumentElement, "body");
            if (body == null) { body = outDoc.CreateElement("w", "body", Xml.W); outDoc.DocumentElement.AppendChild(body); }
            while (body.HasChildNodes) body.RemoveChild(body.FirstChild);
            for (int i = 0; i < Sections.Count; i++)
            {
                Section s = Sections[i];
                XmlElement lastP = null;
                foreach (XmlNode n in s.Body.El.ChildNodes)
                {
                    XmlNode c = outDoc.ImportNode(n, true);
                    body.AppendChild(c);
                    if (c is XmlElement) lastP = c.LocalName == "p" ? (XmlElement)c : null;
                }
                XmlNode sectPr = outDoc.ImportNode(s.SectPr ?? DefaultSectPr(), true);
                if (i == Sections.Count - 1) { body.AppendChild(sectPr); break; }
                if (lastP == null) { lastP = outDoc.CreateElement("w", "p", Xml.W); body.AppendChild(lastP); }
                Xml.Ensure(lastP, "pPr", true).AppendChild(sectPr);
            }
            // Every cell needs a paragraph, and a cell's last element must be one.
            foreach (XmlElement tc in body.GetElementsByTagName("tc", Xml.W).Cast<XmlElement>().ToList())
                if (!(tc.LastChild is XmlElement) || tc.LastChild.LocalName != "p") tc.AppendChild(outDoc.CreateElement("w", "p", Xml.W));

            OPCPackage pkg = OPCPackage.Open(new MemoryStream(_package));
            PackagePart main = pkg.GetPartsByRelationshipType(OfficeDocRel)[0];
            var written = new Dictionary<string, string>();
            int n0 = 0;
            foreach (XmlAttribute a in AllAttributes(outDoc.DocumentElement).ToList())
            {
                byte[] img;
                if (a.NamespaceURI != Xml.R || !Images.TryGetValue(a.Value, out img)) continue;
                string rid;
                if (!written.TryGetValue(a.Value, out rid))
                {
                    string ext = img.Length > 3 && img[0] == 0x89 && img[1] == 'P' ? "png" : img.Length > 2 && img[0] == 'B' && img[1] == 'M' ? "bmp" : img.Length > 3 && img[0] == 'G' && img[1] == 'I' ? "gif" : "jpeg";
                    PackagePartName name;
                    do name = PackagingUriHelper.CreatePartName("/word/media/sa" + (++n0) + "." + ext); while (pkg.ContainPart(name));
                    PackagePart part = pkg.CreatePart(name, "image/" + ext);
                    using (Stream os = part.GetOutputStream()) os.Write(img, 0, img.Length);
                    rid = main.AddRelationship(name, TargetMode.Internal, ImageRel).Id;
                    written[a.Value] = rid;
                }
                a.Value = rid;
            }
            using (Stream os = main.GetOutputStream()) outDoc.Save(os);
            var ms = new MemoryStream();
            pkg.Save(ms);
            pkg.Revert();
            return ms.ToArray();
        }
    }

    /// <summary>Copies nodes from one document into another (NodeImporter.ImportNode).</summary>
    public class NodeImporter
    {
        private readonly Document _src, _dst;
        public NodeImporter(Document srcDoc, Document dstDoc, ImportFormatMode importFormatMode) { _src = srcDoc; _dst = dstDoc; }
        public Node ImportNode(Node srcNode, bool isImportChildren)
        {
            XmlNode copy = isImportChildren ? _dst.Import(srcNode.El, _src) : _dst.Xdoc.ImportNode(srcNode.El, false);
            return _dst.Wrap((XmlElement)copy);
        }
    }

    /// <summary>Text of a node, with Replace and the bookmarks inside it.</summary>
    public class Range
    {
        private readonly Node _node;
        internal Range(Node node) { _node = node; }

        public string Text { get { return _node.GetText(); } }
        public BookmarkCollection Bookmarks { get { return new BookmarkCollection(_node); } }

        /// <summary>Replaces text in each paragraph (also where it spans several runs); returns how many were replaced.</summary>
        public int Replace(string oldValue, string newValue, bool isMatchCase, bool isMatchWholeWord)
        {
            if (string.IsNullOrEmpty(oldValue)) return 0;
            var paras = new List<Paragraph>();
            if (_node is Paragraph) paras.Add((Paragraph)_node);
            var comp = _node as CompositeNode;
            if (comp != null) paras.AddRange(comp.Descendants().OfType<Paragraph>());
            int count = 0;
            var cmp = isMatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            foreach (Paragraph p in paras)
            {
                List<Run> runs = p.Kids().OfType<Run>().ToList();
                string all = string.Concat(runs.Select(r => r.Text));
                var hits = new List<int>();
                for (int i = all.IndexOf(oldValue, cmp); i >= 0; i = all.IndexOf(oldValue, i + oldValue.Length, cmp))
                {
                    if (isMatchWholeWord && (i > 0 && char.IsLetterOrDigit(all[i - 1]) || i + oldValue.Length < all.Length && char.IsLetterOrDigit(all[i + oldValue.Length]))) continue;
                    hits.Add(i);
                }
                for (int h = hits.Count - 1; h >= 0; h--)
                {
                    int start = hits[h], end = start + oldValue.Length, pos = 0;
                    bool first = true;
                    foreach (Run r in runs)
                    {
                        string t = r.Text;
                        int rs = pos, re = pos + t.Length;
                        pos = re;
                        if (re <= start || rs >= end) { if (rs >= end) break; continue; }
                        int a = Math.Max(start, rs) - rs, b = Math.Min(end, re) - rs;
                        r.Text = t.Substring(0, a) + (first ? newValue : "") + t.Substring(b);
                        first = false;
                    }
                    count++;
                }
            }
            return count;
        }
    }

    public class Bookmark
    {
        private readonly BookmarkStart _start;
        internal Bookmark(BookmarkStart start) { _start = start; }
        internal string Name { get { return _start.Name; } }
        internal BookmarkEnd End
        {
            get
            {
                string id = Xml.Attr(_start.El, "id");
                foreach (XmlElement e in _start.Doc.Elements("bookmarkEnd"))
                    if (Xml.Attr(e, "id") == id) return (BookmarkEnd)_start.Doc.Wrap(e);
                return null;
            }
        }
        /// <summary>Removes the bookmark; the text it marked stays.</summary>
        public void Remove()
        {
            BookmarkEnd end = End;
            if (end != null) end.Remove();
            _start.Remove();
        }
    }

    public class BookmarkCollection
    {
        private readonly Node _node;
        internal BookmarkCollection(Node node) { _node = node; }
        IEnumerable<BookmarkStart> All
        {
            get
            {
                var c = _node as CompositeNode;
                return c == null ? Enumerable.Empty<BookmarkStart>() : c.Descendants().OfType<BookmarkStart>();
            }
        }
        internal Bookmark this[string name]
        {
            get
            {
                BookmarkStart s = All.FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase));
                return s == null ? null : new Bookmark(s);
            }
        }
        public Bookmark this[int index] { get { return new Bookmark(All.ElementAt(index)); } }
    }
#if !OLDWORD
}

namespace Aspose.Words.Saving
{
#endif
    public class SaveOptions
    {
        internal SaveFormat SaveFormat { get; set; }
    }

    /// <summary>Saving one page as a picture: PageIndex picks the page.</summary>
    public class ImageSaveOptions : SaveOptions
    {
        public ImageSaveOptions(SaveFormat saveFormat) { SaveFormat = saveFormat; }
        public int PageIndex { get; set; }
    }
}
