/*
 * Looks up the query template type whose codevalue matches the CodeValue parameter and puts that
 * type's parent nodes, loaded by the type DAO, into "typenodes" for the tree view. Only the first
 * matching codeid is used, and with no match an empty list is passed. The forward parameter
 * defaults to "success".
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web ;
using SolraDex.Query.Data ;
using System.Collections ;
using SolraDex.Query.Web.Model ;
using System.Web.SessionState;
namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// TypeTree 的摘要说明
    /// </summary>
    class TypeTemplateTreeAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strForward = QueryWebCommon.GetContextValue(request, form, "forward");
            if (strForward == "")
            {
                strForward = "success";
            }

            string strCodeValue = QueryWebCommon.GetContextValue(request, form, "CodeValue");
            string strNodeID = SolraDex.GBXXGL.Web.UserRight.GetNodeId();
            IList AddNeedTypeNodes = new ArrayList();//此list包含初始化要呈现的两层节点信息
            IList needTypeNodes = new ArrayList();
            string strAddNeedTypeNodes = string.Empty;
            // Single quotes in the code value are doubled, so the value stays inside the quoted
            // literal.
            string sqlstr = "select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where codevalue = '" + (strCodeValue + "").Replace("'", "''") + "'";
            DataTable dt =DataSource.ExecuteQuery(sqlstr);
            BAP_CT_QUERY_TEMPLATE_TYPEDAO objTypeDAO = new BAP_CT_QUERY_TEMPLATE_TYPEDAO();
            BAP_QUERY_TEMPLATEDAO objTempDAO = new BAP_QUERY_TEMPLATEDAO();
            if (dt.Rows.Count > 0)
            {
                strAddNeedTypeNodes = dt.Rows[0][0].ToString();
                // The codeid from the first row is handed to the DAO, which returns the parent
                // type nodes to show.
                AddNeedTypeNodes = objTypeDAO.GetBAP_CT_QUERY_TEMPLATE_TYPE_PARENT(strAddNeedTypeNodes);
                
            }

            form.Ctx.Put("typenodes", AddNeedTypeNodes);



            return mapping.FindForward(strForward);
        }
    }
}
