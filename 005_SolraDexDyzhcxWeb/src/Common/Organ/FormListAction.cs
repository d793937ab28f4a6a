/*
 * Lists the input templates a user may use for one template group and object class, together with
 * that class's type description, for the view to render. Every input comes from the action
 * context. The group name is first mapped to its group ID under the fixed system ID, and that ID
 * filters the template query.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using System.Data;
using SolraDex.User.Data;
using SolraDex.Dyzhcx.Data;
using SolraDex.Dyxxgl.Data.s_Input_Template;

namespace SolraDex.Dyzhcx.Web.Common.Organ
{
    public class FormListAction : SolraDex.ezWeb.Controller.Action
    {
        #region	DyzhcxPub040Action
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            // Each key must be present in the context, because ToString on a missing value throws.
            string userid = form.Ctx.Get("userid").ToString();
            string nodeid = form.Ctx.Get("nodeid").ToString();
            string unitid = form.Ctx.Get("unitid").ToString();
            string systemid = "2000";
            string objecttype = form.Ctx.Get("objecttype").ToString();
            string objectclass = form.Ctx.Get("objectclass").ToString();
            string formGuid = "";
            string groupname = form.Ctx.Get("groupname").ToString();
            DataTable dt;


            //根据组名获取对应组序。
            DataTable temdt = SolraDex.Dyzhcx.Data.DataSource.ExecuteQuery("select Groupid from s_input_template_group where SysTemID = '" + systemid + "' and groupname = '" + groupname.Replace("'", "''") + "'");
            // Only the first matching group is used, and a group name with no match makes Rows[0]
            // throw.
            string temgroupid = temdt.Rows[0].ItemArray[0].ToString();

            Input_Template temp = new Input_Template();
            dt = temp.GetAllPartyTemplateOfUser(nodeid, userid, systemid, objecttype, objectclass, temgroupid);

            form.Ctx.Put("dt", dt);

            // The variable receives the description text for this objectclass under type "organ",
            // and the view gets it as "typename".
            formGuid = SolraDex.Dyxxgl.Data.s_Input_Template.s_Input_Template.GetTypeDescByTypeID("organ", objectclass);

            form.Ctx.Put("typename", formGuid);

            return mapping.FindForward("success");
        }
        #endregion
    }
}
