/*
 * Builds the address of the user-management page on another SSO node and puts it in the form
 * context as "ssourl". It asks the UserCenterService web service, at the AppSettings
 * "SSO_ServicePath" URL, for the session user's systems. It then picks the row matching
 * CurrentNodeID and LocationID and appends the id, that row's ssokey, the node and the location to
 * its locationurl. The chosen node ID is remembered in session "OPPNODE".
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.User.Web.Controller
{
	/// <summary>
	/// SSOUserManage 的摘要说明。
	/// </summary>
	internal class SSOUserManage:Action
	{
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            SSOWebService.UserCenterService wc = new SolraDex.User.Web.SSOWebService.UserCenterService();
            string url = ConfigurationSettings.AppSettings["SSO_ServicePath"] ?? "";
            // The empty proxy makes the service call go direct instead of through the machine's
            // default proxy.
            wc.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
            wc.Url=url;
            // CurrentNodeID, LocationID and id are required, because ToString on a missing request
            // value throws.
            string nodeid = request["CurrentNodeID"].ToString();
            string locationid = request["LocationID"].ToString();
            //Get Node Url
            DataTable dt = wc.GET_USER_SYSTEM(HttpContext.Current.Session["USER_ID"].ToString()).Tables[0];
            // Indexing [0] throws when no row matches this node and location pair.
            DataRow dr = dt.Select("NodeID='"+nodeid.Replace("'","''")+"' and Locationid ='"+ locationid.Replace("'","''")+"'")[0];
            string url1="";
            if(dr["locationurl"].ToString().IndexOf("Http://") > -1 || dr["locationurl"].ToString().IndexOf("http://") > -1)
            {
                url1=dr["locationurl"].ToString() + "/Default.aspx?system=/user/usermanage.do?id=" + request["id"].ToString()+
                "&SSOKEY="+dr["ssokey"].ToString()+"&nodeid="+nodeid+"&locationid="+locationid;
            }
            else
            {
                url1="http://"+dr["locationurl"].ToString() + "/Default.aspx?system=/user/usermanage.do?id=" + request["id"].ToString()+
                    "&SSOKEY="+dr["ssokey"].ToString()+"&nodeid="+nodeid+"&locationid="+locationid;
            }
            
            form.Ctx.Put("ssourl",url1);
            System.Web.HttpContext.Current.Session["OPPNODE"]=nodeid;

			return mapping.FindForward("success");
		}
	}
}
