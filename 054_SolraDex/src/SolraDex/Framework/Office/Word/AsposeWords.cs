/*
 * Opens one Word template with the Aspose.Words library and wraps it for mail merge, section
 * edits, saving, and read-only lookups of tables, cells, paragraphs and fonts. The constructor
 * applies the licence, loads the file and registers a MergeImageFieldHandler as the merge
 * callback. During every merge that handler reads the shared AsposeWordsConfig to place images and
 * raises the wrapper's FieldMerging event, so Config and event subscribers must be set up before
 * any Execute call. Static helpers join, split and convert files without an instance, and each
 * applies the licence itself from the fixed bin path.
 */
using Aspose.Words;
using Aspose.Words.Reporting;
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using Aspose.Words.Saving;
using Aspose.Words.Drawing;
using SolraDex.Framework.IO;

namespace SolraDex.Framework.Office.Word
{
    /// <summary>
    /// Each instance owns one loaded document plus a builder, the style collection and the first
    /// section's page setup, all captured once in the constructor and shared by every member.
    /// </summary>
    public class AsposeWords
    {
        /// <summary>
        /// Shared by every instance and stays null until SetLicense or the first constructor call;
        /// the static helpers never read it.
        /// </summary>
        private static string _licensePath = null;
        /// <summary>
        /// Only records the path; the licence is applied later, when a constructor runs.
        /// </summary>
        public static void SetLicense(string licensePath)
        {
            AsposeWords._licensePath = licensePath;
        }
        /// <summary>
        /// 构造，只根据文档名称
        /// </summary>
        /// <param name="documentNames">文件名称</param>
        public AsposeWords(string documentNames)
        {
            // File.Exists is false for a null or missing path, so an unset or bad path is replaced
            // by the default under the application base directory. Because the field is static,
            // later instances also use that replacement.
            if (!File.Exists(_licensePath))
            {
                _licensePath = AppDomain.CurrentDomain.BaseDirectory + "bin\\Aspose.Total.Product.Family.lic";
            }
            AsposeWords.SetLicense(_licensePath);
            // The licence is applied before the document is loaded, so the document is opened
            // while the library is licensed.
            Aspose.Words.License lic = new Aspose.Words.License();
            lic.SetLicense(_licensePath);
            // A new config holds null paths and zero image sizes; callers must fill Config before
            // merging image fields, because the callback reads it on every image field.
            this._config = new AsposeWordsConfig();
            this._document = new Aspose.Words.Document(documentNames);
            this._documentBuilder = new DocumentBuilder(_document);
            // The handler keeps a reference back to this wrapper, which lets it read Config and
            // raise FieldMerging while MailMerge runs.
            this._document.MailMerge.FieldMergingCallback = new MergeImageFieldHandler(this);    //完成图像合并到邮件合并字段绑定
            this._styles = _document.Styles;
            // Only the first section's page setup is kept; sections added later by AddSection have
            // their own settings, which this property does not reach.
            this._pageSetup = _document.Sections[0].PageSetup;
        }
        private AsposeWordsConfig _config = null;
        public AsposeWordsConfig Config
        {
            get { return _config; }
        }
        /// <summary>
        /// 当前打开的文档
        /// </summary>
        private Document _document = null;
        /// <summary>
        /// 文档
        /// </summary>
        public Document Document
        {
            get { return _document; }
        }
        /// <summary>
        /// 文档生成器
        /// </summary>
        private DocumentBuilder _documentBuilder = null;

        /// <summary>
        /// 文档生成器
        /// </summary>
        public DocumentBuilder DocumentBuilder
        {
            get { return _documentBuilder; }
        }
        /// <summary>
        /// 文档样式
        /// </summary>
        private StyleCollection _styles = null;
        /// <summary>
        /// 文档样式
        /// </summary>
        public StyleCollection Styles
        {
            get { return _styles; }
        }
        /// <summary>
        /// 文档节中的页面设置对象
        /// </summary>
        private PageSetup _pageSetup = null;
        /// <summary>
        /// 页面设置对象
        /// </summary>
        public PageSetup PageSetup
        {
            get { return _pageSetup; }
        }
        #region 数据绑定，邮件合并
        /// <summary>
        /// 执行字段绑定
        /// </summary>
        /// <param name="fieldNames">字段名称</param>
        /// <param name="values">字段对应的值</param>
        public void Execute(string[] fieldNames, object[] values)
        {
            // Names and values are paired by position, and one record fills the merge fields
            // outside regions.
            _document.MailMerge.Execute(fieldNames, values);
        }

        /// <summary>
        /// 执行字段邮件合并
        /// </summary>
        public void Execute(DataRow dataRow)
        {
            // Uses the row's column names as field names and merges that single record into fields
            // outside regions.
            _document.MailMerge.Execute(dataRow);
        }

        /// <summary>
        /// 执行字段邮件合并          
        /// </summary>
        public void Execute(DataView dataView)
        {
            // Each row in the view produces one copy of the whole document content, for fields
            // outside regions.
            _document.MailMerge.Execute(dataView);
        }

