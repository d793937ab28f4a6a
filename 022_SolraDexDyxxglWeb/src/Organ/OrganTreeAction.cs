/*
 * Returns one level of the organisation tree for a node: the top-level organisations when no
 * parent is given, and the children of a parent otherwise. Parameters come from the request, with
 * the form context as a fallback, and the list is put into Organs for the view.
 */
using System;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web.Common;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Dyxxgl.Web.Organ
{
    /// <summary>
    /// 获取组织树
    /// </summary>
    public class OrganTreeAction:SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            SolraDex.Dyxxgl.Web.Common.SessionSet.InitSession();
            string NodeID = request["NodeID"] ?? "";
            string parentid = request["parentid"] ?? "";
            string underall = request["underall"] ?? "";
            // Request values win. The form context is consulted only when the request leaves
            // underall or NodeID empty.
            if (underall == "")
            { underall = form.Ctx.Get("underall") + ""; }
            if (NodeID == "" || NodeID == null)
            { NodeID = form.Ctx.Get("NodeID") + ""; }

            if (NodeID == "" || NodeID == null)
            {
                return mapping.FindForward("error");
            }
            // An empty parentid or the all-zero GUID both mean the first level. phrestore is set
            // to 1 only if the session has none yet, and an underall of 1 switches the query to
            // GetTopOrganUnderAll.
            if ((parentid == "" || parentid == "00000000-0000-0000-0000-000000000000") || parentid == null)
            {
                if (HttpContext.Current.Session["phrestore"] == null)
                {
                    HttpContext.Current.Session["phrestore"]=1;
                }
                if(underall!="1")
                    form.Ctx.Put("Organs", SolraDex.Dyxxgl.Data.Organ.GetTopOrgan(NodeID));
                else
                    form.Ctx.Put("Organs", SolraDex.Dyxxgl.Data.Organ.GetTopOrganUnderAll(NodeID));

            }
            else
            {
                form.Ctx.Put("Organs", SolraDex.Dyxxgl.Data.Organ.GetChildOrgan(NodeID, parentid));
            }
            form.Ctx.Put("newLine", Environment.NewLine);
            return mapping.FindForward("success");
        }
    }
}
