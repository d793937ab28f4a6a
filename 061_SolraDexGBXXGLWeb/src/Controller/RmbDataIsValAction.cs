/*
 * Checks that a person's A01 row has both BJXA0110 and BJXA0118 filled in before the page goes on.
 * It returns success together with a prompt naming the information still to be entered.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    public class RmbDataIsValAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            bool isSuccess = false;
            string personid = WebCommon.GetContextValue(form, request, "personid");

            // Only the first row for the id is read. An unknown id leaves success false and the
            // message empty.
            string getA01Sql = "SELECT BJXA0110,BJXA0118 FROM a01 WHERE a00 ='{0}'";
            getA01Sql = string.Format(getA01Sql, SqlEscape(personid));
            string message = "";
            DataTable a01Dt = DataSource.ExecuteQuery(getA01Sql);
            if (a01Dt.Rows.Count > 0)
            {
                DataRow a01Dr = a01Dt.Rows[0];
                string BJXA0110 = a01Dr["BJXA0110"].ToString();
                string BJXA0118 = a01Dr["BJXA0118"].ToString();
                // BJXA0118 counts as missing when it equals the fixed GUID string, and BJXA0110
                // counts as missing when it is empty; success needs both present.
                if (!string.IsNullOrEmpty(BJXA0110) && !BJXA0118.Equals("00000000-0000-0000-0000-000000000000"))
                {
                    isSuccess = true;
                }
                else
                {
                    // The three prompts cover the cases: only the cadre category missing, only the
                    // main post unit missing, or both missing.
                    if (string.IsNullOrEmpty(BJXA0110) && !BJXA0118.Equals("00000000-0000-0000-0000-000000000000"))
                    {
                        message = "请补录干部类别信息";
                    }
                    else if (!string.IsNullOrEmpty(BJXA0110) && BJXA0118.Equals("00000000-0000-0000-0000-000000000000"))
                    {
                        message = "请补录主要任职单位信息";
                    }
                    else
                    {
                        message = "请补录干部类别和主要任职单位信息";
                    }
                }
            }

            form.Ctx.Put("message", message);
            form.Ctx.Put("success", isSuccess);

            return mapping.FindForward("success");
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
