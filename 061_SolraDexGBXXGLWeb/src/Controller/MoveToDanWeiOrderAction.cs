/*
 * Shows and saves the ordering of units in a tree. MoveToDanWeiOrderAction resolves which tree
 * nodes are in scope, pages and optionally sorts their zb02 rows, and passes the paging, sort and
 * selection state back to the view so that state comes back with the next request.
 * UpdateMoveToDanWeiOrderAction receives the new order as a list of 1-based positions into the
 * same node list and moves the selected positions to a target slot. It then stores each unit's new
 * index, passes the change to ObbevikCommon.DoObbevik, and writes an operation log row with the
 * old and new orders.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using SolraDex.GBXXGL.Data;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class MoveToDanWeiOrderAction : ezWeb.Controller.Action
    {
        public MoveToDanWeiOrderAction()
        {
        }
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string unitsIdStr = WebCommon.GetContextValue(request, form, "unitsId");
            string dw_id = WebCommon.GetContextValue(request, form, "dwid");
            string treeType = WebCommon.GetContextValue(request, form, "treetype");
            string utype = WebCommon.GetContextValue(request, form, "utype");
            string selectOrder = WebCommon.GetContextValue(request, form, "selectOrder");
            string gktype = WebCommon.GetContextValue(request, form, "gktype");

            ZB02Dao dao = new ZB02Dao();

            GetTreeNode gtn = new GetTreeNode();

            // With no tree type posted, the tree type comes from GetTreeNode.
            if (treeType == "")
            {
                treeType = gtn.GetNodeType();
            }

            // Tree type "1" with neither unitsId nor dwid picks the first GK unit. utype is passed
            // by ref, so that call can change it.
            if (treeType == "1" && unitsIdStr == "" && dw_id == "")
            {
                ListG099Action lg = new ListG099Action();
                unitsIdStr = lg.GetFirstGKDW(gktype, ref utype, form, mapping);

            }
            // utype "GK" selects the GK list title; any other value selects the unit list title.
            string ListTitle = utype == "GK" ? "归口列表" : "单位列表";
            form.Ctx.Put("ListTitle", ListTitle);

            IList node = gtn.GetAllNode(unitsIdStr, utype, dw_id, treeType, gktype);
            // The session PageSize must hold a number, because int.Parse of empty text throws.
            int pageSize = int.Parse("" + System.Web.HttpContext.Current.Session["PageSize"]);
            int pageno = 0;
            // Pages start at 0 when no pageno is posted.
            pageno = request["pageno"] != null ? int.Parse(request["pageno"]) : 0;

            string sort = request["sort"] == null ? "" : request["sort"];
            int count = 0;

            IList list = null;
            form.Ctx.Put("cur_sort", sort);
            // The value stored as sort is the direction for the next click. With no sort the
            // default order is listed and desc is offered. A sort ending in asc offers desc, and
            // any other sort offers asc.
            if (sort == "")
            {
                list = dao.GetPage(pageno, pageSize, ref count, node);
                form.Ctx.Put("sort", "desc");
            }
            else
            {
                if (sort.EndsWith("asc"))
                    form.Ctx.Put("sort", "desc");
                else
                    form.Ctx.Put("sort", "asc");
                list = dao.GetPageZb02Sort(pageno, pageSize, ref count, sort, node);
            }
            DataSource.SetPagerData(form, count, pageSize, pageno);
            form.Ctx.Put("objects", list);
            form.Ctx.Put("unitsId", unitsIdStr);
            form.Ctx.Put("dwid", dw_id);
            form.Ctx.Put("treetype", treeType);
            form.Ctx.Put("utype", utype);
            // The trailing separator is trimmed, so selectOrder goes back as a plain pipe list
            // such as 2|5.
            form.Ctx.Put("selectOrder", selectOrder.TrimEnd('|'));
            form.Ctx.Put("gktype", gktype);

            return mapping.FindForward("success");
        }
    }
    public class UpdateMoveToDanWeiOrderAction : ezWeb.Controller.Action
    {
        public UpdateMoveToDanWeiOrderAction()
        {
        }
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // orders is the current display order as a pipe list of 1-based positions into the
            // node list, for example 1|2|3|4.
            string orders = System.Web.HttpUtility.UrlDecode(request["orders"]);
            string selectOrder = WebCommon.GetContextValue(request, form, "selectOrder");
            string selectIndex = WebCommon.GetContextValue(request, form, "selectIndex");
            string direction = request["direction"];
            string unitsIdStr = WebCommon.GetContextValue(request, form, "unitsId");
            string dw_id = WebCommon.GetContextValue(request, form, "dwid");
            string utype = WebCommon.GetContextValue(request, form, "utype");
            string treeType = WebCommon.GetContextValue(request, form, "treetype");
            string gktype = WebCommon.GetContextValue(request, form, "gktype");
            string nodeId = UserRight.GetNodeId();
            // Each selected position is cut out of orders, leaving an empty slot so the remaining
            // entries keep their positions. Position 1 gets a space instead: if it comes first,
            // Trim('|') below would drop an empty leading slot and shift every later index by one.
            string[] selectorders = selectOrder.Split('|');
            for (int i = 0; i < selectorders.Length; i++)
            {
                if (selectorders[i] == "1")
                {
                    orders = ("|" + orders).Replace("|" + selectorders[i] + "|", "| |");
                }
                else
                {
                    orders = ("|" + orders).Replace("|" + selectorders[i] + "|", "||");
                }
            }
            string[] tempores = orders.Trim('|').Split('|');
            orders = "";
            // Empty slots are dropped, but i still counts them, so selectIndex refers to positions
            // in the original list. The selected block is inserted just before the entry at
            // selectIndex. Example: orders 1|2|3|4, selectOrder 3 and selectIndex 2 give 1|2||4
            // after the cut and 1|3|2|4 here, so 3 moves in front of 2.
            for (int i = 0; i < tempores.Length; i++)
            {
                if (tempores[i] != "")
                {
                    if ((i + 1).ToString() == selectIndex)
                    {
                        orders = orders + selectOrder + "|" + tempores[i] + "|";
                    }
                    else
                    {
                        orders = orders + tempores[i] + "|";
                    }
                }
            }
            // Outer spaces and pipes are trimmed and the rest becomes a comma list, here 1,3,2,4.
            orders = orders.Trim(' ').Trim('|').Replace("|", ",");

            GetTreeNode gtn = new GetTreeNode();
            if (treeType == "")
            {
                treeType = gtn.GetNodeType();
            }
            string newB00 = "";
            string hnewB00 = "";
            string holdB00 = "";
            if (orders != null && orders != "")
            {
                ZB02Dao dao = new ZB02Dao();
                IList node = gtn.GetAllNode(unitsIdStr, utype, dw_id, treeType, gktype);
                string[] newbb = orders.Split(',');
                // Orders are applied only when the list has exactly one entry per node. Otherwise
                // nothing is updated, newB00 stays empty, and the later steps run with empty
                // lists.
                if (node.Count > 0 && newbb.Length == node.Count)
                {
                    for (int i = 0; i < newbb.Length; i++)
                    {
                        string temp = newbb[i];
                        if (temp != "")
                        {
                            // Each entry is a 1-based index into node, so entry 3 at position i
                            // moves the third current node to index i.
                            int index = int.Parse(temp) - 1;
                            GetTreeNode.NewOrgTree nt = (GetTreeNode.NewOrgTree)node[index];
                            string b00 = nt.DmCod;
                            string B0101 = nt.DmCpt;

                            // The stored order value is the 0-based new position i.
                            ZB02 zb02 =new ZB02(b00, i);
                            dao.updateInpfrq(gktype, nodeId, unitsIdStr, zb02, b00);
                            newB00 = newB00 == "" ? b00 : newB00 + "," + b00;

                            GetTreeNode.NewOrgTree tempNode = (GetTreeNode.NewOrgTree)node[i];
                            string tempb00 = tempNode.DmCod;
                            string tempB0101 = tempNode.DmCpt;
                            int porder = i + 1;
                            // hnewB00 records the unit now at position i, and holdB00 records the
                            // unit that was there before. Each is written as
                            // ;B00,code|porder,n|B0101,name with a 1-based porder, and they become
                            // the new and old values of the log row.
                            hnewB00 += ";B00," + b00 + "|porder," + porder + "|B0101," + B0101;
                            holdB00 += ";B00," + tempb00 + "|porder," + porder + "|B0101," + tempB0101;

                        }                        

                    }
                }
            }

            try
            {
                // unitCodes holds the whole comma list of new codes as one element, with quotes
                // removed. newb00 is rewritten into one UDPerOrderByUnit command per code.
                string[] unitCodes = new string[] { newB00.Replace("'", "") };
                string entryCode = "ZB02";
                string[] newb00 = newB00.Split(',');
                for (int i = 0; i < newb00.Length; i++)
                {
                    newb00[i] = "UDPerOrderByUnit \'" + newb00[i].ToString() + "\'";
                }
                EnumCommon.HandleTypes[] handleTypes = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.AFFAIR_LEVEL_PULL };
                ObbevikCommon.DoObbevik(unitCodes, entryCode, newb00, handleTypes, "单位排序功能:" + entryCode);
            }
            catch (Exception exp)
            {
                // If the call throws, the action still forwards to success and skips the log row.
                return mapping.FindForward("success");
            }

            try
            {
                System.Web.HttpRequest dbRequest; //声明一个HttpRequest对象，为获取Web用户的IP地址做准备；
                dbRequest = System.Web.HttpContext.Current.Request; //把Web用户请求赋予dbRequest对象；
                // The client address comes from X-Forwarded-For, then REMOTE_ADDR, then
                // UserHostAddress, whichever first gives a value.
                string user_ip = dbRequest.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (string.IsNullOrEmpty(user_ip))
                    user_ip = dbRequest.ServerVariables["REMOTE_ADDR"];
                if (string.IsNullOrEmpty(user_ip))
                    user_ip = dbRequest.UserHostAddress;
                // The session must hold SYSTEM_ID as a number, plus USER_ID; a missing one throws
                // inside the try, so no log row is written.
                int systemid = int.Parse(System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString());
                string username = "" + System.Web.HttpContext.Current.Session["USER_NAME"];
                string nodeid = "" + System.Web.HttpContext.Current.Session["NODE_ID"];
                string userid = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
                string sqllog = @"insert into bap_op_log
	                                (LOG_ID,LOG_DATE,LOG_TYPE,OP_NAME,OP_TYPE,OP_TABLE,OP_PK_VALUE,
                                    OP_OLD,OP_NEW,OP_USER_NAME,OP_USER_ID,OP_CLASS,USERIP,nodeid,systemid) 
                                   values
	                                ('{0}', '{1}', 'paixu', 'update', 'form', 'ZB02', 
                                     '{2}', '{3}','{4}', '{5}', '{6}','SolraDex.GBXXGL.Web.Controller.MoveUpDownAction','{7}','{8}','{9}')";
                // The logged key is dwid when present, else unitsId, and every text value has its
                // quotes doubled before formatting.
                sqllog = string.Format(sqllog, System.Guid.NewGuid(), DateTime.Now.ToString(), ("" + (dw_id == "" ? unitsIdStr : dw_id)).Replace("'", "''"), holdB00.Replace("'", "''"), hnewB00.Replace("'", "''"), username.Replace("'", "''"), userid.Replace("'", "''"), ("" + user_ip).Replace("'", "''"), nodeid.Replace("'", "''"), systemid);
                // Any failure while logging is caught and ignored, and the forward still goes to
                // success.
                DataSource.ExecuteNonQuery(sqllog);
            }
            catch (Exception exp)
            { }
            return mapping.FindForward("success");
        }
    }
}
