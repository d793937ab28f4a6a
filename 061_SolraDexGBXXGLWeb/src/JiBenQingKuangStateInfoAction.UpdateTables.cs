/*
 * Saves edits from browser-edited analysis tables back to SQL Server and reads one saved table
 * back. Each Update method deserializes a JSON list of Info items, cleans the HTML in each value,
 * and maps the item's column code to a storage column and a label. For each item it appends an
 * audit INSERT into BJJB61 that copies the column's current value, then an UPDATE of either the
 * live table or, when a history id is given, its history copy. A saveType of "as" also copies the
 * live rows into a history table under a name stamped to the minute, unless a snapshot with that
 * name already exists. All statements build up in one SQL string that runs once at the end of each
 * method.
 */
using System;
 
using SolraDex.ezWeb.Controller;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Text.RegularExpressions;
 
 
namespace SolraDex.GBXXGL.Web
{
    public partial class JiBenQingKuangStateInfoAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Saves the per-unit analysis table held in BJJB60, or in BJJB60_history when historyid is
        /// not empty. B00 picks the unit, json holds the edited cells, and tableTitle is written to
        /// the title column. If saveType is "as", a snapshot of the live row is also queued.
        /// </summary>
        public void UpdateTableSJDW(string B00, string json, string saveType, string tableTitle, string historyid)
        {
            // Every statement below is appended to this string, so the audit inserts, updates and
            // snapshot all run in the single call at the end.
            string sql = "";

            // The session must hold USER_ID and USER_NAME; if either is missing, ToString on the
            // null entry throws before any SQL is built.
            string useid = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string username = System.Web.HttpContext.Current.Session["USER_NAME"].ToString();

            List<Info> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Info>>(json);
            if (list.Count > 0)
            {
                foreach (var s in list)
                {
                    // Lowercases upper-case BR and B tags, drops P tags, turns CRLF or LF into
                    // <br>, and turns '@' into '='. For example, "A<P>x</P>\r\nB@1" becomes
                    // "Ax<br>B=1".
                    string value = s.value.Replace("</BR>", "<br>").Replace("<BR>", "<br>").Replace("<B>", "<b>").Replace("</B>", "</b>").Replace("<P>", "").Replace("</P>", "").Replace("\r\n", "<br>").Replace("\n", "<br>").Replace("@", "=");
                    string colunm = "";
                    string title = "";
                    // Decoding runs after the replacements. A '+' becomes a space, and an encoded
                    // %40 comes through as a literal '@' that the step above no longer touches.
                    value = System.Web.HttpUtility.UrlDecode(value);
                    // Only the nine codes listed set colunm and title; any other code leaves both
                    // as empty strings. Most codes map to a longer live column ending in "02",
                    // while BJJB6038 and BJJB6039 map to themselves.
                    switch (s.column)
                    {
                        case "BJJB6042":
                            colunm = "BJJB604202";
                            title = "领导职数和<br>机构编制情况";
                            break;
                        case "BJJB6031":
                            colunm = "BJJB603102";
                            title = "现有人员";
                            break;
                        case "BJJB6046":
                            colunm = "BJJB604602";
                            title = "空缺职位";
                            break;
                        case "BJJB6047":
                            colunm = "BJJB604702";
                            title = "班子结构";
                            break;
                        case "BJJB6043":
                            colunm = "BJJB604302";
                            title = "近三年<br>到龄干部";
                            break;
                        case "BJJB6045":
                            title = "任职较长<br>时间干部";
                            colunm = "BJJB604502";
                            break;
                        case "BJJB6037":
                            colunm = "BJJB603702";
                            title = "后备干部";
                            break;
                        case "BJJB6038":
                            colunm = "BJJB6038";
                            title = "班子建设情况<br>及存在问题";
                            break;
                        case "BJJB6039":
                            colunm = "BJJB6039";
                            title = "措施";
                            break;
                    }


                    if (historyid == "")
                    {
                        // The audit row reads the column's current value through the SELECT, so it
                        // must come before the UPDATE on the next line to keep the pre-edit value.
                        // Its after-value is the raw s.value, not the cleaned value that the
                        // update stores.
                        sql = sql + @"INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'" + SqlText(useid) + "','" + SqlText(username) + "',B00,'','" + title + "'," + colunm + ",'" + SqlText(s.value) + "','BJJB60','' FROM dbo.BJJB60 WHERE B00='" + SqlText(B00) + "';";
                        sql = sql + @"UPDATE dbo.BJJB60 SET " + colunm + "='" + SqlText(value) + "'WHERE B00='" + SqlText(B00) + "' ;";
                        // The title is rewritten on every pass of the loop, so it is stored
                        // whenever at least one cell is saved.
                        sql = sql + @"UPDATE BJJB60 SET BJJB6040='" + SqlText(tableTitle) + "' where B00='" + SqlText(B00) + "'";
                        sql = sql + " UPDATE BJJB60 SET BJJB6040='" + SqlText(tableTitle) + "' where B00='" + SqlText(B00) + "' ; ";

                    }
                    else
                    {
                        // The history table keeps the short column names, as the snapshot insert
                        // below shows (BJJB604202 is copied into BJJB6042). So a mapped name
                        // containing "02" falls back to the client code. For example, "BJJB6042"
                        // maps to "BJJB604202" and returns to "BJJB6042". The BJJB6038 and
                        // BJJB6039 mappings contain no "02" and are kept.
                        if (colunm.IndexOf("02") > -1)
                        {
                            colunm = s.column;
                        }
                        // The audit SELECT reads from BJJB60_history filtered by B00 alone, and
                        // the last column records historyid to mark the audit row as a history
                        // edit.
                        sql = sql + @"INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'" + SqlText(useid) + "','" + SqlText(username) + "',B00,'','" + title + "'," + colunm + ",'" + SqlText(s.value) + "','BJJB60','" + SqlText(historyid) + "' FROM dbo.BJJB60_history WHERE B00='" + SqlText(B00) + "';";
                        // Only the history row whose recordid equals historyid is changed.
                        sql = sql + @"update BJJB60_history set " + colunm + "='" + SqlText(value) + "'WHERE recordid='" + SqlText(historyid) + "' ;";
                        sql = sql + " UPDATE BJJB60_history SET tableTitle='" + SqlText(tableTitle) + "' where recordid='" + SqlText(historyid) + "' ; ";
                    }

                }
            }
            else
            {
                // With no edited cells, the method only updates the table title, in the live or
                // history table depending on historyid.
                if (historyid == "")
                {
                    sql = sql + @"UPDATE BJJB60 SET BJJB6040='" + SqlText(tableTitle) + "' where B00='" + SqlText(B00) + "'";
                }
                else
                {
                    sql = sql + @"UPDATE BJJB60_history SET tableTitle='" + SqlText(tableTitle) + "' where recordid='" + SqlText(historyid) + "'";
                }

            }

            if (saveType == "as")
            {
                // The name is a fixed prefix plus a 12-digit yyyyMMddHHmm stamp. Two "as" saves of
                // the same unit within one minute therefore share a name, and the second one finds
                // the first.
                string historyname = "班子分析表" + DateTime.Now.ToString("yyyyMMddHHmm");
                string search = @"
                        SELECT distinct recordid FROM dbo.BJJB60_History WHERE B00 ='{1}' and historyname='{0}'
                ";
                // {0} is the snapshot name and {1} the escaped B00, matching their places in the
                // WHERE clause.
                search = string.Format(search, historyname, SqlText(B00));
                DataTable searchTable = DataSource.ExecuteQuery(search);
                // If a snapshot of that name exists, only its recordid is read and no new copy is
                // queued.
                if (searchTable.Rows.Count > 0)
                {
                    historyid = searchTable.Rows[0]["recordid"].ToString();
                }
                else
                {
                    // Appended after the updates, so when the batch runs the snapshot picks up the
                    // values just saved. It maps each live "02" column to its short history name,
                    // leaves B0104 empty, and records the session user in A00 and A0101.
                    sql = sql + @" INSERT INTO dbo.BJJB60_history ( recordid , tabletitle , B00 ,  B0104 , A00 , A0101 , BJJB6042 ,  BJJB6031 , BJJB6046 , BJJB6047 , BJJB6043 ,  BJJB6045 ,  BJJB6037 , BJJB6044 , bjjb6038 ,  bjjb6039,historyname)
                     SELECT NEWID() , BJJB6040 ,'" + SqlText(B00) + "' ,'' ,'" + SqlText(useid) + "' , '" + SqlText(username) + "' , BJJB604202 ,BJJB603102 ,BJJB604602 ,BJJB604702 ,BJJB604302 ,BJJB604502 ,BJJB603702 ,BJJB604402,BJJB6038,BJJB6039,'" + historyname + "' FROM dbo.BJJB60 WHERE B00='" + SqlText(B00) + "' ";
                }
             
            }

            // Sends the whole accumulated batch in one ExecuteNonQuery call.
            if (sql != "")
            {
                DataSource.ExecuteNonQuery(sql);
            }




        }

