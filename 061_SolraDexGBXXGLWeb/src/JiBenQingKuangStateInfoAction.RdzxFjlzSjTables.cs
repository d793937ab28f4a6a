/*
 * Builds the tables behind editable HTML forms for one unit keyed by B00, and pairs each editable
 * value with a snapshot column. Each comparing method first runs a batch that copies the current
 * *01 columns into the *02 snapshot columns, but only while the row's isFirstLoad flag is empty,
 * and then sets the flag to 'false'. It then reads current and snapshot values in two queries.
 * Where they differ, it wraps the current value in a red clickable span that carries the snapshot
 * as oldValue and calls the page's check function. The NoCompare methods return snapshot markup
 * from a single query. Every value placed in a check argument goes through EncodeJsArg, and B00
 * has its single quotes doubled before it goes into any SQL text.
 */
using System;
using System.Linq;
using System.Web;

using SolraDex.ezWeb.Controller;
using System.Data;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web
{
    public partial class JiBenQingKuangStateInfoAction : SolraDex.ezWeb.Controller.Action
    {

        /// <summary>
        /// The value lands inside a single-quoted JavaScript string, which itself sits inside a
        /// double-quoted onclick attribute. The browser HTML-decodes the attribute first and then
        /// parses the JavaScript, so the value is JavaScript-escaped first and HTML-encoded second,
        /// so the two can be undone in reverse order.
        /// </summary>
        private static string EncodeJsArg(string value)
        {
            return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(value));
        }

        /// <summary>
        /// Returns a one-row table laid out like the snapshot query. Columns 4 to 9 become editable
        /// divs that show current values, with the changed parts marked against the snapshot. The
        /// row is added even when either query finds nothing, and then every cell stays DBNull.
        /// </summary>
        public DataTable getDataTableRDZX(string B00)
        {
            // Doubling single quotes keeps B00 inside the '{0}' literals of both batches and both
            // queries. A null key becomes an empty string, which matches no row.
            B00 = (B00 ?? "").Replace("'", "''");
            // The six 01-to-02 copies and the reset of BJJB6314 to BJJB6316 to a single space
            // happen only while isFirstLoad is NULL or empty. When no BJJB63 row exists, the
            // subquery yields NULL, the test is not true, and nothing is written.
            string sql = @"	IF( SELECT ISNULL(isFirstLoad,'') as isFirstLoad FROM BJJB63 WHERE B00='{0}')=''	
							    BEGIN										
										UPDATE BJJB63 SET BJJB630102=BJJB630101 ,BJJB630202=BJJB630201, BJJB630302=BJJB630301 ,BJJB630402=BJJB630401
											,BJJB630502=BJJB630501,BJJB630602=BJJB630601,
										BJJB6314=' ',BJJB6315=' ',BJJB6316=' ' WHERE B00 = '{0}';
                                     
                                    UPDATE BJJB63 SET isFirstLoad='false' WHERE B00 = '{0}';
 	    END
							 ";
            sql = string.Format(sql, B00);
            // Runs before the reads, so on a first visit the snapshot equals the current values
            // and nothing is marked as changed.
            DataSource.ExecuteNonQuery(sql);

            DataTable dt = new DataTable();
            // Reads the current *01 values. Columns 7 and 10 to 13 are already rendered by SQL as
            // textareas and are passed through unchanged. The loop below pairs the columns of sql1
            // and sql2 by position, so the two column lists must stay in the same order.
            string sql1 = @"SELECT B01.B00,B01.B0104,B0108,tableTitle,
									BJJB630101  AS BJJB6301 ,
									BJJB630201  AS BJJB6302 ,
									BJJB630301  AS BJJB6303 ,
									--BJJB630401  as BJJB6304,
                                            '<textarea id=''BJJB630401'' class=''area''  name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+isnull(BJJB630402,'')+'</textarea>' AS BJJB6304 ,
									BJJB630501  AS BJJB6305 ,
									BJJB630601  AS BJJB6306 ,
									'<textarea id=''BJJB630701'' class=''area''  name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+isnull(BJJB630702,'')+'</textarea>' AS BJJB6307 ,
                                            '<textarea id=''BJJB6314''  class=''area'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+  isnull(BJJB6314,'')+'</textarea>'  as BJJB6314,
									'<textarea id=''BJJB6315''  class=''area'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+  isnull(BJJB6315,'')+'</textarea>'  as BJJB6315,
									'<textarea id=''BJJB6316''  class=''area'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+  isnull(BJJB6316,'')+'</textarea>'  as BJJB6316 
 											  
					FROM    B01
							INNER JOIN BJJB63 ON BJJB63.B00 = B01.B00
							INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{0}'";
            // Has the same column order as sql1 but reads the *02 snapshot. Column 2 here has no
            // alias, and the result table takes its schema from this query.
            string sql2 = @"SELECT B01.B00,B01.B0104,B0108 + '222',tableTitle,
									BJJB630102  AS BJJB6301 ,
									BJJB630202  AS BJJB6302 ,
									BJJB630302  AS BJJB6303 ,
									--BJJB630402  as BJJB6304,
                                            '<textarea id=''BJJB630401'' class=''area''  name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+isnull(BJJB630402,'')+'</textarea>' AS BJJB6304 ,
									BJJB630502  AS BJJB6305 ,
									BJJB630602  AS BJJB6306 ,
									'<textarea id=''BJJB630701'' class=''area''  name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+isnull(BJJB630702,'')+'</textarea>' AS BJJB6307 ,
                                            '<textarea id=''BJJB6314''  class=''area'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+  isnull(BJJB6314,'')+'</textarea>'  as BJJB6314,
									'<textarea id=''BJJB6315''  class=''area'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+  isnull(BJJB6315,'')+'</textarea>'  as BJJB6315,
									'<textarea id=''BJJB6316''  class=''area'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+  isnull(BJJB6316,'')+'</textarea>'  as BJJB6316 
 											  
					FROM    B01
							INNER JOIN BJJB63 ON BJJB63.B00 = B01.B00
							INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{0}'";
            sql1 = string.Format(sql1, B00);
            sql2 = string.Format(sql2, B00);
            DataTable dt1 = DataSource.ExecuteQuery(sql1);
            DataTable dt2 = DataSource.ExecuteQuery(sql2);
            // Copies only the column layout of the snapshot query. The loop below fills the values
            // by index.
            dt = dt2.Clone();

            // The row is created outside the row-count check, so exactly one row is always
            // appended, and it stays empty when either query returned no rows.
            DataRow newrow = dt.NewRow();
            if (dt1.Rows.Count > 0 && dt2.Rows.Count > 0)
            {
                System.Text.RegularExpressions.Regex reg1 = new System.Text.RegularExpressions.Regex("</b>");
                // Index 4 maps to BJJB630101, index 5 to BJJB630201, and so on up to index 9 and
                // BJJB630601. Every other index keeps an empty tableid and is copied from the
                // current row unchanged.
                for (int i = 0; i < dt1.Columns.Count; i++)
                {
                    string tableid = "";
                    switch (i)
                    {
                        case 4:
                            tableid = "BJJB630101";
                            break;
                        case 5:
                            tableid = "BJJB630201";
                          break;
                      case 6:
                          tableid = "BJJB630301";
                        break;
                      case 7:
                        tableid = "BJJB630401";
                        break;
                      case 8:
                        tableid = "BJJB630501";
                        break;
                    case 9:
                        tableid = "BJJB630601";
                        break;

                    }
                    // Only the first row of each query is used.
                    string dt1_info = dt1.Rows[0][i].ToString();
                    string dt2_info = dt2.Rows[0][i].ToString();
                    // The comparison ignores letter case, so values that differ only in case count
                    // as unchanged. Index 7 is textarea markup from SQL and is never compared.
                    if (dt1_info.ToLower() != dt2_info.ToLower() && tableid != "" && i != 7)
                    {
                        // Values that contain bold headings are compared section by section. All
                        // other values are marked as one whole change in the else branch.
                        if (dt1_info.Contains("</b>"))
                        {
                            string bflag = "";
                            System.Text.RegularExpressions.Regex regb = new System.Text.RegularExpressions.Regex("");
                            // The split tag is chosen from the current value only, and plain <b>
                            // is chosen when both forms appear. Split removes the tag, so bflag is
                            // added back when the sections are rebuilt.
                            if (dt1_info.Contains("<b>"))
                            {
                                regb = new System.Text.RegularExpressions.Regex("<b>");
                                bflag = "<b>";
                            }
                            else if (dt1_info.Contains("<b style='font-size:13px'>"))
                            {
                                regb = new System.Text.RegularExpressions.Regex("<b style='font-size:13px'>");
                                bflag = "<b style='font-size:13px'>";
                            }
                            string newvalue = "";
                            // For example, current "intro<b>Title</b>body A" and snapshot
                            // "intro<b>Title</b>body B" split into ["intro","Title</b>body A"] and
                            // ["intro","Title</b>body B"]. The first pair is equal and copied. The
                            // second pair is split again on </b> below.
                            string[] ss1 = regb.Split(dt1_info);
                            string[] ss2 = regb.Split(dt2_info);
                            // Sections can be paired only when both values have the same number of
                            // parts. Otherwise the whole value becomes one red span.
                            if (ss1.Length == ss2.Length)
                            {
                                for (int j = 0; j < ss1.Length; j++)
                                {
                                    if (ss1[j] != ss2[j])
                                    {
                                        if (ss1[j].Contains("</b>"))
                                        {
                                            // A section that holds </b> is a heading followed by a
                                            // body, so splitting it gives [heading, body].
                                            string[] sss1 = reg1.Split(ss1[j]);
                                            string[] sss2 = reg1.Split(ss2[j]);
                                            // Pads the snapshot side to two parts when it has no
                                            // </b>, so index 1 exists. The current side always has
                                            // two or more parts, because this branch requires
                                            // </b>.
                                            if (sss2.Length < 2) sss2 = new string[] { sss2[0], "" };
                                            // An equal heading stays bold. A changed heading
                                            // becomes a red span inside the bold tag; it shows the
                                            // current text and keeps the snapshot text in oldValue
                                            // and in the check call.
                                            if (sss1[0] == sss2[0])
                                            {
                                                newvalue = newvalue + bflag + sss2[0] + "</b>";
                                            }
                                            else
                                            {
                                                newvalue = newvalue + bflag + "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlEncode(sss2[0]) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + EncodeJsArg(sss1[0]) + "','" + EncodeJsArg(sss2[0]) + "',this )\">" + sss1[0] + "</span></b>";
                                               
                                            }
                                            // Bodies are compared after trimming, so differences
                                            // in surrounding whitespace are ignored. In the
                                            // example, "body A" and "body B" differ and contain no
                                            // full-width parenthesis, so the section becomes
                                            // <b>Title</b><span …>body A</span>.
                                            if (sss1[1].Trim() != sss2[1].Trim())
                                            {
                                                // A body with <br> followed by a full-width
                                                // parenthesis is marked as a whole. A body with the
                                                // parenthesis elsewhere goes to DifferentText. Any
                                                // other changed body is marked as a whole.
                                                if (sss1[1].Contains("<br>（"))
                                                {
                                                    newvalue = newvalue + "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlEncode(sss2[1]) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + EncodeJsArg(sss1[1]) + "','" + EncodeJsArg(sss2[1]) + "',this)\">" + sss1[1] + "</span>";
                                                }
                                                else if (sss1[1].Contains("（"))
                                                {
                                                    newvalue = newvalue + DifferentText(sss1[1], sss2[1]);
                                                }
                                                else
                                                {
                                                    newvalue = newvalue + "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlEncode(sss2[1]) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + EncodeJsArg(sss1[1]) + "','" + EncodeJsArg(sss2[1]) + "',this )\">" + sss1[1] + "</span>";
                                                }
                                            }
                                            else
                                            {
                                                // Bodies that are equal after trimming keep the
                                                // current text, untrimmed.
                                                newvalue = newvalue + sss1[1];
                                            }

                                        }
                                        else
                                        {
                                            // This branch handles a section with no heading, such
                                            // as the text before the first <b>. If it holds a
                                            // full-width parenthesis, it goes through
                                            // DifferentText between <br> tags; otherwise it is
                                            // marked as a whole.
                                            if (ss1[j].Contains("（"))
                                            {
                                                newvalue = newvalue + "<br>" + DifferentText(ss1[j], ss2[j]) + "<br>";

                                            }
                                            else
                                            {
                                                newvalue = newvalue + "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlEncode(ss2[j]) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + EncodeJsArg(ss1[j]) + "','" + EncodeJsArg(ss2[j]) + "',this)\">" + ss1[j] + "</span>";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Equal sections are copied from the snapshot. They get
                                        // the opening bold tag back only if they hold a heading,
                                        // so the leading section before any <b> never gets one.
                                        if (ss2[j].Contains("</b>"))
                                        {
                                            newvalue = newvalue + bflag + ss2[j];
                                        }
                                        else
                                        {
                                            newvalue = newvalue + ss2[j];
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The heading counts differ, so the whole current value is shown
                                // in red, with the full snapshot as oldValue.
                                newvalue = "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlEncode(dt2_info) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + EncodeJsArg(dt1_info) + "','" + EncodeJsArg(dt2_info) + "',this)\">" + dt1_info + "</span>";
                            }
                            // The rebuilt text goes into an editable div named after the unit key
                            // and identified by the field id, which hooks it to the page's
                            // beforeEditUnit and afterEditUnit handlers.
                            newrow[i] = "<div name='" + dt1.Rows[0]["B00"] + "' id='" + tableid + "' contenteditable='true'   onfocus='beforeEditUnit(this);' onblur='afterEditUnit(this);'>" + newvalue + "</div>";
                        }
                        else
                        {
                                // A changed value with no </b> is marked as one red span, and the
                                // snapshot is kept as oldValue.
                                string info = "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlEncode(dt2_info) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + EncodeJsArg(dt1_info) + "','" + EncodeJsArg(dt2_info) + "',this)\">" + dt1_info + "</span>";
                                newrow[i] = "<div name='" + dt1.Rows[0]["B00"] + "' id='" + tableid + "' contenteditable='true'   onfocus='beforeEditUnit(this);' onblur='afterEditUnit(this);'>" + info + "</div>";
                        }
                    }
                    else
                    {

                        // Unmapped columns and index 7 come from the current row unchanged.
                        // Unchanged editable fields get the same div but show the snapshot text,
                        // which can differ from the current text only in letter case.
                        if (tableid == "" || i == 7)
                            newrow[i] = dt1.Rows[0][i];
                        else
                        {
                            newrow[i] = "<div name='" + dt1.Rows[0]["B00"] + "' id='" + tableid + "' contenteditable='true'   onfocus='beforeEditUnit(this);' onblur='afterEditUnit(this);'>" + dt2.Rows[0][i] + "</div>";
                        }
                    }

                }


            }
            dt.Rows.Add(newrow);



            return dt;
        }

        /// <summary>
        /// Follows the same snapshot-and-compare flow as getDataTableRDZX, but compares only
        /// BJJB6308 and BJJB6311, edits the current-value table in place and returns it.
        /// </summary>
        public DataTable getDataTableFJLZ(string B00)
        {
            B00 = (B00 ?? "").Replace("'", "''");
            // Copies only the two compared fields. It tests the same BJJB63 isFirstLoad flag as
            // getDataTableRDZX, so for a given unit only the first of the two methods to run does
            // its copy.
            string sql = @"
                            IF( SELECT ISNULL(isFirstLoad,'') as isFirstLoad FROM BJJB63 WHERE B00='{0}')=''	
							    BEGIN										
										 
										UPDATE bjjb63 SET BJJB630802=BJJB630801 ,BJJB631102=BJJB631101 WHERE B00 = '{0}';
                                    UPDATE BJJB63 SET isFirstLoad ='false'	WHERE B00='{0}';
							    END
							 
            ";
            sql = string.Format(sql, B00);
            DataSource.ExecuteNonQuery(sql);

            // Reads the current values of 6308 and 6311. The four textarea fields render their *01
            // columns and show a NULL as a single space.
            string sql1 = @"
                SELECT B01.B00,B01.B0104,
		                BJJB630801 AS BJJB6308 ,
		                '<textarea class=''area'' id=''BJJB6309'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB630901,' ')+'</textarea>' AS BJJB6309 ,
		                '<textarea class=''area'' id=''BJJB6310'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB631001,' ')+'</textarea>' as BJJB6310 ,
		                BJJB631101 AS BJJB6311 ,
		                '<textarea class=''area'' id=''BJJB6312'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB631201,' ')+'</textarea>' AS BJJB6312 ,
		                '<textarea class=''area'' id=''BJJB6313'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB631301,' ')+'</textarea>' AS BJJB6313                        
                FROM    B01
		                INNER JOIN BJJB63 ON BJJB63.B00 = B01.B00
		                INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{0}';
            ";
            // Reads the snapshot values of 6308 and 6311. Its textarea columns match sql1 and are
            // not used in the result.
            string sql2 = @"SELECT B01.B00,B01.B0104,
		                BJJB630802 AS BJJB6308 ,
		                '<textarea class=''area'' id=''BJJB6309'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB630901,' ')+'</textarea>' AS BJJB6309 ,
		                '<textarea class=''area'' id=''BJJB6310'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB631001,' ')+'</textarea>' as BJJB6310 ,
		                BJJB631102 AS BJJB6311 ,
		                '<textarea class=''area'' id=''BJJB6312'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB631201,' ')+'</textarea>' AS BJJB6312 ,
		                '<textarea class=''area'' id=''BJJB6313'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB631301,' ')+'</textarea>' AS BJJB6313                        
                FROM    B01
		                INNER JOIN BJJB63 ON BJJB63.B00 = B01.B00
		                INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{0}';            
            ";
            sql1 = string.Format(sql1, B00);
            sql2 = string.Format(sql2, B00);
            DataTable dt1 = DataSource.ExecuteQuery(sql1);
            DataTable dt2 = DataSource.ExecuteQuery(sql2);

            // If either query returns no rows, dt1 is returned as read, possibly with no rows at
            // all.
            if (dt1.Rows.Count > 0 && dt2.Rows.Count > 0)
            {
                // This is an exact, case-sensitive string comparison, unlike the per-column
                // comparison in getDataTableRDZX. A changed value becomes a red span with the
                // snapshot as oldValue. An unchanged value becomes an editable span identified by
                // the field id and named after the unit key.
                if (dt1.Rows[0]["BJJB6308"].ToString() != dt2.Rows[0]["BJJB6308"].ToString())
                    dt1.Rows[0]["BJJB6308"] = "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlEncode(dt2.Rows[0]["BJJB6308"].ToString()) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + EncodeJsArg(dt1.Rows[0]["BJJB6308"].ToString()) + "','" + EncodeJsArg(dt2.Rows[0]["BJJB6308"].ToString()) + "',this)\">" + dt1.Rows[0]["BJJB6308"].ToString() + "</span>";
                else
                    dt1.Rows[0]["BJJB6308"] = "<span id='BJJB6308' name='" + dt1.Rows[0]["B00"] + "' onfocus='beforeEditUnit(this);' onblur='afterEditUnit(this);' contenteditable='true'>" + dt1.Rows[0]["BJJB6308"].ToString() + "</span>";

                // BJJB6311 gets the same treatment as BJJB6308 above.
                if (dt1.Rows[0]["BJJB6311"].ToString() != dt2.Rows[0]["BJJB6311"].ToString())
                    dt1.Rows[0]["BJJB6311"] = "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlEncode(dt2.Rows[0]["BJJB6311"].ToString()) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + EncodeJsArg(dt1.Rows[0]["BJJB6311"].ToString()) + "','" + EncodeJsArg(dt2.Rows[0]["BJJB6311"].ToString()) + "',this)\">" + dt1.Rows[0]["BJJB6311"].ToString() + "</span>";
                else
                    dt1.Rows[0]["BJJB6311"] = "<span id='BJJB6311' name='" + dt1.Rows[0]["B00"] + "' onfocus='beforeEditUnit(this);' onblur='afterEditUnit(this);' contenteditable='true'>" + dt1.Rows[0]["BJJB6311"].ToString() + "</span>";
            }

            return dt1;
        }


        /// <summary>
        /// Returns the snapshot fields as editable markup built entirely in SQL, with no first-load
        /// copy and no comparison. A snapshot column that is still NULL shows as a single space.
        /// </summary>
        public DataTable getDataTableFJLZ_NoCompare(string B00)
        {
            B00 = (B00 ?? "").Replace("'", "''");
            string sql2 = @"SELECT B01.B00,B01.B0104,
		                '<span id=''BJJB6308'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB630802,' ')+'</span>' AS BJJB6308  ,
		                '<textarea class=''area'' id=''BJJB6309'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB630901,' ')+'</textarea>' AS BJJB6309 ,
		                '<textarea class=''area'' id=''BJJB6310'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB631001,' ')+'</textarea>' as BJJB6310 ,
		                '<span id=''BJJB6311'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB631102,' ')+'</span>' AS BJJB6311 ,
		                '<textarea class=''area'' id=''BJJB6312'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB631201,' ')+'</textarea>' AS BJJB6312 ,
		                '<textarea class=''area'' id=''BJJB6313'' name='''+CONVERT(NVARCHAR(200),BJJB63.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB631301,' ')+'</textarea>' AS BJJB6313                        
                FROM    B01
		                INNER JOIN BJJB63 ON BJJB63.B00 = B01.B00
		                INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{0}';            
            ";
            sql2 = string.Format(sql2, B00);
            DataTable dt2 = DataSource.ExecuteQuery(sql2);
            return dt2;
        }



        /// <summary>
        /// Returns the BJJB60 snapshot fields as editable spans plus a generated assessment
        /// summary, without comparing them to current values. It first runs the BJJB60 first-load
        /// copy.
        /// </summary>
        public DataTable getDataTableSJ_NoCompare(string B00)
        {
            B00 = (B00 ?? "").Replace("'", "''");
            // These attributes are inserted into every span through {1}. They use double quotes
            // because they are placed inside single-quoted SQL literals, and B00 is already
            // quote-escaped for that context.
            string name = @"name=""" + B00 + @""" onfocus=""beforeEditUnit(this);"" onblur=""afterEditUnit(this)"" ";
            // The closing tag for the spans opened in the query, inserted through {2}.
            string backlabel = "</span>";
             
            // Runs only while the BJJB60 flag is empty. It first composes BJJB604201 from B02's
            // BJXB0271 and the unit's BJJB6001 under bold headings, using 无 for either when it is
            // empty. It then copies eight *01 fields, including the composed one, into *02 and
            // sets the flag. The compose step must come first so that BJJB604202 gets the new
            // text.
            string updateRenMian = @"
                            IF( SELECT ISNULL(isFirstLoad,'') as isFirstLoad FROM bjjb60 WHERE B00='{0}')=''	
							    BEGIN										
                                     UPDATE dbo.BJJB60 SET  BJJB604201=(SELECT '<br><b>职数</b><br>' + CASE ISNULL(BJXB0271, '')
                                            WHEN '' THEN '无'  ELSE ISNULL(BJXB0271, '')   END + '<br><br><b>机构设置及编制</b><br>'  + CASE WHEN ISNULL(BJJB6001, '') = '' THEN '无'  ELSE ISNULL(BJJB6001, '')  END
                                    FROM    BJJB60 LEFT JOIN B02 ON B02.B00='{0}'
                                    WHERE   BJJB60.B00 = '{0}') WHERE B00='{0}' 
										UPDATE bjjb60 SET  BJJB604202=BJJB604201 ,BJJB603102=BJJB603101, BJJB604602=BJJB604601 ,BJJB604702=BJJB604701
											,BJJB604302=BJJB604301,BJJB604502=BJJB604501,BJJB603702=BJJB603701,BJJB604402=BJJB604401  WHERE B00 = '{0}';
										UPDATE bjjb60 SET isFirstLoad ='false'	WHERE B00='{0}';
							    END
							";
            updateRenMian = string.Format(updateRenMian, B00);
            DataSource.ExecuteNonQuery(updateRenMian);

            // The cursor joins, for the unit's latest Niandu, each A0101 and its average score
            // cast to two decimals, each followed by <br>, highest score first and then by
            // A02_Order. @INFO is NVARCHAR(1000), so a longer list is cut at that length. The
            // result goes into a one-row table variable that is left-joined by unit key. BJJB6044
            // combines the latest-year Examine_B01 top and bottom three items, with CR LF turned
            // into <br/>, and that list, using 无 for each when it is empty. DISTINCT drops
            // identical joined rows.
            string sql2 = @"
                    DECLARE @INFO NVARCHAR(1000)
                                SET @INFO='' 
                                DECLARE @fenshu NVARCHAR(100)
                                DECLARE CUR_A0101 CURSOR FOR	
                                    SELECT A0101 + '  '  + CONVERT(NVARCHAR(10), CAST(Pingjunfen AS decimal(15,2)))
										AS info FROM dbo.Examine_A01
										INNER JOIN a01 ON A01.A00 = Examine_A01.A00
										LEFT JOIN dbo.A02_Function ON dbo.A01.A00=dbo.A02_Function.A00 and A02_Function.A0201B = '{0}'
										
									WHERE unitid='{0}' AND Niandu = (SELECT MAX(Niandu) FROM dbo.Examine_A01 WHERE unitid='{0}')   ORDER BY pingjunfen DESC ,A02_Order 
                                OPEN CUR_A0101
                                FETCH NEXT FROM CUR_A0101 INTO @fenshu
                                WHILE @@FETCH_STATUS=0
                                BEGIN
	                                SET @INFO=@INFO+@fenshu+'<br>'
                                FETCH NEXT FROM CUR_A0101 INTO @fenshu
                                END     
                                CLOSE CUR_A0101
                                DEALLOCATE CUR_A0101
                    
            DECLARE @tb1 Table
            (
	            info NVARCHAR(1000),B00 UNIQUEIDENTIFIER
            )
            INSERT INTO @tb1 SELECT @INFO,'{0}'
                SELECT DISTINCT  B01.B00,B01.B0104,BJJB6040,
				                                 '<span id=''BJJB604202'' {1} >' + BJJB604202 + '{2}' AS BJJB6042 ,
												 '<span id=''BJJB603102'' {1} >' + BJJB603102 + '{2}' AS BJJB6031 ,
				                                 '<span id=''BJJB604602'' {1} >' + BJJB604602 + '{2}' AS BJJB6046 ,
				                                 '<span id=''BJJB604702'' {1} >' + BJJB604702 + '{2}' AS BJJB6047,
				                                 '<span id=''BJJB604302'' {1} >' + BJJB604302 + '{2}' AS BJJB6043 ,
				                                 '<span id=''BJJB604502'' {1} >' + BJJB604502 + '{2}' AS BJJB6045 ,
				                                 '<span id=''BJJB603702'' {1} >' + BJJB603702 + '{2}' AS BJJB6037 ,
												'<span id=''BJJB6044''  {1} >'+'<br><b>领导班子考核</b><br>得分前三项:<br>'
                                             + case ISNULL(Qiansanxiang, '') when '' then '无' else REPLACE(Qiansanxiang,char(13)+char(10),'<br/>') end +'<br>得分后三项:<br>'+ case isnull(Housanxiang,'') when '' then '无' else REPLACE(Housanxiang,char(13)+char(10),'<br/>') end+'<br><br><b>领导干部考核</b><br>'+case isnull([@tb1].info,'') when '' then '无' else [@tb1].info end +'</span>' AS BJJB6044 ,
				                                    isnull(BJJB6038,'')  as BJJB6038 ,
				                                    isnull(BJJB6039,'')   as BJJB6039                                   
	                                FROM    B01
					                                INNER JOIN BJJB60 ON BJJB60.B00 = B01.B00
                                    left join Examine_B01 on Examine_B01.B00='{0}'  AND Examine_B01.Niandu=(SELECT MAX(Niandu) FROM dbo.Examine_B01 WHERE B00='{0}')
                                     LEFT JOIN    
                                    @tb1 on [@tb1].B00='{0}'
                           where B01.B00 = '{0}' 
            ";
            // {0} receives the escaped key, {1} the span attributes, and {2} the closing tag.
            // Under default concatenation settings, a NULL *02 value makes its whole span cell
            // NULL.
            sql2 = string.Format(sql2, B00, name, backlabel);
            DataTable dt2 = DataSource.ExecuteQuery(sql2);
            return dt2;
        }
    
    }

}
