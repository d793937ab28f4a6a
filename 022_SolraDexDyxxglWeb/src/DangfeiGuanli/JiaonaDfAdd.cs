/*
 * Saves dues payments for several people over one or more months of one year. YearAndMonth holds
 * year:months, with months comma-separated, and Infomation holds colon-separated rows of
 * comma-separated fields. For each person and month it builds an update-or-insert statement on C04
 * and runs them as a batch, then calls SYNC04 for that person. At the end it passes the collected
 * A00 ids, RecordIDs and table names to ObbevikCommon.obbevik, with every handle type set to
 * Delete. Each amount is split evenly across the months.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.DXA.Adapter.JalviRex;
using System.Data;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;
using InfoMationAction = SolraDex.Dyxxgl.Data.InfoMationAction;

namespace SolraDex.Dyxxgl.Web.DangfeiGuanli
{
    class JiaonaDfAdd : Action
    {
        #region IController 成员

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // sql is used here to collect A00 ids, one per person-month, and does not hold a
            // statement.
            string sql = "", scrp;
            // The next ID for the current person's C04 rows. It starts from Get_IDValue and goes
            // up once per month.
            int idvalue = 1;
            //人员信息
            string a00 = "";
            string c0401 = "";
            string c0404 = "";
            string c0407 = "";
            float money;
            float money1;
            //缴纳时间
            string c0407_eve = "";
            string c0407_last = "";
            //其他信息
            string c0411 = "";
            string bjxc0401 = "";
            string bjxc0402 = "";
            string c0414 = "";

            //月份信息
            string year = "";
            string mouth = "";
            string time = "";//存放月份
            // The number of months being paid; every amount is divided by it.
            int zhoqi = 1;//缴纳费用跨越的月份数

            string year_month = request["YearAndMonth"] != null ? request["YearAndMonth"].ToString() : "";
            //跨月份字符串
            string information = request["Infomation"] != null ? request["Infomation"].ToString() : "";
            // Nothing is written unless both parameters are present.
            if ((information != "") && (year_month != ""))
            {
                // For example, YearAndMonth "year:3,4" gives months {3,4} and zhoqi 2. Each
                // Infomation row reads A00,C0401 total,C0404 total,C0414,BJXC0401,BJXC0402. Empty
                // rows, such as the one after a trailing colon, are skipped.
                string[] hang = information.Split(':');
                string[] yearandmonth = year_month.Split(':');
                year = yearandmonth[0].ToString();
                mouth = yearandmonth[1].ToString();
                string[] months = mouth.Split(',');//跨月缴纳
                zhoqi = months.Length;
                string sqlbew = "";//用于存储记录ID
                string tables = "";//用于存储信息集名称
                
                #region  //增加同步处理节点功能
                // One handle type per table name sent at the end: a01 plus one for each month.
                EnumCommon.HandleTypes[] jevList = new EnumCommon.HandleTypes[zhoqi + 1];
                // Indexed by row position. Rows that are skipped keep a null entry.
                string[] NodeList = new string[hang.Length];

                #endregion //增加同步处理节点功能


                for (int i = 0; i < hang.Length; i++)
                {
                    if (hang[i] != "")
                    {
                        string[] lie = hang[i].Split(',');
                        // Despite its name, c0404 holds the person's A00 id, not a C0404 amount.
                        c0404 = lie[0].ToString().Replace("'", "''");
                        // Each total is divided by the month count; for example, 120 over 3 months
                        // stores 40 per month. The float values enter the SQL as text through
                        // ToString.
                        money1 = float.Parse(lie[1]) / zhoqi;
                        money = float.Parse(lie[2]) / zhoqi;
                        c0401 = money1.ToString();
                        c0411 = money.ToString();
                        bjxc0401 = lie[4].ToString().Replace("'", "''");
                        bjxc0402 = lie[5].ToString().Replace("'", "''");
                        c0414 = lie[3].ToString().Replace("'", "''");
                        ArrayList b = new ArrayList();
                        InfoMationAction.InfosetData idValue = new InfoMationAction.InfosetData();
                        idvalue = idValue.Get_IDValue("C04", c0404);
                        // Reset for each person, so after the loop it lists only the last person's
                        // months. Its entry count still matches the zhoqi + 1 slots built later.
                        tables = "";
                        for (int j = 0; j < months.Length; j++)
                        {
                            // The number of days in the month, padded to two digits. For example,
                            // February in a leap year gives 29, so the record spans year-02-01 to
                            // year-02-29.
                            string day = DateTime.DaysInMonth(int.Parse(year), int.Parse(months[j])).ToString();
                            if (day.Length == 1)
                            {
                                day = "0" + day;
                            }
                            if (months[j].ToString().Length == 1)
                            {
                                mouth = "0" + months[j].ToString();
                            }
                            else
                            {
                                mouth = months[j].ToString();
                            }
                            c0407_eve = year + "-" + mouth + "-" + "01";//缴纳党费的起始日期
                            c0407_last = year + "-" + mouth + "-" + day;//缴纳党费的截止日期
                            // Finds an existing record by joining year and month without padding,
                            // so month 3 is compared against year followed by "3". This is why the
                            // unpadded months[j] is used here rather than mouth.
                            string qzy = " where A00 = '" + c0404 + "' and (cast(year(c0407) as varchar(4)) +       cast(month(c0407) as varchar(4)) = '" + year + months[j].ToString() + "')";
                            // Updates the matching row's amounts and texts. Otherwise it inserts a
                            // new row with a new GUID RecordID, with the month's first day in
                            // C0407 and its last day in C0411.
                            string qz = "if exists(select A00 from C04 " + qzy + ")";
                            qz += " update dbo.C04  set C0401 = convert(money ,'" + c0401 + "'), C0404 = convert(money, '" + c0411 + "'), " +
                                "BJXC0401 = '" + bjxc0401 + "', BJXC0402 = '" + bjxc0402 + "', C0414 = '" + c0414 + "'" + qzy;

                            qz += " else ";
                            string yi_ji = System.Guid.NewGuid().ToString();
                            qz += " insert into C04 (A00,ID,RecordID,C0401,C0404,C0407,C0411,C0414,BJXC0401,BJXC0402) "
                                + "values ('" + c0404 + "'," + idvalue.ToString() + ",'" + yi_ji + "',convert(money,'" + c0401 + "'),convert(money,'" + c0411 + "')" + ",'" + c0407_eve + "','" + c0407_last + "','" + c0414 + "','" + bjxc0401 + "','" + bjxc0402 + "')";

                            // The ID goes up for every month, whether the statement will insert or
                            // update.
                            idvalue = idvalue + 1;
                            b.Add(qz);
                            // Runs before the batch. For an existing record, its RecordID replaces
                            // the new GUID; for a new row, the GUID above is the one the insert
                            // writes. Either way, sqlbew lists the RecordIDs actually stored.
                            DataTable dt1 = DataSource.ExecuteQuery("select A00 from C04 " + qzy);
                            if (dt1.Rows.Count > 0)
                            {
                                dt1 = DataSource.ExecuteQuery("select recordid from c04 " + qzy);
                                yi_ji = dt1.Rows[0]["recordid"].ToString();
                            }
                            sqlbew += yi_ji + ",";
                            tables += "c04,";
                            sql += c0404 + ",";
                        }
                        if (b.Count > 0)
                        {
                            // The person's month statements run together, and SYNC04 is executed
                            // only after them. NodeList keeps the same procedure call text at this
                            // row's index for obbevik.
                            DataSource.ExecuteNonQueryLst(ref b);
                            scrp = "execute SYNC04 @A00 ='" + c0404 + "'";
                            DataSource.ExecuteNonQuery(scrp);
                            NodeList.SetValue("SYNC04 @A00 ='" + c0404 + "'", i);
                        }
                       
                    }
                    
                }
                //处理节点 默认 先删除所有的节点，再添加第一个节点
                for (int i = 0; i <zhoqi+1; i++)
                {
                    jevList[i] = EnumCommon.HandleTypes.Delete;
                }
                string inpstr = "";
                inpstr = "a01," + tables;
                string[] destIds = new string[zhoqi+1];
                // The comma-joined lists go through GetLastSignDelete before use. destIds[0] holds
                // every A00 id, repeated once per month, and every later slot holds the same full
                // RecordID list.
                sql = CommonsMethod.GetLastSignDelete(sql, ",");
                inpstr = CommonsMethod.GetLastSignDelete(inpstr, ",");
                destIds[0] = sql;//A00主键；
                sqlbew = CommonsMethod.GetLastSignDelete(sqlbew, ",");
                for (int i = 1; i < destIds.Length; i++)
                {
                    destIds[i] = sqlbew;//RecordID主键存储起来
                }
                ObbevikCommon.obbevik(destIds, inpstr, NodeList, jevList, 11 * zhoqi);  
            }
            
            // Forwards to success whether or not anything was written.
            return mapping.FindForward("success");
        }

        #endregion
    }

}
