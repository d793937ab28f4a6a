/*
 * Checks which people in a posted A00 list already exist in the local A01 table and which can be
 * found only through the DBConStrGZW connection, and gives the template one table listing both.
 * SafeInList first rebuilds the posted list into quoted, escaped SQL values. Local matches are
 * added as rows marked 0 and removed from the list. Whatever remains is looked up over the second
 * connection and added as rows marked 1.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using System.Data;
using System.Data.SqlClient;
using SolraDex.DataMove.Data;
using System.Configuration;

namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    class ImportDataFromGzwCheckAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string a00Strs =request["a00Strs"]??"";
            DataTable resultdt = new DataTable();
            int rowsindex = 0;
            // Empty or missing input skips every lookup, so the template receives a table with no
            // columns and no rows.
            if (a00Strs != null && a00Strs!="")
            {
                a00Strs = SafeInList(a00Strs);
                resultdt.Columns.Add("A00");
                resultdt.Columns.Add("Desc");
                resultdt.Columns.Add("checked");
                string sql =  "select A00,A0101,A0184 from A01 where a00 in (" + a00Strs + ")";
                DataTable dt = DataSource.ExecuteQuery(sql);
                rowsindex = 0;
                while (rowsindex < dt.Rows.Count)
                {
                    DataRow dd = resultdt.NewRow();
                    dd["A00"] = dt.Rows[rowsindex]["A00"];
                    dd["Desc"] = "人员--" + dt.Rows[rowsindex]["A0101"] + "--已存在，选中将覆盖原有记录。";
                    dd["checked"] = 0;
                    resultdt.Rows.Add(dd);
                    // Removes this A00 from the quoted list so that only people not found locally
                    // remain. The three patterns cover a middle or last item, a first item and a
                    // lone item. Example: with '1','2','3', row 2 removes ,'2' to leave '1','3';
                    // row 1 then removes '1', to leave '3'; and row 3 removes '3' to leave an
                    // empty string.
                    if (a00Strs.IndexOf(",'" + dt.Rows[rowsindex]["A00"].ToString()+"'") != -1)
                    {
                        a00Strs = a00Strs.Replace(",'" + dt.Rows[rowsindex]["A00"].ToString() + "'", "");
                    }
                    else if (a00Strs.IndexOf("'" + dt.Rows[rowsindex]["A00"].ToString() + "',") != -1)
                    {
                        a00Strs = a00Strs.Replace("'" + dt.Rows[rowsindex]["A00"].ToString() + "',", "");
                    }
                    else if (a00Strs.IndexOf("'" + dt.Rows[rowsindex]["A00"].ToString() + "'") != -1)
                    {
                        a00Strs = a00Strs.Replace("'" + dt.Rows[rowsindex]["A00"].ToString() + "'", "");
                    }
                    rowsindex++;
                }
                // When every requested person was found locally the list is empty, and the second
                // query is skipped.
                if (a00Strs != "")
                {
                    sql =    "select A00,A0101,A0184 from A01 where a00 in (" + a00Strs + ")";
                    SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);
                    DataTable dt1 = DataSource.ExecuteQuery(sql, conn);
                    rowsindex = 0;
                    while (rowsindex < dt1.Rows.Count)
                    {
                        DataRow dd = resultdt.NewRow();
                        dd["A00"] = dt1.Rows[rowsindex]["A00"];
                        dd["Desc"] = "新增人员--" + dt1.Rows[rowsindex]["A0101"];
                        dd["checked"] = 1;
                        resultdt.Rows.Add(dd);
                        rowsindex++;
                    }
                }
            }
            form.Ctx.Put("dtlist",resultdt);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 将逗号分隔的值重新组成带单引号且已转义的列表
        /// </summary>
        private static string SafeInList(string values)
        {
            string[] items = values.Split(',');
            for (int k = 0; k < items.Length; k++)
            {
                string item = items[k].Trim();
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                    item = item.Substring(1, item.Length - 2);
                items[k] = "'" + item.Replace("'", "''") + "'";
            }
            return string.Join(",", items);
        }
    }
}
