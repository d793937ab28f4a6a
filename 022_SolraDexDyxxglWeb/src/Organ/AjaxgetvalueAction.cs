/*
 * Answers AJAX posts for organization pages. When an id is posted, it puts several D01Dao values
 * for that organization into the context. It also builds an alert text from three checks: whether
 * the organization lies under the session's NODE_ID node, whether it has members other than P3,
 * and whether it has child organizations. When MethodType is posted, it adds one count chosen by
 * that value. Both branches can run in the same request, and the forward is always "success".
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;

namespace SolraDex.Dyxxgl.Web.Organ
{
    class AjaxgetvalueAction: SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            if (request.Form["id"] != null)//获取单    位全程类型名称,上级单位名称,临时支部代码.如果没有，则不是添加行为，而是编辑行为.
            {
                
                form.Ctx.Put("value",D01Dao.GetD0121(request.Form["id"].ToString()));
                form.Ctx.Put("GetD0104",D01Dao.GetD0104(request.Form["id"].ToString()));
                form.Ctx.Put("GetD0101", D01Dao.GetD0101(request.Form["id"].ToString()));
                form.Ctx.Put("GetBJXD0106", D01Dao.GetBJXD0106(request.Form["id"].ToString()));

                string alert="";
                //检查是否在当前节点下
                String nodeId=HttpContext.Current.Session["NODE_ID"].ToString(); //当前节点号
                    // NODE_ID must be in the session, or the ToString call above throws; nothing
                    // in this method catches it.
                    if (!Data.Organ.CheckOrganCurrentNode(nodeId, request.Form["id"].ToString()))
                    {
                        alert="请选择当前节点下的党组织进行操作!";
                    }

                if (D01Dao.ifHaveMember_NotIncludeP3(request.Form["id"].ToString()))//检查是否存在成员，除P3外
                {
                    // A newline separates this message from an earlier one only when the node
                    // check already produced text.
                    if (alert != "") alert = alert+"\n请将该组织下的成员转入到临时党支部再进行操作";
                    else alert +="请将该组织下的成员转入到临时党支部再进行操作";
                }

                if (D01Dao.ifHaveChild(request.Form["id"].ToString()))//检查是否存在下级
                {
                    // This text is appended with no separator before it, unlike the member
                    // message.
                    alert += "请撤消该党委下的支部再进行操作";
                }

                // An empty alert is stored as the literal string "null" rather than left out, so
                // the page always finds an alert key whenever an id was posted.
                if (alert.Trim() == "")
                {
                    form.Ctx.Put("alert", "null");
                }
                else
                {
                    form.Ctx.Put("alert", alert);

                }
            }
            // This test does not depend on the id branch, so one post can fill both sets of keys.
            if (request.Form["MethodType"] != null)
            {
                if (request.Form["MethodType"].Trim() == "getMemberBack")
                {
                    form.Ctx.Put("getMemberBack", getMemberBack());
                }
                // organname must accompany getOrganCount, or ToString on the missing form value
                // throws.
                if (request.Form["MethodType"].Trim() == "getOrganCount")
                    form.Ctx.Put("getOrganCount", getOrganCount(request.Form["organname"].ToString()));
            }
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 该方法用于获取转出人员退回的人数
        /// </summary>
        /// <returns></returns>
        public static int getMemberBack()
        {
            // Only the number of rows returned for the session's NODE_ID is used; the table itself
            // is discarded.
            return TransferPerson.GetBackA00s(HttpContext.Current.Session["NODE_ID"].ToString()).Rows.Count;


        }

        /// <summary>
        /// 该方法用于获取临时党支部的个数
        /// </summary>
        /// <returns></returns>
        public static int getOrganCount(string name)
        {
            // Returns how many rows the lookup for this name yields, not a value read from those
            // rows.
            return Data.Organ.GetOrganCountForOut(name).Rows.Count;
        }
    }
}
