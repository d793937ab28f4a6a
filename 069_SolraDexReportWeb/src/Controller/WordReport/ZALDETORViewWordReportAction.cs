/*
 * Fills Word report templates with database data for a web request and returns the name of the
 * resulting .doc or .zip in the application's temp folder. Execute reads request flags, copies
 * request values into NVelocity contexts through ReportConstant.SqlText, and then takes one of
 * three paths: one document through GenSingleDoc, one document per id through GenDoc, or documents
 * grouped per category through IsMulGenDoc. Each template is found through GetTemplatePath and
 * comes with a data-binding text file that is evaluated as a Velocity template before use.
 * Per-person files are then joined by a MergeWordDocs overload or zipped by CompressFiles, and
 * both delete their input files. The result name goes into the form context, and the forward is
 * chosen from "success", "outputzip" or "fail".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;

using SolraDex.BAP.Util;
using SolraDex.Report.Data;
using SolraDex.ezWeb.Template;
using System.Web;
using NVelocity;
using System.IO;
using Aspose.Word;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
namespace SolraDex.Report.Web.Controller.WordReport
{
    /// <summary>
    /// Request action with no fields, so all state lives in locals and in the ref lists that
    /// Execute passes to its helpers.
    /// </summary>
    class ZALDETORViewWordReportAction:SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Entry point: returns the forward named by tipMessage and puts the produced file name
        /// into form.Ctx under both "guid" and "file".
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The template name is required, and every later path builds its file paths from it.
            string template = request["template"];
            if ((template ?? "").Equals(""))
                throw new ApplicationException("need template name");

            // Defaults to "1" (merge into one .doc). In GetFileName only "0" switches file naming
            // to a database lookup.
            string Ismerged = request["Ismerged"] ?? "";
            if (Ismerged == "" || Ismerged == "undefined")
                Ismerged = "1";
            string mergedHeadFile =request["mergedHeadFile"]??"";
            // Passed through unchanged to the generator. It defaults to "1" like Ismerged.
            string hasPhoto = request["hasPhoto"] ?? "";
            if (hasPhoto == "" || hasPhoto == "undefined")
                hasPhoto = "1";
            string isMulti = request["isMulti"] ?? "";
            string multiField =request["multiField"]??"";
            string templateFlag = request["templateFlag"] ?? "";
            string templateFlagFir = "";
            // The first character becomes the flag and the rest becomes templateFlagFir. For
            // example, "10" gives flag "1" and Fir "0", and a single "1" gives flag "1" and Fir
            // "", because Substring(1) of a one-character string is empty.
            if (templateFlag != "" || templateFlag.Length>1)
            {
                templateFlagFir = templateFlag.Substring(1);
                templateFlag = templateFlag.Substring(0, 1);
            }

            string mergeTitleField = request["mergeTitleField"] ?? "";
            string mergeTitleDS = request["mergeTitleDS"] ?? "";
            string unitId = request["unitId"] ?? "";
            bool isConBind = false;
            string result = "";
            string tipMessage = "success";
            // Multi mode: multiField is a comma list of request field names. The first one (aex)
            // holds comma-separated ids, and any later ones hold lists that run parallel to those
            // ids by position.
            if (isMulti == "true")
            {
               
                char[] splitBytmp = { ',' };
                string[] aField = multiField.Split(splitBytmp);
                string aex = aField[0];
                // An empty id field splits into one empty id, which IsMulGenDoc takes as a signal
                // to query the ids from its "getA00s" source.
                string[] achs = request[aex].Split(splitBytmp);
                ArrayList files = new ArrayList();

                //单次生成多记录报表，如果存在公共头文件，则生成对应文件，但是存储到filelist中，方便生成已经合并的WORD文件
                if (mergedHeadFile != "" && mergedHeadFile != "undefined")
                {
                    // The head document's context gets only the request values plus datasource,
                    // session and request.
                    VelocityContext vctx = new VelocityContext();
                    string templateDirHead = GetTemplatePath(mergedHeadFile);
                    // The output gets a GUID name so concurrent requests do not collide. The
                    // template is copied there first so GenerateDoc works on a copy.
                    string fileNameHead = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + System.Guid.NewGuid() + ".doc";
                    if (File.Exists(templateDirHead))
                    {
                        File.Copy(templateDirHead, fileNameHead, true);
                    }

                    foreach (string key in request.QueryString)
                    {
                        vctx.Put(key, ReportConstant.SqlText(request.QueryString[key]));
                    }
                    // Params is put after QueryString, so for a key present in both, the Params
                    // value is the one that stays in the context.
                    foreach (string key in request.Params)
                    {
                        vctx.Put(key, ReportConstant.SqlText(request.Params[key]));
                    }
                    vctx.Put("datasource", new DataSource());
                    vctx.Put("session", HttpContext.Current.Session);
                    vctx.Put("request", HttpContext.Current.Request);
                    // The binding file sits next to the template with the DataBindExt suffix
                    // appended to the full .doc path.
                    string headFileStr = FileUtil.GetFile(templateDirHead + ReportConstant.DataBindExt);
                    headFileStr = VelocityHelper.EvaluateString(vctx, headFileStr);
                    ZALDETORWordReportGenerator.GenerateDoc(templateDirHead, fileNameHead, headFileStr, "", request["databaseflag"]??"", hasPhoto);
                    //文档处理 (获取文档标题)
                    BindData bindData = new BindData();
                    bindData.LoadFromString(headFileStr);
                    // When the binding defines a "Topic" source, its query result is written into
                    // the head document. The stream is closed before Save because Save rewrites
                    // the same file that was read.
                    if(bindData.DataSource["Topic"]!=null)
                    {
                        DataTable dtTopic=DataSource.ExecuteQuery(bindData.DataSource["Topic"].ToString());
                        FileStream fsHeadr = new FileStream(fileNameHead, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        Aspose.Word.Document docHead = new Aspose.Word.Document(fsHeadr);
                        ZALDETORWordReportGenerator.SetTopic(docHead,dtTopic);
                        fsHeadr.Close();
                        docHead.Save(fileNameHead);
                    }
                    // Added first, so the merge uses the head document as its base (files[0]).
                    files.Add(fileNameHead);
                }


                // Grouped generation runs for "isMuljbcl" with a unit id, or for any template when
                // the flag is "1". "isMuljbcl" without a unit falls back to per-id generation of
                // the "jbcl" template, and any other case also goes per id.
                if (template == "isMuljbcl" && unitId != "")
                {
                    isConBind = true;
                }
                else if (templateFlag == "1")
                {
                    isConBind = true;
                }
                else if (template == "isMuljbcl" && unitId == "")
                {
                    isConBind = false;
                    template = "jbcl";
                }

                if (isConBind)
                {
                    VelocityContext vtx = new VelocityContext();
                    foreach (string key in request.QueryString)
                    {
                        // The raw id list is left out. IsMulGenDoc puts its own quoted "A00" list
                        // into the context instead.
                        if (key == aex)
                        {
                            continue;
                        }
                        vtx.Put(key, ReportConstant.SqlText(request.QueryString[key]));
                    }
                    foreach (string key in request.Params)
                    {
                        vtx.Put(key, ReportConstant.SqlText(request.Params[key]));
                    }
                    // files is passed by ref so that any head document stays in front of the
                    // grouped files before IsMulGenDoc merges or zips them.
                    result = IsMulGenDoc(vtx, unitId, template, ref achs, ref files, Ismerged, mergeTitleField, mergeTitleDS, templateFlag, templateFlagFir);
                    tipMessage = Ismerged == "1" ? tipMessage : "outputzip";
                }
                else
                {
                    // Index of the current id, used to pick the matching element from each
                    // parallel field. With multiField "ids,names", ids "a,b" and names "x,y", the
                    // second id gets names = "y".
                    int aex_indx = 0;
                    // GenDoc fills this from the first id only, because it assigns it only while
                    // it is still empty.
                    string packFileName = "";               //压缩文件时候的压缩文件名
                    foreach (string id in achs)
                    {
                        VelocityContext vctx = new VelocityContext();
                        foreach (string key in request.QueryString)
                        {
                            if (key == aex)
                            {
                                continue;
                            }
                            vctx.Put(key, ReportConstant.SqlText(request.QueryString[key]));
                            // The Put above stored the whole comma list. For parallel fields it is
                            // overwritten here with the single element at aex_indx.
                            if (aField.Length > 1)
                            {
                                for (int i = 1; i < aField.Length; i++)
                                {
                                    if (key == aField[i])
                                    {
                                        vctx.Put(key, ReportConstant.SqlText(request.QueryString[key].Split(splitBytmp)[aex_indx]));
                                        break;
                                    }
                                }
                            }
                        }
                        foreach (string key in request.Params)
                        {
                            vctx.Put(key, ReportConstant.SqlText(request.Params[key]));
                        }
                        // The id field now holds just the current id, and each document gets a
                        // fresh "newguid".
                        vctx.Put(aex, ReportConstant.SqlText(id));
                        vctx.Put("newguid", Guid.NewGuid().ToString());
                        result = GenDoc(vctx, template, id, Ismerged, hasPhoto, ref packFileName);
                        files.Add(result);
                        aex_indx++;
                    }
                    if (Ismerged == "1")
                    {
                        // These templates merge with a page break before every appended file,
                        // including the second one.
                        if (template == "jbcl_hrmly" || template== "gbrm_rmd_ztynh_ydj" || template.Contains("gbrm_rmd_bwh") || template.Contains("gbrm_rmd_cwh"))
                        {
                            result = MergeWordDocs(files, true, true);
                        }
                        else
                        {
                            result = MergeWordDocs(files);
                        }
                    }
                    else
                    {
                            // Renaming adds an order prefix so the zip entries sort in request
                            // order.
                            files = RenameFileByOrder(files);
                            // A short first-person name becomes the zip name, for example "X" with
                            // 3 ids gives "X等3人(yyyy-MM-dd)". A GUID name (36 characters, used
                            // when Ismerged is not "0") fails the length test, so the zip gets a
                            // timestamp name.
                            if (packFileName!="" && packFileName.Length<10)
                            {
                                if (aex_indx > 1)
                                    packFileName += "等" + aex_indx + "人";
                                packFileName +="(" +DateTime.Now.ToString("yyyy-MM-dd")+")";
                                result = CompressFiles(files,packFileName);
                            }
                            else
                            result = CompressFiles(files);
                            tipMessage = "outputzip";
                    }
                }
            }
            else
            {
                // Single-document mode gets the same request values plus newguid and the
                // dataSource, session and request objects.
                VelocityContext vctx = new VelocityContext();
                foreach (string key in request.QueryString)
                {
                    vctx.Put(key, ReportConstant.SqlText(request.QueryString[key]));
                }
                foreach (string key in request.Params)
                {
                    vctx.Put(key, ReportConstant.SqlText(request.Params[key]));
                }
                vctx.Put("newguid", Guid.NewGuid().ToString());
                vctx.Put("dataSource", new DataSource());
                vctx.Put("session", HttpContext.Current.Session);
                vctx.Put("request", HttpContext.Current.Request);
                // "A00" becomes the multiField value wrapped in single quotes with inner quotes
                // doubled, so O'Neil becomes 'O''Neil'.
                vctx.Put("A00", "'"+(request.Params[multiField] ?? "").Replace("'", "''")+"'");
                string keyA00 = multiField;
                vctx.Put(keyA00, ReportConstant.SqlText(request.Params[multiField]));
                // With no multiField, the id is read from the "id" request field. The Put above
                // has already run with the empty key.
                if ((keyA00 ?? "") == "")
                    keyA00 = "id";
                string id = request[keyA00];
                string databaseflag = request["databaseflag"];
                // On failure tipMessage becomes "fail" while result stays "", so the check below
                // still puts "" into the context.
                try
                { 
                result = GenSingleDoc(vctx, template, id, databaseflag, hasPhoto);
                }
                catch(Exception e)
                {
                    tipMessage = "fail";
                }
            }

            // null comes only from IsMulGenDoc when it finds no ids.
            if (result == null)
            {
                tipMessage = "fail";
            }
            else
            {
                form.Ctx.Put("guid", result);
                form.Ctx.Put("file", result);

            }

            // The forward name is "success", "outputzip" or "fail".
            return mapping.FindForward(tipMessage);


        }

        /// <summary>
        /// 取得模板文件路径，模板必须位于模板目录之内
        /// </summary>
        /// <param name="name">模板名称</param>
        /// <returns></returns>
        private static string GetTemplatePath(string name)
        {
            // The returned path is left unresolved. Only the resolved form is used for the
            // containment check.
            string baseDir = Constant.AppPath + ReportConstant.TEMPLATE_PATH;
            string path = baseDir + name + ".doc";
            // An empty base directory resolves against the current directory ".".
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // Names that resolve outside the template folder are rejected. For example, "..\\x"
            // resolves above baseDir and throws. The prefix comparison ignores case.
            if (!Path.GetFullPath(path).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
                throw new ApplicationException("invalid template name");
            return path;
        }

        /// <summary>
        /// 取得系统时间，字符串格式
        /// </summary>
        /// <returns></returns>
        public string getNowdateTimeString()
        {
            string s = "";
            // Parts are not zero-padded, so 09:05:03 gives "...-9-5-3". Two calls within the same
            // second give the same name.
            s = DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + "-" + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-" + DateTime.Now.Second;
            return s;
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="fileNameLists"></param>
        /// <returns></returns>
        private string CompressFiles(ArrayList fileNameLists)
        {
            // The zip base name is the current timestamp.
            string FileName = getNowdateTimeString();
            // The returned path is built from ZipTEMP_FILE_PATH without AppPath, while the zip
            // itself is written under AppPath plus TEMP_FILE_PATH.
            string packFilePath = ReportConstant.ZipTEMP_FILE_PATH + FileName + ".zip";
            string tempFilePath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + FileName + ".zip";
            FileCompress fc = new FileCompress();
            fc.Compress(fileNameLists, tempFilePath);
            // The source files are deleted once they are compressed, so the list's paths are no
            // longer valid afterwards.
            foreach (String file in fileNameLists)
            {
                File.Delete(file);
            }
            return packFilePath;
        }
        private string CompressFiles(ArrayList fileNameLists,string FileName)
        {
            // Same as the overload above but with a caller-chosen zip name.
            string packFilePath = ReportConstant.ZipTEMP_FILE_PATH + FileName + ".zip";
            string tempFilePath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + FileName + ".zip";
            FileCompress fc = new FileCompress();
            fc.Compress(fileNameLists, tempFilePath);
            foreach (String file in fileNameLists)
            {
                File.Delete(file);
            }
            return packFilePath;
        }
        /// <summary>
        /// 获取生成WORD文档的名称
        /// </summary>
        /// <param name="id">人员A00</param>
        /// <param name="Ismerged">是否合并</param>
        /// <returns></returns>
        private string GetFileName(string id, string Ismerged)
        {
            // A GUID is the default name. Only Ismerged "0" looks up the A0101 value for the id.
            string templateFileName = Guid.NewGuid()+"";
            string fileName = templateFileName;
            if (Ismerged =="0" )
            {
                string str="";
                // Single quotes in the id are doubled before being put into the SQL literal.
                str = "select A0101 from A01 where A00='" + (id ?? "").Replace("'", "''") + "'";
                try
                {
                    // A null scalar becomes "" through the string concatenation. A query exception
                    // keeps the GUID name.
                    fileName = DataSource.ExecuteScalar(str) + "";
                }
                catch
                {
                    fileName = templateFileName;
                }
            }
            return fileName;
        }
        /// <summary>
        /// 将文件进行重命名
        /// </summary>
        /// <param name="fileLists"></param>
        /// <returns></returns>
        private ArrayList RenameFileByOrder(ArrayList fileLists)
        {
            ArrayList list = new ArrayList();
            int i = 1;
            // The prefix width is the digit count of the file count, with a minimum of 2. For
            // example, 7 files give "01".."07" and 150 files give "001".."150".
            int len = fileLists.Count.ToString().Length>2?fileLists.Count.ToString().Length:2;
            string paddingString = "";

            foreach (string pa in fileLists)
            {
                // The folder is taken up to the last backslash, so paths are assumed to use '\\'.
                string dir = pa.Substring(0, pa.LastIndexOf('\\') + 1);              //原始文件的路径
                string f = Path.GetFileNameWithoutExtension(pa);
                // Everything from "[" onward is dropped, which strips the "[guid]" suffix that
                // GenDoc appends.
                if (f.IndexOf("[") > -1)
                {
                    f = f.Substring(0, f.IndexOf("["));
                }
                string Fname = pa.Substring(pa.LastIndexOf('.'));
                f = f.Trim();
                // Removes full-width spaces (U+3000) as well as the outer whitespace trimmed
                // above.
                f = Regex.Replace(f, "　", string.Empty);

                paddingString = i.ToString().PadLeft(len, '0');
                // The numeric prefix keeps names distinct even when several people share the same
                // looked-up name.
                f = paddingString + f;

                // Files are moved in place. The returned list keeps the input order with the new
                // paths.
                File.Move(pa, dir + f + Fname);     //移动到指定文件夹
                list.Add(dir + f + Fname);
                i++;
            }

            return list;
        }

        /// <summary>
        /// Groups the ids by a title field and writes one filled file per person from the "main"
        /// source. It appends those files to the caller's list, then merges or zips that whole list
        /// and returns the result name, or null when no ids are found.
        /// </summary>
        public string IsMulGenDoc(VelocityContext vtx, string unitB00, string template, 
            ref string[] arrA00, ref ArrayList files, string Ismerged, string mergeTitleField, string mergeTitleDS, 
            string templateFlag, string templateFlagFir)
        {
            string templateDir = GetTemplatePath(template);
            string tempStr = FileUtil.GetFile(templateDir + ReportConstant.DataBindExt);
            // This first evaluation runs before "A00" is set and is used only to read the
            // "getA00s" source.
            tempStr = VelocityHelper.EvaluateString(vtx, tempStr);
            BindData bindData = new BindData();
            bindData.LoadFromString(tempStr);

            DataTable dtA00 = new DataTable();
            string fileName = "";
            string strA00 = "";
            string tempA00 = "";
            string result = "";
            ArrayList arrB00 = new ArrayList();
            Hashtable hshUnitA00 = new Hashtable();     //存储根据标题分段的hashtable

            // With no ids given, the ids come from the "getA00s" query. Otherwise the given ids
            // are quoted with inner quotes doubled.
            if (arrA00[0] == "")
            {
                dtA00 = DataSource.ExecuteQuery(bindData.DataSource["getA00s"] + "");
                for (int i = 0; i < dtA00.Rows.Count; i++)
                {
                    strA00 += "'" + dtA00.Rows[i]["A00"] + "',";
                }
            }
            else
            {
                for (int i = 0; i < arrA00.Length; i++)
                {
                    strA00 += "'" + arrA00[i].Replace("'", "''") + "',";
                }
            }
            if (strA00 == "")
                return null;
            // Drops the trailing comma, so ids a and b give "'a','b'".
            strA00 = strA00.Substring(0, strA00.Length - 1);
            vtx.Put("A00", strA00);
            //按照单位及信息类别进行分类，使信息与单位对应上 存储到hshUnitA00中
            if (unitB00 == "" || unitB00 == null)
            {
                // The binding is evaluated again so that its queries see the A00 list.
                tempStr = VelocityHelper.EvaluateString(vtx, tempStr);
                bindData.LoadFromString(tempStr);

                // The row set to group by is the one from the mergeTitleDS source.
                foreach (string key in bindData.DataSource.Keys)
                {
                    if (key == mergeTitleDS)
                        dtA00 = DataSource.ExecuteQuery(bindData.DataSource[key] + "");
                }

                // Walks the rows, closing the previous group each time mergeTitleField changes.
                // For rows (a,U1),(b,U1),(c,U2): U1 is stored as "'a','b'" when c arrives, and at
                // the last row c's differing group U2 is stored as "'c'". arrB00 keeps first-seen
                // order.
                if (dtA00.Rows.Count > 0)
                {
                    int status = 0;
                    string tempB00 = dtA00.Rows[0][mergeTitleField] + "";
                    //以下过程的前提条件是A00已经根据B00进行了排序
                    foreach (DataRow dr in dtA00.Rows)
                    {
                        status++;
                        if (tempB00 == dr[mergeTitleField].ToString())
                        {
                            tempA00 += "'" + dr["A00"].ToString() + "',";
                        }
                        else
                        {
                            if (!hshUnitA00.ContainsKey(tempB00))
                            {
                                tempA00 = tempA00.Substring(0, tempA00.Length - 1);
                                hshUnitA00.Add(tempB00, tempA00);
                                arrB00.Add(tempB00);
                            }
                            else
                            {
                                // A group value seen again later is appended to its existing list
                                // instead of being added twice to arrB00.
                                hshUnitA00[tempB00] = hshUnitA00[tempB00] + "," + tempA00.Substring(0, tempA00.Length - 1);
                            }

                            tempA00 = "'" + dr["A00"].ToString() + "',";
                        }
                        //说明循环到最后一行了 获取二级分类名及二级分类下人员的A00
                        if (status == dtA00.Rows.Count)
                        {
                            //说明是单个二级分类的A00 没有被放到hshUnitA00中
                            if (dr[mergeTitleField].ToString() != tempB00)
                            {
                                if (!hshUnitA00.ContainsKey(dr[mergeTitleField].ToString()))
                                {
                                    hshUnitA00.Add(dr[mergeTitleField].ToString(), "'" + dr["A00"].ToString() + "'");
                                    arrB00.Add(dr[mergeTitleField].ToString());
                                }
                                else
                                {
                                    hshUnitA00[dr[mergeTitleField].ToString()] = hshUnitA00[dr[mergeTitleField].ToString()] + "," + "'" + dr["A00"].ToString() + "'";
                                }
                            }
                            else//说明没有放到 arrB00数组中
                            {
                                if (!hshUnitA00.ContainsKey(dr[mergeTitleField].ToString()))
                                {
                                    tempA00 = tempA00 + "'" + dr["A00"].ToString() + "'";
                                    hshUnitA00.Add(dr[mergeTitleField].ToString(), tempA00);
                                    arrB00.Add(tempB00);
                                }
                                else
                                {
                                    hshUnitA00[dr[mergeTitleField].ToString()] = hshUnitA00[dr[mergeTitleField].ToString()] + "," + "'" + dr["A00"].ToString() + "'";
                                }
                            }

                        }
                        tempB00 = dr[mergeTitleField].ToString();
                    }
                }
            }
            else
            {
                // With a unit given, all ids form one group keyed by that unit.
                hshUnitA00.Add(unitB00, strA00);
                arrB00.Add(unitB00);
            }
            //取得对应二级分类进行模板及数据的填充
            for (int i = 0; i < arrB00.Count; i++)
            {
                vtx.Put("B00", arrB00[i]);
                vtx.Put("A00", hshUnitA00[arrB00[i]] + "");
                string templateStr = FileUtil.GetFile(templateDir + ReportConstant.DataBindExt);
                templateStr = VelocityHelper.EvaluateString(vtx, templateStr);
                BindData tempBindData = new BindData();
                tempBindData.LoadFromString(templateStr);

                DataTable dtDyn = new DataTable();
                DataTable dtTem = new DataTable();
                string titleName = "";
                Hashtable healWordDataSource = new Hashtable();
                DataRow drTitle = null;
                foreach (string key in tempBindData.DataSource.Keys)
                {
                    healWordDataSource[key] = DataSource.ExecuteQuery(tempBindData.DataSource[key] + "");
                }
                // Each row of the "main" result produces one output file.
                dtDyn = healWordDataSource["main"] as DataTable;
                //如果是单模板 则根据某个查询出的值来替换文件标题 
                if (templateFlag == "1")
                {
                    dtTem = healWordDataSource[mergeTitleDS] as DataTable;
                    titleName = arrB00[i] + "";
                }
                else
                {
                    DataTable dtDyTitleName = healWordDataSource[mergeTitleDS] as DataTable;
                    titleName = dtDyTitleName.Rows[0][mergeTitleField] + "";
                    drTitle = dtDyTitleName.Rows[0];
                }
                int untstatus = 0;
                bool isFenYe = false;

                foreach (DataRow drDyn in dtDyn.Rows)
                {
                    //dtDyn -- a01数据集; dr -- 一个人的信息
                    DataRow dr = drDyn;
                    //如果是单模板 则根据A00和机构对应上信息集进行取值
                    if (templateFlag == "1")
                    {
                        // The last row matching both the person's A00 and the group wins. When
                        // none matches, drTitle keeps its previous value.
                        foreach (DataRow drTem in dtTem.Rows)
                        {
                            if (((drTem["A00"] + "") == (drDyn["A00"] + "")) && (drTem[mergeTitleField] + "") == arrB00[i] + "")
                            {
                                drTitle = drTem;
                                //已经获取到替换文件名称的行
                            }
                        }
                    }

                    // Only the first person of each group gets isFenYe true.
                    if (untstatus == 0)
                    {
                        isFenYe = true;
                    }
                    else
                    {
                        isFenYe = false;
                    }
                    untstatus++;



                    string tempFileName = Guid.NewGuid() + "";
                    string A00 = drDyn["A00"] + "";
                    string templateFileName = GetFileName(A00, Ismerged);
                    fileName = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + templateFileName + ".doc";
                    // On a name clash, "_guid" is appended so an existing file is not overwritten.
                    if (File.Exists(fileName))
                        fileName = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + templateFileName + "_" + tempFileName + ".doc";

                    //填充数据

                    isFenYe = Ismerged=="1"? isFenYe: true;
                    // Writes the filled copy of the template to fileName. The row and the title
                    // row are passed by ref.
                    ZALDETORWordReportGenerator.FillMuWordData(templateDir, fileName, isFenYe, titleName, mergeTitleField, ref dr, ref drTitle);
                    files.Add(fileName);
                }

            }

            if (Ismerged == "1")
            {
                if (templateFlag == "1")
                {
                    // A templateFlagFir of "0" leaves out the page break before the second file
                    // only.
                    result = MergeWordDocs(files, true, (templateFlagFir == "0") ? false : true);
                }
                else
                {
                    result = MergeWordDocs(files);
                }
            }
            else
            {
                // The zip path here does not rename or order-prefix the files.
                result = CompressFiles(files);
            }

            return result;


        }


        /// <summary>
        /// 生成一份Word文档
        /// </summary>
        /// <param name="vctx"></param>
        /// <param name="template"></param>
        /// <param name="A00"></param>
        /// <param name="Ismerged">是否合并</param>
        /// <param name="fileName">要下载的文件名称，如果是非合并状态下，需要用人员信息命令</param>
        /// <returns></returns>
        public string GenDoc(VelocityContext vctx, string template, string A00, string Ismerged,string hasPhoto, ref string fileName)
        {
            // Produces a full path named "name[guid].doc". The bracket lets RenameFileByOrder
            // strip the GUID later.
            string tempFileName = Guid.NewGuid()+"";
            string templateFileName = GetFileName(A00, Ismerged);
            // Sets the caller's name only when it is still empty, so the first id's name is kept.
            if (fileName=="")
                fileName = templateFileName;
            string tempGUFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + templateFileName + "[" + tempFileName + "].doc";
            
            string templateDir = GetTemplatePath(template);
            string tempStr = FileUtil.GetFile(templateDir + ReportConstant.DataBindExt);
            tempStr = VelocityHelper.EvaluateString(vctx, tempStr);
            // The database flag is always passed as "" on this path.
            ZALDETORWordReportGenerator.GenerateDoc(templateDir, tempGUFile, tempStr, A00, "",hasPhoto);
            return tempGUFile;
        }
        public string GenSingleDoc(VelocityContext vctx, string template, string A00, string databaseflag,string hasPhoto)
        {
            // Returns only the base name, without folder or extension, unlike GenDoc's full path.
            string fileFileName = "报表" + Guid.NewGuid() + "";
            string templateDir = GetTemplatePath(template);
            string tempGUFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + fileFileName + ".doc";
             
            string tempStr = FileUtil.GetFile(templateDir + ReportConstant.DataBindExt);
            tempStr = VelocityHelper.EvaluateString(vctx, tempStr);
            ZALDETORWordReportGenerator.GenerateDoc(templateDir, tempGUFile, tempStr, A00, databaseflag,hasPhoto);
            return fileFileName;
        }
        /// <summary>
        /// 将ARRAYLIST拼接成DOC
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public string MergeWordDocs(ArrayList files)
        {
            // files[0] is the base document, and the first section of every other file is appended
            // to its first section. All inputs are deleted, and the new base name without folder
            // or extension is returned.
            string fstPath = files[0].ToString();
            string savepath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
            string fName = "报表" + Guid.NewGuid() + "";
            string targetPath = savepath + fName + ".doc";

            FileStream fsFrist = new FileStream(fstPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Document docFrist = new Document(fsFrist);
            Aspose.Word.Section sectionFrist = docFrist.Sections[0];
            ArrayList bookmArr = new ArrayList();
            for (int i = 1; i < files.Count; i++)
            {
                int index = i + 1;
                //编写或编辑Microsoft Word文档格式，打开给定的stream中文档。（先获得模板第一页内容，然后依次编辑模板第二到底N页内容）
                FileStream fs = new FileStream(files[i].ToString(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                Document doc = new Document(fs);
                try
                {
                    int mark = doc.Sections[0].Body.Range.Text.IndexOf("\r\u0007\u0007");
                    string tmp = doc.Sections[0].Body.Range.Text.Substring(0, mark);
                    tmp = tmp.Replace("\r", "");
                    if (tmp.Trim() != "")
                    {
                        if (!bookmArr.Contains(tmp))
                        {
                            bookmArr.Add(tmp);
                        }
                    }
                }
                catch
                {
                }

                // Only the first section of each appended file is used.
                Aspose.Word.Section sectionAfter = doc.Sections[0].Clone();//填充数据
                sectionFrist.AppendContent(sectionAfter);
                fs.Close();
                File.Delete(files[i].ToString());
            }
            // For each recorded text, the first matching paragraph gets a page break inserted at
            // the paragraph before it, and later matches are removed. A repeated heading is
            // therefore kept once, preceded by a break.
            DocumentBuilder builder = new DocumentBuilder(docFrist);
            bool ismerged=false;
            try
            {
                if(bookmArr.Count>0)
                {
                    for (int i = 0; i < bookmArr.Count; i++)
                    {
                        NodeCollection endNodes = docFrist.Sections[0].Body.GetChildNodes(NodeType.Paragraph, true);
                        for (int j = 0; j < endNodes.Count; j++)
                        {
                            Node node = endNodes[j];
                            string strEndNode = node.GetText().Replace("\r","");
                            if (strEndNode == bookmArr[i] + "")
                            {
                                if (!ismerged)
                                {
                                    builder.MoveTo(endNodes[j-1]);
                                    builder.InsertBreak(BreakType.PageBreak);
                                    ismerged = true;

                                }
                                else
                                {
                                    endNodes[j].Remove();
                                }
                            }
                        }
                        // Reset so the next recorded text again keeps its first occurrence.
                        ismerged = false;
                    }
                }
            }
            catch(Exception ex)
            {
            
            }
            
            // The merged result is saved under a new name even if the heading pass threw, and the
            // base file is then deleted.
            docFrist.Save(targetPath);
            fsFrist.Close();
            File.Delete(fstPath);
            return fName;
        }
        /// <summary>
        /// 将ARRAYLIST拼接成DOC
        /// </summary>
        /// <param name="files"></param>
        /// <param name="shi_fou_fen_ye">是否分页</param>
        /// <param name="FenMian_FirstPage_Split"></param>
        /// <returns></returns>
        public string MergeWordDocs(ArrayList files, bool shi_fou_fen_ye, bool FenMian_FirstPage_Split)
        {
            // Same merge without heading handling. Page breaks depend on the two flags.
            string fstPath = files[0].ToString();
            string savepath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
            string fName = "报表" + Guid.NewGuid() + "";
            string targetPath = savepath + fName + ".doc";

            FileStream fsFrist = new FileStream(fstPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Document docFrist = new Document(fsFrist);
            Aspose.Word.Section sectionFrist = docFrist.Sections[0];
            for (int i = 1; i < files.Count; i++)
            {
                int index = i + 1;
                //编写或编辑Microsoft Word文档格式，打开给定的stream中文档。（先获得模板第一页内容，然后依次编辑模板第二到底N页内容）
                FileStream fs = new FileStream(files[i].ToString(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                Document doc = new Document(fs);
                // A new DocumentBuilder starts at the document's beginning, so the break goes
                // before that file's content.
                if (shi_fou_fen_ye)
                {
                    DocumentBuilder builder = new DocumentBuilder(doc);
                    // Every file from the third on gets a break. The second gets one only when
                    // FenMian_FirstPage_Split is true, so 3 files with it false break only before
                    // the third.
                    if (((i == 1) & FenMian_FirstPage_Split) || (i != 1))
                    {
                        builder.InsertBreak(BreakType.PageBreak);
                    }
                }
                Aspose.Word.Section sectionAfter = doc.Sections[0].Clone();//填充数据
                sectionFrist.AppendContent(sectionAfter);
                fs.Close();
                File.Delete(files[i].ToString());
            }

            // Saved under the new name. The base file is then closed and deleted, and the name is
            // returned without folder or extension.
            docFrist.Save(targetPath);

            fsFrist.Close();
            File.Delete(fstPath);
            return fName;
        }

    }
}
