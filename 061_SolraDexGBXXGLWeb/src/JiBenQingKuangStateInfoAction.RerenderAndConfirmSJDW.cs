/*
 * Builds editable HTML views of stored history snapshots and saves edits made in them. Each
 * Rerenderinfolist method runs one SQL query over B01 and B02, joined to a history table and
 * filtered by the `historyid` passed in as `recordid`. The query returns a DataTable whose cells
 * are ready-made `span`, `div` or `textarea` markup, wired to client focus and blur handlers.
 * Every string argument has its single quotes doubled before `string.Format` places it inside SQL
 * literals. ConfirmSJDW turns a JSON list of edited cells into a single batch that logs and
 * updates BJJB60, and GetUserGroup reads the current user's group ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using System.Data;
using System.Web;
using Aspose.Words;
using SolraDex.DBLog.Web;


namespace SolraDex.GBXXGL.Web
{
    public partial class JiBenQingKuangStateInfoAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Returns the BJJB63 history rows for two units at once. `B00` must hold two keys
        /// separated by a comma. Each key's half of the UNION ALL returns its own rows.
        /// </summary>
        public DataTable RerenderinfolistRDZX(string B00, string recordid)
        {
            // `B00` is not null-guarded here, unlike `recordid`. Escaping happens before the
            // split, so both keys arrive at the query already quote-doubled.
            B00 = B00.Replace("'", "''");
            recordid = (recordid ?? "").Replace("'", "''");
            string htmlstyle = "contenteditable=\"true\"";

            string htmlstyle1 = "onfocus=\"beforeEditUnit(this)\"";

            string htmlstyle2 = "name=\"" + B00 + "\"";

            string htmlstyle3 = "onblur=\"afterEditUnit(this);\"";
            // Only `lst[0]` and `lst[1]` are used. An input without a comma makes `lst[1]` throw
            // IndexOutOfRangeException at the Format call. Any keys after the second are ignored.
            string[] lst = B00.Split(',');

            // This text is dropped into the middle of a SQL string literal. Its `'''` sequences
            // close the literal, append the row's B01.B00, and reopen the literal. A row with B00
            // = X therefore renders `name='X'` in the HTML.
            string htmlstyle4 = "name='''+CONVERT(NVARCHAR(100),B01.B00)+''' ";



            // The two SELECTs are identical apart from the B00 filter. Passing the same key twice
            // returns every row twice, because UNION ALL keeps duplicates. Textarea cells wrap
            // their source column in `isnull`, so a NULL still renders an empty editor.
            string strSql = @"
                SELECT B01.B00,B01.B0104,B0108,tableTitle as tableTitle,historyid,
							'<div {4} {5} id=''BJJB630101'' {2} {3}  >'+BJJB630102+'</div>' AS BJJB6301 ,
							'<div {4} {5} id=''BJJB630201'' {2} {3}   >'+BJJB630202+'</div>' AS BJJB6302 ,
							'<div {4} {5} id=''BJJB630301'' {2} {3}  >'+BJJB630302+'</div>' AS BJJB6303 ,
							'<textarea {5} {4} id=''BJJB630401'' class=''area'' {2} {3}   >'+isnull(BJJB630402,'')+'</textarea>' AS BJJB6304 ,
							'<div {4} {5} id=''BJJB630501'' {2} {3}  >'+BJJB630502+'</div>' AS BJJB6305 ,
							'<div {4} {5} id=''BJJB630601'' {2} {3}   >'+BJJB630602+'</div>' AS BJJB6306 ,
							'<textarea {4} {5} id=''BJJB630701'' class=''area'' {2} {3}   >'+isnull(BJJB630702,'')+'</textarea>' AS BJJB6307 ,
							'<textarea {4} {5} id=''BJJB6314'' class=''area'' {2} {3}   >'+  isnull(BJJB6314,'') +'</textarea>' AS BJJB6314 ,
							'<textarea {4} {5} id=''BJJB6315'' class=''area'' {2} {3}   >'+  isnull(BJJB6315,'') +'</textarea>'  AS BJJB6315 ,
							'<textarea {4} {5} id=''BJJB6316'' class=''area'' {2} {3}   >'+  isnull(BJJB6316,'') +'</textarea>'  AS BJJB6316                                   
									FROM    B01
											INNER JOIN BJJB63_History ON BJJB63_History.B00 = B01.B00
											INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{0}'	AND historyid='{6}'
									UNION ALL
									SELECT B01.B00,B01.B0104,B0108,tableTitle as tableTitle,historyid,
											'<div {4} {5} id=''BJJB630101'' {2} {3}  >'+BJJB630102+'</div>' AS BJJB6301 ,
											'<div {4} {5} id=''BJJB630201'' {2} {3}   >'+BJJB630202+'</div>' AS BJJB6302 ,
											'<div {4} {5} id=''BJJB630301'' {2} {3}  >'+BJJB630302+'</div>' AS BJJB6303 ,
											'<textarea {4} {5} id=''BJJB630401'' class=''area'' {2} {3}   >'+isnull(BJJB630402,'')+'</textarea>' AS BJJB6304 ,
											'<div {4} {5} id=''BJJB630501'' {2} {3}   >'+BJJB630502+'</div>' AS BJJB6305 ,
											'<div {4} {5} id=''BJJB630601'' {2} {3}   >'+BJJB630602+'</div>' AS BJJB6306 ,
											'<textarea {4} {5} id=''BJJB630701'' class=''area'' {2} {3}   >'+isnull(BJJB630702,'')+'</textarea>' AS BJJB6307 ,
											'<textarea {4} {5} id=''BJJB6314'' class=''area'' {2} {3}   >'+  isnull(BJJB6314,'') +'</textarea>' AS BJJB6314 ,
											'<textarea {4} {5} id=''BJJB6315'' class=''area'' {2} {3}   >'+  isnull(BJJB6315,'') +'</textarea>'  AS BJJB6315 ,
											'<textarea {4} {5} id=''BJJB6316'' class=''area'' {2} {3}  >'+  isnull(BJJB6316,'') +'</textarea>'  AS BJJB6316                                   
									FROM    B01
											INNER JOIN BJJB63_History ON BJJB63_History.B00 = B01.B00
											INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{1}' AND historyid='{6}'
											
            ";
            // Placeholders map as follows: {0}/{1} are the two keys, {2} is contenteditable, {3}
            // is the onfocus handler, {4} is the onblur handler, {5} is the per-row name fragment
            // and {6} is the history id.
            strSql = string.Format(strSql, lst[0], lst[1], htmlstyle, htmlstyle1, htmlstyle3, htmlstyle4, recordid);
            DataTable dataInfo = DataSource.ExecuteQuery(strSql);
            return dataInfo;
        }


        /// <summary>
        /// Returns one unit's BJJB63 history rows for the given history id. It renders two span
        /// cells with the shared attributes and four textareas whose handlers are written inline in
        /// the SQL.
        /// </summary>
        public DataTable RerenderinfolistFJLZ(string B00, string recordid)
        {
            B00 = (B00 ?? "").Replace("'", "''");
            recordid = (recordid ?? "").Replace("'", "''");
            string htmlstyle = "contenteditable=\"true\"";

            string htmlstyle1 = "onfocus=\"beforeEditUnit(this)\"";

            // After quote-doubling, `B00` can sit inside the SQL literal without ending it. The
            // span cells get it as a double-quoted HTML `name` attribute.
            string htmlstyle2 = "name=\"" + B00 + "\"";

            string htmlstyle3 = "onblur=\"afterEditUnit(this);\"";
            // The textareas take their `name` from each row's BJJB63_History.B00 rather than from
            // the argument. ISNULL substitutes a single space, so a NULL column still produces a
            // non-empty textarea body.
            string strSql = @"
                        SELECT B01.B00,B01.B0104,tableTitle as tableTitle,
						        '<span id=''BJJB6308'' {2} {3} {4} {5} >'+BJJB630802+'</span>' AS BJJB6308 ,
		                '<textarea class=''area'' id=''BJJB6309'' name='''+CONVERT(NVARCHAR(200),BJJB63_History.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB630901,' ')+'</textarea>' AS BJJB6309 ,
		                '<textarea class=''area'' id=''BJJB6310'' name='''+CONVERT(NVARCHAR(200),BJJB63_History.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB631001,' ')+'</textarea>' as BJJB6310 ,
						        '<span id=''BJJB6311'' {2} {3} {4} {5} >'+BJJB631102+'</span>' AS BJJB6311 ,
		                '<textarea class=''area'' id=''BJJB6312'' name='''+CONVERT(NVARCHAR(200),BJJB63_History.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB631201,' ')+'</textarea>' AS BJJB6312 ,
		                '<textarea class=''area'' id=''BJJB6313'' name='''+CONVERT(NVARCHAR(200),BJJB63_History.B00)+''' onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);'' contenteditable=''true''>'+ISNULL(BJJB631301,' ')+'</textarea>' AS BJJB6313                        
				        FROM    B01
						        INNER JOIN dbo.BJJB63_History ON BJJB63_History.B00 = B01.B00
						        INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{0}' AND historyid='{1}';
            ";
            strSql = string.Format(strSql, B00, recordid, htmlstyle, htmlstyle1, htmlstyle2, htmlstyle3);
            DataTable dataInfo = DataSource.ExecuteQuery(strSql);
            return dataInfo;
        }


        /// <summary>
        /// Returns the per-person history rows for one unit, numbered 1, 2, 3… in P_Order order.
        /// This grid uses the beforeEdit/afterEdit handlers rather than the Unit variants, and
        /// marks cells with a `signal` attribute.
        /// </summary>
        public DataTable RerenderinfolistDWZF(string B00, string recordid)
        {
            B00 = (B00 ?? "").Replace("'", "''");
            recordid = (recordid ?? "").Replace("'", "''");
            string htmlstyle = "contenteditable=\"true\"";

            string htmlstyle1 = "onfocus=\"beforeEdit(this)\"";

            string htmlstyle2 = "signal=\"" + B00 + "\"";

            string htmlstyle3 = "onblur=\"afterEdit(this);\"";

            // Each span's id is the row's A00 and its name is the field code. A cell with A00 = 17
            // showing BJJB6402 renders as `id='17' name='BJJB640201'`, so the client can tell both
            // the person and the field from a single element.
            string strSql = @"
            SELECT B01.B00,B01.B0104,ROW_NUMBER() OVER(ORDER BY P_Order) AS num,historyid,
										    '<span id='''+CONVERT(NVARCHAR(100),A00)+''' name=''BJJB640501'' {2} {3} {4} {5}  >'+ isnull(BJJB6405,'') +'</span>' AS BJJB640501 ,
										    '<span id='''+CONVERT(NVARCHAR(100),A00)+''' name=''BJJB640101'' {2} {3} {4} {5}  >'+ isnull(BJJB6401,'')  +'</span>' AS BJJB640101 ,
										    '<span id='''+CONVERT(NVARCHAR(100),A00)+''' name=''BJJB640201'' {2} {3} {4} {5}  >'+ isnull(BJJB6402,'')  +'</span>' AS BJJB640201 ,
										    '<span id='''+CONVERT(NVARCHAR(100),A00)+''' name=''BJJB640301'' {2} {3} {4} {5}  >'+ isnull(BJJB6403,'')  +'</span>' AS BJJB640301,
										    '<span id='''+CONVERT(NVARCHAR(100),A00)+''' name=''BJJB640401'' {2} {3} {4} {5}  >'+ isnull(BJJB6404,'')  +'</span>' AS BJJB640401 
															     
				                FROM    B01
										    INNER JOIN dbo.BJJB64_Person_History ON BJJB64_Person_History.B00 = B01.B00
										    INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{0}' AND historyid='{1}'  order by p_order;
            ";
            strSql = string.Format(strSql, B00, recordid, htmlstyle, htmlstyle1, htmlstyle2, htmlstyle3);
            DataTable dataInfo = DataSource.ExecuteQuery(strSql);
            return dataInfo;
        }

        
        /// <summary>
        /// Returns unit-level BJJB64 history rows for two units, each half filtered by its own key
        /// under the same history id. Unlike RerenderinfolistRDZX, the keys arrive as separate
        /// arguments.
        /// </summary>
        public DataTable RerenderinfolistQLD(string DWB00, string ZFB00, string recordid)
        {
            DWB00 = (DWB00 ?? "").Replace("'", "''");
            ZFB00 = (ZFB00 ?? "").Replace("'", "''");
            recordid = (recordid ?? "").Replace("'", "''");
            string htmlstyle = "contenteditable=\"true\"";

            string htmlstyle1 = "onfocus=\"beforeEditUnit(this)\"";

            string htmlstyle2 = "onblur=\"afterEditUnit(this);\"";
            // Span and textarea `name` attributes carry the key passed for that half, not a value
            // read from the row. The LEFT JOIN to BJJB60 keeps rows that have no BJJB60 match.
            string strSql = @"
                        SELECT  B01.B00,B01.B0104, tabletitle as tableTitle,
							'<span id=''BJJB640601'' name=''{0}'' {3} {4} {5} {6} >'+  isnull(BJJB6406,'')  + '</span>' AS BJJB640601,
							'<span id=''BJJB640701'' name=''{0}'' {3} {4} {5} {6} >'+  isnull(BJJB6407,'')  + '</span>' AS BJJB640701 ,
							'<span id=''BJJB640801'' name=''{0}'' {3} {4} {5} {6} >'+  isnull(BJJB6408,'')  + '</span>' AS BJJB640801 ,
							'<span id=''BJJB640901'' name=''{0}'' {3} {4} {5} {6} >'+  isnull(BJJB6409,'')  + '</span>' AS BJJB640901,
							'<textarea id=''BJJB641001''  name=''{0}''  class=''area''    onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+ isnull(BJJB6410,'') +'</textarea>'  AS BJJB641001,
                            '<textarea id=''BJJB6411''  name=''{0}''  class=''area''    onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+ isnull(BJJB6411,'') +'</textarea>' AS BJJB6411,
                            '<textarea id=''BJJB6412''  name=''{0}''  class=''area''    onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+ isnull(BJJB6412,'') +'</textarea>' AS BJJB6412,
                            '<textarea id=''BJJB6413''  name=''{0}''  class=''area''    onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+ isnull(BJJB6413,'') +'</textarea>' AS BJJB6413
                            
					FROM    BJJB64_Unit_History
							INNER JOIN B01 ON BJJB64_Unit_History.B00 = B01.B00
                            left join bjjb60 ON BJJB60.B00 = BJJB64_Unit_History.B00                                             
							INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{0}' AND historyid='{2}'
                    union all 
					SELECT  B01.B00,B01.B0104, tabletitle as tableTitle,
							'<span id=''BJJB640601'' name=''{1}'' {3} {4} {5} {6} >'+  isnull(BJJB6406,'') +'</span>' AS BJJB640601 ,
							'<span id=''BJJB640701'' name=''{1}'' {3} {4} {5} {6} >'+  isnull(BJJB6407,'') +'</span>' AS BJJB640701 ,
							'<span id=''BJJB640801'' name=''{1}'' {3} {4} {5} {6} >'+  isnull(BJJB6408,'') +'</span>' AS BJJB640801 ,
							'<span id=''BJJB640901'' name=''{1}'' {3} {4} {5} {6} >'+  isnull(BJJB6409,'') +'</span>' AS BJJB640901 ,
							'<textarea id=''BJJB641001''  name=''{1}''  class=''area''    onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+ isnull(BJJB6410,'') +'</textarea>'  AS BJJB641001,
                            '<textarea id=''BJJB6411''  name=''{1}''  class=''area''    onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+ isnull(BJJB6411,'') +'</textarea>' AS BJJB6411,
                            '<textarea id=''BJJB6412''  name=''{1}''  class=''area''    onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+ isnull(BJJB6412,'') +'</textarea>' AS BJJB6412,
                            '<textarea id=''BJJB6413''  name=''{1}''  class=''area''    onfocus=''beforeEditUnit(this);'' onblur=''afterEditUnit(this);''>'+ isnull(BJJB6413,'') +'</textarea>' AS BJJB6413
					FROM    BJJB64_Unit_History
							INNER JOIN B01 ON BJJB64_Unit_History.B00 = B01.B00
                            left join bjjb60 ON BJJB60.B00 = BJJB64_Unit_History.B00                                             
							INNER JOIN dbo.B02 ON B02.B00 = B01.B00  where B01.B00 = '{1}' AND historyid='{2}'
                    ";
            // {0} and {1} are the two unit keys and {2} is the history id. {3}, {4} and {6} supply
            // contenteditable, onfocus and onblur, and slot {5} is given no attribute.
            strSql = string.Format(strSql, DWB00, ZFB00, recordid, htmlstyle, htmlstyle1, "", htmlstyle2);
            DataTable dataInfo = DataSource.ExecuteQuery(strSql);
            return dataInfo;
        }


        /// <summary>
        /// Saves edited cells for unit `B00`. For each cell it logs the change to BJJB61, writes
        /// the new value into BJJB60 and sets the table title. When the JSON list is empty, it only
        /// renames the title in BJJB60_history.
        /// </summary>
        public void ConfirmSJDW(string B00, string json, string tableTitle)
        {
            B00 = (B00 ?? "").Replace("'", "''");
            tableTitle = (tableTitle ?? "").Replace("'", "''");
            string strSql = "";
            // Both session entries must exist, or ToString throws before anything is written.
            string row_userid = HttpContext.Current.Session["USER_ID"].ToString();
            string row_username = HttpContext.Current.Session["USER_NAME"].ToString();
            // A JSON `null` deserializes to a null list, and the Count check then throws.
            List<Info> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Info>>(json);
            if (list.Count > 0)
            {

                foreach (var node in list)
                {
                    // These replacements run on the raw value. `\r\n` is handled before `\n` so
                    // that a Windows line break becomes one `<br>` without a stray carriage
                    // return. For example, `a@b` becomes `a=b`.
                    string value = node.value.Replace("</BR>", "<br>").Replace("<BR>", "<br>").Replace("<B>", "<b>").Replace("</B>", "</b>").Replace("<P>", "").Replace("</P>", "").Replace("\r\n", "<br>").Replace("\n", "<br>").Replace("@", "=");
                    string values = "";
                    string column = "";
                    // URL decoding comes after the replacements. A `+` therefore becomes a space,
                    // and `%40` decodes to an `@` that is kept, because the `@` replacement has
                    // already run.
                    value = HttpUtility.UrlDecode(value).Replace("'", "''");

                    // Maps each accepted cell code to the BJJB60 column it updates (`values`) and
                    // to a display label for the log (`column`). Any other code leaves both empty.
                    // That produces invalid SQL, so the whole batch fails.
                    switch (node.column)
                    {
                        case "BJJB6042":
                            values = "BJJB604202";
                            column = "领导职数和<br>机构编制情况";
                            break;
                        case "BJJB6031":
                            values = "BJJB603102";
                            column = "现有人员";
                            break;
                        case "BJJB6046":
                            values = "BJJB604602";
                            column = "空缺职位";
                            break;
                        case "BJJB6047":
                            values = "BJJB604702";
                            column = "班子结构";
                            break;
                        case "BJJB6043":
                            values = "BJJB604302";
                            column = "近三年<br>到龄干部";
                            break;
                        case "BJJB6045":
                            column = "任职较长<br>时间干部";
                            values = "BJJB604502";
                            break;
                        case "BJJB6037":
                            values = "BJJB603702";
                            column = "后备干部";
                            break;
                        case "BJJB6038":
                            values = "BJJB6038";
                            column = "班子建设情况<br>及存在问题";
                            break;
                        case "BJJB6039":
                            values = "BJJB6039";
                            column = "措施";
                            break;
                    }

                    // `{4}` is a bare column name, so the log row captures that column's current
                    // BJJB60 content next to the new value. This works only because the INSERT
                    // precedes the UPDATE. The new value logged is `node.value` with quotes
                    // doubled, not the normalized text.
                    strSql += string.Format(@"INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{1}','{2}',B00,'','{3}',{4},'{5}','BJJB60','' FROM dbo.BJJB60 WHERE B00='{0}';", B00, row_userid, row_username, column, values, node.value.Replace("'", "''"));
                    // The normalized, decoded text is what gets stored in BJJB60.
                    strSql += string.Format("UPDATE dbo.BJJB60 SET {1}='{2}'WHERE B00='{0}' ;", B00, values, value);
                    // This statement has no terminator. The leading space in the next appended
                    // statement keeps the two separated in the batch.
                    strSql += string.Format("UPDATE BJJB60 SET BJJB6040='{1}' where B00='{0}'", B00, tableTitle);

                    strSql += " UPDATE BJJB60 SET BJJB6040='" + tableTitle + "' where B00='" + B00 + "' ; ";
                }
            }
            else
            {
                // With no edited cells, only the history table's title is changed.
                strSql += "UPDATE BJJB60_history SET tableTitle='" + tableTitle + "' where B00='" + B00 + "'";
            }
            if (strSql != "")
            {
                // All statements run in one ExecuteNonQuery call, as a single batch.
                DataSource.ExecuteNonQuery(strSql);
            }
        }


        /// <summary>
        /// Shape of one edited cell in the JSON posted to ConfirmSJDW. Newtonsoft matches JSON
        /// property names to these case-insensitively by default.
        /// </summary>
        public class Info
        {
            public string type
            {
                get;
                set;
            }
            public string ID
            {
                get;
                set;
            }
            /// <summary>
            /// Must be one of the cell codes handled by the switch in ConfirmSJDW.
            /// </summary>
            public string column
            {
                get;
                set;
            }
            /// <summary>
            /// Must be non-null, because ConfirmSJDW calls Replace on it directly.
            /// </summary>
            public string value
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Looks up the current user's GroupID in bap_user and returns it upper-cased.
        /// </summary>
        public string GetUserGroup()
        {
            string USERID = UserRight.GetUserId();
            string strsql = "select GroupID from bap_user where user_id='{0}'";
            strsql = string.Format(strsql, USERID);
            // Appending "" turns a null scalar result into a string, so the ToUpper call that
            // follows does not throw.
            string userGroupID = DataSource.ExecuteScalar(strsql) + "";
            userGroupID = userGroupID.ToUpper();
            return userGroupID;
        }
    }
}
