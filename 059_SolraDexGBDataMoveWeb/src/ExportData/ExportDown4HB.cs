/*
 * Handles one export request. It works out which person records and info tables to export, writes
 * an export package into a new tick-named folder under DataExport, copies that package into a
 * matching folder under DataImport, unzips it there and then checks the extracted XML. The result
 * chooses the forward: err on an exception, gbjyimport when FixXmlFile reports the data needs
 * fixing, directimport when it only reports errors, and success otherwise. FilePathname links the
 * two folders and is returned to the page through form.Ctx and the session.
 */
using System;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb;
using System.IO;
using SolraDex.ezWeb.Util;
using System.Web.Caching;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
namespace SolraDex.GBDataMove.Web.ExportData
{
    class ExportDown4HB : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Each request writes into its own subfolder named by the current tick count, and
            // NewFilePath ends with a separator so file names can be appended to it directly, as
            // FilesCopy does.
            string NewFilePath = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataExport\\";
            string FilePathname = DateTime.Now.Ticks.ToString();
            NewFilePath = NewFilePath + "//" + FilePathname + "//";
            // Missing request values become empty strings, so the later comparisons and string
            // building never see null.
            string A01_ids = request["A01_ids"] ?? "";
            string B01_ids = request["B01_ids"] ?? "";
            string D01_ids = request["D01_ids"] ?? "";

            string A_ids = request["A_ids"] ?? "";
            string B_ids = request["B_ids"] ?? "";
            string D_ids = request["D_ids"] ?? "";

            string toSaveUnit = "干部库";

            string Import_Element = request["TSsige"] ?? "";

            string typeclass = request["E_typeclass"] ?? "";//给GBAll用的入口 传入的老GB库的人员ID allgb

            string a00Strs = request["a00Strs"] ?? "";
            // Single quotes are stripped and the value trimmed before it is used as the person ID
            // list.
            a00Strs = a00Strs.Replace("'", "").Trim();
            
            // When person IDs come in a00Strs they replace all six ID lists: only A01_ids keeps
            // the IDs, and A_ids becomes the table list read from the database.
            if (a00Strs != null && a00Strs != "")
            {
                string sql = "select tblcod from s_InfsetDefine where iscandel =0 and  grpCod='a' and tblcod in (select distinct tblcod  from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='1011')) ";
                SqlConnection sc = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrSG"]);
                DataTable dt = DataSource.ExecuteQuery(sql, sc);
                string tblcods = "";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Builds a comma list with no leading comma; rows A01 and A02 give "A01,A02".
                    tblcods = tblcods == "" ? dt.Rows[i]["tblcod"].ToString() : tblcods + "," + dt.Rows[i]["tblcod"].ToString();
                }
                // For allgb the history table is added to a non-empty list, so A01,A02 becomes
                // "A01,A02,A01_Node_History".
                if (typeclass.ToLower() == "allgb" && tblcods != "")
                {
                    tblcods += ",A01_Node_History";
                }

                A01_ids = a00Strs;
                B01_ids = "";
                D01_ids = "";

