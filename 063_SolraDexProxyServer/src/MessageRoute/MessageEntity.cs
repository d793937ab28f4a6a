/*
 * Copies one person's records from the QY database into the SG database, and fetches that person's
 * photo and attachment files to local folders. DealData, DealSCRYData and DealCKRYData are the
 * entry points. Each one first asks NQGB_Exclude whether the record may be changed, then reads
 * rows over the QY connection. The rows become one SQL batch that ExecuteNonQuery runs in a single
 * SG transaction. Each entry point then stamps the matching LOG_DataMove row with the outcome.
 * s_FieldsDefine decides which columns are copied and gives ReplaceSql the type code for each
 * value. All paths and table lists come from app settings read once into static fields.
 */
using SolraDex.ProxyServer.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Net;
using System.Data.SqlClient;
using SolraDex.ProxyServer.ImportDataHelper;
using log4net;
using SqlHelper = SolraDex.BAP.Util.SqlHelper;

namespace SolraDex.ProxyServer.MessageRoute
{
    public class MessageEntity
    {
        /// <summary>
        /// Each new instance reconfigures log4net and replaces the shared ConfigInfo.log, so an
        /// instance must exist before any method here logs.
        /// </summary>
        public MessageEntity()
        {
            log4net.Config.DOMConfigurator.Configure();
            ConfigInfo.log = log4net.LogManager.GetLogger("日志记录");
        }
        #region 配置信息
        /// <summary>
        /// These settings are read in the static initializer. A missing key makes ToString throw
        /// there, and the type then fails to initialize.
        /// </summary>
        private static string ConnectionString_QY = System.Configuration.ConfigurationManager.AppSettings["DBConStrQY"].ToString();
        private static string ConnectionString_SG = System.Configuration.ConfigurationManager.AppSettings["DBConStr"].ToString();
        /// <summary>
        /// PhotoPath is a local folder joined with '\', and QYPhotoPath is a URL base joined with
        /// '/', both in UpdatePhoto.
        /// </summary>
        private static string PhotoPath = System.Configuration.ConfigurationManager.AppSettings["NQGB_ZHAOPIAN_PATH"].ToString();
        private static string QYPhotoPath = System.Configuration.ConfigurationManager.AppSettings["NQGB_RemotePICPATH"].ToString();
        /// <summary>
        /// MappingAttchmentPath appends the path text that follows "resourcefile" to one of these
        /// two roots.
        /// </summary>
        private static string SGAttachmentPATH = System.Configuration.ConfigurationManager.AppSettings["SGAttachmentPATH"].ToString();
        private static string QYAttachmentPATH = System.Configuration.ConfigurationManager.AppSettings["QYAttachmentPATH"].ToString();

        /// <summary>
        /// 需要导入的表A01,A02等
        /// </summary>
        private static string Type1000 = System.Configuration.ConfigurationManager.AppSettings["Type1000"].ToString();
        /// <summary>
        /// 需要导入的表BJJA25
        /// </summary>
        private static string Type5000 = System.Configuration.ConfigurationManager.AppSettings["Type5000"].ToString();
        #endregion

