/*
 * Exports the selected cadre data from one of three configured databases, then checks the export
 * folder to decide which import page follows. Execute reads id lists, table lists and options from
 * the request and stores reviewID and updateFldcod in the session. When person ids are given, it
 * replaces the table list with system-1011 A-group tables read from the database that gzwOut
 * picks. ExportFile writes the package, and its name without ".zip" is saved in the session as
 * FilePathname. FixXmlFile then inspects the folder and the flow forwards to "gbjyimport",
 * "directimport" or "success". An exception in either stage is reported through "errinfo".
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.GBXXGL;
using SolraDex.DataMove.Data;

using NVelocity;


using System.Data.SqlClient;
using System.Configuration;
using SolraDex.ezWeb;
using SolraDex.GBXXGL.Web;


using System.IO;

namespace SolraDex.GBDataMove.Web.ExportData
{
    class ExportDownFromGBAll : SolraDex.ezWeb.Controller.Action
    {
        
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String dirPath = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            string dir = DateTime.Now.Ticks + "";
            dirPath = dirPath + "//" + dir + "//";

            string A01_ids = request["A01_ids"] == null ? "" : request["A01_ids"];
            string B01_ids = request["B01_ids"] == null ? "" : request["B01_ids"];
            string D01_ids = request["D01_ids"] == null ? "" : request["D01_ids"];

            string A_ids = request["A_ids"] == null ? "" : request["A_ids"];
            string B_ids = request["B_ids"] == null ? "" : request["B_ids"];
            string D_ids = request["D_ids"] == null ? "" : request["D_ids"];
            string gzwOut = request["gzwOut"] == null ? "" : request["gzwOut"];
            string dwName = "干部库";
            string tsSignal = request["TSsige"] == null ? "" : request["TSsige"];
            string NoExportInfos = request["NoExportInfos"] == null ? "" : request["NoExportInfos"];
            string typeclass = request["E_typeclass"] == null ? "" : request["E_typeclass"];
            string gwTable = "";
            string a00Strs = request["a00Strs"] == null ? "" : request["a00Strs"];
            a00Strs = a00Strs.Replace("'", "").Trim();
            string isSyn =request["isSyn"] == null ? "" : request["isSyn"];
            string reviewID = request["reviewID"] == null ? "" : request["reviewID"];
            string updateFldcod = request["updateFldcod"] == null ? "" : request["updateFldcod"];
            string tbls_a00s = request["tbls_a00s"] == null ? "" : request["tbls_a00s"];
            // One log instance is passed to both FixXmlFile and ImportEngine, so their messages
            // share one log.
            WriteLog log = new WriteLog("数据交换日志");
            //存放导出文件的地方是此路径//modules/gbxxgl/zipfolder/DataImport
            string filepath = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";

            string FilePAth = "";

            try
            {
                // These are written before any export work, so they stay in the session even when
                // the export below throws.
                HttpContext.Current.Session["reviewID"] = reviewID;
                HttpContext.Current.Session["updateFldcod"] = updateFldcod;
                if (isSyn == "")
                {
                    // An absent isSyn defaults to "true" before it reaches exportOrganAgent_3.
                    isSyn = "true";
                }
                    if (a00Strs != null && a00Strs != "")
                    {
                        string tblStr = "";
                        if (A_ids != "")
                        {
                            // A_ids is reshaped into the body of a quoted IN list: A01,A02 becomes
                            // A01','A02, and tblStr adds the outer quotes. NoExportInfos only
                            // takes effect when A_ids is given.
                            A_ids = A_ids.Replace("'", "").Replace(",", "','");
                            tblStr = " AND dbo.s_InfsetDefine.TblCod IN ('" + A_ids + "')";
                            if (NoExportInfos != "")
                            {
                                NoExportInfos = NoExportInfos.Replace("'", "").Replace(",", "','");
                                tblStr = tblStr + " AND dbo.s_InfsetDefine.TblCod not IN ('" + NoExportInfos + "')";
                            }
                        }
                        string dtGw = "select tblcod from s_InfsetDefine where iscandel =0 and  grpCod='a' and tblcod in (select distinct tblcod " +
                            " from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='1011')) " + tblStr;
                        // The AppSettings entry DBConStrQY is the default. gzwOut "gzw" or
                        // "Remote" switches the table lookup to DBConStrGZW or DBConStrRemote.
                        SqlConnection connection = new SqlConnection(ConfigurationManager.AppSettings["DBConStrQY"]);   //大库
                        if (gzwOut == "gzw")
                        {
                            connection = new SqlConnection(ConfigurationManager.AppSettings["DBConStrGZW"]);  //小库

                        }
                        else if (gzwOut == "Remote")
                        {
                            connection = new SqlConnection(ConfigurationManager.AppSettings["DBConStrRemote"]);  //小库

                        }
                        DataTable gwTables = SolraDex.DataMove.Data.DataSource.ExecuteQuery(dtGw, connection);
                        gwTable = "";
                        for (int i = 0; i < gwTables.Rows.Count; i++)
                        {
                            gwTable = gwTable == "" ? gwTables.Rows[i]["tblcod"].ToString() : gwTable + "," + gwTables.Rows[i]["tblcod"].ToString();
                        }
                        if (typeclass.ToLower() == "allgb" && gwTable != "")
                        {
                            gwTable = gwTable + ",A01_Node_History";
                        }

                        // B01_ids keeps its request value here. B_ids and both D lists are
                        // cleared, and A_ids becomes the looked-up table list.
                        A01_ids = a00Strs;
                        D01_ids = "";
                        A_ids = gwTable;
                        B_ids = "";
                        D_ids = "";

                    }

                    // This runs only when no person ids were given, because the branch above has
                    // already appended A01_Node_History in that case.
                    if (typeclass.ToLower() == "allgb" && A_ids != "" && a00Strs == "")
                    {
                        A_ids = A_ids + ",A01_Node_History";
                    }

                    ExportFile f = null;
                    string fileName = string.Empty;
                    // Creates the DataImport root if it is absent; the export itself is written to
                    // dirPath, the tick-named folder inside it.
                    if (!System.IO.Directory.Exists(filepath))
                    {
                        System.IO.Directory.CreateDirectory(filepath);
                    }
                    // gzw and Remote both use exportOrganAgent_3 with the sync flag and tbls_a00s.
                    // Any other value exports with source "qy" through exportOrganAgent_2.
                    if (gzwOut == "gzw")
                    {
                        f = new ExportFile(A01_ids, B01_ids, D01_ids, A_ids, B_ids, D_ids, "1011", dwName, true, gzwOut);
                        f.Path = dirPath;
                        FilePAth = f.exportOrganAgent_3(gzwOut,isSyn, tbls_a00s);
                    }
                    else if (gzwOut == "Remote")
                    {
                        f = new ExportFile(A01_ids, B01_ids, D01_ids, A_ids, B_ids, D_ids, "1011", dwName, true, gzwOut);
                        f.Path = dirPath;
                        FilePAth = f.exportOrganAgent_3(gzwOut,isSyn, tbls_a00s);
                    }
                    else
                    {
                        f = new ExportFile(A01_ids, B01_ids, D01_ids, A_ids, B_ids, D_ids, "1011", dwName, true, "qy");
                        f.Path = dirPath;
                        FilePAth = f.exportOrganAgent_2();
                    }
                    

                   
            }
            catch (Exception e)
            {
                form.Ctx.Put("error!", e.Message);
                return mapping.FindForward("errinfo");
            }

            string resultMessage = "noFile";
            typeclass = request["typeclass"] == null ? "" : request["typeclass"];
            // Replace removes every ".zip" in the name, so pkg.zip becomes pkg. That name is also
            // the folder FixXmlFile reads.
            FilePAth = FilePAth.Replace(".zip", "");
            HttpContext.Current.Session["FilePathname"] = dir + "/" + FilePAth;

            try
            {
                // filepath now points at the folder of that name directly under DataImport, with a
                // trailing separator.
                filepath = filepath + "\\" + FilePAth + "\\";
                FixXmlFile XmlData = new FixXmlFile(filepath, log);
                // NeedFix always leads to "gbjyimport". An ImportEngine is only built when both
                // Persons and GBJYTime are non-empty, and its state is then copied into the view
                // context, with the D lists set to null.
                if (XmlData.NeedFix)
                {
                    if (XmlData.Persons.Length > 0 && XmlData.GBJYTime.Length > 0)
                    {
                        ImportEngine importEngine = new ImportEngine(XmlData.Persons, "", null, "", "", null, "A11,BJJA62", "", "", "", filepath, 1011, 1, "false","false","false", log, XmlData.GBJYTime);

                        form.Ctx.Put("Index", importEngine.Index.ToString());
                        form.Ctx.Put("AlertMessage", importEngine.AlertMessage.ToString());
                        form.Ctx.Put("FLAGSuccess", importEngine.FLAGSuccess.ToString());
                        form.Ctx.Put("FLAGEnd", importEngine.FLAGEnd.ToString());
                        form.Ctx.Put("OrganForPerson", importEngine.OrganForPerson.ToString());
                        form.Ctx.Put("D_ids", null);
                        form.Ctx.Put("D01_ids", null);
                        form.Ctx.Put("D01_ids_Rule", null);
                        form.Ctx.Put("A_ids", importEngine.A_ids.ToString());
                        form.Ctx.Put("A01_ids", importEngine.A01_ids.ToString());
                        form.Ctx.Put("A01_ids_Rule", importEngine.A01_ids_Rule.ToString());
                        form.Ctx.Put("B_ids", importEngine.B_ids.ToString());
                        form.Ctx.Put("B01_ids", importEngine.B01_ids.ToString());
                        form.Ctx.Put("B01_ids_Rule", importEngine.B01_ids_Rule.ToString());
                        form.Ctx.Put("havegk", importEngine.Havegk.ToString());
                        form.Ctx.Put("haveglcs", importEngine.Haveglcs.ToString());
                        form.Ctx.Put("havegbsf", importEngine.Havegbsf.ToString());
                        form.Ctx.Put("logFileName", importEngine.Log.FFileName);
                        form.Ctx.Put("ForlderPath", importEngine.ForlderPath.ToString());
                        form.Ctx.Put("a12_A1237", importEngine.A12_A1237.ToString());
                    }
                    form.Ctx.Put("Erro", XmlData.Erro);
                    return mapping.FindForward("gbjyimport");
                }
                else
                {
                    // Without the fix path, any error text sends the user to "directimport"; with
                    // no error text the flow reaches "success".
                    if (XmlData.Erro.Length > 0)
                    {
                        form.Ctx.Put("Erro", XmlData.Erro);
                        return mapping.FindForward("directimport");
                    }
                }
            }
            catch (Exception excep)
            {
                form.Ctx.Put("error!", excep.Message);
                return mapping.FindForward("errinfo");
            }
            // The relative path is HTML-encoded because it is written into the page.
            form.Ctx.Put("FilePath", HttpUtility.HtmlEncode(dir + "/" + FilePAth));
            return mapping.FindForward("success");

        }
        /// <summary>
        /// Copies the top-level files of OldPath into NewPath, creating NewPath first when needed;
        /// subfolders are not copied. Paths are joined by plain concatenation, so each should end
        /// with a separator. File.Copy throws if a target file already exists.
        /// </summary>
        private void FilesCopy(string NewPath, string OldPath)
        {
            if (!System.IO.Directory.Exists(NewPath))
            {
                //创始文件夹目录
                System.IO.Directory.CreateDirectory(NewPath);

                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(OldPath);
                System.IO.FileInfo[] dirInfos = di.GetFiles();
                foreach (System.IO.FileInfo sDirOnnfo in dirInfos)
                {
                    System.IO.File.Copy(OldPath + sDirOnnfo.Name, NewPath + sDirOnnfo.Name);
                }
            }
            else
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(OldPath);
                System.IO.FileInfo[] dirInfos = di.GetFiles();
                foreach (System.IO.FileInfo sDirOnnfo in dirInfos)
                {
                    System.IO.File.Copy(OldPath + sDirOnnfo.Name, NewPath + sDirOnnfo.Name);
                }
            }
        }
    }
}
