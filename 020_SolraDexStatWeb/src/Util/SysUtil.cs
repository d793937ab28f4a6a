/*
 * Looks up statistics nodes, periods (pid), yearly catalogs (cid) and units by building SQL text
 * and running it through either the shared DataSource or a caller-supplied MyDataSource, and
 * repairs missing node periods. Most lookups read the first column of the first row and, when
 * nothing matches, throw a plain Exception whose Data holds "MyErr" (a readable reason) and
 * "MyErrSql" (the statement that came back empty). Many lookups come as twin overloads that differ
 * only in the data source. Instance members take SystemID and the other IDs from the ASP.NET
 * session, and the period check runs HasPeriodsErr or CheckPeriods, then CheckPeriod, then
 * AddPeriod.
 */
using SolraDex.Stat.Data;
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Data;

using System.Data.SqlClient;

namespace SolraDex.Stat.Web.Util
{
    /// <summary>
    /// 系统功能类
    /// </summary>
    public class SysUtil
    {
        /// <summary>
        /// These instance fields are filled from the session when a SysUtil is constructed, so
        /// constructing one needs a live HttpContext with session state. Appending "" turns a
        /// missing key (null) into an empty string, so an absent "NODE_ID" entry gives NodeID == ""
        /// rather than null. The values are copied once, so later session changes do not reach an
        /// existing instance.
        /// </summary>
        public string NodeID = System.Web.HttpContext.Current.Session["NODE_ID"] + ""; //统计节点值
        public string SystemID = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";//系统编号
        public string SysName = System.Web.HttpContext.Current.Session["sysName"] + "";//系统名称

        public string UserID = System.Web.HttpContext.Current.Session["User_ID"] + "";//用户名
        public string CurrentPid = System.Web.HttpContext.Current.Session["CurrentPid"] + ""; //批次编号

        /// <summary>
        /// 根据系统ID获取节点信息
        /// </summary>
        /// <param name="systemid"></param>
        /// <returns></returns>
        public static string GetNodeTableName(string systemid)
        {
            // Maps a system ID to the node table that the other methods query. Callers
            // (GetParentNodeID, IsTopNode, IsParentNodeLocal, IsCurNodeLocal, GetNodes)
            // concatenate the result into SQL unquoted, so it must stay a bare table name.
            // ToString() on a string returns the same string, and a null systemid throws
            // NullReferenceException at the first comparison.
            string nodetablename = "";
            //此处强烈抨击基础平台将地方组织机构化这种非人性化的设计，导致我不得不单独给纪检系统的节点创建一个表
            if (systemid.ToString() == "2015")
            {
                nodetablename = "Z_Node_PartyStat_R";
            }
            else if (systemid.ToString() == "5010")
            {
                nodetablename = "Z_Node_ZENVEREXStat_R";
            }
            //此处的地方组织机构化同样导致我单独的给监督系统创建一个表
            else if (systemid.ToString() == "3000" || systemid.ToString() == "3001" || systemid.ToString() == "3002" || systemid.ToString() == "3003")
            {
                // The four IDs share one table. For example, "3002" gives Z_Node_ZaldetorStat_R,
                // while "3004" falls through to the Z_NodeTree branch below.
                nodetablename = "Z_Node_ZaldetorStat_R";
            }
            else
            {
                //其他系统的统计单位表,这样应该是符合基础平台的设计的，因为有统一的单位表
                nodetablename = "Z_NodeTree";
            }
            return nodetablename;

        }

        /// <summary>
        /// Returns the label text for units: "党组织" for system "2015" and "单位" for any other value.
        /// A null systemid also gives "单位", because == between strings does not throw on null.
        /// </summary>
        public static string GetUName(string systemid)
        {
            string uName = "单位"; 
            
            if (systemid == "2015")
            {
                uName = "党组织";
            }
            return uName;

        }
        /// <summary>
        /// 根据系统节点和年度序列编码获取期次编号
        /// </summary>
        /// <param name="NodeID"></param>
        /// <param name="cid"></param>
        /// <returns></returns>
        public static string GetPidByCid(string NodeID,string SystemID, string cid,MyDataSource ds)
        {
            // The subquery collects every pid linked to cid in the catalog mapping, and the outer
            // query keeps only the ones registered for this node and system in
            // stat_RptNodePeriods. If more than one survives, the first row returned wins, and
            // there is no ORDER BY, so that row depends on the database. Runs against the caller's
            // ds.
            string pid = "";
            //在期次目录对照表中找到pid,目录中一个cid对应一组pid，组内有一个是系统的有一个是本单位的，需要筛选
            string sql = "Select Pid from stat_RptNodePeriods where nodeid='" + EscapeSql(NodeID) + "' and Systemid='" + EscapeSql(SystemID) + "' and pid in " 
                + "( select pid                       from stat_rptperiodscatalog_R where cid='" + EscapeSql(cid) + "')";
            DataTable dt = ds.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                pid = dt.Rows[0][0].ToString();
            }
            else
            {
                // Errors are reported through Exception.Data rather than the message, so callers
                // read "MyErr" and "MyErrSql" from ex.Data to report what was missing and which
                // statement found it.
                Exception ex = new Exception();
                ex.Data["MyErr"] = "没有找到当前批次";
                ex.Data["MyErrSql"] = sql;
                throw ex;
            }
            return pid;
        }

