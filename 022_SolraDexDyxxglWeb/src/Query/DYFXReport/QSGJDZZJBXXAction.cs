/*
 * Loads the basic details of one party organisation, chosen by orgNodeId, and copies the first
 * result row into named form-context entries for the view. A missing or empty id forwards to
 * "failure" without querying. Otherwise the row count goes into "rowC", each column of row 0 is
 * put under its own key, and the action forwards to "success". Unlike its sibling actions, this
 * one has no try/catch, so a query error propagates to the caller.
 */
using System;
using System.Web;
using System.Data;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using NVelocity.Exception;
using NVelocity.Context;
using NVelocity.App;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web;

namespace SolraDex.Dyxxgl.Web.Query.DYFXReport
{
    class QSGJDZZJBXXAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sD00 = WebCommon.GetContextValue(form, request, "orgNodeId");
            if (sD00 != null && sD00 != "")
            {
                 // The id is quoted inline with single quotes doubled, so an id like O'1 reaches
                 // SQL as 'O''1'. The yes/no flag for a village organisation reads BJXD0103 and
                 // the one for an organ committee reads BJXD0104.
                 string strSQL = @"SELECT D01.D0101 AS [党组织全称],D01.D0104 AS [党组织简称],D01.D0121 AS [组织类别],dbo.partymanaA.dmcpt AS [上一级党组织名称],D01.BJXD0111 AS [党小组数],
                    CONVERT(VARCHAR(10),D01.D0144,120) AS [批准建立党组织日期],D01.D0147 AS [批准建立党组织文号],CONVERT(VARCHAR(10),D09.D0904,120) AS [上次党代会时间],
                    CASE ISNULL(BJXD0102,0) WHEN 1 THEN '是' WHEN 0 THEN '否' END AS [是否离退休支部],CASE isnull(BJXD0103,0) WHEN 1 THEN '是' WHEN 0 THEN '否' END AS [是否建制村党组织],
                    CASE ISNULL(BJXD0104,0) WHEN 1 THEN '是' WHEN 0 THEN '否' END AS [是否机关党委],CASE ISNULL(BJXD0105,0) WHEN 1 THEN '是' WHEN 0 THEN '否' END AS [是否乡镇党委],
                    dbo.ZB02A.dmcpt +  D01.BJXD0101 AS [党组织所在单位名称],B04.B0404 AS [单位地址],B04.B0407 AS [电话],B04.B0411 AS [传真],B01.B0161 AS [单位负责人]
                    FROM D01 
                    LEFT OUTER JOIN D09 ON D01.D00=D09.D00 
                    LEFT OUTER JOIN dbo.partymanaA ON D01.D0127=dbo.partymanaA.Dmcod 
                    LEFT OUTER JOIN B04 ON D01.D0114=B04.B00 
                    LEFT OUTER JOIN B01 ON D01.D0114=B01.B00 
                    LEFT OUTER JOIN dbo.ZB02A ON D01.D0114=zb02A.dmcod 
                    WHERE dbo.D01.D00='" + sD00.Replace("'", "''") + "'";
                DataTable dtUser = DataSource.ExecuteQuery(strSQL);
                // "rowC" is stored as text, for example "0" when nothing matches, so the view can
                // tell an empty result from a filled one.
                form.Ctx.Put("rowC", dtUser.Rows.Count.ToString());
                // Only row 0 is read. With no ORDER BY, it is not fixed which of several joined
                // rows supplies the values.
                if (dtUser.Rows.Count > 0)
                {
                    // A NULL column comes back as DBNull, whose ToString gives "", so the template
                    // sees an empty string instead of a null.
                    form.Ctx.Put("dzzqc", dtUser.Rows[0]["党组织全称"].ToString());
                    form.Ctx.Put("dzzjc", dtUser.Rows[0]["党组织简称"].ToString());
                    form.Ctx.Put("zzlb", dtUser.Rows[0]["组织类别"].ToString());
                    form.Ctx.Put("syjdzzmc", dtUser.Rows[0]["上一级党组织名称"].ToString());
                    form.Ctx.Put("dxzs", dtUser.Rows[0]["党小组数"].ToString());
                    // This date was already cut to yyyy-mm-dd text in the SQL, so no formatting is
                    // needed here.
                    form.Ctx.Put("pzjldzzrq", dtUser.Rows[0]["批准建立党组织日期"].ToString());
                    form.Ctx.Put("pzjldzzwh", dtUser.Rows[0]["批准建立党组织文号"].ToString());
                    form.Ctx.Put("scddhsj", dtUser.Rows[0]["上次党代会时间"].ToString());
                    form.Ctx.Put("sfltxzb", dtUser.Rows[0]["是否离退休支部"].ToString());
                    form.Ctx.Put("sfjzcdzz", dtUser.Rows[0]["是否建制村党组织"].ToString());
                    form.Ctx.Put("sfjgdw", dtUser.Rows[0]["是否机关党委"].ToString());
                    form.Ctx.Put("sfxzdw", dtUser.Rows[0]["是否乡镇党委"].ToString());
                    form.Ctx.Put("dzzszdwmc", dtUser.Rows[0]["党组织所在单位名称"].ToString());
                    form.Ctx.Put("dwdz", dtUser.Rows[0]["单位地址"].ToString());
                    form.Ctx.Put("dh", dtUser.Rows[0]["电话"].ToString());
                    form.Ctx.Put("cz", dtUser.Rows[0]["传真"].ToString());
                    form.Ctx.Put("dwfzr", dtUser.Rows[0]["单位负责人"].ToString());
                }
                else
                {
                    //查询条件没有匹配的记录！
                }
                // The action forwards to "success" even when no row matched. In that case only
                // "rowC" is set.
                return mapping.FindForward("success");
            }
            // Reached only when orgNodeId is null or empty.
            return mapping.FindForward("failure");
        }
    }
}
