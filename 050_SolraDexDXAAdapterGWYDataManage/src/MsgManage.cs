/*
 * Reads rows from five fixed tables into one DataSet, serializes it to XML and queues that XML as
 * the body of a message from one node to another, reporting success as a bool.
 * CreateMessageSpecail4GWY builds one batch of SELECT statements and runs it through
 * DataSource.ExecuteDataSet. It then names the result tables after the list and passes the XML to
 * IsCreateMsgSpecail4GWY, which wraps it in a Message and writes it with OprMessage.WriteMsg. Each
 * step reports to a text log through WriteLog, whose own failures are swallowed so logging never
 * stops the caller.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;

namespace SolraDex.DXA.Adapter.GWYDataManage
{
    /// <summary>
    /// MsgManage 的摘要说明。
    /// </summary>
    public class MsgManage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MsgManage()
        {

        }

        /// <summary>
        /// 该类是用于干部监督管理系统中干部类型变更业务中特殊处理消息用的
        /// 主要用以打包发送到公务员系统消息中
        /// </summary>
        /// <param name="sNodeID"></param>
        /// <param name="tNodeID"></param>
        /// <returns></returns>
        public static bool CreateMessageSpecail4GWY(string sNodeID, string tNodeID, string strConn, string SystemID)
        {
            // The SELECTs are appended in this order, and the result tables are renamed in this
            // order later, so the two must stay aligned.
            string TableName = "s_review_result,s_review_result_detail,bap_datacheck_remind,a01_officerright_r,a01_officerright_set"; //传入与业务相关的表名
            string[] TableList = TableName.Split(',');   //将表名分割开
            DataSet dsTable = new DataSet();                 //定义一个内存表
            string sSQL = "";                               //定义SQL语句
            string stable = "";                           //用来存储临时除了
            // Prefixing "" turns a null node ID into an empty string, and doubling single quotes
            // keeps the value inside its quoted literal in the two nodeid filters below.
            string safeNodeID = ("" + sNodeID).Replace("'", "''");
            int i;                                      //用与循环
            System.Data.SqlClient.SqlConnection con = null;
            for (i = 0; i < TableList.Length; i++)
            {
                stable = TableList[i].ToLower();
                // Every listed name must match a case; a name matching none would add no SELECT,
                // leaving fewer result tables than names, so Tables[i] below would fail.
                switch (stable)
                {
                    case "s_review_result":                     //如果表名为干部考核登记表
                        {
                            // Only the first statement starts without a leading space; each later
                            // one begins with a space so the batch stays separated.
                            sSQL = sSQL + "select * from s_review_result " +      //按组合条件进行查询
                                " WHERE   reviewid='79D1D123-1841-4B41-8625-F5F130424CF1' or  reviewid='542B8245-9E3D-48C1-8EF4-06A32AE60952'";
                            break;   //取出来
                        }
                    case "s_review_result_detail":              //如果表名为干部考核登记明细表
                        {
                            sSQL = sSQL + " select * from s_review_result_detail " +      //按组合条件进行查询
                                " WHERE (reviewid='79D1D123-1841-4B41-8625-F5F130424CF1' or reviewid='542B8245-9E3D-48C1-8EF4-06A32AE60952') AND isrEmind<>'2'";
                            break;
                        }
                    case "bap_datacheck_remind":                //如果表名为考核提醒表
                        {
                            sSQL = sSQL + " select * from BAP_DATACHECK_REMIND"; //按组合条件进行查询
                            break;
                        }
                    case "a01_officerright_r":                //如果表名为
                        {
                            sSQL = sSQL + " select * from a01_officerright_r " +      //按组合条件进行查询
                                "WHERE nodeid='" + safeNodeID + "'";
                            break;
                        }
                    case "a01_officerright_set":                //如果表名为
                        {
                            sSQL = sSQL + " select * from a01_officerright_set " +      //按组合条件进行查询
                                "WHERE nodeid='" + safeNodeID + "'";
                            break;
                        }
                }
            }
            try
            {
                // Creating the connection only parses the string; an unparseable one throws here
                // and the method returns false before any query runs. ExecuteDataSet opens it
                // later.
                con = new SqlConnection(strConn); //初始化数据库连接
                WriteLog("当前创建消息的节点号为：[" + sNodeID + "]数据库连接信息为：" + con.DataSource + " " + con.Database);
            }
            catch
            {
                WriteLog("初始化数据库连接的时候产生错误");
                return false;
            }
            // One round trip runs the whole batch; the adapter fills one table per SELECT in batch
            // order and leaves the connection closed.
            dsTable = SolraDex.DXA.Adapter.GWYDataManage.DataSource.ExecuteDataSet(con, sSQL);

            for (i = 0; i < TableList.Length; i++)
            {
                // This replaces the adapter's default names (Table, Table1, ...) so the XML
                // elements carry the real table names.
                dsTable.Tables[i].TableName = TableList[i];    //设置每个表的名称;
            }
            string msgText = dsTable.GetXml();  //存储信息的XMl字符串
            string sb = IsCreateMsgSpecail4GWY(sNodeID, tNodeID, msgText, con, SystemID);

            // Anything other than the literal "success" is error text from the message layer.
            if (sb != "success")
            {

                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns "success" when WriteMsg reports true; otherwise returns whatever error text
        /// WriteMsg put into sb, which may be empty.
        /// </summary>
        private static string IsCreateMsgSpecail4GWY(string sNodeID, string tNodeID, string msgText, SqlConnection conn, string SystemID)
        {
            string sb = "";//定义向处理消息队列中添加数据对象
            SolraDex.DXA.Adapter.Common.Message nmsg = new SolraDex.DXA.Adapter.Common.Message("7", sNodeID, tNodeID, msgText, "1", "1", ref conn, SystemID, "gwy_state");
            SolraDex.DXA.Adapter.Common.OprMessage om = new SolraDex.DXA.Adapter.Common.OprMessage();    //定义消息相关操作类实例化对象
            if (om.WriteMsg(nmsg, ref conn, ref sb))              //如果向处理消息队列中添加数据成功
            {
                WriteLog("创建消息成功");
                sb = "success";
            }
            else
            {
                WriteLog("创建消息失败!错误信息：" + sb);
            }
            return sb;
        }

        /// <summary>
        /// Appends one timestamped entry to GWYDataManageLog.txt in the process's current working
        /// directory, creating the directory if needed.
        /// </summary>
        public static void WriteLog(string logContent)
        {
            String tempPath = Directory.GetCurrentDirectory() + "\\";
            string tempName = "GWYDataManageLog.txt";
            string strContent = "";
            string filepath = "";
            filepath = tempPath;
            strContent = tempName;
            if ((filepath + "") != "")
            {
                tempPath = filepath;
            }
            // Any exception here, such as the file being held open by another writer, is caught
            // and only tagged, so callers never see a logging failure.
            try
            {
                if ((strContent == "") || (strContent == null))
                {
                    return;
                }

                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                logContent = logContent + "(记录日志的当前时间为：" + DateTime.Now.ToLocalTime().ToString() + ")";
                tempPath = tempPath + strContent;
                Write(tempPath, logContent);
            }
            catch (Exception ex)
            {
                ex.Data["MyErr"] = "生成日志文件时产生错误";
            }
        }

        /// <summary>
        /// Appends to an existing file or creates it. FileShare.None blocks other opens while
        /// writing, and disposing the writer closes the stream. Each entry is written in GB2312 and
        /// is preceded by a blank line.
        /// </summary>
        private static void Write(string path, string logContent)
        {
            FileStream fs;
            if (File.Exists(path))
            {
                fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None);
            }
            else
            {
                fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None);
            }
            using (StreamWriter m_streamWriter = new StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312")))
            {
                m_streamWriter.WriteLine("");
                m_streamWriter.WriteLine(logContent);
            }
        }
    }
}
