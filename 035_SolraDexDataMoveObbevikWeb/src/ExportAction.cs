/*
 * Builds or resends an export message package for the session's system and passes its location to
 * the view. The request's operate value picks the path: 1 builds a new package, 2 resends or
 * rebuilds the oldest unfinished one, 3 replays pending receipt rows with a bounded number of
 * retries, and 4 closes finished receipts and sends a receipt package. Every path writes under
 * ExportBag\{system}\. Any exception is logged and shown instead of being rethrown, so the view
 * always gets PagePath and error.
 */
using System;
using SolraDex.ezWeb.Action;
using static SolraDex.ezWeb.Constant;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMoveObbevik.Data;
using System.Web;
using System.Data;
using System.IO;

namespace SolraDex.DataMoveObbevik.Web
{
    class ExportAction: Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // An empty system value falls back to a name chosen from the session's system ID. A
            // value that WebCommon blanked for containing "$" also counts as empty.
            string system = WebCommon.GetContextValue(form, request, "system").ToUpper();
            // A missing session value converts to 0, which selects "party" below.
            int systemid = System.Convert.ToInt32(System.Web.HttpContext.Current.Session["SYSTEM_ID"]);
            if (system == "")
                system = systemid == 1011 ? "gb" : "party";
            string SystemType = WebCommon.GetContextValue(form, request, "SystemType").ToUpper();
            string operate = WebCommon.GetContextValue(form, request, "operate");
            string error = "";
            string exportPath = "";
            WriteLog log = new WriteLog();
            // The bag size is used only when operate 2 has to rebuild a package.
            string bagsize = WebCommon.GetContextValue(form, request, "bagsize").ToString();
            if ((bagsize + "") == "")
                bagsize = "5000";
            exportPath = AppPath + "\\modules\\DataMoveObbevik\\ExportBag\\";
            // For system "PARTY" this gives AppPath\modules\DataMoveObbevik\ExportBag\PARTY\.
            exportPath = exportPath + system + "\\";



