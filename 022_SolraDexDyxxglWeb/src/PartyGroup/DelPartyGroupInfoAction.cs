/*
 * Deletes the posted party groups and their member links. The comma-separated partyGroupIds list
 * is turned into a UNION SELECT subquery, and both DELETE statements use it in an IN clause. An
 * empty list forwards to error.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.PartyGroup
{
    /// <summary>
    /// 删除党小组信息
    /// </summary>
    public class DelPartyGroupInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                string strPartyGroupIds = (request["partyGroupIds"] ?? "").Replace("'", "''");
                if (string.IsNullOrEmpty(strPartyGroupIds))
                {
                    return mapping.FindForward("error");
                }
                // Example: "a,b" becomes " select 'a' DGroupID UNION SELECT 'b' DGroupID", which
                // yields one row per id.
                strPartyGroupIds = strPartyGroupIds.Replace(",", "' DGroupID UNION SELECT '");
                strPartyGroupIds = " select '" + strPartyGroupIds + "' DGroupID";
                // Group rows are removed first, then the member-link rows; each statement runs on
                // its own.
                DataSource.ExecuteNonQuery(String.Format("DELETE FROM dbo.D01_PartyGroup_R WHERE DGroupID IN ({0})", strPartyGroupIds));
                DataSource.ExecuteNonQuery(String.Format("DELETE FROM dbo.D01_PartyGroup_A01_R WHERE DGroupID IN ({0})", strPartyGroupIds));
                return mapping.FindForward("success");
            }
            catch (Exception ex)
            {
                // The exception message reaches the error view under err.
                form.Ctx.Put("err", ex.Message);
                return mapping.FindForward("error");
            }
        }

    }
}
