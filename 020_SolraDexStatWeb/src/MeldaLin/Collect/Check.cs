/*
 * Checks one unit's collected report data in two phases. iCheck first re-aggregates the unit's
 * figures into the temporary table Stat_RptDataTemp through Common.Collect. Info then compares
 * that table cell by cell with the Cid-specific data table and returns every cell whose values
 * differ. The comparison runs in both directions, so a cell missing from either table still
 * appears, with the missing side read as 0. Each mismatch becomes a Cell carrying both values as
 * plain decimal strings.
 */
using System;
using SolraDex.ezWeb;
using SolraDex.Stat.Web.Util;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using System.Web.SessionState;
using SolraDex.Stat.Data.Collect;

namespace SolraDex.Stat.Web.MeldaLin.Collect
{

    public class Check
    {
        /// <summary>
        /// The order is required: the temporary table must be filled before Info reads it, so the
        /// comparison reflects a fresh aggregation for Uid.
        /// </summary>
        public static IList iCheck(string Uid, string Cid)
        {
            IList Cells = new System.Collections.ArrayList();

            // The all-unit and all-state settings of the collection, together with the unit's
            // hierarchy name, choose the SQL that picks which units take part in the aggregation.
            bool ifCAll = SysUtil.IsCollectAllUnit(Cid);
            bool ifSAll = SysUtil.IsCollectAllState(Cid);
            string strHiberarchy = Common.GetHiberName(Uid);
            string strUnitSql = Common.GetUnitSql(ifCAll, ifSAll, Uid, strHiberarchy);
            // The pattern has no placeholder, so every Cid aggregates into the same
            // Stat_RptDataTemp table, which is the fixed name Info compares against.
            string strRptTemp = "Stat_RptDataTemp";
            strRptTemp = string.Format(strRptTemp, Cid);
            ///数据汇总到临时表
            try
            {
                Common.Collect(Uid, Cid, "", "", strRptTemp, strUnitSql, false, false, false);

            }
            catch (Exception e)
            {
                // The exception is enriched rather than wrapped, so callers read the localized
                // context from Data["message"] while its type stays the same.
                e.Data["message"] = "汇总数据到临时表时出现异常，异常描述" + e.Message;
                throw e;
            }
            //对比临时表和数据表中的数据
            try
            {
                Cells = Info(Uid, Cid);
            }
            catch (Exception e)
            {
                e.Data["message"] = "对比临时表和数据表中数据时出现异常，异常描述" + e.Message;
                throw e;
            }

            return Cells;
        }
       
        /// <summary>
        /// Compares whatever the temporary table currently holds, so a direct call without iCheck
        /// sees the result of the last aggregation.
        /// </summary>
        public static IList Info(string Uid, string Cid)
        {
            List<Cell> cells = new List<Cell>();
            SolraDex.Stat.Web.Check.Parser myParser = new SolraDex.Stat.Web.Check.Parser();
            string DataTabName = "[Stat_RptData{0}]";
            // Closing brackets in Cid are doubled so the name stays one bracketed identifier; a
            // null Cid is formatted as an empty string, giving [Stat_RptData].
            DataTabName = string.Format(DataTabName, Cid == null ? Cid : Cid.Replace("]", "]]"));
            string TempTabName = "[Stat_RptDataTemp]";
            // The first half of the UNION keeps data-table cells whose value differs from the temp
            // table or has no temp row; the second half does the reverse, so a one-sided cell
            // shows 0 for the other value. Values are scaled by 10^V_Type, e.g. Val 12345 with
            // V_Type 2 compares as 123.45. UNION also drops rows found by both halves.
            string strSql = "Select tempU.name as [uname],tempT.name as [tname],tempU.Uid as [uid],tempT.Tid as [tid],D.relrid as [relrid],D.rowid as [rowid],D.colid as [colid],isnull(cast(D.Val as numeric(38,8))/power(10,D.V_Type),0) as dVal,isnull(cast(T.Val as numeric(38,8))/power(10,T.V_Type),0) as tVal from {0} D inner join Stat_rptTemplates tempT on tempT.tid=D.tid inner join Stat_rptUnits tempU on tempU.uid=D.uid left join {1} T on D.uid=T.uid and D.tid=T.tid and D.relrid=T.relrid and D.rowid=T.rowid and D.colid=T.colid where D.Uid = '{2}' and isnull(cast(D.Val as numeric(38,8))/power(10,D.V_Type),0)<>isnull(cast(T.Val as numeric(38,8))/power(10,T.V_Type),0) union " +
                " Select tempU.name as [uname],tempT.name as [tname],tempU.Uid as [uid],tempT.Tid as [tid],T.relrid as [relrid],T.rowid as [rowid],T.colid as [colid],isnull(cast(D.Val as numeric(38,8))/power(10,D.V_Type),0) as dVal,isnull(cast(T.Val as numeric(38,8))/power(10,T.V_Type),0) as tVal " +
                " from {1} T inner join Stat_rptTemplates tempT on tempT.tid=T.tid inner join Stat_rptUnits tempU on tempU.uid=T.uid left join {0} D on T.uid=D.uid and T.tid=D.tid and T.relrid=D.relrid and T.rowid=D.rowid and T.colid=D.colid where T.Uid = '{2}' and isnull(cast(D.Val as numeric(38,8))/power(10,D.V_Type),0)<>isnull(cast(T.Val as numeric(38,8))/power(10,T.V_Type),0)";
            // Single quotes in Uid are doubled because it sits inside a quoted literal.
            strSql=string.Format(strSql, DataTabName, TempTabName, Uid == null ? Uid : Uid.Replace("'", "''"));
            
            DataTable linqI = DataSource.ExecuteQuery(strSql);
            if (linqI.Rows.Count > 0)
            {
                foreach (DataRow linqI1 in linqI.Rows)
                {
                    Cell cell = new Cell();
                    cell.C = linqI1["colid"].ToString();
                    cell.R = linqI1["rowid"].ToString();
                    cell.Rel = linqI1["relrid"].ToString();
                    cell.T = linqI1["tid"].ToString();
                    cell.Tname = linqI1["tname"].ToString();
                    cell.Uname = linqI1["uname"].ToString();
                    // The format keeps up to 28 decimals without trailing zeros, so 123.45000000
                    // prints as 123.45 and 5.00000000 as 5.
                    cell.V1 = Convert.ToDecimal(linqI1["dVal"]).ToString("0.############################");
                     cell.V2 = Convert.ToDecimal(linqI1["tVal"]).ToString("0.############################");
                    cells.Add(cell);
                }
            }
            return cells;
        }
    }
}
