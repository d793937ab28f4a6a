/*
 * Turns database rows into outgoing messages. Each public Create method builds one batch of SELECT
 * statements and runs it through DataSource.ExecuteDataSet on a newly built SqlConnection. It
 * names the result tables by position, serializes the DataSet with GetXml, and passes the XML to a
 * private helper that wraps it in a Message with a fixed event type and stores it through
 * OprMessage.WriteMsg. The helpers return "success" or the error text from WriteMsg, and the
 * Create methods reduce that to a bool. CreateMessageNormal and CreateMessagefile also read
 * attachment files from disk into an extra "uploadFile" table of base64 text, and WriteLog records
 * progress and failures in a text file.
 */
using System;
using System.Data;
using System.Linq; 
using System.Text;
using SolraDex.DXA.Adapter.Common;
using System.Data.SqlClient;
using System.IO;
using DataSource = SolraDex.DXA.Adapter.GWYDataManage.DataSource;

namespace SolraDex.DXA.Adapter.RMJSDataManage
{
    public class MsgManage
    {
        /// <summary>
        /// Builds a message from caller-chosen tables and equality filters. param holds segments
        /// split by '|'. Each segment is "table" plus one separator character, the table name, ';',
        /// then ';'-separated key:value pairs; for example "table=t1;a:1;b:x" gives select * from
        /// [t1] where 1=1 and [a]='1'and [b]='x'. Every segment must contain "table", or the call
        /// logs and returns false before touching the database. Returns true only when the message
        /// was written.
        /// </summary>
        public static bool CreateMessageComm(string sNodeID, string tNodeID, string strConn, string SystemID, string param)
        {
            //读取指定表的数据
            System.Data.DataSet ds = new DataSet();
            string strSql = "";
            // Names are kept by segment position so the result tables can be renamed in the same
            // order; the array has five slots, so param may carry at most five segments.
            string[] tableName = new string[5];
            string condition = param;
            string[] strArr = condition.Split('|');
            // count starts at -1 and is raised before use, so after the loop it is the index of
            // the last segment and count + 1 is the number of segments.
            int count = -1;
            foreach (string strCon in strArr)
            {
                count = count + 1;
                if (strCon.ToLower().IndexOf("table") != -1)
                {
                    // The name starts six characters after "table", and its length is the ';'
                    // position minus six, which holds when the segment begins with "table": for
                    // "table=t1;a:1", start is 6, ';' is at 8, length 2, giving "t1".
                    string tablename = strCon.Substring(strCon.ToLower().IndexOf("table") + 6, strCon.IndexOf(';') - 6);
                    tableName[count] = tablename;
                    string content = strCon.Substring(strCon.IndexOf(';') + 1);
                    // A trailing ';' leaves an empty piece after splitting, which the next check
                    // skips.
                    string[] contentArr = content.Split(';');
                    string strSql1 = "";
                    foreach (string conArr in contentArr)
                    {
                        if (conArr.Length == 0)
                        {
                            continue;
                        }
                        // Only the first ':' separates key from value, so a value may itself
                        // contain ':'; the key is bracket-quoted by SqlName and the value has its
                        // quotes doubled by SqlValue.
                        string key = conArr.Substring(0, conArr.IndexOf(':'));
                        string value = conArr.Substring(conArr.IndexOf(':') + 1);
                        strSql1 += "and " + SqlName(key) + "='" + SqlValue(value) + "'";
                    }
                    // Statements are appended to one batch so a single ExecuteDataSet call returns
                    // one result table per segment, in segment order.
                    strSql += " select * from " + SqlName(tablename) + " where 1=1 " + strSql1 + "";
                }
                else
                {
                    WriteLog("创建消息的时候未找到表信息");
                    return false;
                }
            }
            // Constructing SqlConnection only parses the connection string; a malformed string
            // throws here and becomes a logged false. The same connection object is later given to
            // both the query and the message write.
            SqlConnection gwgsconn = null;
            try
            {
                gwgsconn = new SqlConnection(strConn);
                WriteLog("当前创建消息的节点号为：[" + sNodeID + "]");
            }
            catch
            {
                WriteLog("初始化数据库连接的时候产生错误");
                return false;
            }

            ds = DataSource.ExecuteDataSet(gwgsconn, strSql);
            // Result tables arrive in statement order, so renaming by index gives each table in
            // the XML the name from its segment.
            for(int i = 0;i < count + 1;i++)
            {
                ds.Tables[i].TableName = tableName[i];
            }
            
            // GetXml writes rows as elements named after their tables, which is why the renaming
            // must happen first.
            string msgText = ds.GetXml();
            // "bjqejs_comm" is the event type attached to this message.
            string isFlag = IsCreateMsgCommSuccess(sNodeID, tNodeID, msgText, gwgsconn, SystemID, "bjqejs_comm");
            if (isFlag != "success")
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Wraps msgText in a Message carrying the given event type and writes it with
        /// OprMessage.WriteMsg on the same connection. Returns "success" when WriteMsg reports
        /// true; otherwise returns whatever error text WriteMsg left in outMsg, which stays empty
        /// if none was set. Callers only compare the result against "success".
        /// </summary>
        private static String IsCreateMsgCommSuccess(String sNodeID, String tNodeID, string msgText, SqlConnection conn, String SystemID, string EventType)
        {
            string outMsg = "";
            //消息对象
            Message msg = new Message("6", sNodeID, tNodeID, msgText, "1", "2", ref conn, SystemID, EventType);
            //创建消息对象
            OprMessage MsgObj = new OprMessage();
            if (MsgObj.WriteMsg(msg, ref conn, ref outMsg))
            {
                WriteLog("创建消息成功");
                outMsg = "success";
            }
            else
            {
                WriteLog("创建消息失败!错误信息：" + outMsg);
            }
            return outMsg;
        }

        /// <summary>
        /// Builds a message for one A00 and condition from bjqejs_sh and its matching
        /// bjqejs_sh_history rows, sent with event type "bjqejs_sh" through IsCreateMessageSH.
        /// </summary>
        public static bool CreateMessageSH(string sNodeID, string tNodeID, string strConn, string SystemID, string A00, string conditionid)
        {
            //读取指定表的数据
            string[] tableName = new string[] { "bjqejs_sh", "bjqejs_sh_history" };
            System.Data.DataSet ds = new DataSet();
            string strSql = "";
            foreach (string strtable in tableName)
            {
                if (strtable.ToLower() == "bjqejs_sh")
                {
                    // tNodeID is added as a literal column named nodeid, so the target node
                    // travels inside the row data as well as being passed to Message. Table names
                    // here are fixed literals, so only values go through SqlValue.
                    strSql += " select RecordID,A00_ID,ConditionID,CheckTime,'" + SqlValue(tNodeID) + "' as nodeid,conditionlevel from " + strtable + " where a00_id = '" + SqlValue(A00) + "' and conditionid = '" + SqlValue(conditionid) + "'";
                }
                else if (strtable.ToLower() == "bjqejs_sh_history")
                {
                    strSql += " select * from " + strtable + " where a00_id = '" + SqlValue(A00) + "' and conditionid = '" + SqlValue(conditionid) + "'";
                }
            }
            SqlConnection gwgsconn = null;
            try
            {
                gwgsconn = new SqlConnection(strConn);
                WriteLog("当前创建消息的节点号为：[" + sNodeID + "]");
            }
            catch
            {
                WriteLog("初始化数据库连接的时候产生错误");
                return false;
            }

            ds = DataSource.ExecuteDataSet(gwgsconn, strSql);
            for (int i = 0; i < tableName.Length; i++)
            {
                ds.Tables[i].TableName = tableName[i];
            }
            string msgText = ds.GetXml();
            string isFlag = IsCreateMessageSH(sNodeID, tNodeID, msgText, gwgsconn, SystemID);
            if (isFlag != "success")
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// Sends one BJQEJS_DWInfo record and its BJQEJS_XBRYInfo rows under event type
        /// "BJQEJS_XuanBaRenYong", using the shared helper.
        /// </summary>
        public static bool CreateMessageXBPY(string sNodeID, string tNodeID, string strConn, string SystemID, string recordid)
        {
            //读取指定表的数据
            string[] tableName = new string[] { "BJQEJS_DWInfo", "BJQEJS_XBRYInfo" };
            System.Data.DataSet ds = new DataSet();
            string strSql = "";
            foreach (string strtable in tableName)
            {
                if (strtable.ToLower() == "bjqejs_dwinfo")
                {
                    strSql += "SELECT * FROM BJQEJS_DWInfo WHERE recordid='" + SqlValue(recordid) + "'";
                }
                else if (strtable.ToLower() == "bjqejs_xbryinfo")
                {
                    // Joining on both b00 and batchid limits the second table to rows with the
                    // same b00 and batchid as the chosen record.
                    strSql += " SELECT BJQEJS_XBRYInfo.* FROM BJQEJS_DWInfo INNER JOIN BJQEJS_XBRYInfo ON BJQEJS_DWInfo.b00=BJQEJS_XBRYInfo.b00 AND BJQEJS_DWInfo.batchid=BJQEJS_XBRYInfo.batchid  WHERE recordid='" + SqlValue(recordid) + "'";
                }
            }
            SqlConnection gwgsconn = null;
            try
            {
                gwgsconn = new SqlConnection(strConn);
                WriteLog("当前创建消息的节点号为：[" + sNodeID + "]");
            }
            catch
            {
                WriteLog("初始化数据库连接的时候产生错误");
                return false;
            }

            ds = DataSource.ExecuteDataSet(gwgsconn, strSql);
            for (int i = 0; i < tableName.Length; i++)
            {
                ds.Tables[i].TableName = tableName[i];
            }
            string msgText = ds.GetXml();
            string isFlag = IsCreateMsgCommSuccess(sNodeID, tNodeID, msgText, gwgsconn, SystemID, "BJQEJS_XuanBaRenYong");
            if (isFlag != "success")
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// Sends BJQEJS_SH_INFOSH rows for one A00 and a comma-separated list of condition ids
        /// under event type "BJQEJS_SH_INFOSH".
        /// </summary>
        public static bool CreateMessageSHInfo(string sNodeID, string tNodeID, string strConn, string SystemID, string A00, string conditionids)
        {
            //读取指定表的数据
            string[] tableName = new string[] { "BJQEJS_SH_INFOSH" };
            System.Data.DataSet ds = new DataSet();
            string strSql = "";
            foreach (string strtable in tableName)
            {
                if (strtable.ToLower() == "bjqejs_sh_infosh")
                {
                    // SqlValue runs before the comma replacement, so the quotes inserted by
                    // Replace are not doubled: "c1,c2" becomes IN ('c1','c2'). Spaces are kept, so
                    // "c1, c2" matches ' c2' literally.
                    strSql += "SELECT * FROM BJQEJS_SH_INFOSH WHERE A00='" + SqlValue(A00) + "' and  conditionid in ('" + SqlValue(conditionids).Replace(",", "','") + "')";

                }

            }
            SqlConnection gwgsconn = null;
            try
            {
                gwgsconn = new SqlConnection(strConn);
                WriteLog("当前创建消息的节点号为：[" + sNodeID + "]");
            }
            catch
            {
                WriteLog("初始化数据库连接的时候产生错误");
                return false;
            }

            ds = DataSource.ExecuteDataSet(gwgsconn, strSql);
            for (int i = 0; i < tableName.Length; i++)
            {
                ds.Tables[i].TableName = tableName[i];
            }
            string msgText = ds.GetXml();
            string isFlag = IsCreateMsgCommSuccess(sNodeID, tNodeID, msgText, gwgsconn, SystemID, "BJQEJS_SH_INFOSH");
            if (isFlag != "success")
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// Same steps as IsCreateMsgCommSuccess with the event type fixed to "bjqejs_sh"; only
        /// CreateMessageSH calls it.
        /// </summary>
        private static String IsCreateMessageSH(String sNodeID, String tNodeID, string msgText, SqlConnection conn, String SystemID)
        {
            string outMsg = "";
            //消息对象
            Message msg = new Message("6", sNodeID, tNodeID, msgText, "1", "2", ref conn, SystemID, "bjqejs_sh");
            //创建消息对象
            OprMessage MsgObj = new OprMessage();
            if (MsgObj.WriteMsg(msg, ref conn, ref outMsg))
            {
                WriteLog("创建消息成功");
                outMsg = "success";
            }
            else
            {
                WriteLog("创建消息失败!错误信息：" + outMsg);
            }
            return outMsg;
        }
        /// <summary>
        /// Sends the state row for A00 under event type "bjqejs_state", and adds its
        /// bjqejs_sh_history rows only when fahuichongtian is exactly "1".
        /// </summary>
        public static bool CreateMessageSpecail(string fahuichongtian, string sNodeID, string tNodeID, string strConn, string SystemID, string A00)
        {
            //读取指定表的数据
            string strtables = "bjqejs_a00id_state";
            if (fahuichongtian == "1")
            {
                strtables += ",bjqejs_sh_history";
            }
            // The list has one or two names depending on the flag, and that length drives both the
            // queries and the renaming loop, so they stay in step.
            string[] tableName = strtables.Split(',');
            System.Data.DataSet ds = new DataSet();
            string strSql = "";
            foreach (string strtable in tableName)
            {
                if (strtable.ToLower() == "bjqejs_a00id_state")
                {
                    // For the state table, A00 is matched against recordid rather than an A00
                    // column.
                    strSql += " select * from " + strtable + " where recordid = '" + SqlValue(A00) + "'";
                }
                else if (strtable.ToLower() == "bjqejs_sh_history")
                {
                    // This history query filters only on a00_id, so it returns rows for all
                    // conditions, unlike the one in CreateMessageSH.
                    strSql += " select * from " + strtable + " where a00_id = '" + SqlValue(A00) + "'";
                }
            }
            SqlConnection gwgsconn = null;
            try
            {
                gwgsconn = new SqlConnection(strConn);
                WriteLog("当前创建消息的节点号为：[" + sNodeID + "]");
            }
            catch
            {
                WriteLog("初始化数据库连接的时候产生错误");
                return false;
            }

            ds = DataSource.ExecuteDataSet(gwgsconn, strSql);
            for (int i = 0; i < tableName.Length; i++)
            {
                ds.Tables[i].TableName = tableName[i];
            }
            string msgText = ds.GetXml();
            string isFlag = IsCreateMsgSpecail(sNodeID, tNodeID, msgText, gwgsconn, SystemID);
            if (isFlag != "success")
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// Same steps as the other helpers, with the event type fixed to "bjqejs_state".
        /// </summary>
        private static String IsCreateMsgSpecail(String sNodeID, String tNodeID, string msgText, SqlConnection conn, String SystemID)
        {
            string outMsg = "";
            //消息对象
            Message msg = new Message("6", sNodeID, tNodeID, msgText, "1", "2", ref conn, SystemID, "bjqejs_state");
            //创建消息对象
            OprMessage MsgObj = new OprMessage();
            if (MsgObj.WriteMsg(msg, ref conn, ref outMsg))
            {
                WriteLog("创建消息成功");
                outMsg = "success";
            }
            else
            {
                WriteLog("创建消息失败!错误信息：" + outMsg);
            }
            return outMsg;
        }

        /// <summary>
        /// Sends every data table for one A00 plus its attachment records and file contents, under
        /// event type "bjqejs_data". The batch holds 17 SELECTs: bjqejs01 to bjqejs14 filtered on
        /// A00, bjqejs_a00id_state filtered on recordid, then s_attachment_file and
        /// S_Attachment_File_XID filtered on XID.
        /// </summary>
        public static bool CreateMessageNormal(string sNodeID, string tNodeID, string strConn, string SystemID, string A00)
        {
            //读取指定表的数据
            string[] tableName = new string[] { "bjqejs01","bjqejs02","bjqejs03","bjqejs04","bjqejs05","bjqejs06","bjqejs07","bjqejs08","bjqejs09","bjqejs10","bjqejs11","bjqejs12","bjqejs13","bjqejs14","bjqejs_a00id_state" };
            System.Data.DataSet ds = new DataSet();
            string strSql = "";
            foreach (string strtable in tableName)
            {
                if (strtable.ToLower() == "bjqejs_a00id_state")
                {
                    strSql += " select * from " + strtable + " where recordid = '" + SqlValue(A00) + "'";
                }
                else
                {
                    strSql += " select * from " + strtable + " where A00 = '" + SqlValue(A00) + "'";
                }
            }
            SqlConnection gwgsconn = null;
            try
            {
                gwgsconn = new SqlConnection(strConn);
                WriteLog("当前创建消息的节点号为：[" + sNodeID + "]");
            }
            catch
            {
                WriteLog("初始化数据库连接的时候产生错误");
                return false;
            }
            // The attachment queries go last so that positions 0 to 14 still line up with
            // tableName; with 17 results, Count - 2 is 15 and Count - 1 is 16.
            strSql += @" SELECT s_attachment_file.* FROM s_attachment_file 
                LEFT JOIN dbo.S_Attachment_File_XID ON dbo.s_attachment_file.FID = dbo.S_Attachment_File_XID.FID 
                WHERE XID = '"+SqlValue(A00)+@"'";
            strSql += @" SELECT S_Attachment_File_XID.* FROM S_Attachment_File_XID WHERE XID = '"+SqlValue(A00)+@"'";
            ds = DataSource.ExecuteDataSet(gwgsconn, strSql);
            for (int i = 0; i < tableName.Length; i++)
            {
                ds.Tables[i].TableName = tableName[i];
            }
            // These two are named by counting from the end because the attachment tables are not
            // in tableName.
            ds.Tables[ds.Tables.Count - 2].TableName = "s_attachment_file";//最后两个表
            ds.Tables[ds.Tables.Count - 1].TableName = "S_Attachment_File_XID";
            // A separate query joining the catalog supplies the RelativePath of each attachment
            // for reading file bytes; its result is not added to the DataSet.
            string FileSql = @"SELECT * FROM dbo.s_attachment_file 
                LEFT JOIN dbo.S_Attachment_File_XID ON dbo.s_attachment_file.FID = dbo.S_Attachment_File_XID.FID
                LEFT JOIN dbo.s_attachment_catalog ON dbo.s_attachment_catalog.CID = dbo.s_attachment_file.CID
                WHERE XID = '" + SqlValue(A00) + @"'";
            DataTable dtFile = DataSource.ExecuteDataTable(gwgsconn, FileSql);
            // uploadFile has two string columns: the base64 file content and the relative path
            // that identifies it.
            DataTable dtNew = new DataTable("uploadFile");
            DataColumn col = new DataColumn("file");
            col.DataType = System.Type.GetType("System.String");
            dtNew.Columns.Add(col);
            DataColumn col2 = new DataColumn("RelativePath");
            col2.DataType = System.Type.GetType("System.String");
            dtNew.Columns.Add(col2);
            for (int i = 0; i < dtFile.Rows.Count; i++)
            {
                DataRow dr = dtFile.Rows[i];
                DataRow drNew = dtNew.NewRow();
                try
                {
                    // The file is read from the application base directory under "bin/" plus
                    // RelativePath and base64-encoded so binary content fits in the XML text.
                    drNew["file"] = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin/" + dr["RelativePath"].ToString())));
                }
                catch (Exception)
                {
                    // Any exception while reading stores an empty string instead, so one
                    // unreadable attachment does not stop the message.
                    drNew["file"] = "";
                }
                drNew["RelativePath"] = dr["RelativePath"];
                dtNew.Rows.Add(drNew);
            }
            // Added after the renaming, so it keeps its own name "uploadFile" and comes last in
            // the XML.
            ds.Tables.Add(dtNew);

            string msgText = ds.GetXml();
            string isFlag = IsCreateMsgNormal(sNodeID, tNodeID, msgText, gwgsconn, SystemID);
            if (isFlag != "success")
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// Same steps as the other helpers, with the event type fixed to "bjqejs_data"; only
        /// CreateMessageNormal calls it.
        /// </summary>
        private static String IsCreateMsgNormal(String sNodeID, String tNodeID, string msgText, SqlConnection conn, String SystemID)
        {
            string outMsg = "";
            //消息对象
            Message msg = new Message("6", sNodeID, tNodeID, msgText, "1", "2", ref conn, SystemID, "bjqejs_data");
            //创建消息对象
            OprMessage MsgObj = new OprMessage();
            if (MsgObj.WriteMsg(msg, ref conn, ref outMsg))
            {
                WriteLog("创建消息成功");
                outMsg = "success";
            }
            else
            {
                WriteLog("创建消息失败!错误信息：" + outMsg);
            }
            return outMsg;
        }
        /// <summary>
        /// Sends only the attachment records and file contents for one XID under event type
        /// "BJQEJS_file"; the steps match the attachment part of CreateMessageNormal.
        /// </summary>
        public static bool CreateMessagefile(string sNodeID, string tNodeID, string strConn, string SystemID, string XID)
        {
            //读取指定表的数据
            string[] tableName = new string[] { "s_attachment_file", "S_Attachment_File_XID" };
            System.Data.DataSet ds = new DataSet();
            string strSql = "";

            SqlConnection gwgsconn = null;
            try
            {
                gwgsconn = new SqlConnection(strConn);
                WriteLog("当前创建消息的节点号为：[" + sNodeID + "]");
            }
            catch
            {
                WriteLog("初始化数据库连接的时候产生错误");
                return false;
            }
            strSql += @" SELECT s_attachment_file.* FROM s_attachment_file 
                LEFT JOIN dbo.S_Attachment_File_XID ON dbo.s_attachment_file.FID = dbo.S_Attachment_File_XID.FID 
                WHERE XID = '" + SqlValue(XID) + @"'";
            strSql += @" SELECT S_Attachment_File_XID.* FROM S_Attachment_File_XID WHERE XID = '" + SqlValue(XID) + @"'";
            ds = DataSource.ExecuteDataSet(gwgsconn, strSql);

            // With exactly two SELECTs, Count - 2 and Count - 1 are the first and second result
            // tables.
            ds.Tables[ds.Tables.Count - 2].TableName = "s_attachment_file";//最后两个表
            ds.Tables[ds.Tables.Count - 1].TableName = "S_Attachment_File_XID";
            string FileSql = @"SELECT * FROM dbo.s_attachment_file 
                LEFT JOIN dbo.S_Attachment_File_XID ON dbo.s_attachment_file.FID = dbo.S_Attachment_File_XID.FID
                LEFT JOIN dbo.s_attachment_catalog ON dbo.s_attachment_catalog.CID = dbo.s_attachment_file.CID
                WHERE XID = '" + SqlValue(XID) + @"'";
            DataTable dtFile = DataSource.ExecuteDataTable(gwgsconn, FileSql);
            DataTable dtNew = new DataTable("uploadFile");
            DataColumn col = new DataColumn("file");
            col.DataType = System.Type.GetType("System.String");
            dtNew.Columns.Add(col);
            DataColumn col2 = new DataColumn("RelativePath");
            col2.DataType = System.Type.GetType("System.String");
            dtNew.Columns.Add(col2);
            for (int i = 0; i < dtFile.Rows.Count; i++)
            {
                DataRow dr = dtFile.Rows[i];
                DataRow drNew = dtNew.NewRow();
                try
                {
                    drNew["file"] = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin/" + dr["RelativePath"].ToString())));
                }
                catch (Exception)
                {
                    drNew["file"] = "";
                }
                drNew["RelativePath"] = dr["RelativePath"];
                dtNew.Rows.Add(drNew);
            }
            ds.Tables.Add(dtNew);

            string msgText = ds.GetXml();
            string isFlag = IsCreateMsgCommSuccess(sNodeID, tNodeID, msgText, gwgsconn, SystemID, "BJQEJS_file");
            if (isFlag != "success")
            {
                return false;
            }
            return true;

        }
        //转义SQL字符串值中的单引号
        private static string SqlValue(string value)
        {
            // Null stays null; concatenating null in C# adds nothing, so a null argument ends up
            // as the literal ''. Example: O'Neil becomes O''Neil.
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }
        //以方括号引用SQL标识符（表名、列名），各部分以"."分隔
        private static string SqlName(string name)
        {
            // Splitting on '.' happens before bracket handling, so "dbo.t1" becomes [dbo].[t1],
            // and a dot inside an already bracketed part is still treated as a separator.
            string[] parts = name.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                // An already bracketed part is unwrapped and its doubled ]] restored to ] first,
                // so quoting it again does not nest brackets: "[my]]t]" becomes my]t and then
                // [my]]t].
                if (part.Length >= 2 && part.StartsWith("[") && part.EndsWith("]"))
                {
                    part = part.Substring(1, part.Length - 2).Replace("]]", "]");
                }
                parts[i] = "[" + part.Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }
        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="logContent"></param>
        public static void WriteLog(string logContent)
        {
            // The log file sits in the process's current working directory, which can differ from
            // the application base directory used for attachments.
            string logFilePath = Directory.GetCurrentDirectory() + "\\";

            string logFileName = "RMJSDataManageLog.txt";

            string FilePath = "";
            string LogName = "";

            FilePath = logFilePath;
            LogName = logFileName;
            // FilePath and LogName were just given fixed non-empty values, so this check and the
            // empty-name check below always lead to the writing branch.
            if ((FilePath ?? "") != "")
            {
                logFilePath = FilePath;
            }
            try
            {
                if (LogName == "" || LogName == null)
                {
                }
                else
                {
                    if (!Directory.Exists(logFilePath))
                    {
                        Directory.CreateDirectory(logFilePath);
                    }

                    // Each entry gets the local time appended in the current culture's default
                    // format.
                    logContent = logContent + "(记录日志的当前时间为：" + DateTime.Now.ToLocalTime().ToString() + ")";
                    logFilePath = logFilePath + LogName;
                    Write(logFilePath, logContent);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a locked file, is caught here and only tagged on the
                // exception, which is then dropped, so logging never throws into the
                // message-building methods and that entry is lost.
                ex.Data["MyErr"] = "生成日志文件时产生错误";
            }
        }
        //写入数据
        static void Write(string path, string logContent)
        {
            // Appends to an existing file or creates a new one; FileShare.None means a second
            // writer opening the file at the same time gets an IOException, which WriteLog
            // swallows.
            FileStream fs;
            StreamWriter sw;

            if (File.Exists(path))
            {
                fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None);
            }
            else
            {
                fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None);
            }

            // Text is written in GB2312; disposing the writer also closes the underlying
            // FileStream.
            sw = new StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312"));
            try
            {
                // Each entry is preceded by a blank line.
                sw.WriteLine("");
                sw.WriteLine(logContent);
            }
            finally
            {
                if (sw != null)
                    sw.Dispose();
            }
        }
    }
}
