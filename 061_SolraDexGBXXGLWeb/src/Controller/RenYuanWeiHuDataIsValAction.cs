/*
 * Checks whether a posted code exists in a lookup table chosen by the request: dic names the
 * table, fld the column to match, and code the value. If a row matches, its Dmcod goes to the page
 * as hidvalue and success becomes true. If either name fails the identifier check, or no row
 * matches, success stays false.
 */
using System;
using System.Text.RegularExpressions;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 检查人员维护的基本信息在代码表中是否有该值
    /// </summary>
    public class RenYuanWeiHuDataIsValAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            bool isSuccess = false;
            string code = WebCommon.GetContextValue(form, request, "code");
            string dic = WebCommon.GetContextValue(form, request, "dic");
            string fld = WebCommon.GetContextValue(form, request, "fld");
            // Table and column names cannot be escaped the way values can, so they must pass the
            // identifier pattern before being joined into the SQL; only code goes through
            // SqlEscape.
            if (IsSqlName(dic) && IsSqlName(fld))
            {
                string sql = "select " + "Dmcod" + " from " + dic + " where " + fld + " = '" + SqlEscape(code) + "'";

                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)    //值在代码中有对应项
                {
                    isSuccess = true;
                    form.Ctx.Put("hidvalue", dt.Rows[0][0].ToString());
                }
            }
            form.Ctx.Put("success", isSuccess);

            return mapping.FindForward("success");
        }

        /// <summary>
        /// 表名或字段名只允许字母、数字和下划线
        /// </summary>
        private static bool IsSqlName(string name)
        {
            // For example "ZB09" and "A0101" pass, while "ZB09 x", "1abc", an empty name or null
            // fail.
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_]*$");
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        private static string SqlEscape(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
