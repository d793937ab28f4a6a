/*
 * Returns the header and column area definitions for one table, group and period type as DataSet
 * XML written directly to the response. These are the RptAreaDfnY rows with negative RelRid.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using NVelocity;

using System.Data;

namespace SolraDex.Report.Web
{
    /// <summary>
    /// 抓取数据库中表头表列的配置
    /// </summary>
    class GetHeadAreaDataAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response,
                                                                     SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // tid, gid and uid must all be present, because ToString is called on each.
            String tid = request["tid"].ToString();
            String gid = request["gid"].ToString();
            String uid = request["uid"].ToString();
            String yid = "05";
            if (request["yid"] != null)
            {
                yid = request["yid"].ToString();
            }
            // Only ASCII letters and digits remain, because yid becomes part of the table name.
            yid = System.Text.RegularExpressions.Regex.Replace(yid, "[^0-9A-Za-z]", "");
            String yidType = "Y";
            if (request["yidType"] != null)
            {
                yidType = request["yidType"].ToString();
            }
            System.Data.SqlClient.SqlConnection conn =
                new System.Data.SqlClient.SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            // Negative RelRid values mark these header areas, separate from data (1 to 100) and
            // comment (200 to 300) areas.
            String sqlconn = " tid=@tid and Gid=@gid and YidType=@yidType and RelRid<0";
            // RelRid is returned with each position so that the caller can tell the header areas
            // apart.
            System.Data.SqlClient.SqlDataAdapter myEncoders =
                new System.Data.SqlClient.SqlDataAdapter("select RelRid,AbsRow,AbsCol from RptAreaDfnY"
                                                         + yid + " where " + sqlconn, conn);
            myEncoders.SelectCommand.Parameters.AddWithValue("@tid", tid);
            myEncoders.SelectCommand.Parameters.AddWithValue("@gid", gid);
            myEncoders.SelectCommand.Parameters.AddWithValue("@yidType", yidType);
            System.Data.DataSet myDataset = new System.Data.DataSet();
            myEncoders.Fill(myDataset, "TableInfo");
            // The XML root is NewDataSet, and each area is a TableInfo element.
            String xml = myDataset.GetXml();
            response.Write(xml);
            // Response.End aborts the request in ASP.NET, so nothing else is written after the
            // XML.
            response.End();
            return mapping.FindForward("success");
        }
    }
}
