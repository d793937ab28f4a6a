/*
 * Produces the tree as a single string rather than a node list. It picks the builder and config by
 * the user's area, asks the builder's GetTreeNodeStr for the requested node, stores the text under
 * "treesql" and always forwards to "success". Areas other than "北京" and "宁夏" store an empty
 * string.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;


namespace SolraDex.OrgTree.Web
{
    public class NewOrgTreeStrAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //获取请求参数
            string strType = QueryWebCommon.GetContextValue(request, form, "nodetype");
            string strGuikou = QueryWebCommon.GetContextValue(request, form, "guikou");
            string strDmcod = QueryWebCommon.GetContextValue(request, form, "dmcod");
            string struserNodeid = QueryWebCommon.GetContextValue(request, form, "nodeid");
            string strlastgroup = QueryWebCommon.GetContextValue(request, form, "groupid");
            string strIsvirtual = QueryWebCommon.GetContextValue(request, form, "Isvirtual");
            string strHasjb02 = QueryWebCommon.GetContextValue(request, form, "hasjb02");
            string strIsQy = QueryWebCommon.GetContextValue(request, form, "isqy");
            string strNovirtual = QueryWebCommon.GetContextValue(request, form, "Novirtual");
            string userArea = SolraDex.SystemRight.GBXXGL.UserRight.Area;
            string userNodeid = SolraDex.SystemRight.GBXXGL.UserRight.GetNodeId();
            string strclicknode = userNodeid;
            if ((struserNodeid != "") && (struserNodeid != userNodeid))
                strclicknode = struserNodeid;
            //输出的代码
            string strTempSql = "";
            OrgTree orgTreeImpl = null;
            OrgTreeConfig orgTreeConfig = new OrgTreeConfig();
            if (userArea == "北京")
            {
                OrgTree_BJ orgTreeImpl_bj = new OrgTree_BJ();
                // The "北京" config is fixed to a non-first load ("0"), no checkbox type and
                // IsSetChildChecked "0". Only hasjb02, isqy, Isvirtual and Novirtual come from the
                // request.
                OrgTreeConfig_BJ orgconfig = new OrgTreeConfig_BJ("0", userNodeid, strHasjb02, strIsQy, strIsvirtual, "", strNovirtual, "0");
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
            // For "宁夏" the builder returns an empty string, so "treesql" is empty there as well.
            if (orgTreeImpl != null)
                strTempSql = orgTreeImpl.GetTreeNodeStr(strType, strlastgroup, userNodeid, strGuikou, strDmcod, orgTreeConfig);
            //参数传递
            form.Ctx.Put("treesql", strTempSql);
            return mapping.FindForward("success");
        }
    }
}
