using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Text;

// The leader-attention statistics 005 reads. A statistic group
// (s_LeadAttention_Group: its system "2014"/"2031"/"2032", title, the date it was last computed, its
// query-template type) has items (s_LeadAttention_Item: ItemKey, Description with a 5-character code in
// front of the name, the table its values are saved to); each item counts the rows of its query
// template (s_LeadAttention_Item_Query_Template_R) per organisation. dbo.Dyzhcx_ComputeByGroupID writes
// the counts to s_LeadAttention_<SaveToTable> (D01, A01_P1, A01_P2, A01_P3).
namespace SolraDex.Dyzhcx.Data.LeadAttention.Common
{
    public class s_LeadAttention_Group
    {
        /// <summary>The date (yyyy-MM-dd) the group of this system and title was last computed, or "".</summary>
        public static string GetStatisticDate(string systemId, string title)
        {
            DataTable dt = DataSource.ExecuteQuery("select StatisticDate from s_LeadAttention_Group where SystemID = @s and GroupName = @t",
                new SqlParameter("@s", systemId ?? ""), new SqlParameter("@t", title ?? ""));
            if (dt.Rows.Count == 0 || dt.Rows[0][0] == DBNull.Value) return "";
            return Convert.ToDateTime(dt.Rows[0][0]).ToString("yyyy-MM-dd");
        }
    }

    public class s_LeadAttention_D01
    {
        /// <summary>The computed value of an item for an organisation (0 when not computed).</summary>
        public static int GetStatisticValues(string saveType, string d00, string itemKey)
        {
            string table = saveType == "A01_P1" || saveType == "A01_P2" || saveType == "A01_P3" ? saveType : "D01";
            object v = DataSource.ExecuteQuery("select sum(StatisticValues) from s_LeadAttention_" + table + " where D00 = @d and ItemKey = @k",
                new SqlParameter("@d", d00 ?? ""), new SqlParameter("@k", itemKey ?? "")).Rows[0][0];
            return v == DBNull.Value ? 0 : Convert.ToInt32(v);
        }
    }

    public class s_LeadAttention_Item_Query_Template_R
    {
        /// <summary>The query template an item lists its records with, or the empty Guid.</summary>
        public static string GetTemplateIDByItemKey(string itemKey)
        {
            DataTable dt = DataSource.ExecuteQuery("select TemplateID from s_LeadAttention_Item_Query_Template_R where ItemKey = @k", new SqlParameter("@k", itemKey ?? ""));
            return dt.Rows.Count > 0 ? dt.Rows[0][0].ToString() : Guid.Empty.ToString();
        }
    }

    public class BAP_QUERY_TEMPLATE_RELATION
    {
        /// <summary>The display template of a query template (the default one first), or the empty Guid.</summary>
        public static string GetDisplayTemplateID(string templateId)
        {
            DataTable dt = DataSource.ExecuteQuery("select DisplayTemplateID from BAP_QUERY_TEMPLATE_RELATION where TemplateID = @t order by IsDefault desc",
                new SqlParameter("@t", templateId ?? ""));
            return dt.Rows.Count > 0 ? dt.Rows[0][0].ToString() : Guid.Empty.ToString();
        }
    }

    /// <summary>
    /// The verification page of one statistic group for an organisation: each item with its computed
    /// value, linked to the organisation's name list (ReCheckAction) and to the ranking of its
    /// sub-organisations (infoLocation). showType "desc" gives sentences, anything else a table.
    /// </summary>
    public static class StatisticInfo
    {
        public static string Render(string groupId, string organId, string showType)
        {
            DataTable items = DataSource.ExecuteQuery("select ItemKey, Description, SaveToTable from s_LeadAttention_Item where GroupID = @g order by PIndex",
                new SqlParameter("@g", groupId));
            StringBuilder sb = new StringBuilder(showType == "desc" ? "" : "<table border=1 class='tabl DoubleColorTable'>");
            foreach (DataRow r in items.Rows)
            {
                string key = r["ItemKey"].ToString(), desc = r["Description"].ToString();
                string name = System.Security.SecurityElement.Escape(desc.Length > 5 ? desc.Substring(5) : desc);
                int n = s_LeadAttention_D01.GetStatisticValues(r["SaveToTable"].ToString(), organId, key);
                string q = "D00=" + WebUtility.UrlEncode(organId) + "&ItemKey=" + WebUtility.UrlEncode(key) + "&number=" + n;
                string value = "<a href='/dyzhcx/Common/LeadAttention/ReCheckAction.do?" + q + "'>" + n + "</a>";
                string rank = "<a href='/dyzhcx/infoLocation.do?" + q + "&showall=true'>下级分布</a>";
                if (showType == "desc") sb.Append(name + " " + value + " 名（" + rank + "）；<br/>");
                else sb.Append("<tr><td align=left>" + name + "</td><td class='b-td'>" + value + "</td><td>" + rank + "</td></tr>");
            }
            return showType == "desc" ? sb.ToString() : sb.Append("</table>").ToString();
        }
    }
}
