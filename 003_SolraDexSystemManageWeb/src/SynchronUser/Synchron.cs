/*
 * Drives user synchronisation between nodes. Every call loads the node list into "all", then the
 * request parameters pick one step. type=node builds the remote synchronisation URL, type=user
 * lists the users for a node with an optional search, and an id associates users. Each of these
 * forwards to "second", and a request matching none of them forwards to "success".
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;

using SolraDex.SystemManage.Data;

namespace SolraDex.SystemManage.Web.SynchronUser
{
    class Synchron : SolraDex.ezWeb.Controller.Action 
    {
        public Synchron()
        {
        }

        public override ActionForward Execute(
            System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            SynchronUserData su = new SynchronUserData();
            System.Data.DataTable dt = su.GetNodeList();

            form.Ctx.Put("all", dt.Rows);
            // The branches are checked in order, so a request carrying both a type and an id is
            // handled by the type branch.
            if( (request["type"]+"") == "node" && (request["nodeid"]+"") != "" && (request["locationurl"]+"") != "")
            {
                string url = "";
                if(request["locationurl"].ToString().IndexOf("Http://") > -1 ||
                    request["locationurl"].ToString().IndexOf("http://") > -1)
                    url = request["locationurl"].ToString()+"/Default.aspx?oppType=Synchron&system=/user/Synchron.do?id=/SystemManage/Synchron.do?id="+request["nodeid"].ToString()+","+request["locationid"].ToString();
                else
                    url = "http://"+request["locationurl"].ToString()+"/Default.aspx?oppType=Synchron&system=/user/Synchron.do?id=/SystemManage/Synchron.do?id="+request["nodeid"].ToString()+","+request["locationid"].ToString();

                form.Ctx.Put("url", url);
                return mapping.FindForward("second");
            }
            //查询指定节点下应具有的用户
            else if( (request["type"]+"") == "user" && (request["nodeid"]+"") != "")
            {
                string search = "";
                
                if( (request["search"]+"") != "")
                {
                    search = request["search"].ToString();
                }
                else
                {
                    search = "";
                }
                DataTable dtUser = su.GetUserList(request["nodeid"]+"", search);

                form.Ctx.Put("oppNodeID", request["nodeid"].ToString());
                form.Ctx.Put("user", dtUser.Rows);
                form.Ctx.Put("url", "");
                return mapping.FindForward("second");
            }
            //添加用户
            else if ( (request["id"]+"") != "")
            {
                string id = request["id"]+"";
                // The outcome reaches the view as the string "true" or "false" under "success".
                bool result = su.associateUser(id);
                if(result)
                {
                    form.Ctx.Put("success", "true");
                    return mapping.FindForward("second");
                }
                else
                {
                    form.Ctx.Put("success", "false");
                    return mapping.FindForward("second");
                }
            }
            return mapping.FindForward("success");
        }
    }

}
