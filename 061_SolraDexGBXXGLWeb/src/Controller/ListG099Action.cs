/*
 * Lists the units or categories under the selected tree node, one page at a time and optionally
 * sorted. When tree type "1" is in use and no node is chosen, GetFirstGKDW picks the first
 * category and switches the list to categories. The node list comes from GetTreeNode.GetAllNode,
 * and ZB02Dao pages it. The filter parameters are echoed back so paging and sorting links keep the
 * same selection.
 */
using System;
using System.Data;
using System.Web;
using System.Collections;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class ListG099Action : Action
    {
        public ListG099Action()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response,
                   ActionForm form, ActionMapping mapping)
        {
            string unitsId = WebCommon.GetContextValue(request, form, "unitsId");
            string dwid = WebCommon.GetContextValue(request, form, "dwid");
            string treetype = WebCommon.GetContextValue(request, form, "treetype");
            
            string utype = WebCommon.GetContextValue(request, form, "utype");//节点是否有选中，如果有选中，则为"ORG"
           
            string gktype = WebCommon.GetContextValue(request, form, "gktype");//归口类型
            
            ZB02Dao zb02dao = new ZB02Dao();
            GetTreeNode getTreeNode = new GetTreeNode();
            
            //如果layerTreeType为空,取权限对象的节点类型
            if (treetype == "")
            {
                // An empty tree type falls back to the node type held by the rights object.
                treetype = getTreeNode.GetNodeType();
            }

            //如果页面上节点是空的话，则按节点类型读取第一个节点
            if (treetype == "1" && unitsId == "" && dwid == "")
            {
                // Only the side effects are used here: utype may become "GK", and MinDmcod and
                // MinNodeType are put into the context.
                string temp = GetFirstGKDW(gktype, ref utype, form, mapping);
            }

            //显示标题区分单位和归口列表
            string ListTitle =  utype == "GK" ? "归口列表" : "单位列表";
            form.Ctx.Put("ListTitle", ListTitle);

            IList list = getTreeNode.GetAllNode(unitsId, utype, dwid, treetype, gktype);
            
            // The page size comes from the session and is parsed as an integer.
            int pagerSize = int.Parse(System.Web.HttpContext.Current.Session["PageSize"] + "");
            int nNo = 0;
            if (request["pageno"] != null)
                nNo = int.Parse(request["pageno"] ?? "");

            string sort = request["sort"] ?? "";
            int count = 0;
            IList objects = null; 
            
            form.Ctx.Put("cur_sort", sort);
            // The current sort is echoed as "cur_sort", and "sort" holds the direction for the
            // next click. No sort gives the default page with next "desc". A sort ending in "asc"
            // gives next "desc", and anything else gives next "asc".
            if (sort == "")
            {
                objects = zb02dao.GetPage(nNo, pagerSize, ref count, list);

                form.Ctx.Put("sort", "desc");//desc  降序排序
                
            }
            else
            {
                if (sort.EndsWith("asc"))
                    form.Ctx.Put("sort", "desc");//desc  降序排序
                else
                    form.Ctx.Put("sort", "asc");//asc 升序排序
                
                objects = zb02dao.GetPageZb02Sort(nNo, pagerSize, ref count, sort, list);
            }

            // count is filled by the paging call through ref, so the pager must be set after the
            // page is fetched.
            DataSource.SetPagerData(form, count, pagerSize, nNo);
            form.Ctx.Put("objects", objects);//把对象放到form中
            
            //post参数
            form.Ctx.Put("unitsId", unitsId);
            form.Ctx.Put("dwid", dwid);

            form.Ctx.Put("treetype", treetype);
            form.Ctx.Put("utype", utype);

            return mapping.FindForward("success");
        }

        /// <summary>
        /// 获取归口的第一个节点
        /// </summary>
        public string GetFirstGKDW(string gktype, ref string nodetype, ActionForm form, ActionMapping mapping)
        {
            IList dlist = null;
            Unit unit = new Unit();
            string result = "";
            string nodeNodetype = UserRight.GetNodeNodetype();
            if (nodeNodetype == "0")
            {
                #region
                switch (gktype)
                {
                    case "gk1":
                    case "":
                        dlist = unit.GetMinGuiKou1Dmcod();
                        break;
                    case "gk2":
                        dlist = unit.GetMinGuiKou2Dmcod();
                        break;

                    case "gk3":
                        dlist = unit.GetMinGuiKou3Dmcod();
                        break;

                }
                if (dlist.Count > 0)
                {
                    // The whole first row goes into the context as MinDmcod. Its Dmcod column is
                    // the return value.
                    form.Ctx.Put("MinDmcod", dlist[0]);

                    System.Data.DataRow dr = dlist[0] as System.Data.DataRow;
                    result = dr["Dmcod"].ToString();
                }
                #endregion

                nodetype = "GK";
                form.Ctx.Put("MinNodeType", nodetype);

            }
            return result;
        }
    }
}
