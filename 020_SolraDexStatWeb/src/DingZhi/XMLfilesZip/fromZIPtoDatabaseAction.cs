/*
 * Receives an uploaded zip of XML table exports, unpacks it under the configured template path and
 * loads each table into SQL Server inside one transaction, then rebuilds the catalog's files and
 * user data tables. Execute drives the request: it reads the system number, calls ProcessZip, and
 * on success writes stored binary documents to disk with binaryToFiles and runs the
 * Stat_*_RptUserDataTbl_CID procedures. ProcessZip orders the XML files so the catalog file comes
 * first and rejects a catalog that already exists or belongs to another system. It then sends each
 * file either to plain inserts or to UpdateDB, which upserts rows by primary key through a
 * SqlDataAdapter. The fields result and cid carry the status message and catalog id from
 * ProcessZip back to Execute, so ProcessZip must run first within the same request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

using System.Web;

using NVelocity;

using NVelocity.App;

using NVelocity.Context;



using ICSharpCode.SharpZipLib.Zip;
using SolraDex.BAP.Util;
using log4net;

using SolraDex.ezWeb.Util;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using SolraDex.User.Data;
using SolraDex.User.Web;
using SolraDex.Stat.Web.Util;

namespace SolraDex.Stat.Web.DingZhi.XMLfilesZip
{
    /// <summary>
    /// The outcome of a request lives in the instance fields below; Execute resets result, but cid
    /// is assigned only once ProcessZip reaches the catalog file.
    /// </summary>
    internal class fromZIPtoDatabaseAction : SolraDex.ezWeb.Controller.Action
    {
        #region 字段
        /// <summary>
        /// Status text shared by ProcessZip and Execute; Execute treats only the exact success
        /// string set at the end of ProcessZip as success, and any other text as a failure message.
        /// </summary>
        String result;
        /// <summary>
        /// Current system number; it is compared with the SystemID column of the catalog file and
        /// also picks the node table and scopes the node periods.
        /// </summary>
        int systemID;
        string nodeID;
        /// <summary>
        /// Catalog id read from stat_rptcatalog.xml in the upload; Execute reuses it after
        /// ProcessZip returns to write files and rebuild the user tables.
        /// </summary>
        string cid;
        #endregion

        #region execute方法
        /// <summary>
        /// Maps the outcome to the forward named "success" or "failed" and always puts the final
        /// message in the context under "result". A failure also goes under "exception" when an
        /// exception occurred, and under "error" otherwise.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            #region 字段
            String requestResult = "success";  //返回请求文件到前台验证
            #endregion//字段
            // Reset at the start so the message reported below always comes from this request's
            // steps.
            result = "刚开始";
            string Systemid = new SysUtil().SystemID;
            nodeID = new SysUtil().NodeID;
            // Convert.ToInt32 turns a null SystemID into 0, which takes the error branch;
            // non-numeric text throws here, before the try block below.
            systemID = Convert.ToInt32(Systemid);
            if (systemID == 0)
            {
                result = "系统号不对，请联系开发人员";
            }
            else
            {
                try
                {
                    ProcessZip(request, systemID);

                    // Only the exact success string from the end of ProcessZip continues. Early
                    // exits such as no file, a wrong extension or an existing catalog leave
                    // another message and skip the follow-up work.
                    if (result == "接收成功")
                    {
                        // This check runs after ProcessZip has committed the imported catalog
                        // rows, so it sees the state after the import, not the state
                        // IsCatalogExist checked earlier.
                        string existstr = "select * from Stat_RptCatalog where cid = '" + SqlText(cid) + "'";
                        DataTable exist = DataSource.ExecuteQuery(existstr);

                        // An empty cid means the catalog file gave an empty Cid; no files are
                        // written then, but the procedures below still run with an empty id.
                        if (cid != "")
                        {
                            binaryToFiles(cid);
                        }

                        if (exist.Rows.Count > 0)
                        {
                            // When the catalog row exists, the delete procedure runs first, so the
                            // create procedure below always comes after it in that case.
                            DataSource.ExecuteNonQuery("exec Stat_Delete_RptUserDataTbl_CID '" + SqlText(cid) + "'");
                        }
                        DataSource.ExecuteNonQuery("exec Stat_Create_RptUserDataTbl_CID '" + SqlText(cid) + "'");

                    }
                }
                catch (System.Exception err)
                {
                    // Any exception from ProcessZip or from the follow-up calls lands here; if it
                    // happened during the import, ProcessZip has already rolled back its
                    // transaction.
                    result = "执行过程中出现异常";

                    string error = err.Message;
                    // Concatenating with "" turns a missing errMessage entry into an empty string,
                    // so only a real extra message is appended.
                    if (err.Data["errMessage"] + "" != "")
                    {
                        error += err.Data["errMessage"];
                    }
                    // Line breaks become ^ so the logged message stays on one line.
                    error = System.Text.RegularExpressions.Regex.Replace(error, @"\r\n", "^");
                    // The table name that ProcessZip's catch attached, if any, goes in front of
                    // the message and tells which XML file was being imported when the failure
                    // happened.
                    result += err.Data["tablename"] + error;

                    SysUtil.log(result);
                    // The log keeps the full text. For the page, every character except CJK
                    // ideographs in U+4E00..U+9FA5 and ASCII letters is removed, so digits,
                    // punctuation and spaces are dropped; for example "abc: 12 表" becomes "abc表".
                    string pattern = "[^\u4E00-\u9FA5A-Za-z]";
                    result = System.Text.RegularExpressions.Regex.Replace(result, pattern, "");
                }

                if (result != "接收成功")
                {
                    requestResult = "failed";
                    // The exception prefix set in the catch decides the context key, so the page
                    // can tell thrown errors apart from rejected uploads.
                    if (result.IndexOf("执行过程中出现异常") != -1)
                    {
                        form.Ctx.Put("exception", result);
                    }
                    else
                    {
                        form.Ctx.Put("error", result);
                    }
                }
                else
                {
                    requestResult = "success";
                }

            }
            form.Ctx.Put("result", result);

            return mapping.FindForward(requestResult);
        }
        #endregion

        #region 核心代码
        /// <summary>
        /// Saves the first uploaded file under TemplateZIPPath, unpacks it, orders the XML files
        /// and imports them in one transaction, leaving the outcome in result and cid. It returns
        /// early with a message and no database changes when there is no file, the extension is
        /// wrong or the catalog already exists. Exceptions are rethrown with errMessage or
        /// tablename entries in Data, which Execute uses in its report.
        /// </summary>
        public void ProcessZip(HttpRequest r, int systemID)
        {
            if (r.Files.Count < 1)
            {
                result = "下发盘中没有文件";
            }
            else
            {
                // Only the first posted file is used; any further files in the request are
                // ignored.
                HttpPostedFile file = r.Files[0] as HttpPostedFile;

                string allPath = file.FileName;
                char c = Path.DirectorySeparatorChar;
                string[] allPathArray = allPath.Split(new char[] { c, Path.AltDirectorySeparatorChar });
                string filename = allPathArray[allPathArray.Length - 1];


                // The file goes directly under TemplateZIPPath from StatWebConstant, keeping only
                // its own name.
                string fullFilePath = Path.Combine(StatWebConstant.Instance.TemplateZIPPath, filename);

                // Deleting the old file first lets SaveAs write a fresh copy when an earlier
                // upload used the same name.
                if (File.Exists(fullFilePath))
                {
                    File.Delete(fullFilePath);
                }
                // Every subdirectory under the zip path is removed recursively, which clears
                // folders unpacked by earlier uploads before this one is unpacked.
                String[] subDirs = System.IO.Directory.GetDirectories(StatWebConstant.Instance.TemplateZIPPath);
                if (subDirs.Length != 0)
                {
                    for (int i = 0; i < subDirs.Length; i++)
                    {
                        string dir = subDirs[i];
                        System.IO.Directory.Delete(dir, true);
                    }

                }
                try
                {
                    r.Files[0].SaveAs(fullFilePath);
                }
                catch (Exception e)
                {
                    // Tags the exception so that Execute appends a hint that the configured path
                    // does not exist on disk.
                    e.Data["errMessage"] = "在stat/config下的配置文件中的虚拟路径在硬盘中无法找到，请检查该路径！";
                    throw e;
                }

                int pos = 0;
                // The test is case-sensitive: a file named pack.ZIP is saved, then deleted here
                // and rejected.
                if (!fullFilePath.EndsWith(".zip"))
                {
                    File.Delete(fullFilePath);
                    result = "下发盘格式错误，只能接收.zip后缀的文件";
                }
                else
                {
                    // Replace removes every ".zip" in the path, not only the suffix;
                    // D:\tpl\pack.zip unpacks into D:\tpl\pack.
                    string dirPath = fullFilePath.Replace(".zip", "");

                    //解压.zip后缀的文件
                    UnZipFile(fullFilePath, dirPath);

                    // The folder is read right after unpacking; UnZipFile writes every entry flat
                    // into it.
                    DirectoryInfo d = new DirectoryInfo(dirPath);
                    // Only XML files directly inside the unpack folder are considered.
                    FileInfo[] files = d.GetFiles("*.xml", SearchOption.TopDirectoryOnly);

                    //*****2015-3-9加
                    //仿造排序
                    ArrayList fileNameArrayList = new ArrayList();
                    ArrayList fileNameArrayListNew = new ArrayList();

                    // Names are lowercased so that the comparisons below don't depend on the case
                    // used inside the archive.
                    for (int loop = 0; loop < files.Length; loop++)
                    {
                        fileNameArrayList.Add(files[loop].Name.ToLower());
                    }


                    // The fixed files are taken out and appended in a set order, and then the
                    // whole list is reversed, which moves them to the front in the opposite of the
                    // append order.
                    fileNameArrayList.Remove("stat_rptcatalog.xml");
                    fileNameArrayList.Remove("stat_rptgroups.xml");
                    fileNameArrayList.Remove("stat_rpttemplates.xml");
                    fileNameArrayList.Remove("Stat_RptCellPostil.xml");
                    fileNameArrayList.Remove("Stat_RptPostil_Files.xml");
                    fileNameArrayList.Add("stat_rpttemplates.xml");
                    fileNameArrayList.Add("stat_rptgroups.xml");
                    fileNameArrayList.Add("stat_rptcatalog.xml");
                    fileNameArrayList.Add("Stat_RptCellPostil.xml");
                    fileNameArrayList.Add("Stat_RptPostil_Files.xml");
                    // After reversing, the matching below yields stat_rptcatalog.xml,
                    // stat_rptgroups.xml and stat_rpttemplates.xml first, then the remaining files
                    // in reverse of their GetFiles order; only lowercase list entries can equal
                    // the lowercased file names.
                    fileNameArrayList.Reverse();

                    // Walks the desired order and looks up each name among the real files, so list
                    // names without a matching file are skipped.
                    for (int count = 0; count < fileNameArrayList.Count; count++)
                    {
                        for (int loop = 0; loop < files.Length; loop++)
                        {
                            if (fileNameArrayList[count].ToString() == files[loop].Name.ToLower())
                            {
                                //***************************************2015-4-22修
                                if (fileNameArrayList[count].ToString() == "stat_rptpostil_files.xml")
                                {
                                    // The postil file is held back by remembering its index
                                    // instead of adding it, so it can be appended last.
                                    pos = loop;
                                    break;
                                }
                                //*************************************************
                                fileNameArrayListNew.Add(files[loop].FullName);
                                break;
                            }
                        }
                    }
                    // Appends the held-back file at pos after all the others; pos starts at 0, and
                    // when there are no XML files at all, files[pos] throws.
                    fileNameArrayListNew.Add(files[pos].FullName);

                    #region //判断指标体系是否存在
                    // The catalog file path is built with a backslash, matching the Windows-style
                    // paths used throughout this class.
                    cid = getCid(dirPath.TrimEnd(new char[] { ' ', '\\' }) + "\\stat_rptcatalog.xml");

                    // A catalog already present in Stat_RptCatalog stops the import before
                    // anything is deleted, so each catalog can be received only once.
                    bool flag = IsCatalogExist(cid);
                    if (flag)
                    {
                        // The message goes back to Execute, which reports it as an error because
                        // it differs from the success string.
                        result = "要接收的年度已存在，请不要重复接收下发盘";
                        return;
                    }
                    #endregion

                    //**********************
                    //删除之前指表体系的数据
                    //**********************
                    string csql = "Delete From Stat_RptCellSQL where Tid in (Select Tid From Stat_RptTemplates Where Gid in (Select Gid From Stat_RptGroupsCatalog_R Where Cid ='{0}'))";
                    // Removes the cell SQL rows of every template in groups linked to this
                    // catalog, because stat_rptcellsql rows are later added by plain inserts, not
                    // upserts. This statement runs through DataSource, not on comm.
                    csql = string.Format(csql, SqlText(cid));
                    DataSource.ExecuteNonQuery(csql);
                    //*****2015-3-9加

                    //******不使用DataSource******
                    SqlConnection conn = DataSource.getConnection();
                    SqlCommand comm = conn.CreateCommand();
                    // BeginTransaction needs an open connection, so getConnection must return one
                    // that is already open. Statements issued on comm below belong to this
                    // transaction, and UpdateDB enlists its adapter through comm.Transaction.
                    SqlTransaction tran = conn.BeginTransaction();
                    comm.Connection = conn;
                    comm.Transaction = tran;
                    //******************************
                    string tablename = string.Empty;
                    // Any failure inside this block rolls back every statement issued on comm.
                    try
                    {
                        

                        // Files are handled in the order built above, so the catalog checks run
                        // before any other table is written.
                        for (int loopNum = 0; loopNum < fileNameArrayListNew.Count; loopNum++)
                        {
                            string tablePath = fileNameArrayListNew[loopNum].ToString();
                            string[] paths = tablePath.Split(Path.DirectorySeparatorChar);
                            // tablename is the file name without .xml and selects the handling
                            // below. It also stays set for the catch, so the error names the file
                            // that failed.
                            tablename = paths[paths.Length - 1].Replace(".xml", "");

                            // The first file is taken to be stat_rptcatalog.xml, per the ordering
                            // above. Its rows create node periods here, and later in the loop the
                            // same file is imported as a table in the final else branch.
                            if (loopNum == 0)
                            {

                                DataSet dsCatalog = new DataSet();

                                // Reads the catalog file into a DataSet, using the inline schema
                                // of the file.
                                ReadXmlFile(dsCatalog, tablePath);//catalog
                                DataTable dt = dsCatalog.Tables[0];
                                // Only the first row's SystemID is checked; a mismatch throws, and
                                // the whole transaction rolls back.
                                int iSystemId = Convert.ToInt32(dt.Rows[0]["SystemID"]);//systemId

                                if (iSystemId != systemID)
                                {
                                    Exception err = new Exception();
                                    err.Data["errMessage"] = "接收下发盘的系统号和当前系统的系统号不匹配";
                                    throw err;
                                }
                                // Each catalog row produces node periods for every node of the
                                // system.
                                for (int tRow = 0; tRow < dt.Rows.Count; tRow++)
                                {
                                    string Cid = dt.Rows[tRow]["Cid"].ToString();
                                    string name = dt.Rows[tRow]["name"].ToString();
                                    int orderId = Convert.ToInt32(dt.Rows[tRow]["orderId"]);
                                    // Convert.ToDateTime parses with the current culture, so the
                                    // exported StartTime and EndTime text must be in a format that
                                    // culture accepts.
                                    DateTime StartTime = Convert.ToDateTime(dt.Rows[tRow]["StartTime"].ToString());
                                    DateTime EndTime = Convert.ToDateTime(dt.Rows[tRow]["EndTime"].ToString());
                                    string description = dt.Rows[tRow]["description"].ToString();

                                    DataTable dtCatalog = DataSource.ExecuteQuery("select * from Stat_RptCatalog where cid='" + SqlText(Cid) + "'");
                                    int rowCount = dtCatalog.Rows.Count;//数据库是否已存在该记录

                                    //*****************2015-6-12修，假定经济、党委这种配有专门查询基础表的系统的节点树存储在独立表中
                                    string strnodetreetbaname = "";
                                    // The system number picks the table that holds the node list:
                                    // a few specific numbers use their own tables, and every other
                                    // system uses Z_NODETREE.
                                    if (systemID.ToString() == "2015")
                                    {
                                        strnodetreetbaname = "Z_Node_PartyStat_R";
                                    }
                                    else if (systemID.ToString() == "5010")
                                    {
                                        strnodetreetbaname = "Z_Node_ZENVEREXStat_R";
                                    }
                                    else if ((systemID.ToString() == "3000") || (systemID.ToString() == "3001") || (systemID.ToString() == "3002") || (systemID.ToString() == "3003"))
                                    {
                                        strnodetreetbaname = "Z_Node_ZaldetorStat_R";
                                    }
                                    else
                                    {
                                        strnodetreetbaname = "Z_NODETREE";
                                    }
                                    // All node ids of the chosen table are read through
                                    // DataSource, and periods are created for each of them.
                                    string strSql1 = "select nodeid from " + strnodetreetbaname;
                                    DataTable nodeTable = DataSource.ExecuteQuery(strSql1);
                                    //删除之前跟该Cid的Catalog绑定过的统计期
                                    comm.CommandText = "delete from stat_rptNodePeriods where pid in (select pid from Stat_RptPeriodsCatalog_R   where cid='" + SqlText(Cid) + "') and systemId<>" + systemID;
                                    // Periods linked to this Cid under other system numbers are
                                    // removed; those of the current system are kept and are found
                                    // by the existence check below.
                                    comm.ExecuteNonQuery();
                                    //给Stat_RptNodePeriods增加记录，涉及每个节点
                                    foreach (DataRow dr in nodeTable.Rows)
                                    {

                                        // A new Pid for each node ties the period row and its
                                        // catalog link together.
                                        System.Guid newGuid = Guid.NewGuid();

                                        // Inserts a period only if the node has none for this Cid
                                        // and system, so running the import again leaves existing
                                        // periods untouched.
                                        comm.CommandText = "if not exists ( select * from Stat_RptNodePeriods where pid  in (select pid from Stat_RptPeriodsCatalog_R   where cid='" + SqlText(Cid) + "') and systemID = '" + systemID + "'and nodeid='" + dr["nodeid"] + "')  insert into Stat_RptNodePeriods values('" + newGuid + "','" + systemID + "','" + dr["nodeid"] + "','" + SqlText(name) + "','" + orderId + "')";
                                        comm.ExecuteNonQuery();

                                        //给Stat_RptPeriodsCatalog_R增加1条记录
                                        comm.CommandText = "if  exists (select * from Stat_RptNodePeriods where pid ='" + newGuid + "' ) insert into Stat_RptPeriodsCatalog_R values('" + newGuid + "','" + SqlText(Cid) + "','" + SqlText(name) + "','" + StartTime + "','" + EndTime + "')";
                                        // The link row is inserted only if the period with this
                                        // new Pid was actually created above. For example, a node
                                        // that already had a period skips both inserts, so no link
                                        // points at a missing period.
                                        comm.ExecuteNonQuery();
                                    }
                                    //*****************
                                }
                            }
                            // Constants for this catalog are replaced: the five keys suffixed with
                            // the cid are deleted, and then every row in the file is inserted.
                            if (tablename.ToLower() == "s_constant")
                            {

                                // For cid C1 this deletes collectUS_C1, collectUT_C1, SCCheck_C1,
                                // EditEnable_C1 and CheckPoint_C1.
                                string s_constantsql = "delete from s_constant where cname = 'collectUS_{0}' or cname = 'collectUT_{0}' or cname = 'SCCheck_{0}' or cname = 'EditEnable_{0}' or cname = 'CheckPoint_{0}'";
                                s_constantsql = string.Format(s_constantsql, SqlText(cid));
                                comm.CommandText = s_constantsql;
                                comm.ExecuteNonQuery();

                                string S_Constantpath = tablePath;
                                DataSet dsConstant = new DataSet();

                                ReadXmlFile(dsConstant, S_Constantpath);//constant
                                if (dsConstant.Tables.Count > 0)
                                {
                                    foreach (DataRow dr in dsConstant.Tables[0].Rows)
                                    {
                                        // Columns are taken by position: the first three columns
                                        // of the file go to cname, cvalue and cdscp.
                                        string constantinsertsql = "insert into s_constant (cname,cvalue,cdscp) values ('{0}','{1}','{2}')";
                                        constantinsertsql = string.Format(constantinsertsql, SqlText(dr[0]), SqlText(dr[1]), SqlText(dr[2]));
                                        comm.CommandText = constantinsertsql;
                                        comm.ExecuteNonQuery();
                                    }
                                }
                            }
                            else if (tablename.ToLower() == "stat_rptcellsql")
                            {
                                string S_Constantpath = tablePath;
                                DataSet dsConstant = new DataSet();

                                ReadXmlFile(dsConstant, S_Constantpath);//constant
                                if (dsConstant.Tables.Count > 0)
                                {
                                    foreach (DataRow dr in dsConstant.Tables[0].Rows)
                                    {
                                        // Plain inserts by position into eleven columns. They rely
                                        // on the delete before the transaction having removed the
                                        // catalog's earlier cell SQL rows.
                                        string constantinsertsql = "insert into stat_rptcellsql (ID,tid,relrid,rowid,colid,sql,sql1,sql2,sql3,sql4,sql5) values ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}')";
                                        // The five key columns go through SqlText, and the six sql
                                        // columns double their single quotes with Regex.Replace,
                                        // so quotes inside the stored SQL text survive within the
                                        // string literals.
                                        constantinsertsql = string.Format(constantinsertsql, SqlText(dr[0]), SqlText(dr[1]), SqlText(dr[2]), SqlText(dr[3]), SqlText(dr[4]), System.Text.RegularExpressions.Regex.Replace(dr[5].ToString(), "'", "''"), System.Text.RegularExpressions.Regex.Replace(dr[6].ToString(), "'", "''"), System.Text.RegularExpressions.Regex.Replace(dr[7].ToString(), "'", "''"), System.Text.RegularExpressions.Regex.Replace(dr[8].ToString(), "'", "''"), System.Text.RegularExpressions.Regex.Replace(dr[9].ToString(), "'", "''"), System.Text.RegularExpressions.Regex.Replace(dr[10].ToString(), "'", "''"));
                                        comm.CommandText = constantinsertsql;
                                        comm.ExecuteNonQuery();
                                    }
                                }
                            }
                            //系统范围>所属系统
                            else if (tablename.ToLower() == "stat_rptcatalogcfg")
                            {
                                // Optional tables are imported only when the target database has
                                // them; if the table is missing, the file is skipped without an
                                // error.
                                string psql = "SELECT name FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[Stat_RptCatalogCfg]') AND type in (N'U')";
                                DataTable checkTable = DataSource.ExecuteQuery(psql);
                                // UpdateDB runs only when the check above found the table.
                                if (checkTable.Rows.Count > 0)
                                {
                                    UpdateDB(conn, comm, tablename, tablePath);
                                }

                            }
                            else if (tablename.ToLower() == "stat_rptareadfnedit")
                            {

                                string sql = "Stat_RptAreaDfnEdit";
                                // sysobjects with IsUserTable checks that a user table of this
                                // name exists; the same check guards each of the following
                                // optional tables.
                                string psql = "select * from dbo.sysobjects where id = object_id(N'[dbo].[" + sql + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable checkAreaTable = DataSource.ExecuteQuery(psql);
                                if (checkAreaTable.Rows.Count > 0)
                                {
                                    UpdateDB(conn, comm, tablename, tablePath);
                                }
                            }
                            //系统范围/区域×栏目数
                            else if (tablename.ToLower() == "stat_rptcatalogtid")
                            {
                                string sql = "Stat_RptCatalogTid";
                                string psql = "select * from dbo.sysobjects where id = object_id(N'[dbo].[" + sql + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable checkAreaTable = DataSource.ExecuteQuery(psql);
                                if (checkAreaTable.Rows.Count > 0)
                                {
                                    UpdateDB(conn, comm, tablename, tablePath);
                                }
                            }
                            else if (tablename.ToLower() == "stat_rptcomputercdfn")
                            {

                                string sql = "Stat_RptComputeRCDfn";
                                string psql = "select * from dbo.sysobjects where id = object_id(N'[dbo].[" + sql + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable checkAreaTable = DataSource.ExecuteQuery(psql);
                                if (checkAreaTable.Rows.Count > 0)
                                {
                                    UpdateDB(conn, comm, tablename, tablePath);
                                }
                            }
                            else if (tablename.ToLower() == "stat_rpttemplatesexpdfn")
                            {

                                string sql = "Stat_RptTemplatesExpDfn";
                                string psql = "select * from dbo.sysobjects where id = object_id(N'[dbo].[" + sql + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable checkAreaTable = DataSource.ExecuteQuery(psql);
                                if (checkAreaTable.Rows.Count > 0)
                                {
                                    UpdateDB(conn, comm, tablename, tablePath);
                                }
                            }
                            else if (tablename.ToLower() == "stat_rpttemplatesexp_files")
                            {
                                string sql = "Stat_RptTemplatesExp_Files";
                                string psql = "select * from dbo.sysobjects where id = object_id(N'[dbo].[" + sql + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable checkAreaTable = DataSource.ExecuteQuery(psql);
                                if (checkAreaTable.Rows.Count > 0)
                                {
                                    UpdateDB(conn, comm, tablename, tablePath);
                                }
                            }

                            //增加对Stat_RptSQLview的处理
                            else if (tablename.ToLower() == "stat_rptsqlview")
                            {
                                string sql = "stat_rptSQLview";
                                string psql = "select * from dbo.sysobjects where id = object_id(N'[dbo].[" + sql + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable checkAreaTable = DataSource.ExecuteQuery(psql);
                                if (checkAreaTable.Rows.Count > 0)
                                {
                                    UpdateDB(conn, comm, tablename, tablePath);
                                }
                            }

                            //增加对Stat_RptCellCmpSQL的处理
                            else if (tablename.ToLower() == "stat_rptcellcmpsql")
                            {
                                string sql = "Stat_RptCellCmpSQL";
                                string psql = "select * from dbo.sysobjects where id = object_id(N'[dbo].[" + sql + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable checkAreaTable = DataSource.ExecuteQuery(psql);
                                if (checkAreaTable.Rows.Count > 0)
                                {
                                    UpdateDB(conn, comm, tablename, tablePath);
                                }
                            }

                            //增加对Stat_CellMerge的处理
                            else if (tablename.ToLower() == "stat_cellmerge")
                            {
                                string sql = "Stat_CellMerge";
                                string psql = "select * from dbo.sysobjects where id = object_id(N'[dbo].[" + sql + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable checkAreaTable = DataSource.ExecuteQuery(psql);
                                if (checkAreaTable.Rows.Count > 0)
                                {
                                    UpdateDB(conn, comm, tablename, tablePath);
                                }
                            }

                            //增加对Stat_RptAreaDfnDisplay的处理
                            else if (tablename.ToLower() == "stat_rptareadfndisplay")
                            {
                                string sql = "Stat_RptAreaDfnDisplay";
                                string psql = "select * from dbo.sysobjects where id = object_id(N'[dbo].[" + sql + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                                DataTable checkAreaTable = DataSource.ExecuteQuery(psql);
                                if (checkAreaTable.Rows.Count > 0)
                                {
                                    UpdateDB(conn, comm, tablename, tablePath);
                                }
                            }
                            else
                            {
                                //*******2015-4-22修 批注文件更新处理
                                //删除之前Templates中关于下发盘Cid的数据 add DSC
                                if (tablename.ToLower() == "stat_rpttemplates")
                                {
                                    // Template and group rows recorded in Stat_RptUnitRptRelate
                                    // for this cid are deleted first, and the upsert then adds
                                    // back what the upload contains.
                                    string selecttidsql = "select tid from Stat_RptUnitRptRelate where cid='" + SqlText(cid) + "'";
                                    DataTable delTidTable = DataSource.ExecuteQuery(selecttidsql);
                                    foreach (DataRow dr in delTidTable.Rows)
                                    {
                                        comm.CommandText = "delete from stat_rpttemplates where tid ='" + dr["tid"] + "'";
                                        comm.ExecuteNonQuery();
                                    }
                                }

                                //删除之前Groups中关于下发盘cid的数据 add dsc
                                if (tablename.ToLower() == "stat_rptgroups")
                                {
                                    string selectgidsql = " select gid from Stat_RptUnitRptRelate where cid = '" + SqlText(cid) + "'";
                                    DataTable delGidTable = DataSource.ExecuteQuery(selectgidsql);
                                    foreach (DataRow dr in delGidTable.Rows)
                                    {
                                        comm.CommandText = "delete from stat_rptgroups where gid='" + dr["gid"] + "'";
                                        comm.ExecuteNonQuery();
                                    }
                                }

                                //删除Catalog表中之前Cid数据 add dsc
                                if (tablename.ToLower() == "stat_rptcatalog")
                                {
                                    // Catalog rows for this cid are deleted before the upsert.
                                    comm.CommandText = "delete from stat_rptcatalog where cid = '" + SqlText(cid) + "'";
                                    comm.ExecuteNonQuery();
                                }

                                // Every file not handled by a branch above is upserted by primary
                                // key; this includes catalog, groups, templates, cell postil and
                                // postil files.
                                UpdateDB(conn, comm, tablename, tablePath);//转入数据
                            }
                        }
                        // Commits only after every file has been handled.
                        tran.Commit();
                        
                    }
                    catch (Exception e)
                    {
                        // The name of the failing file travels in Data so that Execute can show
                        // it; an exception before the first file leaves tablename empty.
                        if (tablename != "")
                        {
                            e.Data["tablename"] = tablename;
                        }
                        tran.Rollback();
                        throw e;
                    }
                    finally
                    {
                        // The connection is closed on both the commit path and the rollback path.
                        conn.Close();
                    }

                    // Reached only after a commit, because every failure above is rethrown.
                    result = "接收成功";
                }
            }
        }
        #endregion

        #region 更新数据库语句
        /// <summary>
        /// 更新表中的数据
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="tablePath">要导入的数据</param>
        public void UpdateDB(SqlConnection conn, SqlCommand comm, string tableName, string tablePath)
        {
            //数据表文件
            string dxapath = tablePath;
            // Upserts the rows of one XML file into the table of the same name. It loads the whole
            // table with its primary key through the transaction of comm, updates matching rows or
            // adds new ones, and saves them with a SqlCommandBuilder. Columns are copied by
            // position, so the XML columns must be in the same order as the table's columns. For
            // stat_rpttemplates it then runs the statements stored in each row's sqlView column.
            DataSet dsArea = new DataSet();

            ReadXmlFile(dsArea, dxapath);
            // The name goes inside brackets with ] doubled, so a name such as a]b is quoted as
            // [a]]b].
            SqlDataAdapter SD = new SqlDataAdapter("select * from [" + tableName.Replace("]", "]]") + "]", conn);
            // SqlClient requires a command on a connection with a pending local transaction to
            // carry that transaction, so the select enlists here.
            SD.SelectCommand.Transaction = comm.Transaction;
            // The builder derives insert, update and delete commands from the select; this needs
            // the primary key loaded below.
            SqlCommandBuilder scb = new SqlCommandBuilder(SD);
            // AddWithKey loads the primary key and column constraints such as MaxLength along with
            // the schema.
            SD.MissingSchemaAction = MissingSchemaAction.AddWithKey;

            //获取DataSet
            DataSet dataArea = new DataSet();
            // The entire existing table is loaded into memory so that matching rows can be found.
            SD.Fill(dataArea, tableName);
            DataTable dt = dataArea.Tables[tableName];
            // The primary key comes from the database schema loaded through AddWithKey.
            DataColumn[] arrArea = dt.PrimaryKey;
            // Without a primary key, rows can't be matched here or updated by the builder, so the
            // file is skipped without any message.
            if (arrArea.Length == 0)
            {
                return;
            }

            //读出XML文件中的数据
            if (dsArea.Tables.Count > 0)
            {
                // Cell postil rows go through GetStat_RptCellPostil, which copies only as many
                // columns as the XML table has.
                if (tableName.ToLower() == "stat_rptcellpostil")
                {
                    GetStat_RptCellPostil(comm, tableName, dsArea, SD, dataArea, dt, arrArea);
                }
                else
                {
                // Only the first table of the XML file is imported.
                DataTable dtXml = dsArea.Tables[0];
                //遍历读出的Table 每一行
                for (int i = 0; i < dtXml.Rows.Count; i++)
                {
                    //每一行
                    System.Data.DataRow af = dtXml.Rows[i];

                    //用主键来取出oldtable中的数据。
                    System.Data.DataRow drNew = dt.NewRow();
                    object[] newKey = new object[arrArea.Length];
                    for (int k = 0; k < arrArea.Length; k++)
                    {
                        newKey[k] = af[arrArea[k].ColumnName];
                    }

                    //组成 select  var 结构的删除语句
                    string strSelect = "";

                    // Builds a DataTable.Select filter from the key values; for example, keys Tid
                    // and RowId with values T1 and 3 give Tid='T1' and RowId='3'.
                    for (int k = 0; k < arrArea.Length; k++)
                    {
                        DataColumn dc = arrArea[k];
                        // Values are written into the filter as quoted text, which
                        // DataTable.Select compares against the column's type.
                        strSelect += dc.ColumnName + "='" + af[dc.ColumnName] + "'";
                        if (k < arrArea.Length - 1)
                        {
                            strSelect += " and ";
                        }
                    }

                    //表中存在，并且要转入的文件中也存在，则修改
                    DataRow[] arrayRows = dt.Select(strSelect);
                    // A match updates the first row found in place; otherwise a new row is added,
                    // which makes this an upsert by primary key.
                    if (arrayRows.Length != 0)
                    {
                        DataRow dr = arrayRows[0];
                        // Copies every table column by index from the XML row, so the XML row
                        // needs at least as many columns as the table. For string values, the
                        // final assignment strips any trailing run of \r\n, so "abc\r\n\r\n" is
                        // stored as "abc"; other values, DBNull included, are copied as they are.
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {

                            //如果存在换行的话，在AreaDfnEdit中可以存在，这个时候，我们要处理一下。

                            if (af[j].GetType().ToString() == "System.String")
                            {
                            //若本记录中的editstring存在连续两次及两次以上换行,则更新后只替换如果存在连续两次或者两次以上换行为一次换行（主要针对windows环境更新）
                            if (Regex.IsMatch(dr[j].ToString(), @"(\r\n){2,}"))
                            {
                                dr[j] = Regex.Replace(af[j].ToString(), @"(\r\n){2,}", "\r\n");

                            }
                            //删除表中的tableinfo最后的换行符
                            if (Regex.IsMatch(af[j].ToString(), @"(\r\n){1,}$"))
                            {
                                dr[j] = Regex.Replace(af[j].ToString(), @"(\r\n){1,}$", "");

                            }
                            else
                            {
                                dr[j] = af[j];
                            }

                        }
                        else
                        {
                            dr[j] = af[j];
                        }
                            // Clearing MaxLength removes the limit that AddWithKey loaded, so
                            // assigning a longer string doesn't throw in the DataTable; the
                            // database still enforces its own column sizes.
                            dt.Columns[j].MaxLength = -1;
                      }
                    }
                    else// 如果不存在 新增 一行
                    {
                        // New rows get the same column-by-column copy and the same stripping of
                        // trailing line breaks as updated rows.
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            //如果存在换行的话，在AreaDfnEdit中可以存在，这个时候，我们要处理一下。
                            if (af[j].GetType().ToString() == "System.String")
                            {
                                //若本记录中的editstring存在连续两次及两次以上换行,则更新后只替换如果存在连续两次或者两次以上换行为一次换行（主要针对windows环境更新）
                                if (Regex.IsMatch(drNew[j].ToString(), @"(\r\n){2,}"))
                                {
                                    drNew[j] = Regex.Replace(af[j].ToString(), @"(\r\n){2,},", "\r\n");

                                }
                                //删除表中的tableinfo最后的换行符
                                if (Regex.IsMatch(af[j].ToString(), @"(\r\n){1,}$"))
                                {
                                    drNew[j] = Regex.Replace(af[j].ToString(), @"(\r\n){1,}$", "");

                                }
                                else
                                {
                                    drNew[j] = af[j];
                                }

                            }
                            else
                            {
                                drNew[j] = af[j];
                            }

                        dt.Columns[j].MaxLength = -1;
                        }
                            // Added rows are inserted by Update, and rows changed in place are
                            // updated.
                            dt.Rows.Add(drNew);
                    }
                }
                //开始更新记录
                try
                {
                    // Update sends one command for each added or modified row; AcceptChanges then
                    // marks the in-memory rows as unchanged.
                    int c = SD.Update(dataArea, tableName);
                    dataArea.AcceptChanges();



                }
                catch (Exception error)
                {
                    throw error;
                }
                finally
                {
                }
                // Runs after the template rows are saved, executing the sqlView text of each
                // imported template row on comm inside the transaction.
                if (tableName.ToLower() == "stat_rpttemplates")//最终在要Stat_RptTemplates中新增完记录后，要执行更改Stat_RptCellSQL中Sqlview生成
                {
                    //要在Stat_RptTemplates中执行完更新后开始通过执行Sqlview字段语句来生成Stat_Template_Cate_y数组视图
                    foreach (DataRow dr in dsArea.Tables[0].Rows)
                    {

                        // Concatenating with "" turns a null or DBNull sqlView into an empty
                        // string, which yields no statements.
                        string sqlviewstr = dr["sqlView"] + "";

                        // The text is split on ';' and each piece runs as its own command; empty
                        // pieces, such as the one after a trailing ';', are skipped.
                        string[] arrayViewSql = sqlviewstr.Split(';');

                        for (int i = 0; i < arrayViewSql.Length; i++)
                        {

                            if (string.IsNullOrEmpty(arrayViewSql[i]))
                            {
                                continue;
                            }
                            // A failing statement is logged together with the full sqlView text,
                            // and the rest of that row's statements are skipped; the import itself
                            // continues.
                            try
                            {
                                comm.CommandText = arrayViewSql[i] + "";
                                comm.ExecuteNonQuery();
                            }
                            catch (Exception err)
                            {
                                ILog logger = LogManager.GetLogger("SolraDex.Stat.Web");
                                logger.Error(err.Message);
                                logger.Error(sqlviewstr);
                                // break leaves only the inner loop, so the statements of the next
                                // template row still run.
                                break;
                            }
                        }
                    }
                }
                }
            }
        }

        // 更新Stat_RptCellPostil表
        private static void GetStat_RptCellPostil(SqlCommand comm, string tableName, DataSet dsXml, SqlDataAdapter SDadpter, DataSet dsOld, DataTable dtOld, DataColumn[] arrDataColumn)
        {
            // Performs the same upsert as UpdateDB for cell postil rows. Here dr is the XML row
            // and af is the existing row, and the column loop runs over the XML table's columns. A
            // table with extra trailing columns therefore keeps them untouched on update and
            // leaves them at their DataTable defaults on insert.
            DataTable dtTable = dsXml.Tables[0];
            //遍历读出的Table 每一行
            for (int i = 0; i < dtTable.Rows.Count; i++)
            {
                //每一行
                System.Data.DataRow dr = dtTable.Rows[i];

                //用主键来取出oldtable中的数据。
                System.Data.DataRow drNew = dtOld.NewRow();
                object[] readValue = new object[arrDataColumn.Length];
                for (int k = 0; k < arrDataColumn.Length; k++)
                {
                    readValue[k] = dr[arrDataColumn[k].ColumnName];
                }

                //组成 select  var 结构的删除语句
                string strSelect = "";

                // The filter is built from the key values in the same way as in UpdateDB.
                for (int k = 0; k < arrDataColumn.Length; k++)
                {
                    DataColumn dc = arrDataColumn[k];
                    strSelect += dc.ColumnName + "='" + dr[dc.ColumnName] + "'";
                    if (k < arrDataColumn.Length - 1)
                    {
                        strSelect += " and ";
                    }
                }

                //表中存在，并且要转入的文件中也存在，则修改
                DataRow[] arrayRows = dtOld.Select(strSelect);
                if (arrayRows.Length != 0)
                {
                    DataRow af = arrayRows[0];
                    for (int j = 0; j < dtTable.Columns.Count; j++)
                    {

                        //如果存在换行的话，在AreaDfnEdit中可以存在，这个时候，我们要处理一下。

                        //2015-2-3  add
                        if (dr[j].GetType().ToString() == "System.String")
                        {
                            //若本记录中的editstring存在连续两次及两次以上换行,则更新后只替换如果存在连续两次或者两次以上换行为一次换行（主要针对windows环境更新）
                            if (Regex.IsMatch(af[j].ToString(), @"(\r\n){2,}"))
                            {
                                af[j] = Regex.Replace(dr[j].ToString(), @"(\r\n){2,}", "\r\n");

                            }
                            //删除表中的tableinfo最后的换行符
                            if (Regex.IsMatch(dr[j].ToString(), @"(\r\n){1,}$"))
                            {
                                af[j] = Regex.Replace(dr[j].ToString(), @"(\r\n){1,}$", "");

                            }
                            else
                            {
                                af[j] = dr[j];
                            }

                        }
                        else
                        {
                            af[j] = dr[j];
                        }

                        // Lifts the column length limit loaded by AddWithKey, as in UpdateDB.
                        dtOld.Columns[j].MaxLength = -1;
                    }
                }
                else// 如果不存在 新增 一行
                {
                    for (int j = 0; j < dtTable.Columns.Count; j++)
                    {

                        //如果存在换行的话，在AreaDfnEdit中可以存在，这个时候，我们要处理一下。

                        //2015-2-3  add
                        if (dr[j].GetType().ToString() == "System.String")
                        {
                            //若本记录中的editstring存在连续两次及两次以上换行,则更新后只替换如果存在连续两次或者两次以上换行为一次换行（主要针对windows环境更新）
                            if (Regex.IsMatch(drNew[j].ToString(), @"(\r\n){2,}"))
                            {
                                drNew[j] = Regex.Replace(dr[j].ToString(), @"(\r\n){2,},", "\r\n");

                            }
                            //删除表中的tableinfo最后的换行符
                            if (Regex.IsMatch(dr[j].ToString(), @"(\r\n){1,}$"))
                            {
                                drNew[j] = Regex.Replace(dr[j].ToString(), @"(\r\n){1,}$", "");

                            }
                            else
                            {
                                drNew[j] = dr[j];
                            }

                        }
                        else
                        {
                            drNew[j] = dr[j];
                        }

                        dtOld.Columns[j].MaxLength = -1;
                    }
                    dtOld.Rows.Add(drNew);
                }
            }
            //开始更新记录
            try
            {
                // Saves through the adapter and the transaction that UpdateDB set up.
                int c = SDadpter.Update(dsOld, tableName);
                dsOld.AcceptChanges();
            }
            catch (Exception error)
            {
                throw error;
            }
        }
        #endregion

        #region 解压方法
        /// <summary>
        /// 解压zip文件
        /// </summary>
        /// <param name="ZipFile">.ZIP后缀的文件名全称，含完整路径</param>
        /// <param name="UnZipFilePath">要解压存放文件的路径</param>
        public void UnZipFile(string ZipFile, string UnZipFilePath)
        {
            // Unpacks only when the zip exists; otherwise it returns without creating anything.
            if (File.Exists(ZipFile))
            {
                if (!Directory.Exists(UnZipFilePath))
                {
                    FileUtil.CreateDirectory(UnZipFilePath);
                }

                // Entries are read one after another from the stream, and GetNextEntry returns
                // null after the last one.
                ZipInputStream s = new ZipInputStream(File.OpenRead(ZipFile));
                ZipEntry theEntry;

                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Path.GetFileName drops the folders inside the archive, so every file lands
                    // directly in UnZipFilePath, and of two entries with the same name the later
                    // one remains. Directory entries have an empty file name and are skipped.
                    string fileName = Path.GetFileName(theEntry.Name);
                    
                    //解压文件到指定的目录
                    if (fileName != String.Empty)
                    {
                        //解压后文件存放路径
                        string fileNamepath = UnZipFilePath + "\\" + fileName;
                        // File.Create truncates an existing file of the same name.
                        FileStream streamWriter = File.Create(fileNamepath);
                        int size = 2048;
                        byte[] data = new byte[2048];

                        while (true)
                        {
                            // Copies the current entry in 2048-byte chunks until Read returns 0 at
                            // the end of the entry.
                            size = s.Read(data, 0, data.Length);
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
                s.Close();
            }
        }

        /// <summary>
        /// Writes the stored binary documents of catalog cCid to disk under modules\Stat\doc in the
        /// application folder, so they exist as files after an import. Each query selects an id and
        /// a binary column, and sqlBinaToFile names each file after its id.
        /// </summary>
        public void binaryToFiles(string cCid)
        {
            // Selects the template ids of the catalog through its groups; the other queries reuse
            // this text as a subquery.
            string Tidssql = "select [Tid] from [Stat_RptTemplates] where [Gid] in (select [Gid] from [Stat_RptGroupsCatalog_R] where [Cid]='" + SqlText(cCid) + "')";
            // Postil file ids come from the StyleFile columns of the templates in this catalog.
            string fileStyleIdTypeSql = "select [StyleFile] from [Stat_RptCellPostil] where [Tid] in (" + Tidssql + ")";
            string fileStyleIdKindSql = "select [StyleFile] from [Stat_Rpttemplatesexpdfn] where [Tid] in (" + Tidssql + ")";

            // The id of the cover file is the catalog id itself.
            string cllSql = "select [fileId],[fileCellData] from [Stat_RptCatalog_Files] where [fileId] in ('" + SqlText(cCid) + "')";
            string tplTypeSql = "select [fileId],[fileCellData] from [Stat_RptTemplate_Files] where [fileId] in (" + Tidssql + ")";
            string dscSql = "select [fileId],[fileDocData] from [Stat_RptTemplateDsc_Files] where [fileId] in (" + Tidssql + ")";
            string tatTypeSql = "select [fileId],[fileCellData] from [Stat_RptPostil_Files] where [fileId] in (" + fileStyleIdTypeSql + ")";
            string tatKindSql = "select [fileId],[fileCellData] from [Stat_RptTemplatesExp_Files] where [fileId] in (" + fileStyleIdKindSql + ")";

            // All folders sit under AppPath, and CreateDirectory is called for each of them before
            // any file is written.
            string strAppPath = SolraDex.ezWeb.Constant.AppPath + "modules\\Stat\\doc";
            
            string strCoverDoc = strAppPath + "\\CoverTemp";		//模板	
            string strPostilDoc = strAppPath + "\\PostilTemp";			//批文		
            string strTplDoc = strAppPath + "\\temp";			//模板
            string strDscDoc = strAppPath + "\\tempDsc";			//描述		

            // 取得存储文件的路径（和ezWeb_DocSave表中的路径相对应）
            FileUtil.CreateDirectory(strAppPath);
            FileUtil.CreateDirectory(strCoverDoc);
            FileUtil.CreateDirectory(strPostilDoc);
            FileUtil.CreateDirectory(strTplDoc);
            FileUtil.CreateDirectory(strDscDoc);

            // Cover and template files get .cll, descriptions get .rtf, and postil files from both
            // sources go to PostilTemp as .cll.
            sqlBinaToFile(cllSql, "fileId", "fileCellData", strCoverDoc, "cll");
            sqlBinaToFile(tplTypeSql, "fileId", "fileCellData", strTplDoc, "cll");
            sqlBinaToFile(dscSql, "fileId", "fileDocData", strDscDoc, "rtf");
            sqlBinaToFile(tatTypeSql, "fileId", "fileCellData", strPostilDoc, "cll");
            sqlBinaToFile(tatKindSql, "fileId", "fileCellData", strPostilDoc, "cll");
        }

        //将二进制转成文件
        private void sqlBinaToFile(string cSql, string cIdFieldName, string cBinaFieldName, string cDirPath, string fileKind)
        {
            // Runs cSql and writes one file per row, named from cIdFieldName with the extension
            // fileKind; for example, fileId T1 with kind cll in ...\temp gives ...\temp\T1.cll.
            DataTable dt = DataSource.ExecuteQuery(cSql);

            string strFullPath = "";

            foreach (System.Data.DataRow dr in dt.Rows)
            {
                strFullPath = cDirPath + "\\" + dr[cIdFieldName].ToString() + "." + fileKind;
                
                //二进制数据：
                if (dr[cBinaFieldName] + string.Empty == string.Empty)
                {
                    // DBNull or null concatenated with an empty string gives an empty string, so
                    // rows without data are skipped.
                    continue;
                }
                //cll,rtf文件
                byte[] sb = (byte[])dr[cBinaFieldName];

                FileUtil.WriteFile(strFullPath, sb, true);
            }
        }
        #endregion

        #region 获取Cid
        //把Cid取出来
        private string getCid(string path)
        {
            // Returns the Cid of the first row of the first table in the file; a file without rows
            // throws.
            string cid = "";
            DataSet dsCid = new DataSet();
            ReadXmlFile(dsCid, path);//catalog
            DataTable dt = dsCid.Tables[0];
            cid = dt.Rows[0]["Cid"].ToString();
            return cid;
        }

        //判断是否建立该指表体系
        private bool IsCatalogExist(string Cid)
        {
            // True when at least one Stat_RptCatalog row has this Cid.
            bool flag = false;

            string sql = "Select * from Stat_RptCatalog where Cid = '{0}'";
            sql = string.Format(sql, SqlText(Cid));
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                flag = true;
            }
            return flag;
        }

        #endregion

        #region 辅助方法
        //转义SQL字符串中的单引号
        private static string SqlText(object value)
        {
            // Null becomes an empty string and each single quote is doubled, so it's becomes it''s
            // and the value stays inside a quoted SQL literal.
            return (value + "").Replace("'", "''");
        }

        //读取XML文件到DataSet，不解析外部实体
        private static void ReadXmlFile(DataSet ds, string path)
        {
            using (XmlTextReader reader = new XmlTextReader(path))
            {
                // With no resolver, external resources referenced in the file are not fetched.
                reader.XmlResolver = null;
                // DTDs are skipped instead of being processed.
                reader.DtdProcessing = DtdProcessing.Ignore;
                // ReadSchema applies the inline schema in the file, which sets the column types
                // that the string checks in UpdateDB test.
                ds.ReadXml(reader, XmlReadMode.ReadSchema);
            }
        }
        #endregion

        #region 调整统计期函数

        /// <summary>
        /// For every node in nodeDt, adds a Stat_RptNodePeriods row and a Stat_RptPeriodsCatalog_R
        /// row that share a new Pid, through adapters enlisted in the transaction of myCommand.
        /// Both tables are loaded whole before the rows are added.
        /// </summary>
        private void changeNodePeriods(string Cid, DataTable nodeDt, string name, DateTime StartTime, DateTime EndTime, int orderId, SqlConnection conn, SqlCommand myCommand)
        {
            SqlDataAdapter SD = new SqlDataAdapter("select * from stat_rptNodePeriods", conn);
            SqlDataAdapter SD2 = new SqlDataAdapter("select * from Stat_RptPeriodsCatalog_R", conn);
            // Both selects must carry the pending transaction of the connection in order to run.
            SD.SelectCommand.Transaction = myCommand.Transaction;
            SD2.SelectCommand.Transaction = myCommand.Transaction;

            // Each builder generates the insert command for its own adapter.
            SqlCommandBuilder scb = new SqlCommandBuilder(SD);
            SqlCommandBuilder scb2 = new SqlCommandBuilder(SD2);
            SD.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            SD2.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            DataSet dataArea = new DataSet();
            SD.Fill(dataArea, "stat_rptNodePeriods");
            DataTable dt = dataArea.Tables["stat_rptNodePeriods"];

            DataSet dsArea2 = new DataSet();
            SD2.Fill(dsArea2, "Stat_RptPeriodsCatalog_R");
            DataTable dt2 = dsArea2.Tables["Stat_RptPeriodsCatalog_R"];

            // One pair of rows is added for each node.
            foreach (System.Data.DataRow dr in nodeDt.Rows)
            {
                DataRow insertRow = dt.NewRow();
                DataRow CatalogRow = dt2.NewRow();

                // The shared Pid links each period to its catalog entry.
                System.Guid newGuid = Guid.NewGuid();
                insertRow["Pid"] = newGuid;
                insertRow["SystemID"] = systemID;
                insertRow["NodeId"] = dr["nodeid"];
                insertRow["Description"] = name;
                insertRow["orderID"] = orderId;

                CatalogRow["Pid"] = newGuid;
                CatalogRow["Cid"] = Cid;
                CatalogRow["CidDesc"] = name;
                CatalogRow["StartTime"] = StartTime;
                CatalogRow["EndTime"] = EndTime;

                dt.Rows.Add(insertRow);
                dt2.Rows.Add(CatalogRow);
            }
            try
            {
                // Node periods are saved before the catalog links that carry their Pid.
                int cc = SD.Update(dataArea, "stat_rptNodePeriods");
                dataArea.AcceptChanges();
                cc = SD2.Update(dsArea2, "Stat_RptPeriodsCatalog_R");
                dsArea2.AcceptChanges();
            }
            catch (Exception error)
            {
                throw error;
            }
            finally
            {
            }
        }
        #endregion

    }
}
