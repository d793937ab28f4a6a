/*
 * Exports the reporting data of one node and period as per-table XML files and packs them into a
 * zip under the configured file server path. MakeZipFile first runs ChangeStatYearly, which may
 * create a unit for the period. It then collects the unit ids tied to the node and period, builds
 * one SELECT per table limited to those ids, and hands the name-to-query map to BakDB. BakDB
 * creates a folder, writes each query result through DB2XML as <key>.xml with schema, and zips the
 * folder through ZipUtil. The MyDataSource overloads run the same flow through a caller-supplied
 * data source instead of the shared DataSource.
 */
using System;
using System.Collections;
using System.Web;
using System.Data;
using System.IO;
using SolraDex.BAP.Util;
using System.Text;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Util;
using ICSharpCode.SharpZipLib.Zip;

namespace SolraDex.Stat.Web.DingZhi
{
    // 数据备份和恢复
    public class DBTable
    {
        /// <summary>
        /// Table name paired with the rows held in dt.
        /// </summary>
        public string tablename;
        public DataTable dt;
    }
    /// <summary>
    /// DataBak 的摘要说明。
    /// </summary>
    public class DataBak
    {
        // 创建数据备份的Zip文件
        public static string MakeZipFile(string NodeID, string SystemID, string Pid, string zipName)
        {
            string destFileName = "";

            // Any failure here is rethrown after its message is copied to Data["MyErr"];
            // DataBakByYearAction shows that text to the user.
            try
            {
                //数据库备份
                string nodeTable = SysUtil.GetNodeTableName(SystemID);

                //修改分年度方法
                ChangeStatYearly(SystemID, NodeID, Pid);
                // TOP 1 picks a single catalog id for the period. Every per-catalog table name and
                // Cid filter below is built from it.
                string cidSQl = "SELECT TOP 1 Cid FROM [Stat_RptPeriodsCatalog_R] WHERE [Pid]='" + Pid + "'";
                string Cid = DataSource.ExecuteScalar(cidSQl).ToString();

                // Selects the backup's units: those bound to this node and period, plus any unit
                // in Stat_RptUnitSubmit whose submitUid is one of them. {0} is NodeID and {1} is
                // Pid.
                string uidSQl = @"
                SELECT  Uid
                FROM    Stat_RptUnits
                WHERE   Uid IN ( SELECT Uid
                                 FROM   Stat_RptUnits_Periods_R
                                 WHERE  NodeId = '{0}'
                                        AND Pid = '{1}' )
                        OR Uid IN ( SELECT DISTINCT
                                            Uid
                                    FROM    [Stat_RptUnitSubmit]
                                    WHERE   submitUid IN ( SELECT   Uid
                                                           FROM     Stat_RptUnits_Periods_R
                                                           WHERE    NodeId = '{0}'
                                                                    AND Pid = '{1}' ) )";

                DataTable UnitDt = DataSource.ExecuteQuery(string.Format(uidSQl,NodeID,Pid));

                string uidIn = "";

                ArrayList uidList = new ArrayList();
                for (int tempj = 0; tempj < UnitDt.Rows.Count; tempj++)
                {
                    uidList.Add(UnitDt.Rows[tempj][0].ToString());
                }
                // An empty unit set ends the backup with an exception before any file or folder is
                // created.
                if (uidList.Count == 0)
                {
                    throw new Exception("暂无当前年度统计！");
                }
                // Builds the quoted list used in every IN clause below; for ids u1 and u2 the
                // result is 'u1','u2'.
                uidIn = "'" + string.Join("','", (string[])uidList.ToArray(typeof(string))) + "'";

                // Each query below selects every column of one table, limited to the collected
                // units. Cid further narrows the catalog-linked tables.
                string Stat_RptNodePeriods = string.Format(@"SELECT A.* FROM Stat_RptNodePeriods AS A, Stat_RptUnits_Periods_R AS B WHERE A.Pid = B.Pid AND A.NodeId = B.NodeId AND B.Uid IN({0})",uidIn);
                
                string Stat_RptPeriodsCatalog_R = string.Format(@"SELECT A.* FROM Stat_RptPeriodsCatalog_R AS A, Stat_RptUnits_Periods_R AS B WHERE A.Pid = B.Pid AND B.Uid IN({0}) AND Cid='{1}'",uidIn,Cid);
                string Stat_Node = string.Format(@"SELECT * FROM {0} WHERE NodeID = '{1}'", nodeTable, NodeID);
                string Stat_RptUnits = string.Format(@"SELECT  * FROM Stat_RptUnits WHERE Uid IN ({0})",uidIn);
                string Stat_TopUnit = string.Format(@"SELECT * FROM Stat_RptUnits_Periods_R WHERE NodeId='{0}' AND Pid='{1}' AND Uid IN ( SELECT DmCod FROM Stat_RptUnits_Hiber WHERE DmParentCod='00000000-0000-0000-0000-000000000000')", NodeID, Pid);
                string Stat_RptUnits_Periods_R = string.Format(@"SELECT * FROM [Stat_RptUnits_Periods_R] WHERE  Uid IN({0})",uidIn);
                string Stat_RptUnitSubmit = string.Format(@"SELECT * FROM [Stat_RptUnitSubmit]  WHERE Uid IN({0}) AND Uid IN (SELECT Uid FROM Stat_RptUnits) AND Cid='{1}'",uidIn,Cid);
                string Stat_RptUnitRptRelate = string.Format(@"SELECT * FROM [Stat_RptUnitRptRelate] WHERE Uid IN ({0}) AND Cid='{1}'",uidIn,Cid);
                string Stat_RptUnits_Hiber = string.Format(@"SELECT * FROM Stat_RptUnits_Hiber WHERE DmCod IN ({0}) AND (DmParentCod IN ({0}) OR DmParentCod = '00000000-0000-0000-0000-000000000000')",uidIn);
                string Stat_RptGrpUnits_Hiber = string.Format(@"SELECT * FROM [Stat_RptGrpUnits_Hiber] WHERE DmCod IN ({0}) AND (DmParentCod IN ({0}) OR DmParentCod = '00000000-0000-0000-0000-000000000000')",uidIn);
                // Per-catalog tables carry Cid in their name; for example, a Cid of 7 reads
                // [Stat_RptData7].
                string Stat_RptData = string.Format(@"select * from [Stat_RptData{0}] where uid in({1})",Cid,uidIn);
                string Stat_RptPostil = string.Format(@"select * from [Stat_RptPostil{0}] where uid in({1})",Cid,uidIn);
                string Stat_RptComment  = string.Format(@"select * from [Stat_RptComment{0}]   where uid in({1})",Cid,uidIn);
                string Stat_RptCheckState = string.Format(@"select * from [Stat_RptCheckState{0}] where uid in({1})",Cid,uidIn);
                string Stat_RptCheckInfo  = string.Format(@"select * from [Stat_RptCheckInfo{0}]  where uid in({1})",Cid,uidIn);
                string Stat_RptFeedbackInfo  = string.Format(@"select * from [Stat_RptFeedbackInfo{0}] where uid in({1})",Cid,uidIn);
                string Stat_RptTemplatesExpData;

                // Looks in sysobjects for a user table named Stat_RptTemplatesExpData plus Cid.
                // That table is exported only when it exists, because a SELECT from a missing
                // table would raise an error and stop the whole export.
                int Exist = (int)DataSource.ExecuteScalar(string.Format(@"SELECT COUNT(1) FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[Stat_RptTemplatesExpData{0}]') AND type = 'U'",Cid));
                
                Stat_RptTemplatesExpData = "";
                if (Exist > 0)
                {
                    Stat_RptTemplatesExpData = string.Format(@"SELECT * FROM [Stat_RptTemplatesExpData{0}]  WHERE uid IN({1})",Cid,uidIn);
                }

                string Stat_RptCompareUnit = string.Format(@"SELECT * FROM dbo.Stat_RptCompareUnit WHERE Pid = '{0}' AND Uid IN ({1})",Pid,uidIn);

                
                // Each key becomes an XML file name inside the backup folder, so keys must be
                // unique and valid as file names. The per-catalog keys append Cid so the file
                // names match the table names.
                Hashtable sqlHash = new Hashtable();
                sqlHash["Stat_RptNodePeriods"] = Stat_RptNodePeriods;
                sqlHash["Stat_RptPeriodsCatalog_R"] = Stat_RptPeriodsCatalog_R;
                sqlHash["Stat_RptUnits"] = Stat_RptUnits;
                sqlHash["Stat_RptUnits_Periods_R"] = Stat_RptUnits_Periods_R;
                sqlHash["Stat_RptUnitSubmit"] = Stat_RptUnitSubmit;
                sqlHash["Stat_RptUnitRptRelate"] = Stat_RptUnitRptRelate;
                sqlHash["Stat_RptUnits_Hiber"] = Stat_RptUnits_Hiber;
                sqlHash["Stat_RptData" + Cid] = Stat_RptData;
                sqlHash["Stat_RptPostil" + Cid] = Stat_RptPostil;
                sqlHash["Stat_RptComment" + Cid] = Stat_RptComment;
                sqlHash["Stat_RptCheckState" + Cid] = Stat_RptCheckState;
                sqlHash["Stat_RptCheckInfo" + Cid] = Stat_RptCheckInfo;
                sqlHash["Stat_RptFeedbackInfo" + Cid] = Stat_RptFeedbackInfo;
                sqlHash["Stat_Node"] = Stat_Node;
                sqlHash["Stat_TopUnit"] = Stat_TopUnit;
                sqlHash["Stat_RptGrpUnits_Hiber"] = Stat_RptGrpUnits_Hiber;

                if (Exist > 0)
                {
                    sqlHash["Stat_RptTemplatesExpData" + Cid] = Stat_RptTemplatesExpData;
                }

                sqlHash["Stat_RptCompareUnit"] = Stat_RptCompareUnit;

                // Replacing * with uid turns the Stat_TopUnit query into a subquery that returns
                // only uid values. BakDB uses it to look up the unit name that prefixes the folder
                // name.
                destFileName = BakDB(sqlHash, zipName,Stat_TopUnit.Replace("*","uid"));
            }
            catch (Exception ex)
            {
                ex.Data["MyErr"] = ex.Message;
                throw ex;
            }
            return destFileName;
        }


