/*
 * Creates a new user account, but only after the license allows another user; otherwise it reports
 * the user limit. Each pass fills the view context with a new user placed in the session's node.
 * When no "actionAdd" value is posted, it forwards to "first" to show the blank form. When one is
 * posted, it copies the posted fields onto that user and saves it. In SSO mode the user and its
 * role list go to SSOBAP_USERDAO.AddSSOUser. Otherwise the local DAO checks that the logon name
 * and key are unique, saves the user and then writes its role links. Every finished attempt sets
 * "haserror" to "0" or "1" and forwards to "back".
 */
namespace SolraDex.User.Web.Controller
{
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.ezWeb.Log;
    using SolraDex.ezWeb.Util;
    using SolraDex.Security;
    using SolraDex.User.Data;
    using SolraDex.User.Web.Controller.Root;
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.SessionState;

    public class AddBAP_USERAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Shared logger whose DataModify entries record each created user for auditing.
        /// </summary>
        private static IevLog ezlogger = LogManage.getLogger(typeof(AddBAP_USERAction));

        public AddBAP_USERAction()
        {
        }

        /// <summary>
        /// Every path ends in a FindForward: "first" for the unsubmitted form, "back" after any
        /// save attempt or refusal.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The whole create flow runs only when CanCreateUser allows it; the refusal branch is
            // at the end of the method.
            if (SecurityHelper.CanCreateUser())
            {
                if (new LogonAction().CheckIsSSOMode())
                {
                    // Session "NODE_ID" must be set, because calling ToString on a missing value
                    // throws before anything else runs.
                    BAP_USER bap_user = new BAP_USER {
                        NodeID = new Guid(HttpContext.Current.Session["NODE_ID"].ToString())
                    };
                    SSOBAP_USERDAO ssobap_userdao = new SSOBAP_USERDAO();
                    string role_guid = "";
                    // A non-empty CurrentNodeID replaces the session node; a missing or empty
                    // value keeps it. Any non-Guid text makes the Guid constructor throw.
                    if ((request["CurrentNodeID"] ?? "") != "")
                    {
                        bap_user.NodeID = new Guid(request["CurrentNodeID"] ?? "");
                    }
                    if ((request["CurrentGroupID"] ?? "") != "")
                    {
                        bap_user.GroupID = new Guid(request["CurrentGroupID"] ?? "");
                    }
                    if ((request["LocationID"] ?? "") != "")
                    {
                        bap_user.LocationID = new Guid(request["LocationID"] ?? "");
                    }
                    // Runs after the overrides, so OPPNODE and the "groups" list below both use
                    // the node that was finally chosen, not always the session node.
                    HttpContext.Current.Session["OPPNODE"] = bap_user.NodeID.ToString();
                    form.Ctx.Put("object", bap_user);
                    form.Ctx.Put("action", "actionAdd");
                    form.Ctx.Put("datasource", new SolraDex.User.DataSource());
                    form.Ctx.Put("groups", ListBAP_USERAction.NodeGroups(bap_user.NodeID));
                    form.Ctx.Put("ssoFlag", "true");
                    // Returns before any posted field is applied, so the first display only
                    // carries the node, group and location defaults.
                    if (request.Params["actionAdd"] == null)
                    {
                        return mapping.FindForward("first");
                    }
                    if (request.Params["NAME"] != null)
                    {
                        bap_user.NAME = request.Params["NAME"];
                    }
                    if (request.Params["LOGON_NAME"] != null)
                    {
                        bap_user.LOGON_NAME = request.Params["LOGON_NAME"];
                    }
                    if (request.Params["RelationPerson"] != null)
                    {
                        bap_user.RelationPerson = request.Params["RelationPerson"];
                    }
                    if (request.Params["TELEPHONE"] != null)
                    {
                        bap_user.TelePhone = request.Params["TELEPHONE"];
                    }
                    // A posted GroupID replaces the one taken from CurrentGroupID above.
                    if (request.Params["GroupID"] != null)
                    {
                        bap_user.GroupID = new Guid(request.Params["GroupID"]);
                    }
                    if (request.Params["userkey"] != null)
                    {
                        bap_user.UserKey = request.Params["userkey"].ToString();
                    }
                    if (request.Params["userurl"] != null)
                    {
                        bap_user.Url = request.Params["userurl"].ToString();
                    }
                    if (request.Params["userSex"] != null)
                    {
                        bap_user.Sex = request.Params["userSex"].ToString();
                    }
                    // IsNullOrEmpty leaves RTXNumber unset for blank input, while non-numeric text
                    // makes int.Parse throw.
                    if (!string.IsNullOrEmpty(request.Params["RTXNumber"]))
                    {
                        bap_user.RTXNumber = int.Parse(request.Params["RTXNumber"].ToString());
                    }
                    if (request.Params["user_pass"] != null)
                    {
                        // The password is only placed on the object in the form returned by
                        // CryptoString.Encrypt; if none is posted, it is left unset.
                        bap_user.PASSWORD = CryptoString.Encrypt(request.Params["user_pass"]);
                    }
                    // The raw "roleids" text goes to AddSSOUser unchanged; it stays "" when not
                    // posted.
                    if (request.Params["roleids"] != null)
                    {
                        role_guid = request["roleids"];
                    }
                    // isMustUseKey falls back to 0 when the field is absent, so the user object
                    // never carries an unset flag from this path.
                    if (request.Params["isMustUseKey"] != null)
                    {
                        bap_user.isMustUseKey = int.Parse(request.Params["isMustUseKey"].ToString());
                    }
                    else
                    {
                        bap_user.isMustUseKey = 0;
                    }
                    if (request.Params["LocationID"] != null)
                    {
                        bap_user.LocationID = new Guid(request.Params["LocationID"]);
                    }
                    // Concatenating the session value turns a missing USER_ID into "" instead of
                    // throwing.
                    string currentUserId = string.Concat(new object[] { HttpContext.Current.Session["USER_ID"] });
                    UserOption option = new UserOption {
                        IsSuccess = true
                    };
                    string hasError = "0";
                    // Both a null result from AddSSOUser and any exception end as IsSuccess false
                    // with a fixed message; the exception itself is not kept.
                    try
                    {
                        BAP_USER addedUser = ssobap_userdao.AddSSOUser(bap_user, role_guid, currentUserId);
                        if (addedUser == null)
                        {
                            option.IsSuccess = false;
                            option.OpMess = "CAKey或者用户名重复";
                        }
                    }
                    catch (Exception exception)
                    {
                        option.IsSuccess = false;
                        option.OpMess = "调用Websevice方法UpdateSSOUser出错";
                    }
                    if (!option.IsSuccess)
                    {
                        hasError = "1";
                        form.Ctx.Put("error", string.Format("新建用户出错，错误信息为：{0}", option.OpMess));
                    }
                    // The audit entry is written whether or not the add succeeded, with the
                    // password replaced by a fixed mask.
                    ezlogger.DataModify("BAP_USER,USER_ID=" + bap_user.User_ID + "&NodeID=" + bap_user.NodeID + "&GroupID=" + bap_user.GroupID + "&NAME=" + bap_user.NAME + "&PASSWORD=******" + "&LOGON_NAME=" + bap_user.LOGON_NAME + "&TelePhone=" + bap_user.TelePhone + "&RelationPerson=" + bap_user.RelationPerson + "&url=" + bap_user.Url + "&userKey=" + bap_user.UserKey + "&Sex=" + bap_user.Sex + "&RTXNumber=" + bap_user.RTXNumber, "", "BAP_USER", DataOpType.Create, bap_user.User_ID.ToString());
                    form.Ctx.Put("haserror", hasError);
                    return mapping.FindForward("back");
                }
                // Non-SSO path: unlike the SSO branch it ignores CurrentNodeID and LocationID and
                // also offers the role list for selection.
                BAP_USER user = new BAP_USER {
                    NodeID = new Guid(HttpContext.Current.Session["NODE_ID"].ToString())
                };
                BAP_USERDAO bapuserdao = new BAP_USERDAO();
                if ((request["CurrentGroupID"] ?? "") != "")
                {
                    user.GroupID = new Guid(request["CurrentGroupID"] ?? "");
                }
                form.Ctx.Put("object", user);
                form.Ctx.Put("action", "actionAdd");
                form.Ctx.Put("datasource", new SolraDex.User.DataSource());
                form.Ctx.Put("groups", ListBAP_USERAction.NodeGroups(user.NodeID));
                form.Ctx.Put("roles", new BAP_ROLEDAO().GetBAP_ROLE());
                form.Ctx.Put("ssoFlag", "false");
                if (request.Params["actionAdd"] == null)
                {
                    return mapping.FindForward("first");
                }
                if (request.Params["NAME"] != null)
                {
                    user.NAME = request.Params["NAME"];
                }
                if (request.Params["LOGON_NAME"] != null)
                {
                    user.LOGON_NAME = request.Params["LOGON_NAME"];
                }
                if (request.Params["RelationPerson"] != null)
                {
                    user.RelationPerson = request.Params["RelationPerson"];
                }
                if (request.Params["TELEPHONE"] != null)
                {
                    user.TelePhone = request.Params["TELEPHONE"];
                }
                if (request.Params["GroupID"] != null)
                {
                    user.GroupID = new Guid(request.Params["GroupID"]);
                }
                if (request.Params["userkey"] != null)
                {
                    user.UserKey = request.Params["userkey"].ToString();
                }
                if (request.Params["userurl"] != null)
                {
                    user.Url = request.Params["userurl"].ToString();
                }
                if (request.Params["userSex"] != null)
                {
                    user.Sex = request.Params["userSex"].ToString();
                }
                if (!string.IsNullOrEmpty(request.Params["RTXNumber"]))
                {
                    user.RTXNumber = int.Parse(request.Params["RTXNumber"].ToString());
                }
                if (request.Params["isMustUseKey"] != null)
                {
                    user.isMustUseKey = int.Parse(request.Params["isMustUseKey"].ToString());
                }
                else
                {
                    user.isMustUseKey = 0;
                }
                // The logon name is checked before the password is encrypted or the key is
                // checked; a duplicate returns to "back" without saving.
                if (bapuserdao.IsExist(user.LOGON_NAME))
                {
                    form.Ctx.Put("error", string.Format("已存在登陆名为{0}的用户", user.LOGON_NAME));
                    form.Ctx.Put("haserror", "1");
                    return mapping.FindForward("back");
                }
                if (request.Params["user_pass"] != null)
                {
                    user.PASSWORD = CryptoString.Encrypt(request.Params["user_pass"]);
                }
                // Save runs only when CheckUserKey accepts the key for this user; otherwise
                // nothing is stored and an error is shown.
                if (bapuserdao.CheckUserKey(user.User_ID, user.UserKey))
                {
                    bapuserdao.Save(user);
                }
                else
                {
                    form.Ctx.Put("error", string.Format("此key已经注册给其他用户", user.LOGON_NAME));
                    form.Ctx.Put("haserror", "1");
                    return mapping.FindForward("back");
                }
                // Role links are written after Save so they use the saved user's User_ID; an empty
                // "roleids" value skips the update.
                if (request.Params["roleids"] != null)
                {
                    string roleIds = "";
                    roleIds = request.Params["roleids"].ToString();
                    if (roleIds != "")
                    {
                        new BAP_USER_ROLEDAO().Update(1, user.User_ID.ToString(), roleIds);
                    }
                }
                // Unlike the SSO entry, this audit line also records the raw posted role list.
                ezlogger.DataModify("BAP_USER,USER_ID=" + user.User_ID + "&NodeID=" + user.NodeID + "&GroupID=" + user.GroupID + "&NAME=" + user.NAME + "&PASSWORD=******" + "&LOGON_NAME=" + user.LOGON_NAME + "&TelePhone=" + user.TelePhone + "&RelationPerson=" + user.RelationPerson + "&url=" + user.Url + "&userKey=" + user.UserKey + "&Sex=" + user.Sex + "&RTXNumber=" + user.RTXNumber + "&user_rolelist=" + request.Params["roleids"], "", "BAP_USER", DataOpType.Create, user.User_ID.ToString());
                form.Ctx.Put("haserror", "0");
                return mapping.FindForward("back");
            }
            // InitLicense is called before userCount is read into the limit message.
            SecurityHelper.InitLicense();
            form.Ctx.Put("error", string.Format("用户数超过上限，您不能再创建用户！用户数上限为：" + SecurityHelper.userCount, new object[0]));
            form.Ctx.Put("haserror", "1");
            return mapping.FindForward("back");
        }
    }
}
