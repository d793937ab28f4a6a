/*
 * Builds query SQL from text stored in the database and restricts it to the report units visible
 * to the session's node. GetSql runs a lookup query, takes the first cell as SQL and injects a
 * unit filter built by uidList or uidListNew. It then evaluates the result as a Velocity template
 * against the form context. The unit subqueries come from the session's NODE_ID and SYSTEM_ID,
 * through the node's period pid and its top-level unit. The other static methods read the select,
 * join, order and key-count settings of a display template by id.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb.Action;
using SolraDex.BAP.Util;
namespace SolraDex.DQuery
{
    public class GetSqlFromDB : GetSqlAction
    {
        /// <summary>
        /// Throws ApplicationException when StrSqlGet returns no rows; the query runs twice, once
        /// for the row check and once as a scalar for the text.
        /// </summary>
        public override string GetSql(string StrSqlGet,ActionForm form)
        {
            string strSql = "";
            DataTable datatable = DataSource.ExecuteQuery(StrSqlGet);
            if (datatable.Rows.Count > 0)
            {
                // 判断sql中是否为存储过程
                strSql = DataSource.ExecuteScalar(StrSqlGet).ToString();
                // Stored procedure calls get the subquery text in place of @Unitid with quotes
                // doubled, so it can sit inside a string literal. Other SQL gets an extra
                // condition, which needs an existing WHERE and a table aliased U.
                if (strSql.IndexOf("EXEC") >= 0||strSql.IndexOf("exec")>=0)
                {

                    strSql = strSql.Replace("@Unitid", uidListNew.Replace("'","''"));
                }
                else
                {
                    strSql = strSql + " and U.uid in (" + uidList + ")";
                }

               
                //判断是否有动态代码，有的话需要解析代码
                strSql = VelocityHelper.EvaluateString(form.Ctx, strSql);   
                strSql = SqlUtil.SetSqlPara2Default(strSql);
                

                return strSql;
            }
            else
            {
                throw new ApplicationException("no SqlStr Find");
            }
        }
        /// <summary>
        /// Returns SQL text, not ids: units in the node's period pid or submitted under its
        /// top-level unit. It differs from uidListNew only in that the OR inside it is not wrapped
        /// in parentheses.
        /// </summary>
        public static string uidList
        {
            get
            {
                
                String nodeid = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
                string systemid = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
                string sql = "select pid from stat_RptNodeState where nodeid='" + nodeid + "' and Systemid='" + systemid + "'";
                string pid = Convert.ToString(DataSource.ExecuteScalar(sql));
                // Picks the unit with dmparentlev 0 and the constant parent GUID among the node's
                // units for that pid; with no match, parent_uid is empty.
                sql = "select dmcod from Stat_RptUnits_Hiber A where A.dmcod in (select uid from stat_RptUnits_Periods_R   where nodeid='" + nodeid + "' and Pid = '" + pid + "') and A.dmparentcod = '00000000-0000-0000-0000-000000000000' and A.dmparentlev=0 ";
                string parent_uid = Convert.ToString(DataSource.ExecuteScalar(sql));
                string uidList = "SELECT distinct U.uid FROM STAT_RPTUNITS as U inner join Stat_RptUnits_Hiber as H on U.uid=H.dmcod left join Stat_RptUnitSubmit on Stat_RptUnitSubmit.uid = U.uid where U.uid in (select uid from Stat_RptUnits_Periods_R where pid = '" + pid + "') or U.uid in (select distinct uid from Stat_RptUnitSubmit as B where B.submitUid='" + parent_uid + "')";
                return uidList;
            }
        }
        public static string uidListNew
        {
            get
            {

                String nodeid = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
                string systemid = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
                string sql = "select pid from stat_RptNodeState where nodeid='" + nodeid + "' and Systemid='" + systemid + "'";
                string pid = Convert.ToString(DataSource.ExecuteScalar(sql));
                sql = "select dmcod from Stat_RptUnits_Hiber A where A.dmcod in (select uid from stat_RptUnits_Periods_R   where nodeid='" + nodeid + "' and Pid = '" + pid + "') and A.dmparentcod = '00000000-0000-0000-0000-000000000000' and A.dmparentlev=0 ";
                string parent_uid = Convert.ToString(DataSource.ExecuteScalar(sql));
                string uidList = "SELECT distinct U.uid FROM STAT_RPTUNITS as U inner join Stat_RptUnits_Hiber as H on U.uid=H.dmcod left join Stat_RptUnitSubmit on Stat_RptUnitSubmit.uid = U.uid where (U.uid in (select uid from Stat_RptUnits_Periods_R where pid = '" + pid + "') or U.uid in (select distinct uid from Stat_RptUnitSubmit as B where B.submitUid='" + parent_uid + "'))";
                return uidList;
            }
        }
        /// <summary>
        /// Joins sqlselect and sqljoin with a space; a missing template yields a message string in
        /// place of SQL.
        /// </summary>
        public static String getCustomShowsql(String displayId)
        {
            string strSql = "select sqlselect,sqljoin from BAP_QUERY_DISPLAY_TEMPLATE where displayTemplateid = '" + (displayId ?? "").Replace("'", "''") + "'";
            DataTable datatable = DataSource.ExecuteQuery(strSql);
            if (datatable.Rows.Count > 0)
            {
                return datatable.Rows[0].ItemArray[0].ToString() + " " + datatable.Rows[0].ItemArray[1].ToString();
            }
            else
            {
                return "errors in getCustomShowSql function";
            }
        }
        public static String getOrder(String displayId)
        {
            string strSql = "select sqlOrderby from BAP_QUERY_DISPLAY_TEMPLATE where displayTemplateid = '" + (displayId ?? "").Replace("'", "''") + "'";
            DataTable datatable = DataSource.ExecuteQuery(strSql);
            if (datatable.Rows.Count > 0)
            {
                // Lowercases the whole clause and strips 'order by ', so 'ORDER BY Name DESC'
                // becomes ' name desc'.
                return datatable.Rows[0].ItemArray[0].ToString().ToLower().Replace("order by ", " ");
            }
            else
            {
                return "errors in getOrder function";
            }
        }
        public static int getKeyCount(String displayId)
        {
            string sql = "select keyCount from BAP_QUERY_DISPLAY_TEMPLATE where displayTemplateid = '" + (displayId ?? "").Replace("'", "''") + "'";
            DataTable datatable = DataSource.ExecuteQuery(sql);
            if (datatable.Rows.Count > 0)
            {
                // A NULL keyCount gives an empty string and int.Parse throws; a missing template
                // returns 0.
                return int.Parse(datatable.Rows[0].ItemArray[0].ToString());
            }
            else
            {
                return 0;
            }
        }
    }
}
