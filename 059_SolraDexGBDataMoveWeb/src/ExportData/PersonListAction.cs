/*
 * Lists the people in the units chosen in a unit tree, together with the comma-separated unit
 * codes. Unit filtering works as in the unit export action: quoted id lists, child expansion
 * through GetSubDw and a unit query that depends on TreeType, under the user's unit right. The one
 * difference is that the group tree filters B01 rows by bjxb0131. That unit query is nested into a
 * person query chosen by bjxa0109 and limited by the user's person-right subquery.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Data.SqlClient;
using SolraDex.GBXXGL;
using SolraDex.DataMove.Data;
using NVelocity;

using SolraDex.GBXXGL.Web;

namespace SolraDex.GBDataMove.Web.ExportData
{
    class PersonListAction : SolraDex.ezWeb.Controller.Action
    {
         //获取参数进行查询
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string GKStrs = QuoteIds(request["GKStrs"] == null ? "" : request["GKStrs"]);
            string UnSelectDWStrs = QuoteIds(request["UnSelectDWStrs"] == null ? "" : request["UnSelectDWStrs"]);
            string UnSelectDwDmcodHaveChild = QuoteIds(request["UnSelectDwDmcodHaveChild"] == null ? "" : request["UnSelectDwDmcodHaveChild"]);
            string TreeType = request["TreeType"] == null ? "" : request["TreeType"];//表示群组树还是全库树，1表示群组树2表示全库树
            // bjxa0109 defaults to "1" when the parameter is missing or empty; it selects the
            // person query below.
            string bjxa0109 = "1";
            if (!string.IsNullOrEmpty(request["bjxa0109"]))
            {
                bjxa0109 = request["bjxa0109"].ToString();
            }

            string NodeId = UserRight.GetNodeId();
            string newb00 = string.Empty;

            string uniteRight = UserRight.GetUnitRight();
            // Person right is used as a derived table with an A00 column, so only people inside it
            // are listed.
            string uniteRightPerson = UserRight.GetPersonRight();

            if (UnSelectDwDmcodHaveChild != "")
            {
                GetSubDw(UnSelectDwDmcodHaveChild, ref newb00, uniteRight, TreeType);
            }

            string sql = "";
            if (TreeType == "1")
            {
                // Group-tree units are filtered on bjxb0131 with the quoted group codes, and the
                // IN list always has at least one item.
                sql = "select b01.b00  from b01 inner join B01_JB02_R on b01.b00 = B01_JB02_R.B00 inner join ( " + uniteRight + " ) as ur on ur.b00=B01_JB02_R.B00 where bjxb0131 in (" + (GKStrs == "" ? "'00000000-0000-0000-0000-000000000000'" : GKStrs) + ")";
                string UnSelectB00 = UnSelectDWStrs == "" ? "'00000000-0000-0000-0000-000000000000'" : UnSelectDWStrs;
                UnSelectB00 = UnSelectDwDmcodHaveChild == "" ? UnSelectB00 : UnSelectB00 + "," + UnSelectDwDmcodHaveChild;
                UnSelectB00 = newb00 == "" ? UnSelectB00 : UnSelectB00 + "," + newb00;
                // UnSelectB00 is never empty here, so the excluded units and the caller's NodeId
                // filter are always appended.
                sql = UnSelectB00 == "" ? sql : sql + " and B01_JB02_R.B00 not in (" + UnSelectB00 + ") and B01_JB02_R.nodeid = '" + NodeId + "'";
            }
            else
            {
                sql = "select B01.B00 from B01 inner join ( " + uniteRight + " ) as ur on ur.b00=B01.B00 ";
                string UnSelectB00 = UnSelectDWStrs == "" ? "'00000000-0000-0000-0000-000000000000'" : UnSelectDWStrs;
                UnSelectB00 = newb00 == "" ? UnSelectB00 : UnSelectB00 + "," + newb00;
                sql = UnSelectB00 == "" ? sql : sql + " where b01.b00 not in (" + UnSelectB00 + ")";
            }
            string sqlperson = "";
            // Any bjxa0109 value other than "1", "2" or "3" leaves sqlperson empty.
            switch (bjxa0109)
            {
                case "1":
                    // Case "1" selects category-1 people whose function-table unit A0201B is one
                    // of the selected units.
                    sqlperson = "Select distinct isnull(A01.A00,'00000000-0000-0000-0000-000000000000') as [编码],   A01.A0101 as [姓名],A01_function.A02_a0215_all as [单位名称] from a01 " +
               "inner join A02_function on A01.A00 = A02_function.A00 " +
               "inner join A01_function on A01.A00 = A01_function.A00 " +
               "inner join (" + uniteRightPerson + ") ry on ry.A00 = A01.A00 " +
               "inner join (" + sql + ") dw on dw.B00 = A02_function.A0201B " +
               "where a01.bjxa0109 = 1" +
               "order by [单位名称]";
                    break;
                case "2":
                    // Cases "2" and "3" differ only in the category value. They take people whose
                    // bjxa0118 is a selected unit, or who have an a02 row in one with a0255 = '0'.
                    // Anyone with an a02 row in a selected unit where a0255 = '1' is removed. The
                    // unit query is embedded three times.
                    sqlperson = "Select distinct isnull(A01.A00,'00000000-0000-0000-0000-000000000000') as [编码],   A01.A0101 as [姓名],A01_function.A02_a0215_all as [单位名称] from a01 " +
               "inner join A01_function on A01.A00 = A01_function.A00 " +
               "inner join (" + uniteRightPerson + ") ry on ry.A00 = A01.A00 " +
               "inner join (SELECT  DISTINCT a01.a00 AS col1 FROM   a01 LEFT JOIN a02 ON a02.a00 = a01.a00 WHERE  (( bjxa0118 in (" + sql + ") AND a01.bjxa0109 = 2) OR ( a02.a0201b in (" + sql + ") AND a0255 = '0' AND a01.bjxa0109 = 2)) AND a01.a00 NOT IN (SELECT  a01.a00 FROM    a01 INNER JOIN a02 ON a02.a00 = a01.a00 WHERE   ( a02.a0201b in (" + sql + ") AND a0255 = '1') ) ) cdttable ON a01.a00 = cdttable.col1 " +
               "order by [单位名称]";
                    break;
                case "3":
                    sqlperson = "Select distinct isnull(A01.A00,'00000000-0000-0000-0000-000000000000') as [编码],   A01.A0101 as [姓名],A01_function.A02_a0215_all as [单位名称] from a01 " +
               "inner join A01_function on A01.A00 = A01_function.A00 " +
               "inner join (" + uniteRightPerson + ") ry on ry.A00 = A01.A00 " +
               "inner join (SELECT  DISTINCT a01.a00 AS col1 FROM   a01 LEFT JOIN a02 ON a02.a00 = a01.a00 WHERE  (( bjxa0118 in (" + sql + ") AND a01.bjxa0109 = 3) OR ( a02.a0201b in (" + sql + ") AND a0255 = '0' AND a01.bjxa0109 = 3)) AND a01.a00 NOT IN (SELECT  a01.a00 FROM    a01 INNER JOIN a02 ON a02.a00 = a01.a00 WHERE   ( a02.a0201b in (" + sql + ") AND a0255 = '1') ) ) cdttable ON a01.a00 = cdttable.col1 " +
               "order by [单位名称]";
                    break;
            }
            string returndtsql = string.Empty;
            string B01_ids = string.Empty;

            DataTable PersonList = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sqlperson);
            // The unit query runs again on its own to give distinct B00 codes in ascending order.
            DataTable dtPersons = SolraDex.DataMove.Data.DataSource.ExecuteQuery("select distinct b00 as [单位] from("+ sql +") dw order by dw.b00");

            foreach (DataRow dr in dtPersons.Rows)
            {

                // A code is appended only when IndexOf finds no occurrence of it in the string
                // built so far.
                if (B01_ids.IndexOf(dr["单位"].ToString()) < 0)
                {
                    B01_ids = B01_ids == "" ? dr["单位"].ToString() : B01_ids + "," + dr["单位"].ToString();
                }

            }
            form.Ctx.Put("data", PersonList);
            form.Ctx.Put("B01_ids", B01_ids);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Same expansion as in the unit export action. For each quoted parent id, its direct
        /// children within the unit right are appended as quoted DmCod literals, and outside
        /// TreeType "1" the parent itself is appended too.
        /// </summary>
        public string GetSubDw(string parentids, ref string newb00, string uniteRight, string treetype)
        {
            string[] parenid = parentids.Split(',');
            if (parentids.Length > 0)
            {
                for (int i = 0; i < parenid.Length; i++)
                {
                    string dwb00 = parenid[i].ToString();
                    string SqlSJTemp = "select * from zb02_hiber inner join ( " + uniteRight + " ) as ur on ur.b00=zb02_hiber.DmParentCod where DmParentCod =" + dwb00;
                    System.Data.DataTable dt = SolraDex.DataMove.Data.DataSource.ExecuteQuery(SqlSJTemp);
                    if (treetype != "1") //群组树为1全库树
                    {
                        newb00 = newb00 == "" ? dwb00 : newb00 + "," + dwb00;
                    }
                    foreach (System.Data.DataRow drw in dt.Rows)
                    {

                        newb00 = newb00 == "" ? "'" + drw["DmCod"].ToString() + "'" : newb00 + ",'" + drw["DmCod"].ToString() + "'";
                    }
                    parentids = parentids.Replace(dwb00, "");

                }
            }
            return newb00;
        }
        /// <summary>
        /// Splits on commas, trims spaces and surrounding quotes, doubles inner quotes and re-wraps
        /// each item, e.g. a,'b' gives 'a','b'. Null or empty input is returned as is.
        /// </summary>
        private static string QuoteIds(string ids)
        {
            if (string.IsNullOrEmpty(ids))
                return ids;
            string[] items = ids.Split(',');
            for (int i = 0; i < items.Length; i++)
                items[i] = "'" + items[i].Trim().Trim('\'').Replace("'", "''") + "'";
            return string.Join(",", items);
        }
    }
}
