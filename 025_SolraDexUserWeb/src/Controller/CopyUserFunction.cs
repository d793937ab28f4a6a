/*
 * Copies one user's operation permissions to another user, using the same first-request and
 * follow-up request pattern as the role copy. On every request it also loads the picker data. In
 * SSO mode that is the node list from GetNodeList; otherwise it is all local users except the one
 * being copied. The follow-up request parses id as a source,target pair. In SSO mode only the
 * user-center service performs the copy, and it is also given the session user and CurrentNodeID.
 * Otherwise the local BAP_USERDAO does the copy. The result message goes to the success view as
 * flag.
 */
namespace SolraDex.User.Web.Controller
{
    using System;
    using System.Data;
    using System.Web;
    using System.Configuration;
    using System.IO.Ports;
    using SolraDex.ezWeb.Log;
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.User.Data;
    using SolraDex.User.Web.SSOWebService;
    using System.Collections;


    public class CopyUserFunction : SolraDex.ezWeb.Controller.Action
    {
        public CopyUserFunction()
        {
        }

        /// <summary>
        /// 找到要复制的用户所有的操作任务权限
        /// </summary>

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_USERDAO userDAO = new BAP_USERDAO();
            DataTable dt = null;
            //根据用户ID获得用户信息
            string userid = request["copyUserId"] ?? "";
            string currNodeID = request["CurrentNodeID"] ?? "";
            string SSOFlag = "";
            // The picker data is loaded before the type check, so it is present for both the first
            // and the follow-up request.
            if (new Controller.Root.LogonAction().CheckIsSSOMode())
            {
                SSOFlag = "true";//单点登录开启
                //如果单点登陆开启则加载权限跟角色树
                form.Ctx.Put("nodeList", GetNodeList());
            }
            else
            {
                dt = userDAO.GetUserList();
                // This is a DataTable.Select filter, and single quotes in the id are doubled so it
                // stays inside the string literal. For example, O'Neil becomes user_id<>'O''Neil',
                // which excludes the user being copied from the candidates.
                form.Ctx.Put("objects", dt.Select("user_id<>'" + userid.Replace("'", "''") + "'"));
                SSOFlag = "false";//单点登陆关闭
            }
            //增加对业务系统的发布支持 编辑时请注意Role_Action　的区别
            //如果类型为空　表示首次请求　此时需要获取候选角色列表
            if (request["type"] == null)
            {
                //存储变量 供显示使用
                form.Ctx.Put("UserID",userid);
                // CurrentNodeID is passed back to the view so the follow-up request can send it
                // again for the SSO call.
                form.Ctx.Put("CurrentNodeID", currNodeID);               
                form.Ctx.Put("SSOFlag",SSOFlag);
                return mapping.FindForward("first");
            }
            //如果传递了复制id （CopyRoleID）　那么此时需要到数据库执行真正的更新
            else
            {
                string id = request["id"] ?? "";
                string msg = "";
                string ToUserID;//目标
                string FromUserID;//源

                // Exactly two comma-separated parts are required: the first part is the source
                // user and the second is the target user.
                if (id.Split(',').Length == 2)
                {
                    ToUserID = id.Split(',')[1];
                    FromUserID = id.Split(',')[0];
                    // In SSO mode only the web service writes. Without SSO,
                    // BAP_USERDAO.SSO_CopyUserOpp is called with just the source and target.
                    if(SSOFlag=="true")
                    {
                        //访问单点登陆相关库　获得单点登录库相关权限
                        UserCenterService UCService = new UserCenterService();
                        UCService.Url = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
                        // Appending "" turns a missing USER_ID session value into an empty string
                        // instead of null.
                        string OppNodeID = System.Web.HttpContext.Current.Session["USER_ID"] + "";
                        bool SSOsuccess = UCService.SSO_CopyUserOpp(ToUserID, FromUserID, OppNodeID, currNodeID);
                        if(SSOsuccess)
                        {
                            msg = "保存成功！";
                        }
                        else
                            msg = "保存数据到sso库中失败！";
                    }
                    else
                    {
                        //如果单点登陆关闭 直接操作数据库
                        if(userDAO.SSO_CopyUserOpp(ToUserID, FromUserID))
                            msg = "保存成功！";
                        else
                            msg = "保存数据到本地库中失败！";
                    }
                }
                else msg = "参数不符合要求！";

                // Both modes, and the bad-parameter case, return through here with a message for
                // the success view.
                form.Ctx.Put("flag",msg);
                return mapping.FindForward("success");
            }


        }
        /// <summary>
        /// 获得角色树相关
        /// </summary>
        /// <returns></returns>
        public IList GetNodeList()
        {
            // Loads the systems available to the current session user. The DataTable.Select below
            // keeps only the rows whose sysnavurl equals the given page path.
            DataTable dt = new SolraDex.User.Data.SSOBAP_USERDAO().GET_USER_SYSTEM(System.Web.HttpContext.Current.Session["USER_ID"] + "");
            DataRow[] drr = dt.Select("sysnavurl='/xtgl/xtglIndex.do'");
            int i = drr.Length;
            System.Collections.IList objList = new System.Collections.ArrayList();
            // The matching rows are copied into an ArrayList because the view receives nodeList as
            // an IList. If nothing matches, the list is empty.
            for (int count = 0; count < i; count++)
            {
                objList.Add(drr[count]);
            }
            return objList;

        }
    }
}
