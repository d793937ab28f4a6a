/*
 * Builds the option list for the next level of a cascading selection. The Select_id prefix picks
 * the query. "Group..." loads the groups linked to catalog id through Stat_RptGroupsCatalog_R, and
 * "Template..." loads the templates of group id. The resulting DataRows, Select_id and Selected go
 * into the view context before the action forwards to success.
 */
using System;
using System.Collections;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Data;


using System.Web;
using System.Data;
using SolraDex.ezWeb;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NVelocity.Context;

namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// 取得下一层选择内容
    /// </summary>
	class GetNextSelectAction:Action
	{
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string id = request["Select_id"];
            string parent = request["id"];//当前的父节点
            string Selected = request["Selected"];

            // Stays empty when Select_id matches neither prefix, so the view then receives an
            // empty list.
            IList nodes = new ArrayList();
            string sql = "";
            // The two checks are separate ifs, but no string starts with both "Group" and
            // "Template", so at most one query runs.
            if (id.StartsWith("Group"))
            {
                sql = "SELECT Stat_RptGroups.Gid as id ,Stat_RptGroups.name FROM Stat_RptGroups left join Stat_RptGroupsCatalog_R on Stat_RptGroups.Gid=Stat_RptGroupsCatalog_R.Gid where Stat_RptGroupsCatalog_R.Cid='" + EscapeSql(parent) + "'";
                DataTable table = DataSource.ExecuteQuery(sql);
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    nodes.Add(table.Rows[i]);
                }
                // Takes everything after the first underscore, so "Group_3" gives "3". With no
                // underscore, IndexOf returns -1 and the whole id is taken.
                string num = id.Substring(id.IndexOf("_") + 1);
                form.Ctx.Put("num", num);
            }
            if (id.StartsWith("Template"))
            {
                // Aliases tid to id so that both branches produce rows with the same id and name
                // columns.
                sql = "SELECT tid as id, name  FROM Stat_RptTemplates where gid='" + EscapeSql(parent) + "'";
                DataTable table = DataSource.ExecuteQuery(sql);
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    nodes.Add(table.Rows[i]);
                }
            }

            form.Ctx.Put("nodes", nodes);
            form.Ctx.Put("Select_id", id);
            form.Ctx.Put("Selected", Selected);

            return mapping.FindForward("success");
        }

        /// <summary>
        /// Same quote doubling as the other actions: each ' becomes '' and null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

	}
}
