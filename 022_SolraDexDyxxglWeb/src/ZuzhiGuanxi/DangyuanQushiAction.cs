/*
 * Marks one or more people with a shared time and reason. The people come as colon-separated A00
 * ids, and the time and reason come from a comma-separated "Infomation" request value; the log
 * text labels these as deaths. For each id it queues SQL that flags the A01 row, upserts C02 and
 * A39, inserts a C03 row with a fresh GUID and the next C03 ID, and then runs SYNC03. Every id's
 * statements are joined into one string and run in a single ExecuteNonQuery call. Only after that
 * succeeds is the log text accumulated in Person.strLogNewdyDeath written and the change passed to
 * ObbevikCommon.DoObbevik.
 */
using System;
using System.Collections;
using System.Web;
using System.Data;
using System.Data.SqlClient;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using NVelocity.Context;
using System.Text.RegularExpressions;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.BAP.Util;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.DXA.Adapter.JalviRex;
using static SolraDex.DXA.Adapter.JalviRex.EnumCommon;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class DangyuanQushiAction : SolraDex.ezWeb.Controller.Action
    {


        

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The ?? covers a missing parameter. An empty value skips all database work, and the
            // page still forwards to "success".
            string Infomation = (request["Infomation"] ?? "").ToString();
            if (Infomation != "")
            {
                converPara(Infomation);
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Input is expected as "id1:id2,T,R". For example "x:y,T,R" gives ids x and y, time T and
        /// reason R. info[1] and info[2] are read without a check, so fewer than three comma parts
        /// throws IndexOutOfRangeException, and a reason containing a comma is cut at that comma.
        /// </summary>
        public void converPara(string strInfomation)
        {
            string myA0000 = string.Empty;
            string sql;
            string A0000 = "";
            string selectedid = "";   //选择的ID.

            string newA0000String = "";
            string allNewA0000 = "";
            string className = "";
            string allClassName = "";
            string SiswangTime = "";
            string siswangReason = "";

            string[] info = strInfomation.Split(',');

            // Single quotes are doubled because every value below is spliced into SQL text as a
            // quoted literal.
            SiswangTime = info[1].ToString().Replace("'", "''");
            siswangReason = info[2].ToString().Replace("'", "''");

            string splitStr1_t = "";

            splitStr1_t = info[0].ToString();

            string[] splitStr1 = splitStr1_t.Split(':');

            for (int i = 0; i < splitStr1.Length; i++)
            {
                // Empty segments, such as those left by a trailing or doubled colon, are skipped.
                if (splitStr1[i] != "")
                {
                    A0000 = splitStr1[i].Replace("'", "''"); //A00 ID

                    string strSql = "select A0101 as 去世党员名 from A01 where A00='" + A0000 + "'";
                    DataTable dtLog = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(strSql);
                    // The name lookup runs before any update for this id. The text is appended to
                    // a static field on Person, so it accumulates across ids and is only cleared
                    // after logging or when the batch fails.
                    SolraDex.Dyxxgl.Data.Person.Person.strLogNewdyDeath = SolraDex.Dyxxgl.Data.Person.Person.strLogNewdyDeath + "党员去世:" + CodeSimple.getLogStringByDataTable(dtLog, 0) + "人员ID," + A0000 + ";去世时间," + SiswangTime + ";去世原因," + siswangReason + ";";

                    ArrayList OptArray = new ArrayList();
                    #region 修改 A01
                    sql = "update dbo.A01 set BJXA0111 = 'P3'  where A00 = '" + A0000 + "'";
                    OptArray.Add(sql);
                    #endregion
                    #region 修改或插入到 C02
                    sql = "if exists(select A00 from C02 where A00 = '" + A0000 + "')";
                    // " 23:59:59.000" is appended to the time here and in C03, so SiswangTime must
                    // be a date-only string that SQL Server can parse once that time part is
                    // added; A39 receives it as given.
                    sql = sql + " update dbo.C02  set C0221 = '" + SiswangTime + " 23:59:59.000', C0231 ='" + siswangReason + "', C0234 = '5' WHERE A00 = '" + A0000 + "'";
                    sql += " else ";
                    sql = sql + " insert into C02 (A00,C0221,C0231,C0234) values  ('" + A0000 + "','" + SiswangTime + " 23:59:59.000','" + siswangReason + "','5') ";
                    OptArray.Add(sql);
                    #endregion


                    #region 修改或插入到 C03
                    #region 插入
                    sql = "if exists(select A00 from A39 where A00 = '" + A0000 + "')";
                    sql = sql + " update dbo.A39 set A3954 = '1', BJXA3901 = '" + SiswangTime + "' where A00 = '" + A0000 + "'";
                    sql += " else ";
                    sql = sql + " insert into A39 (A00,A3954,BJXA3901) values  ('" + A0000 + "', 1 ,'" + SiswangTime + "') ";
                    OptArray.Add(sql);
                    #region c03

                    // Get_IDValue supplies the ID column for the new C03 row, so the initial 1 is
                    // always overwritten.
                    int colInfoSet = 1;
                    SolraDex.Dyxxgl.Data.InfoMationAction.InfosetData data = new Dyxxgl.Data.InfoMationAction.InfosetData();
                    colInfoSet = data.Get_IDValue("C03", A0000);

                    // The GUID becomes the C03 RecordID and is also collected in allNewA0000 for
                    // the log and the broadcast.
                    newA0000String = System.Guid.NewGuid().ToString();
                    sql = "insert into C03 (RecordID,A00,ID,C0317,C0321,C0322,C0399) values " +
                                    " ('" + newA0000String + "' ,'" + A0000 + "'," + colInfoSet.ToString() + ",'" + SiswangTime + " 23:59:59.000','005','1',1)";
                    OptArray.Add(sql);
                    sql = "Execute SYNC03 '" + A0000 + "'";
                    // className holds the procedure call without "Execute". These calls are joined
                    // with ";" and later split into the script array passed to DoObbevik.
                    className = "SYNC03 '" + A0000 + "'";

                    OptArray.Add(sql);
                    #endregion
                    #endregion
                    #endregion


                    // OptArray always holds five statements at this point, so this branch always
                    // runs. Appending ";\n" to each statement turns every id's SQL into one batch.
                    if (OptArray.Count > 0)
                    {
                        for (int j = 0; j < OptArray.Count; j++)
                        {
                            myA0000 = myA0000 + OptArray[j] + ";\n";
                        }
                        selectedid = selectedid + A0000 + ",";
                        allNewA0000 = allNewA0000 + newA0000String + ",";

                        allClassName = allClassName + className + ";";

                    }
                }
            }
            try
            {
                // A single call runs the statements for all ids. If it throws, the pending log
                // text is cleared and nothing is logged or broadcast.
                SolraDex.Dyxxgl.Data.DataSource.ExecuteNonQuery(myA0000);
                myA0000 = "";
            }
            catch (Exception ex)
            {
                string strs = ex.Message;
                SolraDex.Dyxxgl.Data.Person.Person.strLogNewdyDeath = "";
                return;
            }
            try
            {
                selectedid = CommonsMethod.GetLastSignDelete(selectedid, ",");
                allNewA0000 = CommonsMethod.GetLastSignDelete(allNewA0000, ",");
                allClassName = CommonsMethod.GetLastSignDelete(allClassName, ";");
                // The four msg entries line up with the four table names in sqlUpdate and the four
                // HandleTypes. A01, C02 and A39 get the id list with CalculateDB, and C03 gets the
                // new GUIDs with Database.
                string[] msg = new string[] { selectedid, selectedid, selectedid, allNewA0000 };
                string sqlUpdate = "A01,C02,A39,C03";
                string[] script = allClassName.Split(';');

                DataOpType opTypeDel = DataOpType.MODIFY;
                IevLog logDel = LogManage.getLogger(typeof(DangyuanQushiAction));

                // The pattern needs a comma, then a word boundary, then later a semicolon. Text
                // such as "人员ID,<id>;" appended above supplies that, and an empty log skips the
                // write.
                Regex matchDeleteInfo = new Regex(@",\b.*;");
                if (matchDeleteInfo.IsMatch(Person.strLogNewdyDeath) && Person.strLogNewdyDeath != "")
                {
                    logDel.DataModify(Person.strLogNewdyDeath, Person.strLogOlddyDeath, sqlUpdate, opTypeDel, allNewA0000);
                    Person.strLogNewdyDeath = "";
                    Person.strLogOlddyDeath = "";
                }
                ObbevikCommon.DoObbevik(msg, sqlUpdate, script,
                    new HandleTypes[] { HandleTypes.CalculateDB, HandleTypes.CalculateDB, HandleTypes.CalculateDB, HandleTypes.Database }, true);
            }
            catch (Exception ex)
            {
                // Failures in logging or broadcasting are swallowed here, so the database changes
                // already made stay in place.
                string strs = ex.Message;
            }
        }
    }
}
