/*
 * Reads the A0217 request value, looks up the first matching DmCpt in ZB08, and puts it in the
 * context as A0215B_FromA0217 before forwarding to success. The value is trimmed, its separators
 * are turned into '#', and one outer pair of ASCII or full-width parentheses is removed before it
 * is split. Each piece becomes one quoted item of an SQL IN list. A lookup error leaves the result
 * empty.
 */
using System;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;


namespace SolraDex.GBXXGL.Web.Controller
{
    public class A02Check_A0217Action : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {

            string A0217 = "";
            if (request["A0217"] != null)
            {
                A0217 = request["A0217"].ToString();
            }

            string A0217_temp = "";

            try
            {
                A0217_temp = A0217.Trim();
                // The full-width enumeration comma, the full-width comma, the ASCII comma and the
                // space all count as separators; e.g. "(A、B,C)" becomes "(A#B#C)".
                A0217_temp = A0217_temp.Replace('、', '#').Replace('，', '#').Replace(',', '#').Replace(' ', '#');

                // Only values longer than two characters are unwrapped, so "()" stays as it is; a
                // mismatched pair such as "(A#B）" keeps both characters.
                if (A0217_temp.Length > 2)
                {
                    int tempEnd = A0217_temp.Length;
                    if ((A0217_temp[0] == '(' && A0217_temp[tempEnd - 1] == ')') || (A0217_temp[0] == '（' && A0217_temp[tempEnd - 1] == '）'))
                    {
                        A0217_temp = A0217_temp.Substring(1, tempEnd - 2);
                    }
                }
            }
            catch (Exception ee)
            {
            }

            // An empty input still yields one empty piece, so the IN list becomes '' rather than
            // an empty list.
            string[] A0217_temp2 = A0217_temp.Split('#');
            int A0217_temp2_count = A0217_temp2.Length;
            string sqlWhereCon = "";

            for (int i = 0; i <= A0217_temp2_count - 1; i++)
            {
                sqlWhereCon += "'" + A0217_temp2[i].Replace("'", "''") + "'";
                if (i == A0217_temp2_count - 1)
                {
                }
                else
                    sqlWhereCon += ",";
            }

            // When several pieces match, TOP 1 with ORDER BY DmCod returns the caption with the
            // lowest DmCod.
            string sql = " SELECT TOP 1 DmCpt FROM ZB08 WHERE DmCpt IN ({0}) ORDER BY DmCod";
            string sqlStr = string.Format(sql, sqlWhereCon);
            string A0215B = "";
            try
            {
                if (DataSource.ExecuteScalar(sqlStr) != null)
                {
                    A0215B = DataSource.ExecuteScalar(sqlStr).ToString();
                }
                else
                {
                    A0215B = "";
                }

            }
            catch (Exception e)
            {
            }

            form.Ctx.Put("A0215B_FromA0217", A0215B);

            return mapping.FindForward("success");
        }
    }

}
