/*
 * Runs stored procedure GBXXGL_JYCZ_JiePin once for each id in a comma-separated personid list.
 * Each call sends pizhuntime and pizhunwenhao from the request, plus the session's USER_ID and
 * NODE_ID and the caller's address. A returned "1" in the first cell counts as success. Succeeded
 * and failed ids are joined with "$" and an error part into form.Ctx under "result", and the
 * action forwards to success.
 */
using System;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb.Controller;


namespace SolraDex.GBXXGL.Web.Controller
{
    class JiePinAction : SolraDex.ezWeb.Controller.Action
    {
        public JiePinAction() : base() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personid = request["personid"]; //ID
            string pizhuntime = request["pizhuntime"];
            string pizhunwenhao = request["pizhunwenhao"];//批准文号
            string leibie = request["leibie"];
            // The session lookups throw before any work if USER_ID or NODE_ID is missing.
            string op_user_id = System.Web.HttpContext.Current.Session["USER_ID"].ToString(); //操作人
            string op_old = System.Web.HttpContext.Current.Session["NODE_ID"].ToString(); //操作部门
            string userip = HttpContext.Current.Request.UserHostAddress;
            string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"].ToString(); //操作节点
            DataTable dt = null;
            string falsePersonid = "";
            string successPersonid = "";
            string error = "";
            // A null personid throws here. Empty pieces from "a,,b" are still sent as ids.
            string[] str_array = personid.Split(',');
            try
            {
                for (int i = 0; i < str_array.Length; i++)
                {
                    // Recreated for every id, with only @personid changing. Seven parameters are
                    // sent, and no category value is among them.
                    SqlParameter[] para = {
                                                    new SqlParameter("@personid",str_array[i]),
                                                    new SqlParameter("@pizhuntime", pizhuntime),
                                                    new SqlParameter("@pizhunwenhao", pizhunwenhao),
                                                     
                                                    new SqlParameter("@op_user_id", op_user_id),
                                                    new SqlParameter("@op_old", op_old),
                                                    new SqlParameter("@userip", userip),
                                                    new SqlParameter("@nodeid", nodeid)
                                                };

                    dt = DataSource.ExecuteQuery("GBXXGL_JYCZ_JiePin", para, 10000);
                    // An empty result table throws here, and the rethrow below ends the whole
                    // request.
                    if (dt.Rows[0][0].ToString() != "1")
                    {
                        falsePersonid = falsePersonid + str_array[i] + ",";

                    }
                    else
                    {
                        // If 4 and 5 succeed, the success list is "4,5," with its trailing comma.
                        successPersonid = successPersonid + str_array[i] + ",";

                    }

                }
            }
            catch (Exception e)
            {
                // Rethrown, so the result string is reached only when every id was processed and
                // the error part stays "". Ids already handled keep their changes.
                error = e.ToString();
                throw e;
            }
            // Example: if 4 and 5 succeed and nothing fails, the result is "4,5,$$".
            string result = (successPersonid + "$" + falsePersonid + "$" + error);
            form.Ctx.Put("result", result);
            return mapping.FindForward("success");
        }
    }
}