        //// 创建数据备份的Zip文件 重载，使用MyDataSource
        public static string MakeZipFile(string NodeID, string SystemID, string Pid,string zipName, MyDataSource ds)
        {
            //取出当前节点的Pid
            string curPid = SysUtil.GetCurPid(NodeID, SystemID);
            // The queries below use curPid, the node's current period from SysUtil.GetCurPid, and
            // run through ds. ChangeStatYearly is not called on this path.
            string nodeTable = SysUtil.GetNodeTableName(SystemID);
            string csql = "select cid from [Stat_RptPeriodsCatalog_R] where [Pid]='" + curPid + "'";
            string Cid = ds.ExecuteScalar(csql).ToString();

            // Selects the same set of units as the first overload. The loop below takes column 0
            // of each row as the unit id.
            string usql = "Select  * from stat_rptUnits where uid in (select uid from stat_rptunits_periods_r where nodeid='" + NodeID + "'and pid='" + curPid + "')" + "or uid in (select distinct uid from [Stat_RptUnitSubmit] where submituid in (select uid from stat_rptunits_periods_r  where nodeid='" + NodeID + "'and pid='" + curPid + "'))";
            string uid_in = "";
            DataTable udt = ds.ExecuteQuery(usql);
            for (int tempj = 0; tempj < udt.Rows.Count; tempj++)
            {
                uid_in = uid_in + "'" + udt.Rows[tempj][0].ToString() + "',";
            }
            // Removes the trailing comma the loop leaves, so 'a','b', becomes 'a','b'. With no
            // rows, Substring receives a length of -1 and throws ArgumentOutOfRangeException.
            uid_in = uid_in.Substring(0, uid_in.Length - 1);

            string Stat_RptNodePeriods = "select A.* from Stat_RptNodePeriods as A, Stat_RptUnits_Periods_R as B where A.Pid = B.Pid and A.NodeId = B.nodeid and B.uid in(" + uid_in + ")";
            string Stat_RptPeriodsCatalog_R = "select A.* from Stat_RptPeriodsCatalog_R as A, Stat_RptUnits_Periods_R as B where A.Pid = B.Pid and B.uid in(" + uid_in + ") and cid='" + Cid + "'";
            string Stat_Node = "select * from " + nodeTable + " where NodeID = '" + NodeID + "'";
            string Stat_RptUnits = "select  * from stat_rptUnits where uid in (" + uid_in + ")";
            string Stat_TopUnit = "select * from stat_RptUnits_Periods_R where nodeid='" + NodeID + "' and pid='" + curPid + "' and uid in ( select dmcod from stat_RptUnits_Hiber where dmparentcod='00000000-0000-0000-0000-000000000000')";
            string Stat_RptUnits_Periods_R = "select * from [Stat_RptUnits_Periods_R] where  uid in(" + uid_in + ")";
            string Stat_RptUnitSubmit = "select * from [Stat_RptUnitSubmit]  where uid in(" + uid_in + ") and cid='" + Cid + "'";
            string Stat_RptUnitRptRelate = "select * from [Stat_RptUnitRptRelate] where uid in (" + uid_in + ") and cid='" + Cid + "'";
            string Stat_RptUnits_Hiber = "select * from stat_RptUnits_Hiber where dmcod in (" + uid_in + ") and (dmparentcod in (" + uid_in + ") or dmparentcod = '00000000-0000-0000-0000-000000000000')";
            // string.Format fills both {0} placeholders from the same uid_in list.
            string Stat_RptGrpUnits_Hiber = "Select * From [Stat_RptGrpUnits_Hiber] Where DmCod in ({0}) and (DmParentCod in ({0}) or DmParentCod = '00000000-0000-0000-0000-000000000000')";
            Stat_RptGrpUnits_Hiber = string.Format(Stat_RptGrpUnits_Hiber, uid_in);
            string Stat_RptData = "select * from [Stat_RptData" + Cid + "]       where uid in(" + uid_in + ")";
            string Stat_RptPostil = "select * from [Stat_RptPostil" + Cid + "]     where uid in(" + uid_in + ")";
            string Stat_RptComment = "select * from [Stat_RptComment" + Cid + "]   where uid in(" + uid_in + ")";
            string Stat_RptCheckState = "select * from [Stat_RptCheckState" + Cid + "] where uid in(" + uid_in + ")";
            string Stat_RptCheckInfo = "select * from [Stat_RptCheckInfo" + Cid + "]  where uid in(" + uid_in + ")";
            string Stat_RptFeedbackInfo = "select * from [Stat_RptFeedbackInfo" + Cid + "] where uid in(" + uid_in + ")";
            string Stat_RptTemplatesExpData = "select * from [Stat_RptTemplatesExpData" + Cid + "]  where uid in(" + uid_in + ")";
            // Convert.ToInt32 unboxes the COUNT result; the Stat_RptTemplatesExpData query is
            // added to the map only when this is positive.
            int Exist = Convert.ToInt32(ds.ExecuteScalar("SELECT COUNT(1) FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[Stat_RptTemplatesExpData" + Cid + "]') AND type = 'U'"));

            Hashtable sqlHash = new Hashtable();
            sqlHash["Stat_RptNodePeriods"] = Stat_RptNodePeriods;
            sqlHash["Stat_RptPeriodsCatalog_R"] = Stat_RptPeriodsCatalog_R;
            sqlHash["Stat_RptUnits"] = Stat_RptUnits;
            sqlHash["Stat_RptUnits_Periods_R"] = Stat_RptUnits_Periods_R;
            sqlHash["Stat_RptUnitSubmit"] = Stat_RptUnitSubmit;
            sqlHash["Stat_RptUnitRptRelate"] = Stat_RptUnitRptRelate;
            sqlHash["Stat_RptUnits_Hiber"] = Stat_RptUnits_Hiber;
            sqlHash["Stat_RptData" + Cid] = Stat_RptData;
            sqlHash["Stat_RptPostil" + Cid] = Stat_RptPostil;
            sqlHash["Stat_RptComment" + Cid] = Stat_RptComment;
            sqlHash["Stat_RptCheckState" + Cid] = Stat_RptCheckState;
            sqlHash["Stat_RptCheckInfo" + Cid] = Stat_RptCheckInfo;
            sqlHash["Stat_RptFeedbackInfo" + Cid] = Stat_RptFeedbackInfo;
            sqlHash["Stat_Node"] = Stat_Node;
            sqlHash["Stat_TopUnit"] = Stat_TopUnit;
            sqlHash["Stat_RptGrpUnits_Hiber"] = Stat_RptGrpUnits_Hiber;

            if (Exist > 0)
            {
                sqlHash["Stat_RptTemplatesExpData" + Cid] = Stat_RptTemplatesExpData;
            }

            string destFileName = "";
            // Only the BakDB call is inside this try, so only BakDB failures get MyErr; errors
            // while building the queries above propagate without it.
            try
            {

                destFileName = BakDB(sqlHash, zipName, ds);
            }
            catch (Exception ex)
            {
                ex.Data["MyErr"] = ex.Message;
                throw ex;
            }
            return destFileName;
        }
        /// <summary>
        /// 数据库备份
        /// </summary>
        /// <param name="sqlHash">备份所用sql语句的集合</param>
        /// <param name="zipName">备份的文件名</param>
        /// <returns>备份后的文件名</returns>
        public static string BakDB(Hashtable sqlHash, string zipName, string topUnit)
        {
            // topUnit is a subquery returning uid values, and the name of the first matching unit
            // prefixes the folder name. Rows[0] throws IndexOutOfRangeException when no unit
            // matches.
            string sql = "Select Name from stat_RptUnits where Uid in (" + topUnit + ")";
            string name = DataSource.ExecuteQuery(sql).Rows[0][0].ToString();
            string destFileName = "";
            String ten_filepath = StatWebConstant.Instance.TemplateZIPPath; //文件服务器地址
            string templateZIPIISPath = StatWebConstant.Instance.TemplateZIPIISPath;//IIS服务器地址
            
            // Example: unit name U1 and zipName _b give the folder <TemplateZIPPath>\U1_b数据备份\ and
            // the zip <TemplateZIPPath>\U1_b数据备份.zip.
            string XMLName = name + zipName;

            string destPath =
            ten_filepath.TrimEnd('\\', ' ') + "\\"
            + XMLName + "数据备份\\";   
            // Runs before the directory is created, so a name whose segments would resolve outside
            // TemplateZIPPath stops with an exception and nothing is written.
            EnsureUnderBase(ten_filepath, destPath);
            FileUtil.CreateDirectory(destPath);
            
            // A Hashtable that is not modified lists Keys and Values in the same order, which
            // keeps these two enumerators paired. The order itself is unspecified, so the files
            // are written in no fixed order.
            IEnumerator keyEnumerator = sqlHash.Keys.GetEnumerator();
            IEnumerator valueEnumerator = sqlHash.Values.GetEnumerator();
            //执行数据库备份  
            while (keyEnumerator.MoveNext())
            {
                valueEnumerator.MoveNext();
                try
                {
                    // Each query result becomes <key>.xml in the folder. The first failure stops
                    // the loop, leaving the files already written in place and creating no zip.
                    DB2XML(valueEnumerator.Current.ToString(), destPath + keyEnumerator.Current.ToString() + ".xml");
                }
                catch (Exception exp)
                {
                    throw exp;
                }
            }
            try
            {
                //修改编码
                Encoding encoding = Encoding.GetEncoding("gbk");
                // ZipStrings.CodePage is a static setting in SharpZipLib. Setting it to the GBK
                // code page makes zip entry names that contain Chinese characters encoded in GBK
                // for every later zip in the process.
                ZipStrings.CodePage = encoding.CodePage;
                // The zip sits beside the folder: the trailing backslash is dropped and .zip is
                // appended.
                destFileName = destPath.TrimEnd('\\', ' ') + ".zip";   
                // 变为服务器地址  
                ZipUtil.ServerDir= ten_filepath;
                ZipUtil.ZipFolder(destPath.Trim('\\', '/', ' '), destFileName.Trim('\\', '/', ' '));
                templateZIPIISPath = "\\" + (templateZIPIISPath.Trim('\\', ' ')) + "\\" + XMLName + ".zip";

            }
            catch (Exception exp)
            {
                throw exp;
            }
            // Returns the file-server zip path; DataBakByYearAction keeps only the text after the
            // last backslash.
            return destFileName;
        }
        /// <summary>
        /// Performs the same export as the first BakDB, but through ds, without the unit-name
        /// prefix and without setting the GBK code page. It returns the IIS-side path instead of
        /// the file-server path.
        /// </summary>
        public static string BakDB(Hashtable sqlHash, string zipName, MyDataSource ds)
        {
            string ten_filepath = StatWebConstant.Instance.TemplateZIPPath; //文件服务器地址
            string templateZIPIISPath = StatWebConstant.Instance.TemplateZIPIISPath;//IIS服务器地址
            string XMLName = zipName;
            // The folder name is zipName plus the fixed year-backup suffix; the zip file takes the
            // same name.
            string destPath =
                        ten_filepath.TrimEnd('\\', ' ') + "\\"
                        + XMLName + "年数据备份\\";          
            EnsureUnderBase(ten_filepath, destPath);
            FileUtil.CreateDirectory(destPath);
            IEnumerator keyEnumerator = sqlHash.Keys.GetEnumerator();
            IEnumerator valueEnumerator = sqlHash.Values.GetEnumerator();

            //执行数据库备份  
            while (keyEnumerator.MoveNext())
            {
                valueEnumerator.MoveNext();
                try
                {
                    DB2XML(valueEnumerator.Current.ToString(), destPath + keyEnumerator.Current.ToString() + ".xml", ds);
                }
                catch (Exception exp)
                {
                    throw exp;
                }
            }
            try
            {
                string destFileName = destPath.TrimEnd('\\', ' ') + ".zip";

                // 变为服务器地址         
                ZipUtil.ServerDir = ten_filepath;
                ZipUtil.ZipFolder(destPath.Trim('\\', '/', ' '), destFileName.Trim('\\', '/', ' '));
                // Example: a TemplateZIPIISPath of \zip\ trims to zip, and zipName X gives
                // \zip\X年数据备份.zip, matching the zip file's name.
                templateZIPIISPath = "\\" + (templateZIPIISPath.Trim('\\', ' ')) + "\\" + XMLName + "年数据备份.zip";

            }
            catch (Exception exp)
            {
                throw exp;
            }
            return templateZIPIISPath;
        }
        // 备份目录必须位于文件服务器地址之下
        private static void EnsureUnderBase(string baseDir, string path)
        {
            // GetFullPath normalizes both paths and resolves any .. segments. root gets exactly
            // one trailing separator, so a sibling folder such as base2 cannot pass the prefix
            // test for base.
            string root = Path.GetFullPath((baseDir.TrimEnd('\\', ' ') + "\\").Replace('\\', Path.DirectorySeparatorChar));
            string full = Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar));
            // The comparison ignores case. A path equal in length to root is the base folder
            // itself and is refused as well.
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase) || full.Length <= root.Length)
            {
                throw new ArgumentException("备份文件名无效！");
            }
        }
        // 数据库到XML 
        // cSql sql语句
        // cPath XML文件的路径（包括文件）
        public static void DB2XML(string cSql, string cPath)
        {
            try
            {
                // The returned table must belong to a DataSet, because WriteXml is called on
                // dt.DataSet. WriteSchema embeds the schema so column types survive when the file
                // is read back.
                DataTable dt = DataSource.ExecuteQuery(cSql);
                dt.DataSet.WriteXml(cPath, XmlWriteMode.WriteSchema);
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }
        /// <summary>
        /// Same as the overload above, except the query runs through ds.
        /// </summary>
        public static void DB2XML(string cSql, string cPath, MyDataSource ds)
        {
            try
            {
                DataTable dt = ds.ExecuteQuery(cSql);
                dt.DataSet.WriteXml(cPath, XmlWriteMode.WriteSchema);
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }
        //分年度备份方法，在新的一年自动创建新的数据库表和相应数据
        public static void ChangeStatYearly(string SystemID, string NodeID, string Pid)
        {
            // Runs only when no unit bound to this node and period has DmParentLev 0. In that case
            // it copies the first level-0 unit found for this SystemID and NodeID in any period
            // under a new NEWID uid, and binds that uid to Pid. It also adds the new uid's
            // hierarchy row and links it to every template in groups of GrpType 2 or 3 whose
            // catalog belongs to Pid. {0} is SystemID, {1} is NodeID and {2} is Pid.
            string sql_newdb = @"
                IF NOT EXISTS(SELECT DmCod FROM Stat_RptUnits_Hiber h WHERE h.DmCod IN (SELECT Uid FROM Stat_RptUnits_Periods_R WHERE NodeId='{1}' AND Pid = '{2}') AND h.DmParentLev=0)
                BEGIN
	                DECLARE @newUID UNIQUEIDENTIFIER
	                SET @newUID = NEWID()
	                INSERT INTO Stat_RptUnits(Uid,name,RptName,Tel,USpell,UnitCode,Address,RelMan,RegionCode,PostCode,Dept,Subject,IsCenter,UnitLevel,PrepareLevel,GKDmcod,UnitType,MobileTel,Email,Uorder,RelLeader) 
                    SELECT TOP 1 @newUID,name,RptName,Tel,USpell,UnitCode,Address,RelMan,RegionCode,PostCode,Dept,Subject,IsCenter,UnitLevel,PrepareLevel,GKDmcod,UnitType,MobileTel,Email,Uorder,RelLeader FROM Stat_RptNodePeriods a INNER JOIN Stat_RptUnits_Periods_R b ON a.Pid=b.Pid 
                    INNER JOIN Stat_RptUnits_Hiber c ON b.Uid=c.DmCod INNER JOIN Stat_RptUnits d ON b.Uid=d.Uid WHERE a.SystemID='{0}' AND a.NodeId='{1}' AND DmParentLev=0

	                INSERT  INTO Stat_RptUnits_Periods_R ( Pid, Uid, NodeId )VALUES  ('{2}',@newUID, '{1}')

	                INSERT INTO Stat_RptUnits_Hiber(DmCod, DmParentCod, DmParentLev) VALUES(@newUID,'00000000-0000-0000-0000-000000000000','0')

	                INSERT  INTO Stat_RptUnitRptRelate ( Uid, Cid, Gid, Tid )
                    SELECT  @newUID,CG.Cid,t.Gid,t.Tid 
	                FROM    Stat_RptTemplates t 
	                INNER JOIN ( SELECT g.Gid,CR.Cid FROM   dbo.Stat_RptGroups g 
	                INNER JOIN ( SELECT Gid,Cid FROM   dbo.Stat_RptGroupsCatalog_R WHERE  Cid IN ( SELECT  Cid FROM    dbo.Stat_RptPeriodsCatalog_R WHERE   Pid = '{2}' )) CR ON g.Gid = CR.Gid
                    WHERE  ( GrpType = '2' OR GrpType = '3')) CG ON CG.Gid = t.Gid
                END";
            // MakeZipFile calls this before collecting units, so a unit created here is part of
            // the same backup.
            DataSource.ExecuteNonQuery(string.Format(sql_newdb, SystemID, NodeID, Pid));

            // If the node has no state row for Pid, its rows for other periods are deleted and one
            // row for Pid is inserted. This leaves one row for the SystemID and NodeID, pointing
            // at Pid.
            string sqlStr_NodeState = @"
                IF NOT EXISTS(SELECT * FROM dbo.Stat_RptNodeState WHERE SystemId = '{0}' AND NodeId = '{1}' AND Pid = '{2}')
                BEGIN
	                DELETE FROM dbo.Stat_RptNodeState WHERE SystemID='{0}' and NodeID='{1}'
	                INSERT INTO dbo.Stat_RptNodeState (SystemID,NodeID,Pid) VALUES('{0}', '{1}', '{2}')
                END";
            DataSource.ExecuteNonQuery(string.Format(sqlStr_NodeState, SystemID, NodeID, Pid));
        }
    }
}
