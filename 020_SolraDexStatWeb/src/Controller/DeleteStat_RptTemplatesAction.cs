/*
 * Deletes report templates named in "bap_sys_id" and passes the "gid" parameter, or "", back to
 * the view. A list with a comma uses DeleteArray and a single key uses Delete. Empty or absent
 * keys forward to "error".
 */
using System;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Stat.Web.Controller
{
    public class DeleteStat_RptTemplatesAction :  SolraDex.ezWeb.Controller.Action
	{        
		public DeleteStat_RptTemplatesAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string gID = "";
            if (request["gid"] != null) gID = request["gid"].ToString();
            // gid is put in Ctx before the key check, so even the "error" forward has it.
            form.Ctx.Put("gid", gID);
			String keys = request["bap_sys_id"];
            if((keys??"")=="") return mapping.FindForward("error");
            else
            {
                Stat_RptTemplatesDAO dao = new Stat_RptTemplatesDAO(); 
                if(keys.IndexOf(",")>0)
                    dao.DeleteArray(keys);
                else
                    dao.Delete(keys);
                return mapping.FindForward("success");
            }
        }
    }
}
