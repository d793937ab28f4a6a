/*
 * Turns a leader-attention item into a redirect to the generic query page GetSqlStrAction.do. It
 * finds the query template linked to ItemKey and that template's display template, then picks the
 * query-string parameters by the template's group code. Groups A, D and B pass the organisation id
 * d00 and may swap in the operator's own display template. Any other group passes a parameter
 * string built from the template's WHERE text. If either template lookup returns the Guid.Empty
 * text, the action forwards to error without redirecting.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using SolraDex.Dyzhcx.Data.LeadAttention.Common;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.Dyzhcx.Web.Util;



namespace SolraDex.Dyzhcx.Web.Common.LeadAttention
{
    /// <summary>
    /// ReCheckAction 的摘要说明。
    /// </summary>
    public class ReCheckAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //1.获取D00
            string D00 = Util.Common.GetContextValue_GUID(form, request, "D00");
            string ItemKey = Util.Common.GetContextValue(form, request, "ItemKey");

            //number和curnumber都为客户端传递的字符串，保持原值
            string number = request["number"];
            string curnumber = request["curnumber"];

            //获取操作员ID与系统ID
            string USER_ID = HttpContext.Current.Session["USER_ID"] + "";
            string SYSTEM_ID = HttpContext.Current.Session["SYSTEM_ID"] + "";
            string tempId = s_LeadAttention_Item_Query_Template_R.GetTemplateIDByItemKey(ItemKey);
            // Only the Guid.Empty text is treated as no template here; an empty string goes on to
            // the display-template lookup.
            if (tempId != System.Guid.Empty.ToString())
            {
                //获取显示模板ID
                string DisplayTempId = BAP_QUERY_TEMPLATE_RELATION.GetDisplayTemplateID(tempId);
                if (DisplayTempId != System.Guid.Empty.ToString())
                {
                    string url = "";
                    //根据模板ID获取where条件中包含的组代码
                    string grp = BAP_QUERY_TEMPLATE.GetGroupIDByTemplateID(tempId);
                    if (grp == "A")//人员组      
                    {
                        //获取人员条件
                        string a00whereSql = BAP_QUERY_TEMPLATE.GetA00WhereSqlByTemplateID(tempId, D00);
                        //获取操作员触发动作时的关联显示模板
                        string sql = "select displaytemplateid from Bap_User_Grp_DisplayTemplate_R where userid='" + USER_ID.Replace("'", "''") + "' and systemid='" + SYSTEM_ID.Replace("'", "''") + "' and grpcod='" + grp + "Browse'";
                        // When no row matches, the result is null and the template's own display
                        // template stays; otherwise the operator's choice for grpcod "ABrowse"
                        // replaces it.
                        object stemp = SolraDex.Dyzhcx.Data.DataSource.ExecuteScalar(sql);
                        if (stemp != null) DisplayTempId = stemp.ToString();
                        url = "/Dyzhcx/Common/Query/GetSqlStrAction.do?tempid=" + tempId + "&displaytempid=" + DisplayTempId + "&d00=" + D00 + "&number=" + number + "&curnumber=" + curnumber + "";
                    }
                    else if (grp == "D" || grp == "B")
                    {
                        //获取组织条件
                        string d00whereSql = BAP_QUERY_TEMPLATE.GetD00WhereSqlByTemplateID(tempId, D00);
                        // Same lookup as for group A, with grpcod "DBrowse" or "BBrowse".
                        string sql = "select displaytemplateid from Bap_User_Grp_DisplayTemplate_R where userid='" + USER_ID.Replace("'", "''") + "' and systemid='" + SYSTEM_ID.Replace("'", "''") + "' and grpcod='" + grp + "Browse'";
                        object stemp = SolraDex.Dyzhcx.Data.DataSource.ExecuteScalar(sql);
                        if (stemp != null) DisplayTempId = stemp.ToString();
                        url = "/Dyzhcx/Common/Query/GetSqlStrAction.do?tempid=" + tempId + "&displaytempid=" + DisplayTempId + "&d00=" + D00 + "&number=" + number + "&curnumber=" + curnumber + "";
                    }
                    else
                    {
                        //获取where条件
                        string whereSql = BAP_QUERY_TEMPLATE.GetWhereSqlByTemplateID(tempId);
                        //获取查询因子
                        string para = BAP_QUERY_TEMPLATE.GetParaBunckByWhereSQL(whereSql, D00);
                        // Here the redirect carries para instead of d00.
                        url = "/Dyzhcx/Common/Query/GetSqlStrAction.do?tempid=" + tempId + "&displaytempid=" + DisplayTempId + "&para=" + para + "&number=" + number + "&curnumber=" + curnumber + "";
                    }
                    // Redirect called with only a URL ends the response, so the forward below is
                    // normally not reached.
                    response.Redirect(url);
                    return mapping.FindForward("success");
                }
                else
                    return mapping.FindForward("error");
            }
            else
                return mapping.FindForward("error");
        }
    }
}
