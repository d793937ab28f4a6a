/*
 * Imports a zip of XML table exports into the database in one transaction. Execute calls
 * ProcessZip, which saves the upload to the temp folder, unpacks it with UnZipFile, orders the XML
 * files and calls UpdateDB once per file on a shared connection and transaction. UpdateDB upserts
 * each file's rows, by primary key, into the table named after the file. The status text in result
 * is written by ProcessZip and read back by Execute, and any failure rolls the whole import back
 * and reaches Execute as an error message.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;

using ICSharpCode.SharpZipLib.Zip;
using log4net;

namespace SolraDex.XTDZ.Web.Daily
{
    class inputDingZhiInfo:SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Status text put into the context by Execute; ProcessZip sets it on every normal exit,
        /// and Execute's catch sets it on failure.
        /// </summary>
        string result;
        string test;
        /// <summary>
        /// Folder the upload is saved under; ProcessZip sets it to the system temp path on each
        /// call.
        /// </summary>
        string TemplateZIPPath;
        public  inputDingZhiInfo() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            result = "开始";
            try
            {
                ProcessZip(request);
            }
            catch (Exception ex)
            {
                result = "执行过程中出现异常";                
                string err = ex.Message;
                // Indexing Data with a missing key gives null, and null plus an empty string is an
                // empty string, so extra text is appended only when some was attached.
                if (ex.Data["errMessage"] + "" != "")
                {
                    err = err + ex.Data["errMessage"];
                }
                // CRLF pairs are removed so the message is one line, e.g. "a\r\nb" becomes "ab".
                err = Regex.Replace(err, "\r\n", "");
                form.Ctx.Put("exception", err);
            }
            finally
            {
                
            }
            // Reached on success, early exit and failure alike, so the page always gets a status.
            form.Ctx.Put("result", result);
            return mapping.FindForward("success");
        }

        public void ProcessZip(HttpRequest r)
        {
            // Only the first posted file is used; with none, the status says so and nothing is
            // touched.
            if (r.Files.Count < 1)
            {
                result = "下发盘中没有文件";
                return;
            }
            TemplateZIPPath = Path.GetTempPath();
            HttpPostedFile postFile = r.Files[0];
            string fileName = postFile.FileName;
            // The posted name may carry a client path, so it is cut at the last slash or
            // backslash, e.g. C:\x\pkg.zip gives pkg.zip.
            string[] filePathArr = fileName.Split(new char[] { '\\', '/' });
            string ZIPFileName = filePathArr[filePathArr.Length - 1];
            string ZIPFilePath = Path.Combine(TemplateZIPPath, ZIPFileName);

            int TotalCount = 0;
            // The test is case-sensitive, so pkg.ZIP is rejected before anything is saved.
            if (!ZIPFilePath.EndsWith(".zip"))
            {
                result = "下发盘格式错误，只能接收.zip后缀的文件";
                return;
            }
            // A file of the same name already in the temp folder is overwritten.
            r.Files[0].SaveAs(ZIPFilePath);
            // A fresh GUID folder in "N" form (32 hex digits, no dashes) keeps each upload's
            // extracted files apart.
            string UnZipFilePath = Path.Combine(TemplateZIPPath, Guid.NewGuid().ToString("N"));
            UnZipFile(ZIPFilePath, UnZipFilePath);

            DirectoryInfo dir = new DirectoryInfo(UnZipFilePath);
            // Only XML files at the top of the extracted folder are imported; subfolders and other
            // files are ignored.
            FileInfo[] files = dir.GetFiles("*.xml", SearchOption.TopDirectoryOnly);

            ArrayList fileSName = new ArrayList();
            ArrayList fileFullName = new ArrayList();
            for (int i = 0; i < files.Length; i++)
            {
                fileSName.Add(files[i].Name.ToLower()); ;
            }

            // The seven fixed names are removed if present and re-added at the end, so after
            // Reverse they come first in the order daily_rptgroups, daily_rpttemplates,
            // daily_rptrecordset, daily_rptrecordinterface, daily_dptdecordinterface_r,
            // daily_rptrecorddefine, daily_rptareadfn, followed by every other XML file in reverse
            // of its listed order.
            fileSName.Remove("daily_rptareadfn.xml");
            fileSName.Remove("daily_rptrecorddefine.xml");
            fileSName.Remove("daily_dptdecordinterface_r.xml");
            fileSName.Remove("daily_rptrecordinterface.xml");
            fileSName.Remove("daily_rptrecordset.xml");
            fileSName.Remove("daily_rpttemplates.xml");
            fileSName.Remove("daily_rptgroups.xml");

            fileSName.Add("daily_rptareadfn.xml");
            fileSName.Add("daily_rptrecorddefine.xml");
            fileSName.Add("daily_dptdecordinterface_r.xml");
            fileSName.Add("daily_rptrecordinterface.xml");
            fileSName.Add("daily_rptrecordset.xml");
            fileSName.Add("daily_rpttemplates.xml");
            fileSName.Add("daily_rptgroups.xml");
            fileSName.Reverse();
            // Names are turned back into full paths in that order; a fixed name with no matching
            // file finds no match and is skipped, so absent fixed files do no harm.
            for (int j = 0; j < fileSName.Count; j++)
            {
                for (int m = 0; m < files.Length; m++)
                {
                    if (fileSName[j].ToString() == files[m].Name.ToLower())
                    {
                        fileFullName.Add(files[m].FullName);
                    }
                }
            }


            // One connection and transaction are shared by every UpdateDB call, so all tables are
            // committed together or not at all.
            SqlConnection conn = DataSource.getConnection();
            SqlCommand comm = conn.CreateCommand();
            SqlTransaction trans = conn.BeginTransaction();
            comm.Connection = conn;
            comm.Transaction = trans;
            try
            {
          
                for (int k = 0; k < fileFullName.Count; k++)
                {
                    string filePath = fileFullName[k].ToString();
                    // The table name is the file name without .xml, keeping its original case,
                    // e.g. ...\Daily_RptGroups.xml gives Daily_RptGroups.
                    string[] fileNameArr = filePath.Split(Path.DirectorySeparatorChar.ToString().ToCharArray());
                    string tableName = fileNameArr[fileNameArr.Length - 1].Replace(".xml", "");
                    UpdateDB(conn, comm, tableName, filePath); 

                }
                trans.Commit();
                result = "成功";
            }
            catch (Exception ex)
            {
                // Any failing file undoes all earlier tables; the exception is rethrown so Execute
                // records it, and the connection is closed either way.
                trans.Rollback();
                throw ex;
            }
            finally
            {
                conn.Close();
            }
        }

        public void UpdateDB(SqlConnection conn, SqlCommand comm, string tableName, string tablePath)
        {
            DataSet ds = new DataSet();
            // ReadSchema uses the schema written into the XML, so column types come from the
            // export file; only the first table it yields is used below.
            ds.ReadXml(tablePath, XmlReadMode.ReadSchema);
            // Closing brackets in the name are doubled so it stays one bracketed identifier.
            SqlDataAdapter da = new SqlDataAdapter("select * from [" + tableName.Replace("]", "]]") + "]", conn);
            // The connection already has an open local transaction, and SqlClient refuses to run a
            // command on it unless the command is enlisted in that transaction.
            da.SelectCommand.Transaction = comm.Transaction; //事务关联
            // The builder derives the INSERT and UPDATE commands that da.Update uses below from
            // this SELECT, which needs the key information the fill brings in.
            SqlCommandBuilder cmb = new SqlCommandBuilder(da);
            // AddWithKey brings the key columns and column limits from the database, which is what
            // fills PrimaryKey.
            da.MissingSchemaAction = System.Data.MissingSchemaAction.AddWithKey;
            DataSet objDataSet = new DataSet();
            da.Fill(objDataSet, tableName);
            DataTable objDataTable = objDataSet.Tables[tableName];
            DataColumn[] dcPri = objDataTable.PrimaryKey;
            // A table without a primary key gets no rows imported at all, since rows could not be
            // matched.
            if (dcPri.Length == 0)
            {
                //没有约束条件
            }
            else
            {

                if (ds.Tables.Count > 0)
                {
                    DataTable dtImport = ds.Tables[0];
                    for (int m = 0; m < dtImport.Rows.Count; m++)
                    {

                        DataRow importDr = dtImport.Rows[m];
                        DataRow sourceDr = objDataTable.NewRow();

                        object[] key = new object[dcPri.Length];
                        for (int j = 0; j < dcPri.Length; j++)
                        {
                            key[j] = importDr[dcPri[j].ColumnName];
                        }

                        // Builds a DataTable.Select filter such as Tid='T01' and Ver='2', doubling
                        // single quotes in values; every key is compared as text.
                        string sqlKey = "";
                        for (int a = 0; a < dcPri.Length; a++)
                        {
                            DataColumn dc = dcPri[a];
                            sqlKey = sqlKey + dc.ColumnName + "='" + importDr[dc.ColumnName].ToString().Replace("'", "''") + "'";
                            if (a < dcPri.Length - 1)
                            {
                                sqlKey = sqlKey + " and ";
                            }
                        }
                        // Exact, case-sensitive name match: for each template row with a nonempty
                        // Tid the stored procedure is run through DataSource before the row is
                        // merged.
                        if (tableName == "Daily_RptTemplates")
                        {
                            string Tid = importDr["Tid"].ToString();
                            if (Tid != "")
                            {
                                string str_sql = "exec Daily_Create_RptUserDataTbl_TID '" + Tid.Replace("'", "''") + "'";
                                DataSource.ExecuteNonQuery(str_sql);
                            }
                            
                        }

                        DataRow[] drArr = objDataTable.Select(sqlKey);
                        // A match means the row exists and the first match is updated in place;
                        // otherwise a new row is filled and added.
                        if (drArr.Length > 0)
                        {
                            DataRow drNew = drArr[0];
                            // Columns are copied by position, so the export's columns must be in
                            // the same order as the table's and at least as many; DBNull values
                            // are not strings and are copied as they are.
                            for (int k = 0; k < objDataTable.Columns.Count; k++)
                            {
                                if (importDr[k].GetType().ToString() == "System.String")
                                {
                                    if (Regex.IsMatch(drNew[k].ToString(), @"(\r\n){2,}"))
                                    {
                                        drNew[k] = Regex.Replace(importDr[k].ToString(), @"(\r\n){2,}", "\r\n");
                                    }
                                    // Trailing CRLF runs are dropped, e.g. "abc\r\n\r\n" is stored
                                    // as "abc"; other strings are copied unchanged.
                                    if (Regex.IsMatch(importDr[k].ToString(), @"(\r\n){1,}$"))
                                    {
                                        drNew[k] = Regex.Replace(importDr[k].ToString(), @"(\r\n){1,}$", "");
                                    }
                                    else
                                    {
                                        drNew[k] = importDr[k];
                                    }
                                }
                                else
                                {
                                    drNew[k] = importDr[k];
                                }
                                // A MaxLength of -1 lifts the length limit the fill set on the
                                // column.
                                objDataTable.Columns[k].MaxLength = -1;
                            }

                        }
                        else
                        {
                            for (int k = 0; k < objDataTable.Columns.Count; k++)
                            {
                                if (importDr[k].GetType().ToString() == "System.String")
                                {
                                    if (Regex.IsMatch(sourceDr[k].ToString(), @"(\r\n){2,}"))
                                    {
                                        sourceDr[k] = Regex.Replace(importDr[k].ToString(), @"(\r\n){2,},", "\r\n");
                                    }
                                    if (Regex.IsMatch(importDr[k].ToString(), @"(\r\n){1,}$"))
                                    {
                                        sourceDr[k] = Regex.Replace(importDr[k].ToString(), @"(\r\n){1,}$", "");
                                    }
                                    else
                                    {
                                        sourceDr[k] = importDr[k];
                                    }
                                }
                                else
                                {
                                    sourceDr[k] = importDr[k];
                                }
                                objDataTable.Columns[k].MaxLength = -1;
                            }
                            objDataTable.Rows.Add(sourceDr);
                        }
                    }
                    try
                    {
                        // Sends all changed and added rows to the table through the builder's
                        // commands.
                        int res = da.Update(objDataSet, tableName);
                        // Marks the rows unchanged so the DataSet holds no pending edits.
                        objDataSet.AcceptChanges();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        
                    }
                    // This name test ignores case; after template rows are saved, each row's
                    // sqlView text is split on semicolons and each nonempty piece is run on the
                    // shared command, and so inside the transaction.
                    if (tableName.ToLower() == "daily_rpttemplates")
                    {
                        foreach (DataRow dr in dtImport.Rows)
                        {
                            // string.Concat turns a null or DBNull column into an empty string,
                            // which splits into one empty piece and is skipped.
                            string sql = string.Concat(dr["sqlView"]);
                            string[] sqlArr = sql.Split(';');
                            for (int i = 0; i < sqlArr.Length; i++)
                            {
                                if (string.IsNullOrEmpty(sqlArr[i])) continue;
                                try
                                {
                                    comm.CommandText = sqlArr[i] ?? string.Empty;
                                    comm.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    // A failing statement is logged with the whole sqlView text
                                    // and stops only that row's remaining statements; the import
                                    // goes on and is not rolled back for it.
                                    ILog log = LogManager.GetLogger("SolraDex.XTDZ.Web");
                                    log.Error(ex.Message);
                                    log.Error(sql);
                                    
                                    break;
                                }
                            }
                        }  
                    }
                    
                }
            }
        }

        /// <summary>
        /// 解压缩一个 zip 文件。
        /// </summary>
        /// <param name="ZipFile">要解压缩的 zip 文件全名。</param>
        /// <param name="UnZipFilePath">解压缩文件存放路径，文件夹不存在则会自动创建</param>
        public void UnZipFile(string ZipFile, string UnZipFilePath)
        {
            // A missing zip returns silently without creating the target folder.
            if (!File.Exists(ZipFile)) return;

            if (!Directory.Exists(UnZipFilePath)) Directory.CreateDirectory(UnZipFilePath);
             
            ZipInputStream ZipStream = new ZipInputStream(File.OpenRead(ZipFile));

            ZipEntry zipEntry;

            while ((zipEntry = ZipStream.GetNextEntry()) != null)
            {
                // Folders in entry names are dropped, so all files land flat in the target; folder
                // entries have no file name and are skipped, and a later entry with the same name
                // overwrites an earlier one.
                string fileName = Path.GetFileName(zipEntry.Name);
                if (fileName != String.Empty)
                {
                    string fullFileName = UnZipFilePath + @"\" + fileName;
                    FileStream streamWriter = File.Create(fullFileName);
                    int size = 2048;
                    byte[] data = new byte[2048];
                    // Copies the current entry in 2048-byte chunks until Read returns 0, the end
                    // of that entry.
                    while (true)
                    {
                        size = ZipStream.Read(data, 0, data.Length);
                        if (size > 0)
                        {
                            streamWriter.Write(data, 0, size);
                        }
                        else
                        {
                            break;
                        }
                    }

                    streamWriter.Close();
                }
            }

            ZipStream.Close();
        }
    }
}
