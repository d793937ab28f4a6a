/*
 * Deletes person rows from table a01, either from a comma-separated ID list or from a query that
 * yields the IDs, and reports the outcome as "jsondata" in the form context. Execute picks the
 * path from "flagsql". The query path substitutes the session node ID into the text and calls
 * DeletePersonBySql. The ID path calls DeletePersonByID once per ID. Both helpers reset the shared
 * AppVariable connection and path settings first, and after deleting they run a follow-up Delete
 * operation whose errors are swallowed.
 */
using System;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using System.Web.UI;
using System.Web.SessionState;
using System.Web;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Log;
using SolraDex.DataMove.Data;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.DXA.Adapter.JalviRex;
using static SolraDex.DXA.Adapter.JalviRex.EnumCommon;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;
using PersistenceContext = NVelocity.Context.AbstractContext;
namespace SolraDex.Dyxxgl.Web.TransferDataMove
{
    class DeleteP3 : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            string personids = WebCommon.GetContextValue(form, request, "personids");
            string flagsql = WebCommon.GetContextValue(form, request, "flagsql");
            // Any casing of "true" selects the query path; every other value treats personids as
            // an ID list.
            if (flagsql.ToUpper() == "TRUE")
            {
                try
                {
                    string strneidnodeid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
                    // The query text is read again from the form context and upper-cased as a
                    // whole before every "$NODEID" is replaced by the session NODE_ID, so the rest
                    // of the query ends up upper-case too.
                    personids = (form.Ctx.Get("personids") + "").ToUpper().Replace("$NODEID",strneidnodeid);
                    DeletePersonBySql(personids);

                    ((PersistenceContext)form.Ctx).Put("jsondata", true );
                }
                catch
                { ((PersistenceContext)form.Ctx).Put("jsondata", false); }
            }
            else
            {
                // A blank or whitespace-only list deletes nothing but still reports true.
                if (personids.Trim().Length > 0)
                {
                    SolraDex.DataMove.Data.CommonsMethod.GetLastSignDelete(ref personids, ",");
                    string[] strP3 = personids.Split(',');
                    for (int i = 0; i < strP3.Length; i++)
                    {
                        // A failure on one ID is ignored so the remaining IDs are still processed,
                        // and the reported result stays true.
                        try
                        {
                            DeletePersonByID(strP3[i].ToString());
                        }
                        catch
                        {
                        }
                    }
                    ((PersistenceContext)form.Ctx).Put("jsondata", true);
                }
                else { ((PersistenceContext)form.Ctx).Put("jsondata", true); }
            }
            // Both branches forward to "success"; callers learn the outcome only from "jsondata".
            return mapping.FindForward("success");

        }
        /// <summary>
        /// 根据人员ID删除数据
        /// </summary>
        /// <param name="strGuid">人员ID</param>
        private void DeletePersonByID(string strGuid)
        {
            string strA01Guid = strGuid;

            string strSql = "";

            // These static settings are overwritten on every call; the connection string comes
            // from the "DBConStr" app setting.
            AppVariable.conn = new System.Data.SqlClient.SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
            AppVariable.PicPath = ezWeb.Constant.AppPath + "照片";
            SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule sRule = new SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule(
                           strA01Guid, "A01", HandleTypes.Delete);
            sRule.CheckRuleVersion = true;
            // The rule check only decides whether the follow-up operation runs; the row is deleted
            // either way.
            bool bIsCheckVersion = sRule.checkRule();

            // Single quotes in the ID are doubled so the value stays inside the SQL literal.
            strSql = "delete from a01 where a00='" + strA01Guid.Replace("'", "''") + "'";
            DataSource.ExecuteNonQuery(strSql);

            try
            {
                if (bIsCheckVersion)
                {
                    // Errors here are swallowed, so the deleted row stays deleted even if this
                    // step fails.
                    DataSource.obbevikOperation("a01", strA01Guid, HandleTypes.Delete, HttpContext.Current.Session["node_id"].ToString(), "", false); 
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// The argument must be a query returning an A00 column; it is run once to collect IDs and
        /// embedded again as the subquery of the delete.
        /// </summary>
        private void DeletePersonBySql(string sql)
        {
            string strSql = "";
            AppVariable.conn = new System.Data.SqlClient.SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
            AppVariable.PicPath = ezWeb.Constant.AppPath + "照片";

            // The IDs are collected before the delete, because afterwards the same query would no
            // longer match those rows.
            DataTable table = DataSource.ExecuteQuery(sql);
            System.Collections.ArrayList listInfo = new System.Collections.ArrayList();
            string tmpStr = "";
            // IDs are grouped into batches of 50, and the last row flushes a partial batch: 120
            // rows give batches of 50, 50 and 20, and zero rows give no batches.
            int curNumber = 0, lastNumber = 50;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                tmpStr = tmpStr + table.Rows[i]["A00"].ToString() + ",";
                curNumber++;
                if (curNumber == lastNumber || i == table.Rows.Count - 1)
                {
                    curNumber = 0;
                    SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(ref tmpStr, ",");
                    listInfo.Add(tmpStr);
                    tmpStr = "";
                }
            }
            #region 数据处理
            strSql = "delete from a01 where a00 in (" + sql + ")";
            DataSource.ExecuteNonQuery(strSql);

            try
            {
                string[] strUnitids = new string[0];
                for (int i = 0; i < listInfo.Count; i++)
                {
                    // Each batch is passed on its own with no unit IDs; an exception silently
                    // skips all remaining batches.
                    ObbevikCommon.DoObbevik(new string[] { listInfo[i].ToString() }, "A01", strUnitids, new HandleTypes[] { HandleTypes.Delete },false);
                }
            }
            catch
            {
            }
            #endregion
        }
    }
}
