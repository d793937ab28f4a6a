/*
 * Builds the tree text for callers outside the actions. It picks the builder and config by the
 * current user's area, just as the actions do, and returns the builder's GetTreeNodeStr result.
 */
using SolraDex.BAP.Util;
using SolraDex.SystemRight.GBXXGL;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.OrgTree.Web
{
    public class OrgTreeUtil
    {

        
        public string GetTreeSql(string nodetype, string strGuiKou, string strDmCod, string groupid,string Isvirtual,string Novirtual)
        {
            string userArea = SolraDex.SystemRight.GBXXGL.UserRight.Area;
            string userNodeid = SolraDex.SystemRight.GBXXGL.UserRight.GetNodeId();
            string strGetSql = "";
            OrgTree orgTreeImpl = null;
            OrgTreeConfig orgTreeConfig = new OrgTreeConfig();
            if (userArea == "北京")
            {
                OrgTree_BJ orgTreeImpl_bj = new OrgTree_BJ();
                // The "北京" config is built as a first load ("1") with no hasjb02, isqy or checkbox
                // type, and with IsSetChildChecked "0".
                OrgTreeConfig_BJ orgconfig = new OrgTreeConfig_BJ("1", userNodeid, "", "",Isvirtual,"",Novirtual,"0");
                orgconfig.Isvirtual = Isvirtual;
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
            if (orgTreeImpl == null)
            {
                return strGetSql;
            }
            strGetSql = orgTreeImpl.GetTreeNodeStr(nodetype, groupid, userNodeid, strGuiKou, strDmCod, orgTreeConfig);
            return strGetSql;
        }

        public string GetTreeSql(string nodetype, string strGuiKou, string strDmCod, string groupid)
        {
            // Short form that passes an empty Isvirtual and a Novirtual of "1".
            return GetTreeSql(nodetype, strGuiKou, strDmCod, groupid, "", "1");
        }
    }
}
