/*
 * Builds the tool menu for a scheme point page from the point parameters in the request, choosing
 * the ResourceOption overload by menutype. "point" and any unrecognised menutype use the
 * four-value GetPointMenu, "allpoint" also passes gnp and np, and "report" with a non-empty rp
 * puts no menu at all. The page always forwards to "success" with menutype, mtype and the node
 * constants in the context.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web;
using SolraDex.BAP.Util;

namespace SolraDex.Query.Web.Controller
{
    public class SchemePointMenuAction : SolraDex.ezWeb.Controller.Action
    {
        /**
         * 构造方法
         */
        public SchemePointMenuAction()
        {

        }
        public override ActionForward Execute(
            HttpRequest request, HttpResponse response, 
            ActionForm form, 
            ActionMapping mapping)
        {
            string menutype = QueryWebCommon.GetContextValue(form, request, "menutype");
            string bp = QueryWebCommon.GetContextValue(form, request, "bp");
            string gkp = QueryWebCommon.GetContextValue(form, request, "gkp");
            string dwp = QueryWebCommon.GetContextValue(form, request, "dwp");
            string dwvp = QueryWebCommon.GetContextValue(form, request, "dwvp");
            string rp = QueryWebCommon.GetContextValue(form, request, "rp");

            string gnp = QueryWebCommon.GetContextValue(form, request, "gnp");
            string np = QueryWebCommon.GetContextValue(form, request, "np");
            
            string forward = "success";
            string mtype="";
            ResourceOption opt = new ResourceOption();

            // A "report" request with an empty rp falls through to the default branch and gets the
            // point menu.
            if (menutype == "report" && rp != "")
            {
            }
            else if (menutype == "point")
            {
                IList list = opt.GetPointMenu(bp, gkp,dwp,dwvp);
                form.Ctx.Put("ToolMenu", list);

                IList list1 = opt.GetQueryParaInfo();
                form.Ctx.Put("querypara", list1);

                // mtype is "point" only in this branch; the default branch builds the same menu
                // but leaves mtype empty.
                mtype = "point";

            }else if(menutype == "allpoint")
            {
                // This overload takes six values, in the order bp, gnp, np, gkp, dwp, dwvp.
                IList list = opt.GetPointMenu(bp, gnp,np,gkp,dwp, dwvp);
                form.Ctx.Put("ToolMenu", list);

                IList list1 = opt.GetQueryParaInfo();
                form.Ctx.Put("querypara", list1);
            }
            else
            {
                IList list = opt.GetPointMenu(bp, gkp, dwp,dwvp);
                form.Ctx.Put("ToolMenu", list);

                IList list1 = opt.GetQueryParaInfo();
                form.Ctx.Put("querypara", list1);
            }

            form.Ctx.Put("mtype",mtype);
            NodeContant nc = NodeConstantOption.GetCurrentNodeContant();
            form.Ctx.Put("menut",menutype);
            form.Ctx.Put("nodeconstant", nc);
            return mapping.FindForward(forward);
        }
    }  

}
