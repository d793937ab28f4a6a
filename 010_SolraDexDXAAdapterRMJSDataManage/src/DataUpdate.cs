/*
 * Turns a received message, whose text is an XML-serialized DataSet, into one batch of SQL chosen
 * by the message's event type, and runs that batch through MyDataSource using the connection
 * string of the supplied connection. DealData is the entry point: it calls DealMessage, writes any
 * exception's message to a text log in the working directory, and then returns false. Each builder
 * walks the DataSet's tables, deletes rows by a key taken from the message, and re-inserts every
 * received row, quoting names with sqlName and values with sqlValue or columnCheck. Tables named
 * uploadFile are not turned into SQL; they are written to disk as base64-decoded files under the
 * portal directory, and portalFilePath checks each path. For some event types, stored procedure
 * calls are appended to the batch, depending on whether the message's physical node id equals a
 * fixed id.
 */
using System;
using System.Data.SqlClient;
using System.Data;

using System.IO;
using System.Text;

// 引用DXA
using SolraDex.DXA.Adapter.Common;

namespace SolraDex.DXA.Adapter.RMJSDataManage
{
    /// <summary>
    /// 由DXA接收器使用的业务处理接口的实现类
    /// </summary>
    public class DataUpdate : DXA.Adapter.Common.IBIZDataUpdater
    {
        /// <summary>
        /// 由DXA回调此方法
        /// </summary>
        /// <param name="msg">初始消息</param>
        /// <param name="conn">事务连接</param>
        /// <returns>true:继续投递,false:放弃当前节点投递</returns>
        public bool DealData(Message msg, SqlConnection conn)
        {
            // result starts false, so a thrown exception yields false, which tells the caller to
            // give up delivery at the current node.
            bool result = false;
            // 处理业务消息
            try
            {
               result= DealMessage(msg, conn);
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so DealData itself never throws an
                // exception that comes from DealMessage.
                WriteLog(e.Message);
            }
            return result;
        }
        /// <summary>
        /// Parses msg.MsgText once and then dispatches on EventType. The first three comparisons
        /// are case-sensitive, and the later ones lower-case EventType first. An unmatched event
        /// type runs no SQL and still returns true. Exceptions from parsing, from building the SQL
        /// or from executing it all propagate to the caller.
        /// </summary>
        public bool DealMessage(Message msg, SqlConnection conn)
        {
            // Nothing in this method sets result to false, so a failure shows up only as a thrown
            // exception.
            bool result = true;
            // Parsing happens before the event type is checked, so malformed XML throws even for
            // event types that have no branch.
            DataSet myData = getXMLToDataSet(msg.MsgText);
            #region 正常更新
            if (msg.EventType == "bjqejs_data")    //普通数据
            {
                System.Threading.Thread.Sleep(10000);
                    string sql = normalUpdate(myData);
                    // The node id is upper-cased before the comparison. When it differs from the
                    // fixed id, a call to the person condition-check procedure is appended for the
                    // A00 in the first row of the first table. That call runs in the same batch,
                    // after the deletes and inserts.
                    if (msg.PhysicalNodeId.ToUpper() != "21A915BD-E0EF-4C83-9D55-E4B3EE4E79CA")
                    {
                        sql = sql + " exec dbo.GBRMJS_SYN_ProcessConditionCheck_ByPerson @A00 = '" + sqlValue(myData.Tables[0].Rows[0]["A00"].ToString()) + "',@nodeid='5D877897-FD3E-44AC-9096-D3FA9A948CA7'";

                    }
                    // MyDataSource opens its own connection from conn's connection string, so the
                    // batch runs on that new connection and not on conn itself.
                    MyDataSource mds = new MyDataSource();
                    mds.sqlConnection = conn.ConnectionString;
                    mds.ExecuteNonQuery(sql);
            }
            #endregion
            else if (msg.EventType == "bjqejs_state")     //开户状态
            {
                // For state events, the key is the recordid in the first row of the first table.
                // specialUpdate uses it for its deletes, and it is also passed as @A00 to the
                // appended procedure.
                string sql = specialUpdate(myData);
                if (msg.PhysicalNodeId.ToUpper() != "21A915BD-E0EF-4C83-9D55-E4B3EE4E79CA")
                {
                    sql = sql + " exec dbo.GBRMJS_SYN_ProcessConditionCheck_ByPerson @A00 = '" + sqlValue(myData.Tables[0].Rows[0]["recordid"].ToString()) + "',@nodeid='5D877897-FD3E-44AC-9096-D3FA9A948CA7'";

                }
                MyDataSource mds = new MyDataSource();
                mds.sqlConnection = conn.ConnectionString;
                mds.ExecuteNonQuery(sql);
            }
            else if (msg.EventType == "bjqejs_sh") //自查报告上报  提交使得流程状态改变   
            {
                // SHUpdate deletes and re-inserts rows by A00_id and conditionid. The flow-state
                // procedure then runs in the same batch, with the message's NodeList passed as
                // @nodeid.
                string sql = SHUpdate(myData);//  自查报告上报的时候需要先删除state表中所有和a00_id 这条记录有关的记录。然后往里面插置新纪录。
                sql += " EXEC RMJS_CreateData4A00_Flow_State_r @A00 ='" + sqlValue(myData.Tables[0].Rows[0]["A00_id"].ToString()) + "',@nodeid='" + sqlValue(msg.NodeList) +"'";
                MyDataSource mds = new MyDataSource();
                mds.sqlConnection = conn.ConnectionString;
                mds.ExecuteNonQuery(sql);
            }
            else  if (msg.EventType == "bjqejs_comm")
            {
                // Common tables are replaced table by table, and no procedure call is appended.
                string sql = CommUpdate(myData);
                MyDataSource mds = new MyDataSource();
                mds.sqlConnection = conn.ConnectionString;
                mds.ExecuteNonQuery(sql);
            }
            else if (msg.EventType.ToLower() == "bjqejs_xuanbarenyong")
            {
                // Rows are replaced by the B00 and batchid taken from the first row of the first
                // table.
                string sql = XBRYUpdate(myData);
                MyDataSource mds = new MyDataSource();
                mds.sqlConnection = conn.ConnectionString;
                mds.ExecuteNonQuery(sql);
            }
            else if (msg.EventType.ToLower() == "bjqejs_sh_infosh")
            {
                string sql = infoshUpdate(myData);
                // This applies only when the physical node id equals the fixed id. BJQEJS_SH rows
                // whose matching InfoSH record has RectificationState '07' are copied into the
                // history table, then deleted, and then the light-flow procedure runs. Because
                // this SQL follows infoshUpdate's output in the same batch, the join sees the
                // InfoSH rows that were just inserted.
                if (msg.PhysicalNodeId.ToUpper() == "21A915BD-E0EF-4C83-9D55-E4B3EE4E79CA")
                {
                    string historySql = @" INSERT INTO dbo.BJQEJS_SH_HISTORY ( RecordID,A00_ID,ConditionID,CheckTime,nodeid,delTime,delnote,changeTime,changeNote,GANBUCHUADVICE) 
                                SELECT BJQEJS_SH.RecordID,A00_ID,BJQEJS_SH.ConditionID,CheckTime,nodeid,GETDATE(),NULL,NULL,NULL,NULL	FROM BJQEJS_SH 
                                INNER JOIN dbo.BJQEJS_SH_InfoSH ON dbo.BJQEJS_SH.A00_ID=dbo.BJQEJS_SH_InfoSH.a00 
                                AND dbo.BJQEJS_SH.ConditionID=dbo.BJQEJS_SH_InfoSH.conditionid AND dbo.BJQEJS_SH_InfoSH.RectificationState='07'
                                WHERE BJQEJS_SH.A00_id='{0}'  AND BJQEJS_SH.nodeid= '{1}' 
                                DELETE BJQEJS_SH FROM BJQEJS_SH INNER JOIN dbo.BJQEJS_SH_InfoSH ON dbo.BJQEJS_SH.A00_ID=dbo.BJQEJS_SH_InfoSH.a00 
                                AND dbo.BJQEJS_SH.ConditionID=dbo.BJQEJS_SH_InfoSH.conditionid AND dbo.BJQEJS_SH_InfoSH.RectificationState='07'
                                WHERE A00_id='{0}' AND nodeid= '{1}'";
                    // {0} is the escaped A00 from the first row and {1} is the escaped NodeList.
                    // Each placeholder appears twice, and string.Format fills every occurrence.
                    historySql = string.Format(historySql, sqlValue(myData.Tables[0].Rows[0]["A00"].ToString()), sqlValue(msg.NodeList));
                    sql = sql + historySql;
                    sql += " EXEC RMJS_CreateData4A00_Flow_light_r @A00 ='" + sqlValue(myData.Tables[0].Rows[0]["A00"].ToString()) + "',@nodeid='" + sqlValue(msg.NodeList) + "'";
                }
                MyDataSource mds = new MyDataSource();
                mds.sqlConnection = conn.ConnectionString;
                mds.ExecuteNonQuery(sql);
            }
            else if (msg.EventType.ToLower() == "bjqejs_file")
            {
                // fileUpdate writes the uploadFile rows to disk while it builds the SQL, so those
                // files already exist even if the later SQL fails.
                string sql = fileUpdate(myData);
                MyDataSource mds = new MyDataSource();
                mds.sqlConnection = conn.ConnectionString;
                mds.ExecuteNonQuery(sql);
            }
            return result;
        }

