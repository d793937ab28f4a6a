/*
 * Prepares menu and query-parameter data for the scheme menu view and picks the forward name. With
 * a pointid, it records whether the current user holds a role granting one fixed function with
 * RightValue "1", and which review has person checking set. With matching pointIDs and MenuNames
 * lists, it supplies only the query parameters; otherwise it also supplies the default tool menu.
 * The current node constants are added in every case.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web ;
using SolraDex.Query.Data ;
using System.Collections ;
using SolraDex.Query.Web.Model ;
using SolraDex.ezWeb;
using SolraDex.GBXXGL.Web;
namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// SchemeMenu 的摘要说明
    /// </summary>
    class SchemeMenuAction : SolraDex.ezWeb.Controller.Action
    {
        #region 构造函数
        public SchemeMenuAction()
        {
        }
        #endregion

        #region 成员方法
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strpointid = QueryWebCommon.GetContextValue(form, request, "pointid");
            string strForward = QueryWebCommon.GetContextValue(form, request, "forward") ?? "";
            string strpointIDs = QueryWebCommon.GetContextValue(form, request, "pointIDs");
            string strMenuNames = QueryWebCommon.GetContextValue(form, request, "MenuNames");

            // A missing or empty forward parameter falls back to "success", which the pointid
            // branch below may still replace.
            if (strForward == "") { strForward = "success"; }
            //ToolMenu 工具菜单
            //QueryPara 查询参数

            ResourceOption resourceOption = new ResourceOption();

            if (strpointid != "")
            {
                string userId = SolraDex.GBXXGL.Web.UserRight.GetUserId();
                string str = "select * from BAP_Role_Function_R rf left join BAP_USER_ROLE ur on  ur.role_ID = rf.roleid where rf.functionid ='068E492B-E21A-45A4-800A-4011B0A84C8F' and ur.user_ID = '" + (userId + "").Replace("'", "''") + "'";
                DataTable dt = DataSource.ExecuteQuery(str);
                string roleright="0";
                // roleright becomes "1" as soon as any row has RightValue "1"; the user filter
                // limits rows to roles assigned to this user.
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (dr["RightValue"] + "" == "1")
                        {
                            roleright="1";
                            break;
                        }
                    }
                }
                form.Ctx.Put("roleright", roleright);

                string bxvariablesql = "select Reviewid from s_review where personcheck=1";
                // Appending "" turns a null result into an empty string, so "pccheck" is empty
                // when no review has personcheck set.
                string bxvariable=DataSource.ExecuteScalar(bxvariablesql)+"";
                form.Ctx.Put("pccheck", bxvariable);
                // This one pointid switches the view to "reportsuccess", even when a forward was
                // given.
                if (strpointid == "D52657EB-3773-4CAA-86C5-B2B6312CB34F")
                {
                    strForward = "reportsuccess";
                }
            }
            else if (strpointIDs != string.Empty && strMenuNames != string.Empty && strpointIDs.Split('|').Length == strMenuNames.Split('|').Length)
            {
                IList QueryPara = resourceOption.GetQueryParaInfo();
                form.Ctx.Put("querypara", QueryPara);
            }
            else
            {
                IList ToolMenu = resourceOption.GetDefaultMenu();
                form.Ctx.Put("ToolMenu", ToolMenu);

                IList QueryPara = resourceOption.GetQueryParaInfo();
                form.Ctx.Put("querypara", QueryPara);
            }

            NodeContant nodeConstant = NodeConstantOption.GetCurrentNodeContant();
            form.Ctx.Put("nodeconstant", nodeConstant);
            return mapping.FindForward(strForward);
        }
        #endregion

    }
}
