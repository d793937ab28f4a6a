/*
 * Runs a re-collection stored procedure for one template over a node string. The procedure name
 * comes from the "pname" context value or defaults to Stat_DataCollectAgain. The outcome is put in
 * the context as "error": "ok" on success, or the exception message.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data.SqlClient;
using SolraDex.GBXXGL.Web.Model;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class Stat_CollectAgainAction : SolraDex.ezWeb.Controller.Action { 
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping) {
            string tid=WebCommon.GetContextValue(form,request,"tid");
            string iscj = WebCommon.GetContextValue(form,request,"iscj");
            string nstr=WebCommon.GetContextValue(form,request,"nodestr");
            string pname=form.Ctx.Get("pname") + "";
            pname = pname == "" ? "Stat_DataCollectAgain" : pname;
            string error = "ok";

            // int.Parse runs before the try, so an empty or non-numeric iscj throws out of Execute
            // instead of being reported through error.
            int ischjide=iscj=="1"?1:int.Parse(iscj);
            try
            {
               
                 SqlParameter[] sqlParam = { new SqlParameter("@iscj", ischjide),
                                                new SqlParameter("@tempID", new Guid(tid)),
                                                new SqlParameter("@nodeidstr", nstr)};

                DataSource.ExecuteNonQuery(pname, sqlParam);
            }
            catch (Exception ex) { error = ex.Message; }
            form.Ctx.Put("error",error);
            return mapping.FindForward("success");
        } 
	} 
}
