/*
 * Confirms staged edits and manages saved history snapshots for three report tables. It builds
 * T-SQL text with string.Format and runs it through DataSource. The confirm methods copy a working
 * "01" column into its paired "02" column, either for one column of one record or for every listed
 * column at once, and stamp today's date as the table title. The history methods return rows made
 * of ready-built HTML table cells whose onclick handlers call client functions, and they rename or
 * delete snapshots by id. UpdateTableSJ can first copy the current row into BJJB60_history, then
 * writes an audit row to BJJB61 for each changed field before overwriting it. Quoted values pass
 * through EscapeSql and dynamic column names through QuoteIdentifier before formatting.
 */
using System;
using SolraDex.ezWeb.Controller;
using System.Data;
using SolraDex.ezWeb;
using SolraDex.GBXXGL.Data;
using SolraDex.GBXXGL.Web;
using System.Web;
using System.Web.SessionState;
using log4net;
using Aspose.Cells;

namespace SolraDex.GBXXGL.Web
{
    public partial class JiBenQingKuangStateInfoAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a T-SQL string literal, for
        /// example it's becomes it''s. Null stays null, and string.Format renders a null argument
        /// as empty text, so the literal becomes ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Wraps a column name in square brackets and doubles any closing bracket inside it, so
        /// ab]c becomes [ab]]c]. A null name gives [].
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        #region 确认信息

        /// <summary>
        /// 确认干部信息
        /// </summary>
        public void ConfirmQLDChangeInfo(string A00, string B00, string DWB00, string ZFB00, string ID, bool isall)
        {
            // Year, month and day with Chinese unit characters and no leading zeros. Only the
            // isall branch uses it, as the unit table title.
            string printmonth = DateTime.Now.ToString("yyyy年M月d日");

            string sql = "";
            string updateid = "";
            string gbtype = "";
            // Maps each editable column ID to its confirmed twin, whose name swaps the trailing 01
            // for 02, and records whether that column is in the person table or the unit table. An
            // ID not listed here leaves updateid and gbtype as empty strings.
            switch (ID)
            {
                case "BJJB640101":
                    updateid = "BJJB640102";
                    gbtype = "person";
                    break;
                case "BJJB640201":
                    updateid = "BJJB640202";
                    gbtype = "person";
                    break;
                case "BJJB640301":
                    updateid = "BJJB640302";
                    gbtype = "person";
                    break;
                case "BJJB640401":
                    updateid = "BJJB640402";
                    gbtype = "person";
                    break;
                case "BJJB640501":
                    updateid = "BJJB640502";
                    gbtype = "person";
                    break;
                case "BJJB640601":
                    updateid = "BJJB640602";
                    gbtype = "unit";
                    break;
                case "BJJB640701":
                    updateid = "BJJB640702";
                    gbtype = "unit";
                    break;
                case "BJJB640801":
                    updateid = "BJJB640802";
                    gbtype = "unit";
                    break;
                case "BJJB640901":
                    updateid = "BJJB640902";
                    gbtype = "unit";
                    break;
                case "BJJB641001":
                    updateid = "BJJB641002";
                    gbtype = "unit";
                    break;
            }

            // In single-column mode an ID outside the switch has gbtype "", so it takes the unit
            // branch with updateid empty, which gives the column name [].
            if (!isall)
            {
                if (gbtype == "person")
                {
                    // Person rows are matched on both B00 and A00, so only that person's row in
                    // that unit changes. The new value is the column itself, for example ID
                    // BJJB640101 gives SET [BJJB640102]=[BJJB640101].
                    sql = @" update BJJB64_Person SET {0}={1} WHERE B00 ='{2}' AND A00='{3}';";
                    sql = string.Format(sql, QuoteIdentifier(updateid), QuoteIdentifier(ID), EscapeSql(B00), EscapeSql(A00));
                    DataSource.ExecuteNonQuery(sql);
                }
                else
                {
                    // Unit rows are keyed only by B00, so A00 plays no part here.
                    sql = @" update BJJB64_Unit SET {0}={1} WHERE B00 ='{2}';";
                    sql = string.Format(sql, QuoteIdentifier(updateid), QuoteIdentifier(ID), EscapeSql(B00));
                    DataSource.ExecuteNonQuery(sql);
                }
            }
            else
            {
                #region sql

                // Confirm-all copies all five person columns for every person row of the unit,
                // whatever ID was passed.
                sql = @"
                    UPDATE  BJJB64_Person
                    SET     BJJB640102 = BJJB640101 ,
                            BJJB640202 = BJJB640201 ,
                            BJJB640302 = BJJB640301 ,
                            BJJB640402 = BJJB640401 ,
                            BJJB640502 = BJJB640501 
                    WHERE   B00 = '{0}'
                ";

                // The same template is formatted twice, once for the DWB00 unit and once for the
                // ZFB00 unit. B00 is not used in this branch.
                string sqlupdatedwb = string.Format(sql, EscapeSql(DWB00));
                string sqlupdatezfb = string.Format(sql, EscapeSql(ZFB00));

                DataSource.ExecuteNonQuery(sqlupdatedwb);
                DataSource.ExecuteNonQuery(sqlupdatezfb);


                // The unit template has a second placeholder, {1}, which sets tableTitle to the
                // confirmation date alongside the five column copies.
                sql = @"
                    UPDATE  BJJB64_Unit
                    SET     BJJB640602 = BJJB640601 ,
                            BJJB640702 = BJJB640701 ,
                            BJJB640802 = BJJB640801 ,
                            BJJB640902 = BJJB640901 ,
                            BJJB641002 = BJJB641001 ,
                            tableTitle = '{1}'
                    WHERE   B00 = '{0}'
                ";

                // Both units get the same printmonth title.
                sqlupdatedwb = string.Format(sql, EscapeSql(DWB00), printmonth);
                sqlupdatezfb = string.Format(sql, EscapeSql(ZFB00), printmonth);

                DataSource.ExecuteNonQuery(sqlupdatedwb);
                DataSource.ExecuteNonQuery(sqlupdatezfb);
                #endregion
            }


        }

