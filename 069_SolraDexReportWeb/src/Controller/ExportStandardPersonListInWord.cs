/*
 * Builds a Word roster of people for a comma-separated list of unit codes, saves it as a .doc
 * under the report temp folder and hands the file's base name to the view. Execute first ranks the
 * requested units by their place in the unit tree, which getB01Order and the recursive
 * getB01OrderByB00 number depth-first from the configured root units. For each unit it loads
 * person rows from a saved list, the user's group data or a fallback query built on A01, and it
 * copies them into one shared table. It then opens a template and can write a two-column table of
 * contents. Next it writes one fixed-width table per unit, with a heading row, a column header row
 * and one row per person, squeezing long names and splitting some date cells. Any exception is
 * logged, and the same forward is returned either way.
 */
using System;
using System.IO;
using System.Web;
using System.Drawing;
using System.Data;
using System.Data.SqlClient;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Report.Data;

using SolraDex.BAP.Util;
using SolraDex.Report.ExcelReport;

using Aspose.Words;
using Aspose.Words.Tables;
using NVelocity.Context;
using System.Collections.Generic;

namespace SolraDex.Report.Web.Controller
{
    /// <summary>
    /// Each Execute call handles one export; the only instance state is the B01Order counter used
    /// while numbering the unit tree.
    /// </summary>
    class ExportStandardPersonListInWord : SolraDex.ezWeb.Controller.Action
    {
	    /// <summary>
	    /// Reads unit codes (B00s), gkType, plType, RecordID and isContent from the request and the
	    /// user, system and node ids from the session. On success it puts the saved file's base
	    /// name into the context as "block". On failure nothing is put, and in both cases the
	    /// "success" forward is returned.
	    /// </summary>
	    public override ActionForward Execute
	    (
		    HttpRequest		request,
		    HttpResponse	response,
		    ActionForm		form,
		    ActionMapping	mapping
	    )
	    {

            try
            {

                // A missing request value becomes "", so later checks compare against the empty
                // string instead of null.
                string B00 = request["B00s"] ?? "";
                string gkType = request["gkType"] ?? "";
                if (B00 != "")
                {
                    // Drops a trailing separator, e.g. "U1,U2," becomes "U1,U2", so the split
                    // below yields no empty code.
                    B00 = B00.TrimEnd(',');
                }

                SqlParameter[] parametersArry = new SqlParameter[] {
                         new SqlParameter("@gktype",gkType),
                         new SqlParameter("@b00str", B00)

                };

                // Stays empty when no codes arrive. Both per-unit loops then run zero times, and
                // the document holds only the template and the optional contents.
                DataTable B00Tab = new DataTable();


                if (!string.IsNullOrEmpty(B00))
                {
                    // Each code is escaped, then the list is wrapped and its commas turned into
                    // quoted separators: "U1,U2" becomes "'U1','U2'" for the IN clause.
                    B00 = "'" + EscapeSqlValue(B00) + "'";
                    B00 = B00.Replace(",", "','");
                    // Every requested unit found in b01 starts with a placeholder order of 9999.
                    // Units not reached from the root tree keep it and sort after the ranked ones.
                    string B00OrderSQL = " select b00,b0101,b01_order,9999 as b01order from b01 where b00 in (" + B00 + ") order by b01_order ;";
                    DataSet ds = MySqlHelper.ExecuteDataset(B00OrderSQL);

                    // If no table comes back, B00Tab stays empty and no unit tables are written.
                    if (ds.Tables.Count > 0)
                    {
                        DataTable B00OrderTab = ds.Tables[0];

                        // Gives the depth-first number of every unit in the tree: each root, then
                        // its children in b01_order, recursively.
                        DataTable B00OrderR = this.getB01Order();

                        DataView B00ObderDataViewTemp = B00OrderR.DefaultView;
                        B00ObderDataViewTemp.Sort = "b01order Asc";
                        DataTable B00ObderDataTableTemp = B00ObderDataViewTemp.ToTable();

                        // For each requested unit, scans the whole numbered tree and copies the
                        // matching number over the 9999 placeholder. If a code occurs twice in the
                        // tree table, the later match wins.
                        for (int i = 0; i < B00OrderTab.Rows.Count; i++)
                        {
                            string B00Temp1 = B00OrderTab.Rows[i]["b00"] + "";
                            for (int j = 0; j < B00ObderDataTableTemp.Rows.Count; j++)
                            {
                                string B00Temp = B00ObderDataTableTemp.Rows[j]["b00"] + "";
                                if (B00Temp1 == B00Temp)
                                {
                                    B00OrderTab.Rows[i]["b01order"] = B00ObderDataTableTemp.Rows[j]["b01order"] + "";
                                }
                            }
                        }

                        // Sorting on the copied numbers produces B00Tab. That order decides the
                        // order of unit tables, which unit names the file and where section breaks
                        // fall.
                        DataView B00ObderDataView = B00OrderTab.DefaultView;
                        B00ObderDataView.Sort = "b01order Asc";
                        B00Tab = B00ObderDataView.ToTable();
                    }



                }



                // "His" selects the saved-list query keyed by RecordID; any other value selects
                // the current data for the session user's group.
                string plType = request["plType"] ?? "";
                string statistics = request["RecordID"] ?? "";
                // Concatenating with "" turns a missing session value into an empty string instead
                // of throwing.
                string userid = HttpContext.Current.Session["User_ID"] + "";
                string xtzt = HttpContext.Current.Session["System_ID"] + "";
                string nodeid = HttpContext.Current.Session["Node_ID"] + "";
                string UnitRight = request["unitRight"] ?? "";
                string UserRight = request["userRight"] ?? "";
                string UserNode = request["userNode"] ?? "";


                string templateType = "UnitMC";
                string filename = "";




                //获取数据
                DataTable MCdatatab = new DataTable();
                // Column order matters: the Word tables print the first eleven columns by index.
                // A00, B00 and 排序 are kept for filtering and sorting but never printed.
                MCdatatab.Columns.Add("af_A0101");
                MCdatatab.Columns.Add("A0104");
                MCdatatab.Columns.Add("A02_A0215_All_MingCe");
                MCdatatab.Columns.Add("A0117");
                MCdatatab.Columns.Add("A0111B");
                MCdatatab.Columns.Add("A0107");
                MCdatatab.Columns.Add("A0134");
                MCdatatab.Columns.Add("A0141");
                MCdatatab.Columns.Add("A01_A0144_2");
                MCdatatab.Columns.Add("A0501B");
                MCdatatab.Columns.Add("RenXianZhiJiShiJian");
                MCdatatab.Columns.Add("A00");
                MCdatatab.Columns.Add("B00");
                MCdatatab.Columns.Add("排序");

                // B00 now holds the quoted list, yet splitting on commas still gives one element
                // per requested code; only the count is used later. An empty B00 splits into one
                // empty element, so the count is never below one.
                string[] AryB00Param = B00.Split(',');
                // One query per unit in ranked order. Rows of all units pile up in MCdatatab and
                // are split apart again by B00 when the tables are written.
                for (int i = 0; i < B00Tab.Rows.Count; i++)
                {
                    string B00Temp = B00Tab.Rows[i]["b00"].ToString();

                    string MingceSql = "";
                    if (plType == "His")
                    {
                        #region
                        // The name-data join adds no selected columns, so rows it multiplies
                        // collapse under DISTINCT. Rows are tied to the unit through
                        // A02_Function.A0201B.
                        MingceSql = " SELECT DISTINCT BAP_PersonListData_Standard_History.*," +
                                     " A02_Function.A02_Order  as [排序]" +
                                     " FROM dbo.BAP_PersonListData_Standard_History " +
                                     " LEFT JOIN dbo.BAP_PersonList_Name_Data_Standard_History ON PersonRecordID = BAP_PersonListData_Standard_History.RecordID " +
                                     " INNER JOIN dbo.A02_Function ON dbo.A02_Function.A00 = dbo.BAP_PersonListData_Standard_History.A00 " +
                                     " WHERE ListRecordID = '" + EscapeSqlValue(statistics) + "' and A02_function.A0201B = '" + EscapeSqlValue(B00Temp) + "' ORDER BY 排序" +
                                 "";
                        #endregion
                    }
                    else
                    {
                        #region
                        // Limits rows to the GroupID of the session user. A person is listed under
                        // a unit only when both A02_function.A0201B and the list's b00 equal that
                        // unit.
                        MingceSql = " SELECT DISTINCT a.*," +
                                     " A02_Function.A02_Order as [排序]" +
                                     " FROM bap_personlistData_Standard a" +
                                     " INNER JOIN (SELECT GroupID FROM dbo.BAP_USER WHERE User_ID = '" + EscapeSqlValue(userid) + "') b ON b.GroupID = a.GroupID  " +
                                     " INNER JOIN a02_function ON a.a00 = a02_function.A00" +
                                     " left join zb02 on zb02.dmcod = B00" +
                                    " where A02_function.A0201B='" + EscapeSqlValue(B00Temp) + "' "
                                    + " and b00='" + EscapeSqlValue(B00Temp) + "' "
                                    + " ORDER BY 排序" +
                                 "";

                        // An empty result here switches to the fallback query below. Otherwise
                        // this same SQL runs again when the rows are copied.
                        DataTable isChache = DataSource.ExecuteQuery(MingceSql);
                        if (isChache.Rows.Count <= 0)
                        {
                            #region
                            // The fallback aliases its columns to the names the copy step reads
                            // and formats dates as year.month with date_format. The sex code maps
                            // '1' and '2' to the two labels and anything else to an empty string.
                            // Only the {2} placeholder appears in the text.
                            MingceSql = " SELECT DISTINCT\r\n	" +
			                                    "A01.A00,\r\n	" +
			                                    "A01.A0101  AS " + "af_A0101" + ",\r\n	" +
			                                    "A01.A0201B AS " + "A02_A0215_All_MingCe" + " ,\r\n	" +
			                                    "date_format( A01.A0107, '%Y.%m' ) AS " + " A0107 "+",\r\n  " +
			                                    " A0111C As " +" A0111B ,\r\n	" +
			                                    " ZB64.DmCpt AS " + " BJJA08_BJJA0812_BJJA0830 "+",\r\n	" +
			                                    " A01.A0806A AS " + " BJJA08_BJJA0806_BJJA0809 " +" ,\r\n	" +
			                                    " A01.A0601B AS " + " A06_A0601 " + ",\r\n	" +
			                                    " date_format( A01.A0144, '%Y.%m' ) AS " +" A01_A0144_2 "+",\r\n	" +
			                                    " date_format( A01.A0134, '%Y.%m' ) AS " +" A0134 "+",\r\n	" +
			                                    " tzw.A0243 AS " +" A02_A0243_A0253 "+",\r\n	" +
			                                    " date_format( A01.A0504, '%Y.%m' ) AS " +" RenXianZhiJiShiJian "+",\r\n	" +
			                                    "A01.A01_Order AS 排序,\r\n" +
			                                    "A02.A0201b AS B00 ,\r\n" +
                                                  "CASE a01.A0104 WHEN '2' then '女'  WHEN '1' THEN '男' ELSE '' END AS A0104, /* [性别]  */\r\n" +
		                                          " a01_a0117_gb3304.DmCpt AS A0117,/*  [民族] */\r\n" +
		                                          " CONCAT_WS ('；', a01_a0141_gb4762.DmCpt , GB4762_A3921.dmcpt , GB4762_A3905.dmcpt ) AS A0141,/*  [政治面貌] */\r\n" +
                                                   " zb09.DmCpt AS A0501B /* [职级]  */\r\n" +
		                                          "FROM \r\n	" +
			                                          "A01\r\n" +
                                                        "LEFT JOIN zb09 ON zb09.dmcod = a01.A0501B\r\n" +
			                                    "LEFT JOIN gb3304 a01_a0117_gb3304 ON a01.a0117 = a01_a0117_gb3304.dmcod \r\n	" +
			                                    "left join a39 on a01.a00 = a39.a00\n" +
			                                    "LEFT JOIN GB4762 a01_a0141_gb4762 ON a01.A0141 = a01_a0141_gb4762.Dmcod \r\n	" +
			                                    "left JOIN  GB4762 GB4762_A3905 on GB4762_A3905.Dmcod = a39.A3905 \r\n" +
			                                    "left JOIN  GB4762 GB4762_A3921 on GB4762_A3921.Dmcod = a39.A3921 \r\n" +
			                                    "LEFT JOIN A02 ON a01.a00 = A02.a00\r\n" +
                                                "left join ZB64 on ZB64.dmcod = A0801A\r\n"+
                                                "left join GB6864 on GB6864.dmcod = A0830A "+
                                                  "\r\n" +
                                                 " INNER join (select  distinct a01.a00 as col1,a02.a0201b as a0201b from a01  left join a02 on a02.a00 = a01.a00  where (  a02.a0201b = '{2}' ) )  cdttable  on a01.a00=cdttable.col1 " +//这个判断是防止有重复数据输出
                 " LEFT JOIN (SELECT a00,  REPLACE(GROUP_CONCAT(DISTINCT DATE_FORMAT(a0243,'%Y.%m'),''),',','\\r\\n')  AS A0243  FROM a02 where a0255<>'0' GROUP BY a00 order by a0223)  tzw on A01.a00=tzw.a00"+
                                               " WHERE\r\n	" +
			                                    "a01.bjxa0109 = 1 "+
                                                " and  A02.A0201b = '{2}' "+
                                                " and A02.A0255= '1' "+
                                            " ORDER BY " + "	排序";
                            string MCXsql = "";
                            out_SQLInfo m_rstSQL = MingCeData.CreateSQL(templateType);
                            MCXsql = MingceSql;
                            // string.Format treats braces as placeholder markers. The text holds
                            // only {2}, which receives the escaped unit code.
                            MingceSql = string.Format(MingceSql, EscapeSqlValue(userid), nodeid, EscapeSqlValue(B00Temp));
                            #endregion
                        }



                        #endregion
                    }

                    // Whichever SQL was chosen must return every column read below. If one is
                    // missing, the DataRow indexer throws and the whole export ends in the general
                    // catch.
                    DataTable dt = DataSource.ExecuteQuery(MingceSql);
                    foreach (DataRow datarow in dt.Rows)
                    {
                        // Copying by column name lets each query return extra columns, or the same
                        // columns in any order.
                        DataRow newrow = MCdatatab.NewRow();
                        newrow["af_A0101"] = datarow["af_A0101"];
                        newrow["A0104"] = datarow["A0104"];
                        newrow["A02_A0215_All_MingCe"] = datarow["A02_A0215_All_MingCe"];
                        newrow["A0117"] = datarow["A0117"];
                        newrow["A0111B"] = datarow["A0111B"];
                        newrow["A0107"] = datarow["A0107"];
                        newrow["A0134"] = datarow["A0134"];
                        newrow["A0141"] = datarow["A0141"];
                        newrow["A01_A0144_2"] = datarow["A01_A0144_2"];
                        newrow["A0501B"] = datarow["A0501B"];
                        newrow["RenXianZhiJiShiJian"] = datarow["RenXianZhiJiShiJian"];
                        newrow["A00"] = datarow["A00"];
                        newrow["B00"] = datarow["B00"];
                        MCdatatab.Rows.Add(newrow);
                    }

                }



                #region

                // Looks for the license file first in the site bin folder, then in the report
                // module's bin. When neither exists, SetLicense is never called.
                Aspose.Words.License license = new Aspose.Words.License();
                if (File.Exists(Constant.AppPath + "\\bin\\Aspose.Total.Product.Family.lic"))
                {
                    license.SetLicense(Constant.AppPath + "\\bin\\Aspose.Total.Product.Family.lic");
                }
                else
                {
                    if (File.Exists(Constant.AppPath + "\\modules\\report\\bin\\Aspose.Total.Product.Family.lic"))
                    {
                        license.SetLicense(Constant.AppPath + "\\modules\\report\\bin\\Aspose.Total.Product.Family.lic");
                    }
                }
                // The template comes from a fixed path under AppPath. A missing file throws and
                // ends in the general catch with no output.
                Document document = new Aspose.Words.Document(Constant.AppPath + "\\modules\\report\\doc\\MCtemplate\\PersonList.doc");

                // Builder formatting (Font, ParagraphFormat, CellFormat, RowFormat) is sticky:
                // each value set stays in force for later text and cells until set again. That is
                // why the loops below reset padding, spacing, scaling and size for every cell.
                DocumentBuilder MCbuilder = new DocumentBuilder(document);

                string isContent = request["isContent"] ?? "";
                // With isContent "true", a contents block is built before the roster: a title, a
                // continuous break, a two-column TOC field, a return to one column, the EmptyPage
                // marker and a new-page break.
                if (isContent == "true")
                {
                    MCbuilder.Font.Size = 16;
                    MCbuilder.Font.Name = "方正黑体简体";
                    MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    MCbuilder.Writeln("目　　录");
                    // The continuous break opens a new section, so the two-column layout applies
                    // only to the contents and not to the title line.
                    MCbuilder.InsertBreak(BreakType.SectionBreakContinuous);
                    MCbuilder.PageSetup.TextColumns.Spacing = 8; //设置分栏间距
                    MCbuilder.PageSetup.TextColumns.SetCount(2); //设置分栏 

                    MCbuilder.InsertTableOfContents(@"\o ""1-3"" \h \z \u");

                    MCbuilder.PageSetup.TextColumns.LineBetween = false; //设置分栏间是否有竖线
                    MCbuilder.PageSetup.TextColumns.SetCount(1);//取消分栏     
                    // Zero-width bookmark at the end of the contents. A page break may be added
                    // here later to pad the contents to an even page count.
                    MCbuilder.StartBookmark("EmptyPage");
                    MCbuilder.EndBookmark("EmptyPage");
                    MCbuilder.InsertBreak(BreakType.SectionBreakNewPage);

                    // Index 2 counts the two sections created by the breaks above after the first
                    // section. Restarting numbering there at 1 makes the roster's first page page
                    // 1.
                    Section oSection = document.Sections[2];
                    oSection.PageSetup.SectionStart = SectionStart.NewPage;
                    oSection.PageSetup.RestartPageNumbering = true;
                    oSection.PageSetup.PageStartingNumber = 1;

                }


                // With FitText off, cell text wraps instead of being shrunk to the cell width.
                // Long names are condensed by hand further down.
                MCbuilder.CellFormat.FitText = false;

                #region

                // One table per unit in B00Tab order. Each table has a title row with the unit
                // name, a column header row and one row per person.
                for (int j = 0; j < B00Tab.Rows.Count; j++)
                {
                  

                    string B00CodeTemp = B00Tab.Rows[j]["b00"].ToString();
                    string B00CodeMinCeTemp = "";
                    string B00NameMinCeTemp = "";
                    // The unit's caption comes from the zb02 code table or, through the union,
                    // from b01. Only the first returned row is used; when none is found, the title
                    // and the filename part stay empty.
                    string B00MCsql = string.Format("select Dmcod,Dmcpt,DmAbr1 from zb02 where dmcod ='{0}' union select B00 Dmcod,B0101 Dmcpt,B0104 DmAbr1  from b01 where b00 = '{0}';",EscapeSqlValue(B00CodeTemp));

                    DataTable B00MCTab = DataSource.ExecuteQuery(B00MCsql);
                    if (B00MCTab != null && B00MCTab.Rows.Count > 0)
                    {
                        B00CodeMinCeTemp = B00MCTab.Rows[0]["DmAbr1"].ToString();
                        B00NameMinCeTemp = B00MCTab.Rows[0]["dmcpt"].ToString();
                    }


                    // Picks this unit's rows back out of the shared table by exact B00 match,
                    // sorted on 排序.
                    DataRow[] MCrows = MCdatatab.Select("B00='" + B00CodeTemp + "'", "排序");
                    // Minute resolution. Example format: yyyyMMddHHmm gives 12 digits, so two
                    // exports of the same units within one minute get the same timestamp.
                    string date000 = DateTime.Now.ToString("yyyyMMddHHmm");
                    // Only the first unit in ranked order names the file: its caption, then "等"
                    // when more than one code was requested, then "名册" and the timestamp. For
                    // example, caption X with three codes gives "X等名册" followed by 12 digits.
                    if (j == 0)
                    {
                        filename = B00NameMinCeTemp;
                        if (AryB00Param.Length > 1)
                        {
                            filename += "等";
                        }
                        filename += "名册" + date000;
                        string FillingUserName = "";//制表人
                        // Expects a bap_user row for the session user. With none, Rows[0] throws
                        // and the export ends in the general catch without saving a file.
                        DataTable UserNameTab = DataSource.ExecuteQuery("select Name from bap_user where user_ID='" + EscapeSqlValue(userid) + "'");
                        FillingUserName = UserNameTab.Rows[0][0].ToString();

                    }

                    // Title row of two cells, 118 and 600 points, merged horizontally so the unit
                    // name spans the table. The text uses Heading1, which is what the contents
                    // field collects.
                    Table table = MCbuilder.StartTable();
                    MCbuilder.InsertCell();
                    MCbuilder.CellFormat.Width = 118; //设置单元格宽度
                    MCbuilder.CellFormat.PreferredWidth = PreferredWidth.FromPoints(118);//118
                    MCbuilder.CellFormat.HorizontalMerge = CellMerge.First;
                    Aspose.Words.Tables.Cell cell3 = new Aspose.Words.Tables.Cell(document);
                    // Rebinds cell3 to the cell just inserted, replacing the Cell constructed
                    // above. The style set on its first paragraph after the write therefore lands
                    // on the title text.
                    cell3 = table.LastRow.LastCell;
                    // White borders leave the title without a frame. The zero top padding set here
                    // also carries into the header cells, since builder formatting persists.
                    MCbuilder.CellFormat.Borders.Color = Color.White;
                    MCbuilder.CellFormat.LeftPadding = 0;
                    MCbuilder.CellFormat.TopPadding = 0;
                    MCbuilder.ParagraphFormat.StyleIdentifier = StyleIdentifier.Heading1;
                    MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
                    MCbuilder.ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                    MCbuilder.ParagraphFormat.LineSpacing = 20;
                    MCbuilder.Font.Size = 14;
                    MCbuilder.Font.Name = "黑体";
                    MCbuilder.Write(B00NameMinCeTemp);
                    cell3.Paragraphs[0].ParagraphFormat.StyleIdentifier = StyleIdentifier.Heading1;
                    MCbuilder.InsertCell();
                    MCbuilder.CellFormat.Width = 600; //设置单元格宽度
                    MCbuilder.CellFormat.PreferredWidth = PreferredWidth.FromPoints(600);
                    MCbuilder.CellFormat.HorizontalMerge = CellMerge.Previous;
                    // The title row may not split across pages and is marked as a heading row, so
                    // Word repeats it at the top of every page the table spans.
                    MCbuilder.RowFormat.AllowBreakAcrossPages = false;
                    MCbuilder.RowFormat.HeadingFormat = true;
                    MCbuilder.EndRow();


                    #region  设置表头字段

                    // TitleTemp and cellWitdthTemp live outside the loop. A column name that
                    // matched no branch would therefore reuse the previous column's caption and
                    // width.
                    string TitleTemp = "";
                    double cellWitdthTemp = 0;



                    // Walks the first eleven MCdatatab columns by index; each name picks its
                    // caption, width, alignment and padding. Their widths are 48, 30, 200, 48, 60,
                    // 48, 48, 48, 40, 50 and 48 points, 668 in all, against 718 for the merged
                    // title row.
                    for (var i = 0; i < 11; i++) //表头区
                    {

                        // Both paddings restart at zero for each cell, so a branch that sets only
                        // one side leaves the other at 0.
                        double leftpadding1 = 0;
                        double rightpadding1 = 0;

                         string MCcol = MCdatatab.Columns[i].ColumnName;

                        MCbuilder.InsertCell();

                        MCbuilder.CellFormat.VerticalMerge = CellMerge.None;
                        if (MCcol == "af_A0101")
                        {
                            TitleTemp = "姓　名";
                            cellWitdthTemp = 48;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
                            rightpadding1 = 5;
                        }
                        else if (MCcol == "A02_A0215_All_MingCe")
                        {
                            TitleTemp = "工作单位及职务";
                            cellWitdthTemp = 200;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                            leftpadding1 = 3;
                            rightpadding1 = 7;
                        }
                        else if (MCcol == "A0107")
                        {
                            TitleTemp = "出生年月";
                            cellWitdthTemp = 48;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                            leftpadding1 = 1;
                            rightpadding1 = 1;

                        }
                        else if (MCcol == "A0111B")//籍贯
                        {
                            TitleTemp = "籍贯";
                            cellWitdthTemp = 60;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                            leftpadding1 = 3;
                            rightpadding1 = 3;

                        }
                        else if (MCcol == "BJJA08_BJJA0812_BJJA0830")//全日制学历
                        {
                            TitleTemp = "全日制\n学历";
                            cellWitdthTemp = 70;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                            leftpadding1 = 4;
                            rightpadding1 = 4;
                        }
                        else if (MCcol == "BJJA08_BJJA0806_BJJA0809")//全日制 毕业院校
                        {
                            TitleTemp = "全日制毕业\n院校及专业";
                            cellWitdthTemp = 85;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                            leftpadding1 = 5;
                            rightpadding1 = 5;
                        }

                         else if (MCcol == "A06_A0601")
                        {
                            TitleTemp = "专业技\n术职务";
                            cellWitdthTemp = 75;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                            leftpadding1 = 5;
                            rightpadding1 = 5;
                        }
                        else if (MCcol == "A01_A0144_2")//入党
                        {
                            TitleTemp = "入党\n时间";
                            cellWitdthTemp = 40;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                            leftpadding1 = 1;
                            rightpadding1 = 1;

                        }
                        else if (MCcol == "A0134")
                        {
                            TitleTemp = "参加工作\n时间";
                            cellWitdthTemp = 48;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                            leftpadding1 = 1;
                            rightpadding1 = 1;

                        }
                        else if (MCcol == "A02_A0243_A0253")
                        {
                            TitleTemp = "任现职\n时　间";
                            cellWitdthTemp = 50;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Right;
                            leftpadding1 = 10;


                        }
                            
                        else if (MCcol == "RenXianZhiJiShiJian")
                        {
                            TitleTemp = "职级时间";
                            cellWitdthTemp = 48;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                            leftpadding1 = 1;
                            rightpadding1 = 1;

                        }
                        else if (MCcol == "A0104")
                        {
                            TitleTemp = "性别";
                            cellWitdthTemp = 30;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                            leftpadding1 = 1;
                            rightpadding1 = 1;

                        }
                        else if (MCcol == "A0117")
                        {
                            TitleTemp = "民族";
                            cellWitdthTemp = 48;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                            leftpadding1 = 1;
                            rightpadding1 = 1;

                        }
                        else if (MCcol == "A0501B")
                        {
                            TitleTemp = "职级";
                            cellWitdthTemp = 50;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                            leftpadding1 = 1;
                            rightpadding1 = 1;

                        }
                        else if (MCcol == "A0141")
                        {
                            TitleTemp = "政治面貌";
                            cellWitdthTemp = 48;
                            MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                            leftpadding1 = 1;
                            rightpadding1 = 1;

                        }

                        // Shared header styling: a black 1-point bottom border with white top,
                        // left and right borders gives a single rule under the header.
                        // HeadingFormat repeats this row on each page.
                        MCbuilder.Font.Size =10.5;
                        MCbuilder.Font.Name = "黑体";

                        MCbuilder.CellFormat.PreferredWidth = PreferredWidth.FromPoints(cellWitdthTemp);
                        MCbuilder.CellFormat.Width = cellWitdthTemp; //设置单元格宽度
                        MCbuilder.RowFormat.AllowBreakAcrossPages = false;
                        MCbuilder.RowFormat.HeadingFormat = true;
                        MCbuilder.CellFormat.LeftPadding = leftpadding1;
                        MCbuilder.CellFormat.RightPadding = rightpadding1;
                        MCbuilder.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
                        MCbuilder.CellFormat.BottomPadding = 8;
                        MCbuilder.CellFormat.Borders[BorderType.Bottom].LineWidth = 1;
                        MCbuilder.CellFormat.Borders[BorderType.Bottom].Color = Color.Black;
                        MCbuilder.CellFormat.Borders[BorderType.Top].Color = Color.White;
                        MCbuilder.CellFormat.Borders[BorderType.Left].Color = Color.White;
                        MCbuilder.CellFormat.Borders[BorderType.Right].Color = Color.White;
                        MCbuilder.ParagraphFormat.StyleIdentifier = StyleIdentifier.Normal;
                        MCbuilder.ParagraphFormat.LineSpacingRule = LineSpacingRule.Multiple;
                        MCbuilder.ParagraphFormat.LineSpacing = 12;

                        MCbuilder.Write(TitleTemp);

                    }
                    #endregion

                    // Closes the header row; the builder's last RowFormat and CellFormat values
                    // carry into the first data row until changed.
                    MCbuilder.EndRow();
                    #region 设置数据格式


                    // One row per person, with cells in the same column order and widths as the
                    // header, so the columns line up.
                    for (int row1 = 0; row1 < MCrows.Length; row1++)
                    {

                        for (var i = 0; i < 11; i++)
                        {


                            MCbuilder.ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                            MCbuilder.ParagraphFormat.LineSpacing = 12;

                            
                            // Reset for each cell because the name cell may leave condensed
                            // spacing or reduced scaling behind. Font size is reset further down
                            // for the same reason.
                            MCbuilder.Font.Spacing = 0;
                            MCbuilder.Font.Scaling = 100;
                           double leftpadding1 = 0;
                            double rightpadding1 = 0;


                            string MCcol = MCdatatab.Columns[i].ColumnName;
                            // Values are read by column index. HTML line breaks in either spelling
                            // become newlines before any splitting.
                            string value = MCrows[row1][i].ToString();
                            value = value.Replace("</br>", "\n");
                            value = value.Replace("<br/>", "\n");

                            MCbuilder.InsertCell();

                            MCbuilder.CellFormat.VerticalMerge = CellMerge.None;
                            if (MCcol == "af_A0101")
                            {
                                cellWitdthTemp = 48;
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
                                rightpadding1 = 5;
                            }
                            else if (MCcol == "A02_A0215_All_MingCe")
                            {
                                cellWitdthTemp = 200;
                                // Data in this column is left-aligned, while its header is
                                // centred.
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Left;//左对齐
                                leftpadding1 = 1;
                                rightpadding1 = 1;
                            }
                            else if (MCcol == "A0107")
                            {
                                cellWitdthTemp = 48;
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                                leftpadding1 = 1;
                                rightpadding1 = 1;

                            }
                            else if (MCcol == "A0111B")
                            {
                                cellWitdthTemp = 60;
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                                leftpadding1 = 3;
                                rightpadding1 = 3;

                            }
                            else if (MCcol == "BJJA08_BJJA0812_BJJA0830")
                            {
                                cellWitdthTemp = 70;
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Justify;//两端对齐
                                leftpadding1 = 4;
                                rightpadding1 = 4;
                                value = value.Replace("\n", "");
                            }
                            else if (MCcol == "BJJA08_BJJA0806_BJJA0809")
                            {
                                cellWitdthTemp = 85;
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
                                MCbuilder.Font.Spacing = -0.2;
                                leftpadding1 = 5;
                                rightpadding1 = 5;
                            }
                             else if (MCcol == "A06_A0601")
                            {
                                cellWitdthTemp = 75;
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Justify;
                                leftpadding1 = 5;
                                rightpadding1 = 5;
                            }
                            else if (MCcol == "A01_A0144_2")
                            {
                                cellWitdthTemp = 40;
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                                leftpadding1 = 1;
                                rightpadding1 = 1;

                            }
                            else if (MCcol == "A0134")
                            {
                                cellWitdthTemp = 48;
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                                leftpadding1 = 1;
                                rightpadding1 = 1;

                            }
                             else if (MCcol == "A02_A0243_A0253")
                            {
                                cellWitdthTemp = 50;
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Right;
                                leftpadding1 = 10;
                              

                            }
                            
                            else if (MCcol == "RenXianZhiJiShiJian")
                            {
                                cellWitdthTemp = 48;
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                                leftpadding1 = 1;
                                rightpadding1 = 1;

                            }
                            else if (MCcol == "A0104")
                            {
                                cellWitdthTemp = 30;
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                                leftpadding1 = 1;
                                rightpadding1 = 1;

                            }
                            else if (MCcol == "A0117")
                            {
                                cellWitdthTemp = 48;
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                                leftpadding1 = 1;
                                rightpadding1 = 1;

                            }
                             else if (MCcol == "A0501B")
                            {
                                cellWitdthTemp = 50;
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                                leftpadding1 = 1;
                                rightpadding1 = 1;

                            }
                            else if (MCcol == "A0141")
                            {
                                cellWitdthTemp = 48;
                                MCbuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                                leftpadding1 = 1;
                                rightpadding1 = 1;

                            }

                            MCbuilder.Font.Size = 10.5;
                            MCbuilder.Font.Name = "宋体";

                            MCbuilder.CellFormat.PreferredWidth = PreferredWidth.FromPoints(cellWitdthTemp);
                            MCbuilder.CellFormat.Width = cellWitdthTemp; //设置单元格宽度

                            // Data rows are ordinary rows, so only the title and header rows
                            // repeat across pages. All four borders are white, so data rows show
                            // no rules.
                            MCbuilder.RowFormat.HeadingFormat = false;

                            MCbuilder.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;
                            MCbuilder.CellFormat.BottomPadding = 0;
                            // Top padding of 11 points spaces people apart vertically. The next
                            // unit's title row sets it back to 0.
                            MCbuilder.CellFormat.TopPadding = 11;
                            MCbuilder.CellFormat.Borders[BorderType.Top].Color = Color.White;
                            MCbuilder.CellFormat.Borders[BorderType.Left].Color = Color.White;
                            MCbuilder.CellFormat.Borders[BorderType.Bottom].Color = Color.White;
                            MCbuilder.CellFormat.Borders[BorderType.Right].Color = Color.White;
                            MCbuilder.CellFormat.LeftPadding = leftpadding1;
                            MCbuilder.CellFormat.RightPadding = rightpadding1;
                            // Name cell. A value with a line break is written as two lines, each
                            // condensed according to its length to fit the 48-point column.
                            if (MCcol == "af_A0101")
                            {

                                if (value.IndexOf("\n") > -1)
                                {
                                    // Only the first two lines are used; text after a second line
                                    // break is not written. A value ending in a newline leaves
                                    // cnname empty, and an empty cnname falls to the full-scale
                                    // branch.
                                    string enname = value.Split('\n')[0];

                                    string cnname = value.Split('\n')[1];

                                    // A first line of exactly four characters is set to 90%
                                    // scaling and -0.8 point spacing. Every branch below sets both
                                    // values again for the second line.
                                    if (enname.Length == 4)
                                    {
                                        MCbuilder.Font.Spacing = -0.8;
                                        MCbuilder.Font.Scaling = 90;
                                    }
                                    MCbuilder.Write(enname+"\n");

                                    int cnlen = cnname.Length;
                                    bool isfour = false;
                                    // A comma anywhere in the value selects the first length
                                    // table. For example, a six-character second line gets 80%
                                    // scaling and -1 spacing with a comma, but 75% and -1 without
                                    // one.
                                    if(value.IndexOf(",")>-1)
                                    {
                                      isfour=true;

                                    }
                                    if (isfour)
                                    {
                                        // Lengths 5 to 7 are condensed more as they grow, and
                                        // length 8 uses 85% scaling with an 8-point font. Any
                                        // other length, shorter ones included, prints at full
                                        // scale.
                                        if (cnlen == 5)
                                        {
                                            MCbuilder.Font.Scaling = 90;
                                            MCbuilder.Font.Spacing = -0.5;
                                        }
                                        else if (cnlen == 6)
                                        {

                                            MCbuilder.Font.Scaling = 80;
                                            MCbuilder.Font.Spacing = -1;
                                        }
                                        else if (cnlen == 7)
                                        {

                                            MCbuilder.Font.Scaling = 66;
                                            MCbuilder.Font.Spacing = -1;
                                        }
                                        else if (cnlen == 8)
                                        {
                                            MCbuilder.Font.Scaling = 85;
                                            MCbuilder.Font.Spacing = -1;
                                            MCbuilder.Font.Size = 8;
                                        }
                                        else
                                        {
                                            MCbuilder.Font.Scaling = 100;
                                            MCbuilder.Font.Spacing = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Without a comma, second lines of 4, 5 or 6 characters
                                        // are condensed; any other length prints at full scale.
                                        if (cnlen == 4)
                                        {
                                            MCbuilder.Font.Spacing = -0.5;
                                            MCbuilder.Font.Scaling = 90;
                                        }
                                        else if (cnlen == 5)
                                        {
                                            MCbuilder.Font.Spacing = -1;
                                            MCbuilder.Font.Scaling = 80;
                                        }
                                        else if (cnlen == 6)
                                        {
                                            MCbuilder.Font.Spacing = -1;
                                            MCbuilder.Font.Scaling = 75;
                                        }
                                        else
                                        {
                                            MCbuilder.Font.Scaling = 100;
                                            MCbuilder.Font.Spacing = 0;
                                        }
                                    }
                                  MCbuilder.Write(cnname);
                                }
                                else
                                {
                                    // A single-line name of exactly four characters gets 90%
                                    // scaling and -0.9 spacing; other lengths keep the values
                                    // reset at the start of the cell.
                                    if (value.Length == 4)
                                    {
                                        MCbuilder.Font.Spacing = -0.9;
                                        MCbuilder.Font.Scaling = 90;
                                    }
                                    MCbuilder.Write(value);
                                }
                            }
                            else { 
                            if(MCcol=="A0107"||MCcol=="A0134"||MCcol=="A02_A0243_A0253")
                            {
                                MCbuilder.Font.Name = "宋体"; 
                                MCbuilder.Write(value);
                            }
                            else if (MCcol == "BJJA08_BJJA0806_BJJA0809")
                            {
                                value = value.TrimEnd('\n');
                                MCbuilder.Write(value);
                            }
                            else if(MCcol=="A01_A0144_2"){
                                // Several values are normalised before splitting. "p\r\nq" becomes
                                // "p\n\nq", then "p\nq", and is written as "p", then a newline and
                                // "q".
                                if (value.IndexOf("\n") > -1)
                                {
                                    string[] svalue = value.Replace("\r", "\n").Replace("\n\n", "\n").Split('\n');

                                    for (int si = 0; si < svalue.Length; si++)
                                    {
                                        string singlevalue = svalue[si];
                                        if (singlevalue.IndexOf('.') > -1)
                                        {
                                            MCbuilder.Font.Name = "宋体"; 
                                            if (si == 0)
                                            {
                                                MCbuilder.Write(singlevalue);
                                            }
                                            else
                                            {
                                                MCbuilder.Write("\n" + singlevalue);

                                            }
                                        }
                                        else
                                        {
                                            MCbuilder.Font.Name = "宋体"; 
                                            if (si == 0)
                                            {
                                                MCbuilder.Write(singlevalue);
                                            }
                                            else
                                            {
                                                MCbuilder.Write("\n" + singlevalue);

                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (value.IndexOf('.') > -1)
                                    {
                                        MCbuilder.Font.Name = "宋体"; 
                                    }
                                    else
                                    {
                                        MCbuilder.Font.Name = "宋体"; 
                                    }
                                    MCbuilder.Write(value);
                                }

                            }
                            else if(MCcol=="RenXianZhiJiShiJian")
                            {
                                // A value containing a full-width opening parenthesis is split
                                // there onto two lines after its line breaks are removed: "p（x）"
                                // prints "p", then "（x）". Only the text up to a second such
                                // parenthesis follows; anything after it is not written.
                                if (value.IndexOf('（') > -1)
                                {
                                    MCbuilder.Font.Name = "宋体";
                                    value = value.Replace("\r", "").Replace("\n", "");
                                    value = value.Replace("</br>", "");
                                    MCbuilder.Write(value.Split('（')[0] + "\n");

                                    MCbuilder.Font.Name = "宋体"; 
                                    MCbuilder.Write("（" + value.Split('（')[1]);
                                    
                                }
                                else
                                {
                                    MCbuilder.Font.Name = "宋体";
                                    MCbuilder.Write(value);

                                }
                               
                            }
                            else
                            {
                                // Remaining columns are written unchanged, embedded newlines
                                // included.
                                MCbuilder.Write(value);
                            }
                            }
                        }
                        MCbuilder.EndRow();
                    }
                    #endregion
                    MCbuilder.EndTable();
                    // Fixes columns at the widths set above instead of letting Word size them to
                    // their content.
                    table.AutoFit(AutoFitBehavior.FixedColumnWidths);

                    // Breaks go between tables only, counted against the number of requested
                    // codes. With three codes, a new-page section break follows the first two
                    // tables and not the third.
                    if (j < AryB00Param.Length - 1)
                    {
                        MCbuilder.InsertBreak(BreakType.SectionBreakNewPage);//新的一页
                    }
                    // Each new section continues the page numbers of the one before; numbering
                    // restarts only where the contents block set it.
                    Section oSectiondocsetion = document.LastSection;

                    oSectiondocsetion.PageSetup.RestartPageNumbering = false;
                }

                #endregion





               #region
                
                // Fills the TOC and other fields. It must run after every title row exists, or the
                // contents would miss units.
                document.UpdateFields();
                // Estimates how many contents pages the unit titles fill, assuming 38 entries fit
                // on the first page and 41 on each later page.
                if (isContent == "true")
                {
                    int datalen = B00Tab.Rows.Count;
                    int count1 = 38; //正文第一页行数
                    int count2 = 41; //正文中间页行数
                    int pagenumber = document.PageCount;
                    int pagenumber1 = 1;
                    // Example: 100 units exceed 38, giving 2 pages with 62 left; 62 exceeds 41,
                    // giving 3 pages with 21 left, and the loop stops. Three is odd, so a page is
                    // added. Thirty-eight or fewer units count as one page, which is odd too.
                    int datalenHou = datalen - count1;
                    bool isRemainPage = false;
                    if (datalen <= count1)
                    {
                        isRemainPage = true;
                    }
                    else
                    {
                        pagenumber1++;
                        while (datalenHou > count2)
                        {
                            pagenumber1++;
                             datalenHou = datalenHou - count2;
                        }
                      if (pagenumber1 % 2 != 0)
                            {
                                isRemainPage = true;
                            }
                    }

                    // Bookmarks[0] is the first bookmark in document order. The else branch
                    // removes that bookmark, which drops only the marker and keeps the text around
                    // it.
                    Bookmark interesting_bm = document.Range.Bookmarks[0];   
                { 
                    if (isRemainPage)
                    {
                        // A page break at the EmptyPage marker adds one page after the contents,
                        // turning an odd estimate into an even count.
                        MCbuilder.MoveToBookmark("EmptyPage");
                        MCbuilder.InsertBreak(BreakType.PageBreak);//新的一页
                    }
                    else
                    {
                        interesting_bm.Remove();
                    }
                    }
                   
                }
                #endregion

                string date = System.DateTime.Now.ToString("yyyy-MM-dd");
                string guid = Guid.NewGuid().ToString();
                // The name is built from unit names plus a unique suffix, so exports of the same
                // units within the same minute are saved to separate files.
                filename += "_" + guid;
                // The .doc extension determines the saved format. The file stays in the temp
                // folder for the view to serve.
                document.Save(Constant.AppPath + "modules\\report\\doc\\temp\\" + filename + ".doc");

                #endregion
                // The view receives only the base name and has to add the temp folder and ".doc"
                // to find the file.
                form.Ctx.Put("block", filename);
            }
            catch (SqlException e)
            {
                // SQL errors get their own log heading. Other failures, such as a missing column
                // or a missing user row, reach the next handler; both log the message and stack
                // trace and let the request finish.
                logger.Error("输出标准人员名册（word）时sql报错");
                logger.Error(e.Message);
                logger.Error(e.StackTrace);
            }
            catch (Exception e)
            {
                logger.Error("输出标准人员名册（word）时报错");
                logger.Error(e.Message);
                logger.Error(e.StackTrace);
            }
            // Returned for success and failure alike; a failed export shows only as the absence of
            // "block".
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Running counter for getB01OrderByB00. It is never reset, so numbering continues from
        /// whatever value it already holds.
        /// </summary>
        private int B01Order = 0;

        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ExportStandardPersonListInWord));

        /// <summary>
        /// Prepares a value for embedding between single quotes in concatenated SQL. Backslashes
        /// are doubled, then quotes, so "a\'b" becomes "a\\''b"; null returns an empty string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return "";
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Builds a table of b00, b0101 and b01order by walking down from the root codes stored in
        /// s_constant under RootB00. The third selected column has no name and is not read.
        /// </summary>
        public DataTable getB01Order()
        {
            DataTable B01OrderTemp = new DataTable();
            B01OrderTemp.Columns.Add("b00");
            B01OrderTemp.Columns.Add("b0101");
            B01OrderTemp.Columns.Add("b01order");

            string B01OrderSql = " select b00,b0101,0 from b01 where b00 in (select cvalue from s_constant where cname = 'RootB00') order by b01_order   ";

            DataTable B01OrderTab = DataSource.ExecuteQuery(B01OrderSql);

            this.getB01OrderByB00(B01OrderTab, ref B01OrderTemp);

            return B01OrderTemp;
        }

        /// <summary>
        /// Depth-first pre-order walk: each row is numbered and added before its children, the
        /// units whose b0144b equals its code, are queried and walked. Example: root R with
        /// children C1 and C2, and G under C1, gives R 1, C1 2, G 3, C2 4. An empty table ends the
        /// recursion, and each unit costs one query.
        /// </summary>
        public void getB01OrderByB00(DataTable dt, ref DataTable dtResult)
        {
            if (dt.Rows.Count > 0)
            {
                string b00 = "";
                string b0101 = "";
                string b0101_Order = "  ";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    B01Order = B01Order + 1;
                    b00 = dt.Rows[i]["b00"] + "";
                    b0101 = dt.Rows[i]["b0101"] + "";

                    DataRow row = dtResult.NewRow();
                    row["b00"] = b00;
                    row["b0101"] = b0101;
                    row["b01order"] = B01Order;
                    dtResult.Rows.Add(row);

                    b0101_Order = " select b00,b0101,b01_order from b01 where b0144b = '" + EscapeSqlValue(b00) + "' order by b01_order";

                    DataTable b0101OrderNewTab = DataSource.ExecuteQuery(b0101_Order);

                    this.getB01OrderByB00(b0101OrderNewTab, ref dtResult);
                }

            }
        }
      
    }

}
