/*
 * Saves a new order for one person's position records and returns the reordered list. Without a
 * type the records are A02 rows, and each record's place in the submitted RecordIDs becomes A0223.
 * With any type they are BJJA60 rows, and the place becomes BJJA6007. Current rows are read before
 * updating so that each change can be logged with its old and new value. Afterwards the same query
 * is rerun for the page, derived columns are recomputed, and DoObbevik is called for the changed
 * tables with its failures ignored.
 */
using System;
using System.Data.SqlClient;
using System.Data;

using SolraDex.ezWeb.Action;
using NVelocity.Context;
using System.Web;
using SolraDex.GBXXGL.Data;
using SolraDex.DBLog.Web;
using SolraDex.ezWeb.Log;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.BAP.Util;
using SolraDex.GBXXGL.Web.Controller;



namespace SolraDex.GBXXGL.Web
{
    class UpDateSortResultAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// PersonID and RecordIDs must be present, because calling ToString on a missing value
        /// throws before any work; the other lists default to empty.
        /// </summary>
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            
            
            string PersonID = request["PersonID"].ToString();
            string type= request["type"]??"";
            string RecordIDs = request["RecordIDs"].ToString();
            string lastBJXA0204 = request["lastBJXA0204"] ?? "";
            string lastBJXA0202 = request["lastBJXA0202"] ?? "";
            string nowBJXA0204 = request["nowBJXA0204"] ?? "";
            string nowBJXA0202 = request["nowBJXA0202"] ?? "";

            string forward = request["forward"] ?? "";            
            // An empty or missing forward falls back to the success mapping, and the error path
            // returns the same forward.
            forward = forward == "" ? "success" : forward;

