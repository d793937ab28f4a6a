/*
 * Marks a batch of people as probationary members by writing their dates and flags into C01, C02
 * and A01, then syncs them outward. Execute splits the URL-encoded "arr" request value into one
 * comma-separated record per person. For each record it builds eight SQL statements and runs them
 * together through DataSource.ExecuteNonQueryLst. Each record also appends text to the static
 * Person.Person.strLogNewybdy, which is written to the data log and cleared once it matches a
 * pattern. After all records, the collected IDs go to ObbevikCommon.obbevikWithPerson for tables
 * a01, c01 and c02.
 */
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Util;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using HandleTypes = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes;
using Person = SolraDex.Dyxxgl.Data.Person;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;
namespace SolraDex.Dyxxgl.Web.ApplyPerson
{
    class LwybdyAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sql,sql1;
            DataTable dt = null;
            string personID = "";
            string strSqlName = "";
            DataTable dt1;
            DataOpType type;
            string strC0127 = "", strC0128A = "", strC0128B = "", strC0204 = "", strC0187 = "";
            string strBJXC0206 = "", strBJXC0207 = "", strBJXC0203 = "", strBJXC0208 = "", strBJXC0209 = "", strBJXC0210 = "";
            
            // The "arr" parameter is required. Records are separated by '@', and replacing "@,"
            // with "@" drops the comma after each separator; e.g. "p1,...@,p2,...@" becomes
            // "p1,...@p2,...@", which splits into two records and a trailing empty element that
            // the loop skips.
            string s1 = HttpUtility.UrlDecode(request["arr"]);
            s1 = s1.Replace("@,", "@");
            string[] strSetAry = s1.Split('@');
            string strArrA00 = "";
            string strTblView = "";
            string strTblName = "";
            int fieldNum = 7;
            string[] strField = new string[0];
            // Seven slots per record, one for each table entry added to strTblName, so record i
            // owns indexes i*7 through i*7+6.
            HandleTypes[] types = new HandleTypes[(strSetAry.Length - 1) * fieldNum];
            
