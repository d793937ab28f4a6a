/*
 * Rebuilds a query string from the request's tempid, displaytempid, ismustpara, URL-decoded
 * parameters and dataliststyle values, joining the non-empty ones with "&" in that order. Values
 * are appended as received. The result is stored in the form context as HtmlText before forwarding
 * to "success". Example: tempid "7" and parameters "a=1" give "tempid=7&a=1".
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System;

namespace SolraDex.Query.Web.Controller
{
    class ReloadDisplayTemplateAction:SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string param = HttpUtility.UrlDecode(request.QueryString["parameters"] ?? "");
            string displaytemid = request.QueryString["displaytempid"] ?? "";
            string templeid = request.QueryString["tempid"] ?? "";
            string ismustpara = request.QueryString["ismustpara"] ?? "";
            string dataliststyle = request.QueryString["dataliststyle"] ?? "";
            string Href = "";
            if (templeid != "") { 
                Href = "tempid="+templeid;
            }
            if (displaytemid != "") {
                if (Href == "")
                {
                    Href = "displaytempid=" + displaytemid;
                }
                else { 
                    Href=Href+"&displaytempid="+displaytemid;
                }
            }
            if (ismustpara != "") {
                if (Href == "")
                {
                    Href = "ismustpara=" + ismustpara;
                }
                else { 
                    Href=Href+"&ismustpara="+ismustpara;
                }
            }
            if (param != "") {
                if (Href == "")
                {
                    Href = param;
                }
                else
                {
                    Href = Href + "&" + param;
                }
            }
            // dataliststyle is added only when the decoded parameters do not already carry one, so
            // the same key is never added twice.
            if (dataliststyle != "" && Href.IndexOf("dataliststyle=")<0) {
                if (Href == "") {
                    Href = "dataliststyle=" + dataliststyle;
                }
                else { 
                     Href=Href+"&dataliststyle="+dataliststyle;
                }
            }
	        form.Ctx.Put("HtmlText", Href);
	        return mapping.FindForward("success");

        }
    }
}
