/*
 * Prepares the online-submit page for one unit and catalog. It checks that the requested unit is
 * the period's top unit, and flags the case where the unit's node has the all-zero GUID as its
 * parent id. It then lists the unit's templates for the catalog that have not passed checking.
 * Inputs come from the request's UID and CID and from the session's node, system and CurrentPid;
 * results go to the view through form.Ctx before the "success" forward.
 */
using System;
using System.Web;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Collections;

namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// 在线上报、查询界面，获取选择上报表格消息
    /// </summary>
    class ShowSubmitInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public ShowSubmitInfoAction()
            : base()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string uid = request["UID"];             //请求上报单位
            string cid = request["CID"];             //请求表样类型
            string nodeId = string.Concat(HttpContext.Current.Session["NODE_ID"]);//节点
            string systemId = string.Concat(HttpContext.Current.Session["SYSTEM_ID"]);//SystemID
            string pid = string.Concat(HttpContext.Current.Session["CurrentPid"]);                  //当前时期
            // The current unit is the first unit, by uorder, among those linked to CurrentPid
            // whose hierarchy parent is the all-zero GUID. Each of the three reads below runs the
            // query again and takes that same first row.
            string sql = "SELECT * FROM STAT_RPTUNITS A LEFT JOIN STAT_RPTUNITS_HIBER B ON A.UID=B.DMCOD WHERE 1=1 AND B.DMPARENTCOD='00000000-0000-0000-0000-000000000000' AND A.UID IN(select uid from stat_rptunits_periods_r where pid ='"+pid+"' ) order by uorder ";// 当前单位
            string currentUid = DataSource.ExecuteQuery(sql).Rows[0]["Uid"].ToString();
            string currentUname = DataSource.ExecuteQuery(sql).Rows[0]["name"].ToString();
            string currentUnitType = DataSource.ExecuteQuery(sql).Rows[0]["UnitType"].ToString();
            string currentPname = "";
            string message = "";
            string isParentUnit = "";
            string Gid = "";
            // The name of the per-catalog check-state table is built inside brackets with every
            // ']' doubled, which keeps the whole cid inside the bracketed name.
            string tblCheckState = "[Stat_RptCheckState" + (cid ?? "").Replace("]", "]]") + "]";
            string tabel = "";
            ArrayList list1 = new ArrayList();
            ArrayList list2 = new ArrayList();
            String nodeName = "";
            // nodeName is set only for systems 5010 and 2015. For any other system it stays empty,
            // and the prompt reads without it.
            if (systemId == "5010")
            {
                nodeName = "党员";
            }
            else if (systemId == "2015")
            {
                nodeName = "干部";
            }
            // A UID other than the current top unit ends the request with only the prompt; none of
            // the data keys are set.
            if (currentUid != uid)
            {
                message = "请选择上级" + nodeName + "报送数据";
                form.Ctx.Put("retmessage", message);
                return mapping.FindForward("success");
            }
            // Picks the node table by system id; any id not listed falls back to Z_NodeTree.
            if (systemId == "2015")
            {
                tabel = "Z_Node_PartyStat_R";
            }
            else if (systemId == "5010")
            {
                tabel = "Z_Node_ZENVEREXStat_R";
            }
            else if (systemId == "3000" || systemId == "3001" || systemId == "3002" || systemId == "3003")
            {
                tabel = "Z_Node_ZALDETORStat_R";
            }
            else
            {
                tabel = "Z_NodeTree";
            }

            string sqlParnetId = "select distinct " + tabel + ".parentid from " + tabel + " left join Stat_RptUnits_Periods_R srp on  " + tabel + ".nodeid=srp.nodeid where srp.uid =  " +
                        "'" + uid.Replace("'", "''") + "'";
            DataTable dtParnetId = DataSource.ExecuteQuery(sqlParnetId);
            // Lists templates related to the unit and catalog whose check state is 0, 1 or 2. A
            // template with no check-state row is also listed, because isnull turns the missing
            // state into 0.
            string sqlMessDt = "select A.Tid as Tid,G.name as gname,A.name as tname,D.statDesc as statDesc "
                                    + ",D.state as state ,B.Gid as gid,G.cmpodr as order1,A.cmpodr as order2 from Stat_RptTemplates A left join Stat_RptUnitRptRelate as B "
                                    + " on B.tid = A.tid left join Stat_RptGroups as G on G.gid = B.gid left join " + tblCheckState + "  as C on C.tid = A.Tid  and C.uid ='" + uid.Replace("'", "''") + "' "
                                    + " left join Stat_RptCheckStateDesc as D on D.state = C.state where B.uid='" + uid.Replace("'", "''") + "'and B.cid ='" + (cid ?? "").Replace("'", "''") + "'and isnull(C.State,0) in (0,1,2) order by order1,order2";
            DataTable messDt = DataSource.ExecuteQuery(sqlMessDt);
            // Only the first parent id is examined. On a match, the prompt and isParentUnit
            // "false" are stored, but the request continues and fills the other keys as well.
            if (dtParnetId.Rows.Count > 0 && dtParnetId.Rows[0]["ParentID"].ToString() == "00000000-0000-0000-0000-000000000000")
            {
                isParentUnit = "false";
                message = "请选择上级" + nodeName + "报送数据";
                form.Ctx.Put("retmessage", message);
                form.Ctx.Put("isParentUnit", isParentUnit);
            }
            // notPass is set whenever any template is listed, because the query keeps only states
            // 0 to 2.
            if (messDt.Rows.Count > 0)
            {
                form.Ctx.Put("notPass", "表样没有通过校验");
            }

            // Gid is always passed as an empty string.
            form.Ctx.Put("Gid", Gid);
            form.Ctx.Put("unittype", currentUnitType);
            form.Ctx.Put("systemId", systemId);
            form.Ctx.Put("unitName", currentUname);
            form.Ctx.Put("getMessDt", messDt);
            form.Ctx.Put("_uid", uid);
            form.Ctx.Put("_cid", cid);
            return mapping.FindForward("success");
        }
    }
}
