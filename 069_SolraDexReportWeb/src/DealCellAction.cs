/*
 * Saves one unit's entry from a posted spreadsheet XML document into RptDataY (numbers) and
 * RptCommentY (comments). Two rectangular areas are read from RptAreaDfnY: a data area with RelRid
 * 1 to 100 and a comment area with RelRid 200 to 300. Each has a default used when it is not
 * defined. Inside one transaction, the unit's old rows are deleted, then the rows of the named
 * worksheet are walked. Numeric cells in the first area are stored as a scaled integer plus
 * decimal count. Text cells in the second area are stored as comments prefixed with the unit's
 * name. Any failure rolls the whole save back.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Xml;

using NVelocity;



namespace SolraDex.Report.Web
{
    /// <summary>
    /// 处理Excel文档中的单元格
    /// </summary>
    class DealCellAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 实现Action接口的Execute方法,从非Html页面中取得数据保存到数据库中
        /// </summary>
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request,
                                                                     HttpResponse response,
                                                                     SolraDex.ezWeb.Action.ActionForm form,
                                                                     SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // With XmlResolver set to null, no external resource referenced by the posted document
            // is fetched while it loads.
            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(request.InputStream);
            // Default data area when no definition exists: rows 6 to 26 and columns 4 to 8. The
            // end values are exclusive.
            int row_begin1 = 6;
            int col_begin1 = 4;
            int row_end1 = row_begin1 + 21;
            int col_end1 = col_begin1 + 5;

            // The comment area defaults to an empty range (0 to 0), so no comment cells are read
            // unless RptAreaDfnY defines one.
            int row_begin2 = 0;
            int col_begin2 = 0;
            int row_end2 = 0;
            int col_end2 = 0;

            System.Data.SqlClient.SqlConnection conn =
                new System.Data.SqlClient.SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            // uid, tid and gid must be present; ToString on a missing value throws before anything
            // is deleted.
            String uid = request["uid"].ToString();
            String tid = request["tid"].ToString();
            String gid = request["gid"].ToString();
            String yid = "05";
            if (request["yid"] != null)
            {
                yid = request["yid"].ToString();
            }
            // yid is concatenated into table names, so only ASCII letters and digits are kept.
            yid = System.Text.RegularExpressions.Regex.Replace(yid, "[^0-9A-Za-z]", "");

            String yidType = "Y";
            if (request["yidType"] != null)
            {
                yidType = request["yidType"].ToString();
            }
            // Numeric cells are always saved and deleted under RelRid 1.
            String rid = "1";
            String sqlconn = "Uid =@uid and Tid=@tid and RelRid=" + rid + " and Gid=@gid and YidType=@yidType";
            //读入配置
            System.Data.SqlClient.SqlDataAdapter myEncoders1 =
                new System.Data.SqlClient.SqlDataAdapter("select AbsRow,AbsCol,RowNum,ColNum from RptAreaDfnY" + yid
                                                         + " where Gid =@gid and Tid=@tid and YidType=@yidType and RelRid>=1 and RelRid<=100", conn);
            myEncoders1.SelectCommand.Parameters.AddWithValue("@gid", gid);
            myEncoders1.SelectCommand.Parameters.AddWithValue("@tid", tid);
            myEncoders1.SelectCommand.Parameters.AddWithValue("@yidType", yidType);
            System.Data.DataSet myDataset1 = new System.Data.DataSet();
            // Fill opens and closes the still-closed connection on its own, so the definitions are
            // read before the transaction starts.
            myEncoders1.Fill(myDataset1, "Info");
            System.Data.DataTable myTable1 = myDataset1.Tables["Info"];
            if (myTable1.Rows.Count > 0)
            {
                row_begin1 = int.Parse(myTable1.Rows[0][0].ToString());
                col_begin1 = int.Parse(myTable1.Rows[0][1].ToString());
                // The end is begin plus count and is exclusive; for example, AbsRow 6 with RowNum
                // 21 covers rows 6 to 26.
                row_end1 = row_begin1 + int.Parse(myTable1.Rows[0][2].ToString());
                col_end1 = col_begin1 + int.Parse(myTable1.Rows[0][3].ToString());
            }

            System.Data.SqlClient.SqlDataAdapter myEncoders2 =
                new System.Data.SqlClient.SqlDataAdapter("select AbsRow,AbsCol,RowNum,ColNum from RptAreaDfnY"
                                                         + yid + " where Gid =@gid and Tid=@tid and YidType=@yidType"
                                                         + " and RelRid>=200 and RelRid<=300", conn);
            myEncoders2.SelectCommand.Parameters.AddWithValue("@gid", gid);
            myEncoders2.SelectCommand.Parameters.AddWithValue("@tid", tid);
            myEncoders2.SelectCommand.Parameters.AddWithValue("@yidType", yidType);
            System.Data.DataSet myDataset2 = new System.Data.DataSet();
            myEncoders2.Fill(myDataset2, "Info1");
            System.Data.DataTable myTable2 = myDataset2.Tables["Info1"];
            if (myTable2.Rows.Count > 0)
            {
                row_begin2 = int.Parse(myTable2.Rows[0][0].ToString());
                col_begin2 = int.Parse(myTable2.Rows[0][1].ToString());
                row_end2 = row_begin2 + int.Parse(myTable2.Rows[0][2].ToString());
                col_end2 = col_begin2 + int.Parse(myTable2.Rows[0][3].ToString());
            }

            conn.Open();
            // A command on a connection with a pending local transaction must have its Transaction
            // set, which is why every command and adapter below assigns tran.
            System.Data.SqlClient.SqlTransaction tran = conn.BeginTransaction();
            try
            {
            //把前台的数据全部删除再保存
            //RptData
            System.Data.SqlClient.SqlCommand myReq =
                new System.Data.SqlClient.SqlCommand("delete from RptDataY" + yid
                                                     + " where " + sqlconn, conn);
            myReq.Parameters.AddWithValue("@uid", uid);
            myReq.Parameters.AddWithValue("@tid", tid);
            myReq.Parameters.AddWithValue("@gid", gid);
            myReq.Parameters.AddWithValue("@yidType", yidType);
            myReq.Transaction = tran;
            myReq.ExecuteNonQuery();

            //RptComments

            sqlconn = "Uid =@uid and Tid=@tid"
                      + " and Gid=@gid and YidType=@yidType";
            System.Data.SqlClient.SqlCommand myQuery1 = new System.Data.SqlClient.SqlCommand("delete from RptCommentY" + yid
                                                                                             + " where " + sqlconn, conn);
            myQuery1.Parameters.AddWithValue("@uid", uid);
            myQuery1.Parameters.AddWithValue("@tid", tid);
            myQuery1.Parameters.AddWithValue("@gid", gid);
            myQuery1.Parameters.AddWithValue("@yidType", yidType);
            myQuery1.Transaction = tran;
            myQuery1.ExecuteNonQuery();

            //得到xml行数
            System.Xml.XmlNodeList nodes = xmldoc.SelectSingleNode("Workbook").ChildNodes;
            foreach (System.Xml.XmlNode node in nodes)
            {
                System.Xml.XmlElement element = (System.Xml.XmlElement)node;

                // Only the worksheet with this Name is read; the break below skips any later
                // sheets.
                if (element.GetAttribute("Name") == "统计表")
                {
                    // The sheet's first child is taken as its table, and each child of that table
                    // is a row carrying an Index attribute; a missing Index parses as "" and
                    // throws, rolling back.
                    System.Xml.XmlNode node1 = element.FirstChild;
                    System.Xml.XmlNodeList nodes1 = node1.ChildNodes;
                    foreach (System.Xml.XmlNode node2 in nodes1)
                    {
                        System.Xml.XmlElement element1 = (System.Xml.XmlElement)node2;
                        int item_index = int.Parse(element1.GetAttribute("Index").ToString());
                        //根据定义取数据
                        //setpane0
                        if ((item_index >= row_begin1) && (item_index < row_end1))
                        {
                            System.Xml.XmlNodeList nodes2 = element1.SelectNodes("Cell");
                            foreach (System.Xml.XmlNode node3 in nodes2)
                            {
                                System.Xml.XmlElement element2 = (System.Xml.XmlElement)node3;
                                int col_index = int.Parse(element2.GetAttribute("Index").ToString());
                                if ((col_index >= col_begin1) && (col_index < col_end1))
                                {
                                    //得到数值
                                    String stCell = element2.FirstChild.InnerText;
                                    String sql = "";

                                    // Accepts thousands separators and exponents, read in the
                                    // server's current culture; text that is not a number throws
                                    // and rolls back the save.
                                    decimal tmpr = decimal.Parse(stCell, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands);
                                    // Shifts the decimal point until no fraction remains. For
                                    // example, 1,234.56 becomes 1234.56, then 12345.6 (v_type 1),
                                    // then 123456 (v_type 2), which stores Val 123456 and v_type
                                    // 2. The shifted value must fit in an int, or the cast throws
                                    // OverflowException.
                                    int v_type = 0;
                                    int val = (int)tmpr;
                                    while (tmpr - val != 0)
                                    {
                                        v_type = v_type + 1;
                                        tmpr = tmpr * 10;
                                        val = (int)tmpr;
                                    }
                                    // The values are positional, so the RptDataY column order must
                                    // be YidType, Uid, Gid, Tid, RelRid, RowId, ColId, Val,
                                    // v_Type.
                                    sql = "insert into RptDataY" + yid
                                          + " values(@yidType,@uid,@gid,@tid,"
                                          + rid + "," + item_index + "," + col_index
                                          + "," + val + "," + v_type + ")";

                                    System.Data.SqlClient.SqlCommand myReq1 =
                                        new System.Data.SqlClient.SqlCommand(sql, conn);
                                    myReq1.Parameters.AddWithValue("@yidType", yidType);
                                    myReq1.Parameters.AddWithValue("@uid", uid);
                                    myReq1.Parameters.AddWithValue("@gid", gid);
                                    myReq1.Parameters.AddWithValue("@tid", tid);
                                    myReq1.Transaction = tran;
                                    myReq1.ExecuteNonQuery();
                                }
                            }
                        }

                        //setpane1
                        if ((item_index >= row_begin2) && (item_index < row_end2))
                        {
                            System.Xml.XmlNodeList nodes2 = element1.SelectNodes("Cell");
                            foreach (System.Xml.XmlNode node3 in nodes2)
                            {
                                System.Xml.XmlElement element2 = (System.Xml.XmlElement)node3;
                                int col_index = int.Parse(element2.GetAttribute("Index").ToString());
                                if ((col_index >= col_begin2) && (col_index < col_end2))
                                {
                                    //得到数值
                                    String stCell = element2.FirstChild.InnerText;
                                    String sql = "";

                                    //得到录入人的单位名称
                                    sql = "select name from RptUnitsY" + yid + " where uid =@uid";

                                    System.Data.SqlClient.SqlDataAdapter myEncoders =
                                        new System.Data.SqlClient.SqlDataAdapter(sql, conn);
                                    myEncoders.SelectCommand.Parameters.AddWithValue("@uid", uid);
                                    myEncoders.SelectCommand.Transaction = tran;
                                    System.Data.DataSet myDataset = new System.Data.DataSet();
                                    myEncoders.Fill(myDataset, "Info");
                                    System.Data.DataTable myTable = myDataset.Tables["Info"];
                                    if (myTable.Rows.Count > 0)
                                    {
                                        // When the unit has a name, the stored comment becomes
                                        // name$text; otherwise the bare cell text is kept.
                                        stCell = myTable.Rows[0][0].ToString() + "$" + stCell;
                                    }

                                    // Every comment cell is stored with Rid 201 and RowId 1. The
                                    // values are positional, in the order Uid, Gid, Tid, Rid,
                                    // RowId, Comment, YidType.
                                    sql = "insert into RptCommentY" + yid
                                          + " values(@uid,@gid,@tid,201, 1 ,@comment,@yidType)";

                                    System.Data.SqlClient.SqlCommand myReq1 =
                                        new System.Data.SqlClient.SqlCommand(sql, conn);
                                    myReq1.Parameters.AddWithValue("@uid", uid);
                                    myReq1.Parameters.AddWithValue("@gid", gid);
                                    myReq1.Parameters.AddWithValue("@tid", tid);
                                    myReq1.Parameters.AddWithValue("@comment", stCell);
                                    myReq1.Parameters.AddWithValue("@yidType", yidType);
                                    myReq1.Transaction = tran;
                                    myReq1.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    break;
                }
            }
            tran.Commit();
            }
            catch
            {
                // The rollback undoes the deletes as well as any partial inserts, and the
                // exception is rethrown to the caller.
                tran.Rollback();
                throw;
            }
            finally
            {
                conn.Close();
            }

            return mapping.FindForward("success");
        }
    }
}
