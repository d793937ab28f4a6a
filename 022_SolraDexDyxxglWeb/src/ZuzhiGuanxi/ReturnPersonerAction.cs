/*
 * Loads the rows that TransferPerson.GetBackA00s returns for the session's NODE_ID and hands them
 * to the template. It also passes their count as rpCount and the definitions of the six field ids
 * in communications as the header.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.BAP.Util;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class ReturnPersonerAction : SolraDex.ezWeb.Controller.Action
    {
        string[] communications = new string[] { "A0104", "A0107", "A0117", "BJJA0801", "BJJA0830", "c0411" };
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            // Throws NullReferenceException if the session has no NODE_ID.
            string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();

            DataTable dt1 = SolraDex.Dyxxgl.Data.ZuzhiGuanxi.TransferPerson.GetBackA00s(nodeid);

            
            s_FieldsDefineDao transfer = new s_FieldsDefineDao();
            DataTable defineTransfer = transfer.Gets_s_FieldsDefineTableByID(communications);
            int rpCount = dt1.Rows.Count;
            form.Ctx.Put("rpCount", rpCount);
            form.Ctx.Put("header", defineTransfer);
            form.Ctx.Put("persons", dt1);

            return mapping.FindForward("success");

        }
    }
}
