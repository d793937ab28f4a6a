/*
 * Permanently deletes every person in a '|'-separated personid list. Each ID gets one statement
 * per table: the child tables first, then A01. Each statement is sent as its own call, with
 * foreign key checks switched off before a person's deletes and on again after them. Empty pieces
 * are not filtered out. An exception is rethrown after setting result to "fail", so the view never
 * receives that value.
 */
using System;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Web.Controller;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;

namespace SolraDex.GBXXGL.Web.xinxiweihu
{
    public class deletePersonAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personid = request["personid"] == null ? "" : request["personid"];
            string result = "success";

            try
            {
                string sql = "";
                // For example, "A|B|" gives "A", "B" and "". The empty piece still runs every
                // delete with A00=''.
                String[] strA00s = personid.Split('|');
                foreach (string strA00 in strA00s)
                {
                    string a00Value = EscapeSqlValue(strA00);
                    // The checks are switched off again for every person, not once for the whole
                    // list.
                    DataSource.ExecuteNonQuery("SET FOREIGN_KEY_CHECKS=0;");

                    //删除学历 BJJA16
                    sql = " DELETE from BJJA16 WHERE A00='" + a00Value + "';";
                    DataSource.ExecuteNonQuery(sql.ToString());

                    //删除院系班级  a39
                    sql = " DELETE from a39 WHERE A00='" + a00Value + "';";
                    DataSource.ExecuteNonQuery(sql.ToString());

                    //删除成员标识
                    sql = " DELETE from A01_JLMark_R WHERE A00='" + a00Value + "';";
                    DataSource.ExecuteNonQuery(sql.ToString());

                    //删除职务 a02
                    sql = " DELETE from a02 WHERE A00='" + a00Value + "';";
                    DataSource.ExecuteNonQuery(sql.ToString());

                    //删除技术资格 a36
                    sql = " DELETE from a36 WHERE a00='" + a00Value + "';";
                    DataSource.ExecuteNonQuery(sql.ToString());

                    //删除群众团体信息 A47
                    sql = " DELETE from a47 WHERE a00='" + a00Value + "';";
                    DataSource.ExecuteNonQuery(sql.ToString());

                    //删除奖惩信息 a11
                    sql = " DELETE from  a11 WHERE a00='" + a00Value + "';";
                    DataSource.ExecuteNonQuery(sql.ToString());
                    
                    //删除人员基本信息 a01
                    sql = " DELETE from  a01 WHERE a00='" + a00Value + "';";
                    // A01 comes last, after all the tables keyed by the same A00.
                    DataSource.ExecuteNonQuery(sql.ToString());

                    // Re-enabling is the final call for each person and runs only if all the
                    // deletes above succeeded.
                    DataSource.ExecuteNonQuery("SET FOREIGN_KEY_CHECKS=1;");
                }
            }
            catch (Exception ex)
            {
                result = "fail";
                // The exception is rethrown, so the context value and forward below are reached
                // only on success.
                throw ex;
            }

            form.Ctx.Put("result", result);

            return mapping.FindForward("success");
        }

        private static string EscapeSqlValue(string value)
        {
            // Backslashes are doubled first and then single quotes, so O'B\ becomes O''B\\. Null
            // stays null.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