        /// <summary>
        /// 确认室局级信息
        /// </summary>
        public void ConfirmChangeInfo(string B00, string ID, bool isall, string value)
        {
            string printmonth = DateTime.Now.ToString("yyyy年M月d日");
            string sql = "";

            // Unlike ConfirmQLDChangeInfo, single-column mode writes the supplied value rather
            // than copying a column.
            if (!isall)
            {
                // The target column is the ID with "02" appended, for example ID BJJB6042 targets
                // [BJJB604202].
                string updateid = ID + "02";

                sql += " update BJJB60 SET {0}='{1}' WHERE B00='{2}'";
                sql = string.Format(sql, QuoteIdentifier(updateid), EscapeSql(value), EscapeSql(B00));


            }
            else
            {
                // Confirm-all copies seven 01 columns into their 02 twins and writes the date into
                // BJJB6040. The value argument is ignored.
                sql = @"
                    UPDATE  BJJB60
                    SET     BJJB604202 = BJJB604201 ,
                            BJJB603102 = BJJB603101 ,
                            BJJB604602 = BJJB604601 ,
                            BJJB604702 = BJJB604701 ,
                            BJJB604302 = BJJB604301 ,
                            BJJB604502 = BJJB604501 ,
                            BJJB603702 = BJJB603701 ,
                            BJJB6040 = '{1}'
                    WHERE   B00 = '{0}'
                ";
                sql = string.Format(sql, EscapeSql(B00), printmonth);
            }

            // Both branches end here, so exactly one statement batch runs per call.
            DataSource.ExecuteNonQuery(sql);

        }
        #endregion

        #region  历史信息

