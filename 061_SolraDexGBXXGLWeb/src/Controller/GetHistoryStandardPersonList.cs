/*
 * Two page actions for the standard personnel roster. One lists saved history rosters, optionally
 * narrowed by unit and by a name fragment. It also returns a table of the units that each history
 * roster contains. The other loads the roster rows saved for one or more units and reloads the
 * same people from the live personnel tables. It then marks each person as added ("in"), removed
 * ("out") or changed, together with the changed fields. Both put their tables into form.Ctx under
 * fixed keys and always forward to "success"; the comparison action reports failures through
 * "err", "error" and a null "dt" instead of throwing.
 */
using System;
using System.Linq;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Web.SessionState;
using System.Data;
using System.Data.SqlClient;
using log4net;
using SolraDex.BAP.Util;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 获取历史名册定义信息
    /// </summary>
    class GetHistoryStandardPersonList : Action
    {
        public GetHistoryStandardPersonList()
        {
        }

        /// <summary>
        /// Builds one SQL string from a fixed base, optional filters and a fixed ORDER BY, and runs
        /// it. It also runs a second, independent query for units; the view receives both tables as
        /// "dt" and "units".
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_PersonListData_Standard M = new BAP_PersonListData_Standard();

            // Missing key or B00 parameters become empty strings, and an empty value switches its
            // filter off below.
            string Key = request["key"] ?? "";
            string Unit = request["B00"] ?? "";
            // Requires a session holding User_ID; the ToString call fails when that entry is
            // absent.
            string userID = HttpContext.Current.Session["User_ID"].ToString();                      
            string groupID = M.GetGroupIDByUserID(userID);

            string strData = "";


            // Joining each list to its person links and person records repeats the header row once
            // per person, and DISTINCT collapses that so each history list appears once. Only
            // lists whose mctype is null or empty are kept.
            string sql1 = @"SELECT DISTINCT 
                                        BAP_PersonListName_Standard_History.*
                                FROM    BAP_PersonListName_Standard_History
                                        LEFT JOIN BAP_PersonList_Name_Data_Standard_History ON BAP_PersonListName_Standard_History.RecordID = BAP_PersonList_Name_Data_Standard_History.ListRecordID
                                        LEFT JOIN BAP_PersonListData_Standard_History ON PersonRecordID = BAP_PersonListData_Standard_History.RecordID
                                WHERE    isnull(BAP_PersonListName_Standard_History.mctype,'')='' ";
            sql1 = string.Format(sql1, userID);
            string sql2 = "";
            // The unit filter compares b00 to a single value with quotes doubled; for example,
            // B00=a'b becomes AND b00 IN ('a''b').
            if (Unit != "")
            {
                sql2 = @" AND b00 IN ('{0}') ";
                sql2 = string.Format(sql2, Unit.Replace("'", "''"));
            }
            // The name filter is a substring match: key=科 gives RecordName like '%科%'. It is
            // appended after the unit filter, so both apply when both are given.
            if (Key != "")
            {
                sql2 += @" and BAP_PersonListName_Standard_History.RecordName like '%" + Key.Replace("'", "''") + "%'";
            }
            // Newest modified lists come first.
            string end = @" ORDER BY ModifiedDate DESC";
            strData = sql1 + sql2 + end;

            DataTable dt = DataSource.ExecuteQuery(strData);

            form.Ctx.Put("dt", dt);

            //各名册所含单位：名册的人员按单位打开
            string sqlUnits = @"SELECT DISTINCT ListRecordID,B00,zb02.Dmcpt,zb02.InpFrq FROM dbo.BAP_PersonListData_Standard_History LEFT JOIN dbo.BAP_PersonList_Name_Data_Standard_History ON dbo.BAP_PersonListData_Standard_History.RecordID = dbo.BAP_PersonList_Name_Data_Standard_History.PersonRecordID LEFT JOIN dbo.ZB02 ON B00 = DmCod WHERE isnull(BAP_PersonListData_Standard_History.mctype,'')='' ORDER BY zb02.InpFrq";
            // The unit table ignores the request filters. It holds every distinct (list, unit)
            // pair with the unit caption from ZB02, sorted by InpFrq, so the view can open a
            // list's people unit by unit.
            form.Ctx.Put("units", DataSource.ExecuteQuery(sqlUnits));

            return mapping.FindForward("success");
        }
    }

    /// <summary>
    /// 获取标准名册数据
    /// </summary>
    class GetStandardPersonListData : Action
    {
        /// <summary>
        /// Shared logger used only by the two catch blocks of Execute.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(GetStandardPersonListData));

        public GetStandardPersonListData()
        {
        }

        /// <summary>
        /// Reads the saved roster rows (sql) and the live rows (sql2) for the requested units, then
        /// merges them into one table that carries a DiffState per person. The merged table is
        /// sorted and handed to the view as "dt".
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // string.Concat turns a missing session entry into an empty string instead of
            // throwing.
            string User_ID = string.Concat(System.Web.HttpContext.Current.Session["User_ID"]);
            string NODE_ID = string.Concat(System.Web.HttpContext.Current.Session["Node_ID"]);
            string UserNode = request["userNode"] ?? "";
         
            try
            {
                string strRights = UserRight.GetPersonRight();

                // Unit may hold several unit codes separated by commas.
                string b00 = request["Unit"] ?? "";//单位

                if (b00 != "")
                {
                    b00 = b00.ToLower();
                }
                // Escaping runs before the comma expansion, so the quotes inserted next are not
                // doubled. For example, Unit=U1,U2 becomes u1','u2, which inside IN ('{0}') gives
                // IN ('u1','u2').
                b00 = b00.Replace("\\", "\\\\").Replace("'", "''");
                b00 = b00.Replace(",", "','");

                #region sql

                // Saved roster columns carry the stored field codes (A0101, A0201B, ...), and the
                // same codes serve as comparison keys later. Only rows whose mctype is null or
                // empty are read; the join to A01 supplies A01_order for sorting.
                string sql = @"SELECT DISTINCT a.B00,a.A00,a.A0101,a.A0201B,a.A0107,a.A0111B,
                                a.BJJA08_BJJA0812_BJJA0830,a.BJJA08_BJJA0806_BJJA0809,a.A0601B,
                                a.A0144B,a.A0134,
                                SaveDate,A01.A01_order 
                                FROM bap_personlistData_Standard a 
                                LEFT join A01 on A01.A0157B = a.B00 
                                WHERE a.B00 IN ('{0}') AND ifnull(a.mctype,'')=''  ";
                sql = string.Format(sql, b00 );

               // Live data covers each person who holds a post (A02.A0255='1') in one of the units
               // and is flagged BJXA0109=1. Its columns are named by their display headings. The
               // cdttable join supplies the unit as B00, and tzw gives each person's latest A0243
               // as the current-post date.
               string sql2 = @"SELECT DISTINCT cdttable.a0201b as B00,
                            A01.A00,
                            A01.A0101  AS 姓名,
                            A01.A0201B as 现任职务,
                            DATE_FORMAT(A0107,'%Y.%m')  as 出生年月,
                            A0111C as 籍贯,
                            replace(CONCAT(IFNULL(ZB64.dmcpt,''),IFNULL(GB6864.dmcpt,'')),char(10),'<br/>') as 全日制学历,
                            replace(IFNULL(A0806A,''),char(10),'<br/>')  as 全日制毕业院校系及专业,
                            IFNULL(A0601B,'') as 专业技术职务,
                            date_format(a01.a0144, '%Y.%m' ) AS 入党时间 , 
                            DATE_FORMAT(A0134,'%Y.%m') as 参加工作时间,
                            DATE_FORMAT(tzw.A0243,'%Y.%m') as 任现职时间,
	                        DATE_FORMAT( A01.A0504, '%Y.%m' ) AS 任现职务层次年月 ,
                            A01_order,
                            CASE a01.A0104 WHEN '2' then '女'  WHEN '1' THEN '男' ELSE '' END AS 性别, /* [性别]  */
                            a01_a0117_gb3304.DmCpt AS 民族,/*  [民族] */
                            CONCAT_WS ('；', a01_a0141_gb4762.DmCpt , GB4762_A3921.dmcpt , GB4762_A3905.dmcpt ) AS 政治面貌,
                            zb09.DmCpt AS 职级 /* [职级]  */ 
                            from a01 
                            LEFT JOIN zb09 ON zb09.dmcod = a01.A0501B
			                        left join a39 on a01.a00 = a39.a00
                                    LEFT JOIN GB4762 a01_a0141_gb4762 ON a01.A0141 = a01_a0141_gb4762.Dmcod 
                                    left JOIN  GB4762 GB4762_A3905 on GB4762_A3905.Dmcod = a39.A3905 
                                    left JOIN  GB4762 GB4762_A3921 on GB4762_A3921.Dmcod = a39.A3921 
			                LEFT JOIN gb3304 a01_a0117_gb3304 ON a01.a0117 = a01_a0117_gb3304.dmcod  
                            left join a02 on a01.A00 = A02.A00 and A02.a0201b IN ('{0}')
                            left join ZB64 on ZB64.dmcod = A0801A
                            left join GB6864 on GB6864.dmcod = A0830A 
                            LEFT JOIN (SELECT a00,MAX(A0243) AS A0243 FROM a02 GROUP BY a00)  tzw on A01.a00=tzw.a00
INNER join (select  distinct a01.a00 as col1,a02.a0201b as a0201b from a01  left join a02 on a02.a00 = a01.a00  where (  a02.a0201b IN ('{0}') ) ) cdttable  on a01.a00=cdttable.col1 
                            where A01.BJXA0109 = 1 and A02.A0255='1'   ORDER BY a01.A01_Order;";
                // Both {0} slots in the live query receive the same expanded unit list.
                sql2 = string.Format(sql2, b00);

                DataTable StandardPersonTable = new DataTable();
                DataTable PersonTable = new DataTable();//历史名册人员
                PersonTable = DataSource.ExecuteQuery(sql);

                #endregion


                #region 找出数据表中的新增和修改信息，存储到返回数据中

                DataTable DifferentTable = new DataTable();
                // With nothing saved for these units there is nothing to compare against. The live
                // rows are returned as they are, with an empty DiffState column so the view sees
                // the same schema.
                if (PersonTable.Rows.Count == 0)//历史名册人员为空
                {
                    DifferentTable = DataSource.ExecuteQuery(sql2);
                    DifferentTable.Columns.Add("DiffState");
                }
                else
                {
                    //获取两个数据表的不同数据
                    StandardPersonTable = DataSource.ExecuteQuery(sql2);
                    // DiffState holds each row's outcome: "in", "out", or a list of changed
                    // fields, which is empty when nothing changed.
                    StandardPersonTable.Columns.Add("DiffState");                    
                    //名册表的字段名与显示列名（sql2）对应：比较时用字段名，显示前换回
                    string[] shownCols = "姓名,现任职务,出生年月,籍贯,全日制学历,全日制毕业院校系及专业,专业技术职务,入党时间,参加工作时间".Split(',');
                    // savedCols[i] is the stored name of shownCols[i]. The two arrays must keep
                    // the same length and order, because both this rename and the reverse one
                    // below pair them by index.
                    string[] savedCols = "A0101,A0201B,A0107,A0111B,BJJA08_BJJA0812_BJJA0830,BJJA08_BJJA0806_BJJA0809,A0601B,A0144B,A0134".Split(',');
                    // Renaming the live columns to the stored codes lets the comparison loop index
                    // both tables with one list of names.
                    for (int i = 0; i < shownCols.Length; i++) StandardPersonTable.Columns[shownCols[i]].ColumnName = savedCols[i];
                    foreach (DataRow dr in StandardPersonTable.Rows)
                    {
                        string A00 = dr["A00"].ToString();
                        // A live person whose A00 has no saved row is new.
                        int pSelectedRows = PersonTable.Select("A00='" + A00 + "'").Length;//找到包含A00的行

                        if (pSelectedRows == 0)//新增的人员
                        {
                            dr["DiffState"] = "in";
                        }
                        else
                        {
                            // getRowsIndex returns the last row with this A00; the Select above
                            // has already shown that a match exists.
                            int PersonTableIndex = getRowsIndex(A00, "A00", PersonTable);
                            // A01_order is compared as well, so a change in ordering position also
                            // marks the person as changed.
                            string[] ColsName = "A0101,A0201B,A0107,A0111B,BJJA08_BJJA0812_BJJA0830,BJJA08_BJJA0806_BJJA0809,A0601B,A0144B,A0134,A01_order".Split(',');
                            

                            string biangeng = "";
                            for (int i = 0; i < ColsName.Length; i++)
                            {
                                string historyValue = PersonTable.Rows[PersonTableIndex][ColsName[i]].ToString();//找到第A00标识的那一行，取出对应字段的值
                                string currentValue = dr[ColsName[i]].ToString();

                                if (ColsName[i] == "BJJA08_BJJA0812_BJJA0830")
                                {
                                    // Stored education text may carry </br> markers; they are
                                    // stripped before comparing so that markup alone does not
                                    // count as a change.
                                    historyValue = historyValue.Replace("</br>", "");
                                }
                                if (currentValue != historyValue)
                                {
                                    if (ColsName[i] == "BJJA08_BJJA0812_BJJA0830")
                                    {
                                        // For display, the live value gets a break after each
                                        // full-width left parenthesis; for example, 大学（理学） becomes
                                        // 大学（</br>理学）.
                                        currentValue = currentValue.Replace("（", "（</br>");
                                    }
                                    // DiffState collects the live values while the cell is set
                                    // back to the saved value, so the row shows what was saved.
                                    // For example, a changed birth date adds "A0107:1980.05;", and
                                    // several changes follow in column order.
                                    biangeng = biangeng + ColsName[i] + ":" + currentValue + ";";
                                    dr[ColsName[i]] = historyValue;
                                }
                            }
                            // People with no differing field end with an empty DiffState.
                            dr["DiffState"] = biangeng;
                        }
                    }

                    //找出要删除的数据
                    foreach (DataRow pdr in PersonTable.Rows)
                    {
                        string pA00 = pdr["A00"].ToString();
                        // A saved person with no live row has left. A row is rebuilt from the
                        // saved values and marked "out".
                        int sSelectedRows = StandardPersonTable.Select("A00='" + pA00 + "'").Length;//找到包含A00的行
                        if (sSelectedRows == 0)//删掉的人员
                        {
                            int index = getRowsIndex(pA00, "A00", PersonTable);
                            DataRow ndr = StandardPersonTable.NewRow();
                            ndr["A00"] = PersonTable.Rows[index]["A00"].ToString();
                            ndr["B00"] = PersonTable.Rows[index]["B00"].ToString();
                            ndr["A0101"] = PersonTable.Rows[index]["A0101"].ToString();
                            ndr["A0201B"] = PersonTable.Rows[index]["A0201B"].ToString();
                            ndr["A0107"] = PersonTable.Rows[index]["A0107"].ToString();
                            ndr["A0111B"] = PersonTable.Rows[index]["A0111B"].ToString();
                            ndr["BJJA08_BJJA0812_BJJA0830"] = PersonTable.Rows[index]["BJJA08_BJJA0812_BJJA0830"].ToString();
                            ndr["BJJA08_BJJA0806_BJJA0809"] = PersonTable.Rows[index]["BJJA08_BJJA0806_BJJA0809"].ToString();
                            ndr["A0601B"] = PersonTable.Rows[index]["A0601B"].ToString();
                            ndr["A0144B"] = PersonTable.Rows[index]["A0144B"].ToString();
                            ndr["A0134"] = PersonTable.Rows[index]["A0134"].ToString();
                            ndr["A01_Order"] = PersonTable.Rows[index]["A01_Order"].ToString();
                            ndr["DiffState"] = "out";

                            StandardPersonTable.Rows.Add(ndr);
                        }
                    }
                    // The empty filter selects every row, and sorting by A01_Order interleaves
                    // new, changed and removed people.
                    DataRow[] newdrs = StandardPersonTable.Select("", "A01_Order");
                    // Clone copies only the schema. Rows are then added from the sorted array, so
                    // DifferentTable holds them in that order.
                    DifferentTable = StandardPersonTable.Clone();
                    foreach (DataRow row in newdrs)
                    {
                        DifferentTable.Rows.Add(row.ItemArray);
                    }
                    // Switches the stored codes back to display headings so both branches hand the
                    // view the same column names.
                    for (int i = 0; i < shownCols.Length; i++) DifferentTable.Columns[savedCols[i]].ColumnName = shownCols[i];
                }
                #endregion
               
                form.Ctx.Put("dt", DifferentTable);
            }
            catch (SqlException se)
            {
                log.Error("获取标准名册人员数据时出错");
                log.Error(se.Message);
                log.Error(se.StackTrace);

                #region 填充错误信息
                form.Ctx.Put("err", se.Message);
                form.Ctx.Put("error", se.Message);
                // dt is set to null so the view shows no data rather than a partial table.
                form.Ctx.Put("dt", null);
                #endregion
            }
            catch (Exception e)
            {
                log.Error("获取标准名册人员数据时出错");
                log.Error(e.Message);
                log.Error(e.StackTrace);

                #region 填充错误信息
                form.Ctx.Put("err", e.Message);
                form.Ctx.Put("error", e.Message);
                form.Ctx.Put("dt", null);
                #endregion
            }

            // Forwards to success even after an error; the view tells the cases apart by err and
            // dt.
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 获取数据表中列为dmcpt的行的序号
        /// </summary>
        /// <param name="Dmcpt">某一字段对应的值</param>
        /// <param name="ColName">列</param>
        /// <param name="dt">数据表</param>
        /// <returns></returns>
        public int getRowsIndex(string Dmcpt, string ColName, DataTable dt)
        {
            // Scans every row and keeps the last index whose ColName text equals Dmcpt. With no
            // match it returns 0, the first row, so callers must confirm a match beforehand.
            int i = 0;
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                if (dt.Rows[j][ColName].ToString() == Dmcpt)
                {
                    i = j;
                }
            }
            return i;
        }
    }
}
