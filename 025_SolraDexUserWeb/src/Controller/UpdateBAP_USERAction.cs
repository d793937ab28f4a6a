/*
 * Handles the edit-user page against either the SSO user store or the local one, choosing by
 * whether session SSOLOGON is "Yes". Each path first picks the target user. With no actionUpdate
 * parameter it then shows the form; otherwise it applies the posted fields onto that user object
 * and saves it. The SSO path saves through UpdateSSOUser. The local path checks the logon name,
 * saves through BAP_USERDAO, stamps the password change time and rewrites the user's role links.
 * Both save paths log an audit entry pairing the stored record (before) with the edited one
 * (after), with the password masked.
 */
using System;
using System.Web;
using System.Collections;
using System.Web.SessionState;

using SolraDex.User.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using SolraDex.Security;

namespace SolraDex.User.Web.Controller
{
	/// <summary>
	/// Action run by the ezWeb controller; all work happens in Execute, and the only state kept
	/// between requests is the shared logger.
	/// </summary>
	public class UpdateBAP_USERAction : SolraDex.ezWeb.Controller.Action
	{
		/// <summary>
		/// Shared by every request; used only to write the before/after audit entry through
		/// DataModify.
		/// </summary>
		static IevLog ezlogger = LogManage.getLogger( typeof( UpdateBAP_USERAction ) );
		
		public UpdateBAP_USERAction()		
		{}

