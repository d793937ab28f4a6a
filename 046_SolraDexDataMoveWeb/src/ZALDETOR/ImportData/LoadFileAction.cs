/*
 * Handles data uploads for the import module. LoadFileAction takes a zip: it prepares
 * management-level choices from jb01, saves and unzips the file under a tick-based name, and
 * records the path in the session. It then runs FixXmlFile, and this decides whether to forward to
 * gbjyimport, to directimport, or to run the data check and forward to success. LoadFileAction2
 * takes a single XML file instead. It saves the file in a tick-named folder, adds a RecordID
 * column, renames the file after its table, and stores the folder and the file name in the
 * session.
 */
using System;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.Security;
using System.IO;
using SolraDex.DataMove.Data;
using Aspose.Cells;
using System.Xml;
using NVelocity.Context;
using NVelocity;
using NVelocity.App;


namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    class LoadFileAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string path = "noFile";
            string typeclass = request["typeclass"] == null ? "" : request["typeclass"];
            string Nodeid = GBXXGL.Web.UserRight.GetNodeId();
           
           //首选单位变更选择上传
            String  haveglcsid = GBXXGL.Web.UserRight.GetNodeHaveJb01();
            form.Ctx.Put("haveglcsid", haveglcsid);
            // A value other than "0" means the node has jb01 entries; a second call is made here
            // instead of reusing haveglcsid.
            if (GBXXGL.Web.UserRight.GetNodeHaveJb01() != "0")
            {
                string selectNow = request.Params["selectNow"]==null?"":request.Params["selectNow"];
                // With no selection yet, the page gets the node's whole jb01 list ordered by
                // dmcod; after a choice, only the code for the chosen dmcpt is looked up.
                if (selectNow=="")
                {
                    string sqlSlectglcs = "select dmcod ,dmcpt from jb01 where nodeid='" + Nodeid + "' order by dmcod";  //处理获取管理层树:order by dmcod
                    DataTable myglcsdt = DataSource.ExecuteQuery(sqlSlectglcs);
                    form.Ctx.Put("dt", myglcsdt);
                }
                else
                {
                    string sqlSlectglcs = "select dmcod ,dmcpt from jb01 where nodeid='" + Nodeid + "' and dmcpt='"+selectNow.Replace("'", "''")+"'";
                    DataTable myglcsdt = DataSource.ExecuteQuery(sqlSlectglcs);
                    // Rows[0] throws when no jb01 row matches the chosen dmcpt for this node.
                    string glcs = myglcsdt.Rows[0][0].ToString();
                    form.Ctx.Put("glcs", glcs);
                    form.Ctx.Put("glcsDmcpt", selectNow);
                
                }               
                           
            }
            // 获取NodeID ===end  

            WriteLog m_Log = new WriteLog("数据上传日志");
            //获取ZIP包存放位置

            HttpFileCollection uploadFiles = request.Files;
            string path1 = SolraDex.ezWeb.Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\";
            // The current tick count gives each upload its own folder name.
            string foldName = DateTime.Now.Ticks.ToString();
            path1 = path1 + foldName;
            if (uploadFiles.Count > 0)
            {
               // 读第一个文件并保存
                HttpPostedFile file = uploadFiles[0];
                string uploadFileName = file.FileName;
                // Drops any client-side directory part; "C:\in\data.zip" becomes "data.zip", and
                // the next line makes it "data", so ".zip" is always added back whatever the
                // uploaded extension was.
                uploadFileName = uploadFileName.Substring(uploadFileName.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
                uploadFileName = Path.GetFileNameWithoutExtension(uploadFileName);

                path = path1 + uploadFileName + ".zip";

                m_Log.WriteLoge("保存文件名为:" + path);


                // Only the DataImport root has to exist here, because the zip is saved directly in
                // it.
                if (!Directory.Exists(SolraDex.ezWeb.Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\"))
                {
                    Directory.CreateDirectory(SolraDex.ezWeb.Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\");
                }

                file.SaveAs(path);
               
                //>>取得解压后结果
                string[] s = new string[2];
                s[0] = path;
                s[1] = path1 + @"\"  +   uploadFileName + @"\";
                m_Log.WriteLoge("2参数分别为：" + s[0].ToString() + "|"+ s[1].ToString());
                // An unzip failure is only logged, and the steps below still run against the
                // extraction folder.
                try
                {
                    CompressData comData = new CompressData();
                    comData.UnZip(s);
                }
                catch (Exception err)
                {

                    m_Log.WriteLoge(err.Message);
                }
                // The session keeps the path relative to DataImport, "ticks/name", for later
                // requests.
                HttpContext.Current.Session["FilePathname"] = foldName+"/"+uploadFileName;
                m_Log.WriteLoge("返回到页面上的路径FilePath/" + foldName + "/" +uploadFileName );
                /// 判断是否需要修正XML文件

                try
                {
                    // From here on, path1 points to the extracted folder and no longer to the
                    // tick-based prefix.
                    path1 = path1 + @"\" + uploadFileName + @"\";//解压后的XML文件位置
                    FixXmlFile FixFile = new FixXmlFile(path1, m_Log);
                    if (FixFile.NeedFix)
                    {
                        // The import engine runs only when the fixer found both persons and a GBJY
                        // time, but the request goes to gbjyimport in either case, carrying the
                        // fixer's errors.
                        if (FixFile.Persons.Length > 0 && FixFile.GBJYTime.Length > 0)
                        {
                            ImportEngine TestImport = new ImportEngine(FixFile.Persons, "", null, "", "", null, "A11,BJJA62", "", "", "", path1, 1011, 1, "false", "false", "false", m_Log, FixFile.GBJYTime);
                            form.Ctx.Put("Index", TestImport.Index.ToString());
                            form.Ctx.Put("AlertMessage", TestImport.AlertMessage.ToString());
                            form.Ctx.Put("FLAGSuccess", TestImport.FLAGSuccess.ToString());
                            form.Ctx.Put("FLAGEnd", TestImport.FLAGEnd.ToString());
                            form.Ctx.Put("OrganForPerson", TestImport.OrganForPerson.ToString());
                            form.Ctx.Put("D_ids", null);
                            form.Ctx.Put("D01_ids", null);
                            form.Ctx.Put("D01_ids_Rule", null);
                            form.Ctx.Put("A_ids", TestImport.A_ids.ToString());
                            form.Ctx.Put("A01_ids", TestImport.A01_ids.ToString());
                            form.Ctx.Put("A01_ids_Rule", TestImport.A01_ids_Rule.ToString());
                            form.Ctx.Put("B_ids", TestImport.B_ids.ToString());
                            form.Ctx.Put("B01_ids", TestImport.B01_ids.ToString());
                            form.Ctx.Put("B01_ids_Rule", TestImport.B01_ids_Rule.ToString());
                            form.Ctx.Put("havegk", TestImport.Havegk.ToString());
                            form.Ctx.Put("haveglcs", TestImport.Haveglcs.ToString());
                            form.Ctx.Put("havegbsf", TestImport.Havegbsf.ToString());
                            form.Ctx.Put("logFileName", TestImport.Log.FFileName);


                            /// 新增检查树 数据后向页面传值
                            form.Ctx.Put("ForlderPath", TestImport.ForlderPath.ToString());

                           
                            form.Ctx.Put("a12_A1237", TestImport.A12_A1237.ToString());
                        }
                        form.Ctx.Put("Erro", FixFile.Erro);
                        return mapping.FindForward("gbjyimport");
                    }
                    else if (FixFile.Erro.Length > 0)
                    {
                        form.Ctx.Put("Erro", FixFile.Erro);

                        return mapping.FindForward("directimport");
                    }
                }
                catch (Exception err)
                {
                   
                }
                // The path is HTML-encoded because the page shows it.
                form.Ctx.Put("FilePath", System.Web.HttpUtility.HtmlEncode(foldName + "/" + uploadFileName));

                #region 调用数据检查函数
                // The check reads the folder the zip was extracted to.
                CheckAgent ca = new CheckAgent(s[1].ToString());
                ca.FromXML();
                #endregion
            }
            // typeclass reaches the page only on this path; the early returns above leave it out.
            form.Ctx.Put("typeclass", typeclass);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 删除解压后的文件夹
        /// </summary>
        /// <param name="path"></param>
        private void deleteDir(string path)
        {
            // Goes depth first: subfolders are emptied and removed before this folder's files are
            // deleted, so dir.Delete() without a recursive flag finds the folder empty.
            DirectoryInfo dir = new DirectoryInfo(path);
            DirectoryInfo[] dirs = dir.GetDirectories();
            FileInfo[] files = dir.GetFiles();

            foreach (DirectoryInfo temp in dirs)
            {
                deleteDir(temp.FullName + @"\");
            }
            foreach (FileInfo temp in files)
            {
                File.Delete(temp.FullName);
            }
            dir.Delete();
        }
    }

    class LoadFileAction2 : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string path = "noFile";
            HttpFileCollection uploadFiles = request.Files;

            string path1 = SolraDex.ezWeb.Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\";
            string foldName = DateTime.Now.Ticks.ToString();
            path = path1 + foldName;
            // Only the first uploaded file is used, and only if its extension is .xml in any
            // letter case; otherwise nothing is saved and the request still forwards to success.
            if (uploadFiles.Count > 0 && Path.GetExtension(uploadFiles[0].FileName).ToLower() == ".xml")
            {
                // 读第一个文件并保存
                HttpPostedFile file = uploadFiles[0];
                string uploadFileName = file.FileName;
                uploadFileName = uploadFileName.Substring(uploadFileName.LastIndexOfAny(new char[] { '\\', '/' }) + 1);

                path = path + @"\" + uploadFileName;


                if (!Directory.Exists(SolraDex.ezWeb.Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\" + foldName))
                {
                    Directory.CreateDirectory(SolraDex.ezWeb.Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\" + foldName);
                }

                file.SaveAs(path);

                string filename;
                filename = ReNameFile(path);
                // The folder and the renamed file are stored separately, because ReNameFile
                // changes the name on disk.
                HttpContext.Current.Session["FilePathname"] = foldName;
                HttpContext.Current.Session["FileName"] = filename;
                form.Ctx.Put("FilePath", System.Web.HttpUtility.HtmlEncode(foldName));
            }

            return mapping.FindForward("success");
        }


        private string ReNameFile(string filepath)
        {
            DataSet ds = new DataSet();
            XmlReaderSettings settings = new XmlReaderSettings();
            // A DTD makes reading fail, and with no resolver no external resource is fetched while
            // parsing.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(filepath, settings))
            {
                // Auto mode takes the schema from the file, or infers one from the elements if
                // there is none.
                ds.ReadXml(reader, XmlReadMode.Auto);
            }
            // Only the first table is kept; a file that yields no table throws here.
            DataTable dt = ds.Tables[0];
            // The new Guid column is added with no values, so every existing row holds DBNull in
            // it.
            dt.Columns.Add("RecordID", typeof(Guid));

            // The file is overwritten with an inline schema, so the RecordID column and its Guid
            // type come back when the file is read again.
            dt.WriteXml(filepath, XmlWriteMode.WriteSchema);

            string newpath = filepath.Substring(0, filepath.LastIndexOf(@"\") + 1);
            newpath = newpath + @"\" + dt.TableName.ToString() + ".xml";
            File.Move(filepath, newpath);

            // Only the file name is returned, and the caller keeps it next to the folder stored in
            // the session.
            return dt.TableName.ToString() + ".xml";
        }
    }


}
