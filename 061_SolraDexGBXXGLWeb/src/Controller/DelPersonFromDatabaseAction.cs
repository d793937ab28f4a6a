/*
 * Deletes the A01 person rows whose a00 values arrive as a comma-separated 'IDS' request value.
 * Execute builds a quoted IN list with EditA00s, which also writes one delete log entry per ID,
 * then runs a single DELETE. It puts either a success text or the exception message into the form
 * context under 'error'.
 */
using System;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb;
using SolraDex.Security;
using System.Data.Sql;
using SolraDex.ezWeb.Log;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 从数据库删除人员
    /// </summary>
    internal class DelPersonFromDatabaseAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Shared by all instances; EditA00s uses it to log each ID.
        /// </summary>
        private static IevLog ezLogger = LogManage.getLogger(typeof(DelPersonFromDatabaseAction));
        
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //方法参数设置   
            string A00IDS = request["IDS"] ?? "";//要删除的ID集合
            string error = "";
            // Any exception, including one from EditA00s, becomes the 'error' text instead of
            // propagating. The forward is 'success' in both cases.
            try
            {
                //编辑IDS，添加引号并用,间隔开
                string strA00s= EditA00s(A00IDS);              
                //拼sql
                string sqlText = "delete from A01 where A01.a00 in (" + strA00s+")";
                //执行
                DataSource.ExecuteNonQuery(sqlText);
                error = "删除成功！";
               
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            form.Ctx.Put("error", error);
            return mapping.FindForward("success");
        }
         /// <summary>
        /// 编辑A01人员编号
        /// </summary>
        /// <param name="IDS">selectId:dataid</param>
        /// <returns>a0000字符串用于sql In条件</returns>
        private string EditA00s(string IDS)
        {
            string strA00s = "";
            // A trailing comma is dropped so that it does not produce an empty '' item.
            if (IDS.EndsWith(","))
            {
                //去最后一个逗号
                IDS = IDS.Substring(0, IDS.Length - 1);
            }

            string[] arrs = IDS.Split(new char[] { ',' });


            for (int i = 0; i < arrs.Length; i++)
            {
                // Example: 'x,y' builds 'x','y', and the final comma is cut afterwards. An empty
                // IDS still gives one item, IN (''). Log entries are written here, before the
                // DELETE runs.
                strA00s = strA00s + "'" + arrs[i].Replace("'", "''") + "',";
                //日志
                ezLogger.DataModify("", "", "A01",SolraDex.ezWeb.Log.DataOpType.Delete , arrs[i]);
            }

            //去最后一个逗号
            strA00s = strA00s.Substring(0, strA00s.Length - 1);
            return strA00s;
        }

    }

}
