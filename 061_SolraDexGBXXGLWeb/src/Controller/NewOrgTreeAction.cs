/*
 * Picks the DAO that loads one level of child nodes for the organisation tree, then puts the node
 * list and the tree display settings into the form context. The choice depends on the login node's
 * model, the current system code and whether the unit classifies institutions by type. Request
 * parameters pass straight through to the DAO. GetNodeJb02Type reads a per-node constant, so a
 * requested node other than the login node can override the tree type; NewOrgTreeActionExt calls
 * it as well.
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
    public class NewOrgTreeAction : SolraDex.ezWeb.Controller.Action
    {
        public NewOrgTreeAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            String forward = request["forward"];
            String nodetype = request["nodetype"];
            String guikou = request["guikou"];
            String dmcod = request["dmcod"];
            String dmlevcod = request["dmlevcod"];
            String isvirtual = request["Isvirtual"];
            String nodeid = request["nodeid"];
            String groupid = request["groupid"];
            String isSetChildChecked = request["IsSetChildChecked"];
            //查询权限到的节点
            String FirstExpand = request["FirstExpand"];

            //---获取节点类型
            string nodeModel = UserRight.GetNodeNodetype();
            //---获取登录节点编码
            String loginNodeid = UserRight.GetNodeId();
            //查询所属单位是否有机构类型分类
            string pHaveJb02 = UserRight.GetNodeHaveJb02();

            string strnodeidJb02Type = "";
            string locateNodeID = loginNodeid;
            // Only an empty string becomes "1"; a missing parameter stays null.
            FirstExpand = FirstExpand == "" ? "1" : FirstExpand;
            // When a different node is requested, the tree is located on it and that node's own
            // classification setting is read. Otherwise the login node's setting from UserRight
            // applies.
            if (!string.IsNullOrEmpty(nodeid) && nodeid != loginNodeid)
            {
                strnodeidJb02Type = GetNodeJb02Type(nodeid);
                //根据节点定位树位置
                locateNodeID = nodeid;
            }
            //--修改机构类型是否分类显示，
            string treeType = strnodeidJb02Type == "" ? pHaveJb02 : strnodeidJb02Type;
            //查询当前节点的子节点
            IList nodes = null;
            string sysID = UserRight.GetSysID();//当前系统编码
            // Only an empty forward is replaced; a null one is passed to FindForward as is.
            if (forward == "")
            {
                forward = "success";
            }
            // Model "1" routes on the system code, and any other code leaves nodes null. Example:
            // nodeModel "1" with sysID "1040" goes to NewCJOrgTreeDAO.GetSubNode.
            if (nodeModel == "1") {
                if (sysID == "1011")
                {
                    NewNodeGroupDAO dao = new NewNodeGroupDAO();
                    // This branch passes the requested nodeid, whereas the DWTree and OrgTree
                    // branches pass loginNodeid.
                    nodes = dao.GetSubNode(nodetype, groupid, nodeid, guikou, dmcod, isvirtual);
                }
                else if (sysID == "1041")
                {
                    NewCJOrgTreeDAO dao = new NewCJOrgTreeDAO();
                    nodes = dao.GetSubNode2gwy(nodetype, groupid, nodeid, dmcod);
                }
                else if (sysID == "1040")
                {
                    NewCJOrgTreeDAO dao = new NewCJOrgTreeDAO();
                    nodes = dao.GetSubNode(nodetype, groupid, nodeid, dmcod);
                }
                else if (sysID == "1025")
                {
                    // pHaveJb02 values other than "0" or "1" leave nodes null.
                    if (pHaveJb02 == "0")
                    {
                        NewDWTreeDAO dao = new NewDWTreeDAO();
                        nodes = dao.GetSubNode(nodetype, dmcod, loginNodeid, groupid);
                
                    }
                    else if (pHaveJb02 == "1")
                    {
                        // isvirtual is normalised to "1" or "0" before it reaches the DAO.
                        isvirtual = isvirtual == "1" ? "1" : "0";
                        NewOrgTreeDAO dao = new NewOrgTreeDAO();
                        nodes = dao.GetSubNode(nodetype, guikou, dmcod, isvirtual, loginNodeid, groupid);
                        
                    }
                    // Without type classification, the value stored for the view is forced to "0".
                    isvirtual = pHaveJb02 == "0" ? "0" : isvirtual;
                }
            }
            else if (nodeModel == "2")
            {
                // Model "2" hands pHaveJb02 and the raw isvirtual to the region tree DAO.
                NewQYNodeTreeDAO dao = new NewQYNodeTreeDAO();
                nodes = dao.GetSubNode(nodetype, groupid, loginNodeid, guikou, dmcod, pHaveJb02, isvirtual);
            }
            else
            {
                // Any model other than "1" or "2" follows the same logic as the sysID "1025"
                // branch.
                if (pHaveJb02 == "0")
                {
                    NewDWTreeDAO dao = new NewDWTreeDAO();
                    nodes = dao.GetSubNode(nodetype, dmcod, loginNodeid, groupid);    
                }
                else if (pHaveJb02 == "1")
                {
                    isvirtual = isvirtual == "1" ? "1" : "0";
                    NewOrgTreeDAO dao = new NewOrgTreeDAO();
                    nodes = dao.GetSubNode(nodetype, guikou, dmcod, isvirtual, loginNodeid, groupid);
                    
                }
                isvirtual = pHaveJb02 == "0" ? "0" : isvirtual;
            }

            form.Ctx.Put("FirstExpand", FirstExpand);
            form.Ctx.Put("treeType", treeType);
            form.Ctx.Put("Isvirtual", isvirtual);
            form.Ctx.Put("nodes", nodes);
            form.Ctx.Put("clicknode", locateNodeID);
            // parentId is the dmcod whose children were requested.
            form.Ctx.Put("parentId", dmcod);
            form.Ctx.Put("IsQYNode", nodeModel);
            form.Ctx.Put("IsSetChildChecked", isSetChildChecked);

            return mapping.FindForward(forward);
        }


        ///<summary>
        ///获取节点定义机构类型是否分类
        ///</summary>
        /// <param name="nodeid">节点编码</param>
        ///<return>是否分类，1分类，0不分类</return>
        public string GetNodeJb02Type(string nodeid)
        {
            // The quotes in the node id are doubled, so the id stays one string literal, and a
            // null id becomes ''. Only the first value of the fixed constant id is read for this
            // node.
            string str_sqlCNodeHaveJb02 = "SELECT top 1 cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID WHERE (cr.NODEID = '" + (nodeid ?? "").Replace("'", "''") + "') AND (c.ID='88F4C1E8-1313-4B3E-B36E-817A1009D9BC') ";
            string strCNodeHaveJb02 = string.Concat(DataSource.ExecuteScalar(str_sqlCNodeHaveJb02));
            // Any result other than exactly "1" becomes "0". This includes no row, because
            // string.Concat turns a null scalar into "".
            strCNodeHaveJb02 = strCNodeHaveJb02 == "1" ? "1" : "0";
            return strCNodeHaveJb02;
        }
    }
}
