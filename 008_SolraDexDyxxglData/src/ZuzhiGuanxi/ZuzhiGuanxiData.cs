/*
 * Records moves of people, keyed by a00, between party organisations in SQL Server and queues
 * matching replication messages. Most public operations open their own connection from the
 * DBConStr app setting and do their writes in one SqlTransaction. They run the SynA01, SYNC03 or
 * SYNBJJC03 stored procedures through Exec, commit, and only then hand a SendParaObj batch of
 * table entries and procedure calls to SendSingleBag, when ObbevikCommon.CheckRuleOfCurrentNode
 * allows it. The c03, BJJC03, T_TransferPerson and node-history helpers take the caller's
 * connection and transaction so they join its unit of work, while lookups go through QueryScalar
 * and QueryTable on separate connections outside it. Results are strings: "" or null for success,
 * "true" or "false" for batch moves, or the person's a0101 on failure, and the session key NODE_ID
 * means every entry point needs a live HttpContext.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.Dyxxgl.Data.Person;
using System.Data.Common;
namespace SolraDex.Dyxxgl.Data.ZuzhiGuanxi
{
    /// <summary>
    ///ZuzhiGuanxiData 的摘要说明
    /// </summary>
	public class ZuzhiGuanxiData
	{


        /// <summary>
        /// 同一节点内组织变动（党组织没有变化）
        /// </summary>
        /// <param name="a00"></param>
        /// <param name="newOrgan"></param>
        /// <returns></returns>
        public static string MoveInSameOrgan(string a00, string newOrgan)
        {
            // Changes one person's BJXA0112 to newOrgan and runs SynA01, both in one transaction.
            // It returns "" on success and the person's a0101 value on failure. The connection is
            // opened before the try block, so a failure to open reaches the caller as an exception
            // instead of producing a name.
            SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]);
            SqlTransaction objTransaction = null;
            objConnection.Open();
            try
            {
                objTransaction = objConnection.BeginTransaction();
                string str = "update dbo.A01 set BJXA0112 = @newOrgan where A00 = @a00";
                SqlCommand cmd = new SqlCommand(str, objConnection, objTransaction);
                AddParameter(cmd, "@newOrgan", newOrgan);
                AddParameter(cmd, "@a00", a00);
                cmd.ExecuteNonQuery();

                // SynA01 runs on the same connection and transaction as the update, so its effects
                // commit or roll back together with it. Exec needs a00 to parse as a Guid.
                Exec(a00, "SynA01", objConnection, objTransaction);
                objTransaction.Commit();//数据库提交
                // Replication is queued only after Commit and inside its own empty catch. A
                // missing NODE_ID session value or a send error therefore cannot roll back the
                // saved change or alter the "" result.
                try
                {
                    SendParaObj objSend = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), null, 2000);
				    tableSendObj objABC = new tableSendObj(a00, "A01", EnumCommon.HandleTypes.Update);
				    objSend.Addtable(objABC);
				    // The same procedure call is recorded as text, with a00 in single quotes, next
				    // to the A01 update entry, so the batch carries both.
				    objSend.AddProcedure("SynA01 '"+a00+"'");
                    // The batch leaves only when CheckRuleOfCurrentNode returns true. FilerFlag is
                    // set to false just before SendSingleBag, the same order used by every send in
                    // this class.
                    if (ObbevikCommon.CheckRuleOfCurrentNode())
                    {
                        objSend.FilerFlag = false;
                        objSend.SendSingleBag();
                    }
                }
                catch { }
                return "";
            }
            catch
            {
                // Rollback is attempted only when a transaction was begun and is still live.
                // SqlTransaction.Connection becomes null once the transaction has been committed
                // or rolled back.
                if (objTransaction != null && objTransaction.Connection != null)
                    objTransaction.Rollback();
                // The name is read through QueryScalar on a separate connection after the
                // rollback, so it comes from the stored row rather than from the failed change.
                return QueryScalar(BuildCommand("select a0101 from a01 " +
                    "  where A00 = @a00", "@a00", a00)).ToString();
            }
            finally
            {
                // Runs on every path, including the returns inside try and catch, so a connection
                // opened here is always closed.
                objConnection.Close();
            }
        }


        /// <summary>
        /// 激活存储过程
        /// </summary>
        /// <param name="a00"></param>
        /// <param name="PROCEDUREName"></param>
        /// <param name="objConnection"></param>
        /// <param name="objTransaction"></param>
        public static void Exec(string a00, string PROCEDUREName, SqlConnection objConnection, SqlTransaction objTransaction)
        {
            // Runs the named stored procedure with a single @A00 uniqueidentifier argument on the
            // caller's connection and transaction. The string must be in a format Guid's
            // constructor accepts. A value still wrapped in quotes, such as 'k1', throws
            // FormatException. That is why callers strip ' before calling, and why a bad id ends
            // in their catch and rollback.
            SqlCommand cmd = new SqlCommand(PROCEDUREName, objConnection, objTransaction);
            cmd.CommandType = CommandType.StoredProcedure;
            SqlParameter parPara = cmd.Parameters.Add("@A00", SqlDbType.UniqueIdentifier, 32);
            // The conversion happens here, in code, because the parameter is typed
            // UniqueIdentifier rather than text.
            parPara.Value = new Guid(a00);
            cmd.ExecuteNonQuery();
        }

        private static void AddParameter(SqlCommand cmd, string name, string value)
        {
            // A null value is stored as an empty string, not DBNull, so null arguments compare
            // against '' in the SQL. AddWithValue infers the SQL type from the string, so every
            // parameter added here is sent as text.
            cmd.Parameters.AddWithValue(name, (object)value ?? string.Empty);
        }

        private static string AddInParameters(SqlCommand cmd, string name, string values)
        {
            // Turns a comma-separated id list into one parameter per item and returns the
            // parameter names joined with commas, ready for an IN (...) clause. For name "@a00"
            // and values "'k1', 'k2'" it adds @a000 = k1 and @a001 = k2 and returns "@a000,@a001".
            // A null or empty list still yields one parameter with an empty value, so the IN list
            // is never empty.
            string[] items = (values ?? string.Empty).Split(',');
            string[] names = new string[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                names[i] = name + i;
                // Quotes are removed and whitespace is trimmed for each item, so quoted and bare
                // lists produce the same parameter values.
                AddParameter(cmd, names[i], items[i].Replace("'", "").Trim());
            }
            return string.Join(",", names);
        }

        private static SqlCommand BuildCommand(string sql, params string[] namesAndValues)
        {
            SqlCommand cmd = new SqlCommand(sql);
            // namesAndValues is read as name, value pairs. The i + 1 < Length test stops before a
            // trailing unpaired name, which is dropped. The command has no connection yet; the
            // Query helpers attach one.
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                AddParameter(cmd, namesAndValues[i], namesAndValues[i + 1]);
            }
            return cmd;
        }

        private static SqlCommand BuildInCommand(string sqlFormat, string values)
        {
            SqlCommand cmd = new SqlCommand();
            // Every {0} in sqlFormat receives the same name list, so one set of parameters serves
            // each occurrence. The parameters are added before CommandText is set, which is
            // allowed because names are bound only when the command runs.
            cmd.CommandText = string.Format(sqlFormat, AddInParameters(cmd, "@a00", values));
            return cmd;
        }

        private static object QueryScalar(SqlCommand cmd)
        {
            // Each call opens and disposes its own connection, so the query takes no part in any
            // transaction the caller holds. ExecuteScalar returns the first column of the first
            // row: null when no row comes back, and DBNull.Value for a NULL column.
            using (SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]))
            {
                cmd.Connection = conn;
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        private static DataTable QueryTable(SqlCommand cmd)
        {
            using (SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]))
            {
                cmd.Connection = conn;
                DataTable dt = new DataTable();
                // Fill opens and closes the connection itself when it finds it closed, which is
                // why there is no Open call here. The using block then disposes the connection.
                new SqlDataAdapter(cmd).Fill(dt);
                return dt;
            }
        }

        private static int QueryNonQuery(SqlCommand cmd)
        {
            using (SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]))
            {
                cmd.Connection = conn;
                conn.Open();
                // Runs the command on its own connection in autocommit mode and returns the number
                // of affected rows.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 批量转出人数据库
        /// </summary>
        /// <param name="a00">a00集合</param>
        /// <param name="newOrgan">转出组织</param>
        /// <param name="ChangeType">变动类别</param>
        /// <param name="DDDate">转出调动时间，调转时间相同</param>
        /// <returns></returns>
        public static string MoveOutDataBase(string a00, string newOrgan, string ChangeType, string DDDate)
        {
            // Batch version: a00 is a comma-separated id list whose items may be quoted. It sets
            // bjxa0111 to 'P3' in a01 and c0524 to '0' in c05, and adds one BJJC03 row per person.
            // It then updates or inserts c03 rows, runs SynA01 and SYNC03 per person, and commits.
            // The result is the text "true" or "false" rather than a name.
            SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]);
            SqlTransaction objTransaction = null;
            objConnection.Open();
            try
            {
                // The send batch is built alongside the transaction, so each table entry is added
                // next to the statement it mirrors. Nothing is sent until after Commit.
                SendParaObj objSend = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), null, 2000);                
                objTransaction = objConnection.BeginTransaction();
                // The IN list's parameters (@a000, @a001 and so on) are attached to this command
                // before its text is written.
                SqlCommand objCommand1 = new SqlCommand(string.Empty, objConnection, objTransaction);
                string sql = "update a01 set bjxa0111 = 'P3' where a00 in (" + AddInParameters(objCommand1, "@a00", a00) + ")";
                tableSendObj objABC = new tableSendObj(a00, "A01", EnumCommon.HandleTypes.Update);
                objSend.Addtable(objABC);
                objCommand1.CommandText = sql;
                objCommand1.Connection = objConnection;
                objCommand1.ExecuteNonQuery();

                // A new command is created for the c05 update, so its @a00n parameters are kept
                // apart from those already attached to the first command.
                objCommand1 = new SqlCommand(string.Empty, objConnection, objTransaction);
                sql = "update c05 set c0524 = '0' where a00 in (" + AddInParameters(objCommand1, "@a00", a00) + ")";
                objABC = new tableSendObj(a00, "C05", EnumCommon.HandleTypes.Update);
                objSend.Addtable(objABC);
                objCommand1.CommandText = sql;
                objCommand1.Connection = objConnection;
                objCommand1.ExecuteNonQuery();

                // Each InsertBJJC03base_obbevik call overwrites recordid, by ref, with the Guid of
                // the row it just inserted.
                string recordid = "";
                // Quotes are stripped and each id is trimmed, matching how AddInParameters cleans
                // the same list.
                foreach (string id in a00.Split(','))
                    InsertBJJC03base_obbevik(id.Replace("'", "").Trim(), DDDate, ChangeType, newOrgan, objConnection, objTransaction, ref recordid);
                // The BJJC03 entry is keyed by the whole a00 list with HandleTypes.Max.
                objABC = new tableSendObj(a00, "BJJC03", EnumCommon.HandleTypes.Max);
                objSend.Addtable(objABC);

                // Counts c03 rows for any listed person on a separate connection. A count of zero
                // sends control to the final else, which inserts new c03 rows for everyone.
                if (Convert.ToInt32(QueryScalar(BuildInCommand("select count (*) from c03 where a00 in ({0})", a00))) > 0)//判断c03a00是否存在
                {
                    // judgeC03NewRecord returns true when no row at the list's highest c03 id has
                    // C0321 filled; that open row is then updated in place. Otherwise fresh rows
                    // are inserted.
                    if (judgeC03NewRecord(a00))
                    {
                        // On success the helper appends each updated row's recordid, followed by a
                        // comma, to recordid.
                        if (UPdateC03LastRecordForOutdatabase_obbevik(a00, newOrgan, ChangeType, DDDate, objConnection, objTransaction, ref recordid))
                        {
                            string [] a00s=a00.Split(',');
                            for (int ii = 0; ii < a00s.Length; ii++)
                            {
                                // Quotes are removed because Exec parses the id as a Guid. The
                                // same two calls are also added to the batch as text.
                                Exec(a00s[ii].Replace("'",""), "SynA01", objConnection, objTransaction);
                                Exec(a00s[ii].Replace("'", ""), "SYNC03", objConnection, objTransaction);
                                objSend.AddProcedure("SynA01 '" + a00s[ii].Replace("'", "") + "'");
                                objSend.AddProcedure("SYNC03 '" + a00s[ii].Replace("'", "") + "'");
                            }
                           
                            // Commit happens before the C03 entry is added and before any send, so
                            // a failed send cannot undo the database work.
                            objTransaction.Commit();//数据库提交

                            recordid = CommonsMethod.GetLastSignDelete(recordid, ",");
                            objABC = new tableSendObj(a00, "C03", EnumCommon.HandleTypes.Max);
                            objSend.Addtable(objABC);
                            if (ObbevikCommon.CheckRuleOfCurrentNode())
                            {
                                objSend.FilerFlag = false;
                                objSend.SendSingleBag();
                            }
                            return "true";
                        }
                        else
                        {
                            // The helpers catch their own SQL errors and return false. This
                            // rollback then undoes the a01, c05 and BJJC03 changes already made in
                            // the transaction.
                            objTransaction.Rollback();
                            return "false";
                        }
                    }
                    else
                    {
                        // The row at the highest id is already closed, so one new c03 row per
                        // listed person is inserted instead.
                        if (InsertNewRowC03ForDatabase(a00, newOrgan, ChangeType, DDDate, objConnection, objTransaction))
                        {
                            string[] a00s = a00.Split(',');
                            for (int ii = 0; ii < a00s.Length; ii++)
                            {
                                Exec(a00s[ii].Replace("'", ""), "SynA01", objConnection, objTransaction);
                                Exec(a00s[ii].Replace("'", ""), "SYNC03", objConnection, objTransaction);
                                objSend.AddProcedure("SynA01 '" + a00s[ii].Replace("'", "") + "'");
                                objSend.AddProcedure("SYNC03 '" + a00s[ii].Replace("'", "") + "'");
                            }
                            // Same per-person sync, commit and send sequence as the branch above,
                            // without the recordid step.
                            objTransaction.Commit();//数据库提交

                            objABC = new tableSendObj(a00, "C03", EnumCommon.HandleTypes.Max);
                            objSend.Addtable(objABC);

                            if (ObbevikCommon.CheckRuleOfCurrentNode())
                            {
                                objSend.FilerFlag = false;
                                objSend.SendSingleBag();
                            }
                            return "true";
                        }
                        else
                        {
                            objTransaction.Rollback();
                            return "false";
                        }
                    }
                }
                else
                {
                    // No listed person has any c03 row, so new rows are inserted for all of them.
                    if (InsertNewRowC03ForDatabase(a00, newOrgan, ChangeType, DDDate, objConnection, objTransaction))
                    {
                        string[] a00s = a00.Split(',');
                        for (int ii = 0; ii < a00s.Length; ii++)
                        {
                            Exec(a00s[ii].Replace("'", ""), "SynA01", objConnection, objTransaction);
                            Exec(a00s[ii].Replace("'", ""), "SYNC03", objConnection, objTransaction);
                            objSend.AddProcedure("SynA01 '" + a00s[ii].Replace("'", "") + "'");
                            objSend.AddProcedure("SYNC03 '" + a00s[ii].Replace("'", "") + "'");
                        }
                        objTransaction.Commit();//数据库提交

                        objABC = new tableSendObj(a00, "C03", EnumCommon.HandleTypes.Max);
                        objSend.Addtable(objABC);
                        if (ObbevikCommon.CheckRuleOfCurrentNode())
                        {
                            objSend.FilerFlag = false;
                            objSend.SendSingleBag();
                        }
                        return "true";
                    }
                    else
                    {
                        objTransaction.Rollback();
                        return "false";
                    }
                }
            }
            catch
            {
                // Reached when a statement throws. The transaction is rolled back if it is still
                // live, and "false" is returned.
                if (objTransaction.Connection != null)
                    objTransaction.Rollback();
                return "false";
            }
            finally
            {
                objConnection.Close();
            }
        }

        /// <summary>
        /// 有组织变动的转出：跨区县时修改目的节点信息
        /// </summary>
        /// <param name="a00"></param>
        /// <param name="newOrgan"></param>
        /// <returns></returns>
        public static string MoveOutDataBase_kqx(string a00, string toNodeid,string oldOrgan,string newOrgan, string ChangeType, string DDDate)
        {
            // Cross-node variant that moves people to toNodeid. The log writes to
            // ZuzhiGuanxiData.txt under the application's MessageLog\DY\ folder and records the
            // table list used for the cross-node send.
            SolraDex.DXA.Adapter.JalviRex.WriteLog log = new SolraDex.DXA.Adapter.JalviRex.WriteLog(System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\DY\\", "ZuzhiGuanxiData.txt");

            // ConfigurationSettings.AppSettings reads the same appSettings section as
            // ConfigurationManager, so this resolves to the same DBConStr.
            SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            SqlTransaction objTransaction = null;
            objConnection.Open();
            try
            {
                SendParaObj objSend = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), null, 2000);                
                objTransaction = objConnection.BeginTransaction();
                SqlCommand objCommand1 = new SqlCommand(string.Empty, objConnection, objTransaction);
                string sql = "update a01 set bjxa0111 = 'P3' where a00 in (" + AddInParameters(objCommand1, "@a00", a00) + ")";
                tableSendObj objABC = new tableSendObj(a00, "A01", EnumCommon.HandleTypes.Update);
                objSend.Addtable(objABC);
                objCommand1.CommandText = sql;
                objCommand1.Connection = objConnection;
                objCommand1.ExecuteNonQuery();

                objCommand1 = new SqlCommand(string.Empty, objConnection, objTransaction);
                sql = "update c05 set c0524 = '0' where a00 in (" + AddInParameters(objCommand1, "@a00", a00) + ")";
                objABC = new tableSendObj(a00, "C05", EnumCommon.HandleTypes.Update);
                objSend.Addtable(objABC);
                objCommand1.CommandText = sql;
                objCommand1.Connection = objConnection;
                objCommand1.ExecuteNonQuery();


                // Both lookups run on separate connections. The first finds the node that owns
                // oldOrgan, used as the history node. The second reads oldOrgan's dmcpt name from
                // partymana, stored as the source name on the transfer row.
                string sqlqhsnodeid = " select nodeid from d01_node_r where d00=@oldOrgan";
                    string SQ_NODE_ID =QueryScalar(BuildCommand(sqlqhsnodeid, "@oldOrgan", oldOrgan)).ToString();
                string sqlqhsodorganname = "select dmcpt from partymana where dmcod = @oldOrgan";
                string SourceRgnName = QueryScalar(BuildCommand(sqlqhsodorganname, "@oldOrgan", oldOrgan)).ToString();


                // Records that a00 was held by the source node. The helper inserts only when the
                // same a00 and node pair is absent.
                InsertNewRowA01_Node_History(a00, SQ_NODE_ID,
                            objConnection, objTransaction);
                // Inserts a T_TransferPerson row with a fresh Guid applyid inside the same
                // transaction. Its a01.a00 = @a00 filter means the row is written only when a00 is
                // a single id.
                InsertNewRowT_TransferPersonForKqx(a00, oldOrgan, newOrgan, toNodeid, ChangeType, SourceRgnName, objConnection, objTransaction);

                string recordid = "";
                if (Convert.ToInt32(QueryScalar(BuildInCommand("select count (*) from c03 where a00 in ({0})", a00))) > 0)//判断c03a00是否存在
                {
                    if (judgeC03NewRecord(a00))
                    {
                        if (UPdateC03LastRecordForOutdatabase_obbevik(a00, newOrgan, ChangeType, DDDate, objConnection, objTransaction, ref recordid))
                        {
                            string[] a00s = a00.Split(',');
                            for (int ii = 0; ii < a00s.Length; ii++)
                            {
                                Exec(a00s[ii].Replace("'", ""), "SynA01", objConnection, objTransaction);
                                Exec(a00s[ii].Replace("'", ""), "SYNC03", objConnection, objTransaction);
                                objSend.AddProcedure("SynA01 '" + a00s[ii].Replace("'", "") + "'");
                                objSend.AddProcedure("SYNC03 '" + a00s[ii].Replace("'", "") + "'");
                            }
                            objTransaction.Commit();//数据库提交

                            recordid = CommonsMethod.GetLastSignDelete(recordid, ",");
                            // Unlike MoveOutDataBase, the C03 entry here is keyed by the collected
                            // recordid list instead of the a00 list.
                            objABC = new tableSendObj(recordid, "C03", EnumCommon.HandleTypes.Max);
                            objSend.Addtable(objABC);


                            // The transaction is committed by now, so this separate-connection
                            // query sees the T_TransferPerson row inserted above. All applyid
                            // values for the person are joined with trailing commas and then
                            // passed to GetLastSignDelete.
                            string sqlapplyid = "select applyid from T_Transferperson where a00 = @a00";
                            System.Data.DataTable dt = QueryTable(BuildCommand(sqlapplyid, "@a00", a00));
                            string applyid = "";
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                applyid = applyid + dt.Rows[i]["applyid"].ToString() + ",";
                            }
                            applyid = CommonsMethod.GetLastSignDelete(applyid, ",");
                            objABC = new tableSendObj(applyid, "T_TransferPerson", EnumCommon.HandleTypes.Max);
                            objSend.Addtable(objABC);

                            objABC = new tableSendObj(a00, "A01_NODE_HISTORY", EnumCommon.HandleTypes.Max);
                            objSend.Addtable(objABC);

                            if (ObbevikCommon.CheckRuleOfCurrentNode())
                            {
                                objSend.FilerFlag = false;
                                objSend.SendSingleBag();
                            }

                            // gettablesortFactory("A") yields a comma-separated table list. For
                            // each table, a key goes into psnbm and a handle type into
                            // tablesortype at the same index, so both arrays stay parallel to
                            // tablesorts.
                            string tablesort = new ReportConditions().gettablesortFactory("A");                      
                            log.WriteLoge(tablesort);
                            string[] tablesorts = tablesort.Split(',');
                            string[] psnbm = new string[tablesorts.Length];
                            EnumCommon.HandleTypes[] tablesortype = new EnumCommon.HandleTypes[tablesorts.Length];
                            for (int i = 0; i < tablesorts.Length; i++)
                            {
                                // The transfer table is keyed by applyid. This branch also sets
                                // the static ReportConditions.KuaQuXianFlag, which this method
                                // does not reset afterwards.
                                if (tablesorts[i].ToUpper() == "T_TRANSFERPERSON")
                                {
                                    psnbm[i] = applyid;
                                    tablesortype[i] = EnumCommon.HandleTypes.ADD;
                                    ReportConditions.KuaQuXianFlag = true;
                                    continue;
                                }

                            else if (tablesorts[i].ToUpper() == "A01_NODE_HISTORY")
                                {
                                    // Node history is keyed by a00, toNodeid and the current
                                    // session node, joined with the ￠ character.
                                    psnbm[i] = a00 + "￠" + toNodeid+"￠"+System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
                                    tablesortype[i] = EnumCommon.HandleTypes.ADD;
                                    continue;
                                }
                                else if (tablesorts[i].ToUpper() == "A01_NODE_R")
                                {
                                    // A01_NODE_R is keyed by a00 followed by an equals sign.
                                    psnbm[i] = a00 + "=";
                                    tablesortype[i] = EnumCommon.HandleTypes.ADD;
                                    continue;
                                }
                                // Every other table is keyed by a00. IsSingleTable selects ADD;
                                // otherwise Max is used.
                                psnbm[i] = a00;
                                if (!ReportConditions.IsSingleTable(tablesorts[i]))
                                {
                                    tablesortype[i] = EnumCommon.HandleTypes.Max;
                                }
                                else
                                {
                                    tablesortype[i] = EnumCommon.HandleTypes.ADD;
                                }
                            }
                            // Built with the table keys, the upper-cased table list and the handle
                            // types, with the session node as source and toNodeid as target. It
                            // also receives a Message object that takes ReportConditions.conn by
                            // ref. This method calls nothing on the object after construction.
                            DXA.Adapter.JalviRex.FunctionTableRelationSend objSend1 = new DXA.Adapter.JalviRex.FunctionTableRelationSend(psnbm, tablesort.ToUpper(), new string[] { 
}, tablesortype, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), toNodeid, "", "DiaoRuDiaoChuOperation", new DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), toNodeid, "", "", "7", ref ReportConditions.conn, "2000", ""));

                            
                            return "true";
                        }
                        else
                        {
                            objTransaction.Rollback();
                            return "false";
                        }
                    }
                    else
                    {
                        // Same post-commit sequence as the branch above, except that the C03 entry
                        // is keyed by the a00 list, because no recordid list is collected here.
                        if (InsertNewRowC03ForDatabase(a00, newOrgan, ChangeType, DDDate, objConnection, objTransaction))
                        {
                            string[] a00s = a00.Split(',');
                            for (int ii = 0; ii < a00s.Length; ii++)
                            {
                                Exec(a00s[ii].Replace("'", ""), "SynA01", objConnection, objTransaction);
                                Exec(a00s[ii].Replace("'", ""), "SYNC03", objConnection, objTransaction);
                                objSend.AddProcedure("SynA01 '" + a00s[ii].Replace("'", "") + "'");
                                objSend.AddProcedure("SYNC03 '" + a00s[ii].Replace("'", "") + "'");
                            }
                            objTransaction.Commit();//数据库提交

                            objABC = new tableSendObj(a00, "C03", EnumCommon.HandleTypes.Max);
                            objSend.Addtable(objABC);

                            string sqlapplyid = "select applyid from T_Transferperson where a00 = @a00";
                            System.Data.DataTable dt = QueryTable(BuildCommand(sqlapplyid, "@a00", a00));
                            string applyid = "";
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                applyid = applyid + dt.Rows[i]["applyid"].ToString() + ",";
                            }
                            applyid = CommonsMethod.GetLastSignDelete(applyid, ",");
                            objABC = new tableSendObj(applyid, "T_TransferPerson", EnumCommon.HandleTypes.Max);
                            objSend.Addtable(objABC);

                            objABC = new tableSendObj(a00, "A01_NODE_HISTORY", EnumCommon.HandleTypes.Max);
                            objSend.Addtable(objABC);
                            if (ObbevikCommon.CheckRuleOfCurrentNode())
                            {
                                objSend.FilerFlag = false;
                                objSend.SendSingleBag();
                            }
                            // Table keys and handle types are assigned exactly as in the first
                            // branch. A change to one copy of this loop has to be repeated in the
                            // other two.
                            string tablesort = new ReportConditions().gettablesortFactory("A");
                            log.WriteLoge(tablesort);
                            string[] tablesorts = tablesort.Split(',');
                            string[] psnbm = new string[tablesorts.Length];
                            EnumCommon.HandleTypes[] tablesortype = new EnumCommon.HandleTypes[tablesorts.Length];
                            for (int i = 0; i < tablesorts.Length; i++)
                            {
                                if (tablesorts[i].ToUpper() == "T_TRANSFERPERSON")
                                {
                                    psnbm[i] = applyid;
                                    tablesortype[i] = EnumCommon.HandleTypes.ADD;
                                    ReportConditions.KuaQuXianFlag = true;
                                    continue;
                                }

                                else if (tablesorts[i].ToUpper() == "A01_NODE_HISTORY")
                                {
                                    psnbm[i] = a00 + "￠" + toNodeid + "￠" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
                                    tablesortype[i] = EnumCommon.HandleTypes.ADD;
                                    continue;
                                }
                                else if (tablesorts[i].ToUpper() == "A01_NODE_R")
                                {
                                    psnbm[i] = a00 + "=";
                                    tablesortype[i] = EnumCommon.HandleTypes.ADD;
                                    continue;
                                }
                                psnbm[i] = a00;
                                if (!ReportConditions.IsSingleTable(tablesorts[i]))
                                {
                                    tablesortype[i] = EnumCommon.HandleTypes.Max;
                                }
                                else
                                {
                                    tablesortype[i] = EnumCommon.HandleTypes.ADD;
                                }
                            }
                            DXA.Adapter.JalviRex.FunctionTableRelationSend objSend1 = new DXA.Adapter.JalviRex.FunctionTableRelationSend(psnbm, tablesort.ToUpper(), new string[] {
}, tablesortype, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), toNodeid, "", "DiaoRuDiaoChuOperation", new DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), toNodeid, "", "", "7", ref ReportConditions.conn, "2000", ""));

                            return "true";
                        }
                        else
                        {
                            objTransaction.Rollback();
                            return "false";
                        }
                    }
                }
                else
                {
                    // The person has no c03 rows, so a new row is inserted and the same cross-node
                    // send follows.
                    if (InsertNewRowC03ForDatabase(a00, newOrgan, ChangeType, DDDate, objConnection, objTransaction))
                    {
                        string[] a00s = a00.Split(',');
                        for (int ii = 0; ii < a00s.Length; ii++)
                        {
                            Exec(a00s[ii].Replace("'", ""), "SynA01", objConnection, objTransaction);
                            Exec(a00s[ii].Replace("'", ""), "SYNC03", objConnection, objTransaction);
                            objSend.AddProcedure("SynA01 '" + a00s[ii].Replace("'", "") + "'");
                            objSend.AddProcedure("SYNC03 '" + a00s[ii].Replace("'", "") + "'");
                        }
                        objTransaction.Commit();//数据库提交

                        objABC = new tableSendObj(a00, "C03", EnumCommon.HandleTypes.Max);
                        objSend.Addtable(objABC);

                        string sqlapplyid = "select applyid from T_Transferperson where a00 = @a00";
                        System.Data.DataTable dt = QueryTable(BuildCommand(sqlapplyid, "@a00", a00));
                        string applyid = "";
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            applyid = applyid + dt.Rows[i]["applyid"].ToString() + ",";
                        }
                        applyid = CommonsMethod.GetLastSignDelete(applyid, ",");
                        objABC = new tableSendObj(applyid, "T_TransferPerson", EnumCommon.HandleTypes.Max);
                        objSend.Addtable(objABC);

                        objABC = new tableSendObj(a00, "A01_NODE_HISTORY", EnumCommon.HandleTypes.Max);
                        objSend.Addtable(objABC);
                        if (ObbevikCommon.CheckRuleOfCurrentNode())
                        {
                            objSend.FilerFlag = false;
                            objSend.SendSingleBag();
                        }

                        // Third copy of the key and handle-type loop; it must match the two above.
                        string tablesort = new ReportConditions().gettablesortFactory("A");
                        log.WriteLoge(tablesort);
                        string[] tablesorts = tablesort.Split(',');
                        string[] psnbm = new string[tablesorts.Length];
                        EnumCommon.HandleTypes[] tablesortype = new EnumCommon.HandleTypes[tablesorts.Length];
                        for (int i = 0; i < tablesorts.Length; i++)
                        {
                            if (tablesorts[i].ToUpper() == "T_TRANSFERPERSON")
                            {
                                psnbm[i] = applyid;
                                tablesortype[i] = EnumCommon.HandleTypes.ADD;
                                ReportConditions.KuaQuXianFlag = true;
                                continue;
                            }

                            else if (tablesorts[i].ToUpper() == "A01_NODE_HISTORY")
                            {
                                psnbm[i] = a00 + "￠" + toNodeid + "￠" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
                                tablesortype[i] = EnumCommon.HandleTypes.ADD;
                                continue;
                            }
                            else if (tablesorts[i].ToUpper() == "A01_NODE_R")
                            {
                                psnbm[i] = a00 + "=";
                                tablesortype[i] = EnumCommon.HandleTypes.ADD;
                                continue;
                            }
                            psnbm[i] = a00;
                            if (!ReportConditions.IsSingleTable(tablesorts[i]))
                            {
                                tablesortype[i] = EnumCommon.HandleTypes.Max;
                            }
                            else
                            {
                                tablesortype[i] = EnumCommon.HandleTypes.ADD;
                            }
                        }
                        DXA.Adapter.JalviRex.FunctionTableRelationSend objSend1 = new DXA.Adapter.JalviRex.FunctionTableRelationSend(psnbm, tablesort.ToUpper(), new string[] {
}, tablesortype, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), toNodeid, "", "DiaoRuDiaoChuOperation", new DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), toNodeid, "", "", "7", ref ReportConditions.conn, "2000", ""));

                        return "true";
                    }
                    else
                    {
                        objTransaction.Rollback();
                        return "false";
                    }
                }
            }
            catch
            {
                // Any thrown error ends here with "false". The transaction is rolled back if it is
                // still live.
                if (objTransaction.Connection != null)
                    objTransaction.Rollback();
                return "false";
            }
            finally
            {
                objConnection.Close();
            }
        }

        /// <summary>
        /// 在同一组织内改变隶属党组织
        /// </summary>
        /// <param name="a00"></param>
        /// <param name="organ"></param>
        /// <param name="newOrgan"></param>
        /// <returns></returns>
        public static string MoveInDefOrgan(string a00, string organ, string newOrgan)
        {
            // Moves one person to newOrgan while the node stays the same. After updating BJXA0112,
            // it either updates the open c03 row or inserts a closing row. It then inserts a
            // receiving c03 row, runs SynA01 and SYNC03, and commits. It returns null on success
            // and the person's a0101 on failure.
            SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]);
            SqlTransaction objTransaction = null;
            objConnection.Open();
            try
            {
                objTransaction = objConnection.BeginTransaction();
                string str = "update dbo.A01 set BJXA0112 = @newOrgan where A00 = @a00";
                SqlCommand cmd = new SqlCommand(str, objConnection, objTransaction);
                AddParameter(cmd, "@newOrgan", newOrgan);
                AddParameter(cmd, "@a00", a00);
                cmd.ExecuteNonQuery();
                SendParaObj objSend = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), null, 2000);
                tableSendObj objABC = new tableSendObj(a00, "A01", EnumCommon.HandleTypes.Update);
                objSend.Addtable(objABC);
                string recordid;
                // Counted on a separate connection, outside the transaction.
                if (Convert.ToInt32(QueryScalar(BuildCommand("select count (*) from c03 where a00=@a00", "@a00", a00))) > 0)//判断c03a00是否存在
                {
                    if (judgeC03NewRecord(a00))
                    {
                        recordid = "";
                        
                        // This overload reads the latest row's recordid before updating it. It
                        // stamps C0321 '232', C0322 '1', today's date and newOrgan's d0104.
                        if (UPdateC03LastRecord(a00, newOrgan, objConnection, objTransaction, ref recordid))
                        {
                            objABC = new tableSendObj(a00, "A01", EnumCommon.HandleTypes.Update);
                            objSend.Addtable(objABC);

                            // The receiving row gets a new Guid, which overwrites recordid. The
                            // C03 entry that follows is keyed by a00, not by that Guid.
                            if (InsertNewRowC03Receive(a00, newOrgan, objConnection, objTransaction, ref recordid))
                            {
                                objABC = new tableSendObj(a00, "C03", EnumCommon.HandleTypes.Max);
                                objSend.Addtable(objABC);

                                Exec(a00, "SynA01", objConnection, objTransaction);
                                Exec(a00, "SYNC03", objConnection, objTransaction);

                                objSend.AddProcedure(" SynA01 '" + a00 + "'");
                                objSend.AddProcedure(" SYNC03 '" + a00 + "'");

                                objTransaction.Commit();

                                if (ObbevikCommon.CheckRuleOfCurrentNode())
                                {
                                    objSend.FilerFlag = false;
                                    objSend.SendSingleBag();
                                }
                                return null;
                            }
                            else
                            {
                                objABC = new tableSendObj(a00, "C03", EnumCommon.HandleTypes.Max);
                                objSend.Addtable(objABC);

                                objTransaction.Rollback();
                                return BackName(a00);
                            }
                        }
                        else
                        {
                            objTransaction.Rollback();
                            return BackName(a00);
                        }
                    }
                    else
                    {
                        recordid = "";
                        // No open row exists, so a closing row is inserted first. This overload
                        // sets ID to the person's highest c03 id plus one.
                        if (InsertNewRowC03(a00, organ, newOrgan, objConnection, objTransaction, ref recordid))
                        {
                            objABC = new tableSendObj(a00, "A01", EnumCommon.HandleTypes.Update);
                            objSend.Addtable(objABC);

                            // InsertNewRowC03 assigns a new Guid to recordid before executing, so
                            // this test is true whenever that call returned true.
                            if (recordid != "")
                            {
                                objABC = new tableSendObj(a00, "C03", EnumCommon.HandleTypes.Max);
                                objSend.Addtable(objABC);
                            }

                            if (InsertNewRowC03Receive(a00, newOrgan, objConnection, objTransaction, ref recordid))
                            {
                                objABC = new tableSendObj(a00, "C03", EnumCommon.HandleTypes.Max);
                                objSend.Addtable(objABC);

                                Exec(a00, "SynA01", objConnection, objTransaction);
                                Exec(a00, "SYNC03", objConnection, objTransaction);
                                objSend.AddProcedure(" SynA01 '" + a00 + "'");
                                objSend.AddProcedure(" SYNC03 '" + a00 + "'");
                                objTransaction.Commit();

                                if (ObbevikCommon.CheckRuleOfCurrentNode())
                                {
                                    objSend.FilerFlag = false;
                                    objSend.SendSingleBag();
                                }
                                return null;
                            }
                            else
                            {
                                objTransaction.Rollback();
                                return BackName(a00);
                            }
                        }
                        else
                        {
                            objTransaction.Rollback();
                            return BackName(a00);
                        }
                    }
                }
                else
                {
                    string recordid2 = "";
                    // Same two-row sequence as above, for a person with no c03 history.
                    if (InsertNewRowC03(a00, organ, newOrgan, objConnection, objTransaction, ref recordid2))
                    {
                        if (recordid2 != "")
                        {
                            objABC = new tableSendObj(a00, "C03", EnumCommon.HandleTypes.Max);
                            objSend.Addtable(objABC);
                        }
                        if (InsertNewRowC03Receive(a00, newOrgan, objConnection, objTransaction, ref recordid2))
                        {
                            objABC = new tableSendObj(a00, "C03", EnumCommon.HandleTypes.Max);
                            objSend.Addtable(objABC);

                            Exec(a00, "SynA01", objConnection, objTransaction);
                            Exec(a00, "SYNC03", objConnection, objTransaction);
                            objSend.AddProcedure(" SynA01 '" + a00 + "'");
                            objSend.AddProcedure(" SYNC03 '" + a00 + "'");
                            objTransaction.Commit();

                            if (ObbevikCommon.CheckRuleOfCurrentNode())
                            {
                                objSend.FilerFlag = false;
                                objSend.SendSingleBag();
                            }
                            return null;
                        }
                        else
                        {
                            objTransaction.Rollback();
                            return BackName(a00);
                        }
                    }
                    else
                    {
                        objTransaction.Rollback();
                        return BackName(a00);
                    }
                }
            }
            catch
            {
                if (objTransaction.Connection != null)
                    objTransaction.Rollback();
                return BackName(a00);
            }
            finally
            {
                objConnection.Close();
            }
        }

		/// <summary>
		/// 转出
		/// </summary>
		/// <param name="olda00"></param>
		/// <param name="a00"></param>
		/// <param name="newOrgan"></param>
		/// <param name="Type"></param>
		/// <param name="Date"></param>
        /// <returns></returns>
          public static string MoveOutOrgan(string olda00, string a00, string newOrgan, string Type, string Date)
            {
              // Reads olda00's current BJXA0112 as the source organisation. It forwards to the
              // private overload only when that value is not blank; a blank value returns null
              // without any change.
              string sql1 = "select BJXA0112 from a01  where a00=@olda00";
              string organ = QueryScalar(BuildCommand(sql1, "@olda00", olda00)).ToString();
              if (organ.Trim() != "")
              {
                  return MoveOutOrgan(olda00, a00, organ, newOrgan, Type, Date);
              }
              else
              {
                  return null;
              }
          }
        public static bool compareOrgan(string organ,string newOrgan)
        {
            // Returns true at once when newOrgan's d0121 equals either of two fixed codes.
            // Otherwise it returns true only when judgeSameOrgan finds exactly two distinct parent
            // codes for the pair. Both lookups run on separate connections.
            string sqlxzjg = "select d0121 from d01 where d00 = @newOrgan";
            string xzjg= QueryScalar(BuildCommand(sqlxzjg, "@newOrgan", newOrgan)).ToString();
            if (xzjg == "611" || xzjg == "621")///如果目的节点是县委或者市委则直接返回true
            {
            return true;
            }
            if (judgeSameOrgan(organ, newOrgan) == 2)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
		/// <summary>
		/// Creates the transfer request through TransferPerson.NewTransferPerson_obbevik. When
		/// compareOrgan is true, it records the move in c03 by updating the open row, inserting a
		/// row, or inserting a first row. A BJJC03 row is always added, and SynA01, SYNC03 (only
		/// when c03 changed) and SYNBJJC03 run before Commit. It returns null on success, otherwise
		/// olda00's a0101.
		/// </summary>
		private static string MoveOutOrgan(string olda00, string a00, string organ, string newOrgan, string type, string date)
		{	
				SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]);
				SqlTransaction objTransaction = null;
				objConnection.Open();
				try
				{
                    SendParaObj objSend = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), null, 2000);

					objTransaction = objConnection.BeginTransaction();

					// The returned applyid keys the t_transferperson entry, added as ADD.
					string applyid = TransferPerson.NewTransferPerson_obbevik(olda00 ,a00, organ, newOrgan, type, objConnection, objTransaction);
					tableSendObj objABC = new tableSendObj(applyid, "t_transferperson", EnumCommon.HandleTypes.ADD);
					objSend.Addtable(objABC);
					bool bl = compareOrgan(organ, newOrgan);

					if (bl)
					{
						// Counted outside the transaction, on a separate connection.
						if (Convert.ToInt32(QueryScalar(BuildCommand("select count (*) from c03 where a00=@olda00", "@olda00", olda00))) > 0)//判断c03a00是否存在
						{
							if (judgeC03NewRecord(olda00))
							{
								string recordid = "";
								if (UPdateC03LastRecord(olda00, newOrgan, type, date, objConnection, objTransaction,ref recordid))
								{
									objABC = new tableSendObj(recordid, "C03", EnumCommon.HandleTypes.Update);
									objSend.Addtable(objABC);
									
									// recordid is reused here. The C03 entry above already holds
									// the updated row's id; from this point on, recordid holds the
									// new BJJC03 row's Guid.
									recordid =InsertBJJC03_obbevik(olda00, date, type, newOrgan, objConnection, objTransaction);
									Exec(olda00, "SynA01", objConnection, objTransaction);
									Exec(olda00, "SYNC03", objConnection, objTransaction);
									Exec(olda00, "SYNBJJC03", objConnection, objTransaction);
									objTransaction.Commit();


                                    objABC = new tableSendObj(recordid, "BJJC03", EnumCommon.HandleTypes.ADD);
                                    objSend.Addtable(objABC);
									objSend.AddProcedure("SynA01 '" + olda00 + "'");
									objSend.AddProcedure("SYNC03 '" + olda00 + "'");
									objSend.AddProcedure("SYNBJJC03 '" + olda00 + "'");
									if (ObbevikCommon.CheckRuleOfCurrentNode())
									{
										objSend.FilerFlag = false;
										objSend.SendSingleBag();
									}
									return null;
								}
								else
								{
									objTransaction.Rollback();
									return BackName(olda00);
								}
							}
							else
							{
                                string recordid = "";
								// Argument order differs between overloads: InsertNewRowC03 takes
								// type before date, while InsertNewRowC03forNull below takes date
								// before type.
								if (InsertNewRowC03(olda00, organ, newOrgan, type, date, objConnection, objTransaction ,ref recordid))
								{
									objABC = new tableSendObj(recordid, "C03", EnumCommon.HandleTypes.ADD);
									objSend.Addtable(objABC);

									recordid = InsertBJJC03_obbevik(olda00, date, type, newOrgan, objConnection, objTransaction);
									Exec(olda00, "SynA01", objConnection, objTransaction);
									Exec(olda00, "SYNC03", objConnection, objTransaction);
									Exec(olda00, "SYNBJJC03", objConnection, objTransaction);
									objTransaction.Commit();

									objABC = new tableSendObj(recordid, "BJJC03", EnumCommon.HandleTypes.ADD);
									objSend.Addtable(objABC);
									objSend.AddProcedure("SynA01 '" + olda00 + "'");
									objSend.AddProcedure("SYNC03 '" + olda00 + "'");
									objSend.AddProcedure("SYNBJJC03 '" + olda00 + "'");
									if (ObbevikCommon.CheckRuleOfCurrentNode())
									{
										objSend.FilerFlag = false;
										objSend.SendSingleBag();
									}
									return null;
								}
								else
								{
									objTransaction.Rollback();
									return BackName(olda00);
								}
							}
						}
						else
						{
                            string recordid = "";
							// Writes the first c03 row for this person. C0327 is filled with
							// newOrgan's partymana name.
							if (InsertNewRowC03forNull(olda00, organ, newOrgan, date, type, objConnection, objTransaction ,ref recordid))
							{
								objABC = new tableSendObj(recordid, "C03", EnumCommon.HandleTypes.ADD);
								objSend.Addtable(objABC);
								
								recordid = InsertBJJC03_obbevik(olda00, date, type, newOrgan, objConnection, objTransaction);
								Exec(olda00, "SynA01", objConnection, objTransaction);
								Exec(olda00, "SYNC03", objConnection, objTransaction);
								Exec(olda00, "SYNBJJC03", objConnection, objTransaction);
								objTransaction.Commit();
								objABC = new tableSendObj(recordid, "BJJC03", EnumCommon.HandleTypes.ADD);
								objSend.Addtable(objABC);
								objSend.AddProcedure("SynA01 '" + olda00 + "'");
								objSend.AddProcedure("SYNC03 '" + olda00 + "'");
								objSend.AddProcedure("SYNBJJC03 '" + olda00 + "'");
								if (ObbevikCommon.CheckRuleOfCurrentNode())
								{
									objSend.FilerFlag = false;
									objSend.SendSingleBag();
								}
								return null;
							}
							else
							{
								objTransaction.Rollback();
								return BackName(olda00);
							}
						}
					}
					else
					{
						// When compareOrgan is false, no c03 row is written; only the BJJC03 row,
						// SynA01 and SYNBJJC03 run.
						string recordid = InsertBJJC03_obbevik(olda00, date, type, newOrgan, objConnection, objTransaction);
						Exec(olda00, "SynA01", objConnection, objTransaction);
						Exec(olda00, "SYNBJJC03", objConnection, objTransaction);
						objTransaction.Commit();

						objABC = new tableSendObj(recordid, "BJJC03", EnumCommon.HandleTypes.ADD);
						objSend.Addtable(objABC);
						objSend.AddProcedure("SynA01 '" + olda00 + "'");
						objSend.AddProcedure("SYNBJJC03 '" + olda00 + "'");
						if (ObbevikCommon.CheckRuleOfCurrentNode())
						{
							objSend.FilerFlag = false;
							objSend.SendSingleBag();
						}
						return null;
					}
				}
				catch
				{
					if (objTransaction.Connection != null)
						objTransaction.Rollback();
					return BackName(olda00);
				}
				finally
				{
					objConnection.Close();
				}
		}


        /// <summary>
        /// 调入成功
        /// </summary>
        /// <param name="applyid"></param>
        /// <param name="newOrgan"></param>
        /// <param name="date"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string MoveInOrganSucess(string applyid, string newOrgan, string date, string type)
        {
            // A NULL newa00 becomes "" through ToString on DBNull, and the method then returns
            // null without changes.
            string sql1 = " select newa00 from T_TransferPerson where applyid=@applyid";
            string newa00 = QueryScalar(BuildCommand(sql1, "@applyid", applyid)).ToString();
            if (newa00 != "" && newa00 != null)
            {
                return MoveInSucess(newa00, applyid, newOrgan, date, type);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Completes an incoming transfer for newa00. It sets BJXA0112 to newOrgan, points
        /// a01_node_r at newOrgan's node, marks the request through TransferPerson.ReceiveA00, and
        /// inserts a receiving c03 row. It then runs SynA01 and SYNC03, commits, and calls
        /// ReportConditions.ReportPerson. It returns null on success or newa00's a0101.
        /// </summary>
        public static string MoveInSucess(string newa00, string applyid, string newOrgan, string date, string type)
		{	
				SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]);
				SqlTransaction objTransaction = null;
				objConnection.Open();
                SendParaObj objSend = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), null, 2000);
				try
				{
					objTransaction = objConnection.BeginTransaction();
					string sql = "update dbo.A01 set BJXA0112 = @newOrgan where A00 = @newa00";
					SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
					AddParameter(cmd, "@newOrgan", newOrgan);
					AddParameter(cmd, "@newa00", newa00);
					cmd.ExecuteNonQuery();
					//修改节点关系
					string sql1 = " select nodeid from d01_node_r where d00=@newOrgan";
					// The node for newOrgan is looked up on a separate connection, before the
					// a01_node_r update that uses it.
					string nodeid = QueryScalar(BuildCommand(sql1, "@newOrgan", newOrgan)).ToString();
					sql = "update a01_node_r set nodeid = @nodeid where A00 = @newa00";
					cmd = new SqlCommand(sql, objConnection, objTransaction);
					AddParameter(cmd, "@nodeid", nodeid);
					AddParameter(cmd, "@newa00", newa00);
					cmd.ExecuteNonQuery();
					//设置无效
					TransferPerson.ReceiveA00(applyid, newOrgan, objConnection, objTransaction);

					string recordid = "";
					InsertNewRowC03Receive(newa00, newOrgan, date, type, objConnection, objTransaction, ref recordid);

					Exec(newa00, "SynA01", objConnection, objTransaction);
					Exec(newa00, "SYNC03", objConnection, objTransaction);

					objTransaction.Commit();

					// Runs only after Commit, so it works from the saved state.
					ReportConditions.ReportPerson(newa00);
					return null;
				}
				catch
				{
					if (objTransaction.Connection != null)
						objTransaction.Rollback();
					return BackName(newa00);
				}
				finally
				{
					objConnection.Close();
				}
		}

		/// <summary>
		/// Reads the request's newa00 and fromnode. fromnode becomes the node that receives the
		/// reply sent by MoveInSucess_kqx.
		/// </summary>
		public static string MoveInOrganSucess_kqx(string applyid, string newOrgan, string type, string date)
		{
			string sql1 = " select newa00 from T_TransferPerson where applyid=@applyid";
			string newa00 = QueryScalar(BuildCommand(sql1, "@applyid", applyid)).ToString();
			string sql2 = " select fromnode from T_TransferPerson where applyid=@applyid";
			string nodeid = QueryScalar(BuildCommand(sql2, "@applyid", applyid)).ToString();
			if (newa00 != "" && newa00 != null)
			{
				return MoveInSucess_kqx(newa00, applyid, newOrgan, type, date, nodeid);
			}
			else
			{
				return null;
			}
		}

	/// <summary>
	/// Cross-node version of MoveInSucess. Besides the organ and node updates, it sets BJXA0111 to
	/// 'P1', may add a node-history row, and marks the request with ReceiveA00_kqx. After Commit it
	/// builds two FunctionTableRelationSend objects: one for the person's tables, and one for the
	/// transfer row aimed at nodeid.
	/// </summary>
	public static string MoveInSucess_kqx(string newa00, string applyid, string newOrgan, string type, string date,string nodeid)
	{	
			SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]);
			SqlTransaction objTransaction = null;
			objConnection.Open();
			SendParaObj objSend = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), null, 2000);
			try
			{
				objTransaction = objConnection.BeginTransaction();
				string sql = "update dbo.A01 set BJXA0112 = @newOrgan where A00 = @newa00";

				SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
				AddParameter(cmd, "@newOrgan", newOrgan);
				AddParameter(cmd, "@newa00", newa00);
				cmd.ExecuteNonQuery();
				string sql3 = "update dbo.A01 set BJXA0111 = 'P1' where A00 = @newa00";
				cmd = new SqlCommand(sql3, objConnection, objTransaction);
				AddParameter(cmd, "@newa00", newa00);
				cmd.ExecuteNonQuery();
				//修改节点关系
				string sql1 = " select nodeid from d01_node_r where d00=@newOrgan";
				string nodeid1 = QueryScalar(BuildCommand(sql1, "@newOrgan", newOrgan)).ToString();
				sql = "update a01_node_r set nodeid = @nodeid where A00 = @newa00";
				cmd = new SqlCommand(sql, objConnection, objTransaction);
				AddParameter(cmd, "@nodeid", nodeid1);
				AddParameter(cmd, "@newa00", newa00);
				cmd.ExecuteNonQuery();

				// ExecuteScalar returns the first column of the first history row.
				// Convert.ToString turns a missing row or a NULL value into "", so the history row
				// below is added only when newa00 already has some node history.
				string sql5 = "select * from a01_node_history where a00=@newa00";
				string temp1 = Convert.ToString(QueryScalar(BuildCommand(sql5, "@newa00", newa00)));
				if (temp1.Trim() != "")
				{
					InsertNewRowA01_Node_History(newa00, nodeid1 , objConnection, objTransaction);
				}

				//设置无效
				TransferPerson.ReceiveA00_kqx(applyid, newOrgan, objConnection, objTransaction);

				string recordid = "";
				InsertNewRowC03Receive(newa00, newOrgan, type, date, objConnection, objTransaction, ref recordid);

				Exec(newa00, "SynA01", objConnection, objTransaction);
				Exec(newa00, "SYNC03", objConnection, objTransaction);

				objTransaction.Commit();

				ReportConditions.ReportPerson(newa00);

				// If several requests share this newa00, ExecuteScalar returns the applyid of the
				// first row only.
				string sql4 = "select applyid from T_Transferperson where newa00 = @newa00";
				string applyidkqx = QueryScalar(BuildCommand(sql4, "@newa00", newa00)).ToString();
				// These static AppVariable settings are shared by every caller in the process.
				// They are set right before the send objects are constructed.
				DXA.Adapter.JalviRex.AppVariable.conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"].ToString());
				DXA.Adapter.JalviRex.AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
				DXA.Adapter.JalviRex.AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";
				// The four keys line up by position with the table list a01, T_Transferperson,
				// c03, a01_node_history, and with the handle types ADD, ADD, Max, ADD.
				DXA.Adapter.JalviRex.FunctionTableRelationSend objSend3 = new DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] {
	newa00, applyidkqx, newa00,newa00},
"a01,T_Transferperson,c03,a01_node_history", new string[] {
	
}, new DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] {
	DXA.Adapter.JalviRex.EnumCommon.HandleTypes.ADD,DXA.Adapter.JalviRex.EnumCommon.HandleTypes.ADD, DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Max,DXA.Adapter.JalviRex.EnumCommon.HandleTypes.ADD}, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), null,"");
				// The two static flags are set only around the construction of objSend1 and are
				// cleared right after it.
				ReportConditions.KuaQuXianFlag = true;
				ReportConditions.KQXHuiZhiFlag = true;
				
				//生成消息体报文,发送,回滚
				ReportConditions.KuaQuXianAimNode = nodeid;
				DXA.Adapter.JalviRex.FunctionTableRelationSend objSend1 = new DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { applyidkqx
}, "T_Transferperson", new string[] { 
}, new DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { 
    DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Max}, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), ReportConditions.KuaQuXianAimNode, "", "DiaoRuDiaoChuHuiZhiOperation", new DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), ReportConditions.KuaQuXianAimNode, "", "", "7", ref ReportConditions.conn, "2000", ""));
				ReportConditions.KuaQuXianFlag = false;
				ReportConditions.KQXHuiZhiFlag = false;





				return null;
			}
			catch
			{
				if (objTransaction.Connection != null)
					objTransaction.Rollback();
				return BackName(newa00);
			}
			finally
			{
				objConnection.Close();
			}
	}

		

		/// <summary>
		/// 同节点调转成功
		/// </summary>
		/// <param name="a00"></param>
		/// <param name="newOrgan"></param>
		/// <param name="date"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static string MoveInSucessBase(string  a00, string newOrgan, string date, string type)
		{
			// Same-node completion. One update sets BJXA0112 and BJXA0111 'P1'; a01_node_r is
			// pointed at newOrgan's node; a receiving c03 row is added; and SynA01 and SYNC03 run.
			// A01, a01_node_r and C03 entries are queued before Commit, and the batch is sent
			// after it.
			SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]);
			SqlTransaction objTransaction = null;
			objConnection.Open();
            SendParaObj objSend = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), null, 2000);
			try
			{
				objTransaction = objConnection.BeginTransaction();
				string sql = "update dbo.A01 set BJXA0112 = @newOrgan,BJXA0111 = 'P1' where A00 = @a00";
				SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
				AddParameter(cmd, "@newOrgan", newOrgan);
				AddParameter(cmd, "@a00", a00);
				cmd.ExecuteNonQuery();
				//修改节点关系
				string sql1 = " select nodeid from d01_node_r where d00=@newOrgan";
				string nodeid = QueryScalar(BuildCommand(sql1, "@newOrgan", newOrgan)).ToString();
				sql = "update a01_node_r set nodeid = @nodeid where A00 = @a00";
				cmd = new SqlCommand(sql, objConnection, objTransaction);
				AddParameter(cmd, "@nodeid", nodeid);
				AddParameter(cmd, "@a00", a00);
				cmd.ExecuteNonQuery();

				string recordid = "";
				InsertNewRowC03Receive(a00, newOrgan, date, type, objConnection, objTransaction, ref recordid);
				Exec(a00, "SynA01", objConnection, objTransaction);
                Exec(a00, "SYNC03", objConnection, objTransaction);
				tableSendObj objABC = new tableSendObj(a00, "A01", EnumCommon.HandleTypes.Update);
				objSend.Addtable(objABC);
				objABC = new tableSendObj(a00, "a01_node_r", EnumCommon.HandleTypes.Update);
				objSend.Addtable(objABC);
				objABC = new tableSendObj(recordid, "C03", EnumCommon.HandleTypes.ADD);
				objSend.Addtable(objABC);

                objSend.AddProcedure(" SynA01 '" + a00 + "'");
                objSend.AddProcedure(" SYNC03 '" + a00 + "'");

				objTransaction.Commit();

                if (ObbevikCommon.CheckRuleOfCurrentNode())
                {
                    objSend.FilerFlag = false;
                    objSend.SendSingleBag();
                }
				return null;
			}
			catch
			{
				if (objTransaction.Connection != null)
					objTransaction.Rollback();
				return BackName(a00);
			}
			finally
			{
				objConnection.Close();
			}
		}

		/// <summary>
		/// 转出失败
		/// </summary>
		/// <param name="applyid"></param>
		/// <param name="resons"></param>
		/// <returns></returns>
		public static string MoveInOrganFail(string applyid, string resons)
		{
			// Reads the request's a00 and ToOrganDWCode on separate connections. A blank a00
			// returns null.
			string sql1 = " select a00 from T_TransferPerson where applyid=@applyid";
			string a00 = QueryScalar(BuildCommand(sql1, "@applyid", applyid)).ToString();
			string sqlorgan = "select  ToOrganDWCode  from  T_TransferPerson where applyid=@applyid";
			string newOrgan = QueryScalar(BuildCommand(sqlorgan, "@applyid", applyid)).ToString();

			if (a00 != "" && a00 != null)
			{
				return  MoveInFail(a00, applyid, newOrgan, resons);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 调入失败转出
		/// </summary>
		/// <param name="a00"></param>
		/// <param name="applyid"></param>
		/// <param name="newOrgan"></param>
		/// <param name="resons"></param>
		/// <returns></returns>
		public static string MoveInFail(string a00, string applyid ,string newOrgan, string resons)
		{
			// Rejects a transfer; the transaction is begun before the try, so the catch always has
			// one. It requires an old organ on the request, marks the request through
			// TransferPerson.BackA00s, and deletes the person's BJJC03 rows flagged BJJC0399 = 1.
			// It then runs the three sync procedures, commits, queues and sends. It returns null
			// on success or a00's a0101.
			SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]);
			SqlTransaction objTransaction = null;
			objConnection.Open();
			objTransaction = objConnection.BeginTransaction();
			try
			{
				string oldorgan = TransferPerson.GetOldOrgan(applyid);

				if (oldorgan == null || oldorgan == "")
				{
					// Throwing here sends control to the catch, which rolls back and returns the
					// name.
					throw new System.Exception("没有找到调转记录");
				}
                SendParaObj objSend = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), null, 2000);

				// BackA00s works inside the same transaction as the delete and sync calls that
				// follow.
				TransferPerson.BackA00s(applyid,resons, objConnection, objTransaction);
				string recordid = "";
				try
				{
					// A failing delete is swallowed, leaving recordid as "", so no BJJC03 Delete
					// entry is queued.
					recordid = DeleteBJJC03_obbevik(a00, objConnection, objTransaction);
				}
				catch { }
				Exec(a00, "SynA01", objConnection, objTransaction);
				Exec(a00, "SYNC03", objConnection, objTransaction);
				Exec(a00, "SYNBJJC03", objConnection, objTransaction);
				objTransaction.Commit();

				tableSendObj objABC = new tableSendObj(applyid, "t_transferperson", EnumCommon.HandleTypes.Update);
				objSend.Addtable(objABC);
                // A Delete entry is queued only when a BJJC03 recordid was found.
                if (recordid.Trim().Length > 0)
                {
                    objABC = new tableSendObj(recordid, "BJJC03", EnumCommon.HandleTypes.Delete);
                    objSend.Addtable(objABC);
                }
				objSend.AddProcedure("SynA01 '" + a00 + "'");
				objSend.AddProcedure("SYNC03 '" + a00 + "'");
				objSend.AddProcedure("SYNBJJC03 '" + a00 + "'");

			    // Send errors are swallowed after the commit, so the result stays null.
			    try{
                    if (ObbevikCommon.CheckRuleOfCurrentNode())
				    {
					    objSend.FilerFlag = false;
					    objSend.SendSingleBag();
				    }
			}
			catch {}
				return null;
			}
			catch
			{
				if (objTransaction.Connection != null)
					objTransaction.Rollback();
				return BackName(a00);
			}
			finally
			{
				objConnection.Close();
			}
		}

		/// <summary>
		/// Reads newa00, ToOrganDWCode and fromnode from the request. fromnode is passed on as the
		/// node that receives the follow-up message.
		/// </summary>
		public static string MoveInOrganFail(string applyid, string resons, bool kqx_flag)
		{
			string sql1 = " select newa00 from T_TransferPerson where applyid=@applyid";
			string a00 = QueryScalar(BuildCommand(sql1, "@applyid", applyid)).ToString();
			string sqlorgan = "select  ToOrganDWCode  from  T_TransferPerson where applyid=@applyid";
			string newOrgan = QueryScalar(BuildCommand(sqlorgan, "@applyid", applyid)).ToString();
			string sqlnodeid = "select fromnode from T_TransferPerson where applyid=@applyid";
			string nodeid = QueryScalar(BuildCommand(sqlnodeid, "@applyid", applyid)).ToString();

			if (a00 != "" && a00 != null)
			{
				return MoveInFail(a00, applyid, newOrgan, resons, nodeid);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 调入失败转出
		/// </summary>
		/// <param name="a00"></param>
		/// <param name="applyid"></param>
		/// <param name="newOrgan"></param>
		/// <param name="resons"></param>
		/// <param name="nodeid"></param>
		/// <returns></returns>
		public static string MoveInFail(string a00, string applyid, string newOrgan, string resons,string nodeid)
		{
			// Cross-node rejection. It follows the same steps as the four-argument MoveInFail;
			// then, when a T_TransferPerson row has newa00 equal to a00, it sends that row's
			// applyid as an Update addressed to nodeid.
			SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]);
			SqlTransaction objTransaction = null;
			objConnection.Open();
			objTransaction = objConnection.BeginTransaction();
			try
			{
				string oldorgan = TransferPerson.GetOldOrgan(applyid);

				if (oldorgan == null || oldorgan == "")
				{
					throw new System.Exception("没有找到调转记录");
				}
                SendParaObj objSend = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), null, 2000);

				TransferPerson.BackA00s(applyid, resons, objConnection, objTransaction);
				string recordid = "";
				try
				{
					recordid = DeleteBJJC03_obbevik(a00, objConnection, objTransaction);
				}
				catch { }
				Exec(a00, "SynA01", objConnection, objTransaction);
				Exec(a00, "SYNC03", objConnection, objTransaction);
				Exec(a00, "SYNBJJC03", objConnection, objTransaction);
				objTransaction.Commit();

				tableSendObj objABC = new tableSendObj(applyid, "t_transferperson", EnumCommon.HandleTypes.Update);
				objSend.Addtable(objABC);
                if (recordid.Trim().Length > 0)
                {
                    objABC = new tableSendObj(recordid, "BJJC03", EnumCommon.HandleTypes.Delete);
                    objSend.Addtable(objABC);
                }
				objSend.AddProcedure("SynA01 '" + a00 + "'");
				objSend.AddProcedure("SYNC03 '" + a00 + "'");
				objSend.AddProcedure("SYNBJJC03 '" + a00 + "'");

				try
				{
					if (ObbevikCommon.CheckRuleOfCurrentNode())
					{
						objSend.FilerFlag = false;
						objSend.SendSingleBag();
					}
				}
				catch { }

				// Looked up after Commit on a separate connection. Only the first matching row's
				// applyid is sent.
				DataTable dt = QueryTable(BuildCommand("select * from t_transferperson where newa00=@a00", "@a00", a00));
				if (dt.Rows.Count > 0)
				{
					DXA.Adapter.JalviRex.AppVariable.conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"].ToString());
					DXA.Adapter.JalviRex.AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\MessageLog\\";
					DXA.Adapter.JalviRex.AppVariable.PicPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "\\照片\\";
					// The constructor's target node comes from the static
					// ReportConditions.KuaQuXianAimNode, while the Message is addressed to nodeid.
					DXA.Adapter.JalviRex.FunctionTableRelationSend objSend1 = new DXA.Adapter.JalviRex.FunctionTableRelationSend(new string[] { dt.Rows[0]["applyid"].ToString()
}, "t_transferperson", new string[] { 
}, new DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { 
    DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update}, 2000, System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), ReportConditions.KuaQuXianAimNode, "", "DiaoRuDiaoChuOperation", new DXA.Adapter.Common.Message("5", System.Web.HttpContext.Current.Session["NODE_ID"].ToString(),nodeid, "", "", "6", ref ReportConditions.conn, "2000", ""));
				}

				return null;
			}
			catch
			{
				if (objTransaction.Connection != null)
				{
					objTransaction.Rollback();
				}
				return BackName(a00);
			}
			finally
			{
				objConnection.Close();
			}
		}

		/// <summary>
		/// 调转回
		/// </summary>
		/// <param name="applyid"></param>
		/// <returns></returns>
		public static string MoveBack(string applyid)
		{
			// Three separate lookups read a00, ToOrganDWCode and isnotzis from the request.
			// isnotzis equal to "1" selects MoveBack_kqx; any other value selects the same-node
			// MoveBack.
			string sql1 = " select a00 from T_TransferPerson where applyid=@applyid";
			string a00 = QueryScalar(BuildCommand(sql1, "@applyid", applyid)).ToString();
			string sqlorgan = "select  ToOrganDWCode  from  T_TransferPerson where applyid=@applyid";
			string newOrgan = QueryScalar(BuildCommand(sqlorgan, "@applyid", applyid)).ToString();
			string sqlisnotzis = "select isnotzis from T_TransferPerson where applyid=@applyid";
			string isnotzis = QueryScalar(BuildCommand(sqlisnotzis, "@applyid", applyid)).ToString();
			if (a00 != "" && a00 != null)
			{
				if (isnotzis == "1")
				{
					return MoveBack_kqx(a00, applyid, newOrgan);
				}
				else
				return MoveBack(a00, applyid, newOrgan);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 调转返回
		/// </summary>
		/// <param name="a00"></param>
		/// <param name="applyid"></param>
		/// <param name="newOrgan"></param>
		/// <returns></returns>
		public static string MoveBack(string a00, string applyid, string newOrgan)
		{
			// Undoes a transfer. It clears the transfer fields on the person's latest c03 row
			// marked c0399 = 1 for newOrgan, marks the request through ReturnA00s, deletes the
			// copy a01 row, and sets the old a01 row's bjxa0111 back to 'P1'. It then syncs,
			// commits, sends and calls ReportPerson. It returns null or a00's a0101.
			SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]);
			SqlTransaction objTransaction = null;
			objConnection.Open();
			objTransaction = objConnection.BeginTransaction();
            SendParaObj objSend = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), null, 2000);
			try
			{
				// All three request values are read before the check. An empty old organ throws
				// into the catch, which rolls back.
				string oldorgan = TransferPerson.GetOldOrgan(applyid);
				string oldA00 = TransferPerson.GetOldA00(applyid);
				string copyA00 = TransferPerson.GetCopyA00(applyid);

				if (oldorgan == null || oldorgan == "")
				{
					throw new System.Exception("没有找到调转记录");
				}
				string recordid = "";
				// recordid receives the cleared c03 row's id only when a matching row exists.
				// Otherwise it stays "", and the C03 entry carries that empty key.
				BackC03Record_obbevik(a00, newOrgan, objConnection, objTransaction ,ref recordid);
				tableSendObj objABC = new tableSendObj(recordid, "C03", EnumCommon.HandleTypes.Update);
				objSend.Addtable(objABC);

				TransferPerson.ReturnA00s(applyid, objConnection, objTransaction);
				objABC = new tableSendObj(applyid, "T_TransferPerson", EnumCommon.HandleTypes.Update);
				objSend.Addtable(objABC);
				// DeleteCopyA00 and resumeOldA00 catch their own SQL errors and report them only
				// through their bool result.
				DeleteCopyA00(copyA00, objConnection, objTransaction);
				objABC = new tableSendObj(copyA00, "A01", EnumCommon.HandleTypes.Update);
				objSend.Addtable(objABC);
				resumeOldA00(oldA00, objConnection, objTransaction);
				objABC = new tableSendObj(oldA00, "A01", EnumCommon.HandleTypes.Update);
				objSend.Addtable(objABC);
				Exec(a00, "SynA01", objConnection, objTransaction);
				Exec(a00, "SYNC03", objConnection, objTransaction);

				objSend.AddProcedure(" SynA01 '" + a00 + "'");
				objSend.AddProcedure(" SYNC03 '" + a00 + "'");

				objTransaction.Commit();

                if (ObbevikCommon.CheckRuleOfCurrentNode())
                {
                    objSend.FilerFlag = false;
                    objSend.SendSingleBag();
                }

				ReportConditions.ReportPerson(a00);
				return null;
			}
			catch
			{
				if (objTransaction.Connection != null)
					objTransaction.Rollback();
				return BackName(a00);
			}
			finally
			{
				objConnection.Close();
			}
		}

		/// <summary>
		/// Same as MoveBack, except that the c03 row to clear is the latest one with c0399 = 1,
		/// without matching newOrgan's name.
		/// </summary>
		public static string MoveBack_kqx(string a00, string applyid, string newOrgan)
		{
			SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
			SqlTransaction objTransaction = null;
			objConnection.Open();
			objTransaction = objConnection.BeginTransaction();
			SendParaObj objSend = new SendParaObj(System.Web.HttpContext.Current.Session["NODE_ID"].ToString(), null, 2000);
			try
			{
				string oldorgan = TransferPerson.GetOldOrgan(applyid);
				string oldA00 = TransferPerson.GetOldA00(applyid);
				string copyA00 = TransferPerson.GetCopyA00(applyid);

				if (oldorgan == null || oldorgan == "")
				{
					throw new System.Exception("没有找到调转记录");
				}
				string recordid = "";
                BackC03Record_obbevik_kqx(a00, objConnection, objTransaction, ref recordid);
				tableSendObj objABC = new tableSendObj(recordid, "C03", EnumCommon.HandleTypes.Update);
				objSend.Addtable(objABC);

				TransferPerson.ReturnA00s(applyid, objConnection, objTransaction);
				objABC = new tableSendObj(applyid, "T_TransferPerson", EnumCommon.HandleTypes.Update);
				objSend.Addtable(objABC);
				DeleteCopyA00(copyA00, objConnection, objTransaction);
				objABC = new tableSendObj(copyA00, "A01", EnumCommon.HandleTypes.Update);
				objSend.Addtable(objABC);
				resumeOldA00(oldA00, objConnection, objTransaction);
				objABC = new tableSendObj(oldA00, "A01", EnumCommon.HandleTypes.Update);
				objSend.Addtable(objABC);
				Exec(a00, "SynA01", objConnection, objTransaction);
				Exec(a00, "SYNC03", objConnection, objTransaction);

				objSend.AddProcedure(" SynA01 '" + a00 + "'");
				objSend.AddProcedure(" SYNC03 '" + a00 + "'");

				objTransaction.Commit();

				if (ObbevikCommon.CheckRuleOfCurrentNode())
				{
					objSend.FilerFlag = false;
					objSend.SendSingleBag();
				}

				ReportConditions.ReportPerson(a00);
				return null;
			}
			catch
			{
				if (objTransaction.Connection != null)
					objTransaction.Rollback();
				return BackName(a00);
			}
			finally
			{
				objConnection.Close();
			}
		}

		/// <summary>
		/// 将人员的节点与节点机构同时转出或者转入时，需要修改A01_Node_R表
		/// </summary>
		/// <param name="a00"></param>
		/// <param name="organid"></param>
		/// <param name="objConnection"></param>
		/// <param name="objTransaction"></param>
		public static void ChangeA01_node_R(string a00, string organid, SqlConnection objConnection,
			SqlTransaction objTransaction)
		{
			//修改节点关系
			string sql = "update a01_node_r set nodeid=(select nodeid from d01_node_r where d00=@organid)  where a00=@a00";
			// The sub-select sets nodeid to NULL when organid has no d01_node_r row, and raises an
			// error when it has more than one.
			SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
			AddParameter(cmd, "@organid", organid);
			AddParameter(cmd, "@a00", a00);
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// 返回姓名
		/// </summary>
		/// <param name="a00"></param>
		/// <returns></returns>
		public static string BackName(string a00)
		{
			// Returns the person's a0101, which callers use as the failure message.
			string sql = "select a0101 from a01 where  a00=@a00";
			return QueryScalar(BuildCommand(sql, "@a00", a00)).ToString();
		}

        /// <summary>
        /// 月光族转入时，判断是否同组织内党支部之间的调转
        /// </summary>
        /// <param name="a00"></param>
        /// <param name="newOrgan"></param>
		public static string MoveFromBranch(string a00, string newOrgan)
		{
			// When the person has a current BJXA0112, it appends a description of the change to
			// two static log strings on Person.Person. It then moves the person with
			// MoveInSameOrgan and returns that result. Otherwise it returns "" without changes.
			string sql1 = "select BJXA0112 from a01  where a00=@a00";
			string oldBranch = QueryScalar(BuildCommand(sql1, "@a00", a00)).ToString();
			string strMessage = "";
			string nameassql = "";
			if (oldBranch.Trim() != "")
			{
				nameassql = "select A0101 as 党员名 from A01 where A00=@a00";
				DataTable dt = QueryTable(BuildCommand(nameassql, "@a00", a00));
				//将日志生成用语句串起来方便以后生成日志
				Person.Person.strLogOldzbdz = Person.Person.strLogOldzbdz + "党员调转:" + CodeSimple.getLogStringByDataTable(dt, 0) + "人员ID," + a00 + ";原支部代码," + oldBranch + ";";
				Person.Person.strLogNewzbdz = Person.Person.strLogNewzbdz + "党员调转:" + CodeSimple.getLogStringByDataTable(dt, 0) + "人员ID," + a00 + ";新支部代码," + newOrgan + ";";
				strMessage = Data.ZuzhiGuanxi.ZuzhiGuanxiData.MoveInSameOrgan(a00, newOrgan);
			}
			return strMessage;
		}

        /// <summary>
        /// 月光族转入时，根据转入类型判断是否同组织内党支部之间的调转
        /// </summary>
        /// <param name="a00"></param>
        /// <param name="newOrgan"></param>
        /// <param name="moveInType"></param>
        /// <returns></returns>
		public static string MoveFromBranch(string a00, string newOrgan, string moveInType)
		{
            // An empty moveInType skips the c03 inserts and behaves like the two-argument
            // overload.
            if (string.IsNullOrEmpty(moveInType)) return MoveFromBranch(a00, newOrgan);

            try
            {
                // Adds a closing c03 row (C0399 0, C0321 '274', C0322 '1', dated now) for a person
                // whose BJXA0111 is 'P1' or 'P4'. C0327 takes newOrgan's D0101, and ID is one more
                // than the person's highest c03 id, or 1 when there is none. C0323 keeps the
                // current BJXA0112, which is still the old branch because the move happens
                // afterwards.
                QueryNonQuery(BuildCommand(@"INSERT INTO c03
		(		C0331,		C0321,		C0322,		ID,		C0317,		A00,		C0399,		C0327,		C0323	)	SELECT		b.c0411 AS C0331,		'274',		'1',		ISNull(c03.id + 1, 1),		getdate(),		a01.A00,		0,		(	SELECT TOP 1		D0101	FROM		D01	WHERE		D00 = @newOrgan	),		bjxa0112	FROM		a01	LEFT JOIN c03 ON c03.a00 = a01.a00	AND c03.id IN (		SELECT			MAX(id)		FROM			c03		WHERE			a00 = @a00	)	LEFT JOIN (		SELECT			c04.a00,			C0411		FROM			c04		INNER JOIN (			SELECT				MAX(id) AS id,				a00			FROM				c04			GROUP BY				a00		) c04b ON c04b.id = c04.id	AND c04b.a00 = c04.a00	) b ON b.a00 = a01.a00	WHERE		a01.a00 IN (@a00)	AND a01.BJXA0111 IN ('P1', 'P4')", "@newOrgan", newOrgan, "@a00", a00));

                // Adds the opening row, with C0399 1 and C0307 = moveInType. Each insert
                // autocommits on its own connection, so this one sees the row just added: a person
                // whose highest id was 4 gets 5 from the first insert and 6 from this one.
                QueryNonQuery(BuildCommand(@" INSERT INTO c03     (		C0304,		C0331,		C0301,		C0307,		C0305,		ID,		A00,		C0399,		C0323	)	SELECT		getdate(),		b.c0411 AS C0331,		(			SELECT TOP 1 D0101			FROM			D01			WHERE D00 = @newOrgan		),		@moveInType,		'1',		ISNull(c03.id + 1, 1),		a01.A00,		1,		bjxa0112	FROM		a01	LEFT JOIN c03 ON c03.a00 = a01.a00	AND c03.id IN (		SELECT			MAX(id)		FROM			c03		WHERE			a00 = @a00	)	LEFT JOIN (		SELECT			c04.a00,			C0411		FROM			c04		INNER JOIN (			SELECT				MAX(id) AS id,				a00			FROM				c04			GROUP BY				a00		) c04b ON c04b.id = c04.id	AND c04b.a00 = c04.a00	) b ON b.a00 = a01.a00	WHERE		a01.a00 IN (@a00)	AND a01.BJXA0111 IN ('P1', 'P4')", "@newOrgan", newOrgan, "@moveInType", moveInType, "@a00", a00));
            }
            catch(Exception ex)
            {
                string msg = ex.Message;
            }

            

			return MoveFromBranch(a00, newOrgan);
		}

		/// <summary>
		/// 判断是否同一节点
		/// </summary>
		/// <param name="a00"></param>
		/// <param name="newOrgan"></param>
		/// <returns></returns>
		public static bool judgeSameNode(string a00 , string newOrgan)
		{
			// Collects the distinct node ids of the person's current BJXA0112 and of newOrgan. It
			// returns true when there are two different nodes, and false when both map to one node
			// or when at most one of them has a mapping.
			string sql = " select distinct nodeid from d01_node_r where d00 in (select BJXA0112 from a01 where a00=@a00 union select @newOrgan)";
			DataTable dt = QueryTable(BuildCommand(sql, "@a00", a00, "@newOrgan", newOrgan));
			if (dt.Rows.Count > 1)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 转出的时候当政治面貌为置空时，需要为人员添加C03信息。
		/// </summary>
		/// <param name="organ"></param>
		/// <returns></returns>
		public static bool InsertNewRowC03(string a00, string organ, string newOrgan)
		{
			// Runs in autocommit on its own connection. Inserts a closing c03 row with C0321 '232'
			// and C0307 '132', dated now, with C0301 from organ's d0104 and C0327 from newOrgan's
			// d0104. It returns false instead of throwing on SQL errors.
			string sql = " insert into c03 (C0304,C0334,C0331,C0301,C0321,C0307,C0322,"
		+"  C0305,ID,C0317,A00,C0399,C0327) "
		+" select null ,C0334,b.c0411 as C0331,  "
		+" (select d0104 from d01 where d00=@organ), "
		+" '232','132','1','1', "
		+" isnull(id+1,1),getdate(),a01.A00,0,  "
		+" (select d0104 from d01 where d00=@newOrgan) "
		+ " from a01 left join c03 on c03.a00=a01.a00  "
		+" left join"
        +"  ( select c04.a00,C0411  from c04 inner join ("
        +"    select max(id) as  id ,a00 from c04" 
		+"  group by a00  "
        +"  ) c04b "
        +"    on c04b.id=c04.id and c04b.a00=c04.a00 "
        +" ) "
        + " b on b.a00=a01.a00  "
        + "  where a01.a00 =@a00";

			try
			{
				QueryNonQuery(BuildCommand(sql, "@organ", organ, "@newOrgan", newOrgan, "@a00", a00));
				return true;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// 转出的时候当政治面貌为置空时，需要为人员添加C03信息。
		/// </summary>
		/// <param name="organ"></param>
		/// <returns></returns>
		public static bool InsertNewRowC03(string a00, string organ, string newOrgan ,SqlConnection objConnection ,SqlTransaction objTransaction)
		{
			// Transactional variant that fills only C0331, C0321, C0322, ID, C0317, A00, C0399 and
			// C0327. organ is not part of the SQL, so only @newOrgan and @a00 are supplied.
			string sql = " insert into c03 (C0304,C0334,C0331,C0301,C0321,C0307,C0322,"
		+ "  C0305,ID,C0317,A00,C0399,C0327) "
		+ " select null ,null,b.c0411 as C0331,  "
		+ " null, "
		+ " '232',null,'1',null, "
		+ " isnull(id+1,1),getdate(),a01.A00,0,  "
		+ " (select d0104 from d01 where d00=@newOrgan) "
		+ " from a01 left join c03 on c03.a00=a01.a00  "
		+ " left join"
		+ "  ( select c04.a00,C0411  from c04 inner join ("
		+ "    select max(id) as  id ,a00 from c04"
		+ "  group by a00  "
		+ "  ) c04b "
		+ "    on c04b.id=c04.id and c04b.a00=c04.a00 "
		+ " ) "
		+ " b on b.a00=a01.a00  "
		+ "  where a01.a00 =@a00";
			try
			{
				SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
				AddParameter(cmd, "@newOrgan", newOrgan);
				AddParameter(cmd, "@a00", a00);
                cmd.ExecuteNonQuery();
				return true;
			}
            catch
            {
                return false;
            }
		}
        public static bool InsertNewRowC03(string a00, string organ, string newOrgan, SqlConnection objConnection, SqlTransaction objTransaction, ref string recordid)
        {
            // The Guid is created in code and written into the row; recordid keeps it even when
            // the insert fails. ID is the person's highest c03 id plus one: a highest id of 3
            // gives 4, and no rows gives 1.
            recordid = System.Guid.NewGuid().ToString();
            string sql = " insert into c03 (recordid,C0304,C0334,C0331,C0301,C0321,C0307,C0322,"
        + "  C0305,ID,C0317,A00,C0399,C0327) "
        + " select '" + recordid + "',null ,null,b.c0411 as C0331,  "
        + " null, "
        + " '232',null,'1',null, "
        + " (select (IsNull(max(id),0)+1) from c03 where c03.a00=@a00) as ID,getdate(),a01.A00,0,  "
        + " (select d0104 from d01 where d00=@newOrgan) "
        + " from a01  "
        + " left join"
        + "  ( select c04.a00,C0411  from c04 inner join ("
        + "    select max(id) as  id ,a00 from c04"
        + "  group by a00  "
        + "  ) c04b "
        + "    on c04b.id=c04.id and c04b.a00=c04.a00 "
        + " ) "
        + " b on b.a00=a01.a00  "
        + "  where a01.a00 =@a00";
            try
            {
                SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
                AddParameter(cmd, "@a00", a00);
                AddParameter(cmd, "@newOrgan", newOrgan);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }

		/// <summary>
		/// 转出的时候当政治面貌为置空时，需要为人员添加C03信息。
		/// </summary>
		/// <param name="organ"></param>
		/// <returns></returns>
		public static bool InsertNewRowC03forNull(string a00, string organ, string newOrgan,string date, string type, SqlConnection objConnection, SqlTransaction objTransaction)
		{
			// Like the transactional InsertNewRowC03, but with C0321 = type and C0317 = date taken
			// from the caller.
			string sql = " insert into c03 (C0304,C0334,C0331,C0301,C0321,C0307,C0322,"
		+ "  C0305,ID,C0317,A00,C0399,C0327) "
		+ " select null ,null,b.c0411 as C0331,  "
		+ " null, "
		+ " @type,null,'1',null, "
		+ " isnull(id+1,1),@date,a01.A00,0,  "
		+ " (select d0104 from d01 where d00=@newOrgan) "
		+ " from a01 left join c03 on c03.a00=a01.a00  "
		+ " left join"
		+ "  ( select c04.a00,C0411  from c04 inner join ("
		+ "    select max(id) as  id ,a00 from c04"
		+ "  group by a00  "
		+ "  ) c04b "
		+ "    on c04b.id=c04.id and c04b.a00=c04.a00 "
		+ " ) "
		+ " b on b.a00=a01.a00  "
		+ "  where a01.a00 =@a00";
			try
			{
				SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
				AddParameter(cmd, "@type", type);
				AddParameter(cmd, "@date", date);
				AddParameter(cmd, "@newOrgan", newOrgan);
				AddParameter(cmd, "@a00", a00);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch
			{
				return false;
			}
		}
        public static bool InsertNewRowC03forNull(string a00, string organ, string newOrgan, string date, string type, SqlConnection objConnection, SqlTransaction objTransaction , ref string recordid)
        {
            // recordid is set to a new Guid before the insert. Here C0327 is newOrgan's partymana
            // dmcpt rather than a d01 value.
            recordid = System.Guid.NewGuid().ToString();

            string sql = " insert into c03 (recordid,C0304,C0334,C0331,C0301,C0321,C0307,C0322,"
        + "  C0305,ID,C0317,A00,C0399,C0327) "
        + " select '" + recordid + "',null ,null,b.c0411 as C0331,  "
        + " null, "
        + " @type,null,'1',null, "
        + " isnull(id+1,1),@date,a01.A00,0,  "
        + " (select dmcpt from partymana where dmcod=@newOrgan) "
        + " from a01 left join c03 on c03.a00=a01.a00  "
        + " left join"
        + "  ( select c04.a00,C0411  from c04 inner join ("
        + "    select max(id) as  id ,a00 from c04"
        + "  group by a00  "
        + "  ) c04b "
        + "    on c04b.id=c04.id and c04b.a00=c04.a00 "
        + " ) "
        + " b on b.a00=a01.a00  "
        + "  where a01.a00 =@a00";
            try
            {
                SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
                AddParameter(cmd, "@type", type);
                AddParameter(cmd, "@date", date);
                AddParameter(cmd, "@newOrgan", newOrgan);
                AddParameter(cmd, "@a00", a00);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }

		/// <summary>
		/// 批量转出时向C03表插入新纪录
		/// </summary>
		/// <param name="a00"></param>
		/// <returns></returns>
		public static bool InsertNewRowC03ForDatabase(string a00, string newOrgan, string ChangeType, string DDDate, SqlConnection objConnection, SqlTransaction objTransaction)
		{
			// Batch insert of one c03 row per listed person. C0327 takes newOrgan as given,
			// without a lookup, and C0323 keeps each person's current bjxa0112. ID is one more
			// than the joined c03 row's id, or 1 when no row joins.
			string sql = " insert into c03 (C0304,C0334,C0331,C0301,C0321,C0307,C0322,"
		+ "  C0305,ID,C0317,A00,C0399,C0327,C0323) "
		+ " select null ,null,b.c0411 as C0331,  "
		+ " null, "
		+"  @ChangeType,null,'1',null, "
        + " isnull(c03.id+1,1),@DDDate,a01.A00,0,  "
		+ "  @newOrgan,bjxa0112 "
		+ " from a01 " 
        + " left join c03 on c03.a00=a01.a00 and c03.id in(select max(id) from c03 where a00 in ({0})) "
		+ " left join"
		+ "  ( select c04.a00,C0411  from c04 inner join ("
		+ "    select max(id) as  id ,a00 from c04"
		+ "  group by a00  "
		+ "  ) c04b "
		+ "    on c04b.id=c04.id and c04b.a00=c04.a00 "
		+ " ) "
		+ " b on b.a00=a01.a00  "
		+ "  where a01.a00 in ({0})";
			try
			{
				SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
				// The {0} slots are filled with the @a000, @a001... names that AddInParameters has
				// just attached to this command.
				cmd.CommandText = string.Format(sql, AddInParameters(cmd, "@a00", a00));
				AddParameter(cmd, "@ChangeType", ChangeType);
				AddParameter(cmd, "@DDDate", DDDate);
				AddParameter(cmd, "@newOrgan", newOrgan);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch 
			{
				return false;
			}
		}

        public static bool InsertNewRowC03(string a00, string organ, string newOrgan, string type, string date, SqlConnection objConnection, SqlTransaction objTransaction ,ref string recordid)
        {
            // C0301 gets organ's d0104 and C0327 gets newOrgan's partymana name. Only the person's
            // highest-id c03 row is joined, so ID becomes that id plus one, or 1.
            recordid = System.Guid.NewGuid().ToString();

            string sql = " insert into c03 (recordid,C0304,C0334,C0331,C0301,C0321,C0307,C0322,"
        + "  C0305,ID,C0317,A00,C0399,C0327) "
        + " select '" + recordid + "',null ,C0334,b.c0411 as C0331,  "
        + " (select d0104 from d01 where d00=@organ), "
        + " @type,'132','1','1', "
        + " isnull(id+1,1),@date,a01.A00,0,  "
        + " (select dmcpt from partymana where dmcod=@newOrgan) "
        + " from a01 left join c03 on c03.a00=a01.a00 and c03.id =(select max(id) from c03 where a00 =@a00 group by a00) "
        + " left join"
        + "  ( select c04.a00,C0411  from c04 inner join ("
        + "    select max(id) as  id ,a00 from c04" 
		+"  group by a00  "
        + "  ) c04b "
        + "    on c04b.id=c04.id and c04b.a00=c04.a00 "
        + " ) "
        + " b on b.a00=a01.a00  "
        + "  where a01.a00 =@a00";
            try
            {
                SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
                AddParameter(cmd, "@organ", organ);
                AddParameter(cmd, "@type", type);
                AddParameter(cmd, "@date", date);
                AddParameter(cmd, "@newOrgan", newOrgan);
                AddParameter(cmd, "@a00", a00);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool InsertNewRowC03(string a00, string organ, string newOrgan, string type, string date, SqlConnection objConnection, SqlTransaction objTransaction)
        {
            // Same insert without a recordid, with C0327 taken from newOrgan's d0104.
            string sql = " insert into c03 (C0304,C0334,C0331,C0301,C0321,C0307,C0322,"
        + "  C0305,ID,C0317,A00,C0399,C0327) "
        + " select null ,C0334,b.c0411 as C0331,  "
        + " (select d0104 from d01 where d00=@organ), "
        + " @type,'132','1','1', "
        + " isnull(id+1,1),@date,a01.A00,0,  "
        + " (select d0104 from d01 where d00=@newOrgan) "
        + " from a01 left join c03 on c03.a00=a01.a00 and c03.id =(select max(id) from c03 where a00 =@a00 group by a00) "
        + " left join"
        + "  ( select c04.a00,C0411  from c04 inner join ("
        + "    select max(id) as  id ,a00 from c04"
		+"  group by a00  "
        + "  ) c04b "
        + "    on c04b.id=c04.id and c04b.a00=c04.a00 "
        + " ) "
        + " b on b.a00=a01.a00  "
        + "  where a01.a00 =@a00";
            try
            {
                SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
                AddParameter(cmd, "@organ", organ);
                AddParameter(cmd, "@type", type);
                AddParameter(cmd, "@date", date);
                AddParameter(cmd, "@newOrgan", newOrgan);
                AddParameter(cmd, "@a00", a00);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 调入成功调入节点生成调入的记录
        /// </summary>
        /// <param name="a00"></param>
        /// <param name="newOrgan"></param>
        /// <param name="type"></param>
        /// <param name="date"></param>
        /// <param name="objConnection"></param>
        /// <param name="objTransaction"></param>
        /// <returns></returns>
        public static bool InsertNewRowC03Receive(string a00, string newOrgan, string type, string date, SqlConnection objConnection, SqlTransaction objTransaction)
        {
            // Receiving row: C0304 = date, C0301 = newOrgan's d0104, C0307 = type, C0305 '1', with
            // the closing columns left NULL. ID is one more than the person's highest c03 id, or
            // 1.
            string sql = " insert into c03 (C0304,C0334,C0331,C0301,C0321,C0307,C0322,"
        + "  C0305,ID,C0317,A00,C0399,C0327) "
        + " select @date ,C0334,null,(select d0104 from d01 where d00=@newOrgan), "
        + " null,@type,null,'1', "
        + " isnull(id+1,1),null,a01.A00,0,null "
        + " from a01 left join c03 on c03.a00=a01.a00 and c03.id =(select max(id) from c03 where a00 =@a00 group by a00) "
        + "  left join"
        + "  ( select c04.a00,C0411  from c04 inner join ("
        + "    select max(id) as  id ,a00 from c04"
		+"  group by a00  "
        + "  ) c04b "
        + "    on c04b.id=c04.id and c04b.a00=c04.a00 "
        + " ) "
        + " b on b.a00=a01.a00  "
        + "  where a01.a00 =@a00";
            try
            {
                SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
                AddParameter(cmd, "@date", date);
                AddParameter(cmd, "@newOrgan", newOrgan);
                AddParameter(cmd, "@type", type);
                AddParameter(cmd, "@a00", a00);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool InsertNewRowC03Receive(string newa00, string newOrgan, string type, string date, SqlConnection objConnection, SqlTransaction objTransaction, ref string recordid)
        {
            // recordid gets a new Guid, which is written into the row.
            recordid = System.Guid.NewGuid().ToString();

            string sql = " insert into c03 (recordid,C0304,C0334,C0331,C0301,C0321,C0307,C0322,"
        + "  C0305,ID,C0317,A00,C0399,C0327) "
        + " select '" + recordid + "',@date ,C0334,null,(select d0104 from d01 where d00=@newOrgan), "
        + " null,@type,null,'1', "
        + " isnull(id+1,1),null,a01.A00,0,null "
        + " from a01 left join c03 on c03.a00=a01.a00 and c03.id =(select max(id) from c03 where a00 =@newa00 group by a00) "
        + "  left join"
        + "  ( select c04.a00,C0411  from c04 inner join ("
        + "    select max(id) as  id ,a00 from c04"
        + "  group by a00  "
        + "  ) c04b "
        + "    on c04b.id=c04.id and c04b.a00=c04.a00 "
        + " ) "
        + " b on b.a00=a01.a00  "
        + "  where a01.a00 =@newa00";
            try
            {
                SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
                AddParameter(cmd, "@date", date);
                AddParameter(cmd, "@newOrgan", newOrgan);
                AddParameter(cmd, "@type", type);
                AddParameter(cmd, "@newa00", newa00);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 转入成功调入节点生成调入的记录
        /// </summary>
        /// <param name="a00"></param>
        /// <param name="newOrgan"></param>
        /// <param name="objConnection"></param>
        /// <param name="objTransaction"></param>
        /// <returns></returns>
        public static bool InsertNewRowC03Receive(string a00, string newOrgan, SqlConnection objConnection, SqlTransaction objTransaction)
        {
            // Receiving row dated now, with C0307 '132' and C0301 from newOrgan's d0104.
            string sql = " insert into c03 (C0304,C0334,C0331,C0301,C0321,C0307,C0322,"
        + "  C0305,ID,C0317,A00,C0399,C0327) "
        + " select getdate() ,C0334,null,(select d0104 from d01 where d00=@newOrgan), "
        + " null,'132',null,'1', "
        + " isnull(id+1,1),null,a01.A00,0,null "
        + " from a01 left join c03 on c03.a00=a01.a00 and c03.id =(select max(id) from c03 where a00 =@a00 group by a00) "
        + "  left join"
        + "  ( select c04.a00,C0411  from c04 inner join ("
        + "    select max(id) as  id ,a00 from c04" 
		+"  group by a00  "
        + "  ) c04b "
        + "    on c04b.id=c04.id and c04b.a00=c04.a00 "
        + " ) "
        + " b on b.a00=a01.a00  "
        + "  where a01.a00 =@a00";
            try
            {
                SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
                AddParameter(cmd, "@newOrgan", newOrgan);
                AddParameter(cmd, "@a00", a00);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool InsertNewRowC03Receive(string a00, string newOrgan, SqlConnection objConnection, SqlTransaction objTransaction, ref string recordid)
        {
            // Guid-keyed version of the receiving row dated now; the Guid is returned through
            // recordid.
            recordid = System.Guid.NewGuid().ToString();

            string sql = " insert into c03 (recordid,C0304,C0334,C0331,C0301,C0321,C0307,C0322,"
        + "  C0305,ID,C0317,A00,C0399,C0327) "
        + " select  '" + recordid + "',getdate() ,C0334,null,(select d0104 from d01 where d00=@newOrgan), "
        + " null,'132',null,'1', "
        + " isnull(id+1,1),null,a01.A00,0,null "
        + " from a01 left join c03 on c03.a00=a01.a00 and c03.id =(select max(id) from c03 where a00 =@a00 group by a00) "
        + "  left join"
        + "  ( select c04.a00,C0411  from c04 inner join ("
        + "    select max(id) as  id ,a00 from c04"
        + "  group by a00  "
        + "  ) c04b "
        + "    on c04b.id=c04.id and c04b.a00=c04.a00 "
        + " ) "
        + " b on b.a00=a01.a00  "
        + "  where a01.a00 =@a00";
            try
            {
                SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
                AddParameter(cmd, "@newOrgan", newOrgan);
                AddParameter(cmd, "@a00", a00);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }

		/// <summary>
		/// 判断是否需要新增记录
		/// </summary>
		/// <param name="a00"></param>
		/// <returns></returns>
        public static bool judgeC03NewRecord(string a00)
        {
            // Both {0} slots get the same id parameters. The query counts rows whose id equals the
            // highest c03 id among the listed people and whose C0321 is set. It returns false when
            // such a row exists and true otherwise, including when the people have no c03 rows.
            // Example: one person whose latest row has C0321 NULL gives 0 and true, so callers
            // update that row.
            string sql = " select count(*) from c03 "
            + "  where id=("
            + "  select max(id) "
            + "  from c03 "
            + "  where a00 in ({0})"
            + "  )"
            + "  and  a00 in ({0})" + 
            " and C0321 is not null ";
            if (Convert.ToInt32(QueryScalar(BuildInCommand(sql, a00))) > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
		/// 修改政治面貌最后一条纪录
		/// </summary>
		/// <param name="a00"></param>
		/// <returns></returns>
		public static bool UPdateC03LastRecord(string a00)
		{
			// Autocommit version that targets the row whose recordid sits on the person's highest
			// c03 id. C0331 comes from the person's highest-id c04 row.
			string sql = " update c03 set "
			+ "  C0331 = (select C0411  from c04 where id=("
			+ "  select max(id) "
			+ "  from c04 where a00=@a00 "
			+ " group by a00) and a00=@a00) "
			+ "  ,C0321='232' "
			+ " ,C0322='1' "
			+ " ,C0317= getdate() "
			+" ,C0327=( "
			+ " select d0104 from d01 where d00='new') "
			+ " where "
			+ " recordid =(select recordid from c03 where id= "
			+ " (select max(id) " 
			+ " from c03 where a00=@a00 " 
			+ " ) " 
			+ " and a00=@a00) ";
			try
			{
				QueryNonQuery(BuildCommand(sql, "@a00", a00));
				return true;
			}
			catch
			{
				return false;
			}
		}

        /// <summary>
		/// 转出不成功 回滚c03表
		/// </summary>
		/// <param name="a00"></param>
		/// <param name="neworgan"></param>
		public static void BackC03Record(string a00,string neworgan, SqlConnection objConnection,
			SqlTransaction objTransaction)
		{
			// Clears C0317, C0327, C0321 and C0322 on the person's highest-id c03 row among those
			// with c0399 = 1 and C0327 equal to neworgan's partymana dmcpt. When none matches,
			// max(id) is NULL and nothing changes.
			string sql = " update c03 set C0317=null,C0327=null,C0321=null, "
        + " C0322=null "
        + " where id =(select max(id) from   c03 where a00 =@a00 " 
			+ " and c0399=1 and C0327 =(select dmcpt from  partymana where dmcod =@neworgan ) " 
			+ "   group by a00) "
			+ "  and a00=@a00";
			SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
			AddParameter(cmd, "@a00", a00);
			AddParameter(cmd, "@neworgan", neworgan);
			cmd.ExecuteNonQuery();
		}

        public static void BackC03Record_obbevik(string a00, string neworgan, SqlConnection objConnection,
    SqlTransaction objTransaction, ref string recordid)
        {
            // The row's recordid is read first, within the transaction. recordid stays as passed
            // in when no row matches.
            string sqlrecordid = "  select recordid from c03 where id =(select max(id) from   c03 where a00 =@a00 "
           + " and c0399=1 and C0327 =(select dmcpt from  partymana where dmcod =@neworgan ) "
           + "   group by a00) "
           + "  and a00=@a00";
            SqlCommand cmd1 = new SqlCommand(sqlrecordid, objConnection, objTransaction);
            AddParameter(cmd1, "@a00", a00);
            AddParameter(cmd1, "@neworgan", neworgan);
            SqlDataAdapter da1 = new SqlDataAdapter(cmd1);
            DataSet ds1 = new DataSet();
            da1.Fill(ds1);
            if (ds1.Tables[0].Rows.Count > 0)
            {
                recordid = ds1.Tables[0].Rows[0]["recordid"].ToString();
            }
            string sql = " update c03 set C0317=null,C0327=null,C0321=null, "
			+" C0322=null "
			+ " where id =(select max(id) from   c03 where a00 =@a00 "
			+ " and c0399=1 and C0327 =(select dmcpt from  partymana where dmcod =@neworgan ) "
			+ "   group by a00) "
			+ "  and a00=@a00";
            SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
            AddParameter(cmd, "@a00", a00);
            AddParameter(cmd, "@neworgan", neworgan);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Same as BackC03Record_obbevik without the neworgan filter, so the latest c03 row with
        /// c0399 = 1 is cleared.
        /// </summary>
        public static void BackC03Record_obbevik_kqx(string a00, SqlConnection objConnection,
    SqlTransaction objTransaction, ref string recordid)
        {
            string sqlrecordid = "  select recordid from c03 where id =(select max(id) from c03 where a00 =@a00 "
           + " and c0399=1  " +
           "   group by a00) "
           + "  and a00=@a00";
            SqlCommand cmd1 = new SqlCommand(sqlrecordid, objConnection, objTransaction);
            AddParameter(cmd1, "@a00", a00);
            SqlDataAdapter da1 = new SqlDataAdapter(cmd1);
            DataSet ds1 = new DataSet();
            da1.Fill(ds1);
            if (ds1.Tables[0].Rows.Count > 0)
            {
                recordid = ds1.Tables[0].Rows[0]["recordid"].ToString();
            }
            string sql = " update c03 set C0317=null,C0327=null,C0321=null, "
            + " C0322=null "
            + " where id =(select max(id) from   c03 where a00 =@a00 "
             + " and c0399=1 " +
            "   group by a00) "
            + "  and a00=@a00";
            SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
            AddParameter(cmd, "@a00", a00);
            cmd.ExecuteNonQuery();
        }

		/// <summary>
		/// 修改政治面貌最后一条纪录
		/// </summary>
		/// <param name="a00"></param>
		/// <param name="newOrgan"></param>
		/// <returns></returns>
		public static bool UPdateC03LastRecord(string a00, string newOrgan,SqlConnection objConnection,
			SqlTransaction objTransaction)
		{
			// Stamps the person's latest c03 row: C0331 from the highest-id c04 row, C0321 '232',
			// C0322 '1', C0317 now, and C0327 from newOrgan's d0104. The row is located through
			// its recordid, so that column must be filled for a match.
			string sql = " update c03 set "
		+ "  C0331 = (select C0411  from c04 where id=("
		+ "  select max(id) "
		+ "  from c04 where a00=@a00 "
		+ " group by a00) and a00=@a00) "
		+ "  ,C0321='232' "
		+ " ,C0322='1' "
		+ " ,C0317= getdate() "
		+ " ,C0327=( "
		+ " select d0104 from d01 where d00=@newOrgan) "
		+ " where "
		+ " recordid =(select recordid from c03 where id= "
		+ " (select max(id) " 
		+ " from c03 where a00=@a00 " 
		+ " ) " 
		+ " and a00=@a00) "; 
			try
			{
				SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
				AddParameter(cmd, "@a00", a00);
				AddParameter(cmd, "@newOrgan", newOrgan);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch
			{
				return false;
			}
		}
        public static bool UPdateC03LastRecord(string a00, string newOrgan, SqlConnection objConnection,
            SqlTransaction objTransaction ,ref string recordid)
        {
            // Reads the target row's recordid before the update. recordid is left unchanged when
            // the person has no c03 row.
            string sqlrecordid = " select recordid from c03 where id=  "
                                        + " (select max(id) "
                                        + " from c03 where a00=@a00 "
                                        + " ) "
                                        + " and  a00=@a00";
            SqlCommand cmd1 = new SqlCommand(sqlrecordid, objConnection, objTransaction);
            AddParameter(cmd1, "@a00", a00);
            SqlDataAdapter da1 = new SqlDataAdapter(cmd1);
            DataSet ds1 = new DataSet();
            da1.Fill(ds1);
            if (ds1.Tables[0].Rows.Count > 0)
            {
                recordid = ds1.Tables[0].Rows[0]["recordid"].ToString();
            }
            string sql = " update c03 set "
			+ "  C0331 = (select C0411  from c04 where id=("
			+ "  select max(id) "
			+ "  from c04 where a00=@a00 "
			+ " group by a00) and a00=@a00) "
			+ "  ,C0321='232' "
			+ " ,C0322='1' "
			+ " ,C0317= getdate() "
			+ " ,C0327=( "
			+ " select d0104 from d01 where d00=@newOrgan) "
			+ " where "
			+ " recordid =(select recordid from c03 where id= "
			+ " (select max(id) "
			+ " from c03 where a00=@a00 "
			+ " ) "
			+ " and a00=@a00) ";
            try
            {
                cmd1 = new SqlCommand(sql, objConnection, objTransaction);
                AddParameter(cmd1, "@a00", a00);
                AddParameter(cmd1, "@newOrgan", newOrgan);
                cmd1.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }

		/// <summary>
		/// 修改最后一条纪录
		/// </summary>
		/// <param name="a00"></param>
		/// <param name="newOrgan"></param>
		/// <returns></returns>
        public static bool UPdateC03LastRecordForOutdatabase(string a00, string newOrgan, string ChangeType, string DDDate, SqlConnection objConnection,
            SqlTransaction objTransaction)
        {
            // The same id parameters fill all four {0} slots. ChangeType, DDDate and newOrgan are
            // written as given.
            string sql = " update c03 set "
        + "  C0331 = (select C0411  from c04 where id=("
        + "  select max(id) "
        + "  from c04 where a00 in ({0}) "
        + " group by a00) and a00 in ({0})) "
        + "  ,C0321=@ChangeType "
        + " ,C0322='1' "
        + " ,C0317= @DDDate "
        + " ,C0327= @newOrgan " +
        " where "
        + " recordid =(select recordid from c03 where id= "
        + " (select max(id) "
        + " from c03 where a00 in ({0}) "
        + " ) "
        + " and a00 in ({0})) ";
            try
            {
                SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
                cmd.CommandText = string.Format(sql, AddInParameters(cmd, "@a00", a00));
                AddParameter(cmd, "@ChangeType", ChangeType);
                AddParameter(cmd, "@DDDate", DDDate);
                AddParameter(cmd, "@newOrgan", newOrgan);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool UPdateC03LastRecordForOutdatabase_obbevik(string a00, string newOrgan, string ChangeType, string DDDate, SqlConnection objConnection,
            SqlTransaction objTransaction, ref string recordid)
        {
            // Adds C0323, taken from the first listed person's bjxa0112. After the update, the
            // recordid of every row at the highest listed id is appended to recordid with a comma:
            // starting from "" with one row r1 gives "r1,".
            string sql = " update c03 set "
        + "  C0331 = (select C0411  from c04 where id=("
        + "  select max(id) "
        + "  from c04 where a00 in ({0}) "
        + " group by a00) and a00 in ({0})) "
        + "  ,C0321=@ChangeType "
        + " ,C0322='1' "
        + " ,C0317= @DDDate "
        + " ,C0327= @newOrgan "  + 
		" ,C0323=(select top 1 bjxa0112 from a01 where a00 in ({0})) " +
        " where "
        + " recordid =(select recordid from c03 where id= "
        + " (select max(id) "
        + " from c03 where a00 in ({0}) "
        + " ) "
        + " and a00 in ({0})) ";
            try
            {
                SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
                cmd.CommandText = string.Format(sql, AddInParameters(cmd, "@a00", a00));
                AddParameter(cmd, "@ChangeType", ChangeType);
                AddParameter(cmd, "@DDDate", DDDate);
                AddParameter(cmd, "@newOrgan", newOrgan);
                cmd.ExecuteNonQuery();
                string sqlRecordid = "select recordid from c03 where id=  "
                                        + " (select max(id) "
                                        + " from c03 where a00 in ({0}) "
                                        + " ) "
                                        + " and  a00 in ({0})";
                // BuildInCommand gives this query its own parameters. Attaching the open
                // connection and transaction lets it read the row just updated.
                SqlCommand cmdRecordid = BuildInCommand(sqlRecordid, a00);
                cmdRecordid.Connection = objConnection;
                cmdRecordid.Transaction = objTransaction;
                DataTable dt = new DataTable();
                new SqlDataAdapter(cmdRecordid).Fill(dt);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    recordid = recordid + dt.Rows[i]["recordid"].ToString() + ",";
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

		/// <summary>
		/// 修改最后一条纪录
		/// </summary>
		/// <param name="a00"></param>
		/// <param name="newOrgan"></param>
		/// <param name="type"></param>
		/// <param name="date"></param>
		/// <returns></returns>
		public static bool UPdateC03LastRecord(string a00, string newOrgan,string type,string date, SqlConnection objConnection,
			SqlTransaction objTransaction)
		{
			// Same update, with C0321 = type and C0317 = date taken from the caller.
			string sql = " update c03 set "
		+ "  C0331 = (select C0411  from c04 where id=("
		+ "  select max(id) "
		+ "  from c04 where a00=@a00 "
		+ " group by a00) and a00=@a00) "
		+ "  ,C0321=@type "
		+ " ,C0322='1' "
		+ " ,C0317= @date "
		+ " ,C0327=( "
		+ " select d0104 from d01 where d00=@newOrgan) "
		+ " where "
		+ " recordid =(select recordid from c03 where id= "
		+ " (select max(id) "
		+ " from c03 where a00=@a00 "
		+ " ) "
		+ " and a00=@a00) ";
			try
			{
				SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
				AddParameter(cmd, "@a00", a00);
				AddParameter(cmd, "@type", type);
				AddParameter(cmd, "@date", date);
				AddParameter(cmd, "@newOrgan", newOrgan);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch
			{
				return false;
			}
		}

        /// <summary>
        /// 修改最后一条纪录
        /// </summary>
        /// <param name="a00"></param>
        /// <param name="newOrgan"></param>
        /// <param name="type"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public static bool UPdateC03LastRecord(string a00, string newOrgan, string type, string date, SqlConnection objConnection,
            SqlTransaction objTransaction , ref string recordid)
        {
            // Here C0327 is newOrgan's partymana dmcpt. After the update, the latest row's
            // recordid is read inside the transaction; a person without c03 rows makes the method
            // return false.
            string sql = " update c03 set "
		+ "  C0331 = (select C0411  from c04 where id=("
		+ "  select max(id) "
		+ "  from c04 where a00=@a00 "
		+ " group by a00) and a00=@a00) "
		+ "  ,C0321=@type "
		+ " ,C0322='1' "
		+ " ,C0317= @date "
		+ " ,C0327=( "
		+ " select dmcpt from partymana where dmcod=@newOrgan) "
		+ " where "
		+ " recordid =(select recordid from c03 where id= "
		+ " (select max(id) "
		+ " from c03 where a00=@a00 "
		+ " ) "
		+ " and a00=@a00) ";
            try
            {
                SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
                AddParameter(cmd, "@a00", a00);
                AddParameter(cmd, "@type", type);
                AddParameter(cmd, "@date", date);
                AddParameter(cmd, "@newOrgan", newOrgan);
                cmd.ExecuteNonQuery();
                SqlCommand cmd1 = new SqlCommand("select recordid from c03 where id= (select max(id) "
                                        + " from c03 where a00=@a00 "
                                        + " ) "
                                        + " and a00=@a00", objConnection, objTransaction);
                AddParameter(cmd1, "@a00", a00);
                recordid = cmd1.ExecuteScalar().ToString();
                return true;
            }
            catch
            {
                return false;
            }
        }

		/// <summary>
		/// 判断是否为同一节点
		/// </summary>
		/// <param name="organ"></param>
		/// <param name="newOrgan"></param>
		/// <returns></returns>

		public static int judgeSameOrgan(string organ,string newOrgan)
		{
				// For each of the two organisation codes, takes the ancestor rows in
				// partymana_hiber at that code's lowest dmparentlev, then counts the distinct
				// dmparentcod values. Example: both codes under one parent give 1, different
				// parents give 2, and codes absent from the table give 0.
				string sql = " select distinct dmparentcod  "
							+"   from partymana_hiber "
							+"   inner join "
							+"   ( "
                            + "   select distinct dmcod,min(dmparentlev) as lev from partymana_hiber "
                            + "   left join d01 "
                            + "   on d01.d00=partymana_hiber.dmparentcod "
                            + "   and  d01.D0121<>'631' and d01.d0121<>'632' "
							+"   where dmcod "
							+"   in "
							+"   (@organ,@newOrgan) "
                            + "   group by dmcod "
							+"   )  a "
							+"   on a.dmcod=partymana_hiber.dmcod and partymana_hiber.dmparentlev=a.lev  ";
				
				DataTable dt = QueryTable(BuildCommand(sql, "@organ", organ, "@newOrgan", newOrgan));
				return dt.Rows.Count;
		}

        /// <summary>
        /// (县局长权限专用)
        /// 获取转出人员信息
        /// </summary>
        /// <param name="nodeid">节点编码</param>
        /// <param name="where"></param>
        /// <returns></returns>
        public static DataTable GetOutPersonsQuery(string nodeid, string where)
        {
            // Single quotes in nodeid are doubled before it is placed between quotes in the SQL.
            // where is appended as-is after the closing parenthesis, so it must be empty or start
            // with a connector such as and.
            nodeid = (nodeid ?? string.Empty).Replace("'", "''");
            string sql = " select a01.a00,a0101,GB22611.dmcpt as A0104,A3707B as A3707B "
                 + " ,OutReason as OutReason,   p1.dmcpt as outOrgan,p2.dmcpt as inOrgan,CONVERT(varchar(10) , ApplyTime, 20) as ApplyTime "
                 + " ,case Refuse when 1 then '已退回'  "
                 + " else '未退回' end as Refuse,  RefuseReason,CONVERT(varchar(10) , RefuseTime, 20)  as RefuseTime "
                 + "  from T_TransferPerson  "
                 + "   left join a01 on a01.a00=T_TransferPerson.a00 "
                 + " left join GB22611 on GB22611.dmcod=a01.A0104 "
                 + " left join A37 "
                 + " on A37.a00=a01.a00 and A3799 = 1 "
                 + " left join partymana as p1 on p1.dmcod=T_TransferPerson.FromOrganDWCode "
                 + " left join partymana as p2 on p2.dmcod=T_TransferPerson.ToOrganDWCode"
                 + " left join Z_NodeTree as z on z.nodeid=T_TransferPerson.ToNode"
                 + " where   "
                 + " FromOrganDWCode "
                 + " in "
                 + " ( "
                 + " select d00 from  d01_node_r where nodeid='"+nodeid+"'  " 

                 + " )  ";
            sql = sql + where; 


            return DataSource.ExecuteQuery(sql);
        }

        /// <summary>
        /// (县局长权限专用)
        /// 获取转入人员信息
        /// </summary>
        /// <param name="nodeid">节点编码</param>
        /// <param name="where"></param>
        /// <returns></returns>
        public static DataTable GetInPersonsQuery(string nodeid, string where)
        {
            nodeid = (nodeid ?? string.Empty).Replace("'", "''");
                // Lists transfers into organisations of nodeid. ReceivedState 0 and unknown values
                // show as not received; 1 and 3 show their own labels. where follows the same
                // rules as in GetOutPersonsQuery.
                string sql=" select a01.a00, a0101,GB22611.dmcpt as A0104,A3707B "
                             + " ,OutReason,   p1.dmcpt as outOrgan,p2.dmcpt as inOrgan,z.fullname,CONVERT(varchar(10) , ApplyTime, 20) as  ApplyTime  "
                             + " ,case ReceivedState when 0 then '未接收' when 1    then '目的节点已接收'  when 3 then '申请节点回收'  else '未接收' end  as ReceivedState,  CONVERT(varchar(10) , ReceivedTime, 20)  as  ReceivedTime,f.contactphone as contactphone  "
                             	+" from T_TransferPerson  "
                             +" left join a01 on a01.a00=T_TransferPerson.a00  "
                             +" left join GB22611 on GB22611.dmcod=a01.A0104 "
                             +" left join A37  "
                             +" on A37.a00=a01.a00 and A3799 = 1 "
                             + " left join partymana as p1 on p1.dmcod=T_TransferPerson.FromOrganDWCode "
                             + " left join partymana as p2 on p2.dmcod=T_TransferPerson.ToOrganDWCode "
                             +" left join Z_NodeTree as z on z.nodeid=T_TransferPerson.ToNode "
                             +" left join Z_NodeTree as f on f.nodeid=T_TransferPerson.FromNode  " 
                             	+" where   " 
                             +" toOrganDWCode " 
                             +" in  " 
                             +" ( " 
                             +" select d00 from  d01_node_r where   " 

                            + " nodeid='"+nodeid+"' "          
                            + " )  "; 
                sql = sql + where;

            return DataSource.ExecuteQuery(sql);
        }

		public static void InsertBJJC03(string a00, string date, string type, string BJJC0304, SqlConnection objConnection,
			SqlTransaction objTransaction)
		{
			// Inserts one BJJC03 snapshot row for a00. id is one more than the person's highest
			// BJJC03 id, or 1 when there is none: a highest id of 2 gives 3. BJJC0304 holds type,
			// BJJC0311 the partymana name of the BJJC0304 argument, and NodeID the node of the
			// current BJXA0112; BJJC0399 is 0.
			string sql = " insert into BJJC03 (a00,id ,NodeID,BJJC0301,BJJC0304,BJJC0307,BJJC0311, "
			+ " BJJC0314,BJJC0321,BJJC0324,BJJC0327,BJJC0331,BJJC0334,BJJC0337,BJJC0341, "
			+ " BJJC0344,BJJC0347,BJJC0351,BJJC0399)  "
			+ " select @a00,isnull(BJJC0311.id+1,1),  "
			+ " d01_node_r.nodeid,@date as BJJC0301,@type as [转离变动类别],  "
			+ " '1' as BJJC0307,p2.dmcpt  as BJJC0311, "
            + " CONVERT(varchar(10) , b.c0411, 20)    as BJJC0314,  "
			+ " C0207 as BJJC0321,C0217 as BJJC0324,a01.BJXA0112 as BJJC0327,  "
			
            + " p1.dmcpt as BJJC0331 , BJJA9901 as  BJJC0334, z1.dmcpt as BJJC0337,  "
            + " Z2.dmcpt as BJJC0341 , BJXA3741 as BJJC0344 ,  "
            + " dbo.A14Z2AndA14Z3_GetJiangliAndChengjieDesc(@a00)  as BJJC0347,   "
            + " dbo.A17_Jianli(@a00) as BJJC0351,0 " 
			+ " from a01  "
            + " left join "
            + "     (select isnull(max(id),0) as id,a00 from BJJC03 "
            + "   where a00 =@a00 group by a00) BJJC0311 on BJJC0311.a00=a01.a00 "
			+ "  left join d01_node_r on d01_node_r.d00=a01.BJXA0112  "
			+ "  left join  "
			+ "  ( select c04.a00,C0411  from c04 inner join ("
			+ "   select max(id) as  id ,a00 from c04  "
			+ "  group by a00  "
			+ "  ) c04b "
			+ "    on c04b.id=c04.id and c04b.a00=c04.a00 "
			+ " )  "
			+ "    b on b.a00=a01.a00  "
			+ "    left join c02 on c02.a00=a01.a00  "
			+ "  left join partymana  p1 on p1.dmcod=a01.BJXA0112  "
			+ " left join a02 a021 on a021.a00=a01.a00 and a021.a0299=1 "
			+ "  left join a02 a022 on a022.a00=a01.a00 and a022.a0299=1 "
			+ "  left join zb02 z1  on a021.A0201B=z1 .dmcod  "
            + "   left join ZB08 z2 on Z2.dmcod=a022.A0215B  "
            + "  left join a37 on a37.a00=a01.a00 and a3799=1  "
            + "  left join BJJA99 on BJJA99.a00=a01.a00  "
			+ "  left join partymana p2 on p2.dmcod=@BJJC0304"
			+ "  where a01.a00=@a00 ";

			SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
			AddParameter(cmd, "@a00", a00);
			AddParameter(cmd, "@date", date);
			AddParameter(cmd, "@type", type);
			AddParameter(cmd, "@BJJC0304", BJJC0304);
			cmd.ExecuteNonQuery();
		}
		public static string  InsertBJJC03_obbevik(string a00, string date, string type, string BJJC0304, SqlConnection objConnection,
			SqlTransaction objTransaction)
		{
			// Same insert, with a code-generated Guid written as recordid and returned to the
			// caller.
			string recordid = System.Guid.NewGuid().ToString();
		    string sql = " insert into BJJC03 (recordid,a00,id ,NodeID,BJJC0301,BJJC0304,BJJC0307,BJJC0311, "
			+ " BJJC0314,BJJC0321,BJJC0324,BJJC0327,BJJC0331,BJJC0334,BJJC0337,BJJC0341, "
			+ " BJJC0344,BJJC0347,BJJC0351,BJJC0399)  "
            + " select '"+recordid+"',@a00,isnull(BJJC0311.id+1,1),  "
			+ " d01_node_r.nodeid,@date as BJJC0301,@type as [转离变动类别],  "
			+ " '1' as BJJC0307,p2.dmcpt  as BJJC0311, "
            + " CONVERT(varchar(10) , b.c0411, 20)    as BJJC0314,  "
			+ " C0207 as BJJC0321,C0217 as BJJC0324,a01.BJXA0112 as BJJC0327,  "
			
            + " p1.dmcpt as BJJC0331 , BJJA9901 as  BJJC0334, z1.dmcpt as BJJC0337,  "
            + " Z2.dmcpt as BJJC0341 , BJXA3741 as BJJC0344 ,  "
            + " dbo.A14Z2AndA14Z3_GetJiangliAndChengjieDesc(@a00)  as BJJC0347,   "
            + " dbo.A17_Jianli(@a00) as BJJC0351,0 " 
			+ " from a01  "
            + " left join "
            + "     (select isnull(max(id),0) as id,a00 from BJJC03 "
            + "   where a00 =@a00 group by a00) BJJC0311 on BJJC0311.a00=a01.a00 "
			+ "  left join d01_node_r on d01_node_r.d00=a01.BJXA0112  "
			+ "  left join  "
			+ "  ( select c04.a00,C0411  from c04 inner join ("
			+ "   select max(id) as  id ,a00 from c04  "
			+ "  group by a00  "
			+ "  ) c04b "
			+ "    on c04b.id=c04.id and c04b.a00=c04.a00 "
			+ " )  "
			+ "    b on b.a00=a01.a00  "
			+ "    left join c02 on c02.a00=a01.a00  "
			+ "  left join partymana  p1 on p1.dmcod=a01.BJXA0112  "
			+ " left join a02 a021 on a021.a00=a01.a00 and a021.a0299=1 "
			+ "  left join a02 a022 on a022.a00=a01.a00 and a022.a0299=1 "
			+ "  left join zb02 z1  on a021.A0201B=z1 .dmcod  "
            + "   left join ZB08 z2 on Z2.dmcod=a022.A0215B  "
            + "  left join a37 on a37.a00=a01.a00 and a3799=1  "
            + "  left join BJJA99 on BJJA99.a00=a01.a00  "
			+ "  left join partymana p2 on p2.dmcod=@BJJC0304"
			+ "  where a01.a00=@a00 ";

			SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
			AddParameter(cmd, "@a00", a00);
			AddParameter(cmd, "@date", date);
			AddParameter(cmd, "@type", type);
			AddParameter(cmd, "@BJJC0304", BJJC0304);
			cmd.ExecuteNonQuery();
			return recordid;
		}

        /// <summary>
		/// 插入BJJC03数据
		/// </summary>
		/// <param name="a00"></param>
		/// <param name="DDDate"></param>
		/// <param name="ChangeType"></param>
		/// <param name="newOrgan"></param>
		/// <param name="objConnection"></param>
		/// <param name="objTransaction"></param>
        public static void InsertBJJC03base(string a00, string DDDate, string ChangeType, string newOrgan, SqlConnection objConnection,
            SqlTransaction objTransaction)
        {
            // Batch-path variant: BJJC0311 holds newOrgan as given instead of a looked-up name.
            string sql = " insert into BJJC03 (a00,id ,NodeID,BJJC0301,BJJC0304,BJJC0307,BJJC0311, "
			+ " BJJC0314,BJJC0321,BJJC0324,BJJC0327,BJJC0331,BJJC0334,BJJC0337,BJJC0341, "
			+ " BJJC0344,BJJC0347,BJJC0351,BJJC0399)  "
			+ " select @a00,isnull(BJJC0311.id+1,1),  "
			+ " d01_node_r.nodeid,@DDDate as BJJC0301,@ChangeType as [转离变动类别],  "
                + " '1' as BJJC0307,@newOrgan  as BJJC0311, "
            + " CONVERT(varchar(10) , b.c0411, 20)    as BJJC0314,  "
			+ " C0207 as BJJC0321,C0217 as BJJC0324,a01.BJXA0112 as BJJC0327,  "
			
            + " p1.dmcpt as BJJC0331 , BJJA9901 as  BJJC0334, z1.dmcpt as BJJC0337,  "
            + " Z2.dmcpt as BJJC0341 , BJXA3741 as BJJC0344 ,  "
            + " dbo.A14Z2AndA14Z3_GetJiangliAndChengjieDesc(@a00)  as BJJC0347,   "
            + " dbo.A17_Jianli(@a00) as BJJC0351,0 " 
			+ " from a01  "
            + " left join "
            + "     (select isnull(max(id),0) as id,a00 from BJJC03 "
            + "   where a00 =@a00 group by a00) BJJC0311 on BJJC0311.a00=a01.a00 "
			+ "  left join d01_node_r on d01_node_r.d00=a01.BJXA0112  "
			+ "  left join  "
			+ "  ( select c04.a00,C0411  from c04 inner join ("
			+ "   select max(id) as  id ,a00 from c04  "
			+ "  group by a00  "
			+ "  ) c04b "
			+ "    on c04b.id=c04.id and c04b.a00=c04.a00 "
			+ " )  "
			+ "    b on b.a00=a01.a00  "
			+ "    left join c02 on c02.a00=a01.a00  "
			+ "  left join partymana  p1 on p1.dmcod=a01.BJXA0112  "
			+ " left join a02 a021 on a021.a00=a01.a00 and a021.a0299=1 "
			+ "  left join a02 a022 on a022.a00=a01.a00 and a022.a0299=1 "
			+ "  left join zb02 z1  on a021.A0201B=z1 .dmcod  "
            + "   left join ZB08 z2 on Z2.dmcod=a022.A0215B  "
            + "  left join a37 on a37.a00=a01.a00 and a3799=1  "
            + "  left join BJJA99 on BJJA99.a00=a01.a00  "
			+ "  where a01.a00=@a00 ";

            SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
            AddParameter(cmd, "@a00", a00);
            AddParameter(cmd, "@DDDate", DDDate);
            AddParameter(cmd, "@ChangeType", ChangeType);
            AddParameter(cmd, "@newOrgan", newOrgan);
            cmd.ExecuteNonQuery();
        }

        public static void InsertBJJC03base_obbevik(string a00, string DDDate, string ChangeType, string newOrgan, SqlConnection objConnection,
    SqlTransaction objTransaction ,ref string recordid)
        {
            // recordid is overwritten with the new row's Guid.
            recordid = System.Guid.NewGuid().ToString();
            string sql = " insert into BJJC03 (recordid,a00,id ,NodeID,BJJC0301,BJJC0304,BJJC0307,BJJC0311, "
			+ " BJJC0314,BJJC0321,BJJC0324,BJJC0327,BJJC0331,BJJC0334,BJJC0337,BJJC0341, "
			+ " BJJC0344,BJJC0347,BJJC0351,BJJC0399)  "
			+ " select '" + recordid + "',@a00,isnull(BJJC0311.id+1,1),  "
			+ " d01_node_r.nodeid,@DDDate as BJJC0301,@ChangeType as [转离变动类别],  "
                + " '1' as BJJC0307,@newOrgan  as BJJC0311, "
            + " CONVERT(varchar(10) , b.c0411, 20)    as BJJC0314,  "
			+ " C0207 as BJJC0321,C0217 as BJJC0324,a01.BJXA0112 as BJJC0327,  "
			
            + " p1.dmcpt as BJJC0331 , BJJA9901 as  BJJC0334, z1.dmcpt as BJJC0337,  "
            + " Z2.dmcpt as BJJC0341 , BJXA3741 as BJJC0344 ,  "
            + " dbo.A14Z2AndA14Z3_GetJiangliAndChengjieDesc(@a00)  as BJJC0347,   "
            + " dbo.A17_Jianli(@a00) as BJJC0351,0 " 
			+ " from a01  "
            + " left join "
            + "     (select isnull(max(id),0) as id,a00 from BJJC03 "
            + "   where a00 =@a00 group by a00) BJJC0311 on BJJC0311.a00=a01.a00 "
			+ "  left join d01_node_r on d01_node_r.d00=a01.BJXA0112  "
			+ "  left join  "
			+ "  ( select c04.a00,C0411  from c04 inner join ("
			+ "   select max(id) as  id ,a00 from c04  "
			+ "  group by a00  "
			+ "  ) c04b "
			+ "    on c04b.id=c04.id and c04b.a00=c04.a00 "
			+ " )  "
			+ "    b on b.a00=a01.a00  "
			+ "    left join c02 on c02.a00=a01.a00  "
			+ "  left join partymana  p1 on p1.dmcod=a01.BJXA0112  "
			+ " left join a02 a021 on a021.a00=a01.a00 and a021.a0299=1 "
			+ "  left join a02 a022 on a022.a00=a01.a00 and a022.a0299=1 "
			+ "  left join zb02 z1  on a021.A0201B=z1 .dmcod  "
            + "   left join ZB08 z2 on Z2.dmcod=a022.A0215B  "
            + "  left join a37 on a37.a00=a01.a00 and a3799=1  "
            + "  left join BJJA99 on BJJA99.a00=a01.a00  "
			+ "  where a01.a00=@a00 ";

            SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
            AddParameter(cmd, "@a00", a00);
            AddParameter(cmd, "@DDDate", DDDate);
            AddParameter(cmd, "@ChangeType", ChangeType);
            AddParameter(cmd, "@newOrgan", newOrgan);
            cmd.ExecuteNonQuery();
        }

		
		/// <summary>
		/// 删除BJJC03中最新的调转历史
		/// </summary>
		/// <param name="a00"></param>
		/// <param name="objConnection"></param>
		/// <param name="objTransaction"></param>
		public static void DeleteBJJC03(string a00, SqlConnection objConnection,
			SqlTransaction objTransaction)
		{
			// Removes every BJJC03 row of the person that is flagged BJJC0399 = 1.
			string sql = " delete from BJJC03 where a00=@a00 and BJJC0399=1";

			SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
			AddParameter(cmd, "@a00", a00);
			cmd.ExecuteNonQuery();
		}
		public static string DeleteBJJC03_obbevik(string a00,  SqlConnection objConnection,
			SqlTransaction objTransaction)
		{
			string recordid = "";
			// Reads the recordid of the first matching row before deleting. If several rows match,
			// only that first one is returned; "" is returned when none match.
			string sqlrecordid = " select recordid  from BJJC03 where a00=@a00 and BJJC0399=1";
			SqlCommand cmd1 = new SqlCommand(sqlrecordid, objConnection, objTransaction);
			AddParameter(cmd1, "@a00", a00);
			SqlDataAdapter da1 = new SqlDataAdapter(cmd1);
			DataSet ds1 = new DataSet();
			da1.Fill(ds1);
			if (ds1.Tables[0].Rows.Count > 0)
			{
				recordid = ds1.Tables[0].Rows[0]["recordid"].ToString();
			}

			string sql = " delete from BJJC03 where a00=@a00 and BJJC0399=1";
			SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
			AddParameter(cmd, "@a00", a00);
			cmd.ExecuteNonQuery();
			return recordid;
		}

		public static bool DeleteCopyA00(string copyA00, SqlConnection objConnection, SqlTransaction objTransaction)
		{
			// Deletes the copied a01 row. SQL errors produce false instead of an exception.
			string sql = "delete a01 where a00 = @copyA00";
			try
			{
				SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
				AddParameter(cmd, "@copyA00", copyA00);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch
			{
				return false;
			}

		}

		public static bool resumeOldA00(string oldA00, SqlConnection objConnection, SqlTransaction objTransaction)
		{
			// Sets the original a01 row's bjxa0111 back to 'P1'. Errors produce false.
			string sql = "update a01 set bjxa0111 = 'P1' where a00 = @oldA00";
			try
			{
				SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
				AddParameter(cmd, "@oldA00", oldA00);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch
			{
				return false;
			}

		}


		public static void InsertNewRowT_TransferPersonForKqx(string a00, string organ, string neworgan, string toNodeid, string type, string fromOrganName,
			SqlConnection objConnection, SqlTransaction objTransaction)
		{
			// Creates the cross-node transfer request with a fresh Guid applyid. FromNode is the
			// node of organ and ToOrganName holds neworgan. FeeTo takes the latest c04 C0411 and
			// PersonPhone the latest a37 A3707B, both '' when missing, and IsNotObbevik is '1'.
			// The applyid is not returned; callers read it back from T_TransferPerson by a00.
			string applyid = System.Guid.NewGuid().ToString();
			string sql = "insert into T_TransferPerson (ApplyID,A00,fromOrganDWCode,ToOrganDWCode,ToOrganName,FromOrganName, " +
	" FromNode,ToNode,FeeTo,OutReason,ApplyTime,PassedTime,TransferState,Refuse,ReceivedState,PersonPhone,IsNotObbevik) " +
	"  select '" + applyid + "',@a00,@organ,'{00000000-0000-0000-0000-000000000000}',@neworgan, @fromOrganName, (select nodeid from d01_node_r where d00=@organ),  @toNodeid,  isnull( b.C0411 ,'')   , " +
	"@type, getdate(),getdate(),'1','0','0',\t  isnull( A3707B ,'')  , '1'    " +
	"  from a01  " +
	" left join ( select c04.a00,C0411  from c04 inner join (" +
	"   select max(id) as  id ,a00 from c04   group by a00   " +
	"  ) c04b  on c04b.id=c04.id and c04b.a00=c04.a00  )  b on b.a00=a01.a00   " +
	" left join ( select a37.a00,A3707B  from a37 inner join (  " +
	"  select max(id) as  id ,a00 from a37   group by a00   " +
	"  ) a37b  on a37b.id=a37.id and a37b.a00=a37.a00  )  bb on bb.a00=a01.a00   " +
	"  where a01.a00=@a00  ";
			SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
			AddParameter(cmd, "@a00", a00);
			AddParameter(cmd, "@organ", organ);
			AddParameter(cmd, "@neworgan", neworgan);
			AddParameter(cmd, "@fromOrganName", fromOrganName);
			AddParameter(cmd, "@toNodeid", toNodeid);
			AddParameter(cmd, "@type", type);
			cmd.ExecuteNonQuery();
		}

		public static bool InsertNewRowA01_Node_History(string a00, string nodeid, SqlConnection objConnection, SqlTransaction objTransaction)
		{
			// Inserts a history row with a new id only when the same a00 and nodeid pair is
			// absent, so repeated calls do not duplicate it. SQL errors produce false.
			string sql = " if not exists(select * from A01_node_history  " +
	"  where A00 = @a00  AND A00_history=@a00  and node_history=@nodeid)  begin insert into A01_node_history (id,A00,A00_history,Node_history)  " +
	"  values (newid(), @a00, @a00,@nodeid)  end ";
			try
			{
				SqlCommand cmd = new SqlCommand(sql, objConnection, objTransaction);
				AddParameter(cmd, "@a00", a00);
				AddParameter(cmd, "@nodeid", nodeid);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch
			{
				return false;
			}
		}

	}
}
