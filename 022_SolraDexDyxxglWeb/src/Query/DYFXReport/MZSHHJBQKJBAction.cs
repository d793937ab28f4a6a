/*
 * Serves the democratic life meeting report for one party organization. It reads orgNodeId,
 * queries D01 left-joined to its D10 meeting records, and copies the most recent record's fields
 * into the form context under keys named after the D10 source columns. rowC carries the row count.
 * A missing or empty orgNodeId forwards to failure; any other value forwards to success whether or
 * not rows came back.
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
    class MZSHHJBQKJBAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //获取orgNodeId
            string orgNodeId = WebCommon.GetContextValue(form, request, "orgNodeId");
            if (orgNodeId != null && orgNodeId != "")
            {
                // ORDER BY D1001 desc puts the latest meeting date first, which is the row the
                // action reads. The date is formatted as yyyy-MM-dd through style 120. Doubling
                // single quotes keeps orgNodeId inside its literal.
                string strSql = @"SELECT D01.D0101 AS [党组织名称],CONVERT(VARCHAR(10),D10.D1001,120) AS [召开时间],D10.BJXD1019 AS [参加人员],D10.BJXD1020 AS [缺席人员],D10.BJXD1011 AS [会议召开情况],D10.BJXD1012 AS [会前学习人员范围],D10.BJXD1013 AS [会前学习主要内容],D10.BJXD1014 AS [上年度整改措施落实情况通报及满意度测评结果],D10.BJXD1015 AS [会前征求意见人员范围],D10.BJXD1016 AS [会前征求意见主要内容],D10.BJXD1017 AS [本次生活会制定的整改措施主要内容],D10.BJXD1018 AS [本次生活会制定的整改措施通报范围] FROM D01 left JOIN D10 ON D01.D00=D10.D00 WHERE dbo.D01.D00='" + orgNodeId.Replace("'", "''") + "' ORDER BY D10.D1001 desc";
                DataTable dtC = DataSource.ExecuteQuery(strSql);
                // rowC is set before the row check, so it is "0" for an unknown organization, and
                // the field keys below are then absent.
                form.Ctx.Put("rowC",dtC.Rows.Count.ToString());
                if (dtC.Rows.Count > 0)
                {
                    // An organization with no D10 records still yields one row from the left join;
                    // its meeting fields become empty strings because DBNull converts to "".
                    form.Ctx.Put("D0101", dtC.Rows[0]["党组织名称"].ToString());
                    form.Ctx.Put("D1001", dtC.Rows[0]["召开时间"].ToString());
                    form.Ctx.Put("BJXD1019", dtC.Rows[0]["参加人员"].ToString());
                    form.Ctx.Put("BJXD1020", dtC.Rows[0]["缺席人员"].ToString());
                    form.Ctx.Put("BJXD1011", dtC.Rows[0]["会议召开情况"].ToString());
                    form.Ctx.Put("BJXD1012", dtC.Rows[0]["会前学习人员范围"].ToString());
                    form.Ctx.Put("BJXD1013", dtC.Rows[0]["会前学习主要内容"].ToString());
                    form.Ctx.Put("BJXD1014", dtC.Rows[0]["上年度整改措施落实情况通报及满意度测评结果"].ToString());
                    form.Ctx.Put("BJXD1015", dtC.Rows[0]["会前征求意见人员范围"].ToString());
                    form.Ctx.Put("BJXD1016", dtC.Rows[0]["会前征求意见主要内容"].ToString());
                    form.Ctx.Put("BJXD1017", dtC.Rows[0]["本次生活会制定的整改措施主要内容"].ToString());
                    form.Ctx.Put("BJXD1018", dtC.Rows[0]["本次生活会制定的整改措施通报范围"].ToString());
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
