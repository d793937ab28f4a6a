/*
 * Receives an uploaded zip, saves it under a name derived from the current tick count, extracts it
 * and stores the relative folder in the session for later steps. It also puts the node's
 * management office codes on the form, either the full list or the code for the caption passed as
 * selectNow. FixXmlFile then inspects the extracted folder. A needed fix may run ImportEngine and
 * leads to gbjyimport, and errors alone lead to directimport. Otherwise CheckAgent reads the
 * extracted XML and the success page is returned.
 */
using System;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Controller;
using System.Data;
using System.IO;
using SolraDex.DataMove.Data;
using SolraDex.GBXXGL.Web;

namespace  SolraDex.GBDataMove.Web.ImportData
{
    class LoadFileAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //定义文件名
            string fileFullName = "noFile";
            string typeclass = request["typeclass"] ?? "";
            string nodeId = UserRight.GetNodeId();
            string haveglcsid = UserRight.GetNodeHaveJb01();
            form.Ctx.Put("haveglcsid", haveglcsid);
            WriteLog log;
            HttpFileCollection _files;
            string _allPathOri, fileNameSession;
            //节点设置了管理处室时，取管理处室值域
            if (UserRight.GetNodeHaveJb01() != "0")
            {
                // Reached only when GetNodeHaveJb01 is not "0". Without selectNow the node's full
                // jb01 list is offered; with it, the chosen caption is resolved to its code.
                string selectNow = request.Params["selectNow"] ?? "";
                if (selectNow == "")
                {
                    string sql = "select dmcod ,dmcpt from jb01 where nodeid='" + nodeId + "' order by dmcod";
                    DataTable dt = DataSource.ExecuteQuery(sql);
                    form.Ctx.Put("dt", dt);
                }
                else
                {
                    // selectNow is a caption, and its matching code goes to glcs. If no jb01 row
                    // of this node has that caption, Rows[0] throws.
                    string sql = "select dmcod ,dmcpt from jb01 where nodeid='" + nodeId + "' and dmcpt='" + selectNow.Replace("'", "''") + "'";
                    DataTable dt = DataSource.ExecuteQuery(sql);
                    string glcs = dt.Rows[0][0].ToString();
                    form.Ctx.Put("glcs", glcs);
                    form.Ctx.Put("glcsDmcpt", selectNow);
                }
            }
            log = new WriteLog("数据上传日志");
            //判断是否有文件
            _files = request.Files;
            //构造取得临时文件的路径
            _allPathOri = Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\";
            // The tick count keeps each upload apart. It is appended to the base path with no
            // separator, and the file name is later appended directly to it: ticks 638000 and
            // upload data.zip give ...\DataImport\638000data.zip as the saved file.
            fileNameSession = DateTime.Now.Ticks.ToString();
            _allPathOri += fileNameSession;
            //判断是否有文件在上传
            if (_files.Count > 0)
            {
                //获取得到一个被上传的文件信息
                HttpPostedFile _onePostedFile = _files[0];
                //取得传入时的文件名，去掉路径和扩展名
                string _fileOriginName = _onePostedFile.FileName;
                // Cuts everything up to the last backslash, and Path.GetFileName then also strips
                // forward-slash paths, so only the bare client file name remains.
                _fileOriginName = _fileOriginName.Substring(_fileOriginName.LastIndexOf(@"\") + 1);
                _fileOriginName = Path.GetFileName(_fileOriginName);
                // Removes the extension. The name must contain a dot, because LastIndexOf
                // returning -1 would make Substring throw.
                _fileOriginName = _fileOriginName.Substring(0, _fileOriginName.LastIndexOf("."));
                fileFullName = _allPathOri + _fileOriginName + ".zip";
                log.WriteLoge("保存文件名为:" + fileFullName);
                //保存在临时文件夹下
                if (!Directory.Exists(Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\"))
                    Directory.CreateDirectory(Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\");
                // Only the base DataImport folder is ensured to exist, and the zip itself is saved
                // directly in it.
                _onePostedFile.SaveAs(fileFullName);
                //解压参数：压缩文件和解压目录
                string[] args = new string[2];
                args[0] = fileFullName;
                // The extraction target is the tick folder plus the bare name, e.g.
                // ...\DataImport\638000\data\ for the example above.
                args[1] = _allPathOri + @"\" + _fileOriginName + @"\";
                log.WriteLoge("2参数分别为：" + args[0].ToString() + "|" + args[1].ToString());
                CheckAgent checkAgent;
                try
                {
                    CompressData compressData = new CompressData();
                    compressData.UnZip(args);
                }
                catch (Exception ex)
                {
                    // Extraction errors are only logged. Processing continues against a folder
                    // that may be empty or missing.
                    log.WriteLoge(ex.Message);
                }
                // PersonMatchingAction reads this value, turns "/" into "\" and looks for
                // A01_Agent.xml under ...\DataImport\638000\data\.
                HttpContext.Current.Session["FilePathname"] = fileNameSession + "/" + _fileOriginName;
                log.WriteLoge("返回到页面上的路径FilePath/" + fileNameSession + "/" + _fileOriginName);
                // Any exception from FixXmlFile or ImportEngine is discarded, and the request
                // falls through to the ordinary CheckAgent path below.
                try
                {
                    // After this line the path equals args[1], the extraction folder.
                    _allPathOri = _allPathOri + @"\" + _fileOriginName + @"\";
                    FixXmlFile fixXmlFile = new FixXmlFile(_allPathOri, log);
                    if (fixXmlFile.NeedFix)
                    {
                        // ImportEngine runs only when FixXmlFile found both persons and a GBJY
                        // time. Otherwise gbjyimport is shown with just the error text.
                        if (fixXmlFile.Persons.Length > 0 && fixXmlFile.GBJYTime.Length > 0)
                        {
                            ImportEngine engine = new ImportEngine(fixXmlFile.Persons, "", null, "", "", null, "A11,BJJA62", "", "", "", _allPathOri, 1011, 1, "false", "false", "false", log, fixXmlFile.GBJYTime);
                            form.Ctx.Put("Index", engine.Index.ToString());
                            form.Ctx.Put("AlertMessage", engine.AlertMessage.ToString());
                            form.Ctx.Put("FLAGSuccess", engine.FLAGSuccess.ToString());
                            form.Ctx.Put("FLAGEnd", engine.FLAGEnd.ToString());
                            form.Ctx.Put("OrganForPerson", engine.OrganForPerson.ToString());
                            form.Ctx.Put("D_ids", null);
                            form.Ctx.Put("D01_ids", null);
                            form.Ctx.Put("D01_ids_Rule", null);
                            form.Ctx.Put("A_ids", engine.A_ids.ToString());
                            form.Ctx.Put("A01_ids", engine.A01_ids.ToString());
                            form.Ctx.Put("A01_ids_Rule", engine.A01_ids_Rule.ToString());
                            form.Ctx.Put("B_ids", engine.B_ids.ToString());
                            form.Ctx.Put("B01_ids", engine.B01_ids.ToString());
                            form.Ctx.Put("B01_ids_Rule", engine.B01_ids_Rule.ToString());
                            form.Ctx.Put("havegk", engine.Havegk.ToString());
                            form.Ctx.Put("haveglcs", engine.Haveglcs.ToString());
                            form.Ctx.Put("havegbsf", engine.Havegbsf.ToString());
                            form.Ctx.Put("logFileName", engine.Log.FFileName);
                            form.Ctx.Put("ForlderPath", engine.ForlderPath.ToString());
                            form.Ctx.Put("a12_A1237", engine.A12_A1237.ToString());
                        }
                        form.Ctx.Put("Erro", fixXmlFile.Erro);
                        return mapping.FindForward("gbjyimport");
                    }
                    if (fixXmlFile.Erro.Length > 0)
                    {
                        form.Ctx.Put("Erro", fixXmlFile.Erro);
                        return mapping.FindForward("directimport");
                    }
                }
                catch (Exception)
                {
                }
                //将路径传递到页面上
                form.Ctx.Put("FilePath", HttpUtility.HtmlEncode(fileNameSession + "/" + _fileOriginName));
                // Reached when no fix is needed and no errors were reported, or after an exception
                // in the block above.
                checkAgent = new CheckAgent(args[1].ToString());
                checkAgent.FromXML();
            }
            // With no file posted, only typeclass and the office data are set, and the success
            // page is still returned.
            form.Ctx.Put("typeclass", typeclass);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Deletes a folder tree depth first: subfolders are removed recursively, then the files,
        /// and finally the folder itself. By then the folder must be empty, because the
        /// non-recursive Delete would otherwise fail.
        /// </summary>
        private void deleteDir(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(path);
            DirectoryInfo[] subDirs = dir.GetDirectories();
            FileInfo[] files = dir.GetFiles();
            foreach (DirectoryInfo subDir in subDirs)
            {
                deleteDir(subDir.FullName + @"\");
            }
            foreach (FileInfo file in files)
            {
                File.Delete(file.FullName);
            }
            dir.Delete();
        }
    }
}
