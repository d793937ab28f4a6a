/*
 * Answers an asynchronous duplicate check for reporting units. It looks for any row in
 * Stat_RptUnits whose name or report name matches the request and writes the bare text "success"
 * when one exists or "fail" when none does. When a Uid is given, that unit's own row is left out,
 * so editing a unit does not count as a clash with itself.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;

namespace SolraDex.Stat.Web.MeldaLin.GanBu
{
    /// <summary>
    ///	判断单位是否存在
    /// </summary>
    class JudgeUnitAction : SolraDex.ezWeb.Controller.Action
    {
        public JudgeUnitAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string Name = "";
            string RptName = "";
            string shoudongpailiefanan = "";
            string Uid = "";
            // Single quotes are doubled so each value can sit inside a quoted SQL literal.
            if (request["name"] != null) Name = request["name"].Replace("'", "''");
            if (request["RptName"] != null) RptName = request["RptName"].Replace("'", "''");
            // UnitType stands in for the report name only when no RptName parameter was sent at
            // all.
            if (request["UnitType"] != null && request["RptName"] == null) RptName = request["UnitType"].Replace("'", "''");
            if (request["Uid"] != null) Uid = request["Uid"].Replace("'", "''");

            string sql = "";
            // A match on either column counts. For example, name "A" with RptName "" also matches
            // any unit whose RptName is empty.
            if (Uid == "") sql = "select * from Stat_RptUnits where name='" + Name + "' or RptName='" + RptName + "' ";//判断单位的名称和报表上报名称重复性
            else sql = "select * from Stat_RptUnits where (name='" + Name + "' or RptName='" + RptName + "') and uid<>'" + Uid + "'";

            DataTable dt = DataSource.ExecuteQuery(sql);
            response.Clear();

            // The body is cleared first, so the caller gets only this one word.
            if (dt.Rows.Count > 0) response.Write("success");//存在同名单位或报表上报名称
            else response.Write("fail");

            response.End();

           

            if (shoudongpailiefanan == "1") return mapping.FindForward("1Success"); 
            return mapping.FindForward("success");
        }
    }
}
