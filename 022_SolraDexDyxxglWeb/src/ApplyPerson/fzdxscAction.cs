/*
 * Processes a batch of id,value entries from the URL-decoded arr parameter. For each id it stores
 * the value in C01.C0114, updating the existing row or inserting a new one. It appends a log line
 * to the static Person.strLogNewzzsc and writes that text, with Person.strLogOldzzsc, through
 * IevLog.DataModify for "A01,C01". All ids are then synced in one ObbevikCommon.obbevikWithPerson
 * call.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using SolraDex.DXA.Adapter.JalviRex.DYGL;
using SolraDex.DXA.Adapter.JalviRex;

using NVelocity;
using NVelocity.App;
using NVelocity.Context;

using Aspose.Cells;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Person;
using System.Transactions;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.ApplyPerson
{
    class fzdxscAction : SolraDex.ezWeb.Controller.Action
    {
        override public ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            #region 执行操作
            string id = "";
            string radioValue = "";

            string sql;
            string arr = HttpUtility.UrlDecode(request["arr"]);
            // Entries look like "id,value@". A comma written after each '@' is removed here, so
            // the split below yields only whole entries.
            arr = arr.Replace("@,", "@");
            string[] arr1 = arr.Split(new char[] { '@' });
            string NodeStr = "";
            // The piece after the last '@' is skipped, so only entries ending in '@' are
            // processed. "A@B@" handles A and B.
            for (int k = 0; k < arr1.Length - 1; k++)
            {
                string[] arr2 = arr1[k].Split(new char[] { ',' });
                //临时表
                string nameorgandatesql;
                DataTable nameorgandatedt;
                // Only the first two fields are read. A missing value keeps the previous entry's
                // radioValue because the variable lives outside the loop.
                for (int i = 0; i < arr2.Length; i++)
                {
                    if (i == 0)
                    {
                        id = arr2[i];
                        NodeStr += arr2[i] + ",";

                    }
                    if (i == 1)
                    {
                        radioValue = arr2[i];
                    }

                }
                nameorgandatesql = "select A0101 as 发展对象名 from A01 where A00='" + id.Replace("'", "''") + "'";
                nameorgandatedt = DataSource.ExecuteQuery(nameorgandatesql);
                // The text is appended, so anything already in the static field stays in front of
                // this entry. It is cleared only after a successful match below.
                Person.strLogNewzzsc = Person.strLogNewzzsc + "发展对象政审:" + CodeSimple.getLogStringByDataTable(nameorgandatedt, 0) + "人员ID," + id + ";政审结果," + radioValue + ";";
                sql = "";
                DataTable dtc01 = DataSource.ExecuteQuery("select a00 from c01 where a00 = '" + id.Replace("'", "''") + "'");
                // One existing row leads to an update of C0114 only. Otherwise a C01 row is
                // inserted with just a00 and C0114.
                if (dtc01.Rows.Count == 1)
                {
                    sql = "update C01 set c01.C0114 = '" + radioValue.Replace("'", "''") + "' where a00 = '" + id.Replace("'", "''") + "'";
                }
                else
                {
                    sql = "insert into C01 (a00,C0114) values  ('" + id.Replace("'", "''") + "','" + radioValue.Replace("'", "''") + "') ";
                }

                DataSource.ExecuteNonQuery(sql);
                //使用strLogNewzzsc来保存新的数据，但要判断操作是增删改
                DataOpType opType;
                if (dtc01.Rows.Count == 1)
                {
                    opType = DataOpType.UPDATE;
                }
                else
                {
                    opType = DataOpType.INSERT;
                }
                ezWeb.Log.IevLog log = ezWeb.Log.LogManage.getLogger(typeof(fzdxscAction));
                Regex r = new Regex(@",\b.*;");
                // The regex requires a comma followed by a word character and then a semicolon. If
                // it does not match, the accumulated text is kept for later entries.
                if (r.IsMatch(Person.strLogNewzzsc) && Person.strLogNewzzsc != "")
                {
                    log.DataModify(Person.strLogNewzzsc, Person.strLogOldzzsc, "A01,C01", opType, id);
                    Person.strLogNewzzsc = "";
                    Person.strLogOldzzsc = "";
                }


            }
            // The sync runs once after the loop, for every id collected, with UPDATE for both A01
            // and C01.
            string maintable3 = "A01,C01";
            EnumCommon.HandleTypes[] othertable3 = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.UPDATE, EnumCommon.HandleTypes.UPDATE };
            NodeStr = CommonsMethod.GetLastSignDelete(NodeStr, ",");
            SolraDex.Dyxxgl.Data.Common.ObbevikCommon.obbevikWithPerson(NodeStr, maintable3, othertable3);
            #endregion
            return mapping.FindForward("success");
        }
    }
}
