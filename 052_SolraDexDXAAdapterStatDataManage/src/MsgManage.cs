/*
 * Creates outgoing messages and keeps a text log. CreateMessage picks the message body from the
 * message type: for "sendup" or "sendback" it base64-encodes the file at filePath, and for any
 * other type it uses the cid value. It then hands the body to IsCreateMessage, which builds a
 * Common.Message and stores it through OprMessage.WriteMsg on the given connection. WriteLog and
 * Write append timestamped lines to a log file in the process's current directory. Other parts of
 * the program also call WriteLog.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Data.SqlClient;
using SolraDex.DXA.Adapter.Common;

namespace SolraDex.DXA.Adapter.StatDataManage
{
    public class MsgManage
    {
        #region 创建消息
        /// <summary>
        /// 创建消息
        /// </summary>
        /// <param name="sNodeID">节点编号</param>
        /// <param name="strConn">数据库连接字符串</param>
        /// <param name="msg">消息内容</param>
        /// <returns></returns>
        public static string CreateMessage(string sNodeID, string tNodeID, string strConn, string SystemID, StatMsg msg)
        {
            // Stays "failed" unless IsCreateMessage returns "success", or unless the upload file
            // is missing.
            string returnStr = "failed";
            string filepath = msg.filePath;
            // Only this lower-cased copy is used to pick a branch, so "SendUp" and "sendup" both
            // take the file path.
            string Mtype = msg.MsgType.ToLower();
            string MState = msg.MsgState;
            string version = "2";//指定版本号为2.0
            // Stays empty and is passed on to IsCreateMessage as it is.
            string AckID = "";
            // Keeps the caller's casing: MsgType "SendUp" with MsgState "1" gives "stat:SendUp:1".
            string CustomMsg = "stat:" + msg.MsgType + ":" + msg.MsgState;
            SqlConnection myconn = null;
            try
            {
                // Building a SqlConnection parses the connection string but does not open it, so
                // only a malformed string reaches the catch below.
                myconn = new SqlConnection(strConn);
                WriteLog("当前创建消息的节点号为：[" + sNodeID + "]数据库连接信息为：" + myconn.DataSource + "/" + myconn.Database);
            }
            catch
            {
                WriteLog("初始化数据库连接的时候产生错误");
                return returnStr;
            }

            //获得消息内容
            string MessageText = "";
            //如果是上传文件消息，读取文件，生成base64的字符串,用作message
            if (Mtype == "sendup" || Mtype == "sendback")
            {
                // A missing file returns a descriptive message instead of "failed", so callers
                // checking for "failed" will not see this case.
                if (File.Exists(filepath))
                {
                    try
                    {
                        // The whole file is read into memory before encoding, so the body is about
                        // 4/3 of the file size.
                        MessageText = Convert.ToBase64String(File.ReadAllBytes(filepath));
                    }
                    catch (Exception exp)
                    {
                        WriteLog("根据文件生成字符串过程出现错误" + exp.Message + exp.StackTrace);
                        return returnStr;
                    }
                    try
                    {
                        // Any result other than "success" is only logged inside IsCreateMessage;
                        // the caller still gets "failed".
                        string result = IsCreateMessage(sNodeID, tNodeID, MessageText, AckID, version, myconn, SystemID, CustomMsg);
                        if (result != "success")
                        {
                            return returnStr;
                        }
                        returnStr = result;
                    }
                    catch (Exception exp)
                    {
                        WriteLog("创建消息失败描述:" + exp.Message + exp.StackTrace);
                        return returnStr;
                    }
                }
                else
                {
                    returnStr = "不存在该文件，上传文件路径出错";
                    return returnStr;
                }
            }
            else
            {
                // In this branch an exception from IsCreateMessage is not caught here and reaches
                // the caller.
                MessageText = msg.cid;
                string result = IsCreateMessage(sNodeID, tNodeID, MessageText, AckID, version, myconn, SystemID, CustomMsg);
                if (result != "success")
                {
                    return returnStr;
                }
                returnStr = result;
            }

            return returnStr;
        }
        /// <summary>
        /// Returns "success" when WriteMsg succeeds; otherwise it returns the error text WriteMsg
        /// put into result.
        /// </summary>
        private static string IsCreateMessage(string sNodeID, string tNodeID, string msgText, string version, string level, SqlConnection conn, string SystemID, string customMsg)
        {
            string result = "";
            // The connection is passed by ref into both the Message constructor and WriteMsg, so
            // either of them may replace or open it.
            SolraDex.DXA.Adapter.Common.Message msg = new SolraDex.DXA.Adapter.Common.Message("4", sNodeID, tNodeID, msgText, version, level, ref conn, SystemID, customMsg);
            OprMessage opmsg = new OprMessage();
            if (opmsg.WriteMsg(msg, ref conn, ref result))
            {
                WriteLog("创建消息成功");
                result = "success";
            }
            else
            {
                WriteLog("创建消息失败!错误信息：" + result);
            }
            return result;
        }
        #endregion

        #region 记录日志

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="logContent">日志内容</param>
        public static void WriteLog(string logContent)
        {
            // The log goes to the working directory at the time of the call, not to the assembly
            // folder, with a backslash separator.
            string logPath = System.IO.Directory.GetCurrentDirectory() + @"\";
            string name = "StatDataManageLog.txt";
            string logName = "";//日志文件名

            try
            {
                if (name == "" || name == null)
                {
                    return;
                }
                if (!System.IO.Directory.Exists(logPath))//不存在就创建
                {
                    System.IO.Directory.CreateDirectory(logPath);
                }

                // The local timestamp uses the default ToString format, so its layout follows the
                // current culture.
                logContent = logContent + "(记录日志的当前时间为：" + DateTime.Now.ToLocalTime().ToString() + ")";

                logPath = logPath + name;//加上文件名
                Write(logPath, logContent);
            }
            catch (Exception exp)
            {
                // Any failure is stored on the exception and dropped, so logging never throws to
                // the caller.
                exp.Data["MyErr"] = "生成日志文件时产生错误";
            }
        }

        /// <summary>
        /// 向文件中写入一条记录
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="logContent">日志内容</param>
        private static void Write(string path, string logContent)
        {
            FileStream fs;

            // FileShare.None locks the file for the duration of the write; a writer that overlaps
            // it fails, and WriteLog swallows that failure.
            if (File.Exists(path))//文件存在，以写入添加方式打开
            {
                fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None);
            }
            else//文件不存在，以创建方式打开
            {
                fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None);
            }

            // GB2312 encoding and a blank line before each entry. Disposing the writer also closes
            // fs.
            using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding("GB2312")))//创建写入流
            {
                sw.WriteLine("");
                sw.WriteLine(logContent);
            }
        }
        #endregion
    }
}
