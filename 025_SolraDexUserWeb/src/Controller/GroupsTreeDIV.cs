/*
 * Returns one level of the group tree for an AJAX layer, under the key obj. When a GroupID is
 * given, the view gets that group's children. Without a GroupID, the view gets the top level,
 * optionally preceded by a built root entry. In SSO mode rows come from SSOBAP_GROUPSDAO for
 * oppNode and LocationID. Otherwise BAP_GROUPSDAO rows are mapped to BAP_GROUPS objects, and the
 * root entry is named after the session user's node.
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


    public class GroupsTreeDIV : SolraDex.ezWeb.Controller.Action
    {
        public GroupsTreeDIV()
        {
        }

        /// <summary>
 
        /// 显示群组树DIV层(AJAX)
 
        /// </summary>

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string oppNode = request["oppNode"] ?? "";
            // If no oppNode is given, the session NODE_ID is used, and it must exist because
            // calling ToString on null throws.
            if(oppNode=="")
                oppNode =HttpContext.Current.Session["NODE_ID"].ToString();
            string cgroupid = request["cgroupid"] ?? "";

          
          
            
            System.Data.DataTable table = new System.Data.DataTable();
             
            if (new Controller.Root.LogonAction().CheckIsSSOMode())
            {
                SSOBAP_GROUPSDAO groupDAO = new SSOBAP_GROUPSDAO();
                // With a GroupID, the child rows go to the view as they are, with no root entry
                // added.
                if ((request["GroupID"] ?? "") != "")
                {
                    table = groupDAO.GetBAP_GroupsChildTable(oppNode, request["GroupID"] ?? "", request["LocationID"] ?? "");
                    form.Ctx.Put("obj", table.Rows);
                }
                else
                {
                    table = groupDAO.GetBAP_GroupsChildTable(oppNode, "", request["LocationID"] ?? "");
                    System.Collections.IList objList = new System.Collections.ArrayList();
                    int i = table.Rows.Count;
                    // The display parameter adds a root entry in front of the top-level rows.
                    if (request["display"] != null)
                    {
                        // Clone copies the columns but no rows, so the new root row matches the
                        // schema of the real rows without being added to table.
                        System.Data.DataTable childTable = table.Clone();
                        DataRow dr = childTable.NewRow();
                        dr["groupid"] = "00000000-0000-0000-0000-000000000000";
                        dr["nodeid"] = oppNode;
                        // If there are no rows, the root is named after the node from GetNodeName;
                        // otherwise it uses the name column of the first row.
                        if (i == 0)
                        {
                            dr["groupname"] = groupDAO.GetNodeName(oppNode);
                        }
                        else
                        {
                            dr["groupname"] = table.Rows[0]["name"].ToString();
                        }
                        dr["description"] = "root";
                        dr["parentid"] = "00000000-0000-0000-0000-000000000000";
                        objList.Add(dr);
                    }
                    for (int count = 0; count < i; count++)
                    {
                        objList.Add(table.Rows[count]);
                    }
                    form.Ctx.Put("obj", objList);
                }
                form.Ctx.Put("SSOFlag", "true");
            }
            else
            {

                BAP_GROUPSDAO groupDAO = new BAP_GROUPSDAO();
                System.Collections.IList childList = new System.Collections.ArrayList();
                // The session must hold a BAP_USER under USER. The root branch below reads its
                // Node name.
                BAP_USER user = (BAP_USER)HttpContext.Current.Session["USER"];
                if ((request["GroupID"] ?? "") != "")
                {
                    table = groupDAO.GetBAP_GroupsChildTable(request["GroupID"] ?? "");
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        //2013-03-16 add 增加一条判断，作废当前处理人组织，避免迷失
                        if (cgroupid.ToLower() == table.Rows[i]["GroupID"] + "")
                            continue;

                        BAP_GROUPS Group = new BAP_GROUPS();
                        // GroupID and ParentID must parse as Guids, or the constructor throws.
                        Group.GroupID = new Guid(table.Rows[i]["GroupID"] + "");
                        Group.GroupName = table.Rows[i]["GroupName"] + "";
                        Group.ParentID = new Guid(table.Rows[i]["ParentID"] + "");
                        Group.Description = table.Rows[i]["Description"] + "";
                        childList.Add(Group);
                    }
                }
                else
                {
                    //同一化代码风格，封装节点。
                    BAP_GROUPS Group = new BAP_GROUPS();
                    // Without a GroupID, only a single root entry is returned. Its fixed ids and
                    // description match the SSO root row.
                    Group.GroupID = new Guid("00000000-0000-0000-0000-000000000000");
                    Group.Description = "root";
                    Group.ParentID = new Guid("00000000-0000-0000-0000-000000000000");
                    Group.GroupName = user.Node["name"].ToString();
                    childList.Add(Group);
                }
                form.Ctx.Put("obj", childList);
            }

            return mapping.FindForward("success");
        }
    }
}