        /// <summary>
        /// 储存人大政协两办情况
        /// </summary>
        public void UpdateTableRDZX(string RDB00,string ZXB00,string FJLZB00, string json,string savetype,string tabletitleRDZX,string historyrdzx)
        {
            // Saves the companion table, BJJB63 or BJJB63_History when historyrdzx is not empty.
            // Here each cell carries its own unit key in s.ID, and RDB00, ZXB00 and FJLZB00 name
            // the three units whose rows share one title and one snapshot.
            string sql = "";

            string useid = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string username = System.Web.HttpContext.Current.Session["USER_NAME"].ToString();

            List<Info> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Info>>(json);
            if (list.Count > 0)
            {
                foreach (var s in list)
                {
                    // Applies the same tag and newline cleanup as the method above, then
                    // lowercases the whole value, text included, before URL decoding. Letters
                    // produced by decoding keep their case.
                    string value = s.value.Replace("</BR>", "<br>").Replace("<BR>", "<br>").Replace("<B>", "<b>").Replace("</B>", "</b>").Replace("<P>", "").Replace("</P>", "").Replace("\r\n", "<br>").Replace("\n", "<br>").Replace("@","=").ToLower();
                    // Runs after ToLower so the match is exact. It removes the space after the
                    // colon, turning "style='font-size: 13px'" into "style='font-size:13px'".
                    value = value.Replace("style='font-size: 13px'", "style='font-size:13px'");
                    string colunm = "";
                    string title = "";
                    value = System.Web.HttpUtility.UrlDecode(value);
                    // Sixteen codes are handled. Most map to a column ending in "02", the three
                    // court and procuratorate problem and proposal codes map to columns ending in
                    // "01", and BJJB6314 to BJJB6316 map to themselves. Unlisted codes leave
                    // colunm and title empty.
                    switch (s.column)
                    {
                        case "BJJB630101":
                            colunm = "BJJB630102";
                            title = "单位（职数）";
                            break;
                        case "BJJB630201":
                            colunm = "BJJB630202";
                            title = "现状";
                            break;
                        case "BJJB630301":
                            colunm = "BJJB630302";
                            title = "空缺职位/超龄人员";
                            break;
                        case "BJJB630401":
                            colunm = "BJJB630402";
                            title = "50岁左右及以下党员副职";
                            break;
                        case "BJJB630501":
                            colunm = "BJJB630502";
                            title = "女干部";
                            break;
                        case "BJJB630601":
                            title = "党外干部";
                            colunm = "BJJB630602";
                            break;
                        case "BJJB630701":
                            colunm = "BJJB630702";
                            title = "满两届的党员干部及满三届的党外干部-";
                            break;
                        case "BJJB6314":
                            colunm = "BJJB6314";
                            title = "分析研判";
                            break;
                        case "BJJB6315":
                            colunm = "BJJB6315";
                            title = "调整优化方案";
                            break;
                        case "BJJB6316":
                            colunm = "BJJB6316";
                            title = "备 注";
                            break;
                        case "BJJB6308":
                            colunm = "BJJB630802";
                            title = "法院院长现状";
                            break;
                        case "BJJB6309":
                            colunm = "BJJB630901";
                            title = "法院院长存在问题";
                            break;
                        case "BJJB6310":
                            colunm = "BJJB631001";
                            title = "法院院长调整建议";
                            break;
                        case "BJJB6311":
                            colunm = "BJJB631102";
                            title = "检察院检察长现状";
                            break;
                        case "BJJB6312":
                            colunm = "BJJB631201";
                            title = "检察院检察长存在问题";
                            break;
                        case "BJJB6313":
                            colunm = "BJJB631301";
                            title = "检察院检察长调整建议";
                            break;
                    }

                    if (historyrdzx == "")
                    {
                        // The row is chosen by s.ID rather than a method argument, so a single
                        // call can edit any of the three units. Unlike the table above, the audit
                        // after-value here is the cleaned value.
                        sql = sql + @"INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'" + SqlText(useid) + "','" + SqlText(username) + "',B00,'','" + title + "'," + colunm + ",'" + SqlText(value) + "','BJJB63','' FROM dbo.BJJB63 WHERE B00='" + SqlText(s.ID) + "';";
                        sql = sql + @"UPDATE dbo.BJJB63 SET " + colunm + "='" + SqlText(value) + "'WHERE B00='" + SqlText(s.ID) + "' ;";
                    }
                    else
                    {
                        sql = sql + @"INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'" + SqlText(useid) + "','" + SqlText(username) + "',B00,'','" + title + "'," + colunm + ",'" + SqlText(value) + "','BJJB63','" + SqlText(historyrdzx) + "' FROM dbo.BJJB63_History WHERE B00='" + SqlText(s.ID) + "';";
                        // The history table uses the same long column names as BJJB63, as the
                        // snapshot insert below shows, so the column is not remapped. The row is
                        // chosen by both B00 and historyid.
                        sql = sql + @"UPDATE dbo.BJJB63_History SET " + colunm + "='" + SqlText(value) + "'WHERE B00='" + SqlText(s.ID) + "' and historyid='"+SqlText(historyrdzx)+"';";
                    }
                }
            }
            else
            {
                // With no edited cells, only the shared title of the three units is updated, in
                // the live table or in the history group named by historyrdzx.
                if (historyrdzx == "")
                {
                    sql = sql + @"UPDATE bjjb63 SET tableTitle='" + SqlText(tabletitleRDZX) + "' where B00 IN ('" + SqlText(RDB00) + "','" + SqlText(ZXB00) + "','" + SqlText(FJLZB00) + "')";
                }
                else
                {
                    sql = sql + @"UPDATE BJJB63_History SET tableTitle='" + SqlText(tabletitleRDZX) + "' where B00 IN ('" + SqlText(RDB00) + "','" + SqlText(ZXB00) + "','" + SqlText(FJLZB00) + "') and historyid='" + SqlText(historyrdzx) + "'";
                }

            }

            if (savetype == "as")
            {
                string historyname = "班子分析表" + DateTime.Now.ToString("yyyyMMddHHmm");
                // One id is used for all three inserted rows, which ties them together as a single
                // snapshot that can later be opened as historyrdzx.
                string newhistoryrdzx = Guid.NewGuid().ToString();
                string search = @"
                        SELECT distinct historyid FROM dbo.BJJB63_History WHERE B00 ='{1}' and historyname='{0}'
                ";
                // The existence check looks only at the RDB00 unit's rows. If that unit already
                // has a snapshot with this minute's name, none of the three inserts is queued.
                search = string.Format(search, historyname, SqlText(RDB00));
                DataTable searchTable = DataSource.ExecuteQuery(search);
                if (searchTable.Rows.Count > 0)
                {
                    historyrdzx = searchTable.Rows[0]["historyid"].ToString();
                }
                else
                {
                    // The first of three identical inserts, which differ only in the unit key:
                    // RDB00 here, then ZXB00, then FJLZB00.
                    sql = sql + @"
                    INSERT INTO dbo.BJJB63_History ( recordid ,  tabletitle ,  B00 ,  UserID ,  UserName ,  BJJB630102 , BJJB630202 ,BJJB630302 , BJJB630402 , BJJB630502 ,
                     BJJB630602 , BJJB630702 , BJJB6314 , BJJB6315 , BJJB6316 , BJJB630802 , BJJB630901 , BJJB631001 , BJJB631102 ,  BJJB631201 ,  BJJB631301 ,  historyid,historyname)
                      SELECT NEWID(),tabletitle,B00,'" + SqlText(useid) + "','" + SqlText(username) + "', BJJB630102 ,BJJB630202 , BJJB630302  ,  BJJB630402,BJJB630502 ,BJJB630602  ,BJJB630702 ,BJJB6314 ,BJJB6315,BJJB6316 ,BJJB630802 ,BJJB630901 , BJJB631001 ,BJJB631102 ,BJJB631201 ,BJJB631301,'" + newhistoryrdzx + "','" + historyname + "' FROM dbo.BJJB63 WHERE B00='" + SqlText(RDB00) + "'";
                    sql = sql + @"
                   INSERT INTO dbo.BJJB63_History ( recordid ,  tabletitle ,  B00 ,  UserID ,  UserName ,  BJJB630102 , BJJB630202 ,BJJB630302 , BJJB630402 , BJJB630502 ,
                    BJJB630602 , BJJB630702 , BJJB6314 , BJJB6315 , BJJB6316 , BJJB630802 , BJJB630901 , BJJB631001 , BJJB631102 ,  BJJB631201 ,  BJJB631301 ,  historyid,historyname)
                      SELECT NEWID(),tabletitle,B00,'" + SqlText(useid) + "','" + SqlText(username) + "', BJJB630102 ,BJJB630202 , BJJB630302  ,BJJB630402,BJJB630502 ,BJJB630602  ,BJJB630702 ,BJJB6314 ,BJJB6315,BJJB6316 ,BJJB630802 ,BJJB630901 , BJJB631001 ,BJJB631102 , BJJB631201 ,BJJB631301,'" + newhistoryrdzx + "','" + historyname + "' FROM dbo.BJJB63 WHERE B00='" + SqlText(ZXB00) + "'";
                    sql = sql + @"
                    INSERT INTO dbo.BJJB63_History ( recordid ,  tabletitle ,  B00 ,  UserID ,  UserName ,  BJJB630102 , BJJB630202 ,BJJB630302 , BJJB630402 , BJJB630502 ,
                    BJJB630602 , BJJB630702 , BJJB6314 , BJJB6315 , BJJB6316 , BJJB630802 , BJJB630901 , BJJB631001 , BJJB631102 ,  BJJB631201 ,  BJJB631301 ,  historyid,historyname)
                      SELECT NEWID(),tabletitle,B00,'" + SqlText(useid) + "','" + SqlText(username) + "', BJJB630102 ,BJJB630202 , BJJB630302  ,BJJB630402,BJJB630502 ,BJJB630602  ,BJJB630702 ,BJJB6314 ,BJJB6315,BJJB6316 ,BJJB630802 ,BJJB630901 , BJJB631001 ,BJJB631102 ,BJJB631201 ,BJJB631301,'" + newhistoryrdzx + "','" + historyname + "' FROM dbo.BJJB63 WHERE B00='" + SqlText(FJLZB00) + "'";
                    // Because this comes after the three inserts in the batch, each snapshot row
                    // keeps the title the live row had before this save, while the live rows get
                    // tabletitleRDZX.
                    sql = sql + @"UPDATE bjjb63 SET tableTitle='" + SqlText(tabletitleRDZX) + "' where B00 IN ('" + SqlText(RDB00) + "','" + SqlText(ZXB00) + "','" + SqlText(FJLZB00) + "')";
                }
                   
            }

            // Sends the whole accumulated batch in one ExecuteNonQuery call.
            if (sql != "")
            {
                DataSource.ExecuteNonQuery(sql);
            }

        }

