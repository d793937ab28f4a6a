/*
 * Loads the full list for one of three level views chosen by gktype and hands it to the view. gk1,
 * the default, selects all of JB02 ordered by InpFrq, with empty parent columns. gk2 and gk3 read
 * JB04 or JB05 through their _hiber tables and join each row to its parent to fill parentdmcod and
 * parentdmcpt. Those rows are ordered by the parent's InpFrq, then their own. The whole result
 * goes to the view as objects, with count set to its row count.
 */
using System;

using System.Web.SessionState;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web.Model;
using SolraDex.GBXXGL.Data;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class ListJB02Action : SolraDex.ezWeb.Controller.Action
    {
        public ListJB02Action()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            JB02DAO doJB02DAO = new JB02DAO();
            // The session must hold a numeric pageSize, otherwise int.Parse or ToString throws.
            int pageSize = int.Parse(System.Web.HttpContext.Current.Session["pageSize"].ToString());

            int pageId = 0;

            string strGkType = (request["gktype"]??"");
            string strSql = "";
            // An empty gktype is treated as gk1, and the value is normalized so later code sees
            // "gk1".
            if (strGkType == "" || strGkType == "gk1")
            {
                strGkType = "gk1";
                strSql = @"SELECT  * ,
                                '' AS parentdmcod ,
                                '' AS parentdmcpt
                        FROM    dbo.JB02
                        ORDER BY InpFrq ";
            }
            else if (strGkType == "gk2")
            {
                // The _hiber table drives the joins. Parent columns fall back to empty strings
                // when dmparentCod has no JB04 match.
                strSql = @"SELECT  a.* ,
                                ISNULL(b.DmCod, '') AS parentdmcod ,
                                ISNULL(b.dmcpt, '') AS parentdmcpt ,
                                '' AS NodeID
                        FROM    dbo.JB04_hiber
                                LEFT JOIN jb04 a ON a.Dmcod = dbo.JB04_hiber.dmcod
                                LEFT JOIN dbo.JB04 b ON b.dmcod = jb04_hiber.dmparentCod
                        ORDER BY b.InpFrq ,
                                a.InpFrq ";
            }
            else if (strGkType == "gk3")
            {
                strSql = @"SELECT  a.* ,
                                ISNULL(b.DmCod, '') AS parentdmcod ,
                                ISNULL(b.dmcpt, '') AS parentdmcpt ,
                                '' AS NodeID
                        FROM    dbo.JB05_hiber
                                LEFT JOIN JB05 a ON a.Dmcod = dbo.JB05_hiber.dmcod
                                LEFT JOIN dbo.JB05 b ON b.dmcod = JB05_hiber.dmparentCod
                        ORDER BY b.InpFrq ,
                                a.InpFrq ";
            }

            // When both are present, pageIndex overrides pageno, and either must parse as an
            // integer or int.Parse throws.
            if (request["pageno"] != null)
                pageId = int.Parse(request["pageno"] ?? "");

            if (request["pageIndex"] != null)
                pageId = int.Parse(request["pageIndex"] ?? "");

            string sort = (request["sort"] ?? "");
            int reqTemp = 0;

            form.Ctx.Put("cur_sort", sort);
            string temp = request["temp"] ?? "";
            // temp is passed to the view only when it is non-empty.
            if (temp != "")
                form.Ctx.Put("temp",temp);
            string strNodeId = UserRight.GetNodeId();
            
            DataTable pageData = new DataTable();
            string count = "";
            // Any gktype other than the three leaves strSql as an empty string at this point.
            pageData = DataSource.ExecuteQuery(strSql);
            count = pageData.Rows.Count + "";
            // sort is always "desc"; the requested value is kept separately as cur_sort.
            form.Ctx.Put("sort", "desc");
            form.Ctx.Put("objects", pageData);
            form.Ctx.Put("dao", doJB02DAO);
            form.Ctx.Put("count", count);
            return mapping.FindForward("success");
        }
    }
}
