/*
 * Sets a unit's submission state in RptUnitSubmitY from the request's type code, then runs the
 * GetSubmitState stored procedure when gid is "11". Each command opens and closes the shared
 * connection in turn. The states written here are the ones the other actions read: State 3 rows
 * are summed by CollectDataAction and checked by ShowCellDocAction.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using NVelocity;

namespace SolraDex.Report.Web
{
    /// <summary>
    /// 修改报表状态，执行存储过程判断上级单位是否可以修改
    /// </summary>
    class DealSubmitAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response,
                                                                     SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            System.Data.SqlClient.SqlConnection conn =
                new System.Data.SqlClient.SqlConnection(ReportConstant.DATASOURCE_CONNECTION);

            // uid, tid, gid and type must all be present; ToString or int.Parse on a missing value
            // throws before any update.
            String uid = request["uid"].ToString();
            String tid = request["tid"].ToString();
            String gid = request["gid"].ToString();
            String yid = "05";
            if (request["yid"] != null)
            {
                yid = request["yid"].ToString();
            }
            // yid is part of the table name, so it is cut down to ASCII letters and digits.
            yid = System.Text.RegularExpressions.Regex.Replace(yid, "[^0-9A-Za-z]", "");

            String yidType = "Y";
            if (request["yidType"] != null)
            {
                yidType = request["yidType"].ToString();
            }
            // type 1 sets State 1, type 0 sets State 2 and type 2 sets State 3; any other number
            // leaves the state unchanged. A non-numeric value throws.
            int type = int.Parse(request["type"].ToString());
            String sqlSN = "";

            //判断是保存、修改、提交
            //Type=1:保存 state=1
            if (type == 1)
            {
                sqlSN = "update RptUnitSubmitY" + yid + " set State=1  where Uid=@uid" +
                        " and Gid=@gid and Tid=@tid and YidType=@yidType";
                System.Data.SqlClient.SqlCommand myReq =
                    new System.Data.SqlClient.SqlCommand(sqlSN, conn);
                myReq.Parameters.AddWithValue("@uid", uid);
                myReq.Parameters.AddWithValue("@gid", gid);
                myReq.Parameters.AddWithValue("@tid", tid);
                myReq.Parameters.AddWithValue("@yidType", yidType);
                // Opening and closing around each command lets the same connection be reused by
                // the procedure call below.
                myReq.Connection.Open();
                myReq.ExecuteNonQuery();
                myReq.Connection.Close();
            }
            else if (type == 0)
            {
                sqlSN = "update RptUnitSubmitY" + yid + " set State=2  where Uid=@uid" +
                        " and Gid=@gid and Tid=@tid and YidType=@yidType";
                System.Data.SqlClient.SqlCommand myReq =
                    new System.Data.SqlClient.SqlCommand(sqlSN, conn);
                myReq.Parameters.AddWithValue("@uid", uid);
                myReq.Parameters.AddWithValue("@gid", gid);
                myReq.Parameters.AddWithValue("@tid", tid);
                myReq.Parameters.AddWithValue("@yidType", yidType);
                myReq.Connection.Open();
                myReq.ExecuteNonQuery();
                myReq.Connection.Close();
            }
            else if (type == 2)
            {
                sqlSN = "update RptUnitSubmitY" + yid + " set State=3  where Uid=@uid" +
                        " and Gid=@gid and Tid=@tid and YidType=@yidType";
                System.Data.SqlClient.SqlCommand myReq =
                    new System.Data.SqlClient.SqlCommand(sqlSN, conn);
                myReq.Parameters.AddWithValue("@uid", uid);
                myReq.Parameters.AddWithValue("@gid", gid);
                myReq.Parameters.AddWithValue("@tid", tid);
                myReq.Parameters.AddWithValue("@yidType", yidType);
                myReq.Connection.Open();
                myReq.ExecuteNonQuery();
                myReq.Connection.Close();
            }

            // For gid "11", the procedure runs after the state change whatever the type was, and
            // receives the literal 11 as its second argument; the arguments are positional.
            if (gid == "11")
            {
                String SN = "exec GetSubmitState    @uid,11,@yid,@yidType";
                System.Data.SqlClient.SqlCommand myReq =
                    new System.Data.SqlClient.SqlCommand(SN, conn);
                myReq.Parameters.AddWithValue("@uid", uid);
                myReq.Parameters.AddWithValue("@yid", yid);
                myReq.Parameters.AddWithValue("@yidType", yidType);
                myReq.Connection.Open();
                myReq.ExecuteNonQuery();
                myReq.Connection.Close();
            }
            return mapping.FindForward("success");
        }
    }
}
