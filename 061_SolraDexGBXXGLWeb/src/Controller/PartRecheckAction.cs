/*
 * Re-runs the check templates returned by Get_SpecialTypeCheck against selected error records,
 * updates pass flags, then lets partsCheckAction rebuild the view data. personid, errId and
 * TemplateID are colon-separated groups aligned by index, and each errId group is further split by
 * commas. The first pass marks list entries passed for records a template no longer returns, and
 * marks the result row passed once no entry for it still has setpass 0. The second pass saves a
 * check result for records still returned and creates a result row when none exists.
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
    class PartRecheckAction : SolraDex.ezWeb.Controller.Action
    {
        public PartRecheckAction()
        {

        }

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            // personid and errId are read without null checks, so both must be posted; quotes are
            // doubled before splitting.
            string strA00 = request["personid"].Replace("'", "''");
            string unitAndPerson = request["TemplateID"];
            string errorIds = request["errId"].Replace("'", "''");

            // Index s pairs person s with error group s and TemplateID group s. For example,
            // personid "p1:p2" with errId "r1,r2:r3" checks r1 and r2 for p1 and r3 for p2.
            // TemplateID needs at least as many groups as errId, or indexing throws.
            string[] strArrayA00 = strA00.Split(':');
            string[] strArrayErrorIds = errorIds.Split(':');
            string[] strArrayUnitAndPerson = unitAndPerson.Split(':');
            checkResultAction checkRst = new checkResultAction();
            string node = Web.UserRight.GetNodeId();
            BAP_QUERY_TEMPLATEDAO templateDAO = new BAP_QUERY_TEMPLATEDAO();
            // The current user's name is written into saved results and logs.
            string PersonName = DataSource.ExecuteScalar("select NAME from bap_user where user_id='" + Web.UserRight.GetUserId() + "'") + "";
            DataTable returnDT = templateDAO.Get_SpecialTypeCheck("5B9089C9-C7C1-43F9-B005-F9A688498913");
            BAP_DataCheck_ListDAO bdclist = new BAP_DataCheck_ListDAO();
            // Each template row supplies FROM, JOIN and WHERE fragments; WhereSQL must end so that
            // appending "and bjqe05.recordid = ..." stays valid.
            foreach (DataRow dr in returnDT.Rows)
            {
                string strFrom = dr["TemplateSQL"].ToString();
                string strJoin = dr["JoinSQL"].ToString();
                string strWhere = dr["WhereSQL"].ToString();
                for (int s = 0; s < strArrayErrorIds.Length; s++)
                {
                    if (strArrayErrorIds[s] != "")
                    {
                        string[] strErr = strArrayErrorIds[s].Split(',');
                        string[] strArray = strArrayUnitAndPerson[s].Split(',');
                        for (int j = 0; j < strErr.Length; j++)
                        {
                            if (strErr[j] != "")
                            {
                                string strSQL = strFrom + " " + strJoin + " " + strWhere + " and bjqe05.recordid ='" + strErr[j] + "'";
                                // An empty scalar means the template no longer finds the record,
                                // so its error counts as resolved.
                                string recordid = DataSource.ExecuteScalar(strSQL) + "";
                                if (recordid == "")
                                {
                                    string sql = "select * from BAP_DataCheck_List where ObjectID='" + strArrayA00[s] + "' and TemplateID='" + dr["TemplateID"].ToString() + "' and errRecordid='" + strErr[j] + "'";
                                    DataTable forsql = DataSource.ExecuteQuery(sql);
                                    // This pass only updates existing list entries and never
                                    // inserts.
                                    if (forsql.Rows.Count > 0)
                                    {
                                        string sql2 = "update BAP_DataCheck_List set SetPass=1  where ObjectID='" + strArrayA00[s] + "' and TemplateID='" + dr["TemplateID"].ToString() + "' and errRecordid='" + strErr[j] + "'";
                                        DataSource.ExecuteNonQuery(sql2);
                                        // The result row is marked passed only once no entry for
                                        // this person and record, under any template, still has
                                        // setpass 0.
                                        string strCheckListSQL = "select * from BAP_DataCheck_List where ObjectID = '" + strArrayA00[s] + "' and ErrRecordID = '" + strErr[j] + "'and setpass = '0'";
                                        DataTable dt = DataSource.ExecuteQuery(strCheckListSQL);
                                        if (dt.Rows.Count == 0)
                                        {
                                            string strCheckListRSQL = "update BAP_DataCheck_List_R set IsPass=1 where A00 = '" + strArrayA00[s] + "' and ErrRecordID = '" + strErr[j] + "'";
                                            DataSource.ExecuteNonQuery(strCheckListRSQL);
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            // The second pass handles records the template query still returns.
            foreach (DataRow dr in returnDT.Rows)
            {
                string strFrom = dr["TemplateSQL"].ToString();
                string strJoin = dr["JoinSQL"].ToString();
                string strWhere = dr["WhereSQL"].ToString();
                for (int s = 0; s < strArrayErrorIds.Length; s++)
                {
                    if (strArrayErrorIds[s] != "")
                    {
                        string[] strErr = strArrayErrorIds[s].Split(',');
                        for (int j = 0; j < strErr.Length; j++)
                        {
                            if (strErr[j] != "")
                            {
                                string strSQL = strFrom + " " + strJoin + " " + strWhere + " and bjqe05.recordid ='" + strErr[j] + "'";
                                string recordid = DataSource.ExecuteScalar(strSQL) + "";
                                if (recordid != "")
                                {
                                    // The check result is saved under the a00 that owns the bjqe05
                                    // record, while the result row below uses the posted personid.
                                    string UnitA00 = DataSource.ExecuteScalar("select bjqe05.a00 from bjqe05 where bjqe05.recordid = '" + recordid + "'") + "";
                                    if (UnitA00 != "")
                                    {
                                        bdclist.SaveCheckResult(UnitA00, dr["TemplateID"].ToString(), strErr[j], dr["Template_Desc"].ToString(), node, "", PersonName);
                                        // The whole result table is loaded and filtered in memory
                                        // by ErrRecordID, so an existing row for the record under
                                        // any person prevents an insert.
                                        DataTable tempDataTable = DataSource.ExecuteQuery("select * from BAP_DataCheck_List_R");
                                        DataRow[] dataRows = tempDataTable.Select("ErrRecordID = '" + strErr[j] + "'");
                                        if (dataRows.Length == 0)
                                        {
                                            // New result rows start with IsPass 0 and a null
                                            // CheckDate.
                                            string sqlR = "insert into BAP_DataCheck_List_R (RID, A00, ErrRecordID, CheckDate, IsPass, NodeID) values( newid(),'" + strArrayA00[s] + "','" + strErr[j] + "',null,'0','" + node + "')";
                                            DataSource.ExecuteNonQuery(sqlR);
                                            bdclist.WriteToLog(strArrayA00[s], strErr[j], "", "BAP_DataCheck_List_R", PersonName);
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }

            // partsCheckAction fills the context for the view; its own forward is ignored and
            // "success" returned.
            partsCheckAction par = new partsCheckAction();
            par.Execute(request, response, form, mapping);
            return mapping.FindForward("success");
        }
    }
}
