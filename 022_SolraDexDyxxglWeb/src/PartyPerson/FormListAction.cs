/*
 * Loads the input templates shown for a person form and puts them in the context as dt. With
 * gather equal to 1, all party templates for the objecttype and objectclass come from
 * GetAllPartyTemplateOfGather. Otherwise groupname under system 2000 is resolved to its Groupid,
 * and the user's templates for that node, group and object are fetched.
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.User.Data;
using System.Data;
using SolraDex.Dyxxgl.Data;
using NVelocity.Context;
namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    /// <summary>
    /// 表单列表
    /// </summary>
    public class FormListAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            AbstractContext context = (AbstractContext)form.Ctx;
            // userid, nodeid, objecttype, objectclass and gather must all be in the context; a
            // missing one throws on ToString.
            string userid = context.Get("userid").ToString();
            string nodeid = context.Get("nodeid").ToString();
            string systemid = "2000";
            string objecttype = context.Get("objecttype").ToString();
            string objectclass = context.Get("objectclass").ToString();
            string gather = context.Get("gather").ToString();
            if (gather == "1")
            {
                DataTable dtTempList = new Input_Template().GetAllPartyTemplateOfGather(objecttype, objectclass, false);
                context.Put("dt", dtTempList);
            }
            else
            {
                string groupname = context.Get("groupname").ToString();
                DataTable dt = DataSource.ExecuteQuery("select Groupid from s_input_template_group where SysTemID = '" + systemid + "' and groupname = '" + groupname.Replace("'", "''") + "'");
                // Only the first matching group is used. An unknown groupname leaves the table
                // empty, and reading its first row throws.
                string groupid = dt.Rows[0].ItemArray[0].ToString();
                DataTable dtTempList = new Input_Template().GetAllPartyTemplateOfUser(nodeid, userid, systemid, objecttype, objectclass, groupid);
                context.Put("dt", dtTempList);
            }
            return (mapping.FindForward("success"));
        }
    }
}
