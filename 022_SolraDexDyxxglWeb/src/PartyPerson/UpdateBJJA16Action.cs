/*
 * Replaces a person's BJJA16 records and refreshes the page data. Inside one transaction, it can
 * delete all of the person's BJJA16 rows and insert one row per posted record. It then clears
 * BJJA1602 values that match 1900 and runs SYNA16. After commit, it reads the record ids again,
 * runs a NodeRule check and, if the check passes, issues the obbevik operations. Last, it loads
 * the records joined to ZB09 and the person's A17 BJXA1701 values into the context. ParseValueList
 * turns each posted record text into parameter values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Data.SqlClient;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.ezWeb;
using SolraDex.Dyxxgl.Data;
using NVelocity;
using NVelocity.Context;
using SolraDex.DXA.Adapter.JalviRex.DYGL;
using SolraDex.DXA.Adapter.JalviRex;

using SolraDex.Dyxxgl.Data.Common;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    public class UpdateBJJA16Action : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // personId, values and change must all be posted; a missing one makes ToString throw
            // before the transaction starts.
            String a00 = request["personId"].ToString().Replace("'", "''");
            String values = request["values"].ToString();
            String change = request["change"].ToString();
            String inSql = string.Empty;

            // The transaction starts at once, so the connection returned here must already be
            // open. Every write in the try block goes through cmd so that it belongs to this
            // transaction.
            SqlConnection cn = DataSource.Connection();
            SqlCommand cmd = new SqlCommand();
            SqlTransaction sTran = cn.BeginTransaction();
            cmd.Connection = cn;
            cmd.Transaction = sTran;
            String sql = "";
            String obbevikId = "";
            DataTable dt = null;
            String duty;
            try
            {

                if (change == "1")
                {
                    // Collects the old record ids joined by Ж before they are deleted. Example:
                    // ids r1 and r2 give "r1Жr2" once the trailing separator is cut.
                    dt = DataSource.ExecuteQuery("select recordid from bjja16 where a00='" + a00 + "'");
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            obbevikId = obbevikId + dt.Rows[i].ItemArray[0].ToString() + "Ж";
                        }
                        obbevikId = obbevikId.Substring(0, obbevikId.Length - 1);
                    }

                    // Rows are deleted and replaced only when change is 1. Otherwise the posted
                    // values are not written, and only the cleanup and SYNA16 below run.
                    sql = "delete from BJJA16 where A00='" + a00 + "'";
                    DataSource.ExecuteNonQuery(sql,cmd);
                    // Records are separated by "|," in the posted text. Replacing that with # lets
                    // Split cut them, so "'a',1|,'b',2" becomes two records.
                    values = values.Replace("|,", "#");
                    if (values != "")
                    {
                        String[] records = values.Split('#');

                        for (int i = 0; i < records.Length; i++)
                        {
                            // ID is the record's 1-based position in the posted order.
                            int id = i + 1;
                            List<string> fields = ParseValueList(records[i]);
                            StringBuilder placeholders = new StringBuilder();
                            // cmd is shared by every statement in the transaction, so its
                            // parameters are cleared for each record.
                            cmd.Parameters.Clear();
                            // There is one @vN placeholder per parsed value. A record must
                            // therefore parse to exactly five values to match the five trailing
                            // insert columns; otherwise the insert fails and the catch rolls back.
                            for (int j = 0; j < fields.Count; j++)
                            {
                                if (j > 0) placeholders.Append(",");
                                placeholders.Append("@v" + j);
                                cmd.Parameters.AddWithValue("@v" + j, (object)fields[j] ?? DBNull.Value);
                            }
                            // BJJA1699 is 1 only on the last record and 0 on the others; for
                            // example, three records get 0, 0 and 1.
                            if (i == records.Length - 1)
                            {
                                sql = "insert into BJJA16 (ID,A00,RecordID,BJJA1699,BJJA1601,BJJA1602,BJJA1603,BJJA1604,BJJA1609) values ('" + id + "','" + a00 + "',newid(),'" + 1 + "'," + placeholders.ToString() + ")";
                                inSql = inSql + sql + ";\n";
                            }
                            else
                            {
                                sql = "insert into BJJA16 (ID,A00,RecordID,BJJA1699,BJJA1601,BJJA1602,BJJA1603,BJJA1604,BJJA1609) values ('" + id + "','" + a00 + "',newid(),'" + 0 + "'," + placeholders.ToString() + ")";
                                inSql = inSql + sql + ";\n";
                            }
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();

                        }
                        cmd.Parameters.Clear();
                    }

                }
                // Runs on every call and covers all rows of BJJA16, not only this person's.
                sql = "update BJJA16 set BJJA1602=null where BJJA1602 like '%1900%'";
                DataSource.ExecuteNonQuery(sql,cmd);
                // SYNA16 runs inside the same transaction, after the person's rows are final.
                sql = "exec SYNA16 '" + a00 + "'";

                DataSource.ExecuteNonQuery(sql, cmd);

                // After commit the connection is closed, and the reads below do not go through
                // cmd.
                sTran.Commit();
                cn.Close();
                String recordids = "";
                // Reads the person's new record ids, joined by Ж in the same way as before the
                // delete.
                dt = DataSource.ExecuteQuery("select recordid from bjja16 where a00='" + a00 + "'");
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        recordids = recordids + dt.Rows[i].ItemArray[0].ToString() + "Ж";
                    }

                }
                if(recordids!="")recordids = recordids.Substring(0, recordids.Length - 1);
                // These AppVariable values are assigned on every call, before the NodeRule check
                // and the obbevik calls below.
                AppVariable.conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
                AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
                AppVariable.PicPath = Constant.AppPath + "照片";
                NodeRule nrdeA01 = new NodeRule(a00, "A01", EnumCommon.HandleTypes.Update);
                nrdeA01.CheckRuleVersion = true;
                // The a01 modify and bjja16 import operations run only when the rule check returns
                // true; the database changes are committed either way.
                Boolean isRun = nrdeA01.checkRule();
                if (isRun)
                {
                    Data.DataSource.obbevikOperation("a01", a00, EnumCommon.HandleTypes.Modify, HttpContext.Current.Session["node_id"].ToString(), "", true);
                    // The import entry carries the same SYNA16 call text for this person.
                    ObbevikCommon.DoObbevik(new string[]{a00}, "bjja16", new string[]{"SYNA16 '"+a00+"'"}, new EnumCommon.HandleTypes[]{EnumCommon.HandleTypes.Import}, false);
                }
                


            }
            catch (Exception ex)
            {
                // After Commit, the transaction's Connection is null, so failures in the steps
                // after commit skip the rollback. The exception is rethrown in every case, so this
                // action has no error forward.
                if (sTran.Connection != null)
                {
                    sTran.Rollback();
                }
                cn.Close();
                throw ex;
            }
            // The union covers rows whose BJJA1604 matches a ZB09 code and rows whose BJJA1604 is
            // empty, which get an empty DmCpt. Style 120 into varchar(10) formats the dates as
            // yyyy-mm-dd.
            sql = "(select convert(varchar(10),BJJA1601,120) as BJJA1601,convert(varchar(10),BJJA1602,120) as BJJA1602,BJJA1603,ZB09.DmCpt,BJJA1609,RecordID  from BJJA16 inner join ZB09 on BJJA16.BJJA1604=ZB09.Dmcod where A00='" + a00 + "' union select convert(varchar(10),BJJA1601,120) as BJJA1601,convert(varchar(10),BJJA1602,120) as BJJA1602,BJJA1603,'',BJJA1609,RecordID  from BJJA16 where A00='" + a00 + "' and BJJA1604='') order by BJJA1601";

            DataTable dtDang = DataSource.ExecuteQuery(sql);
            // DT is set only when rows exist, so for a person with no records the page finds it
            // absent.
            if (dtDang.Rows.Count > 0)
            {


                form.Ctx.Put("DT", dtDang);
            }



            sql = "select BJXA1701 from A17 where A00='" + a00 + "'";
            DataTable dtzhi = DataSource.ExecuteQuery(sql);
            // Example: A17 values x and y give "x,y"; no rows leave an empty string.
            duty = "";
            if (dtzhi.Rows.Count > 0)
            {
                for (int i = 0; i < dtzhi.Rows.Count; i++)
                {
                    duty = duty + dtzhi.Rows[i][0].ToString() + ",";
                }
                duty = duty.Substring(0, duty.Length - 1);
            }
            form.Ctx.Put("strDuty", duty);
            form.Ctx.Put("personId", a00);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Parses one comma-separated list of SQL-style values into strings. Quoted values have
        /// their doubled quotes undone. An unquoted null becomes a null item. Other unquoted tokens
        /// must parse as invariant-culture decimals and are kept as their text. Anything else
        /// throws FormatException, including an unclosed quote or stray text after a value.
        /// Example: "N'a''b', 12.5, null" gives a'b, 12.5 and null.
        /// </summary>
        private static List<string> ParseValueList(string record)
        {
            List<string> items = new List<string>();
            int pos = 0;
            while (true)
            {
                while (pos < record.Length && char.IsWhiteSpace(record[pos])) pos++;
                // An N directly before a quote is skipped, so N'x' reads as 'x'.
                if (pos + 1 < record.Length && (record[pos] == 'N' || record[pos] == 'n') && record[pos + 1] == '\'') pos++;
                if (pos < record.Length && record[pos] == '\'')
                {
                    StringBuilder sb = new StringBuilder();
                    pos++;
                    while (true)
                    {
                        if (pos >= record.Length) throw new FormatException("Invalid value list.");
                        if (record[pos] == '\'')
                        {
                            // Inside a quoted value, a doubled quote stands for one literal quote.
                            if (pos + 1 < record.Length && record[pos + 1] == '\'')
                            {
                                sb.Append('\'');
                                pos += 2;
                                continue;
                            }
                            pos++;
                            break;
                        }
                        sb.Append(record[pos]);
                        pos++;
                    }
                    items.Add(sb.ToString());
                }
                else
                {
                    int start = pos;
                    while (pos < record.Length && record[pos] != ',') pos++;
                    // An unquoted token runs up to the next comma and is trimmed before it is
                    // checked.
                    string token = record.Substring(start, pos - start).Trim();
                    decimal number;
                    if (token.Equals("null", StringComparison.OrdinalIgnoreCase))
                        items.Add(null);
                    else if (decimal.TryParse(token, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                        items.Add(token);
                    else
                        throw new FormatException("Invalid value list.");
                }
                while (pos < record.Length && char.IsWhiteSpace(record[pos])) pos++;
                // Reaching the end of the text after a value ends the list.
                if (pos >= record.Length) break;
                // After a value, only a comma or the end of the text may follow.
                if (record[pos] != ',') throw new FormatException("Invalid value list.");
                pos++;
            }
            return items;
        }
    }
}
