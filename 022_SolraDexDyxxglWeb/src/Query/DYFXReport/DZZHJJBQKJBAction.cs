/*
 * Serves a report page for one party organization's term-change record. It reads orgNodeId from
 * the form or request, queries the D01 row left-joined to D03, and copies the first result row
 * into the form context. The context keys are named after the D01/D03 source columns, and the
 * template reads them along with rowC, the number of rows returned. A missing or empty orgNodeId
 * forwards to failure without querying. Otherwise the action forwards to success, even when
 * nothing matched.
 */
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.FormDesign.Data;
using System.Data;
using NVelocity;
using System;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web.Controller;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.Query.DYFXReport
{
    class DZZHJJBQKJBAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //获取orgNodeId
            string orgNodeId = WebCommon.GetContextValue(form, request, "orgNodeId");
            // Null and empty are both rejected here, so the query below never runs with an empty
            // organization key.
            if (orgNodeId != null && orgNodeId != "")
            {
                // Style 120 cut to VARCHAR(10) turns each date into yyyy-MM-dd. Each 0/1 flag
                // becomes one of two display strings through CASE, and any other value, including
                // NULL, gives NULL. Only the two elected-member counts default to 0 via ISNULL;
                // the other counts keep NULL. Single quotes in orgNodeId are doubled so the value
                // stays inside its string literal.
                string strSql = @"SELECT D01.D0101 AS [党组织名称],CONVERT(VARCHAR(10),D03.D0371,120) AS [届满日期],CONVERT(VARCHAR(10),D03.BJXD0322,120) AS [换届日期],CONVERT(VARCHAR(10),D03.BJXD0323,120) AS [一报时间],CONVERT(VARCHAR(10),D03.BJXD0325,120) AS [二报时间],CONVERT(VARCHAR(10),D03.BJXD0327,120) AS [三报时间],CONVERT(VARCHAR(10),D03.BJXD0329,120) AS [四报时间],D03.BJXD0324 AS [批复文号1],D03.BJXD0326 AS [批复文号2],D03.BJXD0328 AS [批复文号3],D03.BJXD0330 AS [批复文号4],D03.BJXD0321 AS [会议形式],D03.D0394 AS [代表数],CASE D03.BJXD0331 WHEN 0 THEN '否' WHEN 1 then '是' END AS [是否进行预选],CASE D03.BJXD0332 WHEN 0 THEN '否' WHEN 1 THEN '是' END AS [是否一次选举成功],ISNULL(D03.BJXD0303,0) AS [当选党委委员数],ISNULL(D03.D0374,0) AS [当选纪委委员数],D03.D0341 AS [当选党委常委数],D03.D0351 AS [当选副书记数],CASE D03.BJXD0333 WHEN 0 THEN '否' WHEN 1 then '是' END AS [纪委书记是否兼任党委副书记] FROM D01 left JOIN D03 ON D01.D00=D03.D00 WHERE dbo.D01.D00='" + orgNodeId.Replace("'", "''") + "'";
                DataTable dtC = DataSource.ExecuteQuery(strSql);
                // rowC is put before the row check, so the template sees "0" when nothing matched
                // while all field keys below stay unset.
                form.Ctx.Put("rowC", dtC.Rows.Count.ToString());
                if (dtC.Rows.Count > 0)
                {
                    // Only the first row is read. Because of the left join, an organization with
                    // no D03 data still returns one row, and its D03 fields come out as empty
                    // strings since DBNull converts to "".
                    form.Ctx.Put("D0101", dtC.Rows[0]["党组织名称"].ToString());
                    form.Ctx.Put("D0371", dtC.Rows[0]["届满日期"].ToString());
                    form.Ctx.Put("BJXD0322", dtC.Rows[0]["换届日期"].ToString());
                    form.Ctx.Put("BJXD0323", dtC.Rows[0]["一报时间"].ToString());
                    form.Ctx.Put("BJXD0325", dtC.Rows[0]["二报时间"].ToString());
                    form.Ctx.Put("BJXD0327", dtC.Rows[0]["三报时间"].ToString());
                    form.Ctx.Put("BJXD0329", dtC.Rows[0]["四报时间"].ToString());
                    form.Ctx.Put("BJXD0324", dtC.Rows[0]["批复文号1"].ToString());
                    form.Ctx.Put("BJXD0326", dtC.Rows[0]["批复文号2"].ToString());
                    form.Ctx.Put("BJXD0328", dtC.Rows[0]["批复文号3"].ToString());
                    form.Ctx.Put("BJXD0330", dtC.Rows[0]["批复文号4"].ToString());
                    form.Ctx.Put("BJXD0321", dtC.Rows[0]["会议形式"].ToString());
                    form.Ctx.Put("D0394", dtC.Rows[0]["代表数"].ToString());
                    form.Ctx.Put("BJXD0331", dtC.Rows[0]["是否进行预选"].ToString());
                    form.Ctx.Put("BJXD0332", dtC.Rows[0]["是否一次选举成功"].ToString());
                    form.Ctx.Put("BJXD0303", dtC.Rows[0]["当选党委委员数"].ToString());
                    form.Ctx.Put("D0374", dtC.Rows[0]["当选纪委委员数"].ToString());
                    form.Ctx.Put("D0341", dtC.Rows[0]["当选党委常委数"].ToString());
                    form.Ctx.Put("D0351", dtC.Rows[0]["当选副书记数"].ToString());
                    form.Ctx.Put("BJXD0333", dtC.Rows[0]["纪委书记是否兼任党委副书记"].ToString());
                }
                return mapping.FindForward("success");
            }
            else
            {
                return mapping.FindForward("failure");
            }

        }
    }

}
