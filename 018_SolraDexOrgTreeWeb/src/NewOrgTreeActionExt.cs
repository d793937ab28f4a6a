/*
 * Serves a tree in two steps, chosen by the forward parameter. With no forward it returns the
 * "main" page carrying only config flags; with any forward value it returns "tree" with the child
 * nodes of the requested node. The config is chosen by the user's area in both steps, and the
 * first-load flag handed to the "北京" config is derived from the step. Values stored in the main
 * step, such as treeType and checkType, come from the config rather than straight from the
 * request.
 */
using System;
using System.Collections;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;


namespace SolraDex.OrgTree.Web
{
    public class NewOrgTreeActionExt : Action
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
            string strIsQy = QueryWebCommon.GetContextValue(request, form, "isqy");
            string strChecksat = QueryWebCommon.GetContextValue(request,form,"checksat");
            string strchktype = QueryWebCommon.GetContextValue(request, form, "checktype");
            string strIsSetChildChecked = QueryWebCommon.GetContextValue(request, form, "IsSetChildChecked");
            string strNovirtual = QueryWebCommon.GetContextValue(request, form, "Novirtual");
            string strIsExpandFirst = QueryWebCommon.GetContextValue(request,form,"IsExpandFirst");
            // IsExpandFirst defaults to "1" when it is not sent, and it is stored only in the main
            // step.
            strIsExpandFirst = strIsExpandFirst == "" ? "1" : strIsExpandFirst;
            // Only the presence of a forward value counts, not its text. An empty value gives
            // "main" and, for example, "abc" gives "tree", so just these two mapping names are
            // ever used.
            strforward = strforward == "" ? "main" : "tree";
            string strIsfirstload = strforward == "tree" ? "0" : "1"; //是否首次加载初始化，如果是则返回参数   1为首次加载，0为二次加载
            string userArea = SolraDex.SystemRight.GBXXGL.UserRight.Area;
            string userNodeid = SolraDex.SystemRight.GBXXGL.UserRight.GetNodeId();
            string strclicknode = userNodeid;
            if ((struserNodeid != "") && (struserNodeid != userNodeid))
                strclicknode = struserNodeid;
            
            OrgTreeConfig orgTreeConfig = new OrgTreeConfig();
            if (userArea == "北京")
            {
                OrgTreeConfig_BJ orgconfig = new OrgTreeConfig_BJ(strIsfirstload, userNodeid, strHasjb02, strIsQy, strIsvirtual, strchktype, strNovirtual, strIsSetChildChecked);
                orgTreeConfig = orgconfig;
            }
            else if (userArea == "宁夏")
            {
                OrgTreeConfig_NX orgconfig = new OrgTreeConfig_NX();
                orgTreeConfig = orgconfig;
            }

            if (strforward == "tree")
            {
                IList NodeList = null;
                OrgTree orgTreeImpl = null;
                // Here any area other than "北京" falls to the "宁夏" builder, unlike
                // NewOrgTreeAction, so a tree request always gets a builder. The config in that
                // case may still be the base OrgTreeConfig.
                if (userArea == "北京")
                {
                    OrgTree_BJ orgTreeImpl_bj = new OrgTree_BJ();
                    orgTreeImpl = orgTreeImpl_bj;
                }
                else
                {
                    OrgTree_NX orgTreeImpl_nx = new OrgTree_NX();
                    orgTreeImpl = orgTreeImpl_nx;
                }
                //获取树
                NodeList = orgTreeImpl.GetTreeNode(strType, strlastgroup, userNodeid, strGuikou, strDmcod, orgTreeConfig);
                //参数传递
                form.Ctx.Put("nodes", NodeList);
                form.Ctx.Put("parentId", strDmcod);
                form.Ctx.Put("clicknode", strclicknode);
                // checksat is passed through unchanged, and only in the tree step.
                form.Ctx.Put("checksat", strChecksat);
            }
            else
            {
                form.Ctx.Put("treeType", orgTreeConfig.HasJb02);
                form.Ctx.Put("Isvirtual", orgTreeConfig.Isvirtual);
                form.Ctx.Put("rootname", orgTreeConfig.rootName);
                // In the main step the clicked node is always the user's own node; any nodeid sent
                // is ignored.
                form.Ctx.Put("clicknode", userNodeid);
                form.Ctx.Put("IsQYNode", orgTreeConfig.IsQY);
                form.Ctx.Put("checkType", orgTreeConfig.CheckBoxType);
                form.Ctx.Put("issetchildcheck", orgTreeConfig.IsSetChildChecked);
                form.Ctx.Put("IsExpandFirst", strIsExpandFirst);
            }


            return mapping.FindForward(strforward);
        }
    }
}
