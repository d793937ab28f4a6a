/*
 * Loads one unit's B01 data for display and works out its utype. The starting utype comes from
 * B01_Dygl_Function. If the unit's B99 row has one of four flags set, a letter derived from that
 * flag replaces it. Missing ids forward "success" with no units, and exceptions forward to
 * "error".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using NVelocity.Context;

namespace SolraDex.Dyxxgl.Web.Unit
{
    public class ShowB01Action : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The session gets a DataSource instance the first time only.
            if (HttpContext.Current.Session["ds"] == null)
            {
                HttpContext.Current.Session["ds"] = new SolraDex.Dyxxgl.Data.DataSource();
            }
            try
            {
                string unitid = request["unitid"] ?? "";
                string nodeid = request["nodeid"] ?? "";
                if (unitid == "")
                {
                    unitid = string.Concat(form.Ctx.Get("unitid"));
                }
                if (nodeid == "")
                {
                    nodeid = string.Concat(form.Ctx.Get("nodeid"));
                }
                if (unitid == "" || nodeid == "")
                {
                    // With no ids, only the utype passed in the request is forwarded.
                    form.Ctx.Put("Units", null);
                    form.Ctx.Put("utype", request["utype"] ?? "");
                    return mapping.FindForward("success");
                }
                System.Data.DataTable B01_Dt = Data.Unit.GetUnitByID(unitid, nodeid);
                form.Ctx.Put("Units", B01_Dt);

                //根据b01_Dygl_Function的utype 进行删选
                string sql = "select UnitType from B01_Dygl_Function where b00='" + unitid.Replace("'", "''") + "'";
                B01_Dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(sql);
                if (B01_Dt.Rows.Count > 0)
                {
                    form.Ctx.Put("utype", B01_Dt.Rows[0].ItemArray[0].ToString());
                }
                // Each flag equal to 1 becomes a letter, and any other value becomes an empty
                // string.
                sql = @"  SELECT top 1 CASE B9937 WHEN 1 THEN 'H' ELSE '' END AS B9937,CASE B9927 WHEN 1 THEN 'I' ELSE '' END AS B9927,CASE B9938 WHEN 1 THEN 'J' ELSE '' END AS B9938,CASE B9947 WHEN 1 THEN 'K' ELSE '' END AS B9947  FROM dbo.B99 WHERE B00 ='" + unitid.Replace("'", "''") + "'";
                B01_Dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(sql);
                if (B01_Dt != null && B01_Dt.Rows.Count > 0)
                {
                    // Precedence is B9937 (H), then B9927 (I), then B9938 (J), then B9947 (K), and
                    // the first flag set wins. For example, B9927 = 1 and B9938 = 1 give "I". If
                    // no flag is set, the earlier utype stays.
                    if (!string.IsNullOrEmpty(B01_Dt.Rows[0]["B9937"].ToString()))
                    {
                        form.Ctx.Put("utype", B01_Dt.Rows[0]["B9937"].ToString());
                    }
                    else if (!string.IsNullOrEmpty(B01_Dt.Rows[0]["B9927"].ToString()))
                    {
                        form.Ctx.Put("utype", B01_Dt.Rows[0]["B9927"].ToString());
                    }
                    else if (!string.IsNullOrEmpty(B01_Dt.Rows[0]["B9938"].ToString()))
                    {
                        form.Ctx.Put("utype", B01_Dt.Rows[0]["B9938"].ToString());
                    }
                    else if (!string.IsNullOrEmpty(B01_Dt.Rows[0]["B9947"].ToString()))
                    {
                        form.Ctx.Put("utype", B01_Dt.Rows[0]["B9947"].ToString());
                    }
                }
                
                return mapping.FindForward("success");
            }
            catch (Exception ex)
            {
                return mapping.FindForward("error");
            }
        }
    }
}
