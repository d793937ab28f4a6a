/*
 * Takes a comma-separated list of a00 ids from the request and builds one batch of SQL for
 * BZ_YN_a01 under the default batch. For each id it reads the person's rows from a01 and the
 * matching RecordIDs from CYBZ_B10, then builds insert statements, or delete-then-insert
 * statements when BZ_YN_a01 already holds that a00. Nothing is written until every id has been
 * processed, and then the whole text runs in one call.
 */
using SolraDex.DataMove.Data;
using System;
using System.Linq;
using System.Data;

namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    class ImportYNPersonAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            DataTable dt = new DataTable();
            DataTable dtr = new DataTable();
            DataTable dtTable = new DataTable();
            DataTable batchtable = new DataTable();
            // A missing YNIDS parameter becomes an empty string, so the loop below never runs and
            // nothing is executed.
            string ynids = request["YNIDS"]==null?"":request["YNIDS"];
            string[] lj_a00 = new string[0];
            if (ynids != String.Empty)
            {
                // Single quotes are doubled before the split, so each id can sit inside the quoted
                // literals of every query below.
                ynids = ynids.Replace("'", "''");
                lj_a00 = ynids.Split(',');
                
            }

            /***********数据定义***********/
            string strsql = String.Empty;
            string strpersonsql = string.Empty;
            string recordidsql = String.Empty;
            string state = String.Empty;
            string batchid = string.Empty;
            bool FLAGSuccess = true;
            /////////////添加批次表和批次号////////////////
            recordidsql = @"select id from BatchTable where IsDefault='1'";
            batchtable = DataSource.ExecuteQuery(recordidsql);
            // Rows[0] throws when no BatchTable row has IsDefault='1', so one default batch must
            // exist before any import.
            batchid = batchtable.Rows[0]["ID"].ToString();
            // The loop stops one short of the array's length, so the last split element is never
            // processed; for "A,B," the split gives "A", "B" and an empty entry, and only "A" and
            // "B" are handled.
            for (int i = 0; i < lj_a00.Length - 1; i++)
            {
                strpersonsql = "select * from a01 where a00 in('" + lj_a00[i] + "')";
                dt = DataSource.ExecuteQuery(strpersonsql);
                recordidsql = "select RecordID from CYBZ_B10  where a00 in('" + lj_a00[i] + "')";
                dtr = DataSource.ExecuteQuery(recordidsql);
                for (int k = 0; k < dt.Rows.Count; k++)
                {
                    // When CYBZ_B10 has records for this id, one row is written per RecordID, each
                    // with its id in OldRecordID; otherwise a single row is written with
                    // OldRecordID null.
                    if (CheckA00(lj_a00[i].ToString()) >= 1)
                    {
                        for (int r = 0; r < dtr.Rows.Count; r++)
                        {
                            // CheckData reads the table as it was before this request, because the
                            // statements built so far have not run yet.
                            if (CheckData(lj_a00[i].ToString()) == 0)
                            {
                                strsql += "insert into BZ_YN_a01 (ID,a00,a0101,flag,a0106,state,OldRecordID,YNRecordID,BatchID) values('" + Guid.NewGuid() + "','" + lj_a00[i] + "','" + SqlText(dt.Rows[k]["A0101"]) + "','1','" + SqlText(dt.Rows[k]["A0134"]) + "','A121','" + SqlText(dtr.Rows[r]["RecordID"]) + "',null,'" + SqlText(batchid) + "')";
                            }
                            else
                            {
                                // The delete is added only before the first RecordID, so the
                                // inserts that follow for the same person are not wiped out by it.
                                if (r == 0)
                                    strsql += "delete from BZ_YN_a01 where a00='" + lj_a00[i] + "'";
                                strsql += "insert into BZ_YN_a01 (ID,a00,a0101,flag,a0106,state,OldRecordID,YNRecordID,BatchID) values('" + Guid.NewGuid() + "','" + lj_a00[i] + "','" + SqlText(dt.Rows[k]["A0101"]) + "','1','" + SqlText(dt.Rows[k]["A0134"]) + "','A121','" + SqlText(dtr.Rows[r]["RecordID"]) + "',null,'" + SqlText(batchid) + "')";
                            }

                        }
                    }
                    else 
                    {
                        if (CheckData(lj_a00[i].ToString()) == 0)
                        {
                            strsql += "insert into BZ_YN_a01 (ID,a00,a0101,flag,a0106,state,OldRecordID,YNRecordID,BatchID) values('" + Guid.NewGuid() + "','" + lj_a00[i] + "','" + SqlText(dt.Rows[k]["A0101"]) + "','1','" + SqlText(dt.Rows[k]["A0134"]) + "','A121',null,null,'" + SqlText(batchid) + "')";

                        }
                        else
                        {
                            strsql += "delete from BZ_YN_a01 where a00='" + lj_a00[i] + "'";
                            strsql += "insert into BZ_YN_a01 (ID,a00,a0101,flag,a0106,state,OldRecordID,YNRecordID,BatchID) values('" + Guid.NewGuid() + "','" + lj_a00[i] + "','" + SqlText(dt.Rows[k]["A0101"]) + "','1','" + SqlText(dt.Rows[k]["A0134"]) + "','A121',null,null,'" + SqlText(batchid) + "')";
                        }
                    }
                }

            }
            // All statements run as one concatenated command; FLAGSuccess is never changed, so the
            // page always gets true.
            if (strsql != "")
                DataSource.ExecuteNonQuery(strsql); 
            form.Ctx.Put("result", FLAGSuccess);
            return mapping.FindForward("success");
        }
        private static string SqlText(object value)
        {
            // Null and DBNull both convert to an empty string, so missing column values are stored
            // as '' and not NULL; quotes are doubled to keep the literal closed.
            return Convert.ToString(value).Replace("'", "''");
        }

        private int CheckData(string a00)
        {
            // Counts the rows already staged in BZ_YN_a01 for this a00; a result above zero makes
            // the caller delete them before inserting again.
            return Convert.ToInt32(DataSource.ExecuteScalar("select count(*) from BZ_YN_a01 where a00 = '" + a00 + "'"));

        }

        public int CheckA00(string a00)
        {
            return Convert.ToInt32(DataSource.ExecuteScalar(@"select count(*)
                                                             from CYBZ_B10
                                                             where a00 = '" + a00 + "'"));

        
        }

    }
}
