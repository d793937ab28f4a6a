// CellSql: the generator of a report template's auto-fill SQL (自动提数), as its callers (GenSpAction,
// TemplateView, GetSQL5BySynProc) use it and the code reads it back: AutoData runs the procedure
// Stat_AutoData<tid> (@nodeid, @uid, @startdate, @enddate) and GenCommonCellData1 each cell's SQL4;
// OpProce/GetSQL5BySynProc parse the procedure text kept in Stat_RptTemplates.SqlView (first statement
// "select … into [#stat_templatetemptable<tid>] … where uid=@uid and a01_node_r.nodeid=@nodeid", then
// per cell "delete … relrid='r' and rowid='i' and colid='j'", "select @val=count(distinct cast(a00 …))
// … where (…)", "if …"); the postil run reads SQL2 (the cell's key list). A cell's tables, joins and
// conditions are gathered as AnalysisPensonSQL gathers them: the template's join (STAT_RPTJOINTBL), and
// the Stat_RptRCDfn rows of the template, the area, the row, the column and the cell; people reach a
// unit through Stat_RptUnitRel.RelB00.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using SolraDex.BAP.Util;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web
{
    public class CellSql
    {
        private class Cell
        {
            public int RelRid, RowId, ColId;
            public List<string> Joins = new List<string>(), Conditions = new List<string>();
        }

        /// <summary>The values of a statement as @p0, @p1, …</summary>
        private static SqlParameter[] P(params object[] values)
        {
            SqlParameter[] ps = new SqlParameter[values.Length];
            for (int i = 0; i < values.Length; i++) ps[i] = new SqlParameter("@p" + i, values[i]);
            return ps;
        }

        private static readonly string Conn = DataSource.GetConnStr();

        /// <summary>Default conditions of the whole report table: the CdtStr of its (RelRid 0, RowId 0, ColId 0) rows.</summary>
        public List<string> GetRptTableCondition(string tid)
        {
            List<string> list = new List<string>();
            DataTable dt = SqlHelper.ExecuteDataset(Conn, CommandType.Text, "select CdtStr from Stat_RptRCDfn where Tid=@p0 and RelRid=0 and RowId=0 and ColId=0", P(tid)).Tables[0];
            foreach (DataRow dr in dt.Rows)
                if (Convert.ToString(dr["CdtStr"]).Trim() != "")
                    list.Add(Params(Convert.ToString(dr["CdtStr"])));
            return list;
        }

        public void DeleteCellSQL(string tid)
        {
            SqlHelper.ExecuteNonQuery(Conn, CommandType.Text, "delete from Stat_RptCellSql where Tid=@p0", P(tid));
        }

        /// <summary>One Stat_RptCellSql row per defined cell: SQL columns, SQL1 joins, SQL2 key list, SQL3 conditions, SQL4 count.</summary>
        public void GenSQL(string tid)
        {
            string main, key;
            List<Cell> cells = Cells(tid, out main, out key);
            foreach (Cell c in cells)
            {
                string from = " from " + main + " " + string.Join(" ", c.Joins.ToArray());
                string where = " where uid=@UID" + (c.Conditions.Count > 0 ? " and (" + string.Join(") and (", c.Conditions.ToArray()) + ")" : "");
                string sql2 = "select distinct " + main + "." + key + from + where;
                string sql4 = "select count(distinct cast(" + main + "." + key + " as varchar(36)))" + from + where;
                SqlHelper.ExecuteNonQuery(Conn, CommandType.Text, "delete from Stat_RptCellSql where Tid=@p0 and RelRid=@p1 and RowId=@p2 and ColId=@p3; " +
                    "insert into Stat_RptCellSql(ID,Tid,RelRid,RowId,ColId,SQL,SQL1,SQL2,SQL3,SQL4,SQL5) values(newid(),@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,'')",
                    P(tid, c.RelRid, c.RowId, c.ColId, main + "." + key, string.Join(" ", c.Joins.ToArray()), sql2, string.Join(" and ", c.Conditions.ToArray()), sql4));
            }
        }

        /// <summary>The procedure Stat_AutoData&lt;tid&gt;, kept as the template's SqlView and created in the database.</summary>
        public void GenSp(string tid)
        {
            Stat_RptTemplates t = new Stat_RptTemplatesDAO().GetStat_RptTemplates(tid);
            string main, key;
            List<Cell> cells = Cells(tid, out main, out key);
            string temp = "[#stat_templatetemptable" + tid + "]";
            string data = "[Stat_RptData" + t.Cid + "]";
            List<string> joins = new List<string>();
            List<string> columns = new List<string> { main + "." + key, "Stat_RptUnitRel.Uid" };
            foreach (Cell c in cells)
            {
                foreach (string j in c.Joins) if (!joins.Contains(j)) joins.Add(j);
                foreach (string cond in c.Conditions) Columns(cond, columns);
            }
            StringBuilder sp = new StringBuilder();
            sp.Append("CREATE PROCEDURE [dbo].[" + t.SpName + "] @nodeid varchar(36), @uid varchar(36), @startdate datetime, @enddate datetime\r\nAS\r\nBEGIN\r\ndeclare @val int");
            sp.Append("\r\nselect " + string.Join(",", columns.ToArray()) + " into " + temp + " from " + main + " " + string.Join(" ", joins.ToArray()) + " where uid=@uid and a01_node_r.nodeid=@nodeid");
            foreach (Cell c in cells)
            {
                string where = c.Conditions.Count == 0 ? "(1=1)" : "(" + Regex.Replace(string.Join(") and (", c.Conditions.ToArray()), @"\b[A-Za-z_]\w*\.([A-Za-z_]\w*)\b", "a01.$1") + ")";
                sp.AppendFormat("\r\ndelete from {0} where uid=@uid and tid='{1}' and relrid='{2}' and rowid='{3}' and colid='{4}'", data, tid, c.RelRid, c.RowId, c.ColId);
                sp.AppendFormat("\r\nselect @val=count(distinct cast({0} as varchar(36))) from {1} a01 where {2}", key.ToLower(), temp, where.Replace("@UID", "@uid"));
                sp.AppendFormat("\r\nif @val<>0 insert into {0}(Uid,Tid,RelRid,RowId,ColId,Val,V_Type) values(@uid,'{1}',{2},{3},{4},@val,0)", data, tid, c.RelRid, c.RowId, c.ColId);
            }
            sp.Append("\r\ndrop table " + temp + "\r\nEND");
            string text = sp.ToString();
            DataSource.ExecuteNonQuery("if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[" + t.SpName + "]') and OBJECTPROPERTY(id, N'IsProcedure') = 1) drop procedure [dbo].[" + t.SpName + "]");
            DataSource.ExecuteNonQuery(text);
            SqlHelper.ExecuteNonQuery(Conn, CommandType.Text, "update Stat_RptTemplates set SqlView=@p0 where Tid=@p1", P(text, tid));
        }

        /// <summary>SQL5 of each cell, cut from the procedure text as the reverse look-up reads it.</summary>
        public void GenSpAndCellSql(string tid)
        {
            new OpProce().OpSpecialstoredprocedure(tid);
        }

        /// <summary>The view Stat_TemplateView&lt;tid&gt;: the template's main rows with the unit each is counted for.</summary>
        public void GenView(string tid)
        {
            Stat_RptTemplates t = new Stat_RptTemplatesDAO().GetStat_RptTemplates(tid);
            string main, key;
            List<Cell> cells = Cells(tid, out main, out key);
            List<string> joins = new List<string>();
            foreach (Cell c in cells)
                foreach (string j in c.Joins) if (!joins.Contains(j)) joins.Add(j);
            if (joins.Count == 0) joins.AddRange(BaseJoins(main));
            DataSource.ExecuteNonQuery("if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[" + t.ViewName + "]')) drop view [dbo].[" + t.ViewName + "]");
            DataSource.ExecuteNonQuery("create view [dbo].[" + t.ViewName + "] as select distinct " + main + "." + key + ", Stat_RptUnitRel.Uid from " + main + " " + string.Join(" ", joins.ToArray()));
        }

        /// <summary>The template's cells with their joins and conditions; main is the counted table (by sqlTyp: 2 B01, 3 D01, else A01).</summary>
        private List<Cell> Cells(string tid, out string main, out string key)
        {
            DataTable rc = SqlHelper.ExecuteDataset(Conn, CommandType.Text, "select * from Stat_RptRCDfn where Tid=@p0", P(tid)).Tables[0];
            DataRow[] typ = rc.Select("SqlTyp<>4 and SqlTyp<>100 and SqlTyp<>10");
            string sqlTyp = typ.Length > 0 ? Convert.ToString(typ[0]["SqlTyp"]) : "1";
            main = sqlTyp == "2" ? "B01" : sqlTyp == "3" ? "D01" : "A01";
            key = main == "B01" ? "B00" : main == "D01" ? "D00" : "A00";
            Stat_RptTemplates t = new Stat_RptTemplatesDAO().GetStat_RptTemplates(tid);
            List<string> tableJoins = BaseJoins(main);
            if (t.JoinId != 0)
                AddJoins(Convert.ToString(SqlHelper.ExecuteScalar(Conn, CommandType.Text, "SELECT JOINSTR FROM STAT_RPTJOINTBL WHERE ID=@p0", P(t.JoinId))), tableJoins);
            List<Cell> cells = new List<Cell>();
            DataTable areas = SqlHelper.ExecuteDataset(Conn, CommandType.Text, "select RelRid, RowNum, ColNum from Stat_RptAreaDfn where Tid=@p0 and RelRid<100 order by RelRid", P(tid)).Tables[0];
            foreach (DataRow area in areas.Rows)
            {
                int relrid = Convert.ToInt32(area["RelRid"]);
                for (int r = 1; r <= Convert.ToInt32(area["RowNum"]); r++)
                    for (int c = 1; c <= Convert.ToInt32(area["ColNum"]); c++)
                    {
                        string own = string.Format("(RowId={1} and ColId={2}) or (RowId={1} and ColId=0) or (RowId=0 and ColId={2})", relrid, r, c);
                        DataRow[] ownRows = rc.Select("(RelRid=" + relrid + " or RelRid=0) and (" + own + ")");
                        if (ownRows.Length == 0) continue;
                        Cell cell = new Cell { RelRid = relrid, RowId = r, ColId = c };
                        cell.Joins.AddRange(tableJoins);
                        foreach (DataRow d in rc.Select("(RelRid=" + relrid + " or RelRid=0) and ((RowId=0 and ColId=0) or " + own + ")"))
                        {
                            if (Convert.ToString(d["SqlTyp"]) == "10") continue;
                            AddJoins(Convert.ToString(d["JoinStr"]), cell.Joins);
                            if (Convert.ToString(d["JoinID"]) != "" && Convert.ToString(d["JoinID"]) != "0")
                                AddJoins(Convert.ToString(SqlHelper.ExecuteScalar(Conn, CommandType.Text, "SELECT JOINSTR FROM STAT_RPTJOINTBL WHERE ID=@p0", P(d["JoinID"]))), cell.Joins);
                            string cdt = Convert.ToString(d["CdtStr"]).Trim();
                            if (cdt != "" && !cell.Conditions.Contains(Params(cdt))) cell.Conditions.Add(Params(cdt));
                        }
                        cells.Add(cell);
                    }
            }
            return cells;
        }

        /// <summary>How the counted rows reach the node and the unit (Stat_RptUnitRel.RelB00: the person's unit BJXA0119, or the unit itself).</summary>
        private static List<string> BaseJoins(string main)
        {
            if (main == "A01")
                return new List<string> { "inner join A01_Node_R on A01_Node_R.A00=A01.A00", "inner join Stat_RptUnitRel on Stat_RptUnitRel.RelB00=A01.BJXA0119" };
            return new List<string> { "inner join " + main + "_Node_R a01_node_r on a01_node_r." + (main == "B01" ? "B00" : "D00") + "=" + main + "." + (main == "B01" ? "B00" : "D00"),
                "inner join Stat_RptUnitRel on Stat_RptUnitRel.RelB00=" + main + "." + (main == "B01" ? "B00" : "D00") };
        }

        /// <summary>The "inner|left join T on a.x=b.y [and …]" clauses of a join string, each once.</summary>
        private static void AddJoins(string joinStr, List<string> joins)
        {
            if (string.IsNullOrEmpty(joinStr)) return;
            joinStr = Regex.Replace(joinStr, @"dbo\.", "", RegexOptions.IgnoreCase);
            foreach (Match m in Regex.Matches(joinStr, @"(inner|left) +join +\w+ +on +\w+\.\w+ *= *\w+\.\w+( +and +\w+\.\w+ *= *\w+\.\w+)*", RegexOptions.IgnoreCase))
                if (!joins.Exists(j => string.Equals(j, m.Value, StringComparison.OrdinalIgnoreCase)))
                    joins.Add(m.Value);
        }

        /// <summary>Table.Column names a condition reads, each column once (the temporary table keeps one column per name).</summary>
        private static void Columns(string cdt, List<string> columns)
        {
            foreach (Match m in Regex.Matches(cdt, @"\b([A-Za-z_]\w*)\.([A-Za-z_]\w*)\b"))
                if (!columns.Exists(c => c.EndsWith("." + m.Groups[2].Value, StringComparison.OrdinalIgnoreCase)))
                    columns.Add(m.Value);
        }

        /// <summary>The period placeholders of the condition editor as procedure parameters.</summary>
        private static string Params(string cdt)
        {
            return cdt.Replace("`StartDate()`", "@StartDate").Replace("`EndDate()`", "@EndDate");
        }
    }
}
