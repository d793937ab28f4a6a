/*
 * Computes the values of the cells that a key review point fills and returns them as (row,col,val)
 * items joined by |. It loads the point's cell definitions with its IsMany flag and looks up the
 * unit given by Uid. When IsMany is True it adds each child unit in Stat_RptUnits_Hiber that has a
 * row in the period data table. For every unit and definition it emits one SELECT giving the unit
 * name, the definition's query with @UID replaced, or an empty string. All of these are run as one
 * UNION query, and the rows are formatted into result.
 */
using System;
using NVelocity.Context;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;

namespace SolraDex.Stat.Web.MeldaLin.keyReviewPoints
{
    class GetCellData : SolraDex.ezWeb.Controller.Action
    {
        public GetCellData ()
            : base()
        {

        }
        public override ActionForward Execute (HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // RecordID and Uid are quote-doubled for literals; Cid is a table-name suffix, so only
            // ] is doubled in it.
            string id = request["RecordID"] == null ? "" : request["RecordID"].Replace("'", "''");
            string unit_id = request["Uid"] == null ? "" : request["Uid"].Replace("'", "''");// 填表主体UID
            string table_id = request["Cid"] == null ? "" : request["Cid"].Replace("]", "]]");// 当前时期

            string myid = "";//返回表格多个单元格数组  example : (1,2,'1')|(1,3,'1')

            string sql = "SELECT a.*,b.IsMany FROM dbo.Stat_RptKeyReviewPointsRCDfn a inner join Stat_RptKeyReviewPoints b on a.RecordID=b.RecordID where a.RecordID = '{0}';";
            sql = string.Format(sql, id);
            DataTable rptRC = DataSource.ExecuteQuery(sql);

            string unit_id_sql = "SELECT uid,name,Uorder FROM dbo.Stat_RptUnits WHERE Uid = '{0}'";

            unit_id_sql = string.Format(unit_id_sql, unit_id);
            DataTable unit_ids = DataSource.ExecuteQuery(unit_id_sql);
            // A Uid with no unit row makes this read throw, and this action has no catch.
            string str_unit_id = unit_ids.Rows[0][0].ToString();
            string str_unit_name = unit_ids.Rows[0][1].ToString();

            // With no definitions for RecordID, result stays empty.
            if (rptRC.Rows.Count > 0)
            {
                string ismany = rptRC.Rows[0]["IsMany"].ToString();
                // A boolean column renders as True through ToString, so only a true IsMany adds
                // child units.
                if (ismany == "True")
                {
                    // get leaf cod
                    string sql_0 = "SELECT b.DmCod AS uid,c.name,Uorder FROM dbo.Stat_RptUnits_Hiber a INNER JOIN dbo.Stat_RptUnits_Hiber b ON a.DmCod = b.DmParentCod AND a.DmCod = '{0}' LEFT JOIN dbo.Stat_RptUnits c ON b.DmCod = c.Uid ORDER BY Uorder;";
                    // Children are rows of the hierarchy table whose DmParentCod is this unit,
                    // ordered by Uorder.
                    sql_0 = string.Format(sql_0, unit_id);
                    DataTable maybe_ids_0 = DataSource.ExecuteQuery(sql_0);
                    if (maybe_ids_0.Rows.Count > 0)
                    {
                        for (int i = 0; i < maybe_ids_0.Rows.Count; i++)
                        {
                            string id_sql = "select * from [Stat_RptData{0}] d inner join stat_rptUnits U on U.uid=d.uid left join [Stat_RptData{0}] d1 on d1.uid=u.uid where d.uid='{1}'";
                            id_sql = string.Format(id_sql, table_id, maybe_ids_0.Rows[i][0].ToString().Replace("'", "''"));
                            DataTable leaf_dt = DataSource.ExecuteQuery(id_sql);
                            // A child is kept only if the period table has a row for it; ids and
                            // names are appended together, so index i matches in both lists.
                            if (leaf_dt.Rows.Count > 0)
                            {
                                str_unit_id = str_unit_id + "," + maybe_ids_0.Rows[i][0].ToString();
                                str_unit_name = str_unit_name + "," + maybe_ids_0.Rows[i][1].ToString();
                            }
                        }
                    }

                }
                // Position 0 is always the requested unit, followed by the kept children in
                // Uorder.
                string[] str_unit_id_array = str_unit_id.Split(',');
                string[] str_unit_name_array = str_unit_name.Split(',');

                // get union all sql
                string sql_1 = "";
                for (int i = 0; i < str_unit_id_array.Length; i++)
                {
                    string str_unit_0 = str_unit_id_array[i];
                    if (rptRC.Rows.Count > 0)
                    {
                        str_unit_0 = "'" + str_unit_0.Replace("'", "''") + "'";
                        for (int j = 0; j < rptRC.Rows.Count; j++)
                        {
                            string query_sql = "";
                            // Columns 1, 2 and 3 of a.* are read as row, column and query text.
                            // Each unit goes i rows below the definition's row, so for row 5 the
                            // parent fills row 5 and the second child fills row 7.
                            int row = Convert.ToInt32(rptRC.Rows[j][1].ToString()) + i;
                            int col = Convert.ToInt32(rptRC.Rows[j][2].ToString());
                            string IsUname = rptRC.Rows[j]["isUname"].ToString();
                            // With isUname True and no query, the cell shows the unit's name.
                            if (IsUname == "True" && String.IsNullOrEmpty(rptRC.Rows[j][3].ToString()))
                            {
                                sql_1 = sql_1 + string.Format("select {0} as Row,{1} as Col,'{2}' as val|", row, col, str_unit_name_array[i].Replace("'", "''"));
                            }
                            else if (rptRC.Rows[j][3].ToString() != "")///查询语句不为空，拼接语句
                            {
                                query_sql = rptRC.Rows[j][3].ToString();
                                query_sql = query_sql.Replace("@UID", str_unit_0);
                                // Converting to Nvarchar(10) gives every UNION branch a text val,
                                // and SQL Server cuts longer results to 10 characters.
                                sql_1 = sql_1 + string.Format("select {0} as Row,{1} as Col,CONVERT(Nvarchar(10),({2})) as val|", row, col, query_sql);
                            }
                            else ///查询语句为空，返回空值
                            {
                                sql_1 = sql_1 + string.Format("select {0} as Row,{1} as Col,'{2}' as val|", row, col, "");
                            }
                        }
                    }
                }
                // Every SELECT ended with |, so the trailing one is trimmed and the rest become
                // UNION, which also drops duplicate rows.
                sql_1 = sql_1.TrimEnd('|');
                sql_1 = sql_1.Replace("|", " union ");
                DataTable dtValue = DataSource.ExecuteQuery(sql_1);
                if (dtValue.Rows.Count > 0)
                {
                    for (int i = 0; i < dtValue.Rows.Count; i++)
                    {
                        string row = dtValue.Rows[i][0].ToString();
                        string col = dtValue.Rows[i][1].ToString();
                        string val = dtValue.Rows[i][2].ToString();
                        // Values are written unquoted, e.g. (5,3,12)|(6,3,7).
                        myid = myid + "(" + row + "," + col + "," + val + ")|";
                    }
                }
                myid = myid.TrimEnd('|');
            }
            form.Ctx.Put("result", myid);

            return mapping.FindForward("success");

        }
    }
}
