/*
 * Reads the stored statistic figures for a template and node through CheckStatAction.GetStatValue,
 * without running any stored procedure first, and puts the delimited strings into the form
 * context. Any exception is discarded and "success" is still returned.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data.SqlClient;
using SolraDex.GBXXGL.Web.Model;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class Stat_DataCollectAction : SolraDex.ezWeb.Controller.Action { 
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping) {
            string tid=WebCommon.GetContextValue(form,request,"tid");
            string nodeid=WebCommon.GetContextValue(form,request,"nodeid");

            try
            {
                string results = ""; string condition = ""; string sqlwhere = "";
                string rowcount = ""; string date = "";
                // A new CheckStatAction is created only to reach GetStatValue, which uses no
                // instance state.
                CheckStatAction cs = new CheckStatAction();
                cs.GetStatValue(tid, nodeid, ref results, ref condition, ref sqlwhere, ref rowcount, ref date);
                form.Ctx.Put("condition", condition);
                form.Ctx.Put("results", results);
                form.Ctx.Put("rowcount", rowcount);
                form.Ctx.Put("sqlwhere", sqlwhere);
                form.Ctx.Put("date", date);
            }
            catch (Exception ex)
            { }
			return mapping.FindForward("success");
		} 
	} 
}
