/*
 * Serves two modes of the organisation tree page. A call without a forward parameter renders
 * "main" with the root name and display settings, and a call with forward set returns child nodes
 * for the "tree" view. Tree loading mirrors NewOrgTreeAction, but it routes on the IsQYNode and
 * HasJb02 values the page sends back instead of reading them from the user's node. JudgeTreeIsV
 * combines two node constants to decide whether virtual institutions are shown.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using System.Collections;
using System.Collections.Generic;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 组织机构树action
    /// </summary>
    public  class NewOrgTreeActionExt : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            String forward = request["forward"];
            String nodetype = request["nodetype"];
            String guikou = request["guikou"];
            String dmcod = request["dmcod"];
            String dmlevcod = request["dmlevcod"];
            String nodeid = request["nodeid"];
            String groupid = request["groupid"];
            //该值不在在页面传送，根据前台树是否包含虚拟机构处理
            String isvirtual = request["Isvirtual"];
            //区域单位标识
            String isqynode = request["IsQYNode"];
            //单位是否有机构类型
            String homejb02 = request["HasJb02"]; 
            //********机构类型中是否包含虚拟机构*********
            //机构类型中是否包含虚拟机构，1包含，0不包含
            string jgisv = request["JgIsv"];
            // Any value other than "1", including a missing parameter, counts as "0".
            jgisv = jgisv == "1" ? "1" : "0";
            string loginNodeid = UserRight.GetNodeId();//当前登录节点
            // Only an empty string selects "main". Any other value, and also a missing parameter
            // (null), selects "tree".
            forward = forward == "" ? "main" : "tree";
            if (forward == "tree")
            {
                IList nodes = null;
                // Only the "1" branch passes the requested nodeid; the other branches pass the
                // login node.
                if (isqynode == "1")
                {
                    NewNodeGroupDAO dao = new NewNodeGroupDAO();
                    nodes = dao.GetSubNode(nodetype, groupid, nodeid, guikou, dmcod, isvirtual);
                }
                else if (isqynode == "2")
                {
                    NewQYNodeTreeDAO dao = new NewQYNodeTreeDAO();
                    nodes = dao.GetSubNode(nodetype, groupid, loginNodeid, guikou, dmcod, homejb02, isvirtual);
                }
                else
                {
                    if (homejb02 == "0")
                    {
                        //调用公共树类别
                        NewDWTreeDAO dao = new NewDWTreeDAO();
                        nodes = dao.GetSubNode(nodetype, dmcod, loginNodeid, groupid);

                    }
                    else if (homejb02 == "1")
                    {
                        // isvirtual is normalised to "1" or "0" before it reaches the DAO.
                        isvirtual = isvirtual == "1" ? "1" : "0";
                        //调用机构类别
                        NewOrgTreeDAO dao = new NewOrgTreeDAO();
                        nodes = dao.GetSubNode(nodetype, guikou, dmcod, isvirtual, loginNodeid, groupid);
                    }
                    isvirtual = homejb02 == "0" ? "0" : isvirtual;
                }
                
                form.Ctx.Put("nodes", nodes);
                form.Ctx.Put("parentId", dmcod);
            }
            else
            {
                // Virtual institutions are shown only when the page sends JgIsv=1 and both node
                // constants equal "1".
                string showVirtual = jgisv == "1" ? JudgeTreeIsV() : "0";
                //普通单位，1为区域代码
                string IsQYNode = UserRight.GetNodeNodetype();
                NewOrgTreeAction  orgTreeActio1 = new NewOrgTreeAction();
                // The tree type is read for the login node through the other action's public
                // method; an instance is created only for this call.
                string treeType = orgTreeActio1.GetNodeJb02Type(loginNodeid);
                string str_rootnode = "select top 1 [name] from z_nodetree where nodeid='"+loginNodeid+"'";
                // string.Concat turns a null scalar into "", so a missing row gives an empty root
                // name.
                string rootName = string.Concat(DataSource.ExecuteScalar(str_rootnode));
                form.Ctx.Put("treeType", treeType);
                form.Ctx.Put("Isvirtual", showVirtual);
                form.Ctx.Put("rootname", rootName);
                form.Ctx.Put("clicknode", loginNodeid);
                form.Ctx.Put("IsQYNode", IsQYNode);
            }

            return mapping.FindForward(forward);
        }

        /// <summary>
        /// 判断显树中是否显示虚拟机构
        /// @return 1为显示，0不显示
        /// </summary>
        private string JudgeTreeIsV()
        {
            string isv = "0";
            // This is the same constant id that GetNodeJb02Type reads, written here in lower case.
            string gkM = NodeConstantOption.GetConstantValue("88f4c1e8-1313-4b3e-b36e-817a1009d9bc");//公开模式
            string dclType = NodeConstantOption.GetConstantValue("9128af02-96e5-4dce-866a-58eb4e5455b2");//虚拟机构展开
            // Both values must be exactly "1"; anything else, including an empty value, leaves
            // "0".
            if (gkM == "1" && dclType == "1")
            {
                isv = "1";
            }
            return isv;
        }

    }
}
