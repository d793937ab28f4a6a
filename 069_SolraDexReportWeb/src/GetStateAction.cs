/*
 * Writes the submission state of one unit's report as plain text: the State value from
 * RptUnitSubmitY for the given tid, gid, uid and yidType. When there is no row or no value, an
 * empty body is written. DealSubmitAction sets the states 1, 2 and 3, and ShowCellDocAction
 * inserts 0.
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
    /// 取得数据库中报表是否保存、提交、上报
    /// </summary>
    class GetStateAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response,
                                                                     SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // tid, gid and uid must be present, or ToString throws.
            String tid = request["tid"].ToString();
            String gid = request["gid"].ToString();
            String uid = request["uid"].ToString();
            String yid = "05";
            if (request["yid"] != null)
            {
                yid = request["yid"].ToString();
            }
            // yid is part of the table name, so only ASCII letters and digits are kept.
            yid = System.Text.RegularExpressions.Regex.Replace(yid, "[^0-9A-Za-z]", "");

            String yidType = "Y";
            if (request["yidType"] != null)
            {
                yidType = request["yidType"].ToString();
            }

            System.Data.SqlClient.SqlConnection conn =
                new System.Data.SqlClient.SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            // Every value in the filter is a parameter.
            String sqlconn = " tid=@tid and Gid=@gid and Uid=@uid and YidType=@yidType";
            System.Data.SqlClient.SqlDataAdapter myEncoders1 =
                new System.Data.SqlClient.SqlDataAdapter("select State from RptUnitSubmitY" + yid
                                                         + " where " + sqlconn, conn);
            myEncoders1.SelectCommand.Parameters.AddWithValue("@tid", tid);
            myEncoders1.SelectCommand.Parameters.AddWithValue("@gid", gid);
            myEncoders1.SelectCommand.Parameters.AddWithValue("@uid", uid);
            myEncoders1.SelectCommand.Parameters.AddWithValue("@yidType", yidType);
            System.Data.DataSet myDataset1 = new System.Data.DataSet();
            myEncoders1.Fill(myDataset1, "state");
            System.Data.DataTable myTable1 = myDataset1.Tables["state"];
            // The default stays empty when there is no row. It also stays empty when State is
            // NULL, because DBNull plus "" is the empty string.
            String state = "";
            if (myTable1.Rows.Count > 0)
            {
                if (myTable1.Rows[0][0] + "" != "")
                    state = myTable1.Rows[0][0].ToString();
            }
            // The body is just the state text, for example "3", with no XML wrapper.
            response.Write(state);
            // Response.End aborts the request in ASP.NET, so the forward below is normally not
            // reached.
            response.End();
            return mapping.FindForward("success");
        }
    }
}
