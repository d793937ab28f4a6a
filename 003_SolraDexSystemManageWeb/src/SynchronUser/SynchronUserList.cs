/*
 * Checks user synchronisation from a user's side. The id value has the form systemid,nodeID and is
 * split into those two parts. Without a first parameter the view is shown at once; otherwise, when
 * a type is given, GetCurrentNodeOfUser decides whether the check passes.
 */
using System;
using SolraDex.ezWeb.Action;

using SolraDex.SystemManage.Data;

namespace SolraDex.SystemManage.Web.SynchronUser
{
    public class SynchronUserList : SolraDex.ezWeb.Controller.Action 
    {
        public SynchronUserList()
        {
        }

        public override ActionForward Execute(
            System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            string systemid = "";
            string oppNodeID = "";
            //判断是否为用户角度
            if(request["id"] != null)
            {
                form.Ctx.Put("IDs",request["id"].ToString());
                // The id must contain a comma: "5,7" gives systemid 5 and oppNodeID 7, while an id
                // with no comma throws on index 1.
                systemid = request["id"].ToString().Split(',')[0].ToString();
                oppNodeID = request["id"].ToString().Split(',')[1].ToString();
            }

            if(request["first"] == null)
            {
                return mapping.FindForward("success");                
            }

            //false为有不同节点上用户名重复
            bool jdgeFlag = false;
            if(request["type"] != null)
            {
                SynchronUserData su = new SynchronUserData();
                jdgeFlag = su.GetCurrentNodeOfUser(systemid,request["type"]+"",oppNodeID);
                if(!jdgeFlag)
                {
                    form.Ctx.Put("flag", "false");
                    return mapping.FindForward("error");
                }
            }
            // Reached when no type was given or when the check passed.
            form.Ctx.Put("flag", "true");
            return mapping.FindForward("success");
        }
    }

}