            for (int i = 0; i < strSetAry.Length - 1; i++)
            {
                // Each record needs at least 12 fields: the person ID, five values at 1 to 5 and
                // six yes/no flags at 6 to 11; a shorter record throws IndexOutOfRangeException.
                string[] strRow = strSetAry[i].Split(',');
                ArrayList sqlList = new ArrayList();//新建一个数组列表

                //获取人员ID
                personID = strRow[0];
                strArrA00 += strRow[0] + ",";
                strC0127 = strRow[1];
                strC0204 = strRow[2];
                strC0187 = strRow[3];
                strC0128A = strRow[4];
                strC0128B = strRow[5];

                strSqlName = "select A0101 as 预备党员名 from A01 where A00='" + SqlText(personID) + "'";
                dt1 = DataSource.ExecuteQuery(strSqlName);
                // Appends to a static string shared across requests, so the text stays until the
                // logging block below clears it.
                Person.Person.strLogNewybdy += "确定预备党员:" + CodeSimple.getLogStringByDataTable(dt1, 0) + "人员ID," + personID + ";支部大会通过日期," + strC0127 + ";批准入党日期," + strC0187 + ";";

                // Only the exact text "是" gives 1; anything else, including an empty field, gives
                // 0, which is then written unquoted as a number.
                strBJXC0206 = strRow[6].ToString() == "是" ? "1" : "0";
                strBJXC0207 = strRow[7].ToString() == "是" ? "1" : "0";
                strBJXC0203 = strRow[8].ToString() == "是" ? "1" : "0";
                strBJXC0208 = strRow[9].ToString() == "是" ? "1" : "0";
                strBJXC0209 = strRow[10].ToString() == "是" ? "1" : "0";
                strBJXC0210 = strRow[11].ToString() == "是" ? "1" : "0";

                //C01表人员字段信息更新或插入
                sql = "if exists(select A00 from C01 where A00 = '" + SqlText(personID) + "')";
                // Update-or-insert in one T-SQL batch: the existing C01 row is updated if there is
                // one, otherwise a row is inserted.
                sql += " update C01 set c01.C0127 = '" + SqlText(strC0127) + "', C0187 = '" + SqlText(strC0187) + "', C0128A = '" + SqlText(strC0128A) + "', C0128B = '" + SqlText(strC0128B) + "' where a00 = '" + SqlText(personID) + "'";
                sql += " else ";
                sql += " insert into C01 (A00,C0127,C0128A,C0128B,C0187) values  ('" + SqlText(personID) + "','" + SqlText(strC0127) + "','" + SqlText(strC0128A) + "','" + SqlText(strC0128B) + "','" + SqlText(strC0187) + "') ";

                //添加sql语句到数组列表中
                sqlList.Add(sql);

                //C01表中党组织名称更新
                sql = "update C01 set C0131 = PartyMana.DmCpt from A01,C01,PartyMana where A01.A00 = C01.A00 and A01.BJXA0112 = PartyMana.DmCod and A01.A00 = '" + SqlText(personID) + "'";
                sqlList.Add(sql);

                //得到学历代码
                sql1 = "select a0151 from a01 where a00='" + SqlText(personID) + "'";
                // The first row's a0151 value fills BJXC0217 in the insert branch below, so the
                // person must already have an A01 row.
                dt = DataSource.ExecuteQuery(sql1);

                //C02表人员字段信息更新或插入
                sql = "if exists(select A00 from C02 where A00 = '" + SqlText(personID) + "')";
                // The update branch reads BJXC0217 through its own subquery on A01 rather than
                // from the value fetched above.
                sql += " update C02 set C0201 = '" + SqlText(strC0127) + "', c02.C0204 = '" + SqlText(strC0204) + "', C0207 = '" + SqlText(strC0187) + "', BJXC0206 = " + strBJXC0206 + ", BJXC0207 = " + strBJXC0207 + ", BJXC0203 = " + strBJXC0203 + ", BJXC0208 = " + strBJXC0208 + ", BJXC0209 = " + strBJXC0209 + ", BJXC0210 = " + strBJXC0210 + ", BJXC0211 = 1, C0211 = '111',C0234 = '2', BJXC0217 = (select a0151 from a01 where a00= '" + SqlText(personID) + "') where c02.a00 = '" + SqlText(personID) + "'";
                sql += " else ";
                sql += " insert into C02 (A00,C0201,C0204,C0207,BJXC0206,BJXC0207,BJXC0203,BJXC0208,BJXC0209,BJXC0210,BJXC0211,C0211,C0234,BJXC0217) values ('" + SqlText(personID) + "','" + SqlText(strC0127) + "','" + SqlText(strC0204) + "','" + SqlText(strC0187) + "',"
                    + strBJXC0206 + "," + strBJXC0207 + "," + strBJXC0203 + "," + strBJXC0208 + "," + strBJXC0209 + "," + strBJXC0210 + ",'1','111','2','" + SqlText(dt.Rows[0].ItemArray[0].ToString()) + "') ";
                sqlList.Add(sql);

                //更新C02表中标识学员信息
                sql = "update C02 set BJXC0205 = A39.A3944, BJXC0212 = A01.BJXA0101, BJXC0213 = A39.A3941  from A01,C01,A39 " 
                    + "where A01.A00 = C02.A00 and A01.A00 = A39.A00 and A01.A00 = '" + SqlText(personID) + "'";
                sqlList.Add(sql);

                //更新C02表中的BJXC0204学制
                sql = "update C02 set BJXC0204 = BJJA08.BJJA0801 from C02,BJJA08 where C02.A00 = BJJA08.A00 and BJJA08.BJJA0812 = 1 and C02.A00 = '" + SqlText(personID) + "'";
                sqlList.Add(sql);
                
                //更新C02表中的专业
                sql = "update C02 set BJXC0214 = A06.A0601 from C02,A06 where C02.A00 = A06.A00 and A06.A0614 = 1 and C02.A00 = '" + SqlText(personID) + "'";
                sqlList.Add(sql);
                        
                //更新A01表中A0141、BJXA0111、A0144
                sql = "update A01 set A0141 = '02',BJXA0111 = 'P1',A0144 = '" + SqlText(strC0127) + "'  where A00 = '" + SqlText(personID) + "'";
                sqlList.Add(sql);       

                //更新 C02 中 BJXC0221（当前党组织ID）、BJXC0224（当前党组织是党委吗？）
                sql = "update C02 set BJXC0221 = A01.BJXA0112,BJXC0224 = '' from A01,C02 where A01.A00 = C02.A00 and A01.A00 = '" + SqlText(personID) + "'";
                sqlList.Add(sql);

                if (sqlList.Count > 0)
                {
                    DataSource.ExecuteNonQueryLst(ref sqlList);
                    strTblView += personID + "," + personID + "," + personID + "," + personID + "," + personID + "," + personID + "," + personID + ",";
                    strTblName += "c01,c01,c02,c02,c02,c02,a01,";
                    // Marks all seven of this record's slots as UpdateOrAdd; for i = 1 that is
                    // types[7] to types[13].
                    for (int k = 0; k < fieldNum; k++)
                    {
                        types[i * fieldNum + k] = HandleTypes.UpdateOrAdd;
                    }
                }
                type = DataOpType.Update;
                IevLog log = LogManage.getLogger(typeof(LwybdyAction));
                // The pattern needs a comma directly followed by a letter, digit or underscore,
                // with a semicolon somewhere after it. When no value starts that way, nothing is
                // logged and the static text keeps growing with the next records.
                Regex ry = new Regex(",\\b.*;");
                //这样是为了防止用户在下拉列表里不选择的情况
                if (ry.IsMatch(Person.Person.strLogNewybdy) && Person.Person.strLogNewybdy != "")
                {
                    log.DataModify(Person.Person.strLogNewybdy, Person.Person.strLogOldybdy, "a01,c01,c02", type, personID);
                    // Both static strings are cleared only after a match and a log write.
                    Person.Person.strLogNewybdy = "";
                    Person.Person.strLogOldybdy = "";
                }
            }
            string strSQL3 = "a01,c01,c02";
            // One handle type for each table name in strSQL3, in the same order.
            HandleTypes[] types3 = new HandleTypes[] { HandleTypes.UpdateOrAdd, HandleTypes.UpdateOrAdd ,HandleTypes.UpdateOrAdd};
            // strArrA00 was built with a comma after every ID and goes through GetLastSignDelete
            // with "," before the sync call.
            strArrA00 = CommonsMethod.GetLastSignDelete(strArrA00, ",");
            ObbevikCommon.obbevikWithPerson(strArrA00, strSQL3, types3);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g.
        /// O'Brien becomes O''Brien. Null stays null, which string concatenation turns into empty
        /// text.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
