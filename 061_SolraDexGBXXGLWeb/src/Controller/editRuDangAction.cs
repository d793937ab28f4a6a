/*
 * Shows and saves a person's A0141 and A0144 in A01, and A3921 and A3905 in A39, keyed by the A00
 * request value. With type SHOW it reads the current values and their GB4762 captions into
 * form.Ctx. With type EDIT it writes A01 and A39, then updateA01 rebuilds the A0144B summary from
 * the posted captions, and the action forwards to edit. Every other type, SHOW included, ends by
 * putting A00 into the context and forwarding to success.
 */
using System;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using SolraDex.ezWeb.Controller;
using MySql.Data.MySqlClient;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class editRuDangAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string Oid = request["A00"] ?? "";
            string type = request["type"] ?? "";
            // type is compared upper-cased, so "show" also matches. The SHOW branch then falls
            // through to the A00 put and the success forward.
            if (type.ToUpper() == "SHOW")
            {
                // GB4762 is joined three times under separate aliases because one code table
                // supplies captions for three columns. A0144 is returned through DateFmt1, and A00
                // is escaped before it is embedded in the query.
                string sql_get = @"	SELECT
                          A0144B,
                          A0141, DateFmt1(A0144)  AS A0144,GB4762_1.DmCpt as A0141_dmcpt,
                          A3921,GB4762_2.DmCpt as A3921_dmcpt,
                          A3905,GB4762_3.DmCpt as A3905_dmcpt
                          FROM  a01
		                     left join A39 on a01.A00=A39.A00
                      LEFT JOIN GB4762 GB4762_1 ON GB4762_1.dmcod= a01.A0141
                      LEFT JOIN GB4762 GB4762_2 ON GB4762_2.dmcod=A39.A3921
                      LEFT JOIN GB4762 GB4762_3 ON GB4762_3.dmcod=A39.A3905 
                where A01.a00='" + MySqlHelper.EscapeString(Oid) + "';";

                DataTable tb = SolraDex.GBXXGL.DataSource.ExecuteQuery(sql_get);
                // Values are put only when exactly one row comes back. No row, or several rows
                // from multiple A39 entries, leaves the page without them.
                if (tb.Rows.Count == 1)
                {

                    string A0144B = Convert.ToString(tb.Rows[0]["A0144B"]);
                    string A0141 = Convert.ToString(tb.Rows[0]["A0141"]);
                    string A0144 = Convert.ToString(tb.Rows[0]["A0144"]);
                    string A0141_dmcpt = Convert.ToString(tb.Rows[0]["A0141_dmcpt"]);
                    string A3921 = Convert.ToString(tb.Rows[0]["A3921"]);
                    string A3921_dmcpt = Convert.ToString(tb.Rows[0]["A3921_dmcpt"]);
                    string A3905 = Convert.ToString(tb.Rows[0]["A3905"]);
                    string A3905_dmcpt = Convert.ToString(tb.Rows[0]["A3905_dmcpt"]);



                    form.Ctx.Put("A0141", A0141);
                    form.Ctx.Put("A0144", A0144);
                    form.Ctx.Put("A0144B", A0144B);
                    form.Ctx.Put("A3921", A3921);
                    form.Ctx.Put("A3905", A3905);
                    form.Ctx.Put("A0141_dmcpt", A0141_dmcpt);
                    form.Ctx.Put("A3921_dmcpt", A3921_dmcpt);
                    form.Ctx.Put("A3905_dmcpt", A3905_dmcpt);




                }

            }
            if (type.ToUpper() == "EDIT")
            {
                // The caption fields come from the form and only feed the A0144B text; the stored
                // codes are the A0141, A3921 and A3905 values.
                string A0141 = request["A0141"] ?? "";
                string  A0141_dmcpt= request["A0141_dmcpt"] ?? "";
                string A0144 = request["A0144"] ?? "";
                string A3921 = request["A3921"] ?? "";
                string A3921_dmcpt = request["A3921_dmcpt"] ?? "";
                string A3905 = request["A3905"] ?? "";
                string A3905_dmcpt = request["A3905_dmcpt"] ?? "";

                string sql_edit = "update A01 set A0141='" + MySqlHelper.EscapeString(A0141) + "'";
                // An empty A0144 stores NULL instead of an empty string.
                if (A0144 == "")
                {
                    sql_edit += ",A0144=null";
                }
                else
                {
                    sql_edit += ",A0144='" + MySqlHelper.EscapeString(A0144) + "'";
                }
                sql_edit += "    where a00='" + MySqlHelper.EscapeString(Oid) + "';";
                // The A01 update, the A39 write and the A0144B rebuild are separate calls, so a
                // failure part-way leaves the earlier writes in place.
                DataSource.ExecuteNonQuery(sql_edit);
                // the person's A39 row keeps its other columns (基层年数/月数, A3909/A3911): updated, or inserted when there is none
                SolraDex.BAP.Util.MySqlHelper.ExecuteDataset("UPDATE A39 SET A3921 = @A3921, A3905 = @A3905 WHERE A00 = @A00; "
                    + "INSERT INTO A39 (A00, A3921, A3905) SELECT @A00, @A3921, @A3905 FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM A39 WHERE A00 = @A00)",
                    new MySqlParameter("@A00", Oid), new MySqlParameter("@A3921", A3921), new MySqlParameter("@A3905", A3905));
                // Runs after both writes. The returned summary reaches the edit view under the key
                // "forward".
                string forward = updateA01(A0141,A0141_dmcpt,A0144,A3921,A3921_dmcpt,A3905,A3905_dmcpt,Oid);
                form.Ctx.Put("forward", forward);
                return mapping.FindForward("edit");

            }
            form.Ctx.Put("A00", Oid);
            return mapping.FindForward("success");

        }

        /// <summary>
        /// Builds A0144B by joining its pieces with the full-width "；". For A0141 "01" or "02" it
        /// starts with the shortened date: YYYY-MM-DD with captions X and Y gives "YYYY.MM；X；Y".
        /// Otherwise it starts with the A0141 caption. Empty captions are skipped, but an empty
        /// leading piece still leaves a leading "；", as in "；X".
        /// </summary>
        private string updateA01(string A0141, string A0141_hidden, string A0144,string A3921,string A3921_hidden,string A3905,string A3905_hidden,string A00)
        {
            string A0144B = "";
            A0144 = datetimeFormat(A0144);
            if (A0141 =="01" ||A0141 =="02")
            {
                A0144B = A0144;
                if (A3921_hidden!= string.Empty)
                {
                    A0144B = A0144B + "；" + A3921_hidden;
                }
                if (A3905_hidden != string.Empty)
                {
                    A0144B = A0144B + "；" + A3905_hidden;
                }
            }
            else
            {
                if (A0141_hidden != string.Empty )
                {
                    A0144B =A0141_hidden;
                }
                if (A3921_hidden != string.Empty)
                {
                    A0144B = A0144B + "；" + A3921_hidden;
                }
                if (A3905_hidden != string.Empty)
                {
                    A0144B = A0144B + "；" + A3905_hidden;
                }
            }
            string sql_updateA01 = "update A01 set A0144B='" + MySqlHelper.EscapeString(A0144B) + "' where A00='" + MySqlHelper.EscapeString(A00) + "'; ";
            DataSource.ExecuteNonQuery(sql_updateA01);
            return A0144B;
        }
        /// <summary>
        /// Turns dashes into dots and keeps at most seven characters, so YYYY-MM-DD becomes YYYY.MM
        /// and a shorter value is kept whole. Both "" and null give "".
        /// </summary>
        private string datetimeFormat(string t)
        {
            string rs = "";
            if (t == "")
            {
                rs = "";
            }
            else if (t == null)
            {
                rs = "";
            }
            else
            {
                t = t.Replace("-", ".");
                rs = t.Length > 7 ? t.Substring(0, 7) : t;
            }
            return rs;
        }
    }
}
