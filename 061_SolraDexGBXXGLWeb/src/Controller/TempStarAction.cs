/*
 * Shows the special-type personnel check list. It first calls reCheckClass.iniCheckJob, then loads
 * the check types for a fixed template id and the checked persons for the "type" request value. It
 * forwards to "success" when no type is given and to "other" otherwise.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class TempStarAction : Action
    {
        #region 特殊类型人员核查列表页
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // A missing type becomes "". That value is passed to GetChecdedPerson as is and
            // selects the "success" forward.
            string kind = request["type"] != null ? request["type"] : "";
            reCheckClass.iniCheckJob();
            BAP_QUERY_TEMPLATEDAO dao = new BAP_QUERY_TEMPLATEDAO();
            BAP_DataCheck_ListDAO dataCheckDao = new BAP_DataCheck_ListDAO();
            DataTable dt = dao.Get_SpecialTypeCheck("5B9089C9-C7C1-43F9-B005-F9A688498913");
            DataTable personresult = dataCheckDao.GetChecdedPerson(kind);
            form.Ctx.Put("personresult", personresult);
            form.Ctx.Put("typeDt", dt);
            string forwarding = "";
            if (kind == "")
            {
                forwarding = "success";
            }
            else
            {
                forwarding = "other";
            }
            return mapping.FindForward(forwarding);
        }
        #endregion
    }
}
