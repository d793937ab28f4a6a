/*
 * Records dues for several people over one or more months of a year. Each person's totals are
 * split evenly across the months and written as one C04 row per month, and the row for a month is
 * updated when it already exists. SYNC04 then runs for that person. The A00 values, the RecordID
 * of every row touched and the procedure calls are then handed to ObbevikCommon.obbevik, with one
 * Update handle type per table entry.
 */
using System;
using System.Collections;
using System.Web;
using SolraDex.ezWeb.Controller;
using System.Data;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.Dyxxgl.Data.InfoMationAction;


namespace SolraDex.Dyxxgl.Web.DangfeiGuanli
{
    class BuJiaoDfAdd : Action
    {
        /// <summary>
        /// 页面的入口
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sql = "";
            string sqlst = "";
            int iIDValue = 1;
            string recordID = "";
            string a01_id = "";

            float c0401;
            float c0404;
            string c0407 = "";
            string c0411 = "";
            string c0414 = "";
            string bjxc0401 = "";
            string bjxc0402 = "";
            string strinformation = "";
            string YearAndMonths = "";
            int monthCount = 1;
            string yearandmonth = "";
            string month = "";
            string yearDateAndMonth = "";
            string endday = "";
            string obbevikPK = "";
            string obbevikA00 = "";
            string obbevikPrimryTableName = "";
            //年、月
            YearAndMonths = (request["YearAndMonth"] ?? "").ToString();
            //事例信息：人A01_ID：金额：党费性质
            strinformation = (request["Infomation"] ?? "").ToString();
            if (strinformation != "" && YearAndMonths != "")
            {
                // Infomation holds records separated by ':', and each record is a comma list of
                // A00, the C0401 total, the BJXC0404 total and three more values. YearAndMonth is
                // the year, then ':', then a comma list of months; without the ':' the read of
                // split1[1] throws.
                string[] split = strinformation.Split(new Char[] { ':' });
                string[] split1 = YearAndMonths.Split(new Char[] { ':' });
                yearandmonth = split1[0].ToString();
                month = split1[1].ToString();
                string[] split2 = month.Split(new Char[] { ',' });
                monthCount = split2.Length;
                string mothsToSql = "";
                string[] obbevikProcedures = new string[split.Length];
                for (int j = 0; j < split.Length; j++)
                {
                    if (split[j] != "")
                    {
                        string[] split3 = split[j].Split(new Char[] { ',' });
                        a01_id = split3[0].ToString().Replace("'", "''");
                        // A C0401 total of 60 over months 1,2,3 gives 20 on each month row.
                        c0401 = float.Parse(split3[1]) / monthCount;
                        c0404 = float.Parse(split3[2]) / monthCount;
                        bjxc0401 = c0401.ToString();
                        bjxc0402 = c0404.ToString();
                        // The last three fields go crosswise: field 4 goes to BJXC0401, field 5 to
                        // BJXC0402 and field 3 to C0414.
                        c0414 = split3[4].ToString().Replace("'", "''");
                        obbevikA00 = split3[5].ToString().Replace("'", "''");
                        obbevikPK = split3[3].ToString().Replace("'", "''");

                        ArrayList sqlList = new ArrayList();

                        InfosetData SetData = new InfosetData();
                        // This starting ID is raised by one for each month row built, whether that
                        // row is later inserted or updated.
                        iIDValue = SetData.Get_IDValue("C04", a01_id);

                        mothsToSql = "";
                        //如果是插入多个月的数据，:此时将缴费时间存起来，以备判断：（如：交2个月的缴费数据，然而A1;A2已咋存在，则需要将添加的A1;A2的数据的覆盖）
                        for (int i = 0; i < split2.Length; i++)
                        {
                            yearDateAndMonth = System.DateTime.DaysInMonth(int.Parse(yearandmonth), int.Parse(split2[i]))
                                .ToString();
                            if (yearDateAndMonth.Length == 1)
                            {
                                yearDateAndMonth = "0" + yearDateAndMonth;
                            }
                            // Despite its name, endday is the month padded to two digits, so month
                            // 3 gives c0407 as year-03-01 and c0411 as year-03-31.
                            if (split2[i].ToString().Length == 1)
                            {
                                endday = "0" + split2[i].ToString();
                            }
                            else
                            {
                                endday = split2[i].ToString();
                            }
                            c0407 = yearandmonth + "-" + endday + "-01";
                            c0411 = yearandmonth + "-" + endday + "-" + yearDateAndMonth;
                            // The year and month of C0407 are compared as unpadded text against
                            // the year followed by the month as sent. Month 3 therefore matches,
                            // but a month sent as '03' would not find the existing row.
                            sqlst = " where A00 = '" + a01_id + "' and (cast(year(c0407) as varchar(4)) + " +
                                    "      cast(month(c0407) as varchar(4)) = '" +
                                    yearandmonth + split2[i].ToString() + "')";
                            // If the month row exists, only the amounts and the three extra fields
                            // change, and its ID and RecordID stay. Otherwise a row is inserted
                            // with a fresh GUID as its RecordID.
                            sql = "if exists(select A00 from C04 " + sqlst + ")";
                            sql = sql + " update dbo.C04  set C0401 = convert(money ,'" + bjxc0401 +
                                  "'), BJXC0404 = convert(money, '" + bjxc0402 + "'), BJXC0401 = '" + c0414 +
                                  "', BJXC0402 = '" + obbevikA00 + "', C0414 = '" + obbevikPK + "'" + sqlst;
                            sql = sql + " else ";

                            string guid = Guid.NewGuid().ToString();
                            sql = sql + " insert into C04 (A00,ID,RecordID,C0401,BJXC0404,C0407,C0411,C0414,BJXC0401,BJXC0402) values ('" +
                                  a01_id + "'," + iIDValue.ToString() + ",'" + guid + "',convert(money,'" + bjxc0401 +
                                  "'),convert(money,'" + bjxc0402 + "'),'" + c0407 + "','" + c0411 + "','" + obbevikPK +
                                  "','" + c0414 + "','" + obbevikA00 + "')";

                            iIDValue++;
                            sqlList.Add(sql);
                            //如果该条数据已经存在则需要将以往的数据作为这一次的recordID
                            DataTable recordIDValue =
                                DataSource.ExecuteQuery("select A00 from C04 " + sqlst);

                            //避免没有数据的情况
                            if (recordIDValue.Rows.Count > 0)
                            {
                                recordIDValue =
                                    DataSource.ExecuteQuery("select recordid from c04 " +
                                                                               sqlst);

                                guid = recordIDValue.Rows[0]["recordid"].ToString();
                            }
                            // recordID and obbevikPrimryTableName grow over all people and all
                            // months. mothsToSql is reset per person and ends with one 'c04,' per
                            // month.
                            recordID = recordID + guid + ",";
                            mothsToSql += "c04,";
                            obbevikPrimryTableName += a01_id + ",";
                        }
                        if (sqlList.Count > 0)
                        {
                            // SYNC04 runs only after all of this person's month statements have
                            // executed.
                            DataSource.ExecuteNonQueryLst(ref  sqlList);
                            sql = "execute SYNC04 @A00 ='" + a01_id + "'";
                            DataSource.ExecuteNonQuery(sql);
                            obbevikProcedures[j] = "SYNC04 @A00 ='" + a01_id + "'";
                        }
                    }
                }
                SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] htypes =
                    new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[monthCount+1];

                for (int i = 0; i < monthCount+1; i++)
                {
                    htypes[i] = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Update;
                }
                string zisbindTable = "";
                zisbindTable = "a01" + "," + mothsToSql;
                string[] ObbevikRecordID = new string[monthCount+1];
                //截去最后一个逗号
                obbevikPrimryTableName = SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(obbevikPrimryTableName, ",");
                zisbindTable = SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(zisbindTable, ",");
                //第一个表传A00 的值，第二个表传Recordid的值
                ObbevikRecordID[0] = obbevikPrimryTableName;
                recordID = SolraDex.DXA.Adapter.JalviRex.CommonsMethod.GetLastSignDelete(recordID, ",");

                for (int i = 1; i < ObbevikRecordID.Length;i++ )
                {
                    ObbevikRecordID[i] = recordID;
                }
                // The last argument scales with the months: 22 for one month, 44 for two.
                ObbevikCommon.obbevik(ObbevikRecordID, zisbindTable, obbevikProcedures, htypes,(22*monthCount));
            }
            return mapping.FindForward("success");
        }
    }
}
