using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;

using SolraDex.Stat.Data;
namespace SolraDex.Stat.Web.MeldaLin
{
	/// <summary>
	///	报表选择Action
	/// </summary>
	class SelectReportAction : SolraDex.ezWeb.Controller.Action
	{
        public SelectReportAction()
        { 
        
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");     
        }
    }
}
