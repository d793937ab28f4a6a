/*
 * Serves both the tree frame and the tree data for the organisation tree. An empty forward renders
 * "main", which needs the tree type, the virtual flag, the root name and the node type for the
 * user's node id. Any other forward renders "tree" and loads children through one of four DAOs.
 * IsQYNode and HasJb02 from the request choose the DAO: the first two choices depend only on
 * IsQYNode, and the other two are chosen by HasJb02. The main page's context values are expected
 * to come back as request parameters on later tree requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.BAP.Util;
using System.Collections;
using NVelocity.Context;
using SolraDex.GBXXGL.Web;
namespace SolraDex.Query.Web.Controller
{
    public class NewOrgTreeGWYSCActionExt : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string forward = QueryWebCommon.GetContextValue(request, form, "forward");
            //得到结点类型
            string nodetype = QueryWebCommon.GetContextValue(request, form, "nodetype");
            //得到guikou
            string guikou = QueryWebCommon.GetContextValue(request, form, "guikou");
            //得到单位代码
            string dmcod = QueryWebCommon.GetContextValue(request, form, "dmcod");
            //得到单位层级
            string dmlevcod = QueryWebCommon.GetContextValue(request, form, "dmlevcod");
            //得到用于机构树载入的ID
            string nodeid = QueryWebCommon.GetContextValue(request, form, "nodeid");
            //得到用户所属组ID
            string groupid = QueryWebCommon.GetContextValue(request, form, "groupid");
            //得到虚机构
            string Isvirtual = QueryWebCommon.GetContextValue(request, form, "Isvirtual");
            string IsQYNode = QueryWebCommon.GetContextValue(request, form, "IsQYNode");
            string HasJb02 = QueryWebCommon.GetContextValue(request, form, "HasJb02");
            string JgIsv = QueryWebCommon.GetContextValue(request, form, "JgIsv");
            // Anything other than "1" counts as "0", so a missing JgIsv turns the virtual check
            // off.
            JgIsv = JgIsv == "1" ? "1" : "0";
            string nodeId0 = UserRightGWYSC.GetNodeId();
            // Any non-empty forward value, not only "tree", selects the tree-data branch.
            forward = forward == "" ? "main" : "tree";
            if (forward == "tree")
            {
                IList nodes = null;
                // IsQYNode "1" passes the request's nodeid, "2" passes the user's node id together
                // with HasJb02, and any other value falls through to the unit or organisation
                // tree.
                if (IsQYNode == "1")
                {
                    NewNodeGroupGWYSCDAO dao = new NewNodeGroupGWYSCDAO();
                    nodes = dao.GetSubNode(nodetype, groupid, nodeid, guikou, dmcod, Isvirtual);
                }
                else if (IsQYNode == "2")
                {
                    NewQYNodeTreeGWYSCDAO dao = new NewQYNodeTreeGWYSCDAO();
                    nodes = dao.GetSubNode(nodetype, groupid, nodeId0, guikou, dmcod, HasJb02, Isvirtual);
                }
                else
                {
                    // A HasJb02 value other than "0" or "1" loads nothing, and the template
                    // receives null under "nodes".
                    if (HasJb02 == "0")
                    {
                        //单位树
                        NewDWTreeGWYSCDAO treeDao = new NewDWTreeGWYSCDAO();
                        nodes = treeDao.GetSubNode(nodetype, dmcod, nodeId0, groupid);
                    }
                    else if (HasJb02 == "1")
                    {
                        Isvirtual = (Isvirtual == "1") ? "1" : "0";
                        //当前选中的机构类型
                        NewOrgTreeGWYSCDAO treeDao = new NewOrgTreeGWYSCDAO();
                        //接受是否添加虚机构
                        nodes = treeDao.GetSubNode(nodetype, guikou, dmcod, Isvirtual, nodeId0, groupid);
                    }
                    Isvirtual = (HasJb02 == "0") ? "0" : Isvirtual;
                }
                form.Ctx.Put("nodes", nodes);
                form.Ctx.Put("parentId", dmcod);
            }
            else
            {
                //是否虚机构
                Isvirtual = ((JgIsv == "1") ? JudgeTreeIsV() : "0");
                //enterprise node
                string IsQYNode0 = UserRightGWYSC.GetNodeNodetype();
                NewOrgTreeGWYSCAction orgTreeAction = new NewOrgTreeGWYSCAction();
                // Reuses the tree-type lookup from NewOrgTreeGWYSCAction, so the main page and the
                // clicked-node requests classify nodes the same way.
                string treeType = orgTreeAction.GetNodeJb02Type(nodeId0);
                string sql = "select top 1 [name] from z_nodetree where nodeid='" + (nodeId0 + "").Replace("'", "''") + "'";
                // The root name is the first z_nodetree name for the user's node, or "" when no
                // row exists.
                string treeName = string.Concat(SolraDex.Query.DataSource.ExecuteScalar(sql));
                form.Ctx.Put("treeType", treeType);
                form.Ctx.Put("Isvirtual", Isvirtual);
                form.Ctx.Put("rootname", treeName);
                form.Ctx.Put("clicknode", nodeId0);//清除鼠标选中节点
                form.Ctx.Put("IsQYNode", IsQYNode0);
            }
            return mapping.FindForward(forward);
        }
        /// <summary>
        /// Returns "1" only when both node constants read through NodeConstantOption equal "1"; any
        /// other combination, including missing values, gives "0".
        /// </summary>
        private string JudgeTreeIsV()
        {
            string Isv = "0";
            //自定义树
            string customTree = NodeConstantOption.GetConstantValue("88f4c1e8-1313-4b3e-b36e-817a1009d9bc");
            //虚机构
            string Virtural = NodeConstantOption.GetConstantValue("9128af02-96e5-4dce-866a-58eb4e5455b2");
            if (customTree == "1" && Virtural == "1")
            {
                Isv = "1";
            }
            return Isv;
        }
    }
}
