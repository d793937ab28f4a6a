/*
 * Copies one role's operation permissions onto another role in two requests. The first request has
 * no type parameter: it loads the candidate roles for the role given as id and renders the view
 * mapped as first. The follow-up request sends RoleID as a source,target pair and performs the
 * copy. In SSO mode the user-center web service is called first, and the local database is changed
 * only if that call returns true. Each outcome is reported to the success view as a text message
 * under flag.
 */
namespace SolraDex.User.Web.Controller
{
　　　　using System;
　　using System.Data;
   　　using System.Reflection;
　　using System.Web;
　　using System.Configuration;
　　using System.IO.Ports;
　　using SolraDex.ezWeb.Log;
　　using SolraDex.ezWeb.Action;
　　using SolraDex.ezWeb.Controller;
　　using SolraDex.User.Data;
　　using SolraDex.User.Web.SSOWebService;
　　using System.Collections;


    public class CopyRoleFunction : SolraDex.ezWeb.Controller.Action
    {
        public CopyRoleFunction()
        {
        }

        /// <summary>
        /// 找到要复制的角色所有的操作任务权限
        /// </summary>

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_ROLEDAO roleDAO = new BAP_ROLEDAO();
            System.Collections.IList list = null;
            //根据角色ID获得角色信息
            string roleid = request["id"] ?? "";
            // Kept as the text "true" or "false" because the view reads it and the branch below
            // compares it as a string.
            string SSOflag = "";
            
            if (new Controller.Root.LogonAction().CheckIsSSOMode())
            {
                SSOflag = "true";//单点登录开启
            }
            else
            {
                SSOflag = "false";//单点登陆关闭
            }
            //增加对业务系统的发布支持 编辑时请注意Role_Action　的区别
            //如果类型为空　表示首次请求　此时需要获取候选角色列表
            if (request["type"] == null)
            {
                //获得列表
                list = roleDAO.GetRoleListToCopy(roleid);

                //存储变量 供显示使用
                form.Ctx.Put("needCopyRoleId",roleid);
                // needCopyRoleId, objects and SSOFlag are the keys the first view reads to show
                // the candidate list.
                form.Ctx.Put("objects", list);
                form.Ctx.Put("SSOFlag",SSOflag);
                return mapping.FindForward("first");
            }
            //如果传递了复制id （CopyRoleID）　那么此时需要到数据库执行真正的更新
            else
            {
                // roleid is reused here, and it now holds the "source,target" pair rather than the
                // role being edited.
                roleid = request["RoleID"] ?? "";
                string msg = "";
                string fromRoleID;//源角色
                string toRoleID;//目标角色
                

                // Exactly two comma-separated parts are required. For example, "A,B" copies from A
                // to B, while "A" or "A,B,C" produces the parameter-error message and changes
                // nothing.
                if (roleid.Split(',').Length == 2)
                {
                    toRoleID = roleid.Split(',')[1];
                    fromRoleID = roleid.Split(',')[0];
                    if(SSOflag=="true")
                    {
                        //访问单点登陆相关库　获得单点登录库相关权限
                        UserCenterService UCService = new UserCenterService();
                        // A missing SSO_ServicePath setting leaves the service URL as an empty
                        // string.
                        UCService.Url = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"] ?? "";
                        // Both the service and the local DAO take the target first and the source
                        // second.
                        bool SSOsuccess = UCService.SSO_CopyRoleOpp(toRoleID, fromRoleID);
                        if(SSOsuccess)
                        {
                            //如果单点登陆库操作成功 则操作当前库
                            bool success = roleDAO.CopyRoleFunction(toRoleID, fromRoleID);
                            // This message shows that the SSO copy succeeded but the local write
                            // did not. The SSO-failure message below means the local database was
                            // never touched.
                            if (!success)
                                msg = "本地节点操作数据失败！";
                            else
                                msg = "保存成功！";
                        }
                        else
                            msg = "复制角色权限到sso库失败！";
                    }
                    else
                    {
                        //如果单点登陆关闭 直接操作数据库
                        bool success = roleDAO.CopyRoleFunction(toRoleID, fromRoleID);
                        if(success)
                            msg = "保存成功！";
                        else
                            msg = "本地操作数据失败！";
                    }
                }
                else
                    msg = "参数传递有误！";

                // Every branch of the copy request ends here, so the success view always receives
                // a message, even when the copy failed.
                form.Ctx.Put("flag",msg);
                return mapping.FindForward("success");
            }


        }
    }
}
