/*
 * Saves either a person's résumé entries or their duty text, then reloads the data for the page.
 * change "2" writes only dutyValue to A17 through UpdateRenZhiZongShu. Any other value goes to
 * UpdateJianLi, which for "1" replaces every BJJA16 row from the posted values and rebuilds the
 * résumé text in A01; each method runs in its own SQL Server transaction. Execute then reads
 * BJJA16 with code captions, resolves the BJJA1611 code lists against bj101, collects the A17 duty
 * values and the edit right, and passes A01, BJJA16 and A17 to ObbevikCommon.DoObbevik.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class UpdateBJJA16Action : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // All four parameters must be present, because the indexer returns null for a missing
            // one and ToString would then throw.
            string personId = request["personId"].ToString();
            string values = request["values"].ToString();
            string dutyValue = request["dutyValue"].ToString();
            string changed = request["change"].ToString();

            string sql = "";
            // Any change value other than "2", "0" included, still runs UpdateJianLi, which then
            // performs only its 1900-01-01 cleanup.
            if (changed == "2")
            {
                UpdateRenZhiZongShu(personId, dutyValue);
            }
            else
                UpdateJianLi(personId, values, dutyValue, changed);
            string forward = "";
            // Each code column is joined to its code table to get a caption, and isnull turns
            // missing values into empty strings. BJJA1611_BJ101 starts empty and is filled in
            // below.
            sql = "select dbo.DateFmt1(BJJA1601) as BJJA1601,dbo.DateFmt1(BJJA1602) as BJJA1602," +
            " BJJA1603,isnull(ZB09.DmCpt,'') as BJJA16_ZB09,BJJA1609,RecordID,isnull(bjja1610,'') as bjja1610,"+
"isnull(BJ104.Dmcpt,'') as BJJA1610_BJ104,isnull(BJJA1611,'') as BJJA1611,'' as BJJA1611_BJ101," +
"isnull(bjja1615,'') as bjja1615,isnull(BJ555.Dmcpt,'') as BJJA1615_BJ555,isnull(bjja1616,'') as bjja1616,"+
"isnull(BJ556.Dmcpt,'') as BJJA1616_BJ556 " +
" from BJJA16 left join ZB09 on BJJA16.BJJA1604=ZB09.Dmcod " +
" left join BJ104 on BJJA16.BJJA1610=BJ104.dmcod " +
" left join BJ555 on BJJA16.BJJA1615=BJ555.dmcod " +
" left join BJ556 on BJJA16.BJJA1616=BJ556.dmcod " +
" where a00='{0}' order by bjja1601";

            DataTable dt = DataSource
                .ExecuteQuery(string.Format(sql, SqlEscape(personId)));
            string[] vals;
            string strDescript = string.Empty;
            foreach (DataRow dr in dt.Rows)
            {
                // BJJA1611 holds comma-separated bj101 codes. Each non-empty code is looked up on
                // its own and its caption added with a trailing comma, which Substring then drops;
                // for example "01,,03" gives "c01,c03". The result is written only into the
                // in-memory table.
                if (dr["BJJA1611"].ToString()!="")
                {
                    strDescript = "";
                    vals = dr["BJJA1611"].ToString().Split(new char[] { ',' });
                    foreach (string val in vals)
                    {
                        if (val != "")
                        {
                            strDescript += DataSource.ExecuteScalar(string.Format("select dmcpt from bj101 where dmcod='{0}'", SqlEscape(val)));
                            strDescript += ",";
                        }
                    }
                    strDescript = strDescript.Substring(0, strDescript.Length - 1);
                    dr["BJJA1611_BJ101"] = strDescript;
                }
            }
            if (dt.Rows.Count > 0)
            {
                // DT goes into the context only when the person has at least one BJJA16 row.
                form.Ctx.Put("DT", dt);
                forward = "success";
            }

            sql = "select BJXA1701 from A17 where A00='"+SqlEscape(personId)+"'";
            DataTable dtA17 = DataSource.ExecuteQuery(sql);
            string strDuty = "";
            if (dtA17.Rows.Count > 0)
            {
                for (int i = 0; i < dtA17.Rows.Count; i++)
                {
                    strDuty += dtA17.Rows[i][0].ToString()+",";
                }
                // Drops the comma added after the last value; this only runs when at least one A17
                // row exists.
                strDuty = strDuty.Substring(0, strDuty.Length - 1);
            }
            form.Ctx.Put("strDuty", strDuty);
            form.Ctx.Put("personId", personId);
            //检查是否有编辑权限
            int cateditright = GetEditRight(personId);
            form.Ctx.Put("canEdit", cateditright);


            //开启数据整理，并将数据日志信息存储到数据库中
            try
            {
                // The same id, with quotes removed, is passed once for each of the three tables in
                // str_datatables. The program list holds one SYNA16 call that takes the escaped id
                // as a quoted argument.
                string[] str_condition = { personId.Replace("'", ""), personId.Replace("'", ""), personId.Replace("'", "") };
                string str_datatables = "A01,BJJA16,A17";
                string[] str_programs = { "SYNA16 '" + SqlEscape(personId) + "'" };
                EnumCommon.HandleTypes[] types = { EnumCommon.HandleTypes.HandleRelatedData, EnumCommon.HandleTypes.ArrangePC, EnumCommon.HandleTypes.SaveLog };
                ObbevikCommon.DoObbevik(str_condition, str_datatables, str_programs, types, "经历维护:" + str_datatables);
            }
            catch (Exception ex)
            {
                return mapping.FindForward("success");
            }

            return mapping.FindForward("success");
        }
        /// <summary>
        /// SQL插入，修改BJJA16
        /// </summary>
        /// <param name="personId"></param>
        /// <param name="values"></param>
        /// <param name="dutyValue"></param>
        /// <param name="changed"></param>
        public void UpdateJianLi(string personId, string values,string dutyValue, string changed)
        {
            // Every statement that uses cmd commits or rolls back together. The ExecuteScalar for
            // msg uses neither cmd nor tran and runs before A01.A1701 is rewritten, so msg holds
            // the previous résumé text for the log comparison.
            SqlConnection conn = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            string sql = "";
            string msg = "";
            string strJJlyBefore = "";
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            SqlTransaction tran = conn.BeginTransaction();
            try
            {
                cmd.Connection = conn;
                cmd.Transaction = tran;
                if (changed == "1")
                {
                    string strShowData = string.Empty;
                    string strIgroeData = string.Empty;

                    // Only the part before the first '*' is parsed as entries; without a '*' the
                    // whole string is used.
                    string[] aryData = values.Split('*');
                    if (aryData.Length > 1)
                    {
                        strShowData = aryData[0];
                        strIgroeData = aryData[1];
                    }
                    else
                    {
                        strShowData = values;
                    }
                    // All of the person's BJJA16 rows are deleted first, so the inserts replace
                    // the résumé entirely, and an empty entry list leaves the person with none.
                    sql = "delete from BJJA16 where A00='" + SqlEscape(personId) + "'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    if (strShowData.Trim() != "")//是否有数据
                    {
                        // Entries are separated by "|," and fields by ','. For example
                        // "a1,b1,c1,d1|,a2,b2,c2,d2" becomes two entries of four fields each.
                        strShowData = strShowData.Replace("|,", "#");
                        string[] strF = strShowData.Split('#');
                        for (int in1 = 0; in1 < strF.Length; in1++)
                        {

                            string[] str = strF[in1].Split(',');
                            // Entries with fewer than four fields are neither inserted nor added
                            // to the résumé text.
                            if (str.Length > 3)//必填条件判断
                            {
                                string A1601 = str[0].Replace("'", "").Replace("-", ".");
                                string A1602 = str[1].Replace("'", "").Replace("-", ".");
                                string RecordID = Guid.NewGuid().ToString();

                                string A1603 = str[2];
                                // Normalises line breaks. A doubled CRLF and then a single CRLF
                                // become '$', stray LFs are dropped, runs of '$' collapse, and
                                // each '$' becomes CRLF again. For example "a\r\n\r\n\r\nb"
                                // becomes "a$$b", then "a$b", then "a\r\nb".
                                A1603 = A1603.Replace("\r\n\r\n", "$").Replace("\r\n", "$").Replace("\n", "").Trim();
                                while (A1603.IndexOf("$$") != -1)
                                {
                                    A1603 = A1603.Replace("$$", "$");
                                }
                                A1603 = A1603.Replace("$", "\r\n").Replace("'", "").Trim();

                                // When the raw end-date field is empty, the entry is written as
                                // indented description only, with no dates.
                                if (str[1] == "")
                                {
                                    strJJlyBefore +="                 " +  A1603 + "\r\n";
                                    if (str[3] != "" && str[3] != "''")
                                    {
                                        strJJlyBefore += "                  " + "\r\n";
                                    }
                                }
                                else
                                {
                                    // Dates keep seven characters: "'2001-09-01'" loses its
                                    // quotes, turns hyphens into dots and is cut to "2001.09". The
                                    // value 1900.01 prints as seven spaces, and when both dates
                                    // are blank the "--" separator becomes two spaces.
                                    A1601 = A1601.Length > 7 ? A1601.Substring(0, 7) : A1601;
                                    A1602 = A1602.Length > 7 ? A1602.Substring(0, 7) : A1602;
                                    string br = "--";
                                    if (A1601 == "1900.01") A1601 = "       ";
                                    if (A1602 == "1900.01") A1602 = "       ";
                                    if (A1601 == "       " && A1602 == "       ")
                                        br = "  ";
                                    strJJlyBefore += A1601 + br + A1602 + "  " + A1603 + "\r\n";
                                    // A fourth field that is neither empty nor "''" adds an
                                    // indented blank line after the entry in the text.
                                    if (str[3] != "" && str[3] != "''")
                                    {
                                        strJJlyBefore += "                  " + "\r\n";
                                    }
                                }
                                A1601 = string.IsNullOrEmpty(A1601) ? "null" : "'"+ A1601 + "'";
                                
                                // ID is the 1-based position in the posted list, and skipped
                                // entries still count, so for example entries 1 and 3 kept give
                                // IDs 1 and 3.
                                int shixu = in1 + 1;

                                sql = "insert into BJJA16 (ID,A00,RecordID,BJJA1699,BJJA1601,BJJA1602,BJJA1603,BJJA1609) values (@ID,@A00,@RecordID,@BJJA1699,@BJJA1601,@BJJA1602,@BJJA1603,@BJJA1609);";
                                // The second statement replaces the BJJA1603 just inserted with
                                // the normalised A1603 text, within the same command.
                                sql += " update BJJA16 set BJJA1603 = @A1603 where RecordID = @RecordID;";
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddWithValue("@ID", shixu.ToString());
                                cmd.Parameters.AddWithValue("@A00", personId);
                                cmd.Parameters.AddWithValue("@RecordID", RecordID);
                                // BJJA1699 is "1" only for the entry at the last index of the
                                // posted list.
                                cmd.Parameters.AddWithValue("@BJJA1699", in1 == strF.Length - 1 ? "1" : "0");
                                cmd.Parameters.AddWithValue("@BJJA1601", LiteralValue(str[0]));
                                cmd.Parameters.AddWithValue("@BJJA1602", LiteralValue(str[1]));
                                cmd.Parameters.AddWithValue("@BJJA1603", LiteralValue(str[2]));
                                // BJJA1609 takes the last field, so any fields between the fourth
                                // and the last are ignored.
                                cmd.Parameters.AddWithValue("@BJJA1609", LiteralValue(str[str.Length - 1]));
                                cmd.Parameters.AddWithValue("@A1603", A1603);
                                cmd.CommandText = sql;
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }


                }

                msg = DataSource.ExecuteScalar("SELECT a1701 from a01 where a00='" + SqlEscape(personId) + "';") + "";


                cmd.Parameters.Clear();
                // These cleanups cover the whole BJJA16 table, not just this person, and they run
                // for every change value that reaches this method.
                sql = "update BJJA16 set BJJA1602=null where BJJA1602 ='1900-01-01';";
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
                sql = "update BJJA16 set BJJA1601=null where BJJA1601 ='1900-01-01';";
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
                if (changed == "1")
                {
                    // The rebuilt text replaces A01.A1701 in the same transaction as the new
                    // BJJA16 rows.
                    sql = "update A01 set A1701='" + SqlEscape(strJJlyBefore) + "' where A00 ='" + SqlEscape(personId) + "';";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }

                tran.Commit();

            }
            catch (Exception ex)
            {
                // On failure every statement of this call is undone and the exception is passed up
                // to Execute.
                tran.Rollback();
                throw ex;
            }
            finally
            {
                conn.Close();

                //About BAP_OP_Log
                //修改简历时记录日志
                if (changed == "1" && strJJlyBefore != msg)
                {

                    // The log entry is written only when change is "1" and the rebuilt text
                    // differs from the previous A1701 text in msg; it records both texts under the
                    // A01 table name.
                    SolraDex.ezWeb.Log.DataEntity ety = null;
                    SolraDex.DBLog.Web.CommonLog openLog = new SolraDex.DBLog.Web.CommonLog();
                    ety = new SolraDex.ezWeb.Log.DataEntity("简历," + strJJlyBefore, "简历," + msg, "A01", SolraDex.ezWeb.Log.DataOpType.UPDATE, personId);
                    ety.OP_TYPE = "data";
                    ety.OP_CLASS = "SolraDex.GBXXGL.Web.Controller.RMBWeiHuAction";
                    ety.USERIP = "";
                    openLog.DataModify(ety);
            }

        }
        }
        /// <summary>
        /// 执行SQL 简历总述
        /// </summary>
        /// <param name="personId"></param>
        /// <param name="dutyValue"></param>

        public void UpdateRenZhiZongShu(string personId, string dutyValue)
        {
            SqlConnection conn = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            string sql = "";
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            SqlTransaction tran = conn.BeginTransaction();
            try
            {
                cmd.Connection = conn;
                cmd.Transaction = tran;
                sql = "select * from A17 where A00=@A00";
                cmd.Parameters.AddWithValue("@A00", personId);
                cmd.CommandText = sql;
                SqlDataAdapter ad = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                ad.Fill(ds, "A17");
                // The select runs inside the transaction and decides between updating and
                // inserting. The update changes every A17 row for the person, while the insert
                // leaves A1701 null. The @A00 parameter is reused by whichever statement follows.
                if (ds.Tables["A17"].Rows.Count > 0)
                    sql = "update A17 set BJXA1701=@BJXA1701 where A00=@A00";
                else
                    sql = "insert into A17 (A00,A1701,BJXA1701) values (@A00,null,@BJXA1701)";
                cmd.Parameters.AddWithValue("@BJXA1701", dutyValue.Trim());
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
                tran.Commit();
            }
            catch (Exception ex)
            {
                tran.Rollback();
                throw ex;
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// 得到人员的编辑权限,如果有编辑权限返回1,无返回0
        /// </summary>
        /// <param name="personID"></param>
        /// <returns></returns>
        private int GetEditRight(string personID)
        {
            int result = 0;
            //得到人员的写权限
            string sql = UserRight.GetPersonEditRight();
            DataTable dt = DataSource.ExecuteQuery(sql);
            // The full edit-right result is loaded and filtered in memory. The id's quotes are
            // doubled so it stays a literal inside the Select filter expression.
            DataRow[] drs = dt.Select("A00='" + (personID ?? "").Replace("'", "''") + "'");
            if (drs.Length > 0)
            {
                result = 1;
            }
            return result;

        }

        /// <summary>
        /// 将提交的字段值（可带单引号）转换为参数值
        /// </summary>
        private static object LiteralValue(string literal)
        {
            string v = (literal ?? "").Trim();
            if (v.Length == 0 || v.Equals("null", StringComparison.OrdinalIgnoreCase))
                return DBNull.Value;
            // For example "'a''b'" loses its outer quotes and gives "a'b". Empty, "null" and
            // "NULL" give DBNull, and an unquoted value is returned trimmed.
            if (v.Length >= 2 && v.StartsWith("'") && v.EndsWith("'"))
                v = v.Substring(1, v.Length - 2).Replace("''", "'");
            return v;
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        private static string SqlEscape(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
