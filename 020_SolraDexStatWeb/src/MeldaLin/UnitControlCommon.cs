/*
 * Places a newly created unit in the unit hierarchy and ties it to the current period and node. It
 * writes rows into Stat_RptUnits_Hiber, one per ancestor with its distance, and one row into
 * Stat_RptUnits_Periods_R. It reads the node, system and period from session and does nothing
 * unless the node has a row in Stat_RptNodeState. The unit editing actions call it right after
 * inserting a unit.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.ezWeb;

namespace SolraDex.Stat.Web.MeldaLin
{
    class UnitControlCommon
    {
        public UnitControlCommon()
        {
        }


        /// <summary>
        /// When the node already has units in this period, a new unit gets hierarchy rows only if
        /// ParentUid is non-empty. In every case where the node has a state row, the unit is still
        /// linked to the period.
        /// </summary>
        public static void setUnitRelation(string uid, string ParentUid)
        {
            string NodeId = string.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]);
            string SystemID = string.Concat(System.Web.HttpContext.Current.Session["SYSTEM_ID"]);
            string CurrentPid = string.Concat(System.Web.HttpContext.Current.Session["CurrentPid"]);
            string sql = "";
            string Pid = "";
            int lev = 0;
            //取当前节点应该操作的单位对应"单位选择时期表"的时期ID
            sql = "select Pid from Stat_RptNodeState where SystemId='" + SystemID + " ' and NodeId='" + NodeId + "'";

            DataTable dtNodePeriod = DataSource.ExecuteQuery(sql);
            if (dtNodePeriod.Rows.Count > 0)
            {
                // The period comes from session CurrentPid, not from the Pid stored in
                // Stat_RptNodeState. The query above only checks that a state row exists.
                Pid = CurrentPid;
                sql = "select * from Stat_RptUnits_Periods_R where Pid='" + Pid + " ' and NodeId='" + NodeId + "'";
                DataTable dtcount = DataSource.ExecuteQuery(sql);
                // The first unit a node adds in a period becomes a root. Its single hierarchy row
                // has the empty GUID as parent at level 0, and ParentUid is ignored.
                if (dtcount.Rows.Count == 0)
                {
                    sql = "insert into Stat_RptUnits_Hiber (dmcod,dmparentcod,dmparentlev) values('" + uid + "','" + Guid.Empty + "','0')";
                    DataSource.ExecuteNonQuery(sql);
                }
                else
                {

                    if (ParentUid != "")
                    {
                        // The parent's ancestor rows are read, leaving out its root marker row
                        // whose parent is the empty GUID.
                        sql = "select * from Stat_RptUnits_Hiber where Dmcod='" + (ParentUid ?? "").Replace("'", "''") + " ' and DmparentCod<>'" + Guid.Empty + "'";
                        DataTable dtvalue = DataSource.ExecuteQuery(sql);
                        if (dtvalue.Rows.Count > 0)
                        {

                            for (int i = 0; i < dtvalue.Rows.Count; i++)
                            {
                                // Each inherited ancestor is one step further away. For example,
                                // if the parent P has the row (P, G, 1), the new unit U gets (U,
                                // G, 2), and the insert below adds (U, P, 1).
                                lev = Int32.Parse(dtvalue.Rows[i]["dmparentlev"].ToString()) + 1;
                                sql = "insert into Stat_RptUnits_Hiber(dmcod,dmparentcod,dmparentlev) values ('" + uid + "','" + dtvalue.Rows[i]["dmparentcod"].ToString() + "','" + lev + "' )";
                                DataSource.ExecuteNonQuery(sql);
                            }
                        }

                        sql = "insert into Stat_RptUnits_Hiber (dmcod,dmparentcod,dmparentlev) values('" + uid + "','" + (ParentUid ?? "").Replace("'", "''") + "','1')";
                        DataSource.ExecuteNonQuery(sql);
                    }
                }
                // This runs whichever branch was taken, so every unit placed here is registered
                // for the period and node.
                sql = "insert into Stat_RptUnits_Periods_R (pid,uid,nodeid) values('" + Pid + "','" + uid + "','" + NodeId + "')";
                DataSource.ExecuteNonQuery(sql);
            }
        }
    }
}
