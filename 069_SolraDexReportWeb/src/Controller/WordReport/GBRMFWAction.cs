/*
 * Produces a Word document from a .doc template for one request. Request values are escaped into a
 * Velocity context, which renders the template's data-binding file into XML listing one query per
 * data source key. Query results are stored by key, and FillSqlData maps every merge field in the
 * template to a value from them before running the mail merge. In multi mode one file is built per
 * row of the main result, each shifting row indexes by its row number, and the files are merged.
 * The outcome goes into the form context as guid and file, or as error.
 */
using System;
using System.Data;
using System.Collections;
using System.IO;
using System.Web;
using Aspose.Word;

using Aspose.Cells;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.Report.Data;


namespace SolraDex.Report.Web.Controller.WordReport
{
    public class GBRMFWAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string templatename = request["template"];
            string isMulti = request["isMulti"];
            string batchid = request["batchid"];
            string mainkey = request["mainkey"];
            VelocityContext vctx = new VelocityContext();
            // Query string values go in first and then Params, which also covers form, cookie and
            // server values, so a key in both ends with the Params value. batchid is put last and
            // overrides both.
            foreach (string key in request.QueryString)
            {
                vctx.Put(key, EscapeSqlValue(request.QueryString[key]));
            }
            foreach (string key in request.Params)
            {
                vctx.Put(key, EscapeSqlValue(request.Params[key]));
            }
            vctx.Put("batchid", EscapeSqlValue(batchid));

         

            try
            {
                // Any failure, such as a rejected template name or a missing main result, is
                // caught and stored as error. The forward is "success" either way, so the view
                // must check which key is set.
                string guid = GenerateFWDoc(vctx, templatename, isMulti, mainkey);
                form.Ctx.Put("guid", guid);
                form.Ctx.Put("file",guid );
            }
            catch (Exception e)
            {
                form.Ctx.Put("error", e.Message);
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 转义请求值中的单引号，防止拼入查询语句
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Doubling single quotes keeps a value inside a quoted SQL literal when the template
            // places it there, e.g. O'Neil becomes O''Neil; null passes through.
            return value == null ? null : value.Replace("'", "''");
        }

        private static bool IsUnderFolder(string path, string baseFolder)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // Both paths are made absolute, so a template name such as ..\x that leaves the
            // template folder fails. The added separator also keeps sibling folders out, and case
            // is ignored.
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        public string GenerateFWDoc(VelocityContext vctx, string template, string isMulti, string mainkey)
        {
            string guid = "";
            string templateFolder = Constant.AppPath + ReportConstant.TEMPLATE_PATH;
            string templatePath = templateFolder + template + ".doc";
            if (!IsUnderFolder(templatePath, templateFolder))
            {
                throw new Exception("模板名称无效：" + template);
            }
            // The binding file sits next to the template, named as the .doc path plus the
            // DataBindExt suffix.
            string xmlStr = BAP.Util.FileUtil.GetFile(templatePath + ReportConstant.DataBindExt);
            // Rendering happens before parsing, so context values fill placeholders inside the
            // query text.
            xmlStr =  SolraDex.ezWeb.Template.VelocityHelper.EvaluateString(vctx, xmlStr);
            BindData BindXML = new BindData();
            BindXML.LoadFromString(xmlStr);

            Hashtable results = new Hashtable();
          

            
            // Each result is stored under its data source key, and FillSqlData later matches the
            // table name in a merge field against these keys. The + "" turns a null query into an
            // empty string.
            foreach (string key in BindXML.DataSource.Keys)
            {
                results[key] = DataSource.ExecuteQuery(BindXML.DataSource[key] + "");
            }

            if (isMulti == "true")
            {
                ArrayList tempFiles= new ArrayList();
                // mainkey must name a result that is a DataTable, otherwise dt is null and the
                // loop throws. Three rows give three files built with row offsets 0, 1 and 2.
                DataTable dt = results[mainkey] as DataTable;
                for (int k = 0; k < dt.Rows.Count; k++)
                {
                    string tempDir = GetFWTempFile(vctx, templatePath, results, k);
                    tempFiles.Add(tempDir);
                }
                    ViewWordReportAction wra = new ViewWordReportAction();
                    guid = wra.MergeWordDocs(tempFiles);
            }
           
            else
            {
                // Single mode uses offset 0 and returns the saved file's full path.
                guid = GetFWTempFile(vctx, templatePath, results, 0);
            }
            return guid;
        }

        public string GetFWTempFile(VelocityContext vctx, string templatePath, Hashtable results, int rowadd)
        {
            // A fresh GUID names each output file, so separate calls never write to the same file;
            // the method returns the full path, not the GUID.
            string guid = Guid.NewGuid() + "";//生成GUID
            string newPath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + guid + ".doc";
            Aspose.Word.License l = new Aspose.Word.License();
            l.SetLicense((Stream)null);
            FillWordData(templatePath, newPath, results, rowadd);

            return newPath;
        }



        #region 数据加载