            string path = "";
            // SystemType must name an AppVariable.SystemType member. Otherwise Enum.Parse throws
            // and the catch below reports it.
            if (SystemType.Trim().Length == 0)
                SystemType = "WW";
            try
            {
                // Rejects a system value such as "..\x" that would resolve outside ExportBag.
                if (!IsUnderFolder(exportPath, AppPath + "\\modules\\DataMoveObbevik\\ExportBag\\"))
                    throw new Exception("导出路径无效");
                if (operate == "1")
                {
                    MessageSendIndex mi = new MessageSendIndex((AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), SystemType),systemid);
                    path = mi.SendMessage(exportPath);

                }
                else if (operate=="2")
                {
                    // An enum's GetHashCode gives its underlying integer. So this selects the rows
                    // of this system ID whose state is not AlreadyComplate, and only the first row
                    // is used.
                    DataTable dt = DataSource.ExecuteQuery("select * from  MessageSendIndex where State <>"
                                                             +IndexState.AlreadyComplate.GetHashCode()+" and systemid ="
                                                             + systemid + "");
                    if (dt.Rows.Count > 0)
                    {
                            string messagepath = "";
                            BagMessage bm = new BagMessage();
                            // A bag already built on disk for that index is reused. Otherwise the
                            // index is rebuilt with bagsize and then sent.
                            if (bm.ExistsMsgBag(exportPath, dt.Rows[0]["index"].ToString(), ref messagepath))
                            {
                                path = messagepath;    
                            }
                            else
                            {
                                MessageSendIndex mi = new MessageSendIndex(new Guid(dt.Rows[0]["index"].ToString()), (AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), SystemType));
                                if (mi.ReBuildMessage(bagsize))
                                {
                                    path = mi.SendMessage(exportPath);
                                }
                                else
                                {
                                    throw new Exception("重新生成压缩包时出错");
                                }
                            }
                    }
                    else
                    {
                        // When nothing is pending, the newest row of system ID 2000 is resent, but
                        // only if that row is AlreadyComplate. The session's system ID is not used
                        // in this query.
                        dt = DataSource.ExecuteQuery("select  * from  MessageSendIndex where id=(select max(id) from MessageSendIndex where systemid =2000) and  MessageSendIndex.state ="+ IndexState.AlreadyComplate.GetHashCode()+"");
                        if (dt.Rows.Count > 0)
                        {
                            MessageSendIndex mi = new MessageSendIndex(new Guid(dt.Rows[0]["index"].ToString()), (AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), SystemType));

                            path = mi.SendMessage(exportPath);
                        }
                        else
                        {
                            // When there is no row at all, a new index GUID is sent.
                            Guid index = Guid.NewGuid();

                            MessageSendIndex mi = new MessageSendIndex(index, (AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType),SystemType));
                            path = mi.SendMessage(exportPath);
                            
                        }
                    }

                }
                else if (operate == "3")
                {
                    // Receives once without an id, then retries each pending (state 1) receipt row
                    // of this system by its msgid.
                    string msgid = MessageReceiveIndex.ReceiveMessage();
                    DataTable dt = DataSource.ExecuteQuery("select * from Message_Index_R  inner join MessageReceiveIndex on MessageReceiveIndex.[index]=Message_Index_R.[index] and Message_Index_R.state =1 and systemid =" + systemid + "");
                    int i = 0;
                    int j = 0;
                    // i counts failed attempts and j is the current row. A failure decrements j,
                    // so the j++ below stays on the same row. After four failures (i reaches 4)
                    // the next pass marks that row state 2 and moves on. i is reset only at that
                    // point.
                    while (j < dt.Rows.Count)
                    {
                        if (i > 3)
                        {
                            string sql = " update Message_index_r set state = 2 where msgid='" + dt.Rows[j]["msgid"].ToString() + "'";
                            DataSource.ExecuteNonQuery(sql);
                            i = 0;
                        }
                        else
                        {
                            if (!MessageReceiveIndex.ReceiveMessage(new Guid(dt.Rows[j]["msgid"].ToString())))
                            {
                                j--;
                                i++;
                            }
                        }
                        j++;
                    }
                }
                else if (operate == "4")
                {
                    // Sets the receive index state to 5 for this system only when no state-1
                    // receipt rows exist for system ID 2000. A new package is then sent.
                    string sql = " if not exists ( select message_index_r.state from  messagereceiveindex inner join message_index_r "
                                            + " on  message_index_r.[index]=messagereceiveindex.[index]  and message_index_r.state =1 and systemid =2000"
                                            + ") update  messagereceiveindex set messagereceiveindex.state =5 where systemid ="+ systemid +""; 
                    DataSource.ExecuteNonQuery(sql);
                    MessageSendIndex mi = new MessageSendIndex((AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), SystemType),systemid);

                    path = mi.SendMessage(exportPath);
                }
            }
            catch (Exception ex)
            {
                // The operate code is turned into a readable label for the log. An unrecognized
                // code is logged as given.
                error = ex.Message.ToString();
                log.WriteLoge("消息导出出错:");
                switch (operate)
                {
                    case "1":
                        operate = "生成新消息包";
                        break;
                    case "2":
                        operate = "生成老消息包";
                        break;
                    case "3":
                        operate = "执行未处理的回执信息";
                        break;
                    case "4":
                        operate = "生成回执包";
                        break;

                }
                log.WriteLoge("  出错处为:operation ="+operate);
                log.WriteLoge("  错误信息:" + error);
            }
            // After a failure path is still empty, so the view receives just the system folder,
            // e.g. "PARTY\".
            path=system+"\\"+path;

            form.Ctx.Put("PagePath", path);
            form.Ctx.Put("error", error);

            return mapping.FindForward("success");


        }
        /// <summary>
        /// Normalizes both paths with GetFullPath, trims trailing slashes and appends one
        /// separator, so ExportBag2 does not count as inside ExportBag. The comparison ignores
        /// case. Example: with base C:\App\ExportBag, the path C:\App\ExportBag\..\x resolves to
        /// C:\App\x\, which does not start with C:\App\ExportBag\, so the result is false.
        /// </summary>
        private static bool IsUnderFolder(string path, string baseFolder)
        {
            string full = Path.GetFullPath(path).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string root = Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }


    }
}
