/*
 * Shows how one organization's count for a LeadAttention item splits across its direct child
 * organizations. Each child's statistic goes into an in-memory table of count, name and order, and
 * the showall and lorder flags choose which rows reach the view as "drs" and in what order. The
 * part of the supplied total that the children do not cover is shown as the organization's own
 * count.
 */
using System;
using SolraDex.Dyzhcx.Data;
using SolraDex.Dyzhcx.Data.LeadAttention.Common;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using NVelocity.App;
using System.Web;
using SolraDex.Dyzhcx.Web.Util;
using System.Data;
using SolraDex.User.Data;
using SolraDex.Dyxxgl.Data;
using DataSource = SolraDex.Dyzhcx.Data.DataSource;


namespace SolraDex.Dyzhcx.Web.Common.Query
{
    public class InfoLocationAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string curOrganId = Util.Common.GetContextValue_GUID(form, request, "D00");
            string itemKey = Util.Common.GetContextValue(form, request, "ItemKey");
            // Single quotes are doubled so that the key can sit inside the quoted literals of the
            // two s_LeadAttention_Item lookups.
            string itemKeySql = itemKey.Replace("'", "''");
            // number is the item's total for the current organization, and a missing or
            // non-numeric value makes int.Parse throw.
            int itemNumber = int.Parse(Util.Common.GetContextValue(form, request, "number"));
            // Selects the children exactly one level below curOrganId (a GUID string or empty)
            // that have canMana set, ordered by inpfrq.
            string sql = "select d00,d0104,p.inpfrq from D01 inner join partymana as p on d01.d00=p.dmcod\tleft join partymana_hiber as h on h.dmcod=p.dmcod where p.canMana=1  and h.dmparentcod='{0}' and DmparentLev=1 order by p.inpfrq";
            DataTable dt = DataSource.ExecuteQuery(string.Format(sql,curOrganId));
            DataTable dt2 = new DataTable();
            DataColumn dc = new DataColumn("number",typeof(int));
            dt2.Columns.Add(dc);
            dc = new DataColumn("d0104",typeof(string));
            dt2.Columns.Add(dc);
            dc = new DataColumn("order",typeof(int));
            dt2.Columns.Add(dc);
            int number;
            int completeNumber=0;
            string organName=string.Empty;//下级组织名称
            int ordernum=0;//下级组织顺序号
            string saveType = DataSource.ExecuteScalar(string.Format("select SaveToTable from s_LeadAttention_Item where ItemKey='{0}'", itemKeySql)).ToString();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                organName = dt.Rows[i]["d0104"].ToString();
                ordernum = int.Parse(dt.Rows[i]["inpfrq"].ToString());
                number = s_LeadAttention_D01.GetStatisticValues(saveType, dt.Rows[i]["d00"].ToString(), itemKey);
                DataRow dr = dt2.NewRow();
                
                //统计值为0时，页面显示为 "--"
                if (number > 0)
                {
                    dr["number"] = number;
                }
                dr["d0104"] = organName;
                dr["order"] = ordernum;
                dt2.Rows.Add(dr);
                // Every child is added to the sum, including zero counts, so the sum feeds the
                // own-count remainder below.
                completeNumber += number;
            }
            //如果不进行升序/降序排序，则显示所有数据
            if (request["showall"] + "" == "true")
            {
                DataRow[] dr=dt2.Select("","order asc");
                form.Ctx.Put("drs", dr);
            }
            //如果进行排序，则只显示统计值不为0的数据
            if (request["showall"] + "" == "false")
            {
                // When lorder is neither "asc" nor "desc", and likewise when showall is neither
                // value, "drs" is never put into the context.
                if (request["lorder"] + "" == "desc")
                {
                    // Rows with a zero count hold DBNull in number, which the filter drops, so
                    // only positive counts are sorted.
                    DataRow[] dr = dt2.Select("number<>0", "number desc");
                    form.Ctx.Put("drs", dr);
                }
                if (request["lorder"] + "" == "asc")
                {
                    DataRow[] dr = dt2.Select("number<>0", "number asc");
                    form.Ctx.Put("drs", dr);
                }
            }

            form.Ctx.Put("url", "/dyzhcx/infoLocation.do?d00=" + curOrganId + "&ItemKey=" + HttpUtility.UrlEncode(itemKey) + "&number=" + itemNumber);
            // The first five characters of the item's Description are dropped, and a shorter
            // description makes Substring throw.
            form.Ctx.Put("nameKey", DataSource.ExecuteScalar(string.Format("select Description from s_LeadAttention_Item where ItemKey='{0}'", itemKeySql)).ToString().Substring(5));
            //本级统计
            int selfnum = itemNumber - completeNumber;
            if (selfnum > 0)
            {
                form.Ctx.Put("selfNum", selfnum);
            }
            form.Ctx.Put("curOrganName", DataSource.ExecuteScalar("select d0104 from d01 where d00='"+curOrganId+"'") + "");
            return mapping.FindForward("success");
        }
    }
}
