/*
 * Builds the data-audit page in three steps. First, PubDataAudit runs proc_PersonDataAudit_BTG
 * over the people with A01.BJXA0109 = '1'. It also records in A01_DataAudit_BTG each such person
 * whose A0106 file is missing from the ZHAOPIAN_PATH folder. The action then lists the same people
 * with GetDataAudit_BTG evaluated for each one, so the list is read after the audit rows are
 * written. Last, it puts the table, a DataSource, and the submitter name and telephone from
 * s_Constant into form.Ctx, then forwards.
 */
using System;
using System.Data.SqlClient;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller.DataAudit
{
    class DataAudit : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // A missing forward parameter becomes "", and an empty forward is later turned into
            // "success".
            string forward = request["forward"] ?? "";

            string sql = "";
             
            PubDataAudit pda = new PubDataAudit();

            string strDataAudit_Person = pda.GetPserson_Sql(); //获取录入不规范数据 SQL
            // The boolean result is ignored, so the page is still built when the audit step fails.
            pda.GetBHGPsersonData(strDataAudit_Person); //获取录入不规范数据

            // distinct removes the repeats that the left join to A02 produces when a person has
            // several A02 rows. The rows are ordered by A01_Order.
            sql = @"SELECT distinct a.A00,A0101,a.A0201B,a.A0107,GetDataAudit_BTG(a.A00) as result
                FROM A01 a 
                left join A02 on A02.A00 = a.A00
                where a.BJXA0109 = '1' ORDER BY a.A01_Order";

            DataTable dt = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("data", dt);
            form.Ctx.Put("dataSource", new DataSource());

            string strSubmittedPerson = "";
            string strSubmittedTel = "";
            // Both values stay "" when the matching s_Constant row is absent.
            GetSubmiteInfo(ref strSubmittedPerson, ref strSubmittedTel);
            form.Ctx.Put("strSubmittedPerson", strSubmittedPerson);
            form.Ctx.Put("strSubmittedTel", strSubmittedTel);

            forward = forward == "" ? "success" : forward;
            return mapping.FindForward(forward);
        }


        /// <summary>
        /// 获取报送人与联系电话信息
        /// </summary>
        public void GetSubmiteInfo(ref string SubmittedPerson, ref string SubmittedTel)
        {
            string sqlSsitedPerson = " select * from s_Constant where CName='SubmittedPerson'; ";
            // Only the first matching row's cvalue is used. Convert.ToString turns a database null
            // into "".
            DataTable dtSubmittedPerson = DataSource.ExecuteQuery(sqlSsitedPerson);
            if (dtSubmittedPerson.Rows.Count > 0)
            {
                SubmittedPerson = Convert.ToString(dtSubmittedPerson.Rows[0]["cvalue"]);
            }

            string sqlSsitedTel = " select * from s_Constant where CName='SubmittedTel'; ";
            DataTable dtSubmittedTel = DataSource.ExecuteQuery(sqlSsitedTel);
            if (dtSubmittedTel.Rows.Count > 0)
            {
                SubmittedTel = Convert.ToString(dtSubmittedTel.Rows[0]["cvalue"]);
            }

        }

    }
    /// <summary>
    /// Holds no state. Its methods are used in order: GetPserson_Sql builds the query, and
    /// GetBHGPsersonData consumes it.
    /// </summary>
    public class PubDataAudit
    {
        public PubDataAudit() { }

        /// <summary>
        /// 返回获取人员信息SQL
        /// </summary>
        /// <returns></returns>
        public string GetPserson_Sql()
        {
            //查询人员SQL
            string strPerson_SQL = @"SELECT DISTINCT A01.A00  FROM A01 
                        left join A02 on A01.A00 = A02.A00 
                        where A01.BJXA0109 = '1'  ";

            return strPerson_SQL;
        }

        /// <summary>
        /// 获取录入不规范数据
        /// </summary>
        /// <returns></returns>
        public bool GetBHGPsersonData(string Person_SQL)
        {
            bool bResult = true;
            try
            {
                // Keeps the query text from its first FROM to the end, for example "FROM A01 left
                // join A02 ... where A01.BJXA0109 = '1'  ", so the same row set can be reused with
                // other select lists. The search runs on an upper-cased copy, so FROM matches in
                // any case. Without a FROM, IndexOf returns -1, Substring throws, and the catch
                // returns false.
                string Person_WHERE = Person_SQL.Substring(Person_SQL.ToUpper().IndexOf("FROM"), Person_SQL.Length - Person_SQL.ToUpper().IndexOf("FROM"));

                // Single quotes are doubled because the clause travels inside a SQL string
                // literal: "= '1'" becomes "= ''1''".
                string strWhere = Person_WHERE.Replace("'", "''");

                string strProce = @"call proc_PersonDataAudit_BTG('" + strWhere + "') ";

                DataSource.ExecuteNonQuery_2(strProce);

                // Appends an AND condition, which only works when the clause ends in a where
                // clause, as the one from GetPserson_Sql does. Only people with a non-empty A0106
                // are examined.
                string strSql = " select distinct A01.A00,A01.A0106 " + Person_WHERE + " AND  ifnull(A01.A0106,'') <>'' ";

                DataTable dtPerson = DataSource.ExecuteQuery(strSql);

                string zaipian_path = Constant.AppPath + Constant.s_ConstantHashtable["ZHAOPIAN_PATH"].ToString();
                string strClear_sql = "";

                foreach (DataRow drTemp in dtPerson.Rows)
                {
                    // The path checked is Constant.AppPath, then the ZHAOPIAN_PATH setting, a
                    // backslash, and the A0106 value.
                    if (!System.IO.File.Exists(zaipian_path + "\\" + drTemp["A0106"].ToString()))
                    {
                        // All inserts are collected into one string and sent in a single call. The
                        // database generates RID with UUID().
                        strClear_sql += " INSERT INTO A01_DataAudit_BTG(RID,A00,type)VALUES(UUID(),'" + drTemp["A00"].ToString() + "','A5577E4D-44D8-41F6-9AED-F91B89904EE6');";
                    }
                }
                // Skipped when every file exists, so no empty command is sent.
                if(strClear_sql!= "")
                DataSource.ExecuteNonQuery_2(strClear_sql);
            }
            catch (Exception ex)
            {
                // Any exception gives false, including one from a missing ZHAOPIAN_PATH key, where
                // the Hashtable returns null and ToString throws. Statements that already ran stay
                // applied.
                bResult = false;
            }
            return bResult;
        }

    }
}
