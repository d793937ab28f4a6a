/*
 * Records an approval decision for one person in a batch. For an approved "SW" request it also
 * writes a new current A32 record and stores the Word file. Every write goes twice: to DataSource
 * with the ID mapped by ProjectDataSource.synA00, and to ProjectDataSource with the ID as
 * received. The SW branch clears the current flags on the person's A32 rows, inserts the new row
 * under the next ID from GetMaxID, then sets the execution time in bjgz02. The status and opinion
 * update in bjgz02 runs for every request afterwards.
 */
using System;
using System.Linq;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.Report.Data;
using System.Web;

namespace SolraDex.Report.Web.GBGZ
{
    class approveReportAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string approve = request["approve"] ?? "";
            string A00 = request["id"] ?? "";
            // A00z keeps the raw ID for the ProjectDataSource writes; A00 becomes the mapped ID
            // used with DataSource.
            string A00z = A00;
            A00 = ProjectDataSource.synA00(A00);
            string batchID = request["batchID"] ?? "";
            string datavalue = request["datavalue"] ?? "";
            string type = request["type"] ?? "";
            string promType = request["promType"] ?? "";
            string zxtime = request["zxtime"] ?? "";
            if (zxtime != "")
            {
                // Turns a year.month value into a first-of-month date string, e.g. "yyyy.mm"
                // becomes "yyyy-mm-01".
                zxtime = zxtime.Replace(".", "-") + "-01";
            }
            string filename = request["filename"] ?? "";
            string idea = request["idea"] ?? "";
            // Drops tab characters and each two-character sequence "\n\r" (in that order), then
            // trims both ends.
            idea = idea.Replace("\t", "").Replace("\n\r", "").Trim();
            // Today's date in the server culture's default format; it is stored in A3207 of the
            // new A32 row.
            string theday = System.DateTime.Today.ToString();
            string rt = "";
            string statusName = "";
            string condition = "";
            int Status = 0;
            // Stays true unless Word2DB fails in the SW approval branch, so every other request
            // gets the passing wording below.
            bool fw = true;
            WriteWordToDB objw2d = new WriteWordToDB();
            if (approve == "true")
            {
                // Any value other than the exact text "true" leaves Status at 0.
                Status = 1;
            }
            try
            {
                if (type == "SW" && Status == 1)
                {
                    // Code from jb020 for the given promType. A missing row yields an empty
                    // string, which is then stored in BJXA3259.
                    string jb019dmcod = string.Concat(DataSource.ExecuteScalar("select jb019dmcod from jb020 where dmcod = '" + EscapeSql(promType) + "'") ?? "");
                    // datavalue holds items split by '|', each "column◎value". For example
                    // "X1◎a|X2◎b|" gives statusName "[X1],[X2]" and condition "'a','b'" once the
                    // trailing commas are cut. Empty items, such as the one after a final '|', are
                    // skipped.
                    string[] arrrr = datavalue.Split('|');
                    if (arrrr.Length != 0)
                    {
                        for (int i = 0; i < arrrr.Length; i++)
                        {
                            if (arrrr[i] != "")
                            {
                                string[] ttt = arrrr[i].Split('◎');
                                // Brackets the column name and doubles any ']' inside it, so the
                                // name stays one identifier.
                                statusName += "[" + ttt[0].Replace("]", "]]") + "],";
                                condition += "'" + EscapeSql(ttt[1]) + "',";
                            }
                        }
                    }
                    // Removes the last comma from each list. Both lists get one entry per item, so
                    // column and value positions line up in the insert.
                    statusName = statusName.Substring(0, statusName.Length - 1);
                    condition = condition.Substring(0, condition.Length - 1);

                    // Computed once from DataSource and reused for both inserts, so the two
                    // databases get the same ID for this row.
                    int iid = GetMaxID(A00);

                    // Clearing A3264 and a3299 on the existing rows first leaves the new row as
                    // the only one with both flags set to 1.
                    string updateStatus = "update A32 set A3264=0,a3299=0 where A00 = '" + EscapeSql(A00) + "'";
                    DataSource.ExecuteNonQuery(updateStatus);

                    //通过ProjectDataSource更新公务员库当前记录为非照顾信息
                    updateStatus = "update A32 set A3264=0,a3299=0 where A00 = '" + EscapeSql(A00z) + "'";
                    ProjectDataSource.ExecuteNonQuery(updateStatus);

                    // Fixed columns come first: BJXA3259 gets the jb020 code, A3201A the execution
                    // date, A3207 today and A3214B promType. The dynamic columns from datavalue
                    // follow with their values.
                    string insertS200 = " insert A32 (A00,ID,recordid,A3264,A3299,BJXA3259,A3201A,A3207,A3214B," + statusName + ") values ('" + EscapeSql(A00) + "'," + iid + ",newid(),'1',1,'" + EscapeSql(jb019dmcod) + "','" + EscapeSql(zxtime) + "','" + theday + "','" + EscapeSql(promType) + "'," + condition + ")";
                    DataSource.ExecuteNonQuery(insertS200);


                    // The project copy is inserted only when no A32 row already has this raw ID
                    // and the ID value from GetMaxID.
                    if (ProjectDataSource.ExecuteQuery("select * from A32 where a00='" + EscapeSql(A00z) + "' and id='" + iid + "'").Rows.Count == 0)
                    {
                        insertS200 = " insert A32 (A00,ID,recordid,A3264,A3299,BJXA3259,A3201A,A3207,A3214B," + statusName + ") values ('" + EscapeSql(A00z) + "'," + iid + ",newid(),'1',1,'" + EscapeSql(jb019dmcod) + "','" + EscapeSql(zxtime) + "','" + theday + "','" + EscapeSql(promType) + "'," + condition + ")";
                        ProjectDataSource.ExecuteNonQuery(insertS200);
                    }
                    //更新下发时间
                    string updattime = "update bjgz02 set zhixingtime = '" + EscapeSql(zxtime) + "' where a00 = '" + EscapeSql(A00) + "' and batchid = '" + EscapeSql(batchID) + "'";
                    DataSource.ExecuteNonQuery(updattime);

                    //通过ProjectDataSource更新下发时间
                    updattime = "update bjgz02 set zhixingtime = '" + EscapeSql(zxtime) + "' where a00 = '" + EscapeSql(A00z) + "' and batchid = '" + EscapeSql(batchID) + "'";
                    ProjectDataSource.ExecuteNonQuery(updattime);


                    // Its result only decides the wording of the reply; a false here leaves all
                    // the writes above in place.
                    fw = objw2d.Word2DB(filename, A00, batchID);
                }
                // Runs for every type and decision, after the SW block, writing Status 1 or 0 and
                // the cleaned opinion text.
                string update = "update bjgz02 set Status =" + Status + ",idea = '" + EscapeSql(idea) + "' where A00 = '" + EscapeSql(A00) + "' and BatchID='" + EscapeSql(batchID) + "'";
                DataSource.ExecuteNonQuery(update);
                //通过ProjectDataSource更新常规报告审核
                update = "update bjgz02 set Status =" + Status + ",idea = '" + EscapeSql(idea) + "' where A00 = '" + EscapeSql(A00z) + "' and BatchID='" + EscapeSql(batchID) + "'";
                ProjectDataSource.ExecuteNonQuery(update);

                if (fw)
                {
                    // Type "GW" uses the review wording and any other type the approval wording,
                    // for both outcomes.
                    if (type == "GW")
                    {
                        rt = "通过审核";
                    }
                    else
                    {
                        rt = "通过审批";
                    }
                }
                else
                {
                    if (type == "GW")
                    {
                        rt = "未通过审核";
                    }
                    else
                    {
                        rt = "未通过审批";
                    }

                }
            }
            catch (Exception ex)
            {
                // Writes that already ran stay in place; only the exception message is returned.
                rt = ex.Message;
            }
            form.Ctx.Put("result", rt);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Returns one more than the largest A32 ID for the person in DataSource. With no rows,
        /// isnull gives 0, so the first ID is 1; IDs 1, 2 and 5 give 6.
        /// </summary>
        public int GetMaxID(string A00)
        {
            string sql = "select isnull(max([ID]),0)+1 as Id from A32 where a00 = '" + EscapeSql(A00) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            string idtemp = dt.Rows[0]["Id"].ToString();
            int id = int.Parse(idtemp);
            return id;
        }

        /// <summary>
        /// Doubles single quotes so a value fits inside a quoted SQL literal, e.g. a'b becomes
        /// a''b; null becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }

    #region 定义条件结构
    /// <summary>
    /// Plain holder for one condition's cell position (row and column index) and the ID of its text
    /// field.
    /// </summary>
    public class CheckCondition
    {
        private long rowIndex;
        public long RowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }
        private long colIndex;
        public long ColIndex
        {
            get { return colIndex; }
            set { colIndex = value; }
        }
        private string textFieldID;
        public string TextFieldID
        {
            get { return textFieldID; }
            set { textFieldID = value; }
        }
    }//end of CheckCondition
    #endregion
    
}
