/*
 * Renders Word (.doc) reports from templates in response to a web request. Each template has a
 * companion binding text that is evaluated as a Velocity template against request values, and
 * WordReportGenerator then fills a copy of the .doc in the temp folder. Execute follows one of
 * three paths: a single document, one document per id in a comma list, or grouped documents filled
 * row by row through IsMulGenDoc. Multi-document results are either merged into one file by
 * MergeWordDocs or zipped by CompressFiles, and both delete the part files afterwards, so
 * generation must finish before merging or zipping. The resulting name goes into the form context,
 * and a forward name of "success", "outputzip" or "fail" is returned.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;
using SolraDex.BAP.Util;
using SolraDex.Report.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Template;
using NVelocity;
using NVelocity.Context;

namespace SolraDex.Report.Web.Controller.WordReport
{
    /// <summary>
    /// Action run by the ezWeb controller. It has no fields, so all state passes through
    /// parameters, the request, the form context and files in the temp folder.
    /// </summary>
    class ViewWordReportAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Reads report options from the request, generates one or more documents and stores the
        /// output name in form.Ctx under both "guid" and "file". The return value is the forward
        /// named by the result: "outputzip" for zipped output, "fail" when no output was produced,
        /// otherwise "success".
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string template = request["template"];
            // A template name is mandatory, and both null and empty values are rejected here
            // before any file is touched.
            if ((template ?? "") == "") throw new ApplicationException("need template name");
            // Rejects names that contain a ".." path segment, because the template name is
            // concatenated into file paths under the template folder.
            CheckTemplateName(template);
            string Ismerged = request["Ismerged"] ?? "";
            // A missing value or the literal string "undefined" defaults to "1", which means merge
            // into one document. Any other value leads to zip output.
            if (Ismerged == "" || Ismerged == "undefined") Ismerged = "1";
            string mergedHeadFile = request["mergedHeadFile"] ?? "";
            // An empty head-file name passes the check, since splitting "" yields no ".." segment.
            CheckTemplateName(mergedHeadFile);
            // Path.GetFileName keeps only the last path component, so "dir\\Name" becomes "Name".
            // The result is used as the base for the zip name.
            string AgentFileName = Path.GetFileName(request["AgentFileName"] ?? ""); //获取文件名
            string hasPhoto = request["hasPhoto"] ?? "";
            if (hasPhoto == "" || hasPhoto == "undefined") hasPhoto = "1";
            string isMulti = request["isMulti"] ?? "";
            string multiField = request["multiField"] ?? "";
            string templateFlag = request["templateFlag"] ?? "";
            string templateFlagFir = "";
            // Any non-empty flag is split into its first character and the remainder. For example,
            // "10" gives templateFlag "1" and templateFlagFir "0", and "1" alone gives
            // templateFlagFir "". An empty flag is left as it is.
            if (templateFlag != "" || templateFlag.Length > 1)
            {
                templateFlagFir = templateFlag.Substring(1);
                templateFlag = templateFlag.Substring(0, 1);
            }
            string mergeTitleField = request["mergeTitleField"] ?? "";
            string mergeTitleDS = request["mergeTitleDS"] ?? "";
            string unitId = request["unitId"] ?? "";
            // Concatenating with "" turns a missing context value into an empty string. A
            // non-empty tblcod later selects GenDocQxxb instead of GenDoc.
            string sql = form.Ctx.Get("sql") + "";
            string tblcod = form.Ctx.Get("tblcod") + "";
            bool flag_ismulbcl = false;
            string url = "";
            string success = "success";
            if (isMulti == "true")
            {
                char[] cc = new char[] { ',' };
                // multiField is a comma list of parameter names, and the first one names the
                // parameter carrying the comma list of ids. For example, multiField "A00,X" with
                // A00="1,2" gives key1 "A00" and arrA00 ["1","2"].
                string[] arrid = multiField.Split(cc);
                string key1 = arrid[0];
                string[] arrA00 = request[key1].Split(cc);
                ArrayList vfiles = new ArrayList();

                // The head document is generated first so that it becomes vfiles[0], which makes
                // it the base document when merging and the first entry when zipping.
                if (mergedHeadFile != "" && mergedHeadFile != "undefined")
                {
                    VelocityContext vctx1 = new VelocityContext();
                    string mergeheadfile = Constant.AppPath + ReportConstant.TEMPLATE_PATH + mergedHeadFile + ".doc";
                    // A fresh GUID name in the temp folder keeps concurrent requests from
                    // overwriting each other's head file.
                    string newmergedHeadFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + System.Guid.NewGuid() + ".doc";
                    if (File.Exists(mergeheadfile))
                    {
                        // When the head template is missing no copy is made, but generation below
                        // still runs against the same paths.
                        File.Copy(mergeheadfile, newmergedHeadFile, true);
                    }
                    // QueryString values are bound first, then Params values. Because Params also
                    // contains the query string, a key present in both ends up with the Params
                    // value.
                    foreach (string key in request.QueryString)
                    {
                        vctx1.Put(key, ReportConstant.SqlText(request.QueryString[key]));
                    }
                    foreach (string key in request.Params)
                    {
                        vctx1.Put(key, ReportConstant.SqlText(request.Params[key]));
                    }
                    //头模版中需要用到的都是根据传进来的来赋值的，所以数据源为0
                    vctx1.Put("datasource", new DataSource());
                    vctx1.Put("session", HttpContext.Current.Session);
                    vctx1.Put("request", HttpContext.Current.Request);
                    // The binding text sits next to the .doc template, named by appending
                    // DataBindExt to the template path.
                    string content1 = FileUtil.GetFile(mergeheadfile + ReportConstant.DataBindExt);
                    content1 = VelocityHelper.EvaluateString(vctx1, content1);
                    WordReportGenerator.GenerateDoc(mergeheadfile, newmergedHeadFile, content1, "", hasPhoto);
                    BindData bdata1 = new BindData(); bdata1.LoadFromString(content1);
                    // Only a binding that defines a "Topic" data source gets the extra query. Its
                    // result table is written into the freshly generated head file.
                    if (bdata1.DataSource["Topic"] != null)
                    {
                        DataTable m_dt = DataSource.ExecuteQuery(bdata1.DataSource["Topic"] + "");

                        FileStream fs = new FileStream(newmergedHeadFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        Aspose.Word.Document doc = new Aspose.Word.Document(fs);
                        WordReportGenerator.SetTopic(doc, m_dt);
                        // The stream is closed before Save writes to the same path, so the file is
                        // not held open while it is overwritten.
                        fs.Close();
                        doc.Save(newmergedHeadFile);
                    }
                    vfiles.Add(newmergedHeadFile);
                }
                // Worked cases: "isMuljbcl" with a unitId uses the grouped path; otherwise a flag
                // of "1" uses it; "isMuljbcl" without a unitId falls back to the per-id path with
                // template "jbcl". Any other combination keeps the per-id path with the given
                // template.
                if (template == "isMuljbcl" && unitId != "")
                {
                    flag_ismulbcl = true;
                }
                else
                    if (templateFlag == "1")
                    {
                        flag_ismulbcl = true;
                    }
                    else if (template == "isMuljbcl" && unitId == "")
                    {
                        flag_ismulbcl = false;
                        template = "jbcl";
                    }
                if (flag_ismulbcl)
                {
                    // The id-list parameter is skipped when binding query-string values, because
                    // IsMulGenDoc binds "A00" itself as a quoted comma list.
                    VelocityContext vctx1 = new VelocityContext();
                    foreach (string key in request.QueryString)
                    {
                        if (key == key1) continue;
                        vctx1.Put(key, ReportConstant.SqlText(request.QueryString[key]));
                    }
                    foreach (string key in request.Params)
                    {
                        vctx1.Put(key, ReportConstant.SqlText(request.Params[key]));
                    }
                    url = IsMulGenDoc(vctx1, unitId, template, ref arrA00, ref vfiles, Ismerged, mergeTitleField, mergeTitleDS,
                        templateFlag, templateFlagFir);
                    // The grouped path zips when not merging, so the zip forward is chosen here.
                    success = (Ismerged == "1") ? success : "outputzip";
                }
                else
                {
                    // i counts processed ids and indexes the parallel comma lists below. newName
                    // starts as the agent file name, and GenDoc or GenDocQxxb fill it with the
                    // first person's name when it is empty.
                    int i = 0;
                    string newName = AgentFileName;
                    foreach (string id in arrA00)
                    {
                        //id = "009184""009257"
                        VelocityContext vctx = new VelocityContext();
                        foreach (string key in request.QueryString)
                        {
                            if (key == key1) continue;
                            vctx.Put(key, ReportConstant.SqlText(request.QueryString[key]));
                            // The remaining names in multiField carry parallel comma lists, and
                            // the i-th item is bound for the i-th id. With X="a,b", the second
                            // document gets X="b". A shorter list throws IndexOutOfRangeException.
                            if (arrid.Length > 1)
                            {
                                for (int k = 1; k < arrid.Length; k++)
                                {
                                    if (key == arrid[k])
                                    {
                                        vctx.Put(key, ReportConstant.SqlText(request.QueryString[key].Split(cc)[i]));
                                        break;
                                    }
                                }
                            }
                        }
                        foreach (string key in request.Params)
                        {
                            vctx.Put(key, ReportConstant.SqlText(request.Params[key]));
                        }
                        // The current id is bound after the loops, so it overrides any value bound
                        // under the same key from Params.
                        vctx.Put(key1, ReportConstant.SqlText(id));//id = "009184""009257"
                        // Each document gets its own "newguid" value, so templates that use it get
                        // a different value per id.
                        vctx.Put("newguid", System.Guid.NewGuid().ToString());
                        if (tblcod.Trim().Length > 0)
                        {
                            url = GenDocQxxb(vctx, template, id, Ismerged, hasPhoto, ref newName, sql, tblcod);
                        }
                        else
                        {
                            url = GenDoc(vctx, template, id, Ismerged, hasPhoto, ref newName);
                        }

                        // For the per-id path, url holds the full path of the generated .doc, and
                        // vfiles collects these paths in request order after the optional head
                        // file.
                        vfiles.Add(url);
                        i++;
                    }
                    if (Ismerged == "1")
                    {
                        // These templates merge with a page break before each appended file,
                        // including the second one.
                        if (template == "jbcl_hrmly" || template == ("gbrm_rmd_ztynh_ydj")
                            || template.Contains("gbrm_rmd_bwh") || template.Contains("gbrm_rmd_cwh"))
                        {
                            url = MergeWordDocs(vfiles, true, true);
                        }
                        else
                        {
                            url = MergeWordDocs(vfiles);
                        }
                    }
                    else
                    {
                        // A non-empty agent name shorter than 10 characters becomes the zip name,
                        // with a count suffix when more than one id was processed and a timestamp
                        // appended. Otherwise CompressFiles derives the name from the first file.
                        if (newName != "" && newName.Length < 10)
                        {
                            if (i > 1) newName = newName + "等" + i + "人";
                            newName = newName + "_" + getNowdateTimeString();
                            url = CompressFiles(vfiles, newName);
                        }
                        else
                            url = CompressFiles(vfiles);
                        success = "outputzip";
                    }
                }
            }
            else
            {
                VelocityContext vctx = new VelocityContext();
                foreach (string key in request.QueryString)
                {
                    vctx.Put(key, ReportConstant.SqlText(request.QueryString[key]));
                }
                foreach (string key in request.Params)
                {
                    vctx.Put(key, ReportConstant.SqlText(request.Params[key]));
                }
                vctx.Put("newguid", System.Guid.NewGuid().ToString());
                vctx.Put("dataSource", new DataSource());
                vctx.Put("session", HttpContext.Current.Session);
                vctx.Put("request", HttpContext.Current.Request);
                // "A00" receives the raw parameter value already wrapped in single quotes, ready
                // to drop into SQL in the binding text.
                vctx.Put("A00", QuoteSqlValue(request.Params[multiField]));
                string bindName = multiField;
                vctx.Put(bindName, ReportConstant.SqlText(request.Params[multiField]));
                // The fallback to "id" happens after the binding above, so it only changes which
                // request value is used as the document id.
                if ((bindName ?? "") == "") bindName = "id";
                string value = request[bindName];
                // Any generation error turns into the "fail" forward. In that case url keeps its
                // initial empty string.
                try
                {
                    url = GenSingleDoc(vctx, template, value, hasPhoto);
                }
                catch (Exception Ex)
                {
                    success = "fail";
                }
            }
            // A null url comes from IsMulGenDoc when no ids were found. Otherwise the same value
            // is stored under both context keys.
            if (url == null)
            {
                success = "fail";
            }
            else
            {
                form.Ctx.Put("guid", url);
                form.Ctx.Put("file", url);
            }

            return mapping.FindForward(success);
        }

        /// <summary>
        /// Builds year-month-day-hour-minute-second joined by hyphens, without zero padding, so
        /// 9:05:07 ends in "9-5-7". DateTime.Now is read separately for each part.
        /// </summary>
        public string getNowdateTimeString()
        {
            string now = System.DateTime.Now.Year + "-" + System.DateTime.Now.Month + "-" + System.DateTime.Now.Day + "-"
                + System.DateTime.Now.Hour + "-" + System.DateTime.Now.Minute + "-" + System.DateTime.Now.Second;
            return now;
        }

        /// <summary>
        /// Derives the zip name from the first file, compresses all files into the temp folder, and
        /// deletes the sources. It returns the path under ZipTEMP_FILE_PATH rather than the
        /// absolute path it wrote to. An empty list throws at index 0.
        /// </summary>
        private string CompressFiles(ArrayList fileNameLists)
        {
            string firstFileName = fileNameLists[0].ToString();
            string savefilename = "";
            FileInfo fileinfo = new FileInfo(firstFileName);
            // The name is cut at its first '.', so the file name must contain one. It is then cut
            // at the first '_', which strips the "_n" suffix added by GenerateNewFilePath:
            // "Name_2.doc" becomes "Name".
            string sfilename = fileinfo.Name.Substring(0, fileinfo.Name.IndexOf("."));
            int inds = sfilename.IndexOf("_");
            if (inds > -1)
            {
                sfilename = sfilename.Substring(0, inds);
            }
            if (fileNameLists.Count > 1)
            {
                savefilename = sfilename + "等" + fileNameLists.Count + "人_" + getNowdateTimeString();
            }
            else
            {
                // A single file gets the timestamp with no separator, unlike the multi-file form.
                savefilename = sfilename + getNowdateTimeString();
            }
            string fileName = savefilename;
            string zipfileName = ReportConstant.ZipTEMP_FILE_PATH + fileName + ".zip";

            string zipfilename = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + fileName + ".zip";
            FileCompress fc = new FileCompress();
            fc.Compress(fileNameLists, zipfilename);

            foreach (string f in fileNameLists)
            {
                File.Delete(f);
            }
            return zipfileName;
        }

        /// <summary>
        /// Same as the other overload, but the caller supplies the zip name. The source files are
        /// still deleted after compressing.
        /// </summary>
        private string CompressFiles(ArrayList fileNameLists, string FileName)
        {
            string zipfileName = ReportConstant.ZipTEMP_FILE_PATH + FileName + ".zip";

            string zipfilename = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + FileName + ".zip";
            FileCompress fc = new FileCompress();
            fc.Compress(fileNameLists, zipfilename);

            foreach (string f in fileNameLists)
            {
                File.Delete(f);
            }
            return zipfileName;
        }

        /// <summary>
        /// Returns a new GUID unless Ismerged is "0". In that case it looks up the A0101 value for
        /// the id and falls back to the GUID if the query throws.
        /// </summary>
        private string GetFileName(string id, string Ismerged)
        {
            string newName = System.Guid.NewGuid() + "";
            string fileName = newName;
            if (Ismerged == "0")
            {
                try
                {
                    string sql = "select A0101 from A01 where A00='" + (id ?? "").Replace("\\", "\\\\").Replace("'", "''") + "'";
                    // Concatenating with "" turns a null result into an empty string, which then
                    // becomes the file name.
                    fileName = MySqlHelper.ExecuteScalar(sql) + "";
                }
                catch
                {
                    fileName = newName;
                }
            }
            return fileName;
        }
        /// <summary>
        /// Doubles backslashes and single quotes, then wraps the result in single quotes. For
        /// example, O'Neil becomes 'O''Neil', and null becomes ''.
        /// </summary>
        private static string QuoteSqlValue(string value)
        {
            return "'" + (value ?? "").Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

        /// <summary>
        /// Splits on both slash kinds and throws if any segment is exactly "..". Other names,
        /// including null and empty ones, pass unchanged.
        /// </summary>
        private static void CheckTemplateName(string name)
        {
            foreach (string part in (name ?? "").Split('/', '\\'))
            {
                if (part == "..") throw new ApplicationException("invalid template name");
            }
        }

        /// <summary>
        /// Always queries A0101 for the id, using the same escaping as QuoteSqlValue. It falls back
        /// to a fresh GUID only if the query throws, so an empty result yields an empty name.
        /// </summary>
        private string GetFileName(string id)
        {
            string newName = System.Guid.NewGuid() + "";
            string fileName = newName;
            try
            {
                string sql = "select A0101 from A01 where A00='" + (id ?? "").Replace("\\", "\\\\").Replace("'", "''") + "'";
                fileName = MySqlHelper.ExecuteScalar(sql) + "";
            }
            catch
            {
                fileName = newName;
            }
            return fileName;
        }

        //多条件重名
        private ArrayList RenameFileByOrder(ArrayList fileLists)
        {
            // Renames each file on disk with a zero-padded sequence prefix and returns the new
            // paths in the same order.
            ArrayList fileNameLists = new ArrayList();
            int i = 1; //用来生成排序
            // The padding width is the digit count of the file count, with a minimum of 2. Five
            // files get "01" to "05", and 150 files get "001" to "150".
            int num = fileLists.Count.ToString().Length > 2 ? fileLists.Count.ToString().Length : 2; //用来生成排序的 最小位数
            string strNum = "";
            foreach (string f in fileLists)
            {
                // The directory is taken up to the last backslash, so only backslash-separated
                // paths keep their folder.
                string dir = f.Substring(0, f.LastIndexOf('\\') + 1);//目录
                string filenameWithoutExtend = System.IO.Path.GetFileNameWithoutExtension(f);//不带ext的文件名
                if (filenameWithoutExtend.IndexOf("[") > -1)
                {
                    filenameWithoutExtend = filenameWithoutExtend.Substring(0, filenameWithoutExtend.IndexOf("["));//不要带code
                }
                string extend = f.Substring(f.LastIndexOf('.'));//ext
                //去除空白符
                filenameWithoutExtend = filenameWithoutExtend.Trim();
                // The pattern is the full-width ideographic space, which Trim alone does not
                // remove from the middle of the name.
                filenameWithoutExtend = System.Text.RegularExpressions.Regex.Replace(filenameWithoutExtend, @"　", string.Empty);

                //生成排序
                strNum = i.ToString().PadLeft(num, '0');
                filenameWithoutExtend = strNum + filenameWithoutExtend;

                // File.Move throws if the target already exists. The returned list holds the
                // renamed paths.
                System.IO.File.Move(f, dir + filenameWithoutExtend + extend);
                fileNameLists.Add(dir + filenameWithoutExtend + extend);
                i++;
            }
            return fileNameLists;
        }
        /// <summary>
        /// Builds a quoted id list, splits it into groups keyed by unitB00 or by mergeTitleField,
        /// and fills one document per "main" row within each group. It then merges or zips every
        /// file in files. Returns null when no ids exist.
        /// </summary>
        public string IsMulGenDoc(VelocityContext vtx, string unitB00,
            string template, ref string[] arrA00, ref ArrayList files, string Ismerged, string mergeTitleField,
            string mergeTitleDS, string templateFlag, string templateFlagFir)
        {

            BindData bdata = new BindData();
            string dataSource = Constant.AppPath + ReportConstant.TEMPLATE_PATH + template + ".doc";
            string content = FileUtil.GetFile(dataSource + ReportConstant.DataBindExt);
            content = VelocityHelper.EvaluateString(vtx, content);
            bdata.LoadFromString(content);

            DataTable dt = new DataTable();
            string sql_text = "";
            string sql_text_title = "";
            string url = "";

            ArrayList sql_text_list = new ArrayList();
            Hashtable sql_text_ht = new Hashtable();


            // An empty id parameter splits to [""], so this branch loads all ids from the
            // binding's "getA00s" data source instead.
            if (arrA00[0] == "")
            {
                dt = DataSource.ExecuteQuery(bdata.DataSource["getA00s"] + "");
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    sql_text = sql_text + QuoteSqlValue(dt.Rows[i]["A00"] + "") + ",";
                }
            }
            else
            {
                for (int i = 0; i < arrA00.Length; i++)
                {
                    sql_text = sql_text + QuoteSqlValue(arrA00[i]) + ",";
                }
            }
            // A null return tells Execute to use the "fail" forward.
            if (sql_text == "") return null;
            // Removes the trailing comma, so ids 1 and 2 become "'1','2'".
            sql_text = sql_text.Substring(0, sql_text.Length - 1);
            vtx.Put("A00", sql_text);//A00需要传入 存储过程使用
            if (unitB00 == "" || unitB00 == null)
            {
                // The binding is evaluated again so that its data sources can use the new "A00"
                // value.
                content = VelocityHelper.EvaluateString(vtx, content);
                bdata.LoadFromString(content);
                // Only the data source named mergeTitleDS is executed. If none matches, dt keeps
                // the table it already held.
                foreach (string key in bdata.DataSource.Keys)
                {
                    if (key == mergeTitleDS)
                    {
                        dt = DataSource.ExecuteQuery(bdata.DataSource[key] + "");
                    }
                }
                // Groups ids by mergeTitleField while keeping the first-seen order in
                // sql_text_list. With rows (X,1),(X,2),(Y,3),(X,4), X closes as "'1','2'", Y as
                // "'3'", and the last row appends '4' to X. The result is X="'1','2','4'" and
                // Y="'3'", in the order X, Y.
                if (dt.Rows.Count > 0)
                {
                    int i = 0;
                    string cur_B06 = dt.Rows[0][mergeTitleField] + "";
                    foreach (DataRow dr in dt.Rows)
                    {
                        i++;
                        if (cur_B06 == dr[mergeTitleField].ToString())//B06相同
                        {
                            sql_text_title = sql_text_title + QuoteSqlValue(dr["A00"].ToString()) + ",";
                        }
                        else//B06不同
                        {
                            // A value that reappears after another one is appended to its existing
                            // group rather than creating a second entry.
                            if (!sql_text_ht.ContainsKey(cur_B06))
                            {
                                sql_text_title = sql_text_title.Substring(0, sql_text_title.Length - 1);
                                sql_text_ht.Add(cur_B06, sql_text_title);
                                sql_text_list.Add(cur_B06);
                            }
                            else
                            {
                                sql_text_ht[cur_B06] = sql_text_ht[cur_B06] + "," + sql_text_title.Substring(0, sql_text_title.Length - 1);
                            }
                            sql_text_title = QuoteSqlValue(dr["A00"].ToString()) + ",";
                        }
                        if (i == dt.Rows.Count)
                        {
                            if (dr[mergeTitleField].ToString() != cur_B06)
                            {
                                if (!sql_text_ht.ContainsKey(dr[mergeTitleField].ToString()))
                                {
                                    sql_text_ht.Add(dr[mergeTitleField].ToString(), QuoteSqlValue(dr["A00"].ToString()));
                                    sql_text_list.Add(dr[mergeTitleField].ToString());
                                }
                                else
                                {
                                    sql_text_ht[dr[mergeTitleField].ToString()] = sql_text_ht[dr[mergeTitleField].ToString()] + "," + QuoteSqlValue(dr["A00"].ToString());
                                }
                            }
                            else
                            {
                                if (!sql_text_ht.ContainsKey(dr[mergeTitleField].ToString()))
                                {
                                    sql_text_title = sql_text_title + QuoteSqlValue(dr["A00"].ToString());
                                    sql_text_ht.Add(dr[mergeTitleField].ToString(), sql_text_title);
                                    sql_text_list.Add(cur_B06);
                                }
                                else
                                {
                                    sql_text_ht[dr[mergeTitleField].ToString()] = sql_text_ht[dr[mergeTitleField].ToString()] + "," + sql_text_title.Substring(0, sql_text_title.Length - 1);
                                }
                            }
                        }
                        cur_B06 = dr[mergeTitleField].ToString();
                    }
                }
            }
            else
            {
                // With a unit given, every id forms one group keyed by the unit.
                sql_text_ht.Add(unitB00, sql_text);
                sql_text_list.Add(unitB00);
            }

            for (int k = 0; k < sql_text_list.Count; k++)
            {
                vtx.Put("B00", sql_text_list[k]);
                vtx.Put("A00", sql_text_ht[sql_text_list[k]] + "");
                // The binding text is reloaded and evaluated for every group, so B00 and A00
                // reflect the current group.
                string content_mulBaojian = FileUtil.GetFile(dataSource + ReportConstant.DataBindExt);
                content_mulBaojian = VelocityHelper.EvaluateString(vtx, content_mulBaojian);
                BindData bdata_mulBaojian = new BindData();
                bdata_mulBaojian.LoadFromString(content_mulBaojian);
                DataTable dt_A01 = new DataTable();
                DataTable dt_6bao = new DataTable();
                string title_sql_text = "";

                Hashtable ht_dt = new Hashtable();
                // Every data source in the binding is executed. "main" supplies the rows, and each
                // row produces one document.
                foreach (string key in bdata_mulBaojian.DataSource.Keys)
                {
                    ht_dt[key] = DataSource.ExecuteQuery(bdata_mulBaojian.DataSource[key] + "");
                }
                dt_A01 = ht_dt["main"] as DataTable;
                DataRow drTitle = null;

                // With flag "1", the group key is the title text, and each row's title row is the
                // mergeTitleDS row whose A00 and title field both match. The last match wins, and
                // without a match the previous row's title is kept.
                if (templateFlag == "1") //jbcl 事干部精神病不出现在六报中
                {
                    dt_6bao = ht_dt[mergeTitleDS] as DataTable;
                    title_sql_text = sql_text_list[k] + "";
                }
                else//明文为title
                {
                    // Otherwise the title comes from the first row of the mergeTitleDS table and
                    // is the same for every row in the group. An empty table throws here.
                    DataTable dt_mingWen_B06 = ht_dt[mergeTitleDS] as DataTable;
                    title_sql_text = dt_mingWen_B06.Rows[0][mergeTitleField] + "";
                    drTitle = dt_mingWen_B06.Rows[0];
                }

                int kk = 0;
                bool shi_fou_fen_ye = false;
                foreach (DataRow dr in dt_A01.Rows)
                {
                    DataRow drSelct = dr;
                    if (templateFlag == "1")
                    {
                        foreach (DataRow drr in dt_6bao.Rows)
                        {
                            if (drr["A00"] + "" == dr["A00"] + "" && drr[mergeTitleField] + "" == sql_text_list[k] + "")
                            {
                                drTitle = drr;
                            }
                        }
                    }
                    if (kk == 0)
                    {
                        shi_fou_fen_ye = true;
                    }
                    else
                    {
                        shi_fou_fen_ye = false;
                    }
                    kk++;
                    string uri = System.Guid.NewGuid() + "";
                    string A00 = dr["A00"] + "";
                    string newName = GetFileName(A00);
                    string absFilePath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
                    // Each row gets its own uniquely named file, so two people with the same
                    // looked-up name end up as "Name.doc" and "Name_1.doc".
                    url = GenerateNewFilePath(ref newName, absFilePath);
                    shi_fou_fen_ye = (Ismerged == "1") ? shi_fou_fen_ye : true;
                    WordReportGenerator.FillMuWordData(dataSource, url, shi_fou_fen_ye, title_sql_text, mergeTitleField, ref drSelct, ref drTitle);

                    files.Add(url);
                }
            }
            if (Ismerged == "1")
            {
                if (templateFlag == "1")
                {
                    // With flag "1", files are merged with page breaks. The break before the
                    // second file is left out only when templateFlagFir is "0", as with a flag
                    // parameter of "10".
                    url = MergeWordDocs(files, true, (templateFlagFir == "0" ? false : true)); //分面
                }
                else
                {
                    url = MergeWordDocs(files);
                }
            }
            else
            {
                url = CompressFiles(files);
            }
            return url;
        }


        /// <summary>
        /// Returns the full path of the generated .doc, named from the A0101 lookup and made
        /// unique. The ref name is set only while it is still empty, so the caller keeps the first
        /// person's name.
        /// </summary>
        public string GenDoc(VelocityContext vctx, string template, string A00, string Ismerged, string hasPhoto, ref string fileName)
        {
            string uri = System.Guid.NewGuid() + "";
            string newName = GetFileName(A00);
            if (fileName == "") fileName = newName;
            string absFilePath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
            string newDocAbsFilePath = GenerateNewFilePath(ref newName, absFilePath);
            string dataSource = Constant.AppPath + ReportConstant.TEMPLATE_PATH + template + ".doc";
            string content = FileUtil.GetFile(dataSource + ReportConstant.DataBindExt);
            content = VelocityHelper.EvaluateString(vctx, content);
            WordReportGenerator.GenerateDoc(dataSource, newDocAbsFilePath, content, A00, hasPhoto);
            return newDocAbsFilePath;
        }

        /// <summary>
        /// Unlike GenDoc, the file is named from the caller's ref name, and GenerateNewFilePath may
        /// change that name to "name_1" and so on. sql and tblcod are passed on to the generator.
        /// </summary>
        public string GenDocQxxb(VelocityContext vctx, string template, string A00, string Ismerged, string hasPhoto, ref string fileName, string sql, string tblcod)
        {
            string uri = System.Guid.NewGuid() + "";
            string newName = GetFileName(A00);
            if (fileName == "") fileName = newName;
            string absFilePath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
            string newDocAbsFilePath = GenerateNewFilePath(ref fileName, absFilePath);
            string dataSource = Constant.AppPath + ReportConstant.TEMPLATE_PATH + template + ".doc";
            string content = FileUtil.GetFile(dataSource + ReportConstant.DataBindExt);
            content = VelocityHelper.EvaluateString(vctx, content);
            WordReportGenerator.GenerateDoc(dataSource, newDocAbsFilePath, content, A00, hasPhoto, sql, tblcod);
            return newDocAbsFilePath;
        }

        /// <summary>
        /// Appends "_1", "_2" and so on until no file of that name exists in the folder, and
        /// returns the final name through the ref parameter. For example, if Name.doc exists the
        /// result is Name_1.doc. The file itself is not created here.
        /// </summary>
        private string GenerateNewFilePath(ref string newFileName, string dirPath)
        {
            string newFilePath = Path.Combine(dirPath, newFileName + ".doc");
            FileInfo file = new FileInfo(newFilePath);
            string initName = newFileName;
            int i = 1;
            while (file.Exists)
            {
                newFileName = initName + "_" + (i++);
                newFilePath = Path.Combine(dirPath, newFileName + ".doc");
                file = new FileInfo(newFilePath);
            }

            return newFilePath;
        }

        /// <summary>
        /// Returns the unique file name without folder or extension, unlike GenDoc, which returns
        /// the full path.
        /// </summary>
        public string GenSingleDoc(VelocityContext vctx, string template, string A00, string hasPhoto)
        {
            string newName = GetFileName(A00);
            string absFilePath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
            string newDocAbsFilePath = GenerateNewFilePath(ref newName, absFilePath);
            string dataSource = Constant.AppPath + ReportConstant.TEMPLATE_PATH + template + ".doc";
            string content = FileUtil.GetFile(dataSource + ReportConstant.DataBindExt);
            content = VelocityHelper.EvaluateString(vctx, content);
            WordReportGenerator.GenerateDoc(dataSource, newDocAbsFilePath, content, A00, hasPhoto);
            return newName;
        }

        /// <summary>
        /// Uses the first file as the base and appends the first section of every later file into
        /// its first section, deleting each later file once it has been appended. The result is
        /// saved under a new name, the first file is deleted, and the name is returned without
        /// extension.
        /// </summary>
        public string MergeWordDocs(ArrayList files)
        {
            string first = files[0].ToString();
            string tempPath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
            string newName, filename;
            GenerateFileName(files, first, tempPath, out newName, out filename);

            int shi_ge_bk = 0;
            FileStream stream = new FileStream(first, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Aspose.Word.Document doc = new Aspose.Word.Document(stream);
            Aspose.Word.Section section = doc.Sections[0];
            ArrayList bk = new ArrayList();
            for (int i = 1; i < files.Count; i++)
            {
                int index = i + 1;
                FileStream sdoc = new FileStream(files[i].ToString(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                Aspose.Word.Document doc2 = new Aspose.Word.Document(sdoc);                
                try
                {//暂时把拿取编级和工龄放在页眉，所以判断
                    // Takes the body text up to the first paragraph mark followed by two char 7
                    // marks, which Word text uses for cell and row ends. If no such sequence
                    // exists, Substring throws, the empty catch skips the text, and the append
                    // below still runs.
                    shi_ge_bk = doc2.Sections[0].Body.Range.Text.IndexOf((char)13 + "" + (char)7 + "" + (char)7);
                    string temtxt = doc2.Sections[0].Body.Range.Text.Substring(0, shi_ge_bk);
                    temtxt = temtxt.Replace((char)13 + "", "");
                    if (temtxt.Trim() != "")
                    {
                        // Only distinct, non-blank leading texts from the appended files are kept.
                        // The base file itself is never scanned.
                        if (!bk.Contains(temtxt))
                        {
                            bk.Add(temtxt);
                        }
                    }
                }
                catch { }
                Aspose.Word.Section sec = doc2.Sections[0].Clone();
                section.AppendContent(sec);

                sdoc.Close();

                File.Delete(files[i].ToString());
            }

            Aspose.Word.DocumentBuilder builder = new Aspose.Word.DocumentBuilder(doc);

            bool isSet = false;
            try
            {
                if (bk.Count > 0)
                {
                    for (int k = 0; k < bk.Count; k++)
                    {
                        // For each collected text, the first paragraph in the merged section that
                        // matches it gets a page break inserted at the paragraph before it, and
                        // later matches are removed. A match at index 0 throws, and the catch
                        // swallows it.
                        Aspose.Word.NodeCollection myNodeCollection = doc.Sections[0].Body.GetChildNodes(Aspose.Word.NodeType.Paragraph, true);
                        for (int myi = 0; myi < myNodeCollection.Count; myi++)
                        {
                            string bh = myNodeCollection[myi].GetText().Replace((char)13 + "", "");
                            if (bh == bk[k] + "")
                            {
                                if (!isSet)
                                {
                                    builder.MoveTo(myNodeCollection[myi - 1]);
                                    builder.InsertBreak(Aspose.Word.BreakType.PageBreak);
                                    isSet = true;
                                }
                                else
                                    myNodeCollection[myi].Remove();
                            }
                        }
                        isSet = false;
                    }
                }
            }
            catch { }

            // Saving happens before the base stream is closed, and the base file is deleted only
            // after the merged copy exists.
            doc.Save(filename);
            stream.Close();

            File.Delete(first);
            return newName;
        }
        /// <summary>
        /// Merges like the other overload but without the text scan. When shi_fou_fen_ye is set, a
        /// page break is inserted before each appended file. With three files and
        /// FenMian_FirstPage_Split false, the second file gets no break and the third gets one.
        /// </summary>
        public string MergeWordDocs(ArrayList files, bool shi_fou_fen_ye, bool FenMian_FirstPage_Split)
        {
            string first = files[0].ToString();
            string tempPath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
            string filename, newName;
            GenerateFileName(files, first, tempPath, out newName, out filename);
            FileStream stream = new FileStream(first, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Aspose.Word.Document doc = new Aspose.Word.Document(stream);
            Aspose.Word.Section section = doc.Sections[0];

            ArrayList bk = new ArrayList();
            /*----按页码分割---------*/

            for (int i = 1; i < files.Count; i++)
            {
                int index = i + 1;
                FileStream sdoc = new FileStream(files[i].ToString(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                Aspose.Word.Document doc2 = new Aspose.Word.Document(sdoc);

                if (shi_fou_fen_ye)
                {
                    // A new DocumentBuilder starts at the beginning of doc2, so the page break
                    // lands before that file's content.
                    Aspose.Word.DocumentBuilder builder2 = new Aspose.Word.DocumentBuilder(doc2);
                    if ((i == 1 & FenMian_FirstPage_Split) || i != 1)
                    {
                        builder2.InsertBreak(Aspose.Word.BreakType.PageBreak);
                    }
                }



                Aspose.Word.Section sec = doc2.Sections[0].Clone();
                section.AppendContent(sec);
                sdoc.Close();

                File.Delete(files[i].ToString());
            }

            doc.Save(filename);
            stream.Close();

            File.Delete(first);
            return newName;
        }

        /// <summary>
        /// Builds the merged file's base name and full path from the first file, cutting its name
        /// at the first '.' and then at the first '_'. For example, "Name_1.doc" merged with two
        /// others gives "Name" plus the count suffix for 3 and a timestamp.
        /// </summary>
        private void GenerateFileName(ArrayList files, string first, string tempPath, out string newName, out string filename)
        {
            newName = "";
            FileInfo fileinfo = new FileInfo(first);
            string sfilename = fileinfo.Name.Substring(0, fileinfo.Name.IndexOf("."));
            int inds = sfilename.IndexOf("_");
            if (inds > -1)
            {
                sfilename = sfilename.Substring(0, inds);
            }


            if (files.Count > 1)
            {
                newName = sfilename + "等" + files.Count + "人_" + getNowdateTimeString();
            }
            else
            {
                // A single file gets an underscore before the timestamp, so the merged name never
                // equals the source name.
                newName = sfilename + "_" + getNowdateTimeString();
            }

            filename = Path.Combine(tempPath, newName + ".doc");
        }

    }
}
