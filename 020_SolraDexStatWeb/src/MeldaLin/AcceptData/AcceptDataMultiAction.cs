/*
 * Receives zipped data packages uploaded by lower-level units and imports them, one package per
 * request. The first request (Index 0) saves every uploaded zip, creates a folder for each, and
 * returns both path lists to the page. Later requests send the lists back URL-encoded along with
 * the next Index. Each request unzips the package at its index and checks that its relate file
 * names the expected catalog Cid. It then imports all XML files in one transaction through
 * LeadOutTemplateInfoAction.UpdateDB2.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Web;
using System.Net.Mail;

using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using log4net;
using log4net.Core;
using NVelocity.App;
using NVelocity.Context;

using SolraDex.Stat.Web.DingZhi;
using SolraDex.ezWeb;


using System.Data;
using System.Data.SqlClient;
using System.Web.SessionState;
using Aspose.Cells;
namespace SolraDex.Stat.Web.MeldaLin.AcceptData{
/// <summary>
/// 申报系统接收下级上报数据的action接口
/// </summary>
class AcceptDataMultiAction : SolraDex.ezWeb.Controller.Action
{
    #region IExcuteAction 成员

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strError = "";

            string strUid = request["Uid"] == null ? "" : request["Uid"].ToString();
            string strCid = request["Cid"] == null ? "" : request["Cid"].ToString();
            string strtype = request["isOld"] == null ? "" : request["isOld"].ToString();
            string strgkdmcod = request["gkdmcod"] == null ? "" : request["gkdmcod"].ToString();

            //本次上传个数
            string strTotal = request["Total"] == null ? "" : request["Total"].ToString();
            //索引 从0下标开始
            string strIndex = request["Index"] == null ? "" : request["Index"].ToString();
            //解压后的目录
            string strUnzipArr = request["unzipArr"] == null ? "" : request["unzipArr"].ToString();
            //上传放置的目录的路径
            string strTempArr = request["tempArr"] == null ? "" : request["tempArr"].ToString();

            string NodeId = HttpContext.Current.Session["NODE_ID"] + "";
            string SystemId = HttpContext.Current.Session["SYSTEM_ID"] + "";

            string pid = HttpContext.Current.Session["CurrentPid"] + "";//应用场景pId

            form.Ctx.Put("SystemId", SystemId);

            // The JB02 rows for the session's node are handed to the page as GKDt.
            string GKDSQL = "select * from JB02 where NodeId='" + NodeId + "'";
            DataTable gkdt = DataSource.ExecuteQuery(GKDSQL);
            form.Ctx.Put("GKDt", gkdt);


            // uId is the first unit by uorder among the units linked to the session's pid that
            // also pass the hierarchy filter. It is passed to every UpdateDB2 call.
            string strSql = "SELECT * FROM STAT_RPTUNITS A LEFT JOIN STAT_RPTUNITS_HIBER B ON A.UID=B.DMCOD WHERE 1=1 " +
                            "AND B.DMPARENTCOD='00000000-0000-0000-0000-000000000000' AND A.UID IN(select uid from stat_rptunits_periods_r " +
                                                                                                              "where pid ='" + pid + "') order by uorder ";

            string uId = DataSource.ExecuteQuery(strSql).Rows[0]["Uid"] + "";

            string Pid = pid;

            string Cid = "";

            // Every request, including later ones that only process already saved packages, must
            // carry a file and an Index; otherwise processing stops here.
            if (request.Files.Count == 0 || string.IsNullOrEmpty(strIndex))
            {
                strError = "请选择文件";
                form.Ctx.Put("result", strError);
                return mapping.FindForward("success");
            }


            int pIndex = int.Parse(strIndex);

            //总个数
            int total = int.Parse(strTotal);
            // index is returned as pIndex + 1 so the page can request the next package.
            form.Ctx.Put("index", pIndex + 1);

            // Both arrays have Total slots. On the first request the loop fills one slot per
            // uploaded file, so Files.Count must not exceed Total.
            string[] unzipArr = new string[total];//用来放置解压后的路径
            string[] tempArr = new string[total];


            if (pIndex == 0)//第一次上传
            {
                for (int i = 0; i < request.Files.Count; i++)
                {
                    HttpPostedFile upFile = request.Files[i];

                    string strZipFile = Path.GetFileName(upFile.FileName);
                    if (strZipFile == "")
                    {
                        strError = "请选择文件";
                        form.Ctx.Put("result", strError);
                        return mapping.FindForward("success");
                    }

                    int FileExNameLoc = strZipFile.LastIndexOf('.');
                    // The extension is the text after the last dot. A name without a dot is
                    // compared as a whole and fails the zip test.
                    string FileExName = strZipFile.Substring(FileExNameLoc + 1, strZipFile.Length - FileExNameLoc - 1);

                    if (FileExName.ToLower() != "zip")
                    {
                        strError = "请选择后缀名为zip的文件";
                        form.Ctx.Put("result", strError);
                        return mapping.FindForward("success");
                    }

                    // Each package unzips into a folder named after the zip without ".zip", next
                    // to the saved zip under AcceptData.
                    string tableName = strZipFile.Replace(".zip", "");

                    string strDestDirectory = Constant.AppPath + "modules\\stat\\doc\\AcceptData\\" + tableName;

                    if (!Directory.Exists(strDestDirectory))
                    {
                        SolraDex.BAP.Util.FileUtil.CreateDirectory(strDestDirectory);
                    }

                    unzipArr[i] = strDestDirectory;

                    string strSaveAsFile = Path.Combine(Constant.AppPath, "modules\\stat\\doc\\AcceptData");
                    strSaveAsFile = Path.Combine(strSaveAsFile, strZipFile);

                    upFile.SaveAs(strSaveAsFile);

                    tempArr[i] = strSaveAsFile;

                    // Backslashes are doubled so the paths keep them when written into the page.
                    // The lists are rebuilt after each file, so the last pass sends the complete
                    // lists.
                    form.Ctx.Put("unzipArr", string.Join(",", unzipArr).Replace(@"\", @"\\"));
                    form.Ctx.Put("tempArr", string.Join(",", tempArr).Replace(@"\", @"\\"));

                }
            }
            else
            {
                // Later requests take the lists posted back by the page and decode them before
                // splitting.
                strUnzipArr = HttpContext.Current.Server.UrlDecode(strUnzipArr);
                strTempArr = HttpContext.Current.Server.UrlDecode(strTempArr);

                form.Ctx.Put("unzipArr", strUnzipArr.Replace(@"\", @"\\"));
                form.Ctx.Put("tempArr", strTempArr.Replace(@"\", @"\\"));

                unzipArr = strUnzipArr.Split(',');
                tempArr = strTempArr.Split(',');
            }

            // Rejects an Index that falls outside the lists, which on later requests come from the
            // posted text.
            if (pIndex < 0 || pIndex >= unzipArr.Length || pIndex >= tempArr.Length)
            {
                strError = "请选择文件";
                form.Ctx.Put("result", strError);
                return mapping.FindForward("success");
            }

            //根据当前索引取路径
            string PostfilesDestDirectory = unzipArr[pIndex].ToString();

            //根据当前索引取文件
            string saveAsFile = tempArr[pIndex].ToString();

            string unzipBaseDirectory = Constant.AppPath + "modules\\stat\\doc\\AcceptData";
            string saveAsBaseDirectory = Path.Combine(Constant.AppPath, "modules\\stat\\doc\\AcceptData");
            // On later requests both paths come from the posted lists. They are used only when
            // they resolve to locations under the AcceptData folder.
            if (!IsInsideFolder(PostfilesDestDirectory, unzipBaseDirectory) || !IsInsideFolder(saveAsFile, saveAsBaseDirectory))
            {
                strError = "文件路径错误";
                form.Ctx.Put("result", strError);
                return mapping.FindForward("success");
            }


            try
            {
                LeadOutTemplateInfoAction leadOutTemplateInfoAction = new LeadOutTemplateInfoAction();
                SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);

                leadOutTemplateInfoAction.UnZipFile(saveAsFile, PostfilesDestDirectory);
                string xmlPath = "";
                string[] files = System.IO.Directory.GetFiles(PostfilesDestDirectory);//得到文件名列表文件名(.xml)

                ArrayList Filereader = new ArrayList();
                for (int i = 0; i < files.Length; i++)
                {
                    // File names are split on both separators and compared in lower case with
                    // ".xml" removed.
                    string[] Filename = files[i].Split('\\', '/');
                    int len = Filename.Length - 1;
                    string Filename1 = Filename[len].ToLower().Replace(".xml", "");
                    if (Filename1 == "stat_rptunits")
                    {
                        xmlPath = files[i];
                    }
                    else if (Filename1 == "stat_rptunitrptrelate")
                    {

                        DataSet dst = new DataSet();
                        dst.ReadXml(files[i], XmlReadMode.ReadSchema);
                        DataTable dr = dst.Tables[0];

                        // The catalog id comes from the first row of stat_rptunitrptrelate.
                        // Without that file Cid stays empty and fails the check below.
                        Cid = dr.Rows[0]["Cid"] + "";
                        Filereader.Add(files[i]);
                    }
                    else
                    {
                        Filereader.Add(files[i]);

                    }
                }
                // The units file is placed first so it is imported before all other files.
                Filereader.Insert(0, xmlPath);//unit表须放在第一个


                // A package for another catalog is rejected before any database work; the
                // connection has not been opened yet.
                if (Cid != strCid)
                {
                    strError = "接收数据的年度错误，接收失败！";
                    form.Ctx.Put("result", strError);
                    return mapping.FindForward("success");

                }

                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                // Every UpdateDB2 call shares this connection, command and transaction, so one
                // failing file undoes every file of the package.
                SqlTransaction trans = conn.BeginTransaction();
                cmd.Connection = conn;
                cmd.Transaction = trans;
                try
                {

                    for (int i = 0; i < Filereader.Count; i++)
                    {

                        string[] Filename = Filereader[i].ToString().Split('\\', '/');
                        int len = Filename.Length - 1;
                        string Filename1 = Filename[len].ToLower().Replace(".xml", "");
                        // stat_rptunitsubmit and stat_rptunits_periods_r are unpacked but never
                        // imported.
                        if (Filename1 != "stat_rptunitsubmit" && Filename1 != "stat_rptunits_periods_r")
                        {
                            leadOutTemplateInfoAction.UpdateDB2(conn, cmd, Filename1, Filereader[i] + "", uId, strgkdmcod, Pid, NodeId);
                        }
                  

                    }
                    trans.Commit();
                }
                catch (System.Exception e)
                {
                    try
                    {
                        // On failure the transaction is rolled back and its message returned. The
                        // finally block still closes the connection before the method returns.
                        trans.Rollback();
                        form.Ctx.Put("result", e.Message);

                        return mapping.FindForward("success");
                    }
                    catch (System.Exception ex)
                    {

                        form.Ctx.Put("result", ex.Message);

                        return mapping.FindForward("success");
                    }
                }
                finally
                {
                    conn.Close();
                }

                if (SystemId == "2015")
                {
                    string sqlCod = "select UnitType from stat_rptunits where Uid = '" + uId + "'";
                    string resCod = DataSource.ExecuteQuery(strSql).Rows[0]["UnitType"] + "";
                    if (resCod == "1")
                    {
                        string sqlUpdate = "update stat_rptunits set UnitType = 2 where Uid = '" + uId + "'";
                        DataSource.ExecuteNonQuery(sqlUpdate);
                    }
                  
                }
             

               
            }
            catch (System.Exception ex)
            {
                // Failures outside the transaction, such as unzipping or reading XML, end here and
                // report their message.
                form.Ctx.Put("result", ex.Message);
                return mapping.FindForward("success");

            }

            form.Ctx.Put("result", "数据接收成功");
            return mapping.FindForward("success");

        }

        /// <summary>
        /// Compares fully resolved paths, so ".." segments are resolved first. The comparison
        /// ignores case, and any path error counts as outside.
        /// </summary>
        private static bool IsInsideFolder(string path, string baseFolder)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            try
            {
                // The separator added to the base stops a sibling such as AcceptData2 from
                // counting as inside AcceptData. Example: base C:\app\AcceptData becomes
                // C:\app\AcceptData\, and C:\app\AcceptData\..\x resolves to C:\app\x, which does
                // not start with it.
                string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    #endregion
}
}
