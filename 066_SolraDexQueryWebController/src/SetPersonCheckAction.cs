/*
 * Marks which review has person checking: every s_review row is first reset to personcheck 0.
 * Then, only when ischeck is "1", rows with the given Reviewid are set to 1. Any other ischeck
 * value leaves all reviews cleared.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using NVelocity;
using SolraDex.ezWeb.Action;
namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 设置调查表的人员审核
    /// </summary>
    class SetPersonCheckAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string reviewid = request["reviewid"] ?? "";
            string ischeck = request["ischeck"] ?? "";

            //置为所有的调查表都没有人员审核
            string strSql = "update s_review set personcheck = 0";
            DataSource.ExecuteNonQuery(strSql);

            if (ischeck == "1")
            {
                strSql = "update s_review set personcheck = " + ischeck + " where Reviewid = '" + reviewid.Replace("'", "''") + "'";
                DataSource.ExecuteNonQuery(strSql);
            }
            return mapping.FindForward("success");
        }





    }
}
