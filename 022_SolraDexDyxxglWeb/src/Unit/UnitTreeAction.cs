/*
 * Returns one level of a unit tree: the top units of a node, or the children of a given parent
 * unit, stored in the context as "Units". The node id, parentid, underall, gbtree and sharetype
 * values each come from the request first and the context second. gbtree "1" selects a separate
 * family of queries, and sharetype picks between their T0 and T1 variants. Without a request node
 * id, a synchronising stored procedure may also run first.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Dyxxgl.Web.Common;

namespace SolraDex.Dyxxgl.Web.Unit
{
    /// <summary>
    /// 单位树Action类（提供单位树页面的一系列请求处理操作）
    /// </summary>
    public class UnitTreeAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Series of decisions to "Execute" the requested action.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            SolraDex.Dyxxgl.Web.Common.SessionSet.InitSession();
            string strNodeID = request["NodeID"] == null ? "" : request["NodeID"];
            string strParentID = request["parentid"] == null ? "" : request["parentid"];
            
            if (strNodeID == "")
            {
                strNodeID = form.Ctx.Get("NodeID") + "";
                // 调用存储过程，从中间库同步数据
                try
                {
                    // The procedure runs only when sys.objects lists it as a SQL or CLR procedure,
                    // so databases without it skip the call.
                    SolraDex.Dyxxgl.Data.DataSource.ExecuteNonQuery(" IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[SynZB02_Hiber]') AND type in (N'P', N'PC'))  EXEC dbo.SynZB02_Hiber @nodeid = '" + strNodeID.Replace("'", "''") + "' ");

                }
                catch (Exception exp2)
                {
                    // Any failure of the sync is swallowed, and tree loading continues with the
                    // existing data.
                    string Err = exp2.Message;
                }
            }

            //用于处理第一个下拉框为“所有已转”时加载数据
            string underall = request["underall"] == null ? "" : request["underall"];
            if (underall == "")
            {
                underall = form.Ctx.Get("underall") + "";
            }

            // 要显示“按干部归属的单位树”还是“公司树”
            string gbtree = request["gbtree"] == null ? "" : request["gbtree"];
            if (gbtree == "")
            {
                gbtree = form.Ctx.Get("gbtree") + "";
            }

            // 要显示“已兼职”还是“已转出”
            string sharetype = request["sharetype"] == null ? "" : request["sharetype"];
            if (sharetype == "")
            {
                sharetype = form.Ctx.Get("sharetype") + "";
            }

            // sharetype "0" selects the T0 query; any other value, including empty, selects T1.
            // This branch returns before the node id check below.
            if (gbtree == "1")
            {
                // An empty, null or all-zero GUID parent id means no parent, so top-level units
                // are loaded.
                if (strParentID == "" || strParentID == "00000000-0000-0000-0000-000000000000" || strParentID == null)
                {
                    if (sharetype == "0")
                    {
                        form.Ctx.Put("Units", Data.Unit.GetTopUnit_gb_T0(strNodeID));
                    }
                    else
                    {
                        form.Ctx.Put("Units", Data.Unit.GetTopUnit_gb_T1(strNodeID));
                    }
                }
                else
                {
                    if (sharetype == "0")
                    {
                        form.Ctx.Put("Units", Data.Unit.GetChildUnit_gb_T0(strNodeID, strParentID));
                    }
                    else
                    {
                        form.Ctx.Put("Units", Data.Unit.GetChildUnit_gb_T1(strNodeID, strParentID));
                    }
                }
                // isgbtree is set to "1" only on this branch.
                form.Ctx.Put("isgbtree", "1");
                return mapping.FindForward("success");
            }
            else if (strNodeID == "" || strNodeID == null)
            {
                return mapping.FindForward("error");
            }
           

            // The same root test as the gbtree branch.
            if (strParentID == "" || strParentID == "00000000-0000-0000-0000-000000000000" || strParentID == null)
            {
                // zhrestore is set to 1 only if it is unset, so a value already in the session is
                // kept.
                if (HttpContext.Current.Session["zhrestore"] == null)
                {
                    HttpContext.Current.Session["zhrestore"] = 1;
                }

                // Only underall "1" switches to GetTopUnitUnderAll; any other value, including
                // empty, uses GetTopUnit.
                if (underall != "1")
                {
                    form.Ctx.Put("Units", Data.Unit.GetTopUnit(strNodeID));
                }
                else
                {
                    form.Ctx.Put("Units", Data.Unit.GetTopUnitUnderAll(strNodeID));
                }
            }
            else
            {
                // A real parent id loads only that parent's direct children under the node.
                form.Ctx.Put("Units", Data.Unit.GetChildUnit(strNodeID, strParentID));
            }
            return mapping.FindForward("success");

        }
    }//class
}//namespace
