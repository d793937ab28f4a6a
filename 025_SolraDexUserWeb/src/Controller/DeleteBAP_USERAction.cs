/*
 * Deletes one or more users given in the ids query value. In SSO mode, the first id's user is
 * loaded to get its NodeID. SSOBAP_USERDAO.DeleteSSOUser then receives the raw ids, that node, the
 * session user and LocationID, and its result decides the forward. Without SSO, the local DAO
 * deletes a single id or a rebuilt quoted list. Every successful delete logs each id as received.
 */
namespace SolraDex.User.Web.Controller
{
    using System;
    using System.Web;
    using SolraDex.ezWeb.Log;
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.User.Data;
    public class DeleteBAP_USERAction : SolraDex.ezWeb.Controller.Action
    {
        private static IevLog ezlogger = LogManage.getLogger(typeof(DeleteBAP_USERAction));

        public DeleteBAP_USERAction()
        {
        }

        /// <summary>
 
        /// 根据ID删除用户（支持批量删除）
 
        /// </summary>


        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The SSO branch does not check QueryString.Count, so ids must be present or the
            // IndexOf call throws.
            if (new Controller.Root.LogonAction().CheckIsSSOMode())
            {
                string oppData = request.QueryString["ids"];//'28' 这样的字符串

                #region 获取操作用户所属节点,用于权限控制 2009-08-07 用于收藏夹单点登录所需相关信息
                string OpptoNodeList = "";
                //ready to delete 
                SSOBAP_USERDAO userDAO = new SSOBAP_USERDAO();

                BAP_USER oppUser = new BAP_USER();

                // The first user in the list provides the node used for the whole batch.
                if (oppData.IndexOf(",") > 0)
                {
                    string oppData_=oppData.Split(',')[0].Replace("'","");
                    oppUser = userDAO.GetBAP_USER(oppData_.Trim());
                }
                else
                {
                    oppUser = userDAO.GetBAP_USER(oppData.Replace("'", "").Trim());
                }

                // If the user cannot be found, the action returns error before anything is
                // deleted.
                if (oppUser == null)
                    return mapping.FindForward("error");
                else
                    OpptoNodeList = oppUser.NodeID.ToString();
                string currUserid = System.Web.HttpContext.Current.Session["USER_ID"] + "";
                string locationUserID = request["LocationID"] ?? "";
                bool flag = userDAO.DeleteSSOUser(oppData, OpptoNodeList, currUserid, locationUserID);
                #endregion
                // OPPNODE is written to the session before the delete result is checked, so it is
                // set even when the delete fails.
                System.Web.HttpContext.Current.Session["OPPNODE"] = OpptoNodeList;
                {
                    if (flag)
                    {
                        string[] ArrGid = oppData.Split(',');
                        for (int i = 0; i < ArrGid.Length; i++)
                        {

                            // Ids are logged as received, keeping their quotes.
                            ezlogger.DataModify("", "BAP_USER," + "USER_ID=" + ArrGid[i], "BAP_USER",
                           SolraDex.ezWeb.Log.DataOpType.DeleteData, ArrGid[i].ToString());
                        }
                        return mapping.FindForward("success");
                    }
                    else
                        return mapping.FindForward("error");
                }

            }
            else
            {
                 if (request.QueryString.Count > 0)
                {
                    //ready to delete
                    BAP_USERDAO userDAO = new BAP_USERDAO();
                    //2012-05-28  更改为支持批量删除,从前台传过来的已经是类似 "'6c4702cf-895f-45d8-b5fd-d4da33eee29a','1d9dca14-coe3-4a4e-96dc-w0d8d6d8698'" 这样的字符串
                     string oppData = request.QueryString["ids"];
                     // Each part is trimmed of spaces and outer quotes, inner quotes are doubled,
                     // and the part is rewrapped with a trailing comma.
                     if (oppData.IndexOf(",") > 0)
                     {
                         string s = "";
                         string[] strId = oppData.Split(',');
                         for (int i = 0; i < strId.Length; i++)
                             s = s + "\'" + strId[i].ToString().Trim().Trim('\'').Replace("'", "''") + "\',";
                        
                         // Drops the last comma, so "'a', b" becomes "'a','b'," and then
                         // "'a','b'".
                         s = s.Substring(0, s.Length - 1);
                         userDAO.DeleteArray(s);
                     }
                     else
                         userDAO.Delete(request.QueryString["ids"]);

                    string[] ArrGid = oppData.Split(',');
                    for (int i = 0; i < ArrGid.Length; i++)
                    {

                        // Logged ids keep their original quotes.
                        ezlogger.DataModify("", "BAP_USER," + "USER_ID=" + ArrGid[i], "BAP_USER",
                       SolraDex.ezWeb.Log.DataOpType.DeleteData, ArrGid[i].ToString());
                    }
                return mapping.FindForward("success");
                }
            }
            // This is reached only when, without SSO, the request has no query string.
            return mapping.FindForward("error");
        }
    }
}
