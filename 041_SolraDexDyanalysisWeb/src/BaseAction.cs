/*
 * Gives each request a new DataSource in the form context under "dataSource", then always forwards
 * to the "success" mapping without reading the request.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyanalysis.Data;

namespace SolraDex.Dyanalysis.Web {

	public class BaseAction : SolraDex.ezWeb.Controller.Action {
		public BaseAction() : base() {
		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping) {
			form.Ctx.Put("dataSource",new DataSource());
			return mapping.FindForward("success");
		}
	}

}
