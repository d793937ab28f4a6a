/*
 * Reports whether an organisation has child organisations. It asks Organ.GetChildOrgan with the
 * node and organisation ids and forwards to success.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Organ
{
    /// <summary>
    /// 检查组织是否下属单位
    /// </summary>
    class CheckOrganHaveChildAction:Action
    {
        /// <summary>
        /// CheckOrganHaveChild.do检查组织是否有下属单位
        /// </summary>
        /// 传入参数：节点id，组织id
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // A missing parameter becomes an empty string instead of throwing.
            string nodeID = request["nodeid"]??"";
            string organID = request["organid"] ?? "";
            DataTable dtChild = SolraDex.Dyxxgl.Data.Organ.GetChildOrgan(nodeID, organID);
            // haveChild is only ever put as true. When the table is null or empty, the key is left
            // unset rather than set to false, so the view sees "no children" as an absent value.
            if (dtChild != null)
            {
                if (dtChild.Rows.Count > 0)
                {
                    form.Ctx.Put("haveChild", true);
                }
            }            
            return mapping.FindForward("success");
        }
    }
}
