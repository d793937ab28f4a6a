/*
 * Runs the import of received messages one step per request, keeping progress in the page through
 * state, msgid and retrycount. When state and foldername are both given, it imports that unpacked
 * package folder at once through ImportMessage. Otherwise state decides what happens: finish
 * reports whether unprocessed Message_Index_R rows remain, and continue retries the message named
 * by msgid or fetches the next one, closing the receive index when none are left. Each pass puts
 * systemtype, formMessage and state back into the context and forwards to success, so the page can
 * request the next step.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.IO;

using SolraDex.GBXXGL.Data.DataMoveObbevik;


using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.DataMoveObbevik
{
    class ImportMessageDivAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// These are the file names read inside an unpacked package folder. Message.xml is read
        /// only when the send index names no bag files.
        /// </summary>
        private string MessageFile = "Message.xml";
        private string MessageReceiveIndexFile = "MessageReceiveIndex.xml";
        private string MessageSendIndexFile = "MessageSendIndex.xml";

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string formmessage = "";

            int retrycount = 0;

            string SystemType = WebCommon.GetContextValue(form, request, "systemtype");
            

            if (SystemType.Trim().Length == 0)
            {
                SystemType = "WW";
            }

            string state = WebCommon.GetContextValue(form, request, "state");
            string msgid = WebCommon.GetContextValue(form, request, "msgid");


            // retrycount is carried by the page between steps, and a value containing $ counts as
            // 0.
            string Tretrycount = WebCommon.GetContextValue(form, request, "retrycount");
            if (Tretrycount.IndexOf("$") != -1)
            {
                Tretrycount = "0";
            }
                
            string Foldername = WebCommon.GetContextValue(form, request, "foldername");

            // With no state nothing is processed, and only the context values are written back.
            if (state.Trim().Length > 0)
            {
                if (Foldername!="")
                {
                    if (this.ImportMessage(Foldername,SystemType))
                    {
                        form.Ctx.Put("importflag","true");
                        formmessage = "数据导入成功";
                        form.Ctx.Put("formMessage", formmessage);

                    }
                    else
                    {
                        form.Ctx.Put("importflag", "false");
                        formmessage = "该包无法导入,数据导入失败";
                        form.Ctx.Put("formMessage", formmessage);
                    }
                    
                }
                else
                {
                    //开始导入数据
                    string msg = "";
                    if (Tretrycount.Trim().Length != 0)
                    {
                        // Convert.ToInt16 throws on non-numeric text, and nothing in this method
                        // catches that.
                        retrycount = Convert.ToInt16(Tretrycount);
                    }

                    //获取未处理数据
                    System.Data.DataTable dsNewIndex = DataSource.ExecuteQuery(@"select * from Message_Index_R  inner join MessageReceiveIndex on MessageReceiveIndex.[index]=Message_Index_R.[index] and Message_Index_R.state =1 and MessageReceiveIndex.systemid =1011");
                    if (state.Trim().ToLower() == "finish" || state.Trim().Length == 0)
                    {

                        if (dsNewIndex.Rows.Count > 0)
                        {
                            formmessage = "现在暂时没有可处理消息";
                            form.Ctx.Put("finishflag", "true");
                        }
                        else
                        {
                            formmessage = "没有需要更新的消息!";
                        }
                    }
                    else
                    {
                        if (state.Trim().ToLower() == "continue")
                        {
                            // "TRUE" in any case is not treated as an id, because ReceiveMessage()
                            // returns "true" when everything was received. Any other non-empty
                            // msgid is the message that failed in the previous step.
                            if (msgid.Trim().Length > 0 && msgid.ToUpper() != "TRUE")
                            {
                                // Once the page sends a count above 3, the message is given up:
                                // its row is set to state 3 and the counter resets.
                                if (retrycount > 3)
                                {
                                    string sqlStr = " update Message_index_r set state = 3 where msgid='" + msgid.Replace("'", "''") + "'";
                                    DataSource.ExecuteNonQuery(sqlStr);
                                    formmessage = "上条数据未处理，重试第" + Convert.ToString(retrycount + 1) + "次,还有" + (dsNewIndex.Rows.Count - 1).ToString() + "条未处理";
                                    formmessage = "上条数据未处理，开始执行下条数据,还有" + (dsNewIndex.Rows.Count - 1).ToString() + "条未处理";

                                    retrycount = 0;
                                }
                                else
                                {
                                    // Otherwise the named message is retried by GUID. A success
                                    // resets the counter, and a failure keeps it, so the increment
                                    // at the end counts this attempt. With counts 1, 2 and 3 the
                                    // message is retried three times, and at 4 it is marked.
                                    if (MessageReceiveIndex.ReceiveMessage(new Guid(msgid)))
                                    {
                                        formmessage = "已经成功更新上条数据,现在还有" + dsNewIndex.Rows.Count.ToString() + "条消息未处理";
                                        retrycount = 0;
                                    }
                                    else
                                    {
                                        formmessage = "上条数据未处理，开始执行下条数据,还有" + (dsNewIndex.Rows.Count - 1).ToString() + "条未处理";
                                    }
                                }
                               
                                state = "continue";

                            }
                            else
                            {
                                // With no msgid and no pending rows, the receive index for
                                // systemid 1011 is set to state 5 with the current time as
                                // sendtime, behind the same not-exists guard. state then switches
                                // to finish, which ends the cycle.
                                if (dsNewIndex.Rows.Count == 0)
                                {
                                    string sqlStr = "if not exists ( select message_index_r.state from  messagereceiveindex inner join message_index_r "+
                                                    " on  message_index_r.[index]=messagereceiveindex.[index] "+
                                                    " and message_index_r.state =1 and messagereceiveindex.systemid = 1011) "+
                                                    " update  messagereceiveindex  set messagereceiveindex.state =5 ,"+
                                                    " messagereceiveindex.sendtime = '"+System.DateTime.Now.ToString()+ "'  where systemid =1011";

                                    DataSource.ExecuteNonQuery(sqlStr);
                                    formmessage = "没有需要更新的消息";
                                    state = "finish";
                                }
                                else
                                {
                                    // This processes the next message. Any result other than
                                    // "true" is sent back to the page as msgid, so the next
                                    // request takes the retry branch.
                                    msg = MessageReceiveIndex.ReceiveMessage();

                                    form.Ctx.Put("msgid", msg);

                                    if (msg == "true")//当前所有的包裹接收成功
                                    {
                                        formmessage = "已经成功更新上条数据,现在还有" + dsNewIndex.Rows.Count.ToString() + "条消息未处理";
                                        retrycount = 0;
                                    }
                                    else
                                    {
                                        form.Ctx.Put("msgid", msg);
                                        form.Ctx.Put("retrycount", Convert.ToString(retrycount + 1));
                                    }
                                    state = "continue";
                                }
                            }
                        }
                    }
                    // This runs after every finish or continue path and overwrites the value put
                    // in the failure branch above. The page always receives one more than the
                    // local counter, so 0 after a success becomes 1.
                    form.Ctx.Put("retrycount", Convert.ToString(retrycount + 1));
                }
            }

            form.Ctx.Put("systemtype", SystemType);
            
            form.Ctx.Put("formMessage", formmessage);
            form.Ctx.Put("state", state);


            return mapping.FindForward("success");

        }


        /// <summary>
        /// Imports one unpacked package from the WW or BN ImportBag folder and returns false on any
        /// failure. MessageSendIndex.xml is loaded as ReceiveDm and MessageReceiveIndex.xml as
        /// SendDm, and both are passed in that order to MessageReceiveIndex together with the
        /// package data.
        /// </summary>
        private bool ImportMessage(string foldername,string systemtype)
        {
            string path = "";
            string baseFolder = "";

            if (systemtype.ToLower() == "ww")
            {
                baseFolder = Constant.AppPath + "modules\\gbxxgl\\DataMoveObbevik\\WW\\ImportBag\\";
            }
            else
            {
                baseFolder = Constant.AppPath + "modules\\gbxxgl\\DataMoveObbevik\\BN\\ImportBag\\";
            }
            path = baseFolder + foldername;
            
            try
            {
                // foldername comes from the request, so the combined path must resolve under
                // baseFolder. A name like ..\x that resolves outside it returns false before any
                // file is read.
                if (!IsInsideFolder(baseFolder, path))
                {
                    return false;
                }

                DataSet IndexDm = new DataSet();
                DataSet SendDm = new DataSet();
                DataSet ReceiveDm = new DataSet();
                

                try
                {
                    ReceiveDm.ReadXml(path + "\\" + MessageSendIndexFile, XmlReadMode.ReadSchema);

                    SendDm.ReadXml(path + "\\" + MessageReceiveIndexFile, XmlReadMode.ReadSchema);

                    
                    System.Data.DataTable dtSend = null;
                    string msgbagid = "";

                    // The table is looked up by the name MessageSendIndex.xml, which must match
                    // the table name in that file's inline schema. Only the first row's
                    // messagebagname is used.
                    dtSend = (DataTable)ReceiveDm.Tables["MessageSendIndex.xml"];

                    if (dtSend.Rows.Count > 0)
                    {
                        msgbagid = dtSend.Rows[0]["messagebagname"].ToString();
                    }

                   
                    if (msgbagid != "")
                    {
                        // messagebagname is a comma-separated list of bag file names inside the
                        // package folder. Each file is read into its own DataSet and the DataSets
                        // are passed together in an ArrayList. A name that resolves outside the
                        // folder stops the import.
                        string[] s = msgbagid.Split(',');
                        System.Collections.ArrayList alDM = new System.Collections.ArrayList();
                        for (int i = 0; i < s.Length; i++)
                        {
                            IndexDm = new DataSet();
                            string bagFile = path + "\\" + s[i].ToString();
                            if (!IsInsideFolder(path, bagFile))
                            {
                                throw new Exception("没有找到文件");
                            }
                            IndexDm.ReadXml(bagFile, XmlReadMode.ReadSchema);
                            alDM.Add(IndexDm);
                        }
                        MessageReceiveIndex mr = new MessageReceiveIndex(alDM, ReceiveDm, SendDm, (AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), systemtype));
                        mr.ImportBag();


                    }
                    else
                    {
                        // When no bag names are listed, the single Message.xml holds the package
                        // data.
                        IndexDm = new DataSet();
                        IndexDm.ReadXml(path + "\\" + MessageFile, XmlReadMode.ReadSchema);

                        MessageReceiveIndex mr = new MessageReceiveIndex(IndexDm, ReceiveDm, SendDm, (AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), systemtype));
                        mr.ImportBag();
                    }
                }
                catch
                {
                    // Every read or import error, including a missing table, becomes the same
                    // not-found exception, which the outer catch turns into false.
                    throw new Exception("没有找到文件");
                }

                return true;
            }
            catch (Exception ex)
            {

                return false;
            }




        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath and compares them case-insensitively against
        /// the folder plus one trailing separator, so a sibling such as ImportBag2 does not pass
        /// for ImportBag. With folder C:\app\ImportBag\ and target C:\app\ImportBag\..\x, the
        /// target resolves to C:\app\x and the check fails.
        /// </summary>
        private static bool IsInsideFolder(string folder, string target)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(target).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }


    }
}
