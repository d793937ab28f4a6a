/*
 * Re-checks open data-check findings. For every BAP_DataCheck_List_R record still marked isPass
 * '0', each check template returned by Get_SpecialTypeCheck is run against that record, and
 * BAP_DataCheck_List entries are inserted, updated or marked passed to match. The setPass '1' and
 * setPass '0' entry sets are read once before the loop, so changes made during the run are not
 * seen in them. After all templates have run, the record's isPass is reset from whether any
 * setPass 0 entry remains.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Aspose.Cells;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web
{
    public class reCheckClass
    {
        public static void iniCheckJob()
        {
            //二次校验
            string sql = "select * from bap_datacheck_list where setPass = '1'";
            DataTable nopassdt = DataSource.ExecuteQuery(sql);
            sql = "select * from bap_datacheck_list where setPass = '0'";
            DataTable oldCheck = DataSource.ExecuteQuery(sql);

            //已经找到问题记录
            sql = "select * from bap_datacheck_list_r where isPass = '0'";
            DataTable alldt = DataSource.ExecuteQuery(sql);

            ArrayList templet = new ArrayList();
            BAP_QUERY_TEMPLATEDAO dao = new BAP_QUERY_TEMPLATEDAO();
            DataTable dt = dao.Get_SpecialTypeCheck("5B9089C9-C7C1-43F9-B005-F9A688498913");
            // Each record is handled inside its own try, so a failure on one is swallowed and the
            // rest continue; writes already made for that record stay.
            foreach (DataRow row in alldt.Rows)
            {
                try{
                    string errrecordID = string.Concat(row["errRecordID"]);
                    string A00 = string.Concat(row["A00"]);
                    string personID = string.Concat(row["NodeID"]);
                    foreach (DataRow trow in dt.Rows)
                    {
                        string sql2;
                        string tmpsql = trow["WhereSQL"].ToString();
                        string tmepltsql = string.Concat(trow["TemplateSQL"]);
                        string joinsql = string.Concat(trow["JoinSQL"]);
                        string templetID = string.Concat(trow["TemplateID"]);
                        string fieldName = string.Concat(trow["Template_Desc"]);
                        // The template's select, join and where parts are joined with spaces and
                        // limited to this record's bjqe05.recordid, so the where part must end
                        // where an appended "and" can follow.
                        sql2 = tmepltsql + " " + joinsql + " " + tmpsql + " and bjqe05.recordid = '" + errrecordID + "'";
                        DataTable dt2 = DataSource.ExecuteQuery(sql2);
                        // No rows means the problem is gone, and only an existing setPass 0 entry
                        // is changed to 1.
                        if (dt2.Rows.Count == 0)
                        {
                            //做更正操作
                            //修改为1，识别重复校验修正
                            DataRow[] dr = oldCheck.Select("errRecordID = '" + errrecordID + "' and TemplateID = '" + templetID + "'");
                            if (dr.Length != 0)
                            {
                                sql = "update bap_datacheck_list set setPass = 1 where errRecordID = '" + errrecordID + "' and TemplateID = '" + templetID + "'";
                                DataSource.ExecuteNonQuery(sql);
                            }
                        }
                        else
                        {
                            string errRecords = "";
                            // The description joins every column of the first row except the
                            // first: columns id, "A", "B" give "AB". A single-column result uses
                            // Template_Desc instead.
                            if (dt2.Columns.Count > 1)
                            {
                                DataRow br = dt2.Rows[0];
                                for (int i = 1; i < br.ItemArray.Length; i++)
                                {
                                    errRecords = string.Concat(errRecords, br.ItemArray.GetValue(i));
                                }
                            }
                            else { errRecords = fieldName; }
                            DataRow[] dr;
                            dr = oldCheck.Select("errRecordID = '" + errrecordID + "' and TemplateID = '"+templetID+"'");
                            DataRow[] orig = nopassdt.Select("errRecordID = '" + errrecordID + "' and TemplateID = '" + templetID + "'");
                            // A problem found in neither snapshot is inserted by column position
                            // with a newid() value, the description, the record id and NodeID. An
                            // entry already at setPass 0 gets its description refreshed, and one
                            // already marked 1 is left as it is.
                            if (dr.Length == 0 && orig.Length == 0)
                            {
                                sql = "insert into BAP_DataCheck_List values( '" + A00 + "',newid(),'" + templetID + "',0 ,0,'"+errRecords.Replace("'", "''")+"','"+errrecordID+"','','"+personID+"')";
                                DataSource.ExecuteNonQuery(sql);
                            }else if (dr.Length != 0 && orig.Length == 0)
                            {
                                //修正错误类型和状态
                                sql = "update BAP_DataCheck_List set setPass = 0,errRecordDesc = '"+errRecords.Replace("'", "''")+"' where errRecordID = '" + errrecordID + "' and TemplateID = '" + templetID + "'";
                                DataSource.ExecuteNonQuery(sql);
                            }
                        }
                    }
                    //按是否存在未修正记录更新状态
                    string isPass = "1";
                    // isPass becomes '0' if any setPass 0 entry remains for this record and
                    // person, else '1'.
                    sql = "select * from BAP_DataCheck_List where setPass = 0 and errRecordId = '"+errrecordID+"' and objectID = '"+A00+"'";
                    DataTable tmpDT = DataSource.ExecuteQuery(sql);
                    if (tmpDT.Rows.Count > 0)
                    {
                        isPass = "0";
                    }
                    sql = " update BAP_DataCheck_List_R set isPass = '" + isPass + "' where A00 = '" + A00 + "' and ErrRecordID = '" + errrecordID + "'";
                    DataSource.ExecuteNonQuery(sql);

                }catch(Exception e){
                    string msg = e.Message; 
                }
            }

        }
    }
}
