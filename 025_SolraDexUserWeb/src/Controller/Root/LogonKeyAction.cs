/*
 * Logs a user in with a CA key. The posted name and password are checked by a CA web service, or,
 * when that check is switched off, the name itself is used as the key. The key is then resolved to
 * a BAP_USER in one of three ways: directly, through an SSO hand-off carried in the session or a
 * cookie, or by redirecting to the user's own location site. The user, node, role and templates
 * are then stored in the session. Every failure clears the session, renders KeyLogon.htm into "ct"
 * with an error and forwards to "first"; a batch dispatch forwards to "third", and a full logon
 * ends in "success".
 */
using System;
using System.Collections;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Web.Security;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb.Log;
using SolraDex.User.Data;
using SolraDex.User.Web.BJCAUserService;

using log4net;
using NVelocity;
using NVelocity.App;
using NVelocity.Runtime;
using SolraDex.ezWeb.Util;

namespace SolraDex.User.Web.Controller.Root
{
    /// <summary>
    /// 功能：实现CAKEY登录逻辑。
    /// </summary>
    public class LogonKeyAction : SolraDex.ezWeb.Controller.Action
    {
        public LogonKeyAction()
            : base()
        {
        }

        /// <summary>
        /// The main keys are set to null first, and then the whole session is emptied; cookies are
        /// left alone.
        /// </summary>
        public void Clear()
        {
            HttpContext.Current.Session["User"] = null;
            HttpContext.Current.Session["USER_ID"] = null;
            HttpContext.Current.Session["ROLE_ID"] = null;
            HttpContext.Current.Session["NavTree"] = null;
            HttpContext.Current.Session.Clear();
        }
        /// <summary>
        /// 处理登录逻辑
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string USER = "user";
            string PASSWORD = "password";
            string REMEMBER = "remember";
            // This template is rendered into "ct" each time the action returns to "first".
            string resource_dir = "/modules/user/view/Root/KeyLogon.htm";
            string html = null;
            // A "clear" request logs out: the remember cookie is emptied, the user and password
            // cookies are dropped from the response, and the session is cleared.
            if (request["clear"] != null)
            {
                if (response.Cookies[REMEMBER] != null)
                    response.Cookies[REMEMBER].Value = null;
                response.Cookies.Remove(USER);
                response.Cookies.Remove(PASSWORD);
                Clear();
                html = VelocityHelper.Evaluate(form.Ctx, resource_dir);
                form.Ctx.Put("ct", html);
                return mapping.FindForward("first");
            }
            else
            {
                string userName;
                string akey = null;

                // Both parameters must be present; otherwise the final else only shows the form,
                // and the session is left as it is.
                if (request["UserName"] != null && request["Password"] != null)
                {
                    userName = ((string)request["UserName"]);
                    akey = ((string)request["Password"]).ToString();
                    // Only an empty user name is rejected here; the password may be empty.
                    if (userName == null || userName == "")
                    {
                        Clear();
                        form.Ctx.Put("error", "CA Key不正确");
                        html = VelocityHelper.Evaluate(form.Ctx, resource_dir);
                        form.Ctx.Put("ct", html);
                        return mapping.FindForward("first");
                    }
                    string userkey = "";
                    string CAAuthentification = "";
                    try
                    {
                        // A missing or unreadable CA_Authentification setting becomes "". Like
                        // "true" in any case, that turns the remote check on; any other value,
                        // such as "false", takes the user name as the key.
                        CAAuthentification = ConfigurationManager.AppSettings["CA_Authentification"] ?? "";
                    }
                    catch { }
                    if (CAAuthentification == "" || CAAuthentification.ToLower() == "true")
                    {
                        UserService userservise = new UserService();
                        string CA_ServicePath = ConfigurationManager.AppSettings["CA_ServicePath"] ?? "";


                        userservise.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                        userservise.Url = CA_ServicePath;
                        // The service answers with the user key; "0" or "" means the key was
                        // refused, as both checks below assume.
                        userkey = userservise.getAuthorityByUsernameAndPw(userName, akey);
                    }
                    else
                    {
                        userkey = userName;
                    }

                    BAP_USERDAO_EXT userDAO = new BAP_USERDAO_EXT();
                    BAP_USER user = null;

                    // A batch dispatch needs both actionLogon and dispatchType. It returns to
                    // "third" before the refused-key check, carrying the batch id as "request", or
                    // "" when nothing matched.
                    if ((request["actionLogon"] ?? "") != "" && (request["dispatchType"] ?? "") != "")
                    {
                        string oppBatchID = "";
                        if (userkey == "0" || userkey == "")
                        {
                            oppBatchID = "";
                        }
                        else
                        {
                            string pmSql = "";
                            // The query joins users to the batch table on the user's group and
                            // keeps rows for this key with BState '1' and MeetType '01'; only the
                            // first row is used.
                            pmSql = " select * from bap_user  inner join bjqebatch on  bap_user.groupid=bjqebatch.usergroup where UserKey='" + userkey.Replace("'", "''") + "' and BState='1' and MeetType='01'";
                            DataTable pmDT = DataSource.ExecuteQuery(pmSql);


                            if (pmDT.Rows.Count > 0)
                            {
                                // This path stores only USER, USER_ID, ROLE and Is270; NODE_ID and
                                // the other logon keys are not set.
                                user = userDAO.CheckUser(pmDT.Rows[0]["Logon_Name"].ToString());
                                HttpContext.Current.Session["USER"] = user;
                                HttpContext.Current.Session["USER_ID"] = user.User_ID;
                                HttpContext.Current.Session["ROLE"] = user.Role;
                                HttpContext.Current.Session["Is270"] = "True";
                                oppBatchID = pmDT.Rows[0]["BatchID"].ToString();
                            }
                        }
                        form.Ctx.Put("request", oppBatchID);

                        return mapping.FindForward("third");
                    }
                    if (userkey == "0" || userkey == "")
                    {
                        Clear();

                        html = VelocityHelper.Evaluate(form.Ctx, resource_dir);
                        form.Ctx.Put("ct", html);
                        form.Ctx.Put("error", "CA Key验证未通过");
                        return mapping.FindForward("first");
                    }
                    bool IsSSOFlag = false;
                    // Besides the result, SSO mode switches the shared DAO to IsSSO, so the later
                    // user lookups go through the SSO data.
                    if (CheckIsSSOMode(userkey))
                    {
                        IsSSOFlag = true;
                        userDAO.IsSSO = true;
                    }
                    bool actionLogonFlage = false;
                    // An explicit logon is either a posted actionLogon, or no actionLogon together
                    // with a remember cookie whose value is "true".
                    if ((((request["actionLogon"] ?? "") == "") && (request.Cookies[REMEMBER] != null) && (request.Cookies[REMEMBER].Value == "true")))
                    {
                        actionLogonFlage = true;
                    }
                    else if ((request["actionLogon"] ?? "") != "")
                    {
                        actionLogonFlage = true;
                    }

                    //重定向过来的，重新登录过的
                    HttpCookie EnterIntoCookie = request.Cookies["SSO_ENTERINTO"];
                    // The SSO hand-off runs when the session holds SSO_ENTERINTO, or when an
                    // SSO_ENTERINTO cookie exists in SSO mode without an explicit logon.
                    if (((EnterIntoCookie != null) && (IsSSOFlag) && (!actionLogonFlage))
                        ||
                        HttpContext.Current.Session["SSO_ENTERINTO"] != null)
                    {

                        string rcSSOkey = "";
                        string CAkey = "";
                        string systemUrl = "";
                        string nodeId = "";
                        string ticket = "";
                        string time = "";
                        string openType = string.Empty;
                        // The session value is "nodeId,ssoKey,systemUrl,openType". It is removed
                        // before use, so it works only once, and fewer than four parts makes the
                        // indexing throw.
                        if (HttpContext.Current.Session["SSO_ENTERINTO"] != null)
                        {
                            string entrnrInfo = "";
                            entrnrInfo = HttpContext.Current.Session["SSO_ENTERINTO"].ToString();
                            HttpContext.Current.Session.Remove("SSO_ENTERINTO");
                            string[] CodeInfoArray = entrnrInfo.Split(',');
                            nodeId = CodeInfoArray[0].ToString();
                            rcSSOkey = CodeInfoArray[1].ToString();
                            systemUrl = CodeInfoArray[2].ToString();
                            openType = CodeInfoArray[3].ToString();
                        }
                        else
                        {
                            rcSSOkey = EnterIntoCookie.Values["SSOKEY"];
                            CAkey = EnterIntoCookie.Values["CAkey"];
                            systemUrl = EnterIntoCookie.Values["systemUrl"];
                            nodeId = EnterIntoCookie.Values["NODEID"];
                            ticket = EnterIntoCookie.Values["ticket"];
                            time = EnterIntoCookie.Values["time"];

                            // The cookie is sent back already expired so the browser drops it; in
                            // this path openType stays empty.
                            DateTime Invalide_time = System.DateTime.Now;
                            EnterIntoCookie.Expires = Invalide_time;
                            System.Web.HttpContext.Current.Response.AppendCookie(EnterIntoCookie);
                        }

                        // Both the SSO key and the node id are needed to look up the user; if
                        // either is missing, the logon fails with a read error.
                        if ((rcSSOkey ?? "") != "" && (nodeId ?? "") != "")
                        {
                            user = userDAO.CheckSSoUserID(nodeId, rcSSOkey, openType);
                            if (user != null)
                            {
                                // A non-empty systemUrl is saved as EnterIndex.
                                if ((systemUrl ?? "") != "")
                                    System.Web.HttpContext.Current.Session["EnterIndex"] = systemUrl;
                            }
                            else
                            {
                                Clear();

                                form.Ctx.Put("error", "SSO验证出错,请重新登录");
                                html = VelocityHelper.Evaluate(form.Ctx, resource_dir);
                                form.Ctx.Put("ct", html);
                                return mapping.FindForward("first");
                            }
                        }
                        else
                        {
                            Clear();

                            form.Ctx.Put("error", "读取SSOkey出错,请重新登录");
                            html = VelocityHelper.Evaluate(form.Ctx, resource_dir);
                            form.Ctx.Put("ct", html);
                            return mapping.FindForward("first");
                        }
                    }
                    else
                    {
                        // just in case--
                        if (request["clear"] != null)
                        {
                            if (response.Cookies[REMEMBER] != null)
                                response.Cookies[REMEMBER].Value = null;
                            response.Cookies.Remove(USER);
                            response.Cookies.Remove(PASSWORD);
                            Clear();
                            html = VelocityHelper.Evaluate(form.Ctx, resource_dir);
                            form.Ctx.Put("ct", html);
                            return mapping.FindForward("first");
                        }
                        // With no actionLogon and no remember cookie set to "true", the login page
                        // is shown again instead of logging in.
                        if ((((request["actionLogon"] ?? "") == "") && (request.Cookies[REMEMBER] != null) && (request.Cookies[REMEMBER].Value == "true")))
                        {
                            userName = request.Cookies[USER].Value;
                            akey = request.Cookies[PASSWORD].Value;
                        }
                        else if ((request["actionLogon"] ?? "") == "")
                        {
                            Clear();

                            html = VelocityHelper.Evaluate(form.Ctx, resource_dir);
                            form.Ctx.Put("ct", html);
                            return mapping.FindForward("first");
                        }
                        // The user is looked up by the CA key, not by the posted name.
                        user = userDAO.CheckUserByUserkey(userkey);
                        if (user == null)
                        {
                            if (IsSSOFlag)
                            {
                                IList userlist = userDAO.CASSO_CheckUser(userkey);

                                if (userlist != null)
                                {
                                    int i = int.Parse("0");
                                    string ssonodeid = ((DataRow)userlist[i])["nodeid"].ToString();
                                    string ssolocationurl = ((DataRow)userlist[i])["locationurl"].ToString();
                                    string sso_SSOKey = ((DataRow)userlist[i])["SSOKey"].ToString();
                                    string ssolocationid = ((DataRow)userlist[i])["locationid"].ToString();

                                    if (ssolocationurl.IndexOf("http://", 0) >= 0)
                                    {
                                        string redireUrl = ssolocationurl + "/Default.aspx?SSOKEY=" + sso_SSOKey + "&nodeid=" + ssonodeid + "&locationid=" + ssolocationid;
                                        System.Web.HttpContext.Current.Session.Clear();
                                        response.Redirect(redireUrl);
                                    }
                                    else
                                    {
                                        string redireUrl = "http://" + ssolocationurl + "/Default.aspx?SSOKEY=" + sso_SSOKey + "&nodeid=" + ssonodeid + "&locationid=" + ssolocationid;
                                        System.Web.HttpContext.Current.Session.Clear();
                                        response.Redirect(redireUrl);
                                    }
                                }
                            }
                            // This point is reached when no redirect was issued, for example when
                            // not in SSO mode or when the central lookup returned null.
                            Clear();

                            form.Ctx.Put("error", "登录的用户不存在");
                            html = VelocityHelper.Evaluate(form.Ctx, resource_dir);
                            form.Ctx.Put("ct", html);
                            return mapping.FindForward("first");
                        }
                    }

                    // In SSO mode, the systems from outside nodes are stored, and SSOLOGON is set
                    // to "Yes", only when that list is not null.
                    if (IsSSOFlag)
                    {
                        IList usersystemlist = userDAO.Get_OutnodeSystem(user.User_ID, user.NodeID, user.LocationID);
                        if (usersystemlist != null)
                        {
                            System.Web.HttpContext.Current.Session["OUTG_SystemList"] = usersystemlist;
                            if (System.Web.HttpContext.Current.Session["SSOLOGON"] != null)
                                System.Web.HttpContext.Current.Session.Remove("SSOLOGON");
                            System.Web.HttpContext.Current.Session["SSOLOGON"] = "Yes";
                        }
                    }

                    // NODE_ID and LOCATION_ID stored here are what the group and role actions read
                    // later.
                    HttpContext.Current.Session["USER"] = user;
                    HttpContext.Current.Session["USER_ID"] = user.User_ID;
                    HttpContext.Current.Session["NODE_ID"] = user.NodeID;
                    HttpContext.Current.Session["USER_NAME"] = user.NAME;
                    HttpContext.Current.Session["LOCATION_ID"] = user.LocationID;
                    //将登录的单位信息保存在session中
                    HttpContext.Current.Session["Node"] = user.Node;
                    System.Collections.ArrayList TemplateOfUser = new System.Collections.ArrayList();
                    Input_Template it = new Input_Template();
                    // SaveTemplateOfUser fills the list passed by ref, which is then kept in the
                    // session.
                    it.SaveTemplateOfUser(user.User_ID.ToString(), ref TemplateOfUser);
                    HttpContext.Current.Session["TemplateOfUser"] = TemplateOfUser;
                    HttpContext.Current.Session["NodeFullName"] = user.Node["FullName"];

                    HttpContext.Current.Session["ROLE"] = user.Role;
                    // user.Role must be non-null; otherwise reading ROLE_ID throws, after part of
                    // the session has already been filled.
                    HttpContext.Current.Session["ROLE_ID"] = user.Role.ROLE_ID;

                    // With actionRemember set, the response gets a "true" remember cookie, the
                    // logon name and the stored password, the last one as HttpOnly. These are the
                    // cookies the remember checks above read.
                    if (request["actionRemember"] != null)
                    {
                        HttpCookie cookie = new HttpCookie(REMEMBER, "true");
                        cookie.Expires = new DateTime(2010, 1, 1);
                        response.Cookies.Add(cookie);
                        cookie = new HttpCookie(USER, user.LOGON_NAME);
                        cookie.Expires = new DateTime(2010, 1, 1);
                        response.Cookies.Add(cookie);
                        cookie = new HttpCookie(PASSWORD, user.PASSWORD);
                        cookie.HttpOnly = true;
                        cookie.Expires = new DateTime(2010, 1, 1);
                        response.Cookies.Add(cookie);
                    }

                    // Per-user setup runs last; if PageSize is missing it throws after the session
                    // has already been filled.
                    InitPerUserContext();
                }
                else
                {
                    html = VelocityHelper.Evaluate(form.Ctx, resource_dir);
                    form.Ctx.Put("ct", html);

                    return mapping.FindForward("first");
                }
                return mapping.FindForward("success");
            }
        }