            string error = "";
            SqlConnection conn = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);

            #region//查询sql

            string strsql = "";
            // An empty type selects the person's A02 records with a0255 not 0, ordered by A0223;
            // otherwise the query selects the person's BJJA60 records with BJJA6004 '1', ordered
            // by BJJA6007. Both queries return RecordId, which the per-record log lookup relies
            // on.
            if ((type ?? "") == "")
                strsql = string.Format(@"select ZB08.DmCpt,ZB02.Dmcpt,A02.BJXA0204,A02.BJXA0202, A02.A0223,A02.A00 ,A02.RecordId,ZB02.Dmcod,A01.A0101
                                  from A02 
                                  LEFT OUTER JOIN ZB08 ON A02.A0215B = ZB08.Dmcod  
                                  left outer join ZB02 on A02.A0201B=ZB02.Dmcod  
                                  left join A01 on A01.A00 = A02.A00
                                  where A02.A00='{0}' and A02.a0255<>0
                                  order by A02.A0223", EscapeSql(PersonID));
            else
                strsql = @" SELECT ISNULL(BJ077.DmCpt, '') + ISNULL(BJJA60.bjja6001C, '') AS 机构名称, ISNULL(ZB08.DmCpt, '') + ISNULL(BJJA60.bjja6003C, '') AS 职务名称,BJJA60.RecordId as RecordId,BJJA6007 FROM BJJA60 LEFT OUTER JOIN BJ077 ON BJJA60.bjja6001B = BJ077.DmCod left outer JOIN  ZB08 ON BJJA60.bjja6003B = ZB08.Dmcod  WHERE (BJJA60.A00 = '" + EscapeSql(PersonID) + "') and BJJA60.BJJA6004='1' ORDER BY BJJA6007 ";


            
            #endregion
            #region//拼接参数
            // RecordIDs and the four last/now lists are pipe-separated, with one entry per record
            // in display order.
            string[] arrRecordIDs = RecordIDs.Split('|');
            string[] lastBJXA0204s = lastBJXA0204.Split('|');
            string[] lastBJXA0202s = lastBJXA0202.Split('|');
            string[] nowBJXA0204s = nowBJXA0204.Split('|');
            string[] nowBJXA0202s = nowBJXA0202.Split('|');
            int recordIDsCount = arrRecordIDs.Length;
            int lastBJXA0204sCount = lastBJXA0204s.Length;
            int lastBJXA0202s204sCount = lastBJXA0202s.Length;
            int nowBJXA0204sCount = nowBJXA0204s.Length;
            int nowBJXA0202s204sCount = nowBJXA0202s.Length;
            // With five lists of equal length the sum is five times the record count; e.g. 3
            // records give 15, and 15 / 3 = 5. Split always yields at least one element, so the
            // division below never divides by zero.
            int allCount = recordIDsCount + lastBJXA0204sCount + lastBJXA0202s204sCount +
                                 nowBJXA0204sCount + nowBJXA0202s204sCount;
            

            string recordID="";
            string lastBJXA0204_Value="";
            string lastBJXA0202_Value =  "";
            string nowBJXA0204_Value = "";
            string nowBJXA0202_Value = "";
            string ActualSend = "";
            string SBDS = "";
            string strOrder="";
            // The current rows are fetched before any update, so the logged old values are the
            // orders as they stood.
            DataTable dt= DataSource.ExecuteQuery(strsql);
            #endregion
            #region//执行sql
            try
            {

                
                // The updates and logging run only when this integer quotient equals 5; otherwise
                // nothing is reordered, but the list is still reloaded and the derived columns
                // refreshed.
                if ((allCount) / recordIDsCount == 5)
                {
                    CommonLog log = new CommonLog();
                    string tableName = (type ?? "") == "" ? "A02" : "BJJA60";
                    
                    // Each record's new order is its zero-based index in RecordIDs, so the third
                    // ID gets 2.
                    for (int i = 0; i < recordIDsCount; i++)
                    {
                        recordID = arrRecordIDs[i].ToString();
                        lastBJXA0204_Value = lastBJXA0204s[i];
                        lastBJXA0202_Value = lastBJXA0202s[i];
                        nowBJXA0204_Value = nowBJXA0204s[i];
                        nowBJXA0202_Value = nowBJXA0202s[i];

                        // Empty IDs, such as one after a trailing pipe, are skipped but still use
                        // up an index, so the records after them keep their positions.
                        if (recordID == "")
                        { continue; }
                        if ((type ?? "") == "")
                            strOrder = "Update A02 set A0223=" + i + " where RecordId='" + EscapeSql(recordID) + "';";
                        else
                         strOrder = "Update BJJA60 set BJJA6007=" + i + " where RecordId='" + EscapeSql(recordID) + "';";                        
                        // Each update opens the shared connection and closes it again itself.
                        SqlCommand mycmd = new SqlCommand(strOrder, conn);
                        mycmd.Connection.Open();
                        mycmd.ExecuteNonQuery();
                        mycmd.Connection.Close();

                        // Finds the record's row as it was before the update; when none is found,
                        // the old value is logged as empty.
                        DataRow[] dr = dt.Select("RecordId='" + EscapeSql(recordID) + "'");
                        #region 记录日志
                        
                        string lastValue = "";
                        string nowValue = "";
                        if ((type ?? "") == "")
                        {
                            // Values are logged in query-string style, e.g.
                            // A0223=4&RecordId=r1&A00=p1 before and A0223=0&RecordId=r1&A00=p1
                            // after.
                            lastValue = dr.Length == 0 ? "" : "A0223=" + dr[0]["A0223"].ToString() + "&RecordId=" + recordID + "&A00=" + PersonID;
                            nowValue = "A0223=" + i.ToString() + "&RecordId=" + recordID + "&A00=" + PersonID;
                        }
                        else
                        {
                            lastValue = dr.Length == 0 ? "" : "BJJA6007=" + dr[0]["BJJA6007"].ToString() + "&RecordId=" + recordID + "&A00=" + PersonID;
                            nowValue = "BJJA6007=" + i.ToString() + "&RecordId=" + recordID + "&A00=" + PersonID;
                        }
				        // One modify entry is written per record, tagged as an order operation and
				        // carrying the client address from GetIP.
				        SolraDex.ezWeb.Log.DataEntity entity = new SolraDex.ezWeb.Log.DataEntity(nowValue,lastValue, tableName, DataOpType.Modify,PersonID);
				        entity.OP_TYPE  = "order";
                        entity.USERIP = GetIP();
                        entity.OP_CLASS = "SolraDex.GBXXGL.Web.UpDateSortResultAction";
                        log.DataModify(entity);
                        
                        #endregion
                    }
                }
            

            #endregion
                // The same query is rerun after the updates, so the page receives the list in its
                // new order.
                SqlDataAdapter ada = new SqlDataAdapter(strsql, conn);

                DataSet ds = new DataSet();
                ada.Fill(ds, "Duty");


                DataTable Duty = ds.Tables["Duty"];

                form.Ctx.Put("DT", Duty);

                string strName = "";

                // Appending an empty string turns a null scalar into an empty name instead of a
                // null.
                strName = DataSource.ExecuteScalar("select A0101 from a01 where a00='" + EscapeSql(PersonID) + "'") + "";
                form.Ctx.Put("PersonName", strName);
                // For A02, the position summaries cached in a01_function are recomputed and SYNA02
                // is run for the person, both on the shared connection.
                if ((type ?? "") == "")
                {
                    //部分更新A02全局函数
                    string sqlString = " update a01_function set a02_a0215_all_mingce=dbo.a02_a0215_all_mingce(a00),a02_a0215_all=dbo.a02_a0215_all(a00) where a00='" + EscapeSql(PersonID) + "'";
                    SqlCommand cmdsql = new SqlCommand(sqlString, conn);
                    cmdsql.Connection.Open();
                    cmdsql.ExecuteNonQuery();
                    cmdsql.Connection.Close();

                    //更新BJXA0256为最新任职
                    sqlString = "exec SYNA02    '" + EscapeSql(PersonID) + "'";
                    cmdsql = new SqlCommand(sqlString, conn);
                    cmdsql.Connection.Open();
                    cmdsql.ExecuteNonQuery();
                    cmdsql.Connection.Close();
                }
                else
                {
                    // For BJJA60, each of the person's A02_Function rows gets its UnitMemo
                    // recomputed from the person and the row's A0201B. The same a01_function
                    // summaries are then refreshed.
                    string slsql = "select A0201B,RecordId from A02_function where A00='" + EscapeSql(PersonID) + "'";
                    DataTable dtA0201B = DataSource.ExecuteQuery(slsql);
                    string uQUnitMemo = "update A02_Function set UnitMemo=dbo.UnitMemo('{0}','{1}') where RecordId='{2}'";
                    if (dtA0201B.Rows.Count > 0)
                    {
                        for (int idx = 0; idx < dtA0201B.Rows.Count; idx++)
                            DataSource.ExecuteNonQuery(string.Format(uQUnitMemo,EscapeSql(PersonID),EscapeSql(dtA0201B.Rows[idx][0].ToString()),EscapeSql(dtA0201B.Rows[idx][1].ToString())));
                    }

                    //部分更新A02全局函数
                    string strSQL = " update a01_function set a02_a0215_all_mingce=dbo.a02_a0215_all_mingce(a00),a02_a0215_all=dbo.a02_a0215_all(a00) where a00='" + EscapeSql(PersonID) + "'";
                    DataSource.ExecuteNonQuery(strSQL);
                }
            }
            catch (Exception e)
            {
                // Any failure in updating, reloading or refreshing ends up here. The connection is
                // closed, a fixed error text goes into the context, and the method returns early,
                // skipping DoObbevik. Updates that already ran are not undone by this path.
                conn.Close();
                error = "职务排序失败";
                form.Ctx.Put("error", error);
                return mapping.FindForward(forward);
            }

          
            //干部职务排序入库 和增量比对代码

           // 干部信息库增量比对 - 对排序后数据进行增量比对

                #region// 干部信息库增量比对 上传到统计管理
                if ((type ?? "") == "")
                {

                    // For A02, A01 and A02 are passed to DoObbevik with the person ID once per
                    // table, its quotes removed and pipes turned into commas, together with SYNA01
                    // and SYNA02 calls for the person. Exceptions are swallowed, so the page still
                    // shows the sorted list.
                    try
                    {
                        string[] vals = { PersonID.Replace("'", "").Replace("|", ","),PersonID.Replace("'", "").Replace("|", ",") };
                        string tables = "A01,A02";
                        string[] loadSp = { "SYNA01 '" + EscapeSql(PersonID) + "'", "SYNA02 '" + EscapeSql(PersonID) + "'" };
                        ObbevikCommon.DoObbevik(vals, tables,loadSp, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.InsteadObbevik, EnumCommon.HandleTypes.DataFromObbevik }, "行政职务排序:" + tables);
                        if(ActualSend!="")
                        {
                            string[] vals1 = { PersonID.Replace("'", "").Replace("|", ","),ActualSend.Replace("'","") };
                            
                            ObbevikCommon.DoObbevik(vals1, tables, null, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.InsteadObbevik, EnumCommon.HandleTypes.DataFromObbevik }, "更新非班子成员标识:" + tables);
                        }
                        if (SBDS!="")
                        {
                            string[] vals1 = { PersonID.Replace("'", "").Replace("|", ","),SBDS.Replace("'","") };
                            
                            ObbevikCommon.DoObbevik(vals1, tables, null, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.InsteadObbevik, EnumCommon.HandleTypes.DataFromObbevik }, "更新上名册职务标识:" + tables);
                        }

                        


                        
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // For BJJA60 the same call is made for A01 and BJJA60, without a procedure
                    // list.
                    try
                    {
                        string[] vals = { PersonID.Replace("'", "").Replace("|", ","),PersonID.Replace("'", "").Replace("|", ",") };
                        string tables = "A01,BJJA60";
                        ObbevikCommon.DoObbevik(vals, tables, null, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.InsteadObbevik, EnumCommon.HandleTypes.DataFromObbevik }, "常务委员排序:" + tables);
                        if(ActualSend!="")
                        {
                            string[] vals1 = { PersonID.Replace("'", "").Replace("|", ","),ActualSend.Replace("'","") };
                            
                            ObbevikCommon.DoObbevik(vals1, tables, null, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.InsteadObbevik, EnumCommon.HandleTypes.DataFromObbevik }, "更新非班子成员标识:" + tables);
                        }
                        if (SBDS!="")
                        {
                            string[] vals1 = { PersonID.Replace("'", "").Replace("|", ","),SBDS.Replace("'","") };
                            
                            ObbevikCommon.DoObbevik(vals1, tables, null, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.InsteadObbevik, EnumCommon.HandleTypes.DataFromObbevik }, "更新上名册职务标识:" + tables);
                        }


                        
                    }
                    catch (Exception)
                    {
                    }
                }
                #endregion
                return mapping.FindForward(forward);
        }
        public string GetIP()
        {
            string result = string.Empty;
            result = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (result == null || result == string.Empty)
            {
                result = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
            }
            if (result == null || result == string.Empty)
            {
                result = HttpContext.Current.Request.UserHostAddress;
            }
            if ((result == null) || (result == string.Empty))
            {
                return "0.0.0.0";
            }
            return result;
        }
        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, so O'Neil becomes
        /// O''Neil; null is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }

}
