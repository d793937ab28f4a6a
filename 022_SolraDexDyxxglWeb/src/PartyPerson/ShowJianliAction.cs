/*
 * Fetches a person's résumé text from the database function A17_Jianli and puts it into the
 * context as resume. It is empty when the query returns no rows.
 */
using System;
using System.Web;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using SolraDex.Dyxxgl.Data;
using NVelocity.Context;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    public class ShowJianliAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            string personId=request["personId"];
            string reusume="";
            // A missing personId is passed as an empty string, and single quotes are doubled.
            string sql = "select dbo.A17_Jianli('"+(personId ?? "").Replace("'", "''")+"')";
            DataTable dt=new DataTable();
            
            dt=DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                reusume=dt.Rows[0][0].ToString();
            }
            form.Ctx.Put("resume",reusume);
            return mapping.FindForward("success");
        }
    }
}
