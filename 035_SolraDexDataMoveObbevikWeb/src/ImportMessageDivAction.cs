/*
 * Drives message import from a page that posts back repeatedly. A non-empty foldername imports
 * that unpacked package from ImportBag. Otherwise the action processes pending receipt rows
 * (Message_Index_R state 1), one per request, and carries progress in the state, msgid and
 * retrycount values it puts back into the form context. When state is empty nothing runs and only
 * the context values are refreshed. Import failures are logged and reported as a message, never
 * thrown.
 */
using System;
using System.Collections;
using SolraDex.ezWeb.Action;
using static SolraDex.ezWeb.Constant;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMoveObbevik.Data;
using System.Web;
using System.Data;
using System.IO;

namespace SolraDex.DataMoveObbevik.Web
{
    class ImportMessageDivAction: Action
    {
        /// <summary>
        /// File names expected inside an unpacked package folder.
        /// </summary>
        string MessageFile = "Message.xml";
        string MessageReceiveIndexFile = "MessageReceiveIndex.xml";
        string MessageSendIndexFile = "MessageSendIndex.xml";
        /// <summary>
        /// Shared by every request this instance handles, for logging import errors.
        /// </summary>
        WriteLog log = new WriteLog();
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string msg = "";
            int retryCount = 0;
            string systemtype = WebCommon.GetContextValue(form, request, "systemtype");