        /// <summary>
        /// 加载WORD数据
        /// </summary>
        /// <param name="templatePath">模板文档路径</param>
        /// <param name="newFile">生成文档路径</param>
        /// <param name="results">结果集</param>
        public static void FillWordData(string templatePath, string newFile, Hashtable results, int rowadd)
        {
            //把模板找到
            FileStream f = new FileStream(templatePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // The template is opened read-only with ReadWrite sharing, so other requests can still
            // open it; it stays open until after Save.
            Document doc = new Document(f);

            ArrayList fontText = new ArrayList();
            FillSqlData(results, doc, rowadd, ref fontText);

            doc.Save(newFile);
            f.Close();
        }

        /// <summary>
        /// 通过模板中mergefiled数据格式的查询json数据生成word数据
        /// </summary>
        /// <param name="results">数据集</param>
        /// <param name="doc">模板文档对象</param>
        public static void FillSqlData(Hashtable results, Document doc, int rowadd, ref ArrayList fontText)
        {
            // GetFieldNames lists the template's merge fields. Execute pairs names and values by
            // index, so each branch below adds exactly one value per name, in the same order.
            string[] strAry = doc.MailMerge.GetFieldNames();
            ArrayList tableInfo = new ArrayList();
            foreach (string fd in strAry)
            {
                string fieldName = fd;
                // A field without the prefix is rewritten to point at data source main. When the
                // prefix has no '-', row 0- is added, so a plain field Title reads column Title of
                // row 0.
                if (!fieldName.StartsWith(ReportConstant.DATASOURCE_PREFIX))
                {
                    string prefix = ReportConstant.DATASOURCE_PREFIX + "" + "main.";
                    // A field written t,Name becomes t.Name; if no column has that full name, the
                    // fallback below retries with Name.
                    fieldName = fieldName.Replace(",", ".");// 支持以逗号分割的数据
                    if (prefix.IndexOf("-") < 0)
                    {
                        fieldName = prefix + "0" + "-" + fieldName;
                    }
                    else
                    {
                        fieldName = prefix + fieldName;
                    }
                }


                //判断是单数据还是结果集
                int split = fieldName.IndexOf(".", 4);
                // The dot search starts at index 4 and the table name is taken from index 3 up to
                // that dot. Without a dot the field has no data source part and shows "name
                // error:".
                if (split > 0)
                {
                    string tableName = fieldName.Substring(3, split - 3);
                    if (results[tableName] == null)
                    {
                        tableInfo.Add("not found ds:" + tableName);
                        fontText.Add("not found ds:" + tableName);
                    }
                    else
                    {
                        DataTable dataTable = results[tableName] as DataTable;
                        // The text after the dot must be row-column with the '-' after at least
                        // one character: 2-Name gives row 2 and column Name, and 2-3 gives column
                        // index 3.
                        int rc_split = fieldName.Substring(split + 1).IndexOf("-");
                        if (rc_split > 0)//表数据
                        {
                            string rowF = fieldName.Substring(split + 1).Substring(0, rc_split);
                            string colF = fieldName.Substring(split + 1).Substring(rc_split + 1);
                            // rowadd shifts every row, so in multi mode field row 0 of document k
                            // reads row k. A non-numeric row throws here and stops the whole
                            // merge.
                            int row = int.Parse(rowF) + rowadd;
                            int col = -1;
                            try
                            {
                                // A non-numeric column leaves col at -1, which selects lookup by
                                // column name.
                                col = int.Parse(colF);
                            }
                            catch { }
                            // Rows past the end give an empty value, so template rows beyond the
                            // data show blanks.
                            if (dataTable.Rows.Count > row)
                            {
                                if (col < 0)
                                {
                                    try
                                    {
                                        // The marker text "data not Exist" is shown as an empty
                                        // value.
                                        if (dataTable.Rows[row][colF] + "" == "data not Exist")
                                        {
                                            tableInfo.Add("");
                                        }
                                        else
                                        {
                                            tableInfo.Add(dataTable.Rows[row][colF]);
                                        }

                                    }
                                    catch
                                    {
                                        // When the named column is missing, a dotted name retries
                                        // with what follows the first dot, e.g. t.Name becomes
                                        // Name.
                                        if (colF.IndexOf(".") > 0)
                                        {
                                            colF = colF.Substring(colF.IndexOf(".") + 1);
                                            try
                                            {
                                                if (dataTable.Rows[row][colF] + "" == "data not Exist")
                                                {
                                                    tableInfo.Add("");
                                                }
                                                else
                                                {
                                                    tableInfo.Add(dataTable.Rows[row][colF]);
                                                }

                                            }
                                            catch
                                            {
                                                tableInfo.Add("not found column " + colF);
                                            }

                                        }
                                        else
                                        {
                                            tableInfo.Add("not found column " + colF);
                                        }
                                    }
                                }
                                else if (dataTable.Columns.Count > col)
                                {

                                    if (dataTable.Rows[row][col] + "" == "data not Exist")
                                    {
                                        tableInfo.Add("");
                                    }
                                    else
                                    {
                                        tableInfo.Add(dataTable.Rows[row][col]);
                                    }
                                }
                                else
                                {
                                    // The field shows the table's column count instead of data.
                                    tableInfo.Add("max column:" + dataTable.Columns.Count);
                                }
                            }
                            else
                            {
                                tableInfo.Add("");
                            }
                        }
                        else
                        {
                            tableInfo.Add("error no row col split");
                        }
                    }
                }
                else
                {
                    tableInfo.Add("name error:" + fieldName);
                }


            }

            // Each field is filled with the value at its index, so the error texts collected above
            // appear in the document in place of data.
            doc.MailMerge.Execute(strAry, tableInfo.ToArray()); //方法用指定的字段名和字段值填充指定的单据邮件合并数据字段


        }




        #endregion
    }

}
