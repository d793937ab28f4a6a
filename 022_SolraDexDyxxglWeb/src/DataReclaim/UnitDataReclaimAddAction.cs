/*
 * Moves units to the current node. For each B00 in the request, its B01_Node_R row and those of
 * its direct children in zb02_hiber get the session's NODE_ID and PK 1. Each change is passed to
 * DataSource.obbevikOperation.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using System.Data;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;


namespace SolraDex.Dyxxgl.Web.DataReclaim
{
    class UnitDataReclaimAddAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strb00s = (request["B00sInfomation"] ?? "").ToString();
            string strb00 = "";
            string sql = "";
            string sqlb = "";
            // NODE_ID is read outside the try block, so a missing session value throws instead of
            // setting 'not success'.
            string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
            try
            {
                if (strb00s != "")
                {
                    string[] split = strb00s.Split(new Char[] { ',' });
                    for (int i = 0; i < split.Length; i++)
                    {
                        strb00 = split[i].ToString().Replace("'", "''");
                        sqlb = "update B01_Node_R set nodeid = '" + nodeid + "',PK = 1 where B00 = '" + strb00 + "'";
                        DataSource.ExecuteNonQuery(sqlb);
                        DataSource.obbevikOperation(strb00 + "=", "B01_Node_R", "1");
                        // Only one level of children is moved; grandchildren are reached only if
                        // they are listed in the request.
                        sql = "select dmcod from zb02_hiber where dmparentcod = '" + strb00 + "'";
                        DataTable tb = DataSource.ExecuteQuery(sql);
                        if (tb.Rows.Count > 0)
                        {
                            for (int j = 0; j < tb.Rows.Count; j++)
                            {
                                String querybu = "update B01_Node_R set nodeid = '" + nodeid + "',PK = 1 where B00 = '" + tb.Rows[j].ItemArray[0].ToString() + "'";
                                DataSource.ExecuteNonQuery(querybu);
                                DataSource.obbevikOperation(tb.Rows[j].ItemArray[0].ToString() + "=", "B01_Node_R", "1");
                            }
                        }
                    }
                }
                form.Ctx.Put("ending", "successed");
            }
            catch (Exception er)
            {
                form.Ctx.Put("ending", "not success");
            }
            return mapping.FindForward("success");
        }
    }
}