        /// <summary>
        /// 执行字段邮件合并          
        /// </summary>
        public void Execute(DataTable dataTable)
        {
            _document.MailMerge.Execute(dataTable);
        }
        /// <summary>
        /// 执行字段邮件合并
        /// </summary>
        public void Execute(IDataReader dataReader)
        {
            _document.MailMerge.Execute(dataReader);
        }
        /// <summary>
        /// 执行Region邮件合并
        /// </summary>
        public void ExecuteWithRegion(DataView dataView)
        {
            // Fills the mail-merge region whose name matches the view's table name, repeating the
            // region once per row.
            _document.MailMerge.ExecuteWithRegions(dataView);
        }
        /// <summary>
        /// 执行Region邮件合并
        /// </summary>
        public void ExecuteWithRegion(DataTable dataTable)
        {
            // The table name selects the region, and the region is repeated for each row in the
            // table.
            _document.MailMerge.ExecuteWithRegions(dataTable);
        }
        /// <summary>
        /// 执行Region邮件合并
        /// </summary>
        public void ExecuteWithRegion(IDataReader dataReader, string tableName)
        {
            // A data reader has no table name of its own, so tableName names the region to fill.
            _document.MailMerge.ExecuteWithRegions(dataReader, tableName);
        }
        /// <summary>
        /// 执行Region邮件合并
        /// </summary>
        public void ExecuteWithRegion(DataSet dataSet)
        {
            // Each table in the set fills the region of the same name, which allows several
            // regions and nested regions in one call.
            _document.MailMerge.ExecuteWithRegions(dataSet);
        }
        #endregion
        /// <summary>
        /// 获取邮件字段名称，可以作为模版的标准用于导出pdf或Word
        /// </summary>
        /// <returns></returns>
        public string[] GetMailMergeFieldNames()
        {
            // Lists the merge field names still in the document; once the fields are merged or
            // deleted, they no longer appear here.
            return _document.MailMerge.GetFieldNames();
        }
        /// <summary>
        /// 克隆文档
        /// </summary>
        /// <param name="sourceDocument">文档</param>
        /// <returns></returns>
        public Document CloneDocument(Document sourceDocument)
        {
            // Returns an independent copy of the given document. The copy is not bound to this
            // wrapper, its Config or its merge callback.
            return sourceDocument.Clone() as Document;
        }
        public Section GetSection(int index)
        {
            // The index is zero-based over the current sections; an index out of range throws.
            return _document.Sections[index];
        }
        public void AddSection(string fileNames)
        {
            // The file is loaded as a separate document and its sections are appended after the
            // last section, keeping their own formatting; the stored page setup still points at
            // the first section.
            Document sourceDoc = new Document(fileNames);
            Document.AppendDocument(sourceDoc, ImportFormatMode.KeepSourceFormatting);
        }

        /// <summary>
        /// Removing the first section leaves PageSetup pointing at a node that is no longer in the
        /// document.
        /// </summary>
        public void RemoveSection(int index)
        {
            _document.Sections.RemoveAt(index);
        }
        public void ClearSection()
        {
            // Leaves the document with no sections, so GetSection, the builder and saving need
            // content added back first.
            _document.Sections.Clear();
        }
        public void RemoveEmptyRegions()
        {
            // Only sets the flag; it affects merges only if it is set before an ExecuteWithRegion
            // call.
            _document.MailMerge.RemoveEmptyRegions = true;
        }

        /// <summary>
        /// Removes the merge fields that are left after merging, so unfilled placeholders do not
        /// show in the saved output.
        /// </summary>
        public void DeleteFields()
        {
            _document.MailMerge.DeleteFields();
        }
        public void Save(string fileName)
        {
            // The output format is chosen from the file extension.
            _document.Save(fileName);
        }

