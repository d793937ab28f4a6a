/*
 * Builds the list of input templates for a template group. It reads the user, node, object type,
 * object class and group name from the form context, resolves the group name to a Groupid under
 * system 2000, and fetches the user's templates for that group. The view receives the templates as
 * "dt", the type description as "typename", and the object class again as "utype".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using NVelocity.Context;
using SolraDex.User.Data;

namespace SolraDex.Dyxxgl.Web.Unit
{
    public class FormListAction : SolraDex.ezWeb.Controller.Action
    {
        //分页显示单位列表 
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            Input_Template input = new Input_Template();
            // Each ToString() call here needs the key to be present in the form context; a missing
            // key throws.
            string userId = form.Ctx.Get("userid").ToString();
            string node = form.Ctx.Get("nodeid").ToString();
            // The system id is fixed, and it is used both in the group lookup and in the template
            // query.
            string sysId = "2000";
            string objecttype = form.Ctx.Get("objecttype").ToString();
            string objectclass = form.Ctx.Get("objectclass").ToString();
            string groupName = form.Ctx.Get("groupname").ToString();
            string sql = "select Groupid from s_input_template_group where SysTemID = '" + sysId + "' and groupname = '" + groupName.Replace("'", "''") + "'";
            System.Data.DataTable dt = DataSource.ExecuteQuery(sql);
            // The group name must exist under this system, otherwise Rows[0] throws.
            string groupId = dt.Rows[0].ItemArray[0].ToString();
            System.Data.DataTable Template_dt = input.GetAllPartyTemplateOfUser(node, userId, sysId, objecttype, objectclass, groupId);

            form.Ctx.Put("dt", Template_dt);
            string typename = Data.s_Input_Template.s_Input_Template.GetTypeDescByTypeID("unit", objectclass);
            form.Ctx.Put("typename", typename);
            form.Ctx.Put("utype", objectclass);
            return mapping.FindForward("success");
        }
    }
}
