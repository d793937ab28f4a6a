/*
 * Builds the list of persons to export. The request sends selected groups (GKStrs), units left
 * unselected, and unselected units whose children must also be left out, and the code turns these
 * into a unit subquery limited by the user's unit right. That subquery is joined with the
 * person-right subquery to build the person table. It is also run on its own to build a
 * comma-separated list of unit ids, and both go to the view. GetSubDw expands unselected parent
 * units into their children, and QuoteList turns each incoming id list into quoted SQL literals.
 */
using System;
       
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using System.Data;
using SolraDex.DataMove.Data;

namespace SolraDex.DataMove.Web.ZALDETOR.ExportData
{
    class PersonListAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String GKStrs, UnSelectDWStrs, UnSelectDwDmcodHaveChild,TreeType;

            // The lists may arrive with or without quotes. QuoteList makes every item a quoted
            // literal so the list can go straight into an in (...) clause.
            GKStrs = QuoteList(request["GKStrs"] ?? "");
            UnSelectDWStrs = QuoteList(request["UnSelectDWStrs"] ?? "");
            UnSelectDwDmcodHaveChild = QuoteList(request["UnSelectDwDmcodHaveChild"] ?? "");
            TreeType = request["TreeType"] ?? "";

            string nodeid = SolraDex.GBXXGL.Web.UserRight.GetNodeId();
            string tmpDmcodHaveChild = string.Empty;