            if (systemtype.Trim().Length == 0)
                systemtype = "WW";
            string state = WebCommon.GetContextValue(form, request, "state");
            string msgid = WebCommon.GetContextValue(form, request, "msgid");
            string sRetryCount = WebCommon.GetContextValue(form, request, "retrycount");
            if (sRetryCount.IndexOf("$") != -1)
                sRetryCount = "0";
            string foldername = WebCommon.GetContextValue(form, request, "foldername");
            // An empty state means the page's first load, so no import or processing runs.
            if (state.Trim().Length > 0)
            {
                if (foldername != "")
                {
                    if (ImportMessage(foldername, systemtype))
                    {
                        form.Ctx.Put("importflag", "true");

                        msg = "数据导入成功";
                        form.Ctx.Put("formMessage", msg);
                    }
                    else
                    {
                        form.Ctx.Put("importflag", "false");

                        msg = "该包无法导入,数据导入失败";
                        form.Ctx.Put("formMessage", msg);
                    }
                }
                else
                {
                    string rmsgid = "";
                    if (sRetryCount.Trim().Length != 0)
                    {
                        // retrycount comes back from the page and must parse as a 16-bit integer.
                        // Nothing here catches a format error.
                        retryCount = System.Convert.ToInt16(sRetryCount);
                    }
                    // Counts the pending receipt rows for the session's system ID. The figure is
                    // used only to build messages and to decide when to finish.
                    DataTable dt = DataSource.ExecuteQuery("select count(*) as cn from Message_Index_R  inner join MessageReceiveIndex on MessageReceiveIndex.[index]=Message_Index_R.[index] and Message_Index_R.state =1 and systemid ='" + System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString() + "'");

                    if (state.Trim().ToLower() == "finish" || state.Trim().Length == 0)
                    {
                        // finishflag is set while rows are still pending.
                        if (int.Parse(dt.Rows[0]["cn"].ToString()) > 0)
                        {
                            msg = "现在暂时没有可处理消息";
                            form.Ctx.Put("finishflag", "true");
                        }
                        else
                        {
                            msg = "没有需要更新的消息!";

                        }
                    }
                    else if (state.Trim().ToLower() == "continue")
                    {
                        // ReceiveMessage() returns "true" on success, and that value is echoed
                        // back as msgid. So "TRUE" in any letter case means there is no failed
                        // message to retry.
                        if (msgid.Trim().Length > 0 && msgid.ToUpper() != "TRUE")
                        {
                            // A retryCount above 3 means this msgid has failed on earlier posts,
                            // so it is marked Abandon and the counter restarts. Quotes in the id
                            // are doubled so it stays a single SQL literal.
                            if (retryCount > 3)
                            {
                                string sql = " update Message_index_r set state = " + Message_index_State.Abandon.GetHashCode() + " where msgid='" + msgid.Replace("'", "''") + "'";
                                DataSource.ExecuteNonQuery(sql);
                                msg = "上条数据未处理，重试第" + System.Convert.ToString(retryCount + 1) +"次,还有"+ (int.Parse(dt.Rows[0]["cn"].ToString())-1).ToString() + "条未处理";
                                msg = "上条数据未处理，开始执行下条数据,还有" + (int.Parse(dt.Rows[0]["cn"].ToString()) - 1).ToString() + "条未处理";
                                retryCount = 0;
                            }
                            else
                            {
                                // Retries the named message. On success the counter restarts; on
                                // failure it is left for the next post to increase.
                                if (MessageReceiveIndex.ReceiveMessage(new Guid(msgid)))
                                {
                                    msg = "已经成功更新上条数据,现在还有" + dt.Rows[0]["cn"].ToString() + "条消息未处理";
                                    retryCount = 0;
                                }
                                else
                                {
                                    int count = int.Parse(dt.Rows[0]["cn"].ToString()) - 1;
                                    msg = "上条数据未处理，开始执行下条数据,还有" + count.ToString() + "条未处理";
                                }
                            }
                            state = "continue";
                        }
                        else
                        {
                            // With nothing pending, all receive indexes of this system move to
                            // state 5 with the current time as send time, and processing ends in
                            // state finish.
                            if (int.Parse(dt.Rows[0]["cn"].ToString()) == 0)
                            {
                                
                                string sql = "if not exists ( select message_index_r.state from  messagereceiveindex inner join message_index_r "
                                            +" on  message_index_r.[index]=messagereceiveindex.[index]  and message_index_r.state =1 and systemid ='"
                                            +System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString()+"'"
                                            +") update  messagereceiveindex set messagereceiveindex.state =5 ,messagereceiveindex.sendtime = '"
                                            + DateTime.Now.ToString() + "' where systemid ='" + System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString() + "'";
                                DataSource.ExecuteNonQuery(sql);
                                msg = "没有需要更新的消息";
                                state = "finish";
                            }
                            else
                            {
                                // Processes the next pending message. Its result goes back as
                                // msgid, so a failure can be retried by id on the next post.
                                rmsgid = MessageReceiveIndex.ReceiveMessage();
                                form.Ctx.Put("msgid", rmsgid);
                                if (rmsgid == "true")
                                {
                                    msg = "已经成功更新上条数据,现在还有" + dt.Rows[0]["cn"].ToString() + "条消息未处理";
                                    retryCount = 0;
                                }
                                else
                                {
                                    form.Ctx.Put("msgid", rmsgid);
                                    form.Ctx.Put("retrycount", System.Convert.ToString(retryCount + 1));
                                }
                                state = "continue";
                            }

                        }

                    }
                    // Overwrites any retrycount put above, so the page always gets retryCount + 1.
                    // Trace: a post of 3 whose retry fails sends back 4. The next post exceeds 3,
                    // so the message is abandoned, the counter resets to 0 and 1 is sent back.
                    form.Ctx.Put("retrycount", System.Convert.ToString(retryCount + 1));
                }
                
            
            }

            form.Ctx.Put("systemtype", systemtype);
            form.Ctx.Put("formMessage", msg);
            form.Ctx.Put("state", state);

