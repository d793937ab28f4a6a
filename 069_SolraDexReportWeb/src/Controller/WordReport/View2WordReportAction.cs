/*
 * Turns request parameters into Word reports: it fills a Velocity context, evaluates the
 * template's data-binding file and has WordReportGenerator write .doc files into the temp
 * directory. Execute takes one of three paths. A single request goes to GenSingleDoc. A batch by
 * person calls GenDoc once per id. A batch by unit goes to IsMulGenDoc, which groups ids by unit
 * name before generating. In batch mode the generated paths collect in one ArrayList, which
 * MergeWordDocs appends into a single document or CompressFiles zips, and both delete the source
 * files afterwards. The resulting name is stored in form.Ctx under "guid" and "file" before
 * forwarding.
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using SolraDex.Report.ExcelReport;
using System.IO;
using SolraDex.Report.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.BAP.Util;
using NVelocity;
using SolraDex.ezWeb.Template;
using System.Data;
using Aspose.Cells;
using System.Web;
using System.Data.OleDb;
using Aspose.Word;


namespace SolraDex.Report.Web.Controller.WordReport
{
    /// <summary>
    /// Execute dispatches to the helpers below; the class keeps no fields, so every request works
    /// only on its own locals and on files in the temp directory.
    /// </summary>
    class View2WordReportAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 反射到web文件出生成报表和下载的路径
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string template = request["template"];
            // Any value other than "1" sends a batch down the zip path, while GetFileName names
            // files by person only when the value is exactly "0".
            string ismerged = request["Ismerged"] ?? "";//生成word时是否合并，默认合并
            // When given, this template is copied and becomes the first entry in files, so
            // MergeWordDocs uses it as the base document that every generated report is appended
            // to.
            string mergedHeadFile = request["mergedHeadFile"] ?? "";//合并时又要生成一个报表
            if (ismerged == "" || ismerged == "undefined") ismerged = "1";
            // The template check runs after the Ismerged default, so a missing template fails
            // before any file is created.
            if ((template ?? "") == "") throw new ApplicationException("need template name");//导出模板的名称
            string hasPhoto = request["hasPhoto"] ?? "";//是否需要照片
            if (hasPhoto == "" || hasPhoto == "undefined") hasPhoto = "1";//1为需要
            bool forardMul = false;
            string file = "";//生成成功后的文件名
            string outputtemp = "";//输出路径，不同的情况输出的路径不同
            string success = "success";//跳转
            // Only the exact string "true" selects batch mode; anything else produces one
            // document.
            if (request["isMulti"] == "true")
            {
                //是批量生成的报表
                //先要判断是合并还是分开
                char[] splitChar = new char[] { ',' };
                // multiField is a comma list of parameter names, for example "A00,B00"; the first
                // names the parameter holding the comma-separated ids, and the rest name
                // parameters whose values line up with those ids by position.
                string[] multiField = (request["multiField"] ?? "").Split(splitChar);//用mutiField中的数据来区分不同的值
                string multicol = multiField[0];//用来区分其它的值的第一个参数
                // Each element becomes one person, so "a,b" yields two reports, or two members of
                // the id list in the unit path.
                string[] arrA00 = request[multicol].Split(splitChar);//参数的值
                ArrayList files = new ArrayList();
                //防止无人行，先放一个生成资料专用库中人员的空表吧
                if (mergedHeadFile != "")
                {
                    string pathhead = GetTemplatePath(mergedHeadFile);
                    // Copying to a GUID-named file in the temp directory means the later delete in
                    // MergeWordDocs removes the copy rather than the template.
                    string newpathhead = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + System.Guid.NewGuid() + ".doc";
                    if (System.IO.File.Exists(pathhead))
                    {
                        System.IO.File.Copy(pathhead, newpathhead,true);
                    }
                    files.Add(newpathhead);
                }
                string unitId = request["unitId"] ?? "";
                // With a unit id, this template groups everyone under that one unit; gbrm_jbcl
                // always groups by unit, and isMuljbcl without a unit falls back to per-person
                // generation with the jbcl template.
                if(template == "isMuljbcl" && unitId != "")//本单位的按单位生成时的特殊模板
                {
                    forardMul = true;
                }
                else if(template == "gbrm_jbcl")//干部任免表按单位生成的模板
                {
                    forardMul = true;
                }
                else if (template == "isMuljbcl" && unitId == "")
                {
                    //调用父模块时（登包按报表生成干部任免呈报表时），该模块不带单位参数，则设置为调用工作简历模块的值进行合并
                    forardMul = false;
                    template = "jbcl";
                }
                if (forardMul)
                {
                    //按单位  按人合并  按人生成报表
                    VelocityContext singlectx = new VelocityContext();
                    //把参数都重新装载到velocity的上下文中

                    foreach (string key in request.QueryString)
                    {
                        // The id list is left out because IsMulGenDoc builds its own quoted A00
                        // list and sets B00 per unit.
                        if(key == multicol)continue;
                        singlectx.Put(key, ReportConstant.SqlText(request.QueryString[key]));
                    }
                    // files may already hold the head copy, and IsMulGenDoc merges or zips the
                    // whole list itself, so outputtemp is already the final name.
                    outputtemp = IsMulGenDoc(singlectx, unitId,template, ref arrA00, ref files, ismerged);
                    
                    
                    // "outputzip" is the forward used when a zip was produced instead of a merged
                    // document.
                    success = ismerged == "1" ? success : "outputzip";
                }
                else
                {
                    // indexP is the position of the current id, used to pick the matching element
                    // from the other multiField parameters.
                    int indexP = 0;
                    foreach (string A00 in arrA00)
                    {
                        VelocityContext singlectx = new VelocityContext();
                        //把参数都重新装载到velocity的上下文中

                        foreach (string key in request.QueryString)
                        {
                            if(key==multicol)
                                continue;
                            // Every parameter is copied first; a positional one is then
                            // overwritten below with just this person's element.
                            singlectx.Put(key, ReportConstant.SqlText(request.QueryString[key]));
                            if (multiField.Length > 1)
                            {
                                for (int i = 1; i < multiField.Length; i++)
                                {
                                    if (key == multiField[i])
                                    {
                                        // Example: multiField "A00,B00" with B00 "x,y" gives the
                                        // second person B00 = "y".
                                        singlectx.Put(key, ReportConstant.SqlText(request.QueryString[key].Split(splitChar)[indexP]));
                                        break;
                                    }
                                }
                            }
                        }

                        // Set after the loop so the current id replaces whatever the template
                        // would otherwise see under that name.
                        singlectx.Put(multicol, ReportConstant.SqlText(A00));
                        // Each document gets its own newguid value for templates that create a row
                        // or table keyed by it.
                        singlectx.Put("newguid",System.Guid.NewGuid().ToString());

                        // GenDoc returns the full path, which the merge or compress step needs to
                        // open and later delete the file.
                        file = GenDoc(singlectx, template, A00, ismerged,hasPhoto);
                        files.Add(file);
                        indexP++;
                       
                    }
                    if (ismerged == "1")
                    { 
                        //要合并
                        outputtemp = MergeWordDocs(files);
                    }
                    else
                    {
                        //不要合并，要生成压缩包
                        outputtemp = CompressFiles(files);
                        success = "outputzip";
                    }
                }
            }
            else
            {
                // Single document: the query string is loaded, then Params, which also covers form
                // fields; a key present in both ends up with the value from Params.
                VelocityContext singlectx = new VelocityContext();

                //把参数都重新装载到velocity的上下文中
                foreach (string key in request.QueryString)
                {
                    singlectx.Put(key, ReportConstant.SqlText(request.QueryString[key]));
                }
                foreach (string key in request.Params)
                {
                    singlectx.Put(key, ReportConstant.SqlText(request.Params[key]));
                }
                singlectx.Put("newguid", System.Guid.NewGuid().ToString());//新建一个表，放新的guid

                // The template can reach a DataSource object directly through "dataSource".
                singlectx.Put("dataSource",new DataSource());
                string multiField = request["multiField"];
                // The id parameter name defaults to "id"; if that parameter is absent, A00 becomes
                // an empty string rather than null.
                if ((multiField ?? "") == "") multiField = "id";
                string A00 = request[multiField]+string.Empty;
                outputtemp = GenSingleDoc(singlectx, template, A00, hasPhoto);
            }
            // The same value is published under both names for the forwarded view.
            form.Ctx.Put("guid", outputtemp);
            form.Ctx.Put("file", outputtemp);
            return mapping.FindForward(success);
        }
        /// <summary>
        /// 生成文件名前缀
        /// </summary>
        /// <returns></returns>
        /// <summary>
        /// 取得模板文件路径，模板须位于模板目录下
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string GetTemplatePath(string name)
        {
            // Template names are resolved under the template directory and get a ".doc" suffix.
            string baseDir = Constant.AppPath + ReportConstant.TEMPLATE_PATH;
            string path = baseDir + name + ".doc";
            // An empty base directory is resolved as the current directory so GetFullPath still
            // gets a valid argument.
            string root = System.IO.Path.GetFullPath(baseDir.Length == 0 ? "." : baseDir);
            // Adding the trailing separator stops a sibling directory whose name merely starts
            // with the same text from passing the prefix test.
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                root += System.IO.Path.DirectorySeparatorChar;
            // A name such as "../x" resolves outside root and is rejected; the comparison ignores
            // case.
            if (!System.IO.Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new ApplicationException("invalid template name");
            return path;
        }
        public string getNowdateTimeString()
        {
            // Parts are not zero-padded, and two calls within the same second return the same
            // string.
            string dateStr = DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + "-"
                 + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-" + DateTime.Now.Second;
            return dateStr;
        }
        private string CompressFiles(ArrayList fileNameLists)
        {
            string timeDate=getNowdateTimeString();
            // The returned name is built from ZipTEMP_FILE_PATH, while the archive itself is
            // written under AppPath plus TEMP_FILE_PATH.
            string fileName = ReportConstant.ZipTEMP_FILE_PATH + timeDate + ".zip";
            string zipPath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + timeDate + ".zip";
            FileCompress fileComp = new FileCompress();
            fileComp.Compress(fileNameLists, zipPath);
            // Source documents are deleted only after Compress returns, so a failure during
            // compression leaves them on disk.
            foreach (string filePath in fileNameLists)
            {
                System.IO.File.Delete(filePath);
            }
            return fileName;
        }

        /// <summary>
        /// 取得生成文档的文件名，不合并时按人名命名
        /// </summary>
        /// <param name="id"></param>
        /// <param name="Ismerged"></param>
        private string GetFileName(string id,string Ismerged)
        {
            // A GUID is the default name, and it is also the fallback whenever the person lookup
            // cannot be used.
            string file = System.Guid.NewGuid()+"";//生成的文件名
            string returnFileName = file;
            if (Ismerged == "0")
            {
                //生成出来的文档按人名保存
                try
                {
                    // Single quotes in the id are doubled before it is placed in the SQL literal.
                    string sql = "select A0101 from A01 where A00='" + (id ?? "").Replace("'", "''") + "'";
                    returnFileName = DataSource.ExecuteScalar(sql) + "";
                    // A blank name falls back to the GUID; a name already used by a .doc in the
                    // temp directory gets "_" and the GUID appended so it does not overwrite that
                    // file.
                    if (returnFileName.Trim() == "")
                        returnFileName = file;
                    else if (System.IO.File.Exists(Constant.AppPath + ReportConstant.TEMP_FILE_PATH + returnFileName + ".doc"))
                        returnFileName = returnFileName + "_" + file;
                }
                catch
                {
                    // Any exception from the lookup also falls back to the GUID name.
                    returnFileName = file;
                }
            }
            return returnFileName;
        }

        /// <summary>
        /// 批量按人生成报表
        /// </summary>
        /// <param name="vtx">velocity上下文参数</param>
        /// <param name="unitB00">如果特别指定了父模块传过来的单位</param>
        /// <param name="template">模板名称</param>
        /// <param name="arrA00">该模块方法公用的数组</param>
        /// <param name="files">该模块方法公用的文件数组</param>
        /// <param name="Ismerged">该模块方法公用的词语合并与否的标识</param>
        /// <returns></returns>
        public string IsMulGenDoc(VelocityContext vtx, string unitB00, string template, ref string[] arrA00, ref ArrayList files, string Ismerged)
        {
            //批量  按人  按单位
            //先按单位去查出人员数据，然后循环去遍历每个单位的
            //人员以的到文件
            string file = "";//返回文件
            // The data-binding definition sits next to the template, at the template path plus
            // DataBindExt.
            string FilePath = GetTemplatePath(template);
            string file_content = FileUtil.GetFile(FilePath + ReportConstant.DataBindExt);
            //把A00的数组转化为串
            string arrA00Str = "";
            string arrA00Byunit = "";
            string returnFileName = "";
            ArrayList arrUnit = new ArrayList();
            Hashtable htUnitA00 = new Hashtable();
            for (int i = 0; i < arrA00.Length; i++)
            {
                // Builds a SQL list such as "'a','b'" from ids a and b, with quotes doubled inside
                // each id.
                arrA00Str = arrA00Str + "'" + arrA00[i].Replace("'", "''") + "',";
            }
            // Split always yields at least one element, so at least one trailing comma is here to
            // trim.
            arrA00Str = arrA00Str.Substring(0, arrA00Str.Length - 1);
            // A00 is set first so the binding's A02 query can filter on the whole list when units
            // are looked up.
            vtx.Put("A00", arrA00Str);//不管是否指定了unitid都先设置一遍A00
            // Without a unit, only the A02 query is run, and its rows are grouped by the unit-name
            // column into arrUnit (first-seen order) and htUnitA00 (unit name to quoted id list).
            if (unitB00 == "" || unitB00 == null)
            {
                //先查询出数据与单位的对应情况
                file_content = VelocityHelper.EvaluateString(vtx, file_content);
                BindData bd = new BindData();
                bd.LoadFromString(file_content);//加载数据定义
                DataTable dt = new DataTable();
                foreach (string key in bd.DataSource.Keys)
                {
                    if (key == "A02")
                    {
                        // If several keys matched, the last one would win; with no A02 key, dt
                        // stays empty and no unit, and so no document, is produced.
                        dt = DataSource.ExecuteQuery(bd.DataSource[key] + "");
                    }
                }
                if (dt.Rows.Count > 0)//如果数据不为空进行处理
                {
                    int index = 0;
                    // Starting from the first row's unit means that row extends the current run
                    // instead of closing an empty one.
                    string tempUnitName = dt.Rows[0]["任职机构名称"] + "";
                    foreach (DataRow dr in dt.Rows)
                    {
                        index++;
                        // Consecutive rows of one unit extend the buffer; a change of unit closes
                        // the run into the table. Example: (U1,a),(U1,b),(U2,c) stores U1 =
                        // "'a','b'" when c arrives, and the last-row step below then stores U2 =
                        // "'c'".
                        if (tempUnitName == (dr["任职机构名称"].ToString()))
                        {
                            arrA00Byunit = arrA00Byunit + "'" + dr["A00"].ToString() + "',";
                        }
                        else
                        {
                            //如果这个Hashtable还没存在Key为tempBB0104，则建
                            if (!htUnitA00.ContainsKey(tempUnitName))
                            {
                                arrA00Byunit = arrA00Byunit.Substring(0, arrA00Byunit.Length - 1);
                                //把这个单位与A00的数组到htUnitA00中
                                htUnitA00.Add(tempUnitName, arrA00Byunit);
                                //记录单位
                                arrUnit.Add(tempUnitName);
                            }
                            else
                            {
                                //如果已经存在Hashtable中，则在原来的基础上加
                                htUnitA00[tempUnitName] = htUnitA00[tempUnitName] + "," + arrA00Byunit.Substring(0, arrA00Byunit.Length - 1);
                            }
                            //重新来记录下一个单位的数据
                            arrA00Byunit = "'" + dr["A00"].ToString() + "',";
                        }
                        //虚最后一次循环时
                        if (index == dt.Rows.Count)
                        {
                            if (dr["任职机构名称"].ToString() != tempUnitName)
                            {
                                //如果这个Hashtable还没存在Key为tempBB0104，则建
                                if (!htUnitA00.ContainsKey(dr["任职机构名称"].ToString()))
                                {
                                    htUnitA00.Add(dr["任职机构名称"].ToString(), "'" + dr["A00"].ToString() + "'");
                                    arrUnit.Add(dr["任职机构名称"].ToString());
                                }
                                else
                                {
                                    //如果已经存在Hashtable中，则在原来的基础上加
                                    htUnitA00[dr["任职机构名称"].ToString()] = htUnitA00[dr["任职机构名称"].ToString()] + ",'" + dr["A00"].ToString() + "'";
                                }
                            }
                            else
                            {
                                //如果是相同的，将最后一个的arrA00Byunit加进去
                                if (!htUnitA00.ContainsKey(dr["任职机构名称"].ToString()))
                                {
                                    arrA00Byunit = arrA00Byunit + "'" + dr["A00"].ToString() + "'";
                                    htUnitA00.Add(dr["任职机构名称"].ToString(), arrA00Byunit);
                                    arrUnit.Add(tempUnitName);
                                }
                                else
                                {
                                    //如果已经存在Hashtable中，则在原来的基础上加
                                    htUnitA00[dr["任职机构名称"].ToString()] = htUnitA00[dr["任职机构名称"].ToString()] + ",'" + dr["A00"].ToString() + "'";
                                }
                            }
                        }

                        tempUnitName = dr["任职机构名称"].ToString();
                    }
                }
            }
            else //如果指定了父模块传过来的unitid,就不再分单位处理
            {                
                // A given unit id puts all ids in one group under that id, with no query needed.
                htUnitA00.Add(unitB00, arrA00Str);
                arrUnit.Add(unitB00);
            }
            //联合作处理，arrUnit这个数组已经按单位把查出来的数据保存到arrUnit和htUnitA00中
            for (int i = 0; i < arrUnit.Count; i++)
            {
                // B00 and A00 are reset per unit, and the binding is re-read and re-evaluated so
                // every query sees only that unit's people.
                vtx.Put("B00", arrUnit[i]);
                vtx.Put("A00", htUnitA00[arrUnit[i]] + "");
                string file_content_temp = FileUtil.GetFile(FilePath + ReportConstant.DataBindExt);
                file_content_temp = VelocityHelper.EvaluateString(vtx, file_content_temp);
                BindData bd_temp = new BindData();
                bd_temp.LoadFromString(file_content_temp);//加载数据定义
                DataTable dtTemp = new DataTable();
                DataTable dtTemp1 = new DataTable();
                string tempUnitName = "";
                Hashtable htData = new Hashtable();
                DataRow drA02 = null;

                foreach (string key in bd_temp.DataSource.Keys)
                {
                    // Every query in the binding runs, and the results are kept by key for the
                    // "main" and "A02" lookups below.
                    htData[key] = DataSource.ExecuteQuery(bd_temp.DataSource[key] + "");
                }
                // Each row of "main" produces one document.
                dtTemp = htData["main"] as DataTable;
                //判断模板为前任免表为单独处理
                if (template == "gbrm_jbcl")
                {
                    // For gbrm_jbcl, each person's A02 row is looked up by id and unit; for the
                    // other templates, the first A02 row is shared by everyone in the unit.
                    dtTemp1 = htData["A02"] as DataTable;
                    tempUnitName = arrUnit[i].ToString();
                }
                else
                {
                    DataTable drA02Table = htData["A02"] as DataTable;
                    tempUnitName = drA02Table.Rows[0]["任职机构名称"] + "";
                    drA02 = drA02Table.Rows[0];
                }

                int indexDT = 0;
                bool newFile = false;
                foreach (DataRow dr in dtTemp.Rows)
                {
                    DataRow currentRow = dr;
                    if (template == "gbrm_jbcl")
                    {
                        foreach (DataRow tempdr in dtTemp1.Rows)
                        {
                            // The last matching row wins; if none matches, drA02 keeps the row
                            // found for the previous person.
                            if (tempdr["A00"] + "" == dr["A00"] + "" && tempdr["任职机构名称"] + "" == arrUnit[i].ToString())
                            {
                                drA02 = tempdr;
                            }
                        }
                    }
                     
                    
                    // Only the first person of a unit is flagged as a new file.
                    if (indexDT ==0)
                    {
                        newFile = true;
                    }
                    else
                    {
                        newFile = false;
                    }
                    indexDT++;
                    //这里是每次生成文件都不同的地方，用来作为参数 来保存生成的不同的word文件
                    string guid = System.Guid.NewGuid() + "";
                    string A00 = dr["A00"] + "";
                    //保存文档名称，不同的情况名称可能会不同
                    string returnfile = GetFileName(A00, Ismerged);
                    file = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + returnfile+".doc";

                    // When not merging, every person is flagged as a new file.
                    newFile = Ismerged == "1" ? newFile : true;
                    //生成这个单位对应的多人文档文件
                    WordReportGenerator.Fill2MuWordData(FilePath, file, newFile, tempUnitName, ref currentRow, ref drA02);
                    // Each person's file is added to the shared list that is merged or zipped
                    // below.
                    files.Add(file);
                }
            }

            if (Ismerged == "1")
            {

                // The list also holds any head copy added in Execute, so it ends up first in the
                // merge.
                returnFileName = MergeWordDocs(files);
            }
            else
            {
                returnFileName=CompressFiles(files);
            }
            return returnFileName;
        }

        /// <summary>
        /// 批量生成Word单个文档
        /// </summary>
        /// <param name="vctx"></param>
        /// <param name="template"></param>
        /// <param name="A00"></param>
        /// <param name="Ismerged"></param>
        /// <param name="hasPhoto"></param>
        /// <returns></returns>
        public string GenDoc(VelocityContext vctx, string template, string A00, string Ismerged, string hasPhoto)
        {
            //这里呢是每次生成文件都不同的地方，用来作为参数 来保存生成的word文件
            string guid = System.Guid.NewGuid()+"";
            //保存文档名称，不同的情况名称可能会不同
            string returnfile = GetFileName(A00, Ismerged);
            // The full path is returned because the caller merges or zips it and then deletes it.
            string file = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + returnfile+".doc";
            string FilePath = GetTemplatePath(template);
            string file_content = FileUtil.GetFile(FilePath + ReportConstant.DataBindExt);
            file_content = VelocityHelper.EvaluateString(vctx, file_content);
            // The evaluated binding text and the person id drive the fill; hasPhoto is passed
            // through unchanged.
            WordReportGenerator.GenerateDoc(FilePath, file, file_content, A00, hasPhoto);

            return file;
        }

        /// <summary>
        /// 报表统计生成报表
        /// </summary>
        /// <param name="vctx"></param>
        /// <param name="template"></param>
        /// <param name="A00"></param>
        /// <param name="hasPhoto"></param>
        /// <returns></returns>
        public string GenSingleDoc(VelocityContext vctx, string template, string A00, string hasPhoto)
        {
            //这里呢是每次生成文件都不同的地方，用来作为参数 来保存生成的word文件
            string returnfile = "报表"+System.Guid.NewGuid() + "";
            string file = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + returnfile+".doc";
            string FilePath = GetTemplatePath(template);
            string file_content = FileUtil.GetFile(FilePath + ReportConstant.DataBindExt);
            file_content = VelocityHelper.EvaluateString(vctx, file_content);
            WordReportGenerator.GenerateDoc(FilePath, file, file_content, A00, hasPhoto);

            // Only the bare name is returned here, unlike GenDoc, which returns the full path.
            return returnfile;
        }
        /// <summary>
        /// 批量生成Word后合并
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public string MergeWordDocs(ArrayList files)
        {
            // The first file is the base document: the first section of every later file is
            // appended into its first section.
            string firstFile = files[0].ToString();

            string returnFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
            string file = "报表" + System.Guid.NewGuid() + "";
            string savepath = returnFile + file + ".doc";
            int titleIndex = 0;

            // FileShare.ReadWrite lets the files be opened while another handle to them is still
            // open.
            FileStream fsFirst = new FileStream(firstFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Aspose.Word.Document doc1 = new Aspose.Word.Document(fsFirst);
            Aspose.Word.Section sectionA = doc1.Sections[0];
            //记录各文档第一个表格前的标题
            ArrayList titles = new ArrayList();
            
            for (int i = 1; i < files.Count; i++)
            {
                int index = i + 1;
                FileStream fsNext = new FileStream(files[i].ToString(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                Aspose.Word.Document doc2 = new Aspose.Word.Document(fsNext);
                try
                {
                    titleIndex = doc2.Sections[0].Body.Range.Text.IndexOf("\r\u0007\u0007");
                    string title = doc2.Sections[0].Body.Range.Text.Substring(0, titleIndex);
                    title = title.Replace("\r", "");
                    if (title.Trim() != "")
                    {
                        // Titles are kept distinct, in the order they were first seen; titles from
                        // the first file are never collected.
                        if (!titles.Contains(title))
                        {
                            titles.Add(title);
                        }
                    }
                }
                catch
                {
                }
                // A clone is appended, so the source stream can be closed and its file deleted
                // straight away.
                Aspose.Word.Section sectionB = doc2.Sections[0].Clone();
                sectionA.AppendContent(sectionB);
                fsNext.Close();
                System.IO.File.Delete(files[i].ToString());
            }
            //相同的标题只保留第一个，并在其前面分页
            Aspose.Word.DocumentBuilder builder = new Aspose.Word.DocumentBuilder(doc1);
            bool breakInserted = false;
            try
            {
                if (titles.Count > 0)
                {
                    for (int t = 0; t < titles.Count; t++)
                    {
                        // For each title, the first matching paragraph gets a page break inserted
                        // at the paragraph before it, and every later match is removed, so a
                        // repeated heading appears once.
                        Aspose.Word.NodeCollection paragraphs = doc1.Sections[0].Body.GetChildNodes(Aspose.Word.NodeType.Paragraph, true);
                        for (int p = 0; p < paragraphs.Count; p++)
                        {
                            string text = paragraphs[p].GetText().Replace("\r", "");
                            if (text == titles[t] + "")
                            {
                                if (!breakInserted)
                                {
                                    // A match in the very first paragraph has no previous
                                    // paragraph; the exception reaches the outer catch and stops
                                    // any further deduplication.
                                    builder.MoveTo(paragraphs[p - 1]);
                                    builder.InsertBreak(Aspose.Word.BreakType.PageBreak);
                                    breakInserted = true;
                                }
                                else
                                {
                                    paragraphs[p].Remove();
                                }
                            }
                        }
                        // Reset so the next title again keeps its first occurrence.
                        breakInserted = false;
                    }
                }
            }
            catch
            {
            }
            // The document is saved before the base stream is closed and the base file is deleted;
            // the returned name has no directory or extension.
            doc1.Save(savepath);
            fsFirst.Close();
            System.IO.File.Delete(firstFile);
            return file;
        }
    }
}