                A_ids = tblcods;
                B_ids = "";
                D_ids = "";
            }

            // The check that a00Strs is empty stops the history table from being appended a second
            // time after the branch above has added it.
            if (typeclass.ToLower() == "allgb" && A_ids!="" && a00Strs == "")
            {
                A_ids += ",A01_Node_History";
            }
            

            //以下开始导出
            ExportFile exportfile = null;
            string path = string.Empty;

            exportfile = new ExportFile(A01_ids, B01_ids, D01_ids, A_ids, B_ids, D_ids, "1011",
            toSaveUnit, true);
            exportfile.Path = NewFilePath;//新的数据包的path
            // The returned name is that of the XML file written into NewFilePath; the path given
            // to the page is the tick folder plus this name.
            string newFileName = exportfile.exportOrganAgent_1("sg");
            ///newFileName为xml的文件名 例如"政府201002250901190000002.xml"

            form.Ctx.Put("path", FilePathname + "/" + newFileName);//返回的文件路径

            if (path != string.Empty)
            {
                form.Ctx.Put("err", path.Replace("\r\n", "<br>"));
                return mapping.FindForward("err");
            }

            string SaveFileName = "noFile";
            typeclass = request["typeclass"] ?? "";
            WriteLog log = new WriteLog("数据上传日志");
            //定义一个导入文件所在的文件夹
            String ImportPath = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            ImportPath += FilePathname;
            // Drops the extension so the name matches the folder the package is unpacked into;
            // "x.xml" becomes "x". A name with no dot makes LastIndexOf return -1, and Substring
            // then throws.
            newFileName = newFileName.Substring(0, newFileName.LastIndexOf("."));//把文件名的.xml删除掉 变为与文件夹名一样的
            SaveFileName = ImportPath + newFileName + ".zip";
            log.WriteLoge("保存文件名为:" + SaveFileName);
            // Only the DataImport root is created here; the tick subfolder is created by
            // FilesCopy.
            if (!System.IO.Directory.Exists(Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\"))
            {
                System.IO.Directory.CreateDirectory(Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\");
            }
            ///此处调用FilesCopy方法，先将最先导出的文件包拷贝一份
            ///放到另外一个固定文件夹路径中，再执行Unzip操作

            this.FilesCopy(ImportPath, NewFilePath);

            // tmpstr passes UnZip the zip path and the extraction folder, which is ImportPath plus
            // the bare file name.
            string[] tmpstr = new string[2];
            tmpstr[0] = SaveFileName;
            tmpstr[1] = ImportPath + "\\" + newFileName + "\\";
            log.WriteLoge("2参数分别为：" + tmpstr[0].ToString() + "|" + tmpstr[1].ToString());
            //导数据包(解压缩文件给页面)
            try
            {
                // An unzip failure is logged and shown HTML-encoded on the err forward, and no
                // checks run after it.
                CompressData compress = new CompressData();
                compress.UnZip(tmpstr);
            }
            catch (Exception ex)
            {
                log.WriteLoge(ex.Message);
                form.Ctx.Put("err", HttpUtility.HtmlEncode(ex.Message));
                return mapping.FindForward("err");
            }
            // The session keeps the package path for later requests.
            HttpContext.Current.Session["FilePathname"] = FilePathname + "/" + newFileName;
            log.WriteLoge("返回到页面上的路径FilePath/" + FilePathname + "/" + newFileName);
            try
            {
                /////以下加上国标校验
                ImportPath = ImportPath + "\\" + newFileName + "\\";
                // FixXmlFile reads the extracted folder. NeedFix is tested first, so directimport
                // is reached only when no fix is needed but errors were found.
                FixXmlFile fxf = new FixXmlFile(ImportPath, log);
                if (fxf.NeedFix)
                {
                    // ImportEngine runs only when both person and GBJYTime values exist; otherwise
                    // gbjyimport is shown with only the error text.
                    if (fxf.Persons.Length > 0 && fxf.GBJYTime.Length > 0)
                    {
                        ImportEngine import = new ImportEngine(fxf.Persons, "", null, "", "", null, "A11,BJJA62", "", "", "", ImportPath, 1011, 1, "false", "false", "false", log, fxf.GBJYTime);//1011是国标的systemid导入使用
                        form.Ctx.Put("Index", import.Index.ToString());
                        form.Ctx.Put("AlertMessage", import.AlertMessage.ToString());
                        form.Ctx.Put("FLAGSuccess", import.FLAGSuccess.ToString());
                        form.Ctx.Put("FLAGEnd", import.FLAGEnd.ToString());
                        form.Ctx.Put("OrganForPerson", import.OrganForPerson.ToString());
                        // The D lists are always cleared for this import.
                        form.Ctx.Put("D_ids", null);
                        form.Ctx.Put("D01_ids", null);
                        form.Ctx.Put("D01_ids_Rule", null);
                        form.Ctx.Put("A_ids", import.A_ids.ToString());
                        form.Ctx.Put("A01_ids", import.A01_ids.ToString());
                        form.Ctx.Put("A01_ids_Rule", import.A01_ids_Rule.ToString());
                        form.Ctx.Put("B_ids", import.B_ids.ToString());
                        form.Ctx.Put("B01_ids", import.B01_ids.ToString());
                        form.Ctx.Put("B01_ids_Rule", import.B01_ids_Rule.ToString());
                        form.Ctx.Put("havegk", import.Havegk.ToString());
                        form.Ctx.Put("haveglcs", import.Haveglcs.ToString());
                        form.Ctx.Put("havegbsf", import.Havegbsf.ToString());
                        form.Ctx.Put("logFileName", import.Log.FFileName);
                        form.Ctx.Put("ForlderPath", import.ForlderPath.ToString());
                        form.Ctx.Put("a12_A1237", import.A12_A1237.ToString());

                    }
                    form.Ctx.Put("Erro", fxf.Erro);
                    return mapping.FindForward("gbjyimport");
                }
                if (fxf.Erro.Length > 0)
                {
                    form.Ctx.Put("Erro", fxf.Erro);
                    return mapping.FindForward("directimport");

                }
            }
            catch (System.Exception ex)
            {
                log.WriteLoge(ex.Message);
                form.Ctx.Put("err", HttpUtility.HtmlEncode(ex.Message));
                return mapping.FindForward("err");
            }

            form.Ctx.Put("FilePath", HttpUtility.HtmlEncode(FilePathname + "/" + newFileName));//返回的文件路径
            // CheckAgent reads the same extraction folder. It sits outside the try block, so an
            // exception here does not become the err forward.
            CheckAgent check = new CheckAgent(tmpstr[1].ToString());
            check.FromXML();

            


            return mapping.FindForward("success");
        }
        /// <summary>
        /// Copies only the top-level files of OldPath and creates NewPath first when it is missing;
        /// both branches copy in the same way. Each target name is NewPath plus the file name with
        /// no separator added, built the same way as SaveFileName. File.Copy without overwrite
        /// throws when a target file already exists.
        /// </summary>
        private void FilesCopy(string NewPath, string OldPath)
        {
            if (!System.IO.Directory.Exists(NewPath))
            {
                System.IO.Directory.CreateDirectory(NewPath);
                DirectoryInfo theFolder = new DirectoryInfo(OldPath);
                FileInfo[] fileInfo = theFolder.GetFiles();

                foreach (FileInfo NextFile in fileInfo)
                {
                    System.IO.File.Copy(OldPath + NextFile.Name, NewPath + NextFile.Name);
                }
            }
            else
            {
                DirectoryInfo theFolder = new DirectoryInfo(OldPath);
                FileInfo[] fileInfo = theFolder.GetFiles();

                foreach (FileInfo NextFile in fileInfo)
                {
                    System.IO.File.Copy(OldPath + NextFile.Name, NewPath + NextFile.Name);
                }
            }


        }
    }
}
