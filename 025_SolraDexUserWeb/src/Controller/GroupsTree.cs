/*
 * Supplies the data for the group tree view under the key all. In SSO mode these are the child
 * rows that SSOBAP_GROUPSDAO returns for oppNode and locationID, together with an SSOFlag.
 * Otherwise they are the local root groups. cgroupid and notClose are passed through so the view
 * gets them back.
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
　　using System.Collections;


    public class GroupsTree : SolraDex.ezWeb.Controller.Action
    {
        public GroupsTree()
        {
        }

        /// <summary>
 
        /// 显示群组树
 
        /// </summary>

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
             string notClose = request["notClose"]??"";
            string cgroupid = request["cgroupid"] ?? "";
            if (new Controller.Root.LogonAction().CheckIsSSOMode())
            {
                //页面基本树（当前操作名下群组树）
                System.Data.DataTable table = new SolraDex.User.Data.SSOBAP_GROUPSDAO().GetBAP_GroupsChildTable(request["oppNode"]??"", "", request["locationID"]??"");
                form.Ctx.Put("all", table.Rows);
                form.Ctx.Put("SSOFlag", "true");
            }
            else
            {
               System.Collections.IList all = new BAP_GROUPSDAO().GetBAP_GROUPSRoot();
               form.Ctx.Put("all", all);
            }
            // Both modes pass cgroupid and notClose to the view unchanged.
            form.Ctx.Put("cgroupid", cgroupid);
            form.Ctx.Put("notClose",notClose);
          
          
            return mapping.FindForward("success");
        }
    }
}
