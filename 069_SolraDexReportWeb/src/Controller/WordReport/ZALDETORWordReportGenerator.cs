/*
 * Produces Word documents from templates with Aspose.Word. Merge fields are filled either from SQL
 * results described by a BindData string or from two given DataRows; then cells are fitted, tables
 * are built and a photo is placed. Every entry point merges the template, saves a GUID-named temp
 * copy, and has FillPicture or FillNoPicture reopen that copy, swap the photo placeholder and
 * write newFile; FillDataTable, when needed, also reads the temp copy before it is deleted.
 * FillSqlData leaves marker texts in the merged document ("name☆" plus SQL, "this is" plus a table
 * name, "not found ds:" plus a name) that EditWordStyle and FillDataTable look for later, so the
 * steps must run in that order. The only state kept between calls is the static
 * isMatchForRuDangShiJian flag and the connection settings FillSqlData assigns on Data.DataSource.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Aspose.Word;
using System.Drawing;
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Data.SqlClient;
using SolraDex.ezWeb;

namespace SolraDex.Report.Web.Controller.WordReport
{

    /// <summary>
    /// Every member is static and works on documents passed in or reopened from disk; nothing but
    /// isMatchForRuDangShiJian and the Data.DataSource settings written in FillSqlData outlives a
    /// call.
    /// </summary>
    public class ZALDETORWordReportGenerator
    {
		// 使用成都JAVA版本的word公共方法
		// 此方法目前是给管理干部click接口和PRG批量打印调用的
        public static void GenerateDoc(string templatePath, string newFile, string dataSource, string A00)
        {
            // The license object is created and SetLicense is called before any Document is built.
            // All the work then goes to the four-argument FillWordData. That overload passes an
            // empty database flag to FillPicture, so the photo lookup always uses the SGPicPath
            // and DBConStrGB settings.
            Aspose.Word.License license = new Aspose.Word.License();

            license.SetLicense((Stream)null);
            FillWordData(templatePath, newFile, dataSource, A00);
        }

        // 使用成都JAVA版本的word公共方法
		// 此方法目前是给企业管理干部PRG批量打印调用的
        public static void GenerateDoc(string templatePath, string newFile, string dataSource, string A00, string databaseflag, string hasPhoto)
        {
            // Same start as the overload above, but databaseflag and hasPhoto go on to the
            // six-argument FillWordData. There, a databaseflag of "2" picks the QY photo path and
            // connection string, and a hasPhoto of "1" is the only value that triggers a photo
            // lookup.
            Aspose.Word.License license = new Aspose.Word.License();

            license.SetLicense((Stream)null);
            FillWordData(templatePath, newFile, dataSource, A00, databaseflag, hasPhoto);
        }

        /// <summary>
        /// 用时间加后缀创建一个系统时间的文本文件
        /// </summary>
        /// <param name="details">写入的内容</param>     
        public static void newfile(string details)
        {

            // The file name is the current tick count, so each call writes a new file in a fixed
            // folder. File.AppendText creates the file; if the folder does not already exist, the
            // call throws.
            string filename = DateTime.Now.Ticks.ToString();
            string path = @"d:\111\" + filename + ".txt";//file存放的地址

            System.IO.StreamWriter sw = System.IO.File.AppendText(path);
            sw.WriteLine(details);
            sw.Flush();
            sw.Close();
        }

        /// <summary>
        /// 此方法由简历其它方式的打印调用
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="newFile"></param>
        /// <param name="isFirst"></param>
        /// <param name="unitName"></param>
        /// <param name="personData"></param>
        /// <param name="renmdr"></param>
        public static void Fill2MuWordData(string templatePath, string newFile, bool isFirst, string unitName, ref DataRow personData, ref DataRow renmdr)
        {
            #region 文件初始化
            // Fills a template from two in-memory rows instead of SQL. personData supplies most
            // fields; renmdr supplies the 任职机构名称 field and any column personData lacks. The
            // license is set before the Document is constructed, as in GenerateDoc.
            Aspose.Word.License license = new Aspose.Word.License();

            license.SetLicense((Stream)null);

            // FileShare.ReadWrite lets the template open even while other handles hold it. The
            // stream stays open until after the merged document has been saved to the temp file
            // below.
            FileStream fs = new FileStream(templatePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Document doc = new Document(fs);
            DocumentBuilder builder = new DocumentBuilder(doc);
            #endregion

            #region 打印数据
            // valuePairs must end with exactly one entry per name in arrFieldNames, in the same
            // order, because MailMerge.Execute pairs names and values by position; every branch
            // below adds exactly one value. fontCells stays empty here and is only handed on to
            // FillPicture.
            ArrayList valuePairs = new ArrayList();
            ArrayList fontCells = new ArrayList();

            // GetFieldNames returns the names in the order MailMerge.Execute expects them back,
            // including a name once for each time it appears in the template.
            string[] arrFieldNames = doc.MailMerge.GetFieldNames();
            foreach (string strNoChangeFilename in arrFieldNames)
            {
                string strFilename = strNoChangeFilename; //截取的字段名称

                // Field names without the data-source prefix are rewritten into the prefixed form,
                // so plain and prefixed fields share the parsing below. Commas become dots first.
                // For example, a plain field "A,B" becomes prefix + "main.0-A.B", meaning row 0
                // and column "A.B" of main.
                if (!strFilename.StartsWith(ReportConstant.DATASOURCE_PREFIX))
                {
                    string strLocalDSPerfix = ReportConstant.DATASOURCE_PREFIX + "main.";//数据集源名称
                    //打印增加不规范数据时改预案 .换，
                    strFilename = strFilename.Replace(",", ".");//替换数据类型为逗号的数据
                    // The literal "main." holds no '-', so the else branch is reached only if
                    // DATASOURCE_PREFIX itself contains one.
                    if (strLocalDSPerfix.IndexOf("-") < 0)
                    {
                        strFilename = strLocalDSPerfix + "0-" + strFilename;
                    }
                    else
                    {
                        strFilename = strLocalDSPerfix + strFilename;
                    }
                }

                // 先处理我们自己的加入的DATASOURCE
                int i = strFilename.IndexOf(".", 4);

                // i is the dot that ends the data-source name; the search starts at index 4 so the
                // prefix's own dot is skipped. Substring(3, i - 3) presumes a three-character
                // prefix such as the literal "ds." used in FillSqlData2. Example: "ds.main.0-Name"
                // gives i = 7, name "main" and remainder "0-Name".
                if (i > 0)
                {
                    //数据名称
                    string strDataSourceName = strFilename.Substring(3, i - 3);

                    // 查看是否调用列数
                    int j = strFilename.Substring(i + 1).IndexOf("-");

                    // j > 0 requires at least one row character before the '-'. The text before it
                    // is the row and the rest is the column, so "0-Name" yields row "0" and column
                    // "Name". A remainder starting with '-' gives j = 0 and falls to the "error no
                    // row col split" value.
                    if (j > 0)
                    {
                        string strDataRow = strFilename.Substring(i + 1).Substring(0, j);
                        string strDataCol = strFilename.Substring(i + 1).Substring(j + 1);

                        // int.Parse throws FormatException when the row part is not a number, and
                        // that ends the whole method. The row value is not used further: every
                        // value comes from the single personData or renmdr row.
                        int nRow = int.Parse(strDataRow);

                        // nCol stays -1 when the column part is not an integer, which selects the
                        // lookup by column name. A purely numeric column is not looked up in this
                        // method and merges the text "max column:".
                        int nCol = -1;

                        try
                        {
                            nCol = int.Parse(strDataCol);
                        }
                        catch
                        {
                        }
                        if (nCol < 0)
                        {
                            try
                            {

                                // The 任职机构名称 field is read from renmdr and filled only when
                                // isFirst is true. Other calls merge a single space, so the field
                                // is still replaced rather than left as a merge field.
                                if (strDataCol == "任职机构名称")
                                {
                                   
                                       if (isFirst)
                                       {
                                           valuePairs.Add(renmdr[strDataCol].ToString());
                                       }
                                       else
                                       {
                                           valuePairs.Add(" ");
                                       }
                                }
                                else
                                {
                                    // personData[strDataCol] throws ArgumentException when the row
                                    // has no such column, which sends control to the catch below.
                                    // The value is added as the raw object, so DBNull merges as
                                    // empty.
                                    valuePairs.Add(personData[strDataCol]);
                                }

                            }
                            catch
                            {
                                // A column name that held a comma in the template now holds a dot,
                                // so the part after the first dot is tried next; for example "A.B"
                                // is retried as "B". A name with no dot, or with a dot only at
                                // position 0, goes straight to renmdr.
                                if (strDataCol.IndexOf(".") > 0)
                                {
                                    strDataCol = strDataCol.Substring(strDataCol.IndexOf(".") + 1);
                                    try
                                    {

                                        if (strDataCol == "任职机构名称")
                                        {
                                           
                                                if (isFirst)
                                                {
                                                    valuePairs.Add(renmdr[strDataCol].ToString());
                                                }
                                                else
                                                {
                                                    valuePairs.Add(" ");
                                                }
                                        }
                                        else
                                        {
                                            valuePairs.Add(personData[strDataCol].ToString());
                                        }
                                        

                                    }
                                    catch
                                    {
                                        // Whatever personData lacks under the shortened name is
                                        // read from renmdr. If renmdr lacks it too, the exception
                                        // leaves the method, because no further catch surrounds
                                        // this lookup.
                                        valuePairs.Add(renmdr[strDataCol].ToString());
                                    }

                                }
                                else
                                {
                                    valuePairs.Add(renmdr[strDataCol].ToString());
                                }
                            }
                        }
                        else
                        {
                            valuePairs.Add("max column:");
                        }
                    }
                    else
                    {
                        // Reaching this branch leaves the literal text in the output document at
                        // the field's place, as do the "max column:" and "name error:" values.
                        valuePairs.Add("error no row col split");
                    }
                }
                else
                {
                    // Reached when no dot follows index 4. The rewritten field name is then shown
                    // in the document after "name error:".
                    valuePairs.Add("name error:" + strFilename);
                }

            }
            //执行data混合
            doc.MailMerge.Execute(arrFieldNames, valuePairs.ToArray());
            // Execute has already consumed the values, so clearing the list only drops its
            // references.
            valuePairs.Clear();
            #endregion

            #region 图片处理
            //图片 加入临时制作区域
            string newguid = System.Guid.NewGuid() + "";
            // The merged document is written to a GUID-named .doc under the application temp
            // folder because FillPicture reopens it from disk. The template stream is closed only
            // after this save.
            string tempFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + newguid + ".doc";
            doc.Save(tempFile);
            fs.Close();
            //获取模板的名称
            string[] tempNames = templatePath.Split('\\');
            // Takes the last backslash-separated segment and keeps the text before its first dot.
            // For example, "C:\tpl\gbrm_rmd_cwh.doc" gives "gbrm_rmd_cwh". A path written with
            // forward slashes is not split, and "a.b.doc" gives "a".
            string tempName = tempNames[tempNames.Length - 1];
            string[] tempName1 = tempName.Split('.');
            string templateFileName = tempName1[0];

            /*
             * 处理照片开始
             */
            FillPicture(newFile, personData["A00"] + "", "", tempFile, templateFileName, ref fontCells);

            // FillPicture has written newFile from the temp copy by now, so the copy can go. If
            // FillPicture throws, this delete is skipped and the temp file stays.
            File.Delete(tempFile);
            #endregion
        }

		/// <summary>
        /// 此方法由正处和副厅级的打印调用
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="newFile"></param>
        /// <param name="isFirst"></param>
        /// <param name="unitName"></param>
        /// <param name="mergeTitleField"></param>
        /// <param name="personData"></param>
        /// <param name="renmdr"></param>
        public static void FillMuWordData(string templatePath, string newFile, bool isFirst, string unitName, string mergeTitleField, ref DataRow personData, ref DataRow renmdr)
        {
            #region 文件初始化
            // Same merge and field parsing as Fill2MuWordData, with two differences. The
            // renmdr-only field is whichever one is named by mergeTitleField, and calls with
            // isFirst false merge an empty string instead of a space. Afterwards, paragraphs
            // holding only certain labels are removed for some templates.
            Aspose.Word.License license = new Aspose.Word.License();

            license.SetLicense((Stream)null);

            FileStream fs = new FileStream(templatePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Document doc = new Document(fs);
            DocumentBuilder builder = new DocumentBuilder(doc);
            #endregion

            #region 打印数据
            // As in Fill2MuWordData, exactly one value per field name, in field order.
            ArrayList valuePairs = new ArrayList();
            ArrayList fontCells = new ArrayList();

            string[] arrFieldNames = doc.MailMerge.GetFieldNames();
            foreach (string strNoChangeFilename in arrFieldNames)
            {
                string strFilename = strNoChangeFilename; //截取的字段名称

                if (!strFilename.StartsWith(ReportConstant.DATASOURCE_PREFIX))
                {
                    string strLocalDSPerfix = ReportConstant.DATASOURCE_PREFIX + "main.";//数据集源名称
                    //打印增加不规范数据时改预案 .换，
                    strFilename = strFilename.Replace(",", ".");//替换数据类型为逗号的数据
                    if (strLocalDSPerfix.IndexOf("-") < 0)
                    {
                        strFilename = strLocalDSPerfix + "0-" + strFilename;
                    }
                    else
                    {
                        strFilename = strLocalDSPerfix + strFilename;
                    }
                }

                // 先处理我们自己的加入的DATASOURCE
                int i = strFilename.IndexOf(".", 4);

                // Parsing is identical to Fill2MuWordData: text after the prefix up to the dot
                // from index 4 is the source name, and the part after that dot is split at its
                // first '-' into row and column.
                if (i > 0)
                {
                    //数据名称
                    string strDataSourceName = strFilename.Substring(3, i - 3);

                    // 查看是否调用列数
                    int j = strFilename.Substring(i + 1).IndexOf("-");

                    if (j > 0)
                    {
                        string strDataRow = strFilename.Substring(i + 1).Substring(0, j);
                        string strDataCol = strFilename.Substring(i + 1).Substring(j + 1);

                        int nRow = int.Parse(strDataRow);

                        int nCol = -1;

                        try
                        {
                            nCol = int.Parse(strDataCol);
                        }
                        catch
                        {
                        }
                        if (nCol < 0)
                        {
                            try
                            {                           
                                // Only the field whose name equals mergeTitleField is read from
                                // renmdr. If mergeTitleField matches no template column, every
                                // field is tried in personData first and reaches renmdr only
                                // through the catch.
                                if (strDataCol == mergeTitleField)
                                {

                                    if (isFirst)
                                    {
                                        valuePairs.Add(renmdr[strDataCol].ToString());
                                    }
                                    else
                                    {
                                        valuePairs.Add("");
                                    }                                    
                                }
                                else
                                {
                                    valuePairs.Add(personData[strDataCol]);
                                }

                            }
                            catch
                            {
                                if (strDataCol.IndexOf(".") > 0)
                                {
                                    strDataCol = strDataCol.Substring(strDataCol.IndexOf(".") + 1);
                                    try
                                    {
                                        if (strDataCol == mergeTitleField)
                                        {
                                            if (isFirst)
                                            {
                                                valuePairs.Add(renmdr[strDataCol].ToString());
                                            }
                                            else
                                            {
                                                valuePairs.Add("");
                                            }                                          
                                        }
                                        else
                                        {
                                            valuePairs.Add(personData[strDataCol].ToString());
                                        }
                                        
                                    }
                                    catch
                                    {
                                        valuePairs.Add(renmdr[strDataCol].ToString());
                                    }
                                }
                                else
                                {
                                    valuePairs.Add(renmdr[strDataCol].ToString());
                                }
                            }
                        }
                        else
                        {
                            valuePairs.Add("max column:");
                        }
                    }
                    else
                    {
                        valuePairs.Add("error no row col split");
                    }
                }
                else
                {
                    valuePairs.Add("name error:" + strFilename);
                }

            }
            //执行data混合
            doc.MailMerge.Execute(arrFieldNames, valuePairs.ToArray());
            valuePairs.Clear();
            #endregion
            #region 主要不足的特定处理
            // The cleanup below runs when the template path contains any of these names. The test
            // is a substring match on the whole path, so a folder name containing one of them
            // triggers it too.
            if (templatePath.Contains("gbrm_jbcl_rmly")
                || templatePath.Contains("gbrm_rmd_bwh_ydj")
                || templatePath.Contains("gbrm_rmd_cwh")
                || templatePath.Contains("gbrm_rmd_zxsjhb")
                || templatePath.Contains("gbrm_rmd_bzbgh")
                || templatePath.Contains("gbrm_rmd_ztynh_ydj"))

            {
                //正副处级 任免理由、下一步工作、民主推荐情况、民主测评情况、考察谈话情况、
                //任前公示情况 如果为空则需要整段去掉
                Body body = doc.Sections[0].Body;
                // Only the first section's body is searched. "//Paragraph" selects paragraphs at
                // any depth, including those inside table cells.
                NodeList paraList = body.SelectNodes("//Paragraph");
                if (paraList.Count > 0)
                {
                    for (int i = 0; i < paraList.Count; i++)
                    {
                        // Text is compared after dropping \r and \f. A paragraph is therefore
                        // removed only when it holds nothing but one of these labels; a label
                        // followed by any text, even a space, is kept.
                        string txt = paraList[i].GetText().Replace("\r", "").Replace("\f","");
                        switch (txt)
                        {
                            case "任免理由：":
                                paraList[i].Remove();
                                break;
                            case "下一步工作：":
                                paraList[i].Remove();
                                break;
                            case "民主推荐情况：":
                                paraList[i].Remove();
                                break;
                            case "民主测评情况：":
                                paraList[i].Remove();
                                break;
                            case "考察谈话情况：":
                                paraList[i].Remove();
                                break;
                            case "任前公示情况：":
                                paraList[i].Remove();
                                break;
                            case "纪委意见：":
                                paraList[i].Remove();
                                break;
                            case "主要不足：":
                                paraList[i].Remove();
                                break;
                        }
                        
                    }
                }
            }
            #endregion
            #region 图片处理
            //图片 加入临时制作区域
            string newguid = System.Guid.NewGuid() + "";
            // Same temp-file step as in Fill2MuWordData: the merged document must be on disk
            // before FillPicture reopens it, and the template stream closes only after the save.
            string tempFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + newguid + ".doc";
            doc.Save(tempFile);
            fs.Close();
            //获取模板的名称
            string[] tempNames = templatePath.Split('\\');
            string tempName = tempNames[tempNames.Length - 1];
            string[] tempName1 = tempName.Split('.');
            string templateFileName = tempName1[0];

            /*
             * 处理照片开始
             */
            //打印报名表的时候通过人员标识获取图片
            string userid = personData["A00"]+"";
            // For the gbrm_rmd_bzbgh_Bz template, the photo is looked up by the PersonID column
            // instead of A00; either value is passed to FillPicture as its A00 query parameter.
            // Concatenating with "" turns DBNull or null into an empty string.
            if (templateFileName == "gbrm_rmd_bzbgh_Bz")
                userid=personData["PersonID"]+"";
            // The empty databaseflag makes FillPicture use the SGPicPath and DBConStrGB settings.
            FillPicture(newFile, userid,
                        "", tempFile, templateFileName, ref fontCells);
            //删除本地的副本
            File.Delete(tempFile);
            #endregion
        }


        #region 填充别的数据库的图片
        /// <summary>
        /// 获取Word数据源信息
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="newFile"></param>
        /// <param name="dataSource"></param>
        /// <param name="A00"></param>
        public static void FillWordData(string templatePath, string newFile, string dataSource, string A00)
        {
            #region 文件初始化
            // The template is read through a stream, and dataSource is parsed by
            // BindData.LoadFromString. bd then supplies the SQL per data source and the per-item
            // settings that FillSqlData and EditWordStyle read.
            FileStream fs = new FileStream(templatePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Document doc = new Document(fs);

            BindData bd = new BindData();
            bd.LoadFromString(dataSource);
            #endregion

            #region 打印数据
            ArrayList fontCells = new ArrayList();
            bool havetbl = false;
            ArrayList arrSqlDataSource = new ArrayList();
            ArrayList tblTables = new ArrayList();

            string[] tempNames = templatePath.Split('\\');
            string tempName = tempNames[tempNames.Length - 1];
            string[] tempName1 = tempName.Split('.');
            string templateFileName = tempName1[0];

            // Order matters here. FillSqlData performs the merge and leaves the ☆ table markers
            // and the "not found ds:" entries in fontCells, and EditWordStyle then searches the
            // merged text for them. havetbl, arrSqlDataSource and tblTables come back filled for
            // FillDataTable.
            FillSqlData(doc, bd, ref fontCells, ref havetbl, ref arrSqlDataSource, ref tblTables);
            EditWordStyle(doc, bd, templateFileName, ref fontCells);
            #endregion

            //图片
            string newguid = System.Guid.NewGuid() + "";
            // The styled document is saved to a GUID-named temp .doc, because the photo step and
            // FillDataTable both reopen it from disk.
            string tempFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + newguid + ".doc";
            doc.Save(tempFile);
            fs.Close();


            //          2010/02/01 简历表格出现空白问题处理（原因：表（main）字段为中文字段存在  .符号 ）
            if (A00.Length != 36)
            {
                // Guid.ToString() in its default format is 36 characters long, so an A00 of any
                // other length is replaced with a new random GUID before the photo query.
                A00 = System.Guid.NewGuid() + "";
            }
            
            // FillPicture reads the temp file and writes newFile. Here databaseflag is always
            // empty, so the GB settings apply.
            FillPicture(newFile, A00,"", tempFile, templateFileName, ref fontCells);

            if (havetbl)
            {
                // FillDataTable reads the same temp file, so it must run before the delete below.
                // It saves its own result as newFile as well.
                FillDataTable(newFile, tempFile, ref arrSqlDataSource, ref tblTables);
            }
            File.Delete(tempFile);
        }
        #endregion
     

        #region 填充干部中心人信息的图片
        /// <summary>
        /// 获取Word数据源信息
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="newFile"></param>
        /// <param name="dataSource"></param>
        /// <param name="A00"></param>
        public static void FillWordData(string templatePath, string newFile, string dataSource, string A00,string databaseflag,string hasPhoto)
        {
            #region 文件初始化
            FileStream fs = new FileStream(templatePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Document doc = new Document(fs);

            BindData bd = new BindData();
            bd.LoadFromString(dataSource);
            #endregion

            #region 打印数据
            ArrayList fontCells = new ArrayList();
            bool havetbl = false;
            ArrayList arrSqlDataSource = new ArrayList();
            ArrayList tblTables = new ArrayList();

            // FillSqlData runs first here too, because the style step and the table step both
            // depend on the markers it merges.
            FillSqlData(doc, bd, ref fontCells, ref havetbl, ref arrSqlDataSource, ref tblTables); //修改的数据填充方法，可以兼容复杂模版


            //获取模板的名称
            string[] tempNames = templatePath.Split('\\');
            string tempName = tempNames[tempNames.Length - 1];
            string[] tempName1 = tempName.Split('.');
            string templateFileName = tempName1[0];
            // When BindData carries FieldStyleItems, the per-cell layout in EditWordStyleByXML
            // replaces the marker-driven EditWordStyle. In that case the fontCells entries
            // collected by FillSqlData are not consulted.
            if (bd.FieldStyleItems.Count > 0)
            {
                EditWordStyleByXML(doc, bd);
            }
            else
            {
                EditWordStyle(doc, bd, templateFileName, ref fontCells);
            }

            // Same label-only paragraph cleanup as FillMuWordData, but the path list differs.
            // "gbrm_rmd_bwh" also matches any path containing gbrm_rmd_bwh_ydj, and gbrm_jbcl_rmly
            // is not in the list.
            if (templatePath.Contains("gbrm_rmd_bwh")
                || templatePath.Contains("gbrm_rmd_cwh")
                || templatePath.Contains("gbrm_rmd_zxsjhb")
                || templatePath.Contains("gbrm_rmd_bzbgh")
                || templatePath.Contains("gbrm_rmd_ztynh_ydj"))
            {
                //正副处级 任免理由、下一步工作、民主推荐情况、民主测评情况、考察谈话情况、
                //任前公示情况 如果为空则需要整段去掉
                Body body = doc.Sections[0].Body;
                NodeList paraList = body.SelectNodes("//Paragraph");
                if (paraList.Count > 0)
                {
                    for (int i = 0; i < paraList.Count; i++)
                    {
                        string txt = paraList[i].GetText().Replace("\r", "").Replace("\f", "");
                        switch (txt)
                        {
                            case "任免理由：":
                                paraList[i].Remove();
                                break;
                            case "下一步工作：":
                                paraList[i].Remove();
                                break;
                            case "民主推荐情况：":
                                paraList[i].Remove();
                                break;
                            case "民主测评情况：":
                                paraList[i].Remove();
                                break;
                            case "考察谈话情况：":
                                paraList[i].Remove();
                                break;
                            case "任前公示情况：":
                                paraList[i].Remove();
                                break;
                            case "纪委意见：":
                                paraList[i].Remove();
                                break;
                            case "主要不足：":
                                paraList[i].Remove();
                                break;
                        }

                    }
                }
            }
            #endregion

            //图片
            string newguid = System.Guid.NewGuid() + "";
            string tempFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + newguid + ".doc";
            doc.Save(tempFile);
            fs.Close();


            //          2010/02/01 简历表格出现空白问题处理（原因：表（main）字段为中文字段存在  .符号 ）
            if (A00.Length != 36)
            {
                A00 = System.Guid.NewGuid() + "";
            }

            // Only a hasPhoto of "1" queries the photo database. Any other value, including null,
            // goes to FillNoPicture, which performs no A01 query.
            if(hasPhoto=="1")
            {
                    //number 0是没有图片 1是有图片的
                    //这里根据旧照片的连接允许图片的右下角盖住“干部工作证号的
                    //旧的方法可以参照成都的word打印方式 
                    /*
                     * 处理照片开始
                     */
                    FillPicture(newFile, A00,databaseflag,tempFile, templateFileName, ref fontCells);
            }
            else
            {
                //这是没有的图片的情况
                 FillNoPicture(newFile, A00, tempFile, templateFileName, ref fontCells);
            }

            if (havetbl)
            {
                FillDataTable(newFile, tempFile, ref arrSqlDataSource, ref tblTables);
            }
            File.Delete(tempFile);
        }
        #endregion
        


        #region XML替换方式 Word替换方式 不使用domain试用于审核警示录等非在职履历报表  使用XML来替换正则表达式 p标记文本框   (仅支持table与文本内容替换替换，  模版格式：表格文本框  TextBox:字段名）


        /// <summary>
        /// 报表使用的新方法 以便解决目前不知和如何解析的问题
        /// Aspose不支持查找word对象中的TagPr 标记 只能使用新方法
        /// Aspose支持的是文本  word支持忽略TagPr 标记对象 
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="bd"></param>
        /// <param name="TemplateName"></param>
        /// <param name="_ftext"></param>
        public static void EditWordStyle(Document doc, BindData bd, string TemplateName, ref ArrayList _ftext)
        {
            // Walks every Run in the first section body and applies two independent checks to
            // each. A run containing ☆ is turned into a table filled by SQL. A run containing one
            // of the _ftext entries triggers font fitting for the rest of its table cell.
            DocumentBuilder builder = new DocumentBuilder(doc);
            Body body = doc.Sections[0].Body;
            NodeList nodeRunList = body.SelectNodes("//Run");
            if (nodeRunList.Count > 0)
            {
                for (int i = 0; i < nodeRunList.Count; i++)
                {
                    string nodeRunTxt = nodeRunList[i].GetText();
                    // The ☆ text comes from FillSqlData, which merges name + "☆" + a line break +
                    // SQL for data sources whose item has IsTable "1". The marker paragraph yields
                    // the table name, and the paragraph after it holds the SQL.
                    if (nodeRunTxt.Contains("☆"))
                    {
                        #region 绘制社会关系表格
                        //社会关系表格DataTable特殊处理
                        string tableName = nodeRunTxt.Replace("☆", "");
                        Paragraph run = (Paragraph)nodeRunList[i].ParentNode;
                        Paragraph rightParagraph = (Paragraph)run.NextSibling;
                        // ReplaceWordSign strips the paragraph's line-break and cell-end control
                        // characters, leaving the SQL on one line.
                        string Sql = ReplaceWordSign(rightParagraph.GetText());
                        // tempDate is the column width in points whenever ColWidth is empty.
                        // Example: ColWidth "60,120" gives the first column 60 and the second 120;
                        // an empty ColWidth gives every column 100.
                        string tempDate = "100";
                        builder.MoveTo(run);
                        // The SQL taken from the document is executed as written.
                        // Data.DataSource.ManualConfig and ManualConnStr still hold the values
                        // FillSqlData assigned last.
                        System.Data.DataTable dt = Data.DataSource.ExecuteQuery(Sql);
                        builder.CellFormat.LeftPadding = 0;
                        rightParagraph.ParagraphFormat.LeftIndent = 0;
                        rightParagraph.ParagraphFormat.RightIndent = 0;                         // 设置表格距离右边界的距离
                        rightParagraph.ParagraphFormat.FirstLineIndent = 0;
                        builder.StartTable();
                        builder.RowFormat.AllowAutoFit = true;  // 表格自动适应列宽
                        //table名字
                        //对应列名
                        string fontSize = GetDataSourceItems2(bd, tableName).FontSize;
                        // GetDataSourceItems2 returns null when no DataSourceItem has this name,
                        // so every ☆ table needs a configured item. Its LineWidth must also parse
                        // as an int, or int.Parse throws.
                        string colWidth = GetDataSourceItems2(bd, tableName).ColWidth;

                        builder.CellFormat.Borders.Color = Color.Black;
                        builder.CellFormat.Borders.LineWidth = int.Parse(GetDataSourceItems2(bd, tableName).LineWidth);
                        builder.CellFormat.Borders.LineStyle = LineStyle.Single;

                        builder.CellFormat.LeftPadding = 0;
                        builder.CellFormat.RightPadding = 0;

                        //设置垂直对齐方式
                        builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;

                        // Splitting on commas gives one width per column, in column order.
                        string[] twidth = colWidth.Split(',');
                        int m = 0;

                        if (dt.Rows.Count > 0)
                        {
                            // The header row of column names is written only when the query
                            // returned rows and the item's IsHaveHead is exactly the string
                            // "true". Data rows follow in either case.
                            if (GetDataSourceItems2(bd, tableName).IsHaveHead == "true")
                            {
                                foreach (DataColumn dc in dt.Columns)
                                {
                                    if (colWidth != "")
                                    {
                                        m++;
                                        // m counts columns from 1, so twidth[m - 1] is the width
                                        // of the current column. With an empty ColWidth, the
                                        // previous tempDate, initially "100", stays in use.
                                        tempDate = twidth[m - 1];
                                    }
                                    builder.InsertCell();

                                    builder.CellFormat.Width = double.Parse(tempDate);
                                    builder.Write(dc.ColumnName);
                                }
                                builder.EndRow();
                            }
                        }

                        foreach (DataRow dr in dt.Rows)
                        {
                            // v restarts at 0 for each data row, so the widths line up by column
                            // in every row.
                            int v = 0;
                            foreach (DataColumn dc in dt.Columns)
                            {
                                if (colWidth != "")
                                {
                                    v++;
                                    tempDate = twidth[v - 1];
                                }
                                builder.InsertCell();

                                builder.CellFormat.Width = double.Parse(tempDate);
                                builder.Write(dr[dc].ToString());
                            }
                            builder.EndRow();
                        }
                        builder.EndTable();

                        // Once the table is built, the marker run, the SQL paragraph and the
                        // marker paragraph are all removed, leaving only the table at that place.
                        nodeRunList[i].Remove();
                        rightParagraph.Remove();
                        run.Remove();
                        #endregion

                    }
                    // _temptext collects the text of the content paragraphs for one fitting pass.
                    // It is recreated for every run, so nothing carries over between runs.
                    ArrayList _temptext = new ArrayList();
                    if (_ftext.Count > 0)
                    {
                        for (int j = 0; j < _ftext.Count; j++)
                        {
                            // Each _ftext entry is matched as a substring of the run text.
                            // FillSqlData adds "not found ds:" + name for every field whose data
                            // source has no stored result and merges the same text, so the run
                            // showing it is found here. The part after ':' becomes the cell name
                            // for GetFontSize; for example, "not found ds:mainJ" gives "mainJ".
                            if (nodeRunTxt.Contains(_ftext[j] + ""))
                            {
                                string[] _text = _ftext[j].ToString().Split(':');
                                string _cellName = _text[1];

                                //cell换行问题处理-替换练习经历

                                Paragraph paragraph = (Paragraph)nodeRunList[i].ParentNode;
                                builder.MoveTo(paragraph);

                                // The casts presume the marker paragraph sits directly in a table
                                // cell, whose parent is a row. A marker outside a table throws
                                // InvalidCastException.
                                Row row = (Row)paragraph.ParentNode.ParentNode;
                                Cell cell = (Cell)paragraph.ParentNode;

                                //获取高度
                                double rowHeight = row.RowFormat.Height;
                                //获取宽度
                                double cellwidth = cell.CellFormat.Width;

                                //从前一段落向后循环取出Cell中的段落
                                if (paragraph.IsInCell)
                                {
                                    //获得下一各兄弟段落节点
                                    Paragraph sibling = (Paragraph)paragraph.NextSibling;
                                    //获取当前Cell
                                    Node parentCell = sibling.ParentNode;
                                    // The paragraphs after the marker are counted and their text
                                    // gathered, up to but not including the cell's end paragraph.
                                    // At least one paragraph must follow the marker in the same
                                    // cell, or the sibling access fails.
                                    int paraCount = 0;
                                    //除去要替换的文本之外，需要替换的所有段落放入链表中
                                    while (!(sibling.IsEndOfCell) && sibling.IsInCell && sibling.ParentNode == parentCell)
                                    {
                                        paraCount++;
                                        //取出段落中的文本
                                        string text = sibling.GetText();
                                        // When a space appears after position 0, only the text
                                        // from that space on is kept for measuring. Example:
                                        // "2001.09 teacher\r" is measured as " teacher\r".
                                        int index = text.IndexOf(' ');
                                        if (index > 0)
                                        {
                                            text = text.Substring(index);
                                        }
                                        _temptext.Add(text);
                                        sibling = (Paragraph)sibling.NextSibling;

                                    }
                                    //调用自动调整字号的算法

                                    Hashtable _ht = GetFontSize(paraCount, rowHeight, TemplateName, cellwidth, _cellName, ref _temptext);

                                    // GetFontSize returns 0 for both values when no configured
                                    // size fits the estimated line count. These values are applied
                                    // as they are.
                                    double _fsize = (double)_ht["fontsize"];
                                    double _linespc = (double)_ht["linespacing"];
                                    sibling = (Paragraph)paragraph.NextSibling;
                                    for (; !(sibling.IsEndOfCell) && sibling.IsInCell
                                        && sibling.ParentNode == parentCell; sibling = (Paragraph)sibling.NextSibling)
                                    {
                                        foreach (Node nodeRun in sibling.ChildNodes)
                                        {
                                            // Every child of these paragraphs is cast to Run, so a
                                            // paragraph holding any other inline node, such as a
                                            // field or a shape, throws here.
                                            Run run = (Run)nodeRun;
                                            run.Font.Size = _fsize;

                                        }
                                        // For mainJ, the paragraph gets a hanging indent of nine
                                        // times the font size; at size 10, that is a left indent
                                        // of 90 with the first line pulled back by 90.
                                        if (_cellName == "mainJ")
                                        { 
                                            //履历内容
                                            sibling.ParagraphFormat.SpaceAfterAuto = false;
                                            sibling.ParagraphFormat.SpaceBeforeAuto = false;
                                            sibling.ParagraphFormat.LeftIndent = _fsize * 9;//设置左缩进
                                            sibling.ParagraphFormat.FirstLineIndent = -_fsize * 9;//将第一行缩进
                                        }
                                        sibling.ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                                        sibling.ParagraphFormat.LineSpacing = _linespc;
                                    }
                                    // The walk stops at the cell's last paragraph, and that
                                    // paragraph is removed too. The marker's own paragraph is
                                    // removed just below.
                                    if (sibling.IsEndOfCell)
                                    {
                                        sibling.Remove();
                                    }
                                }

                                // Removal happens for every matching _ftext entry, whether or not
                                // the paragraph was in a cell.
                                nodeRunList[i].ParentNode.Remove();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Fill Photo的方法
        /// <summary>
        /// 不填充图片
        /// </summary>
        /// <param name="newFile"></param>
        /// <param name="A00"></param>
        /// <param name="tempFile"></param>
        /// <param name="temName"></param>
        /// <param name="_ftext"></param>
        public static void FillNoPicture(string newFile, string A00, string tempFile, string temName, ref ArrayList _ftext)
        {
            // The call amounts to InsertImage with an empty placeholder and ishavepic false.
            // InsertImage still downloads the default image in that case, replaces nothing, and
            // saves the temp document as newFile.
            string appTempPath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;

            //复制文件到应用程序的路径
            string fileName = tempFile;
            
            //是否有图片

            bool ishavepic = false;

            //内容图片
            string imageFilePath = "";
            string imageReplace = "";

            InsertImage(fileName, imageReplace, imageFilePath, newFile, temName, ishavepic, ref _ftext);
        }

        /// <summary>
        /// 填充图片
        /// </summary>
        /// <param name="newFile"></param>
        /// <param name="A00"></param>
        /// <param name="databaseflag"></param>
        /// <param name="tempFile"></param>
        /// <param name="temName"></param>
        /// <param name="_ftext"></param>
        public static void FillPicture(string newFile, string A00, string databaseflag, string tempFile, string temName, ref ArrayList _ftext)
        {
            // Looks up the photo file name for A00 in table A01, checks that the photo URL
            // answers, and hands the result to InsertImage. Every path calls InsertImage exactly
            // once, so newFile is always written.
            string appTempPath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;

            //复制文件到应用程序的路径
            string fileName = tempFile;
            
            //是否有图片

            string imgUrl = "";
            string connStr = "";
            // A databaseflag of "2" selects the QY photo base URL and connection string. Any other
            // value, including "" and null, selects SGPicPath and DBConStrGB.
            if (databaseflag == "2")
            {
                imgUrl = ConfigurationManager.AppSettings["QYPicPath"];
                connStr = ConfigurationManager.AppSettings["DBConStrQY"];//连接字符串
            }
            else
            {
                imgUrl = ConfigurationManager.AppSettings["SGPicPath"];
                connStr = ConfigurationManager.AppSettings["DBConStrGB"];//连接字符串
            }

            SqlConnection cnn = new SqlConnection(connStr);

            // The value is sent as a parameter, and rows with a null or empty BJXA0106 are
            // filtered out, so any row returned here has text. A null A00 is sent as an empty
            // string.
            SqlDataAdapter da = new SqlDataAdapter("select BJXA0106 from A01  where a00 =@A00 and BJXA0106 is not null and BJXA0106!=''", cnn);
            da.SelectCommand.Parameters.AddWithValue("@A00", A00 ?? "");

            DataSet ds = new DataSet();
            // SqlDataAdapter.Fill opens the closed connection itself and closes it again when
            // done.
            da.Fill(ds, "Pic");
            DataTable myTable = ds.Tables["Pic"];

            bool ishavepic;

            string imageReplace = "";
            string imageFilePath = "";
            //判断表是否有内容判断图片信息 应该加入
            if (myTable.Rows.Count > 0)
            {
                // Only the first row is used. Its value plays two roles: it is the text
                // InsertImage searches for in the document, and it is the file name appended to
                // imgUrl.
                imageReplace = myTable.Rows[0][0].ToString();

                // The photo URL is the configured base plus the stored value, joined with no
                // separator. The base setting must therefore already end with whatever separator
                // the URL needs.
                bool ischeckurl = GetPhotoUrl(imgUrl + myTable.Rows[0][0].ToString());

                if (imageReplace != "" & ischeckurl == true)
                {
                    ishavepic = true;
                    imageFilePath = imgUrl + myTable.Rows[0][0].ToString();
                    InsertImage(fileName, imageReplace, imageFilePath, newFile, temName, ishavepic, ref _ftext);
                }
                else
                {
                    // When the photo URL does not answer, ishavepic is false but imageReplace
                    // still holds the stored value. InsertImage then places the default image
                    // wherever that text appears.
                    ishavepic = false;
                    imageFilePath = myTable.Rows[0][0].ToString();
                    InsertImage(fileName, imageReplace, imageFilePath, newFile, temName, ishavepic, ref _ftext);
                }
            }
            else
            {
                // With no A01 row, imageReplace stays empty and InsertImage replaces nothing.
                ishavepic = false;
                InsertImage(fileName, imageReplace, imageFilePath, newFile, temName, ishavepic, ref _ftext);
            }
        }

        /// <summary>
        /// 确认是否存在图片
        /// </summary>
        /// <param name="URL"></param>
        /// <returns></returns>
        public static Boolean GetPhotoUrl(String URL)
        {
            // Any exception yields false: a timeout after 5000 ms, a refused connection, a
            // malformed URL, or an HTTP error status that WebRequest raises as WebException. Any
            // response at all yields true and is disposed at once.
            try
            {
                WebRequest mywr = System.Net.WebRequest.Create(URL);
                mywr.Timeout = 5000;
                using (WebResponse wr = mywr.GetResponse())
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 插入图片
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="imageReplace"></param>
        /// <param name="imageFilePath"></param>
        public static void InsertImage(string filename, string imageReplace, string imageFilePath, string newFile, string tempName, bool ishavepic, ref ArrayList fontCell)
        {
            //可以修改图片属性
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // Reopens the temp document and swaps each run whose text contains imageReplace,
            // compared in lower case, for an image. The result is then saved as newFile.
            Document doc = new Document(fs);
            DocumentBuilder builder = new DocumentBuilder(doc);

            Body body = doc.Sections[0].Body;
            // doc.SelectNodes searches the whole document, not only the first section whose body
            // is held in body.
            NodeList nodeRunList = doc.SelectNodes("//Run");
            if (ishavepic)
            {
                for (int i = 0; i < nodeRunList.Count; i++)
                {
                    string nodeRunTxt = nodeRunList[i].GetText();
                    if (nodeRunTxt.ToLower().Contains(imageReplace.ToLower()))
                    {
                        // The builder is moved to the matching run so the image lands there. The
                        // run itself is removed after the insert.
                        builder.MoveTo(nodeRunList[i]);

                        // The URL is checked again for every match, so each replacement makes one
                        // more request before the download.
                        if (GetPhotoUrl(imageFilePath))
                        {
                            Image myimg = urlGetImage(imageFilePath);
                            // The image is inserted 80 wide and 110 high, whatever its own size.
                            builder.InsertImage(myimg, 80, 110, null);//将图片插入Word

                        }
                        else
                        {
                            Aspose.Word.Table table = (Aspose.Word.Table)nodeRunList[i].ParentNode.ParentNode.ParentNode.ParentNode;
                        }

                        nodeRunList[i].Remove();
                    }
                }
            }
            else
            {

                // Without a confirmed photo, a fixed image file under SGPicPath is used. It is
                // downloaded before imageReplace is checked, so the request happens even when
                // there is nothing to replace, and a failed download throws out of the method.
                imageFilePath = ConfigurationManager.AppSettings["SGPicPath"] + "{00000000-0000-0000-0000-000000000001}.jpg";
                Image myimg = urlGetImage(imageFilePath);


                // An empty imageReplace means there is no text to look for, and the document is
                // saved unchanged.
                if (imageReplace != "")
                {
                    //可以修改图片属性
                    for (int i = 0; i < nodeRunList.Count; i++)
                    {
                        string nodeRunTxt = nodeRunList[i].GetText();
                        if (nodeRunTxt.ToLower().Contains(imageReplace.ToLower()))
                        {
                            builder.MoveTo(nodeRunList[i]);

                            if (GetPhotoUrl(imageFilePath))
                            {
                                builder.InsertImage(myimg, 80, 110, null); //将图片插入Word
                            }
                            else
                            {
                                Aspose.Word.Table table = (Aspose.Word.Table)nodeRunList[i].ParentNode.ParentNode.ParentNode.ParentNode;
                            }

                            nodeRunList[i].Remove();
                        }
                    }
                }
            }
            // Any existing output file is deleted before saving. The temp file's stream is closed
            // only after the save.
            if (File.Exists(newFile)) File.Delete(newFile);
            doc.Save(newFile);
            fs.Close();

            // A full garbage collection runs after every save.
            System.GC.Collect();

        }

        /// <summary>
        /// 从URL获取图片
        /// </summary>
        /// <param name="imagesurl1"></param>
        /// <returns></returns>
        private static Image urlGetImage(string imagesurl1)
        {
            // Downloads the URL and decodes the response body with Image.FromStream. Any network
            // or format failure reaches the caller, since nothing here catches it.
            Image img = null;
            WebRequest webreq = WebRequest.Create(imagesurl1);
            WebResponse webres = webreq.GetResponse();
            using (Stream stream = webres.GetResponseStream())
            {
                img = Image.FromStream(stream);
                return img;
            }
        }
        #endregion

        #region 更改模版的字体大小和行距
        /// <summary>
        /// 获取当前字体尺寸，自动调整尺寸
        /// </summary>
        /// <param name="num">行数</param>
        /// <param name="tName">module名称</param>
        /// <param name="cName">cell名称</param>
        /// <returns></returns>
        public static Hashtable GetFontSize(int num, double rowHeight, string tName, double cellwidth, string cName, ref ArrayList content)
        {
            //从数据库里面读取默认字体大小尺寸
            string sql = "select sotf.* from S_Output_Template_Formate sotf left join S_Output_Template sot on sot.id = sotf.templateid where sot.templateName = '" + EscapeSqlValue(tName) + "' and sotf.CellName='" + EscapeSqlValue(cName) + "' order by fontsize desc";

            // Candidate sizes for this template and cell come back largest first. The first row
            // whose estimated line count fits its LineNum wins, which gives the largest size that
            // fits. Template and cell names pass through EscapeSqlValue before being placed in the
            // quoted literals.
            System.Data.DataTable dt = Data.DataSource.ExecuteQuery(sql);

            double _fontSize = 0;
            double _lineSpacing = 0;
            double _rowheight = 0;
           
            // With no rows, or with no row that fits, both results stay 0.
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    int rows = 0;


                    for (int i = 0; i < content.Count; i++)
                    {
                        double rowLength = 0;
                        double cellLength = 0;
                        // For mainJ, the usable width is the cell width less 15 times the size,
                        // and each character counts as half the size; elsewhere the whole width is
                        // used, and each character counts as the full size. Example at width 400
                        // and size 10: mainJ gives 250 and 5 per character, so 50 characters take
                        // 250/250 = 1 line; otherwise 500/400 gives 1, plus 1 for the remainder,
                        // so 2 lines.
                        if (dr["CellName"] + "" == "mainJ")
                        {
                            //履历长度 = 单元格宽度 -  字号*15
                            rowLength = cellwidth - double.Parse(dr["FontSize"] + "") * 15;

                            //字符总长度=6号字符*长度
                            cellLength = (content[i].ToString().Trim('\r').Length) * double.Parse(dr["FontSize"] + "") * 0.5 + 0;
                        }
                        else
                        {
                            //单元格长度
                            rowLength = cellwidth;

                            //字符总长度
                            cellLength = (content[i].ToString().Trim('\r').Length) * double.Parse(dr["FontSize"] + "");
                        }

                        //一行
                        int totalCount = (int)(cellLength / rowLength);

                        // The remainder test rounds partial lines up.
                        if (cellLength % rowLength > 0)
                            totalCount += 1;
                        // A paragraph that is exactly "\r" trims to length 0, giving 0 lines
                        // above, and is counted as one line here.
                        if (content[i] + "" == "\r")
                        {
                            totalCount = totalCount + 1;
                        }

                        rows = rows + totalCount;
                    }
                    string lineNum = dr["LineNum"] + "";
                    // LineNum is the most lines the cell allows at this size. int.Parse throws if
                    // the value is empty or not a number.
                    if (rows <= int.Parse(lineNum))
                    {
                        _fontSize = double.Parse(dr["FontSize"] + "");
                        string lineSpc = dr["LineSpace"] + "";
                        _lineSpacing = double.Parse(lineSpc);
                        break;
                    }
                }
            }
            Hashtable ht = new Hashtable();
            // The keys are exactly "fontsize" and "linespacing", each holding a boxed double;
            // EditWordStyle unboxes them with (double) casts.
            ht.Add("fontsize", _fontSize);
            ht.Add("linespacing", _lineSpacing);
            return ht;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Null becomes an empty string and each single quote is doubled, so the value stays
            // inside the quoted SQL literal it is placed in.
            return (value ?? "").Replace("'", "''");
        }
        #endregion

        #region 处理sql语句中的数据
        /// <summary>
        /// Runs every SQL in bd.DataSource once, keeping each result DataTable by name, then builds
        /// one merge value per template field and executes the mail merge. Besides plain values it
        /// leaves markers for later steps: name + "☆" + SQL for tables that EditWordStyle draws,
        /// and "this is" + table name for FillDataTable, whose names and SQL come back through
        /// tblText and arrsql at matching indexes. havetbl becomes true only when such a field
        /// exists.
        /// </summary>
        public static void FillSqlData(Document doc, BindData bd, ref ArrayList fontText, ref bool havetbl, ref ArrayList arrsql, ref ArrayList tblText)
        {
            Hashtable _dtHashTable = new Hashtable();
            //使用新的获取datasource sql返回方式
            foreach (string name in bd.DataSource.Keys)
            {
                // Before each query, ManualConfig is reset and then set again, with the connection
                // string from ModuleConfig.ConStr, when a DataSourceItem of the same name has a
                // non-empty ConString. Appending "" turns a null lookup into an empty string. The
                // values set for the last key stay assigned after the loop.
                Data.DataSource.ManualConfig = false;
                Data.DataSource.ManualConnStr = "";
                for (int i = 0; i < bd.DataSourceItems.Count; i++)
                {
                    DataSourceItem dsi = (DataSourceItem)bd.DataSourceItems[i];
                    if (dsi.Name == name && dsi.ConString != "")
                    {
                        Data.DataSource.ManualConfig = true;

                        Data.DataSource.ManualConnStr = ModuleConfig.ConStr[dsi.ConString] + "";
                        break;
                    }
                }  

                // A null SQL becomes an empty string. Each query runs exactly once, however many
                // fields use its result.
                _dtHashTable[name] = Data.DataSource.ExecuteQuery(bd.DataSource[name] + "");
            }


            // As in the other merges, arrValuePairs must hold one value per field name, in order,
            // because Execute pairs them by position.
            string[] arrFieldNames = doc.MailMerge.GetFieldNames();
            ArrayList arrValuePairs = new ArrayList();
            //替换模版中定义的要替换的文本信息
            foreach (string strNoChangeFilename in arrFieldNames)
            {
                string strFilename = strNoChangeFilename;

                if (!strFilename.StartsWith(ReportConstant.DATASOURCE_PREFIX))
                {
                    string strLocalDSPerfix = ReportConstant.DATASOURCE_PREFIX + "main.";
                    strFilename = strFilename.Replace(",", ".");

                    if (strLocalDSPerfix.IndexOf("-") < 0)
                    {
                        strFilename = strLocalDSPerfix + "0-" + strFilename;
                    }
                    else
                    {
                        strFilename = strLocalDSPerfix + strFilename;
                    }
                }

                // A field with "maintbl" anywhere after position 0 is a table placeholder.
                // Example: "ds.maintbl1" gives table name "maintbl1" and merges "this is
                // maintbl1"; FillDataTable later finds that run by the name and puts the query
                // result there.
                if (strFilename.IndexOf("maintbl") > 0)
                {
                    string tableName = strFilename.Substring(3, strFilename.Length - 3);
                    arrValuePairs.Add("this is " + tableName);
                    // tblText and arrsql are appended together, so index j in one always matches
                    // index j in the other.
                    tblText.Add(tableName);//表名
                    arrsql.Add(bd.DataSource[tableName].ToString());//表对应的SQL语句
                    havetbl = true;
                }
                else
                {
                    // 先处理我们自己的加入的DATASOURCE
                    int i = strFilename.IndexOf(".", 4);

                    if (i > 0)
                    {
                        //数据名称
                        string strDataSourceName = strFilename.Substring(3, i - 3);

                        //查看改SQL是否已经被取过了 如果被取过了那么久不进行第二次查找

                        if (_dtHashTable[strDataSourceName] == null)
                        {
                            // A name with no stored result is merged as "not found ds:" + name,
                            // and the same text goes into fontText. This happens when
                            // bd.DataSource has no such key or its query returned null.
                            // EditWordStyle uses those fontText entries to find the cell to fit.
                            arrValuePairs.Add("not found ds:" + strDataSourceName);
                            fontText.Add("not found ds:" + strDataSourceName);
                        }
                        else
                        {
                            #region　如果模版中含有数据集名称名称已被定义“TABLE“字段
                            // When the matching DataSourceItem has IsTable "1", the field merges
                            // the name, ☆, a line break and that item's SQL instead of a value;
                            // EditWordStyle draws the table later. GetDataSourceItems2 returns
                            // null without a matching item, so a data source with a result but no
                            // item fails here.
                            if (GetDataSourceItems2(bd, strDataSourceName).IsTable == "1")
                            {
                                string keytableName = strDataSourceName + "☆\r\n" + GetDataSourceItems2(bd, strDataSourceName).SQL;
                                arrValuePairs.Add(keytableName);
                            }
                            #endregion


                            #region 默认处理
                            else
                            {
                                System.Data.DataTable dtDataSetSource = _dtHashTable[strDataSourceName] as System.Data.DataTable;

                                /*
                                     
                                 * 处理数据源中的sql语句   取出对应字段数据
                                 */
                                /*****语句判断用逻辑判断可提高效率   beglin*******/
                                // 查看是否调用列数
                                int j = strFilename.Substring(i + 1).IndexOf("-");

                                if (j > 0)
                                {
                                    string strDataRow = strFilename.Substring(i + 1).Substring(0, j);
                                    string strDataCol = strFilename.Substring(i + 1).Substring(j + 1);

                                    int nRow = int.Parse(strDataRow);
                                    int nCol = -1;
                                    try
                                    {
                                        nCol = int.Parse(strDataCol);
                                    }
                                    catch
                                    {

                                    }


                                    // A row index beyond the result gives an empty value, so an
                                    // empty query result simply blanks its fields.
                                    if (dtDataSetSource.Rows.Count > nRow)
                                    {
                                        if (nCol < 0)
                                        {
                                            try
                                            {
                                                // A cell holding the text "data not Exist" is merged
                                                // as empty. Any other value, DBNull included, is
                                                // added as the raw object.
                                                if (dtDataSetSource.Rows[nRow][strDataCol] + "" == "data not Exist")
                                                {
                                                    arrValuePairs.Add("");
                                                }

                                                else
                                                {
                                                    arrValuePairs.Add(dtDataSetSource.Rows[nRow][strDataCol]);
                                                }
                                                ;
                                            }
                                            catch
                                            {
                                                // Same fallback as the in-memory merges: a column
                                                // name holding a dot is retried with the part after
                                                // its first dot. If that also fails, "not found
                                                // column" plus the name is merged.
                                                if (strDataCol.IndexOf(".") > 0)
                                                {
                                                    strDataCol = strDataCol.Substring(strDataCol.IndexOf(".") + 1);
                                                    try
                                                    {
                                                        //这个地方因为后期以及出现有9999 的字符 但是程序默认的书SQL中拿到的数据是 data not Exist 导致有乱码
                                                        if (dtDataSetSource.Rows[nRow][strDataCol] + "" == "data not Exist")
                                                        {
                                                            arrValuePairs.Add("");
                                                        }

                                                        else
                                                        {
                                                            arrValuePairs.Add(dtDataSetSource.Rows[nRow][strDataCol]);
                                                        }
                                                        ;

                                                    }
                                                    catch
                                                    {
                                                        arrValuePairs.Add("not found column " + strDataCol);
                                                    }

                                                }
                                                else
                                                {
                                                    arrValuePairs.Add("not found column " + strDataCol);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A numeric column reads the cell by position. An
                                            // index past the last column merges "max column:" with
                                            // the column count, for example "max column:5".
                                            if (dtDataSetSource.Columns.Count > nCol)
                                            {
                                                if (dtDataSetSource.Rows[nRow][nCol] + "" == "data not Exist")
                                                {
                                                    arrValuePairs.Add("");
                                                }

                                                else
                                                {
                                                    arrValuePairs.Add(dtDataSetSource.Rows[nRow][nCol]);
                                                }
                                                ;


                                            }
                                            else
                                            {
                                                arrValuePairs.Add("max column:" + dtDataSetSource.Columns.Count);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Rows.Count not greater than nRow covers both an empty
                                        // result and a row index past the end.
                                        arrValuePairs.Add("");
                                    }

                                }
                                else
                                {
                                    arrValuePairs.Add("error no row col split");
                                }
                                /*****语句判断用逻辑判断可提高效率   end*******/
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        arrValuePairs.Add("name error:" + strFilename);
                    }
                }
            }

            //加Data并且插入到对应文本域中
            doc.MailMerge.Execute(arrFieldNames, arrValuePairs.ToArray());
        }


        /// <summary>
        /// 获取数据源模版配置明细信息
        /// </summary>
        /// <param name="bd"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static DataSourceItem GetDataSourceItems2(BindData bd, string name)
        {
            // A linear search by exact name: the first match wins, and null means no item has that
            // name.
            foreach (DataSourceItem dsi in bd.DataSourceItems)
            {
                if (dsi.Name == name)
                {
                    return dsi;
                }
            }
            return null;
        }
        #endregion

        #region Datatable字段输出
        /// <summary>
        /// Reopens the temp document. For each run whose text contains one of the table names from
        /// FillSqlData, it runs the SQL stored at the same index and builds a table with one header
        /// row of column names and one row per record. The marker paragraph is then removed, and
        /// the document is saved as newFile.
        /// </summary>
        public static void FillDataTable(string newFile, string tempfile, ref ArrayList arrsql, ref ArrayList tbltext)
        {
            FileStream fs = new FileStream(tempfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Document doc = new Document(fs);
            DocumentBuilder builder = new DocumentBuilder(doc);

            Body body = doc.Sections[0].Body;
            NodeList nodeRunList = doc.SelectNodes("//Run");
            for (int i = 0; i < nodeRunList.Count; i++)
            {
                string nodeRunTxt = nodeRunList[i].GetText();
                if (tbltext.Count > 0)
                {
                    for (int j = 0; j < tbltext.Count; j++)
                    {
                        if (nodeRunTxt.Contains(tbltext[j] + ""))
                        {

                            //cell换行问题处理-替换练习经历

                            Paragraph paragraph = (Paragraph)nodeRunList[i].ParentNode;
                            builder.MoveTo(paragraph);
                            // Only a marker inside a table cell gets a table. Elsewhere the marker
                            // paragraph is simply removed below.
                            if (paragraph.IsInCell)
                            {
                                //获得下一各兄弟段落节点
                                Paragraph sibling = (Paragraph)paragraph.NextSibling;

                                // arrsql[j] is the SQL that FillSqlData stored together with
                                // tbltext[j].
                                System.Data.DataTable dt = Data.DataSource.ExecuteQuery(arrsql[j].ToString());

                                // The builder moves to the paragraph after the marker, and the
                                // table is built there. The cell must therefore hold at least one
                                // more paragraph after the marker.
                                builder.MoveTo(sibling);
                                builder.CellFormat.LeftPadding = 0;
                                sibling.ParagraphFormat.LeftIndent = 0;
                                sibling.ParagraphFormat.RightIndent = 0;                         // 设置表格距离右边界的距离
                                sibling.ParagraphFormat.FirstLineIndent = 0;
                                builder.StartTable();
                                builder.RowFormat.AllowAutoFit = true;  // 表格自动适应列宽

                                // Font size and column widths are always read from the
                                // configuration of template "gbjyxxgl", whatever template is being
                                // printed; only the table name varies.
                                string sql = "select top 1 sotd.* from S_Output_Template_DataTable sotd left join S_Output_Template sot on sot.id = sotd.templateid where sot.templateName = 'gbjyxxgl' and sotd.DataTable='" + EscapeSqlValue(tbltext[j].ToString()) + "'";

                                DataTable dtfonttype = Data.DataSource.ExecuteQuery(sql);
                                string fontSize = string.Empty;
                                string colWidth = string.Empty;
                                // Without a configuration row, the first width is 72 points and
                                // the font size is left unchanged. colWidth stays empty, so no
                                // per-column width follows.
                                if (dtfonttype.Rows.Count > 0)
                                {
                                    fontSize = dtfonttype.Rows[0]["FontSize"].ToString();
                                    colWidth = dtfonttype.Rows[0]["ColWidth"].ToString();
                                    builder.Font.Size = double.Parse(fontSize);
                                }
                                else
                                {
                                    builder.CellFormat.Width = 72;
                                }

                                builder.CellFormat.LeftPadding = 2;
                                builder.CellFormat.RightPadding = 2;

                                //设置垂直对齐方式
                                builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;

                                string[] twidth = colWidth.Split(',');
                                int m = 0;

                                if (dt.Rows.Count > 0)
                                {
                                    foreach (DataColumn dc in dt.Columns)
                                    {

                                        m++;
                                        builder.InsertCell();

                                        // A width is set only for a column with a non-blank
                                        // ColWidth entry; other columns keep the width last set.
                                        // Example: with "50,80", a third column stays at 80.
                                        if (m <= twidth.Length && twidth[m - 1].Trim() != "")
                                            builder.CellFormat.Width = double.Parse(twidth[m - 1]);
                                        builder.Write(dc.ColumnName);
                                    }
                                    builder.EndRow();
                                }

                                foreach (DataRow dr in dt.Rows)
                                {
                                    int v = 0;
                                    foreach (DataColumn dc in dt.Columns)
                                    {

                                        v++;
                                        builder.InsertCell();

                                        if (v <= twidth.Length && twidth[v - 1].Trim() != "")
                                            builder.CellFormat.Width = double.Parse(twidth[v - 1]);
                                        builder.Write(dr[dc] + "");
                                    }
                                    builder.EndRow();
                                }
                                builder.EndTable();
                            }

                            // The marker paragraph is removed whether or not a table was built.
                            nodeRunList[i].ParentNode.Remove();

                        }
                    }
                }
            }
            if (File.Exists(newFile)) File.Delete(newFile);
            doc.Save(newFile);
            fs.Close();
        }
        #endregion

        #region 处理sql语句中的数据-成都JAVA语言方式
        /// <summary>
        /// An alternative merge that requires the "main" data source to return exactly one row.
        /// Fields starting with "ds." are parsed with a numeric row and column; all other fields
        /// are read by column name from that row. With zero or several main rows, no merge happens
        /// and the fields stay in place.
        /// </summary>
        public static void FillSqlData2(Document doc, BindData bd)
        {
            Hashtable _dtHashTable = new Hashtable();
            //使用新的获取datasource sql返回方式
            foreach (string name in bd.DataSource.Keys)
            {
                // No per-source connection settings are applied before these queries, unlike in
                // FillSqlData.
                _dtHashTable[name] = Data.DataSource.ExecuteQuery(bd.DataSource[name] + "");
            }

            // A missing "main" key gives null here, and the Rows access below then throws.
            System.Data.DataTable dtMain = _dtHashTable["main"] as System.Data.DataTable;

            // Together the two tests amount to exactly one row.
            if (dtMain.Rows.Count > 0 && dtMain.Rows.Count == 1)
            {
                System.Collections.IList arrValue = new System.Collections.ArrayList();
                // arrValue holds main's column names, so Contains can test a name before dr is
                // indexed with it.
                foreach (DataColumn dc in dtMain.Columns)
                {
                    arrValue.Add(dc.ColumnName);
                }


                DataRow dr = dtMain.Rows[0];

                string[] arrFieldNames = doc.MailMerge.GetFieldNames();
                ArrayList arrValuePairs = new ArrayList();
                foreach (string strFilename in arrFieldNames)
                {
                    if (strFilename.StartsWith("ds."))
                    {
                        int i = strFilename.IndexOf(".", 4);
                        if (i > 0)
                        {
                            //数据名称
                            string strDataSourceName = strFilename.Substring(3, i - 3);

                            if (_dtHashTable[strDataSourceName] == null)
                            {
                                arrValuePairs.Add("not found ds:" + strDataSourceName);
                            }
                            else
                            {
                                System.Data.DataTable dtDataSetSource = _dtHashTable[strDataSourceName] as System.Data.DataTable;
                                /*
                                 * 处理数据源中的sql语句   取出对应字段数据
                                 */
                                /*****语句判断用逻辑判断可提高效率   beglin*******/
                                // 查看是否调用列数
                                int j = strFilename.Substring(i + 1).IndexOf("-");

                                if (j > 0)
                                {
                                    string strDataRow = strFilename.Substring(i + 1).Substring(0, j);
                                    string strDataCol = strFilename.Substring(i + 1).Substring(j + 1);
                                    int nRow = int.Parse(strDataRow);
                                    // Both parts must be integers. A column given by name, as in
                                    // "ds.main.0-Name", makes int.Parse throw FormatException.
                                    int nCol = int.Parse(strDataCol);

                                    if (dtDataSetSource.Rows.Count > nRow)
                                    {
                                        if (dtDataSetSource.Columns.Count > nCol)
                                            arrValuePairs.Add(dtDataSetSource.Rows[nRow][nCol]);
                                        else
                                        {
                                            arrValuePairs.Add("max column:" + dtDataSetSource.Columns.Count);
                                        }
                                    }
                                    else
                                    {
                                        arrValuePairs.Add("");
                                    }
                                }
                                else
                                {
                                    arrValuePairs.Add("error no row col split");
                                }
                                /*****语句判断用逻辑判断可提高效率   end*******/
                            }
                        }
                        else
                        {
                            arrValuePairs.Add("name error:" + strFilename);
                        }
                    }
                    else
                    {
                        // Commas become dots, and the full name is tried as a column; failing
                        // that, the part after the first dot is tried. For example, "A,B" tries
                        // "A.B" and then "B".
                        string strFilename2 = strFilename.Replace(",", ".");
                        if (arrValue.Contains(strFilename2))
                        {
                            arrValuePairs.Add(dr[strFilename2]);
                        }
                        else
                        {
                            int j = strFilename2.IndexOf(".");
                            if (j > 0)
                            {
                                string col = strFilename2.Substring(j + 1);
                                if (arrValue.Contains(col))
                                    arrValuePairs.Add(dr[col]);
                                else
                                    arrValuePairs.Add("not found column " + col);
                            }
                            else
                            {
                                arrValuePairs.Add("not found column " + strFilename2);
                            }
                        }

                    }




                }
                doc.MailMerge.Execute(arrFieldNames, arrValuePairs.ToArray());
            }

        }

        /// <summary>
        /// Fills the first table in the document from dt. One deep copy of the table's first row is
        /// appended per record. Then cell k of table row j receives dt[j][k] in a new Run that
        /// copies the font of that cell's first paragraph. Rows are filled from index 0, so the
        /// data starts in the original first row.
        /// </summary>
        public static void SetTopic(Document doc, DataTable dt)//2010/2/24 新增dt.Row.count><10 情况的格式调整
        {

            // With isDeep true, GetChild finds the first table at any depth. A document without a
            // table gives null, and the loop below throws when dt has rows.
            Table table = (Table)doc.GetChild(NodeType.Table, 0, true);
            DocumentBuilder builder = new DocumentBuilder(doc);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Clone(true) copies the row together with its cells and content, so every
                // appended row carries the first row's formatting and text.
                Node itemRow = (Node)table.FirstRow.Clone(true);
                table.AppendChild(itemRow);
            }

            for (int j = 0; j < dt.Rows.Count; j++)
            {
                for (int k = 0; k < dt.Columns.Count; k++)
                {
                    Run nrun = new Run(doc, dt.Rows[j][k] + "");
                    // Name, size and colour are copied one by one so the inserted text looks like
                    // the text already in the cell.
                    Aspose.Word.Font nfont = table.Rows[j].Cells[k].FirstParagraph.Font;
                    nrun.Font.Name = nfont.Name;
                    nrun.Font.Size = nfont.Size;
                    nrun.Font.Color = nfont.Color;

                    table.Rows[j].Cells[k].FirstParagraph.AppendChild(nrun);

                }
            }
            // For 10 or fewer records, 10 − n "\r\n" pairs are appended to the first cell of the
            // table's last row; 7 records add 3 pairs, and exactly 10 add an empty Run. The font
            // is taken from row n, cell 0.
            if (dt.Rows.Count <= 10)
            {
                string str = "";
                for (int i = 1; i <= 10 - dt.Rows.Count; i++)
                {
                    str = str + "\r\n";
                }
                Run nrun = new Run(doc, str);
                Aspose.Word.Font nfont = table.Rows[dt.Rows.Count].Cells[0].FirstParagraph.Font;
                nrun.Font.Name = nfont.Name;
                nrun.Font.Size = nfont.Size;
                nrun.Font.Color = nfont.Color;
                table.Rows[table.Rows.Count - 1].Cells[0].FirstParagraph.AppendChild(nrun);
            }

        }

        #endregion

        #region Excel参数获取并且动态配置方式 JAVA方式 不适用==================》使用XML方式赋值=>EditWordStyleByXML
        /// <summary>
        /// Proccess UTF-8 String To Normal BeforeSave to Xml
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static string ReplaceWordSign(string str)
        {
            // Removes \r, \n and \a, the control characters that paragraph text from a table cell
            // may carry, leaving a single line.
            string _res = str.Replace("\r", "").Replace("\n", "").Replace("\a", "");
            return _res;
        }
        /// <summary>
        /// 这个地方以后可以优化的地方需要在提出！
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="bd"></param>
        public static void EditWordStyleByXML(Document doc, BindData bd)
        {
            // For each FieldStyleItem, the cell is located by the Table, RowIndex and CellIndex
            // values in its FieldStyle, and its text is fitted by CellFormat. Items named "JL" are
            // then also laid out by SetJianLi.
            DocumentBuilder builder = new DocumentBuilder(doc);
            Body body = doc.Sections[0].Body;

            //象city能力 其他表格是可以这个样式的 小组成员可以这么处理
            //背景 日期 日期 历程 出生日期 奖惩 年度考核 任免 纪律处分等循环使用13次不需要处理
            List<Table> wtTables = new List<Table>();
            // The loop bound is the number of tables directly in the first body, while
            // GetChild(..., t, true) counts tables in the whole document in document order, nested
            // ones included. A FieldStyle Table index refers to that document order.
            for (int t = 0; t < body.Tables.Count; t++)
            {
                Table tab = (Table)doc.GetChild(NodeType.Table, t, true);
                wtTables.Add(tab);
            }

            int rowIndex = 0;
            int cellIndex = 0;
            int tableIndex = 0;

            for (int h = 0, len = bd.FieldStyleItems.Count; h < len; h++)
            {
                FieldStyleItem fsi = (FieldStyleItem)bd.FieldStyleItems[h];
                // Convert.ToInt16 throws for a non-numeric value, and indexes past the list, row
                // or cell counts throw as well.
                tableIndex = Convert.ToInt16(fsi.FieldStyle["Table"]);
                rowIndex = Convert.ToInt16(fsi.FieldStyle["RowIndex"]);
                cellIndex = Convert.ToInt16(fsi.FieldStyle["CellIndex"]);

                Cell cell = wtTables[tableIndex].Rows[rowIndex].Cells[cellIndex];
                // cell.GetText() supplies the cell's current text, after the merge, as the value
                // to measure.
                CellFormat(doc, cell, cell.GetText(), fsi);
                //简历需要排版 并且需要将返回的两个值（一个是25排版 另外一个是23排版）
                if (fsi.Name == "JL")
                {
                    //自动排版调整字体字号行距
                    SetJianLi(doc, cell, cell.GetText(), fsi);
                }
            }
        }

        /// <summary>
        /// Cell赋值 Row值赋值 对应适用于30+中的正文赋值
        /// 通过XML进行赋值 目前JAVA是用的Excel赋值 不知道如何获取对应数据
        /// 设置该CELL格式以及设置该CELL中的文字格式
        /// </summary>
        /// <param name="cell"></param>
        private static void CellFormat(Document doc, Cell cell, string val, FieldStyleItem fsi)
        {

            //基础设置
            double _reduceNum = 0.5;//动态减少的字号增量


            //Cell段落对齐方式 明度/numPragraph 选择排版以及水平选择排版/horizPragraph 选择排版
            ParagraphAlignment _defaultHorizPargraph = (ParagraphAlignment)System.Enum.Parse(typeof(ParagraphAlignment), fsi.FieldStyle["TextAlign"]);
            // Fits one cell's text by shrinking the font size and tightening the exact line
            // spacing until an estimated text length fits the cell's lines and characters per
            // line. Lengths come from GetTextShowLength. TextAlign and MultiTextAlign must be
            // names of ParagraphAlignment members, or Enum.Parse throws; they are applied to
            // one-line and multi-line results respectively.
            ParagraphAlignment _defaultNumPargraph = (ParagraphAlignment)System.Enum.Parse(typeof(ParagraphAlignment), fsi.FieldStyle["MultiTextAlign"]);
            //垂直居中方式
            CellVerticalAlignment _VAlign = (CellVerticalAlignment)System.Enum.Parse(typeof(CellVerticalAlignment), "Center");

            //获取左右上下边距等
            double leftPadding = Convert.ToDouble(fsi.FieldStyle["LeftPadding"]);
            double rightPadding = Convert.ToDouble(fsi.FieldStyle["RightPadding"]);
            double topPadding = Convert.ToDouble(fsi.FieldStyle["TopPadding"]);
            double bottomPadding = Convert.ToDouble(fsi.FieldStyle["BottomPadding"]);
            //行距设置97年之前上千行和以后
            string isUseLineSpace = fsi.FieldStyle["useLineSpace"];

            //字体大小
            double cellFontSize = Convert.ToDouble(fsi.FieldStyle["FontSize"]);
            //动态减少的字创
            double reduceNum = cellFontSize > 6.5 ? 1 : 0.5;
            //根据Cell获取行距
            double tempLineSpace = GetLineSpace_ByFontSizeBySet(cellFontSize, isUseLineSpace);
            //设置行距的初始化值
            double lineSpace = cellFontSize + 1;//
            //获取行高   如果当前为代表格式化
            double rowHeight = fsi.FieldStyle["isDoubleSize"] == "true" ? cell.ParentRow.RowFormat.Height * 2 : cell.ParentRow.RowFormat.Height;
            //信息表 　高度乘以２
            double oldRowHeight = rowHeight;

            // rowHeight has been doubled when isDoubleSize is "true"; now only the top padding is
            // subtracted. Example: a row height of 30 doubled to 60 with top padding 0 stays 60.
            rowHeight = rowHeight - topPadding;//获取实际行高（减去padding高度）
            //获取实际列宽（减去左右padding）
            double cellWidth = cell.CellFormat.Width - leftPadding - rightPadding;
            // The starting spacing is the line space for the size, capped at the whole-point floor
            // of the usable height.
            double spacing = tempLineSpace > rowHeight ? (int)Math.Floor(rowHeight) : tempLineSpace;//段落的间距=>程序+不映响print图片时的行间距
            //20150617不影响print图片产生行间距 bystart
            double beginLineSpacing = spacing;//保存最先行间距用于后期赋值使用
            //20150617不影响print图片产生行间距 by end

            //计算一行可以容纳的汉字数量和单元格可以容纳的行数
            int numberOfColumn = (int)Math.Floor(cellWidth / (cellFontSize + reduceNum));//一行的汉字数量取整//改＝》宽度方式判断很重要
            // Example: FontSize 12, cell width 100 with paddings 2 and 2, height 60. The usable
            // width is 96 and reduceNum is 1, so 96 / 13 gives 7 characters per line; the spacing
            // is 15.5, so 60 / 15.5 gives 3 lines.
            int numberOfRow = (int)Math.Floor(rowHeight / spacing);//一列的行数
            //获取该Cell中所有段落内容//加上的话数据是正确的
            NodeCollection nds = cell.GetChildNodes(NodeType.Run, true);
            // A cell with no runs is left untouched. A single run takes the one-paragraph fitting
            // path; several runs take the per-paragraph path further down.
            if (nds.Count > 0)
            {
                if (nds.Count == 1)
                {
                    Run run = (Run)nds[0];

                    //计算单个文字是占用几行
                    double rows = (int)Math.Floor(rowHeight / lineSpace);//

                    //计算当前特殊字段的文本总长度
                    bool dealFont = false;
                    // DealSpeicalField returns the length in display units and sets dealFont when
                    // that length exceeds characters per line times rows. With 7 per line and rows
                    // = floor(60 / 13) = 4, up to 28 units fit without shrinking.
                    double textNum = DealSpeicalField(cell, numberOfColumn, numberOfRow, rows, fsi.Name, val, ref dealFont);
                    //设置该段落的段落行间对齐方式->临时设置为行距对齐方式
                    if (!dealFont && isUseLineSpace == "2")
                    {
                        // When the text already fits and useLineSpace is "2", only the spacing is
                        // tightened, by 0.5 at a time, until lines times characters cover the
                        // length. Characters per line here use size + 0.5.
                        cell.Paragraphs[0].ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                        int tempRow = (int)Math.Floor(rowHeight / spacing);//一列的行数
                        int tempColum = (int)Math.Floor(cellWidth / (cellFontSize + 0.5));
                        while(tempRow * tempColum < textNum)
                        {
                            //行距减少固定数量
                            spacing -= 0.5;
                            tempRow = (int)Math.Floor(rowHeight / spacing);//一列的行数
                        }
                        cell.Paragraphs[0].ParagraphFormat.LineSpacing = spacing;
                    }

                    // Each pass either shrinks the font by 0.5 when the text exceeds capacity, or,
                    // when it fits, lowers the spacing by 1 while the spacing is at least
                    // lineSpace. DealSpeicalField then re-tests, and the loop ends once dealFont
                    // is false.
                    while (dealFont)
                    {
                        //20150617 行间距按照字号点对点计算应该更精确
                        if (fsi.Name == "RDSJ" && GetTextShowLength(val) <= 6 && !isMatchForRuDangShiJian)
                        { 
                            // An RDSJ value of up to 6 units whose first four characters were not
                            // a four-digit year is treated as needing one line. "Not a year" here
                            // means isMatchForRuDangShiJian was left false by the last
                            // DealSpeicalField call.
                            rows = 1;
                        }
                        else
                        {
                            rows = (int)Math.Floor(rowHeight / lineSpace);//
                        }

                        if (textNum > numberOfColumn * rows)
                        {//如果单列容纳的字符数量大于一个单元格内可以容纳的数量则需要减少字体

                            cellFontSize -= _reduceNum;
                            
                            if (fsi.Name == "RDSJ" && GetTextShowLength(val) <= 6 && !isMatchForRuDangShiJian)
                            { 
                                // The per-character width margin for the new size is chosen by
                                // matching cellFontSize.ToString() against "11", "10.5", "9" and
                                // "8". ToString formats with the current culture, so "10.5"
                                // matches only where the decimal separator is a dot. Other sizes
                                // use 0.1.
                                switch (cellFontSize.ToString())
                                {
                                    case "11":
                                        reduceNum = 0.1;
                                        break;
                                    case "10.5":
                                        reduceNum = 0.5;
                                        break;
                                    default:
                                        reduceNum = .1;
                                        break;
                                }
                            }else
                            {
                                switch (cellFontSize.ToString())
                                {
                                    case "10.5":
                                        reduceNum = 0.5;
                                        break;
                                    case "9":
                                        reduceNum = 0.05;
                                        break;
                                    case "8":
                                        reduceNum = 0.09;
                                        break;
                                    default:
                                        reduceNum = .1;
                                        break;
                                }
                            }

                            //重新计算单列容纳的文字数量
                            tempLineSpace = GetLineSpace_ByFontSizeBySet(cellFontSize, isUseLineSpace);//具有散列方式影响
                            // After a shrink, lineSpace becomes exactly the font size rather than
                            // size + 1.
                            lineSpace = cellFontSize;//cell 对应的列高 根据当前字体加大小大小确认行距20150617 by start

                            spacing = tempLineSpace > rowHeight ? (int)Math.Floor(rowHeight) : tempLineSpace;

                            //计算一行可以容纳的汉字数量和单元格可以容纳的行数
                            numberOfColumn = (int)Math.Floor(cellWidth / (cellFontSize + reduceNum));//一行的汉字数量取整//改＝》宽度方式判断很重要
                            numberOfRow = (int)Math.Floor(rowHeight / lineSpace);//一列的行数

                            //计算单个文字是占用几行
                            //临时方法确保  rdsj等特殊字段按照原方法处理(下面计算文字占几行方法，导致行距调整过大)
                            if (fsi.Name == "RDSJ" && GetTextShowLength(val) <= 6 && !isMatchForRuDangShiJian)
                            { 
                                rows = 1;
                            }
                            else
                            {
                                rows = (int)Math.Floor(rowHeight / lineSpace);//
                            }
                        }
                        else
                        {
                            if (spacing >= lineSpace)
                            {
                                //行距减少固定数量
                                spacing -= 1;
                                numberOfRow = (int)Math.Floor(rowHeight / spacing);//一列的行数
                            }
                        }
                        //计算当前特殊字段的文本总长度
                        textNum = DealSpeicalField(cell, numberOfColumn, numberOfRow, rows, fsi.Name, val, ref dealFont);

                        // Once the text fits, a second check inserts '$' markers where a line
                        // would end with a character from _after_sign or start with one from
                        // _before_sign. The padded text is then measured again.
                        bool _hasdealFont = !dealFont;
                        if (_hasdealFont == true)
                        {
                            //特殊方式判断 避免半气泡 bystart
                            string _after_sign = @"[\(\[\{£¥·‘“〈《「『【〔〖〝﹙﹛﹝＄（．［｛￡￥]+";//不容许在行尾的标签
                            string _before_sign = @"[!%\),\.:;>\?\]\}¢¨°·ˇˉ―‖’”…‰′″›℃∶、。〃〉》」』】〕〗〞︶︺︾﹀﹄﹚﹜﹞！＂％＇），\．：；？］｀｜｝～￠]+";//不容许在行首的标签

                            // This check uses its own capacity: characters per line at size + 0.1,
                            // and lines one font size tall each.
                            int countLineNum = (int)Math.Floor(cellWidth / (cellFontSize + 0.1));//20150623 不容许数值遇之前的情况展示
                            int countRowNum = (int)Math.Floor(rowHeight / cellFontSize);//20150623 不容许数值遇之前的情况展示
                            string charlist = val;
                            //每一行会多出来的 数值 20150623
                            char[] str = charlist.ToCharArray();
                            string tpStr = "";
                            for (int jj = 0; jj < str.Length; jj++)
                            {
                                tpStr += str[jj].ToString();
                                double lenStr = GetTextShowLength(tpStr);
                                if (jj == str.Length - 1) continue;
                                // Under GetTextShowLength a '$' counts 0.5. When the text so far
                                // is half a unit short of a full line and the next character is
                                // one full unit wide, a '$' fills the gap, as if that character
                                // moved to the next line. With 7 per line, 6.5 units become 7.
                                if ((lenStr + 0.5) % countLineNum == 0 && GetTextShowLength(str[jj + 1].ToString()) == 1)
                                {
                                    tpStr += "$";
                                }
                            }
                            charlist = tpStr;//存在不处理的数值；

                            char[] strlist = charlist.ToCharArray();
                            string tempstr = "";
                            for (int j = 0; j < strlist.Length; j++)
                            {
                                tempstr += strlist[j].ToString();
                                double lenTempStr = GetTextShowLength(tempstr);
                                string _troimstr = tempstr.TrimEnd('$');
                                // At an exact line end whose last real character is in
                                // _after_sign, "$$" (one unit) is inserted before that character,
                                // pushing it to the next line. Then j = -1 restarts the scan from
                                // the beginning.
                                if (lenTempStr % countLineNum == 0 && Regex.IsMatch(_troimstr.Substring(_troimstr.Length - 1, 1), _after_sign))
                                {
                                    tempstr = tempstr.Substring(0, _troimstr.Length - 1) + "$$" + tempstr.Substring(_troimstr.Length - 1, tempstr.Length - _troimstr.Length + 1);
                                    for (int k = j + 1; k < strlist.Length; k++)
                                    {
                                        tempstr += strlist[k].ToString();
                                    }
                                    strlist = tempstr.ToCharArray();
                                    tempstr = "";
                                    j = -1;
                                }
                                else
                                {
                                    int _tempj = 0;
                                    if (j == strlist.Length - 1) _tempj = j;
                                    else _tempj = j + 1;

                                    // The same happens when the next character is in _before_sign:
                                    // "$$" goes before the current last character, so that
                                    // character moves down together with the mark.
                                    if (lenTempStr % countLineNum == 0 && Regex.IsMatch(strlist[_tempj].ToString(), _before_sign))
                                    {
                                        tempstr = tempstr.Substring(0, tempstr.Length - 1) + "$$" + tempstr.Substring(tempstr.Length - 1, 1);
                                        for (int k = j + 1; k < strlist.Length; k++)
                                        {
                                            tempstr += strlist[k].ToString();
                                        }
                                        strlist = tempstr.ToCharArray();
                                        tempstr = "";
                                        j = -1;
                                    }
                                }
                            }

                            //最终计算是否有在原的基础上有增加行数情况
                            if (countLineNum * countRowNum < GetTextShowLength(tempstr))
                            {
                                // If the padded text no longer fits that capacity, the font
                                // shrinks by 0.5 and dealFont repeats the loop. The '$' text is
                                // used only for measuring; the cell text itself is never changed.
                                cellFontSize -= 0.5;
                                dealFont = true;
                            }
                            //特殊方式判断 避免半气泡 byend
                        }

                        //20150617重新估算行距
                        _hasdealFont = !dealFont;
                        // After a fit, lineSpace is raised from the font size in 0.5 steps while
                        // capacity still exceeds the length and the value stays within size + 2.
                        // Example: size 12, height 60, 7 per line, 20 units: 12.5 through 14 all
                        // give 4 lines (28 > 20), so lineSpace ends at 14.
                        double _tempNumOnLine = cellFontSize;
                        while (_hasdealFont == true)
                        {
                            _tempNumOnLine += 0.5;
                            int numberOfRow2 = (int)Math.Floor(rowHeight / _tempNumOnLine);//一列的行数
                            int numberOfColumn2 = (int)Math.Floor(cellWidth / (cellFontSize + reduceNum));
                            if (numberOfColumn2 * numberOfRow2 > textNum && _tempNumOnLine <= cellFontSize + 2)
                            {
                                _hasdealFont = true;
                                lineSpace = _tempNumOnLine;
                            }
                            else
                            {
                                _hasdealFont = false;
                            }
                        }

                    }

                    //取出当前字符占用几列
                    double colTotalLen = textNum / numberOfColumn;
                    // Rounds textNum / numberOfColumn up; for example, 20 units at 7 per line give
                    // 3 lines.
                    int publicColNumbers = (int)Math.Floor(colTotalLen);
                    if (colTotalLen > publicColNumbers) publicColNumbers++;
                    //将字符串全部的字号大小设置为合适的字号大小

                    if (cellFontSize != 0 || spacing != beginLineSpacing) //20150618重新放开
                    {
                        // The size and exact spacing are written to the single run and its cell's
                        // first paragraph whenever the size is non-zero or the spacing has moved
                        // from its starting value.
                        run.Font.Size = cellFontSize;
                        cell.Paragraphs[0].ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                        cell.Paragraphs[0].ParagraphFormat.LineSpacing = lineSpace;//每一行之间的间距
                    }
                    // Alignment changes only when the cell allows more than one line or the text
                    // needs more than one. The text then gets TextAlign when it fits on one line
                    // and MultiTextAlign otherwise.
                    if (numberOfRow > 1 || publicColNumbers > 1)
                    {
                        if (publicColNumbers == 1)
                        {
                            //如果可以容纳则设置为原来的默认值
                            cell.Paragraphs[0].ParagraphFormat.Alignment = _defaultHorizPargraph;
                        }
                        else
                        {
                            cell.Paragraphs[0].ParagraphFormat.Alignment = _defaultNumPargraph;
                        }
                    }
                }
                else//分段落动态调整行间距
                {

                    // Each run is counted as its own block of lines. Its length is rounded half
                    // away from zero; below one full line it counts 1 line, otherwise the quotient
                    // plus 1 for any remainder. With 7 per line: 5 units give 1 line, 7 give 1,
                    // and 15 give 3.
                    int colNum = 0;
                    foreach (Run runItem in nds)
                    {
                        string textItem = runItem.GetText();
                        //算出当前字符行数
                        double ctemp = (double)(GetTextShowLength(textItem));
                        int temp = (int)Math.Round(ctemp, MidpointRounding.AwayFromZero);
                        int publicColNumbers = temp < numberOfColumn ? 1 : temp / numberOfColumn;
                        if (temp > numberOfColumn && temp % numberOfColumn != 0) publicColNumbers++;
                        //计算当前已经占用了几列
                        colNum = colNum + publicColNumbers;
                    }

                    //如果当前数据行数未超过本来总行数

                    if (numberOfRow >= colNum)
                    {

                        //计算当前是否可以减少行距
                        foreach (Run runItemNum1 in nds)
                        {

                            // When all the lines fit, each run's paragraph only gets exact spacing
                            // at the current value.
                            runItemNum1.ParentParagraph.ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                            //2014年9月10号mail开始 保证至少有的格式调整
                            runItemNum1.ParentParagraph.ParagraphFormat.LineSpacing = spacing;

                        }
                    }

                    // While the lines exceed capacity: if even the capacity at lineSpace is short,
                    // the font shrinks by 0.5 and the spacing is reset from the new size.
                    // Otherwise the spacing drops by 1, as long as it stays at least size + 1. The
                    // lines are then recounted.
                    while (numberOfRow < colNum)
                    {
                        //行距减少固定数量
                        double tempRow = (int)Math.Floor(rowHeight / lineSpace);//一列的行数

                        if (tempRow < colNum)
                        {
                            //调整字号
                            cellFontSize = cellFontSize - _reduceNum;

                            reduceNum = cellFontSize > 6.5 ? 1 : 0.5;

                            //重新计算单列容纳的文字数量
                            tempLineSpace = GetLineSpace_ByFontSizeBySet(cellFontSize, isUseLineSpace);
                            lineSpace = cellFontSize + 1;//根据当前字体加大小大小确认行距20150617 by start

                            spacing = tempLineSpace;
                            //计算一行可以容纳的汉字数量和单元格可以容纳的行数
                            numberOfRow = (int)Math.Floor(rowHeight / spacing);//一列的行数
                            numberOfColumn = (int)Math.Floor(cellWidth / (cellFontSize + reduceNum));
                        }
                        else
                        {
                            if (spacing >= cellFontSize + 1)
                            {
                                //行距减少固定数量
                                spacing = spacing - 1;
                                //计算一行可以容纳的汉字数量和单元格可以容纳的行数
                                numberOfRow = (int)Math.Floor(rowHeight / spacing);//一列的行数
                            }
                        }

                        //重新计算当前列数
                        colNum = 0;
                        foreach (Run runItem in nds)
                        {
                            string textItem = runItem.GetText() + "";
                            //算出当前字符行数
                            double ctemp = (double)(GetTextShowLength(textItem));
                            int temp = (int)Math.Round(ctemp, MidpointRounding.AwayFromZero);
                            int publicColNumbers = temp < numberOfColumn ? 1 : temp / numberOfColumn;
                            if (temp > numberOfColumn && temp % numberOfColumn != 0) publicColNumbers++;
                            //计算当前已经占用了几列
                            colNum = colNum + publicColNumbers;

                            // Runs that span more than one line get the MultiTextAlign alignment
                            // during the recount.
                            if (publicColNumbers > 1) runItem.ParentParagraph.ParagraphFormat.Alignment = _defaultNumPargraph;

                        }
                    }
                    //只有当现在的字号与原来的字号不同时需要逐字设置新的字号
                    if (cellFontSize != Convert.ToDouble(fsi.FieldStyle["FontSize"]) || spacing != beginLineSpacing) //2013年9月10号 屏蔽掉 不知道改了会出现什么问题
                    {
                        // Size and spacing are written to every run only when either one changed
                        // from its configured starting value.
                        foreach (Run runNum1 in nds)
                        {

                            runNum1.Font.Size = cellFontSize;
                            //自适应调整
                            runNum1.ParentParagraph.ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                            runNum1.ParentParagraph.ParagraphFormat.LineSpacing = spacing;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 获取行距
        /// </summary>
        /// <param name="fontsize">字号</param>
        /// <param name="useLineSpace">是否为97年以前，如果为，则行距为该配置值；否则为字体大小+1</param>
        /// <returns></returns>
        private static double GetLineSpace_ByFontSizeBySet(double fontsize, string useLineSpace)
        {
            // Sizes above 9 and below 14 give 15.5. Sizes from 14 to 16 give 31 when useLineSpace
            // is "1", and size + 2 otherwise. Every other size, including 9 and anything above 16,
            // gives 12. Examples: 10.5 gives 15.5; 15 gives 31 or 17.
            double lineSpace = 12;

            if (fontsize > 9 && fontsize < 14)
                lineSpace = 15.5;//原值略低 造成文字接触

            if (fontsize >= 14 && fontsize <= 16)
                lineSpace = useLineSpace == "1" ? 31 : fontsize + 2;//原值参杂人干扰

            return lineSpace;
        }
        /// <summary>
        /// 获取行距
        /// </summary>
        /// <param name="fontsize">字号</param>
        /// <returns></returns>
        private static double GetLineSpaceInJianLi_ByFontSize(double fontsize)
        {
            // The same table as GetLineSpace_ByFontSizeBySet without the "1" case: sizes from 14
            // to 16 always give size + 2.
            double lineSpace = 12;

            if (fontsize > 9 && fontsize < 14)
                lineSpace = 15.5;//原值略低 造成文字接触

            if (fontsize >= 14 && fontsize <= 16)
                lineSpace = fontsize + 2;//原值参杂人干扰

            return lineSpace;
        }

        /// <summary>
        /// 处理特殊的字段如:任到时间、职务范围
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="columnNum">一行容纳的内容数量</param>
        /// <param name="rowNum">一列容纳的行数</param>
        /// <param name="maxRowNum">一列最大的行数</param>
        /// <param name="name">字段名字</param>
        /// <param name="val">字段值</param>
        /// <param name="dealFont">是否需要处理字体大小</param>
        /// <returns>当前字符长度</returns>
        public static double DealSpeicalField(Cell cell, int columnNum, double rowNum, double maxRowNum, string name, string val, ref bool dealFont)
        {

            // dealFont is set by comparing the length with columnNum × maxRowNum. For example, 30
            // units with 7 per line and 4 lines gives true.
            double lvalue = GetTextShowLength(val);

            dealFont = lvalue > columnNum * maxRowNum ? true : false;

            // For RDSJ text longer than one line and exactly 6 units long, the first four
            // characters are tested for four digits. The result is stored in the static
            // isMatchForRuDangShiJian for CellFormat, and a non-year forces dealFont. Substring(0,
            // 4) needs at least four characters.
            if (name == "RDSJ" && columnNum < lvalue)
            {
                if (lvalue == 6)
                {
                    //任到时间
                    //判断时候能匹配 年份格式
                    string temp_beginYear = val.Substring(0, 4);
                    string _patternDate = @"\d{4}";
                    Regex newRegex = new Regex(_patternDate);
                    Match newMatch = newRegex.Match(temp_beginYear);
                    isMatchForRuDangShiJian = newMatch.Success;
                    if (!isMatchForRuDangShiJian)
                    {
                        dealFont = true;
                    }
                }
            }
            //以后的优化方式可以参考成都方法  readme:重点应该在修改输出报表上
            return lvalue;
        }

        private static double GetTextShowLength(string text)
        {
            // Returns the length in units of one full-width character: the byte count in
            // Encoding.Default, halved. Where the default code page uses two bytes per CJK
            // character, each such character counts 1 and each ASCII character 0.5, so "2001.09"
            // gives 3.5.
            double slength = Encoding.Default.GetByteCount(text);
            
            slength = slength / 2;
            return slength;
        }
        #endregion

        #region 排版赋值==============》无url访问权限
        /// <summary>
        /// 在model基础上设置的系统参数设置默认24号
        /// 因为源代码是一套
        /// 首先判断是简历字段  然后将简历复制到对应的EXEL进行了排版
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="cell"></param>
        /// <param name="val"></param>
        /// <param name="fsi"></param>
        private static void SetJianLi(Document doc, Cell cell, string val, FieldStyleItem fsi)
        {
            // Lays out the "JL" cell. Every paragraph gets a hanging indent of nine font sizes
            // plus the left padding. The size and exact spacing are reduced until the wrapped line
            // count fits the cell height.
            double LEFT_DIS_FONTSIZE = Convert.ToDouble(fsi.FieldStyle["LeftPadding"]);
            double RIGHT_DIS_FONTSIZE = Convert.ToDouble(fsi.FieldStyle["RightPadding"]);
            double topPadding = Convert.ToDouble(fsi.FieldStyle["TopPadding"]);

            //改为动态配置
            double cellFontSize = Convert.ToDouble(fsi.FieldStyle["FontSize"]);

            //根据Cell获取行距
            double tempLineSpace = GetLineSpaceInJianLi_ByFontSize(cellFontSize);
            //设置行距的初始化值
            double lineSpace = cellFontSize + 1;
            double spacing = tempLineSpace;
            double reduceNum = 0.5;//递减数量
            double FIRST_INDENT_NUM_FONTSIZE=9;//每一行缩进值
            // The left indent equals nine font sizes plus the left padding, so it grows and
            // shrinks with the font size.
            double LEFT_DIS_FONTSIZE_FORTTYEP = FIRST_INDENT_NUM_FONTSIZE * cellFontSize + LEFT_DIS_FONTSIZE;//首行距离
            double RIGHT_DIS_FONTSIZE_FORTTYEP = RIGHT_DIS_FONTSIZE;//首行距离
            int rows = 0;

            //获取行高
            double rowHeight = cell.ParentRow.RowFormat.Height ;

            // The usable height is the row height less one and a half font sizes.
            rowHeight = rowHeight - (cellFontSize * 3 / 2);//获取实际行高

            //获取实际列宽
            double cellWidth = cell.CellFormat.Width - LEFT_DIS_FONTSIZE_FORTTYEP - RIGHT_DIS_FONTSIZE_FORTTYEP;

            //计算一行可以容纳的汉字数量和单元格可以容纳的行数
            int numberOfColumn = (int)Math.Floor(cellWidth / cellFontSize);//一行的汉字数量取整
            // Example: size 12, cell width 400, paddings 5 and 5. The indent is 9 × 12 + 5 = 113,
            // the width is 400 − 113 − 5 = 282, giving 23 characters per line. The height is 300 −
            // 18 = 282, which at spacing 15.5 gives 18 lines.
            int numberOfRow = (int)Math.Floor(rowHeight / spacing);//一列的行数

            //JianLi简历内容
            if (val != "")
            {
                // val is split on \r into lines. For a line longer than 18 characters, the first
                // 18 are left out of the count, and GetRunRowCount counts the wrapped lines of the
                // rest.
                string[] jianli_tempStrs = val.Split('\r');
                for (int j = 0, lenStrSplit = jianli_tempStrs.Length; j < lenStrSplit; j++)
                {
                    string tempstr = jianli_tempStrs[j].Replace("\r", "");
                    if (jianli_tempStrs[j].Length > 18) tempstr = jianli_tempStrs[j].Substring(18);
                    //计算单个文字是占用几行
                    //20150618 简历内容合理安排行数
                    int countOfRuns = GetRunRowCount(tempstr, numberOfColumn);
                    rows = rows + countOfRuns;
                }
            }

            NodeCollection generalNodeCollection = cell.GetChildNodes(NodeType.Run, true);
            //如果当前返回行数大于了当前最大可容纳行数的时候有两种处理方法
            while (numberOfRow < rows)
            {
                // The same trade-off as in CellFormat: shrink the font by 0.5 when the lines at
                // lineSpace still fall short, otherwise lower the spacing by 1 while it is at
                // least lineSpace.
                double tempRow = (int)Math.Floor(rowHeight / lineSpace);//

                if (tempRow < rows)
                {
                    //调整字号
                    cellFontSize -= reduceNum;
                    //重新计算单列容纳的文字数量
                    tempLineSpace = GetLineSpaceInJianLi_ByFontSize(cellFontSize);
                    lineSpace = cellFontSize + 1;
                    spacing = tempLineSpace;
                    //计算一行可以容纳的汉字数量和单元格可以容纳的行数
                    numberOfRow = (int)Math.Floor(rowHeight / spacing);//一列的行数 */
                }
                else
                {
                    //行距调整
                    if (spacing >= lineSpace)
                    {
                        //行距减少固定数量
                        spacing = spacing - 1;
                        //计算一行可以容纳的汉字数量和单元格可以容纳的行数
                        numberOfRow = (int)Math.Floor(rowHeight / spacing);//一列的行数  */
                    }
                }

                // After each change, the indent, usable width and characters per line are
                // recomputed from the new size. Lines are recounted from the cell's paragraphs,
                // leaving out the first 17 characters of any longer paragraph.
                rows = 0;
                LEFT_DIS_FONTSIZE_FORTTYEP =FIRST_INDENT_NUM_FONTSIZE * cellFontSize + LEFT_DIS_FONTSIZE;
                cellWidth = cell.CellFormat.Width - LEFT_DIS_FONTSIZE_FORTTYEP - RIGHT_DIS_FONTSIZE_FORTTYEP;
                numberOfColumn = (int)Math.Floor(cellWidth / cellFontSize);

                foreach (Paragraph itemspara in cell.Paragraphs)
                { //比较行距  行间距 每一行的情况 行宽8.73 

                    string tempstr = "";
                    foreach (Run runItem in itemspara.Runs)
                    {
                        tempstr += runItem.GetText();
                    }
                    if (tempstr.Length > 17) tempstr = tempstr.Substring(17);
                    int countOfRuns = GetRunRowCount(tempstr, numberOfColumn);
                    rows = rows + countOfRuns;
                }
            }

            //只有当现在的字号与原来的字号不同时需要逐字设置新的字号
            if (cellFontSize != Convert.ToDouble(fsi.FieldStyle["FontSize"]) ) //2013年9月10号 屏蔽掉 不知道改了会出现什么问题
            {
                foreach (Run runNum1 in generalNodeCollection)
                {
                    // Runs in Arial keep their size; all other runs get the reduced size.
                    if (runNum1.Font.Name.ToLower() != "Arial".ToLower())
                    {
                        runNum1.Font.Size = cellFontSize;
                    }
                }

            }

            //设置工作经历内容
            NodeCollection paraChilds = cell.GetChildNodes(NodeType.Paragraph, true);
            foreach (Paragraph paraItemForNum in paraChilds)
            {
                paraItemForNum.ParagraphFormat.SpaceAfterAuto = false;
                paraItemForNum.ParagraphFormat.SpaceBeforeAuto = false;

                paraItemForNum.ParagraphFormat.LeftIndent = LEFT_DIS_FONTSIZE_FORTTYEP;//设置左缩进
                paraItemForNum.ParagraphFormat.FirstLineIndent = -cellFontSize * FIRST_INDENT_NUM_FONTSIZE;//将第一行缩进
                // FIRST_INDENT_NUM_FONTSIZE is 9, so the first line is always pulled a further 0.5
                // point to the left.
                if (FIRST_INDENT_NUM_FONTSIZE > 8.5) paraItemForNum.ParagraphFormat.FirstLineIndent -= 0.5;//多编辑器 conf on !
                paraItemForNum.ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
                paraItemForNum.ParagraphFormat.LineSpacing = spacing;
                paraItemForNum.ParagraphFormat.RightIndent = RIGHT_DIS_FONTSIZE_FORTTYEP;
            }

            // The top padding is applied as space before the cell's first paragraph.
            cell.Paragraphs[0].ParagraphFormat.SpaceBefore = topPadding;
        }

        /// <summary>
        /// 计算段落占用行数
        /// 20150618 全部修改，行数设置不合理，段落代表字符应该小于70
        /// </summary>
        /// <param name="text"></param>
        /// <param name="nowcolunNum"></param>
        /// <returns></returns>
        private static int GetRunRowCount(string text, double nowcolunNum)
        {
            // Text no longer than one line counts as one line. Longer text is cut into pieces,
            // each closed at the character that brings its length to at least nowcolunNum, and the
            // pieces are counted. A date range split across two pieces may add one more line.
            int rowcount = 1;
            //截取可以显示的长度
            //21 comma
            double txtlenth = GetTextShowLength(text);
            int txtintLength = text.Length;
            if (txtlenth > nowcolunNum)
            {
                //循环确认
                string temtult = "";
                int whilecount = 0;
                string textone = "";
                string textdo = "";

                string[] arrayRows;
                while (whilecount < txtintLength)
                {
                    string tempchar = text.Substring(whilecount, 1);
                    textone = textone + tempchar;
                    double leghtt = GetTextShowLength(textone);
                    // Example with 7 per line and 20 full-width characters: pieces of 7, 7 and 6
                    // give 3 lines.
                    if (leghtt < nowcolunNum)
                    {
                        //当前小于指定的长度继续循环填空
                        textdo = textone;
                    }
                    else
                    {
                        //当前大于或者等于制定的长度的长度需要确认行数
                        temtult = temtult == "" ? textone : temtult + "|" + textone;
                        textone = "";
                        textdo = "";
                    }
                    whilecount += 1;
                }
                //最后一行需要进行判断
                if (textone != "")
                {
                    temtult = temtult == "" ? textone : temtult + "|" + textone;
                }
                //确认当前行数
                arrayRows = temtult.Split('|');
                rowcount = arrayRows.Length;
                //简历特殊处理一年+月＋日
                for (int i = 0; i < arrayRows.Length; i++)
                {
                    if (i + 1 < arrayRows.Length)
                    {
                        string current = arrayRows[i];
                        string nextStr = arrayRows[i + 1];

                        string _totalStr = current + nextStr;
                        //without "--"
                        int _numLen = 14;
                        // Neighbouring pieces are checked pairwise. The last 14 characters of one
                        // and the first 14 of the next are joined and tested with MatchDateAll;
                        // the count is 15 when the pair contains "--".
                        if (_totalStr.IndexOf("--") >= 0) _numLen = 15;//'-*'=2

                        if (current.Length > _numLen && nextStr.Length >= _numLen)
                        {
                            string nextStr1 = current.Substring(current.Length - _numLen);
                            string nextStr2 = nextStr.Substring(0, _numLen);

                            string _totalString = nextStr1 + nextStr2;

                            string matchinfo = "";
                            bool matchdate = MatchDateAll(_totalString, ref matchinfo);

                            if (matchdate)
                            {
                                string matchinfosub = "";
                                bool matchdatesub = MatchDateSub(nextStr1, ref matchinfosub);
                                if (matchdatesub)
                                {
                                    int indexof = nextStr1.IndexOf(matchinfosub);
                                    matchinfosub = nextStr1.Substring(indexof);

                                    double _strLen = GetTextShowLength(matchinfosub);

                                    string tempssx = arrayRows[arrayRows.Length - 1];
                                    double _strLen2 = GetTextShowLength(tempssx);
                                    // When a range such as "1990.09--1995.07" straddles the break,
                                    // the part of the first piece from its year onward is
                                    // measured. If that part plus the last piece's length exceeds
                                    // one line, one line is added.
                                    if (_strLen2 + _strLen > nowcolunNum) rowcount += 1;
                                }
                            }
                        }
                    }
                }
            }
            return rowcount;
        }

        public static bool MatchDateSub(string text, ref string matchinfo)
        {
            bool backv = false;
            // Finds the first four-digit number from 1600 to 1999 and returns it through
            // matchinfo.
            string pattern = @"(1[6-9]\d{2})";
            Regex newRegex = new Regex(pattern);
            Match newMatch = newRegex.Match(text);
            backv = newMatch.Success;
            if (backv)
            {
                matchinfo = newMatch.Groups[0].ToString();
            }
            return backv;
        }

        public static bool MatchDateAll(string text, ref string matchinfo)
        {
            bool backv = false;
            // Matches a year starting with 1 or 2, then any one character, then a month from
            // 0?[13456789] or 10 to 12, then one or more '-', then a second year and month of the
            // same form. For example, "1990.09--1995.07" matches.
            string pattern = @"(((1|2)\d{3}).(0?[13456789]|1[012])(-{1,})((1|2)\d{3}).(0?[13456789]|1[012]))";
            Regex newRegex = new Regex(pattern);
            Match newMatch = newRegex.Match(text);
            backv = newMatch.Success;
            if (backv)
            {
                matchinfo = newMatch.Groups[0].ToString();
            }
            return backv;
        }
        /// <summary>
        /// Set by DealSpeicalField and read by CellFormat; it starts as true. Being static, it
        /// keeps its last value across cells and calls, and all concurrent callers in the process
        /// share it.
        /// </summary>
        private static bool isMatchForRuDangShiJian = true;
        #endregion


    }
}