        /// <summary>
        /// 返回当前节点当前期次编号，即stat_RptNodeState中返回的期次编号
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public static string GetCurPid(string NodeID,string SystemID)
        {
            // Reads the node's current pid from Stat_RptNodeState for the given system through the
            // shared DataSource. The first row wins, and an empty result throws with the same
            // MyErr text as GetPidByCid.
            string pid = "";
            string sql = "Select Pid from Stat_RptNodeState where NodeID='" + EscapeSql(NodeID) + "' and Systemid='" + EscapeSql(SystemID) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                pid = dt.Rows[0][0].ToString();
            }
            else
            {
                Exception ex = new Exception();
                ex.Data["MyErr"] = "没有找到当前批次";
                ex.Data["MyErrSql"] = sql;
                throw ex;    
            }
            return pid;
        }

        /// <summary>
        /// 返回当前批次对应的上级节点的批次
        /// </summary>
        /// <param name="parentNodeID"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static string GetParentPid(string parentNodeID, string pid,string SystemID)
        {
            // Three queries run in order, and each later one runs only if the earlier one found
            // rows. First, the parent must have some period row (this check is not filtered by
            // system). Second, pid must have a catalog entry. Third, the parent's pid in the same
            // cid is found. Example: child pid P1 belongs to cid C, and the parent has Q1 in C and
            // Q2 in D, so the result is Q1. Each stage throws its own MyErr with that stage's SQL.
            string parentPid = "";
            string sql = "select pid from stat_RptNodePeriods where nodeid='" + EscapeSql(parentNodeID) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)//如果最近的上级节点,是处于节点上报状态的情况
            {
                //通过批次找到对应的年度编号
                sql = "select cid from stat_RptPeriodsCatalog_R where pid='" + EscapeSql(pid) + "'";
                dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    //通过父节点id和年度查找上级节点对应的批次Id parentPid
                    sql = "select pid from stat_RptPeriodsCatalog_R where pid in ( select pid from stat_RptNodePeriods where nodeid='" + EscapeSql(parentNodeID) + " ' and Systemid='" + EscapeSql(SystemID) + "')"
                        +" and cid = (select cid from stat_RptPeriodsCatalog_R where pid='" + EscapeSql(pid) + "' )";
                    dt = DataSource.ExecuteQuery(sql);
                    if (dt.Rows.Count > 0)
                    {
                        parentPid = dt.Rows[0][0].ToString();
                    }
                    else
                    {
                        Exception ex = new Exception();
                        ex.Data["MyErr"] = "在stat_RptPeriodsCatalog_R表中没有找到上级节点对应的批次信息";
                        ex.Data["MyErrSql"] = sql;
                        throw ex;    
                    }
                }
                else
                {
                    Exception ex = new Exception();
                    ex.Data["MyErr"] = "在stat_RptPeriodsCatalog_R表中没有找到该批次对应的年度信息";
                    ex.Data["MyErrSql"] = sql;
                    throw ex;    
                }
            }
            else
            {
                Exception ex = new Exception();
                ex.Data["MyErr"] = "在stat_RptNodePeriods表中没有找到关于该节点的上级节点的记录";
                ex.Data["MyErrSql"] = sql;
                throw ex;    
            }
            return parentPid;
        }
        /// <summary>
        /// 返回当前批次对应的上级节点的批次
        /// </summary>
        /// <param name="parentNodeID"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static string GetParentPid(string parentNodeID, string pid,string SystemID,MyDataSource ds)
        {
            // Same three-stage lookup as the other overload, but every query goes through the
            // supplied ds instead of the shared DataSource.
            string parentPid = "";
            string sql = "select pid from stat_RptNodePeriods where nodeid='" + EscapeSql(parentNodeID) + "'";
            DataTable dt = ds.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)//如果最近的上级节点,是处于节点上报状态的情况
            {
                //通过批次找到对应的年度编号
                sql = "select cid from stat_RptPeriodsCatalog_R where pid='" + EscapeSql(pid) + "'";
                dt = ds.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    //通过父节点id和年度查找上级节点对应的批次Id parentPid
                    sql = "select pid from stat_RptPeriodsCatalog_R where pid in ( select pid from stat_RptNodePeriods where nodeid='" + EscapeSql(parentNodeID) + " ' and Systemid='" + EscapeSql(SystemID) + "')"
                        +" and cid = (select cid from stat_RptPeriodsCatalog_R where pid='" + EscapeSql(pid) + "' )";
                    dt = ds.ExecuteQuery(sql);
                    if (dt.Rows.Count > 0)
                    {
                        parentPid = dt.Rows[0][0].ToString();
                    }
                    else
                    {
                        Exception ex = new Exception();
                        ex.Data["MyErr"] = "在stat_RptPeriodsCatalog_R表中没有找到上级节点对应的批次信息";
                        ex.Data["MyErrSql"] = sql;
                        throw ex;    
                    }
                }
                else
                {
                    Exception ex = new Exception();
                    ex.Data["MyErr"] = "在stat_RptPeriodsCatalog_R表中没有找到该批次对应的年度信息";
                    ex.Data["MyErrSql"] = sql;
                    throw ex;    
                }
            }
            else
            {
                Exception ex = new Exception();
                ex.Data["MyErr"] = "在stat_RptNodePeriods表中没有找到关于该节点的上级节点的记录";
                ex.Data["MyErrSql"] = sql;
                throw ex;    
            }
            return parentPid;
        }
        /// <summary>
        /// 获取登录用户的单位编码
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="NodeID"></param>
        /// <returns></returns>
        /// 
        public static string GetLogonUid(string pid, string NodeID)
        {
            // First confirms that the node has any unit linked to pid in Stat_RptUnits_Periods_R.
            // Then, among those linked units, it picks one whose stat_RptUnits_Hiber row has
            // dmparentlev = 0. If several qualify, the first row returned is used. The two
            // failures differ: no units at all for the period, versus units but none at the top
            // level.
            string uid = "";
            string sql = "Select Uid from Stat_RptUnits_Periods_R where nodeid='" + EscapeSql(NodeID) + "' and Pid='" + EscapeSql(pid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                sql = "select dmcod from stat_RptUnits_Hiber h where h.dmcod in (select uid from stat_RptUnits_Periods_R where nodeid='" + EscapeSql(NodeID) + "' and Pid = '" + EscapeSql(pid) + "') "
                      + " and h.dmparentlev=0 "; //代码父级次0级，为最高级单位
                dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    uid = dt.Rows[0][0].ToString();
                }
                else
                {
                    Exception ex = new Exception();
                    ex.Data["MyErr"] = "在单位的hiber表中没有找到任何一个最上级单位";
                    ex.Data["MyErrSql"] = sql;
                    throw ex;   
                }
            }
            else
            {
                Exception ex = new Exception();
                ex.Data["MyErr"] = "在节点与单位关联表中没有找到任何当前批次对应的单位";
                ex.Data["MyErrSql"] = sql;
                throw ex;   
            }
            return uid;
        }
        /// <summary>
        /// 获取登录用户的单位编码
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="NodeID"></param>
        /// <returns></returns>
        /// 
        public static string GetLogonUid(string pid, string NodeID,MyDataSource ds)
        {
            // Same two-step selection as the DataSource overload, run against the supplied ds.
            string uid = "";
            string sql = "Select Uid from Stat_RptUnits_Periods_R where nodeid='" + EscapeSql(NodeID) + "' and Pid='" + EscapeSql(pid) + "'";
            DataTable dt = ds.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                sql = "select dmcod from stat_RptUnits_Hiber h where h.dmcod in (select uid from stat_RptUnits_Periods_R where nodeid='" + EscapeSql(NodeID) + "' and Pid = '" + EscapeSql(pid) + "') "
                      + " and h.dmparentlev=0 "; //代码父级次0级，为最高级单位
                dt = ds.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    uid = dt.Rows[0][0].ToString();
                }
                else
                {
                    Exception ex = new Exception();
                    ex.Data["MyErr"] = "在单位的hiber表中没有找到任何一个最上级单位";
                    ex.Data["MyErrSql"] = sql;
                    throw ex;   
                }
            }
            else
            {
                Exception ex = new Exception();
                ex.Data["MyErr"] = "在节点与单位关联表中没有找到任何当前批次对应的单位";
                ex.Data["MyErrSql"] = sql;
                throw ex;   
            }
            return uid;
        }
        /// <summary>
        /// 获取登录用户的单位
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="NodeID"></param>
        /// <returns></returns>
        /// 
        public static DataRow GetLogonUnit(string pid, string NodeID)
        {
            // Chooses the top-level uid exactly as GetLogonUid does, then returns the whole
            // Stat_RptUnits row for it. The third query indexes Rows[0] directly, so a uid present
            // in the hierarchy but missing from Stat_RptUnits throws IndexOutOfRangeException with
            // no MyErr data.
            DataRow row = null;
            string sql = "Select Uid from Stat_RptUnits_Periods_R where nodeid='" + EscapeSql(NodeID) + "' and Pid='" + EscapeSql(pid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                sql = "select dmcod from stat_RptUnits_Hiber h where h.dmcod in (select uid from stat_RptUnits_Periods_R where nodeid='" + EscapeSql(NodeID) + "' and Pid = '" + EscapeSql(pid) + "') "
                      + " and h.dmparentlev=0 "; //代码父级次0级，为最高级单位
                dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    string uid = dt.Rows[0][0].ToString();
                    sql = "Select * from Stat_RptUnits where Uid = '" + EscapeSql(uid) + "'";
                    row = DataSource.ExecuteQuery(sql).Rows[0];
                }
                else
                {
                    Exception ex = new Exception();
                    ex.Data["MyErr"] = "在单位的hiber表中没有找到任何一个最上级单位";
                    ex.Data["MyErrSql"] = sql;
                    throw ex;
                }
            }
            else
            {
                Exception ex = new Exception();
                ex.Data["MyErr"] = "在节点与单位关联表中没有找到任何当前批次对应的单位";
                ex.Data["MyErrSql"] = sql;
                throw ex;
            }
            return row;
        }
        /// <summary>
        /// 获取登录用户的单位
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="NodeID"></param>
        /// <returns></returns>
        /// 
        public static DataRow GetLogonUnit(string pid, string NodeID,MyDataSource ds)
        {
            // The first query selects * where the other overload selects Uid. Only its row count
            // is checked, so the outcome is the same.
            DataRow row = null;
            string sql = "Select * from Stat_RptUnits_Periods_R where nodeid='" + EscapeSql(NodeID) + "' and Pid='" + EscapeSql(pid) + "'";
            DataTable dt = ds.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                sql = "select dmcod from stat_RptUnits_Hiber h where h.dmcod in (select uid from stat_RptUnits_Periods_R where nodeid='" + EscapeSql(NodeID) + "' and Pid = '" + EscapeSql(pid) + "') "
                      + " and h.dmparentlev=0 "; //代码父级次0级，为最高级单位
                dt = ds.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    string uid = dt.Rows[0][0].ToString();
                    sql = "Select * from Stat_RptUnits where Uid = '" + EscapeSql(uid) + "'";
                    row = ds.ExecuteQuery(sql).Rows[0];
                }
                else
                {
                    Exception ex = new Exception();
                    ex.Data["MyErr"] = "在单位的hiber表中没有找到任何一个最上级单位";
                    ex.Data["MyErrSql"] = sql;
                    throw ex;
                }
            }
            else
            {
                Exception ex = new Exception();
                ex.Data["MyErr"] = "在节点与单位关联表中没有找到任何当前批次对应的单位";
                ex.Data["MyErrSql"] = sql;
                throw ex;
            }
            return row;
        }

        /// <summary>
        /// 获取当前批次对应的年度编号
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static string GetCidByPid(string pid,MyDataSource ds)
        {
            // Reverse of GetPidByCid: returns the first cid mapped to pid in
            // stat_RptPeriodsCatalog_R. The error text includes pid itself, so the message shows
            // which period had no catalog.
            string cid = "";
            string sql = "";
            sql = "Select Cid from stat_RptPeriodsCatalog_R where pid = '" + EscapeSql(pid) + "'";
            DataTable dt = ds.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                cid = dt.Rows[0][0].ToString();
            }
            else
            {
                Exception ex = new Exception();
                ex.Data["MyErr"] = "在stat_RptPeriodsCatalog_R没有找到当前批次" + pid + "对应的年度";
                ex.Data["MyErrSql"] = sql;
                throw ex;
            }
            return cid;
        }

        /// <summary>
        /// 获取当前批次对应的年度编号
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static string GetCidByPid(string pid)
        {
            // Same lookup as the ds overload, run on the shared DataSource.
            string cid = "";
            string sql = "";
            sql = "Select Cid from stat_RptPeriodsCatalog_R where pid = '" + EscapeSql(pid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                cid = dt.Rows[0][0].ToString();
            }
            else
            {
                Exception ex = new Exception();
                ex.Data["MyErr"] = "在stat_RptPeriodsCatalog_R没有找到当前批次" + pid + "对应的年度";
                ex.Data["MyErrSql"] = sql;
                throw ex;
            }
            return cid;
        }

        /// <summary>
        /// 返回单位表中节点对应的Uid
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static string GetUidByNodeIDandPid(string nodeid, string pid)
        {
            // Same logic as GetLogonUid, so both names return the same top-level uid for a node
            // and pid. A change to the selection rule has to be repeated in GetLogonUid,
            // GetLogonUnit and both overloads of each to keep them agreeing.
            string uid = "";
            string sql = "select uid from stat_RptUnits_Periods_R where nodeid='" + EscapeSql(nodeid) + "' and Pid='" + EscapeSql(pid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                sql= "select dmcod from stat_RptUnits_Hiber h where h.dmcod in (select uid from stat_RptUnits_Periods_R where nodeid='" + EscapeSql(nodeid) + "' and Pid = '" + EscapeSql(pid) + "') "
                      + " and h.dmparentlev=0 "; //代码父级次0级，为最高级单位
                dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    uid = dt.Rows[0][0].ToString();
                }
                else
                {
                    Exception ex = new Exception();
                    ex.Data["MyErr"] = "在单位的hiber表中没有找到任何一个最上级单位";
                    ex.Data["MyErrSql"] = sql;
                    throw ex;
                }
            }
            else
            {
                Exception ex = new Exception();
                ex.Data["MyErr"] = "在节点与单位关联表中没有找到任何当前批次对应的单位";
                ex.Data["MyErrSql"] = sql;
                throw ex;
            }
            return uid;
        }

        /// <summary>
        /// 返回单位表中节点对应的Uid
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static string GetUidByNodeIDandPid(string nodeid, string pid,MyDataSource ds)
        {
            // Identical to the DataSource overload apart from using ds for both queries.
            string uid = "";
            string sql = "select uid from stat_RptUnits_Periods_R where nodeid='" + EscapeSql(nodeid) + "' and Pid='" + EscapeSql(pid) + "'";
            DataTable dt = ds.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                 sql = "select dmcod from stat_RptUnits_Hiber h where h.dmcod in (select uid from stat_RptUnits_Periods_R where nodeid='" + EscapeSql(nodeid) + "' and Pid = '" + EscapeSql(pid) + "') "
                      + " and h.dmparentlev=0 "; //代码父级次0级，为最高级单位
                dt = ds.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    uid = dt.Rows[0][0].ToString();
                }
                else
                {
                    Exception ex = new Exception();
                    ex.Data["MyErr"] = "在单位的hiber表中没有找到任何一个最上级单位";
                    ex.Data["MyErrSql"] = sql;
                    throw ex;
                }
            }
            else
            {
                Exception ex = new Exception();
                ex.Data["MyErr"] = "在节点与单位关联表中没有找到任何当前批次对应的单位";
                ex.Data["MyErrSql"] = sql;
                throw ex;
            }
            return uid;
        }

        /// <summary>
        /// 获取父节点ID
        /// </summary>
        /// <param name="nodetreename"></param>
        /// <param name="NodeID"></param>
        /// <returns></returns>
        public static string GetParentNodeID(string nodetreename, string NodeID)
        {
            // nodetreename is placed unquoted as the table name, so it should come from
            // GetNodeTableName. The parentID is returned as text, so a NULL parentID comes back as
            // "" because DBNull.ToString() is empty. A node with no row throws.
            string parentnodeID = "";
            string sql = "select parentID from " + nodetreename + " where nodeid = '" + EscapeSql(NodeID) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                parentnodeID = dt.Rows[0][0].ToString();
            }
            else
            {
                Exception ex = new Exception();
                ex.Data["MyErr"] = "在节点表中没有找到当前节点的父节点";
                ex.Data["MyErrSql"] = sql;
                throw ex;
            }
            return parentnodeID;
        }

        /// <summary>
        /// 获取父节点ID
        /// </summary>
        /// <param name="nodetreename"></param>
        /// <param name="NodeID"></param>
        /// <returns></returns>
        public static string GetParentNodeID(string nodetreename, string NodeID,MyDataSource ds)
        {
            // Same parent lookup through ds; the same rule applies to nodetreename.
            string parentnodeID = "";
            string sql = "select parentID from " + nodetreename + " where nodeid = '" + EscapeSql(NodeID) + "'";
            DataTable dt = ds.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                parentnodeID = dt.Rows[0][0].ToString();
            }
            else
            {
                Exception ex = new Exception();
                ex.Data["MyErr"] = "在节点表中没有找到当前节点的父节点";
                ex.Data["MyErrSql"] = sql;
                throw ex;
            }
            return parentnodeID;
        }

        /// <summary>
        /// 判断当前节点是不是对应数据库所在单位对应的节点
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="nodetreename"></param>
        /// <returns></returns>
        public static bool IsTopNode(string nodeid,string nodetablename)
        {
            // The left join keeps the node even when its parent is absent from Z_NodeTree. In that
            // case R.isLocal is NULL, isnull turns it into 0, and the node passes the test. A node
            // whose parent is in Z_NodeTree with isLocal = 1 passes only through the ParentID
            // alternative, and otherwise gives zero rows and false. An unknown nodeid also returns
            // false rather than throwing.
            string sql = "";
            bool state = false;
            try
            {
                sql = "Select * from "+nodetablename+" as T left join Z_NodeTree as R on T.ParentID = r.NodeID where (isnull(R.isLocal,0) <> 1 or T.ParentID ='00000000-0000-0000-0000-000000000000') and T.NodeID = '" + EscapeSql(nodeid) + "'";
                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    state = true;
                }
                else
                {
                    state = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or running the query is tagged with a generic MyErr
                // and the SQL, then rethrown. The original exception object and type reach the
                // caller.
                ex.Data["MyErr"] = "判断当前节点是不是数据库中的顶级节点出现错误";
                ex.Data["MyErrSql"] = sql;
                throw ex;
            }
            return state;
        }

        /// <summary>
        /// 判断当前节点是不是对应数据库所在单位对应的节点
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="nodetreename"></param>
        /// <returns></returns>
        public static bool IsTopNode(string nodeid, string nodetablename,MyDataSource ds)
        {
            // Same top-node test as the overload above, run through ds.
            string sql = "";
            bool state = false;
            try
            {
                // A node counts as top when its parent is not a local node in Z_NodeTree, or when
                // it has the empty Guid as parent; the node id filter applies to both branches.
                sql = "Select * from " + nodetablename + " as T left join Z_NodeTree as R on T.ParentID = r.NodeID where (isnull(R.isLocal,0) <> 1 or T.ParentID ='00000000-0000-0000-0000-000000000000') and T.NodeID = '" + EscapeSql(nodeid) + "'";
                DataTable dt = ds.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    state = true;
                }
                else
                {
                    state = false;
                }
            }
            catch (Exception ex)
            {
                ex.Data["MyErr"] = "判断当前节点是不是数据库中的顶级节点出现错误";
                ex.Data["MyErrSql"] = sql;
                throw ex;
            }
            return state;
        }
        /// <summary>
        /// 获取单位提交状态
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public static string GetSubmitState(string uid,string submituid)
        {
            // Only the first row's state is read. If the uid and submituid pair has several submit
            // rows, which state comes back depends on the order the database returns them.
            string state = "";//初始化为空，没有填报
            string sql = "Select state from stat_RptUnitSubmit where uid='" + EscapeSql(uid) + "' and submituid='" + EscapeSql(submituid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                state = dt.Rows[0][0].ToString();
            }
            else
            {
                Exception ex = new Exception();
                ex.Data["MyErr"] = "在stat_RptUnitSubmit表中没有找到对应的记录";
                ex.Data["MyErrSql"] = sql;
            }
            return state;
        }
        /// <summary>
        /// 判断提交状态是否满足指定的条件
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public static bool GetSubmitStateByCondition(string uid, string submituid, string where)
        {
            // where is inserted as raw SQL inside parentheses, so it must be a complete boolean
            // expression over stat_RptUnitSubmit columns. The parentheses keep an OR inside it
            // from escaping the uid filter; for example, "state='a' or state='b'" becomes "... and
            // (state='a' or state='b' )". The result is true as soon as at least one row matches.
            bool state = false;
            string sql = "Select state from stat_RptUnitSubmit where uid='" + EscapeSql(uid) + "' and submituid='" + EscapeSql(submituid) + "' and (" + where + " )";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                state = true;
            }
            else
            {
                state = false;
            }
            return state;
        }
        /// <summary>
        /// 判断提交状态是否满足指定的条件
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public static bool GetSubmitStateByCondition(string uid, int submitlev, string where)
        {
            // Same test keyed by submitlevel instead of submituid. The int is written inside
            // quotes, so 2 becomes submitlevel='2', and the comparison relies on the database
            // converting the literal to the column's type.
            bool state = false;
            string sql = "Select state from stat_RptUnitSubmit where uid='" + EscapeSql(uid) + "' and submitlevel='" + submitlev + "' and (" + where + " )";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                state = true;
            }
            else
            {
                state = false;
            }
            return state;
        }
        /// <summary>
        /// 判断当前系统的上级节点和当前节点在同一个数据库下
        /// </summary>
        /// <returns></returns>
        public static bool IsParentNodeLocal(string systemid, string nodeid)
        {
            // Resolves the node table, then finds the parent's ID there (this throws if nodeid has
            // no row). It then requires the parent to exist both in that table and in Z_nodetree
            // with IsLocal = 1. A parent missing from Z_nodetree, or one with IsLocal NULL, counts
            // as not local. The initial true is overwritten on both branches.
            bool state = true;
            string sql = "";
            DataTable dt = null;
            string nodetablename = GetNodeTableName(systemid);
            string parentnodeID = GetParentNodeID(nodetablename, nodeid);
            sql = "Select * from " + nodetablename + " as R inner join Z_nodetree as T on R.NodeID = T.NodeID where R.NodeID = '" + EscapeSql(parentnodeID) + "' and isnull(T.IsLocal,0) = 1";
            dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)//上级节点在同一个数据库中
            {
                state = true;
            }
            else
            {
                state = false;
            }
            return state;
        }

        /// <summary>
        /// 判断当前用户执行了联网操作
        /// </summary>
        /// <returns></returns>
        public static bool IsConnectNet()
        {
            // Returns true when s_constant has an isConnectNet row whose value differs from '0'. A
            // missing row gives false, and so does a NULL cvalue, because NULL <> '0' is not true
            // in SQL.
            bool state = false;
            string sql = "Select CValue from s_constant where cname ='isConnectNet' and cvalue<>'0'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                state = true;
            }
            return state;
        }

        /// <summary>
        /// 根据单位编码取得节点编码
        /// </summary>
        /// <returns></returns>
        public static string GetNodeIDByUid(string Uid)
        {
            // Unlike most lookups here, a uid with no link returns "" instead of throwing. There
            // is no pid filter, so a uid linked in several periods returns the node of whichever
            // row comes first.
            string sql = "select NodeID from stat_RptUnits_Periods_R where Uid='" + EscapeSql(Uid) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }
            return "";
        }

        /// <summary>
        /// 判断当前系统当前的节点和的上级节点在同一个数据库下
        /// </summary>
        /// <returns></returns>
        public static bool IsCurNodeLocal(string systemid, string nodeid)
        {
            // Same locality test as IsParentNodeLocal but applied to nodeid itself. No parent
            // lookup happens, so a node missing from the tables yields false instead of an
            // exception.
            bool state = true;
            string sql = "";
            DataTable dt = null;
            string nodetablename = GetNodeTableName(systemid);
            sql = "Select * from " + nodetablename + " as R inner join Z_nodetree as T on R.NodeID = T.NodeID where R.NodeID = '" + EscapeSql(nodeid) + "' and isnull(T.IsLocal,0) = 1";
            dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)//在同一个数据库中
            {
                state = true;
            }
            else
            {
                state = false;
            }
            return state;
        }

        /// <summary>
        /// 根据Uid获取单位状态
        /// </summary>
        /// <returns></returns>
        public static string GetCurStateByTopUid(string Uid)
        {
            // Reads the distinct submit states of the uid as a scalar, which is the first column
            // of the first row. With several distinct states, the one returned depends on row
            // order. A null scalar falls back to "1", and so does any exception. isnull makes a
            // row with a NULL state return "" rather than "1".
            string state = string.Empty;
            try
            {
                string sql = "select distinct isnull(state,'') from stat_RptUnitSubmit where Uid='" + EscapeSql(Uid) + "'";
                object objstate = null;
                objstate = DataSource.ExecuteScalar(sql);
                if (objstate != null)
                {
                    state = objstate.ToString();
                }
                else
                {
                    state = "1";
                }
            }
            catch
            {
                state = "1";
            }
            return state;
        }

        /// <summary>
        /// 获取系统下的所有节点
        /// </summary>
        /// <returns></returns>
        public static ArrayList GetNodes()
        {
            // Constructs a SysUtil only to read SystemID from the session, so this static method
            // still needs a live HttpContext. It returns every NodeId of that system's node table.
            // An empty table throws with a message list stored under Data["myError"], a different
            // key from the "MyErr" used elsewhere.
            string systemid = new SysUtil().SystemID;
            ArrayList list = new ArrayList();
            string sql = "";
            DataTable nodels = new DataTable();
            string nodetablename = GetNodeTableName(systemid);
            sql = "select * from " + nodetablename + "";
            nodels = DataSource.ExecuteQuery(sql);
            if (nodels.Rows.Count > 0)
            {
                foreach (DataRow dr in nodels.Rows)
                {
                    string nodeid = dr["NodeId"].ToString();
                    list.Add(nodeid);
                }
            }
            else
            {
                ArrayList ex = new ArrayList();
                ex.Add("在sql： " + sql + " 中没有找到任何记录，请检查数据库的导入操作");
                Exception ax = new Exception();
                ax.Data["myError"] = ex;
                throw ax;
            }
            return list;
        }

        /// <summary>
        /// 获取系统下的所有目录
        /// </summary>
        /// <returns></returns>
        public static ArrayList GetCids(string SystemID)
        {
            // Adds each Cid exactly as stored (an object, not ToString()), in query order.
            // HasPeriodsErr and CheckPeriods iterate the list with foreach over string, which
            // throws InvalidCastException unless the column yields strings.
            ArrayList list = new ArrayList();
            string sql = "";
            DataTable cids = new DataTable();
            sql = "select cid from stat_RptCatalog where systemid='" + EscapeSql(SystemID) + "'";
            cids = DataSource.ExecuteQuery(sql);
            if (cids.Rows.Count > 0)
            {
                foreach (DataRow dr in cids.Rows)
                {
                    list.Add(dr["Cid"]);
                }
            }
            else
            {
                ArrayList ex = new ArrayList();
                ex.Add("在sql： " + sql + " 中没有找到任何记录，请检查数据库的导入操作");
                Exception ax = new Exception();
                ax.Data["myError"] = ex;
                throw ax;
            }
            return list;
        }

        /// <summary>
        /// 判断当前系统的期次是否有问题
        /// </summary>
        /// <returns></returns>
        public bool HasPeriodsErr()
        {
            // Expects each catalog to have exactly one period mapping per node. For every cid, it
            // counts the mapping rows and compares the count with the node count. Example: 3 nodes
            // and cid C with 2 rows gives true at the first mismatch, and the loop stops there.
            bool state = false;
            string sql = "";
            DataTable pds = new DataTable();
            ArrayList nodes = GetNodes();
            ArrayList cids = GetCids(SystemID);
            foreach (string cid in cids)
            {
                sql = "select * from stat_rptperiodscatalog_r where cid = '" + EscapeSql(cid) + "'";
                pds = DataSource.ExecuteQuery(sql);
                if (pds.Rows.Count != nodes.Count)
                {
                    state = true;
                    break;
                }
            }
            return state;
        }

        /// <summary>
        /// 检查devalto系统下导入的统计单位是不是与statdata中pid增加的一样多
        /// </summary>
        public void CheckPeriods()
        {
            // Uses the same count comparison as HasPeriodsErr, but passes each mismatching cid to
            // CheckPeriod for repair instead of stopping. An exception from CheckPeriod propagates
            // and leaves the remaining cids unchecked.
            ArrayList list = new ArrayList();
            string sql = "";
            DataTable pds = new DataTable();
            ArrayList nodes = GetNodes();
            ArrayList cids = GetCids(SystemID);
            foreach (string cid in cids)
            {
                sql = "select * from stat_rptperiodscatalog_r where cid = '" + EscapeSql(cid) + "'";
                pds = DataSource.ExecuteQuery(sql);
                if (pds.Rows.Count != nodes.Count)
                {
                    CheckPeriod(cid, nodes);
                }
            }
        }

        /// <summary>
        /// 检查当前inplatform端口导入的统计单位的期次信息
        /// </summary>
        public void CheckPeriod(string cid, ArrayList nodelist)
        {
            // For each node, reads its stat_RptNodePeriods rows for this system. No row makes
            // AddPeriod create one for cid. Exactly one row has its description synced to the
            // catalog name. More than one row aborts. Messages gathered in list are attached as
            // Data["myErr"] by the outer catch, replacing any value set deeper down.
            ArrayList list = new ArrayList();
            string sql = "";
            DataTable periods = new DataTable();
            string periodinfo = "";
            periodinfo = GetCidName(cid);
            try
            {
                foreach (string nodeid in nodelist)
                {
                    sql = "select * from stat_RptNodePeriods where systemid='" + EscapeSql(SystemID) + "' and nodeid='" + EscapeSql(nodeid) + "'";
                    periods = DataSource.ExecuteQuery(sql);
                    if (periods.Rows.Count == 0)
                    {
                        try
                        {
                            AddPeriod(cid, nodeid);
                        }
                        catch (Exception ex)
                        {
                            // AddPeriod's own message is copied into list before rethrowing, so it
                            // survives when the outer catch overwrites Data["myErr"] with the
                            // list.
                            list.Add(ex.Data["myErr"]);
                            throw ex;
                        }
                    }
                    else
                    {
                        // Several period rows for one node is treated as an error. The SQL and
                        // node ID go into list, and the bare Exception is caught below, where list
                        // is attached.
                        if (periods.Rows.Count > 1)
                        {
                            list.Add("sql：" + sql + " 出错");
                            list.Add("节点： " + nodeid + " 下有多个批次");
                            throw new Exception();
                        }
                        // Compares the single row's description with the catalog name from
                        // GetCidName. Only a difference triggers the update, so repeated runs make
                        // no further writes for that node.
                        string perioddetails = periods.Rows[0]["description"].ToString();
                        if (perioddetails != periodinfo)
                        {
                            try
                            {
                                sql = "update Stat_RptNodePeriods set description='" + EscapeSql(periodinfo) + "' where systemid='" + EscapeSql(SystemID) + "' and nodeid='" + EscapeSql(nodeid) + "'";
                                DataSource.ExecuteNonQuery(sql);
                            }
                            catch (Exception ex)
                            {
                                list.Add("sql： " + sql + " 出错");
                                throw ex;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                ex.Data["myErr"] = list;
                throw ex;
            }
        }

        /// <summary>
        /// 根据期次目录添加相应的期次
        /// </summary>
        /// <param name="Catid"></param>
        /// <param name="nodeid"></param>
        public void AddPeriod(string cid, string nodeid)
        {

            // orderid is one past the node's current maximum, taken over all systems because only
            // nodeid is filtered. A node with no periods gets 1, and a maximum of 4 gives 5. The
            // pid is a fresh GUID. The two inserts are separate statements, so if the second fails
            // the first row remains. If cid is missing from Stat_RptCatalog, the insert-select
            // adds no mapping row and raises no error.
            string periodinfo = "";
            string sql = "";
            int orderid = 0;
            try
            {
                periodinfo = GetCidName(cid);
                sql = "select isnull(max(orderid),0) from stat_RptNodePeriods where nodeid='" + EscapeSql(nodeid) + "'";
                orderid = Convert.ToInt32(DataSource.ExecuteScalar(sql)) + 1;
                string pid = Guid.NewGuid().ToString();
                sql = "insert into Stat_RptNodePeriods (Pid,Systemid,Nodeid,Description,Orderid) values ('" + pid + "','" + EscapeSql(SystemID) + "','" + EscapeSql(nodeid) + "','" + EscapeSql(periodinfo) + "','" + orderid + "')";
                DataSource.ExecuteNonQuery(sql);
                sql = "insert into stat_RptPeriodsCatalog_R (Pid,Cid,CidDesc,StartTime,EndTime) select '" + pid + "',Cid,Name,StartTime,EndTime from Stat_RptCatalog where Cid='" + EscapeSql(cid) + "'";
                DataSource.ExecuteNonQuery(sql);
            }
            catch (Exception ex)
            {
                // sql is reassigned before each step, so the message carries the statement in
                // progress when the failure happened, or "" if GetCidName itself failed.
                string list = "sql：" + sql + " 出错";
                ex.Data["myErr"] = list;
                throw ex;
            }

        }

        /// <summary>
        /// 删除导入统计单位时 stat_RptUnits_Periods_R中的数据
        /// </summary>
        public void DeletePeriod_Units_R(string pid)
        {
            // Removes every unit link for pid, but only after a count check finds at least one.
            // With none, no delete is issued.
            string sql = "";
            DataTable periods = new DataTable();
            sql = "select * from Stat_RptUnits_Periods_R where pid ='" + EscapeSql(pid) + "'";
            periods = DataSource.ExecuteQuery(sql);
            if (periods.Rows.Count > 0)
            {
                sql = "delete from stat_RptUnits_Periods_R where pid='" + EscapeSql(pid) + "'";
                DataSource.ExecuteQuery(sql);
            }
        }

        public static bool IsCollectAllUnit(string c)
        {
            // Builds the s_constant key "collectUT_" + c. The result is true only when the stored
            // value is exactly "0"; a missing key or any other value gives false. Example: c = "X"
            // reads key collectUT_X.
            bool d = false;

            string key = "collectUT_" + c;
            // {0} sits inside quotes in the template, so the value must be escaped before
            // formatting, as the next line does.
            string sqlConstant = @"Select cValue from s_constant where cName='{0}'";
            sqlConstant = String.Format(sqlConstant, EscapeSql(key));
            DataTable constData = DataSource.ExecuteQuery(sqlConstant);
            if (constData.Rows.Count > 0)
            {
                string k = constData.Rows[0][0].ToString();
                if (k == "0")
                {
                    d = true;
                }
            }

            return d;
        }

        public static bool IsCollectAllState(string c)
        {
            // Same rule as IsCollectAllUnit with the key prefix "collectUS_": true only for a
            // stored "0".
            bool d = false;

            string key = "collectUS_" + c;
            string sqlConstant = @"Select cValue from s_constant where cName='{0}'";
            sqlConstant = String.Format(sqlConstant, EscapeSql(key));
            DataTable constData = DataSource.ExecuteQuery(sqlConstant);
            if (constData.Rows.Count > 0)
            {
                string k = constData.Rows[0][0].ToString();
                if (k == "0")
                {
                    d = true;
                }
            }

            return d;
        }


        public static void log(string logg)
        {
            // Writes every message at Error level to the logger named "log". The log4net
            // configuration decides where it ends up.
            log4net.ILog log = log4net.LogManager.GetLogger("log");
            log.Error(logg);
        }

        /// <summary>
        /// 根据UserID获取LoginName
        /// </summary>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public static string GetLogonNameByUserID(string UserID)
        {
            // Returns the user's Logon_Name, or "" when the ID matches no Bap_User row.
            string d = string.Empty;

            string sql = @"Select Logon_Name from Bap_User where User_ID ='{0}'";
            sql = string.Format(sql, EscapeSql(UserID));
            DataTable data = DataSource.ExecuteQuery(sql);
            if (data.Rows.Count > 0)
            {
                d = data.Rows[0][0].ToString();
            }

            return d;
        }

        /// <summary>
        /// 根据节点ID新名称
        /// </summary>
        /// <param name="NodeID"></param>
        /// <returns></returns>
        public static string GetNodeNameByNodeID(string NodeID)
        {
            // Always reads Z_NodeTree, not the system-specific table from GetNodeTableName. A node
            // present only in a system table therefore yields "".
            string d = string.Empty;

            string sql = @"Select Name from Z_NodeTree where NodeID ='{0}'";
            sql = string.Format(sql, EscapeSql(NodeID));
            DataTable data = DataSource.ExecuteQuery(sql);
            if (data.Rows.Count > 0)
            {
                d = data.Rows[0][0].ToString();
            }

            return d;
        }

        /// <summary>
        /// 获取系统名称
        /// </summary>
        /// <param name="SystemID"></param>
        /// <returns></returns>
        public static string GetSysNameBySystemID(string SystemID)
        {
            // Only "2015" and "5010" have their own names. Every other ID, including
            // "3000"–"3003", unknown IDs and null, maps to "监督系统".
            string d = string.Empty;

            if (SystemID == "2015")
            {
                d = "党员系统";
            }
            else if (SystemID == "5010")
            {
                d = "干部系统";
            }
            else
            {
                d = "监督系统";
            }

            return d;
        }

        public static string GetUserInfo(string SystemID, string NodeID, string UserID)
        {
            // Runs three independent lookups. A missing piece is not an error and simply shows as
            // empty parentheses; for example, an unknown node gives "在(党员系统)中,()节点下,用户(...)".
            string SysName = GetSysNameBySystemID(SystemID);
            string NodeName = GetNodeNameByNodeID(NodeID);
            string LoginName = GetLogonNameByUserID(UserID);

            string r = @"在({0})中,({1})节点下,用户({2})";
            r = string.Format(r, SysName, NodeName, LoginName);

            return r;
        }

        public static string GetControlInfo(string Type,string Uid,string Cid,string Gid,string Tid)
        {
            // Type sets how much of the path is described. "U" gives the unit only, "C" adds the
            // catalog name, "G" adds the Stat_RptGroups name, and "T" adds the Stat_RptTemplates
            // name. Each level costs one more query. IDs beyond the chosen level are never read,
            // and any other Type returns "" without querying.
            string r = string.Empty;
            string UnitName = string.Empty;
            string CidName = string.Empty;
            string GidName = string.Empty;
            string TidName = string.Empty;

            if (Type == "U")
            {
                UnitName = GetUidName(Uid);
                r = @"单位({0})";
                r = string.Format(r, UnitName);
            }
            else if (Type == "C")
            {
                UnitName = GetUidName(Uid);
                CidName = GetCidName(Cid);
                r = @"单位({0})年度({1})";
                r = string.Format(r, UnitName, CidName);
            }
            else if (Type == "G")
            {
                UnitName = GetUidName(Uid);
                CidName = GetCidName(Cid);
                GidName = GetGidName(Gid);

                r = @"单位({0})年度({1})套表({2})";
                r = string.Format(r, UnitName, CidName, GidName);
            }
            else if (Type == "T")
            {
                UnitName = GetUidName(Uid);
                CidName = GetCidName(Cid);
                GidName = GetGidName(Gid);
                TidName = GetTidName(Tid);

                r = @"单位({0})年度({1})套表({2})子表({3})";
                r = string.Format(r, UnitName, CidName, GidName, TidName);
            }

            return r;
        }

        public static string GetUidName(string Uid)
        {
            // The four name lookups here (unit, catalog, group, template) share one pattern: the
            // first matching Name, or "" when the ID has no row.
            string d = string.Empty;

            string sql = @"Select Name from Stat_RptUnits where Uid ='{0}'";
            sql = string.Format(sql, EscapeSql(Uid));
            DataTable data = DataSource.ExecuteQuery(sql);
            if (data.Rows.Count > 0)
            {
                d = data.Rows[0][0].ToString();
            }

            return d;
        }

        public static string GetCidName(string Cid)
        {
            string d = string.Empty;

            string sql = @"Select Name from Stat_RptCatalog where Cid ='{0}'";
            sql = string.Format(sql, EscapeSql(Cid));
            DataTable data = DataSource.ExecuteQuery(sql);
            if (data.Rows.Count > 0)
            {
                d = data.Rows[0][0].ToString();
            }

            return d;
        }

        public static string GetGidName(string Gid)
        {
            string d = string.Empty;

            string sql = @"Select Name from Stat_RptGroups where Gid ='{0}'";
            sql = string.Format(sql, EscapeSql(Gid));
            DataTable data = DataSource.ExecuteQuery(sql);
            if (data.Rows.Count > 0)
            {
                d = data.Rows[0][0].ToString();
            }

            return d;
        }

        public static string GetTidName(string Tid)
        {
            string d = string.Empty;

            string sql = @"Select Name from Stat_RptTemplates where Tid ='{0}'";
            sql = string.Format(sql, EscapeSql(Tid));
            DataTable data = DataSource.ExecuteQuery(sql);
            if (data.Rows.Count > 0)
            {
                d = data.Rows[0][0].ToString();
            }

            return d;
        }

        public static string GetUnitTypeByUID(string Uid)
        {
            // Returns UnitType as text. It gives "" both for an unknown uid and for a NULL column,
            // so the two cases cannot be told apart.
            string ut = string.Empty;

            string sql = @"Select UnitType from Stat_RptUnits where Uid ='{0}'";
            sql = string.Format(sql, EscapeSql(Uid));
            DataTable data = DataSource.ExecuteQuery(sql);
            if (data.Rows.Count > 0)
            {
                ut = data.Rows[0][0].ToString();
            }

            return ut;
        }

        public static void DeleteTemplateZipFile()
        {
            // Empties the template zip directory: subdirectories are deleted recursively, then the
            // top-level files, and the directory itself stays. A missing directory or a file that
            // cannot be deleted makes the System.IO call throw and stops the remaining deletions.
            string[] DirList = System.IO.Directory.GetDirectories(StatWebConstant.Instance.TemplateZIPPath);
            if (DirList.Length != 0)
            {
                foreach (string item in DirList)
                {
                    System.IO.Directory.Delete(item, true);
                }
            }

            string[] FileList = System.IO.Directory.GetFiles(StatWebConstant.Instance.TemplateZIPPath);
            if (FileList.Length != 0)
            {
                foreach (string item in FileList)
                {
                    System.IO.File.Delete(item);
                }
            }
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles every single quote so the value cannot close the '...' literal it is placed
            // in; for example, a'b becomes a''b. A null value becomes "". This only protects
            // quoted values, not table names or raw condition text.
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
