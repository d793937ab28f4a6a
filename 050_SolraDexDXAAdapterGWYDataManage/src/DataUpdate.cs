/*
 * Turns a message whose text is XML into database rows. DealData is the entry point and wraps
 * DealMessage. DealMessage loads the XML into a DataSet and acts only on "gwy_state" events: it
 * hands the DataSet to gwydealdata, then runs a cleanup stored procedure for the sending node.
 * gwydealdata walks each table, clears matching rows for that node, and builds INSERT text from
 * every row with columnCheck, QuoteName and EscapeSql, which it sends in batches through
 * MyDataSource. Every step reports progress and errors through the static WriteLog, which appends
 * to a text file in the current directory.
 */
using System;
using System.Text;
using SolraDex.DXA.Adapter.Common;
using System.Data;
using System.IO;
using System.Xml;
using System.Data.SqlClient;

namespace SolraDex.DXA.Adapter.GWYDataManage
{
    public class DataUpdate:IBIZDataUpdater
    {
        #region IBIZDataUpdater 成员
        /// <summary>
        /// Returns false whenever DealMessage throws, so the caller sees a failure without an
        /// exception. The error text goes only to the log.
        /// </summary>
        public bool DealData(Message msg, SqlConnection conn)
        {
            bool flag = false;
            try
            {
                flag = this.DealMessage(msg, conn);

            }
            catch (Exception e)
            {
                DataUpdate.WriteLog(e.Message);
              
            }
            return flag;
        }

      
        /// <summary>
        /// Message types other than "gwy_state" are parsed but otherwise ignored, and the method
        /// returns true for them.
        /// </summary>
        public bool DealMessage(Message msg, SqlConnection conn)
        {
            //解析消息,w完成数据更新操作
            DataUpdate.WriteLog("开始解析消息" );
            // Set to false if an insert fails. Every SQL failure below is caught and logged.
            bool flag = true;
            //截取XML数据解析为dataset
            DataSet ds = this.getXMLToDataSet(msg.MsgText);
            //根据消息类型，解析dataset 并执行sql
            if (msg.EventType == "gwy_state") //接收信息来源于公务员信息采集系统
            {              
                DataUpdate.WriteLog("开始拼装sql 执行插入");
                // gwydealdata returns the joined SQL of the batches that failed, so any non-empty
                // text means at least one batch did not go through.
                String sql = this.gwydealdata(ds, msg.SourceNodeId,conn);
                if (!string.IsNullOrEmpty(sql))
                    flag = false;
                string sql2 = "";
                // The procedure runs after the inserts whether or not they all succeeded. If it
                // fails, the error is only logged and the returned flag does not change.
                sql2 ="  exec dbo.[gwy_deletePersonAndUint] '"+EscapeSql(msg.SourceNodeId)+"'";
                try
                 {
                     MyDataSource ds2 = new MyDataSource();
                     ds2.sqlConnection = conn.ConnectionString;
                     ds2.ExecuteNonQuery(sql2);
                 }
                    catch(Exception sdg)
                 {
                     DataUpdate.WriteLog("数据同步后，执行的存储过程："+msg.SourceNodeId+"sql2语句："+sql2+"错误提示："+sdg.Message.ToString());
                 }
                
            }
            return flag;
        }
        /// <summary>
        /// Tables are handled in the order ReadXml produced them. Each DataTable name is used
        /// directly as the target table name, so the XML element names must match database tables
        /// and their child elements must match columns.
        /// </summary>
        public string gwydealdata(DataSet ds, string nodeid, SqlConnection conn)
        {
            
            string sql = "";
            string pkey = string.Empty;
            string sql2 = "";
            string sql3 ="";
            string failed = "";
            DataUpdate.WriteLog("数据表的ds.tables.count值:" + ds.Tables.Count);
            DataUpdate.WriteLog("conn.Database"+conn.Database);
            MyDataSource db = new MyDataSource();
            db.sqlConnection = conn.ConnectionString;
          
            // sql is shared across tables. It is empty whenever a new table starts, because the
            // flush after each row loop clears it on both success and failure.
            for (int i2 = 0; i2 < ds.Tables.Count; i2++)
            {
          DataTable dt = ds.Tables[i2];
            if ((dt.TableName.ToString().ToLower()=="s_review_result"))
            {
                
                try
                {
                    // Runs once per s_review_result table, before its rows are inserted. It
                    // removes this node's rows for the two fixed review IDs so that the incoming
                    // rows replace them.
                    sql2 = " delete from " + dt.TableName + " where nodeid = '" + EscapeSql(nodeid) + "' and ( reviewid='79D1D123-1841-4B41-8625-F5F130424CF1' or  reviewid='542B8245-9E3D-48C1-8EF4-06A32AE60952')   ";
                    DataUpdate.WriteLog("先清理垃圾数据s_review_result的,节点：" + nodeid + "sql1语句：" + sql2);
                    db.ExecuteNonQuery(sql2);

                  
                }
                catch (Exception sdg)
                {
                   DataUpdate.WriteLog("先清理垃圾数据s_review_result错误日志" + sdg.Message.ToString() + "sql语句：" + sql2);
                    
                }
                
            }

                //先清理垃圾数据a01_officerright_set
            if ((dt.TableName.ToString().ToLower() == "a01_officerright_set"))
            {

                try
                {
                    // Removes every a01_officerright_set row for the node before the new rows go
                    // in, so the node's rows in that table are fully replaced.
                    sql3 = " delete from " + dt.TableName +"  where nodeid='"+EscapeSql(nodeid)+"'";
                
                    db.ExecuteNonQuery(sql3);


                }
                catch (Exception sdg)
                {
                    DataUpdate.WriteLog("先清理垃圾数据a01_officerright_set错误日志" + sdg.Message.ToString() + "sql语句：" + sql3);

                }

            }



                for (int i = 0; i < dt.Rows.Count; i++)
                    {




                        DataUpdate.WriteLog("开始计数：" + i + "当前TableName：" + dt.TableName.ToString());
                        // For these three tables, a per-row DELETE keyed by PKey or A00 is put
                        // ahead of the row's INSERT in the same batch, so a resent row replaces
                        // its earlier copy. If a row lacks that column, the indexer throws, and
                        // the exception escapes to DealData.
                        if ((dt.TableName.ToString().ToLower()=="s_review_result_detail"))
                        {
                            pkey = dt.Rows[i]["PKey"].ToString();
                            sql = sql + " delete from " + dt.TableName + " where nodeid = '" + EscapeSql(nodeid) + "' and ( reviewid='79D1D123-1841-4B41-8625-F5F130424CF1' or  reviewid='542B8245-9E3D-48C1-8EF4-06A32AE60952') and PKey='" + EscapeSql(pkey) + "'  ";

                        }
                        if ((dt.TableName.ToString().ToLower()=="bap_datacheck_remind"))
                        {
                            pkey = dt.Rows[i]["A00"].ToString();
                          // Unlike the other two deletes, this one has no node filter. It matches
                          // on A00 and on the templates linked to the two fixed review IDs.
                          sql = sql + " delete from " + dt.TableName + " where a00='" +EscapeSql(pkey) + "' and  templateid in ( select templateid from s_review_template_r where reviewid='79D1D123-1841-4B41-8625-F5F130424CF1'  or reviewid='542B8245-9E3D-48C1-8EF4-06A32AE60952') ";
                        }

                        if ((dt.TableName.ToString().ToLower()=="a01_officerright_r"))
                        {
                            pkey = dt.Rows[i]["A00"].ToString();
                            sql = sql + " delete from " + dt.TableName + "  where a00='" + EscapeSql(pkey) + "' and nodeid='" + EscapeSql(nodeid) + "'";
                        }



                        // Column names come from the DataTable and are bracket-quoted, each
                        // followed by a comma. The trailing ",)" is trimmed just before sending.
                        sql = sql + " insert into " + QuoteName(dt.TableName) + " (";
                        for (int k = 0; k < dt.Columns.Count; k++)
                        {
                            sql = sql + QuoteName(dt.Columns[k].ColumnName) + ",";
                        }

                        sql += ") values ( ";
                        for (int k = 0; k < dt.Columns.Count; k++)
                        {
                            // Values are added in column order, each already quoted and followed
                            // by a comma, or NULL for empty text.
                            sql += this.columnCheck(dt.Rows[i][k].ToString());
                        }
                        sql += ") ";


                        //关注执行一次插入5条数据

                        if ((i % 5) == 0)
                        {
                            // Because the test is i % 5 == 0, the first row is sent alone and
                            // later batches hold five rows. With 12 rows, batches go out at i = 0
                            // (row 0), i = 5 (rows 1 to 5) and i = 10 (rows 6 to 10). Row 11 is
                            // left for the flush after the loop.
                            try
                            {
                                // Drops the comma before each closing parenthesis, in both the
                                // column list and the value list of every statement in the batch.
                                sql = sql.Replace(",)", ")");
                                DataUpdate.WriteLog("k计数" + i + " 执行插入操作，节点：" + nodeid + "sql语句：" + sql);
                                db.ExecuteNonQuery(sql);
                                sql = "";
                            }
                            catch (Exception sdg)
                            {
                                DataUpdate.WriteLog("k计数错误" + sdg.Message.ToString() + "sql语句：" + sql);
                                // A failed batch is kept in failed and cleared from sql, so later
                                // rows still go out in fresh batches.
                                failed += sql;
                                sql = "";
                            }
                        }


                    }
                    //大于5条，但是不是5的倍数的数据量执行sql添加到数据库
                    if ((sql != "") && (sql != null))
                    {
                        try
                        {
                            sql = sql.Replace(",)", ")");
                            DataUpdate.WriteLog("sql语句：" + sql);
                            db.ExecuteNonQuery(sql);
                            sql = "";


                        }
                        catch (Exception sdg)
                        {
                            DataUpdate.WriteLog(" 报错语句：" + sdg.Message.ToString());
                            failed += sql;
                            sql = "";

                        }
                    }
               
            }

            // Usually empty. It holds the text of any send that failed.
            return failed;
        }

