/*
 * Deletes one or more roles given in the ids query value. When LogonAction reports SSO mode, the
 * user-center service's DeleteRole must succeed first; only then are the roles removed locally.
 * Otherwise the roles are deleted locally right away. A single id goes to BAP_ROLEDAO.Delete,
 * while a comma list is normalized by ToQuotedIdList for DeleteArray. After the delete, each id is
 * logged without its surrounding quotes.
 */
namespace SolraDex.User.Web.Controller
{
    using System;
    using System.Net;
    using System.Web;
    using System.Configuration;
    using SolraDex.ezWeb.Log;
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.User.Data;
    using SolraDex.User.Web.SSOWebService;

    public class DeleteBAP_ROLEAction : SolraDex.ezWeb.Controller.Action
    {
        private static SolraDex.ezWeb.Log.IevLog ezlogger = SolraDex.ezWeb.Log.LogManage.getLogger(typeof(DeleteBAP_ROLEAction));

        public DeleteBAP_ROLEAction()
        {
        }

        /// <summary>
        /// 根据ID删除角色信息（支持批量删除）
        /// </summary>
       

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Without any query string the action goes straight to error.
            if (request.QueryString.Count > 0)
            {
                //ready to delete
                BAP_ROLEDAO roleDAO  = new BAP_ROLEDAO();
                //2012-05-28  更改为支持批量删除,从前台传过来的已经是类似 "'6c4702cf-895f-45d8-b5fd-d4da33eee29a','1d9dca14-coe3-4a4e-96dc-w0d8d6d8698'" 这样的字符串
                string ids = request.QueryString["ids"];
                
                //判断请求是否单点登陆，是则调用单点登陆删除角色相关权限信息
                if (new Controller.Root.LogonAction().CheckIsSSOMode())
                {
                    UserCenterService UCService = new UserCenterService();//单点登陆接口
                    // SSO_ServicePath must be configured, because calling ToString on a missing
                    // setting throws.
                    string SSOServerPath = ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
                    // An empty proxy makes the service call go directly to SSO_ServicePath.
                    UCService.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                    UCService.Url = SSOServerPath;
                    // The service receives the raw ids string, quotes included.
                    bool successflag = UCService.DeleteRole(ids);
                    // If the remote delete fails, the action returns error before any local delete
                    // is attempted.
                    if (!successflag)
                        return mapping.FindForward("error");
                    else
                    {
                        if (ids.IndexOf(",") > 0)
                            roleDAO.DeleteArray(ToQuotedIdList(request.QueryString["ids"]));
                        else
                            roleDAO.Delete(request.QueryString["ids"]);
                    }
                }
                else
                {
                    //如果单点登陆关闭则按原操作
                    if (ids.IndexOf(",") > 0)
                        roleDAO.DeleteArray(ToQuotedIdList(request.QueryString["ids"]));
                    else
                        roleDAO.Delete(request.QueryString["ids"]);
                }
                // Runs after either path. Only leading and trailing quotes are trimmed, so "'a'"
                // is logged as Role_ID=a.
                string[] ArrGid = ids.Split(',');
                for (int i = 0; i < ArrGid.Length; i++)
                {

                    ezlogger.DataModify("", "BAP_ROLE," + "Role_ID=" + ArrGid[i].TrimStart('\'').TrimEnd('\''), "BAP_ROLE",
                   SolraDex.ezWeb.Log.DataOpType.DeleteData, ArrGid[i].TrimStart('\'').TrimEnd('\''));
                }
                return mapping.FindForward("success");
            }
            return mapping.FindForward("error");
        }

        /// <summary>
        /// Same normalization as in the group action: for example, " 'a', b" becomes "'a','b'".
        /// </summary>
        private static string ToQuotedIdList(string ids)
        {
            string[] parts = ids.Split(',');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = "'" + parts[i].Trim().Trim('\'').Replace("'", "''") + "'";
            return string.Join(",", parts);
        }
    }
}
