/*
 * Exports selected cadre data from the database whose connection string is stored under
 * DBCONSTRSG. The package is then copied into the DataImport area, unzipped there, and CheckAgent
 * reads the extracted XML. Person ids in a00Strs override the request lists and use the
 * system-1011 A-group tables, minus any listed in exceptInfo. The order matters: the export writes
 * into the tick folder under DataExport, FilesCopy moves those files to the import path, and only
 * then can UnZip and CheckAgent read them. The relative path goes to both the session and the view
 * context.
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
using SolraDex.ezWeb;
using SolraDex.GBXXGL.Web;


using System.IO;

namespace SolraDex.GBDataMove.Web.ExportData
{
    class ExportDownFromSGGB : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String dirPath = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataExport\\";
            string dir = DateTime.Now.Ticks + "";
            dirPath = dirPath + "//" + dir + "//";

            string A01_ids = request["A01_ids"] == null ? "" : request["A01_ids"];
            string B01_ids = request["B01_ids"] == null ? "" : request["B01_ids"];
            string D01_ids = request["D01_ids"] == null ? "" : request["D01_ids"];

            string A_ids = request["A_ids"] == null ? "" : request["A_ids"];
            string B_ids = request["B_ids"] == null ? "" : request["B_ids"];
            string D_ids = request["D_ids"] == null ? "" : request["D_ids"];

            string dwName = "干部库";
            string typeclass = request["E_typeclass"] == null ? "" : request["E_typeclass"];
            string gwTable = "";
            string a00Strs = request["a00Strs"] == null ? "" : request["a00Strs"];
            a00Strs = a00Strs.Replace("'", "").Trim();
            
            string Sggbserver = SolraDex.ezWeb.Constant.s_ConstantHashtable["DBCONSTRSG"] + "";
            string exceptInfo = request["exceptInfo"] == null ? "" : request["exceptInfo"];
            // exceptInfo becomes the body of a quoted NOT IN list, e.g. X1,X2 gives X1','X2.
            exceptInfo = exceptInfo.Replace("'", "").Replace(",", "','");
            if (a00Strs != null && a00Strs != "")
            {
                string dtGw = "select tblcod from s_InfsetDefine where iscandel =0 and  grpCod='a' and tblcod in (select distinct tblcod " +
                    " from s_FieldsDefine where id in (select s_fielddefineid from S_FieldDefine_SysID where systemid ='1011')) ";
                if (exceptInfo != "")
                {
                    dtGw = dtGw + " AND tblcod NOT IN ('" + exceptInfo + "') ";
                }
                SqlConnection connection = new SqlConnection(Sggbserver);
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
                
                A01_ids = a00Strs;
                B01_ids = "";
                D01_ids = "";
                A_ids = gwTable;
                B_ids = "";
                D_ids = "";

            }
            else if (typeclass.ToLower() == "allgb" && A_ids != "")
            {
                A_ids = A_ids + ",A01_Node_History";
            }

            ExportFile f = null;
            string fileName = string.Empty;
            f = new ExportFile(A01_ids, B01_ids, D01_ids, A_ids, B_ids, D_ids, "1011", dwName, true, "sg");
            f.Path = dirPath;
            // The returned package name is reused below to find the zip and build its extraction
            // folder.
            fileName = f.exportOrganAgent_1("sg");
            form.Ctx.Put("path", dir + "/" + fileName);

            string resultMessage = "noFile";
            typeclass = request["typeclass"] == null ? "" : request["typeclass"];
            WriteLog log = new WriteLog("数据上传日志");
            string filepath = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            // No separator follows dir here, and FilesCopy also joins by concatenation. So abc.zip
            // copied from the export folder lands at DataImport\<ticks>abc.zip, which is the same
            // path built into resultMessage.
            filepath += dir;

            // Cuts the name at the last dot, e.g. abc.zip becomes abc. A name without a dot makes
            // LastIndexOf return -1, and Substring then throws.
            fileName = fileName.Substring(0, fileName.LastIndexOf("."));// 不用加.zip
            resultMessage = filepath + fileName + ".zip";
            log.WriteLoge("保存文件名为:" + resultMessage);

            if (!System.IO.Directory.Exists(Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\"))
            {
                System.IO.Directory.CreateDirectory(Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\");
            }
            // This must run before UnZip, which reads the copied zip at resultMessage.
            FilesCopy(filepath, dirPath);
            string[] InputParam = new string[2];
            InputParam[0] = resultMessage;
            // The extraction target is DataImport\<ticks>\<name>\, which CheckAgent reads
            // afterwards.
            InputParam[1] = filepath + "\\" + fileName + "\\";
            log.WriteLoge("2参数分别为：" + InputParam[0].ToString() + "|" + InputParam[1].ToString());

            try
            {
                SolraDex.DataMove.Data.CompressData compress = new CompressData();
                compress.UnZip(InputParam);
            }
            catch (Exception eee)
            {
                // An unzip failure is logged and rethrown, so the XML is not read.
                log.WriteLoge(eee.Message);
                throw;
            }

            HttpContext.Current.Session["FilePathname"] = dir + "/" + fileName;
            log.WriteLoge("返回到页面上的路径FilePath/" + dir + "/" + fileName);
            form.Ctx.Put("FilePath", HttpUtility.HtmlEncode(dir + "/" + fileName));

            CheckAgent myselects = new CheckAgent(InputParam[1].ToString());
            myselects.FromXML();

            return mapping.FindForward("success");
        }
        /// <summary>
        /// Same copy routine as in the other export action: top-level files only, paths joined by
        /// concatenation, and File.Copy fails on an existing target.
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
