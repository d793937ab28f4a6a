/*
 * Builds staging rows in BZ_YN_a01 for the person codes posted in YNIDS, all tagged with the
 * default batch ID. Each code is looked up in a01 for the name and the A0134 value, and in
 * CYBZ_B10 for RecordIDs. When the code exists in CYBZ_B10, one row is staged per RecordID;
 * otherwise one row is staged with OldRecordID null. Codes that are already staged are deleted and
 * re-inserted. Every statement is gathered into one string and executed as a single batch at the
 * end.
 */
using System;
using System.Web.SessionState;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMove.Data;
using SolraDex.GBXXGL.Web;
using System.Web;
using System.Web.UI;

namespace  SolraDex.GBDataMove.Web.ImportData
{
    class ImportYNPersonAction : Action
    {
        /*增加a00到临时表*/
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            DataTable result = new DataTable();
            DataTable dtResult = new DataTable();
            DataTable dt = new DataTable();
            DataTable Rdt = new DataTable();

            // YNIDS is expected as a comma-separated list. Quotes are doubled before splitting so
            // each element can be placed inside a SQL literal.
            string getids = request["YNIDS"] ?? "";
            string[] idsArry = new string[0]; // 要匹配的人员信息
            if (getids != string.Empty)
            {
                string strTemp = getids.Substring(0, getids.Length - 1);
                idsArry = getids.Replace("'", "''").Split(',');
            }
            string strsql = string.Empty;
            string sql = string.Empty;
            string strsql1 = string.Empty;
            string strsql2 = string.Empty;
            string strCode = string.Empty;
            bool IsSucceed = true;

            /*获取批次ID*/
            strsql1 = "select id from BatchTable where IsDefault='1'";
            // Takes the first row whose IsDefault is '1'. If no such row exists, Rows[0] throws
            // before any statement is built.
            dtResult = DataSource.ExecuteQuery(strsql1);
            strCode = dtResult.Rows[0]["ID"].ToString();    /*当前批次ID*/

            // Stops one short of the array length, so the element after the last comma is never
            // processed: "x,y," splits into x, y and an empty string, and only x and y are
            // handled.
            for (int j = 0; j < idsArry.Length - 1; j++)
            {
                sql = "select * from a01 where a00 in('" + idsArry[j] + "')";
                result = DataSource.ExecuteQuery(sql); /*要匹配人员的a00*/

                strsql2 = "select RecordID from CYBZ_B10  where a00 in('" + idsArry[j] + "')";
                dt = DataSource.ExecuteQuery(strsql2);
                for (int i = 0; i < result.Rows.Count; i++)
                {
                    // CheckA00 and CheckData query the database directly, while the statements
                    // gathered in strsql only run after the loop, so both counts reflect the
                    // tables as they were before this request.
                    if (CheckA00(idsArry[j].ToString()) >= 1)
                    {
                        for (int k = 0; k < dt.Rows.Count; k++)
                        {
                            // CheckData cannot see the rows queued earlier in this loop, so its
                            // answer is the same for every k. When the code was already staged,
                            // the k == 0 guard below queues a single delete before the first
                            // insert for this a01 row.
                            if (CheckData(idsArry[j].ToString()) == 0)
                            {
                                /*新增*/
                                strsql += "insert into BZ_YN_a01 (ID,a00,a0101,flag,a0106,state,OldRecordID,YNRecordID,BatchID) " +
                                            "values('" + Guid.NewGuid() + "','" + idsArry[j] + "','" + result.Rows[i]["A0101"].ToString().Replace("'", "''") + "','1','" + result.Rows[i]["A0134"].ToString().Replace("'", "''") + "','A121','" + dt.Rows[k]["RecordID"] + "',null,'" + strCode + "')";
                            }
                            else
                            {
                                /*覆盖*/
                                if (k == 0)
                                    strsql += "delete from BZ_YN_a01 where a00='" + idsArry[j] + "'";
                                strsql += "insert into BZ_YN_a01 (ID,a00,a0101,flag,a0106,state,OldRecordID,YNRecordID,BatchID) " +
                                            "values('" + Guid.NewGuid() + "','" + idsArry[j] + "','" + result.Rows[i]["A0101"].ToString().Replace("'", "''") + "','1','" + result.Rows[i]["A0134"].ToString().Replace("'", "''") + "','A121','" + dt.Rows[k]["RecordID"] + "',null,'" + strCode + "')";
                            }
                        }
                    }
                    else
                    {
                        // With no CYBZ_B10 match, exactly one staging row is queued per a01 row,
                        // with OldRecordID left null.
                        if (CheckData(idsArry[j].ToString()) == 0)
                        {
                            //新增
                            strsql += "insert into BZ_YN_a01 (ID,a00,a0101,flag,a0106,state,OldRecordID,YNRecordID,BatchID) " +
                                            "values('" + Guid.NewGuid() + "','" + idsArry[j] + "','" + result.Rows[i]["A0101"].ToString().Replace("'", "''") + "','1','" + result.Rows[i]["A0134"].ToString().Replace("'", "''") + "','A121',null,null,'" + strCode + "')";
                        }
                        else
                        {
                            /*覆盖*/
                            strsql += "delete from BZ_YN_a01 where a00='" + idsArry[j] + "'";
                            strsql += "insert into BZ_YN_a01 (ID,a00,a0101,flag,a0106,state,OldRecordID,YNRecordID,BatchID) " +
                                            "values('" + Guid.NewGuid() + "','" + idsArry[j] + "','" + result.Rows[i]["A0101"].ToString().Replace("'", "''") + "','1','" + result.Rows[i]["A0134"].ToString().Replace("'", "''") + "','A121',null,null,'" + strCode + "')";
                        }
                    }
                }
            }
            // Nothing is executed when no code matched an a01 row.
            if (strsql != "")
                DataSource.ExecuteNonQuery(strsql);

            // IsSucceed is never changed, so the page always receives true; a failing batch throws
            // instead.
            form.Ctx.Put("result", IsSucceed);
            return mapping.FindForward("success");
        }

        /*检查临时表里面有数据或无数据*/
        private int CheckData(string a00)
        {
            // Counts the staged rows for the code. Callers pass elements of idsArry, whose quotes
            // were doubled when the list was split.
            return Convert.ToInt32(DataSource.ExecuteScalar("select count(*) from BZ_YN_a01 where a00 = '" + a00 + "'"));
        }
        /*检查是否在CYBZ_B10表中已存在*/
        public int CheckA00(string a00)
        {
            // Returns how many CYBZ_B10 rows carry the code. A result of 1 or more selects the
            // branch that copies each RecordID into OldRecordID.
            return Convert.ToInt32(DataSource.ExecuteScalar("select count(*) from CYBZ_B10 where a00 = '" + (a00 ?? "").Replace("'", "''") + "'"));
        }

    }
}
