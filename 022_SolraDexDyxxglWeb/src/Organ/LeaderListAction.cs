/*
 * Collects the leader-group list for one tree node and hands it to the view. Missing request or
 * form values are filled from the session or a fixed GUID, and the list is put into the template
 * context together with the SQL text the data layer built, before the action forwards to
 * "success".
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using NVelocity.Context;



namespace SolraDex.Dyxxgl.Web.Organ
{
    public class LeaderListAction : SolraDex.ezWeb.Controller.Action
    {
        //以结构树上的节点，取出该节点的领导班子集合

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sfd_nodeid = WebCommon.GetContextValue(request, form, "fd_nodeid");
            string sfd_A01_AP0101 = WebCommon.GetContextValue(request, form, "fd_A01_AP0101");
            string transitem = WebCommon.GetContextValue(request, form, "type");
            // An empty or null node id falls back to Session["NODE_ID"], so the list follows the
            // node the user last worked in.
            if ((sfd_nodeid ?? "") == "")
            {
                sfd_nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
            }
            if ((sfd_A01_AP0101 ?? "") == "")
            {
                sfd_A01_AP0101 = "00000000-0000-0000-0000-000000000000";
            }
            // Only the exact values "seccess" and "fail" set flagSeccess; any other type value
            // leaves it out of the context.
            if (transitem == "seccess")
            {
                form.Ctx.Put("flagSeccess", "true");
            }
            if (transitem == "fail")
            {
                form.Ctx.Put("flagSeccess", "false");
            }
            form.Ctx.Put("nodeid", sfd_nodeid);
            form.Ctx.Put("parentid", sfd_A01_AP0101);



            SolraDex.Dyxxgl.Data.Organ Organ = new SolraDex.Dyxxgl.Data.Organ();

            string sqlComm = "";
            //Method means : Get all oangan id array.
            IList AllOrganLIST = new SolraDex.Dyxxgl.Data.Organ().GetAllNodeForLeader(sfd_nodeid, sfd_A01_AP0101, ref sqlComm);

            form.Ctx.Put("objects", AllOrganLIST);
            // sqlComm is filled through the ref argument of GetAllNodeForLeader, so csql shows the
            // query that produced the list.
            form.Ctx.Put("csql", sqlComm);
            form.Ctx.Put("fd_nodeid", sfd_nodeid);

            return mapping.FindForward("success");



        }

    }//end of class
}
