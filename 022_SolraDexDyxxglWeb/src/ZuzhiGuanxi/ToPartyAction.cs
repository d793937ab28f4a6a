/*
 * Returns reduced persons to the party member store. For each id in the Infomation parameter it
 * resets status rows in A01, C02, C03 and A39 and runs SYNC03; when an fssm database exists, it
 * also copies basic data into fssm's SMA01. After the loop, a NodeRule result for the whole id
 * list is handed to DoObbevik for five table entries. Log text builds up in the static
 * Person.Person.strLogNewdygk and is written and cleared at the end only when it matches the
 * expected pattern.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using System.Data.SqlClient;
using System.Collections;
using SolraDex.ezWeb.Log;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.DXA.Adapter.JalviRex;
using System.Configuration;
using System.Text.RegularExpressions;
using SolraDex.DXA.Adapter.JalviRex.DYGL;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;
using Person = SolraDex.Dyxxgl.Data.Person;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class ToPartyAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strA00 = "";
            string strA00Total = "";
            string strC0431 = "";
            string strC0434 = "";
            string strC0437 = "";
            string strC0436 = "";
            string strC0411 = "";
            string strUrlinformation = "";
            //业务减员和状态减员调用子集同步.
            string strZJZTLst = "";
            string conStrLgc = "";


            // Segments are colon-separated and only the first comma part of each is used as the
            // id; quotes are doubled for SQL, while strA00Total keeps the raw value.
            strUrlinformation = request["Infomation"] ?? "";//获取URL里面的字符串.
            if (strUrlinformation != "")
            {
                string[] strInformationall = strUrlinformation.Split(':');
                for (int i = 0; i < strInformationall.Length; i++)
                {
                    if (strInformationall[i] != "")
                    {
                        string[] strInformation = strInformationall[i].Split(',');
                        // The date is everything before the first space of today's
                        // culture-formatted date-time, used only in the log text.
                        string str = System.DateTime.Today.ToString();//获取系统当前时间.
                        string[] date = str.Split(' ');//分割成年月日格式的日期.

                        strA00 = strInformation[0].ToString().Replace("'", "''");//把截取的0位的A00信息赋给变量.
                        strA00Total = strA00Total + strInformation[0].ToString() + ",";//拼接所有的TAG_VALUE值信息.

                        DataTable dt_LGCinfo;//获取人员姓名.
                        conStrLgc = "select A0101 as 积极分子名 from A01 where A00='" + strA00 + "'";
                        dt_LGCinfo = DataSource.ExecuteQuery(conStrLgc);
                        // Appends to a static field, so text from earlier ids adds up until it is
                        // logged and reset at the end of Execute.
                        Person.Person.strLogNewdygk = Person.Person.strLogNewdygk + "减员人员还原到党员库:" + CodeSimple.getLogStringByDataTable(dt_LGCinfo, 0) + "人员ID," + strA00 + ";归库时间," + date[0].ToString() + ";";
                        ArrayList sqlLst = new ArrayList();

                        //整理工作历程
                        string querySmodb = @"select * from master.sys.databases where  name ='fssm'";
                        // The fssm copy happens only when a database with that name exists on the
                        // server and the person has an a37 row with a3799 = 1, which supplies
                        // MobileID from a3707c. An a01 row for the id is assumed to exist. The new
                        // SMA01 row gets a fresh newid() key, pindex 1 and status P1.
                        DataTable  dt= DataSource.ExecuteQuery(querySmodb);

                        if (dt.Rows.Count > 0)
                        {
                            string selectSql = @"select top 1 * from a01 where a00 ='{0}'";
                            selectSql = string.Format(selectSql, strA00);
                            DataTable dta01 = DataSource.ExecuteQuery(selectSql);
                            string strGzlc = @"SELECT  top 1 * FROM dbo.a37 WHERE A00='{0}' and a3799=1";//工作历程表.
                            strGzlc = string.Format(strGzlc, strA00);
                            DataTable dtGzlc = DataSource.ExecuteQuery(strGzlc);
                            if (dtGzlc.Rows.Count > 0)
                            {
                                string insertA01 = @"INSERT INTO [fssm].[dbo].[SMA01] (A00,A0101,A0102,A0104,MobileID,bjxa0112,pindex,BJXA0111)";

                                insertA01 = insertA01 + @"values (newid(),'{0}','{1}','{2}','{3}','{4}','1','P1')";
                                insertA01 = string.Format(insertA01, dta01.Rows[0]["A0101"].ToString().Replace("'", "''"), dta01.Rows[0]["A0102"].ToString().Replace("'", "''"), dta01.Rows[0]["A0104"].ToString().Replace("'", "''"), dtGzlc.Rows[0]["a3707c"].ToString().Replace("'", "''"), dta01.Rows[0]["BJXA0112"].ToString().Replace("'", "''"));
                                DataSource.ExecuteNonQuery(insertA01);
                            }
                        }

                            // Statements are batched per id and run in list order: A01 status P1,
                            // then C02 cleared with C0234 '1', then C0234 set to '2' only where
                            // A0141 is '02'. That conditional update must stay after the upsert to
                            // take effect.
                            string sql1 = @"update dbo.A01 set BJXA0111 = 'P1'  where A00 = '" + strA00 + "'";
                            sqlLst.Add(sql1);
                            sql1 = @"if exists(select A00 from C02 where A00='" + strA00 + "')";
                            sql1 = sql1 + @" update dbo.C02  set C0221 = null , C0224 = '', C0227 = '', C0231 = '', C0234 = '1' WHERE A00 = '" + strA00 + "'";
                            sql1 = sql1 + @" else ";
                            sql1 = sql1 + @" insert into C02 (A00,C0221,C0224,C0227,C0231,C0234) values  ('" + strA00 + "',null,'','','','1') ";
                            sqlLst.Add(sql1);
                            sql1 = @" update dbo.C02 set C0234 = '2',C0218 = ''  from A01 WHERE A01.A00 = C02.A00 and C02.A00 = '" + strA00 + "' and A01.A0141 = '02'";
                            sqlLst.Add(sql1);
                            // Removes the person's C03 rows with the three listed C0321 codes and
                            // clears the A39 flags before SYNC03 runs.
                            sql1 = @"Delete from C03 where C0321 in ('003','004','005') and A00 = '" + strA00 + "'";
                            sqlLst.Add(sql1);
                            sql1 = @"update A39  set A3954 = 0,BJXA3901 = null where A00 = '" + strA00 + "'";
                            sqlLst.Add(sql1);

                            sql1 = @"Execute SYNC03 '" + strA00 + "'";
                            // Each id adds one "SYNC03 'id'" entry; the comma appended after every
                            // id separates entries for the strZjzt split below.
                            strZJZTLst = strZJZTLst + "SYNC03 '" + strA00 + "'";
                            sqlLst.Add(sql1);
                            if (sqlLst.Count > 0)
                            {
                                DataSource.ExecuteNonQueryLst(ref sqlLst);
                            }
                        strC0431 = strC0431 + strA00 + ",";
                        strZJZTLst = strZJZTLst + ",";
                    }
                }

                try
                {
                    // GetLastSignDelete drops the trailing comma, so ids a and b give the list
                    // "a,b" that NodeRule receives.
                    strC0431 = CommonsMethod.GetLastSignDelete(strC0431, ",");//调用该方法过滤最后一位为符号串.
                    strZJZTLst = CommonsMethod.GetLastSignDelete(strZJZTLst, ",");

                    string[] strC0431_2 = new string[5] { strC0431, strC0431, strC0431, strC0431, strC0431 };
                    // The five table entries line up by position with the five copies of the
                    // NodeRule result and the five handle types. The fourth entry (C03) uses
                    // NodeRule and the rest use Learn2Logic.
                    string strZdxlbs = "a01,c02,C02,C03,A39";
                    strZJZTLst = CommonsMethod.GetLastSignDelete(strZJZTLst, ",");//调用该方法过滤最后一位为符号串.
                    string[] strZjzt = strZJZTLst.Split(',');

                    // These static settings are assigned before NodeRule and DoObbevik run.
                    AppVariable.conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
                    AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
                    AppVariable.PicPath = ezWeb.Constant.AppPath + "照片";

                    NodeRule nodeRule1 = new NodeRule(strC0431, "a01", EnumCommon.HandleTypes.NodeRule);
                    // 版本校验
                    nodeRule1.CheckRuleVersion = true;

                    string resultStatus = nodeRule1.GetResult();
                    string[] resultstr = { resultStatus, resultStatus, resultStatus, resultStatus, resultStatus };

                    SolraDex.Dyxxgl.Data.Common.ObbevikCommon.DoObbevik(resultstr, strZdxlbs, strZjzt, new EnumCommon.HandleTypes[] { 
                        EnumCommon.HandleTypes.Learn2Logic, EnumCommon.HandleTypes.Learn2Logic, 
                        EnumCommon.HandleTypes.Learn2Logic, EnumCommon.HandleTypes.NodeRule, 
                        EnumCommon.HandleTypes.Learn2Logic }, false);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }

            IevLog log = LogManage.getLogger(typeof(ToPartyAction));
            DataOpType dataOpType = DataOpType.Modify;
            // The text must hold a comma followed by a word character and a later semicolon; the
            // log line built per id, ending "人员ID,x;", satisfies it.
            Regex regex = new Regex(",\\b.*;");
            //由于字符串带,故特做此判断
            if (regex.IsMatch(Person.Person.strLogNewdygk)&&Person.Person.strLogNewdygk!="")
            {
                // After logging, both static strings are cleared so the next request starts empty;
                // when the pattern does not match they keep their text.
                log.DataModify(Person.Person.strLogNewdygk, Person.Person.strLogOlddygk, "a01,C02,C03,A39", dataOpType, strA00Total);
                Person.Person.strLogNewdygk = "";
                Person.Person.strLogOlddygk = "";
            }
            return mapping.FindForward("success");
        }

    }
}