        /// <summary>
        /// 合并指定的文档，每个文档合并时，会合并于新的一页
        /// </summary>
        /// <param name="toJoinDocumentNames">要合并的文档名称</param>
        /// <param name="joinedDocumentNames">合并后的结果文档名称</param>  
        public static void JoinDocument(List<string> toJoinDocumentNames, string joinedDocumentNames)
        {
            // Static helpers have no instance, so each one applies the licence itself, always from
            // the default bin path.
            License lic = new License();
            lic.SetLicense(AppDomain.CurrentDomain.BaseDirectory + "bin\\Aspose.Total.Product.Family.lic");

            // The list needs at least one name; an empty list throws. The first file is the base
            // document, and the others are appended to it in list order.
            Document doc = new Document(toJoinDocumentNames[0]);
            Document joinDoc = null;
            for (int i = 1; i < toJoinDocumentNames.Count; i++)
            {
                joinDoc = new Document(toJoinDocumentNames[i]);
                // The appended sections keep their source formatting instead of taking the base
                // document's styles.
                doc.AppendDocument(joinDoc, ImportFormatMode.KeepSourceFormatting);
            }
            // The saved format follows the extension of joinedDocumentNames.
            doc.Save(joinedDocumentNames);
        }
        /// <summary>
        /// 合并指定的文档，每个文档合并时，会合并于新的一页，并且会移除邮件字段
        /// </summary>
        /// <param name="toJoinDocumentNames">要合并的文档名称</param>
        /// <param name="joinedDocumentNames">合并后的结果文档名称</param>
        public static void JoinDocumentWithDeleteFields(List<string> toJoinDocumentNames, string joinedDocumentNames)
        {
            License lic = new License();
            lic.SetLicense(AppDomain.CurrentDomain.BaseDirectory + "bin\\Aspose.Total.Product.Family.lic");

            Document doc = new Document(toJoinDocumentNames[0]);
            Document joinDoc = null;
            for (int i = 1; i < toJoinDocumentNames.Count; i++)
            {
                joinDoc = new Document(toJoinDocumentNames[i]);
                doc.AppendDocument(joinDoc, ImportFormatMode.KeepSourceFormatting);
            }
            // Fields are deleted after all parts are joined, so fields from every part are removed
            // in one pass.
            doc.MailMerge.DeleteFields();
            doc.Save(joinedDocumentNames);
        }
        /// <summary>
        /// 拆分Word文档
        /// </summary>
        /// <param name="toSplitFile"></param>
        /// <param name="splitedFileName"></param>
        public static void SplitDocument(string toSplitFile, string splitedFileName)
        {
            //怎么看Word分页符的创建和字符关系：第一页添加分页符位置是0x0c
            Document doc = new Document(toSplitFile);
            // Numbers the output files starting at 1, across all sections.
            int i = 1;
            // The output names are built from FileBase's directory and base name, and the
            // extension is always .doc; if these are "C:\out" and "report", the pieces are
            // "C:\out\report(1).doc", "C:\out\report(2).doc" and so on.
            string directory = FileBase.GetDirectoryByFullName(splitedFileName);
            string fileName = FileBase.GetFileNameWithoutExtension(splitedFileName);
            // Walks the sections in document order; every sibling of a section is another section,
            // so the cast holds.
            for (Section section = doc.FirstSection; section != null; section = (Section)section.NextSibling)
            {
                // ExtractPage advances curNode by ref to the node after the piece it copied, or to
                // null at the end of the body. Each pass of this loop therefore writes one file,
                // until the section's body is used up.
                Node curNode = section.Body.FirstParagraph;
                while (curNode != null)
                {
                    Document newDoc = ExtractPage(doc, ref curNode);
                    newDoc.Save(string.Format(directory + "\\" + fileName + "({0}).doc", i++));
                }
            }


        }
        /// <summary>
        /// Copies consecutive body-level nodes, starting at startNode, into a new document. It
        /// stops after the first paragraph whose text contains a '\f' break character, then points
        /// startNode at the next node. It returns null when startNode is not a direct child of a
        /// body.
        /// </summary>
        private static Document ExtractPage(Document doc, ref Node startNode)
        {

            // Only nodes placed directly in a body are handled; a start node nested in a table
            // cell or another container gives null.
            if (startNode.ParentNode.NodeType == NodeType.Body)
            {
                Document dstDoc = new Document();
                Body dstBody = dstDoc.FirstSection.Body;
                // A new document starts with one empty paragraph, which is removed so the copied
                // content starts at the top of the body.
                dstBody.FirstChild.Remove();
                // One importer is shared for the whole piece, so styles and lists from the source
                // are mapped once and reused for every node.
                NodeImporter importer = new NodeImporter(doc, dstDoc, ImportFormatMode.KeepSourceFormatting);
                Node curNode = startNode;
                while (curNode != null)
                {
                    // Each node is deep-copied into the new body, and the source document is left
                    // unchanged.
                    dstDoc.FirstSection.Body.AppendChild(importer.ImportNode(curNode, true));
                    if (curNode.NodeType == NodeType.Paragraph)
                    {
                        Paragraph para = (Paragraph)curNode;
                        // The paragraph that holds the break is already copied, so it ends the
                        // current piece; any text after the break in that paragraph stays in this
                        // piece too.
                        if (para.GetText().IndexOf('\f') >= 0)
                        {
                            curNode = curNode.NextSibling;
                            break;
                        }
                    }

                    curNode = curNode.NextSibling;
                }
                // Hands the next uncopied node back to SplitDocument, or null when the body has
                // run out.
                startNode = curNode;
                Node lastNode = dstBody.LastParagraph.LastChild;
                // When the last child of the final paragraph contains the break character, it is
                // removed so the piece does not end with a trailing break.
                if (lastNode != null && lastNode.GetText().IndexOf('\f') >= 0) lastNode.Remove();
                return dstDoc;
            }
            else
                return null;
        }
        #region Save
        /// <summary>
        /// The format is fixed by the method, whatever extension pdfFullName has.
        /// </summary>
        public static void WordToPdf(string wordFullName, string pdfFullName)
        {
            Save(wordFullName, pdfFullName, SaveFormat.Pdf);
        }
        public static void WordToHtml(string wordFullName, string htmlFullName)
        {
            Save(wordFullName, htmlFullName, SaveFormat.Html);
        }
        /// <summary>
        /// A call with two arguments binds to this overload, not to the one with the optional bool,
        /// because C# prefers the candidate that needs no default argument.
        /// </summary>
        public static void WordToJpg(string wordFullName, string jpgFullName)
        {
            Save(wordFullName, jpgFullName, SaveFormat.Jpeg);
        }

        /// <summary>
        /// The per-page output runs only when a bool is passed explicitly, for the reason given on
        /// the two-argument overload.
        /// </summary>
        public static void WordToJpg(string wordFullName, string jpgFullName, bool multiPicture = true)
        {
            if (multiPicture)
            {
                Aspose.Words.License lic = new Aspose.Words.License();
                lic.SetLicense(AppDomain.CurrentDomain.BaseDirectory + "bin\\Aspose.Total.Product.Family.lic");
                Document doc = new Document(wordFullName);
                ImageSaveOptions imgSaveOption = new ImageSaveOptions(SaveFormat.Jpeg);
                string directory = FileBase.GetDirectoryByFullName(jpgFullName);
                string fileName = FileBase.GetFileNameWithoutExtension(jpgFullName);
                // Reading PageCount lays out the document. Pages are zero-based, so "C:\img\a.jpg"
                // yields "C:\img\a(0).jpg", "C:\img\a(1).jpg" and so on, one file per page.
                for (int i = 0; i < doc.PageCount; i++)
                {
                    imgSaveOption.PageIndex = i;
                    doc.Save(string.Format(directory + "\\" + fileName + "({0}).jpg", i), imgSaveOption);
                }
            }
            else
            {
                Save(wordFullName, jpgFullName, SaveFormat.Jpeg);
            }
        }
        /// <summary>
        /// The format is inferred from the extension of saveFileName.
        /// </summary>
        public static void Save(string wordFileName, string saveFileName)
        {
            Aspose.Words.License lic = new Aspose.Words.License();
            lic.SetLicense(AppDomain.CurrentDomain.BaseDirectory + "bin\\Aspose.Total.Product.Family.lic");
            Document doc = new Document(wordFileName);
            doc.Save(saveFileName);
        }
        /// <summary>
        /// The explicit format wins over whatever extension saveFileName has.
        /// </summary>
        private static void Save(string wordFileName, string saveFileName, SaveFormat format)
        {
            Aspose.Words.License lic = new Aspose.Words.License();
            lic.SetLicense(AppDomain.CurrentDomain.BaseDirectory + "bin\\Aspose.Total.Product.Family.lic");
            Document doc = new Document(wordFileName);
            doc.Save(saveFileName, format);
        }
        #endregion

