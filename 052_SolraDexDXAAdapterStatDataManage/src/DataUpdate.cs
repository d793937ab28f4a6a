/*
 * Handles statistics exchange messages. The event type is parsed into a message kind and a prior
 * state. For upload and send-back messages, the Base64 text is written to a zip file under a bak
 * folder, imported into the database, and then submitted or updated. A reply StatMsg is then built
 * and broadcast. For result messages, the submit state of matching local rows is rewritten. Errors
 * are tagged in Exception.Data under "MyErr", logged through MsgManage and reported as a false
 * return. StatMsg is the value object that carries a reply's type, outcome, path, cid and state
 * into MsgManage.CreateMessage.
 */
using System;
using System.Data.SqlClient;
using SolraDex.DXA.Adapter.Common;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace SolraDex.DXA.Adapter.StatDataManage
{
    /// <summary>
    /// Plain holder for a reply: DealMessage fills one per incoming upload or send-back and passes
    /// it to MsgManage.CreateMessage; it also holds the parsed kind and state of the incoming
    /// event.
    /// </summary>
    public class StatMsg
    {
        private string m_MsgType;
        private bool m_isMsgSuc;
        private string m_filePath;
        private string m_Cid;
        /// <summary>
        /// Holds a numeric state code as text, such as "2" after a successful upload or "5" after a
        /// successful send-back, or the state copied from the incoming event when an operation
        /// fails.
        /// </summary>
        private string m_MsgState;

        /// <summary>
        /// //消息类型包括以下类型:
        /// sendup    上报消息,
        /// sendupsuccess 上报消息成功,
        /// sendupfail     上报消息失败,
        /// sendback  发回消息,
        /// sendbacksuccess 发回消息成功,
        /// sendbackfail 发回消息失败
        /// </summary>
        public string MsgType
        {
            get { return m_MsgType; }
            set { m_MsgType = value; }
        }
        /// <summary>
        /// //消息是否成功
        /// </summary>
        public bool isMsgSuc
        {
            get { return m_isMsgSuc; }
            set { m_isMsgSuc = value; }
        }
        /// <summary>
        /// //上报的文件路径.
        /// </summary>
        public string filePath
        {
            get { return m_filePath; }
            set { m_filePath = value; }
        }
        /// <summary>
        /// 唯一标识号.
        /// </summary>
        public string cid
        {
            get { return m_Cid; }
            set { m_Cid = value; }
        }
        /// <summary>
        /// 上报之前的状态
        /// </summary>
        public string MsgState
        {
            get { return m_MsgState; }
            set { m_MsgState = value; }
        }

    }

    /// <summary>
    /// Updater entry point whose DealData simply forwards to DealMessage with the same message and
    /// connection.
    /// </summary>
    public class DataUpdate : IBIZDataUpdater
    {
        public bool DealData(Message msg, SqlConnection conn)
        {
            return DealMessage(msg, conn);
        }
        /// <summary>
        /// 处理消息的逻辑
        /// </summary>
        /// <param name="msg">消息</param>
        /// <param name="conn">数据库连接</param>
        /// <returns>成功返回true,失败返回false</returns>
        public bool DealMessage(Message msg, SqlConnection conn)
        {
            // Starts true, so a message kind that matches no branch, or an upload whose target
            // node is not local, still reports success.
            bool bRet = true;
            string MsgType;
            StatMsg statMsg;
            string bckPath;
            string tempPath;
            string sXmlPath;
            string CID = "";
            try
            {
                // Example: "Stat:SendUp:1" lowercases to "stat:sendup:1", loses its prefix to
                // become "sendup:1", then splits into kind "sendup" and state "1". With no colon
                // left, indexing [1] throws IndexOutOfRangeException, which the outer catch turns
                // into a false return.
                MsgType = msg.EventType.ToLower();
                MsgType = MsgType.Replace("stat:", "");
                statMsg = new StatMsg();
                statMsg.MsgType = MsgType.Split(':')[0];
                statMsg.MsgState = MsgType.Split(':')[1];

                // The bak folder is resolved against the process's current directory, not the
                // assembly location, and is created on first use.
                bckPath = Directory.GetCurrentDirectory() + "\\bak";
                if (!Directory.Exists(bckPath))
                {
                    Directory.CreateDirectory(bckPath);
                } 
                // A fresh GUID per call gives each message its own zip path, so concurrent
                // messages never write the same file.
                tempPath = bckPath + "\\" + Convert.ToString(System.Guid.NewGuid()) + ".zip";

                //返回值.    
                string sRet = "";
                //发送来的文件名。
                string sSendFileName = "";

                // Only the two transfer kinds carry file content; every other kind is treated as a
                // result notice whose MsgText is used directly as a cid.
                if (statMsg.MsgType == "sendup" || statMsg.MsgType == "sendback")
                {

                    try
                    {
                        //将消息转换成文件.
                        MakeFileByString(msg.MsgText, tempPath);
                    }
                    catch (Exception ex)
                    {
                        MsgManage.WriteLog("执行生成文件是出错" + ex.Message + ex.StackTrace);
                        // Rethrown to the outer catch, which logs the "MyErr" text set by
                        // MakeFileByString and returns false; no reply message is created in that
                        // case.
                        throw ex;
                    }
                    //判断是否从XML恢复数据成功
                    bool bVoer = false;

                    MyDataSource mds = new MyDataSource();
                    mds.sqlConnection = conn.ConnectionString;
                    string NodeID = "";

                    //如果是上报，则从SourceNode中提取数据
                    if (statMsg.MsgType == "sendup")
                    {
                        NodeID = msg.SourceNodeId;
                    }
                    else
                    {
                        NodeID = msg.NodeList;
                    }

                    string SystemID = msg.SystemId;

                    //是否恢复原始ID(采用外键的方式进行还原)
                    bool bIsRestoreOrignID = true;
                    DataBckCommon DataBck = new DataBckCommon();
                    // Both values are read from the zip just written, so this must follow
                    // MakeFileByString; the returned name is later passed to Submit or Update.
                    sSendFileName = DataBck.GetTopUid(tempPath, NodeID);
                    //取CID(前4位表示年,后4位授权号)
                    CID = DataBck.GetCidByXml(tempPath);

                    //根据本地的CID取得pid,如果没有，则默认pid=cid
                    string pid = SysCommon.GetPidByCid(NodeID,SystemID, CID, mds);
                    //执行导入数据.
                    try
                    {
                        // An import failure is logged but not rethrown, so processing continues
                        // and a "fail" reply is still broadcast.
                        DataBck.XML2DB(NodeID, SystemID, CID, pid, tempPath, bIsRestoreOrignID,true, mds);
                        //修改成功.
                        bVoer = true;
                    }
                    catch (Exception ex)
                    {
                        bVoer = false;
                        ex.Data["MyErr"] = "执行恢复数据的时候发生错误";
                        MsgManage.WriteLog("执行恢复数据的时候发生错误" + ex.Message + ex.StackTrace);
                    }
                    StatMsg retMsg = new StatMsg();
                    retMsg.cid = CID;
                    retMsg.filePath = statMsg.filePath;
                    bool bIsCreateMessage = true;
                    // Only a successful import leads to a submit or update; otherwise the failure
                    // branch below fills the reply.
                    if (bVoer == true)
                    {

                        //上报
                        SubmitCommon submitHelper = new SubmitCommon();
                        string NodeTableName = SysCommon.GetNodeTableName(SystemID);

                        //如果是上报，则调用上报的函数.
                        if (statMsg.MsgType == "sendup")
                        {
                            MyDataSource CurDS = new MyDataSource();
                            CurDS.sqlConnection = conn.ConnectionString;
                            //如果是本地节点，并行上报.
                            if (IsCurNodeLocal(msg.NodeList, CurDS))
                            {
                              
                                try
                                {
                                    sRet = submitHelper.Submit(sSendFileName, CID, NodeID, SystemID, NodeTableName, mds);
                                    // Submit signals success only by the exact string "success";
                                    // any other text is treated as an error description and
                                    // logged.
                                    if (sRet == "success")
                                    {
                                        retMsg.MsgType = "sendupsuccess";
                                        // The reply carries state "2" on success; on failure it
                                        // carries the state the incoming event had.
                                        retMsg.MsgState = "2";
                                        retMsg.isMsgSuc = true;
                                        bRet = true;
                                    }
                                    else
                                    {
                                        MsgManage.WriteLog("执行上报的时候发生错误,错误描述:" + sRet);
                                        retMsg.MsgType = "sendupfail";
                                        retMsg.MsgState = statMsg.MsgState;
                                        retMsg.isMsgSuc = false;
                                        bRet = false;
                                    }

                                }
                                catch (Exception ex)
                                {
                                    retMsg.MsgType = "sendupfail";
                                    retMsg.MsgState = statMsg.MsgState;
                                    retMsg.isMsgSuc = false;
                                    ex.Data["MyErr"] = "执行上报的时候发生错误";
                                    MsgManage.WriteLog("执行上报的时候发生错误" + ex.Message + ex.StackTrace);
                                    bRet = false;
                                }
                            }
                            else
                            {
                                bIsCreateMessage = false;
                                bRet = true;
                            }
                         

                        }
                        
                        //如果是发回，则将提交的信息删除
                        else
                        {
                            try
                            {
                                //发回
                                sRet = submitHelper.Update(NodeID, SystemID, CID, sSendFileName, "5",mds);
                                if (sRet == "success")
                                {
                                    retMsg.MsgType = "sendbacksuccess";
                                    retMsg.MsgState = "5";
                                    retMsg.isMsgSuc = true;
                                }
                                else
                                {
                                    retMsg.MsgType = "sendbackfail";
                                    retMsg.MsgState = statMsg.MsgState;
                                    retMsg.isMsgSuc = false;
                                    MsgManage.WriteLog("执行上报的时候发生错误,错误描述:" + sRet);
                                }

                            }
                            catch (Exception ex)
                            {
                                retMsg.MsgType = "sendbackfail";
                                retMsg.MsgState = statMsg.MsgState;
                                retMsg.isMsgSuc = false;
                                MsgManage.WriteLog("执行发回的时候发生错误" + ex.Message + ex.StackTrace);
                                bRet = false;
                            }

                        }

                    }
                    else
                    {
                        // Builds the failure kind from the incoming kind, e.g. "sendback" becomes
                        // "sendbackfail", so the receiver routes it to the matching result branch
                        // below.
                        retMsg.MsgType = statMsg.MsgType + "fail";
                        retMsg.MsgState = statMsg.MsgState;
                        retMsg.isMsgSuc = false;
                        bRet = false;
                    }
                    //创建新的消息，广播出去
                    if (bIsCreateMessage == true)
                    {
                        // Passes the incoming NodeList and SourceNodeId, in that order, along with
                        // the system id and the filled reply; a non-"success" result is only
                        // logged and does not change the return value.
                        sRet = MsgManage.CreateMessage(msg.NodeList, msg.SourceNodeId, conn.ConnectionString, SystemID, retMsg);
                        if (sRet != "success")
                        {
                            MsgManage.WriteLog("修改上报状态后创建消息失败");
                        }
                    }

                }
                else
                {
                    try
                    {
                        MyDataSource mds = new MyDataSource();
                        mds.sqlConnection = conn.ConnectionString;
                        string chgPreState = "";
                        string chgNewState = "";
                        // For result notices the message text is not a file; it is passed as the
                        // first argument of ChangeSubmitState, which matches it against the cid
                        // column.
                        sXmlPath = msg.MsgText;
                        chgPreState = statMsg.MsgState;

                        // Success and failure of the same direction write the same state: upload
                        // results write "6" for the NodeList node, and send-back results write "7"
                        // for the source node. Unmatched kinds change nothing and return true.
                        if (statMsg.MsgType == "sendupsuccess")
                        {
                            chgNewState = "6";
                            ChangeSubmitState(sXmlPath, chgNewState, chgPreState, mds, msg.NodeList, msg.SystemId);
                        }
                        else if (statMsg.MsgType == "sendbacksuccess")
                        {
                            chgNewState = "7";
                            ChangeSubmitState(sXmlPath, chgNewState, chgPreState, mds, msg.SourceNodeId, msg.SystemId);
                        }
                        else if (statMsg.MsgType == "sendupfail")
                        {
                            chgNewState = "6";
                            ChangeSubmitState(sXmlPath, chgNewState, chgPreState, mds, msg.NodeList, msg.SystemId);
                        }
                        else if (statMsg.MsgType == "sendbackfail")
                        {
                            chgNewState = "7";
                            ChangeSubmitState(sXmlPath, chgNewState, chgPreState, mds, msg.SourceNodeId, msg.SystemId);
                        }
                    }
                    catch (Exception ex)
                    {
                        string err = "";
                        // Concatenating with "" turns a missing "MyErr" entry into an empty
                        // string, so the logged text falls back to the plain exception message.
                        if (ex.Data["MyErr"] + "" != "")
                        {
                            err = ex.Data["MyErr"] + "";
                        }
                        else
                        {
                            err = ex.Message;
                        }
                        MsgManage.WriteLog(err);
                        bRet = false;
                    }
                }
            }
            catch (Exception e)
            {

                bRet = false;
                string err = "";
                // Same fallback as the inner catch; the stack trace is appended here because this
                // is the last place the exception is seen.
                if (e.Data["MyErr"] + "" != "")
                {
                    err = e.Data["MyErr"] + "";
                }
                else
                {
                    err = e.Message;
                }
                MsgManage.WriteLog("错误描述:" + err+",错误信息:"+e.StackTrace);
            }

            return bRet;
        }

        /// <summary>
        /// 修改本地的提交状态
        /// </summary>
        /// <param name="cid">cid</param>
        /// <param name="preState">修改的前状态（消息参数中的状态）</param>
        /// <param name="newState">修改的后状态</param>
        /// <param name="ds">接口</param>
        private void ChangeSubmitState(string cid, string preState, string newState
                    , MyDataSource ds, string NodeID, string SystemID)
        {
            string sSql = "";
            // Targets every submit row whose Uid belongs to a period that the node and system own
            // in Stat_RptNodePeriods, and whose pid is listed for the cid in
            // stat_rptPeriodscatalog_r. The column is set to the third argument.
            sSql = "Update Stat_RptUnitSubmit set state='" + EscapeSql(newState) + "' where " +
                 " Uid in (select Uid from " +
                             " Stat_RptUnits_Periods_R where Pid in (Select Pid from Stat_RptNodePeriods where Nodeid='"
                             + EscapeSql(NodeID) + "' and Systemid='" + EscapeSql(SystemID) + "' and pid in (select pid " +
                   "   from stat_rptPeriodscatalog_r where cid='" + EscapeSql(cid) + "')) )";

            try
            {
                // The full statement is logged before it runs, so the exact SQL appears in the log
                // even when execution fails.
                MsgManage.WriteLog("执行的修改提交状态的语句是:" + sSql);
                ds.ExecuteNonQuery(sSql);
            }
            catch (Exception ex)
            {
                // The statement is also stored in the exception under "MyErrSql" before
                // rethrowing, and the "MyErr" text becomes what DealMessage logs.
                ex.Data["MyErr"] = "执行修改提交状态时出错";
                ex.Data["MyErrSql"] = sSql;
                throw ex;
            }
        }
        /// <summary>
        /// 判断当前节点是否是本地节点.
        /// </summary>
        /// <param name="NodeID">节点名称</param>
        /// <param name="ds">接口</param>
        /// <returns>本地节点返回true,否则返回false.</returns>
        private bool IsCurNodeLocal(string NodeID, MyDataSource ds)
        {
            bool bRet = false;
            // A missing isLocal value counts as '0', so only rows explicitly set to '1' mark the
            // node as local.
            string sSql = "Select * from Z_NodeTree where isnull(isLocal,'0')='1' and NodeiD = '" + EscapeSql(NodeID) + "'";
            // Only the row count is used; any matching row, even a duplicate, gives true.
            if (ds.ExecuteQuery(sSql).Rows.Count > 0)
            {
                bRet = true;
            }

            return bRet;
        }
        /// <summary>
        /// 转义SQL字符串中的单引号.
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value stays inside its SQL literal, e.g. a'b
            // becomes a''b; null stays null and concatenates as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 将String转换成文件.
        /// </summary>
        public void MakeFileByString(string obj, string path)
        {
            try
            {

                // Removes any existing file first so the new content never mixes with old bytes.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                // Throws FormatException for text that is not valid Base64; the catch tags it and
                // rethrows.
                byte[] b = Convert.FromBase64String(obj);
                FileStream file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                BinaryWriter binWriter = new BinaryWriter(file);
                // Writes the decoded bytes one at a time; the flush and close below must run
                // before the file is read back as a zip.
                for (int i = 0; i < b.Length; i++)
                {
                    binWriter.Write(b[i]);
                }
                binWriter.Flush();
                binWriter.Close();
            }
            catch (Exception ex)
            {
                // Tags the exception so callers log this description instead of the raw message.
                ex.Data["MyErr"] = "从string生成文件时产生错误";
                throw ex;
            }
        }

    }

}
