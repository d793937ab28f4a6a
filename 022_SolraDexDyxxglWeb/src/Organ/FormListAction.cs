/*
 * Loads the input templates offered on the organisation form list. All values come from the
 * context, and each one read must be present because ToString is called on it. gather equal to "1"
 * selects collection templates. Any other value selects the user's templates in a named template
 * group. typename is set either way.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.User.Data;

namespace SolraDex.Dyxxgl.Web.Organ
{
    public class FormListAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string userid = form.Ctx.Get("userid").ToString();
            string nodeid = form.Ctx.Get("nodeid").ToString();
            string unitid = form.Ctx.Get("unitid").ToString();
            string systemID = "2000";
            string objectType = form.Ctx.Get("objecttype").ToString();
            string objectClass = form.Ctx.Get("objectclass").ToString();
            string gather = form.Ctx.Get("gather").ToString();
            string typename = "";

            // In the collection case the flag passed to GetAllPartyTemplateOfGather is true
            // exactly when unitid is non-empty. typename is a fixed label.
            if (gather=="1")
            {
                DataTable dt;
                if (unitid != "")
                {
                    dt = new Input_Template().GetAllPartyTemplateOfGather(objectType, objectClass, true);
                }
                else
                {
                    dt = new Input_Template().GetAllPartyTemplateOfGather(objectType, objectClass, false);
                }
                form.Ctx.Put("dt", dt);
                typename = "组织单位采集";
            
            }
            else
            {
                string groupname = form.Ctx.Get("groupname").ToString();
                // groupname and the fixed systemID select the template group. The first matching
                // row's Groupid is used, and a name with no match throws on Rows[0].
                DataTable dtGroup = DataSource.ExecuteQuery("select Groupid from s_input_template_group where SysTemID = '" + systemID + "' and groupname = '" + groupname.Replace("'", "''") + "'");
                string templateGroup = dtGroup.Rows[0].ItemArray[0].ToString();
                DataTable dt = new Input_Template().GetAllPartyTemplateOfUser(nodeid, userid, systemID, objectType, objectClass, templateGroup);
                form.Ctx.Put("dt", dt);
                // typename comes from the type description of objectClass within the organ types.
                typename = SolraDex.Dyxxgl.Data.s_Input_Template.s_Input_Template.GetTypeDescByTypeID("organ", objectClass);
            }
            form.Ctx.Put("typename", typename);
            return mapping.FindForward("success");
        }
    }
}