        /// <summary>
        /// Lists the history snapshots of BJJB60_history for unit B00. Each column is an HTML td
        /// fragment, so the caller can emit the cells without building markup. isshowall false
        /// limits the result to six rows.
        /// </summary>
        public DataTable GetHistoryInfoToDisplay(string B00, bool isshowall)
        {
            string sql = "";
            if (!isshowall)
            {
                // num comes from ROW_NUMBER over historyname descending. Names saved by
                // UpdateTableSJ share a prefix followed by yyyyMMddHHmm, so unedited ones number
                // newest first. The title cell's id is recordid plus "000", which keeps it
                // distinct from the hidden save cell whose id is the bare recordid. The edit and
                // delete cells carry the recordid in their name attribute. ISNULL keeps a missing
                // historyname from turning the title cell NULL.
                sql = @"
                SELECT TOP 6  ROW_NUMBER() OVER(ORDER BY historyname DESC)  AS num,'<td width=''12%'' ><span style=''cursor:pointer;'' onclick=''rerenderinfolist(this)'' id='''+ CONVERT(NVARCHAR(100), recordid)+'000'+'''>'+ ISNULL(historyname,'')+'</span></td>' AS title,'<td  width=''4%''>'++'（'+A0101+'）'+'</td>' AS name, 
				 '<td  width=''1%'' id='''+ CONVERT(NVARCHAR(100),recordid)+''' onclick=''saveTitle(this)''	style='' display:none;cursor:pointer;background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/button/save.gif)'' ></td>' as saveinfo,
                 '<td width=''1%'' name='''+ CONVERT(NVARCHAR(100),recordid)+''' onclick=''editTitle(this)'' style=''cursor:pointer; background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/FunctionIcon/bzfx_divedit.png)''></td>' AS editinfo,
                 '<td width=''1%'' name='''+CONVERT(NVARCHAR(100),recordid)+''' onclick=''deleteHistory(this)''  style=''cursor:pointer;background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/FunctionIcon/bzfx_divdelete.png)''></td>' AS deleteinfo
                 FROM BJJB60_history where B00='{0}' ";

            }
            else
            {
                sql = @"
               SELECT   ROW_NUMBER() OVER(ORDER BY historyname DESC)  AS num,'<td width=''12%'' ><span style=''cursor:pointer;'' onclick=''rerenderinfolist(this)'' id='''+ CONVERT(NVARCHAR(100), recordid)+'000'+'''>'+ ISNULL(historyname,'')+'</span></td>' AS title,'<td  width=''4%''>'++'（'+A0101+'）'+'</td>' AS name, 
				 '<td  width=''1%'' id='''+ CONVERT(NVARCHAR(100),recordid)+''' onclick=''saveTitle(this)''	style='' display:none;cursor:pointer;background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/button/save.gif)'' ></td>' as saveinfo,
                 '<td width=''1%'' name='''+ CONVERT(NVARCHAR(100),recordid)+''' onclick=''editTitle(this)'' style=''cursor:pointer; background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/FunctionIcon/bzfx_divedit.png)''></td>' AS editinfo,
                 '<td width=''1%'' name='''+CONVERT(NVARCHAR(100),recordid)+''' onclick=''deleteHistory(this)''  style=''cursor:pointer;background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/FunctionIcon/bzfx_divdelete.png)''></td>' AS deleteinfo
                 FROM BJJB60_history where B00='{0}' ";

            }

            // EscapeSql is applied to the unit key before it is put in the quoted WHERE value.
            sql = string.Format(sql, EscapeSql(B00));

            DataTable dt = DataSource.ExecuteQuery(sql);

            return dt;


        }


        /// <summary>
        /// 获取厅局级历史信息
        /// </summary>
        /// <param name="showall">展示6条/全部</param>
        public DataTable GetHistoryInfoRDZXToDisplay(string B00, bool showall)
        {
            string sql = "";
            if (!showall)
            {
                // GROUP BY historyid, historyname, UserName collapses the many rows a snapshot can
                // hold into one listed entry. Because UserName is in the grouping, one snapshot
                // with rows from different users would appear once per user.
                sql = @"
                SELECT TOP 6  ROW_NUMBER() OVER(ORDER BY historyname DESC)  AS num,'<td width=''12%''><span style=''cursor:pointer;'' onclick=''rerenderinfolist(this)'' id='''+ CONVERT(NVARCHAR(100), historyid)+'000'+'''>'+ ISNULL(historyname,'')+'</span></td>' AS title,'<td  width=''4%''>'+'（'+UserName+'）'+'</td>' AS name,
				 '<td  width=''1%'' id='''+ CONVERT(NVARCHAR(100),historyid)+''' onclick=''saveTitle(this)''	style='' display:none;cursor:pointer;background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/button/save.gif)'' ></td>' as saveinfo,
                 '<td width=''1%'' name='''+ CONVERT(NVARCHAR(100),historyid)+''' onclick=''editTitle(this)'' style=''cursor:pointer; background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/FunctionIcon/bzfx_divedit.png)''></td>' AS editinfo,
                 '<td width=''1%'' name='''+CONVERT(NVARCHAR(100),historyid)+''' onclick=''deleteHistory(this)''  style=''cursor:pointer;background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/FunctionIcon/bzfx_divdelete.png)''></td>' AS deleteinfo
                 FROM BJJB63_History    where B00='{0}'  GROUP BY historyid,historyname,UserName  ";
            }
            else
            {
                sql = @"
                SELECT   ROW_NUMBER() OVER(ORDER BY historyname DESC)  AS num,'<td width=''12%''><span style=''cursor:pointer;'' onclick=''rerenderinfolist(this)'' id='''+ CONVERT(NVARCHAR(100), historyid)+'000'+'''>'+ ISNULL(historyname,'')+'</span></td>' AS title,'<td width=''4%''>'+'（'+UserName+'）'+'</td>' AS name,
				 '<td  width=''1%'' id='''+ CONVERT(NVARCHAR(100),historyid)+''' onclick=''saveTitle(this)''	style='' display:none;cursor:pointer;background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/button/save.gif)'' ></td>' as saveinfo,
                 '<td width=''1%'' name='''+ CONVERT(NVARCHAR(100),historyid)+''' onclick=''editTitle(this)'' style=''cursor:pointer; background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/FunctionIcon/bzfx_divedit.png)''></td>' AS editinfo,
                 '<td width=''1%'' name='''+CONVERT(NVARCHAR(100),historyid)+''' onclick=''deleteHistory(this)''  style=''cursor:pointer;background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/FunctionIcon/bzfx_divdelete.png)''></td>' AS deleteinfo
                 FROM BJJB63_History    where B00='{0}'  GROUP BY historyid,historyname,UserName ";

            }



            // The unit key is escaped before formatting, as in the other history queries.
            sql = string.Format(sql, EscapeSql(B00));

            DataTable dt = DataSource.ExecuteQuery(sql);

            return dt;


        }

        /// <summary>
        /// 获取部级历史信息
        /// </summary>
        /// <param name="showall">展示6条/全部</param>
        public DataTable GetHistoryInfoQLDToDisplay(string B00, bool showall)
        {
            string sql = "";
            if (!showall)
            {
                // Grouping by historyid, historyname and UserName turns each snapshot's many
                // person rows into a single entry. The ids in the cells are historyid values.
                sql = @"
                 SELECT TOP 6  ROW_NUMBER() OVER(ORDER BY historyname DESC)  AS num,'<td width=''12%''><span  style=''cursor:pointer;'' onclick=''rerenderinfolist(this)''   id='''+ CONVERT(NVARCHAR(100), historyid)+'000'+'''>'+ ISNULL(historyname,'')+'</span></td>' AS title,'<td width=''4%''>'+'（'+UserName+'）'+'</td>' AS name,
				 '<td  width=''1%'' id='''+ CONVERT(NVARCHAR(100),historyid)+''' onclick=''saveTitle(this)''	style='' display:none;cursor:pointer;background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/button/save.gif)'' ></td>' as saveinfo,
                 '<td width=''1%'' name='''+ CONVERT(NVARCHAR(100),historyid)+''' onclick=''editTitle(this)'' style=''cursor:pointer; background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/FunctionIcon/bzfx_divedit.png)''></td>' AS editinfo,
                 '<td width=''1%'' name='''+CONVERT(NVARCHAR(100),historyid)+''' onclick=''deleteHistory(this)''  style=''cursor:pointer;background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/FunctionIcon/bzfx_divdelete.png)''></td>' AS deleteinfo
                 FROM BJJB64_Person_History where B00='{0}'   GROUP BY historyid,historyname,UserName  ";

            }
            else
            {
                sql = @"
                  SELECT  ROW_NUMBER() OVER(ORDER BY historyname DESC)  AS num,'<td width=''12%''><span  style=''cursor:pointer;'' onclick=''rerenderinfolist(this)''   id='''+ CONVERT(NVARCHAR(100), historyid)+'000'+'''>'+ ISNULL(historyname,'')+'</span></td>' AS title,'<td width=''4%''>'+'（'+UserName+'）'+'</td>' AS name,
				 '<td  width=''1%'' id='''+ CONVERT(NVARCHAR(100),historyid)+''' onclick=''saveTitle(this)''	style='' display:none;cursor:pointer;background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/button/save.gif)'' ></td>' as saveinfo,
                 '<td width=''1%'' name='''+ CONVERT(NVARCHAR(100),historyid)+''' onclick=''editTitle(this)'' style=''cursor:pointer; background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/FunctionIcon/bzfx_divedit.png)''></td>' AS editinfo,
                 '<td width=''1%'' name='''+CONVERT(NVARCHAR(100),historyid)+''' onclick=''deleteHistory(this)''  style=''cursor:pointer;background-repeat: no-repeat;background-position: center;background-image:url(/modules/gbxxgl/images/FunctionIcon/bzfx_divdelete.png)''></td>' AS deleteinfo
                 FROM BJJB64_Person_History where B00='{0}'   GROUP BY historyid,historyname,UserName  ";

            }

            sql = string.Format(sql, EscapeSql(B00));

            DataTable dt = DataSource.ExecuteQuery(sql);

            return dt;


        }


        /// <summary>
        /// 修改标题
        /// </summary>
        public void editTitleInfoSJ(string recordid, string value)
        {
            string sql = @"
                UPDATE dbo.BJJB60_history SET historyname ='{1}' WHERE recordid='{0}'
            ";
            sql = string.Format(sql, EscapeSql(recordid), EscapeSql(value));
            DataSource.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 修改标题厅局级
        /// </summary>
        public void editTitleInfoRDZX(string recordid, string value)
        {
            string sql = @"
                UPDATE dbo.BJJB63_History SET historyname ='{1}' WHERE historyid='{0}'
            ";
            sql = string.Format(sql, EscapeSql(recordid), EscapeSql(value));
            DataSource.ExecuteNonQuery(sql);
        }


        /// <summary>
        /// 修改标题部级
        /// </summary>
        public void editTitleInfoQLD(string recordid, string value)
        {
            // Placeholder order is swapped compared with the other rename methods: {0} is the new
            // name and {1} the id, matching the argument order of the Format call below.
            string sql = @"
                UPDATE dbo.BJJB64_Unit_History SET historyname='{0}' WHERE historyid='{1}';
				UPDATE dbo.BJJB64_Person_History SET historyname='{0}' WHERE historyid='{1}'
            ";
            sql = string.Format(sql, EscapeSql(value), EscapeSql(recordid));
            DataSource.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void DeleteHistoryInfo(string recordid)
        {
            string sql = @"
                            DELETE FROM dbo.BJJB60_history WHERE recordid ='{0}'
                        ";
            sql = string.Format(sql, EscapeSql(recordid));
            DataSource.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void DeleteHistoryInfoQLD(string recordid)
        {
            // T-SQL accepts the two DELETE statements without a separator. The person and unit
            // rows of a historyid are removed in the same call.
            string sql = @"
                DELETE FROM dbo.BJJB64_Person_History WHERE historyid ='{0}'                            
                DELETE FROM dbo.BJJB64_Unit_History WHERE historyid ='{0}'
            ";
            sql = string.Format(sql, EscapeSql(recordid));
            DataSource.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void DeleteHistoryInfoRDZX(string recordid)
        {
            string sql = @"
                            DELETE FROM dbo.BJJB63_History WHERE historyid ='{0}'
                        ";
            sql = string.Format(sql, EscapeSql(recordid));
            DataSource.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 更新厅局级表格电子表和纸质表数据
        /// </summary>
        public void UpdateTable(string B00, string BJJB6001, string BJJB603101,
            string BJJB603201, string BJJB603301, string BJJB603401, string BJJB603501, string BJJB603601, string BJJB603701)
        {
            string sql = @"
                  IF (SELECT BJJB603102 FROM dbo.BJJB60 WHERE B00='{0}')<>'{1}'
                  BEGIN
                      UPDATE dbo.BJJB60 SET BJJB603102='{1}'WHERE B00='{0}'
                  END
                  IF (SELECT BJJB603202 FROM dbo.BJJB60 WHERE B00='{0}')<>'{2}'
                  BEGIN
                      UPDATE dbo.BJJB60 SET BJJB603202='{2}'WHERE B00='{0}'
                  END
                  IF (SELECT BJJB603302 FROM dbo.BJJB60 WHERE B00='{0}')<>'{3}'
                  BEGIN
                      UPDATE dbo.BJJB60 SET BJJB603302='{3}'WHERE B00='{0}'
                  END
                  IF (SELECT BJJB603402 FROM dbo.BJJB60 WHERE B00='{0}')<>'{4}'
                  BEGIN
                      UPDATE dbo.BJJB60 SET BJJB603402='{4}'WHERE B00='{0}'
                  END
                  IF (SELECT BJJB603502 FROM dbo.BJJB60 WHERE B00='{0}')<>'{5}'
                  BEGIN
                      UPDATE dbo.BJJB60 SET BJJB603502='{5}'WHERE B00='{0}'
                  END
                  IF (SELECT BJJB6036 FROM dbo.BJJB60 WHERE B00='{0}')<>'{6}'
                  BEGIN
                      UPDATE dbo.BJJB60 SET BJJB6036='{6}'WHERE B00='{0}'
                  END
                  IF (SELECT BJJB603702 FROM dbo.BJJB60 WHERE B00='{0}')<>'{7}'
                  BEGIN
                      UPDATE dbo.BJJB60 SET BJJB603702='{7}'WHERE B00='{0}'
                  END
            ";

            sql = string.Format(sql, B00, BJJB603101, BJJB603201, BJJB603301, BJJB603401, BJJB603501, BJJB603601, BJJB603701);


        }


        /// <summary>
        /// 更新室局级表格电子表和纸质表数据
        /// </summary>
        public void UpdateTableSJ(string B00, string BJJB6042, string BJJB6031,
            string BJJB6046, string BJJB6047, string BJJB6043, string BJJB6045, string BJJB6037, string BJJB6044, string tabletitle, string BJJB6038, string BJJB6039, string savetype)
        {

            // The user id and name must already be in session. A missing key gives null, and
            // ToString then throws before any SQL runs.
            string a00 = HttpContext.Current.Session["USER_ID"].ToString();
            string a0101 = HttpContext.Current.Session["USER_NAME"].ToString();

            string sql = "";

            // "as" means save as. An INSERT is placed at the front of the batch so the snapshot
            // records the confirmed 02 columns, BJJB6038, BJJB6039 and the current BJJB6040 title
            // before the statements below change them.
            if (savetype == "as")
            {
                // The generated name is a fixed prefix followed by a 12-digit yyyyMMddHHmm stamp.
                // It holds no braces, so the later string.Format leaves it unchanged.
                string newhistoryname = "班子分析表" + DateTime.Now.ToString("yyyyMMddHHmm");

                // Each snapshot gets a new GUID as recordid. Its B0104, A00 and A0101 come from
                // placeholders {10}, {11} and {12}, filled by the same Format call as the rest of
                // the batch. {10} is passed as "", so B0104 is stored empty.
                sql = sql + @"INSERT INTO dbo.BJJB60_history ( recordid , tabletitle , B00 ,  B0104 , A00 , A0101 , BJJB6042 ,  BJJB6031 , BJJB6046 , BJJB6047 , BJJB6043 ,  BJJB6045 ,  BJJB6037 , BJJB6044 , bjjb6038 ,  bjjb6039,historyname) SELECT NEWID() , BJJB6040 ,'{0}' ,'{10}' ,'{11}' , '{12}' , BJJB604202 ,BJJB603102 ,BJJB604602 ,BJJB604702 ,BJJB604302 ,BJJB604502 ,BJJB603702 ,BJJB604402,BJJB6038,BJJB6039,'" + newhistoryname + "' FROM dbo.BJJB60 WHERE B00='{0}' ";

            }



            // Lines starting with -- are T-SQL comments and do not run. Each active IF compares a
            // stored column with the new value and, only when they differ, inserts an audit row
            // into BJJB61 (new GUID, current time, user id, user name, unit, label, old value, new
            // value, source table) before the UPDATE. That order lets the INSERT read the old
            // value. Because <> against NULL is not true, a NULL stored column skips its block,
            // except BJJB6038 and BJJB6039, where ISNULL makes NULL compare as ''. The batch ends
            // by setting BJJB6040 to tabletitle.
            sql += @"
				 
			      
     --                 INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','领导职数和机构编制情况',BJJB604202,'{1}','BJJB60' FROM dbo.BJJB60	WHERE B00='{0}' 				   
     --                 UPDATE dbo.BJJB60 SET BJJB604202='{1}'WHERE B00='{0}' 
                      
     --                 INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','现有人员',BJJB603102,'{2}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 	 				 
     --                 UPDATE dbo.BJJB60 SET BJJB603102='{2}'WHERE B00='{0}'
                      
     --                 INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','空缺职位',BJJB604601,'{3}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 					                       
     --                 UPDATE dbo.BJJB60 SET BJJB604602='{3}'WHERE B00='{0}'
                      
     --                 INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','班子结构',BJJB604702,'{4}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 					                       
     --                 UPDATE dbo.BJJB60 SET BJJB604702='{4}'WHERE B00='{0}'
                      
     --                 INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','近三年到龄干部',BJJB604302,'{5}','BJJB60'	FROM dbo.BJJB60		WHERE B00='{0}' 				                       
     --                 UPDATE dbo.BJJB60 SET BJJB604302='{5}'WHERE B00='{0}'
                       
     --                 INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','任职时间较长干部',BJJB604502,'{6}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 					                       
     --                 UPDATE dbo.BJJB60 SET BJJB604502='{6}'WHERE B00='{0}'
                       
     --                 INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','后备干部',BJJB603702,'{7}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 	 					                       
     --                 UPDATE dbo.BJJB60 SET BJJB603702='{7}'WHERE B00='{0}'
                       
                      
                  
     --                 --INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','年度考核结果',BJJB604402,'{8}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 					                       
     --                 --UPDATE dbo.BJJB60 SET BJJB604402='{8}'WHERE B00='{0}'
					--INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','班子建设情况及存在问题 ',BJJB6038,'{13}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 					                       
					--UPDATE dbo.BJJB60 SET BJJB6038='{13}'WHERE B00='{0}'
                  
					--INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','措施 ',BJJB6039,'{14}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 




                    IF (SELECT BJJB604202 FROM dbo.BJJB60 WHERE B00='{0}')<>'{1}'
					  BEGIN
                      INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','领导职数和机构编制情况',BJJB604202,'{1}','BJJB60'	FROM dbo.BJJB60	WHERE B00='{0}' 				   
                      UPDATE dbo.BJJB60 SET BJJB604202='{1}'WHERE B00='{0}' 
                      end
                      IF (SELECT BJJB603102 FROM dbo.BJJB60 WHERE B00='{0}')<>'{2}'
					  BEGIN
                      INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','现有人员',BJJB603102,'{2}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 	 				 
                      UPDATE dbo.BJJB60 SET BJJB603102='{2}'WHERE B00='{0}'
                      END
                      IF (SELECT BJJB604602 FROM dbo.BJJB60 WHERE B00='{0}')<>'{3}'
					  BEGIN
                      INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','空缺职位',BJJB604601,'{3}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 					                       
                      UPDATE dbo.BJJB60 SET BJJB604602='{3}'WHERE B00='{0}'
                      END
                      IF (SELECT BJJB604702 FROM dbo.BJJB60 WHERE B00='{0}')<>'{4}'
					  BEGIN
                      INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','班子结构',BJJB604702,'{4}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 					                       
                      UPDATE dbo.BJJB60 SET BJJB604702='{4}'WHERE B00='{0}'
                      END
                      IF (SELECT BJJB604302 FROM dbo.BJJB60 WHERE B00='{0}')<>'{5}'
					  BEGIN
                      INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','近三年到龄干部',BJJB604302,'{5}','BJJB60'	FROM dbo.BJJB60		WHERE B00='{0}' 				                       
                      UPDATE dbo.BJJB60 SET BJJB604302='{5}'WHERE B00='{0}'
                      END  
                      
                      IF (SELECT BJJB604502 FROM dbo.BJJB60 WHERE B00='{0}')<>'{6}'
					  BEGIN
                      INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','任职时间较长干部',BJJB604502,'{6}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 					                       
                      UPDATE dbo.BJJB60 SET BJJB604502='{6}'WHERE B00='{0}'
                      END
                      IF (SELECT BJJB603702 FROM dbo.BJJB60 WHERE B00='{0}')<>'{7}'
                      BEGIN
                      INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','后备干部',BJJB603702,'{7}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 	 					                       
                      UPDATE dbo.BJJB60 SET BJJB603702='{7}'WHERE B00='{0}'
                      end 
                      IF (SELECT isnull(BJJB6038,'') FROM dbo.BJJB60 WHERE B00='{0}')<>'{13}'
					  BEGIN
 					   INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','班子建设情况及存在问题 ',BJJB6038,'{13}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 					                       
					   UPDATE dbo.BJJB60 SET BJJB6038='{13}'WHERE B00='{0}'
					  END
					  IF (SELECT isnull(BJJB6039,'') FROM dbo.BJJB60 WHERE B00='{0}')<>'{14}'
					BEGIN
					INSERT INTO dbo.BJJB61 SELECT NEWID(),GETDATE(),'{11}','{12}','{0}','{10}','措施 ',BJJB6039,'{14}','BJJB60' FROM dbo.BJJB60 WHERE B00='{0}' 					                       
					UPDATE dbo.BJJB60 SET BJJB6039='{14}'WHERE B00='{0}'
					end




					                       
					UPDATE dbo.BJJB60 SET BJJB6039='{14}'WHERE B00='{0}'
                    
                  UPDATE dbo.BJJB60 SET BJJB6040 ='{9}' WHERE B00='{0}'
                ";

            // Placeholder map: {0} B00, {1} to {7} the seven table fields in parameter order, {8}
            // BJJB6044, {9} tabletitle, {10} empty, {11} user id, {12} user name, {13} BJJB6038,
            // {14} BJJB6039. Moving an argument shifts every later index.
            sql = string.Format(sql, EscapeSql(B00), EscapeSql(BJJB6042), EscapeSql(BJJB6031), EscapeSql(BJJB6046), EscapeSql(BJJB6047), EscapeSql(BJJB6043), EscapeSql(BJJB6045), EscapeSql(BJJB6037), EscapeSql(BJJB6044), EscapeSql(tabletitle), "", EscapeSql(a00), EscapeSql(a0101), EscapeSql(BJJB6038), EscapeSql(BJJB6039));


            // The snapshot, the audit inserts and the updates all go in this single
            // ExecuteNonQuery call.
            DataSource.ExecuteNonQuery(sql);

        }

        #endregion
    }
}
