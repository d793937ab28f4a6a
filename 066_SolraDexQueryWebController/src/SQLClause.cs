/*
 * Holds the pieces of a select statement and builds join text between information tables.
 * SqlClause assembles a distinct select from the stored select, from, join and where pieces. The
 * GetJoinString overloads look up the join condition for a source and destination table in
 * s_TableLinkInf and emit a left join. The list overload chains joins from a main table to several
 * others, bridging between table groups through A02, A01 and B01 and optionally restricting to
 * single-row records.
 */
using System;

namespace SolraDex.Query.Web.Controller
{
	public class SQLClause
	{
        private string[] whereItem;
        private string[] joinItem;


		public SQLClause()
		{
		}

		
		private string selectClause = "";
		public string SelectClause
		{
			get{return selectClause;}
			set{selectClause = value;}
		}
	
		private string fromClause = "";
		public string FromClause
		{
			get{return fromClause;}
			set{fromClause = value;}
		}

		private string whereClause  = "";
		public string WhereClause
		{
			get{return whereClause;}
			set{whereClause = value;}
		}

        private string joinClause = "";
        public string JoinClause
        {
            get { return joinClause; }
            set { joinClause = value; }
        }

        public string[] WhereItem
        {
            get{return whereItem;}
            set{whereItem = value;}
        }

        public string[] JoinItem
        {
            get { return joinItem; }
            set { joinItem = value; }
        }
		

        private string orderClause = "";
		/// <summary>
		/// Attribute orderClause
		/// </summary>
        public string OrderClause
        {
            get{return orderClause;}
            set{orderClause = value;}
        }

        private string groupId = "";
		public string GroupId
		{
            get { return groupId; }
            set { groupId = value; }
		}

		//生成Where语句
		public String SqlClause()
		{
		    String StrSQL = "";
            // The select column is prefixed with FromClause, so SelectClause must be one column
            // and FromClause one table. For example, from A01, select A00 and where A01.A0101='x'
            // give " select  distinct A01.A00 from A01  where A01.A0101='x'". The where keyword is
            // always emitted, so WhereClause must not be empty. Only these four fields feed the
            // statement.
            StrSQL = " select  distinct " + this.fromClause + "." + this.selectClause + " from " + this.fromClause + " " + joinClause + " where " + this.whereClause;
			return StrSQL;
		}

