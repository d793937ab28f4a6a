/*
 * Collects table-link records for the table names posted in linkInf and keeps them in the session
 * under tableLinkObjs for later requests. It splits the posted text on '@' and loads one
 * s_TableLinkInf per name through its DAO. On success it puts an alert script into HtmlText and
 * forwards to success; when a load throws, it rethrows instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;
using NVelocity;
using System.Text;
using System.Collections;
using SolraDex.Query.Data;
using SolraDex.Commons.Data;
using System.Data.SqlClient;
using log4net;
using SolraDex.GBXXGL.Web;

namespace SolraDex.Query.Web.Controller
{
    public class SaveTableLinkInfAction : SolraDex.ezWeb.Controller.Action
    {
        public SaveTableLinkInfAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            IList tabInfs = new ArrayList();
            StringBuilder SbHtml = new StringBuilder();
            StringBuilder SbMsg = new StringBuilder();
            string tableName = "";
            s_TableLinkInf obj = new s_TableLinkInf();
            s_TableLinkInfDAO dao = new s_TableLinkInfDAO();

            string tableLinkInfs = request.Form["linkInf"] ?? "";
            // Splitting "@A@B" gives "", "A" and "B"; the loop starts at 1, so the part before the
            // first '@' is never looked up.
            string[] tabNames = tableLinkInfs.Split('@');
            try
            {
                for (int i = 1; i < tabNames.Length; i++)
                {
                    tableName = tabNames[i].ToString();
                    obj = dao.Gets_TableLinkInf(tableName);
                    tabInfs.Add(obj);
                }

                // The whole list replaces any earlier session value. An empty linkInf stores an
                // empty list.
                HttpContext.Current.Session["tableLinkObjs"] = tabInfs;
                SbMsg.Append("alert('保存成功！');");
            }
            catch (Exception ee)
            {
                SbMsg.Append("alert('保存失败！');");
                // Because the exception is rethrown, the failure message appended above never
                // reaches the context.
                throw ee;
            }
            form.Ctx.Put("HtmlText", SbMsg.ToString());

            return mapping.FindForward("success");
        }
    }
}
