/*
 * Builds HTML-marked DataTables for one unit key B00, for the person list, unit self-evaluation
 * and contact pages. The person and unit loaders first run a one-time SQL block. While isFirstLoad
 * is empty, that block copies each "01" column into its "02" column and sets the flag, so later
 * reads can set the current "01" values against that copy. The comparing loaders read both sets
 * and wrap each cell in contenteditable markup, marking differing values in red with check(...)
 * click handlers. The NoCompare loaders build the same kind of markup inside SQL from the "02"
 * columns alone.
 */
using System;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;

namespace SolraDex.GBXXGL.Web
{
    public partial class JiBenQingKuangStateInfoAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Doubles each apostrophe so the value can sit inside a T-SQL single-quoted literal built
        /// with string.Format. For example O'Neil becomes O''Neil. A null input comes back as null,
        /// which string.Format renders as no text.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region 问题清单

        /// <summary>
        /// Builds the compared person list for one unit. It reads current person values (NSql) and
        /// the copied "02" values with current values beside them (PSql), then pairs rows. Rows
        /// with BJJB640501 and BJJB640301 both empty are paired by B09_Dmcod, rows with BJJB640301
        /// filled are paired by A00, and differences are marked in red.
        /// </summary>
        public DataTable getDataTableDWZF(string B00)
        {

            //查询标记为第一次装载的信息
            string Sql = @"
                           IF( SELECT TOP 1 ISNULL(isFirstLoad,'') as isFirstLoad FROM BJJB64_Person WHERE B00='{0}')=''
                            BEGIN
								
									UPDATE BJJB64_Person SET isFirstLoad ='false'	WHERE B00='{0}' ;
                                    UPDATE BJJB64_Person SET BJJB640502=BJJB640501 ,BJJB640102=BJJB640101, BJJB640202=BJJB640201 ,BJJB640302=BJJB640301,BJJB640402=BJJB640401 WHERE B00='{0}';
                            end
                           
                            
            ";

            // The block runs only while the row picked by TOP 1 for this B00 has an empty
            // isFirstLoad. Both UPDATEs cover every row of that B00, so one run flags them all as
            // 'false' and later calls leave the copied "02" columns alone.
            Sql = string.Format(Sql, EscapeSqlValue(B00));

            // This must run before the reads below, because PSql keeps only rows whose BJJB640502
            // is non-empty.
            DataSource.ExecuteNonQuery(Sql);

            //查询系统记录数据
            string PSql = @"
                    SELECT  CONVERT(nvarchar(50),B01.B00)as B00,B01.B0104,B09_Dmcod,A00,ROW_NUMBER() OVER(ORDER BY P_Order) AS num,
 			                                  BJJB640502 AS BJJB640501 ,
				                              BJJB640102 AS BJJB640101 ,
				                              isnull(BJJB640202,'') AS BJJB640201 , 
				                              isnull(BJJB640302,'') AS BJJB640301 ,
				                              isnull(BJJB640402,'') AS BJJB640401 ,
                                              BJJB640501 AS BJJB640501new ,BJJB640101 AS BJJB640101new ,
                                              isnull(BJJB640201,'') AS BJJB640201new ,isnull(BJJB640301,'') AS BJJB640301new ,isnull(BJJB640401,'') AS BJJB640401new 
	                                FROM    B01
		                                INNER JOIN BJJB64_Person ON BJJB64_Person.B00 = B01.B00 
						                    INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{0}' and isnull(BJJB640502,'')<>''  order by p_order;
                    ";


            //查询管理员审核数据
            string NSql = @"
                    SELECT  CONVERT(nvarchar(50),B01.B00) AS B00,B01.B0104,B09_Dmcod,A00,ROW_NUMBER() OVER(ORDER BY P_Order) AS num,
 			                                  BJJB640501 AS BJJB640501 ,
				                              BJJB640101 AS BJJB640101 ,
				                              isnull(BJJB640201,'') AS BJJB640201 ,
				                              isnull(BJJB640301,'') AS BJJB640301 ,
				                              isnull(BJJB640401,'') AS BJJB640401 
	                                FROM    B01
		                                INNER JOIN BJJB64_Person ON BJJB64_Person.B00 = B01.B00 
						                    INNER JOIN dbo.B02 ON B02.B00 = B01.B00 --AND ISNULL(BJJB640201,'')<>'' 
                                            where B01.B00 = '{0}' and (ISNULL(BJJB640201,'')='' AND ISNULL(BJJB640301,'')='' OR ISNULL(BJJB640201,'')<>'' AND ISNULL(BJJB640301,'')<>'') order by p_order;
                    ";

            // PSql puts the copied "02" values under the "01" names at ordinals 5–9, then the
            // current "01" values as the ...new columns at 10–14. Both queries share the first
            // five columns and the order of ordinals 5–9. That shared order is what lets the loops
            // read PDt.Rows[j][k] with a NewDt column index k.
            PSql = string.Format(PSql, EscapeSqlValue(B00));
            // NSql reads current values and keeps a person only when BJJB640201 and BJJB640301 are
            // both empty or both filled. Both queries number their rows into num by P_Order.
            NSql = string.Format(NSql, EscapeSqlValue(B00));

            DataTable NewDt = DataSource.ExecuteQuery(NSql);
            DataTable PDt = DataSource.ExecuteQuery(PSql);

            // Clone copies NewDt's ten columns without rows. dtSum then gets one row per NewDt
            // row, added at the end of each iteration.
            DataTable dtSum = NewDt.Clone();

            // This first row is never added to dtSum, because drow is reassigned to a NewDt row on
            // every iteration.
            DataRow drow = dtSum.NewRow();

            // When PDt has more rows than NewDt, the whole block is skipped and dtSum is returned
            // with columns but no rows.
            if (NewDt.Rows.Count >= PDt.Rows.Count)
            {
                // Holds each PDt person already paired as a ";code:A00;" key, and the leading ";"
                // lets the first key match the same delimited pattern. For example, after pairing
                // code X with A00 7 the string is ";X:7;", so a later NewDt row with code X skips
                // that PDt row.
                string AddNames = ";";
                //人员新增时的情况
                for (int i = 0; i < NewDt.Rows.Count; i++)
                {
                    // drow is NewDt's own row, so the writes below change NewDt in place. The
                    // values reach dtSum as a copy through ItemArray.
                    drow = NewDt.Rows[i];

                    // Rows with a non-empty BJJB640501 and an empty BJJB640301 fit neither branch
                    // below. Those rows are added with their raw, unwrapped values.
                    if (NewDt.Rows[i]["BJJB640501"].ToString() == "" && NewDt.Rows[i]["BJJB640301"].ToString() == "")
                    {
                        string B09_Dmcod = NewDt.Rows[i]["B09_Dmcod"].ToString();

                        bool isExistB09 = false;

                        for (int j = 0; j < PDt.Rows.Count; j++)
                        {
                            // A PDt row qualifies when it has the same B09_Dmcod, an empty current
                            // BJJB640501, and a key not yet in AddNames. The loop does not stop at
                            // a match: every qualifying row is recorded, and the last one's values
                            // end up in drow.
                            if (B09_Dmcod == PDt.Rows[j]["B09_Dmcod"].ToString() && PDt.Rows[j]["BJJB640501new"].ToString()=="" && !AddNames.Contains(";"+B09_Dmcod+":" + PDt.Rows[j]["A00"].ToString() + ";"))
                            {
                                AddNames += B09_Dmcod + ":" + PDt.Rows[j]["A00"].ToString()+";";

                                isExistB09 = true;

                                // Ordinals 0–4 (B00, B0104, B09_Dmcod, A00, num) stay as read.
                                // Each later cell shows PDt's copied value, with the div id set to
                                // the NewDt person's A00 and signal set to the unit key.
                                for (int k = 5; k < NewDt.Columns.Count; k++)
                                {
                                    // BJJB640501 is skipped here because it is set just below from
                                    // the paired PDt row.
                                    if (NewDt.Columns[k].ColumnName != "BJJB640501")
                                    {
                                        drow[k] = "<div name='"+NewDt.Columns[k].ColumnName+"' id='"+NewDt.Rows[i]["A00"]+"'  signal='" + B00 + "' contenteditable='true' onfocus='beforeEdit(this);' onblur='afterEdit(this);' >" + PDt.Rows[j][k] + "</div>";
                                    }
                                }

                                // A non-empty copied BJJB640501 is shown red and struck through,
                                // with check('del', '', old value). The value is
                                // JavaScript-encoded and then attribute-encoded because it sits
                                // inside a quoted onclick attribute.
                                if (PDt.Rows[j]["BJJB640501"].ToString() != "")
                                {
                                    drow["BJJB640501"] = "<div name='BJJB640501' id='"+NewDt.Rows[i]["A00"]+"'  signal='" + B00 + "' contenteditable='true' onfocus='beforeEdit(this);' onblur='afterEdit(this);'  style=\"color:Red;text-decoration: line-through;cursor:pointer;\" onclick=\"check('del','','" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(PDt.Rows[j]["BJJB640501"].ToString())) + "',this)\" >" + PDt.Rows[j]["BJJB640501"].ToString() + "</div>";

                                }
                                else
                                {
                                    // Otherwise the cell shows NewDt's own BJJB640501, which is
                                    // empty on this path.
                                    drow["BJJB640501"] = "<div name='BJJB640501' id='" + NewDt.Rows[i]["A00"] + "'  signal='" + B00 + "' contenteditable='true' onfocus='beforeEdit(this);' onblur='afterEdit(this);' >" + NewDt.Rows[i]["BJJB640501"] + "</div>";
                                }

                            }
                        }

                        // With no qualifying PDt row, every value column, BJJB640501 included, is
                        // wrapped around its own NewDt value, since drow still points at that row.
                        if (!isExistB09)
                        { 
                            for (int k = 5; k < NewDt.Columns.Count; k++)
                            {
                                drow[k] = "<div name='" + NewDt.Columns[k].ColumnName + "' id='" + NewDt.Rows[i]["A00"] + "'  signal='" + B00 + "' contenteditable='true' onfocus='beforeEdit(this);' onblur='afterEdit(this);' >" + drow[k] + "</div>";
                            }

                        }

                    }
                    else if (NewDt.Rows[i]["BJJB640301"].ToString() != "")
                    {
                        bool isExist2 = false;
                        //人员变更时处理
                        for (int j = 0; j < PDt.Rows.Count; j++)
                        {
                            // Pairing is by A00 here. The loop has no break, so if PDt held two
                            // rows with the same A00, the later one's comparison would overwrite
                            // the earlier.
                            if (NewDt.Rows[i]["A00"].ToString() == PDt.Rows[j]["A00"].ToString())
                            {
                                isExist2 = true;

                                for (int k = 5; k < NewDt.Columns.Count; k++)
                                {
                                    // Cells are compared as strings. Equal cells become plain
                                    // editable divs. Different cells become red divs whose
                                    // check('update', new, old) arguments have "<br>" removed
                                    // before encoding, while the displayed text keeps it.
                                    if (NewDt.Rows[i][k].ToString() == PDt.Rows[j][k].ToString())
                                    {
                                        drow[k] = "<div name='" + NewDt.Columns[k].ColumnName + "' id='" + NewDt.Rows[i]["A00"] + "'  signal='" + B00 + "'  contenteditable='true' onfocus='beforeEdit(this);' onblur='afterEdit(this);' >" + NewDt.Rows[i][k].ToString() + "</div>";
                                    }
                                    else
                                    {
                                        drow[k] = "<div name='" + NewDt.Columns[k].ColumnName + "' id='" + NewDt.Rows[i]["A00"] + "'  signal='" + B00 + "' contenteditable='true' style=\" color:Red; cursor:pointer;\" onclick=\"check('update','" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(NewDt.Rows[i][k].ToString().Replace("<br>",""))) + "','" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(PDt.Rows[j][k].ToString().Replace("<br>", ""))) + "',this)\" >" + NewDt.Rows[i][k].ToString() + "</div>";
                                    }
                                    
                                }
                            }
                        }


                        // A person with no PDt row of the same A00 gets plain cells plus a red
                        // BJJB640501 carrying check('new', value, '').
                        if (!isExist2)
                        {
                            drow = NewDt.Rows[i];

                            for (int k = 5; k < NewDt.Columns.Count; k++)
                            {
                                if (NewDt.Columns[k].ColumnName != "BJJB640501")
                                {
                                    drow[k] = "<div name='" + NewDt.Columns[k].ColumnName + "' id='" + NewDt.Rows[i]["A00"] + "'  signal='" + B00 + "' contenteditable='true' onfocus='beforeEdit(this);' onblur='afterEdit(this);'  >" + NewDt.Rows[i][k].ToString() + "</div>";
                                }
                            }

                            drow["BJJB640501"] = "<div contenteditable='true'  name='BJJB640501' id='" + NewDt.Rows[i]["A00"] + "'  signal='" + B00 + "' style=\" color:Red;cursor:pointer; \" onclick=\"check('new','" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(NewDt.Rows[i]["BJJB640501"].ToString())) + "','',this)\" >" + NewDt.Rows[i]["BJJB640501"].ToString() + "</div>";
                        }
                    }

                    // ItemArray copies the current cell values, so dtSum gets the marked-up
                    // strings without sharing a row object with NewDt.
                    dtSum.Rows.Add(drow.ItemArray);
                }

            }

           
            return dtSum;
        }
        #endregion

        #region 问题清单对比
        /// <summary>
        /// Merges two tables keyed by A00 into one marked-up table. Cells are read by ordinal, so
        /// OldDt must have NewDt's column order. The result holds every NewDt row, then every OldDt
        /// row whose A00 is absent from NewDt, and is finally sorted by num.
        /// </summary>
        public DataTable DtDifferent(DataTable NewDt, DataTable OldDt)
        {
            DataTable dtSum = new DataTable();

            foreach (DataColumn dc in NewDt.Columns)
            {
                dtSum.Columns.Add(dc.ColumnName);
            }

            // From this Clone on, dtSum carries NewDt's column names and types.
            dtSum = NewDt.Clone();

            int NewCount = NewDt.Rows.Count;

            int OldCount = OldDt.Rows.Count;

            for (int i = 0; i < NewCount; i++)
            {
                DataRow NewDr = NewDt.Rows[i];

                string A00 = NewDr["A00"].ToString();

                // Only the first OldDt row with this A00 is compared; any further rows with the
                // same A00 are not looked at.
                DataRow[] OldDrs = OldDt.Select("A00='" + A00 + "'");

                DataRow IDr = dtSum.NewRow();

                if (OldDrs.Length != 0)
                {
                    for (int j = 0; j < NewDt.Columns.Count; j++)
                    {
                        string newValue = NewDr[j].ToString();
                        string oldValue = OldDrs[0][j].ToString();

                        // Ordinals 0–3 are copied unchanged. From ordinal 4 on, a differing value
                        // gets a red span with checkTableData('update', new, old), and an equal
                        // value gets a plain span.
                        if (j > 3)
                        {
                            if (newValue != oldValue)
                            {
                                IDr[j] = "<span style=\" color:Red; cursor:pointer;\" onclick=\"checkTableData('update','" + newValue + "','" + oldValue + "',this)\" >" + newValue + "</span>";
                            }
                            else
                            {
                                IDr[j] = "<span>" + newValue + "</span>";
                            }
                        }
                        else
                        {
                            IDr[j] = newValue;
                        }
                    }
                }
                else
                {
                    for (int t = 0; t < NewDt.Columns.Count; t++)
                    {
                        string newValue = NewDr[t].ToString();

                        if (t > 3)
                        {
                            // For a person only in NewDt, non-empty value columns are marked red
                            // with checkTableData('new', value, ''). Empty ones are left
                            // unassigned in the new row.
                            if (newValue != "")
                            {
                                IDr[t] = "<span style=\" color:Red;cursor:pointer; \" onclick=\"checkTableData('new','" + newValue + "','',this)\" >" + newValue + "</span>";
                            }
                        }
                        else
                        {
                            IDr[t] = newValue;
                        }
                    }
                }

                dtSum.Rows.Add(IDr);
            }

            // This second pass appends the persons present only in OldDt.
            for (int i = 0; i < OldCount; i++)
            {
                DataRow OldDr = OldDt.Rows[i];

                string A00 = OldDr["A00"].ToString();

                DataRow[] NewChekDrs = NewDt.Select("A00='" + A00 + "'");

                DataRow IDr = dtSum.NewRow();

                if (NewChekDrs.Length == 0)
                {
                    for (int t = 0; t < NewDt.Columns.Count; t++)
                    {
                        string newValue = OldDr[t].ToString();

                        if (t > 3)
                        {
                            // In these rows only the column named A0101 gets the red
                            // struck-through check('del', '', value) span, with the text kept
                            // black inside. Other value columns become plain spans, and ordinals
                            // 0–3 pass through.
                            if (NewDt.Columns[t].ToString() == "A0101")
                            {
                                newValue = "<span style=\"color:Red;text-decoration: line-through;cursor:pointer;\" onclick=\"check('del','','" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(newValue)) + "',this)\"><span style=\"color:#000000\">" + newValue + "</span></span>";
                            }
                            else
                            {
                                newValue = "<span>" + newValue + "</span>";
                            }
                        }

                        IDr[t] = newValue;
                    }

                    dtSum.Rows.Add(IDr);
                }
            }

            // Select with an empty filter and "num" as the sort returns all rows ordered by num.
            // This places the appended OldDt-only rows among the others by their num values.
            // Because Select leaves dtSum's own row order unchanged, the rows are copied into a
            // fresh clone in that order.
            DataRow[] drArr = dtSum.Select("", "num");

            DataTable DtNew = dtSum.Clone();

            foreach (DataRow dr in drArr)
            {
                DtNew.Rows.Add(dr.ItemArray);
            }

            return DtNew;
        }
        #endregion

        #region 单位自评
        /// <summary>
        /// Returns one unit's BJJB64_Unit row with its markup built inside SQL. It runs the unit
        /// copy step first, then wraps the copied "02" values in editable spans and the current
        /// remark columns in textareas.
        /// </summary>
        public DataTable getDataTableQLD_NoCompare(string B00)
        {
            //未编辑用的信息：sortPr，格式.
            string sortPr = "name=\"" + EscapeSqlValue(B00) + "\"" + " onfocus=\"beforeEditUnit(this);\" onblur=\"afterEditUnit(this)\" contenteditable=\"true\"";
            // sortPr fills {1} with each span's attributes and sortEd fills {2} to close the span.
            // B00 in sortPr is escaped because the text lands inside an SQL string literal, and it
            // uses double quotes so it does not end that literal.
            string sortEd = "</span>";
            //判断是否是第一次刷过页面，第一次登录时，把管理员录入的标志位赋值给单位自评。
            string Sql = @"
                                IF( SELECT ISNULL(isFirstLoad,'') as isFirstLoad FROM BJJB64_Unit WHERE B00='{0}')=''	
								BEGIN	
                                    UPDATE  BJJB64_Unit SET BJJB640602=BJJB640601, BJJB640702=BJJB640701,BJJB640802=BJJB640801,BJJB640902=BJJB640901,BJJB641002=BJJB641001 WHERE B00='{0}'
                                    UPDATE  BJJB64_Unit SET isFirstLoad='false' WHERE B00='{0}'
                                end";

            // The IF subquery has no TOP 1, so it expects at most one BJJB64_Unit row per B00. SQL
            // Server raises an error when such a subquery returns more than one row.
            Sql = string.Format(Sql, EscapeSqlValue(B00));

            DataSource.ExecuteNonQuery(Sql);

            //查询数据
            string Sql2 = @"
                SELECT  B01.B00,B01.B0104 ,tableTitle,
								'<span id=''BJJB640601'' {1} >' + BJJB640602 + '{2}' AS BJJB640601 ,
								'<span id=''BJJB640701'' {1} >' + BJJB640702 + '{2}' AS BJJB640701 ,
								'<span id=''BJJB640801'' {1} >' + BJJB640802 + '{2}' AS BJJB640801 ,
								'<span id=''BJJB640901'' {1} >' + BJJB640902 + '{2}' AS BJJB640901 ,
								'<textarea id=''BJJB641001''  name=''{0}''  class=''area''    onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>' + ISNULL(BJJB641002,'') + '</textarea>' AS BJJB641001 ,
								'<textarea id=''BJJB6411''  name=''{0}''  class=''area''    onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>' + ISNULL(BJJB6411,'') + '</textarea>' as BJJB6411,
								'<textarea id=''BJJB6412''  name=''{0}''  class=''area''    onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>' + ISNULL(BJJB6412,'') + '</textarea>' as BJJB6412,
								'<textarea id=''BJJB6413''  name=''{0}''  class=''area''    onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>' + ISNULL(BJJB6413,'') + '</textarea>' as BJJB6413                            
						FROM    B01
								INNER JOIN BJJB64_Unit ON BJJB64_Unit.B00 = B01.B00
								INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{0}' 
            ";

            // {0} serves both the WHERE clause and each textarea's name. The four span columns
            // concatenate their "02" column without ISNULL, so under SQL Server's default null
            // concatenation a NULL source makes the whole cell NULL. The textareas fall back to an
            // empty string instead.
            Sql2 = string.Format(Sql2, EscapeSqlValue(B00), sortPr, sortEd);

            DataTable dt = DataSource.ExecuteQuery(Sql2);

            return dt;

        }

        /// <summary>
        /// Returns every person row of the unit with each value column wrapped, inside SQL, in an
        /// editable span built from the "02" columns. It runs the same copy step as
        /// getDataTableDWZF but compares nothing.
        /// </summary>
        public DataTable getDataTableDWZF_NoCompare(string B00)
        {
            //未编辑用的信息：sortPr，格式.
            string sortPr = "signal=\"" + EscapeSqlValue(B00) + "\"" + " onfocus=\"beforeEdit(this);\" onblur=\"afterEdit(this)\"  contenteditable=\"true\" ";
            string sortEd = "</span>";

            //查询标记为第一次装载的信息
            string Sql = @"
                           IF( SELECT TOP 1 ISNULL(isFirstLoad,'') as isFirstLoad FROM BJJB64_Person WHERE B00='{0}')=''
                            BEGIN
								
									UPDATE BJJB64_Person SET isFirstLoad ='false'	WHERE B00='{0}' ;
                                    UPDATE BJJB64_Person SET BJJB640502=BJJB640501 ,BJJB640102=BJJB640101, BJJB640202=BJJB640201 ,BJJB640302=BJJB640301,BJJB640402=BJJB640401 WHERE B00='{0}';
                            end
                           
                            
            ";
            // This is the same one-time copy as in getDataTableDWZF, and it runs before the read
            // so a first call already shows copied values.
            Sql = string.Format(Sql, EscapeSqlValue(B00));

            DataSource.ExecuteNonQuery(Sql);

            //查询数据
            string Sql2 = @"
                    SELECT  CONVERT(nvarchar(50),B01.B00) AS B00,B01.B0104,B09_Dmcod,A00,ROW_NUMBER() OVER(ORDER BY P_Order) AS num,
 			                                  '<span id='''+ CONVERT(NVARCHAR(100), A00)+''' name=''BJJB640501'' {1} >' + BJJB640502 + '{2}' AS BJJB640501 ,
				                              '<span id='''+CONVERT(NVARCHAR(100), A00)+''' name=''BJJB640101'' {1} >' + BJJB640102 + '{2}' AS BJJB640101 ,
				                              '<span id='''+CONVERT(NVARCHAR(100), A00)+''' name=''BJJB640201'' {1} >' + isnull(BJJB640202,'') + '{2}' AS BJJB640201 ,
				                              '<span id='''+CONVERT(NVARCHAR(100), A00)+''' name=''BJJB640301'' {1} >' + isnull(BJJB640302,'') + '{2}' AS BJJB640301 ,
				                              '<span id='''+CONVERT(NVARCHAR(100), A00)+''' name=''BJJB640401'' {1} >' + isnull(BJJB640402,'') + '{2}' AS BJJB640401 
	                                FROM    B01
		                                INNER JOIN BJJB64_Person ON BJJB64_Person.B00 = B01.B00 
						                    INNER JOIN dbo.B02 ON B02.B00 = B01.B00 --AND ISNULL(BJJB640201,'')<>'' 
                                            where B01.B00 = '{0}'  order by p_order;
                    ";

            // Each span gets id = A00 and name = its column, plus the signal attribute and the
            // beforeEdit/afterEdit handlers from sortPr. BJJB640502 and BJJB640102 have no ISNULL,
            // unlike the other three. No rows are filtered out here.
            Sql2 = string.Format(Sql2, EscapeSqlValue(B00), sortPr, sortEd);

            DataTable dt = DataSource.ExecuteQuery(Sql2);

            return dt;
        }


        /// <summary>
        /// Builds the compared unit self-evaluation row. It sets the current "01" values against
        /// the copied "02" values field by field; for some fields it compares piece by piece
        /// between "&lt;br&gt;&lt;br&gt;" separators, and changed pieces are marked in red.
        /// </summary>
        public DataTable getDataTableQLD(string B00)
        {
            //判断是否是第一次刷过页面，第一次登录时，把管理员录入的标志位赋值给单位自评。
            string Sql = @"
                                IF( SELECT ISNULL(isFirstLoad,'') as isFirstLoad FROM BJJB64_Unit WHERE B00='{0}')=''	
								BEGIN	
                                    UPDATE  BJJB64_Unit SET BJJB640602=BJJB640601, BJJB640702=BJJB640701,BJJB640802=BJJB640801,BJJB640902=BJJB640901,BJJB641002=BJJB641001 WHERE B00='{0}'
                                    UPDATE  BJJB64_Unit SET isFirstLoad='false' WHERE B00='{0}'
                                end";

            // This copy must run before the reads, so the "02" side is filled on a unit's first
            // call.
            Sql = string.Format(Sql, EscapeSqlValue(B00));

            DataSource.ExecuteNonQuery(Sql);

            //取对应单位的信息
            string msgSql1 = @"
                   SELECT  B01.B00,B01.B0104 ,tableTitle,
								BJJB640602 AS BJJB640601 ,
								BJJB640702 AS BJJB640701 ,
								BJJB640802 AS BJJB640801 ,
								BJJB640902 AS BJJB640901 ,
								BJJB641002 AS BJJB641001 ,
								CASE WHEN ISNULL(BJJB6411,'')='' THEN ''ELSE  BJJB6411 END as BJJB6411,
								CASE WHEN ISNULL(BJJB6412,'')='' then '' else BJJB6412 end as BJJB6412,
								CASE WHEN ISNULL(BJJB6413,'')='' then '' else BJJB6413 end as BJJB6413                            
						FROM    B01
								INNER JOIN BJJB64_Unit ON BJJB64_Unit.B00 = B01.B00
								INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{0}' 
            ";

            // msgSql1 returns the "02" copies under the "01" names, and msgSql2 returns the
            // current "01" values. Both return 11 columns in one order: B00, B0104, tableTitle,
            // five paragraph columns and three remark columns. The loops below index by these
            // ordinals.
            msgSql1 = string.Format(msgSql1, EscapeSqlValue(B00));

            //取操作员录入数据
            string msgSql2 = @"
                SELECT  B01.B00,B01.B0104 ,tableTitle,
								BJJB640601 AS BJJB640601 ,
								BJJB640701 AS BJJB640701 ,
								BJJB640801 AS BJJB640801 ,
								BJJB640901 AS BJJB640901 ,
								BJJB641001 AS BJJB641001 ,
								CASE WHEN ISNULL(BJJB6411,'')='' THEN ''ELSE  BJJB6411 END as BJJB6411,
								CASE WHEN ISNULL(BJJB6412,'')='' then '' else BJJB6412 end as BJJB6412,
								CASE WHEN ISNULL(BJJB6413,'')='' then '' else BJJB6413 end as BJJB6413                            
						FROM    B01
								INNER JOIN BJJB64_Unit ON BJJB64_Unit.B00 = B01.B00
								INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{0}' 
            ";

            msgSql2 = string.Format(msgSql2, EscapeSqlValue(B00));

            // userDt holds the current "01" values and adminDt holds the "02" copies.
            DataTable userDt = DataSource.ExecuteQuery(msgSql2);

            DataTable adminDt = DataSource.ExecuteQuery(msgSql1);

            DataTable DtSum = userDt.Clone();

            // drSum starts with no values. If either query returns no row, this empty row is still
            // added, so the caller always receives exactly one row.
            DataRow drSum = DtSum.NewRow();

            // Only the first row of each table is used.
            if (userDt.Rows.Count > 0 && adminDt.Rows.Count > 0)
            {
                // With 11 columns the bound is 7, so this loop covers ordinals 0–6. Ordinals 0–2
                // are copied, and 3–6 (BJJB640601 to BJJB640901) are compared, with the switch
                // giving the element id for each.
                for (int i = 0; i < userDt.Columns.Count - 4; i++)
                {
                    string type = "";

                    switch (i)
                    {
                        case 3:
                            type = "BJJB640601";
                            break;
                        case 4:
                            type = "BJJB640701";
                            break;
                        case 5:
                            type = "BJJB640801";
                            break;
                        case 6:
                            type = "BJJB640901";
                            break;
                        case 7:
                            type = "BJJB641001";
                            break;
                    }

                    if (i < 3)
                    {
                        drSum[i] = userDt.Rows[0][i];
                    }
                    else
                    {
                        // Equal values become an editable span. Different values are rebuilt into
                        // CtrlStr and wrapped in an editable div.
                        if (userDt.Rows[0][i].ToString() == adminDt.Rows[0][i].ToString())
                        {
                            drSum[i] = " <span name='" + userDt.Rows[0]["B00"] + "' id='" + type + "' contenteditable='true'   onfocus='beforeEditUnit(this);' onblur='afterEditUnit(this);'>" + userDt.Rows[0][i] + "</span>";
                        }
                        else
                        {
                            // This pattern contains no regex metacharacters, so Split breaks the
                            // text at each literal "<br><br>".
                            Regex reg1 = new Regex("<br><br>");

                            string CtrlStr = "";

                            string userValue = userDt.Rows[0][i].ToString();
                            string adminValue = adminDt.Rows[0][i].ToString();

                            if (type == "BJJB640601")
                            {
                                //第一个段落
                                string[] yuan601 = reg1.Split(userValue);
                                string[] admin601 = reg1.Split(adminValue);
                                // Padding the pieces taken from adminValue with nulls lets every
                                // user piece be indexed. A user piece with no admin counterpart
                                // then compares against null and is marked changed, and admin
                                // pieces beyond the user count are not shown. Example: user
                                // "a<br><br>b<br><br>c" against admin "a<br><br>x" yields
                                // "a<br><br>", then red spans for b (old x) and c (old null).
                                if (admin601.Length < yuan601.Length) Array.Resize(ref admin601, yuan601.Length);

                                for (int j = 0; j < yuan601.Length; j++)
                                {
                                    if (yuan601[j] == admin601[j])
                                    {
                                        CtrlStr += yuan601[j];
                                    }
                                    else
                                    {
                                        // The red span stores deal='no', operate='update' and the
                                        // old piece in oldValue, and its onclick passes the new
                                        // piece and then the old one to check.
                                        CtrlStr += "<span deal='no' operate='update'oldValue='" + System.Web.HttpUtility.HtmlAttributeEncode(admin601[j]) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(yuan601[j])) + "','" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(admin601[j])) + "',this)\">" + yuan601[j] + "</span>";
                                    }
                                    // The separator is put back only after the first piece, so
                                    // pieces from the second on are joined without "<br><br>" in
                                    // the output.
                                    if (j == 0)
                                    {
                                        CtrlStr += "<br><br>";
                                    }
                                }
                            }
                            else if (type == "BJJB640701")
                            {
                                string[] yuan701 = reg1.Split(userValue);
                                string[] admin701 = reg1.Split(adminValue);
                                // This uses the same null padding and piece-by-piece comparison as
                                // BJJB640601.
                                if (admin701.Length < yuan701.Length) Array.Resize(ref admin701, yuan701.Length);

                                for (int j = 0; j < yuan701.Length; j++)
                                {
                                    if (yuan701[j] == admin701[j])
                                    {
                                        CtrlStr += yuan701[j];
                                    }
                                    else
                                    {
                                        CtrlStr += "<span deal='no' operate='update'oldValue='" + System.Web.HttpUtility.HtmlAttributeEncode(admin701[j]) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(yuan701[j])) + "','" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(admin701[j])) + "',this)\">" + yuan701[j] + "</span>";
                                    }
                                    if (j == 0)
                                    {
                                        CtrlStr += "<br><br>";
                                    }
                                }
                            }
                            else if (type == "BJJB640801")
                            {
                                // BJJB640801 is compared whole, without splitting. On this path
                                // the values already differ, so the field becomes a single red
                                // span.
                                if (userValue == adminValue)
                                {
                                    CtrlStr += CtrlStr;
                                }
                                else
                                {
                                    CtrlStr += "<span deal='no' operate='update'oldValue='" + System.Web.HttpUtility.HtmlAttributeEncode(adminValue) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(userValue)) + "','" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(adminValue)) + "',this)\">" + userValue + "</span>";
                                }
                            }
                            else if (type == "BJJB640901")
                            {
                                string[] yuan901 = reg1.Split(userValue);
                                string[] admin901 = reg1.Split(adminValue);
                                // This uses the same null padding and piece-by-piece comparison as
                                // BJJB640601.
                                if (admin901.Length < yuan901.Length) Array.Resize(ref admin901, yuan901.Length);

                                for (int j = 0; j < yuan901.Length; j++)
                                {
                                    if (yuan901[j] == admin901[j])
                                    {
                                        CtrlStr += yuan901[j];
                                    }
                                    else
                                    {
                                        CtrlStr += "<span deal='no' operate='update'oldValue='" + System.Web.HttpUtility.HtmlAttributeEncode(admin901[j]) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(yuan901[j])) + "','" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(admin901[j])) + "',this)\">" + yuan901[j] + "</span>";
                                    }
                                    if (j == 0)
                                    {
                                        CtrlStr += "<br><br>";
                                    }
                                }
                            }

                            // The assembled text goes into an editable div with name = B00 and id
                            // = the field's column name.
                            drSum[i] = "<div name='" + userDt.Rows[0]["B00"] + "' id='" + type + "' contenteditable='true'   onfocus='beforeEditUnit(this);' onblur='afterEditUnit(this);'>" + CtrlStr + "</div>";
                        }
                    }
                }

                //备注文本框赋值管理员侧的值
                for (int i = 7; i < userDt.Columns.Count; i++)
                {
                    // Ordinals 7–10 are BJJB641001 and the three remark columns. Each becomes a
                    // textarea filled from adminDt: the copied BJJB641002 for the first, and the
                    // stored remarks for the rest. No difference marking is applied to these
                    // columns.
                    string type = userDt.Columns[i].ColumnName;

                    drSum[i] = "<textarea id='" + type + "'  name='" + userDt.Rows[0]["B00"] + "'  class='area'    onfocus='beforeEditUnit(this);' onblur='afterEditUnit(this);'>" + adminDt.Rows[0][i] + "</textarea>";
                }
            }

            // ItemArray copies drSum's values into a new row of DtSum.
            DtSum.Rows.Add(drSum.ItemArray);

            return DtSum;
        }
        #endregion

        #region 人代联系方式
        /// <summary>
        /// Copy keeps dt1's schema and rows. ImportRow then matches dt2's cells to columns by name,
        /// so dt2 columns missing from dt1 are dropped and dt1 columns missing from dt2 stay empty.
        /// </summary>
        private DataTable Combine2Table(DataTable dt1, DataTable dt2)
        {
            DataTable dtClone = dt1.Copy();

            foreach (DataRow Row in dt2.Rows)
            {
                dtClone.ImportRow(Row);
            }

            return dtClone;
        }

        /// <summary>
        /// Reads one unit's BJJB63 contact row with its markup built in SQL. The "02" values go
        /// into editable divs whose ids are the "01" names, and textareas are named after
        /// BJJB63.B00. No copy step runs first, so the "02" columns are shown as stored.
        /// </summary>
        public DataTable getDataTableRDZX_NoCompare(string B00)
        {

            //未编辑用的信息：sortPr，格式.
            string sortPr = "name=\"" + EscapeSqlValue(B00) + "\"" + " onfocus=\"beforeEditUnit(this);\" onblur=\"afterEditUnit(this)\" contenteditable=\"true\" ";
            string sortEd = "</div>";

            //查询数据
            string Sql2 = @"SELECT B01.B00,B01.B0104,B0108,tableTitle,
											'<div id=''BJJB630101'' {1} >' + BJJB630102 + '{2}'  AS BJJB6301 ,
											'<div id=''BJJB630201'' {1} >' + BJJB630202 + '{2}'  AS BJJB6302 ,
											'<div id=''BJJB630301'' {1} >' + BJJB630302 + '{2}'  AS BJJB6303 ,
											--BJJB630401  as BJJB6304,
                                            '<textarea id=''BJJB630401'' class=''area''  name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+isnull(BJJB630402,'')+'</textarea>' AS BJJB6304 ,
											'<div id=''BJJB630501'' {1} >'+BJJB630502 + '{2}'  AS BJJB6305 ,
											'<div id=''BJJB630601'' {1} >'+BJJB630602 + '{2}'  AS BJJB6306 ,
											'<textarea id=''BJJB630701'' class=''area''  name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+isnull(BJJB630702,'')+'</textarea>' AS BJJB6307 ,
                                            '<textarea id=''BJJB6314''  class=''area'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+  isnull(BJJB6314,'')+'</textarea>'  as BJJB6314,
											'<textarea id=''BJJB6315''  class=''area'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+  isnull(BJJB6315,'')+'</textarea>'  as BJJB6315,
											'<textarea id=''BJJB6316''  class=''area'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+  isnull(BJJB6316,'')+'</textarea>'  as BJJB6316
 											                                  
										FROM    B01
												INNER JOIN BJJB63 ON BJJB63.B00 = B01.B00
												INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{0}'";
          
            // B00 is escaped both for the WHERE clause and inside sortPr, because sortPr's text is
            // spliced into SQL string literals through {1}.
            Sql2 = string.Format(Sql2,EscapeSqlValue(B00), sortPr, sortEd);
          
            DataTable dt = DataSource.ExecuteQuery(Sql2);
         
            return dt;
        }
        #endregion
    }

}
