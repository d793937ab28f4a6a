/*
 * Records and runs data checks for a set of records, then builds a per-record result table for the
 * view. First it inserts or updates a row in BAP_DataCheck_List_R for each record ID. Next it runs
 * every check template of one type, marks IsPass '0' for records a template matches, and gathers
 * match rows from get_CheckResult into dt2. Finally it turns dt2 into one display row per record,
 * saves each error with SaveCheckResult, and sorts the rows by A00. The personId, recordid and
 * whText lists are parallel and indexed by the same position.
 */
using System;
using System.Data;
using System.Collections;

using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class checkResultAction : SolraDex.ezWeb.Controller.Action
    {
        public checkResultAction()
        {
        }
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personId = request["personId"];
            // personId and recordid are required comma lists. strPsersonArray is indexed by record
            // position, so both lists must have the same number of entries.
            string[] strPsersonArray = personId.Split(',');
            string recordIds = request["recordid"];
            string[] arrRecordId = recordIds.Split(',');
            string whText = request["whText"] == null ? "" : request["whText"];
            // With no whText, a string of (record count − 1) ◎ characters splits into exactly one
            // empty entry per record; for example, 3 IDs give "◎◎", which splits into three empty
            // strings. Otherwise whText must hold one ◎-separated value per record.
            string[] strwhArray = (whText == "" ? new string('◎', arrRecordId.Length - 1) : whText).Split('◎');
            string strUserName = DataSource.ExecuteScalar("select NAME from bap_user where user_id='"+UserRight.GetUserId()+"'") + "";
            System.Collections.ArrayList arrayLists = new System.Collections.ArrayList();

            BAP_QUERY_TEMPLATEDAO bt = new BAP_QUERY_TEMPLATEDAO();

            // Loads the check templates to run; each row supplies the TemplateSQL, JoinSQL,
            // WhereSQL and TemplateID used below.
            DataTable dt = bt.Get_SpecialTypeCheck("5B9089C9-C7C1-43F9-B005-F9A688498913");
            BAP_DataCheck_ListDAO dao = new BAP_DataCheck_ListDAO();
            string ischeckresult = "1";
            string nodeId = UserRight.GetNodeId();
            string showType = "";

            DataTable dt2 = null;//最终结果数组


            // First pass: each non-empty record ID gets a row in BAP_DataCheck_List_R. A new ID is
            // inserted with the pass flag '1' and logged; an ID that already exists only has its
            // temWH text updated.
            for (int j = 0; j < arrRecordId.Length; j++)
            {
                if ((arrRecordId[j] ?? "") != "")
                {
                    // The whole table is reloaded on every iteration, so an ID inserted earlier in
                    // the loop is treated as existing if it appears again.
                    DataTable dtcheck = DataSource.ExecuteQuery("select * from BAP_DataCheck_List_R");
                    DataRow[] drcheck = dtcheck.Select("ErrRecordID = '" + arrRecordId[j].ToString() + "'");

                    if (drcheck.Length == 0)
                    {
                        string sqlInsert2Check = "insert into BAP_DataCheck_List_R values( newid(),'" + strPsersonArray[j].Replace("'", "''") +"','"+ arrRecordId[j].Replace("'", "''") + "',null,'" + ischeckresult + "','" + nodeId + "','" + strwhArray[j].Replace("'", "''") + "')";
                        DataSource.ExecuteNonQuery(sqlInsert2Check);
                        dao.WriteToLog(strPsersonArray[j], arrRecordId[j], "", "BAP_DataCheck_List_R", strUserName);
                    }
                    else
                    {
                        string sqlUpdate = "update BAP_DataCheck_List_R set temWH = '" + strwhArray[j].Replace("'", "''") + "' where A00='"+ strPsersonArray[j].Replace("'", "''") + "' and ErrRecordID = '" + arrRecordId[j].Replace("'", "''") + "'";
                        DataSource.ExecuteNonQuery(sqlUpdate);
                    }
                }
            }
            // Second pass: each template's query is built from its template, join and where parts
            // and run once, then every record ID is looked up in that result.
            foreach (DataRow dr in dt.Rows)
            {

                string Strwhere = dr["WhereSQL"].ToString();
                string StrTemplateSQL = dr["TemplateSQL"] + "";
                string sqlJoin = dr["JoinSQL"] + "";
                string strsql = StrTemplateSQL + " " + sqlJoin + " " + Strwhere;
                DataTable dt1 = DataSource.ExecuteQuery(strsql);

                for (int i = 0; i < arrRecordId.Length; i++)
                {
                    if (arrRecordId[i] != "")
                    {
                        DataRow dr1 = null;
                        string strA00 = "select bjqe05.a00 from bjqe05 where bjqe05.recordid = '" + arrRecordId[i].ToString().Replace("'", "''")+"'";
                        // The record's owner A00 is read from bjqe05 and passed to
                        // get_CheckResult.
                        string strResult = DataSource.ExecuteScalar(strA00) + "";
                        DataRow[] dr2 = dt1.Select("recordid = '" + arrRecordId[i] + "'");
                        if (dr2.Length != 0)
                        {
                            string ss = "";
                            for (int j = 0; j < dr2.Length; j++)
                            {
                                // Every column after the first is concatenated into ss. ss is
                                // declared per record, not per row, so for a second matching row
                                // it holds the text of both rows.
                                if (dr2[j].ItemArray.Length > 1)
                                {
                                    for (int g = 1; g < dr2[j].ItemArray.Length; g++)
                                    {
                                        ss += dr2[j].ItemArray.GetValue(g);
                                    }
                                }
                                dr1 = bt.get_CheckResult(strResult, arrRecordId[i], dr["TemplateID"].ToString(), ss);
                                // The first returned row's own table becomes dt2, and later rows
                                // are copied into it with ImportRow, so dt2 collects every match
                                // across all templates.
                                if (dt2 == null)
                                {
                                    dt2 = dr1.Table;
                                }
                                else
                                {
                                    dt2.ImportRow(dr1);
                                }
                            }
                            // A record matched by this template gets IsPass '0'. The flag is reset
                            // to '1' before the next record, so it never carries over.
                            ischeckresult = "0";
                        }
                        if (ischeckresult == "0")
                        {
                            string sqlupdate = "update BAP_DataCheck_List_R set IsPass = '" + ischeckresult + "' where ErrRecordID = '" + arrRecordId[i].ToString().Replace("'", "''") + "'";
                            DataSource.ExecuteNonQuery(sqlupdate);
                        }
                        ischeckresult = "1";
                    }
                }
            }

            // Display table with one row per non-empty record ID: person details, job lines, error
            // descriptions, checktype ('0' when a template description was found, '1' when no
            // match row exists), record ID and wh text.
            DataTable dt3 = new DataTable();
            DataColumn dc;
            dc = new DataColumn("A00"); dt3.Columns.Add(dc);
            dc = new DataColumn("name"); dt3.Columns.Add(dc);
            dc = new DataColumn("sex"); dt3.Columns.Add(dc);
            dc = new DataColumn("birth"); dt3.Columns.Add(dc);
            dc = new DataColumn("etype"); dt3.Columns.Add(dc);
            dc = new DataColumn("job"); dt3.Columns.Add(dc);
            dc = new DataColumn("errdsc"); dt3.Columns.Add(dc);
            dc = new DataColumn("checktype"); dt3.Columns.Add(dc);
            dc = new DataColumn("recordid"); dt3.Columns.Add(dc);
            dc = new DataColumn("wh"); dt3.Columns.Add(dc);
            dc = new DataColumn("startDate"); dt3.Columns.Add(dc);

            for (int i = 0; i < arrRecordId.Length; i++)
            {
                string strname = "";
                string strbirth = "";
                string strerrdsc = "";
                string strjob = "";
                string strA00 = "";
                string strerrtype = "";
                string strsex = "";
                string stretype = "";
                string strbirthday = "";
                string strwh = "";
                string strstartDate = "";
                bool isErr = false;
                if (arrRecordId[i] != "")
                {
                    strA00 = strPsersonArray[i];
                    strwh = strwhArray[i];
                    DataRow[] dr1 = null;
                    // isErr means no match rows exist for this record, either because no template
                    // matched anything at all or because none matched this ID; the details are
                    // then fetched directly.
                    if (dt2 != null)
                    {
                        dr1 = dt2.Select("recordid='" + arrRecordId[i] + "'");
                    }
                    else
                    {
                        isErr = true;
                    }
                    if (dr1 != null)
                    {
                        if (dr1.Length != 0)
                        {
                            // With several match rows, the person fields take the last row's
                            // values while error descriptions accumulate. Each part-plus-job line
                            // is appended only once, which is checked with IndexOf on the text
                            // built so far.
                            for (int j = 0; j < dr1.Length; j++)
                            {
                                strstartDate = dr1[j]["startDate"] + "";
                                strname = dr1[j]["name"]+"";
                                strA00 = dr1[j]["A00"]+"";
                                strsex = dr1[j]["sex"]+"";
                                stretype = dr1[j]["etype"]+"";

                                string stt = dr1[j]["job"]+"";
                                if (stt == "")
                                {
                                    // An empty job is replaced with the fixed label shown, both
                                    // here and in the isErr branch.
                                    stt = "人员离退";
                                }

                                // Strips the '0:00:00' time part from the birthday's string form,
                                // leaving only the date text.
                                strbirthday = dr1[j]["birthday"].ToString().Replace("0:00:00", "");

                                if (dr1[j]["template_desc"]+"" != "")
                                {
                                    strerrtype = "0";
                                    strerrdsc += dr1[j]["template_desc"] + "<br>";
                                    if (strjob.IndexOf(dr1[j]["part"]+"" + stt + "" ) < 0)
                                    {
                                        strjob += dr1[j]["part"] + "" + stt + "<br>";
                                    }
                                    // If SaveCheckResult throws, the row for this person, record
                                    // and node is deleted from bap_datacheck_list_r instead, and
                                    // the loop continues.
                                    try
                                    {
                                        dao.SaveCheckResult(strA00, dr1[j]["templateid"]+"", dr1[j]["recordid"]+"", dr1[j]["template_desc"] + "", nodeId, "", strUserName);
                                    }
                                    catch (Exception e)
                                    {
                                        string strDelete = "delete from bap_datacheck_list_r where A00 = '" + strA00 + "' and errrecordid = '" + dr1[j]["recordid"] + "' and nodeid = '" + nodeId + "'";
                                        DataSource.ExecuteNonQuery(strDelete);
                                    }
                                }

                            }
                        }
                        else
                        {
                            isErr = true;
                        }
                    }
                    else
                    {
                        isErr = true;
                    }
                    if (isErr)
                    {
                        // Called with an empty template ID and empty check text to fetch the
                        // person's details. The error description is then cleared and checktype
                        // set to '1'.
                        DataRow dr111 = bt.get_CheckResult(strA00, arrRecordId[i], "", "");
                        strname = dr111["name"] + "";
                        strsex = dr111["sex"] + "";
                        strstartDate = dr111["startDate"] + "";
                        stretype = dr111["etype"] + "";
                        strbirthday = dr111["birthday"].ToString().Replace("0:00:00", "");
                        string gg = dr111["job"] + "";
                        if (gg == "")
                        {
                            gg = "人员离退";
                        }
                        strjob = dr111["part"]  + gg + "<br>";
                        strerrdsc = "";
                        strerrtype = "1";
                    }
                    DataRow dr3 = dt3.NewRow();
                    dr3.ItemArray = new object[] { strA00, strname,  strsex, strbirthday,stretype, strjob, strerrdsc, strerrtype, arrRecordId[i],strwh , strstartDate };
                    dt3.Rows.Add(dr3);
                }

            }
            DataTable dt4 = null;
            // Sorting through DefaultView and ToTable produces a new table ordered by A00, which
            // places rows of the same person together.
            if (dt3 != null)
            {
                DataView dv = dt3.DefaultView;
                dv.Sort = "A00 Asc";
                dt4 = dv.ToTable();
            }

            form.Ctx.Put("personresult", dt4);
            form.Ctx.Put("personId", personId);
            return mapping.FindForward("success");
            
        }
       
    }
}