        /// <summary>
        /// 域合并委托
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">传递的参数</param>
        public delegate void FieldMergingHandler(object sender, ReportEventArgs e);
        /// <summary>
        /// 域合并事件
        /// </summary>
        public event FieldMergingHandler FieldMerging;
        /// <summary>
        /// 触发域合并事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">域合并事件参数</param>
        public void OnFieldMerging(object sender, ReportEventArgs e)
        {
            // Subscribers run synchronously inside the MailMerge call that triggered the callback;
            // with no subscribers, nothing happens.
            if (FieldMerging != null)
            {
                FieldMerging(sender, e);
            }
        }

        #region Table 操作
        /// <summary>
        /// 获取表格对象
        /// </summary>
        /// <param name="tableIndex">第几个表格-基于0的索引</param>
        /// <returns></returns>
        public Aspose.Words.Tables.Table GetTable(int tableIndex)
        {
            // A deep search counts tables in every section, including tables nested in cells, in
            // document order. An index out of range gives null, so the chained lookups below then
            // throw NullReferenceException.
            return (_document.GetChild(NodeType.Table, tableIndex, true) as Aspose.Words.Tables.Table);
        }

        /// <summary>
        /// 获取行对象
        /// </summary>
        /// <param name="table">表格对象</param>
        /// <param name="rowIndex">行索引</param>
        /// <returns></returns>
        public Aspose.Words.Tables.Row GetRow(Aspose.Words.Tables.Table table, int rowIndex)
        {
            // The deep search also counts rows of tables nested in this table's cells, so the
            // index is not always the visible row number.
            return (table.GetChild(NodeType.Row, rowIndex, true) as Aspose.Words.Tables.Row);
        }

        /// <summary>
        /// 获取行对象
        /// </summary>
        /// <param name="tableIndex">表格索引</param>
        /// <param name="rowIndex">行索引</param>
        /// <returns></returns>
        public Aspose.Words.Tables.Row GetRow(int tableIndex, int rowIndex)
        {
            // Resolves the table and then the row on every call, with no caching; repeated lookups
            // walk the tree again each time.
            return (GetTable(tableIndex).GetChild(NodeType.Row, rowIndex, true) as Aspose.Words.Tables.Row);
        }

        /// <summary>
        /// 获取单元格对象
        /// </summary>
        /// <param name="row">行对象</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public Aspose.Words.Tables.Cell GetCell(Aspose.Words.Tables.Row row, int cellIndex)
        {
            // Cells of nested tables inside this row are counted too, because the search is deep.
            return (row.GetChild(NodeType.Cell, cellIndex, true) as Aspose.Words.Tables.Cell);
        }
        /// <summary>
        /// 获取单元格对象
        /// </summary>
        /// <param name="table">表格对象</param>
        /// <param name="rowIndex">行索引</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public Aspose.Words.Tables.Cell GetCell(Aspose.Words.Tables.Table table, int rowIndex, int cellIndex)
        {
            return (GetRow(table, rowIndex).GetChild(NodeType.Cell, cellIndex, true) as Aspose.Words.Tables.Cell);
        }
        /// <summary>
        /// 获取单元格对象
        /// </summary>
        /// <param name="tableIndex">表格索引</param>
        /// <param name="rowIndex">行索引</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public Aspose.Words.Tables.Cell GetCell(int tableIndex, int rowIndex, int cellIndex)
        {
            return (GetRow(GetTable(tableIndex), rowIndex).GetChild(NodeType.Cell, cellIndex, true) as Aspose.Words.Tables.Cell);
        }

        /// <summary>
        /// 获取第一个单元格对象
        /// </summary>
        /// <param name="row">行</param>
        /// <returns>第一个单元格</returns>
        public Aspose.Words.Tables.Cell GetFirsCell(Aspose.Words.Tables.Row row)
        {
            // Reads the row's own first cell directly, without the deep index search.
            return row.FirstCell;
        }

        /// <summary>
        /// 获取第一个单元格对象
        /// </summary>
        /// <param name="table">表格</param>
        /// <param name="rowIndex">行索引</param>
        /// <returns>第一个单元格</returns>
        public Aspose.Words.Tables.Cell GetFirsCell(Aspose.Words.Tables.Table table, int rowIndex)
        {
            return GetFirsCell(GetRow(table, rowIndex));
        }

        /// <summary>
        /// 获取第一个单元格对象
        /// </summary>
        /// <param name="tableIndex">表格索引</param>
        /// <param name="rowIndex">行索引</param>
        /// <returns>第一个单元格</returns>
        public Aspose.Words.Tables.Cell GetFirsCell(int tableIndex, int rowIndex)
        {
            return GetFirsCell(GetRow(tableIndex, rowIndex));
        }

        /// <summary>
        /// 获取最后一个单元格对象
        /// </summary>
        /// <param name="row">行</param>
        /// <returns>最后一个单元格</returns>
        public Aspose.Words.Tables.Cell GetLastCell(Aspose.Words.Tables.Row row)
        {
            return row.LastCell;
        }
        /// <summary>
        /// 获取最后一个单元格对象
        /// </summary>
        /// <param name="table">表格</param>
        /// <param name="rowIndex">行索引</param>
        /// <returns>最后一个单元格</returns>
        public Aspose.Words.Tables.Cell GetLastCell(Aspose.Words.Tables.Table table, int rowIndex)
        {
            return GetLastCell(GetRow(table, rowIndex));
        }
        /// <summary>
        /// 获取最后一个单元格对象
        /// </summary>
        /// <param name="tableIndex">表格索引</param>
        /// <param name="rowIndex">行索引</param>
        /// <returns>最后一个单元格</returns>
        public Aspose.Words.Tables.Cell GetLastCell(int tableIndex, int rowIndex)
        {
            return GetLastCell(GetRow(tableIndex, rowIndex));
        }

