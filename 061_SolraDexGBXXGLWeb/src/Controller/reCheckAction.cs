/*
 * Re-checks one person's error records after edits. Each record in errId first gets its result row
 * marked passed or created. Then every template returned by Get_SpecialTypeCheck is run: records
 * it still returns get failing list entries and their result rows reset to not passed, while
 * records it no longer returns have existing entries set passed. Failing rows are gathered from
 * GetReCheckResult into one table, sorted and shaped by partsCheckAction.GetShowTable. The first
 * row's fields go to the view, or a message that all errors are fixed.
 */
using System;
using System.Web;
using System.Data;
using System.Data.OleDb;
using SolraDex.Security;
using SolraDex.BAP.Util;
using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Controller
{
    class reCheckAction : SolraDex.ezWeb.Controller.Action
    {
        public reCheckAction()
        {

        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // personid may be absent and stays null, which concatenates into SQL as empty text;
            // errId is required and holds comma-separated record ids.
            string strA00 = request["personid"] == null ? null : request["personid"].Replace("'", "''");

            string errorIds = request["errId"].Replace("'", "''");

            string[] strArray = errorIds.Split(',');

            string IsPass = "";
            string node = Web.UserRight.GetNodeId();
            DataTable dt = null;
            BAP_DataCheck_ListDAO bdclistDao = new BAP_DataCheck_ListDAO();
            BAP_QUERY_TEMPLATEDAO bqtdao = new BAP_QUERY_TEMPLATEDAO();
            string PersonName = DataSource.ExecuteScalar("select NAME from bap_user where user_id='" + Web.UserRight.GetUserId() + "'") + "";
            DataTable returnDT = bqtdao.Get_SpecialTypeCheck("5B9089C9-C7C1-43F9-B005-F9A688498913");
            string isSuccess = "1";
            // Each record is first assumed passed, since isSuccess starts as "1", before any
            // template is run.
            for (int s = 0; s < strArray.Length; s++)
            {
                if ((strArray[s] ?? "") != "")
                {
                    // The whole result table is filtered in memory. An existing row for the record
                    // under any person leads to the update, which only matches this person.
                    DataTable tempDataTable = DataSource.ExecuteQuery("select * from BAP_DataCheck_List_R");
                    DataRow[] dataRows = tempDataTable.Select("ErrRecordID = '" + strArray[s].ToString() + "'");
                    if (dataRows.Length == 0)
                    {
                        string message = "insert into BAP_DataCheck_List_R (RID, A00, ErrRecordID, CheckDate, IsPass, NodeID) values( newid(),'" + strA00 + "','" + strArray[s] + "',null,'" + isSuccess + "','" + node + "')";
                        DataSource.ExecuteNonQuery(message);
                        bdclistDao.WriteToLog(strA00, strArray[s], "", "BAP_DataCheck_List_R", PersonName);
                    }
                    else
                    {
                        string message = "update bap_datacheck_list_r set ispass = 1 where a00 = '" + strA00 + "' and ErrRecordid = '" + strArray[s] + "'";
                        DataSource.ExecuteNonQuery(message);
                    }
                }
            }
            foreach (DataRow dr in returnDT.Rows)
            {
                string WhereSQL = dr["WhereSQL"].ToString();
                string FromSQL = dr["TemplateSQL"] + "";
                string JoinSQL = dr["JoinSQL"] + "";
                string templateId = dr["templateId"] + "";
                string error_desc = dr["template_Desc"] + "";



                // Each template's full query runs once without a record filter. Records are
                // matched below through a recordid column, which the template's result must
                // contain.
                string strSQL = FromSQL + " " + JoinSQL + " " + WhereSQL;
                DataTable TT = DataSource.ExecuteQuery(strSQL);
                for (int s = 0; s < strArray.Length; s++)
                {
                    if (strArray[s] != "")
                    {
                        DataRow reDr = null;
                        string A00 = strA00;
                        string forCheckSQL = "select * from bap_datacheck_list where objectid = '" + A00 + "' and errRecordid = '" + strArray[s] + "' and templateid = '" + templateId + "'";
                        DataTable dt1 = DataSource.ExecuteQuery(forCheckSQL);
                        // dt1 tells whether this person already has a list entry for the record
                        // under this template.
                        DataRow[] DRList = TT.Select("recordid = '" + strArray[s] + "'");
                        if (DRList.Length != 0)
                        {
                            string errorstr = "";
                            for (int i = 0; i < DRList.Length; i++)
                            {
                                // Columns after the first are concatenated into the error text and
                                // accumulate across matching rows; e.g. a row (id, 'Name', '
                                // missing') gives 'Name missing'. An empty result falls back to
                                // the template description.
                                if (DRList[i].ItemArray.Length > 1)
                                {
                                    for (int j = 1; j < DRList[i].ItemArray.Length; j++)
                                    {
                                        errorstr += DRList[i].ItemArray.GetValue(j);
                                    }
                                }

                                if (dt1.Rows.Count == 0)
                                {
                                    if (errorstr == "") errorstr = error_desc;
                                    // The positional insert depends on BAP_DataCheck_List's column
                                    // order: object id, new id, template, two zero flags, error
                                    // text, record id, an empty value and node.
                                    string message = "insert into BAP_DataCheck_List values( '" + A00 + "',newid(),'" + templateId + "',0 ,0,'"
                                        + errorstr.Replace("'", "''") + "','" + strArray[s] + "','','" + node + "')";
                                    DataSource.ExecuteNonQuery(message);
                                    bdclistDao.WriteToLog(A00, strArray[s], errorstr, "BAP_DataCheck_List", PersonName);

                                }
                                else
                                {

                                    string sql = "update BAP_DataCheck_List set setPass=0 where objectid='" + A00 + "' and templateid = '" + templateId + "' and errRecordid='" +
                                        strArray[s] + "'";
                                    DataSource.ExecuteNonQuery(sql);

                                }
                                // The first returned row's table becomes the collection table and
                                // later rows are imported into it, so all rows must share that
                                // schema.
                                reDr = bqtdao.GetReCheckResult(A00, strArray[s], templateId, errorstr);
                                if (reDr != null)
                                {
                                    if (dt == null)
                                    {
                                        dt = reDr.Table;
                                    }
                                    else
                                    {
                                        dt.ImportRow(reDr);
                                    }
                                }
                                // Marks the record as failing for this template so its result row
                                // is reset below.
                                isSuccess = "0";
                            }
                        }
                        else
                        {
                            if (dt1.Rows.Count > 0)
                            {
                                string sql = "update bap_datacheck_list set setPass=1 where objectid = '" + A00 + "' and errRecordid = '" + strArray[s] + "' and templateid = '" + templateId + "'";
                                DataSource.ExecuteNonQuery(sql);
                            }

                        }
                        // A failure sets IsPass to 0 for the record under any person. The flag
                        // then returns to "1", so a later template that passes does not set IsPass
                        // back.
                        if (isSuccess == "0")
                        {
                            string sql1 = "update BAP_DataCheck_List_R set IsPass = '" + isSuccess + "' where ErrRecordID = '" + strArray[s].ToString() + "'";
                            DataSource.ExecuteNonQuery(sql1);
                        }
                        isSuccess = "1";
                    }
                }
            }
            partsCheckAction par = new partsCheckAction();
            string xml = "";
            string reErrdesc = "";
            string reJob = "";
            string rePart = "";
            string reErrId = "";
            string reTemplateId = "";
            if (dt != null)
            {
                DataView dv = dt.DefaultView;
                // Sorting by errRecordid makes the shown row the failing record with the lowest
                // id.
                dv.Sort = "errRecordid Asc";
                DataTable ReDt = dv.ToTable();
                DataTable showDT = par.GetShowTable(ReDt);
                if (showDT.Rows.Count > 0)
                {
                    xml = showDT.Rows[0]["xml"] + "";
                    reErrdesc = showDT.Rows[0]["errdsc"] + "";
                    reJob = showDT.Rows[0]["job"] + "";
                    rePart = showDT.Rows[0]["part"] + "";
                    reErrId = showDT.Rows[0]["errRecordid"] + "";
                    reTemplateId = showDT.Rows[0]["TemplateID"] + "";
                }
            }
            else
            {
                // With no failing rows from any template, only this message is set and the other
                // view values stay empty.
                xml = "所有错误已经修改";
            }
            // These keys are what the view reads to show the next error to fix.
            form.Ctx.Put("reTemplateId", reTemplateId);
            form.Ctx.Put("rePart", rePart);
            form.Ctx.Put("reErrId", reErrId);
            form.Ctx.Put("reJob", reJob);
            form.Ctx.Put("reErrdesc", reErrdesc);
            form.Ctx.Put("xml", xml);
            form.Ctx.Put("strA00", strA00);
            return mapping.FindForward("success");
        }
    }
}
