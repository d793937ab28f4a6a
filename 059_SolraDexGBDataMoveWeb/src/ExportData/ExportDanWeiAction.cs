/*
 * Turns a unit-tree selection from the request into a comma-separated list of unit B00 codes for
 * the next page. Execute quotes the incoming id lists with QuoteIds and expands units whose
 * children were left unselected through GetSubDw. It then builds one of two SQL queries, chosen by
 * TreeType, and both are limited by the user's unit-right subquery from UserRight. The B00 values
 * that come back are joined with commas and put into the view context as B01_ids.
 */
using System;
using System.Data;
using NVelocity;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web;
using SolraDex.GBXXGL;

namespace SolraDex.GBDataMove.Web.ExportData
{
    class ExportDanWeiAction : SolraDex.ezWeb.Controller.Action
    {
         //获取参数进行查询
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // QuoteIds turns each id list into SQL literals, e.g. a, 'b' becomes 'a','b', so it
            // can go straight into an IN list. A missing parameter stays empty.
            string GKStrs = QuoteIds(request["GKStrs"]==null?"":request["GKStrs"]);
            string UnSelectDWStrs = QuoteIds(request["UnSelectDWStrs"] == null ? "" : request["UnSelectDWStrs"]);
            string UnSelectDwDmcodHaveChild = QuoteIds(request["UnSelectDwDmcodHaveChild"] == null ? "" : request["UnSelectDwDmcodHaveChild"]);
            string TreeType = request["TreeType"] == null ? "" : request["TreeType"];//表示群组树还是全库树，1表示群组树2表示全库树

            string NodeId = UserRight.GetNodeId();
            string newb00 = string.Empty;

            string uniteRight = UserRight.GetUnitRight();
            if (UnSelectDwDmcodHaveChild != "")
            {
                // GetSubDw fills newb00 in place. It only gains entries when some unselected units
                // were marked as having children.
                GetSubDw(UnSelectDwDmcodHaveChild, ref newb00, uniteRight, TreeType);
            }

            string sql = "";
            if (TreeType == "1")
            {
                // Group-tree units come from B01_JB02_R by DmCod. When GKStrs is empty, a fixed
                // GUID literal keeps the IN list at one item, so the query still parses.
                sql = "select B01_JB02_R.B00 from B01_JB02_R inner join ( " + uniteRight + " ) as ur on ur.b00=B01_JB02_R.B00 where DmCod in (" + (GKStrs == "" ? "'00000000-0000-0000-0000-000000000000'" : GKStrs) + ")";
                string UnSelectB00 = UnSelectDWStrs == "" ? "'00000000-0000-0000-0000-000000000000'" : UnSelectDWStrs;
                UnSelectB00 = UnSelectDwDmcodHaveChild == "" ? UnSelectB00 : UnSelectB00 + "," + UnSelectDwDmcodHaveChild;
                UnSelectB00 = newb00 == "" ? UnSelectB00 : UnSelectB00 + "," + newb00;
                // UnSelectB00 is never empty at this point, so the exclusion and the caller's
                // NodeId filter are always appended.
                sql = UnSelectB00 == "" ? sql : sql + " and B01_JB02_R.B00 not in (" + UnSelectB00 + ") and B01_JB02_R.nodeid = '" + NodeId + "'";
            }
            else
            {
                sql = "select B01.B00 from B01 inner join ( " + uniteRight + " ) as ur on ur.b00=B01.B00 "; 
                string UnSelectB00 = UnSelectDWStrs == "" ? "'00000000-0000-0000-0000-000000000000'" : UnSelectDWStrs;
                UnSelectB00 = newb00 == "" ? UnSelectB00 : UnSelectB00 + "," + newb00;
                sql = UnSelectB00 == "" ? sql : sql + " where b01.b00 not in (" + UnSelectB00 + ")";
            }

            DataTable dtPersons = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sql);
            string B01_ids = string.Empty;

            foreach (DataRow dr in dtPersons.Rows)
            {
                B01_ids = B01_ids == "" ? dr["B00"].ToString() : B01_ids + "," + dr["B00"].ToString();
            }


            form.Ctx.Put("B01_ids", B01_ids);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// For each already-quoted parent id, reads its direct children in zb02_hiber that also
        /// pass the unit-right subquery and appends their DmCod values, quoted, to newb00. Outside
        /// TreeType "1" the parent id itself is appended too, so it is excluded along with its
        /// children. Only one level below each parent is read.
        /// </summary>
        public string GetSubDw(string parentids,ref string newb00,string uniteRight,string treetype)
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
        /// Splits on commas, trims spaces and any surrounding single quotes, doubles inner quotes
        /// and wraps each item. For example " x ,o'k" gives 'x','o''k'. Null or empty input is
        /// returned unchanged.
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