        /// <summary>
        /// 初始化每个用户的上下文。
        /// </summary>
        private void InitPerUserContext()
        {
            // The same PageSize setting is copied into two session keys; if it is missing or
            // empty, an ApplicationException is thrown.
            if ((System.Configuration.ConfigurationSettings.AppSettings["PageSize"] ?? "") != "")
            {
                HttpContext.Current.Session["PAGE_SIZE"] = System.Configuration.ConfigurationSettings.AppSettings["PageSize"];
                HttpContext.Current.Session["PageSize"] = System.Configuration.ConfigurationSettings.AppSettings["PageSize"];
            }
            else
            {
                throw new ApplicationException("read config error: not set PageSize");
            }

        }


        /// <summary>
        /// 判断是否集中通信版方式.
        /// </summary>
        /// <returns>是否集中通信版方式</returns>
        private bool CheckIsSSOMode(string userKeyName)
        {
            // The result is false unless SSO_Authentification equals "true" in any case. In that
            // case it is true when the key is unknown locally, or when it is known and
            // CASSO_CheckUser returns a list. For example, a setting of "True" with the user found
            // and the list null gives false.
            bool isSO = false;
            string SSO_Authentification = ConfigurationManager.AppSettings["SSO_Authentification"] + string.Empty;
            if (SSO_Authentification.ToLower() == "true")
            {
                BAP_USERDAO_EXT userDAO = new BAP_USERDAO_EXT();
                userDAO.IsSSO = true;
                BAP_USER user = userDAO.CheckUserByUserkey(userKeyName);
                if (user != null)
                {
                    IList userlist = userDAO.CASSO_CheckUser(userKeyName);
                    if (userlist != null)
                    {
                        isSO = true;
                    }
                }
                else
                {
                    isSO = true;
                }
            }
            return isSO;
        }

    }
}
