/*
 * Handles a batch of people passed in "Infomation" as colon-separated records, each of the form
 * "A00;C0221;C0224;C0227;C0231". For each record it flags A01, upserts C02, inserts a C03 row with
 * a GUID RecordID and runs SYNC03; both the C02 type and the C03 class depend on whether C0231 is
 * "261". Each record's statements run as their own batch and are then broadcast with DoObbevik. A
 * database error is put into the context as "errInfo" instead of stopping the loop. After the
 * loop, the log text accumulated in Person.strLogNewOutParty is written once, keyed by the
 * collected A00 ids.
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
    class DangyuanchudangAction : SolraDex.ezWeb.Controller.Action
    {
        


        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sql;
            string A0000 = "";
           
       
            string C0221 = "";  
            string C0224 = "";  
            string C0227 = ""; 
            string C0231 = "";  
            string myA0000 = string.Empty;
            
            #region 新增加的出党记录
            string mystrInfo = "";
            string mystrA0000 = "";//记录新的这里新添加的记录 A0000
            string mystrMsgAllotInfo = ""; //记录新生成的msg分发的功能
            // Three tables are touched per record, so handTypes reserves three slots for each
            // record, starting at i * itotal.
            int itotal = 3; //操作的次数
            string sqlUpdate = "";
            #endregion 新增加的出党记录
            
            string Infomation = (request["Infomation"] ?? "").ToString();
            if (Infomation != "")
            {
                // Each non-empty segment needs at least five ";" parts, or indexing split1 throws.
                string[] splitStr1 = Infomation.Split(':');
                string[] msg = new string[splitStr1.Length];
                // msg and handTypes are sized for every segment, empty ones included, and the
                // slots of empty segments keep their default values.
                SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] handTypes = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[splitStr1.Length * itotal];

                for (int i = 0; i < splitStr1.Length; i++)
                {
                    if (splitStr1[i] != "")
                    {
                        string[] split1 = splitStr1[i].Split(';'); //从C02表添加数据，从A01表修改数据.

                        A0000 = split1[0].ToString().Replace("'", "''"); //A00 ID
                        // mystrInfo collects "id," for each record and is passed as the key list
                        // when the log is written after the loop.
                        mystrInfo = mystrInfo + A0000 + ","; //记录记录了A00，用于录入日志信息
                        C0221 = split1[1].ToString().Replace("'", "''");
                        C0224 = split1[2].ToString().Replace("'", "''");
                        C0227 = split1[3].ToString().Replace("'", "''");
                        C0231 = split1[4].ToString().Replace("'", "''");

                        string strSql = "select A0101 as 党员名 from A01 where A00='" + A0000 + "'";
                        DataTable dtLog = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(strSql);
                        // This appends to a static Person field, so the log text for all records
                        // accumulates until it is written at the end.
                        SolraDex.Dyxxgl.Data.Person.Person.strLogNewOutParty = SolraDex.Dyxxgl.Data.Person.Person.strLogNewOutParty + "党员出党:" + CodeSimple.getLogStringByDataTable(dtLog, 0) + "人员ID," + A0000 + ";出党日期," + C0221 + ";出党原因," + C0227 + ";";

                        ArrayList OptArray = new ArrayList();
                        #region 修改 A01

                        sql = "update dbo.A01 set BJXA0111 = 'P3'  where A00='" + A0000 + "'";
                        OptArray.Add(sql);

                        #endregion

                        #region 修改或插入到 C02
                        // The same C0231 test picks both C0234 here and the C03 class below, so
                        // the two stay in step: "261" gives "4" and "004", and any other value
                        // gives "3" and "003".
                        string outType = "3";
                        if (C0231 == "261")
                        {
                            outType = "4";
                        }

                        sql = @"
                        IF EXISTS(SELECT A00 FROM C02 WHERE A00 = '{0}')
                            UPDATE dbo.C02  SET C0221 = '{1}', C0224 = '{2}', C0227 = '{3}', C0231 = '{4}', C0234 = '{5}' WHERE A00 = '{0}'
                        ELSE 
	                        INSERT INTO C02 (A00,C0221,C0224,C0227,C0231,C0234) VALUES ('{0}','{1}','{2}','{3}','{4}','{5}')";

                        // {0} is used twice, once for the existence test and once for the UPDATE
                        // filter, so A0000 only needs passing once.
                        sql = string.Format(sql, A0000, C0221, C0224, C0227, C0231, outType);
                        OptArray.Add(sql);
                        #endregion
                        #region 修改或插入到 C03
                        //出党记录操作
                        int colInfoSet = 1;
                        SolraDex.Dyxxgl.Data.InfoMationAction.InfosetData data = new Dyxxgl.Data.InfoMationAction.InfosetData();
                        colInfoSet = data.Get_IDValue("C03", A0000);

                        mystrA0000 = System.Guid.NewGuid().ToString();//记录新的这里新添加的记录 A0000
                        string mClass = "003";
                        if (C0231 == "261")
                        {
                            mClass = "004";
                        }
                        // C0221 goes into C0317 unchanged, with no time of day appended.
                        sql = "insert into C03 (RecordID,A00,ID,C0317,C0321,C0322,C0399) values " +
                                        " ('" + mystrA0000 + "' ,'" + A0000 + "'," + colInfoSet.ToString() + ",'" + C0221 + "','" + mClass + "','1',1)";
                        OptArray.Add(sql);

                        sql = "Execute SYNC03 '" + A0000 + "'";
                        OptArray.Add(sql);
                        #endregion



                        if (OptArray.Count > 0)
                        {
                            for (int j = 0; j < OptArray.Count; j++)
                            {
                                myA0000 = myA0000 + OptArray[j] + ";\n";
                                
                            }
                            // An error does not stop processing. The broadcast below still runs
                            // for this record, and its log text stays queued.
                            try
                            {
                                SolraDex.Dyxxgl.Data.DataSource.ExecuteNonQuery(myA0000);
                            }
                            catch (Exception ex)
                            {
                                string strs = ex.Message;
                                form.Ctx.Put("errInfo", strs);
                            }
                            // Clearing the batch stops the next record from re-running this
                            // record's statements.
                            myA0000 = "";
                            #region 消息分发
                            // These accumulators grow with every record. After two records,
                            // sqlUpdate reads "a01,c02,c03,a01,c02,c03,".
                            mystrMsgAllotInfo = mystrMsgAllotInfo + A0000 + "," + A0000 + "," + mystrA0000 + ",";
                            sqlUpdate += "a01,c02,c03,";
                            // Slot i of msg holds this record's SYNC03 call, and handTypes fills
                            // three slots per record; for example, record 1 uses slots 3, 4 and 5.
                            msg.SetValue("SYNC03 '" + A0000 + "'", i);
                            handTypes[i * itotal + 0] = HandleTypes.CalculateDB;
                            handTypes[i * itotal + 1] = HandleTypes.CalculateDB;
                            handTypes[i * itotal + 2] = HandleTypes.Database;

                            #endregion
                        }

                        mystrMsgAllotInfo = CommonsMethod.GetLastSignDelete(mystrMsgAllotInfo, ",");
                        // DoObbevik runs once per record inside the loop. It gets this record's id
                        // twice and its new GUID, together with sqlUpdate, msg and handTypes as
                        // accumulated so far.
                        ObbevikCommon.DoObbevik(new string[] { A0000, A0000, mystrA0000 }, sqlUpdate, msg, handTypes, true);
                    }
                }

                DataOpType opTypeDel = DataOpType.MODIFY;
                IevLog logDel = LogManage.getLogger(typeof(DangyuanchudangAction));

                // This is the same check as in the other actions: a comma, a word boundary and
                // later a semicolon, which "人员ID,<id>;" satisfies.
                Regex matchDeleteInfo = new Regex(@",\b.*;");
                if (matchDeleteInfo.IsMatch(Person.strLogNewOutParty) && Person.strLogNewOutParty != "")
                {
                    logDel.DataModify(Person.strLogNewOutParty, Person.strLogOldOutParty, "A01,C02,C03", opTypeDel, mystrInfo);
                    Person.strLogNewOutParty = "";
                    Person.strLogOldOutParty = "";
                }

            }
            return mapping.FindForward("success");
        }
    }
}
