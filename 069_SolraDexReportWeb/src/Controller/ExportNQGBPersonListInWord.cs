/*
 * Builds a Word personnel roster grouped by organisational unit and saves it for the view to
 * fetch. Execute first gets the requested units, in order, from the proc_GetUnitOrder stored
 * procedure. For each unit it runs either a history query or a query built from the named list
 * template plus the permission condition held in the session, and copies the rows into one
 * in-memory table. A second pass over the same unit rows writes one table per unit with
 * Aspose.Words: a merged title row, a repeating header row and one row per person. An optional
 * table of contents comes first, and the saved file's name is passed to the "success" forward
 * through the form context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;
using System.Web.SessionState;
using SolraDex.ezWeb.Template;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using NVelocity;
using System.IO;
using Aspose.Words;
using log4net;


namespace SolraDex.Report.Web.Controller
{
    /// <summary>
    /// Action whose single method, Execute, handles the whole export within one request.
    /// </summary>
    class ExportNQGBPersonListInWord : ezWeb.Controller.Action
    {
        /// <summary>
        /// Session["User_ID"] and Session["Node_ID"] must be present, or ToString throws
        /// NullReferenceException. Query, template and save errors are not caught and leave as
        /// exceptions; on success the "success" forward is returned.
        /// </summary>
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Concatenating with "" turns a missing session entry into an empty string instead of
            // null.
            string strCondition = System.Web.HttpContext.Current.Session["SQL_" + request["sqlid"]] + "";//人员权限语句，服务器存在Session里
            // Every optional request value below follows this pattern: an absent parameter becomes
            // an empty string.
            string b00 = request["B00s"] != null ? request["B00s"] : "";
            string gkType = request["gkType"] != null ? request["gkType"] : "";
            if (b00 != "")
            {
                // Trailing commas are dropped, so "A,B," becomes "A,B"; the string goes to the
                // stored procedure and is split again below into b00_list.
                b00 = b00.TrimEnd(',');
            }

            // The procedure receives gkType and the unit code list; the order of the rows it
            // returns sets the order of units in the document.
            SqlParameter[] sqlParams1 ={new SqlParameter("@gktype",gkType),  
                                                     new SqlParameter("@b00str",b00)  
                                                     };
            // Connection string for the stored procedure call comes from the DBConStr app setting.
            string sConn = ConfigurationManager.AppSettings["DBConStr"];
            DataSet ds = null;
            ds = SqlHelper.ExecuteDataset(sConn, CommandType.StoredProcedure, "proc_GetUnitOrder", sqlParams1);
            // dt drives both passes below, and each of its rows must carry a "b00" column holding
            // a unit code.
            DataTable dt = ds.Tables[0];
            // "His" selects the saved history list; any other value builds the query from the
            // named template.
            string plType = request["plType"] != null ? request["plType"] : "";
            string recordID = request["RecordID"] != null ? request["RecordID"] : "";
            string userid = System.Web.HttpContext.Current.Session["User_ID"].ToString();
            string systemID = System.Web.HttpContext.Current.Session["System_ID"] + ""; // set only once the statistics module was opened
            string nodeID = System.Web.HttpContext.Current.Session["Node_ID"].ToString();

            string unitStr = request["unitRight"] != null ? request["unitRight"] : "";
            string personStr = request["userRight"] != null ? request["userRight"] : "";

            string usernode = request["userNode"] != null ? request["userNode"] : "";

            string templateName = request["templateName"] != null ? request["templateName"] : "";
            string BJJA2501 = request["BJJA2501"] != null ? request["BJJA2501"] : "";
            string sql_BJJA2501 = "";

            if (BJJA2501 != "")
            {
                // Turns a comma list into an IN clause after doubling single quotes, so "x,y"
                // becomes " and  BJJA2501 in ('x','y') ". The same fragment is appended to the SQL
                // text and to the DataTable.Select filter, so it must stay valid in both syntaxes.
                sql_BJJA2501 = " and  BJJA2501 in ('" + BJJA2501.Replace("'", "''").Replace(",", "','") + "') ";
            }


            // Set from the first unit in the second pass and given a GUID suffix before saving.
            string filename = "";

            #region 构造datatable
            // Collects the rows of every unit. Column order matters: the writer prints exactly the
            // first 13 columns, af_A0101 through PeiYangCuoShi, in this order, and reads values by
            // the same index.
            DataTable newTable = new DataTable();
            newTable.Columns.Add("af_A0101");
            newTable.Columns.Add("A02_A0215_All_MingCe");
            newTable.Columns.Add("A0107");
            newTable.Columns.Add("jiguan");
            newTable.Columns.Add("BJJA08_BJJA0812_BJJA0830");
            newTable.Columns.Add("BJJA08_BJJA0806_BJJA0809");
            newTable.Columns.Add("ZhengZhiMianMao");
            newTable.Columns.Add("A0134");
            newTable.Columns.Add("A02_A0243_A0253");
            newTable.Columns.Add("RenXianZhiJiShiJian");
            newTable.Columns.Add("ShuXiLingYu");
            newTable.Columns.Add("PeiYangFangXiang");
            newTable.Columns.Add("PeiYangCuoShi");
            newTable.Columns.Add("A00");
            newTable.Columns.Add("B00");
            newTable.Columns.Add("BJJA2501");
            // Holds the unit code each row was fetched for; the writer filters on it to place each
            // person under their unit.
            newTable.Columns.Add("danweiid");

            // Sort keys for the per-unit ordering. Columns added by name are string typed, so the
            // sort compares text and "10" sorts before "9".
            newTable.Columns.Add("排序1");
            newTable.Columns.Add("排序2");
            newTable.Columns.Add("排序3");
            newTable.Columns.Add("排序4");
            newTable.Columns.Add("排序5");
            #endregion
            // An empty B00s still yields one element, giving a single-unit file name. This length
            // also decides where section breaks go.
            string[] b00_list = b00.Split(',');
            
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // First pass: fetch the people of each unit in procedure order.
                string b00_one = dt.Rows[i]["b00"].ToString();
                string strSQL = "";
                #region 根据不同的方案产生人员名册的SQL语句 
                {
                    //根据名册的方案，产生相应的sql
                    if (plType == "His") //历史名册
                    {
                        // History lists read a saved snapshot filtered by the list's RecordID and
                        // the unit code, with DISTINCT and ORDER BY A02_Order applied across the
                        // joins.
                        strSQL = @"SELECT DISTINCT BAP_PersonListData_Standard_History.*,A02_Order FROM dbo.BAP_PersonListData_Standard_History 
                            LEFT JOIN dbo.BAP_PersonList_Name_Data_Standard_History ON PersonRecordID = BAP_PersonListData_Standard_History.RecordID 
                            INNER JOIN dbo.A02_Function ON dbo.A02_Function.A00 = dbo.BAP_PersonListData_Standard_History.A00 
                            WHERE ListRecordID = '" + recordID.Replace("'", "''") + "' and A02_function.A0201B = '" + b00_one + "' " + sql_BJJA2501 + " ORDER BY A02_Order";
                    }
                    else//非历史名册
                    {

                        // Non-history lists take their select, where and order fragments from the
                        // named template.
                        out_SQLInfo sqlinfo = MingCeData.CreateSQL(templateName);
                        // Placeholders: {1} is the template select, {2} the permission query
                        // joined on a00, {3} the where part, {5} the BJJA2501 filter and {4} the
                        // order; {0} does not appear in this pattern.
                        strSQL = "{1}  inner join ({2}) roletable on roletable.a00 = a01.a00  {3} {5} {4}  ";
                        strSQL = string.Format(strSQL, b00_one, sqlinfo.strSQL, strCondition, sqlinfo.WhereSql, sqlinfo.OrderSql,sql_BJJA2501);
                        // A second Format replaces any {0} left inside the inserted fragments with
                        // the unit code, so fragments can refer to the current unit. Any other
                        // single brace in them makes this call throw FormatException.
                        strSQL = string.Format(strSQL, b00_one);
                    }
                }
                #endregion

                // Each result row must carry every column copied below, or the DataRow indexer
                // throws ArgumentException.
                DataTable tempData = DataSource.ExecuteQuery(strSQL);
                foreach (DataRow row in tempData.Rows)
                {
                    
                    DataRow newRow = newTable.NewRow();
                    newRow["af_A0101"] = row["af_A0101"];
                    newRow["A02_A0215_All_MingCe"] = row["A02_A0215_All_MingCe"];
                    newRow["A0107"] = row["A0107"];
                    newRow["jiguan"] = row["jiguan"];
                    newRow["BJJA08_BJJA0812_BJJA0830"] = row["BJJA08_BJJA0812_BJJA0830"];
                    newRow["BJJA08_BJJA0806_BJJA0809"] = row["BJJA08_BJJA0806_BJJA0809"];
                    newRow["ZhengZhiMianMao"] = row["ZhengZhiMianMao"];
                    newRow["A0134"] = row["A0134"];
                    newRow["A02_A0243_A0253"] = row["A02_A0243_A0253"];
                    newRow["RenXianZhiJiShiJian"] = row["RenXianZhiJiShiJian"];
                    newRow["ShuXiLingYu"] = row["ShuXiLingYu"];
                    newRow["PeiYangFangXiang"] = row["PeiYangFangXiang"];
                    newRow["PeiYangCuoShi"] = row["PeiYangCuoShi"];
                    newRow["A00"] = row["A00"];
                    newRow["B00"] = row["B00"];
                    newRow["BJJA2501"] = row["BJJA2501"];

                    // newTable always has a danweiid column, so this always stores b00_one, the
                    // unit the query ran for, and never the row's own value.
                    newRow["danweiid"] = newTable.Columns.Contains("danweiid") == true ? b00_one : row["danweiid"];

                    newRow["排序1"] = row["排序1"];
                    newRow["排序2"] = row["排序2"];
                    newRow["排序3"] = row["排序3"];
                    newRow["排序4"] = row["排序4"];
                    newRow["排序5"] = row["排序5"];
                    newTable.Rows.Add(newRow);
                }

            }

            #region 2016-03-10 重构ReportWord.inc 人员名册输出

            #region License
            // When neither license file exists, SetLicense is never called and the document is
            // built without a license.
            License aposeLicense = new License();

            // The application's bin folder is tried before the report module's bin folder.
            if (System.IO.File.Exists(ezWeb.Constant.AppPath + "\\bin\\Aspose.Total.Product.Family.lic"))
            {
                aposeLicense.SetLicense(ezWeb.Constant.AppPath + "\\bin\\Aspose.Total.Product.Family.lic");
            }
            else if (System.IO.File.Exists(ezWeb.Constant.AppPath + "\\modules\\report\\bin\\Aspose.Total.Product.Family.lic"))
            {
                aposeLicense.SetLicense(ezWeb.Constant.AppPath + "\\modules\\report\\bin\\Aspose.Total.Product.Family.lic");
            }
            #endregion

            #region 生成word
            // The .doc template is loaded on each request; the result is saved under a new name,
            // so the template file itself stays unchanged.
            Aspose.Words.Document wordDoc = new Aspose.Words.Document(ezWeb.Constant.AppPath + "\\modules\\report\\doc\\MCtemplate\\PersonList.doc");
            DocumentBuilder wordDocBuilder = new DocumentBuilder(wordDoc);


            // "true" puts a table of contents before the unit tables and later runs the odd/even
            // page check.
            string isContent = request["isContent"] != null ? request["isContent"] : "";
            if (isContent == "true")
            {
                wordDocBuilder.Font.Size = 16;
                wordDocBuilder.Font.Name = "方正黑体简体";
                wordDocBuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                wordDocBuilder.Writeln("目　　录");
                // The continuous break gives the contents heading and field their own section,
                // separate from the unit tables that follow.
                wordDocBuilder.InsertBreak(BreakType.SectionBreakContinuous);
                wordDocBuilder.PageSetup.TextColumns.Spacing = 8;
                wordDocBuilder.PageSetup.TextColumns.SetCount(2);
                // The field lists heading levels 1 to 3 with hyperlinks. The unit titles get
                // Heading1 below, so they are what it shows. Its entries stay empty until
                // UpdateFields runs at the end.
                wordDocBuilder.InsertTableOfContents("\\o \"1-3\" \\h \\z \\u");
                wordDocBuilder.PageSetup.TextColumns.LineBetween = false;
                wordDocBuilder.PageSetup.TextColumns.SetCount(1);
                // Empty bookmark marking the point after the contents; the odd/even check later
                // either inserts a page break here or removes the bookmark.
                wordDocBuilder.StartBookmark("EmptyPage");
                wordDocBuilder.EndBookmark("EmptyPage");
                wordDocBuilder.InsertBreak(BreakType.SectionBreakNewPage);
                // Sections[2] is the section opened by the new-page break just above, provided the
                // template starts with a single section. Numbering restarts at 1 there, so the
                // unit pages are counted from 1 after the contents.
                Section pageSection = wordDoc.Sections[2];
                pageSection.PageSetup.SectionStart = SectionStart.NewPage;
                pageSection.PageSetup.RestartPageNumbering = true;
                pageSection.PageSetup.PageStartingNumber = 1; 
            }

            wordDocBuilder.CellFormat.FitText = false;
            // Second pass: one table per unit, in the same order as the first pass.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                
                string b00_one = dt.Rows[i]["b00"].ToString();
                string unitLongName = "";
                string unitAbbName = "";
                // The unit must exist in zb02, because Rows[0] throws IndexOutOfRangeException on
                // an empty result; dmcpt supplies the full name used in the title and the file
                // name.
                string strsql = "select * from zb02 where dmcod = '" + b00_one + "'";
                DataTable dt_zb02 = DataSource.ExecuteQuery(strsql);
                unitAbbName = dt_zb02.Rows[0]["DmAbr1"].ToString();
                unitLongName = dt_zb02.Rows[0]["dmcpt"].ToString();

                //按排序列排序
                DataRow[] DataRows = newTable.Select("danweiid='" + b00_one + "' " + sql_BJJA2501, "排序1,排序2,排序3,排序4,排序5");


                // Twelve-digit timestamp, to the minute, appended to the file name.
                string dateStr = DateTime.Now.ToString("yyyyMMddHHmm");
                #region 构造文件名
                // Only the first unit names the file: its full name, a suffix when more than one
                // code was requested, a fixed title and the timestamp.
                if (i == 0)
                {
                    filename = unitLongName;
                    if (b00_list.Length > 1)
                    {
                        filename = filename + "等";
                    }
                    filename = filename + "优秀年轻干部标准名册" + dateStr;

                    string UserName = "";
                    // Looks up the display name of the session user; Rows[0] requires that the
                    // user exists.
                    DataTable dt_User = DataSource.ExecuteQuery("select Name from bap_user where user_ID='" + userid + "'");
                    UserName = dt_User.Rows[0][0].ToString();
                }
                #endregion

                // Each unit gets its own table; wordTable is kept so it can be auto-fitted after
                // its rows are written.
                Aspose.Words.Tables.Table wordTable = wordDocBuilder.StartTable();
                #region 构造表头大标题
                // The title row is one merged cell holding the unit's full name.
                wordDocBuilder.InsertCell();
                if (i == 0)
                {
                    // The first unit's title cell gets a preferred width of 700 points, later
                    // units 133.
                    wordDocBuilder.CellFormat.PreferredWidth = Aspose.Words.Tables.PreferredWidth.FromPoints(700);
                }
                else
                {
                    wordDocBuilder.CellFormat.PreferredWidth = Aspose.Words.Tables.PreferredWidth.FromPoints(133);
                }
                wordDocBuilder.CellFormat.HorizontalMerge = Aspose.Words.Tables.CellMerge.First;


                Aspose.Words.Tables.Cell firstCell = new Aspose.Words.Tables.Cell(wordDoc);
                // Points at the cell just inserted, so its paragraph can be given the heading
                // style after the text is written.
                firstCell = wordTable.LastRow.LastCell;


                // White borders hide the grid around the title.
                wordDocBuilder.CellFormat.Borders.Color = System.Drawing.Color.White;
                wordDocBuilder.CellFormat.LeftPadding = 0;
                wordDocBuilder.CellFormat.TopPadding = 0;
                // Heading1 is what makes the unit name appear in the table of contents.
                wordDocBuilder.ParagraphFormat.StyleIdentifier = Aspose.Words.StyleIdentifier.Heading1;
                wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Left;
                wordDocBuilder.ParagraphFormat.LineSpacingRule = Aspose.Words.LineSpacingRule.Exactly;
                wordDocBuilder.ParagraphFormat.LineSpacing = 20;
                wordDocBuilder.Font.Size = 14;
                wordDocBuilder.Font.Name = "方正黑体简体";
                wordDocBuilder.Write(unitLongName);

                // Also sets the heading style directly on the title cell's paragraph.
                firstCell.Paragraphs[0].ParagraphFormat.StyleIdentifier = Aspose.Words.StyleIdentifier.Heading1;

                // Thirteen more cells, each merged into the one before, so the title spans the
                // row.
                for (int k = 0; k < 13; k++)
                {
                    wordDocBuilder.InsertCell();
                    wordDocBuilder.CellFormat.PreferredWidth = Aspose.Words.Tables.PreferredWidth.FromPoints(133);
                    wordDocBuilder.CellFormat.HorizontalMerge = Aspose.Words.Tables.CellMerge.Previous;
                }
                // HeadingFormat marks a header row, which Word repeats at the top of each page the
                // table runs onto; AllowBreakAcrossPages false keeps a row from splitting across
                // pages.
                wordDocBuilder.RowFormat.AllowBreakAcrossPages = false;
                wordDocBuilder.RowFormat.HeadingFormat = true;
                wordDocBuilder.EndRow();
                #endregion
                #region 构造表头名称
                // pdd is declared outside the loop and keeps its last value; every printed column
                // sets it before use.
                string headTitle = "";
                double pdd = 0;

                // One header cell per printed column. The chain maps each column name to its
                // caption, its width in points (pdd) and its left/right padding.
                for (int j = 0; j < 13; j++)
                {
                    double lp = 0;
                    double rp = 0;

                    string columnname = newTable.Columns[j].ColumnName;
                    wordDocBuilder.InsertCell();
                    wordDocBuilder.CellFormat.VerticalMerge = Aspose.Words.Tables.CellMerge.None;
                    // These widths match the data cells further down, for example 42 points for
                    // the name and 84 for the current post. A width changed in one chain must be
                    // changed in the other.
                    if (columnname == "af_A0101")
                    {
                        headTitle = "姓　名";
                        pdd = 42;
                        wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                        rp = 7;
                    }
                    else
                        if (columnname == "A02_A0215_All_MingCe")
                        {
                            headTitle = "现任职务";
                            pdd = 84;
                            wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                            lp = 0;
                            rp = 7;
                        }
                        else
                            if (columnname == "A0107")
                            {
                                headTitle = "出生年月\n（年龄）";
                                pdd = 60;
                                wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                lp = 0;
                                rp = 7;
                            }
                            else
                                if (columnname == "jiguan")
                                {
                                    headTitle = "籍贯";
                                    pdd = 34;
                                    wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                    lp = 1;
                                    rp = 7;
                                }
                                else
                                    if (columnname == "BJJA08_BJJA0812_BJJA0830")
                                    {
                                        headTitle = "文化程度\n（学位）";
                                        pdd = 58;
                                        wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                        lp = 5;
                                        rp = 7;
                                    }
                                    else
                                        if (columnname == "BJJA08_BJJA0806_BJJA0809")
                                        {
                                            headTitle = "毕业院校\n及专业";
                                            pdd = 84;
                                            wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                            lp = 7;
                                            rp = 7;
                                        }
                                        else
                                            if (columnname == "ZhengZhiMianMao")
                                            {
                                                headTitle = "政治\n面貌";
                                                pdd = 56;
                                                wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                                lp = 0;
                                                rp = 7;
                                            }
                                            else
                                                if (columnname == "A0134")
                                                {
                                                    headTitle = "参加工\n作时间";
                                                    pdd = 56;
                                                    wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;

                                                    lp = 0;
                                                    rp = 7;
                                                }
                                                else
                                                    if (columnname == "A02_A0243_A0253")
                                                    {
                                                        headTitle = "任现职\n时\u3000间";
                                                        pdd = 56;
                                                        wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                                        lp = 7;
                                                        rp = 7;
                                                    }
                                                    else
                                                        if (columnname == "RenXianZhiJiShiJian")
                                                        {
                                                            headTitle = "任现职\n级时间";
                                                            pdd = 56;
                                                            wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                                            lp = 7;
                                                            rp = 7;
                                                        }
                                                        else
                                                            if (columnname == "ShuXiLingYu")
                                                            {
                                                                headTitle = "熟悉领域";
                                                                pdd = 56;
                                                                wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                                                lp = 0;
                                                                rp = 7;
                                                            }
                                                            else
                                                                if (columnname == "PeiYangFangXiang")
                                                                {
                                                                    headTitle = "培养方向";
                                                                    pdd = 56;
                                                                    wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                                                    lp = 0;
                                                                    rp = 7;
                                                                }
                                                                else
                                                                    if (columnname == "PeiYangCuoShi")
                                                                    {
                                                                        headTitle = "培养措施";
                                                                        pdd = 56;
                                                                        wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                                                        lp = 0;
                                                                        rp = 7;
                                                                    }
                    // Settings after the chain apply to every header cell, because the builder
                    // keeps its format state from one cell to the next.
                    wordDocBuilder.Font.Size = 10.5;
                    wordDocBuilder.Font.Name = "方正黑体简体";

                    wordDocBuilder.CellFormat.PreferredWidth = Aspose.Words.Tables.PreferredWidth.FromPoints(pdd);
                    // The width is set both as the preferred width and as the cell width.
                    wordDocBuilder.CellFormat.Width = pdd;


                    wordDocBuilder.RowFormat.AllowBreakAcrossPages = false;
                    wordDocBuilder.RowFormat.HeadingFormat = true;


                    wordDocBuilder.CellFormat.LeftPadding = lp;
                    wordDocBuilder.CellFormat.RightPadding = rp;
                    wordDocBuilder.CellFormat.VerticalAlignment = Aspose.Words.Tables.CellVerticalAlignment.Center;

                    // Header cells show only a 1-point black bottom rule; the other three sides
                    // are white.
                    wordDocBuilder.CellFormat.BottomPadding = 8;
                    wordDocBuilder.CellFormat.Borders[Aspose.Words.BorderType.Bottom].LineWidth = 1;
                    wordDocBuilder.CellFormat.Borders[Aspose.Words.BorderType.Bottom].Color = System.Drawing.Color.Black;

                    wordDocBuilder.CellFormat.Borders[Aspose.Words.BorderType.Top].Color = System.Drawing.Color.White;
                    wordDocBuilder.CellFormat.Borders[Aspose.Words.BorderType.Left].Color = System.Drawing.Color.White;
                    wordDocBuilder.CellFormat.Borders[Aspose.Words.BorderType.Right].Color = System.Drawing.Color.White;

                    // Normal style undoes the Heading1 set for the title, so the header captions
                    // stay out of the table of contents.
                    wordDocBuilder.ParagraphFormat.StyleIdentifier = Aspose.Words.StyleIdentifier.Normal;
                    wordDocBuilder.ParagraphFormat.LineSpacingRule = Aspose.Words.LineSpacingRule.Exactly;
                    wordDocBuilder.ParagraphFormat.LineSpacing = 10;
                    wordDocBuilder.Write(headTitle);


                }
                // Ends the header row, which repeats on each page because HeadingFormat was set.
                wordDocBuilder.EndRow();
                #endregion
                //构造具体数据
                for (int m = 0; m < DataRows.Length; m++)
                {

                    // One cell per printed column. DataRows[m][j] reads by index, so it relies on
                    // the first 13 columns of newTable being the printed ones.
                    for (int j = 0; j < 13; j++)
                    {

                        // Reset for each cell because the name column changes spacing, scaling and
                        // size below, and those values would otherwise carry into the next cell.
                        wordDocBuilder.ParagraphFormat.LineSpacingRule = Aspose.Words.LineSpacingRule.Exactly;
                        wordDocBuilder.ParagraphFormat.LineSpacing = 12;
                        wordDocBuilder.Font.Spacing = 0;
                        wordDocBuilder.Font.Scaling = 100;


                        double lp = 0;
                        double rp = 0;

                        string columnname = newTable.Columns[j].ColumnName;
                        string columnvalue = DataRows[m][j].ToString();
                        // HTML line-break variants from the query become newlines, so "a<br/>b"
                        // becomes "a\nb".
                        columnvalue = columnvalue.Replace("</br>", "\n").Replace("<br>", "\n").Replace("<br/>", "\n").Replace("<br />", "\n");


                        wordDocBuilder.InsertCell();
                        // Data cells use the same widths as the header cells, but text-heavy
                        // columns are left-aligned instead of centred.
                        wordDocBuilder.CellFormat.VerticalMerge = Aspose.Words.Tables.CellMerge.None;
                        if (columnname == "af_A0101")
                        {
                            pdd = 42;
                            wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                            rp = 7;
                        }
                        else
                            if (columnname == "A02_A0215_All_MingCe")
                            {
                                pdd = 84;
                                wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Left;
                                lp = 7;
                                rp = 7;
                            }
                            else
                                if (columnname == "A0107")
                                {
                                    pdd = 60;
                                    wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                    lp = 3;
                                    rp = 7;
                                }
                                else
                                    if (columnname == "jiguan")
                                    {
                                        pdd = 34;
                                        wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Left;
                                        lp = 1;
                                        rp = 7;
                                    }
                                    else
                                        if (columnname == "BJJA08_BJJA0812_BJJA0830")
                                        {
                                            pdd = 58;
                                            wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Left;
                                            lp = 5;
                                            rp = 7;
                                            // The education column is joined into one line by
                                            // dropping its newlines.
                                            columnvalue = columnvalue.Replace("\n", "");
                                        }
                                        else
                                            if (columnname == "BJJA08_BJJA0806_BJJA0809")
                                            {
                                                pdd = 84;
                                                wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Left;
                                                lp = 7;
                                                rp = 7;
                                            }
                                            else
                                                if (columnname == "ZhengZhiMianMao")
                                                {
                                                    pdd = 56;
                                                    wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                                    lp = 0;
                                                    rp = 7;
                                                }
                                                else
                                                    if (columnname == "A0134")
                                                    {
                                                        pdd = 56;
                                                        wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                                        lp = 0;
                                                        rp = 7;
                                                    }
                                                    else
                                                        if (columnname == "A02_A0243_A0253")
                                                        {
                                                            pdd = 56;
                                                            wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                                            lp = 7;
                                                            rp = 7;
                                                        }
                                                        else
                                                            if (columnname == "RenXianZhiJiShiJian")
                                                            {
                                                                pdd = 56;
                                                                wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
                                                                lp = 7;
                                                                rp = 7;
                                                            }
                                                            else
                                                                if (columnname == "ShuXiLingYu")
                                                                {
                                                                    pdd = 56;
                                                                    wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Left;
                                                                    lp = 0;
                                                                    rp = 7;
                                                                }
                                                                else
                                                                    if (columnname == "PeiYangFangXiang")
                                                                    {
                                                                        pdd = 56;
                                                                        wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Left;
                                                                        lp = 0;
                                                                        rp = 7;
                                                                    }
                                                                    else
                                                                        if (columnname == "PeiYangCuoShi")
                                                                        {
                                                                            pdd = 56;
                                                                            wordDocBuilder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Left;
                                                                            lp = 0;
                                                                            rp = 7;
                                                                        }
                        // Font size and body font are reset for each cell, which also undoes the
                        // size 8 the name column can set.
                        wordDocBuilder.Font.Size = 10.5;
                        wordDocBuilder.Font.Name = "方正书宋简体";

                        wordDocBuilder.CellFormat.PreferredWidth = Aspose.Words.Tables.PreferredWidth.FromPoints(pdd);
                        wordDocBuilder.CellFormat.Width = pdd;

                        // Data rows are not header rows, so they are not repeated on new pages.
                        wordDocBuilder.RowFormat.HeadingFormat = false;

                        // Data cells are top-aligned, have all borders white and 11 points of top
                        // padding, so no rules separate people.
                        wordDocBuilder.CellFormat.VerticalAlignment = Aspose.Words.Tables.CellVerticalAlignment.Top;
                        wordDocBuilder.CellFormat.Borders[Aspose.Words.BorderType.Top].Color = System.Drawing.Color.White;
                        wordDocBuilder.CellFormat.Borders[Aspose.Words.BorderType.Left].Color = System.Drawing.Color.White;
                        wordDocBuilder.CellFormat.Borders[Aspose.Words.BorderType.Right].Color = System.Drawing.Color.White;
                        wordDocBuilder.CellFormat.Borders[Aspose.Words.BorderType.Bottom].Color = System.Drawing.Color.White;
                        wordDocBuilder.CellFormat.BottomPadding = 0;
                        wordDocBuilder.CellFormat.TopPadding = 11;
                        wordDocBuilder.CellFormat.LeftPadding = lp;
                        wordDocBuilder.CellFormat.RightPadding = rp;
                        // Names are condensed through Scaling (percent of glyph width) and Spacing
                        // (points between characters) so longer text fits the 42-point column.
                        if (columnname == "af_A0101")
                        {
                            // A multi-line value is split at newlines: s1 is written, then s2 with
                            // its own settings, and any lines after the second are not written.
                            if (columnvalue.IndexOf("\n") > -1)
                            {
                                string s1 = columnvalue.Split('\n')[0];
                                string s2 = columnvalue.Split('\n')[1];
                                // A four-character first line is condensed to 90% with -0.8 points
                                // of spacing.
                                if (s1.Length == 4)
                                {
                                    wordDocBuilder.Font.Scaling = 90;
                                    wordDocBuilder.Font.Spacing = -0.8;
                                }
                                wordDocBuilder.Write(s1 + "\n");
                                int len = s2.Length;
                                bool blnQianghua = false;
                                // A comma anywhere in the whole value, not only in s2, selects the
                                // first length table.
                                if (columnvalue.IndexOf(",") > -1)
                                {
                                    blnQianghua = true;
                                }
                                // With a comma: length 5 gives 90%/-0.5, 6 gives 80%/-1.0, 7 gives
                                // 66%/-1.0, 8 gives 85%/-1.0 at size 8, and any other length
                                // resets to 100%/0. A seven-character s2, for example, is written
                                // at 66% width.
                                if (blnQianghua)
                                {
                                    if (len == 5)
                                    {
                                        wordDocBuilder.Font.Scaling = 90;
                                        wordDocBuilder.Font.Spacing = -0.5;
                                    }
                                    else if (len == 6)
                                    {
                                        wordDocBuilder.Font.Scaling = 80;
                                        wordDocBuilder.Font.Spacing = -1.0;
                                    }
                                    else if (len == 7)
                                    {
                                        wordDocBuilder.Font.Scaling = 66;
                                        wordDocBuilder.Font.Spacing = -1.0;
                                    }
                                    else if (len == 8)
                                    {
                                        wordDocBuilder.Font.Scaling = 85;
                                        wordDocBuilder.Font.Spacing = -1.0;
                                        wordDocBuilder.Font.Size = 8;
                                    }
                                    else
                                    {
                                        wordDocBuilder.Font.Scaling = 100;
                                        wordDocBuilder.Font.Spacing = 0.0;
                                    }
                                }
                                else
                                {
                                    // Without a comma the steps start one character earlier: 4
                                    // gives 90%, 5 gives 80%, 6 gives 75%, and other lengths 100%.
                                    if (len == 4)
                                    {
                                        wordDocBuilder.Font.Scaling = 90;
                                        wordDocBuilder.Font.Spacing = -0.5;
                                    }
                                    else if (len == 5)
                                    {
                                        wordDocBuilder.Font.Scaling = 80;
                                        wordDocBuilder.Font.Spacing = -1.0;
                                    }
                                    else if (len == 6)
                                    {
                                        wordDocBuilder.Font.Scaling = 75;
                                        wordDocBuilder.Font.Spacing = -1.0;
                                    }
                                    else
                                    {
                                        wordDocBuilder.Font.Scaling = 100;
                                        wordDocBuilder.Font.Spacing = 0.0;
                                    }
                                }

                                wordDocBuilder.Write(s2);
                            }
                            else
                            {
                                // A single-line name of four characters is condensed to 90% with
                                // -0.9 spacing; other lengths keep the reset values.
                                if (columnvalue.Length == 4)
                                {
                                    wordDocBuilder.Font.Scaling = 90;
                                    wordDocBuilder.Font.Spacing = -0.9;
                                }
                                wordDocBuilder.Write(columnvalue);
                            }

                        }
                        else
                        {
                            if (columnname == "BJJA08_BJJA0806_BJJA0809")
                            {
                                // Drops trailing newlines, such as one left by a closing <br>, so
                                // the cell does not end with a blank line.
                                columnvalue = columnvalue.TrimEnd('\n');
                                wordDocBuilder.Write(columnvalue);
                            }
                            else if (columnname == "A01_A0144_2")
                            {
                                // Multi-line values are written line by line, and each line picks
                                // its font by whether it contains a period.
                                if (columnvalue.IndexOf("\n") > -1)
                                {
                                    // "\r" becomes "\n" and doubled newlines collapse: "a\r\nb"
                                    // becomes "a\n\nb", then "a\nb", then ["a","b"]. Three
                                    // newlines in a row still leave one empty element.
                                    string[] strSplit = columnvalue.Replace("\r", "\n").Replace("\n\n", "\n").Split('\n');
                                    for (int iSplit = 0; iSplit < strSplit.Length; iSplit++)
                                    {
                                        string strCrude = strSplit[iSplit];

                                        // Lines with a period get the alternate font; every line
                                        // after the first is prefixed with a newline.
                                        if (strCrude.IndexOf('.') > -1)
                                        {
                                            wordDocBuilder.Font.Name = "EU-BZ";
                                            if (iSplit == 0)
                                            {
                                                wordDocBuilder.Write(strCrude);
                                            }
                                            else
                                            {
                                                wordDocBuilder.Write("\n" + strCrude);
                                            }
                                        }
                                        else
                                        {
                                            wordDocBuilder.Font.Name = "方正书宋简体";
                                            if (iSplit == 0)
                                            {
                                                wordDocBuilder.Write(strCrude);
                                            }
                                            else
                                            {
                                                wordDocBuilder.Write("\n" + strCrude);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A single-line value uses the same period-based font choice
                                    // and is written unchanged.
                                    if (columnvalue.IndexOf('.') > -1)
                                    {
                                        wordDocBuilder.Font.Name = "EU-BZ";
                                    }
                                    else
                                    {
                                        wordDocBuilder.Font.Name = "方正书宋简体";
                                    }
                                    wordDocBuilder.Write(columnvalue);
                                }
                            }
                            else if (columnname == "RenXianZhiJiShiJian")
                            {
                                // Splits on the full-width '（': a value like "2015.03（x）" is
                                // written as "2015.03", a newline, then "（x）". Only the text up to
                                // a second '（' is kept.
                                if (columnvalue.IndexOf('（') > -1)
                                {
                                    // Line breaks are removed first so the split works on a single
                                    // line.
                                    columnvalue = columnvalue.Replace("\r", "").Replace("\n", "");
                                    columnvalue = columnvalue.Replace("</br>", "");
                                    wordDocBuilder.Write(columnvalue.Split('（')[0] + "\n");
                                    wordDocBuilder.Font.Name = "方正书宋简体";
                                    wordDocBuilder.Write("（" + columnvalue.Split('（')[1]);
                                }
                                else
                                {
                                    wordDocBuilder.Write(columnvalue);
                                }
                            }
                            else
                            {
                                // All other columns are written unchanged.
                                wordDocBuilder.Write(columnvalue);
                            }

                        }
                    }
                    // Ends one person's row.
                    wordDocBuilder.EndRow();
                }
                wordDocBuilder.EndTable();

                // FixedColumnWidths keeps the widths set per cell instead of resizing columns to
                // their content.
                wordTable.AutoFit(Aspose.Words.Tables.AutoFitBehavior.FixedColumnWidths);

                // Break placement counts the codes in the request, not the rows from the
                // procedure. When the counts match, every unit except the last is followed by a
                // new-page section break.
                if (i < b00_list.Length - 1)
                {
                    wordDocBuilder.InsertBreak(Aspose.Words.BreakType.SectionBreakNewPage);
                }

                #region 页码连续
                // Each new section continues the page numbers of the one before instead of
                // restarting.
                Aspose.Words.Section pageSection2 = wordDoc.LastSection;
                pageSection2.PageSetup.RestartPageNumbering = false;  //继续计算页码
                #endregion


            }

            #region 是否进行奇偶判断
            // Estimates the number of pages the contents take from the number of units: 38 entries
            // fit on the first page and 41 on each further page.
            if (isContent == "true")
            {
                int count = dt.Rows.Count;
                int headSizeone = 38;
                int headSizeother = 41;
                int tablePageCount = wordDoc.PageCount;

                int listPageCount = 1;
                int countrest = count - headSizeone;

                bool IsChangeOrder = false;
                //奇数偶数判断

                if (count <= headSizeone)
                {
                    // A single contents page is odd, so the extra page is added.
                    IsChangeOrder = true;
                }
                else
                {
                    // Example: 100 units leave 62 after the first page. Since 62 > 41, a third
                    // page is added, leaving 21, for 3 pages, which is odd, so a break is added.
                    // 60 units give 2 pages, even, so no break.
                    listPageCount++;
                    while (countrest > headSizeother)
                    {
                        listPageCount++;
                        countrest = countrest - headSizeother;
                    }

                    if (listPageCount % 2 != 0)
                    {
                        IsChangeOrder = true;
                    }
                }

                // Bookmarks[0] is the first bookmark in the document, which is EmptyPage only when
                // the template has no bookmark before it.
                Bookmark emptyBookmark = wordDoc.Range.Bookmarks[0];

                if (IsChangeOrder)
                {
                    // A page break at the bookmark adds one page after the contents, so the
                    // contents part ends up with an even number of pages.
                    wordDocBuilder.MoveToBookmark("EmptyPage");
                    wordDocBuilder.InsertBreak(Aspose.Words.BreakType.PageBreak);
                }
                else
                {
                    // Removing the bookmark removes only the marker, leaving the layout as it is.
                    emptyBookmark.Remove();
                }
            }
            #endregion
            // Fills in the table of contents and the page numbers; without this call the contents
            // field inserted above stays empty in the saved file.
            wordDoc.UpdateFields();

            string datestr = DateTime.Now.ToString("yyyy-MM-dd");
            string newID = System.Guid.NewGuid().ToString();
            // The GUID keeps names unique when two exports in the same minute would otherwise
            // produce the same name.
            filename += "_" + newID;

            //保存文件。
            wordDoc.Save(ezWeb.Constant.AppPath + "modules\\report\\doc\\temp\\" + filename + ".doc");

            // The view receives the file name, without folder or extension, under the key "block".
            form.Ctx.Put("block", filename);
            return mapping.FindForward("success");
            #endregion
            #endregion
        }
    }
}