        /// <summary>
        /// 获取指定单元格的总宽度（包括内边距）
        /// </summary>
        /// <param name="cell">单元格</param>
        /// <returns></returns>
        public double GetCellWidth(Aspose.Words.Tables.Cell cell)
        {
            // The cell's format width in points, which the summary describes as including padding;
            // GetCellAvailableWidth subtracts the padding from it.
            return cell.CellFormat.Width;
        }
        /// <summary>
        /// 获取指定单元格的总宽度（包括内边距）
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellWidth(Aspose.Words.Tables.Row row, int cellIndex)
        {
            return GetCellWidth(GetCell(row, cellIndex));
        }
        /// <summary>
        /// 获取指定单元格的总宽度（包括内边距）
        /// </summary>
        /// <param name="table">表格</param>
        /// <param name="rowIndex">行索引</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellWidth(Aspose.Words.Tables.Table table, int rowIndex, int cellIndex)
        {
            return GetCellWidth(GetCell(table, rowIndex, cellIndex));
        }
        /// <summary>
        /// 获取指定单元格的总宽度（包括内边距）
        /// </summary>
        /// <param name="tableIndex">表格索引</param>
        /// <param name="rowIndex">行索引</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellWidth(int tableIndex, int rowIndex, int cellIndex)
        {
            return GetCellWidth(GetCell(tableIndex, rowIndex, cellIndex));
        }


        /// <summary>
        /// 获取指定单元格的顶部内边距
        /// </summary>
        /// <param name="cell">单元格</param>
        /// <returns></returns>
        public double GetCellTopPadding(Aspose.Words.Tables.Cell cell)
        {
            return cell.CellFormat.TopPadding;
        }

        /// <summary>
        /// 获取指定单元格的顶部内边距
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellTopPadding(Aspose.Words.Tables.Row row, int cellIndex)
        {
            return GetCellTopPadding(GetCell(row, cellIndex));
        }
        /// <summary>
        /// 获取指定单元格的顶部内边距
        /// </summary>
        /// <param name="table">表格</param>
        /// <param name="rowIndex">行索引</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellTopPadding(Aspose.Words.Tables.Table table, int rowIndex, int cellIndex)
        {
            return GetCellTopPadding(GetCell(table, rowIndex, cellIndex));
        }
        /// <summary>
        /// 获取指定单元格的顶部内边距
        /// </summary>
        /// <param name="tableIndex">表格索引</param>
        /// <param name="rowIndex">行索引</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellTopPadding(int tableIndex, int rowIndex, int cellIndex)
        {
            return GetCellTopPadding(GetCell(tableIndex, rowIndex, cellIndex));
        }


        /// <summary>
        /// 获取指定单元格的底部内边距
        /// </summary>
        /// <param name="cell">单元格</param>
        /// <returns></returns>
        public double GetCellBottomPadding(Aspose.Words.Tables.Cell cell)
        {
            return cell.CellFormat.BottomPadding;
        }

        /// <summary>
        /// 获取指定单元格的底部内边距
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellBottomPadding(Aspose.Words.Tables.Row row, int cellIndex)
        {
            return GetCellBottomPadding(GetCell(row, cellIndex));
        }

        /// <summary>
        /// 获取指定单元格的底部内边距
        /// </summary>
        /// <param name="table">表格</param>
        /// <param name="rowIndex">行索引</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellBottomPadding(Aspose.Words.Tables.Table table, int rowIndex, int cellIndex)
        {
            return GetCellBottomPadding(GetCell(table, rowIndex, cellIndex));
        }
        /// <summary>
        /// 获取指定单元格的底部内边距
        /// </summary>
        /// <param name="tableIndex">表格索引</param>
        /// <param name="rowIndex">行索引</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellBottomPadding(int tableIndex, int rowIndex, int cellIndex)
        {
            return GetCellBottomPadding(GetCell(tableIndex, rowIndex, cellIndex));
        }


        /// <summary>
        /// 获取指定单元格的左侧内边距
        /// </summary>
        /// <param name="cell">单元格</param>
        /// <returns></returns>
        public double GetCellLeftPadding(Aspose.Words.Tables.Cell cell)
        {
            return cell.CellFormat.LeftPadding;
        }


        /// <summary>
        /// 获取指定单元格的左侧内边距
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellLeftPadding(Aspose.Words.Tables.Row row, int cellIndex)
        {
            return GetCellLeftPadding(GetCell(row, cellIndex));
        }

        /// <summary>
        /// 获取指定单元格的左侧内边距
        /// </summary>
        /// <param name="table">表格</param>
        /// <param name="rowIndex">行索引</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellLeftPadding(Aspose.Words.Tables.Table table, int rowIndex, int cellIndex)
        {
            return GetCellLeftPadding(GetCell(table, rowIndex, cellIndex));
        }

        /// <summary>
        /// 获取指定单元格的左侧内边距
        /// </summary>
        /// <param name="tableIndex">表格索引</param>
        /// <param name="rowIndex">行索引</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellLeftPadding(int tableIndex, int rowIndex, int cellIndex)
        {
            return GetCellLeftPadding(GetCell(tableIndex, rowIndex, cellIndex));
        }


        /// <summary>
        /// 获取指定单元格的右侧内边距
        /// </summary>
        /// <param name="cell">单元格</param>
        /// <returns></returns>
        public double GetCellRightPadding(Aspose.Words.Tables.Cell cell)
        {
            return cell.CellFormat.RightPadding;
        }

