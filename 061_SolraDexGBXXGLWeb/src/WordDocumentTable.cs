/*
 * Reads a personnel form from Word bytes with Aspose.Words and flattens its cells into one
 * delimited string. An instance is only a (table, column, row) coordinate; three private lists of
 * coordinates describe three form layouts, and ExtractTableData picks one from the document's
 * table count and, for two tables, from whether row 3, cell 1 of the second table contains "称谓".
 * It walks the chosen list in order, reads each cell, reshapes the text by its coordinate and
 * appends it, so a value's position in the output is set by its position in the list. The photo
 * cell goes to a separate .pic file beside wordPath.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using System;
using System.Collections.Generic;
using System.Web;
using Aspose.Words;
using System.IO;
using Word = Aspose.Words;


namespace SolraDex.GBXXGL.Web
{
    public class WordDocumentTable
    {
        /// <summary>
        /// 表格编号
        /// </summary>
        private int MiTableID = 0;
        /// <summary>
        /// 行编号
        /// </summary>
        private int MiRowID = 0;
        /// <summary>
        /// 列编号
        /// </summary>
        private int MiColumnID = 0;

        /// <summary>
        /// The default constructor leaves table, column and row at 0, i.e. the first table, its
        /// first row and first cell.
        /// </summary>
        public WordDocumentTable()
        {

        }
        public WordDocumentTable(int PiTableID)
        {
            MiTableID = PiTableID;
        }
        /// <summary>
        /// The second argument is the column, not the row.
        /// </summary>
        public WordDocumentTable(int PiTableID, int PiColumnID)
        {
            MiTableID = PiTableID;
            MiColumnID = PiColumnID;
        }
        /// <summary>
        /// Argument order is table, column, row: new WordDocumentTable(0, 5, 2) addresses table 0,
        /// column 5, row 2. Every list below depends on this order, so swapping the last two
        /// arguments silently reads a different cell.
        /// </summary>
        public WordDocumentTable(int PiTableID, int PiColumnID, int PiRowID)
        {
            MiTableID = PiTableID;
            MiColumnID = PiColumnID;
            MiRowID = PiRowID;
        }

        /// <summary>
        /// Zero-based position of the table among all tables in the document, nested ones included,
        /// as GetChild(NodeType.Table, TableID, true) counts them.
        /// </summary>
        public int TableID
        {
            get { return MiTableID; }
            set { MiTableID = value; }
        }

        /// <summary>
        /// 行编号
        /// </summary>
        public int RowID
        {
            // Zero-based row index; row 0 is read through the table's flat cell list, every other
            // row through its row collection.
            get { return MiRowID; }
            set { MiRowID = value; }
        }

        /// <summary>
        /// 列编号
        /// </summary>
        public int ColumnID
        {
            // Zero-based cell index within the row; ExtractTableData reads a cell only when this
            // is above 0, and column 6 of row 0 in table 0 marks the photo.
            get { return MiColumnID; }
            set { MiColumnID = value; }
        }
        /// <summary>
        /// 信息集采集word模板元素集(决定了取哪些字段值，采集的模板变更了，需同时更改)
        /// </summary>
        private List<WordDocumentTable> WordDocumentSingleTables
        {
            // Layout used for any document whose table count is not two. A new list is built on
            // every read, and its order is the order of fields in the output string, so inserting,
            // removing or reordering an entry shifts every later field.
            get
            {
                List<WordDocumentTable> lstWordTables = new List<WordDocumentTable>();
                //------领导干部信息采集表

                //姓名                  0═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 0));
                //民族                                0═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 3, 0));
                //出生日期（天）                     0═ 5 ║
                lstWordTables.Add(new WordDocumentTable(0, 5, 0));
                //曾用名                          1═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 1));
                //籍贯                                1═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 3, 1));
                //出生地                              2═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 2));
                //出生日期（月）                     2═ 5 ║
                lstWordTables.Add(new WordDocumentTable(0, 5, 2));
                //出生日期年                     3═ 5 ║
                lstWordTables.Add(new WordDocumentTable(0, 5, 1));
                //入党时间                         2═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 3, 2));
                //出生日期（年）                     4═ 2 ║
                lstWordTables.Add(new WordDocumentTable(0, 2, 4));
                //参加工作时间（月份）                         4═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 2, 5));
                //健康（月份）                         4═ 4 ║
                lstWordTables.Add(new WordDocumentTable(0, 4, 4));
                //参加工作时间（月份）                         4═ 5 ║
                lstWordTables.Add(new WordDocumentTable(0, 4, 5));
                //信息出处                        3═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 3));
                //现任职务                        3═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 3, 3));
                //学历学位(高中毕业)               9═ 1 ║

                lstWordTables.Add(new WordDocumentTable(0, 1, 9));
                // Rows 10, 11 and 12 of column 1 match tableindx, tablecol and tablepol for this
                // layout: row 10 keeps its line breaks as '@', row 11 loses "等次" and row 12 is
                // copied with line breaks removed.
                lstWordTables.Add(new WordDocumentTable(0, 1, 10));
                lstWordTables.Add(new WordDocumentTable(0, 1, 11));
                lstWordTables.Add(new WordDocumentTable(0, 1, 12));
                //----------学习和工作经历开始----------

                //简历汇总
                lstWordTables.Add(new WordDocumentTable(0, 1, 15));
                //年月
                lstWordTables.Add(new WordDocumentTable(0, 1, 16));
                //身份
                lstWordTables.Add(new WordDocumentTable(0, 1, 17));
                //地区
                lstWordTables.Add(new WordDocumentTable(0, 1, 18));
                //单位名称
                lstWordTables.Add(new WordDocumentTable(0, 1, 19));
                //部门
                lstWordTables.Add(new WordDocumentTable(0, 1, 20));
                //职务1
                lstWordTables.Add(new WordDocumentTable(0, 1, 21));
                //职务2
                lstWordTables.Add(new WordDocumentTable(0, 1, 22));

                //年月
                lstWordTables.Add(new WordDocumentTable(0, 2, 15));
                //身份
                lstWordTables.Add(new WordDocumentTable(0, 2, 16));
                //地区
                lstWordTables.Add(new WordDocumentTable(0, 2, 17));
                //单位名称
                lstWordTables.Add(new WordDocumentTable(0, 2, 18));
                //部门
                lstWordTables.Add(new WordDocumentTable(0, 2, 19));
                //职务1
                lstWordTables.Add(new WordDocumentTable(0, 2, 20));
                //职务2
                lstWordTables.Add(new WordDocumentTable(0, 2, 21));
                //职务2
                lstWordTables.Add(new WordDocumentTable(0, 2, 22));

                //年月
                lstWordTables.Add(new WordDocumentTable(0, 3, 15));
                //身份
                lstWordTables.Add(new WordDocumentTable(0, 3, 16));
                //地区
                lstWordTables.Add(new WordDocumentTable(0, 3, 17));
                //单位名称
                lstWordTables.Add(new WordDocumentTable(0, 3, 18));
                //部门
                lstWordTables.Add(new WordDocumentTable(0, 3, 19));
                //职务1
                lstWordTables.Add(new WordDocumentTable(0, 3, 20));
                //职务2
                lstWordTables.Add(new WordDocumentTable(0, 3, 21));
                //职务2
                lstWordTables.Add(new WordDocumentTable(0, 3, 22));

                //年月
                lstWordTables.Add(new WordDocumentTable(0, 4, 15));
                //身份
                lstWordTables.Add(new WordDocumentTable(0, 4, 16));
                //地区
                lstWordTables.Add(new WordDocumentTable(0, 4, 17));
                //单位名称
                lstWordTables.Add(new WordDocumentTable(0, 4, 18));
                //部门
                lstWordTables.Add(new WordDocumentTable(0, 4, 19));
                //职务1
                lstWordTables.Add(new WordDocumentTable(0, 4, 20));
                //职务2
                lstWordTables.Add(new WordDocumentTable(0, 4, 21));
                //职务2
                lstWordTables.Add(new WordDocumentTable(0, 4, 22));

                //年月
                lstWordTables.Add(new WordDocumentTable(0, 5, 15));
                //身份
                lstWordTables.Add(new WordDocumentTable(0, 5, 16));
                //地区
                lstWordTables.Add(new WordDocumentTable(0, 5, 17));
                //单位名称
                lstWordTables.Add(new WordDocumentTable(0, 5, 18));
                //部门
                lstWordTables.Add(new WordDocumentTable(0, 5, 19));
                //职务1
                lstWordTables.Add(new WordDocumentTable(0, 5, 20));
                //职务2
                lstWordTables.Add(new WordDocumentTable(0, 5, 21));
                //职务2
                lstWordTables.Add(new WordDocumentTable(0, 5, 22));
                //----------学习和工作经历结束----------

                //是否免职	            0═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 6));
                //职务层次	            0═ 2 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 7));
                //专业技术职务	        0═ 4 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 8));
                //排序号                3═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 13));
                //图片                6═ 0 ║
                lstWordTables.Add(new WordDocumentTable(0, 6, 0));

                // The experience entries above run column by column over rows 15 to 22, so the
                // cutoff row found while scanning column 1 also limits columns 2 to 5. (0,1,7) and
                // (0,1,8) are listed but produce no output.
                return lstWordTables;

            }
        }

        //------领导干部信息采集表的数据字典
        private List<WordDocumentTable> WordDocumentTables
        {
            // Layout for two-table documents whose second table does not contain "称谓" in row 3,
            // cell 1: table 0 fields first, then table 1 rows 0 to 2, then the experience block of
            // table 1 from row 5.
            get
            {
                List<WordDocumentTable> lstWordTables = new List<WordDocumentTable>();
                //------领导干部信息采集表

                //姓名                  0═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 0));
                //民族                                0═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 3, 0));
                //出生日期（天）                     0═ 5 ║
                lstWordTables.Add(new WordDocumentTable(0, 5, 0));
                //曾用名                          1═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 1));
                //籍贯                                1═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 3, 1));
                //出生地                              2═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 2));
                //出生日期（月）                     2═ 5 ║
                lstWordTables.Add(new WordDocumentTable(0, 5, 2));
                //出生日期年                     3═ 5 ║
                lstWordTables.Add(new WordDocumentTable(0, 5, 1));
                //入党时间                         2═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 3, 2));
                //出生日期（年）                     4═ 2 ║
                lstWordTables.Add(new WordDocumentTable(0, 2, 4));
                //参加工作时间（月份）                         4═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 2, 5));
                //健康（月份）                         4═ 4 ║
                lstWordTables.Add(new WordDocumentTable(0, 4, 4));
                //参加工作时间（月份）                         4═ 5 ║
                lstWordTables.Add(new WordDocumentTable(0, 4, 5));
                //信息出处                        3═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 3));
                //现任职务                        3═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 3, 3));
                //学历学位(高中毕业)               9═ 1 ║

                lstWordTables.Add(new WordDocumentTable(0, 1, 9));

                // With ylreturn 1, tableindx 0, tablecol 1 and tablepol 2, these three entries go
                // through the layout-dependent branches rather than the general one.
                lstWordTables.Add(new WordDocumentTable(1, 1, 0));
                lstWordTables.Add(new WordDocumentTable(1, 1, 1));
                lstWordTables.Add(new WordDocumentTable(1, 1, 2));

                // Experience entries for columns 1 to 5 over rows 5 to 12; with tableexp 5 all
                // fall into the experience branch, and the first empty cell found in column 1
                // fixes the last row read in the other columns too.
                lstWordTables.Add(new WordDocumentTable(1, 1, 5));
                lstWordTables.Add(new WordDocumentTable(1, 1, 6));
                lstWordTables.Add(new WordDocumentTable(1, 1, 7));
                lstWordTables.Add(new WordDocumentTable(1, 1, 8));
                lstWordTables.Add(new WordDocumentTable(1, 1, 9));
                lstWordTables.Add(new WordDocumentTable(1, 1, 10));
                lstWordTables.Add(new WordDocumentTable(1, 1, 11));
                lstWordTables.Add(new WordDocumentTable(1, 1, 12));

                lstWordTables.Add(new WordDocumentTable(1, 2, 5));
                lstWordTables.Add(new WordDocumentTable(1, 2, 6));
                lstWordTables.Add(new WordDocumentTable(1, 2, 7));
                lstWordTables.Add(new WordDocumentTable(1, 2, 8));
                lstWordTables.Add(new WordDocumentTable(1, 2, 9));
                lstWordTables.Add(new WordDocumentTable(1, 2, 10));
                lstWordTables.Add(new WordDocumentTable(1, 2, 11));
                lstWordTables.Add(new WordDocumentTable(1, 2, 12));

                lstWordTables.Add(new WordDocumentTable(1, 3, 5));
                lstWordTables.Add(new WordDocumentTable(1, 3, 6));
                lstWordTables.Add(new WordDocumentTable(1, 3, 7));
                lstWordTables.Add(new WordDocumentTable(1, 3, 8));
                lstWordTables.Add(new WordDocumentTable(1, 3, 9));
                lstWordTables.Add(new WordDocumentTable(1, 3, 10));
                lstWordTables.Add(new WordDocumentTable(1, 3, 11));
                lstWordTables.Add(new WordDocumentTable(1, 3, 12));

                lstWordTables.Add(new WordDocumentTable(1, 4, 5));
                lstWordTables.Add(new WordDocumentTable(1, 4, 6));
                lstWordTables.Add(new WordDocumentTable(1, 4, 7));
                lstWordTables.Add(new WordDocumentTable(1, 4, 8));
                lstWordTables.Add(new WordDocumentTable(1, 4, 9));
                lstWordTables.Add(new WordDocumentTable(1, 4, 10));
                lstWordTables.Add(new WordDocumentTable(1, 4, 11));
                lstWordTables.Add(new WordDocumentTable(1, 4, 12));

                lstWordTables.Add(new WordDocumentTable(1, 5, 5));
                lstWordTables.Add(new WordDocumentTable(1, 5, 6));
                lstWordTables.Add(new WordDocumentTable(1, 5, 7));
                lstWordTables.Add(new WordDocumentTable(1, 5, 8));
                lstWordTables.Add(new WordDocumentTable(1, 5, 9));
                lstWordTables.Add(new WordDocumentTable(1, 5, 10));
                lstWordTables.Add(new WordDocumentTable(1, 5, 11));
                lstWordTables.Add(new WordDocumentTable(1, 5, 12));
                //是否免职	            0═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 6));
                //职务层次	            0═ 2 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 7));
                //专业技术职务	        0═ 4 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 8));
                //排序号	                3═ 1 ║
                lstWordTables.Add(new WordDocumentTable(1, 1, 3));
                //图片                6═ 0 ║
                lstWordTables.Add(new WordDocumentTable(0, 6, 0));

                // (1,1,3), listed near the end, goes through the general branch because row 3 is
                // below tableexp, so its value follows the experience block in the output.
                return lstWordTables;
            }
        }

        //------没有培训经历的数据字典
        private List<WordDocumentTable> WordDocumentNoPeixunTables
        {
            // Layout for two-table documents whose second table contains "称谓" in row 3, cell 1:
            // the experience block starts one row earlier, at row 4, and table 1 row 2 is read
            // last instead of after row 1.
            get
            {
                List<WordDocumentTable> lstWordTables = new List<WordDocumentTable>();
                //------领导干部信息采集表

                //姓名                  0═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 0));
                //民族                                0═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 3, 0));
                //出生日期（天）                     0═ 5 ║
                lstWordTables.Add(new WordDocumentTable(0, 5, 0));
                //曾用名                          1═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 1));
                //籍贯                                1═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 3, 1));
                //出生地                              2═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 2));
                //出生日期（月）                     2═ 5 ║
                lstWordTables.Add(new WordDocumentTable(0, 5, 2));
                //出生日期年                     3═ 5 ║
                lstWordTables.Add(new WordDocumentTable(0, 5, 1));
                //入党时间                         2═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 3, 2));
                //出生日期（年）                     4═ 2 ║
                lstWordTables.Add(new WordDocumentTable(0, 2, 4));
                //参加工作时间（月份）                         4═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 2, 5));
                //健康（月份）                         4═ 4 ║
                lstWordTables.Add(new WordDocumentTable(0, 4, 4));
                //参加工作时间（月份）                         4═ 5 ║
                lstWordTables.Add(new WordDocumentTable(0, 4, 5));
                //信息出处                        3═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 3));
                //现任职务                        3═ 3 ║
                lstWordTables.Add(new WordDocumentTable(0, 3, 3));
                //学历学位(高中毕业)               9═ 1 ║

                lstWordTables.Add(new WordDocumentTable(0, 1, 9));

                // These two rows hit the tableindx and tablecol branches; (1,1,2), listed last,
                // still hits the tablepol branch because tablepol stays 2 for this layout.
                lstWordTables.Add(new WordDocumentTable(1, 1, 0));
                lstWordTables.Add(new WordDocumentTable(1, 1, 1));

                //简历汇总
                lstWordTables.Add(new WordDocumentTable(1, 1, 4));
                //年月
                lstWordTables.Add(new WordDocumentTable(1, 1, 5));
                //身份
                lstWordTables.Add(new WordDocumentTable(1, 1, 6));
                //地区
                lstWordTables.Add(new WordDocumentTable(1, 1, 7));
                //单位名称
                lstWordTables.Add(new WordDocumentTable(1, 1, 8));
                //部门
                lstWordTables.Add(new WordDocumentTable(1, 1, 9));
                //职务1
                lstWordTables.Add(new WordDocumentTable(1, 1, 10));
                //职务2
                lstWordTables.Add(new WordDocumentTable(1, 1, 11));
                //年月
                lstWordTables.Add(new WordDocumentTable(1, 2, 4));
                //身份
                lstWordTables.Add(new WordDocumentTable(1, 2, 5));
                //地区
                lstWordTables.Add(new WordDocumentTable(1, 2, 6));
                //单位名称
                lstWordTables.Add(new WordDocumentTable(1, 2, 7));
                //部门
                lstWordTables.Add(new WordDocumentTable(1, 2, 8));
                //职务1
                lstWordTables.Add(new WordDocumentTable(1, 2, 9));
                //职务2
                lstWordTables.Add(new WordDocumentTable(1, 2, 10));
                //职务2
                lstWordTables.Add(new WordDocumentTable(1, 2, 11));
                //年月
                lstWordTables.Add(new WordDocumentTable(1, 3, 4));
                //身份
                lstWordTables.Add(new WordDocumentTable(1, 3, 5));
                //地区
                lstWordTables.Add(new WordDocumentTable(1, 3, 6));
                //单位名称
                lstWordTables.Add(new WordDocumentTable(1, 3, 7));
                //部门
                lstWordTables.Add(new WordDocumentTable(1, 3, 8));
                //职务1
                lstWordTables.Add(new WordDocumentTable(1, 3, 9));
                //职务2
                lstWordTables.Add(new WordDocumentTable(1, 3, 10));
                //职务2
                lstWordTables.Add(new WordDocumentTable(1, 3, 11));
                //年月
                lstWordTables.Add(new WordDocumentTable(1, 4, 4));
                //身份
                lstWordTables.Add(new WordDocumentTable(1, 4, 5));
                //地区
                lstWordTables.Add(new WordDocumentTable(1, 4, 6));
                //单位名称
                lstWordTables.Add(new WordDocumentTable(1, 4, 7));
                //部门
                lstWordTables.Add(new WordDocumentTable(1, 4, 8));
                //职务1
                lstWordTables.Add(new WordDocumentTable(1, 4, 9));
                //职务2
                lstWordTables.Add(new WordDocumentTable(1, 4, 10));
                //职务2
                lstWordTables.Add(new WordDocumentTable(1, 4, 11));
                //年月
                lstWordTables.Add(new WordDocumentTable(1, 5, 4));
                //身份
                lstWordTables.Add(new WordDocumentTable(1, 5, 5));
                //地区
                lstWordTables.Add(new WordDocumentTable(1, 5, 6));
                //单位名称
                lstWordTables.Add(new WordDocumentTable(1, 5, 7));
                //部门
                lstWordTables.Add(new WordDocumentTable(1, 5, 8));
                //职务1
                lstWordTables.Add(new WordDocumentTable(1, 5, 9));
                //职务2
                lstWordTables.Add(new WordDocumentTable(1, 5, 10));
                //职务2
                lstWordTables.Add(new WordDocumentTable(1, 5, 11));
                //是否免职	            0═ 1 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 6));
                //职务层次	            0═ 2 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 7));
                //专业技术职务	        0═ 4 ║
                lstWordTables.Add(new WordDocumentTable(0, 1, 8));
                //排序号	                3═ 1 ║
                lstWordTables.Add(new WordDocumentTable(1, 1, 2));
                //图片                6═ 0 ║
                lstWordTables.Add(new WordDocumentTable(0, 6, 0));


                return lstWordTables;
            }
        }


        /// <summary>
        /// 提取Word文档中表格执行的数据
        /// </summary>
        /// <param name="PobjData">Word文档数据</param>
        /// <param name="wordPath">Word文档路径</param>
        /// <returns>Word文档中表格执行的数据</returns>
        public string ExtractTableData(byte[] PobjData, String wordPath)
        {
            // Everything runs inside one try: a missing table, an out-of-range row or cell index,
            // a failed cast or an unreadable document makes the method return "" rather than a
            // partial string.
            try
            {

                string ExtractTableData;
                ExtractTableData = "";
                // blzx records that the experience cutoff row has been found, Agfrow holds that
                // row (0 until then), and bl is cleared only by the "称谓" layout to request one
                // extra separator before the experience block.
                bool blzx = false;
                int Agfrow = 0;
                bool bl = true;
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(PobjData))
                {
                    Word.Document wordDoc = new Word.Document(stream);
                    // GetChildNodes with deep set to true also counts tables nested inside cells,
                    // so a nested table changes which layout is chosen.
                    int tablesnum = wordDoc.GetChildNodes(Word.NodeType.Table, true).Count;

                    //选择模板后，根据不同的模板从相应的模板中取值
                    List<WordDocumentTable> arrWordDocTables = new List<WordDocumentTable>();//使用的集合

                    #region 判断使用的模板特征

                    //声明使用的表格参数
                    int ylreturn = 0;
                    // Defaults; each branch below overwrites what its layout needs, except that
                    // the "称谓" case keeps tablepol at 2.
                    int tableindx = 0;
                    int tablecol = 1;
                    int tableexp = 5;
                    int tablepol = 2;

                    // Exactly two tables select one of the two two-table layouts; the "称谓" test
                    // decides which.
                    if (tablesnum == 2)//两个表格时，一定是专业技术人员表格
                    {
                        ylreturn = 1;
                        tableindx = 0;
                        tablecol = 1;
                        // getcrvalue parses the same bytes again; half-width spaces, full-width
                        // spaces and CRLF are removed before the test, so spacing inside the label
                        // does not affect it.
                        string lxzx = getcrvalue(PobjData).Replace(" ", "").Replace("　", "").Replace("\r\n", "");
                        if (lxzx.Contains("称谓"))
                        {
                            // Besides the layout, clearing bl makes the first experience entry
                            // emit one extra "\",\"", i.e. an empty field before the block.
                            tableexp = 4;
                            bl = false;
                            arrWordDocTables = WordDocumentNoPeixunTables;
                        }
                        else
                        {
                            tableexp = 5;
                            tablepol = 2;
                            arrWordDocTables = WordDocumentTables;
                        }

                    }
                    else//一个表格时，一定是领导干部表格
                    {
                        // Reached for any table count other than two, not only one; table 0 rows
                        // 10 to 12 and rows 15 onward then take the layout-dependent roles.
                        ylreturn = 0;
                        tableindx = 10;
                        tablecol = 11;
                        tablepol = 12;
                        tableexp = 15;
                        arrWordDocTables = WordDocumentSingleTables;
                    }

                    #endregion

                    //确定使用的模板后遍例使用的字段取值
                    foreach (WordDocumentTable objWordDocTable in arrWordDocTables)
                    {
                        // Each entry fetches its table again by index; cellData starts as the
                        // whole table's text and only keeps that value when the lookup below is
                        // skipped.
                        Word.Tables.Table wordTable = (Word.Tables.Table)wordDoc.GetChild(NodeType.Table, objWordDocTable.TableID, true);//取出当前字段所在的表格
                        string cellData = wordTable .Range.Text;
                        //取照片（比较方式同时支持doc和Docx格式） 

                        if (objWordDocTable.ColumnID == 6 && objWordDocTable.TableID == 0 && objWordDocTable.RowID == 0)
                        {
                            // The photo entry (0,6,0) looks for a picture in table 0: .docx files
                            // are searched for DrawingML nodes, any other extension for Shape
                            // nodes.
                            string fileType = Path.GetExtension(wordPath);
                            if (fileType.Equals(".docx", StringComparison.OrdinalIgnoreCase))
                            {
                                NodeCollection aa = wordTable.GetChildNodes(NodeType.DrawingML, true);
                                if (aa.Count > 0)
                                {
                                    Aspose.Words.Drawing.DrawingML gparams = (Aspose.Words.Drawing.DrawingML)aa[0];
                                    // Only the first picture found is saved, to wordPath with its
                                    // extension changed, e.g. C:\in\a.docx becomes C:\in\a.pic; a
                                    // table without a picture saves nothing.
                                    gparams.ImageData.Save(Path.ChangeExtension(wordPath, ".pic"));
                                }
                            }
                            else
                            {
                                NodeCollection aa = wordTable.GetChildNodes(NodeType.Shape, true);
                                if (aa.Count > 0)
                                {
                                    Aspose.Words.Drawing.Shape shape4 = (Aspose.Words.Drawing.Shape)aa[0];
                                    shape4.ImageData.Save(Path.ChangeExtension(wordPath, ".pic"));
                                }
                            }

                        }
                        else
                        {
                            // Until the cutoff row is known, every entry with a column above 0 is
                            // read from the document.
                            if (Agfrow == 0)
                            {
                                if (objWordDocTable.ColumnID > 0)
                                {
                                    if (objWordDocTable.RowID == 0)
                                    {
                                        // For row 0 the index goes into the table's flat cell
                                        // list, which starts with the first row's cells; if that
                                        // row has fewer than ColumnID + 1 cells, the index runs on
                                        // into the next row.
                                        NodeCollection aa = wordTable.GetChildNodes(NodeType.Cell, true);
                                        cellData = aa[objWordDocTable.ColumnID].ToTxt();
                                    }
                                    else
                                    {
                                        // The row list is deep too, so rows of a table nested in
                                        // this one are counted in document order.
                                        NodeCollection aa = wordTable.GetChildNodes(NodeType.Row, true);
                                        Aspose.Words.Tables.Row bb = (Aspose.Words.Tables.Row)aa[objWordDocTable.RowID];
                                        cellData = bb.Cells[objWordDocTable.ColumnID].ToTxt();
                                    }
                                }
                            }
                            else
                            {
                                // Once Agfrow is set, only entries whose RowID is at most Agfrow
                                // are read, whatever their table; the others keep the whole-table
                                // text and, in the experience branch, add nothing.
                                if (objWordDocTable.ColumnID > 0 && objWordDocTable.MiRowID <= Agfrow)
                                {
                                    if (objWordDocTable.RowID == 0)
                                    {
                                        NodeCollection aa = wordTable.GetChildNodes(NodeType.Cell, true);
                                        cellData = aa[objWordDocTable.ColumnID].ToTxt();
                                    }
                                    else
                                    {
                                        NodeCollection aa = wordTable.GetChildNodes(NodeType.Row, true);
                                        Aspose.Words.Tables.Row bb = (Aspose.Words.Tables.Row)aa[objWordDocTable.RowID];
                                        cellData = bb.Cells[objWordDocTable.ColumnID].ToTxt();
                                    }
                                }
                            }
                        }

                        // Row 0, column 5 of table 0: parentheses become full-width, only the text
                        // before the first '（' is kept, then dots and spaces are removed. Example:
                        // "1234.56 (7)" becomes "1234.56 （7）", is cut to "1234.56 " and ends as
                        // "123456".
                        if (objWordDocTable.RowID == 0 && objWordDocTable.ColumnID == 5 && objWordDocTable.TableID == 0)
                        {
                            cellData = cellData.Replace("\r\n", "").Replace('(', '（').Replace(')', '）');
                            ExtractTableData = ExtractTableData + cellData.Split('（')[0].Replace(".", "").Replace(" ", "") + "\",\"";
                        }
                        else if (objWordDocTable.TableID == 0 && objWordDocTable.ColumnID == 1 && objWordDocTable.RowID == 9)
                        {
                            // getjl regroups the multi-line text of row 9 so each output line
                            // starts with a number, a "（其间：" note, or names 常委, 委员 or 代表.
                            ExtractTableData = ExtractTableData + getjl(cellData) + "\",\"";
                        }
                        else if (objWordDocTable.TableID == 0 && objWordDocTable.ColumnID == 2 && objWordDocTable.RowID == 4)
                        {
                            // Rows 4 and 5 of columns 2 and 4 form pairs: row 4 ends with '@'
                            // instead of a separator, so each pair becomes one field such as
                            // "a#b@c", with line breaks turned into '#'.
                            ExtractTableData = ExtractTableData + cellData.Replace("\r\n", "#") + "@";
                        }
                        else if (objWordDocTable.TableID == 0 && objWordDocTable.ColumnID == 2 && objWordDocTable.RowID == 5)
                        {
                            ExtractTableData = ExtractTableData + cellData.Replace("\r\n", "#") + "\",\"";
                        }
                        else if (objWordDocTable.TableID == 0 && objWordDocTable.ColumnID == 4 && objWordDocTable.RowID == 4)
                        {
                            ExtractTableData = ExtractTableData + cellData.Replace("\r\n", "#") + "@";
                        }
                        else if (objWordDocTable.TableID == 0 && objWordDocTable.ColumnID == 4 && objWordDocTable.RowID == 5)
                        {
                            ExtractTableData = ExtractTableData + cellData.Replace("\r\n", "#") + "\",\"";
                        }
                        else if (objWordDocTable.TableID == 0 && objWordDocTable.ColumnID == 1 && objWordDocTable.RowID == 3)
                        {
                            // After this value four empty fields are inserted, so every later
                            // field in the output moves four positions.
                            ExtractTableData = ExtractTableData + cellData.Replace("\r\n", "") + "\",\"\",\"\",\"\",\"\",\"";
                        }
                        else if (objWordDocTable.TableID == 0 && objWordDocTable.ColumnID == 1 && objWordDocTable.RowID == 2)
                        {
                            // Line breaks and dots are removed, e.g. "12.34" becomes "1234"; the
                            // next branch does the same for column 3 of row 2.
                            ExtractTableData = ExtractTableData  + cellData.Replace("\r\n", "").Replace(".", "") + "\",\"";
                        }
                        else if (objWordDocTable.TableID == 0 && objWordDocTable.ColumnID == 3 && objWordDocTable.RowID == 2)
                        {
                            ExtractTableData = ExtractTableData + cellData.Replace("\r\n", "").Replace(".", "") + "\",\"";
                        }
                        else if (objWordDocTable.TableID == ylreturn && objWordDocTable.ColumnID == 1 && objWordDocTable.RowID == tableindx)
                        {
                            // These three branches follow the layout values chosen above: table 1
                            // rows 0, 1 and 2 in the two-table layouts, table 0 rows 10, 11 and 12
                            // in the single layout. The earlier fixed table-0 branches take
                            // precedence when both would match.
                            ExtractTableData = ExtractTableData + cellData.Replace("\r\n", "@") + "\",\"";
                        }
                        else if (objWordDocTable.TableID == ylreturn && objWordDocTable.ColumnID == 1 && objWordDocTable.RowID == tablecol)
                        {
                            // "等次" is removed wherever it occurs, e.g. "优秀等次" becomes "优秀".
                            ExtractTableData = ExtractTableData + cellData.Replace("\r\n", "").Replace("等次", "") + "\",\"";
                        }
                        else if (objWordDocTable.TableID == ylreturn && objWordDocTable.ColumnID == 1 && objWordDocTable.RowID == tablepol)
                        {
                            ExtractTableData = ExtractTableData + cellData.Replace("\r\n", "") + "\",\"";
                        }
                        else if (objWordDocTable.TableID == ylreturn && objWordDocTable.ColumnID >= 1 && objWordDocTable.RowID >= tableexp)
                        {
                            // Runs once, on the first experience entry of the "称谓" layout.
                            if (!bl)
                            {
                                ExtractTableData += "\",\"";
                                bl = true;
                            }
                            if (!blzx)//若果不是空，找到位置“机关意见”的位置交付，否则继续往下执行
                            {
                                // The cutoff is the first experience row whose cell is empty or
                                // contains "机关意见" after its first character; a match at position 0
                                // is not counted. Because entries run column by column, this is
                                // normally found while scanning column 1.
                                if (string.IsNullOrEmpty(cellData.Replace("\r\n", "")) || cellData.IndexOf("机关意见") > 0)
                                {
                                    Agfrow = objWordDocTable.RowID;
                                    blzx = true;
                                }
                            }
                            //创建行
                            if (objWordDocTable.RowID == Agfrow && Agfrow > 0)
                            {
                                // When the cutoff cell holds "机关意见", Agfrow moves back one row and
                                // the cell is emptied, so later columns close on the row above.
                                if (cellData.IndexOf("机关意见") > 0)//当在这行中有“机关意见”标识时就需要先行回退再执行一遍当前行的操作
                                {
                                    Agfrow--;
                                    cellData = "";
                                }
                                if (objWordDocTable.ColumnID == 3)//处理年龄栏，由年龄推算出生年月
                                {
                                    int age;
                                    // Age cells such as "45岁" are parsed after removing "岁"; text
                                    // that does not parse, or 0, yields just "@".
                                    int.TryParse(cellData.Replace("\r\n", "").Replace("岁", ""), out age);
                                    if (age == 0)
                                    {
                                        cellData = "@";
                                    }
                                    else
                                    {
                                        // Otherwise the birth year is taken as the current year
                                        // minus the age, followed by "01"; age 45 gives the year
                                        // 45 years back plus "01".
                                        string yzdata = (DateTime.Now.Year - age).ToString() + "01";
                                        cellData = yzdata + "@";
                                    }
                                }
                                else if (objWordDocTable.ColumnID == 4)//处理单位栏，去除空格
                                {
                                    cellData = cellData.Replace("\r\n", "").Replace(" ", "") + "@";
                                }
                                else
                                {
                                    cellData = cellData.Replace("\r\n", "") + "@";
                                }
                                // The cutoff row closes a column: its value, possibly empty, is
                                // followed by "@@@@@\",\"". If no cutoff is ever found, the block
                                // writes no separator at all and its values run together joined by
                                // '@'.
                                ExtractTableData = ExtractTableData + cellData.Replace("\r\n", "") + "@@@@@\",\"";
                            }
                            else if (objWordDocTable.RowID <= Agfrow || Agfrow <= 0)
                            {
                                // Rows before the cutoff, or every row while none is known, add
                                // their value followed by '@'; column 3 is converted from age as
                                // in the closing case.
                                if (objWordDocTable.ColumnID == 3)
                                {
                                    int age;
                                    int.TryParse(cellData.Replace("\r\n", "").Replace("岁", ""), out age);
                                    if (age == 0)
                                    {
                                        ExtractTableData += "@";
                                    }
                                    else
                                    {
                                        string yzdata = (DateTime.Now.Year - age).ToString() + "01";
                                        ExtractTableData = ExtractTableData + yzdata + "@";
                                    }
                                }
                                else if (objWordDocTable.ColumnID == 4)
                                {
                                    // Column 4 loses line breaks and spaces, so "A B" becomes
                                    // "AB@".
                                    ExtractTableData = ExtractTableData + cellData.Replace("\r\n", "").Replace(" ", "") + "@";
                                }
                                else
                                {
                                    ExtractTableData = ExtractTableData + cellData.Replace("\r\n", "") + "@";
                                }
                            }
                      
                        }
                        else if (objWordDocTable.RowID == 7 && objWordDocTable.ColumnID == 1 && objWordDocTable.TableID == 0)//兼职工作直接删除[7,1]
                        {
                            // (0,1,7) and (0,1,8) contribute nothing, not even a separator, so
                            // they do not occupy a field.
                            continue;
                        }
                        else if (objWordDocTable.RowID == 8 && objWordDocTable.ColumnID == 1 && objWordDocTable.TableID == 0)//社会团体直接删除[8,1]
                        {
                            continue;
                        }
                        else if (objWordDocTable.ColumnID == 6 && objWordDocTable.TableID == 0 && objWordDocTable.RowID == 0)//获取照片单独处理
                        {
                            // The photo was already written to its .pic file above and takes no
                            // field in the string.
                            continue;
                        }
                        else//常规处理
                        {
                            // All other entries: line breaks and tabs removed, value followed by
                            // "\",\"".
                            ExtractTableData = ExtractTableData +cellData.Replace("\r\n", "").Replace("\t", "") + "\",\"";
                        }
                       
                    }
                }

                // Every value is followed by "\",\"" with no quote at the very start, so two plain
                // fields a and b give a","b"," .
                return ExtractTableData;
            }
            catch (Exception)
            {
                return "";


            }

        }
        #region 年份分隔符转换(暂时没用)
        /// <summary>
        /// 修改框体
        /// </summary>
        /// <param name="cellData"></param>
        /// <returns></returns>
        private string getniantong(string cellData)
        {
            string str = cellData;
            bool rename = false;
            string[] strar = str.Split('、');
            if (strar.Length != 0)
            {
                if (strar[0].Length != 4)
                {
                    rename = true;
                }
            }
            if (rename)
                str = str.Replace('、', '，');
            return str;
        }
        #endregion
        /// <summary>
        /// 确认文档类型
        /// </summary>
        /// <param name="PobjData">Word文档数据</param>
        /// <returns>专业类型</returns>
        private string getcrvalue(byte[] PobjData)
        {
            // Parses the bytes again and returns the text of row 3, cell 1 of the second table;
            // called only when the document has exactly two tables.
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream(PobjData))
            {
                Word.Document wordDoc = new Word.Document(stream);
                Word.Tables.Table tab = (Word.Tables.Table)wordDoc.GetChild(NodeType.Table, 1, true);
                string cellData = tab.Range.Text;
                NodeCollection aa = tab.GetChildNodes(NodeType.Row, true);
                // A second table with fewer than four rows throws here, which ExtractTableData
                // turns into "".
                cellData = ((Aspose.Words.Tables.Row)aa[3]).Cells[1].ToTxt();
                return cellData;
            }

        }
        /// <summary>
        /// 合并学习时间段
        /// </summary>
        /// <param name="jlinfo"></param>
        /// <returns></returns>
        private string getjl(string jlinfo)
        {
            // Splits the text at CRLF and rebuilds it: the first piece starts the result, and each
            // later piece either starts a new line or is appended directly to the current one.
            // Null or empty input returns "".
            string result = string.Empty;
            if (!string.IsNullOrEmpty(jlinfo))
            {
                jlinfo = jlinfo.Replace("\r\n", "#");
                string[] strs = jlinfo.Split('#');
                for (int i = 0; i < strs.Length; i++)
                {
                    if (i == 0)
                    {
                        result += strs[i];
                    }
                    else
                    {
                        // Pieces naming 常委, 委员 or 代表 always start a new line, whatever they begin
                        // with.
                        if (strs[i].Contains("常委") || strs[i].Contains("委员") || strs[i].Contains("代表"))
                        {
                            result = result + "\r\n" + strs[i];
                        }
                        else
                        {
                            // A piece longer than four characters starts a new line when its first
                            // four characters are "（其间：" or parse as an integer; shorter pieces
                            // and pieces starting with other text continue the previous line.
                            // Example: "1234.5 A", "XYZW", "5678.9 B" become "1234.5 AXYZW" and
                            // "5678.9 B" on two lines.
                            if (strs[i].Length > 4)//兼用“（其间”的情况
                            {
                                string temp = strs[i].Substring(0, 4);
                                int year;
                                if (temp.Equals("（其间："))
                                {
                                    result = result + "\r\n" + strs[i];
                                }
                                else if (!int.TryParse(temp, out year))//不是年份开始而是其他单位开始说明前面是在读
                                {
                                    result += strs[i];
                                }
                                else
                                {
                                    result = result + "\r\n" + strs[i];
                                }
                            }
                            else
                                result += strs[i];
                        }
                    }
                }
            }
            return result;
        }
    }
}
