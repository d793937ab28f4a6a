/*
 * Looks up the current node's report period and the catalog tied to it, then checks whether
 * Stat_CheckCalogInit holds a row for that catalog and node in state '2'. It forwards to "Y" when
 * such a row exists and to "N" otherwise. The node and system ids come from session values that
 * are captured when the action object is created. Every lookup helper passes ids through
 * GetValidGuid, so a missing or malformed value becomes the text of Guid.Empty instead of causing
 * an error in the query.
 */
using System;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Controller;
using System.Data;
using SolraDex.ezWeb.Action;
using System.Data.SqlClient;

namespace SolraDex.Stat.Web.MeldaLin
{
    class IsHaveInit : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// string.Concat turns a missing session entry into an empty string, and GetValidGuid later
        /// maps that to Guid.Empty text.
        /// </summary>
        private string NodeID = string.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]);
        private string SystemId = string.Concat(System.Web.HttpContext.Current.Session["SYSTEM_ID"]);
        #region Execute
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The same "N"/"Y" string serves as the forward name, so the mapping must define
            // forwards called "Y" and "N".
            string IsHave = "N";
            // The pid is the node's newest period; the cid is the first catalog linked to that
            // period.
            string pid = GetPid(SystemId, NodeID);
            string oldpid = GetOldPid(SystemId, NodeID);
            string cid = GetCidByPid(pid);
            string oldcid = GetCidByPid(oldpid);
            string LastCid = GetLastCidByCid(cid);
            try
            {
                #region  判断数据质量检查配置表中是否有数据
                string sql =  "select * from Stat_CheckCalogInit where cid='{0}' and nodeid='{1}' and state='2'";
                // cid has already been normalized by GetCidByPid, so only NodeID is normalized
                // here.
                sql = string.Format(sql, cid, GetValidGuid(NodeID)); 
                DataTable  dt=DataSource.ExecuteQuery(sql);
                // Any matching row is enough to count as initialized.
                if (dt.Rows.Count>0)
                {
                    IsHave = "Y";
                    form.Ctx.Put("result", "");
                    return mapping.FindForward(IsHave);
                }      
                # endregion
            }
            catch (Exception ex)
            {
                // A failing query forwards to "N" but puts an error message in "result" instead of
                // an empty string.
                form.Ctx.Put("result", "版本不对应，出现异常，请联系管理员！");
                return mapping.FindForward(IsHave);
            }
            form.Ctx.Put("result", "");
            return mapping.FindForward(IsHave);
        }
        # endregion
        # region GetGuidValue
        /// <summary>
        /// 验证是否是合法的guid 
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        private  string GetValidGuid(string guid)
        {
            Guid legalguid; 
            try
            {
                // The constructor throws for null and for badly formatted text, and both cases
                // fall back to Guid.Empty, so the result is always a valid guid string.
                legalguid = new Guid(guid);  
                return legalguid.ToString();
            }
            catch (Exception e)
            { 
                legalguid = Guid.Empty;  
                return legalguid.ToString();
            }
        }
        # endregion
        # region EscapeSql
        private string EscapeSql(string value)
        {
            // Null becomes empty, and each single quote is doubled, so O'Neil becomes O''Neil.
            return (value ?? "").Replace("'", "''");
        }
        # endregion
        # region GetDmcodByOldPid
        private string GetDmcodByPid(string NodeID, string Pid, string OldPid, string SystemId, ActionForm form)
        {
            string dmcod = "";
            // Finds the top-level unit in the hierarchy (dmparentlev 0) that is linked to this
            // node and period.
            string sql = "select dmcod from stat_RptUnits_Hiber h where h.dmcod in (select uid from stat_RptUnits_Periods_R where nodeid='" + EscapeSql(NodeID) + "' and Pid = '" + EscapeSql(Pid) + "') and h.dmparentlev=0";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                // When several rows match, only the first row's first column is used.
                dmcod = dt.Rows[0][0] + "";
            }
            else
            {
                try
                {
                  
                    sql = "select newid()";
                    // The database generates the new unit id.
                    dmcod = DataSource.ExecuteScalar(sql) + ""; 
                    #region
                    // Copies the fields of one top-level unit that this node has in any period of
                    // the system into a new Stat_RptUnits row that uses the new id.
                    sql = "insert into Stat_RptUnits(Uid,name,rptName,tel,USpell,UnitCode,address,RelMan,RegionCode,PostCode,Dept,Subject,IsCenter,UnitLevel,PrepareLevel,GKDmcod,UnitType,MobileTel,Email,Uorder,relleader) \r\n                        select top 1 '{0}',name,rptName,tel,USpell,UnitCode,address,RelMan,RegionCode,PostCode,Dept,Subject,IsCenter,UnitLevel,PrepareLevel,GKDmcod,UnitType,MobileTel,Email,Uorder,relleader from Stat_RptNodePeriods a inner join Stat_RptUnits_Periods_R b on a.pid=b.pid \r\n                        inner join Stat_RptUnits_Hiber c on b.uid=c.dmcod inner join Stat_RptUnits d on b.uid=d.uid where a.systemid='{1}' and a.nodeid='{2}' and dmparentlev=0";
                    sql = string.Format(sql, dmcod, EscapeSql(SystemId), EscapeSql(NodeID));
                    DataSource.ExecuteNonQuery(sql);
                   #endregion
                    #region
                    sql = "INSERT  INTO Stat_RptUnits_Periods_R ( Pid, Uid, NodeId )VALUES  ('{0}','{1}', '{2}')";
                    // Links the new unit to the requested period for this node.
                    sql = string.Format(sql, EscapeSql(Pid), dmcod, EscapeSql(NodeID));
                    DataSource.ExecuteNonQuery(sql);
                    # endregion
                    // Registering the new unit as level 0 lets the lookup at the top of this
                    // method find it on later calls.
                    sql = "insert into Stat_RptUnits_Hiber(dmcod, dmparentcod, dmparentlev) values('" + dmcod + "','{00000000-0000-0000-0000-000000000000}','0')";
                    DataSource.ExecuteNonQuery(sql);
                    #region
                    // Relates the new unit to every template in groups of type 2 or 3 that belong
                    // to catalogs linked to the period.
                    sql = "INSERT  INTO stat_rptUnitRptrelate ( uid, cid, gid, tid )\r\n                         SELECT  '{0}',cg.cid,t.gid,t.tid\r\n                         FROM    stat_rptTemplates t INNER JOIN ( SELECT g.gid,CR.cid\r\n                         FROM   dbo.Stat_RptGroups g INNER JOIN ( SELECT gid,cid\r\n                         FROM   dbo.Stat_RptGroupsCatalog_R WHERE  cid IN (\r\n                         SELECT  cid FROM    dbo.Stat_RptPeriodsCatalog_R\r\n                         WHERE   pid = '{1}' )) CR ON g.gid = CR.gid\r\n                         WHERE  ( grptype = '2' OR grpType = '3')) CG ON CG.gid = t.gid";
                    sql = string.Format(sql, dmcod, EscapeSql(Pid));
                    DataSource.ExecuteNonQuery(sql);
                    # endregion
                }
                catch (Exception ex)
                { 
                        // If any step fails, the copied Stat_RptUnits row for the new id is
                        // deleted.
                        sql = "DELETE  FROM STAT_RPTUNITS WHERE uid ='{0}'";
                        sql = string.Format(sql, dmcod);
                        DataSource.ExecuteNonQuery(sql);
                    // Drops Stat_RptUid_lastUid if it exists and recreates it as an empty
                    // two-column table.
                    sql="IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[Stat_RptUid_lastUid]') AND type in (N'U'))\r\n                            BEGIN\r\n                                DROP TABLE [dbo].[Stat_RptUid_lastUid]\r\n                            END\r\n                            CREATE TABLE Stat_RptUid_lastUid(\r\n\t                            [Uid] [uniqueidentifier] NOT NULL,\r\n\t                            [lastUid]  [uniqueidentifier] NOT NULL\r\n                            )\r\n                            ";
                        DataSource.ExecuteNonQuery(sql); 
                    form.Ctx.Put("result", "版本不对应，出现异常，请联系管理员!");
                    // Callers receive the string "false" instead of a unit id when creation fails.
                    dmcod = "false";
                }
            }
            return dmcod;
        }
        # endregion
        # region GetLastCidByCid
        private string GetLastCidByCid(string Cid)
        {
            string lastcid = "";
            // If no compare template exists, ExecuteScalar's result plus "" gives an empty string,
            // which GetValidGuid then maps to Guid.Empty text.
            string sql =  "select distinct TOP 1 lastcid  from Stat_RptCompareTemplates where cid='" + GetValidGuid(Cid) + "'";
            lastcid = DataSource.ExecuteScalar(sql) + "";
            return GetValidGuid(lastcid);
        }
        # endregion
        # region GetDmcodByOldPid
        private string GetDmcodByOldPid(string NodeID, string Pid)
        {
            string dmcod = "";
            string sql = "select dmcod from stat_RptUnits_Hiber h where h.dmcod in (select uid from stat_RptUnits_Periods_R where nodeid='" + EscapeSql(NodeID) + "' and Pid = '" + EscapeSql(Pid) + "') and h.dmparentlev=0";
            // Unlike the other lookups, the result is not normalized, so no match returns an empty
            // string.
            dmcod = DataSource.ExecuteScalar(sql) + "";
            return dmcod;
        }
        # endregion
        # region GetCidByPid
        private string GetCidByPid(string Pid)
        {
            string cid = "";
            // The query has no ORDER BY, so when a period has several catalogs, the database
            // decides which one is returned.
            string sql = "select top 1 Cid from Stat_RptPeriodsCatalog_R where Pid='" + GetValidGuid(Pid) + "'";
            cid = DataSource.ExecuteScalar(sql) + "";
            return GetValidGuid(cid);
        }
        # endregion
        # region GetOldPid
        private string GetOldPid(string SystemId, string NodeId)
        {
            string oldpid = "";
            // The "old" pid is read from the node-state table, not from the period list.
            string sql = "select top 1 pid from STAT_RPTNODESTATE where systemid='" + EscapeSql(SystemId) + "' and  nodeid='" + GetValidGuid(NodeId) + "'";
            oldpid = DataSource.ExecuteScalar(sql) + "";
            return GetValidGuid(oldpid);
        }
        # endregion
        # region GetPid
        private string GetPid(string SystemId, string NodeId)
        {
            string pid = "";
            // Sorting by orderID descending makes the highest-ordered period the current one.
            string sql = "select top 1 pid from Stat_RptNodePeriods where systemid='" + EscapeSql(SystemId) + "' and  nodeid='" + GetValidGuid(NodeId) + "' order by orderID desc ";
            pid = DataSource.ExecuteScalar(sql) + "";
            return GetValidGuid(pid);
        }
        #endregion
        #region getnodetablename
        /// <summary>
        /// 获处单位节点表名
        /// </summary>
        /// <param name="systemid"></param>
        /// <returns></returns>
        private string getnodetablename(string systemid)
        {
            string tablename = "";
            // System ids map to fixed node tables: for example "3002" gives z_node_gbjdstat_r, and
            // any id not listed falls back to z_nodetree.
            if (systemid == "2015")
            {
                tablename = "z_node_partystat_r";
            }
            else if (systemid == "5010")
            {
                tablename = "z_node_zzbstat_r";
            }
            else if (systemid == "3000" || systemid == "3001" || systemid == "3002" || systemid == "3003")
            {
                tablename = "z_node_gbjdstat_r";
            }
            else
            {
                tablename = "z_nodetree";
            }
            return tablename;
        }
        #endregion
    }
}