        /// <summary>
        /// 获取指定单元格的右侧内边距
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellRightPadding(Aspose.Words.Tables.Row row, int cellIndex)
        {
            return GetCellRightPadding(GetCell(row, cellIndex));
        }
        /// <summary>
        /// 获取指定单元格的右侧内边距
        /// </summary>
        /// <param name="table">表格</param>
        /// <param name="rowIndex">行索引</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellRightPadding(Aspose.Words.Tables.Table table, int rowIndex, int cellIndex)
        {
            return GetCellRightPadding(GetCell(table, rowIndex, cellIndex));
        }
        /// <summary>
        /// 获取指定单元格的右侧内边距
        /// </summary>
        /// <param name="tableIndex">表格索引</param>
        /// <param name="rowIndex">行索引</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellRightPadding(int tableIndex, int rowIndex, int cellIndex)
        {
            return GetCellRightPadding(GetCell(tableIndex, rowIndex, cellIndex));
        }


        /// <summary>
        /// 获取指定单元格的可用宽度
        /// </summary>
        /// <param name="cell">单元格</param>
        /// <returns></returns>
        public double GetCellAvailableWidth(Aspose.Words.Tables.Cell cell)
        {
            // Width minus left and right padding; a cell 100 pt wide with 5.4 pt on each side
            // gives 89.2 pt for content.
            return GetCellWidth(cell) - GetCellLeftPadding(cell) - GetCellRightPadding(cell);
        }

        /// <summary>
        /// 获取指定单元格的可用宽度
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellAvailableWidth(Aspose.Words.Tables.Row row, int cellIndex)
        {
            // The cell is looked up again for each of the three terms, three times in all, with no
            // cached reference.
            return GetCellWidth(row, cellIndex) - GetCellLeftPadding(row, cellIndex) - GetCellRightPadding(row, cellIndex);
        }

        /// <summary>
        /// 获取指定单元格的可用宽度
        /// </summary>
        /// <param name="table">表格</param>
        /// <param name="rowIndex">行索引</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellAvailableWidth(Aspose.Words.Tables.Table table, int rowIndex, int cellIndex)
        {
            // The same calculation as the cell overload, with the table, row and cell resolved
            // again for each term.
            return GetCellWidth(table, rowIndex, cellIndex) - GetCellLeftPadding(table, rowIndex, cellIndex) - GetCellRightPadding(table, rowIndex, cellIndex);
        }
        /// <summary>
        /// 获取指定单元格的可用宽度
        /// </summary>
        /// <param name="tableIndex">表格索引</param>
        /// <param name="rowIndex">行索引</param>
        /// <param name="cellIndex">单元格索引</param>
        /// <returns></returns>
        public double GetCellAvailableWidth(int tableIndex, int rowIndex, int cellIndex)
        {
            // The table, row and cell are resolved by index once for each of the three terms.
            return GetCellWidth(tableIndex, rowIndex, cellIndex) - GetCellLeftPadding(tableIndex, rowIndex, cellIndex) - GetCellRightPadding(tableIndex, rowIndex, cellIndex);
        }

        /// <summary>
        /// 获取指定行的高度
        /// </summary>
        /// <param name="row">行</param>
        /// <returns></returns>
        public double GetRowHeight(Aspose.Words.Tables.Row row)
        {
            // Returns the stored row height in points; how it applies depends on the row's height
            // rule.
            return row.RowFormat.Height;
        }
        /// <summary>
        /// 获取指定行的高度
        /// </summary>
        /// <param name="table">表格</param>
        /// <param name="rowIndex">行索引</param>
        /// <returns></returns>
        public double GetRowHeight(Aspose.Words.Tables.Table table, int rowIndex)
        {
            return GetRowHeight(GetRow(table, rowIndex));
        }
        /// <summary>
        /// 获取指定行的高度
        /// </summary>
        /// <param name="tableIndex">表格索引</param>
        /// <param name="rowIndex">行索引</param>
        /// <returns></returns>
        public double GetRowHeight(int tableIndex, int rowIndex)
        {
            return GetRowHeight(GetRow(tableIndex, rowIndex));
        }

        /// <summary>
        /// 获取指定行的可用高度，该高度为实际可用于输入，不包括内边距
        /// </summary>
        /// <param name="row">行</param>
        /// <returns></returns>
        public double GetRowAvailableHeight(Aspose.Words.Tables.Row row)
        {
            // Only the first cell's top and bottom padding is used; a row 20 pt high with 2 pt top
            // and 3 pt bottom padding gives 15 pt.
            return GetRowHeight(row) - GetCellTopPadding(row.FirstCell) - GetCellBottomPadding(row.FirstCell);
        }
        /// <summary>
        /// 获取指定行的可用高度，该高度为实际可用于输入，不包括内边距
        /// </summary>
        /// <param name="table">表格</param>
        /// <param name="rowIndex">行索引</param>
        /// <returns></returns>
        public double GetRowAvailableHeight(Aspose.Words.Tables.Table table, int rowIndex)
        {
            // GetFirsCell resolves the row again for each padding term.
            return GetRowHeight(table, rowIndex) - GetCellTopPadding(GetFirsCell(table, rowIndex)) - GetCellBottomPadding(GetFirsCell(table, rowIndex));
        }
        /// <summary>
        /// 获取指定行的可用高度，该高度为实际可用于输入，不包括内边距
        /// </summary>
        /// <param name="tableIndex">表格索引</param>
        /// <param name="rowIndex">行索引</param>
        /// <returns></returns>
        public double GetRowAvailableHeight(int tableIndex, int rowIndex)
        {
            return GetRowHeight(tableIndex, rowIndex) - GetCellTopPadding(GetFirsCell(tableIndex, rowIndex)) - GetCellBottomPadding(GetFirsCell(tableIndex, rowIndex));
        }

