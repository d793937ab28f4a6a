/*
 * Takes a posted upload, saves the first file to the path DataBack.MakeFileFullPath builds for it,
 * and loads it into the database with DataBack.XML2DB for the node and system given by SysUtil.
 * The outcome reaches the view through context keys: result "1" on success, "3" when no file was
 * sent or the error is flagged as type 3, and "2" with a filtered MyErr message for other errors.
 * The backup file name is added whether the load succeeded or not, and then the success forward is
 * returned.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using NVelocity.Context;
using NVelocity.Runtime;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Zip;
using SolraDex.Stat.Web.Util;



namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// DataBackByYear 的摘要说明
    /// </summary>
    public class DataBackByYear : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            IContext ctx = form.Ctx;
            if (request.Files.Count < 1)
            {
                ctx.Put("result", "3");
                ctx.Put("MyErr", "没有上传文件到服务器,请检查!");
            }
            else
            {

                HttpPostedFile file;
                file = request.Files[0];

                #region
                SysUtil sys = new SysUtil();
                DataBack back = new DataBack();
                string paraFullPathFileName = back.MakeFileFullPath(file);

                // A file already at that path is deleted first, so the upload replaces it.
                if (System.IO.File.Exists(paraFullPathFileName))
                {
                    System.IO.File.Delete(paraFullPathFileName);
                    file.SaveAs(paraFullPathFileName);
                }
                else
                {
                    file.SaveAs(paraFullPathFileName);
                }
                // Only the exact text "true" sets the flag; "True", "1" or a missing value leave
                // it false.
                bool egnore = false;
                string egnoreStr = request["egnore"] ?? "";
                if (egnoreStr != "")
                {
                    if (egnoreStr == "true")
                    {
                        egnore = true;
                    }
                }

                string nodeID = sys.NodeID;
                string systemID = sys.SystemID;
                try
                {
                    MyDataSource myDs = new MyDataSource();
                    myDs.sqlConnection = DataSource.GetConnStr();
                    string pid = SysUtil.GetCurPid(nodeID, systemID);
                    string cid = SysUtil.GetCidByPid(pid);

                    back.XML2DB(nodeID, systemID, cid, pid, paraFullPathFileName, egnore, false, myDs,file.ContentLength);
                    ctx.Put("result", "1");
                }
                catch (Exception ex)
                {
                    // Errors carry details in ex.Data. A non-empty MyErr replaces the exception
                    // message, and MyErrType "3" gives result 3 with no message set.
                    string msg = Convert.ToString(ex.Data["MyErr"]);
                    if (msg == "")
                    {
                        msg = ex.Message;
                    }
                    string msgType= Convert.ToString(ex.Data["MyErrType"]);
                    if (msgType == "3")
                    {
                        ctx.Put("result", "3");
                    }
                    else
                    {
                        ctx.Put("result", "2");
                        #region 去掉非法字符
                        // Keeps only CJK ideographs U+4E00 to U+9FA5 and ASCII letters, so "Error
                        // 42: bad" becomes "Errorbad".
                        string pattern = "[^\u4e00-\u9fa5A-Za-z]";
                        msg = Regex.Replace(msg, pattern, "");
                        #endregion
                        ctx.Put("MyErr", msg);
                    }
                }
                finally
                {
                    // The file name is the part after the last backslash, so a path ending in
                    // \bak\x.zip gives x.zip.
                    string[] fa = back.DataBakFilePath.Split('\\');
                    if (fa.Length != 0)
                    {
                        ctx.Put("DataBakFlag", "success");
                        ctx.Put("DataBakZipName", fa[fa.Length - 1]);
                    }
                }
                #endregion
            }
            return mapping.FindForward("success");
        }
    }
}
