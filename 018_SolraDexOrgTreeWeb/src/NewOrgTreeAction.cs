/*
 * Handles a tree request. It gathers the node parameters from the query string, the posted form or
 * the action context, and picks a tree builder and a config by the current user's area. It then
 * puts the resulting node list, together with click and parent information, into the form context
 * before forwarding. Areas other than "北京" and "宁夏" get an empty ArrayList and a base
 * OrgTreeConfig. On a first load ("isfirstload" equal to "1"), it also exposes the config's flags
 * as context values.
 */
using System;
using System.Collections;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;


namespace SolraDex.OrgTree.Web
{
    public class NewOrgTreeAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //获取请求参数  nodetype,guikou,dmcod  ( nodeid,groupid,hasjb02,isqy,isvirtual,checksat,checktype )(可选值)
            string strforward = QueryWebCommon.GetContextValue(request, form, "forward");
            string strType = QueryWebCommon.GetContextValue(request, form, "nodetype");
            string strGuikou = QueryWebCommon.GetContextValue(request, form, "guikou");
            string strDmcod = QueryWebCommon.GetContextValue(request, form, "dmcod");
            string struserNodeid = QueryWebCommon.GetContextValue(request, form, "nodeid");
            string strlastgroup = QueryWebCommon.GetContextValue(request, form, "groupid");
            string strIsvirtual = QueryWebCommon.GetContextValue(request, form, "Isvirtual");
            string strHasjb02 = QueryWebCommon.GetContextValue(request, form, "hasjb02");
            string strChecksat = QueryWebCommon.GetContextValue(request, form, "checksat");
            string strIsQy = QueryWebCommon.GetContextValue(request, form, "isqy");
            string strIsfirstload = QueryWebCommon.GetContextValue(request, form, "isfirstload");
            string strchktype = QueryWebCommon.GetContextValue(request, form, "checktype");
            string strIsSetChildChecked = QueryWebCommon.GetContextValue(request, form, "IsSetChildChecked");
            string strNovirtual = QueryWebCommon.GetContextValue(request, form, "Novirtual");
            // An empty forward parameter falls back to the "success" mapping, so a request without
            // one still resolves to a forward.
            strforward = strforward == "" ? "success" : strforward;
            string userArea = SolraDex.SystemRight.GBXXGL.UserRight.Area;
            string userNodeid = SolraDex.SystemRight.GBXXGL.UserRight.GetNodeId();
            // The node reported as clicked is the user's own node unless a different nodeid was
            // sent. For example, user node A with nodeid B gives B, while an empty nodeid or
            // nodeid A gives A.
            string strclicknode = userNodeid;
            if ((struserNodeid != "") && (struserNodeid != userNodeid))
                strclicknode = struserNodeid;
            IList NodeList = null;
            OrgTree orgTreeImpl = null;
            OrgTreeConfig orgTreeConfig = new OrgTreeConfig();
            if (userArea == "北京")
            {
                OrgTree_BJ orgTreeImpl_bj = new OrgTree_BJ();
                // The "北京" config is built from the request flags, while the "宁夏" config takes no
                // arguments and keeps its own defaults.
                OrgTreeConfig_BJ orgconfig = new OrgTreeConfig_BJ(strIsfirstload, userNodeid, strHasjb02, strIsQy, strIsvirtual, strchktype, strNovirtual, strIsSetChildChecked);
                orgTreeImpl = orgTreeImpl_bj;
                orgTreeConfig = orgconfig;
            }
            else if (userArea == "宁夏")
            {
                OrgTree_NX orgTreeImpl_nx = new OrgTree_NX();
                OrgTreeConfig_NX orgconfig = new OrgTreeConfig_NX();
                orgTreeImpl = orgTreeImpl_nx;
                orgTreeConfig = orgconfig;
            }
            //获取树
            NodeList = orgTreeImpl != null ? orgTreeImpl.GetTreeNode(strType, strlastgroup, userNodeid, strGuikou, strDmcod, orgTreeConfig) : new ArrayList();
            //是否设置在页面头部隐式字段rootconfig
            if (strIsfirstload == "1")
            {
                form.Ctx.Put("rootconfig", "1");
                form.Ctx.Put("treeType", orgTreeConfig.HasJb02);
                form.Ctx.Put("Isvirtual", orgTreeConfig.Isvirtual);
                form.Ctx.Put("IsQYNode", orgTreeConfig.IsQY);
                form.Ctx.Put("checkType", orgTreeConfig.CheckBoxType);
            }
            //参数传递
            form.Ctx.Put("nodes", NodeList);
            form.Ctx.Put("parentId", strDmcod);
            form.Ctx.Put("clicknode", strclicknode);
            form.Ctx.Put("IsSetChildChecked", strIsSetChildChecked);
            return mapping.FindForward(strforward);
        }
    }
}