        /// <summary>
        /// Replaces every match inside this table's range only, ignoring case (false) and matching
        /// inside longer words too (false).
        /// </summary>
        public void Replace(Aspose.Words.Tables.Table table, string oldValue, string newValue)
        {
            table.Range.Replace(oldValue, newValue, false, false);
        }
        #endregion
        #region 段落编辑
        /// <summary>
        /// 获取单元格对应的段落集合
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        public ParagraphCollection GetParagraphsByCell(Aspose.Words.Tables.Cell cell)
        {
            // Returns the cell's live paragraph collection, so changes to it change the document.
            return cell.Paragraphs;
        }

        /// <summary>
        /// 获取单元格对应的段落集合
        /// </summary>
        /// <param name="row"></param>
        /// <param name="cellIndex"></param>
        /// <returns></returns>
        public ParagraphCollection GetParagraphsByCell(Aspose.Words.Tables.Row row, int cellIndex)
        {
            return GetParagraphsByCell(row.GetChild(NodeType.Cell, cellIndex, true) as Aspose.Words.Tables.Cell);
        }
        /// <summary>
        /// 获取单元格对应的段落集合
        /// </summary>
        /// <param name="table"></param>
        /// <param name="rowIndex"></param>
        /// <param name="cellIndex"></param>
        /// <returns></returns>
        public ParagraphCollection GetParagraphsByCell(Aspose.Words.Tables.Table table, int rowIndex, int cellIndex)
        {
            return GetParagraphsByCell(GetRow(table, rowIndex).GetChild(NodeType.Cell, cellIndex, true) as Aspose.Words.Tables.Cell);
        }
        /// <summary>
        /// 获取单元格对应的段落集合
        /// </summary>
        /// <param name="tableIndex"></param>
        /// <param name="rowIndex"></param>
        /// <param name="cellIndex"></param>
        /// <returns></returns>
        public ParagraphCollection GetParagraphsByCell(int tableIndex, int rowIndex, int cellIndex)
        {
            return GetParagraphsByCell(GetRow(GetTable(tableIndex), rowIndex).GetChild(NodeType.Cell, cellIndex, true) as Aspose.Words.Tables.Cell);
        }

        /// <summary>
        /// 获取段落的文本值
        /// </summary>
        /// <param name="paragraph"></param>
        /// <returns></returns>
        public string GetTextByParagraph(Aspose.Words.Paragraph paragraph)
        {
            // Converts the paragraph to plain text, dropping its formatting.
            return paragraph.ToTxt();
        }

        /// <summary>
        /// The same as reading cell.FirstParagraph; the overloads below first resolve the cell by
        /// index through GetCell.
        /// </summary>
        public Paragraph GetFirstParagraph(Aspose.Words.Tables.Cell cell)
        {
            return cell.FirstParagraph;
        }
        public Paragraph GetFirstParagraph(Aspose.Words.Tables.Row row, int cellIndex)
        {
            return GetFirstParagraph(GetCell(row, cellIndex));
        }
        public Paragraph GetFirstParagraph(Aspose.Words.Tables.Table table, int rowIndex, int cellIndex)
        {
            return GetFirstParagraph(GetCell(table, rowIndex, cellIndex));
        }
        public Paragraph GetFirstParagraph(int tableIndex, int rowIndex, int cellIndex)
        {
            return GetFirstParagraph(GetCell(tableIndex, rowIndex, cellIndex));
        }

        /// <summary>
        /// 获取一个段落的行高（磅值）
        /// </summary>
        /// <param name="paragraph">段落</param>
        /// <returns></returns>
        public double GetLineSpace(Paragraph paragraph)
        {
            // Returns the raw LineSpacing value, which must be read together with the paragraph's
            // line-spacing rule.
            return paragraph.ParagraphFormat.LineSpacing;
        }

        public Run GetFirstRun(Paragraph paragraph)
        {
            // Gives null for a paragraph with no runs, such as an empty one; the paragraph
            // overloads below then throw NullReferenceException.
            return paragraph.Runs.Count > 0 ? paragraph.Runs[0] : null;
        }

        /// <summary>
        /// 获取一个Run单元的字体格式
        /// </summary>
        /// <param name="run">文本</param>
        /// <returns>字体格式</returns>
        public Aspose.Words.Font GetFont(Run run)
        {
            return run.Font;
        }

        /// <summary>
        /// Only the first run is read, so a paragraph with mixed formatting reports the first run's
        /// font alone.
        /// </summary>
        public Aspose.Words.Font GetFont(Paragraph paragraph)
        {
            return GetFont(GetFirstRun(paragraph));
        }


        /// <summary>
        /// 获取字体名称
        /// </summary>
        /// <param name="run">文本</param>
        /// <returns>字体名称</returns>
        public string GetFontName(Run run)
        {
            return run.Font.Name;
        }

        /// <summary>
        /// Reports the font name of the first run only.
        /// </summary>
        public string GetFontName(Paragraph paragraph)
        {
            return GetFontName(GetFirstRun(paragraph));
        }

        public bool IsBold(Run run)
        {
            return run.Font.Bold;
        }
        /// <summary>
        /// Bold here means the first run is bold, not the whole paragraph.
        /// </summary>
        public bool IsBold(Paragraph paragraph)
        {
            return IsBold(GetFirstRun(paragraph));
        }
        public bool IsItalic(Run run)
        {
            return run.Font.Italic;
        }

        /// <summary>
        /// Italic here means the first run is italic; later runs are not checked.
        /// </summary>
        public bool IsItalic(Paragraph paragraph)
        {
            return IsItalic(GetFirstRun(paragraph));
        }
        /// <summary>
        /// 获取字体大小
        /// </summary>
        /// <param name="run">文本</param>
        /// <returns>字体大小（磅）</returns>
        public double GetFontSize(Run run)
        {
            return run.Font.Size;
        }
        /// <summary>
        /// The first run's size in points stands for the whole paragraph.
        /// </summary>
        public double GetFontSize(Paragraph paragraph)
        {
            return GetFontSize(GetFirstRun(paragraph));
        }
        #endregion

    }

