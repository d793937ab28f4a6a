/*
 * Turns optional start and end request values into a range condition on a bracket-quoted column
 * and stores it with fixed display settings in the form context. It then runs GetSqlstrAction on
 * the same form, so that action can read those settings before this one forwards to "success".
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;

namespace SolraDex.Query.Web.GBDataMove
{
    class ExportShowResultAction:SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute
            (HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            
            string tempid = request["tempid"] == null ? "" : request["tempid"];

            string starTime = request["starTime"] == null ? "" : request["starTime"];
            string endTime = request["endTime"] == null ? "" : request["endTime"];
            string timeCol = request["timeCol"] == null ? "" : request["timeCol"];
            string paraID = request["paraID"] == null ? "" : request["paraID"];

            string where = "";
            // QuoteColumn brackets each dotted part, so dbo.col becomes [dbo].[col]; an empty
            // timeCol still yields [].
            string column = QuoteColumn(timeCol);
            // Both bounds give an inclusive between. In the else branch at most one bound is
            // non-empty, so the two ifs never overwrite each other, and with neither the condition
            // stays empty.
            if (endTime != "" && starTime !="")
            {
                
                where = column + " between '" + starTime.Replace("'", "''") + "' and '" + endTime.Replace("'", "''") + "'";
            }
            else
            {
                if (starTime != "")
                {
                    where = column +" >= '"+ starTime.Replace("'", "''")+"'";
                }
                if (endTime != "")
                {
                    where = column + " <= '" + endTime.Replace("'", "''") + "'";
                }
            }

            // para pairs the parameter id with the condition, for example p1=[t].[c] >= 'x'.
            form.Ctx.Put("para", paraID + "=" + where);
            form.Ctx.Put("wSql", where);
            form.Ctx.Put("tempid", tempid);
            form.Ctx.Put("isWinOpen", "1");
            form.Ctx.Put("forward", "success");
            form.Ctx.Put("tempType", "N");
            form.Ctx.Put("dataliststyle", "list");
            form.Ctx.Put("toolBarStyle", "onlyexecl");
            form.Ctx.Put("displaytempid", "7d4017bd-fdb9-4b5d-bdcb-87890fc4c552");
            form.Ctx.Put("multiselect", "0");

            SolraDex.Query.Web.Controller.GetSqlstrAction action =  new SolraDex.Query.Web.Controller.GetSqlstrAction();
            // Its returned forward is ignored; only its effect on the shared form matters.
            action.Execute(request, response, form, mapping);

            return mapping.FindForward("success");
        }     

        private static string QuoteColumn(string name)
        {
            string[] parts = name.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                string p = parts[i].Trim();
                // An already bracketed part is unwrapped and its doubled ]] undone first, so
                // [a]]b] and a]b both end as [a]]b] rather than being wrapped twice.
                if (p.Length >= 2 && p.StartsWith("[") && p.EndsWith("]"))
                {
                    p = p.Substring(1, p.Length - 2).Replace("]]", "]");
                }
                parts[i] = "[" + p.Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }
    }
}