		/// <summary>
		/// Forwards to "first" to show the form, "back" after a save attempt (with haserror "0" or
		/// "1" in the context), and "error" when the target user cannot be loaded.
		/// </summary>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form , ActionMapping mapping )
		{
                // A missing session value converts to an empty string, so anything other than the
                // exact text "Yes" takes the local path further down.
                if ("Yes" == Convert.ToString(System.Web.HttpContext.Current.Session["SSOLOGON"]))
                {
                    form.Ctx.Put("action", "actionUpdate");
                    SSOBAP_USERDAO bap_userdao = new SSOBAP_USERDAO();
                    BAP_USER bap_user = new BAP_USER();
                    // op starts at "0" and becomes "1" only when the SSO save reports failure; it
                    // reaches the page as haserror.
                    bool updateMySelf = false;
                    // Created up front so the catch block always has a result object to mark as
                    // failed.
                    UserOption userOption = new UserOption();
                    String op = "0";
                    BAP_USER user = new BAP_USER();
                    string detail = "";
                    try
                    {
                        // When the posted User_ID matches the signed-in user, bap_user stays the
                        // blank BAP_USER created above. Otherwise the query-string id names the
                        // user to load, and with no id the request again counts as a self-edit.
                        if (request["User_ID"] == Convert.ToString(System.Web.HttpContext.Current.Session["User_ID"]))
                        {
                            updateMySelf = true;
                        }
                        else
                        {
                            if ((request.QueryString["id"] ?? "") != "")
                            {
                                bap_user = bap_userdao.GetBAP_USER(request.QueryString["id"]);
                            }
                            else
                            {
                                updateMySelf = true;

                            }
                        }
                        form.Ctx.Put("updateMySelf", updateMySelf);

                        // Remembers the tree node the request came from in session OPPNODE; a save
                        // below overwrites it with the edited user's stored node.
                        if ((request["CurrentNodeID"] ?? "") != "")
                            System.Web.HttpContext.Current.Session["OPPNODE"]
                                    = request["CurrentNodeID"] ?? "";

                        form.Ctx.Put("object", bap_user);
                        form.Ctx.Put("ssoFlag", "true");

                        string strNodeNameLst = "";
                        string userURL = "";
                        // No actionUpdate parameter means the form is being opened rather than
                        // posted. The referrer's query, the node names and the user URL are put in
                        // the context, and the form is shown.
                        if (request.Params["actionUpdate"] == null)
                        {
                            if (request.UrlReferrer != null)
                                form.Ctx.Put("historyquery", request.UrlReferrer.Query);
                            // GetBAP_USER can return null for an unknown id; that case goes to the
                            // error page before User_ID is read.
                            if (bap_user == null)
                                return mapping.FindForward("error");
                            strNodeNameLst = bap_userdao.GetNodeNameList(bap_user.User_ID.ToString());
                            form.Ctx.Put("strNodeNameLst", strNodeNameLst);

                            userURL = bap_userdao.GetUserUrl(bap_user.User_ID.ToString());
                            form.Ctx.Put("userURL", userURL);
                            return mapping.FindForward("first");
                        }
                        // user and bap_user are the same object, so every field set below also
                        // changes what was put in the context as "object".
                        user = bap_user;

                        // A posted User_ID sets the target, which also fills in the blank
                        // self-edit user. new Guid throws on malformed text, and the catch below
                        // reports that as a failed save.
                        if (request.Params["User_ID"] != null)
                            user.User_ID = new System.Guid(request.Params["User_ID"]);
                        // Reloads the stored record so the posted password can be compared with
                        // the stored one; if no record is found, nothing is updated.
                        BAP_USER tmpbap_user = bap_userdao.GetBAP_USER(user.User_ID.ToString());

                        if (tmpbap_user == null)
                        {
                            //tmpbap_user.PASSWORD 为sso密码
                            return mapping.FindForward("error");
                        }


                        // Each text field changes only when its parameter is present, so a field
                        // missing from the post keeps its loaded value.
                        if (request.Params["NAME"] != null)
                            user.NAME = request.Params["NAME"];
                        if (request.Params["TelePhone"] != null)
                            user.TelePhone = request.Params["TelePhone"];
                        if (request.Params["RelationPerson"] != null)
                            user.RelationPerson = request.Params["RelationPerson"];

                        string pwd = request.Params["user_pass"];
                        // A posted value equal to the stored PASSWORD is kept as is. Any other
                        // value goes through CryptoString.Encrypt, so resubmitting the stored
                        // value never encrypts it a second time.
                        if (pwd == tmpbap_user.PASSWORD)
                            user.PASSWORD = tmpbap_user.PASSWORD;
                        else
                            user.PASSWORD = CryptoString.Encrypt(request.Params["user_pass"]);

                        if (request.Params["LOGON_NAME"] != null)
                            user.LOGON_NAME = request.Params["LOGON_NAME"];
                        if (request.Params["GroupID"] != null)
                            user.GroupID = new System.Guid(request.Params["GroupID"]);

                        if (request.Params["userkey"] != null)
                            user.UserKey = request.Params["userkey"].ToString();

                        if (request.Params["userurl"] != null)
                            user.Url = request.Params["userurl"].ToString();

                        if (request.Params["userSex"] != null)
                            user.Sex = request.Params["userSex"].ToString();
                        // Parsed only when non-empty, so a blank field keeps the old number;
                        // non-numeric text throws and is caught below.
                        if (!string.IsNullOrEmpty(request.Params["RTXNumber"]))
                            user.RTXNumber = int.Parse(request.Params["RTXNumber"].ToString());

                        // Unlike the other fields, a missing isMustUseKey resets the value to 0
                        // instead of keeping the stored one.
                        if (request.Params["isMustUseKey"] != null)
                            user.isMustUseKey = int.Parse(request.Params["isMustUseKey"].ToString());
                        else
                        { user.isMustUseKey = 0; }

                        // A fresh read of the stored record supplies the "before" audit text and
                        // the node and location that the save keeps.
                        BAP_USER updateUser = bap_userdao.GetBAP_USER(user.User_ID.ToString());

                        // The password is always written as ****** so the audit text never holds
                        // it.
                        detail += "BAP_USER,USER_ID=" + updateUser.User_ID + "&NodeID=" + updateUser.NodeID + "&GroupID=" + updateUser.GroupID + "&NAME=" + updateUser.NAME + "&PASSWORD=" + "******" + "&LOGON_NAME=" + updateUser.LOGON_NAME + "&TelePhone=" + updateUser.TelePhone + "&RelationPerson=" + updateUser.RelationPerson + "&url=" + updateUser.Url + "&userKey=" + updateUser.UserKey + "&Sex=" + updateUser.Sex + "&RTXNumber=" + updateUser.RTXNumber;

                        if (request.Params["LocationID"] != null)
                        {
                            // Only the first of a comma-separated list is used, e.g. "a,b" gives
                            // a. This value is then replaced by the stored location whenever the
                            // stored record was found.
                            user.LocationID = new System.Guid(request.Params["LocationID"].ToString().Split(',')[0].ToString());
                        }

                        string roleID = "";
                        if (request.Params["roleids"] != null)
                            roleID = request["roleids"];
                        // Node and location always come from the stored record, so this form never
                        // moves a user to another node; session OPPNODE follows that node.
                        if (updateUser != null)
                        {
                            System.Web.HttpContext.Current.Session["OPPNODE"] = updateUser.NodeID;
                            user.NodeID = updateUser.NodeID;
                            user.LocationID = updateUser.LocationID;
                        }

                        #region 调用sso更新用户方法

                        // The acting user's id from session USER_ID is passed along with the
                        // edited user and the raw roleids string.
                        string userID = Convert.ToString(System.Web.HttpContext.Current.Session["USER_ID"]);
                        userOption = bap_userdao.UpdateSSOUser(user, roleID, userID);

                        #endregion
                    }
                    catch (Exception e)
                    {
                        // Any exception in the block above, such as a bad Guid or number, becomes
                        // a failed result with a fixed message. The request still reaches the
                        // audit entry and the "back" forward.
                        userOption.IsSuccess = false;
                        userOption.OpMess = "调用Websevice方法UpdateSSOUser出错";
                    }
                    // On failure the edited user goes back into the context with the error text,
                    // so the form redisplays the typed values.
                    if (!userOption.IsSuccess)
                    {
                        op = "1";
                        form.Ctx.Put("object", user);
                        form.Ctx.Put("error", string.Format("用户{0}编辑出错，错误信息为：{1}", user.LOGON_NAME, userOption.OpMess));
                    }
                    // On a save, historyquery comes from the posted form rather than the referrer,
                    // carrying the list query through the round trip.
                    form.Ctx.Put("historyquery", request["historyquery"]);

                    // The "after" text adds the posted role list. Both texts are logged whether or
                    // not the SSO save succeeded.
                    string detail1 = "BAP_USER,USER_ID=" + user.User_ID + "&NodeID=" + user.NodeID + "&GroupID=" + user.GroupID + "&NAME=" + user.NAME + "&PASSWORD=" + "******" + "&LOGON_NAME=" + user.LOGON_NAME + "&TelePhone=" + user.TelePhone + "&RelationPerson=" + user.RelationPerson + "&url=" + user.Url + "&userKey=" + user.UserKey + "&Sex=" + user.Sex + "&RTXNumber=" + user.RTXNumber + "&user_rolelist=" + request.Params["roleids"];

                    ezlogger.DataModify(detail1, detail, "BAP_USER", DataOpType.Update, user.User_ID.ToString());
                    form.Ctx.Put("haserror", op);
                    return mapping.FindForward("back");
                }
                else
                {

                    // Stays 0 when the password manager throws; the page receives a level either
                    // way.
                    int passwordSecurityLevel = 0;
                    try
                    {
                        passwordSecurityLevel = SolraDex.User.Web.User.PasswordManager.PasswordManager.getPasswordSecurityLevel();
                    }
                    catch (Exception e)
                    {
                    }
                    form.Ctx.Put("passwordSecurityLevel", passwordSecurityLevel);
                    bool updateMySelf = false;
                    string roleids = "";
                    HttpSessionState session = HttpContext.Current.Session;
                    // Starts from the signed-in user in session "User", so a self-edit works on
                    // that object; a query-string id replaces it with the loaded user.
                    BAP_USER bap_user = session["User"] as BAP_USER;
                    form.Ctx.Put("action", "actionUpdate");
                    form.Ctx.Put("datasource", new DataSource());
                    BAP_USERDAO bap_userdao = new BAP_USERDAO();
                    BAP_ROLEDAO bap_roledao = new BAP_ROLEDAO();
                    // All roles are loaded on every request, both when showing the form and when
                    // saving it.
                    System.Collections.IList roles = bap_roledao.GetBAP_ROLE();
                    form.Ctx.Put("roles", roles);
                    if (request["User_ID"] == Convert.ToString(session["User_ID"]))
                    {
                        updateMySelf = true;
                    }
                    else
                    {
                        if ((request.QueryString["id"] ?? "") != "")
                        {
                            bap_user = bap_userdao.GetBAP_USER(request.QueryString["id"]);
                        }
                        else
                        {
                            updateMySelf = true;
                        }
                    }
                    form.Ctx.Put("updateMySelf", updateMySelf);
                    form.Ctx.Put("object", bap_user);
                    form.Ctx.Put("ssoFlag", "false");
                    string userURL = "";
                    // Opening the form works as on the SSO path, except that the groups of the
                    // user's node are supplied instead of node names.
                    if (request.Params["actionUpdate"] == null)
                    {
                        if (request.UrlReferrer != null)
                            form.Ctx.Put("historyquery", request.UrlReferrer.Query);
                        if (bap_user == null)
                            return mapping.FindForward("error");
                        else
                        {
                            userURL = bap_userdao.GetUserUrl(bap_user.User_ID.ToString());
                            form.Ctx.Put("userURL", userURL);
                            form.Ctx.Put("groups", ListBAP_USERAction.NodeGroups(bap_user.NodeID));
                            return mapping.FindForward("first");
                        }
                    }
                    {
                        BAP_USER user = bap_user;
                        if (request.Params["User_ID"] != null)
                            user.User_ID = new System.Guid(request.Params["User_ID"]);
                        BAP_USER tmpbap_user = bap_userdao.GetBAP_USER(user.User_ID.ToString());
                        // A missing stored record sends the request to the error page. Otherwise
                        // the same field rules as the SSO path apply, including keeping a
                        // resubmitted stored password unencrypted.
                        if (tmpbap_user == null)
                            return mapping.FindForward("error");
                        else
                        {
                            if (request.Params["NAME"] != null)
                                user.NAME = request.Params["NAME"];
                            if (request.Params["TelePhone"] != null)
                                user.TelePhone = request.Params["TelePhone"];
                            if (request.Params["RelationPerson"] != null)
                                user.RelationPerson = request.Params["RelationPerson"];
                            string pwd = request.Params["user_pass"];
                            if (pwd == tmpbap_user.PASSWORD)
                                user.PASSWORD = tmpbap_user.PASSWORD;
                            else
                                user.PASSWORD = CryptoString.Encrypt(request.Params["user_pass"]);
                            if (request.Params["LOGON_NAME"] != null)
                                user.LOGON_NAME = request.Params["LOGON_NAME"];
                            if (request.Params["GroupID"] != null)
                                user.GroupID = new System.Guid(request.Params["GroupID"]);

                            if (request.Params["userkey"] != null)
                                user.UserKey = request.Params["userkey"].ToString();

                            if (request.Params["userurl"] != null)
                                user.Url = request.Params["userurl"].ToString();

                            if (request.Params["userSex"] != null)
                                user.Sex = request.Params["userSex"].ToString();
                            if (!string.IsNullOrEmpty(request.Params["RTXNumber"]))
                                user.RTXNumber = int.Parse(request.Params["RTXNumber"].ToString());

                            if (request.Params["isMustUseKey"] != null)
                            {
                                user.isMustUseKey = int.Parse(request.Params["isMustUseKey"].ToString());
                            }
                            else
                            {
                                user.isMustUseKey = 0;
                            }

                            // Read before the save so the "before" audit text shows the stored
                            // values.
                            BAP_USER updateUser = new BAP_USERDAO().GetBAP_USER(user.User_ID.ToString());


                            string detail = "BAP_USER,USER_ID=" + updateUser.User_ID + "&NodeID=" + updateUser.NodeID + "&GroupID=" + updateUser.GroupID + "&NAME=" + updateUser.NAME + "&PASSWORD=" + "******" + "&LOGON_NAME=" + updateUser.LOGON_NAME + "&TelePhone=" + updateUser.TelePhone + "&RelationPerson=" + updateUser.RelationPerson + "&url=" + updateUser.Url + "&userKey=" + updateUser.UserKey + "&Sex=" + updateUser.Sex + "&RTXNumber=" + updateUser.RTXNumber;

                            BAP_USERDAO dao = new BAP_USERDAO();
                            // When IsExist returns true for this logon name and id, the form comes
                            // back with the message and haserror "1", and nothing is saved.
                            if (dao.IsExist(user.LOGON_NAME, user.User_ID))
                            {
                                form.Ctx.Put("object", user);
                                form.Ctx.Put("error", string.Format("已存在登陆名为{0}的用户", user.LOGON_NAME));
                                form.Ctx.Put("haserror", "1");
                                return mapping.FindForward("back");
                            }
                            if (request.Params["roleids"] != null)
                                roleids = request["roleids"];

                            // Always true at this point, since a missing actionUpdate already
                            // returned above.
                            if (request.Params["actionUpdate"] != null)
                            {
                                string userID = request.Params["User_ID"] ?? "";
                                // Saves under the posted User_ID; bap_user then holds the returned
                                // record, whose User_ID addresses the timestamp update.
                                bap_user = bap_userdao.Update(user, userID);
                                string sql = @"
                                                            UPDATE BAP_USER SET 
                                                            PasswordUpdateTime = GETDATE() 
                                                            WHERE   BAP_USER.User_ID = '{0}' 
                                                            ";
                                sql = string.Format(sql, bap_user.User_ID.ToString());
                                // PasswordUpdateTime is stamped only when the posted password
                                // differed from the stored one. A failure of that statement is
                                // ignored and the save still counts as done.
                                if (pwd != tmpbap_user.PASSWORD)
                                try
                                {
                                    DataSource.ExecuteNonQuery(sql);
                                }
                                catch (Exception e)
                                { }
                                // Comma-separated ids are rejoined with '=' and stripped of
                                // separators at the ends, e.g. ",r1,r2," becomes "=r1=r2=" and
                                // then "r1=r2".
                                string roleList = request["roleids"] ?? "";
                                roleList = roleList.Replace(",", "=");
                                roleList = roleList.Trim('=');
                                // A non-empty list is handed to BAP_USER_ROLEDAO.Update with the
                                // value 2 and the posted User_ID.
                                if (roleList != "")
                                {
                                    BAP_USER_ROLEDAO userroledao = new BAP_USER_ROLEDAO();
                                    //删除用户和角色关系		


                                    //批量添加				
                                    userroledao.Update(2, userID, roleList);
                                }
                                else if (request["roleids"] != null)
                                {
                                    // A roleids that is posted but empty deletes every role of the
                                    // user; when roleids is absent, the roles are left alone.
                                    DataSource.ExecuteNonQuery(string.Format("delete from bap_user_role where user_id='{0}'", userID));
                                }

                                form.Ctx.Put("historyquery", request["historyquery"]);
                                string detail1 = "BAP_USER,USER_ID=" + user.User_ID + "&NodeID=" + user.NodeID + "&GroupID=" + user.GroupID + "&NAME=" + user.NAME + "&PASSWORD=" + "******" + "&LOGON_NAME=" + user.LOGON_NAME + "&TelePhone=" + user.TelePhone + "&RelationPerson=" + user.RelationPerson + "&url=" + user.Url + "&userKey=" + user.UserKey + "&Sex=" + user.Sex + "&RTXNumber=" + user.RTXNumber + "&user_rolelist=" + request.Params["roleids"];

                                ezlogger.DataModify(detail1, detail, "BAP_USER", DataOpType.Update, user.User_ID.ToString());
                                // "0" tells the page the save went through.
                                form.Ctx.Put("haserror", "0");
                                return mapping.FindForward("back");
                            }

                        }
                    }

                    return mapping.FindForward("error");
                }
		}//end of Execute()

	}
}
