/*
 * Prepares one page of the unit list for the view. Values come from the request or form context,
 * and a missing tree type is looked up for the current node. On a first visit with nothing
 * selected, the starting unit comes from JB02Dao (tree type "1", node type "GK") or from ZB02Dao
 * (tree type "2", node type "DW"). ZB02Dao.GetAllNode then loads the rows, which are returned
 * whole or sorted. The rows, pager data, DAO and unit id are then put into the view context.
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using NVelocity;
using System.Collections;


namespace SolraDex.Query.Web.Controller
{
    public class ListDWAction : Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string unitId = QueryWebCommon.GetContextValue(request, form, "unitsId");
            string dw = QueryWebCommon.GetContextValue(request, form, "dwid");
            string treetype = QueryWebCommon.GetContextValue(request, form, "treetype");
            string nodetype = QueryWebCommon.GetContextValue(request, form, "nodetype");//单位还是国控

            NewOrgTreeAction orgTreeAction = new NewOrgTreeAction();
            string nodeid = SolraDex.GBXXGL.Web.UserRight.GetNodeId();
            if (treetype == "") //如果前台异常，则查找服务器
                treetype = orgTreeAction.GetNodeJb02Type(nodeid);

            //国控类型是1，单位类型是2
            JB02Dao jb02dao = new JB02Dao();
            ZB02Dao zb02dao = new ZB02Dao();

            //登陆进来时得到最小的Mindmcod
            if (treetype == "1" && unitId == "" && dw == "")
            {
                // On first entry with no unit chosen, the list starts from the lowest-ordered
                // guikou, when the node has any guikou rows.
                IList jb02mindmcod = jb02dao.GetMinDmcod();
                nodetype = "GK";
                form.Ctx.Put("MinNodeType", nodetype);
                if (jb02mindmcod.Count > 0)
                {
                    form.Ctx.Put("MinDmcod", jb02mindmcod[0]);
                    DataRow jb02MinDmcod = jb02mindmcod[0] as DataRow;
                    unitId = jb02MinDmcod["Dmcod"].ToString();
                }
            }
            // For tree type 2 the starting unit is taken whenever dw is empty, whatever unitsId
            // holds, and its Dmcod becomes dw.
            if (treetype == "2" && dw == "")
            {
                IList zb02mindmcod = zb02dao.GetMinDmcod();
                form.Ctx.Put("MinDmcod", zb02mindmcod[0]);
                nodetype = "DW";
                form.Ctx.Put("MinNodeType", nodetype);
                DataRow zb02MinDmcod = zb02mindmcod[0] as DataRow;
                dw = zb02MinDmcod["Dmcod"].ToString();
            }
            IList contextObject = zb02dao.GetAllNode(unitId, nodetype, dw, treetype);
            IList objects = null;
            // The session must hold a whole number under PageSize; a missing value becomes an
            // empty string and int.Parse throws. A pageno that is present but not numeric throws
            // in the same way.
            int pageSize = int.Parse(System.Web.HttpContext.Current.Session["PageSize"] + "");
            int pageno = 0;//当前页码 
            if (request["pageno"] != null) pageno = int.Parse(request["pageno"] ?? "");
            string sort = request["sort"] ?? "";
            int total = 0;

            form.Ctx.Put("cur_sort", sort);
            if (sort == "")
            {
                objects = zb02dao.GetPage(pageno, pageSize, ref total, contextObject);
                form.Ctx.Put("sort", "desc");
             }
            else
            {
                // The context gets the opposite of the current direction for the next click:
                // "dmcod asc" gives "desc", any other non-empty sort gives "asc", and no sort at
                // all offers "desc".
                if(sort.EndsWith("asc"))
                    form.Ctx.Put("sort", "desc");
                else
                    form.Ctx.Put("sort", "asc");
                objects = zb02dao.GetPageZb02Sort(pageno, pageSize, ref total, sort, contextObject);
            }
            DataSource.SetPagerData(form, total, pageSize, pageno);
            // 将查询结果添加到velocity引擎上下文中
            form.Ctx.Put("objects", objects);
            form.Ctx.Put("dao", zb02dao);
            // unitsId goes back to the view, including the starting code picked above when there
            // was one.
            form.Ctx.Put("unitsId", unitId);
            return mapping.FindForward("success");
        }
    }
}
