/*
 * Loads what a "change unit code" form needs for one unit. It reads the selected unit's current
 * parent id and name and its own code split into a leading part and a trailing part. The unit's
 * current dmlevcod decides which query runs: a non-empty code is split before its last three
 * characters. Any failure, including a unit with no zb02 row, forwards to "error".
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using NVelocity.Context;
using NVelocity;

namespace SolraDex.Dyxxgl.Web.Unit
{
    public class ModUnitCodeAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            try
            {
                string dmcod = request["unitid"]==null?"":request["unitid"];
                DataTable dtOld;
                // The unit's own dmlevcod. An empty value, or a NULL read through ToString(),
                // selects the top-level branch.
                string sql = "select distinct zb02.dmlevcod as 原单位编码 from zb02 where dmcod = '" + dmcod.Replace("'", "''") + "'";
                dtOld = DataSource.ExecuteQuery(sql);
                string strTemp = dtOld.Rows[0].ItemArray[0].ToString();
                if (strTemp != "")//非顶级单位
                {
                    // The parent comes from b01.b0144b and the unit's own code from the second
                    // zb02 join. For example, "001002005" (length 9) splits into "001002"
                    // (characters 1 to 6) and "005" (from character 7).
                    sql = "select distinct zb02.dmcod as原隶属单位id,zb02.dmcpt as 原隶属单位,zb02.dmlevcod as 原单位编码全, " +
                                    "substring(z.dmlevcod,1,len(z.dmlevcod)-3) as 原单位编码前,substring(z.dmlevcod,len(z.dmlevcod)-2,len(z.dmlevcod)) as 原单位编码后 " +
                                    "from b01 left join zb02 on b01.b0144b = zb02.dmcod left join zb02 z on z.dmcod = b01.b00 where b01.b00 = '" + dmcod.Replace("'", "''") + "'";
                    dtOld = DataSource.ExecuteQuery(sql);

                    // Column 2, the parent's full code, is selected but never read.
                    string oldUnitid = dtOld.Rows[0].ItemArray[0].ToString();
                    string oldUnit = dtOld.Rows[0].ItemArray[1].ToString();
                    string oldUnitCodeforward = dtOld.Rows[0].ItemArray[3].ToString();
                    string oldUnitCodeback = dtOld.Rows[0].ItemArray[4].ToString();
                    //选择的单位
                    form.Ctx.Put("unitid", dmcod);
                    //旧的单位信息
                    form.Ctx.Put("oldUnitid", oldUnitid);
                    form.Ctx.Put("oldUnit", oldUnit);
                    form.Ctx.Put("oldUnitCodeforward", oldUnitCodeforward);
                    form.Ctx.Put("oldUnitCodeback", oldUnitCodeback);
                }
                else//顶级单位
                {
                    // In this branch z.dmlevcod is the same empty code tested above, so both the
                    // leading part and the trailing part come back empty.
                    sql = "select distinct zb02.dmcod as原隶属单位id,zb02.dmcpt as 原隶属单位,zb02.dmlevcod as 原单位编码全, " +
                                    " substring(z.dmlevcod,1,len(z.dmlevcod)) as 原单位编码前, substring(z.dmlevcod,len(z.dmlevcod),len(z.dmlevcod)) as 原单位编码后 " +
                                    " from b01 " +
                                     " left join zb02 on b01.b0144b = zb02.dmcod " +
                                     " left join zb02 z on z.dmcod = b01.b00 " +
                                     " where b01.b00 = '" + dmcod.Replace("'", "''") + "'";
                    dtOld = DataSource.ExecuteQuery(sql);

                    string oldUnitid = dtOld.Rows[0].ItemArray[0].ToString();
                    string oldUnit = dtOld.Rows[0].ItemArray[1].ToString();
                    string oldUnitCodeforward = dtOld.Rows[0].ItemArray[3].ToString();
                    string oldUnitCodeback = dtOld.Rows[0].ItemArray[4].ToString();
                    form.Ctx.Put("unitid", dmcod);
                    form.Ctx.Put("oldUnitid", oldUnitid);
                    form.Ctx.Put("oldUnit", oldUnit);
                    form.Ctx.Put("oldUnitCodeforward", oldUnitCodeforward);
                    form.Ctx.Put("oldUnitCodeback", oldUnitCodeback);
                }
            }
            catch (Exception ex)
            {
                // Missing rows or a failed query both end here.
                return mapping.FindForward("error");
            }
            return mapping.FindForward("success");
        }
    }
}