        #region 信息审核写数据8wsdf
        /// <summary>
        /// Only the table named bjqejs_sh_infosh (compared without case) is used, and all other
        /// tables are ignored. Each of its rows gets a delete by that row's a00 and conditionid,
        /// followed by an insert of all its columns. Returns an empty string when the table is
        /// absent.
        /// </summary>
        public string infoshUpdate(DataSet ds)
        {
            string sql = "";
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                DataTable dt = ds.Tables[i];

                if (dt.TableName.ToLower() == "bjqejs_sh_infosh")
                {
                    for (int m = 0; m < dt.Rows.Count; m++)
                    {
                        // The table name goes into the SQL exactly as received, while the column
                        // names go through sqlName.
                        sql = sql + " delete from  " + dt.TableName + " where a00='" + sqlValue(dt.Rows[m]["A00"]) + "' and conditionid='" + sqlValue(dt.Rows[m]["conditionid"]) + "'";
                        sql = sql + " insert into " + dt.TableName + " (";


                        // Every column name is followed by a comma, for example
                        // "[a00],[conditionid],". The later ",)" replacement removes the last
                        // comma.
                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            sql = sql + sqlName(dt.Columns[n].ColumnName) + ",";
                        }
                        sql = sql + ") values ( ";


                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            // columnCheck returns each value with its own trailing comma, or NULL
                            // followed by a comma for an empty value.
                            sql += columnCheck(dt.Rows[m][n].ToString());
                        }

                        sql += ") ";
                    }
                }
                // Replacing ",)" with ")" closes both lists. For example, "insert into T
                // ([a],[b],) values ( 'x','y',) " becomes "([a],[b]) values ( 'x','y')". Running
                // the replacement again on each pass of the loop changes nothing that is already
                // fixed.
                sql = sql.Replace(",)", ")");
            }
            return sql;

        }

        #endregion
        #region 一般通讯数据表更新
        /// <summary>
        /// Each table gets one delete, followed by inserts for all of its rows. A table with no
        /// rows throws on Rows[0].
        /// </summary>
        public string CommUpdate(DataSet ds)
        {
            string sql = "";
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                DataTable dt = ds.Tables[i];
                // The flow table is cleared of every row with the nodetype of its first row, so
                // the rows received for that node type replace the old ones completely.
                if (dt.TableName.ToLower() == "bjqejs_eventtype_nodetype_flow") //特殊处理
                {
                    string nodetype = dt.Rows[0]["nodetype"].ToString();
                    sql = sql + " delete from " + dt.TableName + " where nodetype='" + sqlValue(nodetype) + "'";

                }
                else
                {
                    // Every other table is cleared where its first column equals the first row's
                    // value in that column. For example, if the first column is recordid and the
                    // first row has 'R1', only rows with recordid 'R1' are deleted before all
                    // received rows are inserted.
                    string firstColumnName = dt.Columns[0].ColumnName;
                    string firstColumnValue = dt.Rows[0][firstColumnName].ToString();

                    sql = sql + " delete from " + sqlName(dt.TableName) + " where 1=1 and " + sqlName(firstColumnName) + "='" + sqlValue(firstColumnValue) + "'";
                }
                for (int m = 0; m < dt.Rows.Count; m++)
                {
                    sql = sql + " insert into " + sqlName(dt.TableName) + " (";
                    for (int n = 0; n < dt.Columns.Count; n++)
                    {
                        sql = sql + sqlName(dt.Columns[n].ColumnName) + ",";
                    }
                    sql = sql + ") values ( ";

                    for (int n = 0; n < dt.Columns.Count; n++)
                    {
                        sql += columnCheck(dt.Rows[m][n].ToString());
                    }
                    sql += ") ";
                }

            }
            // Removes the trailing comma from every column list and values list in the batch at
            // once.
            sql = sql.Replace(",)", ")");

            return sql;
        }
        #endregion

        #region 自查信息更新  SH
        /// <summary>
        /// A00_id and conditionid are read once from the first row of the first table, and every
        /// table in the DataSet is deleted by that pair. So every table must have both columns in
        /// the database.
        /// </summary>
        public string SHUpdate(DataSet ds)
        {
            string sql = "";
            string A00_id = ds.Tables[0].Rows[0]["A00_id"].ToString();
            string conditionid = ds.Tables[0].Rows[0]["conditionid"].ToString();
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                DataTable dt = ds.Tables[i];
                sql = sql + " delete from " + sqlName(dt.TableName) + " where a00_id = '" + sqlValue(A00_id) + "' and conditionid='" + sqlValue(conditionid) + "'";
                // When the first row of bjqejs_sh has conditionlevel "0", that table is only
                // cleared and not re-inserted. The continue skips this table only, and later
                // tables are still processed.
                if (dt.TableName.ToString().ToLower() == "bjqejs_sh" && dt.Rows[0]["conditionlevel"].ToString() == "0")
                {
                    continue;
                }
                for (int m = 0; m < dt.Rows.Count; m++)
                {
                    sql = sql + " insert into " + sqlName(dt.TableName) + " (";
                    for (int n = 0; n < dt.Columns.Count; n++)
                    {
                        sql = sql + sqlName(dt.Columns[n].ColumnName) + ",";
                    }
                    sql = sql + ") values ( ";
                    for (int n = 0; n < dt.Columns.Count; n++)
                    {
                        sql += columnCheck(dt.Rows[m][n].ToString());
                    }
                    sql += ") ";
                }

            }
            sql = sql.Replace(",)", ")");
            return sql;
        } 
        #endregion
        #region 选拔人员更新
        /// <summary>
        /// Same delete-then-insert pattern, keyed by B00 and batchid from the first row of the
        /// first table. Every table in the DataSet is cleared by that pair.
        /// </summary>
        public string XBRYUpdate(DataSet ds)
        {
            string sql = "";
            string B00 = ds.Tables[0].Rows[0]["B00"].ToString();
            string batchid = ds.Tables[0].Rows[0]["batchid"].ToString();
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                DataTable dt = ds.Tables[i];
                sql = sql + " delete from " + sqlName(dt.TableName) + " where b00 = '" + sqlValue(B00) + "' and batchid='" + sqlValue(batchid) + "'";
                for (int m = 0; m < dt.Rows.Count; m++)
                {
                    sql = sql + " insert into " + sqlName(dt.TableName) + " (";
                    for (int n = 0; n < dt.Columns.Count; n++)
                    {
                        sql = sql + sqlName(dt.Columns[n].ColumnName) + ",";
                    }
                    sql = sql + ") values ( ";
                    for (int n = 0; n < dt.Columns.Count; n++)
                    {
                        sql += columnCheck(dt.Rows[m][n].ToString());
                    }
                    sql += ") ";
                }

            }
            sql = sql.Replace(",)", ")");
            return sql;
        }
        #endregion
        #region End   特殊更新
        /// <summary>
        /// recordid is read from the first row of the first table. bjqejs_sh_history is cleared
        /// where a00_id equals that recordid, and nothing is inserted into it. Every other table is
        /// cleared by recordid and then has all its received rows inserted.
        /// </summary>
        public string specialUpdate(DataSet ds)
        {
            string sql = "";
            string recordid = ds.Tables[0].Rows[0]["recordid"].ToString();//a00_id state
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                DataTable dt = ds.Tables[i];
                if (dt.TableName.ToString().ToLower() == "bjqejs_sh_history")
                {
                    sql = sql + " delete from " + dt.TableName + " where a00_id = '" + sqlValue(recordid) + "'";
                }
                else
                {
                    sql = sql + " delete from " + sqlName(dt.TableName) + " where recordid = '" + sqlValue(recordid) + "'";
                    for (int m = 0; m < dt.Rows.Count; m++)
                    {

                        sql = sql + " insert into " + sqlName(dt.TableName) + " (";
                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            sql = sql + sqlName(dt.Columns[n].ColumnName) + ",";
                        }
                        sql = sql + ") values ( ";
                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            sql += columnCheck(dt.Rows[m][n].ToString());
                        }
                        sql += ") ";
                    }
                }

            }
            sql = sql.Replace(",)", ")");
            return sql;
        }
        #endregion
        #region  正常更新
        /// <summary>
        /// a00 is read from the first row of the table named bjqejs01, so the DataSet must contain
        /// that table. The batch starts with a space, so it is never empty. The first table-name
        /// comparison ignores case, and the others need an exact match.
        /// </summary>
        public string normalUpdate(DataSet ds)
        {
            string sql = " ";
            string a00 = ds.Tables["bjqejs01"].Rows[0]["A00"].ToString();
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                DataTable dt = ds.Tables[i];
                if (dt.TableName.ToLower() == "bjqejs_a00id_state")
                {
                    sql = sql + " delete from " + dt.TableName + " where recordid = '" + sqlValue(a00) + "'";

                    sql = sql + " insert into " + dt.TableName + " (";
                    for (int n = 0; n < dt.Columns.Count; n++)
                    {
                        sql = sql + sqlName(dt.Columns[n].ColumnName) + ",";
                    }
                    sql = sql + ") values ( ";
                    for (int n = 0; n < dt.Columns.Count; n++)
                    {
                        // Only the first row of the state table is inserted, and any further rows
                        // in it are not written.
                        sql += columnCheck(dt.Rows[0][n].ToString());
                    }
                    sql += ") ";
                }
                else if (dt.TableName == "s_attachment_file")
                {
                    // Attachment rows are replaced one at a time, each by its own FID.
                    for (int m = 0; m < dt.Rows.Count; m++)
                    {
                        sql = sql + " delete from " + dt.TableName + " where FID = '" + sqlValue(dt.Rows[m]["FID"]) + "'";

                        sql = sql + " insert into " + dt.TableName + " (";
                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            sql = sql + sqlName(dt.Columns[n].ColumnName) + ",";
                        }
                        sql = sql + ") values ( ";
                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            sql += columnCheck(dt.Rows[m][n].ToString());
                        }
                        sql += ") ";
                    }
                }
                else if (dt.TableName == "S_Attachment_File_XID")
                {
                    // All attachment links for this A00 are deleted once, before any of the
                    // received links are inserted.
                    sql = sql + " delete from " + dt.TableName + " where XID = '" + sqlValue(a00) + "'";
                    for (int m = 0; m < dt.Rows.Count; m++)
                    {

                        sql = sql + " insert into " + dt.TableName + " (";
                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            sql = sql + sqlName(dt.Columns[n].ColumnName) + ",";
                        }
                        sql = sql + ") values ( ";
                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            sql += columnCheck(dt.Rows[m][n].ToString());
                        }
                        sql += ") ";
                    }
                }
                else if (dt.TableName == "uploadFile")//保存文件类型
                {
                    for (int m = 0; m < dt.Rows.Count; m++)
                    {
                        // The file column holds base64 content. RelativePath is resolved under the
                        // portal directory, and the file is written at once while the SQL is still
                        // being built.
                        MakeFileByString(dt.Rows[m]["file"].ToString(), portalFilePath(dt.Rows[m]["RelativePath"].ToString()));
                    }
                }
                else
                {
                    // Every remaining table is cleared by its A00 column and refilled with all
                    // received rows, so each such table must have an A00 column.
                    sql = sql + " delete from " + dt.TableName + " where A00 = '" + sqlValue(a00) + "'";
                    for (int m = 0; m < dt.Rows.Count; m++)
                    {

                        sql = sql + " insert into " + dt.TableName + " (";
                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            sql = sql + sqlName(dt.Columns[n].ColumnName) + ",";
                        }
                        sql = sql + ") values ( ";
                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            sql += columnCheck(dt.Rows[m][n].ToString());
                        }
                        sql += ") ";
                    }

                }
            }
            sql = sql.Replace(",)", ")");
            return sql;
        }
        #endregion 

        #region 文件更新
        /// <summary>
        /// Handles only the two attachment tables and uploadFile, and ignores all other tables.
        /// Unlike normalUpdate, S_Attachment_File_XID rows are deleted one at a time by each row's
        /// own XID.
        /// </summary>
        public string fileUpdate(DataSet ds)
        {
            string sql = " ";
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                DataTable dt = ds.Tables[i];
                if (dt.TableName == "s_attachment_file")
                {
                    for (int m = 0; m < dt.Rows.Count; m++)
                    {
                        sql = sql + " delete from " + dt.TableName + " where FID = '" + sqlValue(dt.Rows[m]["FID"]) + "'";

                        sql = sql + " insert into " + dt.TableName + " (";
                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            sql = sql + sqlName(dt.Columns[n].ColumnName) + ",";
                        }
                        sql = sql + ") values ( ";
                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            sql += columnCheck(dt.Rows[m][n].ToString());
                        }
                        sql += ") ";
                    }
                }
                else if (dt.TableName == "S_Attachment_File_XID")
                {
                    for (int m = 0; m < dt.Rows.Count; m++)
                    {
                        sql = sql + " delete from " + dt.TableName + " where XID = '" + sqlValue(dt.Rows[m]["XID"]) + "'";

                        sql = sql + " insert into " + dt.TableName + " (";
                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            sql = sql + sqlName(dt.Columns[n].ColumnName) + ",";
                        }
                        sql = sql + ") values ( ";
                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            sql += columnCheck(dt.Rows[m][n].ToString());
                        }
                        sql += ") ";
                    }
                }
                else if (dt.TableName == "uploadFile")//保存文件类型
                {
                    for (int m = 0; m < dt.Rows.Count; m++)
                    {
                        MakeFileByString(dt.Rows[m]["file"].ToString(), portalFilePath(dt.Rows[m]["RelativePath"].ToString()));
                    }
                }
            }
            sql = sql.Replace(",)", ")");
            return sql;
        }

        #endregion 

        /// <summary>
        /// 组合门户目录下的文件路径，路径须位于门户目录之内
        /// </summary>
        private string portalFilePath(string relativePath)
        {
            // Returns the combined path, but checks its fully resolved form against the portal
            // root. For example, with root C:\portal and "..\x.txt", the resolved path is
            // C:\x.txt, which lies outside the root and throws.
            string basePath = ConfigInfo.Bapportal;
            // If relativePath is rooted, Path.Combine returns it unchanged, so the check below is
            // what rejects absolute paths outside the root.
            string combined = Path.Combine(basePath, relativePath);
            // When the root is empty, the current directory is used for the check. A separator is
            // appended so that a sibling such as C:\portal2 does not pass as lying inside
            // C:\portal.
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(combined);
            if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("附件路径不在门户目录之内: " + relativePath);
            }
            return combined;
        }

        #region  String转xml操作
        /// <summary>
        /// Formats one value as a SQL literal followed by a comma. A value ending in "+08:00" or
        /// "-12:00" is cut to its first 10 characters, so a value like "yyyy-MM-ddTHH:mm:ss+08:00"
        /// becomes 'yyyy-MM-dd'. Such a value shorter than 10 characters throws.
        /// </summary>
        public string columnCheck(string value)
        {
            if (value.EndsWith("+08:00"))//转成date
            {
                value = value.Substring(0, 10);
            }
            else if (value.EndsWith("-12:00"))//转成datetime
            {
                value = value.Substring(0, 10);
            }
            else if (value == "")
            {
                // An empty string becomes an unquoted NULL. A DBNull cell also reaches this case,
                // because its ToString returns an empty string.
                return "NULL,";
            }
            value = value.Replace("'", "''");
            return "'" + value + "',";
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        private string sqlValue(object value)
        {
            // Convert.ToString turns null into an empty string. Single quotes are doubled, so
            // O'Brien becomes O''Brien and can sit inside a quoted literal.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 以方括号引用SQL标识符
        /// </summary>
        private string sqlName(string name)
        {
            // Closing brackets are doubled before wrapping, so the name a]b becomes [a]]b].
            return "[" + name.Replace("]", "]]") + "]";
        }

        #endregion

        /// <summary>
        /// Table names in the resulting DataSet come from the XML element names, and the update
        /// methods dispatch on those names.
        /// </summary>
        public DataSet getXMLToDataSet(string getXML)
        {
            DataSet result = new DataSet();
            StringReader strReader = new StringReader(getXML);
            result.ReadXml(strReader);
            return result;
        }

        #region 一系列定制的操作
        /// <summary>
        /// 将修改状态提交的-添加到XML文件中,并进行状态的更改。
        /// </summary>
        /// <param name="preState"></param>
        /// <param name="newState"></param>
        private void ChangeSubmitState(string cid, string preState, string newState, MyDataSource ds, string NodeID, string SystemID)
        {
            // Sets state to newState in Stat_RptUnitSubmit for units linked to the periods of the
            // given node and system that belong to catalog cid. The statement is logged before it
            // runs.
            string UpdateSQL = "";
            UpdateSQL = "Update Stat_RptUnitSubmit set state='" + sqlValue(newState) + "' where  Uid in (select Uid from " +
                        " Stat_RptUnits_Periods_R where Pid in (Select Pid from Stat_RptNodePeriods where Nodeid='" + sqlValue(NodeID) + "' and Systemid='" + sqlValue(SystemID) + "' and pid in (select pid" +
                 "                    from stat_rptPeriodscatalog_r where cid='" + sqlValue(cid) + "')) )";


            try
            {
                MsgManage.WriteLog("执行的修改提交状态的语句是:" + UpdateSQL);
                ds.ExecuteNonQuery(UpdateSQL);
            }
            catch (Exception err)
            {
                // The failing SQL and a description are attached to the exception's Data before it
                // is thrown again.
                err.Data["MyErr"] = "执行修改提交状态时出错";
                err.Data["MyErrSql"] = UpdateSQL;
                throw err;
            }
        }
        /// <summary>
        /// 判断该节点是不是当前节点
        /// </summary>
        /// <param name="NodeID"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        private bool IsCurNodeLocal(string NodeID, MyDataSource ds)
        {
            // Returns true when Z_NodeTree has a row for this NodeID whose isLocal is '1'. A null
            // isLocal counts as '0'.
            bool flag = false;
            string checkLocalSql = "Select * from Z_NodeTree where isnull(isLocal,'0')='1' and NodeiD = '" + sqlValue(NodeID) + "'";

            if (ds.ExecuteQuery(checkLocalSql).Rows.Count > 0)
            {
                flag = true;
            }
            return flag;
        }
        #endregion


        #region 文件生成方法

        /// <summary>
        /// Replaces the file at path with the base64-decoded contents of obj, creating the parent
        /// directory if needed. Any failure is rethrown with a description added to its Data.
        /// </summary>
        public void MakeFileByString(string obj, string path)//从string生成文件
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                // The directory is everything before the last / or \. A path with neither
                // separator gives a length of -1 to Substring, which throws.
                string DirPath = path.Substring(0, Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\')));

                if (DirPath != "" && !Directory.Exists(DirPath))
                {
                    Directory.CreateDirectory(DirPath);
                }
                // Invalid base64 throws here, after any existing file has already been deleted.
                byte[] bytes = Convert.FromBase64String(obj);
                FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                BinaryWriter bw = new BinaryWriter(fs);
                for (int i = 0; i < bytes.Length; i++)
                {
                    bw.Write(bytes[i]);
                }
                bw.Flush();
                // Closing the writer also closes the underlying FileStream.
                bw.Close();

            }
            catch (Exception ex)
            {
                ex.Data["MyErr"] = "从string生成文件时产生错误";
                throw ex;
            }
        }
        #endregion
        #region 记录日志方法
        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="logContent">需要记录的日志内容</param>
        /// <returns></returns>
        public static void WriteLog(string logContent)
        {
            // The log file is RMJSDataManageLog.txt in the current working directory. A timestamp
            // is appended to each entry.
            string path = Directory.GetCurrentDirectory() + "\\";
            string filename = "RMJSDataManageLog.txt";
            #region 设置文件路径和路径
            string mPath = "";
            string mFileName = "";
            mPath = path;
            mFileName = filename;
            // mPath and mFileName are set from the same constants, so path and filename stay as
            // they were set above.
            if ((mPath ?? "") != "")
            {
                path = mPath;
            }
            #endregion
            try
            {

                if (mFileName == "" || mFileName == null)
                {

                }
                else
                {

                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    logContent = logContent + "(记录日志的当前时间为：" + DateTime.Now.ToLocalTime().ToString() + ")";
                    path += mFileName;

                    Write(path, logContent);
                }

            }
            catch (Exception ex)
            {
                // The exception is caught and not rethrown, so a logging failure never reaches
                // DealData's caller.
                ex.Data["MyErr"] = "生成日志文件时产生错误";
            }
        }

        /// <summary>
        /// 内部函数用于是记录日志到文件
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="logContent">日志内容</param>
        private static void Write(string path, string logContent)
        {
            // Appends to the file if it exists and creates it otherwise. FileShare.None makes a
            // second writer at the same moment fail with an exception, which WriteLog swallows.
            FileStream fs;
            if (File.Exists(path))
            {
                fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None);
            }
            else
            {
                fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None);
            }
            using (StreamWriter mStreamWriter = new StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312")))
            {
                // Each entry is preceded by a blank line. Disposing the StreamWriter also closes
                // fs.
                mStreamWriter.WriteLine("");
                mStreamWriter.WriteLine(logContent);
            }
        } 
        #endregion
    }

}
