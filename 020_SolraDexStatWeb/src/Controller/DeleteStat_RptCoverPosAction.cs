/*
 * Deletes cover positions named in "bap_sys_id". A comma-separated list uses DeleteArray and a
 * single key uses Delete. An empty or absent value forwards to "error"; otherwise the action
 * forwards to "success".
 */
using System;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Stat.Web.Controller
{
    public class DeleteStat_RptCoverPosAction :  SolraDex.ezWeb.Controller.Action
	{        
		public DeleteStat_RptCoverPosAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
			String keys = request["bap_sys_id"];
            if((keys??"")=="") return mapping.FindForward("error");
            else
            {
                Stat_RptCoverPosDAO dao = new Stat_RptCoverPosDAO(); 
                // A comma at position 0 does not count, so such input is passed whole to Delete.
                if(keys.IndexOf(",")>0)
                    dao.DeleteArray(keys);
                else
                    dao.Delete(keys);
                return mapping.FindForward("success");
            }
        }
    }
}
