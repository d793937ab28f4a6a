/*
 * Loads all s_fieldsdefine columns for the batch-editable fields of the table named in request
 * "xxjname", puts them into the form context as "dtXXX", and forwards to "success".
 */
using System;
using System.Web;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
namespace SolraDex.Dyxxgl.Web.PLWH
{
    class ChangeXXXAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strSql = "";
            DataTable dt = null;
            string xxmc = request["xxjname"].ToString();
            if (xxmc != "")
            {
                strSql = "select s_fieldsdefine.* from s_fielddefine_sysid inner join s_fieldsdefine on s_fieldsdefine.id=s_fielddefine_sysid.s_fielddefineid where IsBatchEdit = 1 and SystemID = '2000' and tblcod = '" + SqlGuard.Escape(xxmc) + "'";
                dt = DataSource.ExecuteQuery(strSql);
            }
            // When xxjname is empty, dtXXX is put into the context as null.
            form.Ctx.Put("dtXXX", dt);
            return mapping.FindForward("success");
        }
    }
}
