/*
 * Processes a batch of entries from the URL-decoded arr parameter. For each person id it writes
 * c0125, C0112A, C0112B and C0117 = '2' into C01, updating the row if one exists and inserting it
 * otherwise. Each entry's log text is built in the static Person.strLogNewjjfz and passed with
 * Person.strLogOldjjfz to IevLog.DataModify, after which both fields are cleared. The ids are
 * gathered into one comma list and synced in a single ObbevikCommon.obbevikWithPerson call for a01
 * and C01.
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
    class LwrdjjfzAction : SolraDex.ezWeb.Controller.Action
    {
        override public ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            #region 执行操作
            string id = "";
            string usfDate = "";
            string usforganid = "";
            string usduixiangid = "";

            string sql;
            // Entries have the form id,date,organ,object and each ends with '@'. Replacing "@,"
            // with "@" drops a comma written after a separator, so "a,b,c,d@,e,f,g,h@" becomes
            // "a,b,c,d@e,f,g,h@".
            string arr = HttpUtility.UrlDecode(request["arr"]);
            arr = arr.Replace("@,", "@");
            string[] arr1 = arr.Split(new char[] { '@' });
            string NodeStr = "";
            // Length - 1 skips the piece after the last '@'. For "A@B@" the split gives A, B and
            // "", and only A and B are handled. A final entry without a trailing '@' is therefore
            // ignored.
            for (int k = 0; k < arr1.Length - 1; k++)
            {
                string[] arr2 = arr1[k].Split(new char[] { ',' });
                //临时表
                string nameorgandatesql;
                DataTable nameorgandatedt;
                // Fields after the fourth are ignored. The variables are declared outside the
                // loop, so a short entry keeps the previous entry's values for any missing field.
                for (int i = 0; i < arr2.Length; i++)
                {
                    if (i == 0)
                    {
                        id = arr2[i];
                        NodeStr += arr2[i] + ",";

                    }
                    if (i == 1)
                    {
                        usfDate = arr2[i];
                    }
                    if (i == 2)
                    {
                        usforganid = arr2[i];
                    }
                    if (i == 3)
                    {
                        usduixiangid = arr2[i];
                    }

                }
                nameorgandatesql = "select A0101 as 积极分子名 from A01 where A00='" + id.Replace("'", "''") + "'";
                nameorgandatedt = DataSource.ExecuteQuery(nameorgandatesql);
                // This is an assignment, so each entry's log text replaces whatever the static
                // field held.
                Person.strLogNewjjfz = "确立积极分子:" + CodeSimple.getLogStringByDataTable(nameorgandatedt, 0) + "人员ID," + id + ";确立时间," + usfDate + ";";
                sql = "";
                DataTable dtc01 = DataSource.ExecuteQuery("select a00 from c01 where a00 = '" + id.Replace("'", "''") + "'");
                // Exactly one existing C01 row means update. Zero rows, or more than one, means
                // insert.
                if (dtc01.Rows.Count == 1)
                {
                    sql = "update C01 set c01.c0125 = '" + usfDate.Replace("'", "''") + "',c01.C0112A='" + usforganid.Replace("'", "''") + "',c01.C0112B='" + usduixiangid.Replace("'", "''") + "',c01.C0117='2' where a00 = '" + id.Replace("'", "''") + "'";
                }
                else
                {
                    sql = "insert into C01 (a00,c0125,c0112a,c0112b,c0117) values  ('" + id.Replace("'", "''") + "','" + usfDate.Replace("'", "''") + "','" + usforganid.Replace("'", "''") + "','" + usduixiangid.Replace("'", "''") + "','2') ";
                }

                DataSource.ExecuteNonQuery(sql);

                DataOpType opType;
                // The same row-count test picks the log operation, so the logged type matches the
                // SQL that actually ran.
                if (dtc01.Rows.Count == 1)
                {
                    opType = DataOpType.UPDATE;
                }
                else
                {
                    opType = DataOpType.INSERT;
                }
                ezWeb.Log.IevLog log = ezWeb.Log.LogManage.getLogger(typeof(LwrdjjfzAction));
                // Logging happens only when the text contains a comma directly followed by a word
                // character and, later, a semicolon. The static log fields are cleared only in
                // that case.
                Regex r = new Regex(@",\b.*;");
                if (r.IsMatch(Person.strLogNewjjfz) && Person.strLogNewjjfz != "")
                {
                    log.DataModify(Person.strLogNewjjfz, Person.strLogOldjjfz, "C01", opType, id);
                    Person.strLogNewjjfz = "";
                    Person.strLogOldjjfz = "";
                }

            }
            // There is one UPDATE handle type for each of the two tables named in maintable3.
            string maintable3 = "a01,C01";
            EnumCommon.HandleTypes[] othertable3 = new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.UPDATE, EnumCommon.HandleTypes.UPDATE };
            // NodeStr carries a comma after every id, for example "p1,p2,".
            NodeStr = CommonsMethod.GetLastSignDelete(NodeStr, ",");
            SolraDex.Dyxxgl.Data.Common.ObbevikCommon.obbevikWithPerson(NodeStr, maintable3, othertable3);
            #endregion
            return mapping.FindForward("success");
        }
    }
}
