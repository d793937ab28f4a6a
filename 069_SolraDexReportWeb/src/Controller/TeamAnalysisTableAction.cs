/*
 * Builds a Word "team analysis table" for one unit from a .doc template and either forwards to a
 * print view or streams the file to the browser. Execute reads the request, builds an output name
 * with GetNameOfWord and calls GenerateFWDoc, which checks the template name and passes on through
 * GetFWTempFile to FillWordData. FillWordData loads the template with Aspose.Words, picks one of
 * three fill routines by template name, and saves the result. Each fill routine runs SQL through
 * DataSource, reading current tables or their _History copies depending on whether a history id
 * was given. It writes cell text with a DocumentBuilder, treating "<br>" as a line separator and
 * "<b>" tags as bold markers, and fills the "tablename" and "date" merge fields. Every key placed
 * into SQL text goes through EscapeSql first.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.Report.Data;

using NVelocity;

using Aspose.Words;
using Aspose.Words.Tables;
using System.Drawing;
using Aspose.Words.Drawing;
using Aspose.Words.Fields;
namespace SolraDex.Report.Web.Controller
{
    /// <summary>
    /// Holds no instance state: Execute drives one request and every helper below is static, so
    /// concurrent requests share nothing but the database and the temp folder.
    /// </summary>
    class TeamAnalysisTableAction : SolraDex.ezWeb.Controller.Action
    {
        //班子分析表
        public override ActionForward Execute(HttpRequest request, HttpResponse response,
                                                      ActionForm form, ActionMapping mapping)
        {

            // Missing parameters become empty strings. "template" selects both the template file
            // and the fill routine, and B00 is the unit key used in every query.
            string template = HttpUtility.HtmlDecode(request["template"] ?? "");
            string B00 = HttpUtility.HtmlDecode(request["B00"] ?? "");
            // A non-empty "history" value switches every query to the _History tables and is
            // matched against their recordid or historyid column; empty means current data.
            string ishistory = HttpUtility.HtmlDecode(request["history"] ?? "");
            
            // Only the exact value "print" takes the print branch; any other value, including
            // empty, downloads the file.
            string type = HttpUtility.HtmlDecode(request["dotype"] ?? "");
            string historyID = template;
            string guid = Guid.NewGuid() + "";
            // The output file name is built from the unit name, the current minute and a unique
            // suffix, so two requests for the same unit within one minute write separate files.
            string nameofword = GetNameOfWord(B00) + "_" + guid;
            // Everything from template validation to saving runs inside this try. An invalid name,
            // a missing template, a failed query or a query with no rows surfaces here as an
            // exception.
            try
            {
                string path = "";

                // Receives the full path of the saved .doc under the temp folder; the file stays
                // on disk in both branches.
                path = GenerateFWDoc(template, nameofword, B00, ishistory);
                // In print mode nothing is written to the response. The generated name, without
                // ".doc", goes into the context under both "guid" and "file" for the view bound to
                // the "success" forward.
                if (type == "print")
                {
                    form.Ctx.Put("guid", nameofword);
                    form.Ctx.Put("file", nameofword);
                    return mapping.FindForward("success");

                }

                // The fixed Chinese download name is URL-encoded so its non-ASCII characters
                // survive inside the Content-Disposition header.
                string strFileName = HttpUtility.UrlEncode("班子分析表");
                response.AddHeader("Content-Disposition", "attachment;filename=" + strFileName + ".doc");
                response.ContentType = "application/msword";
                // WriteFile sends the saved document, and Flush then Close end the response. The
                // forward looked up afterwards therefore cannot add anything to the output.
                response.WriteFile(path);
                response.Flush();
                response.Close();
                return mapping.FindForward("");

            }
            catch (Exception ex)
            {
                // Only the exception message is kept; the "fail" forward reads it from the context
                // key "error".
                form.Ctx.Put("error",ex.Message );
                return mapping.FindForward("fail");
            }

        }
        /// <summary>
        /// Rejects an empty template name or one containing characters that are invalid in file
        /// names, path separators included. The name can therefore only pick a file inside the
        /// template folder before ".doc" is appended.
        /// </summary>
        public string GenerateFWDoc(string template, string guid, string mainkey, string ishistory)
        {
            string path = "";
            if (string.IsNullOrEmpty(template) || template.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new ArgumentException("Invalid template name.");
            }
            // Example: template "BZFXB_SJ" resolves to AppPath + TEMPLATE_PATH + "BZFXB_SJ.doc".
            string templateFile = Constant.AppPath + ReportConstant.TEMPLATE_PATH + template + ".doc";
            // The guid argument is the full output name built in Execute, so the saved file is
            // named after the unit, the minute and the random suffix.
            path = GetFWTempFile(templateFile, guid, template, mainkey, ishistory);
            return path;
        }
        public string GetFWTempFile(string templatePath, string guid, string template, string B00, string ishistory)
        {
            //生成文档
            string newFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + guid + ".doc";
            // FillWordData writes the finished document to newFile, and the same path is returned
            // for streaming.
            FillWordData(templatePath, newFile, template, B00, ishistory);
            return newFile;
        }


        #region 填充word文件数据

        /// <summary>
        /// Applies the licence, loads the template, fills it through one of three routines chosen
        /// by template name, and saves it to newFile.
        /// </summary>
        public static void FillWordData(string templatePath, string newFile,
                                               string template, string B00,string ishistory)
        {
            
            // The licence file is looked for first under bin and then under modules\report\bin,
            // and the first one found is applied. If neither exists, no licence is set and the
            // library runs unlicensed.
            Aspose.Words.License license = new Aspose.Words.License();
            
            if (System.IO.File.Exists(Constant.AppPath+"\\bin\\Aspose.Total.Product.Family.lic"))
            {
                license.SetLicense(Constant.AppPath + "\\bin\\Aspose.Total.Product.Family.lic");
            }
            else if (System.IO.File.Exists(Constant.AppPath + "\\modules\\report\\bin\\Aspose.Total.Product.Family.lic"))
            {
                license.SetLicense(Constant.AppPath + "\\modules\\report\\bin\\Aspose.Total.Product.Family.lic");
            }
            // Throws if the template file does not exist; Execute turns that into the "fail"
            // forward.
            Aspose.Words.Document doc = new Aspose.Words.Document(templatePath);
                

            ArrayList list = new ArrayList();
           
            // Exactly "BZFXB_SJ" uses the single-unit layout and exactly "BZFXB_RDZX" the combined
            // RD/ZX layout. Every other valid template name falls through to the
            // party-committee/government layout in FillSqlDataQLD.
            if (template == "BZFXB_SJ")
            {
                //根据配置表的关联关系取分表数据
                FillSqlData(doc, template, B00,ishistory);
            }
            else if (template == "BZFXB_RDZX")
            {
                FillSqlDataRDZX(doc, template, B00,ishistory);
            }
            else
            {
                FillSqlDataQLD(doc, template, B00, ishistory);
            }
            //保存成文件
            doc.Save(newFile);
        }


        /// <summary>
        /// Fills row 2 of the document's first table from the single row returned by GetTeamData,
        /// then sets the title, year and date merge fields.
        /// </summary>
        public static void FillSqlData(Aspose.Words.Document doc, string template, string B00, string ishistory)
        {
            Table table = (Table)doc.GetChild(NodeType.Table, 0, true);
            DataTable data = new DataTable();
            // The query returns 12 columns: unit name first, the date text (BJJB6040) last, and
            // ten content columns between them.
            data = GetTeamData(template, B00,ishistory);
            DocumentBuilder builder1 = new DocumentBuilder(doc);
            // The loop runs i = 1 to Columns.Count - 2, skipping the unit-name column and the date
            // column. Column i goes to cell i - 1, so with 12 columns cells 0 to 9 receive
            // BJJB6042 through BJJB6039.
            for (int i = 1; i < data.Columns.Count - 1; i++)
            {
                // Places the cursor at the start of table 0, row 2, cell i - 1, so new text goes
                // in before any text already in that cell.
                builder1.MoveToCell(0, 2, i - 1, 0);
                Cell cell = table.Rows[2].Cells[i - 1];
                // Rows[0] throws when the unit has no row, which ends the request with the "fail"
                // forward.
                string val = data.Rows[0][i].ToString();
                Regex reg = new Regex("<br>");
                // Example: "<br><b>A</b><br>B" splits into "", "<b>A</b>" and "B"; the leading
                // empty piece comes from the opening "<br>".
                var arr = reg.Split(val);
                try
                {
                    for (int num = 0; num < arr.Length; num++)
                    {
                        string text = arr[num];
                        // The builder's font carries over to every later write, so each piece must
                        // set Bold explicitly. A piece holding either tag is made bold as a whole,
                        // with both tags removed.
                        Aspose.Words.Font font = builder1.Font;
                        if (arr[num].Contains("<b>") || arr[num].Contains("</b>"))
                        {
                            font.Bold = true;
                            text = arr[num].Replace("<b>", "").Replace("</b>", "");
                        }
                        else
                        {
                            font.Bold = false;
                        }
                        font.Name = "宋体";
                        font.Color = Color.Black;                        
                        // Worked case "a<br><br>b" gives "a", "" and "b": Writeln("a"), then an
                        // empty paragraph, then Write("b"). The last piece is written without a
                        // paragraph break so the cell does not end in an empty line, and an empty
                        // first piece is dropped.
                        if (text == "" && num != 0)
                        {
                            builder1.Writeln();
                        }
                        else if (text == "" && num == 0)
                        {
                            continue;
                        }
                        else if (num == arr.Length - 1)
                        {
                            builder1.Write(text);
                        }
                        else
                            builder1.Writeln(text);
                    }
                }
                catch (Exception ex)
                {
                    // Rethrows as a plain Exception that carries only the original message.
                    throw new Exception(ex.Message ?? "");
                }

            }

            // Column 0 is the unit name (B0104), used as the document title.
            string leverName = data.Rows[0][0].ToString();

            // Each MailMerge.Execute call fills only the merge fields named in its own array.
            doc.MailMerge.Execute(new string[] { "tablename" }, new object[] { leverName });
            // The year comes from getCePingNianDu, which does not depend on the unit.
            doc.MailMerge.Execute(new string[] { "year" }, new object[] { getCePingNianDu(B00) });
            // The date text is BJJB6040 (tableTitle in history mode). When empty it becomes the
            // current year and month in "yyyy年M月" form. When it holds "月", everything after the
            // first "月" is dropped, so "X年Y月Z日" becomes "X年Y月"; text without "月" is used
            // unchanged.
            string strExtrainYandM = data.Rows[0]["BJJB6040"].ToString();
            if (strExtrainYandM == "")//当没有录入时，默认填充当前年月
            {
               strExtrainYandM = DateTime.Now.ToString("yyyy年M月");
            }
            else
            {
                if (strExtrainYandM.IndexOf("月") > -1)//当录入了年月格式时，去掉月后面的
                {
                    strExtrainYandM = strExtrainYandM.Substring(0, strExtrainYandM.IndexOf("月") + 1);
                }
            }
            doc.MailMerge.Execute(new string[] { "date" }, new object[] { strExtrainYandM });
        }
        /// <summary>
        /// 获取导出Word的文档标题名称
        /// </summary>
        public static string GetNameOfWord(string B00)
        {
            // Reads the unit's B0104 name for the download file name.
            string sql = @"
                            SELECT B0104 FROM dbo.B01 WHERE B00 = '{0}'
             ";
            sql = string.Format(sql, EscapeSql(B00));
            DataTable data = DataSource.ExecuteQuery(sql);

            string B0104 = "";

            if (data.Rows.Count > 0)
            {
                B0104 = data.Rows[0]["B0104"].ToString();
            }
            // Throws if the session has no USER_NAME entry. Execute calls this method before its
            // try block, so such an exception escapes Execute instead of reaching the "fail"
            // forward.
            string userName = HttpContext.Current.Session["USER_NAME"].ToString();
            // A unit with no B01 row gives a name that starts directly with the fixed title. The
            // timestamp has minute precision, e.g. "yyyyMMddHHmm" gives 12 digits.
            string nameOfWord = (data.Rows.Count > 0 ? B0104 : "") + "班子分析表" + DateTime.Now.ToString("yyyyMMddHHmm");
            return nameOfWord;
        }

        /// <summary>
        /// Resolves three unit keys (RD, ZX and the examine unit) from the B09_PeiZhi configuration
        /// of B00. It fills rows 3 and 4 of table 0 with RD and ZX data and row 2 of table 1 with
        /// examine data, then sets the merge fields.
        /// </summary>
        public static void FillSqlDataRDZX(Aspose.Words.Document doc, string template, string B00, string ishistory)
        {
            string RDB00 = "";
            string ZXB00 = "";
            string ExamineB00 = "";
            //查找配置表中的Combline中B00,区分人大、政协（两者不可同时配置）
            string BdSql = @"
                SELECT DISTINCT Template,B09_PeiZhi.B00,CombinebB00,B0108 FROM dbo.B09_PeiZhi
                    INNER JOIN dbo.B01 ON B01.B00 = B09_PeiZhi.B00 WHERE B09_PeiZhi.B00='{0}'
            ";
            BdSql = string.Format(BdSql, EscapeSql(B00));
            // The query joins B01, so a configured unit missing from B01 yields no row.
            DataTable BdDt = DataSource.ExecuteQuery(BdSql);
            string B0108 = "";
            // Requires at least one configuration row for B00; otherwise Rows[0] throws.
            string Template = BdDt.Rows[0]["Template"].ToString();
            // For any other Template value all three keys stay empty. The later queries then match
            // no unit and the first Rows[0] read of their results throws.
            if (Template == "RD" || Template == "ZX" || Template == "FJLZ")
            {
                B0108 = BdDt.Rows[0]["B0108"].ToString();
                if (Template == "RD")
                {
                    RDB00 = BdDt.Rows[0]["B00"].ToString();
                    // CombinebB00 must hold at least two comma-separated keys, or index [1]
                    // throws. Its first key is the one of RD/ZX not configured here, and its
                    // second is the examine unit.
                    ZXB00 = BdDt.Rows[0]["CombinebB00"].ToString().Split(',')[0];
                    ExamineB00 = BdDt.Rows[0]["CombinebB00"].ToString().Split(',')[1];
                }
                else if (Template == "ZX")
                {
                    ZXB00 = BdDt.Rows[0]["B00"].ToString();
                    // Example: Template "ZX", B00 "z", CombinebB00 "r,e" gives ZXB00 = "z", RDB00
                    // = "r", ExamineB00 = "e".
                    RDB00 = BdDt.Rows[0]["CombinebB00"].ToString().Split(',')[0];
                    ExamineB00 = BdDt.Rows[0]["CombinebB00"].ToString().Split(',')[1];
                }
                else
                {
                    ExamineB00 = BdDt.Rows[0]["B00"].ToString();
                    // For "FJLZ" the configured unit is the examine unit, and CombinebB00 lists RD
                    // then ZX.
                    RDB00 = BdDt.Rows[0]["CombinebB00"].ToString().Split(',')[0];
                    ZXB00 = BdDt.Rows[0]["CombinebB00"].ToString().Split(',')[1];
                }
            }
            Table table = (Table)doc.GetChild(NodeType.Table, 0, true);
            DataTable data = new DataTable();
            
            DocumentBuilder builder1 = new DocumentBuilder(doc);
            // The code treats row 0 as RD data and row 1 as ZX data, matching the order of the two
            // UNION ALL branches in GetTeamDataRDZX.
            data = GetTeamDataRDZX(template, RDB00, ZXB00, ishistory);
            // The date text comes only from the RD row's tableTitle.
            string strExtrainYandM = "" + data.Rows[0]["tableTitle"];
            // Row 3 gets 10 cells from the RD row and row 4 gets 7 cells from the ZX row. num
            // starts at 1 for each row, so column 0 (B0108) is never written and cell j - 1
            // receives column j.
            for (int i = 3; i < 5; i++)
            {
                int num = 1;
                int count = 0;
                if (i == 3)
                    count = 10;
                else
                    count = 7;
                for (int j = 1; j <= count; j++)
                {
                    builder1.MoveToCell(0, i, (j - 1), 0);
                    // num is incremented right after the read, so while cell j is being written
                    // num equals j + 1.
                    string val = data.Rows[i - 3][num++].ToString();
                    Cell cell = table.Rows[i].Cells[(j - 1)];
                    Regex reg = new Regex("<br>");
                    var arr = reg.Split(val);
                    try
                    {
                        for (int n = 0; n < arr.Length; n++)
                        {
                            string text = arr[n];
                            Aspose.Words.Font font = builder1.Font;
                            font.Name = "宋体";
                            font.Color = Color.Black;
                            if (arr[n].Contains("<b>") || arr[n].Contains("</b>"))
                            {
                                // In the second cell, a bold piece containing a full-width colon
                                // is split on that colon. Example "<b>A：</b>B" is written as bold
                                // "A：" then normal "B" with a paragraph break. The continue skips
                                // the general write below.
                                if (j == 2 && arr[n].Contains("："))
                                {
                                    // Besides the plain tags, the styled opening tag "<b
                                    // style='font-size:13px'>" is also removed before splitting.
                                    string[] nums = arr[n].Replace("<b>", "").Replace("</b>", "").Replace("<b style='font-size:13px'>", "").Split('：');
                                    for (int l = 0; l < nums.Length; l++)
                                    {
                                        if (l == 0)
                                        {
                                            text = nums[l] + "：";
                                            font.Bold = true;
                                            builder1.Write(text);
                                        }
                                        else
                                        {
                                            text = nums[l];
                                            font.Bold = false;
                                            builder1.Writeln(text);
                                        }
                                    }
                                    continue;
                                }
                                else
                                    font.Bold = true;
                                text = arr[n].Replace("<b>", "").Replace("</b>", "");
                            }
                            else
                            {
                                
                                font.Bold = false;
                            }
                            font.Name = "宋体";
                            font.Color = Color.Black;
                            // num == 3 means the second cell, where empty pieces after the first
                            // are dropped. Elsewhere they become empty paragraphs. An empty first
                            // piece reaches Writeln("") and still adds a paragraph break, and
                            // every written piece ends its paragraph.
                            if (text == "" && num==3 && n != 0)
                            {
                                continue;
                            }
                            else if (text == "" && n != 0)
                            {
                                builder1.Writeln();
                            }
                            else
                                builder1.Writeln(text);

                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(ex.Message ?? "");
                    }

                }
            }

            // The second table (index 1) holds the examine-unit data, filled in row 2 from cell 1
            // onward.
            Table tableFJLZ = (Table)doc.GetChild(NodeType.Table, 1, true);
            builder1 = new DocumentBuilder(doc);
            // GetTeamDataFJLZ returns seven columns, so cells 1 to 7 receive columns 0 to 6.
            data = GetTeamDataFJLZ(ExamineB00, ishistory);
            //定位单元格行和列
            for (int i = 1; i < data.Columns.Count + 1; i++)
            {
                builder1.MoveToCell(1, 2, i, 0);
                Cell cell = tableFJLZ.Rows[2].Cells[i];
                // Cell 4 lines up with the empty literal fourth column of the query and is left as
                // the template has it.
                if (i == 4)
                {
                    
                }
                else
                {
                    string val = data.Rows[0][i - 1].ToString();
                    Regex reg = new Regex("<br>");
                    var arr = reg.Split(val);
                    try
                    {
                        for (int j = 0; j < arr.Length; j++)
                        {
                            string text = arr[j];
                            Aspose.Words.Font font = builder1.Font;
                            if (arr[j].Contains("<b>") || arr[j].Contains("</b>"))
                            {
                                font.Bold = true;
                                text = arr[j].Replace("<b>", "").Replace("</b>", "");
                            }
                            else
                            {
                                font.Bold = false;
                            }
                            font.Name = "宋体";
                            font.Color = Color.Black;
                            // Non-empty pieces are written without paragraph breaks, so "a<br>b"
                            // becomes "ab". Only an empty piece after the first starts a new
                            // paragraph, as in "a<br><br>b".
                            if (text == "" && j != 0)
                            {
                                builder1.Writeln();
                            }
                            else
                                builder1.Write(text);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(ex.Message ?? "");
                    }
                    // Measures the raw tagged value against the cell size and shrinks the cell's
                    // font when the text would overflow.
                    SetContentFormat(doc, cell, val);
                }
            }

            // The title is the B0108 name of the sibling unit found by GetTeamDataTitle; a result
            // with no rows makes Rows[0] throw.
            data = GetTeamDataTitle(B00);
            doc.MailMerge.Execute(new string[] { "tablename" }, new object[] { data.Rows[0]["B0108"].ToString() });
            // Same date rule as in FillSqlData, applied to the RD row's tableTitle.
            if (strExtrainYandM == "")//当没有录入时，默认填充当前年月
            {
                strExtrainYandM = DateTime.Now.ToString("yyyy年M月");
            }
            else
            {
                if (strExtrainYandM.IndexOf("月") > -1)//当录入了年月格式时，去掉月后面的
                {
                    strExtrainYandM = strExtrainYandM.Substring(0, strExtrainYandM.IndexOf("月") + 1);
                }
            }
            doc.MailMerge.Execute(new string[] { "date" }, new object[] { strExtrainYandM });
        }

        /// <summary>
        /// Resolves the party-committee (DW) and government (ZF) unit keys from the configuration
        /// of B00. It builds the member lists in tables 1 and 2 by cloning rows, writes the duty
        /// texts into rows 3 and 4 of table 0, then sets the merge fields.
        /// </summary>
        public static void FillSqlDataQLD(Aspose.Words.Document doc, string template, string B00, string ishistory)
        {
            string DWB00 = "";
            string ZFB00 = "";
            string BdSql = @"
                SELECT DISTINCT Template,B09_PeiZhi.B00,CombinebB00,B.B0101 as unitName FROM dbo.B09_PeiZhi
                    INNER JOIN dbo.B01 ON B01.B00 = B09_PeiZhi.B00 LEFT JOIN dbo.B01 B ON B01.B0144B=B.B00  WHERE B09_PeiZhi.B00='{0}'
            ";
            BdSql = string.Format(BdSql, EscapeSql(B00));
            // Requires a configuration row for B00. The left join supplies the name of the unit
            // referenced by B0144B as unitName, which is empty when there is no match.
            DataTable BdDt = DataSource.ExecuteQuery(BdSql);
            string B0108 = "";
            string Template = BdDt.Rows[0]["Template"].ToString();
            // Here CombinebB00 holds one key, used whole. Any other Template value leaves both
            // keys empty.
            if (Template == "QW" || Template == "ZF")
            {
                B0108 = BdDt.Rows[0]["unitName"].ToString();
                if (Template == "QW")
                {
                    DWB00 = BdDt.Rows[0]["B00"].ToString();
                    ZFB00 = BdDt.Rows[0]["CombinebB00"].ToString();
                }
                else
                {
                    ZFB00 = BdDt.Rows[0]["B00"].ToString();
                    DWB00 = BdDt.Rows[0]["CombinebB00"].ToString();
                }
            }
            DataTable data = new DataTable();
            DocumentBuilder builder1 = new DocumentBuilder(doc);
            // A 12-point line spacing applies while the member tables are filled; the second phase
            // changes it to 16.
            builder1.ParagraphFormat.LineSpacing = 12;
            for (int k = 1; k < 3; k++)
            {
                // k = 1 fills table 1 with DW members and k = 2 fills table 2 with ZF members.
                Table table2 = (Table)doc.GetChild(NodeType.Table, k, true);
                if (k == 1)
                    data = GetTeamDataDWZF(DWB00, ishistory);
                else
                    data = GetTeamDataDWZF(ZFB00, ishistory);

                // Each new member row takes an equal share of the height of table 0, row 3.
                // Example: a 120-point row and 8 members give 15 points per row.
                Table tableFJLZ = (Table)doc.GetChild(NodeType.Table, 0, true);
                Cell cell0 = tableFJLZ.Rows[3].Cells[1];
                double h = cell0.ParentRow.RowFormat.Height;
                double newHeight = h;

                //当固定行高时，需要这个
                double newRowHeight = (double)newHeight / data.Rows.Count;

                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // The last row is deep-cloned once per member and appended, then the first row
                    // is removed. The writes below go to rows 0 to N-1, which match the data only
                    // when the template table starts with a single row. With no members nothing is
                    // cloned, yet row 0 is still removed.
                    Row row = (Row)table2.LastRow.Clone(true);
                    row.RowFormat.Height = newRowHeight;
                    table2.AppendChild(row);
                }
                //删除旧数据
                table2.Rows.RemoveAt(0);


                for (int i = 0; i < data.Rows.Count; i++)
                {
                    for (int j = 1; j < data.Columns.Count + 1; j++)
                    {
                        // The six query columns (sequence number and five member fields) go to
                        // cells 0 to 5 of member row i.
                        builder1.MoveToCell(k, i, j - 1, 0);
                        Cell cell = table2.Rows[i].Cells[j - 1];

                        Regex reg = new Regex("<br>");
                        // Each "<br>" is replaced with CR LF before the split, so the split yields
                        // a single piece and the line breaks are written as part of the text.
                        string data1 = data.Rows[i][j - 1].ToString().Replace("<br>", "\r\n");
                        var arr = reg.Split(data1);
                        try
                        {
                            for (int n = 0; n < arr.Length; n++)
                            {
                                string text = arr[n];
                                Aspose.Words.Font font = builder1.Font;
                                if (arr[n].Contains("<b>") || arr[n].Contains("</b>"))
                                {
                                    font.Bold = true;
                                    text = arr[n].Replace("<b>", "").Replace("</b>", "");
                                }
                                else
                                {
                                    font.Bold = false;
                                }
                                font.Name = "宋体";
                                font.Size = 12;
                                font.Color = Color.Black;
                                // Both branches call Write, and nothing ends the paragraph, so
                                // each cell receives one block of 12-point text.
                                if (text == "" && n!=0)
                                {
                                    builder1.Write("");
                                }
                                else
                                    builder1.Write(text);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(ex.Message ?? "");
                        }


                    }
                }


            }
            int count1 = 0;
            int count2 = 0;
            string strExtrainYandM = "";
            // The second phase writes the duty texts of both units into table 0.
            Table table3 = (Table)doc.GetChild(NodeType.Table, 0, true);
            for (int k = 1; k < 3; k++)
            {
                if (k == 1)
                {
                    data = GetTeamDataQLD(DWB00, ishistory);
                    // DW data starts at row 3, cell 2, and ZF data at row 4, cell 2. count2
                    // advances only when a cell is written and is not reset between data rows, so
                    // extra rows continue along the same table row.
                    count1 = 3;
                    count2 = 2;

                }
                else
                {
                    data = GetTeamDataQLD(ZFB00, ishistory);
                    count1 = 4;
                    count2 = 2;
                }
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // The last non-empty tableTitle wins, and ZF is read after DW, so a ZF title
                    // replaces a DW one.
                    if(""+data.Rows[i]["tableTitle"]!="")
                        strExtrainYandM = "" + data.Rows[i]["tableTitle"];
                    // The loop runs j = 1 to Columns.Count - 1, writing columns 0 to 7 and leaving
                    // the final tableTitle column out.
                    for (int j = 1; j < data.Columns.Count; j++)
                    {
                        // For ZF, count2 does not advance on skip, so once it reaches 7 every
                        // remaining column is skipped. Trace: columns 0 to 4 fill cells 2 to 6,
                        // then columns 5 to 7 are skipped, while DW fills cells 2 to 9.
                        if (k == 2 && (count2 == 7 || count2 == 8 || count2 == 9))
                            continue;
                        Cell cell = table3.Rows[count1].Cells[count2];
                        // MoveToCell uses the current count2 and then increments it for the next
                        // column.
                        builder1.MoveToCell(0, count1, count2++, 0);

                        string val = data.Rows[i][j - 1].ToString();
                        Regex reg = new Regex("<br>");
                        var arr = reg.Split(val);
                        try
                        {
                            for (int num = 0; num < arr.Length; num++)
                            {
                                string text = arr[num];
                                Aspose.Words.Font font = builder1.Font;
                                if (arr[num].Contains("<b>") || arr[num].Contains("</b>"))
                                {
                                    font.Bold = true;
                                    text = arr[num].Replace("<b>", "").Replace("</b>", "");
                                }
                                else
                                {
                                    font.Bold = false;
                                }
                                font.Name = "宋体";
                                font.Size = 12;
                                font.Color = Color.Black;
                                builder1.ParagraphFormat.LineSpacing = 16;//设置段落行间距
                                // An empty first piece is dropped, later empty pieces add a blank
                                // paragraph, and every other piece is written with a paragraph
                                // break.
                                if (text == "" && num != 0)
                                {
                                    builder1.Writeln();
                                }
                                else if (text == "")
                                {
                                    continue;
                                }
                                else
                                    builder1.Writeln(text);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(ex.Message ?? "");
                        }
                    }
                }
            }
            // These two unit keys get the fixed title "示例新区"; every other unit gets the parent
            // unit name from the configuration query followed by "党委政府".
            if (B00== "0D8327C4-3A83-4160-B1F8-C2156C4D237F" || B00== "050D7071-7D01-4BD5-9DF7-A1561A91928F")
            {
                B0108 = "示例新区";
            }
            else
            {
                B0108 = B0108+ "党委政府";
            }
            doc.MailMerge.Execute(new string[] { "tablename" }, new object[] { B0108 });

            // Same date rule as the other layouts, applied to the title collected in the second
            // phase.
            if (strExtrainYandM == "")//当没有录入时，默认填充当前年月
            {
                strExtrainYandM = DateTime.Now.ToString("yyyy年M月");
            }
            else
            {
                if (strExtrainYandM.IndexOf("月") > -1)//当录入了年月格式时，去掉月后面的
                {
                    strExtrainYandM = strExtrainYandM.Substring(0, strExtrainYandM.IndexOf("月") + 1);
                }
            }
            doc.MailMerge.Execute(new string[] { "date" }, new object[] { strExtrainYandM });
        }


        /// <summary>
        /// 获取领导班子数据
        /// </summary>
        public static DataTable GetTeamData(string template, string B00,string ishistory)
        {
            string sql = "";
            if (ishistory.Length > 0)
            {
                // The cursor joins every person of the unit's latest examined year into @INFO as
                // "name  score" entries, each score rounded to two decimals and each entry ending
                // with "<br>". Entries are ordered by score descending, then A02_Order. @INFO is
                // NVARCHAR(1000), so text past 1000 characters is cut off. BJJB6044 combines this
                // list with the top and bottom three items of the latest Examine_B01 year, using
                // "无" where a part is missing.
                sql = @"
            DECLARE @INFO NVARCHAR(1000)
            SET @INFO='' 
            DECLARE @fenshu NVARCHAR(100)
             DECLARE CUR_A0101 CURSOR FOR	
                SELECT A0101 + '  '  + CONVERT(NVARCHAR(10), CAST(Pingjunfen AS decimal(15,2)))
				AS info FROM dbo.Examine_A01
				INNER JOIN a01 ON A01.A00 = Examine_A01.A00
				LEFT JOIN dbo.A02_Function ON dbo.A01.A00=dbo.A02_Function.A00 and A02_Function.A0201B = '{0}'
				WHERE unitid='{0}' AND Niandu = (SELECT MAX(Niandu) FROM dbo.Examine_A01 WHERE unitid='{0}')   ORDER BY pingjunfen DESC ,A02_Order 
            OPEN CUR_A0101
            FETCH NEXT FROM CUR_A0101 INTO @fenshu
            WHILE @@FETCH_STATUS=0
            BEGIN
	            SET @INFO=@INFO+@fenshu+'<br>'
            FETCH NEXT FROM CUR_A0101 INTO @fenshu
            END     
            CLOSE CUR_A0101
            DEALLOCATE CUR_A0101
                    
            DECLARE @tb1 Table
            (
	            info NVARCHAR(1000),B00 UNIQUEIDENTIFIER
            )
            INSERT INTO @tb1 SELECT @INFO,'{0}'
                        SELECT  B01.B0104,
					            BJJB6042   AS BJJB6042 ,
					            BJJB6031   as  BJJB6031 ,
					            BJJB6046   AS BJJB6046 ,
					            BJJB6047   as BJJB6047,
					            BJJB6043   BJJB6043 ,
					            BJJB6045   AS BJJB6045 ,
					            BJJB6037   AS BJJB6037 ,
					            '<br><b>领导班子考核</b><br>得分前三项:<br>'
                                            + ISNULL(Qiansanxiang, '无')+'<br>得分后三项:<br>'+ISNULL(Housanxiang,'无')+'<br><br><b>领导干部考核</b><br>'+case isnull([@tb1].info,'') when '' then '无' else [@tb1].info end   AS BJJB6044 ,
					            BJJB6038  AS BJJB6038 ,
					            BJJB6039  AS BJJB6039 ,
                                tableTitle  AS BJJB6040                                    
			            FROM    B01
					            INNER JOIN BJJB60_History ON BJJB60_History.B00 = B01.B00
					            --INNER JOIN dbo.B02 ON B02.B00 = B01.B00
                                left join Examine_B01 on Examine_B01.B00='{0}'  AND Examine_B01.Niandu=(SELECT MAX(Niandu) FROM dbo.Examine_B01 WHERE B00='{0}') 
                                LEFT JOIN    
                                    @tb1 on [@tb1].B00='{0}'
                            where BJJB60_History.recordid = '{1}' ";
                // {0} is the unit key and {1} the history record id.
                sql = string.Format(sql, EscapeSql(B00), EscapeSql(ishistory));
            }
            else
            {
                sql = @"
                DECLARE @INFO NVARCHAR(1000)
                SET @INFO='' 
                DECLARE @fenshu NVARCHAR(100)
                 DECLARE CUR_A0101 CURSOR FOR	
                    SELECT A0101 + '  '  + CONVERT(NVARCHAR(10), CAST(Pingjunfen AS decimal(15,2)))
					AS info FROM dbo.Examine_A01
					INNER JOIN a01 ON A01.A00 = Examine_A01.A00
					LEFT JOIN dbo.A02_Function ON dbo.A01.A00=dbo.A02_Function.A00 and A02_Function.A0201B = '{0}'
					WHERE unitid='{0}' AND Niandu = (SELECT MAX(Niandu) FROM dbo.Examine_A01 WHERE unitid='{0}')   ORDER BY pingjunfen DESC ,A02_Order 
                OPEN CUR_A0101
                FETCH NEXT FROM CUR_A0101 INTO @fenshu
                WHILE @@FETCH_STATUS=0
                BEGIN
	                SET @INFO=@INFO+@fenshu+'<br>'
                FETCH NEXT FROM CUR_A0101 INTO @fenshu
                END     
                CLOSE CUR_A0101
                DEALLOCATE CUR_A0101
                    
                DECLARE @tb1 Table
                (
	                info NVARCHAR(1000),B00 UNIQUEIDENTIFIER
                )
                INSERT INTO @tb1 SELECT @INFO,'{0}'
                SELECT  B01.B0104,
					    BJJB604202  AS BJJB6042 ,
					    BJJB603102  as  BJJB6031 ,
					    BJJB604602  AS BJJB6046 ,
					    BJJB604702  as BJJB6047,
					    BJJB604302  BJJB6043 ,
					    BJJB604502  AS BJJB6045 ,
					    BJJB603702  AS BJJB6037 ,
					    '<br><b>领导班子考核</b><br>得分前三项:<br>'
                                    + ISNULL(Qiansanxiang, '无')+'<br>得分后三项:<br>'+ISNULL(Housanxiang,'无')+'<br><br><b>领导干部考核</b><br>'+case isnull([@tb1].info,'') when '' then '无' else [@tb1].info end    AS BJJB6044 ,
					    BJJB6038  AS BJJB6038 ,
					    BJJB6039  AS BJJB6039 ,
                        BJJB6040  AS BJJB6040                               
			    FROM    B01
					    INNER JOIN BJJB60 ON BJJB60.B00 = B01.B00
					    --INNER JOIN dbo.B02 ON B02.B00 = B01.B00
                        left join Examine_B01 on Examine_B01.B00='{0}'  AND Examine_B01.Niandu=(SELECT MAX(Niandu) FROM dbo.Examine_B01 WHERE B00='{0}') 
                        LEFT JOIN   @tb1 on [@tb1].B00='{0}'
                    where B01.B00 = '{0}'
            ";
                sql = string.Format(sql, EscapeSql(B00));
            }
            DataTable data = DataSource.ExecuteQuery(sql);
            return data;
        }
        /// <summary>
        /// 获取人大、政协数据
        /// </summary>
        public static DataTable GetTeamDataRDZX(string template, string RDB00, string ZXB00,string ishistory)
        {
            string sql = "";
            if (ishistory.Length > 0)
            {
                sql = @"
                SELECT  B01.B0108,
					    BJJB630102  AS BJJB630102 ,
					    BJJB630202  as BJJB630202 ,
					    BJJB630302  AS BJJB630302 ,
					    BJJB630402  as BJJB630402,
					    BJJB630502  AS BJJB630502 ,
					    BJJB630602  AS BJJB630602 ,
					    ''  AS BJJB6307 ,
					    BJJB6314  AS BJJB6314 ,
					    BJJB6315  AS BJJB6315 ,
					    BJJB6316  AS BJJB6316 ,
                        tableTitle as tableTitle
			    FROM    B01
					    INNER JOIN dbo.BJJB63_History  ON BJJB63_History.B00 = B01.B00
					    --INNER JOIN dbo.B02 ON B02.B00 = B01.B00 
                        where B01.B00 = '{0}' AND historyid='{2}'
				UNION ALL
				SELECT  B01.B0108,
					    BJJB630102  AS BJJB630102 ,
					    BJJB630202  as BJJB630202 ,
					    BJJB630302  AS BJJB630302 ,
					    BJJB630402  as BJJB630402,
					    BJJB630502  AS BJJB630502 ,
					    BJJB630602  AS BJJB630602 ,
					    BJJB630702  AS BJJB6307 ,
					    BJJB6314  AS BJJB6314 ,
					    BJJB6315  AS BJJB6315 ,
					    BJJB6316  AS BJJB6316 ,
                        tableTitle as tableTitle
			    FROM    B01
					    INNER JOIN BJJB63_History  ON BJJB63_History.B00 = B01.B00
					    --INNER JOIN dbo.B02 ON B02.B00 = B01.B00
                        where B01.B00 = '{1}' AND historyid='{2}'
                ";
                // {0} is RDB00, {1} is ZXB00 and {2} is the history id shared by both branches.
                sql = string.Format(sql, EscapeSql(RDB00), EscapeSql(ZXB00), EscapeSql(ishistory));
            }
            else
            {
                sql = @"
                		SELECT  B01.B0108,
					    BJJB630102  AS BJJB630102 ,
					    BJJB630202  as BJJB630202 ,
					    BJJB630302  AS BJJB630302 ,
					    BJJB630402  as BJJB630402,
					    BJJB630502  AS BJJB630502 ,
					    BJJB630602  AS BJJB630602 ,
					    ''  AS BJJB6307 ,
					    BJJB6314  AS BJJB6314 ,
					    BJJB6315  AS BJJB6315 ,
					    BJJB6316  AS BJJB6316 ,
                        tableTitle as tableTitle
			    FROM    B01
					    INNER JOIN BJJB63  ON BJJB63.B00 = B01.B00
					    --INNER JOIN dbo.B02 ON B02.B00 = B01.B00
                        where B01.B00 = '{0}'
				UNION ALL
				SELECT  B01.B0108,
					    BJJB630102  AS BJJB630102 ,
					    BJJB630202  as BJJB630202 ,
					    BJJB630302  AS BJJB630302 ,
					    BJJB630402  as BJJB630402,
					    BJJB630502  AS BJJB630502 ,
					    BJJB630602  AS BJJB630602 ,
					    BJJB630702  AS BJJB6307 ,
					    BJJB6314  AS BJJB6314 ,
					    BJJB6315  AS BJJB6315 ,
					    BJJB6316  AS BJJB6316 ,
                        tableTitle as tableTitle
			    FROM    B01
					    INNER JOIN BJJB63  ON BJJB63.B00 = B01.B00
					    --INNER JOIN dbo.B02 ON B02.B00 = B01.B00
                        where B01.B00 = '{1}'
            ";
                sql = string.Format(sql, EscapeSql(RDB00), EscapeSql(ZXB00));
            }
            DataTable data = DataSource.ExecuteQuery(sql);
            return data;
        }

        /// <summary>
        /// 获取纪检信息
        /// </summary>
        public static DataTable GetTeamDataFJLZ(string B00,string ishistory)
        {
            string sql = "";
            if (ishistory.Length > 0)
            {
                sql = @"SELECT BJJB630802,BJJB630901,BJJB631001,'',BJJB631102,BJJB631201,BJJB631301
					    FROM    B01
					    INNER JOIN dbo.BJJB63_History  ON BJJB63_History.B00 = B01.B00
					    --INNER JOIN dbo.B02 ON B02.B00 = B01.B00
                        where B01.B00 = '{0}' AND historyid='{1}'";
                sql = string.Format(sql, EscapeSql(B00), EscapeSql(ishistory));
            }
            else
            {
                sql = @"
                SELECT  BJJB630802,BJJB630901,BJJB631001,'',BJJB631102,BJJB631201,BJJB631301
					    FROM    B01
					    INNER JOIN BJJB63  ON BJJB63.B00 = B01.B00
					    --INNER JOIN dbo.B02 ON B02.B00 = B01.B00 
                        where B01.B00 = '{0}'
            ";
                sql = string.Format(sql, EscapeSql(B00));
            }
            DataTable data = DataSource.ExecuteQuery(sql);
            return data;
        }

        /// <summary>
        /// 获取区政府名称
        /// </summary>
        public static DataTable GetTeamDataTitle(string B00)
        {
            string sql = @"
                    SELECT  B0108
                            FROM     B01
                            WHERE    B00 IN (
                                    SELECT  DmCod
                                    FROM    dbo.ZB02_Hiber
                                    WHERE   DmParentCod = ( SELECT  DmParentCod
                                                            FROM    dbo.ZB02_Hiber
                                                            WHERE   DmCod = '{0}'
                                                                    AND DmParentLev = 1
                                                            ) )
                                    AND  B0104 = '区政府'
                                      
            ";
            sql = string.Format(sql, EscapeSql(B00));
            DataTable data = DataSource.ExecuteQuery(sql);
            return data;
        }

        /// <summary>
        /// 获取党委政府 信息，查找工作分工情况
        /// </summary>
        public static DataTable GetTeamDataQLD(string B00, string ishistory)
        {
            string sql = "";
            if (ishistory.Length > 0)
            {
                sql = @"
                SELECT BJJB6406 ,BJJB6407 ,BJJB6408  ,BJJB6409 ,BJJB6410 ,BJJB6411,BJJB6412,BJJB6413,tableTitle
					    FROM    B01
					    INNER JOIN BJJB64_Unit_History  ON BJJB64_Unit_History.B00 = B01.B00
					    --INNER JOIN dbo.B02 ON B02.B00 = B01.B00
                        where B01.B00 = '{0}' and historyid='{1}'
            ";
                sql = string.Format(sql, EscapeSql(B00), EscapeSql(ishistory));
            }
            else
            {
                sql = @"
                SELECT BJJB640602,BJJB640702,BJJB640802 ,BJJB640902,BJJB641002,BJJB6411,BJJB6412,BJJB6413,tableTitle
					    FROM    B01
					    INNER JOIN BJJB64_Unit  ON BJJB64_Unit.B00 = B01.B00
					    --INNER JOIN dbo.B02 ON B02.B00 = B01.B00 
                        where B01.B00 = '{0}'
            ";
                sql = string.Format(sql, EscapeSql(B00));
            }
            DataTable data = DataSource.ExecuteQuery(sql);
            return data;
        }

        /// <summary>
        /// 获取党委政府成员
        /// </summary>
        public static DataTable GetTeamDataDWZF(string B00, string ishistory)
        {
            string sql = "";
            if (ishistory.Length > 0)
            {
                sql = @"
                SELECT ROW_NUMBER() OVER(ORDER BY P_Order) AS num,BJJB6405,BJJB6401,BJJB6402,BJJB6403,BJJB6404
					    FROM    B01
					    INNER JOIN BJJB64_Person_History  ON BJJB64_Person_History.B00 = B01.B00
					    --INNER JOIN dbo.B02 ON B02.B00 = B01.B00
                        where B01.B00 = '{0}' and historyid='{1}'
            ";
                sql = string.Format(sql, EscapeSql(B00), EscapeSql(ishistory));
            }
            else
            {
                sql = @"
                SELECT ROW_NUMBER() OVER(ORDER BY P_Order) AS num,BJJB640502,BJJB640102,BJJB640202,BJJB640302,BJJB640402
					    FROM    B01
					    INNER JOIN BJJB64_Person  ON BJJB64_Person.B00 = B01.B00
					    --INNER JOIN dbo.B02 ON B02.B00 = B01.B00 
                        where B01.B00 = '{0}'
            ";
                sql = string.Format(sql, EscapeSql(B00));
            }
            DataTable data = DataSource.ExecuteQuery(sql);
            return data;
        }
        #endregion

        /// <summary>
        /// Null becomes an empty string, and each single quote is doubled so the value stays inside
        /// its quoted SQL literal. Example: a'b becomes a''b.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Estimates how many lines the cell's text needs at 12 points and compares that with the
        /// lines the row height allows. While the text does not fit, it lowers the font size in
        /// 0.5-point steps or tightens the assumed line height, then applies the final size to the
        /// cell's runs.
        /// </summary>
        private static void SetContentFormat(Document doc, Cell cell, string val)
        {
            //根据单元格大小计算内容所需行数，超出时逐步减小字体
            double cellMarginLeft = 0;
            double cellMarginRight = 0;
            double fontSize = Convert.ToDouble(12);
            double tempFontSize = GetLineSpaceInJianLi_ByFontSize(fontSize);

            var newFontSize = fontSize;
            var newLineHeight = tempFontSize;
            var deltaFontSize = 0.5;//每次字体减小的磅数
            int paintLineCount = 0;

            double cellHeight = cell.ParentRow.RowFormat.Height;
            double cellWidth = cell.CellFormat.Width;
            // Reserves 1.5 times the font size (18 points at 12) of the row height. Example: a
            // 200-point row leaves 182 points, which at a 15.5-point line height holds floor(182 /
            // 15.5) = 11 lines.
            double usableHeight = cellHeight - 1.5 * fontSize;
            int totalPageLineCount = (int)Math.Floor(usableHeight / newLineHeight);//总计可容纳行数
            var cellContentWidth = cellWidth - cellMarginLeft - cellMarginRight;
            // Characters per line is the cell width divided by the font size. Example: 120 points
            // at 12 points gives 10 display units per line.
            int rowCountAfter = (int)Math.Floor(cellContentWidth / fontSize);//每行可容纳字数

            //计算内容实际行数
            if (val != "")
            {
                Regex reg = new Regex("<br>");
                var arr = reg.Split(val);
                // The initial count splits the tagged value on "<br>", strips the bold tags and
                // skips an empty first piece. Each remaining piece counts as at least one line.
                for (int i = 0, l = arr.Length; i < l; i++)
                {
                    string text = arr[i].Replace("<br>", "");
                    text = text.Replace("<b>", "");
                    text = text.Replace("</b>", "");
                    if (text == "" && i == 0)
                    {
                        continue;
                    }
                    int count = GetRunRowCount(text, rowCountAfter);
                    paintLineCount += count;
                }
            }

            // The runs are collected before any change so the final size step reaches every run in
            // the cell.
            var runCollection = cell.GetChildNodes(NodeType.Run, true);

            //内容行数超出可容纳行数时，动态改变字体大小和行高
            while (totalPageLineCount < paintLineCount)
            {
                // Line height stays at 15.5 points for every size between 9 and 14, so capacity
                // does not grow while the font shrinks. The loop ends mainly because smaller fonts
                // fit more characters per line and the recount below falls.
                double fontLineCount = (int)Math.Floor(usableHeight / newFontSize);
                if (fontLineCount < paintLineCount)
                {
                    fontSize = fontSize - deltaFontSize;
                    tempFontSize = GetLineSpaceInJianLi_ByFontSize(fontSize);
                    // newFontSize stays one point above the current size and limits how far the
                    // line height may be tightened in the branch below.
                    newFontSize = fontSize + 1;
                    newLineHeight = tempFontSize;
                    totalPageLineCount = (int)Math.Floor(usableHeight / newLineHeight);
                }
                else
                {
                    if (newLineHeight >= newFontSize)
                    {
                        newLineHeight = newLineHeight - 1;
                        totalPageLineCount = (int)Math.Floor(usableHeight / newLineHeight);
                    }
                }

                paintLineCount = 0;
                // The recount reads the paragraphs actually written into the cell, not the tagged
                // source string, using the new characters-per-line value.
                rowCountAfter = (int)Math.Floor(cellContentWidth / fontSize);

                foreach (Paragraph para in cell.Paragraphs)
                {
                    string text = "";
                    foreach (Run run in para.Runs)
                    {
                        text = text + run.GetText();
                    }
                    if (text.Length > 17) text = text.Substring(17);
                    int count = GetRunRowCount(text, rowCountAfter);
                    paintLineCount += count;
                }
            }

            //是否修改了fontSize
            if (fontSize != Convert.ToDouble(12))
            {
                foreach (Run run in runCollection)
                {
                    if (run.Font.Name.ToLower() != "Arial".ToLower())
                    {
                        run.Font.Size = fontSize;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a font size to its assumed line height: sizes above 9 and below 14 give 15.5
        /// points, sizes 14 to 16 give size + 2, and all others give 12. Examples: 12 gives 15.5,
        /// 15 gives 17, 8 gives 12.
        /// </summary>
        private static double GetLineSpaceInJianLi_ByFontSize(double fontsize)
        {
            double tempFontSize = 12.0;

            //每个磅占据的距离
            if (fontsize > 9 && fontsize < 14)
                tempFontSize = 15.5;
            if (fontsize >= 14 && fontsize <= 16)
                tempFontSize = fontsize + 2;
            return tempFontSize;
        }
        /// <summary>
        /// Returns 1 when the text fits on one line, including empty text. Otherwise it adds
        /// characters one by one and closes a line as soon as the accumulated display length
        /// reaches the limit, then counts the lines, including any partial remainder.
        /// </summary>
        private static int GetRunRowCount(string text, double nowcolunNum)
        {
            int countVal = 1;

            //转换为英文的显示长度
            double showVal = GetTextShowLength(text);
            int count = text.Length;
            if (showVal > nowcolunNum)
            {
                string textNow = "";
                int textCount = 0;
                string strSearch = "";
                string strTemp = "";
                while (textCount < count)
                {
                    string curText = text.Substring(textCount, 1);
                    strTemp = strTemp + curText;

                    double strcurVal = GetTextShowLength(strTemp);

                    // Example with limit 3 and ASCII text "abcdefg" (0.5 each): the total 3.5
                    // exceeds 3, so "abcdef" closes at 3.0 and "g" remains, giving 2 lines.
                    if (strcurVal < nowcolunNum)
                    {
                        strSearch = strTemp;
                    }
                    else
                    {
                        textNow = textNow == "" ? strTemp : textNow + "|" + strTemp;
                        strTemp = "";
                        strSearch = "";
                    }
                    textCount++;
                }
                if (strTemp != "")
                {
                    textNow = textNow == "" ? strTemp : textNow + "|" + strTemp;
                }
                //最终计算出该行的实际行数
                string[] res = textNow.Split(new char[] { '|' });
                countVal = res.Length;
            }
            return countVal;
        }

        /// <summary>
        /// Display width is half the byte count under the platform's default encoding. Under a code
        /// page that stores CJK characters in two bytes, a CJK character counts 1 and an ASCII
        /// character 0.5.
        /// </summary>
        private static double GetTextShowLength(string text)
        {
            //英文占1个字符，中文占2个字符
            double len = System.Text.Encoding.Default.GetByteCount(text);
            len = len / 2;
            return len;
        }

        /// <summary>
        /// MAX always returns one row, so the year is the latest Niandu across the whole
        /// Examine_A01 table, not per unit. On an empty table the value is DBNull, whose ToString
        /// gives an empty string.
        /// </summary>
        public static string getCePingNianDu(string B00)
        {
            string nianD = "";
            string sql = "SELECT MAX(Niandu) as Niandu FROM dbo.Examine_A01";
            sql = string.Format(sql, B00);
            DataTable dt1 = DataSource.ExecuteQuery(sql);
            if (dt1.Rows.Count > 0)
            {
                nianD = dt1.Rows[0]["Niandu"].ToString();
            }
            return nianD;
        }
    }
}