            string uniteRight = SolraDex.GBXXGL.Web.UserRight.GetUnitRight();
            string personRight = SolraDex.GBXXGL.Web.UserRight.GetPersonRight();
            string sql;
            if (!string.IsNullOrEmpty(UnSelectDwDmcodHaveChild))
            {
                // Gathers the child units of the unselected parents into tmpDmcodHaveChild so they
                // can be left out below. When TreeType is not 1, the parents themselves are
                // gathered too.
                GetSubDw(UnSelectDwDmcodHaveChild, ref tmpDmcodHaveChild, uniteRight,TreeType);
            }
            string b00sql = "";
            // TreeType 1 selects units through B01_JB02_R by the GKStrs codes and the user's node
            // id. Any other value starts from every B01 unit inside the unit right.
            if (TreeType == "1")
            {
                // With no groups selected, a fixed all-zero GUID literal is used so the in (...)
                // list always has one item.
                b00sql = "select B01_JB02_R.B00 from B01_JB02_R inner join ( " + uniteRight + " ) as ur on ur.b00=B01_JB02_R.B00 where DmCod in ("+(GKStrs == "" ? "'00000000-0000-0000-0000-000000000000'" : GKStrs)+")";

                // 未选的单位
                string noB00 = UnSelectDWStrs == "" ? "'00000000-0000-0000-0000-000000000000'" : UnSelectDWStrs;
                // Only this branch adds the parent ids themselves, because GetSubDw leaves them
                // out of tmpDmcodHaveChild when the tree type is 1.
                noB00 = UnSelectDwDmcodHaveChild == "" ? noB00 : noB00 + "," + UnSelectDwDmcodHaveChild;
                noB00 = tmpDmcodHaveChild == "" ? noB00 : noB00 + "," + tmpDmcodHaveChild;
                // noB00 always has at least one item at this point, so the not in filter and the
                // node id condition are always appended.
                b00sql = noB00 == "" ? b00sql : b00sql + " and B01_JB02_R.B00 not in (" + noB00 + ") and B01_JB02_R.nodeid = '" + nodeid + "'";
            }
            else
            {
                // 所有单位以及下属单位
                b00sql = "select B01.B00 from B01 inner join ( " + uniteRight + " ) as ur on ur.b00=B01.B00 ";

                // 未选的单位
                string noB00 = UnSelectDWStrs == "" ? "'00000000-0000-0000-0000-000000000000'" : UnSelectDWStrs;
                noB00 = tmpDmcodHaveChild == "" ? noB00 : noB00 + "," + tmpDmcodHaveChild;
                b00sql = noB00 == "" ? b00sql : b00sql + " where b01.b00 not in (" + noB00 + ")";
            }
            // A person appears when they have a row in the person-right subquery and an
            // A02_function unit that is in the unit subquery. distinct removes the repeats caused
            // by several matching A02_function rows.
            sql = @"Select distinct isnull(A01.A00,'00000000-0000-0000-0000-000000000000') as [编码],   A01.A0101 as [姓名],A01_function.A02_a0215_all as [单位名称] from a01 inner join A02_function on A01.A00 = A02_function.A00 inner join A01_function on A01.A00 = A01_function.A00 inner join ("+personRight+") ry on ry.A00 = A01.A00 inner join ("+b00sql+") dw on dw.B00 = A02_function.A0201B order by [单位名称]";
            string b00 = string.Empty;
            string b00s = string.Empty;
            DataTable dt = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sql);
            // The same unit subquery is run again alone to list the unit ids that the view
            // receives as B01_ids.
            DataTable dt2 = SolraDex.DataMove.Data.DataSource.ExecuteQuery("select distinct b00 as [单位] from(" + b00sql + ") dw order by dw.b00");
            foreach (DataRow dr in dt2.Rows)
            {
                // The check is a substring search on the comma-separated string built so far, not
                // a comparison of whole items.
                if (b00.IndexOf(dr["单位"].ToString()) < 0)    // 避免重复
                {
                    b00 = b00 == "" ? dr["单位"].ToString() : b00 + "," + dr["单位"].ToString();
                }
            }
            form.Ctx.Put("data", dt);
            form.Ctx.Put("B01_ids", b00);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// For each quoted parent id, it reads the zb02_hiber rows whose DmParentCod equals that
        /// id, within the unit right, and appends their DmCod values, quoted, to newb00. When
        /// treetype is not 1, the parent id is appended first. For example, parent 'p' with
        /// children c1 and c2 under treetype 0 gives 'p','c1','c2'. Only direct children are read.
        /// The list is both written to newb00 and returned.
        /// </summary>
        public string GetSubDw(string parentids, ref string newb00,string uniteRight,string treetype)
        {
            // Quoting a second time changes nothing, because QuoteList removes one existing pair
            // of quotes before adding them back.
            parentids = QuoteList(parentids);
            string[] nodeids = parentids.Split(',');

            // An empty input still splits into one empty item, so this length check is what skips
            // the loop.
            if (parentids.Length > 0)
            {
                for (int i = 0; i < nodeids.Length; i++)
                {
                    string nodeid = nodeids[i].ToString();
                    string tmpsql = "select * from zb02_hiber inner join ( " + uniteRight + " ) as ur on ur.b00=zb02_hiber.DmParentCod where DmParentCod =";
                    DataTable drs;
                    // nodeid is already a quoted literal, so it can be appended directly after
                    // '='.
                    tmpsql = tmpsql + nodeid;
                    drs = SolraDex.DataMove.Data.DataSource.ExecuteQuery(tmpsql);
                    if (treetype != "1")
                    {
                        newb00 = newb00 == "" ? nodeid : newb00 + "," + nodeid;
                    }
                    foreach (DataRow dr in drs.Rows)
                    {
                        newb00 = newb00 == "" ? "'" + dr["DmCod"].ToString() + "'" : newb00 + ",'" + dr["DmCod"].ToString() + "'";
                    }
                    parentids = parentids.Replace(nodeid, "");
                }
            }
            return newb00;
        }

        /// <summary>
        /// Splits on commas, trims each item, removes one surrounding pair of quotes and undoubles
        /// the quotes inside, then doubles inner quotes and wraps the item in quotes again. For
        /// example, both a, 'b' and 'a','b' become 'a','b'. Null or empty input is returned
        /// unchanged.
        /// </summary>
        private static string QuoteList(string values)
        {
            if (string.IsNullOrEmpty(values)) return values;
            string[] items = values.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i].Trim();
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                {
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                }
                items[i] = "'" + item.Replace("'", "''") + "'";
            }
            return string.Join(",", items);
        }

    }
}