    /// <summary>
    /// Word配置程序类
    /// </summary>
    public class AsposeWordsConfig
    {
        /// <summary>
        /// The config is a plain holder that MergeImageFieldHandler reads each time an image field
        /// merges. The placeholder is a file name inside ImagePath, used when the field's own file
        /// is missing.
        /// </summary>
        private string _placeHolderImage = null;
        /// <summary>
        /// 占位图片
        /// </summary>
        public string PlaceHolderImage
        {
            get { return _placeHolderImage; }
            set { _placeHolderImage = value; }
        }
        /// <summary>
        /// Directory joined with "\\" to either the field value or the placeholder name.
        /// </summary>
        private string _imagePath = null;
        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImagePath
        {
            get { return _imagePath; }
            set { _imagePath = value; }
        }
        /// <summary>
        /// Read as centimetres: the handler divides it by 2.54 and converts the inches to points.
        /// The default 0 gives a zero-size request.
        /// </summary>
        private double _imageWidth = 0;
        /// <summary>
        /// 图像宽度
        /// </summary>
        public double ImageWidth
        {
            get { return _imageWidth; }
            set { _imageWidth = value; }
        }
        /// <summary>
        /// Also read as centimetres, the same way as ImageWidth.
        /// </summary>
        private double _imageHeight = 0;
        /// <summary>
        /// 图像高度
        /// </summary>
        public double ImageHeight
        {
            get { return _imageHeight; }
            set { _imageHeight = value; }
        }
    }
    /// <summary>
    ///  邮件字段图片绑定处理程序
    /// </summary>
    /// <remarks>使用一个字段域绑定程序，完成图像合并到邮件合并字段</remarks>
    internal class MergeImageFieldHandler : IFieldMergingCallback
    {
        /// <summary>
        /// Points back to the wrapper that owns the document, for Config and the FieldMerging
        /// event.
        /// </summary>
        private AsposeWords _asposeWords = null;
        public MergeImageFieldHandler(AsposeWords asposeWords)
        {
            _asposeWords = asposeWords;
        }
        /// <summary>
        /// 域合并方法
        /// </summary>
        /// <param name="args">域合并参数</param>
        public void FieldMerging(FieldMergingArgs args)
        {
            // Text fields get no built-in handling; subscribers get the library's args and can
            // change the merged value there.
            _asposeWords.OnFieldMerging(_asposeWords, new ReportEventArgs()
            {
                FieldType = MergeFieldType.TextField,
                FieldArgs = args
            });
        }
        /// <summary>
        /// 图片域合并方法
        /// </summary>
        /// <param name="args">图片域合并参数</param>
        public void ImageFieldMerging(ImageFieldMergingArgs args)
        {
            // A null value inserts no image, but the event below is still raised.
            if (args.FieldValue != null)
            {
                if (args.FieldValue is System.Array)
                {
                    // A byte-array value is handed to the library as image data through
                    // ImageStream, which inserts it in place of the field.
                    MemoryStream stream = new MemoryStream((byte[])args.FieldValue);
                    args.ImageStream = stream;
                }
                else
                {
                    // Any other value is turned into text by concatenation and treated as a file
                    // name under ImagePath.
                    string imagePathAndFileName = _asposeWords.Config.ImagePath + "\\" + args.FieldValue;
                    if (!File.Exists(imagePathAndFileName))
                    {
                        // A missing file falls back to the placeholder image in the same
                        // directory.
                        imagePathAndFileName = _asposeWords.Config.ImagePath + "\\" + _asposeWords.Config.PlaceHolderImage;
                    }
                    if (!File.Exists(imagePathAndFileName))
                    {
                        // When neither file exists, the method returns before the event, so
                        // subscribers are not told about this field.
                        return;
                    }
                    // The image is inserted by hand at the field's position, instead of through
                    // the args' image properties.
                    DocumentBuilder builder = new DocumentBuilder(args.Document);
                    builder.MoveToField(args.Field, true);
                    // Centimetres become inches, then points at 72 per inch: a width of 5 gives 5
                    // / 2.54 ≈ 1.97 in ≈ 141.7 pt.
                    Shape image = builder.InsertImage(imagePathAndFileName, ConvertUtil.InchToPoint((_asposeWords.Config.ImageWidth) / 2.54), ConvertUtil.InchToPoint((_asposeWords.Config.ImageHeight) / 2.54));
                    // Through wrapping lets text flow around the image's outline.
                    image.WrapType = WrapType.Through;//设置文本环绕方式

                    // The field is removed after insertion so that only the image is left where
                    // the field was.
                    args.Field.Remove();

                }
            }
            // Raised after any image insertion, so subscribers see the field in its final state.
            _asposeWords.OnFieldMerging(_asposeWords, new ReportEventArgs()
            {
                FieldType = MergeFieldType.ImageField,
                FieldArgs = args
            });
        }
    }

    /// <summary>
    /// 报告事件参数类
    /// </summary>
    public class ReportEventArgs : EventArgs
    {
        /// <summary>
        /// Subscribers use FieldType to know which library args are in FieldArgs: the text-field
        /// args for TextField, or the image-field args for ImageField.
        /// </summary>
        private MergeFieldType _fieldType;

        /// <summary>
        /// 域类型
        /// </summary>
        public MergeFieldType FieldType
        {
            get { return _fieldType; }
            set { _fieldType = value; }
        }
        private FieldMergingArgsBase _filedArgs;
        public FieldMergingArgsBase FieldArgs
        {
            get { return _filedArgs; }
            set { _filedArgs = value; }
        }
    }
}