        /// <summary>
        /// 编辑区领导保存
        /// </summary>
        public void UpdateTableQLD(string B00DW, string B00ZF, string savetype,string title, string json,string history)
        {
            // Saves the two-level table split into person rows (BJJB64_Person) and unit rows
            // (BJJB64_Unit) for the units B00DW and B00ZF. Non-empty history values write into the
            // _History copies instead.
            string sql = "";
            // A single id is used for both the person and unit snapshot inserts below, so the two
            // history tables share a historyid for one "as" save.
            string guidnew = Guid.NewGuid().ToString();
            //解析为对象
            List<Info> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Info>>(json);

            //获取当前修改人；
            string useid = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            // The session must hold USER_ID and USER_NAME; if either is missing, ToString on the
            // null entry throws.
            string username = System.Web.HttpContext.Current.Session["USER_NAME"].ToString();

            // Removes every tag except <br>, <b>, </b> and </p>; the \b word boundary keeps forms
            // such as <br/>. For example, "<span>x</span><br>" becomes "x<br>", and "<body>" is
            // removed because 'b' is followed by a letter.
            string regexstr = @"<(?!br\b|/b\b|b\b|/p\b).*?>";//所有能够进入DataTable显示的数据标签
            if (list.Count > 0)
            {
                //循环拼接插入表字段
                foreach (var s in list)
                {
                    
                    // Unlike the two methods above, '@' is not turned into '=' here.
                    string value = s.value.Replace("</BR>", "<br>").Replace("<BR>", "<br>").Replace("<B>", "<b>").Replace("</B>", "</b>").Replace("<P>", "").Replace("</P>", "").Replace("\r\n", "<br>").Replace("\n", "<br>");
                    value = System.Web.HttpUtility.UrlDecode(value);
                    // Filtering runs after URL decoding, so tags that arrived percent-encoded are
                    // also stripped. IgnoreCase keeps <BR> and <B> as well.
                    value = System.Text.RegularExpressions.Regex.Replace(value, regexstr, string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    // Items of type "person" go to the person table. Any other type, including an
                    // empty one, is handled as a unit item.
                    if (s.type == "person") //人员
                    {
                        string colunm = "";
                        string editinfo = "";
                        // The ID of a person item must be "A00|B00". If there is no '|', indexing
                        // [1] throws IndexOutOfRangeException and the method stops before any SQL
                        // runs.
                        string a00 = s.ID.Split('|')[0].ToString();
                        string b00 = s.ID.Split('|')[1].ToString();
                        switch (s.column)
                        {
                            case "BJJB640101":
                                colunm = "BJJB640102";
                                editinfo = "现任职务";
                                break;
                            case "BJJB640201":
                                colunm = "BJJB640202";
                                editinfo = "出生年月/（ 岁）";
                                break;
                            case "BJJB640301":
                                colunm = "BJJB640302";
                                editinfo = "学历学位";
                                break;
                            case "BJJB640401":
                                colunm = "BJJB640402";
                                editinfo = "任现职时间";
                                break;
                            case "BJJB640501":
                                colunm = "BJJB640502";
                                editinfo = "人员姓名";
                                break;
                        }
                        if (history == "")
                        {
                            sql = sql + @"INSERT INTO dbo.BJJB61  ( recordid ,  edittime ,  editA00 ,  editA0101 , editB00 , editB0101 ,  editinfo ,  editbefore ,  editafter ,  editTable)
                                 SELECT NEWID(),GETDATE(),'" + SqlText(useid) + "','" + SqlText(username) + "',B00,'','" + editinfo + "'," + colunm + ",'" + SqlText(value) + "','BJJB64_Person' FROM dbo.BJJB64_Person WHERE A00='" + SqlText(a00) + "' AND B00='" + SqlText(b00) + "';";
                            // The audit insert above has to come first so its SELECT reads the
                            // value from before this update.
                            sql = sql + @"  UPDATE dbo.BJJB64_Person SET " + colunm + "='" + SqlText(value) + "' WHERE A00='" + SqlText(a00) + "' AND B00='" + SqlText(b00) + "';";
                            // The shared title is written to both units' unit rows on every person
                            // edit.
                            sql = sql + @"update BJJB64_Unit set tableTitle='"+SqlText(title)+"'where B00 IN ('"+SqlText(B00ZF)+"','"+SqlText(B00DW)+"') ;";
                                           
                        }
                        else
                        {
                            // History columns use the short names, so a mapped code drops its last
                            // two characters. For example, "BJJB640101" becomes "BJJB6401", the
                            // column that the snapshot fills from BJJB640102. Unmapped codes stay
                            // empty.
                            if (colunm != "")
                                colunm = s.column.Substring(0, s.column.Length - 2);
                            // The history table id is stored in isHistoryTable to mark the audit
                            // row as a history edit.
                            sql = sql + @"INSERT INTO dbo.BJJB61  ( recordid ,  edittime ,  editA00 ,  editA0101 , editB00 , editB0101 ,  editinfo ,  editbefore ,  editafter ,  editTable,isHistoryTable)
                                 SELECT NEWID(),GETDATE(),'" + SqlText(useid) + "','" + SqlText(username) + "',B00,'','" + editinfo + "'," + colunm + ",'" + SqlText(value) + "','BJJB64_Person','" + SqlText(history) + "' FROM dbo.BJJB64_Person_History WHERE A00='" + SqlText(a00)  + "' AND B00='" + SqlText(b00) + "';";
                            // Only the person row of this A00 and B00 inside the snapshot named by
                            // history is changed.
                            sql = sql + @"Update BJJB64_Person_History set " + colunm + "='" + SqlText(value) + "' WHERE A00='" + SqlText(a00) + "' AND B00='" + SqlText(b00) + "' AND historyid='" + SqlText(history) + "';";
                           
                        }
                    }
                    else //单位
                    {
                        string colunm = "";
                        string editinfo = "";
                        switch (s.column)
                        {
                            // Five codes map to "02" live columns. BJJB6411 to BJJB6413 map to
                            // themselves because their live and history columns have the same
                            // name.
                            case "BJJB640601":
                                colunm = "BJJB640602";
                                editinfo = "班子职数及空缺职位";
                                break;
                            case "BJJB640701":
                                colunm = "BJJB640702";
                                editinfo = "年龄结构";
                                break;
                            case "BJJB640801":
                                colunm = "BJJB640802";
                                editinfo = "女干部";
                                break;
                            case "BJJB640901":
                                colunm = "BJJB640902";
                                editinfo = "党外和少数民族干部";
                                break;
                            case "BJJB641001":
                                colunm = "BJJB641002";
                                editinfo = "经历和专业结构";
                                break;
                            case "BJJB6411":
                                colunm = "BJJB6411";
                                editinfo = "综合分析研判";
                                break;
                            case "BJJB6412":
                                colunm = "BJJB6412";
                                editinfo = "需要关注的问题";
                                break;
                            case "BJJB6413":
                                colunm = "BJJB6413";
                                editinfo = "备注";
                                break;

                        }

                        if (history == "")
                        {
                            sql = sql + @"INSERT INTO dbo.BJJB61  ( recordid ,  edittime ,  editA00 ,  editA0101 , editB00 , editB0101 ,  editinfo ,  editbefore ,  editafter ,  editTable)
                                    SELECT NEWID(),GETDATE(),'" + SqlText(useid) + "','" + SqlText(username) + "',B00,'','" + editinfo + "'," + colunm + ",'" + SqlText(value) + "','BJJB64_Unit' FROM dbo.BJJB64_Unit WHERE B00='" + SqlText(s.ID) + "';";
                            // Unit items carry only the B00 in s.ID, with no '|' split.
                            sql = sql + @"  UPDATE dbo.BJJB64_Unit SET " + colunm + "='" + SqlText(value) + "'WHERE B00='" + SqlText(s.ID) + "' ;";
                            sql = sql + @"update BJJB64_Unit set tableTitle='" + SqlText(title) + "'where B00 IN ('" + SqlText(B00ZF) + "','" + SqlText(B00DW) + "') ;";
                            
                        }
                        else
                        {
                            // Trims the two-character suffix the same way as for persons, for
                            // example "BJJB640601" to "BJJB6406", but skips the three self-named
                            // columns, which have no suffix.
                            if(colunm != "" && colunm !="BJJB6411" && colunm !="BJJB6412" && colunm !="BJJB6413")
                            colunm = s.column.Substring(0, s.column.Length - 2);
                            sql = sql + @"INSERT INTO dbo.BJJB61  ( recordid ,  edittime ,  editA00 ,  editA0101 , editB00 , editB0101 ,  editinfo ,  editbefore ,  editafter ,  editTable,isHistoryTable)
                                    SELECT NEWID(),GETDATE(),'" + SqlText(useid) + "','" + SqlText(username) + "',B00,'','" + editinfo + "'," + colunm + ",'" + SqlText(value) + "','BJJB64_Unit','" + SqlText(history) + "' FROM dbo.BJJB64_Unit_history WHERE B00='" + SqlText(s.ID) + "';";
                            sql = sql + @"  UPDATE dbo.BJJB64_Unit_history SET " + colunm + "='" + SqlText(value) + "'WHERE B00='" + SqlText(s.ID) + "' AND historyid='" + SqlText(history) + "' ;";
                            // Only the snapshot named by history gets the new title, for both
                            // units.
                            sql = sql + @"update BJJB64_Unit_history set tableTitle='" + SqlText(title) + "'where B00 IN ('" + SqlText(B00ZF) + "','" + SqlText(B00DW) + "') AND historyid='" + SqlText(history) + "' ;";


                        }
                    }
                }
            }
            else 
            {
               
                            // With no edited cells, only the shared title is updated, on the live
                            // or history unit rows.
                            if (history == "")
                            {
                                sql = sql + @"update BJJB64_Unit set tableTitle='" + SqlText(title) + "'where B00 IN ('" + SqlText(B00ZF) + "','" + SqlText(B00DW) + "') ;";
                            }
                            else
                            {
                                sql = sql + @"update BJJB64_Unit_history set tableTitle='" + SqlText(title) + "'where B00 IN ('" + SqlText(B00ZF) + "','" + SqlText(B00DW) + "') AND historyid='" + SqlText(history) + "' ;";
                            }
                        
            }

            if (savetype == "as")
            {
                string historyname = "班子分析表" + DateTime.Now.ToString("yyyyMMddHHmm");
                string search = @"
                        SELECT distinct historyid FROM dbo.BJJB64_Person_History WHERE B00 ='{1}' and historyname='{0}'
                ";
                // The existence check uses only B00DW's person rows. If it finds a snapshot with
                // this minute's name, neither insert is queued.
                search = string.Format(search, historyname, SqlText(B00DW));
                DataTable searchTable = DataSource.ExecuteQuery(search);
                if (searchTable.Rows.Count > 0)
                {
                    history = searchTable.Rows[0]["historyid"].ToString();
                }
                else
                {
                    // Copies every person row of both units into the history table under guidnew.
                    // The title comes from the title argument, not from the stored one.
                    sql = sql + @"
                            INSERT INTO dbo.BJJB64_Person_History ( recordid ,  tabletitle , UserID , UserName , B00 , BJJB6401 , BJJB6402 , BJJB6403 ,  BJJB6404 , A00 ,  BJJB6405 ,  P_Order,historyid,historyname)
                            SELECT NEWID(),'" + SqlText(title) + "','" + SqlText(useid) + "','" + SqlText(username) + "',B00,BJJB640102, bjjb640202,BJJB640302,BJJB640402,A00,bjjb640502,P_Order,'" + guidnew + "','" + historyname + "' FROM dbo.BJJB64_Person where B00 IN ('" + SqlText(B00ZF) + "','" + SqlText(B00DW) + "') ;";
                    // Copies both unit rows, with the same guidnew and name, mapping the "02" live
                    // columns to their short history names.
                    sql = sql + @"
                            INSERT INTO dbo.BJJB64_Unit_History ( recordid , tabletitle ,  UserID ,  UserName , B00 , BJJB6406 , BJJB6407 , BJJB6408 , BJJB6409 , BJJB6410 ,  BJJB6411 , BJJB6412 ,  BJJB6413, historyid,historyname )
                            SELECT NEWID(),'" + SqlText(title) + "','" + SqlText(useid) + "','" + SqlText(username) + "',B00,BJJB640602,  BJJB640702,BJJB640802,BJJB640902,BJJB641002,BJJB6411,BJJB6412,BJJB6413,'" + guidnew + "','" + historyname + "' FROM dbo.BJJB64_Unit where B00 IN ('" + SqlText(B00ZF) + "','" + SqlText(B00DW) + "') ;";
                }
       
            }

           
            // Sends the whole accumulated batch in one ExecuteNonQuery call.
            if (sql != "")
            {
                DataSource.ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// 重绘数据报送班子信息分析表方法
        /// </summary>
        /// <param name="B00"></param>
        /// <param name="recordid"></param>
        /// <returns></returns>
        public DataTable RerenderinfolistSJ(string B00, string recordid)
        {
            string newcontenteditable = "contenteditable=\"true\"";//添加属性
            string onclick = "onfocus=\"beforeEdit(this)\"";//点击focus
            string name = "name=\"" + B00 + "\"";//name
            string onblur = "onblur=\"afterEdit(this);\"";//失去focus
            // The cursor joins one line per appraised person, "name  score", from the unit's
            // latest Niandu, ordered by Pingjunfen descending and then A02_Order. Each line ends
            // with <br>. The score is cast to two decimals, so 87.456 shows as 87.46. @tb1 holds
            // that text in a single row keyed by the unit, so the final SELECT can left-join it.
            // BJJB6044 is built as HTML from the unit's top-three and bottom-three items, with
            // CRLF turned into <br/>, followed by the person lines. Any empty part shows as '无'.
            // The INNER JOIN on B01 and the filter on recordid restrict the result to that saved
            // history record.
            string sql = @"
            DECLARE @INFO NVARCHAR(1000)
                                SET @INFO='' 
                                DECLARE @fenshu NVARCHAR(100)
                                DECLARE CUR_A0101 CURSOR FOR	
                                    SELECT A0101 + '  '  + CONVERT(NVARCHAR(10), CAST(Pingjunfen AS decimal(15,2)))
									AS info FROM dbo.Examine_A01
									INNER JOIN a01 ON A01.A00 = Examine_A01.A00
									LEFT JOIN dbo.A02_Function ON dbo.A01.A00=dbo.A02_Function.A00 AND A02_Function.A0201B = '{0}'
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
            INSERT INTO @tb1 SELECT @INFO,'{0}' ;
                SELECT  B01.B00,B01.B0104,tableTitle as BJJB6040,BJJB60_history.recordid,
			                                 BJJB6042  as BJJB6042,
			                                 BJJB6031  as BJJB6031,
			                                 BJJB6046  as BJJB6046,
			                                 BJJB6047  as BJJB6047,
			                                 BJJB6043  as BJJB6043,
			                                 BJJB6045  as BJJB6045,
			                                 BJJB6037  as BJJB6037,
			                                 '<br><b>领导班子考核</b><br>得分前三项:<br>'
                                    + case ISNULL(Qiansanxiang, '') when '' then '无' else REPLACE(Qiansanxiang,char(13)+char(10),'<br/>') end +'<br>得分后三项:<br>'+ case isnull(Housanxiang,'') when '' then '无' else REPLACE(Housanxiang,char(13)+char(10),'<br/>') end+'<br><br><b>领导干部考核</b><br>'+ case isnull([@tb1].info,'') when '' then '无' else [@tb1].info end+'</span>' AS BJJB6044 ,
			                                 isnull(BJJB6038,'')  as BJJB6038 ,
			                                 isnull(BJJB6039,'')  as BJJB6039                                   
	                                FROM    B01
			                                INNER JOIN BJJB60_history ON BJJB60_history.B00 = B01.B00
                                    left join Examine_B01 on Examine_B01.B00=B01.B00  AND Examine_B01.Niandu=(SELECT MAX(Niandu) FROM dbo.Examine_B01 WHERE B00='{0}')
                                    LEFT JOIN    
                                    @tb1 on [@tb1].B00='{0}'
                                    where BJJB60_history.recordid = '{1}' 
            ";

            // Only placeholders {0}, the escaped B00, and {1}, the escaped recordid, appear in the
            // template; {0} is reused in the cursor, the Niandu subqueries and the @tb1 join.
            sql = string.Format(sql,
                SqlText(B00),
                SqlText(recordid),
                newcontenteditable,
            onclick,
            name,
            onblur
                );

            // Returns the rows of the history record with the rebuilt BJJB6044 column; it is empty
            // when recordid matches no history row joined to B01.
            DataTable dt = DataSource.ExecuteQuery(sql);



            return dt;
        }
    }
}
