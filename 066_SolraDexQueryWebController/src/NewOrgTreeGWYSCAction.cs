/*
 * Serves the organisation-tree request. It takes the node id from the clickedNodeId request value,
 * looks up whether that node is flagged for the organisation tree, and loads child nodes through
 * either the unit-tree DAO or the organisation-tree DAO. The chosen tree type, the normalised
 * virtual-organisation flag, the nodes and several echo values are placed in the view context for
 * the template named by forward, which defaults to "success". GetNodeJb02Type is public and is
 * also called from NewOrgTreeGWYSCActionExt.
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
    public class NewOrgTreeGWYSCAction:Action
    {
        public NewOrgTreeGWYSCAction()
        {
        }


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
            //得到虚机构
            string Isvirtual = QueryWebCommon.GetContextValue(request, form, "Isvirtual");
            //得到用于机构树载入的ID
            string nodeid = QueryWebCommon.GetContextValue(request, form, "nodeid");
            //得到用户所属组ID
            string groupid = QueryWebCommon.GetContextValue(request, form, "groupid");
            //是否设置子节点选中状态
            string IsSetChildChecked = QueryWebCommon.GetContextValue(request, form, "IsSetChildChecked");
            //第一次需要选中访问机构，并展开，增加的限制条件
            string FirstExpand = QueryWebCommon.GetContextValue(request, form, "FirstExpand");
            string clickNodeId = QueryWebCommon.GetContextValue(request, form, "clickedNodeId");

            string IsQYNode = UserRightGWYSC.GetNodeNodetype();
            string nodeId0 = UserRightGWYSC.GetNodeId();
            //工具按钮改变时的id
            string ischangid = "";
            string clickNode = nodeId0;
            string treeType = GetNodeJb02Type(clickNodeId) ?? "";
            // From here the clicked node id drives the type lookup, the DAO calls and the
            // clicknode value, replacing the node id read from UserRightGWYSC.
            nodeid = clickNodeId;
            nodeId0 = clickNodeId;
            clickNode = clickNodeId;
            //增加第一次打开展开
            FirstExpand = FirstExpand == "" ? "1" : FirstExpand;
            if (nodeid != "" && nodeid != nodeId0)
            {
                //根据Nodeid判断组织机构树还是单位树
                ischangid = GetNodeJb02Type(nodeid);
                clickNode = nodeid;
            }
            treeType = (ischangid == "") ? treeType : ischangid;
            //判断是返回组织机构树还是单位树的object

            System.Collections.IList nodes = null;
            string SysID = UserRightGWYSC.GetSysID();

            if (forward == "")
            {
                forward = "success";
            }
            // GetNodeJb02Type only returns "0" or "1", so exactly one of these branches runs. "0"
            // loads the unit tree and "1" loads the organisation tree with Isvirtual normalised to
            // "1" or "0".
            if (treeType == "0")
            {
                //单位树
                NewDWTreeGWYSCDAO treeDao = new NewDWTreeGWYSCDAO();
                nodes = treeDao.GetSubNode(nodetype, dmcod, nodeId0, groupid);
            }
            else if (treeType == "1")
            {
                Isvirtual = (Isvirtual == "1") ? "1" : "0";
                //当前选中的机构类型
                NewOrgTreeGWYSCDAO treeDao = new NewOrgTreeGWYSCDAO();
                //接受是否添加虚机构
                nodes = treeDao.GetSubNode(nodetype, guikou, dmcod, Isvirtual, nodeId0, groupid);
            }
            // The unit tree never uses the virtual flag, so the template receives "0" for it
            // whatever the request sent.
            Isvirtual = treeType == "0" ? "0" : Isvirtual;
            form.Ctx.Put("FirstExpand", FirstExpand);
            form.Ctx.Put("treeType", treeType);
            form.Ctx.Put("Isvirtual", Isvirtual);
            form.Ctx.Put("nodes", nodes);
            form.Ctx.Put("clicknode", clickNode);
            form.Ctx.Put("parentId", dmcod);
            form.Ctx.Put("IsQYNode", IsQYNode);//enterprise node
            form.Ctx.Put("IsSetChildChecked", IsSetChildChecked);
            return mapping.FindForward(forward);
        }
        /// <summary>
        /// Returns "1" only when the node's value for this node constant is exactly "1". Every
        /// other value, including no matching row (ExecuteScalar gives null and Concat turns it
        /// into ""), gives "0". Quotes in nodeid are doubled before it is put into the literal.
        /// </summary>
        public string GetNodeJb02Type(string nodeid)
        {
            //根据S_NODE_CONSTANT_R判断是否机构树
            string cmdText = "SELECT top 1 cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID WHERE (cr.NODEID = '" + (nodeid + "").Replace("'", "''") + "') AND (c.ID='88F4C1E8-1313-4B3E-B36E-817A1009D9BC') ";
            string nodejb = string.Concat(DataSource.ExecuteScalar(cmdText));
            nodejb = nodejb == "1" ? "1" : "0";
            return nodejb;
        }
    }
}
