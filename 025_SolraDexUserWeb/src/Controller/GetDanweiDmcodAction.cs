/*
 * Finds up to five b01 codes whose joined zb02 entry contains the text from dmcpt in its dmcpt or
 * dmhnd column. The codes go back to the page as one comma-separated string under strdmcod. That
 * string is empty when no text is given or nothing matches.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.User.Data;
using System.Data;

namespace SolraDex.User.Web.Controller
{
    /// <summary>
    ///		获取单位编码 GetDanweiDmcodAction 的摘要说明。
    /// </summary>
    public class GetDanweiDmcodAction : SolraDex.ezWeb.Controller.Action
    {
        //构造函数
        public GetDanweiDmcodAction()
        {

        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string topicName = request["dmcpt"];
            string type = request["dd"];
            string str = "";
            if (topicName != null && topicName != "")
            {
                // Single quotes are doubled so the search text stays inside the SQL string
                // literal. The like pattern matches the text anywhere in either column.
                string sql = " select top 5 dmcod from b01 inner join zb02 on b01.b00=zb02.dmcod where zb02.dmcpt like '%" + topicName.Replace("'", "''") + "%' or zb02.dmhnd like '%" + topicName.Replace("'", "''") + "%' ";
                DataTable dt = DataSource.ExecuteQuery(sql);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Each code is followed by a comma. For example, rows 12 and 15 give 12,15,
                    // before the trim below.
                    str += dt.Rows[i][0] + ",";
                }
                if (str != "")
                {
                    // Removes the final comma, so 12,15, becomes 12,15.
                    str = str.Substring(0, str.Length - 1);
                }

            }
            // strdmcod is always set, even when empty, so the page receives a value on every call.
            form.Ctx.Put("strdmcod", str);
            return mapping.FindForward("success");
        }
    }
}
