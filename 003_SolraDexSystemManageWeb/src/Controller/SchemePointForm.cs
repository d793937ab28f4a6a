/*
 * Feeds the scheme point form view. For a requested id it puts all scheme points, the id and that
 * point's name into the form context and forwards to "success"; otherwise it forwards to "error".
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using SolraDex.SystemManage.Data;
using System;




namespace SolraDex.SystemManage.Web.Controller
{
    class SchemePointForm : Action
    {
        public override ActionForward Execute(
            System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            string roleName="";
            // Only a null id is rejected, so an empty id still reaches the name lookup.
            if(request["id"] != null) 
            {
                string roleId=request["id"].ToString();
                SchemePointData adp = new SchemePointData();
                DataTable roles = adp.GetSchemePointData();
                roleName = adp.GetPointName(roleId);
                form.Ctx.Put("Systems", roles);
                form.Ctx.Put("RoleId", roleId);
                form.Ctx.Put("rolename", roleName);
                return mapping.FindForward("success");
            }
            return mapping.FindForward("error");
        }

      
    }
}
