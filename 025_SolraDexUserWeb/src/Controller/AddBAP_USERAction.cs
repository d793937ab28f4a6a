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
        private static IevLog ezlogger = LogManage.getLogger(typeof(AddBAP_USERAction));

        public AddBAP_USERAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            if (SecurityHelper.CanCreateUser())
            {
                string str;
                string str2;
                if (new LogonAction().CheckIsSSOMode())
                {
                    BAP_USER bap_user = new BAP_USER {
                        NodeID = new Guid(HttpContext.Current.Session["NODE_ID"].ToString())
                    };
                    SSOBAP_USERDAO ssobap_userdao = new SSOBAP_USERDAO();
                    string role_guid = "";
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
                    HttpContext.Current.Session["OPPNODE"] = bap_user.NodeID.ToString();
                    form.Ctx.Put("object", bap_user);
                    form.Ctx.Put("action", "actionAdd");
                    form.Ctx.Put("datasource", new SolraDex.User.DataSource());
                    form.Ctx.Put("groups", ListBAP_USERAction.NodeGroups(bap_user.NodeID));
                    form.Ctx.Put("ssoFlag", "true");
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
                    if (!string.IsNullOrEmpty(request.Params["RTXNumber"]))
                    {
                        bap_user.RTXNumber = int.Parse(request.Params["RTXNumber"].ToString());
                    }
                    if (request.Params["user_pass"] != null)
                    {
                        bap_user.PASSWORD = CryptoString.Encrypt(request.Params["user_pass"]);
                    }
                    if (request.Params["roleids"] != null)
                    {
                        role_guid = request["roleids"];
                    }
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
                    string str5 = string.Concat(new object[] { HttpContext.Current.Session["USER_ID"] });
                    UserOption option = new UserOption {
                        IsSuccess = true
                    };
                    string str6 = "0";
                    try
                    {
                        BAP_USER bap_user2 = ssobap_userdao.AddSSOUser(bap_user, role_guid, str5);
                        if (bap_user2 == null)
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
                        str6 = "1";
                        form.Ctx.Put("error", string.Format("新建用户出错，错误信息为：{0}", option.OpMess));
                    }
                    str = "BAP_USER,USER_ID=" + bap_user.User_ID + "&NodeID=" + bap_user.NodeID + "&GroupID=" + bap_user.GroupID + "&NAME=" + bap_user.NAME + "&PASSWORD=******" + "&LOGON_NAME=" + bap_user.LOGON_NAME + "&TelePhone=" + bap_user.TelePhone + "&RelationPerson=" + bap_user.RelationPerson + "&url=" + bap_user.Url + "&userKey=" + bap_user.UserKey + "&Sex=" + bap_user.Sex + "&RTXNumber=" + bap_user.RTXNumber;
                    ezlogger.DataModify(str, "", "BAP_USER", DataOpType.Create, bap_user.User_ID.ToString());
                    form.Ctx.Put("haserror", str6);
                    return mapping.FindForward("back");
                }
                BAP_USER o = new BAP_USER {
                    NodeID = new Guid(HttpContext.Current.Session["NODE_ID"].ToString())
                };
                BAP_USERDAO bapuserdao = new BAP_USERDAO();
                if ((request["CurrentGroupID"] ?? "") != "")
                {
                    o.GroupID = new Guid(request["CurrentGroupID"] ?? "");
                }
                form.Ctx.Put("object", o);
                form.Ctx.Put("action", "actionAdd");
                form.Ctx.Put("datasource", new SolraDex.User.DataSource());
                form.Ctx.Put("groups", ListBAP_USERAction.NodeGroups(o.NodeID));
                IList list = new BAP_ROLEDAO().GetBAP_ROLE();
                form.Ctx.Put("roles", list);
                form.Ctx.Put("ssoFlag", "false");
                if (request.Params["actionAdd"] == null)
                {
                    return mapping.FindForward("first");
                }
                if (request.Params["NAME"] != null)
                {
                    o.NAME = request.Params["NAME"];
                }
                if (request.Params["LOGON_NAME"] != null)
                {
                    o.LOGON_NAME = request.Params["LOGON_NAME"];
                }
                if (request.Params["RelationPerson"] != null)
                {
                    o.RelationPerson = request.Params["RelationPerson"];
                }
                if (request.Params["TELEPHONE"] != null)
                {
                    o.TelePhone = request.Params["TELEPHONE"];
                }
                if (request.Params["GroupID"] != null)
                {
                    o.GroupID = new Guid(request.Params["GroupID"]);
                }
                if (request.Params["userkey"] != null)
                {
                    o.UserKey = request.Params["userkey"].ToString();
                }
                if (request.Params["userurl"] != null)
                {
                    o.Url = request.Params["userurl"].ToString();
                }
                if (request.Params["userSex"] != null)
                {
                    o.Sex = request.Params["userSex"].ToString();
                }
                if (!string.IsNullOrEmpty(request.Params["RTXNumber"]))
                {
                    o.RTXNumber = int.Parse(request.Params["RTXNumber"].ToString());
                }
                if (request.Params["isMustUseKey"] != null)
                {
                    o.isMustUseKey = int.Parse(request.Params["isMustUseKey"].ToString());
                }
                else
                {
                    o.isMustUseKey = 0;
                }
                if (bapuserdao.IsExist(o.LOGON_NAME))
                {
                    form.Ctx.Put("error", string.Format("已存在登陆名为{0}的用户", o.LOGON_NAME));
                    form.Ctx.Put("haserror", "1");
                    return mapping.FindForward("back");
                }
                if (request.Params["user_pass"] != null)
                {
                    o.PASSWORD = CryptoString.Encrypt(request.Params["user_pass"]);
                }
                if (bapuserdao.CheckUserKey(o.User_ID, o.UserKey))
                {
                    bapuserdao.Save(o);
                }
                else
                {
                    form.Ctx.Put("error", string.Format("此key已经注册给其他用户", o.LOGON_NAME));
                    form.Ctx.Put("haserror", "1");
                    return mapping.FindForward("back");
                }
                if (request.Params["roleids"] != null)
                {
                    string str4 = "";
                    str4 = request.Params["roleids"].ToString();
                    if (str4 != "")
                    {
                        new BAP_USER_ROLEDAO().Update(1, o.User_ID.ToString(), str4);
                    }
                }
                str2 = "BAP_USER,USER_ID=" + o.User_ID + "&NodeID=" + o.NodeID + "&GroupID=" + o.GroupID + "&NAME=" + o.NAME + "&PASSWORD=******" + "&LOGON_NAME=" + o.LOGON_NAME + "&TelePhone=" + o.TelePhone + "&RelationPerson=" + o.RelationPerson + "&url=" + o.Url + "&userKey=" + o.UserKey + "&Sex=" + o.Sex + "&RTXNumber=" + o.RTXNumber + "&user_rolelist=" + request.Params["roleids"];
                ezlogger.DataModify(str2, "", "BAP_USER", DataOpType.Create, o.User_ID.ToString());
                form.Ctx.Put("haserror", "0");
                return mapping.FindForward("back");
            }
            SecurityHelper.InitLicense();
            form.Ctx.Put("error", string.Format("用户数超过上限，您不能再创建用户！用户数上限为：" + SecurityHelper.userCount, new object[0]));
            form.Ctx.Put("haserror", "1");
            return mapping.FindForward("back");
        }
    }
}
