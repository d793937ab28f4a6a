/*
 * Marks people as deleted without removing their rows, taking the ids from a comma-separated
 * personid value. Execute splits the list and calls deletePerson once for each non-empty id.
 * deletePerson sets the A01 status column and the A02 flag, then writes a DELETE entry to the
 * operation log under the posted optype.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class DeleteRmbInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string personid = WebCommon.GetContextValue(form, request, "personid");
            string optype = WebCommon.GetContextValue(form, request, "optype");
            // Empty pieces are skipped below, so "a,,b," deletes only a and b, and an empty
            // personid deletes nothing.
            string[] personIds = personid.Split(',');
            for (int i = 0; i < personIds.Length; i++)
            {
                if (personIds[i].Length > 0)
                {
                    deletePerson(optype, personIds[i]);
                }
            }

            return mapping.FindForward("success");
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="optype">日志操作名称</param>
        /// <param name="personid"></param>
        private void deletePerson(string optype, string personid)
        {
            string sql = "update A01 set BJXA0109 = '5' WHERE A00='{0}';update A02 set A0255 = '0' WHERE A00='{0}'";

            // Both statements go out in one call, and the escaped id fills both {0} placeholders.
            DataSource.ExecuteNonQuery(string.Format(sql, SqlEscape(personid)));

            SolraDex.DBLog.Web.CommonLog openLog = new SolraDex.DBLog.Web.CommonLog();
            SolraDex.ezWeb.Log.DataEntity ety = null;
            ety = new SolraDex.ezWeb.Log.DataEntity("", "", optype, SolraDex.ezWeb.Log.DataOpType.DELETE, personid);
            ety.OP_TYPE = "data";
            ety.OP_CLASS = "SolraDex.GBDataMove.Web.ImportData.RmbDataImportAction";

            openLog.DataModify(ety);
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Null becomes an empty string, and backslashes and single quotes are doubled so the
            // value stays inside a quoted SQL literal.
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
