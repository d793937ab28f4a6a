/*
 * Two actions for cell annotations. EditPostil lists a template's annotation rows that have both a
 * table name and an order, sorted by InpFrq. GetPostilFromCell builds the text of one export item:
 * it reads the item's dataSrc and flag and resolves every cell reference in dataSrc against a
 * per-catalog annotation table. It joins the found values with separators that depend on the shape
 * of dataSrc and on the flag, then replaces the item's row in a per-catalog export data table.
 * Both per-catalog table names are built by appending Cid to a fixed prefix.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using System;
using System.Data;
using System.Web;

namespace SolraDex.Stat.Web.MeldaLin.Postil
{
    internal class EditPostil : SolraDex.ezWeb.Controller.Action
    {
        #region Method - public FDat_Result Execute(  )

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string Uid = request["Uid"];
            string Cid = request["Cid"];
            string Tid = request["Tid"];

            string tsql = "";

            if (Tid != null)
            {
                try
                {
                    // Rows whose Tname or Torder is null or empty are left out; dt reaches the
                    // context only when at least one row matched.
                    tsql = "SELECT * FROM dbo.Stat_RptCellPostil WHERE Tid= '" + SqlText(Tid) + "' AND ISNULL(Tname,'')<>'' AND ISNULL(Torder,'')<>'' order by InpFrq";
                    DataTable dtTemp = DataSource.ExecuteQuery(tsql);
                    if (dtTemp.Rows.Count > 0)
                    {
                        form.Ctx.Put("dt", dtTemp);
                    }

                }
                catch (Exception ee)
                {
                    form.Ctx.Put("exception", ee);
                }
            }
            return mapping.FindForward("success");
        }

        #endregion Method - public FDat_Result Execute(  )

        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
    }

    /// <summary>
    /// 初始化批注
    /// </summary>
    internal class GetPostilFromCell : SolraDex.ezWeb.Controller.Action
    {
        #region Method - public FDat_Result Execute(  )

        /// <summary>
        /// Builds one value for the export item (Tid, OrderId) from the annotation cells of unit
        /// Uid and writes it back. The steps run in order: read dataSrc and flag, parse the cell
        /// references, look each one up, join the results, then delete and reinsert the item's data
        /// row.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string Uid = request["Uid"];
            string Cid = request["Cid"];
            string Tid = request["Tid"];
            string OrderId = request["OrderId"];
            string val = "";
            string tablename = "";
            string sql = "";
            string DataSrc = "";
            string flag = "";
            string tname = "";
            string postilDataTable = "";
            string unitName = "";
            string srcItem = "";

            string[] TempStr = new string[0];
            // Cid is appended to the table prefixes inside brackets; SqlName doubles any ']' so
            // the name stays one bracketed identifier, and a null Cid leaves the bare prefixes.
            tablename = "[Stat_RptTemplatesExpData" + SqlName(Cid) + "]";
            postilDataTable = "[Stat_RptPostil" + SqlName(Cid) + "]";
            if (Tid != null)
            {
                try
                {
                    // int.Parse throws for a missing or non-numeric OrderId; that exception is
                    // caught below and stored in the context.
                    sql = "SELECT dataSrc,flag FROM dbo.Stat_RptTemplatesExpDfn WHERE Tid= '" + SqlText(Tid) + "' AND  OrderId=" + int.Parse(OrderId);
                    DataTable dt_dataSrc = DataSource.ExecuteQuery(sql);
                    if (dt_dataSrc.Rows.Count > 0)
                    {
                        DataSrc = dt_dataSrc.Rows[0][0].ToString();
                        flag = dt_dataSrc.Rows[0][1].ToString();
                    }
                    else
                    {
                        // An unknown Tid and OrderId pair ends the action with the failure
                        // forward, before anything is deleted or written.
                        return mapping.FindForward("failure");
                    }

                    // A ';' anywhere after the first character selects the grouped form. dataSrc
                    // is split into groups, each one either a '|' list of references or a single
                    // reference, and group texts are separated by '$'. A ';' only at position 0
                    // does not count, and the other branch handles the text instead.
                    if (DataSrc.IndexOf(";") > 0)
                    {
                        string[] srctemp = DataSrc.Split(';');
                        val = "";
                        for (int k = 0; k < srctemp.Length; k++)
                        {
                            if (srctemp[k].IndexOf("|") >= 0)
                            {
                                string[] tmpSrc = srctemp[k].Split('|');
                                #region 多值
                                for (int i = 0; i < tmpSrc.Length; i++)
                                {
                                    srcItem = tmpSrc[i];
                                    if (srcItem.IndexOf(",") >= 0)
                                    {
                                        // Each reference is a 'relrid,rowid,colid' triple wrapped
                                        // in one character on each side; Substring drops the first
                                        // and last character, so '(3,5,2)' becomes '3,5,2'.
                                        srcItem = srcItem.Substring(1, srcItem.Length - 2);
                                        // TempStr holds the three parsed integers; a reference
                                        // with fewer than three parts makes the index in the query
                                        // below throw.
                                        TempStr = CellPos(srcItem);
                                        // Only values parsed by CellPos are placed unquoted into
                                        // the query. The first matching row supplies the title in
                                        // tname and the value, in which every '#' becomes a
                                        // full-width colon.
                                        sql = @"select val,valTitle from " + postilDataTable + "where uid='" + SqlText(Uid) + "' and tid='" + SqlText(Tid) + "' and relrid=" + TempStr[0] + "and rowid=" + TempStr[1] + " and colid=" + TempStr[2];
                                        DataTable dt = DataSource.ExecuteQuery(sql);
                                        if (dt.Rows.Count > 0)
                                        {
                                            tname = dt.Rows[0][1] + "";
                                            unitName = dt.Rows[0][0] + "";
                                            unitName = unitName.Replace("#", "：");
                                            // Values within a group are joined with '∮', and
                                            // references with no matching row add nothing. The val
                                            // == "" test looks at the whole accumulated text, so
                                            // the first value of every later group is appended as
                                            // '$∮value'.
                                            if (val == "")
                                            {
                                                
                                                val = unitName;
                                            }
                                            else
                                            {
                                                val = val + "∮" + unitName ;
                                            }
                                        }
                                    }
                                }
                                // Every '|' group closes with '$', even when none of its
                                // references matched, so empty groups keep their place.
                                val += "$";
                                #endregion //多值
                            }
                            else
                            {
                                // A single-reference group closes with '$' only when it contains a
                                // comma; a group without one adds no marker at all.
                                if (srctemp[k].IndexOf(",") >= 0)
                                {
                                    srcItem = srctemp[k].Substring(1, srctemp[k].Length - 2);
                                    TempStr = CellPos(srcItem);
                                    sql = @"select val,valTitle from " + postilDataTable + "where uid='" + SqlText(Uid) + "' and tid='" + SqlText(Tid) + "' and relrid=" + TempStr[0] + "and rowid=" + TempStr[1] + " and colid=" + TempStr[2];
                                    DataTable dt = DataSource.ExecuteQuery(sql);
                                    if (dt.Rows.Count > 0)
                                    {
                                        tname = dt.Rows[0][1] + "";
                                        unitName = dt.Rows[0][0] + "";
                                        unitName = unitName.Replace("#", "：");
                                        val += unitName ;
                                    }
                                    val += "$";
                                }
                            }
                        }
                        // '$∮' is turned back into '$', and the final character, the last group's
                        // '$', is cut off. For groups 'A∮B' and 'C', the text 'A∮B$∮C$' becomes
                        // 'A∮B$C'. Line breaks inside the values then become '∮'.
                        if (val != "")
                        {
                            val = val.Replace("$∮", "$");
                            val = val.Substring(0, val.Length - 1);
                            if (val.IndexOf("\r\n") >= 0)
                            {
                                val = val.Replace("\r\n", "∮");
                            }
                        }
                    }
                    else
                    {
                        //通过UID获取名称
                        string sqltemp = "SELECT RptName FROM dbo.Stat_RptUnits WHERE uid='" + SqlText(Uid) + "'";
                        // In the ungrouped form the unit's RptName is fetched once; it is used
                        // only when flag is '4', where it prefixes the value with '§'.
                        string unitnametemp = Convert.ToString(DataSource.ExecuteScalar(sqltemp));

                        
                        // For a '|' list with flag '4', '#' is removed from each value, the first
                        // non-empty value is written as 'RptName§value' and later ones are
                        // appended with '∮'. With any other flag, values are joined by CRLF, so
                        // 'A' and 'B' give 'A', CRLF, 'B'. Empty values are skipped in both cases.
                        if (DataSrc.IndexOf("|") >= 0)
                        {
                            string[] temps = DataSrc.Split('|');
                            val = "";
                            for (int k = 0; k < temps.Length; k++)
                            {
                                srcItem = temps[k];
                                if (srcItem.IndexOf(",") > -1)
                                {
                                    srcItem = srcItem.Substring(1, srcItem.Length - 2);
                                    TempStr = CellPos(srcItem);

                                   

                                    sql = @"select val,valTitle from " + postilDataTable + "where uid='" + SqlText(Uid) + "' and tid='" + SqlText(Tid) + "' and relrid=" + TempStr[0] + "and rowid=" + TempStr[1] + " and colid=" + TempStr[2];
                                    DataTable dt = DataSource.ExecuteQuery(sql);
                                    if (dt.Rows.Count > 0)
                                    {
                                        tname = dt.Rows[0][1] + "";
                                        unitName = dt.Rows[0][0] + "";

                                        if (flag == "4")
                                        {
                                            unitName = unitName.Replace("#", "");
                                        }
                                        if (unitName != "")
                                        {
                                            if (val == "")
                                            {
                                                if (flag == "4")
                                                {
                                                    val = unitnametemp + "§" + unitName;
                                                }
                                                else
                                                {
                                                    val = unitName;
                                                }
                                                
                                            }
                                            else
                                            {
                                                if (flag == "4")
                                                {
                                                    val = val + "∮" + unitName+"";
                                                }
                                                else
                                                {
                                                    val = val + "\r\n" + unitName;
                                                }
                                                
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (DataSrc.IndexOf(",") > -1)
                            {
                                // With a single reference the stored value is taken as it is. With
                                // flag '4' it gets the 'RptName§' prefix only if it contained '#',
                                // which is then removed; text without a comma leaves val empty.
                                srcItem = DataSrc.Substring(1, DataSrc.Length - 2);
                                TempStr = CellPos(srcItem);
                                sql = @"select val,valTitle from " + postilDataTable + "where uid='" + SqlText(Uid) + "' and tid='" + SqlText(Tid) + "' and relrid=" + TempStr[0] + "and rowid=" + TempStr[1] + " and colid=" + TempStr[2];
                                DataTable dt = DataSource.ExecuteQuery(sql);
                                if (dt.Rows.Count > 0)
                                {
                                    tname = dt.Rows[0][1] + "";
                                    val = dt.Rows[0][0] + "";

                                    if (flag == "4")
                                    {
                                        if (val.IndexOf("#") > -1)
                                        {
                                            val = val.Replace("#", "");
                                            val = unitnametemp + "§" + val;
                                        }
                                    }
                                }
                            }
                        }
                        // With flag '4' any remaining CRLF is turned into '∮', so a flag-4 value
                        // never contains line breaks.
                        if (flag == "4")
                        {
                            if (val.IndexOf("\r\n") > -1)
                            {
                                val = val.Replace("\r\n", "∮");
                            }
                        }
                    }
                    // The delete and the later insert are sent together as one batch through a
                    // single ExecuteNonQuery, which replaces the item's old row. OrderId is parsed
                    // for the delete, while the insert uses its escaped text.
                    sql = "delete from " + tablename + "where uid='" + SqlText(Uid) + "' and tid='" + SqlText(Tid) + "' and OrderId=" + int.Parse(OrderId);
                    
                    // Flags '1' and '2' renumber the lines of the value before it is stored.
                    if (flag == "1" || flag == "2")
                    {
                        val = UpdatePostilTypeOneOrTwo(val);
                    }
                    // valTitle gets the title of the last reference that matched, or an empty
                    // string when none did.
                    sql = sql + "insert into " + tablename + "(Uid,Tid,OrderId,val,valTitle) values('" + SqlText(Uid) + "','" + SqlText(Tid) + "','" + SqlText(OrderId) + "','" + SqlText(val) + "','" + SqlText(tname) + "')";
                    DataSource.ExecuteNonQuery(sql);
                }
                catch (Exception ee)
                {
                    form.Ctx.Put("exception", ee);
                }
            }
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 处理1 2 类型的批注
        /// </summary>
        /// <param name="tempval"></param>
        /// <returns></returns>
        public static string UpdatePostilTypeOneOrTwo(string tempval)
        {
            // Every line-break variant becomes 'Ʊ', spaces are removed everywhere, and pairs of
            // 'Ʊ' are collapsed in a single pass before the text is split into lines. A run of
            // four separators therefore still leaves an empty line.
            string[] ss = tempval.Replace("\r\n\r\n", "Ʊ").Replace("\r\n", "Ʊ").Replace("\r", "Ʊ").Replace("\n", "Ʊ").Replace("\r", "Ʊ").Replace("\n", "Ʊ").Replace(" ", "").Replace("<\br>", "Ʊ").Replace("ƱƱ", "Ʊ").Split('Ʊ');

            string resultTemp = "";
            // Each line's '§' fields are rebuilt with the second field replaced by the 1-based
            // line number, and a line without '§' is kept as it is. For example, 'a§x§b' on the
            // second line becomes 'a§2§b'.
            for (int ii = 0; ii < ss.Length; ii++)
            {
                string stempedit = ss[ii];
                string[] ssedit = stempedit.Split('§');
                for (int m = 0; m < ssedit.Length; m++)
                {
                    if (m == 1)
                    {
                        int total = ii + 1;
                        resultTemp = resultTemp + total + "§";
                    }
                    else
                    {
                        resultTemp = resultTemp + ssedit[m] + "§";
                    }
                }
                // Removes the trailing '§' and ends the line with CRLF; the Substring after the
                // loop removes the last CRLF. Empty input traces to '§', then CRLF, then an empty
                // result.
                resultTemp = resultTemp.Substring(0, resultTemp.Length - 1) + "\r\n";
            }
            resultTemp = resultTemp.Substring(0, resultTemp.Length - 2);
            return resultTemp;
        }
        #endregion Method - public FDat_Result Execute(  )

        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Doubles ']' so the value stays inside one bracket-quoted identifier; null gives an empty
        /// string.
        /// </summary>
        private static string SqlName(string value)
        {
            return value == null ? "" : value.Replace("]", "]]");
        }

        /// <summary>
        /// Splits 'relrid,rowid,colid' and normalises the first three parts through int.Parse,
        /// which accepts surrounding spaces but throws on empty or non-numeric parts. For example,
        /// ' 3,05,2' gives '3', '5', '2'. Extra parts are returned untouched, and fewer than three
        /// parts are returned as they are.
        /// </summary>
        private static string[] CellPos(string value)
        {
            string[] parts = value.Split(',');
            for (int i = 0; i < parts.Length && i < 3; i++)
            {
                parts[i] = int.Parse(parts[i]).ToString();
            }
            return parts;
        }
    }
}
