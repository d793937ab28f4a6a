/*
 * Rebuilds the summed view data and comments for one view id (vid). It draws on every unit whose
 * submission row for the same tid, gid and yidType is in State 3. Execute first deletes the old
 * RptViewDataY and RptViewCommentY rows for that key. It then finds the largest decimal scale
 * among the qualifying units' RptDataY cells, sums each cell after rescaling it to that scale, and
 * copies each qualifying unit's RptCommentY rows. ReportConstant holds the paths and connection
 * strings that all the actions read; its static constructor fills them once.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;

namespace SolraDex.Report.Web
{
    /// <summary>
    /// One action per request: it runs the delete, scale, sum and comment-copy steps in that order
    /// on a single connection and always forwards to "success".
    /// </summary>
    class CollectDataAction : SolraDex.ezWeb.Controller.Action
    {
        #region 通用汇总
        //通用汇总
        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            // tid, gid and vid must be present: an absent request value is null, and calling
            // ToString on it throws before any SQL runs.
            String tid = request["tid"].ToString();
            String gid = request["gid"].ToString();
            String vid = request["vid"].ToString();
            // yid defaults to "05" and becomes part of every table name used below, such as
            // RptDataY05.
            String yid = "05";
            if (request["yid"] != null)
            {
                yid = request["yid"].ToString();
            }
            // Only ASCII letters and digits are kept, because yid is concatenated into table names
            // rather than passed as a parameter; for example "0'5" becomes "05".
            yid = System.Text.RegularExpressions.Regex.Replace(yid, "[^0-9A-Za-z]", "");
            // yidType defaults to "Y" and is always passed as a parameter.
            String yidType = "Y";
            if (request["yidType"] != null)
            {
                yidType = request["yidType"].ToString();
            }
            // Every command below shares this connection and opens and closes it around its own
            // call, since an already open SqlConnection cannot be opened again. The using block
            // disposes it when Execute returns or throws.
            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(ReportConstant.DATASOURCE_CONNECTION))
            {
            String sqlCond = "";
            // Clearing the earlier result for this vid/tid/gid/yidType first means a rerun
            // replaces the summed rows instead of adding a second copy.
            sqlCond = "delete from RptViewDataY" + yid
                      + " where Vid=@vid  and Tid=@tid"
                      + " and Gid=@gid"
                      + " and YidType=@yidType";
            System.Data.SqlClient.SqlCommand myQuery = new System.Data.SqlClient.SqlCommand(sqlCond, conn);
            myQuery.Parameters.AddWithValue("@vid", vid);
            myQuery.Parameters.AddWithValue("@tid", tid);
            myQuery.Parameters.AddWithValue("@gid", gid);
            myQuery.Parameters.AddWithValue("@yidType", yidType);
            myQuery.Connection.Open();
            myQuery.ExecuteNonQuery();
            myQuery.Connection.Close();
            // Old copied comments for the same key are removed for the same reason.
            sqlCond = "delete from RptViewCommentY" + yid
                      + " where Vid=@vid and Tid=@tid"
                      + " and Gid=@gid"
                      + " and YidType=@yidType";
            System.Data.SqlClient.SqlCommand myQuery1 = new System.Data.SqlClient.SqlCommand(sqlCond, conn);
            myQuery1.Parameters.AddWithValue("@vid", vid);
            myQuery1.Parameters.AddWithValue("@tid", tid);
            myQuery1.Parameters.AddWithValue("@gid", gid);
            myQuery1.Parameters.AddWithValue("@yidType", yidType);
            myQuery1.Connection.Open();
            myQuery1.ExecuteNonQuery();
            myQuery1.Connection.Close();
            // Subquery shared by the scale query and the insert. It selects the Uid values defined
            // under @vid in RptViewDfnY whose RptUnitSubmitY row for this gid, tid and yidType has
            // State 3. Because the WHERE clause tests RptUnitSubmitY columns, units without a
            // submission row drop out. Any command that embeds it must supply all four parameters.
            String DataSetConn = "Uid in (select RptViewDfnY" + yid 
                                 + ".Uid from RptViewDfnY" + yid 
                                 + " left join RptUnitSubmitY" + yid
                                 + " on RptViewDfnY" + yid 
                                 + ".uid = RptUnitSubmitY" + yid 
                                 + ".uid   where Vid=@vid"
                                 + " and (RptUnitSubmitY" + yid
                                 + ".State = 3 ) and RptUnitSubmitY" + yid
                                 + ".Gid=@gid"
                                 + " and RptUnitSubmitY" + yid
                                 + ".Tid=@tid"
                                 + " and RptUnitSubmitY" + yid
                                 + ".YidType=@yidType )";
            // Cells are stored as an integer Val plus v_type, the count of decimal places shifted
            // into it, so the largest v_type is the common scale that the sum must use.
            String sql = "select max(v_type) as intType from RptDataY" + yid + " where "
                         + DataSetConn + " and RptDataY" + yid + ".Gid=@gid";
            System.Data.SqlClient.SqlDataAdapter myEncoders = new System.Data.SqlClient.SqlDataAdapter(sql, conn);
            myEncoders.SelectCommand.Parameters.AddWithValue("@vid", vid);
            myEncoders.SelectCommand.Parameters.AddWithValue("@tid", tid);
            myEncoders.SelectCommand.Parameters.AddWithValue("@gid", gid);
            myEncoders.SelectCommand.Parameters.AddWithValue("@yidType", yidType);
            System.Data.DataSet myDataset = new System.Data.DataSet();
            myEncoders.Fill(myDataset, "type");
            System.Data.DataTable myTable = myDataset.Tables["type"];
            int maxType = 0;
            // With no qualifying data MAX returns NULL. DBNull plus "" is the empty string, so
            // maxType stays 0; a non-positive maximum also gives 0.
            if (myTable.Rows.Count > 0)
            {
                if (myTable.Rows[0][0] + "" != "")
                    if (int.Parse(myTable.Rows[0][0].ToString()) > 0)
                        maxType = int.Parse(myTable.Rows[0][0].ToString());
                    else
                        maxType = 0;
            }

            //计算数据
            String myquery = "insert into RptViewDataY" + yid
                             + " (Vid,Tid,RelRid,RowId,ColId,Val,v_Type,YidType,Gid) select @vid"
                             + ",tid,RelRid,RowId,ColId,sum(Val * power(10,("
                             + maxType + " -  v_type))) ," + maxType 
                             + ",YidType,Gid  from RptDataY" + yid + " where " + DataSetConn
                             + " and tid=@tid"
                             + " and Gid=@gid"
                             + " and RptDataY" + yid + ".YidType=@yidType"
                             + " group by Gid,tid, RelRid,RowId,ColId,YidType";
            // The insert needs the same four parameters as the subquery; @vid also becomes the Vid
            // of every inserted row.
            System.Data.SqlClient.SqlCommand myQuery2 = new System.Data.SqlClient.SqlCommand(myquery, conn);
            myQuery2.Parameters.AddWithValue("@vid", vid);
            myQuery2.Parameters.AddWithValue("@tid", tid);
            myQuery2.Parameters.AddWithValue("@gid", gid);
            myQuery2.Parameters.AddWithValue("@yidType", yidType);
            myQuery2.Connection.Open();
            myQuery2.ExecuteNonQuery();
            myQuery2.Connection.Close();

            //计算批注
            myquery = "select RptViewDfnY" + yid
                      + ".Uid from RptViewDfnY" + yid 
                      + " left join RptUnitSubmitY" + yid
                      + " on RptViewDfnY" + yid 
                      + ".uid = RptUnitSubmitY" + yid 
                      + ".uid   where Vid=@vid and (  RptUnitSubmitY" + yid
                      + ".State = 3 ) and RptUnitSubmitY" + yid
                      + ".Gid=@gid"
                      + " and RptUnitSubmitY" + yid
                      + ".Tid=@tid"
                      + " and RptUnitSubmitY" + yid
                      + ".YidType=@yidType";
            System.Data.SqlClient.SqlDataAdapter myEncoders1 = new System.Data.SqlClient.SqlDataAdapter(myquery, conn);
            myEncoders1.SelectCommand.Parameters.AddWithValue("@vid", vid);
            myEncoders1.SelectCommand.Parameters.AddWithValue("@tid", tid);
            myEncoders1.SelectCommand.Parameters.AddWithValue("@gid", gid);
            myEncoders1.SelectCommand.Parameters.AddWithValue("@yidType", yidType);
            System.Data.DataSet myDataset1 = new System.Data.DataSet();
            myEncoders1.Fill(myDataset1, "Info");
            System.Data.DataTable myTable1 = myDataset1.Tables["Info"];
            if (myTable1.Rows.Count > 0)
            {
                //对每一行进行判断
                for (int i = 0; i < myTable1.Rows.Count; i++)
                {
                    // Reads one unit's comments for this gid, tid and yidType; this query runs
                    // once for each qualifying unit.
                    myquery = "select Gid,Tid,Rid,Comment from RptCommentY" + yid
                              + " where uid=@uid"
                              + " and Gid=@gid"
                              + " and Tid=@tid"
                              + " and YidType=@yidType";
                    //取子表子表
                    System.Data.SqlClient.SqlDataAdapter myEncoders2 =
                        new System.Data.SqlClient.SqlDataAdapter(myquery, conn);
                    myEncoders2.SelectCommand.Parameters.AddWithValue("@uid", myTable1.Rows[i][0].ToString());
                    myEncoders2.SelectCommand.Parameters.AddWithValue("@gid", gid);
                    myEncoders2.SelectCommand.Parameters.AddWithValue("@tid", tid);
                    myEncoders2.SelectCommand.Parameters.AddWithValue("@yidType", yidType);
                    System.Data.DataSet myDataset2 = new System.Data.DataSet();
                    myEncoders2.Fill(myDataset2, "MoreInfo");
                    System.Data.DataTable myTable2 = myDataset2.Tables["MoreInfo"];
                    if (myTable2.Rows.Count > 0)
                    {
                        for (int j = 0; j < myTable2.Rows.Count; j++)
                        {
                            // RowId is j, the comment's position within its unit's result, so
                            // numbering restarts at 0 for each unit. Gid, Tid and Rid are taken
                            // from the fetched row and written into the SQL text, while the
                            // comment itself goes in as a parameter.
                            myquery = "insert into RptViewcommentY" + yid
                                      + " (Vid,Gid,Tid,Rid,RowId,Comment,YidType) values(@vid,"
                                      + myTable2.Rows[j]["Gid"] + "," 
                                      + myTable2.Rows[j]["Tid"] + "," + myTable2.Rows[j]["Rid"] + "," + j
                                      + ",@comment,@yidType )";
                            System.Data.SqlClient.SqlCommand myReq =
                                new System.Data.SqlClient.SqlCommand(myquery, conn);
                            myReq.Parameters.AddWithValue("@vid", vid);
                            myReq.Parameters.AddWithValue("@comment", myTable2.Rows[j]["Comment"].ToString());
                            myReq.Parameters.AddWithValue("@yidType", yidType);
                            myReq.Connection.Open();
                            myReq.ExecuteNonQuery();
                            myReq.Connection.Close();
                        }
                    }
                }
            }
            // Returned inside the using block, so the connection is disposed after the forward is
            // looked up.
            return mapping.FindForward("success");
            }
        }
        #endregion
    }
    /// <summary>
    /// Static holder for the file paths, connection strings and picture settings that the report
    /// actions read directly.
    /// </summary>
    class ReportConstant
    {
        /// <summary>
        /// Paths relative to the application folder, written with backslashes and a trailing
        /// separator so that file names can be appended directly.
        /// </summary>
        public static String
            TEMP_FILE_PATH, TEMPLATE_PATH,
            TEMPLATE_DOC_PATH, TEMPLATE_MC_Path,
            TEMPLATE_MD_Path, TEMPLATE_HTML_Path,
            EXCELREPORT_TEMPLATE_PATH;

        /// <summary>
        /// ZipTEMP_FILE_PATH is a URL-style path; the other strings come from app settings or the
        /// shared constant table.
        /// </summary>
        public static String ZipTEMP_FILE_PATH,
                             DataBindExt, DATASOURCE_PREFIX, DATASOURCE_CONNECTION, QYDATASOURCE_CONNECTION,
                             PICTURE, Picture_Width, Picture_Length, BACKUP_PATH,
                             DATABASE_BACKUP, RestoreDBConStr;

        /// <summary>
        /// Runs once before the first use of any member. Settings that are absent come out as empty
        /// strings rather than null, so callers can concatenate them without null checks.
        /// </summary>
        static ReportConstant()
        {
            TEMP_FILE_PATH = "modules\\report\\doc\\temp\\";
            TEMPLATE_PATH = "modules\\report\\doc\\zaldetor\\";
            TEMPLATE_DOC_PATH = "modules\\report\\doc\\";
            TEMPLATE_MC_Path = "modules\\report\\doc\\Mctemplate\\";
            TEMPLATE_MD_Path = "modules\\report\\doc\\OutputTemplate\\";
            TEMPLATE_HTML_Path = "modules\\report\\doc\\HTML\\";
            EXCELREPORT_TEMPLATE_PATH = "";

            ZipTEMP_FILE_PATH = "/report/doc/temp/";
            DataBindExt = ".data.xml";
            DATASOURCE_PREFIX = "ds.";
            // With no DBCONSTR setting this is an empty string, and every action's connection then
            // fails when it is opened.
            DATASOURCE_CONNECTION = System.Configuration.ConfigurationManager.AppSettings["DBCONSTR"] == null ? "" : System.Configuration.ConfigurationManager.AppSettings["DBCONSTR"];
            QYDATASOURCE_CONNECTION = System.Configuration.ConfigurationManager.AppSettings["DBConStrQY"] ?? "";
            // Appending "" turns a missing entry in the constant table into an empty string.
            PICTURE = SolraDex.ezWeb.Constant.s_ConstantHashtable["ZHAOPIAN_PATH"] + "";
            Picture_Width = SolraDex.ezWeb.Constant.s_ConstantHashtable["PICTURE_WIDTH"] + "";
            Picture_Length = SolraDex.ezWeb.Constant.s_ConstantHashtable["PICTURE_HEIGHT"] + "";
            BACKUP_PATH = System.Configuration.ConfigurationManager.AppSettings["BACKUP_PATH"] == null ? "" : System.Configuration.ConfigurationManager.AppSettings["BACKUP_PATH"];
            DATABASE_BACKUP = System.Configuration.ConfigurationManager.AppSettings["DATABASE_BACKUP"] == null ? string.Empty : System.Configuration.ConfigurationManager.AppSettings["DATABASE_BACKUP"];
            RestoreDBConStr = System.Configuration.ConfigurationManager.AppSettings["RESTOREDBCONSTR"] == null ? string.Empty : System.Configuration.ConfigurationManager.AppSettings["RESTOREDBCONSTR"];
            // Replaces the empty value assigned earlier, so the final value always lies under
            // AppPath.
            EXCELREPORT_TEMPLATE_PATH = SolraDex.ezWeb.Constant.AppPath + "Resource\\OutputTemplate\\";
        }

        /// <summary>
        /// A request value as the text of a quoted SQL literal: each ' doubled; null stays null.
        /// </summary>
        public static string SqlText(string value)
        {
            // Doubling each quote keeps the text inside a single-quoted literal; for example, a'b
            // becomes a''b. A null input returns null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// The path of the output template <paramref name="name"/> (its .xls under TEMPLATE_MD_Path);
        /// a name that leads out of that folder is refused.
        /// </summary>
        public static string OutputTemplateFile(string name)
        {
            // GetFullPath resolves "..", so a name such as ..\x resolves outside the folder and
            // raises ArgumentException. Because TEMPLATE_MD_Path ends with a backslash, the prefix
            // includes the separator and a sibling folder with a longer name does not match. The
            // comparison ignores case.
            string folder = SolraDex.ezWeb.Constant.AppPath + TEMPLATE_MD_Path;
            string path = folder + name + ".xls";
            if (!System.IO.Path.GetFullPath(path).StartsWith(System.IO.Path.GetFullPath(folder), StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("template");
            return path;
        }
    }
}
