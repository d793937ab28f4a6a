/*
 * Lists nodes one page at a time for a DIV view. The page size comes from the session and the page
 * number is zero-based. A Z_NodeName parameter switches to a name search; otherwise the nodes
 * under the requested node, or under the session's NODE_ID, are paged. The DAO returns the total
 * row count by ref for the page arithmetic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using System.Web;
using NVelocity.Context;
using System.Web.SessionState;
using SolraDex.ezWeb.Util;
using SolraDex.Security;
using SolraDex.ezWeb.Util;
using SolraDex.User.Data;
using log4net;
using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Action;

namespace SolraDex.User.Web.Controller
{
	public class ListZ_Node_DIVAction : Action
	{
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			return ListBAP_User(request, response, form, mapping);
		}
		public static ActionForward ListBAP_User(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{                
                HttpSessionState session = HttpContext.Current.Session;
                // Session PageSize must be set and numeric or this throws; a zero size makes the
                // page-count division throw once any row is found.
                int pagesize = int.Parse(HttpContext.Current.Session["PageSize"].ToString());
                int pageno = 0;
                int myPageIndex = 0;
                string strZ_NodeID = "";
                if (null != request["Z_NodeID"]) strZ_NodeID = request["Z_NodeID"].ToString();
                if (null != request["pageno"]) pageno = int.Parse(request["pageno"]);
                string sortExpression = request.QueryString["sort"];
                form.Ctx.Put("sort", "desc");               

                Z_NodeTreeSSODAO_EXT z_NodeDAO = new Z_NodeTreeSSODAO_EXT();
                z_NodeDAO.IsSSO = false;
                Guid SelectNode;

                // An absent or empty Z_NodeID falls back to the session node; a malformed GUID
                // throws FormatException.
                if ((strZ_NodeID ?? "") != "")
                    SelectNode = new Guid(strZ_NodeID.ToString());
                else
                    SelectNode = new Guid(session["NODE_ID"].ToString());
                IList objects = null;

                if (null != request["Z_NodeName"])
                {
                    objects = z_NodeDAO.GetPageNodeByNodeName(pageno, pagesize, ref myPageIndex, request["Z_NodeName"]);
                }
                else
                {
                    objects = z_NodeDAO.GetPageNodeByGroupID(pageno, pagesize, ref myPageIndex, SelectNode.ToString());
                }

                form.Ctx.Put("objects", objects); 
                int myPageCount = 1;
                // myPageIndex holds the total row count. More rows than one page gives a
                // rounded-up count: 45 rows at 20 per page leaves remainder 5, so 2 + 1 = 3 pages.
                // Otherwise there is one page.
                if (myPageIndex > pagesize)  myPageCount = myPageIndex % pagesize == 0 ? myPageIndex / pagesize : myPageIndex / pagesize + 1;


                // currentPageno is one-based for display. prePageno and nextPageno are set only
                // when such a page exists, and pageLast is the zero-based last page.
                form.Ctx.Put("currentPageno", pageno + 1);
                if (pageno > 0) form.Ctx.Put("prePageno", pageno - 1);
                if (pageno < myPageCount-1) form.Ctx.Put("nextPageno", pageno + 1);
                form.Ctx.Put("pageCount", myPageCount);
                form.Ctx.Put("pageLast", myPageCount - 1);
                form.Ctx.Put("datasource", new DataSource());
                form.Ctx.Put("pageno", pageno);
                form.Ctx.Put("sso", z_NodeDAO.IsSSO);
                return mapping.FindForward("success");
		}
	}
}
