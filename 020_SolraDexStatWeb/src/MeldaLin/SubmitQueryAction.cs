/*
 * Builds the submission status list for the session node. It finds the period's top unit and
 * catalog, then lists the node and its child nodes together with the units in them that count
 * toward that unit. The result table goes to the view as "statdt". Any exception is stored as
 * "error" instead, and the same "success" forward is returned.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Text.RegularExpressions;

namespace SolraDex.Stat.Web.MeldaLin
{
    class SubmitQueryAction : SolraDex.ezWeb.Controller.Action
    {
        public SubmitQueryAction()
            : base()
        {

        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                string _UnitID = "";
                string _Cid = "";
                string tabelName = "";
                string Sql = "";
                string systemId = string.Concat(System.Web.HttpContext.Current.Session["SYSTEM_ID"]);
                string nodeId = string.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]);
                string Pid = string.Concat(System.Web.HttpContext.Current.Session["CurrentPid"]);
                //当前单位
                Sql = "select dmcod from Stat_RptUnits_Hiber A where A.dmcod in (select uid from stat_RptUnits_Periods_R   where nodeid='" + nodeId + "' and Pid = '" + Pid + "') and A.dmparentcod = '00000000-0000-0000-0000-000000000000' and A.dmparentlev=0 ";
                _UnitID = string.Concat(DataSource.ExecuteScalar(Sql));
                //当期comCid   CID
                Sql = "select cid from stat_rptPeriodsCatalog_R where pid='" + Pid + "'";
                _Cid = string.Concat(DataSource.ExecuteScalar(Sql));

                // Picks the node table by system id; any id not listed falls back to Z_NODETREE.
                if (systemId.ToString() == "2015")
                {
                    tabelName = "Z_Node_PartyStat_R";
                }
                else if (systemId.ToString() == "5010")
                {
                    tabelName = "Z_Node_ZENVEREXStat_R";
                }
                else if (systemId.ToString() == "3000" || systemId.ToString() == "3001" || systemId.ToString() == "3002" || systemId.ToString() == "3003")
                {
                    tabelName = "Z_Node_ZaldetorStat_R";
                }
                else
                {
                    tabelName = "Z_NODETREE";
                }

                // A node row joins a unit link in either of two cases. In the first, the unit is
                // another top unit, or a direct child of the current unit whose RptTime is neither
                // null nor 1900-01-01, and it is linked to a period of the catalog. In the second,
                // the unit has a submission to the current unit with state 2 to 5 and dmparentlev
                // 1. The left joins keep the session node and its children even when no unit
                // matches, leaving the unit columns null.
                Sql = " select n.nodeid,n.name as fullname,r.pid,u.uid,u.name,u.relman,u.tel,u.relleader,u.RptTime,u.uorder"
                    + " from " + tabelName + " n left join stat_rptunits_periods_r r on r.nodeid=n.nodeid and ("
                    + " r.UID IN (select uid FROM STAT_RPTUNITS A LEFT JOIN STAT_RPTUNITS_HIBER B ON A.UID=B.DMCOD where ((B.DMPARENTCOD='00000000-0000-0000-0000-000000000000'"
                    + " AND DMPARENTLEV='0' and a.uid<>'" + _UnitID + "') or a.uid in ("
                    + " select uid from stat_rptunits where uid in (select dmcod from stat_rptunits_hiber where dmparentcod='" + _UnitID + "')"
                    + " and isnull(rpttime,'1900-01-01 00:00:00.000')<>'1900-01-01 00:00:00.000')) and uid in (select uid from stat_rptunits_periods_r"
                    + " where pid in (SELECT pid FROM  stat_rptperiodscatalog_r where cid='" + _Cid + "')))"
                    + " OR  r.UID IN (select uid from stat_rptunits where uid in (select dmcod from stat_rptunits_hiber where dmcod "
                    + " in  (select uid from Stat_RptUnitSubmit where submituid='" + _UnitID + "' and state in (2,3,4,5)) and dmparentlev=1))) left join STAT_RPTUNITS u on u.uid=r.uid where "
                    + "n. parentid='" + nodeId + "' or n.nodeid='" + nodeId + "' order by u.uorder";
                DataTable statdt = DataSource.ExecuteQuery(Sql);
                form.Ctx.Put("statdt", statdt);
                return mapping.FindForward("success");
            }
            catch (Exception ex2)
            {
                // Errors do not change the forward. The view has to check "error" to tell a
                // failure apart from an empty list.
                form.Ctx.Put("error", ex2);
                string strone = "failed"+ex2.Message.ToString();
                //校验未通过原因中可能会有换行符,导致前台脚本无法执行
                string strtwo = Regex.Replace(strone, @"\r\n", "");
                return mapping.FindForward("success");

            }

           
        }

    }
}
