/*
 * Builds a query that lists units and their values for a series of report cells across catalogs,
 * filtered by a condition combining those values with operators and literals. Parameters are
 * parallel comma-separated lists, one entry per term. Term 0 sets up the base data table D and the
 * units table U. Each later cell term adds a left join to another catalog's data table.
 * unitAliases maps a catalog id to the SQL alias of its unit table; when a catalog has no alias
 * yet, a recursive query over Stat_RptCompareTemplates supplies the compare-unit joins that reach
 * it. The finished statement, or "", goes into "result".
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data; 

namespace SolraDex.Stat.Web.DingZhi
{
    class dealToSQLAction : SolraDex.ezWeb.Controller.Action
    {

        public dealToSQLAction()
            : base()
        {
        }
        public override ActionForward Execute(HttpRequest request,
            HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string cids = request["Ccid"] == null ? "" : request["Ccid"];
            string gids = request["Cgid"] == null ? "" : request["Cgid"];
            string tids = request["Ctid"] == null ? "" : request["Ctid"];
            string datasids = request["hidevalue"] == null ? "" : request["hidevalue"];
            string descs = request["desc"] == null ? "" : request["desc"];
            string opras = request["opra"] == null ? "" : request["opra"];
            string zuhes = request["zuhe"] == null ? "" : request["zuhe"];
            string isPz = request["IsPZ"] == null ? "" : request["IsPZ"];
            
            string[] datasid = datasids.Split(',');
            string[] cid = cids.Split(',');
            string[] gid = gids.Split(',');
            string[] tid = tids.Split(',');
            string[] desc = descs.Split(',');
            // '^' in opra stands for '='. For example, ">^" becomes ">=", and "!^" becomes "!=",
            // which is later rewritten to "<>".
            string[] opra = opras.Replace('^', '=').Split(',');
            string[] zuhe = zuhes.Split(',');
            int dcnt = desc.Length;
            string sql = "";
            string sql2 = "";
            string sql3 = "";
            string sql1 = "  ";
            string firdesc = (desc[0] == null ? "" : desc[0]).Replace('&', ',');
            string year = "";
            string datasid0 = "";
            string tableId = "";
            string tableRow = "";
            string tableCol = "";
            string[] datasid2 = datasid0.Split(':');
            string zu0 = "";
            string szu0 = "";
            // Maps catalog id to the alias of the stat_rptUnits table whose uid matches that
            // catalog's data rows.
            Hashtable unitAliases = new Hashtable();

            if (firdesc != "")
            {
                sql1 = "select convert(nvarchar(4),name,120) from stat_rptcatalog where cid='" + cid[0].Replace("'", "''") + "'";
                DataTable dt = DataSource.ExecuteQuery(sql1);
                if (dt.Rows.Count > 0)
                {
                    year = dt.Rows[0][0].ToString() + "年";
                }

                datasid0 = datasid[0];
                datasid2 = datasid0.Split(':');
                tableId = datasid2[0];
                tableRow = datasid2[1];
                tableCol = datasid2[2];
                zu0 = zuhe[0];
                szu0 = "";
                // A zuhe entry containing ")" is placed after the value (szu0); any other entry is
                // placed before it (zu0).
                if (zuhe[0].IndexOf(")") >= 0)
                {
                    szu0 = zuhe[0];
                    zu0 = "";
                }

                sql = " select distinct U.Uid as [UID],U.rptname as [单位名称],D.RowId as [行号],D.colId as [列号], dbo.GetValue(d.val,d.v_type) as [" + year + "表数值] ";
                sql2 = " from  [Stat_RptData" + cid[0] + "] D  inner join stat_rptUnits U on u.uid=d.uid     ";
                // sql3 is the where condition. The leading "1=1 and" lets each term simply append
                // itself followed by its operator. Values are always read through
                // dbo.GetValue(val, v_type).
                sql3 = "  1=1  and d.tid='" + tid[0] + "' and d.relrid=" + tableId + "  and d.rowid=" + tableRow + " and d.colid = " + tableCol + "  and  " + zu0 + "dbo.GetValue(d.val,d.v_type) " + szu0 + "  " + opra[0].Replace("!=", "<>") + "    ";

                // string.Concat of a missing Hashtable entry gives "", so this tests whether the
                // catalog already has an alias. The table is empty here, so the Add branch
                // registers cid[0] as "U".
                if (string.Concat(unitAliases[cid[0]]) != "")
                {
                    unitAliases[cid[0]] = "U";
                }
                else
                {
                    unitAliases.Add(cid[0], "U");
                }
            }
            else
            {
                form.Ctx.Put("result", "");
                return mapping.FindForward("success");
            }
            // Starts at 1 because term 0 built the base query.
            for (int i = 1; i < dcnt; i++)
            {
                firdesc = desc[i].Replace('&', ',');
                if (firdesc != "")
                {
                    zu0 = zuhe[i];
                    szu0 = "";
                    if (zuhe[i].IndexOf(")") >= 0)
                    {
                        szu0 = zuhe[i];
                        zu0 = "";
                    }
                    if (datasid[i] != "")
                    {
                        datasid0 = datasid[i];
                        datasid2 = datasid0.Split(':');
                        tableId = datasid2[0];
                        tableRow = datasid2[1];
                        tableCol = datasid2[2];

                        sql1 = "select convert(nvarchar(4),name,120) from stat_rptcatalog where cid='" + cid[i].Replace("'", "''") + "'";
                        DataTable dt = DataSource.ExecuteQuery(sql1);
                        if (dt.Rows.Count > 0)
                        {
                            year = dt.Rows[0][0].ToString() + "年";
                        }

                        // If cid[i] already has a unit alias, because it is the first catalog or
                        // was reached earlier, the data table joins straight onto that alias and
                        // no extra unit name column is added.
                        if (string.Concat(unitAliases[cid[i]]) != "")
                        {
                            sql = sql + ",dbo.GetValue(d" + i.ToString() + ".val,d" + i.ToString() + ".v_type) as [" + year + "表数值]   ";
                            sql2 = sql2 + " left join [Stat_RptData" + cid[i] + "] d" + i.ToString()
                                 + " on d" + i.ToString() + ".Uid = " + unitAliases[cid[i]] + ".uid "
                                 + " and d" + i.ToString() + ".tid = '" + tid[i] + "' "
                                 + " and d" + i.ToString() + ".relrid=" + tableId
                                 + " and  d" + i.ToString() + ".rowid=" + tableRow
                                 + " and d" + i.ToString() + ".colid = " + tableCol + "  ";
                            sql3 = sql3 + zu0 + " dbo.GetValue(d" + i.ToString() + ".val,d" + i.ToString() + ".v_type)   " + szu0 + "  ";
                        }
                        else
                        {
                            // The recursive CTE starts from the links whose lastCid is cid[i] and
                            // follows each link's cid to further links, numbering depth in lev.
                            // Rows come back deepest first, so each row's cid side is handled
                            // before its lastCid side is needed.
                            sql1 = "declare @level int  set @level=0;\r\n"
                                 + "                                with uint as\r\n"
                                 + "                                (\r\n"
                                 + "                                    SELECT DISTINCT cid ,lastCid,@level AS lev FROM dbo.Stat_RptCompareTemplates where lastCid='{0}'\r\n"
                                 + "                                    union all SELECT  E.cid,E.lastCid,lev+1 as lev from Stat_RptCompareTemplates E inner join uint on E.lastCid=uint.cid \r\n"
                                 + "                                )\r\n"
                                 + "\t\r\n"
                                 + "\t                            SELECT DISTINCT * FROM   uint ORDER BY lev desc ";
                            sql1 = string.Format(sql1, cid[i].Replace("'", "''"));
                            dt = DataSource.ExecuteQuery(sql1);
                            string joins = "";
                            if (dt.Rows.Count > 0)
                            {
                                foreach (DataRow dr in dt.Rows)
                                {
                                    // Only catalogs still lacking an alias get a join. This guard
                                    // also keeps Hashtable.Add from receiving a duplicate key.
                                    if (string.Concat(unitAliases[dr["lastCid"].ToString()]) == "")
                                    {
                                        // The alias combines term and level. For example, term 2
                                        // at level 1 gives cmpU2_1 and u2_1, which keeps aliases
                                        // unique across terms and levels.
                                        string alias = i.ToString() + "_" + dr["lev"].ToString();
                                        joins += " left join stat_rptcompareunit cmpU{0} on cmpU{0}.uid={1}.uid and cmpU{0}.lastcid='{2}' and cmpU{0}.cid='{3}' \r\n"
                                               + "                                            left join stat_rptUnits u{0} on cmpU{0}.lastuid = u{0}.uid  ";
                                        // {1} is the alias of the catalog on the row's cid side.
                                        // The new unit table u{alias} is then registered as the
                                        // alias for lastCid, so deeper rows can join through it.
                                        joins = string.Format(joins, alias, string.Concat(unitAliases[dr["cid"].ToString()]), dr["lastCid"].ToString(), dr["cid"].ToString());
                                        unitAliases.Add(dr["lastCid"].ToString(), "u" + alias);
                                    }
                                }
                            }

                            // Once cid[i] has an alias, the rptname of that unit table becomes an
                            // extra unit name column, headed with the year, next to the value.
                            sql = sql + " ," + unitAliases[cid[i]] + ".rptname as [" + year + "单位名称],dbo.GetValue(d" + i.ToString() + ".val,d" + i.ToString() + ".v_type) as [" + year + "表数值]   ";
                            sql2 = sql2 + joins + " left join [Stat_RptData" + cid[i] + "] d" + i.ToString()
                                 + " on d" + i.ToString() + ".Uid = " + unitAliases[cid[i]] + ".uid "
                                 + " and d" + i.ToString() + ".tid = '" + tid[i] + "' "
                                 + " and d" + i.ToString() + ".relrid=" + tableId
                                 + " and  d" + i.ToString() + ".rowid=" + tableRow
                                 + " and d" + i.ToString() + ".colid = " + tableCol + "  ";
                            sql3 = sql3 + zu0 + " dbo.GetValue(d" + i.ToString() + ".val,d" + i.ToString() + ".v_type)   " + szu0 + "  ";
                        }
                    }
                    else
                    {
                        // A literal term contributes only to the condition and adds no column or
                        // join.
                        sql3 = sql3 + zu0 + firdesc + szu0 + "  ";
                    }
                    // This operator joins term i to the next term in the condition.
                    sql3 = sql3 + opra[i].Replace("!=", "<>") + "    ";
                }
                else
                {
                    // An empty desc anywhere in the list discards everything built so far and
                    // returns "".
                    form.Ctx.Put("result", "");
                    return mapping.FindForward("success");
                }
            }


            if (sql != "")
            {
                // With IsPZ "1", the postil table of the first catalog is left-joined on all five
                // keys of D, and only rows whose postil value is NULL or empty are kept. The user
                // condition is wrapped in parentheses so it stays grouped ahead of the added AND.
                if (isPz == "1")
                {
                    sql2 = sql2 + " LEFT JOIN [Stat_RptPostil" + cid[0] + "] P ON p.uid = d.uid\r\n                                                                            AND p.tid = d.tid\r\n                                                                            AND p.relrid = d.relrid\r\n                                                                            AND p.rowid = d.rowid\r\n                                                                            AND p.colid = d.colid ";
                    sql1 = sql + sql2 + " where ( " + sql3 + " ) AND ISNULL(CAST(p.val AS VARCHAR(8000)), '') = '' ";
                }
                else
                {
                    sql1 = sql + sql2 + " where " + sql3;
                }
            }

            // On the normal path this is the complete statement: columns, joins, then the where
            // condition.
            form.Ctx.Put("result", sql1);
            return mapping.FindForward("success");
        }
    }

}