        public string GetJoinString(string desTbl)
        {
            string cmpExpr = "";
            string joinStr = "";
            // Adding "" to ExecuteScalar's result turns a missing link row into "", so the method
            // returns "" rather than a join with an empty ON.
            cmpExpr = DataSource.ExecuteScalar("select cmpExpr from s_TableLinkInf where srctbl='" + QueryWebCommon.EscapeSql(this.FromClause) + "' and destbl='" + QueryWebCommon.EscapeSql(desTbl) + "'") + "";
            if (cmpExpr != "")
            {
                joinStr = " left JOIN " + desTbl + " ON " + cmpExpr;
            }
            return joinStr;
        }
        /// <summary>
        /// Same lookup as the instance overload, with an explicit source table in place of
        /// FromClause.
        /// </summary>
        public static string GetJoinString(string srcTbl, string desTbl)
        {
            string cmpExpr = "";
            string joinStr = "";
            cmpExpr = DataSource.ExecuteScalar("select cmpExpr from s_TableLinkInf where srctbl='" + QueryWebCommon.EscapeSql(srcTbl) + "' and destbl='" + QueryWebCommon.EscapeSql(desTbl) + "'") + "";
            if (cmpExpr != "")
            {
                joinStr = " left JOIN " + desTbl + " ON " + cmpExpr;
            }
            return joinStr;
        }
        /// <summary>
        /// Adds a join for desTbl to the existing JoinStr unless desTbl already appears in it as "
        /// X " or " [X] ". It returns the whole extended string, or "" when the table is already
        /// joined or no link row exists, so callers must keep their previous string on "". For
        /// example, JoinStr " left JOIN B05 ON ..." with desTbl B05 gives "".
        /// </summary>
        public static string GetJoinString(string srcTbl, string desTbl, string JoinStr)
        {
            //如果表已经Join过则返回空
            string joinStr = "";
            if (JoinStr.IndexOf(" " + desTbl + " ") < 0 && JoinStr.IndexOf(" [" + desTbl + "] ") < 0)
            {
                string cmpExpr = DataSource.ExecuteScalar("select cmpExpr from s_TableLinkInf where srctbl='" + QueryWebCommon.EscapeSql(srcTbl) + "' and destbl='" + QueryWebCommon.EscapeSql(desTbl) + "'") + "";
                if (cmpExpr != "")
                    joinStr = JoinStr + " left JOIN " + desTbl + " ON " + cmpExpr;
            }
            return joinStr;
        }
        /// <summary>
        /// Builds the join text needed to reach every table in ArrTable from MainTable, comparing
        /// table names in upper case. The main table's group code comes from s_InfsetDefine; the
        /// code plus "01" names the group's 01 table, and the code plus "00" is the column they
        /// join on. With isSingleRow, the A02 condition uses A0299 instead of A0226, and
        /// multi-record tables also get their ...99=1 condition.
        /// </summary>
        public static string GetJoinString(string MainTable, System.Collections.IList ArrTable,bool isSingleRow)
        {
            MainTable = MainTable.ToUpper();
            string grpnum = DataSource.ExecuteScalar("select grpcod from s_InfsetDefine where tblcod='" + QueryWebCommon.EscapeSql(MainTable) + "' ")+"";
            grpnum = grpnum.ToUpper();
            string joinSpcStr = "";
            string joinStr = "";
            string subTab = grpnum + "01";
            string grpTable = grpnum + "00";
            string join = " left join ";
            string joinedTable = "";
            string joinTable = "A02";
            string joinTableField = "A0201B";
            string joinAdicoYn = " and A02.A0226='1'";

            if (isSingleRow)
            {
                joinAdicoYn = " and A02.A0299='1'";
            }
            foreach (string desTable in ArrTable)
            {
                string desTableName = desTable.ToUpper();
                if (desTableName != "")
                {
                    if (desTableName != MainTable)
                    {
                        string desGrpNum = DataSource.ExecuteScalar("select grpcod from s_InfsetDefine where tblcod='" + QueryWebCommon.EscapeSql(desTableName) + "' ")+"";
                        desGrpNum = desGrpNum.ToUpper();

                        if (desGrpNum == grpnum)
                        {
                            // Same group: join the group's 01 table once, unless the main table is
                            // that table. For example, main table A05 in group A gives " left join
                            // A01 on A05.A00=A01.A00 ".
                            if (joinStr == "" && subTab != MainTable)
                            {
                                joinStr = join + " " + subTab + " on " + MainTable + "." + grpTable + "=" + subTab + "." + grpTable + " ";
                            }
                        }
                        else
                        {
                            // Other group: the same 01 join is made first, unless the main table
                            // is A02 or the group's 01 table, because the bridge below starts from
                            // the 01 table.
                            if (joinStr == "" && joinTable != MainTable && subTab != MainTable)
                            {
                                joinStr = join + " " + subTab + " on " + MainTable + "." + grpTable + "=" + subTab + "." + grpTable + " ";//1
                            }

                            // The bridge between groups is built once, from the first other-group
                            // table seen. From A to B it joins A02 to A01 (skipped when A02 is the
                            // main table or already present) and then B01 through A02.A0201B. From
                            // B to A it joins A02 through B01.B00=A02.A0201B.
                            if (joinSpcStr == "")
                            {
                                if (grpnum == "A" && desGrpNum == "B")
                                {
                                    if (MainTable != joinTable && joinStr.ToUpper().IndexOf(" " + joinTable + " ") < 0 && joinedTable.ToUpper().IndexOf(" " + joinTable + " ") < 0)
                                    {
                                        joinSpcStr = join + " " + joinTable + " on " + subTab + "." + grpTable + "=" + joinTable + "." + grpTable + joinAdicoYn + " ";
                                    }
                                    joinSpcStr = joinSpcStr + " " + join + " B01  on " + joinTable + "." + joinTableField + "=B01.B00 ";
                                }
                                else if (grpnum == "B" && desGrpNum == "A")
                                {
                                    joinSpcStr = join + " " + joinTable + " on " + subTab + "." + grpTable + "=" + joinTable + "." + joinTableField + joinAdicoYn;
                                }

                            }

                            //获取副集和人员的JOIN方法
                            if (grpnum == "B" && desGrpNum == "A")
                            {
                                // For B to A, A01 is added through A02.A00 unless the target is
                                // A02 itself or A01 is already in the bridge; this check means
                                // repeated A tables add it only once.
                                if (desTableName.ToUpper() != joinTable && joinSpcStr.ToUpper().IndexOf(" A01 ") < 0)
                                {
                                    joinSpcStr = joinSpcStr + join + " A01 on " + joinTable + ".A00 = A01.A00 " + joinAdicoYn;
                                }
                            }
                        }

                        // Per-table link from the destination's 01 table. It is skipped for the 01
                        // table itself and for tables already in joinedTable or the bridge. The
                        // spaces around the name make the match whole-word, so a repeated entry in
                        // ArrTable costs no second lookup.
                        if (desTableName != desGrpNum + "01" && joinedTable.ToUpper().IndexOf(" " + desTableName + " ") < 0 && joinSpcStr.ToUpper().IndexOf(" " + desTableName + " ") < 0)
                        {
                            joinedTable = joinedTable + " " + GetJoinString(desGrpNum + "01", desTableName);
                            if (isSingleRow && joinedTable.IndexOf(desTableName + "." + desTableName + "99") < 0)
                            {
                                // Only tables whose isSingleRecord is 0 or false get the
                                // DEST.DEST99=1 filter, and each gets it once because of the
                                // containment check above.
                                string isSingle = DataSource.ExecuteScalar("SELECT isSingleRecord FROM s_InfsetDefine where tblcod ='" + QueryWebCommon.EscapeSql(desTableName) + "'")+"";
                                if (isSingle == "0" || isSingle.ToLower() == "false")
                                {
                                    joinedTable = joinedTable + " and " + desTableName + "." + desTableName + "99=1 ";
                                }
                            }

                        }
                    }
                }
            }

            // Order matters: the group 01 join comes first, then the bridge, then the per-table
            // links, because each ON condition refers to tables joined earlier.
            string strRet = joinStr + " " + joinSpcStr + " " + joinedTable;
            return strRet;
        }
	}
}
