/*
 * Forwards straight to the success view. Besides that, it holds two query helpers: one returns the
 * next integer value for a column of a table, and one tests whether a code appears in
 * Z_ZB09_Level_R.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
namespace SolraDex.Dyxxgl.Web.DataReport
{
    public class DataReportConfigAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }



        /// <summary>
        /// 获取最大数
        /// </summary>
        /// <param name="key"></param>
        /// <param name="tablename"></param>
        /// <returns></returns>
        private int GetMaxAdd1(string key, string tablename)
        {
            int num = 0;
            try
            {
                // isnull(max+1, 0) gives 0 for an empty table rather than 1. With a current max of
                // 7 it gives 8.
                string query = @"select isnull(max(" + key + ")+1,0) as max from [" + tablename + "]";
                DataTable dt = DataSource.ExecuteQuery(query);
                if (dt.Rows.Count > 0)
                {
                    num = int.Parse(dt.Rows[0]["max"].ToString());
                }
                return num;
            }
            catch (Exception ex)
            {
                // Any query or parse failure also returns 0, which looks the same as an empty
                // table.
                return num;
            }
        }

        /// <summary>
        /// 检测是否存在职务表
        /// </summary>
        /// <param name="dmcod"></param>
        /// <returns></returns>
        private bool CheckInDutyTable(string dmcod)
        {
            bool has = false;
            // Single quotes in the code are doubled, and a null code is matched as an empty
            // string.
            string sql = "select * from Z_ZB09_Level_R where zb09dmcod = '" + (dmcod ?? "").Replace("'", "''") + "'";
            try
            {
                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                    has = true;
            }
            catch (Exception e)
            {

            }
            // Returns false both when no row matches and when the query throws.
            return has;
        }
    }
}
