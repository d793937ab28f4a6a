/*
 * Fills Word templates with report data through the Aspose.Word mail-merge API, then
 * post-processes the merged document: it builds tables from SQL results, shrinks fonts and line
 * spacing so text fits fixed cells, removes label-only paragraphs and swaps a photo placeholder
 * for an image. A run opens the template, fills merge fields, restyles the document, and saves a
 * GUID-named temp file. FillPicture or FillNoPicture, then FillDataTable, reopen that temp file
 * and write the output before it is deleted. Static fields carry an SQL list and table codes from
 * GenerateDoc to FillWordData, and a static flag passes a date check from DealSpeicalField to
 * CellFormat.
 */
using Aspose.Word;
using SolraDex.Report.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace SolraDex.Report.Web.Controller.WordReport
{
  
   /// <summary>
   /// All members are static. The two public string fields hold a semicolon-separated SQL list and
   /// a matching table-code list. Together with the private flag at the end, they are shared by
   /// every caller in the process. Nothing here resets them, so a value set by one GenerateDoc call
   /// stays in effect for later calls.
   /// </summary>
   public class WordReportGenerator
    {
        /// <summary>
        /// 可供从外面传入的修改查询语句
        /// </summary>
       public static string staticsql = "";
      /// <summary>
        /// 可用从外面传入的修改查询语句的表名
        /// </summary>
        public static string statictblcod = "";
        /// <summary>
        /// 生成Doc格式文件的方法
        /// </summary>
        /// <param name="templatePath">模板文件</param>
        /// <param name="newFile">生成文件</param>
        /// <param name="dataSource">用于数据替换的数据字符串</param>
        /// <param name="A00">用于图片替换的唯一标识</param>
        public static void GenerateDoc(string templatePath, string newFile, string dataSource, string A00)
        {
            // Builds a license object and calls SetLicense with null cast to Stream, which selects
            // the stream overload, before handing all work to the four-argument FillWordData; the
            // other GenerateDoc overloads and the per-person fillers start with the same preamble.
            Aspose.Word.License lic = new Aspose.Word.License();
            lic.SetLicense((Stream)null);
            FillWordData(templatePath, newFile, dataSource, A00);
        }

        /// <summary>
        /// 生成Doc格式文件的方法
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="newFile"></param>
        /// <param name="dataSource"></param>
        /// <param name="A00"></param>
        /// <param name="hasPhoto"></param>
        public static void GenerateDoc(string templatePath, string newFile, string dataSource, string A00, string hasPhoto)
        {
            // Same as the four-argument overload but forwards hasPhoto, so the five-argument
            // FillWordData runs, which adds XML field styles, region merges from the shared SQL
            // lists and label removal, and can skip the photo lookup.
            Aspose.Word.License lic = new Aspose.Word.License();
            lic.SetLicense((Stream)null);
            FillWordData(templatePath, newFile, dataSource, A00, hasPhoto);
        }
        /// <summary>
        /// 生成Doc格式文件的方法
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="newFile"></param>
        /// <param name="dataSource"></param>
        /// <param name="A00"></param>
        /// <param name="hasPhoto"></param>
        public static void GenerateDoc(string templatePath, string newFile, string dataSource, string A00, string hasPhoto, string sql, string tblcod)
        {
            Aspose.Word.License lic = new Aspose.Word.License();
            lic.SetLicense((Stream)null);

            // Empty strings leave the shared fields untouched, so values from an earlier call
            // remain active; a non-empty sql or tblcod overwrites them for this and every later
            // call.
            if (sql != "")
            {
                staticsql = sql;
            }
            if (tblcod != "")
            {
                statictblcod = tblcod;
            }
            // The sql and tblcod arguments reach FillWordData only through the static fields, not
            // as parameters; FillWordData runs FillDatsSet only when statictblcod is non-blank
            // after trimming.
            FillWordData(templatePath, newFile, dataSource, A00, hasPhoto);
        }
        /// <summary>
        /// 将内容写入以时间戳命名的文本文件
        /// </summary>
        /// <param name="details"></param>
        public static void newfile(string details)
        {
            // Each call writes to its own file named by the current DateTime tick count under a
            // fixed directory; AppendText creates the file, and the directory must already exist
            // or the call throws.
            string ticks = DateTime.Now.Ticks.ToString();
            string path = "d:\\111\\" + ticks + ".txt";
            StreamWriter sw = File.AppendText(path);
            sw.WriteLine(details);
            sw.Flush();
            sw.Close();
        }
        /// <summary>
        /// 生成2合1Doc格式文件的方法
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="newFile"></param>
        /// <param name="isFirst"></param>
        /// <param name="personData"></param>
        /// <param name="renmdr"></param>
        public static void Fill2MuWordData(string templatePath, string newFile, bool isFirst, string unitName, ref DataRow personData, ref DataRow renmdr)
        {
            // Merges one person's fields into a template: each merge field is resolved against
            // personData, with renmdr as a fallback and as the only source of the 任职机构名称 column.
            // The merged document is saved to a temp file, and FillPicture then writes newFile
            // with the photo found by the row's A00 value.
            Aspose.Word.License _lic = new Aspose.Word.License();
            _lic.SetLicense((Stream)null);
            //文件读取用于合成的模板文件
            FileStream templateStream = new FileStream(templatePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            //创建Document对象
            Document doc = new Document(templateStream);
            //创建DocumentBuilder 
            DocumentBuilder builder = new DocumentBuilder(doc);
            //这两个ArrayList分别用于数据替换和图片替换
            ArrayList fieldValues = new ArrayList();
            ArrayList pictureList = new ArrayList();

            //主体数据
            //首先从模板的列头中获取所需信息的列头信息,注意只有此信息是必需的
            //接下来将需要的数据存入ArrayList，传送给Document对象
            string[] fieldNames = doc.MailMerge.GetFieldNames();
            // Every template field name adds exactly one entry to fieldValues, including the error
            // placeholder texts, because MailMerge.Execute pairs names and values by position.
            foreach (string str in fieldNames)
            {
                string qualifiedName = str;

                // A name without the data-source prefix is rewritten as prefix plus main., then,
                // when the prefix text holds no dash, a row index 0-, then the field name with
                // commas turned into dots; e.g. a field A01,A0101 becomes prefix +
                // main.0-A01.A0101, so the column part after the dash is A01.A0101.
                if (!qualifiedName.StartsWith(ReportConstant.DATASOURCE_PREFIX))
                {
                    string _dsptemp = ReportConstant.DATASOURCE_PREFIX + "main.";
                    qualifiedName = qualifiedName.Replace(",", ".");
                    if (_dsptemp.IndexOf("-") < 0)
                    {
                        qualifiedName = _dsptemp + "0-" + qualifiedName;
                    }

                    else
                    {
                        qualifiedName = _dsptemp + qualifiedName;
                    }
                }
                // The dot search starts at index 4, past a three-character prefix, so index marks
                // the dot after the source name; the text after it must be row-dash-column. The
                // row part goes through int.Parse outside any try block, so a non-numeric row
                // throws out of the method.
                int index = qualifiedName.IndexOf(".", 4);
                if (index > 0)
                {
                    string tablename = qualifiedName.Substring(3, index - 3);
                    int dashIndex = qualifiedName.Substring(index + 1).IndexOf("-");
                    if (dashIndex > 0)
                    {
                        string rowindex = qualifiedName.Substring(index + 1).Substring(0, dashIndex);
                        string colindex = qualifiedName.Substring(index + 1).Substring(dashIndex + 1);

                        int ri = int.Parse(rowindex);
                        int ci = -1;
                        // A column part that parses as a number leaves ci non-negative and yields
                        // only the text max column:, so numeric columns are never looked up in the
                        // person rows; named columns keep ci at -1.
                        try
                        {
                            ci = int.Parse(colindex);
                        } //是否为数字
                        catch
                        {
                        }
                        if (ci < 0)
                        {
                            try
                            {
                                // The 任职机构名称 column is taken from renmdr only when isFirst is
                                // true; otherwise a single space is merged, so the value appears
                                // only in the document built for the first call.
                                if (colindex == "任职机构名称")
                                {
                                    if (isFirst)
                                    {
                                        fieldValues.Add(renmdr[colindex].ToString());
                                    }
                                    else
                                    {
                                        fieldValues.Add(" ");
                                    }
                                }
                                else
                                {
                                    // A failed lookup, such as a column missing from personData,
                                    // lands in the catch, which retries with the part after the
                                    // first dot (A01.A0101 becomes A0101), personData first and
                                    // renmdr second; a name still missing in renmdr throws out of
                                    // the method.
                                    fieldValues.Add(personData[colindex]);
                                }
                            }
                            catch
                            {
                                if (colindex.IndexOf(".") > 0)
                                {
                                    colindex = colindex.Substring(colindex.IndexOf(".") + 1);
                                    try
                                    {
                                        if (colindex == "任职机构名称")
                                        {
                                            if (isFirst)
                                            {
                                                fieldValues.Add(renmdr[colindex].ToString());
                                            }
                                            else
                                            {
                                                fieldValues.Add(" ");
                                            }
                                        }
                                        else
                                        {
                                            fieldValues.Add(personData[colindex].ToString());
                                        }
                                    }
                                    catch
                                    {
                                        fieldValues.Add(renmdr[colindex].ToString());
                                    }
                                }
                                else
                                {
                                    fieldValues.Add(renmdr[colindex].ToString());
                                }
                            }
                        }
                        else
                        {
                            fieldValues.Add("max column:");
                        }

                    }
                    else
                    {
                        fieldValues.Add("error no row col split");
                    }
                }
                else
                {
                    fieldValues.Add("name error:" + qualifiedName);
                }
            }
            //方法执行后参数Str中将成为Word中的字段名，参数value中成为Dao中的值，数据替换正式开始
            doc.MailMerge.Execute(fieldNames, fieldValues.ToArray());

            //清空ArrayList，以备下次循环之用
            fieldValues.Clear();
            //保存临时文件，临时文件名为随机Guid
            string rnd = System.Guid.NewGuid() + "";
            // A fresh GUID gives each call its own temp file, so concurrent generations do not
            // overwrite each other's intermediate document; the temp file is deleted only after
            // FillPicture has produced newFile from it.
            string tempFile = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + rnd + ".doc";

            doc.Save(tempFile);
            templateStream.Close();

            // The template name passed on is the file name up to its first dot, e.g. a path ending
            // in gbrm_rmd_cwh.doc yields gbrm_rmd_cwh; only backslash separators are split.
            string[] filepath = templatePath.Split('\\');
            string temPath = filepath[filepath.Length - 1];
            string[] temstr = temPath.Split('.');
            string temName = temstr[0];
            // The photo is looked up by the person's A00 column; pictureList is passed in the
            // position of FillPicture's text list.
            FillPicture(newFile, personData["A00"] + "", tempFile, temName, ref pictureList);
            File.Delete(tempFile);
        }

        /// <summary>
        /// 生成多个人员信息的word
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="newFile"></param>
        /// <param name="isFirst"></param>
        /// <param name="unitName"></param>
        /// <param name="personData"></param>
        /// <param name="renmdr"></param>
        public static void FillMuWordData(string templatePath, string newFile, bool isFirst, string unitName, string mergeTitleField, ref DataRow personData, ref DataRow renmdr)
        {
            // Same merge as Fill2MuWordData, except the column taken once from renmdr is named by
            // mergeTitleField and later calls merge an empty string instead of a space; it also
            // strips label-only paragraphs for certain template families and picks the photo key
            // per template.
            Aspose.Word.License _lic = new Aspose.Word.License();
            _lic.SetLicense((Stream)null);
            //文件读取用于合成的模板文件
            FileStream templateStream = new FileStream(templatePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            //创建Document对象
            Document doc = new Document(templateStream);
            //创建DocumentBuilder 
            DocumentBuilder builder = new DocumentBuilder(doc);
            //这两个ArrayList分别用于数据替换和图片替换
            ArrayList fieldValues = new ArrayList();
            ArrayList pictureList = new ArrayList();
            //主体数据
            //首先从模板的列头中获取所需信息的列头信息,注意只有此信息是必需的
            //接下来将需要的数据存入ArrayList，传送给Document对象
            string[] fieldNames = doc.MailMerge.GetFieldNames();
            // Field resolution follows the same prefix rewrite and personData-then-renmdr fallback
            // as Fill2MuWordData, and each field still contributes exactly one value.
            foreach (string str in fieldNames)
            {
                string qualifiedName = str;

                if (!qualifiedName.StartsWith(ReportConstant.DATASOURCE_PREFIX))
                {
                    string _dsptemp = ReportConstant.DATASOURCE_PREFIX + "main.";
                    qualifiedName = qualifiedName.Replace(",", ".");
                    if (_dsptemp.IndexOf("-") < 0)
                    {
                        qualifiedName = _dsptemp + "0-" + qualifiedName;
                    }

                    else
                    {
                        qualifiedName = _dsptemp + qualifiedName;
                    }
                }
                int index = qualifiedName.IndexOf(".", 4);
                if (index > 0)
                {
                    string tablename = qualifiedName.Substring(3, index - 3);
                    int dashIndex = qualifiedName.Substring(index + 1).IndexOf("-");
                    if (dashIndex > 0)
                    {
                        string rowindex = qualifiedName.Substring(index + 1).Substring(0, dashIndex);
                        string colindex = qualifiedName.Substring(index + 1).Substring(dashIndex + 1);
                        int ri = int.Parse(rowindex);
                        int ci = -1;
                        try
                        {
                            ci = int.Parse(colindex);
                        } //是否为数字
                        catch
                        {
                        }
                        if (ci < 0)
                        {
                            try
                            {
                                // Only an exact match on mergeTitleField triggers the isFirst
                                // rule; the check is repeated after the dot-stripping retry, so
                                // both A01.X and X forms of the field work.
                                if (colindex == mergeTitleField)//任免类型的字段名
                                {
                                    if (isFirst)
                                    {
                                        fieldValues.Add(renmdr[colindex].ToString());
                                    }
                                    else
                                    {
                                        fieldValues.Add("");
                                    }
                                }
                                else
                                {
                                    fieldValues.Add(personData[colindex]);
                                }
                            }
                            catch
                            {
                                if (colindex.IndexOf(".") > 0)
                                {
                                    colindex = colindex.Substring(colindex.IndexOf(".") + 1);
                                    try
                                    {
                                        if (colindex == mergeTitleField)
                                        {
                                            if (isFirst)
                                            {
                                                fieldValues.Add(renmdr[colindex].ToString());
                                            }
                                            else
                                            {
                                                fieldValues.Add("");
                                            }
                                        }
                                        else
                                        {
                                            fieldValues.Add(personData[colindex].ToString());
                                        }
                                    }
                                    catch
                                    {
                                        fieldValues.Add(renmdr[colindex].ToString());
                                    }
                                }
                                else
                                {
                                    fieldValues.Add(renmdr[colindex].ToString());
                                }
                            }
                        }
                        else
                        {
                            fieldValues.Add("max column:");
                        }

                    }
                    else
                    {
                        fieldValues.Add("error no row col split");
                    }
                }
                else
                {
                    fieldValues.Add("name error:" + qualifiedName);
                }
            }
            //方法执行后参数Str中将成为Word中的字段名，参数value中成为Dao中的值，数据替换正式开始
            doc.MailMerge.Execute(fieldNames, fieldValues.ToArray());

            //清空ArrayList，以备下次循环之用
            fieldValues.Clear();
            // Template families are matched by substring of the full path, so any template whose
            // name contains one of these stems, such as a _Bz variant of gbrm_rmd_bzbgh, also gets
            // label cleanup.
            if (templatePath.Contains("gbrm_jbcl_rmly") ||
                templatePath.Contains("gbrm_rmd_bwh_ydj") ||
                templatePath.Contains("gbrm_rmd_cwh") ||
                templatePath.Contains("gbrm_rmd_zxsjhb") ||
                templatePath.Contains("gbrm_rmd_bzbgh") ||
                templatePath.Contains("gbrm_rmd_ztynh_ydj"))
            {
                Body body1 = ((Section)doc.Sections[0]).Body;
                NodeList allparas = ((CompositeNode)body1).SelectNodes("//Paragraph");
                if (allparas.Count > 0)
                {
                    for (int i = 0; i < allparas.Count; i++)
                    {
                        // Paragraph text ends with a paragraph mark and may carry a page-break
                        // character; removing \r and \f leaves only visible text, so a paragraph
                        // is removed only when it consists of exactly one of the listed labels and
                        // nothing else.
                        string v = allparas[i].GetText().Replace("\r", "").Replace("\f", "");
                        switch (v)
                        {
                            case "任免理由：":
                                allparas[i].Remove();
                                break;

                            case "下一步工作：":
                                allparas[i].Remove();
                                break;

                            case "民主推荐情况：":
                                allparas[i].Remove();
                                break;

                            case "民主测评情况：":
                                allparas[i].Remove();
                                break;

                            case "考察谈话情况：":
                                allparas[i].Remove();
                                break;

                            case "任前公示情况：":
                                allparas[i].Remove();
                                break;

                            case "纪委意见：":
                                allparas[i].Remove();
                                break;

                            case "主要不足：":
                                allparas[i].Remove();
                                break;
                        }
                    }
                }
            }
            //保存临时文件，临时文件名为随机Guid
            string rnd = System.Guid.NewGuid() + "";
            string tempFile = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + rnd + ".doc";

            doc.Save(tempFile);
            templateStream.Close();

            string[] filepath = templatePath.Split('\\');
            string temPath = filepath[filepath.Length - 1];
            string[] temstr = temPath.Split('.');
            string temName = temstr[0];
            // The photo key is normally the A00 column; only for the exact template stem
            // gbrm_rmd_bzbgh_Bz is the PersonID column used, so rows for that template must carry
            // a PersonID column.
            string picID = personData["A00"] + "";
            if (temName == "gbrm_rmd_bzbgh_Bz") picID = personData["PersonID"] + "";
            FillPicture(newFile, picID, tempFile, temName, ref pictureList);
            File.Delete(tempFile);
        }

        /// <summary>
        /// 填充Word数据的具体方法
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="newFile"></param>
        /// <param name="dataSource"></param>
        /// <param name="A00"></param>
        public static void FillWordData(string templatePath, string newFile, string dataSource, string A00)
        {
            //文件读取用于合成的模板文件
            FileStream templateStream = new FileStream(templatePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            //创建Document对象
            Document doc = new Document(templateStream);
            // Parses the data-source description string into a BindData, whose DataSource map of
            // name to SQL, DataSourceItems and FieldStyleItems drive the rest of the pipeline.
            BindData bd = new BindData();
            bd.LoadFromString(dataSource);
            // Collects texts of the form not found ds:name that FillSqlData merges for fields
            // naming a data source BindData did not load; EditWordStyle later finds these texts in
            // the document and auto-sizes the cell text that follows them.
            ArrayList fontText = new ArrayList(); // ☆这里是所有的所有的数据元素的结果集合
            bool havetbl = false;
            // FillSqlData's last two ref parameters are named arrsql and tblText, so here
            // tableSqls receives the SQL of each maintbl field and arrsql receives the table
            // names; FillDataTable takes them back in that same order.
            ArrayList tableSqls = new ArrayList();
            ArrayList arrsql = new ArrayList();


            string[] fullpath = templatePath.Split('\\');

            // Template name is the file name before its first dot; it keys the
            // S_Output_Template_Formate lookup in GetFontSize and is passed to the photo step.
            String temppath = fullpath[fullpath.Length - 1].Split('.')[0];

            FillSqlData(doc, bd, ref fontText, ref havetbl, ref tableSqls, ref arrsql);

            // This overload passes arrsql, the list of maintbl table names, as EditWordStyle's
            // marker list, while the five-argument overload passes fontText; the auto-fit step
            // splits each matched entry at a colon and uses the second part.
            EditWordStyle(doc, bd, temppath, ref arrsql); // ★⊙╠word 编辑处理模块▲∵∴
            string rnd = System.Guid.NewGuid() + "";
            string tempFile = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + rnd + ".doc";

            //文件读取完毕后立即释放
            doc.Save(tempFile);
            templateStream.Close();
            // A GUID in its standard text form is 36 characters; any other id is replaced by a
            // fresh random GUID, so FillPicture's query finds no row and the placeholder text is
            // left in place.
            if (A00.Length != 36)
            {
                A00 = System.Guid.NewGuid() + "";
            }

            // FillPicture always writes newFile. When maintbl tables exist, FillDataTable then
            // rebuilds its document from the temp file, not from newFile, and saves over newFile;
            // the temp file must therefore survive until after that call.
            FillPicture(newFile, A00, tempFile, temppath, ref fontText); // ★⊙╠word 编辑处理模块▲∵∴
            if (havetbl)
            {
                FillDataTable(newFile, tempFile, ref tableSqls, ref arrsql);
            }
            File.Delete(tempFile);
        }
        /// <summary>
        /// 填充Word主体数据的具体方法（在无照片的情况下）
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="newFile"></param>
        /// <param name="dataSource"></param>
        /// <param name="A00"></param>
        /// <param name="hasPhoto"></param>

        public static void FillWordData(string templatePath, string newFile, string dataSource, string A00, string hasPhoto)
        {

            //文件读取用于合成的模板文件
            FileStream templateStream = new FileStream(templatePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            //创建Document对象
            Document doc = new Document(templateStream);
            // Same pipeline as the four-argument overload, with three extra stages between merging
            // and saving: style handling chosen by whether BindData carries field style items,
            // region merges from the shared SQL lists, and removal of label-only paragraphs for
            // some template families.
            BindData bd = new BindData();
            bd.LoadFromString(dataSource);

            ArrayList fontText = new ArrayList();
            bool havetbl = false;
            ArrayList tableSqls = new ArrayList();
            ArrayList arrsql = new ArrayList();

            FillSqlData(doc, bd, ref fontText, ref havetbl, ref tableSqls, ref arrsql);

            string[] fullpath = templatePath.Split('\\');

            String temppath = fullpath[fullpath.Length - 1].Split('.')[0];

            // When BindData lists field styles, the cell-by-cell EditWordStyleByXML sizing
            // replaces EditWordStyle entirely, so ☆ query tables and not found ds: auto-fit
            // markers are not processed on that path.
            if (bd.FieldStyleItems.Count > 0)
                EditWordStyleByXML(doc, bd);
            else
                EditWordStyle(doc, bd, temppath, ref fontText); // ★⊙╠word 编辑处理模块▲∵∴ 

            // statictblcod and staticsql are the shared fields set by the seven-argument
            // GenerateDoc; they persist across calls, so a region merge runs whenever any earlier
            // call left a table code there.
            if (statictblcod.Trim().Length > 0)
                FillDatsSet(doc, staticsql, statictblcod, A00);

            // This list has gbrm_rmd_bwh, which as a substring also covers paths containing
            // gbrm_rmd_bwh_ydj; the labels removed are the same as in FillMuWordData.
            if (templatePath.Contains("gbrm_rmd_bwh") ||
                templatePath.Contains("gbrm_rmd_cwh") ||
                templatePath.Contains("gbrm_rmd_zxsjhb") ||
                templatePath.Contains("gbrm_rmd_bzbgh") ||
                templatePath.Contains("gbrm_rmd_ztynh_ydj"))
            {
                Body body1 = ((Section)doc.Sections[0]).Body;
                NodeList allparas = ((CompositeNode)body1).SelectNodes("//Paragraph");
                if (allparas.Count > 0)
                {
                    for (int i = 0; i < allparas.Count; i++)
                    {
                        string v = allparas[i].GetText().Replace("\r", "").Replace("\f", "");
                        switch (v)
                        {
                            case "任免理由：":
                                allparas[i].Remove();
                                break;

                            case "下一步工作：":
                                allparas[i].Remove();
                                break;

                            case "民主推荐情况：":
                                allparas[i].Remove();
                                break;

                            case "民主测评情况：":
                                allparas[i].Remove();
                                break;

                            case "考察谈话情况：":
                                allparas[i].Remove();
                                break;

                            case "任前公示情况：":
                                allparas[i].Remove();
                                break;

                            case "纪委意见：":
                                allparas[i].Remove();
                                break;

                            case "主要不足：":
                                allparas[i].Remove();
                                break;
                        }
                    }
                }
            }

            string rnd = System.Guid.NewGuid() + "";
            string tempFile = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + rnd + ".doc";

            //文件读取完毕后立即释放
            doc.Save(tempFile);
            templateStream.Close();

            //照片填充
            if (A00.Length != 36)
            {
                A00 = System.Guid.NewGuid() + "";
            }
            // Only the exact string 1 enables the photo lookup; any other value, null included,
            // goes to FillNoPicture, which copies the temp document to newFile without touching
            // images.
            if (hasPhoto == "1")
            {
                FillPicture(newFile, A00, tempFile, temppath, ref fontText); // ★⊙╠word 编辑处理模块▲∵∴ 
            }
            else
            {
                FillNoPicture(newFile, A00, tempFile, temppath, ref fontText); // ★⊙╠word 编辑处理模块5▲∵∴
            }
            if (havetbl)
            {
                FillDataTable(newFile, tempFile, ref tableSqls, ref arrsql);
            }
            File.Delete(tempFile);
        }
        /// <summary>
        /// 替换特殊字符
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static string ReplaceWordSign(string str)
        {
            // Strips carriage returns, line feeds and \a, which Word text uses as the cell-end
            // mark, so a paragraph's text can be run directly as a SQL statement.
            return str.Replace("\r", "").Replace("\n", "").Replace("\a", "");
        }
        /// <summary>
        /// 可以编辑Word的样式操作方法
        /// </summary>
        /// <param name="doc">模板文件</param>
        /// <param name="bd">数据源</param>
        /// <param name="TemplateName">模板名称</param>
        public static void EditWordStyle(Document doc, BindData bd, string TemplateName, ref ArrayList _ftext)
        {
            //创建DocumentBuilder
            DocumentBuilder builder = new DocumentBuilder(doc);
            // Works only on the first section's body. A single loop over all Run nodes handles two
            // cases: runs containing ☆ mark a query table produced by FillSqlData, and runs
            // containing one of the _ftext entries start an auto-fit of the paragraphs that follow
            // in the same table cell.
            Body body1 = ((Section)doc.Sections[0]).Body;
            NodeList runs = ((CompositeNode)body1).SelectNodes("//Run");
            if (runs.Count > 0)
            {
                #region 表格块处理

                for (int j = 0; j < runs.Count; j++)
                {
                    string text = runs[j].GetText();
                    // A ☆ run comes from a field whose data source has IsTable 1: its merged text
                    // was the source name, ☆, a line break and the SQL, so the run's paragraph
                    // holds the source name and the next paragraph holds the query.
                    if (text.Contains("☆"))
                    {
                        string _t = text.Replace("☆", "");
                        Paragraph p = (Paragraph)runs[j].ParentNode; //获得段落对象，这里是取模板中“U”字段所在段落，这句可以写到for循环外部，毕竟每个段落只有一个“S”
                        Paragraph rp = (Paragraph)p.NextSibling;
                        string SqlCopertstr = ReplaceWordSign(rp.GetText());
                        // fz starts as 100 and is used as every cell width when the data-source
                        // item has no ColWidth list; otherwise it takes each column's entry from
                        // the comma-separated list in turn.
                        string fz = "100";//字号 获取不到后台设置的字号，就使用默认字号
                        builder.MoveTo(p);//对Builder对象指定段落对象，这里是以上面的段落对象为准
                        // The query is executed directly and its result columns become table
                        // columns in the order returned.
                        DataTable dt = DataSource.ExecuteQuery(SqlCopertstr);
                        builder.CellFormat.LeftPadding = 0;
                        rp.ParagraphFormat.LeftIndent = 0;
                        rp.ParagraphFormat.RightIndent = 0;
                        rp.ParagraphFormat.FirstLineIndent = 0;
                        // start table
                        builder.StartTable();
                        builder.RowFormat.AllowAutoFit = true;
                        // GetDataSourceItems2 returns null when no DataSourceItem has this name,
                        // so a ☆ marker needs a matching item before these properties can be read;
                        // LineWidth must parse as an integer.
                        string fontSize = GetDataSourceItems2(bd, _t).FontSize;
                        string colW = GetDataSourceItems2(bd, _t).ColWidth;
                        builder.CellFormat.Borders.Color = System.Drawing.Color.Black;
                        builder.CellFormat.Borders.LineWidth = int.Parse(GetDataSourceItems2(bd, _t).LineWidth);
                        builder.CellFormat.Borders.LineStyle = LineStyle.Single;
                        builder.CellFormat.LeftPadding = 0;
                        builder.CellFormat.RightPadding = 0;
                        builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;
                        // The ColWidth list must hold at least as many entries as the query
                        // returns columns, since entry k-1 is read for column k; e.g. 60,120,80
                        // gives three columns of 60, 120 and 80 points.
                        string[] colWArr = colW.Split(',');
                        int colIndex = 0;
                        if (dt.Rows.Count > 0)
                        {
                            // The header row of column names is written only when IsHaveHead is
                            // exactly true and the query returned at least one row; an empty
                            // result writes neither header nor data rows.
                            if (GetDataSourceItems2(bd, _t).IsHaveHead == "true")//是否显示表头
                            {
                                foreach (DataColumn dc in dt.Columns)
                                {
                                    if (colW != "")
                                    {
                                        colIndex++;
                                        fz = colWArr[colIndex - 1];
                                    }

                                    builder.InsertCell();
                                    builder.CellFormat.Width = double.Parse(fz);//宽度                                                        
                                    builder.Write(dc.ColumnName);

                                }
                                builder.EndRow();
                            }
                        }
                        foreach (DataRow dr in dt.Rows)
                        {
                            int colInd = 0;
                            foreach (DataColumn dc in dt.Columns)
                            {
                                if (colW != "")
                                {
                                    colInd++;
                                    fz = colWArr[colInd - 1];
                                }
                                builder.InsertCell();
                                builder.CellFormat.Width = double.Parse(fz);
                                builder.Write(dr[dc].ToString());
                            }
                            builder.EndRow();

                        }
                        builder.EndTable();
                        //删除文档中的j段落
                        runs[j].Remove();
                        rp.Remove();
                        p.Remove();
                    }

                    // 
                    // 处理自适应
                    // 
                    ArrayList tblContent = new ArrayList();
                    if (_ftext.Count > 0)
                    {
                        for (int k = 0; k < _ftext.Count; k++)
                        {
                            // Each _ftext entry is matched as a substring of the run text; the
                            // part after the first colon is taken as the format name, e.g. not
                            // found ds:mainJ gives mainJ.
                            if (text.Contains(_ftext[k] + ""))
                            {
                                string[] v = _ftext[k].ToString().Split(':');
                                string tblname = v[1];
                                Paragraph pTbl = (Paragraph)runs[j].ParentNode;
                                builder.MoveTo(pTbl);
                                // The marker paragraph must sit inside a table cell: its parent's
                                // parent is cast to Row and its parent to Cell, and those casts
                                // throw for a paragraph outside a table.
                                Row rTbl = (Row)pTbl.ParentNode.ParentNode;
                                Cell ceTbl = (Cell)((CompositeNode)(pTbl)).ParentNode;
                                double rowHeight = rTbl.RowFormat.Height;
                                double cellWidth = ceTbl.CellFormat.Width;
                                if (pTbl.IsInCell)
                                {
                                    // First pass walks the paragraphs after the marker within the
                                    // same cell until the cell's last paragraph, counting them and
                                    // keeping each text from its first space onward (text with no
                                    // space, or a space only at position 0, is kept whole) for the
                                    // line estimate.
                                    Paragraph op = (Paragraph)((Node)pTbl).NextSibling;
                                    CompositeNode cn = (CompositeNode)((Node)op).ParentNode;
                                    int i = 0;
                                    for (; !(op.IsEndOfCell) && (op.IsInCell) && ((Node)op).ParentNode == cn; op = (Paragraph)((Node)op).NextSibling)
                                    {
                                        i++;
                                        string tempStr = ((Node)op).GetText();
                                        int sp = tempStr.IndexOf(' ');
                                        if (sp > 0)
                                        {
                                            tempStr = tempStr.Substring(sp);
                                        }
                                        tblContent.Add(tempStr);
                                    }

                                    // GetFontSize returns the largest configured font size whose
                                    // estimated line count fits; it returns 0 for both values when
                                    // no configured size fits or the template has no rows for this
                                    // format name.
                                    Hashtable ht = GetFontSize(i, rowHeight, TemplateName, cellWidth, tblname, ref tblContent);
                                    double fontSize = (double)ht["fontsize"];
                                    double lineSpacing = (double)ht["linespacing"];

                                    // Second pass over the same paragraphs casts every child node
                                    // to Run, applies the chosen size, and sets exact line
                                    // spacing.
                                    op = (Paragraph)((Node)pTbl).NextSibling;
                                    for (; !(op.IsEndOfCell) && (op.IsInCell) && ((Node)op).ParentNode == cn; op = (Paragraph)((Node)op).NextSibling)
                                    {
                                        foreach (Node node in ((CompositeNode)op).ChildNodes)
                                        {
                                            Aspose.Word.Run r = (Aspose.Word.Run)node;
                                            r.Font.Size = fontSize;

                                        }
                                        // For the mainJ format each paragraph gets a hanging
                                        // indent nine characters wide, e.g. 10.5 pt text gives a
                                        // 94.5 pt left indent with the first line pulled back by
                                        // the same amount.
                                        if (tblname == "mainJ")
                                        {
                                            op.ParagraphFormat.SpaceAfterAuto = false;
                                            op.ParagraphFormat.SpaceBeforeAuto = false;
                                            op.ParagraphFormat.LeftIndent = fontSize * 9;
                                            op.ParagraphFormat.FirstLineIndent = -fontSize * 9;
                                        }


                                        op.ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                                        op.ParagraphFormat.LineSpacing = lineSpacing;
                                    }
                                    // When the walk stopped at the cell's last paragraph, that
                                    // paragraph is removed; the marker's own paragraph is removed
                                    // right after.
                                    if (op.IsEndOfCell)
                                    {
                                        op.Remove();
                                    }
                                }
                                ((Node)runs[j].ParentNode).Remove();
                            }
                        }
                    }
                }

                #endregion 表格块处理
            }
        }

        /// <summary>
        /// 具有Word基本样式时的操作方法
        /// </summary>
        /// <param name="newFile"></param>
        /// <param name="A00"></param>
        /// <param name="tempFile"></param>
        /// <param name="temName"></param>
        ///
        public static void FillNoPicture(string newFile, string A00, string tempFile, string temName, ref ArrayList _ftext)
        {
            // Passes ishavepic false with empty image values, so InsertImage only copies the temp
            // document to newFile and leaves any placeholder text as it is.
            string rootpath = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
            String constr = tempFile;
            bool ishavepic = false;
            string imageReplace = "";
            string imageFilePath = "";
            InsertImage(constr, imageReplace, imageFilePath, newFile, temName, ishavepic, ref _ftext);
        }

        /// <summary>
        /// 照片填充模式下执行的操作方法
        /// </summary>
        /// <param name="newFile"></param>
        /// <param name="A00"></param>
        /// <param name="tempFile"></param>
        /// <param name="temName"></param>
        public static void FillPicture(string newFile, string A00, string tempFile, string temName, ref ArrayList _ftext)
        {
            //使用MYSQL的访问进行数据库操作
            string rootpath = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
            String constr = tempFile;
            // Reads column A0106 of table A01 for the given a00 through a parameterized MySQL
            // query, skipping null or empty values; the first row's value is both the placeholder
            // text searched for in the document and the image file name under the picture folder.
            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter("select A0106 from A01  where a00 =@a00 and A0106 is not null and A0106!=''", conn);
            da.SelectCommand.Parameters.AddWithValue("@a00", A00);
            DataSet ds = new DataSet();
            da.Fill(ds, "Pic");
            DataTable dt = ds.Tables["Pic"];
            //查看数据是否存在，并且照片不为空
            bool ishavepic = false;
            string imageReplace = "";
            string imageFilePath = "";
            // Every branch calls InsertImage, so newFile is written whether or not a photo exists;
            // only a non-empty A0106 value turns on replacement.
            if (dt.Rows.Count > 0)
            {
                string picturePath = SolraDex.ezWeb.Constant.AppPath + ReportConstant.PICTURE + "\\";
                imageReplace = dt.Rows[0][0].ToString();
                if (imageReplace != "")
                {
                    ishavepic = true;
                    imageFilePath = picturePath + dt.Rows[0][0].ToString();
                    InsertImage(constr, imageReplace, imageFilePath, newFile, temName, ishavepic, ref _ftext);
                }
                else
                {
                    ishavepic = false;
                    InsertImage(constr, imageReplace, imageFilePath, newFile, temName, ishavepic, ref _ftext);
                }
            }
            else
            {
                ishavepic = false;
                InsertImage(constr, imageReplace, imageFilePath, newFile, temName, ishavepic, ref _ftext);
            }
        }

        /// <summary>
        /// Opens the intermediate document and, when ishavepic is true, replaces every run whose
        /// text contains imageReplace with the image file, sized from ReportConstant.Picture_Width
        /// and Picture_Length or 80 by 100 points when those are empty. If the image file does not
        /// exist the placeholder run is still removed, leaving the spot blank. The result is saved
        /// to newFile after any existing file there is deleted.
        /// </summary>
        public static void InsertImage(string filename, string imageReplace, string imageFilePath, string newFile, string tempName, bool ishavepic, ref ArrayList fontCell)
        {
            FileStream templateStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            //创建Document对象
            Document doc = new Document(templateStream);
            //创建DocumentBuilder 
            DocumentBuilder builder = new DocumentBuilder(doc);

            Body body1 = ((Section)doc.Sections[0]).Body;

            // The search covers every Run in the whole document, not just the first section body.
            NodeList runs = ((CompositeNode)doc).SelectNodes("//Run");
            //查看是否存在原图（如果存在，照片替换，如果不存在，使用原来的图片）
            if (ishavepic)
            {
                for (int i = 0; i < runs.Count; i++)
                {
                    string runText = runs[i].GetText();
                    if (runText.Contains(imageReplace))
                    {
                        builder.MoveTo(runs[i]);
                        if (File.Exists(imageFilePath))
                        {
                            string cellPWidth = "80";
                            string cellPHeight = "100";
                            if (!String.IsNullOrEmpty(ReportConstant.Picture_Width))
                            {
                                cellPWidth = ReportConstant.Picture_Width;
                            }
                            if (!String.IsNullOrEmpty(ReportConstant.Picture_Length))
                            {
                                cellPHeight = ReportConstant.Picture_Length;
                            }
                            // The width and height strings, configured or default, must parse as
                            // doubles.
                            builder.InsertImage(imageFilePath, double.Parse(cellPWidth), double.Parse(cellPHeight), null);
                        }
                        else
                        {
                            Aspose.Word.Table tbl = (Aspose.Word.Table)((CompositeNode)((CompositeNode)((Node)(((Node)(((Node)runs[i].ParentNode).ParentNode)).ParentNode)).ParentNode)).ParentNode;
                        }
                        //删除包含照片字段的段落
                        runs[i].Remove(); //带有照片的字符段
                    }
                }
            }

            if (File.Exists(newFile))//如果存在先删除原文件（为了能进行照片替换）
                File.Delete(newFile);
            doc.Save(newFile);
            templateStream.Close();
        }

        /// <summary>
        /// 获取文字长度及宽度改变字体大小
        /// </summary>
        /// <param name="num"></param>
        /// <param name="rowHeight"></param>
        /// <param name="tName"></param>
        /// <param name="cellwidth"></param>
        /// <param name="cName"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static Hashtable GetFontSize(int num, double rowHeight, string tName, double cellwidth, string cName, ref ArrayList content)
        {
            // Loads the size options configured for this template and format name, largest font
            // first, and returns the first size whose estimated line count for content is within
            // that option's LineNum. Single quotes in both names are doubled before being placed
            // in the SQL text.
            string cginfo = "select sotf.* from S_Output_Template_Formate sotf left join S_Output_Template sot on sot.id = sotf.templateid where sot.templateName = '" + tName.Replace("'", "''") + "' and sotf.CellName='" + cName.Replace("'", "''") + "' order by fontsize desc";
            DataTable dt = DataSource.ExecuteQuery(cginfo);
            double _fonsize = 0;
            double _linepace = 0;
            double _cellwidth = 0;
            if (dt.Rows.Count > 0)
            {
                // Lines per content entry = characters × font size divided by usable width,
                // rounded up; for mainJ only half a font size per character counts and 15 font
                // sizes come off the width. E.g. width 300, size 12, 30 characters: other cells
                // give 360/300, so 2 lines; mainJ gives 180/(300−180) = 1.5, so 2 lines.
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    int lineNum = 0;
                    for (int i = 0; i < content.Count; i++)
                    {
                        double length = 0;
                        double cottext = 0;
                        if (dt.Rows[j]["CellName"] + "" == "mainJ")
                        {
                            length = cellwidth - ((double.Parse(dt.Rows[j]["FontSize"] + ""))) * 15;
                            cottext = content[i].ToString().Trim('\r').Length * (double.Parse(dt.Rows[j]["FontSize"] + "")) * 0.5;

                        }
                        else
                        {
                            length = cellwidth;
                            cottext = content[i].ToString().Trim('\r').Length * (double.Parse(dt.Rows[j]["FontSize"] + ""));

                        }
                        int a = (int)(cottext / length);
                        if (cottext % length > 0)
                        {
                            a++;
                        }
                        // An entry that is only a paragraph mark trims to length 0 and so gives 0
                        // lines above; this adds one, so a blank line counts as one line.
                        if (content[i] + "" == "\r")
                        {
                            a++;
                        }
                        lineNum += a;
                    }
                    string line = dt.Rows[j]["LineNum"] + "";
                    // LineNum, FontSize and LineSpace come from the row as text and must parse as
                    // numbers; the loop stops at the first, and therefore largest, size that fits.
                    if (lineNum <= int.Parse(line))
                    {
                        _fonsize = double.Parse(dt.Rows[j]["FontSize"] + "");
                        string lineSpace = dt.Rows[j]["LineSpace"] + "";
                        _linepace = double.Parse(lineSpace);
                        break;
                    }
                }
            }

            // The Hashtable holds boxed doubles under fontsize and linespacing, which callers cast
            // back with (double).
            Hashtable ret = new Hashtable();
            ret.Add("fontsize", _fonsize);
            ret.Add("linespacing", _linepace);
            return ret;
        }

        /// <summary>
        /// Runs every SQL in bd.DataSource once, keeping each first result table by source name,
        /// then builds one value for each template field containing ds.main and merges them. Fields
        /// name prefix, source, dot, row, dash, column, where column is a name or index. maintbl
        /// fields and IsTable sources get marker text instead of data, for FillDataTable and
        /// EditWordStyle to replace later.
        /// </summary>
        public static void FillSqlData(Document doc, BindData bd, ref ArrayList fontText, ref bool havetbl, ref ArrayList arrsql, ref ArrayList tblText)
        {
            Hashtable htSql = new Hashtable();

            foreach (string key in bd.DataSource.Keys)
            {
                // Every query runs whether or not the template uses it, and an exception from any
                // query ends the whole fill.
                htSql[key] = SolraDex.BAP.Util.MySqlHelper.ExecuteDataset(bd.DataSource[key] + "").Tables[0];
            }

            string[] fieldNames = doc.MailMerge.GetFieldNames();

            List<string> strName = new List<string>();
            ArrayList fieldValues = new ArrayList();

            foreach (string str in fieldNames)
            {
                string qualifiedName = str;
                
                // Only names containing ds.main are merged; strName keeps exactly those names, so
                // the names and values arrays passed to Execute line up one to one.
                if (qualifiedName.IndexOf("ds.main") == -1)
                    continue;
                strName.Add(qualifiedName);
                if (!qualifiedName.StartsWith(ReportConstant.DATASOURCE_PREFIX))
                {
                    string _dsptemp = ReportConstant.DATASOURCE_PREFIX + "main.";
                    qualifiedName = qualifiedName.Replace(",", ".");
                    if (_dsptemp.IndexOf("-") < 0)
                    {
                        qualifiedName = _dsptemp + "0-" + qualifiedName;
                    }
                    else
                    {
                        qualifiedName = _dsptemp + qualifiedName;
                    }
                }
                // A maintbl field becomes the text this is followed by its name, and its name and
                // SQL are queued in tblText and arrsql at the same index; FillDataTable later
                // finds the run containing the name and puts a table there. The name is the field
                // text after its first three characters and must be a key of bd.DataSource.
                if (qualifiedName.IndexOf("maintbl") > 0)
                {

                    string tablename = qualifiedName.Substring(3, qualifiedName.Length - 3);
                    fieldValues.Add("this is " + tablename);
                    tblText.Add(tablename);
                    arrsql.Add(bd.DataSource[tablename].ToString());

                    havetbl = true;
                }
                else
                {
                    
                    int index = qualifiedName.IndexOf(".", 4);

                    if (index > 0)
                    {
                        string tablename = qualifiedName.Substring(3, index - 3); //数据源名称显示
                        // A source name with no loaded table merges not found ds:name and adds the
                        // same text to fontText; that text doubles as the auto-fit marker
                        // EditWordStyle looks for, e.g. a field ds.mainJ.0-0 with no mainJ source
                        // gives not found ds:mainJ.
                        if (htSql[tablename] == null)
                        {
                            fieldValues.Add("not found ds:" + tablename);
                            fontText.Add("not found ds:" + tablename);
                        }
                        else if (GetDataSourceItems2(bd, tablename).IsTable == "1")
                        {
                            // For IsTable sources the field becomes the source name, a ☆ and a
                            // line break followed by the source's SQL, which EditWordStyle turns
                            // into a table.
                            string strsql = tablename + "☆\r\n" + GetDataSourceItems2(bd, tablename).SQL;
                            fieldValues.Add(strsql);
                        }
                        else
                        {
                            DataTable dt = htSql[tablename] as DataTable; //具体数据源的查询 
                            int colindex = qualifiedName.Substring(index + 1).IndexOf("-"); //判断是否含有'-'作为列置为参数传送

                            // E.g. ds.main.2-A0101: the dot after main is found at 7, so the
                            // source is main and 2-A0101 splits into row 2 and column A0101;
                            // ds.main.0-3 reads column index 3. A row index at or past the row
                            // count merges an empty value.
                            if (colindex > 0)
                            {
                                string rowindex = qualifiedName.Substring(index + 1).Substring(0, colindex);
                                string colstr = qualifiedName.Substring(index + 1).Substring(colindex + 1);

                                int ri = int.Parse(rowindex); //判断 是否是列数字格式的提交值
                                int ci = -1;
                                try
                                {
                                    ci = int.Parse(colstr);
                                } //是否为数字
                                catch
                                {
                                }

                                if (dt.Rows.Count > ri)
                                {
                                    if (ci < 0)
                                    {
                                        try
                                        {
                                            // A cell holding the literal text data not Exist is
                                            // merged as an empty string.
                                            if (dt.Rows[ri][colstr] + "" == "data not Exist")
                                            {
                                                fieldValues.Add("");
                                            }
                                            else
                                            {
                                                fieldValues.Add(dt.Rows[ri][colstr]);
                                            }
                                        }
                                        catch
                                        {
                                            // A missing column named with a table prefix is
                                            // retried with the part after the first dot, e.g.
                                            // A01.A0101 becomes A0101; if that also fails, or
                                            // there is no dot, the text not found column and the
                                            // name is merged.
                                            if (colstr.IndexOf(".") > 0)
                                            {
                                                colstr = colstr.Substring(colstr.IndexOf(".") + 1);
                                                try
                                                {
                                                    if (dt.Rows[ri][colstr] + "" == "data not Exist")
                                                    {
                                                        fieldValues.Add("");
                                                    }
                                                    else
                                                    {
                                                        fieldValues.Add(dt.Rows[ri][colstr]);
                                                    }
                                                }
                                                catch
                                                {
                                                    fieldValues.Add("not found column " + colstr);
                                                }
                                            }
                                            else
                                            {
                                                fieldValues.Add("not found column " + colstr);
                                            }
                                        }
                                    }
                                    else if (dt.Columns.Count > ci)
                                    {
                                        if (dt.Rows[ri][ci] + "" == "data not Exist")
                                        {
                                            fieldValues.Add("");
                                        }
                                        else
                                        {
                                            fieldValues.Add(dt.Rows[ri][ci]);
                                        }
                                    }
                                    else
                                    {
                                        // A numeric column index at or past the column count
                                        // merges max column: plus the count, e.g. index 5 on a
                                        // 4-column table gives max column:4.
                                        fieldValues.Add("max column:" + dt.Columns.Count);
                                    }
                                }
                                else
                                { 
                                    fieldValues.Add(""); 
                                }
                            }
                            else
                            {
                                fieldValues.Add("error no row col split");
                            }
                        }
                    }
                    else
                    {
                        fieldValues.Add("name error:" + qualifiedName);
                    }
                }
            }

            //方法执行后参数Str中将成为Word中的域名，参数value中成为数据源数据中的值，数据替换正式开始
            doc.MailMerge.Execute(strName.ToArray(), fieldValues.ToArray());
        }

        /// <summary>
        /// Runs each ;-separated SQL statement, names its result after the matching ;-separated
        /// tblcod entry in upper case, and merges all results into the document's mail-merge
        /// regions in one ExecuteWithRegions call. tblcods needs at least as many entries as sqls,
        /// since they are paired by index.
        /// </summary>
        public static void FillDatsSet(Document doc, string sql, string tblcod, string A00)
        {
            string[] sqls = sql.Split(';');
            string[] tblcods = tblcod.Split(';');
            string _tblcod = "";
            string _count = "";
            string _sql = "";

            int _rowCount = 0;

            DataSet ds = new DataSet();
            for (int i = 0; i < sqls.Length; i++)
            {
                DataTable dt = new DataTable();
                _sql = sqls[i];
                // The ${id} token is replaced with A00 with single quotes doubled, so one
                // statement can filter by the current record id.
                if (_sql.IndexOf("${id}") > -1)
                {
                    
                    _sql = _sql.Replace("${id}", A00.Replace("'", "''"));
                }
                dt = SolraDex.BAP.Util.MySqlHelper.ExecuteDataset(_sql).Tables[0];
                _rowCount = dt.Rows.Count;
                // An entry of the form NAME:count pads the result with empty rows up to count;
                // e.g. edu:5 with 3 rows adds 2 blank rows and names the table EDU. A longer
                // result is left as is, and count must parse as an integer.
                if (tblcods[i].ToUpper().IndexOf(':') > -1)//如果存在，取得模板里的表名
                {
                    _tblcod = tblcods[i].ToUpper().Split(':')[0].ToUpper();
                    _count = tblcods[i].ToUpper().Split(':')[1].ToUpper();//取得定制行数
                    if (_rowCount < int.Parse(_count))//如果查询行数比定制行数少时
                    {
                        for (int j = _rowCount; j < int.Parse(_count); j++)//进行补行操作
                        {
                            DataRow row = dt.NewRow();
                            dt.Rows.Add(row);
                        }
                    }
                }
                else//如果不存在，取得模板里的表名
                {
                    _tblcod = tblcods[i].ToUpper();
                }

                dt.TableName = _tblcod.ToUpper();
                // A copy is added because a DataTable can belong to only one DataSet, and dt still
                // belongs to the DataSet returned by the helper.
                ds.Tables.Add(dt.Copy());
            }
            // Each table fills the template region whose name matches its upper-cased table name.
            doc.MailMerge.ExecuteWithRegions(ds);
        }
        /// <summary>
        /// 取得表格样式
        /// </summary>
        /// <param name="bd"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static DataSourceItem GetDataSourceItems2(BindData bd, string name)
        {
            // Linear search by exact Name; the first match wins, and null is returned when no item
            // matches.
            foreach (DataSourceItem dsi in bd.DataSourceItems)
            {
                if (dsi.Name == name)
                {

                    return dsi;
                }
            }
            return null;
        }

        public static void FillDataTable(string newFile, string tempfile, ref ArrayList arrsql, ref ArrayList tbltext)
        {
            // Reopens the merged temp document and, for each run containing one of the queued
            // table names, builds a table from that name's SQL at the paragraph after the marker,
            // then removes the marker paragraph. arrsql and tbltext are the parallel lists filled
            // by FillSqlData. The result replaces newFile.
            FileStream templateStream = new FileStream(tempfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            //创建Document对象
            Document doc = new Document(templateStream);
            //创建DocumentBuilder 
            DocumentBuilder builder = new DocumentBuilder(doc);

            Body body1 = ((Section)doc.Sections[0]).Body;
            NodeList runs = ((CompositeNode)doc).SelectNodes("//Run");

            for (int i = 0; i < runs.Count; i++)
            {
                string runText = runs[i].GetText();
                if (tbltext.Count > 0)
                {
                    for (int tblIndex = 0; tblIndex < tbltext.Count; tblIndex++)
                    {
                        if (runText.Contains(tbltext[tblIndex] + ""))
                        {
                            Paragraph p = (Paragraph)runs[i].ParentNode;
                            builder.MoveTo(p);
                            // A table is built only when the marker sits inside a table cell; a
                            // marker anywhere else just has its paragraph removed.
                            if (p.IsInCell)
                            {
                                Paragraph rp = (Paragraph)p.NextSibling;
                                // The SQL at the same index as the matched name is run, and the
                                // builder moves to the paragraph after the marker, where the table
                                // is started.
                                DataTable dt = DataSource.ExecuteQuery(arrsql[tblIndex].ToString());
                                builder.MoveTo(rp);
                                builder.CellFormat.LeftPadding = 0;
                                rp.ParagraphFormat.LeftIndent = 0;
                                rp.ParagraphFormat.RightIndent = 0;
                                rp.ParagraphFormat.FirstLineIndent = 0;
                                builder.StartTable();
                                builder.RowFormat.AllowAutoFit = true;
                                // Font size and column widths come from the first style row for
                                // this data table under the fixed template name gbjyxxgl,
                                // whichever template is being filled; without a row, a 72 pt cell
                                // width and the builder's current font are used.
                                string sql = "select top 1 sotd.* from S_Output_Template_DataTable sotd left join S_Output_Template sot on sot.id = sotd.templateid where sot.templateName = 'gbjyxxgl' and sotd.DataTable='" + tbltext[tblIndex].ToString().Replace("'", "''") + "'";
                                DataTable inittbl = DataSource.ExecuteQuery(sql);
                                string fz = string.Empty;
                                string fze = string.Empty;//字号 字宽
                                if (inittbl.Rows.Count > 0)
                                {
                                    fz = inittbl.Rows[0]["FontSize"].ToString();
                                    fze = inittbl.Rows[0]["ColWidth"].ToString();
                                    builder.Font.Size = double.Parse(fz);
                                }
                                else
                                {
                                    builder.CellFormat.Width = 72;
                                }
                                builder.CellFormat.LeftPadding = 2;
                                builder.CellFormat.RightPadding = 2;
                                builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;
                                // ColWidth is a comma list with one entry per result column; when
                                // it is empty, each cell keeps the width set before.
                                string[] colW = fze.Split(',');
                                //添加表头标识
                                int colIndex = 0;
                                // The header row of column names is written only when the query
                                // returned rows, so an empty result yields no rows at all.
                                if (dt.Rows.Count > 0)
                                {
                                    foreach (DataColumn dc in dt.Columns)
                                    {
                                        colIndex++;
                                        builder.InsertCell();
                                        if (fze != "")
                                            builder.CellFormat.Width = double.Parse(colW[colIndex - 1]);//宽度
                                        builder.Write(dc.ColumnName);
                                    }
                                    builder.EndRow();
                                }
                                //创建表格主体
                                foreach (DataRow dr in dt.Rows)
                                {
                                    int colInd = 0;
                                    foreach (DataColumn dc in dt.Columns)
                                    {
                                        colInd++;
                                        builder.InsertCell();
                                        if (fze != "")
                                            builder.CellFormat.Width = double.Parse(colW[colInd - 1]);
                                        builder.Write(dr[dc].ToString());
                                    }
                                    builder.EndRow();

                                }
                                builder.EndTable();
                            }
                            // Removing the marker's paragraph also removes the this is text merged
                            // by FillSqlData.
                            runs[i].ParentNode.Remove();
                        }
                    }
                }

            }

            if (File.Exists(newFile))//如果存在先删除
                File.Delete(newFile);
            //重新保存新文件
            doc.Save(newFile);
            templateStream.Close();
        }

        /// <summary>
        /// 以主数据源单行数据填充Word域
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="bd"></param>
        public static void FillSqlData2(Document doc, BindData bd)
        {
            // Single-row merge: fills every template field when the main source returns exactly
            // one row, and does nothing otherwise. Names starting with ds. are read from the named
            // source by row and numeric column index; other names are looked up as columns of the
            // main row, with commas turned into dots and the part before the first dot dropped
            // when needed.
            Hashtable htSql = new Hashtable();

            foreach (string key in bd.DataSource.Keys)
            {
                htSql[key] = DataSource.ExecuteQuery(bd.DataSource[key] + "");
            }

            DataTable mainTable = htSql["main"] as DataTable;
            if (mainTable.Rows.Count > 0 && mainTable.Rows.Count == 1)
            {
                IList columnNames = new ArrayList();
                foreach (DataColumn col in mainTable.Columns)
                {
                    columnNames.Add(col.ColumnName);
                }
                DataRow mainRow = mainTable.Rows[0];
                string[] fieldNames = doc.MailMerge.GetFieldNames();
                ArrayList fieldValues = new ArrayList();
                foreach (string str in fieldNames)
                {
                    if (str.StartsWith("ds."))
                    {
                        // E.g. ds.main.0-2: the dot search from index 4 finds the dot at 7, so the
                        // source is main and 0-2 means row 0, column index 2. The column must be
                        // numeric here, since int.Parse has no fallback.
                        int index = str.IndexOf(".", 4);
                        if (index > 0)
                        {
                            string tablename = str.Substring(3, index - 3);
                            if (htSql[tablename] == null)
                            {
                                fieldValues.Add("not found ds:" + tablename);
                            }
                            else
                            {
                                DataTable dt = htSql[tablename] as DataTable;
                                int colindex = str.Substring(index + 1).IndexOf("-");
                                if (colindex > 0)
                                {
                                    string rowindex = str.Substring(index + 1).Substring(0, colindex);
                                    string colstr = str.Substring(index + 1).Substring(colindex + 1);
                                    int ri = int.Parse(rowindex);
                                    int ci = int.Parse(colstr);
                                    if (dt.Rows.Count > ri)
                                    {
                                        if (dt.Columns.Count > ci)
                                            fieldValues.Add(dt.Rows[ri][ci]);
                                        else
                                        {
                                            fieldValues.Add("max column:" + dt.Columns.Count);
                                        }
                                    }
                                    else
                                    {
                                        fieldValues.Add("");
                                    }
                                }
                                else
                                {
                                    fieldValues.Add("error no row col split");
                                }
                            }
                        }
                        else
                        {
                            fieldValues.Add("name error:" + str);
                        }
                    }
                    else
                    {
                        // E.g. A01,A0101 becomes A01.A0101; if that is not a column of the main
                        // row, A0101 is tried.
                        string colName = str.Replace(",", ".");
                        if (columnNames.Contains(colName))
                        {
                            fieldValues.Add(mainRow[colName]);
                        }
                        else
                        {
                            int dot = colName.IndexOf(".");
                            if (dot > 0)
                            {
                                string shortName = colName.Substring(dot + 1);
                                if (columnNames.Contains(shortName))
                                    fieldValues.Add(mainRow[shortName]);
                                else
                                    fieldValues.Add("not found column " + shortName);
                            }
                            else
                            {
                                fieldValues.Add("not found column " + colName);
                            }
                        }
                    }
                }
                doc.MailMerge.Execute(fieldNames, fieldValues.ToArray());
            }
        }

        /// <summary>
        /// 按模板第一个表格的首行追加数据行并填充数据，不足10行时补足空行
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="dt"></param>
        public static void SetTopic(Document doc, DataTable dt)
        {

            // Uses the first table in the document and its first row as the pattern. One copy of
            // that row is appended per data row, and data row j is written into table row j,
            // starting at the pattern row itself, each value taking the font name, size and colour
            // of the target cell's first paragraph. With a one-row table and 3 data rows, rows 0–2
            // hold data and the fourth stays empty.
            Aspose.Word.Table tbl = (Aspose.Word.Table)((CompositeNode)doc).GetChild(NodeType.Table, 0, true);

            DocumentBuilder builder = new DocumentBuilder(doc);
            /* 行数设置 */
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Aspose.Word.Row CloneRow = (Aspose.Word.Row)tbl.Rows[0].Clone(true);
                tbl.AppendChild(CloneRow);
            }
            //填充数据
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                for (int k = 0; k < dt.Columns.Count; k++)
                {
                    Aspose.Word.Run rs = new Aspose.Word.Run(doc, dt.Rows[j][k].ToString());
                    Aspose.Word.Font ft = tbl.Rows[j].Cells[k].FirstParagraph.Font;
                    rs.Font.Name = ft.Name;
                    rs.Font.Size = ft.Size;
                    rs.Font.Color = ft.Color;
                    tbl.Rows[j].Cells[k].FirstParagraph.AppendChild(rs);
                }
            }


            /* 行数修补 */
            if (dt.Rows.Count <= 10)
            {
                // With 10 rows or fewer, the last row's first cell gets 10 minus the row count
                // line breaks so the table keeps a ten-line height, e.g. 3 rows add 7 breaks; the
                // font comes from the first cell of the row at index count, which exists because
                // of the appended copies.
                string str = "";
                for (int i = 1; i <= 10 - dt.Rows.Count; i++)//这里设置固定行数不变动
                {
                    str += "\r\n";
                }

                Aspose.Word.Run rs = new Aspose.Word.Run(doc, str);
                Aspose.Word.Font ft = tbl.Rows[dt.Rows.Count].Cells[0].FirstParagraph.Font;
                rs.Font.Name = ft.Name;
                rs.Font.Size = ft.Size;
                rs.Font.Color = ft.Color;
                tbl.Rows[tbl.Rows.Count - 1].Cells[0].FirstParagraph.AppendChild(rs);
            }
        }

        /// <summary>
        /// 编辑基于WORD的XML文档编辑模式，内置了字符串回填角色的处理方式
        /// </summary>
        /// <param name="doc">模板文件</param>
        /// <param name="bd">数据源</param>
        public static void EditWordStyleByXML(Aspose.Word.Document doc, BindData bd)
        {
            // Applies per-cell fitting from BindData.FieldStyleItems: each item names a table
            // index, row and cell, and that cell is fitted by SetJianLi for the item named JL or
            // by CellFormat otherwise.
            DocumentBuilder builder = new DocumentBuilder(doc);
            Body body1 = ((Section)doc.Sections[0]).Body;
            System.Collections.Generic.List<Aspose.Word.Table> tblLst = new System.Collections.Generic.List<Aspose.Word.Table>();
            tblLst.Capacity = body1.Tables.Count;
            // The list length is the number of tables directly in the first section's body, while
            // each entry is the i-th table of the whole document in document order, nested tables
            // included.
            for (int i = 0; i < body1.Tables.Count; i++)
            {
                Aspose.Word.Table tbl = (Aspose.Word.Table)((CompositeNode)doc).GetChild(NodeType.Table, i, true);
                tblLst.Add(tbl);
            }

            //设置各单元格样式内容
            int tblIndex = 0, rowIndex = 0, cellIndex = 0;
            for (int i = 0, length = bd.FieldStyleItems.Count; i < length; i++)
            {
                FieldStyleItem fsi = (FieldStyleItem)bd.FieldStyleItems[i];
                tblIndex = Convert.ToInt16(fsi.FieldStyle["Table"]);
                rowIndex = Convert.ToInt16(fsi.FieldStyle["RowIndex"]);
                cellIndex = Convert.ToInt16(fsi.FieldStyle["CellIndex"]);
                // Only the row and cell indexes are checked; items pointing past the table's rows
                // or the row's cells are skipped, while the Table index must name an existing list
                // entry.
                if (rowIndex < tblLst[tblIndex].Rows.Count && cellIndex < tblLst[tblIndex].Rows[rowIndex].Cells.Count)
                {
                    Cell cell = tblLst[tblIndex].Rows[rowIndex].Cells[cellIndex];

                    if (fsi.Name == "JL" )
                    {
                        // Both routines measure the cell's current text as merged earlier.
                        SetJianLi(doc, cell, cell.GetText(), fsi);
                    }
                    else
                    { CellFormat(doc, cell, cell.GetText(), fsi); }
                }
            }
        }

        /// <summary>
        /// Shrinks the font and tightens the exact line spacing of one cell until its text fits,
        /// then sets alignment. Capacity is columnNum characters per line times maxRowNum lines,
        /// with text width from GetTextShowLength. E.g. width 100, paddings 2 and 2, font 12:
        /// usable 96, 12+1 per character, so 7 per line; height 40 minus top padding 2 gives 38,
        /// which at line spacing 15.5 is 2 lines.
        /// </summary>
        private static void CellFormat(Document doc, Cell cell, string val, FieldStyleItem fsi)
        {
            double valIndex = 0.5;
            // TextAlign and MultiTextAlign must be ParagraphAlignment member names; the first is
            // used when the text takes one line, the second when it wraps.
            ParagraphAlignment align = (ParagraphAlignment)Enum.Parse(typeof(ParagraphAlignment), fsi.FieldStyle["TextAlign"]);
            ParagraphAlignment multiAlign = (ParagraphAlignment)Enum.Parse(typeof(ParagraphAlignment), fsi.FieldStyle["MultiTextAlign"]);
            CellVerticalAlignment verticalAlign = (CellVerticalAlignment)Enum.Parse(typeof(CellVerticalAlignment), "Center");

            //左边距
            double LeftPadding = Convert.ToDouble(fsi.FieldStyle["LeftPadding"]);
            //右边距
            double RightPadding = Convert.ToDouble(fsi.FieldStyle["RightPadding"]);
            //上边距
            double TopPadding = Convert.ToDouble(fsi.FieldStyle["TopPadding"]);
            //下边距
            double BottomPadding = Convert.ToDouble(fsi.FieldStyle["BottomPadding"]);
            //段落行距
            string useLineSpace = fsi.FieldStyle["useLineSpace"];
            //字号
            double FontSize = Convert.ToDouble(fsi.FieldStyle["FontSize"]);
            // Extra horizontal room per character: 1 point for fonts above 6.5 pt, 0.5 at or
            // below.
            double _LinePaddTemp = FontSize > 6.5 ? 1 : 0.5;
            //行间距
            double LineSpace = GetLineSpace_ByFontSizeBySet(FontSize, useLineSpace);
            //表格中标准字符高度
            double StandardCharHeight = FontSize + 1;
            //单元格高度
            double CellCellHeight = fsi.FieldStyle["isDoubleSize"] == "true" ? cell.ParentRow.RowFormat.Height * 2 : cell.ParentRow.RowFormat.Height;
            //默认表格内容高度
            double defaultOriginalRowMaxHeight = CellCellHeight;
            //减去边距的高度
            CellCellHeight = CellCellHeight - TopPadding;
            //表格宽度
            double CellCellWidth = cell.CellFormat.Width - LeftPadding - RightPadding;
            
            //行高冲突处理
            double MinLineSpace = LineSpace > CellCellHeight ? (Int32)Math.Floor(CellCellHeight) : LineSpace;
            // tempLineSpace keeps the starting spacing so the end of the method can tell whether
            // spacing changed. MinLineSpace is capped at the whole-point floor of the usable
            // height, e.g. 15.5 in a 12.3 pt cell becomes 12.
            double tempLineSpace = MinLineSpace;
            //一行字符宽度允许最大空间
            int columnNum = (Int32)Math.Floor(CellCellWidth / (FontSize + _LinePaddTemp));
            //单元格一列字符最大字符数量
            int maxRowNum = (Int32)Math.Floor(CellCellHeight / MinLineSpace);
            // A single run is fitted as one block of text; several runs, from several paragraphs
            // or formatting changes, are counted line by line per run in the else branch.
            NodeCollection runs = cell.GetChildNodes(NodeType.Run, true); //获得单元格中的所有Run节点用于判断和修改Run节点 Run 代表文字
            if (runs.Count > 0)
            {
                if (runs.Count == 1)
                {
                    Aspose.Word.Run run = (Aspose.Word.Run)runs[0];
                    // maxRowNum1 is the line count when each line is one character height (font
                    // size + 1) tall; DealSpeicalField sets isDealWord when the text width exceeds
                    // columnNum × maxRowNum1.
                    double maxRowNum1 = (Int32)Math.Floor(CellCellHeight / StandardCharHeight);
                    //设计判断显示的标志
                    bool isDealWord = false;
                    double strLength = DealSpeicalField(cell, columnNum, maxRowNum, maxRowNum1, fsi.Name, val, ref isDealWord);
                    if (isDealWord == false)
                    {
                        // With useLineSpace 2 and text that fits, spacing drops in 0.5 pt steps
                        // until lines × characters covers the text. E.g. height 38, spacing 15.5,
                        // 7 characters per line (96/12.5 at 12 pt) and text width 20: 2 lines hold
                        // 14, so spacing falls to 12.5, where 3 lines hold 21.
                        if (useLineSpace == "2")//段落行距是否有效(2为可变行距，1为有效)
                        {
                            cell.Paragraphs[0].ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                            int _rownum = (Int32)Math.Floor(CellCellHeight / MinLineSpace);
                            int _columnnum = (Int32)Math.Floor(CellCellWidth / (FontSize + 0.5));
                            while (_rownum * _columnnum < strLength)
                            {
                                MinLineSpace -= 0.5;
                                _rownum = (Int32)Math.Floor(CellCellHeight / MinLineSpace);
                            }
                            cell.Paragraphs[0].ParagraphFormat.LineSpacing = MinLineSpace;
                        }
                    }

                    //行高冲突处理
                    while (isDealWord)
                    {
                        //定义一列表格数据最大行数（最大行高/字符大小）
                        if (fsi.Name == "RDSJ" && GetTextShowLength(val) <= 6 && !isMatchForRuDangShiJian)
                        {
                            // For an RDSJ value of width 6 or less whose first four characters
                            // were not digits, the text is held to one line;
                            // isMatchForRuDangShiJian is the shared flag last set by
                            // DealSpeicalField.
                            maxRowNum1 = 1;
                        }
                        else
                        {
                            maxRowNum1 = (Int32)Math.Floor(CellCellHeight / StandardCharHeight);

                        }
                        // 如果字符总数大于可变字符最大行数
                        if (strLength > columnNum * maxRowNum1)
                        {
                            // Each pass lowers the font by 0.5 pt and picks per-character padding
                            // from the new size; the switch compares the current culture's text
                            // form of the size, e.g. 10.5 gives 0.5 pt and 9 gives 0.05 pt.
                            FontSize -= valIndex;
                            if ((fsi.Name == "RDSJ" && GetTextShowLength(val) <= 6 && !isMatchForRuDangShiJian))
                            {
                                switch (FontSize.ToString())
                                {
                                    case "11":
                                        _LinePaddTemp = 0.1;
                                        break;

                                    case "10.5":
                                        _LinePaddTemp = 0.5;
                                        break;

                                    default:
                                        _LinePaddTemp = 0.1;
                                        break;
                                }
                            }
                            else
                            {
                                #region
                                switch (FontSize.ToString())
                                {
                                    case "10.5":
                                        _LinePaddTemp = 0.5;
                                        break;

                                    case "9":
                                        _LinePaddTemp = 0.05;
                                        break;

                                    case "8":
                                        _LinePaddTemp = 0.09;
                                        break;

                                    default:
                                        _LinePaddTemp = 0.1;
                                        break;
                                }
                                #endregion
                            }

                            // After shrinking, line height is taken as the bare font size rather
                            // than size + 1, and the capacities are recomputed from the new
                            // values.
                            LineSpace = GetLineSpace_ByFontSizeBySet(FontSize, useLineSpace);
                            StandardCharHeight = FontSize;
                            MinLineSpace = LineSpace > CellCellHeight ? (Int32)Math.Floor(CellCellHeight) : LineSpace;
                            //一列字符最大数量=一行字符宽度允许最大空间（当前字符大小等等计算而得）
                            columnNum = (Int32)Math.Floor(CellCellWidth / (FontSize + _LinePaddTemp));
                            //单元格一列字符最大字符数量
                            maxRowNum = (Int32)Math.Floor(CellCellHeight / StandardCharHeight);
                            if (fsi.Name == "RDSJ" && GetTextShowLength(val) <= 6 && !isMatchForRuDangShiJian)
                            {
                                maxRowNum1 = 1;
                            }
                            else
                            {
                                maxRowNum1 = (Int32)Math.Floor(CellCellHeight / StandardCharHeight);

                            }
                        }
                        else
                        {
                            // When the text already fits by width, spacing at least one character
                            // height tall is cut by 1 pt to gain a line.
                            if (MinLineSpace >= StandardCharHeight)
                            {
                                MinLineSpace -= 1;//当加字的时候   比如加了个字但是整行只写了50% 这时就要写个小于增加的那个字符数的单元格高度了
                                maxRowNum = (Int32)Math.Floor(CellCellHeight / MinLineSpace);
                            }
                        }
                        // Rechecks overflow with the new capacities; the loop ends once isDealWord
                        // is false and the line-break check below does not set it again.
                        strLength = DealSpeicalField(cell, columnNum, maxRowNum, maxRowNum1, fsi.Name, val, ref isDealWord);//避头尾   
                        if (!isDealWord)
                        {
                            // Line-break rules: strOne holds characters that may not end a line
                            // (opening brackets and currency signs), strTwo characters that may
                            // not start one (closing brackets and punctuation).
                            string strOne = "[\\(\\[\\{£¥·‘“〈《「『【〔〖〝﹙﹛﹝＄（．［｛￡￥]+";//避开尾
                            string strTwo = "[!%\\),\\.:;>\\?\\]\\}¢¨°·ˇˉ―‖’”…‰′″›℃∶、。〃〉》」』】〕〗〞︶︺︾﹀﹄﹚﹜﹞！＂％＇），\\．：；？］｀｜｝～￠]+";//避开头的范围(保证不能出现在下一行的第一个字符)
                            // Simulates wrapping on a copy of the text. A $ (half a width) is
                            // added where a line is half a width short of full and the next
                            // character is full-width. Then $$ (one width) goes before a line's
                            // last character when it is in strOne, or when the next character is
                            // in strTwo, pushing it to the next line. The marked string is only
                            // measured, never written to the cell.
                            int curRowMaxLengthBak = (Int32)Math.Floor(CellCellWidth / (FontSize + 0.1));
                            int curRowMaxRowBak = (Int32)Math.Floor(CellCellHeight / FontSize);
                            string textvalueReal = val;
                            char[] texttempValueReal = textvalueReal.ToCharArray();
                            string texttempValueRealStr = "";
                            for (int j = 0; j < texttempValueReal.Length; j++)
                            {
                                texttempValueRealStr += texttempValueReal[j].ToString();
                                double tempLengthstartA = GetTextShowLength(texttempValueRealStr);
                                if (j != texttempValueReal.Length - 1)
                                {

                                    if ((tempLengthstartA + 0.5) % curRowMaxLengthBak == 0
                                        && GetTextShowLength(texttempValueReal[j + 1].ToString()) == 1)
                                    {
                                        //当该字为一行的最后一个字且下一个字符为半角字符时
                                        texttempValueRealStr += "$";
                                    }
                                }
                            }
                            char[] a = texttempValueRealStr.ToCharArray();
                            string temptext = "";
                            for (int i = 0; i < a.Length; i++)
                            {
                                temptext += a[i].ToString();
                                double tempLengthstart = GetTextShowLength(temptext);
                                string temptextclose = temptext.TrimEnd('$');
                                if (tempLengthstart % curRowMaxLengthBak == 0
                                    && System.Text.RegularExpressions.Regex.IsMatch(temptextclose.Substring(temptextclose.Length - 1, 1), strOne)
                                    )
                                {
                                    temptext = temptext.Substring(0, temptextclose.Length - 1) + "$$" + temptext.Substring(temptextclose.Length - 1, temptext.Length - temptextclose.Length + 1);
                                    for (int j = i + 1; j < a.Length; j++)
                                    {
                                        temptext += a[j].ToString();
                                    }
                                    a = temptext.ToCharArray();
                                    temptext = "";
                                    // Setting i to -1 restarts the scan over the rebuilt character
                                    // array after each insertion, so earlier line ends are
                                    // re-evaluated with the added padding.
                                    i = -1;
                                }
                                else
                                {
                                    int tempj = 0;
                                    if (i == a.Length - 1)
                                    {
                                        tempj = i;
                                    }
                                    else
                                    {
                                        tempj = i + 1;
                                    }
                                    if (tempLengthstart % curRowMaxLengthBak == 0
                                    && System.Text.RegularExpressions.Regex.IsMatch(a[tempj].ToString(), strTwo)
                                    )
                                    {
                                        temptext = temptext.Substring(0, temptext.Length - 1) + "$$" + temptext.Substring(temptext.Length - 1, 1);
                                        for (int j = i + 1; j < a.Length; j++)
                                        {
                                            temptext += a[j].ToString();
                                        }
                                        a = temptext.ToCharArray();
                                        temptext = "";
                                        i = -1;
                                    }
                                }
                            }
                            // If the padding pushes the measured text beyond lines × characters
                            // per line at the current size, the font drops another 0.5 pt and the
                            // outer loop runs again.
                            if (curRowMaxLengthBak * curRowMaxRowBak < GetTextShowLength(temptext))
                            {
                                //curRowMaxLengthBak * curRowMaxRowBak为理论情况下的字符数量，避头尾分页后可能会超出此值，对该段字符判断处理
                                FontSize -= 0.5;
                                isDealWord = true;
                            }
                        }

                        //当顺利脱离判断时可进行此步骤
                        bool isFit = !isDealWord;
                        // Once the text fits, line height rises in 0.5 pt steps, up to 2 pt above
                        // the font size, while the capacity at that height still exceeds the text
                        // width; the last such height becomes StandardCharHeight, the spacing
                        // written below.
                        double FontSize1 = FontSize + 0;
                        while (isFit)
                        {
                            FontSize1 += 0.5;
                            int curRowMaxRow1 = (Int32)Math.Floor(CellCellHeight / FontSize1);
                            int curRowMaxLength1 = (Int32)Math.Floor(CellCellWidth / (FontSize + _LinePaddTemp));

                            if ((curRowMaxLength1 * curRowMaxRow1) > strLength && FontSize1 <= FontSize + 2)
                            {
                                isFit = true;
                                StandardCharHeight = FontSize1;
                            }
                            else
                            {
                                isFit = false;
                            }
                        }
                       
                    }
                    //居中，主要用于对照片的处理，避免照片位置扭曲
                    double dealMaxnum = strLength / columnNum;
                    // dealMaxnumInt is the number of lines the text needs, width divided by
                    // characters per line rounded up, e.g. width 9 at 7 per line gives 2.
                    int dealMaxnumInt = (int)(Math.Floor(dealMaxnum));
                    if ((dealMaxnum) > dealMaxnumInt) dealMaxnumInt++;
                    // Writes the fitted size to the run and sets the first paragraph to exact
                    // spacing equal to StandardCharHeight.
                    if (FontSize != 0 || MinLineSpace != tempLineSpace)
                    {
                        run.Font.Size = FontSize;
                        cell.Paragraphs[0].ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                        cell.Paragraphs[0].ParagraphFormat.LineSpacing = StandardCharHeight;
                    }

                    // Alignment changes only for cells with room for more than one line or text
                    // needing more than one; single-line text gets TextAlign and wrapped text
                    // MultiTextAlign.
                    if (maxRowNum > 1 || dealMaxnumInt > 1)
                    {
                        if (dealMaxnumInt == 1)
                        {
                            cell.Paragraphs[0].ParagraphFormat.Alignment = align;
                        }
                        else
                        {
                            cell.Paragraphs[0].ParagraphFormat.Alignment = multiAlign;
                        }
                    }
                }
                else
                {
                    //根据本次判断增加Word处理的方式和消除不正常的数据显示
                    int sizeOf = 0;
                    // Each run's width is rounded half away from zero and needs that width over
                    // columnNum lines, rounded up, with at least 1; at 7 per line, width 16 needs
                    // 3, width 7 needs 1, and width 3.5 rounds to 4 and needs 1.
                    foreach (Aspose.Word.Run item in runs)//
                    {
                        String runsTemp = item.GetText();
                        double iv = GetTextShowLength(runsTemp);
                        int CeilIv = (int)Math.Round(iv, MidpointRounding.AwayFromZero);
                        int iv1 = CeilIv < columnNum ? 1 : CeilIv / columnNum;
                        if (CeilIv > columnNum && CeilIv % columnNum != 0) iv1++;//筛选结果
                        sizeOf += iv1;
                    }
                    // If all lines fit, only exact spacing at MinLineSpace is set on every run's
                    // paragraph.
                    if (maxRowNum >= sizeOf)
                    {
                        foreach (Aspose.Word.Run item in runs)
                        {
                            item.ParentParagraph.ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                            item.ParentParagraph.ParagraphFormat.LineSpacing = MinLineSpace;
                        }
                    }
                    else//行高冲突处理
                    {
                        // Otherwise shrink: when the cell cannot hold that many lines at character
                        // height, the font drops 0.5 pt and spacing and capacities are recomputed;
                        // else spacing tightens by 1 pt. Runs that now wrap get MultiTextAlign
                        // during the recount.
                        while (maxRowNum < sizeOf)
                        {
                            int cellHight = (Int32)Math.Floor(CellCellHeight / StandardCharHeight);
                            if (cellHight < sizeOf)
                            {
                                FontSize -= valIndex;
                                _LinePaddTemp = FontSize > 6.5 ? 1 : 0.5;
                                LineSpace = GetLineSpace_ByFontSizeBySet(FontSize, useLineSpace);
                                StandardCharHeight = FontSize + 1;
                                MinLineSpace = LineSpace;
                                maxRowNum = (Int32)Math.Floor(CellCellHeight / MinLineSpace);
                                columnNum = (Int32)Math.Floor(CellCellWidth / (FontSize + _LinePaddTemp));
                            }
                            else
                            {
                                if (MinLineSpace >= StandardCharHeight)
                                {
                                    MinLineSpace -= 1;//当加字的时候   比如加了个字但是整行只写了50% 这时就要写个小于增加的那个字符数的单元格高度了
                                    maxRowNum = (Int32)Math.Floor(CellCellHeight / MinLineSpace);
                                }
                            }
                            //重新计算
                            sizeOf = 0;
                            foreach (Aspose.Word.Run item in runs)//
                            {
                                String runsTemp = item.GetText();
                                double iv = GetTextShowLength(runsTemp);
                                int CeilIv = (int)Math.Round(iv, MidpointRounding.AwayFromZero);
                                int iv1 = CeilIv < columnNum ? 1 : CeilIv / columnNum;
                                if (CeilIv > columnNum && CeilIv % columnNum != 0) iv1++;//筛选结果
                                sizeOf += iv1;
                                if (iv1 > 1) item.ParentParagraph.ParagraphFormat.Alignment = multiAlign;
                            }
                        }
                    }
                    // Font and spacing are rewritten only if the size differs from the configured
                    // FontSize or the spacing moved from its starting value.
                    if (FontSize != Convert.ToDouble(fsi.FieldStyle["FontSize"]) || MinLineSpace != tempLineSpace)
                    {
                        foreach (Aspose.Word.Run item in runs)
                        {
                            item.Font.Size = FontSize;
                            item.ParentParagraph.ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                            item.ParentParagraph.ParagraphFormat.LineSpacing = MinLineSpace;
                        }
                    }
                }
            }
      
        }
        /// <summary>
        /// 获取字体大小等设置
        /// </summary>
        /// <param name="fontsize"></param>
        /// <param name="useLineSpace"></param>
        /// <returns></returns>
        private static double GetLineSpace_ByFontSizeBySet(double fontsize, string useLineSpace)
        {
            // Maps font size to line spacing: above 9 and below 14 gives 15.5; 14 to 16 gives 31
            // when useLineSpace is 1, else size + 2 (15 gives 17); any other size, 9 and below or
            // above 16, gives 12.
            double ret = 12;
            if ((fontsize > 9 && fontsize < 14))
            {
                ret = 15.5;
            }
            if (fontsize >= 14 && fontsize <= 16)
            {
                ret = useLineSpace == "1" ? 31 : fontsize + 2;
            }
            return ret;
        }
        /// <summary>
        /// 修改简历的设置
        /// 自动调整行距
        /// </summary>
        /// <param name="fontsize"></param>
        /// <returns></returns>
        private static double GetLineSpaceInJianLi_ByFontSize(double fontsize)
        {
            // Same mapping as GetLineSpace_ByFontSizeBySet, except that 14 to 16 always gives size
            // + 2.
            double ret = 12;
            if (fontsize > 9 && fontsize < 14)
            {
                ret = 15.5;
            }
            if (fontsize >= 14 && fontsize <= 16)
            {
                ret = fontsize + 2;
            }
            return ret;
        }

        public static double DealSpeicalField(Cell cell, int columnNum, double rowNum, double maxRowNum, string name, string val, ref bool dealFont)
        {
            // Returns the text's display width and sets dealFont when it exceeds columnNum ×
            // maxRowNum. For an RDSJ value of width exactly 6 that does not fit on one line, it
            // also stores in the shared flag whether the first four characters are digits, and
            // forces dealFont when they are not.
            double strLength = GetTextShowLength(val);
            dealFont = strLength > columnNum * maxRowNum ? true : false;
            if (name == "RDSJ")//任职时间调整
            {
                if (columnNum < strLength)
                {
                    if (strLength == 6)
                    {
                        string chkV = val.Substring(0, 4);
                        string strRegex = @"\d{4}";
                        System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(strRegex);
                        System.Text.RegularExpressions.Match m = re.Match(chkV);
                        isMatchForRuDangShiJian = m.Success;
                        if (!(isMatchForRuDangShiJian)) { dealFont = true; }
                    }
                }
            }
            return strLength;
        }

        private static double GetTextShowLength(string text)
        {
            // Display width in full-width characters: the byte count in the system default
            // encoding, halved. Under a two-byte code page a CJK character counts 1 and an ASCII
            // character 0.5, so 2001年 gives 3; under a UTF-8 default a CJK character counts 1.5.
            double ret = System.Text.Encoding.Default.GetByteCount(text);
            ret = ret / 2;
            return ret;
        }
        /// <summary>
        /// 简历的专门设置
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="cell"></param>
        /// <param name="val"></param>
        /// <param name="fsi"></param>
        private static void SetJianLi(Document doc, Cell cell, string val, FieldStyleItem fsi)
        {
            //左边距
            double LeftPadding = Convert.ToDouble(fsi.FieldStyle["LeftPadding"]);
            //右边距
            double RightPadding = Convert.ToDouble(fsi.FieldStyle["RightPadding"]);
            //上边距
            double TopPadding = Convert.ToDouble(fsi.FieldStyle["TopPadding"]);
            //字号
            double FontSize = Convert.ToDouble(fsi.FieldStyle["FontSize"]);
            //行间距
            double LineSpace = GetLineSpaceInJianLi_ByFontSize(FontSize);
            //表格中标准字符高度
            double StandardCharHeight = FontSize + 1;

            // Fits the JL cell with hanging indents: each paragraph's first line is pulled back
            // nine character widths and the rest are indented that much plus LeftPadding. Rows
            // needed are estimated per line with GetRunRowCount and compared with how many
            // MinLineSpace lines fit in the row height minus 20 points minus 1.5 font sizes. The
            // font shrinks 0.5 pt or the spacing tightens 1 pt until they fit.
            double MinLineSpace = LineSpace;
            double _EachLineAdd = 0.5;

            //每个段落开始缩进字符数
            double LeftIndentNum = 9;
            //每个段落开始缩进的宽度
            double LeftIndent = LeftIndentNum * FontSize + LeftPadding;
            //每个段落右侧缩进
            double RightBlankRow = RightPadding;

            //单元格高度
            double CellCellHeight = cell.ParentRow.RowFormat.Height - 20;//减去间距

            //表格宽度
            double CellCellWidth = cell.CellFormat.Width;
            //行高冲突
            double _CellCellHeight = CellCellHeight - 1.5 * FontSize;
            // E.g. row height 400, font 12: usable 400 − 20 − 18 = 362, which at spacing 15.5
            // gives 23 lines. Cell width 300 with both paddings 0: indent 108, text width 192, so
            // 16 characters per line.
            int maxrownum = (Int32)Math.Floor(_CellCellHeight / MinLineSpace);
            //栏位处理
            int curRowMaxLength = (Int32)Math.Floor((CellCellWidth - FontSize) / FontSize);//减去字符FontSize设置首字缩进高度
            //段落文字可用宽度
            double TextWidth = CellCellWidth - LeftIndent - RightBlankRow;
            int textRowMaxLength = (Int32)Math.Floor(TextWidth / FontSize);
            int curtRowMinLength = 0;
            if (val != "")
            {
                string[] vals = val.Split('\r');
                for (int m = 0, vllength = vals.Length; m < vllength; m++)
                {
                    string temViteam = vals[m].Replace("\r", "");
                    // Each line first loses its leading 18 characters before its rows are counted;
                    // the recount inside the loop below drops 17 characters from each paragraph's
                    // text instead.
                    if (18 < temViteam.Length)
                        temViteam = temViteam.Substring(18);//减去数字
                    int r_rowcount = GetRunRowCount(temViteam, textRowMaxLength);
                    curtRowMinLength += r_rowcount;
                }
            }
            NodeCollection runs = cell.GetChildNodes(NodeType.Run, true);
            
            // The loop exits once the counted rows fit; each pass either shrinks the font or
            // tightens spacing, then recounts from the cell's current paragraphs with the new
            // indent and characters per line.
            while (maxrownum < curtRowMinLength)
            {
                double rowheight = (Int32)Math.Floor(_CellCellHeight / StandardCharHeight);
                if (rowheight < curtRowMinLength)
                {
                    FontSize -= _EachLineAdd;
                    LineSpace = GetLineSpaceInJianLi_ByFontSize(FontSize);
                    StandardCharHeight = FontSize + 1;
                    MinLineSpace = LineSpace;
                    maxrownum = (Int32)Math.Floor(_CellCellHeight / MinLineSpace);
                    curRowMaxLength = (Int32)Math.Floor((CellCellWidth - FontSize) / FontSize);

                }
                else
                {
                    if (MinLineSpace >= StandardCharHeight)
                    {
                        MinLineSpace -= 1;//当加字的时候   比如加了个字但是整行只写了50% 这时就要写个小于增加的那个字符数的单元格高度了
                        maxrownum = (Int32)Math.Floor(_CellCellHeight / MinLineSpace);
                    }
                }
                //重新计算
                curtRowMinLength = 0;
                LeftIndent = LeftIndentNum * FontSize + LeftPadding;
                TextWidth = CellCellWidth - LeftIndent - RightBlankRow;
                textRowMaxLength = (Int32)Math.Floor(TextWidth / FontSize);
                //循环节点
                foreach (Paragraph p in cell.Paragraphs)
                {
                    string t = "";
                    foreach (Aspose.Word.Run item in p.Runs)//
                    {
                        t += item.GetText();
                    }
                    if (t.Length > 17)
                        t = t.Substring(17);//去掉前面的一个数字和一个分隔符
                    int r_rowcount = GetRunRowCount(t, textRowMaxLength);
                    curtRowMinLength += r_rowcount;
                }
            }

            // Runs already in Arial keep their size; all others take the fitted size, and only
            // when it changed.
            string fontname = "Arial".ToLower();
            if (FontSize != Convert.ToDouble(fsi.FieldStyle["FontSize"]))
            {
                foreach (Aspose.Word.Run item in runs)
                {
                    if (item.Font.Name.ToLower() != fontname)
                    {
                        item.Font.Size = FontSize;
                    }
                }
            }
            
            // Indent, spacing and right indent are set on every paragraph; with nine indent
            // characters the first-line indent is pulled back a further 0.5 pt, and the first
            // paragraph gets TopPadding as space before.
            NodeCollection paras = cell.GetChildNodes(NodeType.Paragraph, true);
            foreach (Paragraph item in paras)
            {
                item.ParagraphFormat.SpaceAfterAuto = false;
                item.ParagraphFormat.SpaceBeforeAuto = false;
                item.ParagraphFormat.LeftIndent = LeftIndent;
                item.ParagraphFormat.FirstLineIndent = -FontSize * LeftIndentNum;
                if (LeftIndentNum > 8.5)
                    item.ParagraphFormat.FirstLineIndent = item.ParagraphFormat.FirstLineIndent - 0.5;
                item.ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                item.ParagraphFormat.LineSpacing = MinLineSpace;
                item.ParagraphFormat.RightIndent = RightBlankRow;
            }

            cell.Paragraphs[0].ParagraphFormat.SpaceBefore = TopPadding;
        }

        /// <summary>
        /// Counts the lines text needs at nowcolunNum character widths per line by walking
        /// characters and closing a line once the width reaches the limit; e.g. ten full-width
        /// characters at 4 per line split into 4, 4 and 2, giving 3. Text within one line returns
        /// 1. A line is then added for each adjacent pair where a date span seems split across the
        /// break and its year would overflow the final line.
        /// </summary>
        private static int GetRunRowCount(string text, double nowcolunNum)
        {
            int ret = 1;
            double length = GetTextShowLength(text);
            int _ilength = text.Length;
            if (length > nowcolunNum)
            {
                string r_dealresult = "";
                int r_I = 0; string _temPp = ""; string r_onecolumntext = "";
                #region
                while (r_I < _ilength)
                {
                    string str = (text.Substring(r_I, 1));
                    _temPp += str;
                    double r_totallength = GetTextShowLength(_temPp);
                    if (r_totallength < nowcolunNum)
                    {
                        r_onecolumntext = _temPp;
                    }
                    else
                    {
                        r_dealresult = r_dealresult == "" ? _temPp : r_dealresult + "|" + _temPp;
                        _temPp = "";
                        r_onecolumntext = "";
                    }
                    r_I = r_I + 1;
                }
                if (_temPp != "")
                {
                    r_dealresult = r_dealresult == "" ? _temPp : r_dealresult + "|" + _temPp;
                }
                #endregion

                string[] rl_results = r_dealresult.Split(new Char[] { '|' }); //原始子数组
                ret = rl_results.Length;


                #region 简历藏头处理
                for (int r = 0; r < rl_results.Length; r++)
                {
                    //单元格内有内容
                    if (r + 1 < rl_results.Length)
                    {
                        string c0c0left = rl_results[r];
                        string c1c1left = rl_results[r + 1];
                        string tem1tem1 = c0c0left + c1c1left;
                        // A window of 14 characters on each side of the break, or 15 when the
                        // joined text contains --, is tested with MatchDateAll; the year
                        // MatchDateSub finds in the left part, added to the width of the final
                        // line, decides the extra line.
                        int issum = 14;
                        if (tem1tem1.IndexOf("--") >= 0)
                            issum = 15;
                        if (c0c0left.Length > issum && c1c1left.Length >= issum)
                        {
                            string leftpart = c0c0left.Substring(c0c0left.Length - issum);
                            string dealresult = leftpart + c1c1left.Substring(0, issum);
                            string getvalue = "";
                            if (MatchDateAll(dealresult, ref getvalue))
                            {
                                //任意匹配到时间时，才对全部进行扫描
                                string getsubvalue = "";
                                if (MatchDateSub(leftpart, ref getsubvalue))
                                {
                                    //去除掉相关部分
                                    int substart = leftpart.IndexOf(getsubvalue);
                                    getsubvalue = leftpart.Substring(substart);
                                    double sublen = GetTextShowLength(getsubvalue);
                                    //再结合下一个字，如果长度大于设置长度，则归属到下一组子数组中
                                    string c00rlr = rl_results[rl_results.Length - 1];
                                    double rllen = GetTextShowLength(c00rlr);
                                    if ((rllen + sublen) > nowcolunNum)
                                        ret = ret + 1;
                                }
                            }
                        }
                    }
                }
                #endregion


            }
            else
            {
                ret = 1;
            }

            return ret;
        }
        /// <summary>
        /// Finds the first four-digit number from 1600 to 1999 in text, e.g. 1998 in 1998.07, and
        /// returns it through matchinfo, which is left untouched when nothing matches.
        /// </summary>
        public static bool MatchDateSub(string text, ref string matchinfo)
        {
            bool ret = false;
            string strRegex = @"(1[6-9]\d{2})";
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(strRegex);
            System.Text.RegularExpressions.Match m = r.Match(text);
            ret = m.Success;
            if (ret)
            {
                matchinfo = m.Groups[0].ToString();
            }
            return ret;
        }
        /// <summary>
        /// Matches a span such as 2001.09--2005.07: a year starting with 1 or 2, any one separator
        /// character, a month number as the pattern allows, one or more hyphens, then a second
        /// year, separator and month. The whole match is returned through matchinfo.
        /// </summary>
        public static bool MatchDateAll(string text, ref string matchinfo)
        {
            bool ret = false;
            string strRegex = @"(((1|2)\d{3}).(0?[13456789]|1[012])(-{1,})((1|2)\d{3}).(0?[13456789]|1[012]))";
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(strRegex);
            System.Text.RegularExpressions.Match m = r.Match(text);
            ret = m.Success;
            if (ret)
            {
                matchinfo = m.Groups[0].ToString();
            }
            return ret;
        }

        /// <summary>
        /// Shared by all calls and threads and starting true: DealSpeicalField writes it only for
        /// RDSJ values of width 6 that overflow a line, and CellFormat reads it, so a later cell
        /// can see the value left by an earlier one.
        /// </summary>
        private static bool isMatchForRuDangShiJian = true;


    }
}
