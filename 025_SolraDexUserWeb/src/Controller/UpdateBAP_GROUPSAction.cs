/*
 * Handles the edit-group request in two passes, chosen by whether an actionUpdate parameter is
 * present. Without it, the group named by the id query value is loaded and the "first" view is
 * shown. With it, a BAP_GROUPS is built from the posted fields, saved, and the request is
 * forwarded to "success". In SSO mode the save goes through SSOBAP_GROUPSDAO.UpdateSSOGroups,
 * which reports a name clash by returning null; in local mode BAP_GROUPSDAO.IsExist is asked first
 * and Update is called afterwards. The SSO display pass stores the group's node and location in
 * session, and the saving pass reads them back as fallbacks. Both branches read the stored row
 * before saving and log its old and new field strings through DataModify.
 */
using System;
using System.Web;

using SolraDex.ezWeb.Controller;
using SolraDex.User.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using SolraDex.User.Web.Controller.Root;

namespace SolraDex.User.Web.Controller
{
	/// <summary>
	/// UpdateBAP_GROUPSAction 的摘要说明。
	/// </summary>
	public class UpdateBAP_GROUPSAction : ezWeb.Controller.Action
	{
        /// <summary>
        /// One logger is shared by all requests and records data changes for this action.
        /// </summary>
        static IevLog ezlogger = LogManage.getLogger(typeof(UpdateBAP_GROUPSAction));
		public UpdateBAP_GROUPSAction()
		{ }
		
		/// <summary>
		/// Every result is a named forward, "first", "success" or "error"; the page reads whatever
		/// was put into form.Ctx before that forward.
		/// </summary>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
		    //更新组时检查是否存在同名的组
       
