/*
 * Reorders organisational units in table B01 from a request, or lists the units under one parent.
 * Execute either queries one parent's units or, for the "sort" type, walks a pipe-separated B00
 * list in its new order. For each unit it rewrites the dash-separated BJXB0116 code and cascades
 * new codes to descendants through the private UpdateOrder. It then renumbers B01_ORDER (and
 * Zb02.inpfrq) across all of B01 by that code. Finally it re-stamps the A01_ORDER of people
 * attached to the changed units, which reads the fresh B01_ORDER, so it must run last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using System.Data;
using System.Web;
using SolraDex.DBLog.Web;


namespace SolraDex.GBXXGL.Web.ZZBLDGB
{
    public class DanWeiSortAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Both branches end on the "success" forward; any other type value just forwards without
        /// touching data.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string type = request["type"] ?? "";
            // Backslashes and single quotes are doubled because the value is pasted inside a
            // quoted SQL literal.
            string B00 = (request["B00"] ?? "").Replace("\\", "\\\\").Replace("'", "''");
            if (type == "show")
            {
                // A NULL B0144B is compared as '', so an empty B00 lists the units with no parent.
                string strsql = "SELECT B00,B0101 from B01 where ifnull(B0144B,'')='{0}' ORDER BY B01_Order;";
                strsql = string.Format(strsql, B00);
                DataTable resultDT = DataSource.ExecuteQuery(strsql);
                form.Ctx.Put("data", resultDT);
            }
            else if (type == "sort")
            {
                string strB00s = request["B00List"] ?? "";
                string Prefix = "";
                int sortNumber2 = 0;
                List<string> B00UpdateList = new List<string>();
                // Entries are expected in their new display order; position in this list becomes
                // the unit's sequence number.
                foreach (string strB00 in strB00s.Replace("\\", "\\\\").Replace("'", "''").Split('|'))
                {
                    // Stops at the first empty entry, so "a||b" only processes "a" and a trailing
                    // pipe is harmless.
                    if (strB00 == "")
                    {
                        break;
                    }
                    sortNumber2++;
                    // The prefix is taken from the first unit's parent only, so every listed unit
                    // is assumed to share that parent.
                    if (sortNumber2 == 1)
                    {
                        string strsql = @" SELECT ifnull(B012.BJXB0116,'') FROM B01 
 LEFT JOIN B01 AS B012 ON B01.B0144B=B012.B00 
 WHERE B01.B00= '{0}';";
                        strsql = string.Format(strsql, strB00);
                        Prefix = DataSource.ExecuteScalar(strsql) + "";
                        if (Prefix != "")
                        {
                            Prefix = Prefix + "-";
                        }
                    }
                    string selectOldOrder = @" select BJXB0116 from  b01  where B00='{0}';";
                    selectOldOrder = string.Format(selectOldOrder, strB00);
                    string oldOrder = DataSource.ExecuteScalar(selectOldOrder) + "";
                    // With parent code "001" the third entry gets "001-003"; without a parent code
                    // it gets "003". PadLeft never truncates, so position 1000 yields "1000".
                    string newBJXB0116 = Prefix + sortNumber2.ToString().PadLeft(3, '0');
                    // Units whose code is already correct, and their subtrees, are left alone and
                    // not re-stamped later.
                    if (oldOrder != newBJXB0116)
                    {
                        selectOldOrder = @" update b01 set BJXB0116='{1}' where B00='{0}';";
                        selectOldOrder = string.Format(selectOldOrder, strB00, newBJXB0116);
                        DataSource.ExecuteNonQuery(selectOldOrder);
                        B00UpdateList.Add(strB00);
                        B00UpdateList = UpdateOrder(newBJXB0116, B00UpdateList, strB00);
                    }
                }
                // Every row in B01 is renumbered 1..n in BJXB0116 order, not just the moved ones,
                // because sibling codes sort as text.
                DataTable ListDT = DataSource.ExecuteQuery("select B00 FROM B01 ORDER BY BJXB0116;");
                sortNumber2 = 0;
                foreach (DataRow dr in ListDT.Rows)
                {
                    sortNumber2++;
                    DataSource.ExecuteNonQuery("update B01 set B01_ORDER=" + sortNumber2 + "   where b00='" + dr["B00"] + "';");
                    DataSource.ExecuteNonQuery("update Zb02 set inpfrq=" + sortNumber2 + "   where dmcod='" + dr["B00"] + "';");
                }
                // Must follow the renumbering above, since it copies each unit's new B01_ORDER
                // into A01.
                UpdateA01OrderByB00(B00UpdateList);
            }
            return mapping.FindForward("success");
        }



        /// <summary>
        /// 更新单位的排序字段，返回联动修改的ID列表
        /// </summary>
        /// <param name="newOrder"></param>
        /// <param name="B00UpdateList"></param>
        /// <param name="B00"></param>
        /// <returns></returns>
        private List<string> UpdateOrder(string newOrder, List<string> B00UpdateList, string B00)
        {
            List<string> re = B00UpdateList;
            // Children are taken in their current B01_order, so their relative order is kept while
            // their prefix changes.
            string sql = " select B00 from b01 where B0144B='" + B00 + "' order by B01_order";
            DataTable dt = DataSource.ExecuteQuery(sql);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string NextDWB00 = dt.Rows[i][0].ToString();
                // For newOrder "001-002" the second child becomes "001-002-002".
                string newOrderTemp = newOrder + "-" + (i + 1).ToString().PadLeft(3, '0');


                sql = " update b01 set BJXB0116='" + newOrderTemp + "' WHERE B00='" + NextDWB00 + "' ";
                DataSource.ExecuteNonQuery(sql);
                re.Add(NextDWB00);
                // The recursion's return value is ignored but harmless: re is the caller's list
                // object, so grandchildren are added to it directly.
                UpdateOrder(newOrderTemp, re, NextDWB00);
            }
            return re;
        }

        /// <summary>
        /// 根据顺序码修改顺序码
        /// </summary>
        /// <param name="oldOrder"></param>
        /// <param name="newOrder"></param>
        /// <returns></returns>
        public List<string> UpdateOrder(string oldOrder, string newOrder, List<string> B00UpdateList)
        {
            // Moves a whole subtree from one code prefix to another, skipping units already in
            // B00UpdateList.
            int oldLength = oldOrder.Length;
            string sql = @"select B00 from  B01  where LEFT(BJXB0116,{1})='{0}' and BJXB0116!='{0}';";
            sql = string.Format(sql, oldOrder, oldLength);
            DataTable dt = DataSource.ExecuteQuery(sql);
            string B00List = "'" + string.Join("','", B00UpdateList.ToArray()) + "'";

            // For oldOrder "001-002" and newOrder "001-005", a row "001-002-003" becomes
            // "001-005-003"; the row equal to oldOrder itself is excluded.
            sql = @"update b01 set BJXB0116=CONCAT('{0}',RIGHT(BJXB0116,LENGTH(BJXB0116)-{2}))  where LEFT(BJXB0116,{2})='{1}' and BJXB0116!='{1}' and B00 not in ({3});";
            sql = string.Format(sql, newOrder, oldOrder, oldLength, B00List);
            DataSource.ExecuteNonQuery(sql);
            // The selected rows were read before the update, so rows excluded by the NOT IN are
            // appended again and the list can hold duplicates.
            foreach (DataRow dr in dt.Rows)
            {
                B00UpdateList.Add(dr["B00"] + "");
            }
            return B00UpdateList;
        }

        /// <summary>
        /// Selects only people whose A02 row has A0255 = '1' and A0223 either NULL or '1'; rows
        /// without a matching A01 are dropped.
        /// </summary>
        public void UpdateA01OrderByB00(List<string> B00UpdateList)
        {
            string updatesql = @"SELECT A01.A00, A01.A01_ORDER
                            from A02
                            left join A01 on A02.A00=A01.A00
                            where a02.A0201B='{0}' and ifnull(A0223,'1')='1' and A02.A0255='1' and ifnull(A01.A00,'')!=''
                            ORDER BY A01_ORDER;";
            foreach (string B00 in B00UpdateList)
            {
                string selectsql = string.Format(updatesql, B00);
                DataTable dt = DataSource.ExecuteQuery(selectsql);
                selectsql = "select B01_order from B01 where B00='" + B00 + "';";
                string b01order = DataSource.ExecuteScalar(selectsql) + "";
                // Ten-digit zero padding, e.g. order 7 becomes "0000000007"; an empty result
                // becomes ten zeros.
                b01order = b01order.PadLeft(10, '0');
                foreach (DataRow dr in dt.Rows)
                {
                    // A 43-character order is four ten-digit parts joined by dashes; its third
                    // part is replaced, e.g. "…1-…2-…3-…4" with order 7 becomes
                    // "…1-…2-0000000007-…4".
                    selectsql = @"update A01 set a01_order = CONCAT_WS('-',left(A01_ORDER,21), '" + b01order + "',RIGHT(A01_ORDER,10)) where a00='" + dr["A00"] + "' and LENGTH(IFNULL(A01_ORDER,''))=43;";
                    // Both statements run in one call; the length tests make exactly one apply,
                    // and a malformed or NULL order is rebuilt around zeros.
                    selectsql = selectsql + @"update A01 set a01_order = CONCAT_WS('-','0000000000-0000000000', '" + b01order + "','0000000000') where a00='" + dr["A00"] + "' and LENGTH(IFNULL(A01_ORDER,''))!=43;";
                    DataSource.ExecuteNonQuery(selectsql);
                }
            }
        }
    }
}
