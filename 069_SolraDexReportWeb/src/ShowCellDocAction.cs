/*
 * Prepares the data entry page. It turns the year caption into a two-character Yid, puts gid, tid,
 * uid, yid and yidType into the view context, and picks a forward from unitType. Type "2" makes
 * sure a submission row exists and reports whether the unit's .cll file is present. Type "3"
 * chooses its page from the stored state. Unknown types lead to "NoPage".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;

namespace SolraDex.Report.Web
{
    /// <summary>
    /// 得到录入页面的基本信息：tid,uid,yid等
    /// </summary>
    class ShowCellDocAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response,
                                                                     SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // tid, gid, uid and unitType must be present, or ToString throws.
            String tid = request["tid"].ToString();
            String gid = request["gid"].ToString();
            String uid = request["uid"].ToString();
            String unitType = request["unitType"].ToString();
            // Without a year value the default Yid "05" is used directly, with no lookup.
            String year = "05";
            if (request["year"] != null)
            {
                year = request["year"].ToString();
                //转换为Yid
                String sqlSt = "select Yid from rptyears where caption='" + year.Replace("'", "''") + "'" ;
                System.Data.DataTable dd = SolraDex.Report.Data.DataSource.ExecuteQuery(sqlSt);
                if (dd.Rows.Count>0)
                {
                    year = dd.Rows[0][0].ToString();
                    // A one-digit Yid is padded, so 7 becomes "07" to match the table names.
                    if (year.Length == 1)
                        year = "0" + year;
                }
                    
            }
            // When no caption matched, year still holds the caption, so it is cut down to ASCII
            // letters and digits before it is used as part of a table name.
            year = System.Text.RegularExpressions.Regex.Replace(year, "[^0-9A-Za-z]", "");
            String yidType = "Y";
            if (request["yidType"] != null)
            {
                yidType = request["yidType"].ToString();
            }
            // The context is filled before the branch, so every forwarded page gets these values.
            form.Ctx.Put("gid", gid);
            form.Ctx.Put("tid", tid);
            form.Ctx.Put("uid", uid);
            form.Ctx.Put("yid", year);
            form.Ctx.Put("yidType", yidType);

            System.Data.SqlClient.SqlConnection conn =
                new System.Data.SqlClient.SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            // "1" needs no database work.
            if (unitType == "1")
            {
                return mapping.FindForward("success");
            }
            else if (unitType == "2")
            {
                // Checks whether the unit already has a submission row for this key.
                String SN = "select * from RptUnitSubmitY" + year + " where Uid=@uid" +
                        " and Gid=@gid and Tid=@tid and YidType=@yidType";
                System.Data.SqlClient.SqlDataAdapter myEncoders =
                    new System.Data.SqlClient.SqlDataAdapter(SN, conn);
                myEncoders.SelectCommand.Parameters.AddWithValue("@uid", uid);
                myEncoders.SelectCommand.Parameters.AddWithValue("@gid", gid);
                myEncoders.SelectCommand.Parameters.AddWithValue("@tid", tid);
                myEncoders.SelectCommand.Parameters.AddWithValue("@yidType", yidType);
                System.Data.DataSet myDataset = new System.Data.DataSet();
                myEncoders.Fill(myDataset, "UnitSubmit");
                System.Data.DataTable myTable = myDataset.Tables["UnitSubmit"];
                if ((myTable.Rows.Count <= 0))
                {
                    // A first visit creates the row with State 0. The values are positional, in
                    // the order Uid, YidType, Gid, Tid, State.
                    SN = "insert into RptUnitSubmitY" + year + " values(@uid,@yidType,@gid,@tid,0 )";
                    System.Data.SqlClient.SqlCommand myReq =
                        new System.Data.SqlClient.SqlCommand(SN, conn);
                    myReq.Parameters.AddWithValue("@uid", uid);
                    myReq.Parameters.AddWithValue("@yidType", yidType);
                    myReq.Parameters.AddWithValue("@gid", gid);
                    myReq.Parameters.AddWithValue("@tid", tid);
                    myReq.Connection.Open();
                    myReq.ExecuteNonQuery();
                    myReq.Connection.Close();
                }
                // The file name concatenates the values directly; for example, uid 12, tid 3, gid
                // 11, year 05 and yidType Y give 1231105Y.cll.
                String Path = SolraDex.ezWeb.Constant.AppPath + "modules\\report\\doc\\" +
                    uid + tid + gid + year + yidType + ".cll";
                if (System.IO.File.Exists(Path))
                    form.Ctx.Put("FileExist", "1");
                else
                    form.Ctx.Put("FileExist", "0");
                return mapping.FindForward("second");
            }
            else if (unitType == "4")
                return mapping.FindForward("fourth");
            else if (unitType == "3")
            {
                // For unitType "3", the page depends on the stored State.
                String sqlSt =
                   "select State from RptUnitSubmitY" + year +
                   "  where Uid=@uid and Gid=@gid and Tid=@tid and YidType=@yidType" ;
                System.Data.SqlClient.SqlDataAdapter myAdp =
                    new System.Data.SqlClient.SqlDataAdapter(sqlSt, conn);
                myAdp.SelectCommand.Parameters.AddWithValue("@uid", uid);
                myAdp.SelectCommand.Parameters.AddWithValue("@gid", gid);
                myAdp.SelectCommand.Parameters.AddWithValue("@tid", tid);
                myAdp.SelectCommand.Parameters.AddWithValue("@yidType", yidType);
                System.Data.DataSet myDtSet = new System.Data.DataSet();
                myAdp.Fill(myDtSet, "State");
                System.Data.DataTable myTable = myDtSet.Tables["State"];
                if (myTable.Rows.Count > 0)
                {
                    // A NULL state matches none of these branches and falls through to "NoPage" at
                    // the end.
                    if (myTable.Rows[0][0] + "" != "")
                    {
                        // States 1 and 3 open the "first" page with the file flag; any other
                        // stored state goes to "third".
                        if (myTable.Rows[0][0].ToString() == "1" || myTable.Rows[0][0].ToString() == "3")
                        {
                            String Path = SolraDex.ezWeb.Constant.AppPath + "modules\\report\\doc\\" +
                                          uid + tid + gid + year + yidType + ".cll";
                            if (System.IO.File.Exists(Path))
                                form.Ctx.Put("FileExist", "1");
                            else
                                form.Ctx.Put("FileExist", "0");
                            return mapping.FindForward("first");
                        }
                        else
                            return mapping.FindForward("third");
                    }
                }
                else
                {
                    // With no submission row, the "third" page is used.
                    return mapping.FindForward("third");
                }
            }

            // Reached for any unknown unitType, and for type "3" when the state is NULL.
            return mapping.FindForward("NoPage");
        }
    }
}