        #region 接口
        /// <summary>
        /// 论处人员信息
        /// </summary>
        /// <param name="A00_QY"></param>
        /// <param name="A00_SG"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool DealData(string A00_QY, string A00_SG, string type)
        {
            // Any failure below marks the message as failed and is rethrown as an
            // ApplicationException that keeps only the message text.
            try
            {
                #region 满足“机构人员审核通过的人员”
                // IsExclude returns false when NQGB_Exclude gives an empty result. The message is
                // then marked handled (isSuccess 1) without touching any data, and true is
                // returned.
                if (!IsExclude(A00_SG, type))
                {
                    UpdateMsgStateContent(A00_SG, "不可更新，排除名单排除！");//修改消息状态
                    return true;
                }
                #endregion
                DataSet ds = null;
                string[] tables = null;
                // Only "1000" selects Type1000; any other value, "5000" included, uses Type5000.
                // The procedure gets the comma list and both keys, and the code expects its result
                // sets to come back in list order.
                if (type=="1000")
                {
                    ds = SqlHelper.ExecuteDataset(ConnectionString_QY, CommandType.Text, "EXEC NQGB_GETQYDATASET '" + Type1000 + "','" + SqlText(A00_QY) + "','" + SqlText(A00_SG) + "' ");
                    tables = Type1000.Split(',');
                }
                else
                {
                    ds = SqlHelper.ExecuteDataset(ConnectionString_QY, CommandType.Text, "EXEC NQGB_GETQYDATASET '" + Type5000 + "','" + SqlText(A00_QY) + "','" + SqlText(A00_SG) + "' ");
                    tables = Type5000.Split(',');
                }
                // Names result sets by position, so there must be at least as many sets as names.
                // For example, "A01,A02" names Tables[0] A01 and Tables[1] A02.
                for (int i = 0; i < tables.Length; i++)
                {
                    ds.Tables[i].TableName = tables[i];
                }

                DataSet attachmentds = new DataSet();
                // Exactly two extra sets are treated as the attachment file and relation tables.
                // They are moved into attachmentds so UpdateData never writes them as ordinary
                // tables. Any other count leaves extra sets in ds under their default names.
                if (ds.Tables.Count == tables.Length + 2)//附件
                {
                    ds.Tables[tables.Length].TableName = "DeptAndPersonFile";
                    ds.Tables[tables.Length + 1].TableName = "DeptAndPersonFile_Relation";
                    // Copies are needed because a DataTable can belong to only one DataSet, and
                    // the originals are removed next.
                    attachmentds.Tables.Add(ds.Tables[ds.Tables.Count - 2].Copy());
                    attachmentds.Tables.Add(ds.Tables[ds.Tables.Count - 1].Copy());
                    ds.Tables.Remove("DeptAndPersonFile");
                    ds.Tables.Remove("DeptAndPersonFile_Relation");
                }

                //区委A00唯一
                if (ds.Tables["A01"].Rows.Count != 1)
                {
                    // Zero or several A01 rows return false before anything is written, and the
                    // message state is not changed.
                    return false;
                }
                //修改数据操作
                bool issucce = UpdateData(ds, ds.Tables["A01"].Rows[0]["A00"].ToString(), type);
                // BJXA0106 holds the photo file name. UpdatePhoto logs its own errors, so a photo
                // failure never changes the result.
                if (ds.Tables["A01"].Rows[0]["BJXA0106"].ToString() != "")
                {
                    UpdatePhoto(ds.Tables["A01"].Rows[0]["BJXA0106"].ToString());
                }
                #region 对附件操作

                //附件操作
                if (attachmentds.Tables.Contains("DeptAndPersonFile")) //有附件
                {
                    // Files are copied only after the attachment rows were rewritten in the SG
                    // database. UpdateAttachmentData returns false rather than throwing, and false
                    // skips all file work.
                    if (UpdateAttachmentData(attachmentds, A00_SG))
                    {
                        //增加
                        DataRow[] Attachmentdr1 = attachmentds.Tables["DeptAndPersonFile"].Select("IsFolder = " + true + " AND attachmentTimeStatus <> " + false);
                        // Folder rows are handled before file rows. A file's directory, if it has
                        // a folder row, therefore exists before HttpDownload opens the file. Rows
                        // whose attachmentTimeStatus is false are skipped in both passes.
                        for (int i = 0; i < Attachmentdr1.Length; i++)
                        {
                            DataRow x = Attachmentdr1[i];
                            // "1" tells UpdateAttachment to create the directory, not to download.
                            UpdateAttachment(x["FilePath"].ToString(), "1", A00_QY, A00_SG);//下载迁移到文件管理端
                        }
                        DataRow[] Attachmentdr2 = attachmentds.Tables["DeptAndPersonFile"].Select("IsFolder <> " + true + " AND attachmentTimeStatus <> " + false);
                        for (int i = 0; i < Attachmentdr2.Length; i++)
                        {
                            DataRow x = Attachmentdr2[i];
                            // "0" tells UpdateAttachment to download the file over HTTP.
                            UpdateAttachment(x["FilePath"].ToString(), "0", A00_QY, A00_SG);//下载迁移到文件管理端
                        }
                    }
                }
                #endregion
                // The message state follows UpdateData alone. Photo and attachment failures only
                // reach the log.
                if (issucce)
                {
                    UpdateMsgState(A00_SG);//修改消息状态
                }
                else
                {
                    UpdateMsgFalseState(A00_SG);//修改消息状态
                }
                ConfigInfo.log.Debug("数据处理成功：DealData:数据同步成功,市管A00：" + A00_SG + "!");
                return true;
            }
            catch (Exception ex)
            {
                // The failure state is written before rethrowing, so LOG_DataMove shows isSuccess
                // 0 even though the caller also gets the exception.
                UpdateMsgFalseState(A00_SG);//修改消息状态
                ConfigInfo.log.Error("导入人员信息出错，市管A00：" + A00_SG + "，DealData错误信息:" + ex.Message.ToString());
                throw new ApplicationException(ex.Message);
            }
        }
        /// <summary>
        /// 处理在册人员信息
        /// </summary>
        /// <param name="A00"></param>
        /// <returns></returns>
        public bool DealSCRYData(string A00)
        {
            // Replaces the SG BJJA25 rows for one QY key, then marks the message done when no
            // qualifying BJJA25 row is left.
            try
            {
                DataSet ds = null;
                // Reads every BJJA25 row for the QY key. The table is named so that
                // UpdateBJJA25Data can look up its fields in s_FieldsDefine.
                ds = SqlHelper.ExecuteDataset(ConnectionString_QY, CommandType.Text, " select * from BJJA25 where A00 = '" + SqlText(A00) + "' ");
                ds.Tables[0].TableName = "BJJA25";

                // LOG_DataMove maps the QY key to the SG key. When several rows match, the first
                // one is used.
                DataTable dt = SqlHelper.ExecuteDataset(ConnectionString_SG, CommandType.Text, "select a00_sg from LOG_DataMove where A00_QY = '" + SqlText(A00) + "' ").Tables[0];
                // A key with no mapping is skipped and counts as success.
                if (dt.Rows.Count == 0)
                {
                    ConfigInfo.log.Debug("数据不处理，log_datamove记录表中没有记录：全员库A00：" + A00 + "!");
                    return true;
                }
                string A00_SG = dt.Rows[0][0].ToString();
                #region 满足“机构人员审核通过的人员”
                // The exclusion check always uses type "5000" here, whatever produced the message.
                if (!IsExclude(A00_SG, "5000"))
                {
                    UpdateMsgStateContent(A00_SG, "不可更新，排除名单排除！");//修改消息状态
                    return true;
                }
                #endregion
                // Runs even when the QY table is empty. The SG rows for the key are then only
                // deleted.
                UpdateBJJA25Data(ds, A00_SG);
                // With no QY rows left, the message is marked done (isupdate 0) straight after the
                // delete.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    UpdateMsgState_CKRY(A00);
                    ConfigInfo.log.Debug("数据删除成功：DealSCRYData:数据同步成功" + A00 + "!");
                    return true;
                }
                // Looks for a row with BJJA2599 true, BJJA2510 null and BJJA2511 null or empty. If
                // none exists, the message is marked done; if one does, LOG_DataMove is left as it
                // is.
                if (ds.Tables[0].Select("BJJA2599=" + true + " AND BJJA2510 is null AND isnull(BJJA2511,'')='' ").Length == 0)
                {
                    UpdateMsgState_CKRY(A00);
                }
                ConfigInfo.log.Debug("数据处理成功：DealSCRYData:数据同步成功" + A00 + "!");
                return true;
            }
            catch (Exception ex)
            {
                // Rethrown as a plain Exception. Unlike DealData, no failure state is written to
                // LOG_DataMove.
                ConfigInfo.log.Error("导入人员信息出错，A00：" + A00 + "，DealSCRYData错误信息:" + ex.Message.ToString());
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// 出库处理人员信息
        /// </summary>
        /// <param name="A00"></param>
        /// <returns></returns>
        public bool DealCKRYData(string A00)
        {
            // Same steps as DealSCRYData but without the separate empty-table branch. With zero QY
            // rows the Select below finds nothing, so the message is still marked done.
            try
            {
                DataSet ds = null;
                ds = SqlHelper.ExecuteDataset(ConnectionString_QY, CommandType.Text, " select * from BJJA25 where A00 = '" + SqlText(A00) + "' ");
                ds.Tables[0].TableName = "BJJA25";

                DataTable dt = SqlHelper.ExecuteDataset(ConnectionString_SG, CommandType.Text, "select a00_sg from LOG_DataMove where A00_QY = '" + SqlText(A00) + "' ").Tables[0];
                if (dt.Rows.Count == 0)
                {
                    ConfigInfo.log.Debug("数据不处理，log_datamove记录表中没有记录：全员库A00：" + A00 + "!");
                    return true;
                }
                string A00_SG = dt.Rows[0][0].ToString();
                #region 满足“机构人员审核通过的人员”
                if (!IsExclude(A00_SG, "5000"))
                {
                    UpdateMsgStateContent(A00_SG, "不可更新，排除名单排除！");//修改消息状态
                    return true;
                }
                #endregion

                UpdateBJJA25Data(ds, A00_SG);
                // Marks the message done only when no row has BJJA2599 true with BJJA2510 null and
                // BJJA2511 empty.
                if (ds.Tables[0].Select("BJJA2599=" + true + " AND BJJA2510 is null AND isnull(BJJA2511,'')='' ").Length == 0)
                {
                    UpdateMsgState_CKRY(A00);
                }
                ConfigInfo.log.Debug("数据处理成功：DealCKRYData:数据同步成功" + A00 + "!");
                return true;
            }
            catch (Exception ex)
            {
                // Only logged and rethrown; the message state is not touched on failure.
                ConfigInfo.log.Error("导入人员信息出错，A00：" + A00 + "，DealCKRYData错误信息:" + ex.Message.ToString());
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region 
        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="A00"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool UpdateData(DataSet ds, string A00_SG, string type)
        {
            // Declared outside the try so the catch can log the SQL batch built so far.
            string InsertSQL = "";//insert语句
            try
            {
                DataTable dtdefine = null;
                DataTable filtDt = null;
                string fildnames = "";
                string fildvaluse = "";
                string fildusesql = "";
                string updatefild = "";
                string deletesql = "";
                string InsertFildValues_New = "";
                int i = 0;
                // Tables in this list are updated when the key already exists and inserted
                // otherwise. Every other table is deleted and then inserted again.
                string[] tables = { "A01", "A39", "A01_FUNCTION" };
                // Builds one SQL string over all tables, and nothing runs until the end, except
                // the A01_JLMARK_R bulk copy.
                foreach (DataTable dt in ds.Tables)
                {
                    #region 数据是否为空，为空则删除当前的记录
                    // A01_JLMARK_R is bulk copied right away in its own transaction, after a
                    // delete. Its write is committed even if the later batch rolls back. An empty
                    // table only adds a delete to the batch.
                    if (dt.TableName.ToUpper() == "A01_JLMARK_R")
                    {
                        if (dt.Rows.Count > 0)
                        {
                            // DtInsertToDB reports failure as false. This turns that into an
                            // exception, so no batch is run.
                            if (!DtInsertToDB(dt, ConnectionString_SG, "delete from A01_JLMark_R where A00 ='" + SqlText(A00_SG) + "'"))
                            {
                                throw new ApplicationException(dt.TableName + "表数据插入数据库出错");
                            }
                        }
                        else
                        {
                            InsertSQL += " DELETE FROM " + dt.TableName + " WHERE A00 = '" + SqlText(A00_SG) + "';";
                        }
                    }
                    else if (dt.Rows.Count == 0)
                    {
                        // An empty QY table removes the SG rows for the key.
                        InsertSQL += " DELETE FROM " + dt.TableName + " WHERE A00 = '" + SqlText(A00_SG) + "';";
                    }
                    else
                        #endregion
                    {
                        // s_FieldsDefine lists the columns the SG table accepts and their FldTyp
                        // code. Source columns not listed are skipped, and FldTyp is passed to
                        // ReplaceSql for formatting.
                        dtdefine = SqlHelper.ExecuteDataset(ConnectionString_SG, CommandType.Text, "SELECT FldCod,FldTyp FROM s_FieldsDefine WHERE TblCod = '" + dt.TableName + "' ").Tables[0];
                        fildnames = "";
                        fildvaluse = "(";
                        updatefild = "";
                        deletesql = "";
                        InsertFildValues_New = "";
                        i = 0;
                        // Several rows are sorted by ID so they are inserted in ID order, which
                        // requires an ID column. A single row is just copied.
                        if (dt.Rows.Count > 1)
                        {
                            dt.DefaultView.Sort = "ID ASC ";
                            filtDt = dt.DefaultView.ToTable();
                        }
                        else
                        {
                            filtDt = dt.Copy();
                        }
                        foreach (DataRow r in filtDt.Rows)
                        {
                            // i counts rows, so the column name list is built from the first row
                            // only.
                            i++;
                            foreach (DataColumn c in dt.Columns)
                            {
                                if (dtdefine.Select("FldCod='" + c.ColumnName + "'").Count() == 0)
                                {
                                    continue;
                                }
                                if (i.Equals(1))
                                {
                                    fildnames = fildnames + c.ColumnName.ToUpper() + ",";
                                }
                                // Appends a {column} placeholder, then passes the text by ref to
                                // ReplaceSql together with the row value, FldTyp and column name.
                                fildvaluse = fildvaluse + "{" + c.ColumnName + "},";
                                ImportDataHelper.ImportDataHelper.ReplaceSql(ref fildvaluse, r[c.ColumnName].ToString(), dtdefine.Select("FldCod='" + c.ColumnName + "'")[0][1].ToString(), c.ColumnName.ToString());
                                // Builds the SET list for the UPDATE branch with the same
                                // placeholder scheme as the VALUES list.
                                updatefild += c.ColumnName.ToUpper() + "= {" + c.ColumnName + "},";
                                ImportDataHelper.ImportDataHelper.ReplaceSql(ref updatefild, r[c.ColumnName].ToString(), dtdefine.Select("FldCod='" + c.ColumnName + "'")[0][1].ToString(), c.ColumnName.ToString());

                            }
                            // Closes this row's tuple and opens the next. After two rows the text
                            // reads "(a,b),(c,d),(".
                            fildvaluse = fildvaluse.TrimEnd(',');
                            fildvaluse += "),(";
                            updatefild = updatefild.TrimEnd(',');
                            // Holds an UPDATE for the key, not a delete. It is used only in the IF
                            // EXISTS branch below.
                            deletesql = ";UPDATE " + dt.TableName.ToUpper() + " set " + updatefild + " WHERE A00 = '" + SqlText(A00_SG) + "'; ";
                        }
                        // Trims the trailing "(" and then ",". For example, "(a,b),(c,d),("
                        // becomes "(a,b),(c,d)", a multi-row VALUES list.
                        fildvaluse = fildvaluse.TrimEnd('(');
                        fildvaluse = fildvaluse.TrimEnd(',');
                        fildnames = fildnames.TrimEnd(',');
                        InsertFildValues_New = ";INSERT INTO  " + dt.TableName.ToUpper() + "(" + fildnames + ") VALUES " + fildvaluse;
                        if (tables.Contains(dt.TableName.ToUpper()))
                        {
                            // A newly inserted A01 key also gets its A01_NODE_R and A01_JB03_R
                            // rows with the fixed NODEID.
                            if (dt.TableName.ToUpper() == "A01")
                            {
                                InsertFildValues_New += "INSERT INTO A01_NODE_R(A00,NODEID,PK) VALUES ('" + SqlText(A00_SG) + "','0A6BDA5C-8305-4F5C-B41C-CB0B7157EF84','1');";
                                InsertFildValues_New += "INSERT INTO A01_JB03_R(RID,A00,DmCod,NODEID) VALUES (newid(),'" + SqlText(A00_SG) + "','61','0A6BDA5C-8305-4F5C-B41C-CB0B7157EF84');";
                            }
                            // Whether the key already exists in the SG table decides between the
                            // UPDATE and the INSERT built above.
                            InsertSQL += "IF EXISTS (SELECT A00 FROM " + dt.TableName.ToUpper() + " WHERE A00 = '" + SqlText(A00_SG) + "')\r\nBEGIN  " + deletesql + " END\r\nELSE\r\nBEGIN  " + InsertFildValues_New + " END ";//有表名A01，A39，A01_FUNCTION
                        }
                        else
                        {
                            // Tables outside the list are replaced outright: every SG row for the
                            // key is deleted, then all QY rows are inserted.
                            InsertSQL += ";DELETE FROM " + dt.TableName.ToUpper() + " WHERE A00 = '" + SqlText(A00_SG) + "';" + InsertFildValues_New;
                        }
                    }
                }
                #region 其他
                // Ensures the A01_JB03_R row with DmCod '61' exists. Without this, a key that took
                // the UPDATE branch would lack it.
                InsertSQL += " IF NOT EXISTS (SELECT A00 FROM A01_JB03_R WHERE A00 = '" + SqlText(A00_SG) + "' AND DmCod = '61' ) ";
                InsertSQL += " BEGIN ";
                InsertSQL += "   INSERT INTO A01_JB03_R(RID,A00,DmCod,NODEID) VALUES (newid(),'" + SqlText(A00_SG) + "','61','0A6BDA5C-8305-4F5C-B41C-CB0B7157EF84');";
                InsertSQL += " END ";
                // These procedures run after the table writes, in the same batch and transaction,
                // and receive only the SG key.
                InsertSQL += " EXEC GBXXGL_A01_JB01_R '" + SqlText(A00_SG) + "','0A6BDA5C-8305-4F5C-B41C-CB0B7157EF84';";
                InsertSQL += " EXEC SYNA01 '" + SqlText(A00_SG) + "'; EXEC SYNA02 '" + SqlText(A00_SG) + "';EXEC SYNA02_Function '" + SqlText(A00_SG) + "';";
                // Requires A01_FUNCTION in the table list. The DataSet indexer returns null for a
                // missing name, and reading Rows then throws. The value is written after the SYN
                // procedures.
                if (ds.Tables["A01_FUNCTION"].Rows.Count > 0)
                {
                    InsertSQL += " UPDATE A01_FUNCTION SET A02_A0215_All_MingCe = '" + SqlText(ds.Tables["A01_FUNCTION"].Rows[0]["A02_A0215_All_MingCe"].ToString()) + "' WHERE A00 = '" + SqlText(A00_SG) + "';";
                }
                InsertSQL += " EXEC NQGB_UpdateA14Z3 '" + SqlText(A00_SG) + "';";
                // Only type "5000" uses BJJA25, which must then be in the table list.
                if (type == "5000")
                {
                    if (ds.Tables["BJJA25"].Select("BJJA2599 =" + true).Length > 0)
                    {
                        // The first BJJA25 row with BJJA2599 true supplies nqgb_order. When
                        // A01.BJXA0118 is not empty, the update is limited to the a02_function row
                        // whose A0201B matches it.
                        InsertSQL += " update a02_function set nqgb_order= '" + SqlText(ds.Tables["BJJA25"].Select("BJJA2599 =" + true)[0]["BJJA2517"].ToString()) + "' WHERE A00 = '" + SqlText(A00_SG) + "' ";
                        if (ds.Tables["A01"].Rows[0]["BJXA0118"].ToString() != "")
                        {
                            InsertSQL += " AND A0201B = '" + SqlText(ds.Tables["A01"].Rows[0]["BJXA0118"].ToString()) + "' ;";
                        }
                        // Recomputes BJJA2517 for the key's BJJA2599 = '1' rows from the SG data
                        // just written.
                        InsertSQL += " update BJJA25 set BJJA2517= dbo.GetBJJA2517(A00) WHERE A00 = '" + SqlText(A00_SG) + "' AND BJJA2599 = '1' ;";
                    }
                }
                #endregion
                // The whole batch runs in one transaction, so any failing statement undoes every
                // table change above.
                ExecuteNonQuery(InsertSQL, ConnectionString_SG);
                //导入操作
                return true;
            }
            catch (Exception ex)
            {
                // The log includes the full SQL text, because the database message alone rarely
                // shows which statement failed.
                ConfigInfo.log.Error("拼接语句执行出错，A00：" + A00_SG + "，InsertData错误信息:" + ex.Message.ToString() + "SQL:" + InsertSQL);
                throw new ApplicationException(ex.Message);
            }
        }
        /// <summary>
        /// 更新BJJA25的A00
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="A00_SG"></param>
        /// <returns></returns>
        public bool UpdateBJJA25Data(DataSet ds, string A00_SG)
        {
            // Replaces every SG BJJA25 row for A00_SG with the QY rows, putting the SG key in
            // their A00 column.
            try
            {
                DataTable dtdefine = null;
                DataTable filtDt = null;
                string fildnames = "";
                string fildvaluse = "";
                string updatefild = "";
                // The batch starts with the delete, so an empty source leaves the key with no
                // BJJA25 rows.
                string InsertSQL = "DELETE FROM BJJA25 WHERE A00 = '" + SqlText(A00_SG) + "'; ";
                DataTable dt = ds.Tables[0];
                // Callers name the table BJJA25 before calling, so the field lookup uses that
                // name.
                dtdefine = SqlHelper.ExecuteDataset(ConnectionString_SG, CommandType.Text, "SELECT FldCod,FldTyp FROM s_FieldsDefine WHERE TblCod = '" + dt.TableName + "' ").Tables[0];
                fildnames = "";
                fildvaluse = "(";
                updatefild = "";
                int i = 0;
                {
                    // Always sorts by ID, even for one row, so the table must have an ID column.
                    dt.DefaultView.Sort = "ID ASC ";
                    filtDt = dt.DefaultView.ToTable();
                }
                foreach (DataRow r in filtDt.Rows)
                {
                    i++;
                    foreach (DataColumn c in dt.Columns)
                    {
                        if (dtdefine.Select("FldCod='" + c.ColumnName + "'").Count() == 0)
                        {
                            continue;
                        }
                        if (i.Equals(1))
                        {
                            fildnames = fildnames + c.ColumnName.ToUpper() + ",";
                        }
                        // Changes only the sorted copy filtDt, so the caller's table keeps the QY
                        // key.
                        if (c.ColumnName.ToUpper() == "A00")
                        {
                            r[c.ColumnName] = A00_SG;
                        }
                        fildvaluse = fildvaluse + "{" + c.ColumnName + "},";
                        ImportDataHelper.ImportDataHelper.ReplaceSql(ref fildvaluse, r[c.ColumnName].ToString(), dtdefine.Select("FldCod='" + c.ColumnName + "'")[0][1].ToString(), c.ColumnName.ToString());
                    }
                    fildvaluse = fildvaluse.TrimEnd(',');
                    fildvaluse += "),(";
                }
                fildvaluse = fildvaluse.TrimEnd('(');
                fildvaluse = fildvaluse.TrimEnd(',');
                fildnames = fildnames.TrimEnd(',');
                // fildnames stays empty when there are no rows or no defined columns. Only the
                // delete runs then.
                if (fildnames != "")
                {
                    InsertSQL += "INSERT INTO  " + dt.TableName.ToUpper() + "(" + fildnames + ") VALUES " + fildvaluse;
                }
                ExecuteNonQuery(InsertSQL, ConnectionString_SG);
                return true;
            }
            catch (Exception ex)
            {
                // The caller logs this again and rethrows; nothing here changes LOG_DataMove.
                ConfigInfo.log.Error("拼接语句执行出错，A00：" + A00_SG + "，InsertCKRYData错误信息:" + ex.Message.ToString());
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        ///更新附件相关数据库 
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="A00_SG"></param>
        /// <returns></returns>
        public bool UpdateAttachmentData(DataSet ds, string A00_SG)
        {
            // Builds the SQL from the attachment tables without s_FieldsDefine. Type codes are
            // fixed by column name: "B" for isfolder, "T" for uploadtime and updatetime, "C" for
            // all others.
            string InsertSQL = "";
            string fildnames = "";
            string fildvaluse = "";

            int i = 0;
            string type = "C";//默认为“C”，布尔为“B”，时间为“T”
            string[] isFolder = { "isfolder" };
            string[] timestatus = { "uploadtime", "updatetime" };
            Hashtable fildhash = new Hashtable();
            string tablename = "";
            foreach (DataTable dt in ds.Tables)
            {
                fildnames = "";
                fildvaluse = "(";
                i = 0;
                foreach (DataRow r in dt.Rows)
                {
                    i++;
                    foreach (DataColumn c in dt.Columns)
                    {
                        if (i.Equals(1))
                        {
                            fildnames = fildnames + c.ColumnName.ToUpper() + ",";
                        }
                        type = "C";
                        if (isFolder.Contains(c.ColumnName.ToLower()))
                        {
                            type = "B";
                        }
                        else if (timestatus.Contains(c.ColumnName.ToLower()))
                        {
                            type = "T";
                        }
                        fildvaluse = fildvaluse + "{" + c.ColumnName + "},";
                        // FilePath is rewritten onto the SG attachment root, so the stored row
                        // points at the local copy that UpdateAttachment will write.
                        if (c.ColumnName.ToLower() == "filepath")
                        {
                            ImportDataHelper.ImportDataHelper.ReplaceSql(ref fildvaluse, MappingAttchmentPath(r[c.ColumnName].ToString(), "SG"), type, c.ColumnName.ToString());
                        }
                        else
                        {
                            ImportDataHelper.ImportDataHelper.ReplaceSql(ref fildvaluse, r[c.ColumnName].ToString(), type, c.ColumnName.ToString());
                        }
                    }
                    fildvaluse = fildvaluse.TrimEnd(',');
                    fildvaluse += "),(";
                }
                // A table with no rows adds no INSERT, but its old rows are still deleted below.
                if (fildnames != "")
                {
                    fildvaluse = fildvaluse.TrimEnd('(');
                    fildvaluse = fildvaluse.TrimEnd(',');
                    fildnames = fildnames.TrimEnd(',');
                    InsertSQL += ";INSERT INTO  " + dt.TableName.ToUpper() + "(" + fildnames + ") VALUES " + fildvaluse;
                }
            }
            // The deletes are put in front of the inserts. Relation rows go first because their
            // subquery reads DeptAndPersonFile rows that the second delete removes.
            InsertSQL = "DELETE FROM DEPTANDPERSONFILE_RELATION WHERE FRecID IN (SELECT RecordID FROM DeptAndPersonFile WHERE FID = '" + SqlText(A00_SG) + "');DELETE FROM DEPTANDPERSONFILE WHERE FID = '" + SqlText(A00_SG) + "';" + InsertSQL;

            // Any database error rolls back the whole batch and gives false, so DealData then
            // skips all file copying.
            try
            {
                ExecuteNonQuery(InsertSQL, ConnectionString_SG);
            }
            catch (Exception ex)
            {
                ConfigInfo.log.Debug("附件表信息更新成功，UpdateAttachmentData:" + ex.Message + "!");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 更新照片
        /// </summary>
        /// <param name="imagname"></param>
        public void UpdatePhoto(string imagname)
        {
            try
            {
                // Example: a QYPhotoPath of "pics/" and the name "a.jpg" give the source
                // "pics/a.jpg". The target is the same name under PhotoPath, joined with '\'.
                string orgpath = QYPhotoPath.TrimEnd('/') + "/" + imagname;
                string descpath = PhotoPath.TrimEnd('\\') + "\\" + imagname;
                // Rejects names such as "..\x.jpg" that resolve outside PhotoPath before anything
                // is written.
                if (!IsUnderFolder(descpath, PhotoPath))
                {
                    throw new ApplicationException("照片路径不在照片目录内：" + imagname);
                }
                DownloadImage(orgpath, descpath);
                ConfigInfo.log.Debug("照片更新成功，UpdatePhoto:" + imagname + "!");
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller gets no sign of failure.
                ConfigInfo.log.Error("照片更新失败！！！UpdatePhoto:" + ex.Message.ToString());
            }
        }
        /// <summary>
        /// 更新附件
        /// </summary>
        /// <param name="Attachmenname"></param>
        /// <param name="IsFolder"></param>
        public void UpdateAttachment(string Attachmenname, string IsFolder, string A00_QY, string A00_SG)
        {
            try
            {
                // Lowercases the whole path and swaps the SG key for the QY key to find the
                // source. For example, "…\ResourceFile\K1\a.doc" with SG key "K1" and QY key "Q9"
                // becomes "…\resourcefile\q9\a.doc".
                string orgpath = Attachmenname.ToLower().Replace(A00_SG.ToLower(), A00_QY.ToLower());
                string orgpathall = MappingAttchmentPath(orgpath, "QY");//全员
                string descpathall = MappingAttchmentPath(Attachmenname, "SG");//市管
                // Only the local destination is checked against the attachment root; the source is
                // a URL.
                if (!IsUnderFolder(descpathall, SGAttachmentPATH))
                {
                    throw new ApplicationException("附件路径不在附件目录内：" + Attachmenname);
                }
                // Any IsFolder value other than "0" or "1" does nothing.
                if (IsFolder == "0")
                {
                    HttpDownload(orgpathall, descpathall);
                    ConfigInfo.log.Debug("附件下载更新成功，UpdateAttachment:" + orgpathall);
                }
                else if (IsFolder == "1")
                {
                    if (!Directory.Exists(descpathall))//文件夹是否存在，不存在则创建
                    {
                        Directory.CreateDirectory(descpathall);
                    }
                    ConfigInfo.log.Debug("文件夹新增修改更新成功，UpdateAttachment:" + descpathall);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so one bad attachment never stops the others.
                ConfigInfo.log.Error("附件信息更新失败！！！UpdateAttachment:" + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Splits the lowercased path on "resourcefile" and appends element [1] to the chosen root.
        /// For example, "c:\x\resourcefile\k1\a.doc" with root "D:\att\" gives "D:\att" +
        /// "\k1\a.doc". A path without "resourcefile" throws, and any type other than SG or QY
        /// returns "".
        /// </summary>
        public string MappingAttchmentPath(string oldValue, string type)
        {
            string NewValue = "";
            string indexValue = oldValue.ToLower().Split(new string[] { "resourcefile" }, StringSplitOptions.RemoveEmptyEntries)[1];
            if (type.ToUpper() == "SG")
            {
                NewValue = SGAttachmentPATH.TrimEnd('\\') + indexValue;
            }
            else if (type.ToUpper() == "QY")
            {
                NewValue = QYAttachmentPATH.TrimEnd('/') + indexValue;
            }
            return NewValue;
        }
        /// <summary>
        /// 验证通知消息日志相关信息
        /// </summary>
        /// <param name="A00_SG"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool IsExclude(string A00_SG, string type)
        {
            // Returns false only when the procedure's scalar result converts to an empty string;
            // any other result gives true.
            bool flag = true;
            string sql = "EXEC NQGB_Exclude '" + SqlText(A00_SG) + "','" + SqlText(type) + "' ";
            string result = "";
            result = SqlHelper.ExecuteScalar(ConnectionString_SG, CommandType.Text, sql).ToString();
            if (result == "")
            {
                flag = false;
            }
            return flag;
        }
        /// <summary>
        /// 修改消息状态
        /// </summary>
        /// <param name="A00_SG"></param>
        public void UpdateMsgState(string A00_SG)
        {
            try
            {
                // Marks success and clears LogContent for the row keyed by a00_sg. Any count other
                // than 1 is logged, never thrown, and all errors are swallowed so the caller's
                // flow continues.
                string commandText = "update LOG_DataMove set Updatetime = GETDATE(),isSuccess = '1',LogContent=null where a00_sg = '" + SqlText(A00_SG) + "'";
                int count = SqlHelper.ExecuteNonQuery(ConnectionString_SG, CommandType.Text, commandText);
                if (count != 1)
                {
                    ConfigInfo.log.Error("UpdateMsgState:修改接收队列中消息状态失败!" + count);
                }
            }
            catch (Exception ex)
            {
                ConfigInfo.log.Error("UpdateMsgState:" + ex.Message.ToString());
            }
        }
        /// <summary>
        /// 更新消息状态
        /// </summary>
        /// <param name="A00_SG"></param>
        /// <param name="msg"></param>
        public void UpdateMsgStateContent(string A00_SG, string msg)
        {
            try
            {
                // Marks success like UpdateMsgState but leaves LogContent as it is.
                string commandText = "update LOG_DataMove set Updatetime = GETDATE(),isSuccess = '1' where a00_sg = '" + SqlText(A00_SG) + "'";
                int count = SqlHelper.ExecuteNonQuery(ConnectionString_SG, CommandType.Text, commandText);
                if (count != 1)
                {
                    ConfigInfo.log.Error("UpdateMsgStateContent:修改接收队列中消息状态失败!" + count);
                }
            }
            catch (Exception ex)
            {
                ConfigInfo.log.Error("UpdateMsgStateContent:" + ex.Message.ToString());
            }
        }
        /// <summary>
        /// 更新消息状态03
        /// </summary>
        /// <param name="A00_SG"></param>
        public void UpdateMsgFalseState(string A00_SG)
        {
            try
            {
                // Marks failure (isSuccess 0) and clears LogContent; errors are swallowed like the
                // success variant.
                string commandText = "update LOG_DataMove set Updatetime = GETDATE(),isSuccess = '0',LogContent=null where a00_sg = '" + SqlText(A00_SG) + "'";
                int count = SqlHelper.ExecuteNonQuery(ConnectionString_SG, CommandType.Text, commandText);
                if (count != 1)
                {
                    ConfigInfo.log.Error("UpdateMsgFalseState:修改接收队列中消息状态失败!" + count);
                }
            }
            catch (Exception ex)
            {
                ConfigInfo.log.Error("UpdateMsgFalseState:" + ex.Message.ToString());
            }
        }
        /// <summary>
        /// 修改处理在册状态
        /// </summary>
        /// <param name="A00_QY"></param>
        public void UpdateMsgState_CKRY(string A00_QY)
        {
            try
            {
                // Keyed by a00_qy instead of a00_sg. It also sets isupdate to 0.
                string commandText = "update LOG_DataMove set Updatetime = GETDATE(),isSuccess = '1',isupdate = '0',LogContent=null where a00_qy = '" + SqlText(A00_QY) + "'";
                int count = SqlHelper.ExecuteNonQuery(ConnectionString_SG, CommandType.Text, commandText);
                if (count != 1)
                {
                    ConfigInfo.log.Error("UpdateMsgState_CKRY:修改接收队列中消息状态失败!" + count);
                }
            }
            catch (Exception ex)
            {
                ConfigInfo.log.Error("UpdateMsgState_CKRY:" + ex.Message.ToString());
            }
        }
        /// <summary>
        /// 从指定的SQL连接执行sql语句
        /// </summary>
        /// <param name="SQL"></param>
        /// <param name="target_ConnectionString"></param>
        /// <returns></returns>
        public bool ExecuteNonQuery(string SQL, string target_ConnectionString)
        {
            // Sends the whole text as one command inside one transaction, so a multi-statement
            // batch either fully commits or fully rolls back. Errors are rethrown as
            // ApplicationException carrying only the message.
            SqlConnection Conn = new SqlConnection(target_ConnectionString);   //测试数据库连接
            SqlCommand Command = new SqlCommand(SQL, Conn);
            Conn.Open();
            SqlTransaction Transaction = Conn.BeginTransaction();//开启执行事务
            try
            {
                Command.Transaction = Transaction;
                Command.ExecuteNonQuery();
                Transaction.Commit();
                Conn.Close();
            }
            catch (Exception ex)
            {
                Transaction.Rollback();
                Conn.Close();
                throw new ApplicationException(ex.Message);
            }
            return true;
        }
        /// <summary>
        /// DaTable插入数据库
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="target_ConnectionString"></param>
        /// <param name="SQL"></param>
        /// <returns></returns>
        public bool DtInsertToDB(DataTable dt, string target_ConnectionString, string SQL)
        {
            // The SQL (a delete) and the bulk copy share one transaction, so the delete is undone
            // when the copy fails. With no column mappings, SqlBulkCopy matches columns by
            // position, so dt's column order must match the target table. Failures give false
            // instead of throwing.
            SqlConnection Conn = new SqlConnection(target_ConnectionString);   //测试数据库连接
            SqlCommand Command = new SqlCommand(SQL, Conn);
            Conn.Open();
            SqlTransaction Transaction = Conn.BeginTransaction();//开启执行事务
            try
            {
                SqlBulkCopy bulk = new SqlBulkCopy(Conn, SqlBulkCopyOptions.Default, Transaction);
                Command.Transaction = Transaction;
                Command.ExecuteNonQuery();
                bulk.DestinationTableName = dt.TableName;
                bulk.WriteToServer(dt);
                Transaction.Commit();
                Conn.Close();
            }
            catch (Exception ex)
            {
                Transaction.Rollback();
                Conn.Close();
                ConfigInfo.log.Error(dt.TableName + "表数据插入数据库出错：" + ex.Message.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// tu照片下载
        /// </summary>
        /// <param name="url"></param>
        /// <param name="path"></param>
        public void DownloadImage(string url, string path)
        {
            // GetResponse throws for error status codes, so those reach UpdatePhoto's catch. The
            // else branch only logs other non-200 responses.
            HttpWebRequest http = (HttpWebRequest)HttpWebRequest.Create(url);
            using (HttpWebResponse res = (HttpWebResponse)http.GetResponse())
            {
                if (res.StatusCode == HttpStatusCode.OK)
                {
                    // The old file is deleted only after the response decodes as an image, so
                    // unreadable data keeps the existing photo.
                    using (Stream resStream = res.GetResponseStream())
                    using (System.Drawing.Image img = System.Drawing.Image.FromStream(resStream))
                    {
                        //如果文件存在，删除
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        img.Save(path);
                    }
                }
                else
                {
                    ConfigInfo.log.Error("找不到照片文件！！！url:" + url);
                }
            }
        }
        /// <summary>
        /// 文件下载
        /// </summary>
        /// <param name="url"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool HttpDownload(string url, string path)
        {
            // The existing file is deleted before downloading, so a failed download leaves no
            // file. This delete is outside the try, so its errors reach UpdateAttachment's catch.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            try
            {
                Stream output = new FileStream(path, FileMode.Create);
                HttpWebRequest http = WebRequest.Create(url) as HttpWebRequest;
                HttpWebResponse Response = http.GetResponse() as HttpWebResponse;
                Stream input = Response.GetResponseStream();
                // Copies the response in 1024-byte chunks until Read returns 0.
                byte[] bs = new byte[1024];
                int nSize = input.Read(bs, 0, bs.Length);
                while (nSize > 0)
                {
                    output.Write(bs, 0, nSize);
                    nSize = input.Read(bs, 0, bs.Length);
                }
                output.Close();
                input.Close();
                return true;
            }
            catch (Exception)
            {
                ConfigInfo.log.Error("附件下载出错！！！url:" + url);
                return false;
            }
        }
        /// <summary>
        /// SQL字符串转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(string value)
        {
            // Doubles single quotes so the value can sit inside a '...' literal; for example, a'b
            // becomes a''b. Null stays null and concatenates as empty text.
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 判断路径是否位于指定目录内
        /// </summary>
        /// <param name="path"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        private static bool IsUnderFolder(string path, string folder)
        {
            // The trailing '\' keeps a sibling such as "C:\photos2" from matching the root
            // "C:\photos". GetFullPath resolves ".." segments before the prefix test, which
            // ignores case.
            string root = Path.GetFullPath(folder.TrimEnd('\\') + "\\");
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