            return mapping.FindForward("success");

        }
        /// <summary>
        /// Imports an unpacked package folder under ImportBag and returns true on success. The
        /// first row of the send index file holds a comma-separated list of bag files. Each bag is
        /// read with its schema and passed, together with both index sets, to
        /// MessageReceiveIndex.ImportBag in list order. Without a bag list the single Message.xml
        /// is imported. Any failure, including a missing file or table, is logged and gives false.
        /// </summary>
        private bool ImportMessage(string foldername, string systemtype)
        {
            string ImportFilePath = "";
            // Both system types use the same ImportBag folder.
            if (systemtype.ToLower() == "ww")
            {
                ImportFilePath = AppPath + "modules\\DataMoveObbevik\\ImportBag\\" + foldername + "";
            }
            else
            {
                ImportFilePath = AppPath + "modules\\DataMoveObbevik\\ImportBag\\" + foldername + "";
            }
            try
            {
                if (!IsUnderFolder(ImportFilePath, AppPath + "modules\\DataMoveObbevik\\ImportBag\\"))
                {
                    log.WriteLoge("消息导入出现错误:没有找到文件");
                    return false;
                }
                DataSet messageDataSet = new DataSet();
                DataSet MessageReceiveIndexSet = new DataSet();
                DataSet MessageSendIndexSet = new DataSet();

                MessageReceiveIndex messageRI = null;
                try
                {
                    // ReadSchema makes each file supply its own table schema. A missing file
                    // throws into the catch below.
                    MessageSendIndexSet.ReadXml(ImportFilePath + "\\" + MessageSendIndexFile, XmlReadMode.ReadSchema);
                    MessageReceiveIndexSet.ReadXml(ImportFilePath + "\\" + MessageReceiveIndexFile, XmlReadMode.ReadSchema);
                    DataTable BagDT = null;

                    string BagName = "";
                    // The table is looked up under the name "MessageSendIndex.xml". If it is
                    // absent, BagDT is null and the Rows access throws, which ends as false.
                    BagDT = MessageSendIndexSet.Tables["MessageSendIndex.xml"];
                    if (BagDT.Rows.Count > 0)
                    {
                        BagName = BagDT.Rows[0]["messagebagname"].ToString();
                    }
                    if (BagName != "")
                    {
                        // Example: "a.xml,b.xml" imports a.xml and then b.xml. A bag that fails
                        // stops the loop, and the bags before it stay imported.
                        string[] bags = BagName.Split(',');
                        ArrayList shifttype = new ArrayList();
                        for (int i = 0; i < bags.Length; i++)
                        {
                            messageDataSet = new DataSet();
                            string bagFile = ImportFilePath + "\\" + bags[i].ToString();
                            // Each listed name must resolve inside the package folder, so an entry
                            // like "..\x.xml" is refused.
                            if (!IsUnderFolder(bagFile, ImportFilePath))
                                throw new Exception("没有找到文件");
                            messageDataSet.ReadXml(bagFile, XmlReadMode.ReadSchema);
                            messageRI = new MessageReceiveIndex(messageDataSet, MessageSendIndexSet, MessageReceiveIndexSet, (AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), systemtype));
                            messageRI.ImportBag();
                        }
                    }
                    else
                    {
                        messageDataSet.ReadXml(ImportFilePath + "\\" + MessageFile, XmlReadMode.ReadSchema);
                        messageRI = new MessageReceiveIndex(messageDataSet, MessageSendIndexSet, MessageReceiveIndexSet, (AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), systemtype));
                        messageRI.ImportBag();

                    }
                }
                catch (Exception e)
                {
                    // Logs the real cause, then throws a generic error that the outer catch logs
                    // again and turns into false.
                    log.WriteLoge("消息导入出现错误:" + e.Message.ToString());
                    throw new Exception("没有找到文件");
                }
                return true;
            }
            catch (Exception e)
            {
                log.WriteLoge("消息导入出现错误:" + e.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// Compares full paths, each ending in one separator, with a case-insensitive prefix match,
        /// so a sibling folder that shares the prefix is not accepted.
        /// </summary>
        private static bool IsUnderFolder(string path, string baseFolder)
        {
            string full = Path.GetFullPath(path).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string root = Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
