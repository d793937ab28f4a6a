/*
 * Builds a Word roster table for a set of people identified by A00 keys, and reads roster template
 * settings from an XML file. ExportStandardPersonListInWordByA00 takes the keys from the request.
 * When none are given, it runs the query stored in the context under sql inside a join to collect
 * them. It then queries one row per key, copies the columns into a fixed 13-column DataTable,
 * derives a file name from the first row and the row count, and renders the first 11 columns into
 * a table inserted into a Word template with Aspose.Words. The file name lives in the instance
 * field saveFileName, so getPersonDt must run before CreateSaveWord and before Execute reads the
 * field back. The two Check actions route a guid to a word or excel forward, and
 * MingCeData.CreateSQL fills an out_SQLInfo from the first matching template element in an XML
 * file.
 */
using System;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Data;
using System.IO;
using NVelocity.Context;
using Aspose.Words;
using Aspose.Words.Tables;
using System.Drawing;
using SolraDex.Report.Data;
using System.Text.RegularExpressions;
using System.Xml;
namespace SolraDex.Report.Web.Controller
{
    /// <summary>
    /// Routes a request to a word or excel view and passes the request's guid to that view.
    /// </summary>
    class CheckStandardPersonListInWord : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // Missing parameters become empty strings, so the values stored below are never null.
            // Any type other than exactly word, including a missing one, takes the excel forward.
            string guid = request["guid"] ?? "";
            string type = request["type"] ?? "";
            form.Ctx.Put("guid", guid);
            // The same guid goes into the context under both guid and file, so either key yields
            // it.
            form.Ctx.Put("file", guid);
            if (type == "word")
            {
                return mapping.FindForward("word");//转入word态
            }
            else{
            return mapping.FindForward("excel");//转入excel态
            }
        }
    }

    /// <summary>
    /// Builds the roster document for a set of people. The generated file name is kept in an
    /// instance field between method calls, so the methods of one instance depend on the order in
    /// which they are called.
    /// </summary>
    class ExportStandardPersonListInWordByA00 : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {            

            // A00s is a comma-separated key list. Appending "" turns a missing sql context value
            // into an empty string instead of null.
            string A00s = request["A00s"]??"";
            string sql = form.Ctx.Get("sql") + "";

            if (A00s == "")
            {
                // With no keys in the request, the keys are taken from whatever rows the stored
                // query selects.
                A00s = getA00sBySql(sql);
            }            

            string guid = Export(A00s);

            // The view receives saveFileName, which getPersonDt sets inside Export. When no rows
            // matched, the field keeps its earlier value, which is empty for a new instance.
            form.Ctx.Put("block", saveFileName);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Set by getPersonDt from the first row's name and the row count. CreateSaveWord uses it
        /// as the saved file's base name, and Execute uses it as the block value.
        /// </summary>
        string saveFileName = "";

        /// <summary>
        /// Runs three steps in order: build the empty schema, fill it (which also sets
        /// saveFileName), and render a document only when at least one row came back. An empty key
        /// list, or one matching nobody, therefore writes no file. The saved file is named from
        /// saveFileName, while the fresh GUID is only returned.
        /// </summary>
        public string Export(string A00s)
        {
            string guid = Guid.NewGuid().ToString();            
            DataTable dt = getNullDt();
            //查询数据
            DataTable PersonDataDt = getPersonDt(A00s, dt);
            //创建word
            if (PersonDataDt.Rows.Count > 0)
            {
                CreateSaveWord(PersonDataDt, saveFileName);
            }
            return guid;
        }

        /// <summary>
        /// Column order here is the rendering order. CreateSaveWord reads the first 11 columns by
        /// index, so A00 and 排序 stay out of the printed table, and the file name in getPersonDt
        /// reads index 0, af_A0101. Inserting or moving a column shifts what gets printed.
        /// </summary>
        public DataTable getNullDt()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("af_A0101");
            dt.Columns.Add("A0104");
            dt.Columns.Add("A02_A0215_All_MingCe");
            dt.Columns.Add("A0117");
            dt.Columns.Add("A0111B");
            dt.Columns.Add("A0107");
            dt.Columns.Add("A0134");
            dt.Columns.Add("A0141");
            dt.Columns.Add("A01_A0144_2");
            dt.Columns.Add("A0501B");
            dt.Columns.Add("RenXianZhiJiShiJian");
            dt.Columns.Add("A00");
            dt.Columns.Add("排序");
            return dt;
        }

        /// <summary>
        /// Copies the named columns of each query row into dt, in query order. Query columns that
        /// dt lacks are dropped, and 排序 is left unset. Returns the same dt instance it was given.
        /// </summary>
        public DataTable getPersonDt(string A00s, DataTable dt)
        {
            string sql = getPersonDataSql(A00s);

            DataTable dataDt = DataSource.ExecuteQuery(sql);

            foreach (DataRow sourceRow in dataDt.Rows)
            {
                DataRow destRow = dt.NewRow();
                destRow["af_A0101"] = sourceRow["af_A0101"];
                destRow["A0104"] = sourceRow["A0104"];
                destRow["A02_A0215_All_MingCe"] = sourceRow["A02_A0215_All_MingCe"];
                destRow["A0117"] = sourceRow["A0117"];
                destRow["A0111B"] = sourceRow["A0111B"];
                destRow["A0107"] = sourceRow["A0107"];
                destRow["A0134"] = sourceRow["A0134"];
                destRow["A0141"] = sourceRow["A0141"];
                destRow["A01_A0144_2"] = sourceRow["A01_A0144_2"];
                destRow["A0501B"] = sourceRow["A0501B"];
                destRow["RenXianZhiJiShiJian"] = sourceRow["RenXianZhiJiShiJian"];
                destRow["A00"] = sourceRow["A00"];
                dt.Rows.Add(destRow);
            }            

            int count = dt.Rows.Count;

            if (count > 0)
            {
                // One row gives the first name plus an underscore. With more rows, say 3 rows
                // whose first value is 甲（乙）, the result is 甲（乙）等3名同志_. The <br/>, </br> and
                // newline removals run only in this multi-row case.
                saveFileName = dt.Rows[0][0] + "_";
                if (count > 1)
                {
                    saveFileName = dt.Rows[0][0].ToString().Replace("<br/>", "").Replace("</br>", "").Replace("\n", "") + "等" + count + "名同志_";
                }

                // The greedy match deletes from the first full-width opening parenthesis to the
                // last full-width closing one on the same line, so 甲（乙）等3名同志_ becomes 甲等3名同志_.
                // Because . does not cross a newline, a pair split across lines survives; line
                // breaks are removed only afterwards.
                Regex reg = new Regex("（.*）", RegexOptions.Multiline);
                saveFileName = reg.Replace(saveFileName, "");

                // Drops any remaining CR and LF characters. The suffix appended next gives, for
                // example, 甲等3名同志_标准名册. With zero rows none of this runs.
                saveFileName = System.Text.RegularExpressions.Regex.Replace(saveFileName, @"(\r\n)|(\r)|(\n)", "");

                saveFileName = saveFileName + "标准名册";
            }

            return dt;
        }
        /// <summary>
        /// Runs the caller's query as a derived table tbl joined to A01 on a00, so that query must
        /// return an a00 column. The matching A00 values are concatenated in 排序 order,
        /// comma-separated, with the trailing comma trimmed. No matches give an empty string. Of
        /// all the selected columns, only A00 is read here.
        /// </summary>
        public string getA00sBySql(string sql)
        {
            string A00s = "";

            // 排序 is each person's smallest a02_order from a02_function. People without one get a
            // fallback string of 9s and dashes instead of NULL, so they still take part in the
            // ordering.
            string hrQuerySql = @"SELECT DISTINCT
	                                    A01.A00,
	                                    A01.A0101  AS af_A0101,
	                                    A01.A0201B AS  A02_A0215_All_MingCe ,
	                                    date_format( A01.A0107, '%Y.%m' ) AS  A0107 ,
                                      A0111C As  A0111B ,
	                                     ZB64.DmCpt AS  BJJA08_BJJA0812_BJJA0830 ,
	                                    A01.A0806A AS  BJJA08_BJJA0806_BJJA0809 ,
	                                    A01.A0601B AS  A06_A0601 ,
	                                    date_format( A01.A0144, '%Y.%m' ) AS  A01_A0144_2 ,
	                                    date_format( A01.A0134, '%Y.%m' ) AS  A0134 , 
	                                    date_format( A01.A0504, '%Y.%m' ) AS  RenXianZhiJiShiJian ,
	                                    IfNULL( tpx.A02_Order, '9999999999-9999999999-9999999999-9999999999' ) AS 排序,
                                        CASE a01.A0104 WHEN '2' then '女'  WHEN '1' THEN '男' ELSE '' END AS A0104, /* [性别]  */
                                        a01_a0117_gb3304.DmCpt AS A0117,/*  [民族] */
                                        CONCAT_WS ('；', a01_a0141_gb4762.DmCpt , GB4762_A3921.dmcpt , GB4762_A3905.dmcpt ) AS A0141,/*  [政治面貌] */
                                        zb09.DmCpt AS A0501B /* [职级]  */
                        From A01
                        inner join ({0}) tbl on a01.a00=tbl.a00
			                        left join a39 on a01.a00 = a39.a00
                                    LEFT JOIN GB4762 a01_a0141_gb4762 ON a01.A0141 = a01_a0141_gb4762.Dmcod 
                                    left JOIN  GB4762 GB4762_A3905 on GB4762_A3905.Dmcod = a39.A3905 
                                    left JOIN  GB4762 GB4762_A3921 on GB4762_A3921.Dmcod = a39.A3921 
                                        LEFT JOIN zb09 ON zb09.dmcod = a01.A0501B
			                            LEFT JOIN gb3304 a01_a0117_gb3304 ON a01.a0117 = a01_a0117_gb3304.dmcod  
                                        left join ZB64 on ZB64.dmcod = A0801A
                                        left join GB6864 on GB6864.dmcod = A0830A    
                                        LEFT JOIN ( SELECT a00, MIN(a02_order) AS a02_order FROM a02_function GROUP BY a00 ) tpx ON tpx.a00 = a01.a00  
                        order by 排序";

            // Places the caller's query where {0} stands in the join.
            hrQuerySql = String.Format(hrQuerySql, sql);

            // Each result row contributes one key. DISTINCT removes duplicate rows, but the a39
            // join can still yield more than one row per person.
            DataTable dt = DataSource.ExecuteQuery(hrQuerySql);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string a00 = dt.Rows[i]["A00"].ToString();
                A00s = A00s + a00 + ",";
            }
            A00s = A00s.TrimEnd(',');
            return A00s;
        }
        /// <summary>
        /// Turns the key list into a quoted IN list. For example, 1,2, is trimmed to 1,2, rewritten
        /// as 1','2, and placed inside ('{0}') to give IN ('1','2'). Backslashes and single quotes
        /// are doubled first, so they are read as literal characters within each MySQL-style string
        /// literal.
        /// </summary>
        public string getPersonDataSql(string A00s)
        {

            A00s = A00s.TrimEnd(',');
            A00s = A00s.Replace("\\", "\\\\").Replace("'", "''");
            A00s = A00s.Replace(",", "','");

            // Rows come back ordered by A01.A01_Order, not by the a02_function order used when
            // keys are derived from sql, so A01_Order decides the table's row order. CONCAT_WS
            // joins the non-NULL texts of the three GB4762 lookups with a full-width semicolon and
            // skips missing ones.
            string sql = @"SELECT DISTINCT
	                        A01.A00,
	                        A01.A0101  AS af_A0101,
	                        A01.A0201B AS  A02_A0215_All_MingCe ,
	                        date_format( A01.A0107, '%Y.%m' ) AS  A0107 ,
                            A0111C As  A0111B ,
	                            ZB64.DmCpt AS  BJJA08_BJJA0812_BJJA0830 ,
	                        A01.A0806A AS  BJJA08_BJJA0806_BJJA0809 ,
	                        A01.A0601B AS  A06_A0601 ,
	                        date_format( A01.A0144, '%Y.%m' ) AS  A01_A0144_2 ,
	                        date_format( A01.A0134, '%Y.%m' ) AS  A0134 , 
	                        date_format( A01.A0504, '%Y.%m' ) AS  RenXianZhiJiShiJian ,
	                        A01.A01_Order AS 排序,
                            CASE a01.A0104 WHEN '2' then '女'  WHEN '1' THEN '男' ELSE '' END AS A0104, /* [性别]  */
                            a01_a0117_gb3304.DmCpt AS A0117,/*  [民族] */
                            CONCAT_WS ('；', a01_a0141_gb4762.DmCpt , GB4762_A3921.dmcpt , GB4762_A3905.dmcpt ) AS A0141,/*  [政治面貌] */
                            zb09.DmCpt AS A0501B /* [职级]  */
                        FROM
	                        A01
			                        left join a39 on a01.a00 = a39.a00
                                    LEFT JOIN GB4762 a01_a0141_gb4762 ON a01.A0141 = a01_a0141_gb4762.Dmcod 
                                    left JOIN  GB4762 GB4762_A3905 on GB4762_A3905.Dmcod = a39.A3905 
                                    left JOIN  GB4762 GB4762_A3921 on GB4762_A3921.Dmcod = a39.A3921 
                            LEFT JOIN zb09 ON zb09.dmcod = a01.A0501B
			                LEFT JOIN gb3304 a01_a0117_gb3304 ON a01.a0117 = a01_a0117_gb3304.dmcod  
                            left join ZB64 on ZB64.dmcod = A0801A
                            left join GB6864 on GB6864.dmcod = A0830A     
                        where A01.A00 in ('{0}') order by 排序";

            sql = String.Format(sql, A00s);

            return sql;
        }
        /// <summary>
        /// Loads the PersonList.doc template, builds one header row and one row per person from the
        /// first 11 columns, and saves under the temp folder using the guid parameter as the file
        /// name; Export passes saveFileName here. DocumentBuilder formatting is sticky: a property
        /// set for one cell carries into later cells until it is changed. That is why every branch
        /// sets width, alignment and padding, and why the data loop resets spacing and scaling
        /// first.
        /// </summary>
        public void CreateSaveWord(DataTable PersonDataDt, string guid)
        {
            //协助应用文档对象加载许可证
            Aspose.Words.License licework = new Aspose.Words.License();
            // The first license file found is applied. When neither file exists, no license is set
            // and processing continues.
            if (File.Exists(Constant.AppPath + @"\bin\Aspose.Total.Product.Family.lic"))
            {
                licework.SetLicense(Constant.AppPath + @"\bin\Aspose.Total.Product.Family.lic");
            }
            else if (File.Exists(Constant.AppPath + @"\modules\report\bin\Aspose.Total.Product.Family.lic"))
            {
                licework.SetLicense(Constant.AppPath + @"\modules\report\bin\Aspose.Total.Product.Family.lic");
            }


            //创建word表格
            Document document = new Document(Constant.AppPath + @"\modules\report\doc\MCtemplate\PersonList.doc");
            // A new builder is positioned at the start of the template, so the table is inserted
            // ahead of the template's existing body content.
            DocumentBuilder builder = new DocumentBuilder(document);
            Table table = builder.StartTable();

            //创建一个名册标准表头
            //从datatable中的一列一列获取数据
            string column_name = "";
            // Declared outside the loop, so a column that matches none of the branches reuses the
            // previous column's caption and width.
            double column_width = 0;
            // Exactly 11 columns are read by index, so PersonDataDt needs at least 11 columns or
            // Columns[col_i] throws.
            for (int col_i = 0; col_i < 11; col_i++)
            {
                double left_blank = 0;
                double right_blank = 0;
                string column_i = PersonDataDt.Columns[col_i].ColumnName;
                builder.InsertCell();

                builder.CellFormat.VerticalMerge = CellMerge.None;
                // Each branch sets the caption, the width in points, the alignment and the left
                // and right padding for its column. The data loop below uses the same widths, so
                // captions line up with their data.
                if (column_i == "af_A0101")
                {
                    column_name = "姓　名";
                    column_width = 48;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
                    left_blank = 0;
                    right_blank = 5;
                }
                else if (column_i == "A02_A0215_All_MingCe")
                {
                    column_name = "工作单位及职务";
                    column_width = 200;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    left_blank = 3;
                    right_blank = 7;
                }
                else if (column_i == "A0107")
                {
                    column_name = "出生年月";
                    column_width = 48;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    left_blank = 1;
                    right_blank = 1;
                }
                else if (column_i == "A0111B")
                {
                    column_name = "籍贯";
                    column_width = 60;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    left_blank = 3;
                    right_blank = 3;
                }
                else if (column_i == "BJJA08_BJJA0812_BJJA0830")
                {
                    // The \n splits the caption over two lines inside the header cell.
                    column_name = "全日制\n学历";
                    column_width = 70;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    left_blank = 4;
                    right_blank = 4;
                }
                else if (column_i == "BJJA08_BJJA0806_BJJA0809")
                {
                    column_name = "全日制毕业\n院校及专业";
                    column_width = 85;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    left_blank = 5;
                    right_blank = 5;
                }
                else if (column_i == "A06_A0601")
                {
                    column_name = "专业技\n术职务";
                    column_width = 75;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    left_blank = 5;
                    right_blank = 5;
                }
                else if (column_i == "A01_A0144_2")
                {
                    column_name = "入党\n时间";
                    column_width = 40;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    left_blank = 1;
                    right_blank = 1;
                }
                else if (column_i == "A0134")
                {
                    column_name = "参加工作\n时间";
                    column_width = 48;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    left_blank = 1;
                    right_blank = 1;
                }
                else if (column_i == "A02_A0243_A0253")
                {
                    column_name = "任现职\n时　间";
                    column_width = 50;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Right;
                    left_blank = 10;
                }
                else if (column_i == "RenXianZhiJiShiJian")
                {
                    column_name = "职级时间";
                    column_width = 48;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    left_blank = 1;
                    right_blank = 1;
                }
                else if (column_i == "A0104")
                {
                    column_name = "性别";
                    column_width = 30;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    left_blank = 1;
                    right_blank = 1;
                }
                else if (column_i == "A0117")
                {
                    column_name = "民族";
                    column_width = 48;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    left_blank = 1;
                    right_blank = 1;
                }
                else if (column_i == "A0501B")
                {
                    column_name = "职级";
                    column_width = 50;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    left_blank = 1;
                    right_blank = 1;
                }
                else if (column_i == "A0141")
                {
                    column_name = "政治面貌";
                    column_width = 48;
                    builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    left_blank = 1;
                    right_blank = 1;
                }

                //Font settings for text that will be inserted in following sequence.
                builder.Font.Size = 10.5;
                // The header uses 黑体, while the data cells below use 宋体.
                builder.Font.Name = "黑体";
                builder.CellFormat.PreferredWidth = PreferredWidth.FromPoints(column_width);
                builder.CellFormat.Width = column_width;
                builder.RowFormat.AllowBreakAcrossPages = false;
                // HeadingFormat makes this row repeat at the top of every page the table spans.
                // AllowBreakAcrossPages is never reset afterwards, so data rows also stay whole on
                // one page.
                builder.RowFormat.HeadingFormat = true;
                builder.CellFormat.LeftPadding = left_blank;
                builder.CellFormat.RightPadding = right_blank;
                builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
                builder.CellFormat.BottomPadding = 8;
                // Only the header's bottom edge is drawn, as a 1-point black line. The other three
                // sides are white, so the header shows as a single rule under the captions.
                builder.CellFormat.Borders[BorderType.Bottom].LineWidth = 1.0;
                builder.CellFormat.Borders[BorderType.Bottom].Color = Color.Black;
                
                builder.CellFormat.Borders[BorderType.Left].Color = Color.White;
                builder.CellFormat.Borders[BorderType.Right].Color = Color.White;
                builder.CellFormat.Borders[BorderType.Top].Color = Color.White;

                builder.ParagraphFormat.StyleIdentifier = StyleIdentifier.Normal;
                // A Multiple rule with 12 points means single spacing for the header captions.
                // Data cells switch to an exact 12-point line height.
                builder.ParagraphFormat.LineSpacingRule = LineSpacingRule.Multiple;
                builder.ParagraphFormat.LineSpacing = 12;
                
                builder.Write(column_name);//要写入的值
            }
            builder.EndRow();

            //在行列中插入数据
            //数据行循环
            for (int row_i = 0; row_i < PersonDataDt.Rows.Count; row_i++)
            {
                //列循环
                for (int col_j = 0; col_j < 11; col_j++)
                {
                    // These settings are reset at the start of every data cell because the name
                    // column changes spacing and scaling. Without the reset, the next cell would
                    // inherit the condensed text.
                    builder.ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                    builder.ParagraphFormat.LineSpacing = 12;
                    builder.Font.Spacing = 0;
                    builder.Font.Scaling = 100;
                    double left_blank = 0;
                    double right_blank = 0;
                    string column_j = PersonDataDt.Columns[col_j].ColumnName;
                    // ToString turns DBNull into an empty string, so missing values print as empty
                    // cells.
                    string column_value = PersonDataDt.Rows[row_i][col_j].ToString();

                    //单元格中的换行符号“</br>”替换为“\n”
                    column_value = column_value.Replace("</br>", "\n");

                    builder.InsertCell();
                    builder.CellFormat.VerticalMerge = CellMerge.None;
                    if (column_j == "af_A0101")
                    {
                        column_width = 48;
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
                        left_blank = 0;
                        right_blank = 5;
                    }
                    else if (column_j == "A02_A0215_All_MingCe")
                    {
                        column_width = 200;
                        // Unit and post text is left-aligned in data rows, though its header
                        // caption is centred.
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
                        left_blank = 1;
                        right_blank = 1;
                    }
                    else if (column_j == "A0107")
                    {
                        column_width = 48;
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                        left_blank = 1;
                        right_blank = 1;
                    }
                    else if (column_j == "A0111B")
                    {
                        column_width = 60;
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                        left_blank = 3;
                        right_blank = 3;
                    }
                    else if (column_j == "BJJA08_BJJA0812_BJJA0830")
                    {
                        column_width = 70;
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Justify;
                        left_blank = 4;
                        right_blank = 4;
                        column_value = column_value.Replace("\n", "");
                    }
                    else if (column_j == "BJJA08_BJJA0806_BJJA0809")
                    {
                        column_width = 85;
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
                        builder.Font.Spacing = -0.2;
                        left_blank = 5;
                        right_blank = 5;
                    }
                    else if (column_j == "A06_A0601")
                    {
                        column_width = 75;
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Justify;
                        left_blank = 5;
                        right_blank = 5;
                    }
                    else if (column_j == "A01_A0144_2")
                    {
                        column_width = 40;
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                        left_blank = 1;
                         right_blank = 1;
                    }
                    else if (column_j == "A0134")
                    {
                        column_width = 48;
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                        left_blank = 1;
                        right_blank = 1;
                    }
                    else if (column_j == "A02_A0243_A0253")
                    {
                        column_width = 50;
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Right;
                        left_blank = 10;
                    }
                    else if (column_j == "RenXianZhiJiShiJian")
                    {
                        column_width = 48;
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                        left_blank = 1;
                        right_blank = 1;
                    }
                    else if (column_j == "A0104")
                    {
                        column_width = 30;
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                        left_blank = 1;
                        right_blank = 1;
                    }
                    else if (column_j == "A0117")
                    {
                        column_width = 48;
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                        left_blank = 1;
                        right_blank = 1;
                    }
                    else if (column_j == "A0501B")
                    {
                        column_width = 50;
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                        left_blank = 1;
                        right_blank = 1;
                    }
                    else if (column_j == "A0141")
                    {
                        column_width = 48;
                        builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                        left_blank = 1;
                        right_blank = 1;
                    }

                    //Font settings for text that will be inserted in following sequence.
                    builder.Font.Size = 10.5;
                    // Size and face are set per cell because the name column can lower the size to
                    // 8. This line restores 10.5 for every following cell.
                    builder.Font.Name = "宋体";

                    builder.CellFormat.PreferredWidth = PreferredWidth.FromPoints(column_width);
                    builder.CellFormat.Width = column_width;
                    // Clears the heading flag the header row set, so data rows do not repeat on
                    // each page. White borders on all four sides leave the data rows without grid
                    // lines.
                    builder.RowFormat.HeadingFormat = false;
                    builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;
                    builder.CellFormat.BottomPadding = 0.0;
                    // Top padding of 11 points separates consecutive rows vertically, and the
                    // bottom padding of 8 carried over from the header is cleared.
                    builder.CellFormat.TopPadding = 11.0;

                    builder.CellFormat.Borders[BorderType.Left].Color = Color.White;
                    builder.CellFormat.Borders[BorderType.Right].Color = Color.White;
                    builder.CellFormat.Borders[BorderType.Top].Color = Color.White;
                    builder.CellFormat.Borders[BorderType.Bottom].Color = Color.White;
                    
                    builder.CellFormat.LeftPadding = left_blank;
                    builder.CellFormat.RightPadding = right_blank;

                    //特殊列字符串处理
                    if (column_j == "af_A0101")
                    {
                        // A name containing a line break is split. The first line is written as
                        // is, condensed when it has exactly 4 characters. The second line is sized
                        // by its length. Lines after the second are not written.
                        if (column_value.IndexOf("\n") > -1)
                        {
                            string lala = column_value.Split('\n')[0];
                            string column_value_2_r = column_value.Split('\n')[1];
                            if (lala.Length == 4)
                            {
                                builder.Font.Spacing = -0.8;
                                builder.Font.Scaling = 90;
                            }
                            builder.Write(lala + "\n");
                            int LaTuoFuJSL = column_value_2_r.Length;
                            bool isBigZuJian = false;
                            // A comma anywhere in the whole value selects the table for 5 to 8
                            // characters; without one, 4 to 6 characters are condensed. Example:
                            // ABCD then EFGHI with no comma gives the first line spacing -0.8 and
                            // scaling 90, and the second line spacing -1 and scaling 80.
                            if (column_value.IndexOf(",") > -1)
                            {
                                isBigZuJian = true;
                            }
                            if (isBigZuJian)
                            {
                                if (LaTuoFuJSL == 5)
                                {
                                    builder.Font.Scaling = 90;
                                    builder.Font.Spacing = -0.5;
                                }
                                else if (LaTuoFuJSL == 6)
                                {
                                    builder.Font.Scaling = 80;
                                    builder.Font.Spacing = -1;
                                }
                                else if (LaTuoFuJSL == 7)
                                {
                                    builder.Font.Scaling = 66;
                                    builder.Font.Spacing = -1;
                                }
                                else if (LaTuoFuJSL == 8)
                                {
                                    builder.Font.Scaling = 85;
                                    builder.Font.Spacing = -1;
                                    // Eight characters also drop the size to 8 points. The next
                                    // cell restores 10.5 at its own size setting.
                                    builder.Font.Size = 8;
                                }
                                else
                                {
                                    // Lengths outside the table print at normal width, undoing any
                                    // condensing applied to the first line.
                                    builder.Font.Scaling = 100;
                                    builder.Font.Spacing = 0;
                                }
                            }
                            else
                            {
                                if (LaTuoFuJSL == 4)
                                {
                                    builder.Font.Spacing = -0.5;
                                    builder.Font.Scaling = 90;
                                }
                                else if (LaTuoFuJSL == 5)
                                {
                                    builder.Font.Spacing = -1;
                                    builder.Font.Scaling = 80;
                                }
                                else if (LaTuoFuJSL == 6)
                                {
                                    builder.Font.Spacing = -1;
                                    builder.Font.Scaling = 70;
                                }
                                else
                                {
                                    builder.Font.Scaling = 100;
                                    builder.Font.Spacing = 0;
                                }
                            }
                            builder.Write(column_value_2_r);
                        }
                        else
                        {
                            // A single-line name of exactly 4 characters is condensed (spacing
                            // -0.9, scaling 90). Other lengths print at normal width.
                            if (column_value.Length == 4)
                            {
                                builder.Font.Spacing = -0.9;
                                builder.Font.Scaling = 90;
                            }
                            builder.Write(column_value);
                        }
                    }
                    else if (column_j == "A0107" || column_j == "A0134" || column_j == "A02_A0243_A0253")
                    {
                        // A0107 and A0134 are written unchanged in the body font.
                        builder.Font.Name = "宋体";                        
                        builder.Write(column_value);
                    }
                    else if (column_j == "BJJA08_BJJA0806_BJJA0809")
                    {
                        column_value = column_value.TrimEnd('\n');
                        builder.Write(column_value);
                    }
                    else if (column_j == "A01_A0144_2")
                    {
                        if (column_value.IndexOf("\n") > -1)
                        {
                            // Multi-line values are normalised: CR becomes LF and doubled LFs
                            // collapse. A\r\nB becomes A\n\nB, then A\nB, which splits into A and
                            // B. The parts are rewritten with a single break between them, and
                            // both font branches set the same face.
                            string[] cityList_01 = column_value.Replace("\r", "\n").Replace("\n\n", "\n").Split('\n');
                            for (int j = 0; j < cityList_01.Length; j++)
                            {
                                string City_01 = cityList_01[j];
                                if (City_01.IndexOf('.') > -1)
                                {
                                    builder.Font.Name = "宋体";

                                    if (j == 0)
                                    {
                                        builder.Write(City_01);
                                    }
                                    else
                                    {
                                        builder.Write("\n" + City_01);
                                    }
                                }
                                else
                                {
                                    builder.Font.Name = "宋体";

                                    if (j == 0)
                                    {
                                        builder.Write(City_01);
                                    }
                                    else
                                    {
                                        builder.Write("\n" + City_01);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (column_value.IndexOf('.') > -1)
                            {
                                builder.Font.Name = "宋体";
                            }
                            else
                            {
                                builder.Font.Name = "宋体";
                            }
                            builder.Write(column_value);
                        }
                    }
                    else if (column_j == "RenXianZhiJiShiJian")
                    {
                        // When the value contains a full-width opening parenthesis, line breaks
                        // are removed. The text before the first parenthesis goes on the first
                        // line and the parenthesised part on the next, so X（Y） prints as X, then
                        // （Y）. Only the segment up to a second （, if there is one, is written.
                        if (column_value.IndexOf('（') > -1)
                        {
                            builder.Font.Name = "宋体";

                            column_value = column_value.Replace("\r", "").Replace("\n", "");
                            column_value = column_value.Replace("</br>", "");
                            builder.Write(column_value.Split('（')[0] + "\n");

                            builder.Font.Name = "宋体";
                            builder.Write("（" + column_value.Split('（')[1]);
                        }
                        else
                        {
                            builder.Font.Name = "宋体";
                            builder.Write(column_value);
                        }
                    }
                    else
                    {
                        // The remaining columns, namely A0104, A0117, A0141, A0501B, A0111B and
                        // A02_A0215_All_MingCe, are written as they are after the </br>
                        // replacement.
                        builder.Write(column_value);
                    }
                }
                // Ends one person's row after all 11 cells have been inserted.
                builder.EndRow();
            }
            builder.EndTable();
            // FixedColumnWidths keeps the widths set per cell instead of resizing columns to their
            // content. It is applied again after UpdateFields, which refreshes any fields in the
            // template.
            table.AutoFit(AutoFitBehavior.FixedColumnWidths);
            document.UpdateFields();
            table.AutoFit(AutoFitBehavior.FixedColumnWidths);
            // The file is the guid parameter plus .doc in modules\report\doc\temp under
            // Constant.AppPath, so its name matches the block value that Execute hands to the
            // view.
            document.Save(Constant.AppPath + "modules\\report\\doc\\temp\\" + guid + ".doc");            
        }
    }

    /// <summary>
    /// Same routing as CheckStandardPersonListInWord: the guid is stored under guid and file, type
    /// word picks the word forward, and anything else picks excel.
    /// </summary>
    class CheckNQGBPersonListInWord : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string guid = request["guid"] ?? "";
            string type = request["type"] ?? "";
            form.Ctx.Put("guid", guid);
            form.Ctx.Put("file", guid);
            if (type == "word")
            {
                return mapping.FindForward("word");//转入word态
            }
            else
            {
                return mapping.FindForward("excel");//转入excel态
            }
        }
    }
    /// <summary>
    /// 类说明：名册的数据基础
    /// 方法列表：
    /// 1.创建名册查询SQL CreateSQL(String templateName)
    /// </summary>
    public class MingCeData
    {
        /// <summary>
        /// Reads the template settings for templateName and copies the child elements of the first
        /// templates child whose id matches into a new out_SQLInfo. Any exception is written to the
        /// console and the partly filled result is returned, so callers always get an object. With
        /// no matching id, it comes back exactly as constructed.
        /// </summary>
        public static out_SQLInfo CreateSQL(string templateName)
        {

            string sql = "";
            out_SQLInfo _resault = new out_SQLInfo();
            bool isFound = false;
            // A per-template binding file next to the template is preferred. When it is absent,
            // the shared templates.xml is read instead.
            string tempCfgPath = Constant.AppPath + ReportConstant.TEMPLATE_MC_Path + templateName + ".xls" + ReportConstant.DataBindExt; ;
            if (!File.Exists(tempCfgPath))
            {
                tempCfgPath = Constant.AppPath + @"modules\report\doc\templates.xml";
            }
            try
            {

                XmlDocument doc = new XmlDocument();
                // A null resolver means Load does not fetch external DTDs or entities that the
                // file refers to.
                doc.XmlResolver = null;
                doc.Load(tempCfgPath);

                // The root element must be named templates. Otherwise SelectSingleNode returns
                // null, and the resulting exception is caught below.
                XmlNodeList list = doc.SelectSingleNode("templates").ChildNodes;
                foreach (XmlNode node in list)
                {
                    // Every child node is cast to XmlElement, so a comment or text node among the
                    // children throws and ends the scan through the catch block.
                    XmlElement element = (XmlElement)node;
                    if (element.GetAttribute("id") == templateName)
                    {
                        //找到了模版的定义
                        XmlNodeList tempNodeList = element.ChildNodes;
                        foreach (XmlNode xn in tempNodeList)
                        {
                            XmlElement xe = (XmlElement)xn;
                            // Element names are matched exactly as spelled, for example
                            // colunmsWidth and columesPlace. Unknown elements are ignored, and a
                            // repeated element overwrites the earlier value.
                            if (xe.Name == "strSQL")
                            {
                                _resault.strSQL = xe.InnerText;
                            }
                            if (xe.Name == "outputColunms")
                            {
                                // int.Parse throws on non-integer text. The catch then returns
                                // only the fields read before this element.
                                _resault.OutputColumns = int.Parse(xe.InnerText);
                            }
                            if (xe.Name == "colunmsWidth")
                            {
                                _resault.ColumnsWidth = xe.InnerText;
                            }
                            if (xe.Name == "colunmsName")
                            {
                                _resault.ColumnsName = xe.InnerText;
                            }
                            if (xe.Name == "columesPlace")
                            {
                                _resault.ColumnsPlace = xe.InnerText;
                            }
                            if (xe.Name == "WhereSql")
                            {
                                _resault.WhereSql = xe.InnerText;
                            }
                            if (xe.Name == "OrderSql")
                            {
                                _resault.OrderSql = xe.InnerText;
                            }
                            double m_temp = 0.0;
                            // Unparseable margin text stores -1 instead of throwing, while a
                            // missing element leaves the field at out_SQLInfo's default. TryParse
                            // has already accepted the text, so the second Parse succeeds.
                            if (xe.Name == "LeftMargin")
                            {
                                if (double.TryParse(xe.InnerText, out m_temp))
                                    _resault.LeftMargin = double.Parse(xe.InnerText);
                                else
                                    _resault.LeftMargin = -1;
                                
                            }
                            if (xe.Name == "TopMargin")
                            {
                                if (double.TryParse(xe.InnerText, out m_temp))
                                    _resault.TopMargin = double.Parse(xe.InnerText);
                                else
                                    _resault.TopMargin = -1;
                            }
                            if (xe.Name == "HeaderMargin")
                            {
                                if (double.TryParse(xe.InnerText, out m_temp))
                                    _resault.HeaderMargin = double.Parse(xe.InnerText);
                                else
                                    _resault.HeaderMargin = -1;
                            }
                            int a_temp = 0;
                            // Orientation and PaperSize follow the same rule as the margins: an
                            // integer is stored, anything else becomes -1.
                            if (xe.Name == "Orientation")
                            {
                                if (int.TryParse(xe.InnerText, out a_temp))
                                    _resault.Orientation = int.Parse(xe.InnerText);
                                else
                                    _resault.Orientation = -1;
                                
                            }
                            if (xe.Name == "PaperSize")
                            {
                                if (int.TryParse(xe.InnerText, out a_temp))
                                    _resault.PaperSize = int.Parse(xe.InnerText);
                                else
                                    _resault.PaperSize = -1;
                            }
                        }
                        isFound = true;
                        // Only the first element with a matching id is used; later elements with
                        // the same id are not read.
                        break;//跳出
                    }
                }
            }
            catch (Exception ex)
            {
                // The error goes only to the console, and the method still returns the object
                // filled so far.
                Console.WriteLine(ex.Message);
            }
            return _resault;
        }
    }
}
