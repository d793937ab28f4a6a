/*
 * Moves party organisations and their members to the current node. For each D00 in the request,
 * its D01_Node_R row and the A01_Node_R rows of its members are set to the session's NODE_ID. When
 * asked, the B01_Node_R rows of linked units are set too. The same is done for its direct child
 * organisations, and every changed row is also passed to DataSource.obbevikOperation. Statements
 * run one at a time, so an error stops the work part-way and the earlier updates stay; the error
 * is logged and reported in the context.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using log4net;

namespace SolraDex.Dyxxgl.Web.DataReclaim
{
    class OrganDataReclaimAddAction : Action
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(OrganDataReclaimAddAction));
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string a01_id = "";
            string d01_id = "";
            string sqla = "";
            string sqldu = "";
            string sql = "";
            string sqla_id = "";
            string sqlb = "";
            string nodeid = "";
            // ReclaimAll changes anything only when it is exactly the text 'true'.
            string str = WebCommon.GetContextValue(form, request, "ReclaimAll");
            // NODE_ID is read before the try block, so a missing session value throws out of
            // Execute instead of being reported as errMsg.
            nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
            d01_id = (request["D00sInfomation"] ?? "").ToString();
            try
            {
                if (d01_id != "")
                {
                    // Each comma-separated entry is a D00, and any quotes in it are doubled before
                    // it goes into SQL.
                    string[] split = d01_id.Split(new Char[] { ',' });
                    for (int i = 0; i < split.Length; i++)
                    {
                        a01_id = split[i].ToString().Replace("'", "''");
                        // The organisation row only gets the new node, while the member and unit
                        // rows below also get PK set to 1.
                        sqldu = "update D01_Node_R set nodeid = '" + nodeid + "' where D00 = '" + a01_id + "'";
                        DataSource.ExecuteNonQuery(sqldu);
                        DataSource.obbevikOperation(a01_id+"=", "D01_Node_R", "1");

                        // Members are the A01 rows whose BJXA0112 is this organisation's D00.
                        sql = "select A00 from A01 where BJXA0112 = '" + a01_id + "'";
                        DataTable tb = DataSource.ExecuteQuery(sql);
                        if (tb.Rows.Count > 0)
                        {
                            for (int j = 0; j < tb.Rows.Count; j++)
                            {
                                sqla = "update A01_Node_R set nodeid = '" + nodeid + "',PK = 1  where a00 = '" + tb.Rows[j].ItemArray[0].ToString() + "'";
                                DataSource.ExecuteNonQuery(sqla);
                                DataSource.obbevikOperation(tb.Rows[j].ItemArray[0].ToString()+"=", "A01_Node_R", "1");
                            }
                        }
                        if (str == "true")
                        {

                            // Units are those linked to the organisation through D01_B01_R, plus
                            // their direct children in ZB02_Hiber.
                            DataSource.ExecuteNonQuery(
                                string.Format(
                                    "update B01_Node_R set nodeid = '{0}',PK = 1  where  B00 in (SELECT B00 FROM dbo.D01_B01_R WHERE D00 ='{1}') or B00 in (select DmCod from dbo.ZB02_Hiber WHERE DmParentCod IN (SELECT B00 FROM dbo.D01_B01_R WHERE D00 ='{1}'))",
                                    nodeid, a01_id));
                        }
                        // Only one level of children from partymana_hiber is handled.
                        // Grandchildren are moved only if their own D00 is in the request.
                        sqla_id = "select dmcod from partymana_hiber where dmparentcod = '" + a01_id + "'";
                        DataTable tba_id = DataSource.ExecuteQuery(sqla_id);
                        if (tba_id.Rows.Count > 0)
                        {
                            for (int j = 0; j < tba_id.Rows.Count; j++)
                            {
                                string sasa = string.Concat(tba_id.Rows[j].ItemArray[0]);
                                sqlb = "update D01_Node_R set nodeid = '" + nodeid + "' where D00 = '" + sasa + "'";
                                DataSource.ExecuteNonQuery(sqlb);
                                DataSource.obbevikOperation(sasa+"=", "D01_Node_R", "1");
                                sql = "select A00 from A01 where BJXA0112 = '" + sasa + "'";
                                DataTable tb1 = DataSource.ExecuteQuery(sql);
                                if (tb1.Rows.Count > 0)
                                {
                                    for (int j1 = 0; j1 < tb1.Rows.Count; j1++)
                                    {
                                        sqla = "update A01_Node_R set nodeid = '" + nodeid + "',PK = 1  where a00 = '" + tb1.Rows[j1].ItemArray[0].ToString() + "'";
                                        DataSource.ExecuteNonQuery(sqla);
                                        DataSource.obbevikOperation(tb1.Rows[j1].ItemArray[0].ToString()+"=", "A01_Node_R", "1");
                                    }
                                }
                                if (str == "true")
                                {
                                    DataSource.ExecuteNonQuery(
                                        string.Format(
                                            "update B01_Node_R set nodeid = '{0}',PK = 1  where  B00 in (SELECT B00 FROM dbo.D01_B01_R WHERE D00 ='{1}') or B00 in (select DmCod from dbo.ZB02_Hiber WHERE DmParentCod IN (SELECT B00 FROM dbo.D01_B01_R WHERE D00 ='{1}'))",
                                            nodeid, sasa));
                                }
                            }
                        }
                    }
                }
                // 'successed' is set only after every listed organisation has been processed.
                form.Ctx.Put("ending", "successed");
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
                // On failure the view gets the exception message and 'not success', but the
                // forward is still 'success'.
                form.Ctx.Put("errMsg", e.Message);
                form.Ctx.Put("ending", "not success");

            }
            return mapping.FindForward("success");
        }
    }
}
