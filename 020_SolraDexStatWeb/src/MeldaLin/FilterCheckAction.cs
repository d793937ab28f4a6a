/*
 * Runs the stored filter checks for one unit, or for every unit of the current period, and records
 * a per-node pass or error flag for each check point. Execute reads node and period from the
 * session and clears the node's Stat_RptCheckPointNodeState rows for the period's templates. It
 * then calls GetFilterCheck with the check points bound to each unit. GetFilterCheck executes each
 * check point's SqlStr narrowed to that unit, and any returned row counts as an error. uidList
 * supplies the SQL text that lists the units when no uid is given.
 */
using SolraDex.ezWeb.Controller;
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Check;
using SolraDex.Stat.Web.Util;
using NVelocity.Context;
using SolraDex.Stat.Web.MeldaLin.Collect;
using System.Data.OleDb;

namespace SolraDex.Stat.Web.MeldaLin
{
    class FilterCheckAction : global::SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Returns SQL text, not results. It first runs a scalar query for the dmcod of the node's
        /// top-level unit in the current period. It then builds a query for units that belong to
        /// that period or were submitted by that dmcod.
        /// </summary>
        public static string uidList
        {
            get
            {
                string NodeID = HttpContext.Current.Session["NODE_ID"] + "";
                string SystemID = HttpContext.Current.Session["SYSTEM_ID"] + "";
                string pid = HttpContext.Current.Session["CurrentPid"] + "";
                string Pid = pid;
                string sql = @" select dmcod from Stat_RptUnits_Hiber A 
                                        where A.dmcod in (
                                            select uid from stat_RptUnits_Periods_R   
                                                where nodeid='{0}' and Pid = '{1}'
                                            ) and A.dmparentcod = '00000000-0000-0000-0000-000000000000' and A.dmparentlev=0 ";
                sql = string.Format(sql, NodeID, Pid);
                // With no matching row the scalar result converts to an empty string, and the
                // second query's submitUid test compares against that.
                object obj = DataSource.ExecuteScalar(sql);
                string dmcod = Convert.ToString(obj);
                sql=@" SELECT distinct U.uid FROM STAT_RPTUNITS as U 
                                        inner join Stat_RptUnits_Hiber as H on U.uid=H.dmcod 
                                        left join Stat_RptUnitSubmit on Stat_RptUnitSubmit.uid = U.uid 
                                        where U.uid in (
                                            select uid from Stat_RptUnits_Periods_R  
                                            where pid = '{0}'
                                            ) or U.uid in (
                                                select distinct uid from Stat_RptUnitSubmit  as B where B.submitUid='{1}'
                                            )";
                sql = string.Format(sql, Pid, dmcod);
                return sql;
            }
        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //获得主键
            string uid = request.QueryString["uid"] ?? "";
          
            // noUidCondition, the quote-escaped uid, decides between a single-unit run and a run
            // over all units.
            string noUidCondition = uid.Replace("'", "''");
            if (uid == "")
                uid = uidList;
            else
                uid = "'" + uid + "'";
            //取出地区ID
            string NodeID = HttpContext.Current.Session["NODE_ID"] + "";
            string SystemID = HttpContext.Current.Session["SYSTEM_ID"] + "";
            string pid = HttpContext.Current.Session["CurrentPid"]+"";
            string Pid = pid;
            //清理该套表的NodeState
            string sql = "delete from Stat_RptCheckPointNodeState where tid in (select tid from stat_rptTemplates where gid in (select gid from stat_rptGroupsCatalog_R where cid =( select cid from stat_rptPeriodsCatalog_R where pid='{0}'))) and nodeid='{1}'";
            sql = string.Format(sql, Pid,NodeID);
            DataSource.ExecuteNonQuery(sql);
            string selectSql = @" select a.Id as Id,a.Tid as Tid,a.SqlStr as SqlStr from stat_RptCheckPoint a
                                inner join stat_rptTemplates b on a.tid=b.tid
                                inner join stat_rptGroupsCatalog_R c on b.gid=c.gid
                                inner join stat_rptPeriodsCatalog_R d on d.cid=c.cid
                                inner join Stat_RptUnitRptRelate e on e.tid=a.tid and e.cid=c.cid and e.gid=c.gid";
            //过滤检查
            if (noUidCondition != "")
            {
                sql = selectSql + " where d.pid='{0}' and e.uid='{1}'";
                sql = string.Format(sql, Pid, noUidCondition);
                GetFilterCheck(noUidCondition, NodeID, sql, form);
                
            }
            else
            {
                // All-unit run: uidList is executed here and each unit's check points run in turn,
                // all writing into the same node's state rows.
                DataTable dt = DataSource.ExecuteQuery(uidList);
                foreach (DataRow dr in dt.Rows)
                {
                    string uidSingle = dr["uid"].ToString();
                    sql = selectSql + " where d.pid='{0}' and e.uid='{1}'";
                    sql = string.Format(sql, Pid, uidSingle);
                    GetFilterCheck(uidSingle, NodeID, sql,form);
                }
            }
            return mapping.FindForward("success");
        }

        public static void GetFilterCheck(string uid,string NodeID,string sql,ActionForm form)
        {
            string Tid = "", ID = "";
            string SqlStr = "";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    ID = dr["ID"].ToString();
                    Tid = dr["Tid"].ToString();

                    SqlStr = dr["SqlStr"].ToString();
                    //特殊的过滤检查与统一填报地区联系在一起
                    if (SqlStr.IndexOf("EXEC Stat_PostilLJJH") >= 0)
                    {
                        SqlStr = SqlStr.Replace("@Unitid", uid);
                    }
                    else
                    {
                        SqlStr = SqlStr + " and U.uid='" + uid + "'";
                    }

                    DataTable dtRes = DataSource.ExecuteQuery(SqlStr);
                    string sql2 = "delete from Stat_RptCheckPointNodeState where nodeid='{0}' and tid='{1}' and id='{2}' and haserror='0'";
                    sql2 = string.Format(sql2, NodeID, Tid, ID);
                    DataSource.ExecuteNonQuery(sql2);
                    // The 0 row for this check point is always removed first, and the insert runs
                    // only when no error row exists. An error row therefore survives later clean
                    // results: if unit A fails check 7 and unit B passes, the node keeps haserror
                    // 1 for check 7.
                    string sqlAdd = "if not exists(select * from Stat_RptCheckPointNodeState where nodeid='{0}' and tid='{1}' and id='{2}' and haserror='1')";
                    sqlAdd = string.Format(sqlAdd, NodeID, Tid, ID);
                    // Any row returned by the check query counts as a failure; an empty result
                    // records 0.
                    if (dtRes.Rows.Count > 0)
                    {
                        string sql1 = sqlAdd + " insert into Stat_RptCheckPointNodeState (nodeid,id,tid,haserror) values('" + NodeID + "','" + ID + "', '" + Tid + "','1')";
                        DataSource.ExecuteNonQuery(sql1);
                    }
                    else
                    {
                        string sql0 = sqlAdd + " insert into Stat_RptCheckPointNodeState (nodeid,id,tid,haserror) values('" + NodeID + "','" + ID + "', '" + Tid + "','0')";
                        DataSource.ExecuteNonQuery(sql0);
                    }
                }
            }
            catch(Exception)
            {
                // A failure stops the remaining check points of this call. The message names the
                // id, tid and SqlStr of the row being processed when the exception occurred.
                form.Ctx.Put("errMessage", "错误语句出现在stat_RptCheckPoint表中的id(" + ID+ ")tid(" + Tid + ")处，sql是"+SqlStr);
            }
        }
    }
}
