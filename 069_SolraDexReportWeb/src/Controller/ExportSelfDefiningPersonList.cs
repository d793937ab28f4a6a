/*
 * Handles a request that exports a chosen list of people as an Excel workbook and gives the saved
 * file name to the view. Execute builds a DataTable whose columns are the requested column codes.
 * It fills the table either from JSON rows posted in listData or, when A00s is given, from a query
 * that GetPersonDtByColAndA00 assembles from BAP_SelfDefining_ColumnSet metadata. With split set,
 * the rows are divided into one table per B00 value, named by the unit name looked up in B01.
 * CreateExcelAndSave then writes each table to a worksheet, using per-column dictionaries keyed by
 * column code for caption, visibility, width, alignment, break positions and data type. It saves
 * an .xls file under the application's Temp folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Report.Data;
using Newtonsoft.Json.Linq;
using AsposeCream = Aspose.Cells;
using SolraDex.ezWeb;

using NVelocity.Context;

namespace SolraDex.Report.Web.Controller
{
    /// <summary>
    /// 导出自定义名册(人员名册)
    /// </summary>
    class ExportSelfDefiningPersonList : SolraDex.ezWeb.Controller.Action
    {

        /// <summary>
        /// ExistColumns is the only required parameter, because its request value is dereferenced
        /// directly while the others fall back to "". Its order defines the column order of the
        /// table built from JSON.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //grid上的纳入名册的人员数据
            string listData = request["listData"] ?? "";
            //导出列(选定的)
            string ExistColumns = request["ExistColumns"].ToString().TrimEnd(',');
            //是否按单位拆分
            string split = request["split"] ?? "";
            //按选定的(逗号分隔)列 显示人员名册
            string[] listColumns = ExistColumns.Split(',');

            //点击输出的数据 A00
            string A00s = request["A00s"] ?? "";

            //导出列(不包含在json未的数据)-----自定义查询时
            ArrayList listExportColumns = new ArrayList();
            //数据库配置成的导出列
            Dictionary<String, String> columnSet = GetColumnSet();

            // ds holds one DataTable per worksheet that CreateExcelAndSave will write.
            DataSet ds = new DataSet();
            DataTable dt = new DataTable("自定义名册");
            // Columns are named by the raw codes. For example, "A0101,B00," loses its trailing
            // comma and yields the columns A0101 and B00, both of string type.
            for (int i = 0; i < listColumns.Length; i++)
            {
                dt.Columns.Add(listColumns[i]);
            }

            // An empty A00s means the rows come from the posted grid JSON. Otherwise they are read
            // again from the database for the given A00 keys.
            if (A00s == "")
            {
                // listData must hold a JSON array of objects in this branch, since the "" fallback
                // cannot be parsed as an array.
                JArray jsonA01 = JArray.Parse(listData);
                //保存人员名册的JSON数据
                for (int i = 0; i < jsonA01.Count; i++)
                {                  
                    JObject jsonCells = (JObject)jsonA01[i];
                    IEnumerable<JProperty> props = jsonCells.Properties();
                    DataRow dr = dt.NewRow();
                    foreach (var p in props)
                    {
                        // A property is copied only when it is both a configured code in columnSet
                        // and one of the selected columns. Every other property is ignored, and a
                        // column with no matching property stays DBNull in the row.
                        if (columnSet.ContainsKey(p.Name) && Array.IndexOf(listColumns, p.Name) > -1)
                        {
                            dr[p.Name] = p.Value;
                        }
                    }
                    // A new row is added to dt from the collected values.
                    dt.Rows.Add(dr.ItemArray);
                }
            }
            else
            {
                // dt is replaced by the query result. Its columns are aliased by code but ordered
                // by Corder from the column settings, not by the order in ExistColumns.
                dt = GetPersonDtByColAndA00(ExistColumns, A00s);
            }
            // Splitting reads dt.Rows[i]["B00"], so the table must contain a B00 column whenever
            // split is non-empty and there are rows.
            if (split != "")
            {
                // B00s collects the distinct unit codes in first-seen order, each one followed by
                // a comma. The leading comma added in the test forces whole-entry matches: ",12,"
                // is not found in ",112,".
                string B00s = "";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string b00 = dt.Rows[i]["B00"].ToString();
                    if (("," + B00s).IndexOf("," + b00 + ",") == -1)
                    {
                        B00s += b00 + ",";
                    }
                }
                // The final comma is dropped before splitting. With no rows, the array holds one
                // empty code, so the loop still runs once and adds one table with no rows.
                string[] B00Array = B00s.Length > 0 ? B00s.Substring(0, B00s.Length - 1).Split(',') : new string[] { "" };
                for (int i = 0; i < B00Array.Length; i++)
                {
                    string b00 = B00Array[i];
                    // Single quotes are doubled so the code stays a valid string literal inside
                    // the DataTable.Select filter expression.
                    DataRow[] tempRows = dt.Select("B00='" + b00.Replace("'", "''") + "'");

                    // Clone copies only the schema. Rows are then added by their values, because a
                    // DataRow can belong to only one table.
                    DataTable tempDt = dt.Clone();
                    // The table name becomes the worksheet name in CreateExcelAndSave.
                    tempDt.TableName = getUnitName(b00);
                    foreach (DataRow tempRow in tempRows)
                    {
                        tempDt.Rows.Add(tempRow.ItemArray);
                    }
                    ds.Tables.Add(tempDt);
                }
            }
            else
            {
                // Without splitting, a full copy (schema and rows) becomes the single worksheet
                // under the fixed list title.
                DataTable tempDt = dt.Copy();
                tempDt.TableName = "自定义名册";
                ds.Tables.Add(tempDt);
            }




            #region 生成自定义名册excel
            // listName stays "" when there are no rows.
            string listName = "";
            int listCount = dt.Rows.Count;
            // The pattern matches full-width parentheses greedily, from the first opening bracket
            // to the last closing one, so the bracket text and everything between the brackets is
            // removed.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"（.*）", System.Text.RegularExpressions.RegexOptions.Multiline);//修改文件名称拼写

            if (listCount > 0)
            {
                // The first row's A0101 value, without HTML line-break tags, names the file. One
                // row gives "name_", and N rows give "name等N名同志_".
                listName = dt.Rows[0]["A0101"].ToString().Replace("<br/>", "").Replace("</br>", "") + "_";
                if (listCount > 1)
                {
                    listName = dt.Rows[0]["A0101"].ToString().Replace("<br/>", "").Replace("</br>", "") + "等" + listCount + "名同志_";
                }
                listName = reg.Replace(listName, "");//去掉（）里的汉字
                listName += "自定义名册";
                // A second-resolution timestamp is appended, so exports made in different seconds
                // get different names.
                listName += DateTime.Now.ToString("yyyyMMddHHmmss");
                // Any character that is not allowed in a file name is replaced with '_' before the
                // name is used as a path.
                listName = ToFileName(listName);
            }

            // The workbook is written under listName, and the same name is returned.
            string result = CreateExcelAndSave(ds, listColumns, listName);
            #endregion

            // The view reads the generated file name from the "block" context entry.
            form.Ctx.Put("block", listName);

            return mapping.FindForward("success");
        }



        /// <summary>
        /// 创建并保存Excel
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="strArray">要导出列</param>
        /// <param name="saveFileName">保存到服务器上的文件名</param>
        /// <returns></returns>
        private string CreateExcelAndSave(DataSet ds, string[] strArray, string saveFileName)
        {

            // saveFileName is used without an extension; ".xls" is appended only when saving.
            string excelFileName = saveFileName;

            string savePath = Constant.AppPath + "modules\\Report\\doc\\Temp";

            // The "UnitMC" SQL info supplies comma-separated widths and alignments that override
            // the database settings for ten fixed column codes.
            out_SQLInfo sql = MingCeData.CreateSQL("UnitMC");

            Dictionary<String, String> columnSet = GetColumnSet();
            // Every column of every table must be present in columnSet, columnVisible,
            // columnWidth, columnNewLine, columnSpace and column_DataType, and each visible column
            // also in columnPlaces. Otherwise the indexer lookups below throw. Because the loaders
            // swallow query errors, a failed load shows up here as a missing key.
            Dictionary<String, int> columnWidth = GetColumnWidth(sql.ColumnsWidth);
            Dictionary<String, String> columnPlaces = GetColumnPlaces(sql.ColumnsPlace);
            Dictionary<String, String> columnVisible = GetColumnVisible();
            Dictionary<String, int> columnNewLine = GetColumnNewLine();
            Dictionary<String, int> columnSpace = GetColumnSpace();
            Dictionary<String, String> column_DataType = GetColumn_DataType();

            string licFile = HttpContext.Current.Server.MapPath(@"//bin//cellLic.lic");
            AsposeCream.License license = new AsposeCream.License();
            // The component license is loaded from bin\cellLic.lic before any workbook is created.
            license.SetLicense(licFile);

            AsposeCream.Worksheet CurrentSheet = null;//工作表
            AsposeCream.Workbook workbook = new AsposeCream.Workbook();//工作薄


            // Each table in ds is written to the worksheet at index t, which is landscape and
            // named after the table.
            for (int t = 0; t < ds.Tables.Count; t++)
            {
                DataTable dt = ds.Tables[t];
                workbook.Worksheets.Add();
                CurrentSheet = workbook.Worksheets[t];

                CurrentSheet.PageSetup.Orientation = AsposeCream.PageOrientationType.Landscape; //页面方向为横向
                CurrentSheet.Name = dt.TableName;

                AsposeCream.Cells cells = CurrentSheet.Cells;//单元格

                AsposeCream.Style checkstyle = workbook.Styles[workbook.Styles.Add()];//通过工作表新增样式
                AsposeCream.Style textstyle = workbook.Styles[workbook.Styles.Add()];
                AsposeCream.Style textstylecenter = workbook.Styles[workbook.Styles.Add()];
                AsposeCream.Style textstyleright = workbook.Styles[workbook.Styles.Add()];
                AsposeCream.Style textstyledistributed = workbook.Styles[workbook.Styles.Add()];
                AsposeCream.Style textstyleHead = workbook.Styles[workbook.Styles.Add()];
                AsposeCream.Style textstyleBoder1HeadLR = workbook.Styles[workbook.Styles.Add()];



                textstyle.HorizontalAlignment = AsposeCream.TextAlignmentType.Center;//单元格水平对齐设置
                textstyle.VerticalAlignment = AsposeCream.TextAlignmentType.Top;//单元格上下对齐设置               
                textstyle.IsTextWrapped = true;//单元格文本自动换行

                checkstyle.HorizontalAlignment = AsposeCream.TextAlignmentType.Left;
                checkstyle.VerticalAlignment = AsposeCream.TextAlignmentType.Top;
                checkstyle.IsTextWrapped = true;

                textstylecenter.HorizontalAlignment = AsposeCream.TextAlignmentType.Right;
                textstylecenter.VerticalAlignment = AsposeCream.TextAlignmentType.Top;
                textstylecenter.IsTextWrapped = true;

                textstyleright.HorizontalAlignment = AsposeCream.TextAlignmentType.Justify;
                textstyleright.VerticalAlignment = AsposeCream.TextAlignmentType.Top;
                textstyleright.IsTextWrapped = true;

                // The header styles are vertically centred and have a thin bottom border.
                textstyleHead.HorizontalAlignment = AsposeCream.TextAlignmentType.Center;
                textstyleHead.VerticalAlignment = AsposeCream.TextAlignmentType.Center;
                textstyleHead.Borders[AsposeCream.BorderType.BottomBorder].LineStyle = AsposeCream.CellBorderType.Thin;
                textstyleHead.IsTextWrapped = true;

                textstyleBoder1HeadLR.HorizontalAlignment = AsposeCream.TextAlignmentType.Right;
                textstyleBoder1HeadLR.VerticalAlignment = AsposeCream.TextAlignmentType.Center;
                textstyleBoder1HeadLR.Borders[AsposeCream.BorderType.BottomBorder].LineStyle = AsposeCream.CellBorderType.Thin;
                textstyleBoder1HeadLR.IsTextWrapped = true;

                textstyledistributed.HorizontalAlignment = AsposeCream.TextAlignmentType.Left;
                textstyledistributed.VerticalAlignment = AsposeCream.TextAlignmentType.Center;
                textstyledistributed.Borders[AsposeCream.BorderType.BottomBorder].LineStyle = AsposeCream.CellBorderType.Thin;
                textstyledistributed.IsTextWrapped = true;


                //生成Excel表格表头
                for (int i = 0, l = 0; i < dt.Columns.Count; i++)
                {
                    string Cname = columnSet[dt.Columns[i].ToString()];
                    string Visible = columnVisible[dt.Columns[i].ToString()];
                    string Width = columnWidth[dt.Columns[i].ToString()].ToString();
                    int NewLine = columnNewLine[dt.Columns[i].ToString()];
                    int NewSpace = columnSpace[dt.Columns[i].ToString()];


                    if (Visible == "1")
                    {
                        // NewSpace and NewLine are character offsets into the caption, and 0 means
                        // none. The space is inserted first, so the break offset applies to the
                        // already lengthened text. Example: "出生年月" with NewLine 2 becomes
                        // "出生\n年月".
                        if (NewSpace != 0)
                        {
                            Cname = Cname.Insert(NewSpace, "　");     //在排序的列中加大空格
                        }
                        if (NewLine != 0)
                        {
                            Cname = Cname.Insert(NewLine, "\n");     //在排序的列中加大换行
                        }

                        CurrentSheet.Cells[0, l].PutValue(Cname);
                        // Widths are pixels and go through Convert.ToInt16.
                        cells.SetColumnWidthPixel(l, Convert.ToInt16(Width));
                        cells[0, l].Style = textstyleHead;
                        cells[0, l].Style.Font.Name = "方正黑体简体";
                        l++;

                    }
                }


                //生成设置字体，还有表格的内容
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Table row i is written to sheet row i + 1, below the header row.
                    DataRow SourceRow = dt.Rows[i];
                    cells.Rows[i].Style.IsTextWrapped = true;
                    for (int j = 0, k = 0; j < dt.Columns.Count; j++)
                    {
                        string Cname = columnSet[dt.Columns[j].ToString()];
                        string Visible = columnVisible[dt.Columns[j].ToString()];
                        string Width = columnWidth[dt.Columns[j].ToString()].ToString();
                        string dataType = column_DataType[dt.Columns[j].ToString()].ToString();
                        string _value = dt.Rows[i][j].ToString();
                        if (Visible == "1")
                        {
                            string value = dt.Rows[i][j].ToString();
                            // "</br>" markers become real line breaks inside the cell.
                            value = value.Replace("</br>", "\n");
                            AsposeCream.Cell dataCell = CurrentSheet.Cells[i + 1, k];
                            //数值型列的数据应以数字写入,否则会以文本格式写入
                            int dNum = 0;
                            // Columns of type "I" or "L" are written as integers when their text
                            // parses, so Excel stores them as numbers. For example, "42" becomes
                            // 42, while "4.5" or "" is written as text.
                            if ((dataType == "I" || dataType == "L") && int.TryParse(dt.Rows[i][j].ToString(), out dNum))
                            {
                                dataCell.PutValue(dNum);
                            }
                            else
                            {
                                dataCell.PutValue(value);
                            }


                            // Alignment codes are "left", "center", "right" and "justify". Any
                            // other value leaves the cell's default style.
                            string cellPlaces = columnPlaces[dt.Columns[j].ToString()];       //每列的对齐方式

                            //判断每一列的居左、居右、居中和两端对齐
                            if (cellPlaces == "left")
                            {
                                dataCell.Style = checkstyle;
                            }
                            else if (cellPlaces == "center")
                            {

                                dataCell.Style = textstyle;

                            }
                            else if (cellPlaces == "right")
                            {

                                dataCell.Style = textstylecenter;

                            }
                            else if (cellPlaces == "justify")
                            {

                                dataCell.Style = textstyleright;

                            }

                            // Font size and family are set after the style is assigned, so every
                            // data cell gets size 10 unless the name rules below shrink it.
                            dataCell.Style.Font.Size = 10;
                            dataCell.Style.Font.Name = "方正书宋简体";

                            //当为姓名时，后面的人员信息
                            if (Cname == "姓　名")
                            {
                                // Up to three characters on the first line keep size 10. Four
                                // characters give size 8, and five or more give size 6.
                                int nameLength = value.Split('\n')[0].Length;
                                if (nameLength > 3)
                                {
                                    if (nameLength == 4)
                                    {
                                        dataCell.Style.Font.Size = 8;
                                    }
                                    else if (nameLength > 4)
                                    {
                                        dataCell.Style.Font.Size = 6;
                                    }
                                }
                                // A second line is shrunk by its length and by whether the cell
                                // contains a comma anywhere: 5 gives 7, 6 gives 6 with a comma or
                                // 5 without, 7 gives 5, 8 gives 4, 4 without a comma gives 7, 13
                                // with a comma gives 5, 11 without a comma gives 5, and any other
                                // length stays at 10.
                                if (value.Split('\n').Length > 1)
                                {
                                    int inf1Length = value.Split('\n')[1].Length;
                                    bool tag_2 = false;
                                    if (value.IndexOf(',') > -1)
                                    {
                                        tag_2 = true;
                                    }
                                    int size =10;
                                    if (inf1Length == 5)
                                    {
                                        if (tag_2)
                                        {
                                            size = 7;
                                        }
                                        else
                                        {
                                            size = 7;
                                        }
                                    }
                                    else if (inf1Length == 6)
                                    {
                                        if (tag_2)
                                        {
                                            size = 6;
                                        }
                                        else
                                        {
                                            size = 5;
                                        }
                                    }
                                    else if (inf1Length == 7)
                                    {
                                        size = 5;

                                    }
                                    else if (inf1Length == 8)
                                    {
                                        size = 4;
                                    }
                                    else if (tag_2 == false && inf1Length == 4)
                                    {
                                        size = 7;
                                    }
                                    else if (tag_2 && inf1Length == 13)
                                    {
                                        size = 5;

                                    }
                                    else if (tag_2 == false && inf1Length == 11)
                                    {
                                        size = 5;
                                    }
                                    // The second line starts just after the first line and its
                                    // break character. For "AB\nCDEFG", nameLength is 2, so
                                    // characters 3 to 7 get size 7.
                                    dataCell.Characters(nameLength + 1, inf1Length).Font.Size = size;
                                    dataCell.Characters(0, value.Length).Font.Name = "方正书宋简体";
                                }
                                dataCell.Style.Font.Name = "方正书宋简体";
                            }


                            k++;
                        }
                    }

                }
                // After auto-fitting, the header row is fixed at 52 px. Rows from index 1 up to,
                // but not including, MaxDataRow get 15 px added to their fitted height.
                workbook.Worksheets[t].AutoFitRows();
                cells.SetRowHeightPixel(0, 52);
                for (int i = 1; i < cells.MaxDataRow; i++)//以自动换行的行宽为基准下，加上15个像素大小，以便宽度和本页的宽度对照合理化。
                {
                    int height = cells.GetRowHeightPixel(i) + 15;
                    cells.SetRowHeightPixel(i, height);
                }
            }
            // The file is saved in Excel 97-2003 format, and the name is returned without its
            // extension.
            workbook.Save(savePath + "\\" + excelFileName + ".xls", AsposeCream.FileFormatType.Excel97To2003);
            return excelFileName;

        }
        /// <summary>
        /// 查找列表项与配置的值
        /// </summary>
        /// <returns></returns>
        private Dictionary<String, String> GetColumnSet()
        {
            // Maps each code (dmcod) to its caption (dmcpt). If the query fails, or one code has
            // two captions so that Add throws, loading stops silently and the entries read so far
            // are returned.
            Dictionary<String, String> dic = new Dictionary<String, String>();
            try
            {
                string Sql = "  select distinct dmcod,dmcpt from BAP_SelfDefining_ColumnSet";
                DataTable dt = DataSource.ExecuteQuery(Sql);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dic.Add(dt.Rows[i][0].ToString(), dt.Rows[i][1].ToString());
                }
            }
            catch
            {
            }
            return dic;
        }
        /// <summary>
        /// 查询导出列的数据类型
        /// </summary>
        /// <returns></returns>
        private Dictionary<String, String> GetColumn_DataType()
        {
            // Maps each code to its data type text. CreateExcelAndSave treats "I" and "L" as
            // integer types. Errors end loading silently, leaving a partial dictionary.
            Dictionary<String, String> dic = new Dictionary<String, String>();
            try
            {
                string Sql = "  select distinct dmcod,DataType from BAP_SelfDefining_ColumnSet";
                DataTable dt = DataSource.ExecuteQuery(Sql);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dic.Add(dt.Rows[i][0].ToString(), dt.Rows[i][1].ToString());
                }
            }
            catch
            {
            }
            return dic;
        }
        /// <summary>
        /// 查找列表项目的宽度
        /// </summary>
        /// <param name="widths"></param>
        /// <returns></returns>
        private Dictionary<String, int> GetColumnWidth(string widths)
        {
            // The i-th number in widths overrides the database width of the i-th fixed code; for
            // example, "80,60,…" makes A0101 80 px. widths needs at least ten entries, and that
            // split runs outside the try, so a shorter string throws to the caller.
            Dictionary<String, int> dic = new Dictionary<String, int>();
            Dictionary<String, int> dics = new Dictionary<string, int>();
            string[] columns = new string[] { "A0101", "A0201B", "A0107", "A0111B", "A0801A", "A0830A", "A0806A", "A0601B", "A0144B", "A0134" };
            string[] _widths = widths.Split(',');
            for (int i = 0; i < columns.Length; i++)
            {
                dics.Add(columns[i], Convert.ToInt16(_widths[i]));
            }
            try
            {
                string Sql = "  select distinct dmcod,width from BAP_SelfDefining_ColumnSet";
                DataTable dt = DataSource.ExecuteQuery(Sql);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string width = dt.Rows[i][1].ToString();
                    if (dics.ContainsKey(dt.Rows[i][0].ToString()))
                    {
                        width = dics[dt.Rows[i][0].ToString()].ToString();
                    }
                    // Every width, from either source, must convert to a 16-bit integer. A failed
                    // conversion ends loading with the entries read so far.
                    dic.Add(dt.Rows[i][0].ToString(), Convert.ToInt16(width));
                }
            }
            catch
            {
            }
            return dic;
        }

        /// <summary>
        /// 查找列表项的布局方式
        /// </summary>
        /// <param name="places"></param>
        /// <returns></returns>
        private Dictionary<String, String> GetColumnPlaces(string places)
        {
            // Alignment works like the widths: the i-th entry of places overrides the database
            // align value of the i-th fixed code, and at least ten entries are needed.
            Dictionary<String, String> dic = new Dictionary<String, String>();
            Dictionary<String, String> dics = new Dictionary<string, string>();
            string[] columns = new string[] { "A0101", "A0201B", "A0107", "A0111B", "A0801A", "A0830A", "A0806A", "A0601B", "A0144B", "A0134" };
            string[] _places = places.Split(',');
            for (int i = 0; i < columns.Length; i++)
            {
                dics.Add(columns[i], _places[i]);
            }
            try
            {
                string Sql = "  select distinct dmcod,align from BAP_SelfDefining_ColumnSet";
                DataTable dt = DataSource.ExecuteQuery(Sql);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string place = dt.Rows[i][1].ToString();
                    if (dics.ContainsKey(dt.Rows[i][0].ToString()))
                    {
                        place = dics[dt.Rows[i][0].ToString()].ToString();
                    }
                    dic.Add(dt.Rows[i][0].ToString(), place);
                }
            }
            catch
            {
            }
            return dic;
        }
        /// <summary>
        /// 查找列表项是否显示
        /// </summary>
        /// <returns></returns>
        private Dictionary<String, String> GetColumnVisible()
        {
            // A value of "1" marks a column as shown in the export, and any other value hides it.
            Dictionary<String, String> dic = new Dictionary<String, String>();
            try
            {
                string Sql = "  select distinct dmcod,isVisible from BAP_SelfDefining_ColumnSet";
                DataTable dt = DataSource.ExecuteQuery(Sql);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dic.Add(dt.Rows[i][0].ToString(), dt.Rows[i][1].ToString());
                }
            }
            catch
            {
            }
            return dic;
        }
        /// <summary>
        /// 查找列表项的换行位置
        /// </summary>
        /// <returns></returns>
        private Dictionary<String, int> GetColumnNewLine()
        {
            // Maps each code to the offset where a break is inserted into its caption, with 0 for
            // none. A value that fails Convert.ToInt16 ends loading with the entries read so far.
            Dictionary<String, int> dic = new Dictionary<String, int>();
            try
            {
                string Sql = "  select distinct dmcod,newline from BAP_SelfDefining_ColumnSet";
                DataTable dt = DataSource.ExecuteQuery(Sql);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dic.Add(dt.Rows[i][0].ToString(), Convert.ToInt16(dt.Rows[i][1]));
                }
            }
            catch
            {
            }
            return dic;
        }
        /// <summary>
        /// 查找列表项的空格位置
        /// </summary>
        /// <returns></returns>
        private Dictionary<String, int> GetColumnSpace()
        {
            // Maps each code to the offset where a full-width space is inserted into its caption,
            // with 0 for none. Conversion failures end loading the same way.
            Dictionary<String, int> dic = new Dictionary<String, int>();
            try
            {
                string Sql = "  select distinct dmcod,space from BAP_SelfDefining_ColumnSet";
                DataTable dt = DataSource.ExecuteQuery(Sql);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dic.Add(dt.Rows[i][0].ToString(), Convert.ToInt16(dt.Rows[i][1]));
                }
            }
            catch
            {
            }
            return dic;
        }

        /// <summary>
        /// 单元格自适应
        /// </summary>
        /// <param name="sheet"></param>
        private void setColumnWithAuto(AsposeCream.Worksheet sheet)
        {
            // Auto-fits each column from 0 up to and including MaxColumn over rows 0 to MaxRow,
            // then widens each by 30 px.
            AsposeCream.Cells cells = sheet.Cells;//单元格
            int maxC = cells.MaxColumn;//获取最大有数据的列号
            int maxR = cells.MaxRow;//获取最大的行号
            for (int i = 0; i <= maxC; i++)
            {
                sheet.AutoFitColumn(i, 0, maxR);
            }
            for (int i = 0; i <= maxC; i++)
            {
                cells.SetColumnWidthPixel(i, cells.GetColumnWidthPixel(i) + 30);
            }
        }
        /// <summary>
        /// Replaces each character that the platform rejects in file names with '_', so "a/b"
        /// becomes "a_b".
        /// </summary>
        private static string ToFileName(string name)
        {
            char[] invalid = System.IO.Path.GetInvalidFileNameChars();
            System.Text.StringBuilder sb = new System.Text.StringBuilder(name.Length);
            foreach (char c in name)
            {
                sb.Append(Array.IndexOf(invalid, c) >= 0 ? '_' : c);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Looks up the unit name B0101 for a B00 code, treating a null code as "". Appending ""
        /// turns a null scalar result into an empty name.
        /// </summary>
        private string getUnitName(string B00)
        {
            string unitName = "";
            string sql = "select B0101 from B01 where B00 = '" + (B00 ?? "").Replace("'", "''") + "'";
            unitName = DataSource.ExecuteScalar(sql) + "";
            return unitName;
        }
        /// <summary>
        /// 选择的导出列和a00，查询出数据
        /// </summary>
        /// <param name="Cols"></param>
        /// <param name="A00s"></param>
        /// <returns></returns>
        private DataTable GetPersonDtByColAndA00(string Cols, string A00s)
        {
            // Builds "select DISTINCT <Source> as [<Dmcod>], … FROM A01 <joins> where 1=1 and
            // A01.A00 in (…)" from the column settings. The in-list is built so that "a,b,"
            // becomes ('a','b').
            DataTable dt = new DataTable();
            string sql = "";
            string colStr = "select DISTINCT ";
            string joinStr = "";
            string whereStr = " where 1=1 ";
            A00s = A00s.TrimEnd(',').Replace("'", "''").Replace(",", "','");
            DataTable ColDt = GetColDt4CreateCol2MiniGrid(Cols);
            for (int i = 0; i < ColDt.Rows.Count; i++)
            {
                string Source = ColDt.Rows[i]["Source"].ToString();
                string Dmcod = ColDt.Rows[i]["Dmcod"].ToString();
                string joinSql = ColDt.Rows[i]["joinSql"].ToString();
                Source = Source + " as [" + Dmcod + "]";
                colStr = colStr + Source + ",";
                // A join clause is appended only if its text does not already occur in joinStr, so
                // columns that share a join add it once.
                if (joinStr.IndexOf(joinSql) == -1)
                {
                    joinStr = joinStr + " " + joinSql + " ";
                }
            }
            colStr = colStr.TrimEnd(',');
            sql = colStr + " FROM A01 " + joinStr + whereStr + " and A01.A00 in ('" + A00s + "')";
            dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        /// <summary>
        /// Turns a comma list of codes into a quoted IN list and returns their full setting rows
        /// ordered by Corder. The Source, Dmcod and joinSql fields are what GetPersonDtByColAndA00
        /// reads.
        /// </summary>
        public DataTable GetColDt4CreateCol2MiniGrid(string StrCol)
        {
            StrCol = StrCol.TrimEnd(',').Replace("'", "''").Replace(",", "','");
            string sql = "select * from BAP_SelfDefining_ColumnSet where dmcod in ('" + StrCol + "') order by Corder";
            DataTable ColDt = DataSource.ExecuteQuery(sql);
            return ColDt;
        }
    }
}
