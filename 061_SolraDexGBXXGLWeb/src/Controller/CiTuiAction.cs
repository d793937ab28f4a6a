/*
 * Runs the CiTui operation for a batch of people. It splits the comma-separated personid value
 * and, for each id, passes GBXXGL_JYCZ_CiTui to DataSource.ExecuteQuery. Each call carries the
 * shared request fields plus the operator's session and IP data. Ids whose first returned cell is
 * "1" are collected as successes, and other returned values are collected separately. Both lists
 * are joined with '$' into a result string, which is put in the template context as "result"
 * before the action forwards to "success".
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;

namespace SolraDex.GBXXGL.Web.Controller
{
    class CiTuiAction : SolraDex.ezWeb.Controller.Action
    {
        public CiTuiAction()
            : base()
        {
        }

        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest  request,
           System.Web.HttpResponse  response,
           SolraDex.ezWeb.Action.ActionForm form,
           SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            //获取已转人员ids
            string personids = request["personid"];
            string pizhuntime = request["pizhuntime"];
            string pizhunwenhao = request["pizhunwenhao"];
            DataTable dttemp=null;
            string cituiyuanyin = request["cituiyuanyin"];
            string ciqvgongzhi = request["ciqvgongzhi"];
            string yinfuzeren = request["yinfuzeren"];
            string jinjizeren = request["jinjizeren"];

            // USER_ID and NODE_ID must already be in the session, or ToString on the missing entry
            // throws before any id is processed.
            string op_user_id = HttpContext.Current.Session["USER_ID"].ToString();
            string op_old = HttpContext.Current.Session["NODE_ID"].ToString();
            string userip = HttpContext.Current.Request.UserHostAddress;
            // op_old and nodeid are both read from the same NODE_ID session entry.
            string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
            string moshengperIDs = "";
            string chengggongperIDs = "";
            string yichangInfo = "";
            
            //解析ids，逐个处理次退
            string[] ids = personids.Split(',');
            try
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    // Only @personid changes from one iteration to the next. The other ten
                    // parameters repeat the same request and session values.
                    SqlParameter[] parms = new SqlParameter[]{
							  new SqlParameter("@personid",ids[i])
							 ,new SqlParameter("@pizhuntime",pizhuntime)
							 ,new SqlParameter("@pizhunwenhao",pizhunwenhao)
                         ,new SqlParameter("@cituiyuanyin",cituiyuanyin)
                         ,new SqlParameter("@ciqvgongzhi",ciqvgongzhi)
                         ,new SqlParameter("@yinfuzeren",yinfuzeren)
                         ,new SqlParameter("@jinjizeren",jinjizeren)
							 ,new SqlParameter("@op_user_id",op_user_id)
							 ,new SqlParameter("@op_old",op_old)
							 ,new SqlParameter("@userip",userip)
							 ,new SqlParameter("@nodeid",nodeid)};

                    dttemp = DataSource.ExecuteQuery("GBXXGL_JYCZ_CiTui", parms, 10000);

                    // The first cell of the first row decides the outcome, so an empty result
                    // table throws here. On failure, the returned value itself is stored, not the
                    // id.
                    if (dttemp.Rows[0][0].ToString() != "1")
                    {
                        moshengperIDs += dttemp.Rows[0][0].ToString() + ",";
                    }
                    else
                    {
                        chengggongperIDs += ids[i] + ",";
                    }
                }
            }
            catch (Exception ex)
            {
                 yichangInfo = ex.ToString();
                 // Because the exception is rethrown, the lines below run only when every id
                 // finished without an exception.
                 throw ex;
             }
            // For example, ids "12,34" where 34 returns "0" give "12,$0,$", with an empty
            // exception part.
            string result = chengggongperIDs + "$" + moshengperIDs + "$" + yichangInfo;
             form.Ctx.Put("result", (result));
            return mapping.FindForward("success");
        }
    }
}
