/*
 * Loads one organization's D01 row for display, with code-table captions and the parts of its
 * hierarchy code. Organization and node ids come from the request, or from the form context when
 * the request lacks them. The loaded row is also stored in static fields on Organ as the "before"
 * snapshot that UpdateD01Action compares against when it logs a change, so the update logs against
 * whatever this action stored last. Errors are logged through log4net and routed to "error".
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using log4net;

namespace SolraDex.Dyxxgl.Web.Organ
{
    /// <summary>
    /// 显示组织基本信息
    /// </summary>
    public class ShowD01Action : SolraDex.ezWeb.Controller.Action
    {
        private static ILog log = log4net.LogManager.GetLogger(typeof(ShowD01Action));

        public ShowD01Action() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sqlComm = "";
            DataTable dt;
            try
            {
                // Request values win; form.Ctx.Get(...) + "" turns a missing context entry into an
                // empty string rather than null.
                string strorganid = request["organid"] ?? "";
                string strnodeid = request["nodeid"] ?? "";
                string strnoheader = request["noheader"] ?? "";
                if (strorganid == "")
                {
                    strorganid = form.Ctx.Get("organid") + "";
                }
                if (strnodeid == "")
                {
                    strnodeid = form.Ctx.Get("nodeid") + "";
                }
                // Both ids are required; with either one missing the view still gets "success" but
                // D01s is null, so templates must handle an absent table.
                if (strorganid == "" || strnodeid == "")
                {
                    form.Ctx.Put("D01s", null);
                    return mapping.FindForward("success");
                }

                // Single quotes are doubled because both ids are pasted into string literals in
                // the query below.
                string organidSql = strorganid.Replace("'", "''");
                string nodeidSql = strnodeid.Replace("'", "''");

                // Each coded column is exposed twice: the _Hidden alias carries the code (Dmcod)
                // and the plain alias carries the caption (Dmcpt). parentDmLevcod drops the last
                // three characters of PM.dmlevcod and last3DmLevcod keeps them, so for '001002003'
                // they are '001002' and '003', and for a three-character code the parent part is
                // empty. Style 20 cut to 10 characters gives the date as yyyy-mm-dd. The row must
                // be linked to the given node or to a node for which dbo.IsParentChildNode returns
                // 1.
                sqlComm = "select D01.D0101 as D01_D0101,D01.D0104 as D01_D0104,D01.BJXD0118 as D01_BJXD0118,"
                    + "BJP90.Dmcod as D01_BJXD0123_Hidden,BJP90.Dmcpt as D01_BJXD0123,BJXD0124 D01_BJXD0124,BJXD0125 D01_BJXD0125,"
                    + "BJP91.Dmcod as D01_BJXD0119_Hidden,BJP91.Dmcpt as D01_BJXD0119,BJP92.Dmcod as D01_BJXD0120_Hidden,BJP92.Dmcpt as D01_BJXD0120,"
                    + "D01.BJXD0121 as D01_BJXD0121,D01.BJXD0122 as D01_BJXD0122,"
                    + "ZB62.Dmcod as D01_D0121_Hidden,ZB62.Dmcpt as D01_D0121,ZB95.Dmcod as D01_D0122_Hidden,ZB95.Dmcpt as D01_D0122,"
                    + "ZB131.Dmcod as D01_D0123_Hidden,ZB131.Dmcpt as D01_D0123,ZB04.Dmcod as D01_D0165_Hidden,ZB04.Dmcpt as D01_D0165,"
                    + "D01.BJXD0104 as D01_BJXD0104,D01.BJXD0105 as D01_BJXD0105,D01.BJXD0102 as D01_BJXD0102,D01.BJXD0103 as D01_BJXD0103,D01.BJXD0107 as D01_BJXD0107,"
                    + "D0127_PartyMana.Dmcod as D01_D0127_Hidden,D0127_PartyMana.Dmcpt as D01_D0127,D0134_PartyMana.Dmcod as D01_D0134_Hidden,D0134_PartyMana.Dmcpt as D01_D0134,"
                    + "convert(varchar(10),D01.D0144,20) as D01_D0144,D01.D0147 as D01_D0147,D01.D0151 as D01_D0151,"
                    + "D01.BJXD0111 as D01_BJXD0111,D01.BJXD0197 as D01_BJXD0197,D01.BJXD0103 as D01_BJXD0103,D01.BJXD0112 as D01_BJXD0112,D01.BJXD0113 as D01_BJXD0113,"
                    + "PM.dmlevcod as dmlevcod,"
                    + "substring(PM.dmlevcod,1,case when len(PM.dmlevcod)-3>0 then len(PM.dmlevcod)-3 else 0 end) as parentDmLevcod,"
                    + "substring(PM.dmlevcod,len(PM.dmlevcod)-2,case when len(PM.dmlevcod)>0 then len(PM.dmlevcod) else 0 end) as last3DmLevcod"
                    + " from D01 inner join PartyMana on D01.D00 = PartyMana.Dmcod"
                    + " inner join D01_Node_R as DNR on D01.D00= DNR.D00"
                    + " left join ZB62 on D01.D0121 = ZB62.Dmcod"
                    + " left join ZB131 on D01.D0123 = ZB131.Dmcod"
                    + " left join ZB04 on D01.D0165 = ZB04.Dmcod"
                    + " left join ZB95 on D01.D0122 = ZB95.Dmcod"
                    + " left join BJP90 on D01.BJXD0123 = BJP90.Dmcod"
                    + " left join BJP91 on D01.BJXD0119 = BJP91.Dmcod"
                    + " left join BJP92 on D01.BJXD0120 = BJP92.Dmcod"
                    + " left join PartyManaA as D0127_PartyMana on D01.D0127 = D0127_PartyMana.Dmcod"
                    + " left join PartyManaA as D0134_PartyMana on D01.D0134 = D0134_PartyMana.Dmcod"
                    + " left join PartyMana as PM on d01.d00=PM.dmcod"
                    + " where D01.D00='" + organidSql + "' and (DNR.NodeID ='" + nodeidSql + "' or dbo.IsParentChildNode('" + nodeidSql + "',DNR.NodeID) = 1)";

                dt = DataSource.ExecuteQuery(sqlComm);
                //保存修改前的组织信息，供日志比较使用
                SolraDex.Dyxxgl.Data.Organ.strLogOldD01 = CodeSimple.getLogStringByDataTable(dt, 0);
                // strLogOldPM receives the same string as strLogOldD01, built from row 0 of the
                // same table.
                SolraDex.Dyxxgl.Data.Organ.strLogOldPM = CodeSimple.getLogStringByDataTable(dt, 0);

                form.Ctx.Put("D01s", dt);
                form.Ctx.Put("noheader", strnoheader);
                return mapping.FindForward("success");
            }
            catch (Exception ex)
            {
                // Message and stack trace are logged separately; the caller only sees the "error"
                // forward.
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                return mapping.FindForward("error");
            }
        }
    }
}
