/*
 * Records the time each listed person became a development candidate in C01, then logs the change
 * and syncs the people outward. Execute parses the "arr" request value into '@'-separated records,
 * each with the person ID and the time as its first two comma-separated fields. Each record is
 * written with its own statement after checking C01 to choose update or insert, and that choice
 * sets the matching handle type. The collected IDs are then passed to
 * ObbevikCommon.obbevikWithPerson for a01 and C01.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Log;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using HandleTypes = SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes;
using Person = SolraDex.Dyxxgl.Data.Person;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;
namespace SolraDex.Dyxxgl.Web.ApplyPerson
{
    class QdfzdxAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sql = "";
            string personID = "";
            string fzdxsj = "";
            DataOpType type;
            int fieldNum = 2;//取前2个
            string[] strField = new string[0];
            string s1 = HttpUtility.UrlDecode(request["arr"]);
            s1 = s1.Replace("@,", "@");
            string[] strSetAry = s1.Split('@');
            string strArrA00 = "";
            string strTblView = "";
            string strTblName = "";
            // Two slots per record: i*2 for the a01 entry and i*2+1 for the C01 entry, matching
            // the order in strTblName.
            HandleTypes[] types = new HandleTypes[(strSetAry.Length - 1) * fieldNum];
            
            for (int i = 0; i < strSetAry.Length - 1; i++)
            {
                string[] strRow = strSetAry[i].Split(',');
                // Only fields 0 and 1 are read and extra fields are ignored. In a one-field record
                // fzdxsj keeps the previous record's value.
                for (int j = 0; j < strRow.Length; j++)
                {
                    if (j == 0)
                    {
                        personID = strRow[j];
                        strArrA00 += strRow[j] + ",";
                    }

                    if (j == 1)
                    fzdxsj = strRow[j];
                }
                        //log
                        string sqls = "select A0101 as 发展对象名 from A01 where A00='" + SqlText(personID) + "'";
                        DataTable dt1 = DataSource.ExecuteQuery(sqls);
                        Person.Person.strLogNewfzdx += "确立发展对象:"+CodeSimple.getLogStringByDataTable(dt1,0)+"人员ID," + personID + ";确立时间," + fzdxsj + ";";
                        sql = "";
                        DataTable dt2=DataSource.ExecuteQuery("select a00 from c01 where a00 = '" + SqlText(personID) + "'");
                        // Exactly one existing C01 row means update. Zero rows, or more than one,
                        // take the insert path, which writes C0117 as '2' while the update writes
                        // '1'.
                        if (dt2.Rows.Count == 1)
                        {
                            sql = "update C01 set c01.c0126 = '" + SqlText(fzdxsj) + "', c01.C0117 = '1' where a00 = '" + SqlText(personID) + "'";
                        }
                        else
                        {
                            sql = "insert into C01 (a00,c0126,c0117) values  ('" + SqlText(personID) + "','" + SqlText(fzdxsj) + "','2') ";
                        }
                        DataSource.ExecuteNonQuery(sql);

                        strTblView += personID + "," + personID + ",";
                        strTblName += "a01,C01,";
                        // The branch taken sets the C01 slot: update gives UpdateOrAdd and insert
                        // gives Add; e.g. a new person in record 0 sets types[1] to Add.
                        if (sql.StartsWith("update"))
                            types[i * fieldNum + 1] = HandleTypes.UpdateOrAdd; else
                        types[i * fieldNum + 1] = HandleTypes.Add;
                        types[i * fieldNum] = HandleTypes.UpdateOrAdd;

                        
                        type = DataOpType.Update;
                        IevLog log = LogManage.getLogger(typeof(QdfzdxAction));
                        // Logging needs a comma directly followed by a letter, digit or
                        // underscore, with a later semicolon. Otherwise the static text is kept
                        // and carries over to later records.
                        Regex ry = new Regex(",\\b.*;");
                        //这样是为了防止用户在下拉列表里不选择的情况
                        if (ry.IsMatch(Person.Person.strLogNewfzdx) && Person.Person.strLogNewfzdx != "")
                        {
                            log.DataModify(Person.Person.strLogNewfzdx, Person.Person.strLogOldfzdx, "C01", type, personID);
                            Person.Person.strLogNewfzdx = "";
                            Person.Person.strLogOldfzdx = "";
                        }
            }
                string strSQL3 = "a01,C01";
                HandleTypes[] types3 = new HandleTypes[] { HandleTypes.UpdateOrAdd, HandleTypes.UpdateOrAdd };
                strArrA00 = CommonsMethod.GetLastSignDelete(strArrA00, ",");
                ObbevikCommon.obbevikWithPerson(strArrA00, strSQL3, types3);
                return mapping.FindForward("success");
        }

        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