        /// <summary>
        /// Turns one cell into SQL literal text with a trailing comma. A value ending in "+08:00"
        /// or "-12:00" keeps only its first 10 characters, so a timestamp shaped
        /// "yyyy-MM-ddTHH:mm:ss+08:00" becomes its "yyyy-MM-dd" part. An empty string becomes
        /// unquoted NULL; a missing cell reads as DBNull, whose text is also empty.
        /// </summary>
        public string columnCheck(string value)
        {
            if(value.EndsWith("+08:00"))
            {
                value = value.Substring(0,10);
            }
            else  if(value.EndsWith("-12:00"))
            {
                value = value.Substring(0,10);
            }
            else if(value=="")
            {
                return "NULL,";
            }
            value = value.Replace("'", "''");//如果有'将'替换为''
            // For example, it's becomes 'it''s', with the comma included.
            return ("'"+ value + "'"+","); 
        }

        /// <summary>
        /// ReadXml infers tables and columns from the element structure. DTDs are skipped and, with
        /// no resolver set, no external resources are fetched.
        /// </summary>
        public DataSet getXMLToDataSet(string getXML)
        {
            DataSet ds = new DataSet();
            StringReader sr = new StringReader(getXML);
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            XmlReader reader = XmlReader.Create(sr, settings);
            ds.ReadXml(reader);
            return ds;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' literal. Null is returned
        /// unchanged and then concatenates as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
                return null;
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Wraps a name in brackets and doubles any closing bracket, so a]b becomes [a]]b].
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Sets the submit state to newState for every unit in the node's periods for the given
        /// system that belong to catalog cid. On failure, a message and the SQL are attached to the
        /// exception's Data before it is rethrown.
        /// </summary>
        private void ChangeSubmitState(string cid, string preState, string newState, MyDataSource ds, string NodeID, string SystemID)
        {
            string sql = "";
            sql = "Update Stat_RptUnitSubmit set state='" + EscapeSql(newState) + "' where " + " Uid in (select Uid from                              Stat_RptUnits_Periods_R where Pid in (Select Pid from Stat_RptNodePeriods where Nodeid='" + EscapeSql(NodeID) + "' and Systemid='" + EscapeSql(SystemID) + "' and pid in (select pid                    from stat_rptPeriodscatalog_r where cid='" + EscapeSql(cid) + "')) )";
            try
            {
                MsgManage.WriteLog("执行的修改提交状态的语句是:" + sql);
                ds.ExecuteNonQuery(sql);
            }
            catch (Exception er)
            {
                er.Data["MyErr"] = "执行修改提交状态时出错";
                er.Data["MyErrSql"] = sql;
                throw er;
            }
        }
        /// <summary>
        /// True when Z_NodeTree has a row for the node whose isLocal is '1'. A NULL isLocal counts
        /// as '0'.
        /// </summary>
        private bool IsCurNodeLocal(string NodeID, MyDataSource ds)
        {
            bool flag = false;
            string checkSql = "Select * from Z_NodeTree where isnull(isLocal,'0')='1' and NodeiD = '" + EscapeSql(NodeID) + "'";
            if (ds.ExecuteQuery(checkSql).Rows.Count > 0)
                flag = true;
            return flag;
        }

        /// <summary>
        /// Decodes obj as Base64 and writes the bytes to path, after deleting any existing file and
        /// creating the parent folder. The folder is everything before the last slash or backslash.
        /// A path with neither makes Substring get a length of -1, which throws and leaves through
        /// the catch with MyErr set. Bad Base64 throws FormatException the same way, after the old
        /// file is already gone.
        /// </summary>
        public void MakeFileByString(string obj, string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
                //创建目录
                string DirectoryStr = path.Substring(0, Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\')));
                if (DirectoryStr != "" && !Directory.Exists(DirectoryStr))
                    Directory.CreateDirectory(DirectoryStr);

                byte[] Databytes = System.Convert.FromBase64String(obj);
                FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                BinaryWriter writer = new BinaryWriter(fs);
                for (int k = 0; k < Databytes.Length; k++)
                {
                    writer.Write(Databytes[k]);
                }
                writer.Flush();
                writer.Close();
            }
            catch (Exception er)
            {
                er.Data["MyErr"] = "从string生成文件时产生错误";
                throw er;
            }
        }

        #endregion

        #region 记录日志

        /// <summary>
        /// Appends the text plus the local time to GWYDataManageLog.txt in the process's current
        /// directory. Exceptions inside the try are caught and not rethrown, so a logging failure
        /// does not stop the data work.
        /// </summary>
        public static void WriteLog(string logContent)
        {
            string logPath = Directory.GetCurrentDirectory() + "\\";
            string logFile = "GWYDataManageLog.txt";
            string path = "";
            string file = "";
            file = logFile;
            path = logPath;
            if ((path + "") != "")
                logPath = path;

            try
            {
                if ((file == "") || (file == null))
                    return;
                if (!Directory.Exists(logPath))
                {
                    Directory.CreateDirectory(logPath);
                }
                logContent = logContent + "(记录日志的当前时间为：" + System.DateTime.Now.ToLocalTime().ToString() + ")";
                logPath = logPath + file;
                Write(logPath, logContent);
            }
            catch (Exception er)
            {
                er.Data["MyErr"] = "生成日志文件时产生错误";
                
            }
        }

        /// <summary>
        /// Opens the file with FileShare.None, so a second writer at the same moment gets an
        /// IOException; WriteLog swallows it and that entry is lost. Each entry is written in
        /// GB2312 after a blank line, and disposing the writer also closes the stream.
        /// </summary>
        private static void Write(string path, string logContent)
        {
            FileStream fs;
            StreamWriter sw;
            if (File.Exists(path))//已经存在
            {
                fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None);
            }
            else//未存在
            {
                fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None);
            }
            sw = new StreamWriter(fs, Encoding.GetEncoding("GB2312"));
            try
            {
                sw.WriteLine("");
                sw.WriteLine(logContent);

            }
            finally
            {
                if (sw != null)
                    sw.Dispose();
            }
        }

        #endregion

    }
}