            if (new LogonAction().CheckIsSSOMode())
            {
                BAP_GROUPS bap_groups = new BAP_GROUPS();
                SSOBAP_GROUPSDAO bap_groupsdao = new SSOBAP_GROUPSDAO();
                // The action name put here matches the actionUpdate parameter that selects the
                // saving pass below.
                form.Ctx.Put("ssoFlag", "true");
                form.Ctx.Put("action", "actionUpdate");

                form.Ctx.Put("datasource", new DataSource());

                if (request.Params["actionUpdate"] == null)
                {
                    // A missing or empty id ends the display pass with the error forward before
                    // any lookup.
                    if ((request.QueryString["id"] ?? "") == "")
                        return mapping.FindForward("error");

                    BAP_GROUPS gp = bap_groupsdao.GetBAP_GROUPS(request.QueryString["id"]);
                    // Kept in session for the saving pass, which reads OPP_LOCATIONID back to
                    // choose the location.
                    HttpContext.Current.Session["OPP_NODE"] = gp.NodeID.ToString();
                    HttpContext.Current.Session["OPP_LOCATIONID"] = gp.LocationID.ToString();
                    form.Ctx.Put("object", gp);
                    form.Ctx.Put("groups", ListBAP_USERAction.NodeGroups(gp.NodeID));
                    // Unlike id, locationid is read through the request indexer, which looks in
                    // query string, form, cookies and server variables.
                    form.Ctx.Put("locationid", request["locationid"].ToString());
                    return mapping.FindForward("first");
                }

                // Each posted field is copied only when present and non-empty, so blank inputs
                // keep the BAP_GROUPS defaults; ID and ParentID must parse as Guids or the
                // constructor throws.
                if ((request.Params["ID"] ?? "") != "")
                    bap_groups.GroupID = new Guid(request.Params["ID"]);
                if ((request.Params["GroupName"] ?? "") != "")
                    bap_groups.GroupName = request.Params["GroupName"];
                if ((request.Params["Description"] ?? "") != "")
                    bap_groups.Description = request.Params["Description"];
                if ((request.Params["ParentID"] ?? "") != "")
                    bap_groups.ParentID = new Guid(request.Params["ParentID"].ToString());
                // An oppNode that is empty or equal to Guid.Empty falls back to the user's NODE_ID
                // from session.
                if ((request.Params["oppNode"] ?? "") != "" && (request.Params["oppNode"] ?? "") != "00000000-0000-0000-0000-000000000000")
                    bap_groups.NodeID = new Guid(request.Params["oppNode"].ToString());
                else
                    bap_groups.NodeID = new Guid(HttpContext.Current.Session["NODE_ID"].ToString());
                // Same fallback for the location, but the preferred value is the one stored in
                // session by the display pass, not a request value.
                if (HttpContext.Current.Session["OPP_LOCATIONID"] != null && HttpContext.Current.Session["OPP_LOCATIONID"] + "" != "00000000-0000-0000-0000-000000000000")
                    bap_groups.LocationID = new Guid(HttpContext.Current.Session["OPP_LOCATIONID"].ToString());
                else
                    bap_groups.LocationID = new Guid(HttpContext.Current.Session["LOCATION_ID"].ToString());
                // Passed to UpdateSSOGroups as the operator; a missing USER_ID becomes an empty
                // string through the concatenation.
                string opername = HttpContext.Current.Session["USER_ID"] + "";

                // The stored row is read through BAP_GROUPSDAO, not the SSO DAO, to build the
                // before-image that is logged beside the new values.
                BAP_GROUPS old = new BAP_GROUPSDAO().GetBAP_GROUPS(bap_groups.GroupID.ToString());
                string obj = "BAP_Groups," + "GroupID=" + old.GroupID + "&NodeID=" + old.NodeID + "&GroupName=" + old.GroupName + "&Description=" + old.Description + "&ParentID=" + old.ParentID;

                if (request.Params["actionUpdate"] != null)
                {
                    // A null result means the name is taken: the posted values are shown again
                    // with a message saying a group of that name already exists.
                    BAP_GROUPS bgp = bap_groupsdao.UpdateSSOGroups(bap_groups, opername);
                    if (bgp == null)
                    {
                        form.Ctx.Put("object", bap_groups);
                        form.Ctx.Put("error", string.Format("已存在名称为{0}的组", bap_groups.GroupName));
                        return mapping.FindForward("error");
                    }
                    // The after-image uses the same key=value layout as obj, so DataModify gets
                    // two matching strings.
                    string param = "BAP_Groups," + "GroupID=" + bap_groups.GroupID.ToString() + "&NodeID=" + bap_groups.NodeID.ToString() + "&GroupName=" + bap_groups.GroupName.ToString() + "&Description=" + bap_groups.Description.ToString() + "&ParentID=" + bap_groups.ParentID.ToString();
                    ezlogger.DataModify(param, obj, "BAP_Groups", DataOpType.modify, bap_groups.GroupID + "");
                    return mapping.FindForward("success");
                }
                else
                    return mapping.FindForward("error");
            }
            else
            {
                // Local mode always takes the node from session; the oppNode parameter is not read
                // here.
                BAP_GROUPS bap_groups = new BAP_GROUPS();
                bap_groups.NodeID = new Guid(HttpContext.Current.Session["NODE_ID"].ToString());
                BAP_GROUPSDAO bap_groupsdao = new BAP_GROUPSDAO();
                form.Ctx.Put("ssoFlag", "false");
                form.Ctx.Put("action", "actionUpdate");

                form.Ctx.Put("datasource", new DataSource());

                if (request.Params["actionUpdate"] == null)
                {
                    if ((request.QueryString["id"] ?? "") == "")
                        return mapping.FindForward("error");
                    BAP_GROUPS gp = bap_groupsdao.GetBAP_GROUPS(request.QueryString["id"]);
                    form.Ctx.Put("object", gp);
                    form.Ctx.Put("groups", ListBAP_USERAction.NodeGroups(gp?.NodeID));
                    return mapping.FindForward("first");
                }

                // Here ID, GroupName and Description are copied whenever present, even when empty;
                // only ParentID still needs a non-empty value.
                if (request.Params["ID"] != null)
                    bap_groups.GroupID = new Guid(request.Params["ID"]);
                if (request.Params["GroupName"] != null)
                    bap_groups.GroupName = request.Params["GroupName"];
                if (request.Params["Description"] != null)
                    bap_groups.Description = request.Params["Description"];
                if ((request.Params["ParentID"] ?? "") != "")
                    bap_groups.ParentID = new Guid(request.Params["ParentID"].ToString());

                BAP_GROUPS old = new BAP_GROUPSDAO().GetBAP_GROUPS(bap_groups.GroupID.ToString());
                string obj = "bap_groups," + "GroupID=" + old.GroupID + "&NodeID=" + old.NodeID + "&GroupName=" + old.GroupName + "&Description=" + old.Description + "&ParentID=" + old.ParentID;

                bool isExist;
                // The name check runs before the actionUpdate test and gets the edited group's id
                // along with the name.
                isExist = bap_groupsdao.IsExist(bap_groups.GroupName, bap_groups.GroupID);
                if (isExist)
                {
                    form.Ctx.Put("object", bap_groups);
                    form.Ctx.Put("error", string.Format("已存在名称为{0}的角色", bap_groups.GroupName));
                    return mapping.FindForward("error");
                }

                if (request.Params["actionUpdate"] != null)
                {
                    // Update receives the raw posted ID string as well as the built object.
                    bap_groupsdao.Update(bap_groups, request.Params["ID"]);
                    string param = "BAP_Groups," + "GroupID=" + bap_groups.GroupID + "&NodeID=" + bap_groups.NodeID + "&GroupName=" + bap_groups.GroupName + "&Description=" + bap_groups.Description + "&ParentID=" + bap_groups.ParentID;
                    ezlogger.DataModify(param, obj, "BAP_Groups", DataOpType.modify, bap_groups.GroupID + "");
                    return mapping.FindForward("success");
                }
                else
                    return mapping.FindForward("error");
            }            
        }//end Execute
    }//end class
}//end namespace
