/*
 * Builds Word reports from templates for one person or a batch of people and hands the resulting
 * file name to the next page through the form context. For a single request, every query and
 * parameter value goes into a Velocity context, which fills the template's data-binding text, and
 * one document is written. For a batch request (isMulti), there are two paths. One produces a
 * document per value of the batch field. The other, IsMulGenDoc, groups people by unit and writes
 * a document per person. Ismerged then decides whether the batch documents are joined into one
 * Word file with Aspose.Word or packed into a zip, and it also picks the forward name.
 */
using System;
using System.Collections;
using System.Web;
using SolraDex.Report.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using Aspose.Word;
using SolraDex.ezWeb.Template;
using NVelocity;
using System.Data;
using SolraDex.BAP.Util;
using System.IO;

namespace SolraDex.Report.Web.Controller.WordReport
{
    class ViewWordReportActionForQY : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response,
           ActionForm form, ActionMapping mapping)
        {
            //模板名称
            string template = request["template"];
            // mergedHeadFile optionally names a head template; a copy of it is placed first in the
            // batch file list, so it becomes the section the merge appends every other document
            // to.
            string Ismerged = (request["Ismerged"] ?? "");
            string mergedHeadFile = (request["mergedHeadFile"] ?? "");
            // A missing Ismerged, or the literal "undefined", means merge. "0" makes GetFileName
            // name files after the person, and makes batch output zipped.
            if (Ismerged == "" || Ismerged == "undefined")
                Ismerged = "1";

            //如果模板未定义，抛错...
            if ((template ?? "") == "")
                throw new ApplicationException("need template name");
            // hasPhoto defaults to "1" the same way and is only passed on to
            // WordReportGeneratorForQY.GenerateDoc.
            string hasPhoto = request["hasPhoto"] ?? "";
            if (hasPhoto == "" || hasPhoto == "undefined")
                hasPhoto = "1";
            //是否集体处理
            bool isOjbCols = false;
            // resultFile is stored under both "guid" and "file". It is a bare name with no folder
            // or extension for merged and single output, and a relative zip path for compressed
            // output.
            string resultFile = "";
            string outputFileName = "";
            string forwardName = "success";

            //批量...
            if (request["isMulti"] == "true")
            {
                char[] split = new char[] { ',' };
                // multiField is a comma list. Its first entry names the batch field, and later
                // entries name companion parameters whose comma lists are read in step with it.
                // Example: multiField "id,post", id "a,b" and post "x,y" give one document for a
                // with x and one for b with y.
                string[] fields = (request["multiField"] ?? "").Split(split);

                string key = fields[0];//批量字段...

                // The batch field must be present in the request; its comma-separated values drive
                // the per-document loop or the grouped run.
                string[] values = request[key].Split(split);//批量参数..

                ArrayList files = new ArrayList();

                if (mergedHeadFile != "")
                {
                    // Path.GetFileName keeps only the file name part of mergedHeadFile before it
                    // is joined to the template folder.
                    string templateFile = Constant.AppPath + ReportConstant.TEMPLATE_PATH + Path.GetFileName(mergedHeadFile) + ".doc";

                    string destFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + Guid.NewGuid() + ".doc";

                    if (File.Exists(templateFile))
                    {
                        File.Copy(templateFile, destFile, true);
                    }

                    files.Add(destFile);
                }


                string UnitB00 = request["unitId"] ?? "";
                // Template choice decides the path. "isMuljbcl" with a unitId, or either gbrm_jbcl
                // template, goes to the grouped IsMulGenDoc. "isMuljbcl" without a unit falls back
                // to the per-value "jbcl" template. Any other template runs per value as named.
                if (template == "isMuljbcl" && UnitB00 != "")
                {

                    isOjbCols = true;
                }
                else if (template == "gbrm_jbcl" || template == "gbrm_jbcl_rmly")
                {
                    isOjbCols = true;
                }
                else if (template == "isMuljbcl" && UnitB00 == "")
                {
                    isOjbCols = false;
                    template = "jbcl";
                }
                if (isOjbCols)
                {
                    VelocityContext multiVtx = new VelocityContext();

                    // The batch field is skipped because IsMulGenDoc puts the joined, quoted id
                    // list under "A00" itself.
                    foreach (string p in request.QueryString)
                    {
                        if (p == key)
                            continue;

                        multiVtx.Put(p, ReportConstant.SqlText(request.QueryString[p]));
                    }
                    // files already holds the head copy if there is one. IsMulGenDoc appends one
                    // document per person and then merges or zips the whole list itself.
                    resultFile = IsMulGenDoc(multiVtx, UnitB00, template, ref values, ref files, Ismerged);
                    // Only Ismerged "1" keeps the "success" forward; any other value matches the
                    // compress branch inside IsMulGenDoc, so the zip forward is used.
                    forwardName = Ismerged=="1" ? forwardName : "outputzip";
                }
                else {
                    // i tracks the position in values, so companion fields take the element at the
                    // same position of their own comma lists.
                    int i = 0;
                    foreach (string s in values)
                    {
                        // A fresh context for each value keeps one person's values out of the next
                        // document.
                        VelocityContext vctx = new VelocityContext();

                        foreach (string p in request.QueryString)
                        {
                            if (p == key)
                                continue;

                            vctx.Put(p, ReportConstant.SqlText(request.QueryString[p]));

                            if (fields.Length > 1)
                            {
                                for (int j = 1; j < fields.Length; j++)
                                {
                                    if (p == fields[j])
                                    {
                                        // This replaces the full comma list just stored for p with
                                        // its i-th element. A companion list shorter than the
                                        // batch list makes this index throw.
                                        vctx.Put(p, ReportConstant.SqlText(request.QueryString[p].Split(split)[i]));
                                        break;
                                    }
                                }
                            }
                        }
                        // The single current value replaces the full comma list under the batch
                        // field name.
                        vctx.Put(key, ReportConstant.SqlText(s));

                        // Each document gets its own newguid, so template text using it differs
                        // per person.
                        vctx.Put("newguid", Guid.NewGuid().ToString());

                        outputFileName = GenDoc(vctx, template, s, Ismerged,hasPhoto);
                        files.Add(outputFileName);
                        i++;
                    }
                    // jbcl_hrmly is merged with a page break before each appended person; other
                    // templates are appended without one.
                    if (Ismerged == "1")
                    {
                        if (template == "jbcl_hrmly")
                        {
                            resultFile = MergeWordDocs(files, true);
                        }
                        else
                        {
                            resultFile = MergeWordDocs(files);
                        }
                    }
                    else
                    {
                        // CompressFiles deletes the per-person documents once they are archived,
                        // so only the zip remains.
                        resultFile = CompressFiles(files);
                        forwardName = "outputzip";
                    }
                }
               
            }
            else
            {

                VelocityContext vctx = new VelocityContext();
               
                // QueryString values go in first and Params second. For a name present in both,
                // the later Put with the Params value is what the template sees.
                foreach (string s in request.QueryString)
                {
                    vctx.Put(s, ReportConstant.SqlText(request.QueryString[s]));
                   
                }

                foreach (object _key in request.Params)
                {
                    string _p = (string)_key;
                    vctx.Put(_p, ReportConstant.SqlText(request.Params[_p]));
                   
                }
                vctx.Put("newguid", Guid.NewGuid().ToString());
                // The template text can reach a DataSource object under the name dataSource while
                // it is evaluated.
                vctx.Put("dataSource", new DataSource());
                //单人处理
                string key = request["multiField"];
                // For a single request, the id field defaults to "id" when multiField is not
                // given.
                if ((key ?? "") == "") key = "id";

                string value = request[key];
                // value is null when the request lacks that field; it is passed on unchanged as
                // A00.
                resultFile = GenSingleDoc(vctx, template, value,hasPhoto);

            }

            // Both keys receive the same name, which the chosen forward uses to deliver the file.
            form.Ctx.Put("guid", resultFile);
            /**在导出时文件名加入人名**/
            form.Ctx.Put("file", resultFile);
            return mapping.FindForward(forwardName);
        }
        /// <summary>
        /// Fields are not zero-padded, so a minute of 5 appears as "5". Two calls within the same
        /// second return the same text.
        /// </summary>
        public string getNowdateTimeString()
        {
            string str;
            str = DateTime.Now.Year + "-" +
                DateTime.Now.Month +"-"+
                DateTime.Now.Day +"-"+
                DateTime.Now.Hour+"-"+
                DateTime.Now.Minute+"-"+
                DateTime.Now.Second;
            return str;
        }
        private string CompressFiles(ArrayList fileNameLists)
        {
            string strDate = getNowdateTimeString();
            // The returned path is based on the zip download folder, while the archive is written
            // under the application temp folder; both share the same time-stamped name.
            string resultFile = ReportConstant.ZipTEMP_FILE_PATH + strDate + ".zip";
            string outFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + strDate + ".zip";

            FileCompress fc = new FileCompress();
            // Every listed file, including a head copy, goes into the archive before it is
            // deleted.
            fc.Compress(fileNameLists, outFile);

            foreach (string tmpFile in fileNameLists)
            {
                System.IO.File.Delete(tmpFile);
            }

            return resultFile;

        }

        /// <summary>
        /// 取得文件名称，员工姓名或者guid
        /// </summary>
        /// <param name="id">员工guid</param>
        /// <param name="Ismerged">是否合并：1,合并/0,不合并</param>
        /// <returns>文件名</returns>
        private string GetFileName(string id, string Ismerged)
        {
            // A GUID is the default name. Only when Ismerged is "0" is the A0101 value of the A01
            // row with A00 = id looked up. If the lookup is empty, or a .doc with that name
            // already exists in the temp folder, the GUID is appended, giving "name_guid". Any
            // exception falls back to the bare GUID.
            string val = Guid.NewGuid() + "";
            string res = val;
            if (Ismerged == "0")
            {
                try
                {
                    // Single quotes in the id are doubled, so the value sits inside one SQL string
                    // literal.
                    string sql = "select A0101 from A01 where A00='" + (id + "").Replace("'", "''") + "'";
                    // A null scalar plus "" yields "", which the check below turns into a
                    // GUID-based name.
                    res = DataSource.ExecuteScalar(sql) + "";
                    if (res == "" || File.Exists(Constant.AppPath + ReportConstant.TEMP_FILE_PATH + res + ".doc"))
                        res = res + "_" + val;
                }
                catch
                {
                    res = val;
                }
            }
            return res;
        }
        /// <summary>
        /// 批量处理机构，将机构相同的人员生成在一张报表
        /// </summary>
        /// <param name="vtx"></param>
        /// <param name="unitB00"></param>
        /// <param name="template"></param>
        /// <param name="arrA00"></param>
        /// <param name="files"></param>
        /// <param name="Ismerged"></param>
        /// <returns></returns>
        public string IsMulGenDoc(VelocityContext vtx, string unitB00, string template, ref string[] arrA00, ref ArrayList files, string Ismerged)
        {
            // The id list is quoted and joined first, then split into unit groups. Each group's
            // template is evaluated and queried, and every person row becomes its own document
            // through FillMuWordData. The document list is finally merged or zipped.
            string outputFileName = "";
            string originalTemplateFile = Constant.AppPath + ReportConstant.TEMPLATE_PATH + template + ".doc"; ;
            string originaltemplate = FileUtil.GetFile(originalTemplateFile + ReportConstant.DataBindExt);
            string A00StrList = "";
            string A00Str = "";
            string resTemp = "";
            ArrayList unitArrList = new ArrayList();
            Hashtable htUnit = new Hashtable();
            //传进来的记录合并处理
            for (int i = 0; i < arrA00.Length; i++)
            {
                // Each id is wrapped in quotes with inner quotes doubled. Example: a and O'x give
                // "'a','O''x'," and the trailing comma is cut next. At least one id is needed, or
                // the Substring call throws.
                A00StrList = A00StrList + "'" + arrA00[i].Replace("'", "''") + "',";
            }
            A00StrList = A00StrList.Substring(0, A00StrList.Length - 1);
            vtx.Put("A00", A00StrList);
            // Without a unit, the template is evaluated once with all ids, and its A02 query is
            // run. Rows are then grouped by 任职机构名称 into htUnit (unit → quoted id list), with
            // unitArrList keeping the first-seen order of units.
            if (unitB00 == "" || unitB00 == null)
            {
                originaltemplate = VelocityHelper.EvaluateString(vtx, originaltemplate);
                BindData bd = new BindData();
                bd.LoadFromString(originaltemplate);
                DataTable unitDt = new DataTable();
                foreach (string key_ in bd.DataSource.Keys)
                {
                    if (key_ == "A02")
                    {
                        unitDt = DataSource.ExecuteQuery(bd.DataSource[key_] + "");
                    }
                }
                // Consecutive rows of one unit accumulate in A00Str, and each change of unit
                // flushes the run. Example: rows (U1,a), (U1,b), (U2,c) give U1 → 'a','b' and U2 →
                // 'c'.
                if (unitDt.Rows.Count > 0)
                {
                    int cnt = 0;
                    
                    string preStr = unitDt.Rows[0]["任职机构名称"]+"";
                    foreach (DataRow dr in unitDt.Rows)
                    {
                        cnt++;
                        if (preStr == dr["任职机构名称"].ToString())
                        {
                            A00Str = A00Str + "'" + dr["A00"].ToString() + "',";
                        }
                        else
                        {
                            if (!htUnit.ContainsKey(preStr))
                            {
                                A00Str = A00Str.Substring(0, A00Str.Length - 1);
                                htUnit.Add(preStr, A00Str);
                                unitArrList.Add(preStr);
                            }
                            else
                            {
                                // A unit that reappears after another unit has its new run
                                // appended after a comma.
                                htUnit[preStr] = htUnit[preStr] + "," + A00Str.Substring(0, A00Str.Length - 1); ;
                            }
                            A00Str = "'" + dr["A00"].ToString() + "'" + ",";
                        }
                        // The last row needs its own flush because no later row will trigger one.
                        if (cnt == unitDt.Rows.Count)
                        {
                            // If the last row starts a new unit, it is stored alone; at this point
                            // A00Str holds the run of the unit before it, which was flushed above.
                            if (dr["任职机构名称"].ToString() != preStr)
                            {
                                if (!htUnit.ContainsKey(dr["任职机构名称"].ToString()))
                                {
                                    htUnit.Add(dr["任职机构名称"].ToString(), "'" + dr["A00"].ToString() + "'");
                                    unitArrList.Add(dr["任职机构名称"].ToString());
                                }
                                else
                                {                                    
                                    htUnit[dr["任职机构名称"].ToString()] = htUnit[dr["任职机构名称"].ToString()] + ",'"+ dr["A00"].ToString()+ "'";
                                }
                            }
                            else
                            {
                                if (!htUnit.ContainsKey(dr["任职机构名称"].ToString()))
                                {
                                    A00Str = A00Str + "'" + dr["A00"].ToString() + "'";
                                    htUnit.Add(dr["任职机构名称"].ToString(), A00Str);
                                    unitArrList.Add(preStr);
                                }
                                else
                                {
                                    htUnit[dr["任职机构名称"].ToString()] = htUnit[dr["任职机构名称"].ToString()] + "," + A00Str.Substring(0, A00Str.Length - 1);
                                }
                            }

                        }
                        preStr = dr["任职机构名称"].ToString();
                    }
                }
            }
            else
            {
                // With a unit id given, all requested people form one group under that id.
                htUnit.Add(unitB00, A00StrList);
                unitArrList.Add(unitB00);
            }
            // For each group, the binding text is re-read and evaluated with that group's B00 and
            // A00. Every data-source entry is queried into _dc by key, where "main" has one row
            // per person and "A02" holds unit rows.
            for (int j = 0; j < unitArrList.Count; j++)
            {
                vtx.Put("B00", unitArrList[j]);
                vtx.Put("A00", htUnit[unitArrList[j]] + "");
                string resourcetemplateFile = Constant.AppPath + ReportConstant.TEMPLATE_PATH + template + ".doc"; ;
                string tmpTemplate = FileUtil.GetFile(resourcetemplateFile + ReportConstant.DataBindExt);
                tmpTemplate = VelocityHelper.EvaluateString(vtx, tmpTemplate);

                BindData dcBindData = new BindData();
                dcBindData.LoadFromString(tmpTemplate);
                DataTable mainTable = new DataTable();
                DataTable tmpUnitDt = new DataTable();
                string tmpUnit = "";
                Hashtable _dc = new Hashtable();
                DataRow unitRow=null;
                foreach (string key in dcBindData.DataSource.Keys)
                {
                    _dc[key] = DataSource.ExecuteQuery(dcBindData.DataSource[key] + "");
                }
                mainTable = _dc["main"] as DataTable;
                // For the gbrm templates, the unit label is the group key and each person's unit
                // row is found in A02. Other templates take the first A02 row as unit and label
                // for everyone in the group.
                if (template == "gbrm_jbcl" || template == "gbrm_jbcl_rmly")
                {
                    tmpUnitDt = _dc["A02"] as DataTable;
                    tmpUnit = unitArrList[j]+"";
                }
                else
                {
                    DataTable unitDt = _dc["A02"] as DataTable;
                    tmpUnit = unitDt.Rows[0]["任职机构名称"] + "";
                    unitRow = unitDt.Rows[0];
                }
                int i = 0;
                bool isFirst = false;
                foreach (DataRow dr in mainTable.Rows)
                {
                    DataRow tmpDr = dr;
                    if (template == "gbrm_jbcl" || template == "gbrm_jbcl_rmly")
                    {
                        // When several A02 rows match, the last one wins. When none match, unitRow
                        // keeps the previous person's row, or null for the first person.
                        foreach (DataRow drUnit in tmpUnitDt.Rows)
                        {
                            if ((drUnit["A00"] + "") == (dr["A00"] + "") && (drUnit["任职机构名称"] + "") == unitArrList[j] + "")
                            {
                                unitRow = drUnit;
                            }
                        }
                    }
                    if (i == 0)
                    {
                        isFirst = true;
                    }
                    else
                    {
                        isFirst = false;
                    }
                    i++;
                    string resourceTempFile = Guid.NewGuid() + "";
                    string uta = dr["A00"] + "";
                    // With Ismerged "0", the file is named after the person, so the zip holds
                    // readable names.
                    string fileName = GetFileName(uta, Ismerged);
                    outputFileName = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + fileName + ".doc";
                    isFirst = Ismerged == "1" ? isFirst : true;
                    // The generator receives the template .doc itself, not the evaluated binding
                    // text; the person and unit rows carry the data.
                    WordReportGeneratorForQY.FillMuWordData(originalTemplateFile, outputFileName, isFirst, tmpUnit, ref tmpDr, ref unitRow);
                    files.Add(outputFileName);
                }
            }
            // Merged output of the gbrm templates gets a page break before each appended person.
            if (Ismerged == "1")
            {
                if (template == "gbrm_jbcl" || template == "gbrm_jbcl_rmly")
                {
                    resTemp = MergeWordDocs(files, true);
                }
                else
                {
                    resTemp = MergeWordDocs(files);
                }
            }
            else
            {
                resTemp = CompressFiles(files);
            }
            return resTemp;
        }
        /// <summary>
        /// 根据模板生成文档（所有的业务模块都可以使用这个方法）
        /// </summary>
        /// <param name="vctx"></param>
        /// <param name="template"></param>
        /// <param name="A00"></param>
        /// <param name="Ismerged"></param>
        /// <param name="hasPhoto"></param>
        /// <returns></returns>
        public string GenDoc(VelocityContext vctx,
            string template, string A00, string Ismerged, string hasPhoto)
        {
            // Unlike GenSingleDoc, this returns the full output path, because the caller collects
            // the paths for merging or zipping.
            string resourceTempFile = Guid.NewGuid() + "";
            string fileName = GetFileName(A00, Ismerged);
            string outputFileName = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + fileName + ".doc";
            string originalTemplateFile = Constant.AppPath + ReportConstant.TEMPLATE_PATH + template + ".doc"; ;
            string originaltemplate = FileUtil.GetFile(originalTemplateFile + ReportConstant.DataBindExt);
            originaltemplate = VelocityHelper.EvaluateString(vctx, originaltemplate);
            
            WordReportGeneratorForQY.GenerateDoc(originalTemplateFile, outputFileName, originaltemplate, A00,hasPhoto);
            return outputFileName;
        }
        public string GenSingleDoc(VelocityContext vctx,
            string template, string A00, string hasPhoto)
        {
            string resourceTempFile = "报表" + Guid.NewGuid() + "";
            string outputFileName = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + resourceTempFile + ".doc";
            // Path.GetFileName keeps only the file name part of the template name; GenDoc joins
            // the name as given.
            string originalTemplateFile = Constant.AppPath + ReportConstant.TEMPLATE_PATH + Path.GetFileName(template) + ".doc"; ;
            string originaltemplate = FileUtil.GetFile(originalTemplateFile + ReportConstant.DataBindExt);
            originaltemplate = VelocityHelper.EvaluateString(vctx, originaltemplate);

            WordReportGeneratorForQY.GenerateDoc(originalTemplateFile, outputFileName, originaltemplate, A00, hasPhoto);
            // Only the bare name is returned; the downstream forward adds the folder and
            // extension.
            return resourceTempFile;
        }
        /// <summary>
        /// 合并WORD文档并返回文件名
        /// </summary>
        /// <param name="files"></param>
        /// <returns>文件名</returns>
        public string MergeWordDocs(ArrayList files)
        {

            // The first file becomes the destination. Only the first section of each later file is
            // cloned and appended to the destination's first section, so any further sections in
            // those files are dropped. An empty list throws here.
            String firstName = files[0].ToString();
            string tempPath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
            string tmpguid = "报表" + Guid.NewGuid();
            string ouputFile = tempPath + tmpguid + ".doc";
            int cnt = 0;
            // The stream stays open while dst is in use and is closed only after the save.
            FileStream fsr = new FileStream(firstName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Aspose.Word.Document dst = new Aspose.Word.Document(fsr);
            Section firstSection = (Section)dst.Sections[0];
            ArrayList delList = new ArrayList();
            for (int i = 1; i < files.Count; i++)
            {
                int j = i + 1;
                FileStream fsrA = new FileStream(
                    files[i].ToString(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                Aspose.Word.Document secDocument = new
                 Aspose.Word.Document(fsrA);

                Section lastSection = (Section)secDocument.Sections[0].Clone();
                firstSection.AppendContent(lastSection);
                //8.删除临时WORD
                fsrA.Close();
                // Each source file is deleted right after its content is appended and its stream
                // closed.
                File.Delete(files[i].ToString());
            }
            //8.保存新的WORD
            dst.Save(ouputFile);
            //7.关闭流
            fsr.Close();
            // The first file is removed only after the merged result is saved and its stream
            // closed.
            File.Delete(firstName);
            //9.返回文件名
            return tmpguid;
        }
        /// <summary>
        /// 合并WORD文档并返回文件名
        /// </summary>
        /// <param name="files"></param>
        /// <param name="shi_fou_fen_ye">是否分页</param>
        /// <returns>文件名</returns>
        public string MergeWordDocs(ArrayList files,bool shi_fou_fen_ye)
        {

            // Same merge as the overload above, with an optional page break before each appended
            // document.
            String firstName = files[0].ToString();
            string tempPath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH;
            string tmpguid = "报表" + Guid.NewGuid();
            string ouputFile = tempPath + tmpguid + ".doc";
            int cnt = 0;
            FileStream fsr = new FileStream(firstName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Aspose.Word.Document dst = new Aspose.Word.Document(fsr);
            Section firstSection = (Section)dst.Sections[0];
            ArrayList delList = new ArrayList();
            for (int i = 1; i < files.Count; i++)
            {
                int j = i + 1;
                FileStream fsrA = new FileStream(
                    files[i].ToString(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                Aspose.Word.Document secDocument = new
                 Aspose.Word.Document(fsrA);


                //分页
                if (shi_fou_fen_ye)
                {
                    // A new DocumentBuilder starts at the beginning of secDocument, so the break
                    // puts each appended person on a new page.
                    DocumentBuilder builder = new DocumentBuilder(secDocument);
                    builder.InsertBreak(BreakType.PageBreak);
                }

                Section lastSection = (Section)secDocument.Sections[0].Clone();
                firstSection.AppendContent(lastSection);
                //8.删除临时WORD
                fsrA.Close();
                File.Delete(files[i].ToString());
            }
            //8.保存新的WORD

            dst.Save(ouputFile);

            //7.关闭流
            fsr.Close();
            File.Delete(firstName);
            //9.返回文件名
            return tmpguid;
        }
    }
}
