/*
 * Applies one operation to a '|'-separated list of person IDs, chosen by OpType with case ignored.
 * FAKEDELETE sets A01.BJXA0109 to '5' and A02.A0255 to '0'. RECOVERY sets BJXA0109 back to '1'.
 * TRUEDELETE deletes the person's rows from several related tables and then from A01. The
 * statements for all IDs are joined into one batch and sent in a single call. An unknown OpType
 * builds no SQL and still reports "success".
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
    public class FakeDeletePersonAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personid = request["personid"] == null ? "" : request["personid"];
            string opType = request["OpType"] == null ? "" : request["OpType"];
            string result = "success";

            try
            {
                string sql = "";
                // For example, "A|B|" splits into "A", "B" and "". The empty piece is skipped
                // below.
                String[] strA00s = personid.Split('|');
                foreach (string strA00 in strA00s)
                {
                    if (!string.IsNullOrEmpty(strA00))
                    {
                        string a00Value = EscapeSqlValue(strA00);
                        // Any other OpType value adds nothing for this ID.
                        if (opType.ToUpper() == "FAKEDELETE")
                        {
                            //更新干部基本信息中的删除干部标识
                            sql = sql + "update A01 set BJXA0109 = '5' WHERE A00='" + a00Value + "';";
                            //删除干部职务信息中的在干标识
                            sql = sql + "update A02 set A0255 = '0' WHERE A00='" + a00Value + "';";
                        }
                        else if (opType.ToUpper() == "RECOVERY")
                        {
                            //更新干部基本信息中的删除干部标识
                            sql = sql + "Update A01 set BJXA0109 = '1' WHERE A00='" + a00Value + "';";
                        }
                        else if (opType.ToUpper() == "TRUEDELETE")
                        {
                            //删除学历 BJJA16
                            sql = sql + " DELETE from BJJA16 WHERE A00='" + a00Value + "';";

                            //删除院系班级  a39
                            sql = sql + " DELETE from a39 WHERE A00='" + a00Value + "';";

                            //删除成员标识
                            sql = sql + " DELETE from A01_JLMark_R WHERE A00='" + a00Value + "';";

                            //删除职务 a02
                            sql = sql + " DELETE from a02 WHERE A00='" + a00Value + "';";

                            //删除技术资格 a36
                            sql = sql + " DELETE from a36 WHERE a00='" + a00Value + "';";

                            //删除群众团体信息 A47
                            sql = sql + " DELETE from a47 WHERE a00='" + a00Value + "';";

                            //删除奖惩信息 a11
                            sql = sql + " DELETE from  a11 WHERE a00='" + a00Value + "';";

                            //删除人员基本信息 a01
                            sql = sql + " DELETE from  a01 WHERE a00='" + a00Value + "';";
                        }
                    }
                }
                // Nothing is executed when every piece was empty or the OpType was unknown.
                if (!string.IsNullOrEmpty(sql))
                {
                    if (opType.ToUpper() == "TRUEDELETE")
                    {
                        // The hard-delete batch is wrapped so foreign key checks are off while it
                        // runs and turned back on as its last statement, all in the same call.
                        sql = " SET FOREIGN_KEY_CHECKS=0; " + sql + "SET FOREIGN_KEY_CHECKS=1;";
                        DataSource.ExecuteNonQuery(sql);
                    }
                    else
                    {
                        DataSource.ExecuteNonQuery(sql);
                    }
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
