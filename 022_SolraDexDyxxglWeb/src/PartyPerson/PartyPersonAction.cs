/*
 * Each action handles one web request about person records: it reads request or session values,
 * builds SQL text, runs it through DataSource, puts results into form.Ctx for the view and returns
 * a named forward. AveragePersonAge reuses a query kept in the session, keeps its FROM/WHERE part
 * and wraps it in an averaging query. InflowPersonOrganShiftToAction and
 * personBatchSettingAddAction parse a parameter string kept in session "url_Parms" and write
 * several tables through one SqlCommand inside one transaction, rolling back when an exception is
 * raised. They also call the SynExecute helpers per person on that same command. Several actions
 * expect "url_Parms" or "node_id" to already be in the session.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using SolraDex.DXA.Adapter.JalviRex;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.Dyxxgl.Data.Common;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    /// <summary>
    /// Computes an average age in whole years for the people matched by a list query stored earlier
    /// in the session under "SQL_" plus the request's sqlid.
    /// </summary>
    class AveragePersonAge : Action
    {
        override public ActionForward Execute(
        HttpRequest request,
        HttpResponse response,
        ActionForm form,
        ActionMapping mapping)
        {
            //平均年龄

            string strSQL = Convert.ToString(HttpContext.Current.Session["SQL_" + request["sqlid"]]);
            // Expects the stored query to contain "from a01" (matched lower-cased); everything
            // before it, the select list, is dropped, so "select a01.a00,a0101 from a01 where x
            // order by a0101" becomes "from a01 where x order by a0101".
            int len = strSQL.ToLower().IndexOf("from a01");
            strSQL = strSQL.Substring(len);

            // The trailing ORDER BY is cut off because SQL Server rejects ORDER BY inside a
            // derived table without TOP; the example above becomes "from a01 where x ".
            int selectLen = strSQL.ToLower().LastIndexOf("order by");
            if (selectLen > -1)
            {
                strSQL = strSQL.Substring(0, selectLen);
            }
            // The inner DISTINCT on a00 and a0107 counts each person once even if the stored joins
            // repeat rows; datediff in months divided by 12 uses integer division, giving
            // completed years, and ISNULL yields 0 when no rows match.
            strSQL = "select ISNULL(avg(convert(float, ltrim(rtrim(str(datediff(month,a0107,Getdate()) / 12))),5)),0) from (select distinct a01.a00 as a00, a0107  " + strSQL + ") as a";
            string result = DataSource.ExecuteScalar(strSQL).ToString();
            // Shortens the displayed average to five characters, so 37.2846153 becomes "37.28"
            // while "0" is left as is.
            if (result.Length > 5)
            {
                result = result.Substring(0, 5);
            }
            form.Ctx.Put("num", result);

            return mapping.FindForward("success");
        }



    }

    /// <summary>
    /// Reports through "flag" whether the given people belong to the node stored in the session.
    /// </summary>
    class CheckPersonNodeAction : Action
    {
        override public ActionForward Execute(
        HttpRequest request,
        HttpResponse response,
        ActionForm form,
        ActionMapping mapping)
        {
            string personIds = request["personId"].ToString();
            string[] strPerson = personIds.Split(',');
            string nodeId = HttpContext.Current.Session["node_id"].ToString();
            bool flag = false;
            // An empty personId skips the loop, so "flag" is never put into the context.
            if (personIds.Trim().Length > 0)
            {
                for (int i = 0; i < strPerson.Length; i++)
                {
                    // The flag is overwritten on each pass, so for "p1,p2" the context ends up
                    // holding only the result for p2.
                    flag = SolraDex.Dyxxgl.Data.Person.Person.FlagOfPersonNode(strPerson[i].ToString(), nodeId);
                    form.Ctx.Put("flag", flag);
                }

            }


            return mapping.FindForward("success");



        }
    }

    //组织转换
    public class InflowPersonOrganShiftToAction : Action
    {
        override public ActionForward Execute(
        HttpRequest request,
        HttpResponse response,
        ActionForm form,
        ActionMapping mapping)
        {
            // A non-empty urlParms replaces the session copy; otherwise the value saved by an
            // earlier request is reused.
            if ((request.Params["urlParms"] ?? "") != "")
            {
                HttpContext.Current.Session["url_Parms"] = request.Params["urlParms"] ?? "";
            }
            string urlParms = HttpContext.Current.Session["url_Parms"].ToString();
            if (!string.IsNullOrEmpty(urlParms))
            {
                // The string is read as key=value pairs joined by '&'; keys match case-sensitively
                // and a later duplicate key wins.
                string[] allParms = urlParms.Split('&');
                string[] strfieldAndValue;
                string a00s = "", bjja9804 = "", bjxa0112 = "", strC03values = "", strBJJA98values = "";
                for (int i = 0; i < allParms.Length; i++)
                {
                    // Only the text between the first and second '=' is kept, so "BJJA9804=a=b"
                    // yields "a".
                    strfieldAndValue = allParms[i].Split('=');
                    a00s = GetStrfieldAndValue(a00s, strfieldAndValue, "a00s");
                    bjja9804 = GetStrfieldAndValue(bjja9804, strfieldAndValue, "BJJA9804");
                    bjxa0112 = GetStrfieldAndValue(bjxa0112, strfieldAndValue, "BJXA0112");
                    strC03values = GetStrfieldAndValue(strC03values, strfieldAndValue, "strC03values");
                    strBJJA98values = GetStrfieldAndValue(strBJJA98values, strfieldAndValue, "strBJJA98values");
                }

                if (!string.IsNullOrEmpty(a00s))
                {
                    using (SqlConnection connection = SolraDex.Dyxxgl.Data.DataSource.Connection())
                    {

                        SqlCommand cmd = new SqlCommand();
                        // BeginTransaction requires an open connection, so this relies on
                        // Connection() returning one already opened.
                        SqlTransaction tran = connection.BeginTransaction();
                        cmd.Connection = connection;
                        cmd.Transaction = tran;
                        try
                        {
                            string[] strA00 = a00s.Split(',');
                            string sql = "";
                            for (int i = 0; i < strA00.Length; i++)
                            {
                                // Turns "a,b" into "SELECT 'a' A00  UNION SELECT 'b' A00 "; this
                                // text is reused as the IN subquery in every statement below and
                                // as the cursor source.
                                sql += string.Format("SELECT '{0}' A00 ", strA00[i].Replace("'", "''"));
                                if (i < strA00.Length - 1)
                                {
                                    sql += " UNION ";
                                }
                            }
                                // Looks for any selected person whose BJJA9801 compares greater
                                // than the given BJJA9804; both are compared as strings.
                                DataTable dt = DataSource.ExecuteQuery("SELECT BJJA9801 FROM bjja98 WHERE A00 IN (" + sql + ") AND " +
                                                                " BJJA9801 <> '' AND BJJA9801 IS NOT NULL AND BJJA9801 > '" + bjja9804.Replace("'", "''") + "'");
                                // Only when no such person exists do the writes run, in this
                                // order: BJJA98 update, C03 insert, C0323 copy, A01 update, then
                                // the per-person procedure.
                                if (dt.Rows.Count == 0)
                                {
                                    //更新BJJA98
                                    if (!string.IsNullOrEmpty(strBJJA98values))
                                    {
                                        UpdateBJJA98(strA00, sql, strBJJA98values, cmd);
                                    }

                                    //新增C03
                                    if (!string.IsNullOrEmpty(strC03values))
                                    {
                                        AddC03(strA00, sql, strC03values, cmd);
                                    }

                                    //更新C03
                                    DataSource.ExecuteNonQuery("UPDATE dbo.C03 SET C0323 = A01.BJXA0112 FROM C03,A01 WHERE C03.A00 = A01.A00 AND C03.A00 IN (" + sql + ")", cmd);

                                    //更新A01
                                    DataSource.ExecuteNonQuery("UPDATE A01 SET BJXA0111 = 'P1',BJXA0112 = '" + bjxa0112.Replace("'", "''") + "' WHERE A00 IN (" + sql + ")", cmd);

                                    //调用数据建模
                                    string sp = @"DECLARE @A00_c UNIQUEIDENTIFIER
                            DECLARE A01_CURSOR CURSOR FOR
                            {0}

                            OPEN A01_CURSOR
                            FETCH NEXT FROM A01_CURSOR INTO @A00_c
                            WHILE @@FETCH_STATUS = 0
                            BEGIN
	                            --PRINT(@A00)
	                            EXEC dbo.SYNA01_Function_Dygl @A00 = @A00_c,@TblCod ='A01'
	                            FETCH NEXT FROM A01_CURSOR INTO @A00_c
                            END
                            CLOSE A01_CURSOR
                            DEALLOCATE A01_CURSOR";

                                    // The cursor walks the same id list and runs the procedure
                                    // once per person on the transaction's command.
                                    DataSource.ExecuteNonQuery(string.Format(sp, sql), cmd);

                                    tran.Commit();
                                    form.Ctx.Put("result", "1");
                                }
                                else
                                {
                                    // Nothing has been written at this point; the rollback just
                                    // ends the open transaction before the message is returned.
                                    tran.Rollback();
                                    form.Ctx.Put("result", "选中的人员流入结束时间必须大于流入开始时间");
                                }
                            }
                            catch (Exception ex)
                            {
                                tran.Rollback();
                                // Any exception from the writes or sync calls undoes all of them
                                // and returns the exception message as the result.
                                form.Ctx.Put("result", ex.Message);//异常
                            }
                        }
                    }
                else
                {
                    form.Ctx.Put("result", "未选择人员！");
                }
                // Both the success and the "no person selected" outcomes go to the "finish"
                // forward and differ only in "result".
                return mapping.FindForward("finish");
            }
            else
            {
                form.Ctx.Put("result", "参数为空！");
                return mapping.FindForward("finish");
            }
        }
        /// <summary>
        /// 获取字段对应值
        /// </summary>
        /// <param name="value">需要赋值的变量</param>
        /// <param name="strfieldAndValue">[0]字段名 [1]字段值</param>
        /// <param name="key">想获取的键</param>
        private static string GetStrfieldAndValue(string value, string[] strfieldAndValue, string key)
        {
            // Returns the current value unless this pair's key matches, which lets the loop above
            // offer every pair to every key.
            if (strfieldAndValue[0] == key)
            {
                return strfieldAndValue[1];
            }
            return value;
        }

        /// <summary>
        /// 新增下一代
        /// </summary>
        public static void AddC03(string[] a00sArr,string sqlA00, string strC03Values, SqlCommand cmd)
        {
            string strSql = "";
            // An empty id subquery makes this a no-op.
            if (string.IsNullOrEmpty(sqlA00))
            {
                return;
            }
            else
            {
                if (strC03Values != "")
                {
                    strSql = "INSERT INTO C03(";
                    string strFields = "A00,ID,RecordID";
                    // Each new row's ID is one more than that person's current C03 row count, so a
                    // person with two rows gets 3; RecordID gets a new GUID.
                    string strValues = ",(SELECT COUNT(1) + 1 FROM c03 WHERE A00 = a.A00),NEWID()";
                    bool isSet = false;
                    string[] strObjs;
                    // strC03Values holds field￡value pairs joined by Ж; field names are
                    // bracket-quoted with ']' doubled and values become quoted literals.
                    string[] strPKObjs = strC03Values.Split('Ж');
                    for (int i = 0; i < strPKObjs.Length; i++)
                    {
                        strObjs = strPKObjs[i].Split('￡');
                        strFields += ",[" + strObjs[0].Replace("]", "]]") + "]";
                        strValues += string.Format(",'{0}'", strObjs[1].Replace("'", "''"));
                        // The insert happens only if at least one value is neither empty nor
                        // "null"; otherwise no row is added.
                        if (strObjs[1] != "" && strObjs[1] != "null")
                        {
                            isSet = true;
                        }
                    }
                    if (isSet)
                    {
                        // INSERT ... SELECT over the id subquery adds one C03 row per selected
                        // person with the same field values.
                        strSql += strFields + ") SELECT a.A00" + strValues + " FROM (" + sqlA00 + ") a";
                        // Turns quoted 'null' literals into SQL NULL, so "C0301￡null" stores NULL
                        // rather than the text null.
                        strSql = strSql.Replace("'null'", "null");
                        DataSource.ExecuteNonQuery(strSql, cmd);

                        // Sync runs per person on the same command, so it commits or rolls back
                        // with the insert.
                        foreach (string strA0000 in a00sArr)
                        {
                            //同步
                            if (SolraDex.Dyxxgl.Data.Common.SynExecute.isExistSyn("C03"))
                            {
                                SolraDex.Dyxxgl.Data.Common.SynExecute.executeSyn("C03", "A00", strA0000, cmd);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 修改BJJA98
        /// </summary>
        public static void UpdateBJJA98(string[] a00sArr,string sqlA00, string strBJJA98Values, SqlCommand cmd)
        {
            string strSql = "";
            if (string.IsNullOrEmpty(sqlA00))
            {
                return;
            }
            else
            {
                if (strBJJA98Values != "")
                {
                    strSql = " UPDATE BJJA98 SET ";
                    string[] strObjs;
                    string[] strPKObjs = strBJJA98Values.Split('Ж');
                    strPKObjs = strBJJA98Values.Split('Ж');
                    for (int i = 0; i < strPKObjs.Length; i++)
                    {
                        strObjs = strPKObjs[i].Split('￡');
                        // For "X￡1ЖY￡null" this builds "[X]='1',[Y]='null'," which the next two
                        // lines turn into "[X]='1',[Y]=null" plus the WHERE clause.
                        strSql += "[" + strObjs[0].Replace("]", "]]") + "]='" + strObjs[1].Replace("'", "''") + "',";
                    }
                    strSql = strSql.TrimEnd(',') + " WHERE A00 IN (" + sqlA00 + ")";
                    strSql = strSql.Replace("'null'", "null");
                    DataSource.ExecuteNonQuery(strSql, cmd);

                    // Each person is synced after the update when BJJA98 has sync configured,
                    // inside the caller's transaction.
                    foreach (string strA0000 in a00sArr)
                    {
                        //同步
                        if (SolraDex.Dyxxgl.Data.Common.SynExecute.isExistSyn("BJJA98"))
                        {
                            SolraDex.Dyxxgl.Data.Common.SynExecute.executeSyn("BJJA98", "A00", strA0000, cmd);
                        }
                    }
                }
            }
        }

    }

    public class personBatchSettingAddAction : Action
    {
        /// <summary>
        /// Holds the transaction of the request being executed so the catch block can roll it back.
        /// </summary>
        public SqlTransaction myTrans = null;
        override public ActionForward Execute(
        HttpRequest request,
        HttpResponse response,
        ActionForm form,
        ActionMapping mapping)
        {
            if ((request.Params["urlParms"] ?? "") != "")
            {
                HttpContext.Current.Session["url_Parms"] = request.Params["urlParms"] ?? "";
            }
            string urlParms = HttpContext.Current.Session["url_Parms"].ToString();

            if (urlParms != "")
            {
                // The parameter string is positional, split on Ж: person ids, bjja9501, bjja9504,
                // bjja9510; it needs at least four parts.
                string[] urlValues = urlParms.Split('Ж');

                string strPersonid = urlValues[0].ToString();
                if (strPersonid == "")
                {
                    // An empty part falls back to the value already in the form context; appending
                    // "" turns a missing value into an empty string.
                    strPersonid = form.Ctx.Get("strPersonid") + "";
                }

                string bjja9501 = urlValues[1].ToString();
                if (bjja9501 == "")
                {
                    bjja9501 = form.Ctx.Get("bjja9501") + "";
                }

                string bjja9504 = urlValues[2].ToString();
                if (bjja9504 == "")
                {
                    bjja9504 = form.Ctx.Get("bjja9504") + "";
                }

                string bjja9510 = urlValues[3].ToString();
                if (bjja9510 == "")
                {
                    bjja9510 = form.Ctx.Get("bjja9510") + "";
                }

                SqlConnection myConn = DataSource.Connection();
                SqlCommand myComm = new SqlCommand();

                myTrans = myConn.BeginTransaction();
                myComm.Connection = myConn;
                myComm.Transaction = myTrans;

                string[] strPersonids = strPersonid.Split(',');
                // Index-aligned with strPersonids; entries stay null for people skipped or when
                // BJJA95 has no sync configured.
                string[] strIDProperty = new string[strPersonids.Length];

                string insertSql = "";
                string successPersons = "";
                string noNodePersons = "";
                string failedPersons = "";

                try
                {
                    for (int i = 0; i < strPersonids.Length; i++)
                    {
                        // A person qualifies only when linked through a01_node_r to the node
                        // stored in the session.
                        DataTable personNaChile = DataSource.ExecuteQuery("select a01.a00,a0101 from a01 inner join a01_node_r on a01.a00=a01_node_r.a00 where a01.a00='"
                                                                            + strPersonids[i].Replace("'", "''") + "' and a01_node_r.nodeid='" + HttpContext.Current.Session["node_id"].ToString() + "'", myTrans);

                        if (personNaChile.Rows.Count > 0)
                        {
                            successPersons += personNaChile.Rows[0].ItemArray[1].ToString() + ",";

                            DataTable maxIdDt = DataSource.ExecuteQuery("select isNull(max(ID),0) from bjja95 where a00 = '" + strPersonids[i].Replace("'", "''") + "'", myTrans);

                            // Next ID is the person's largest BJJA95 ID plus one, parsed as a
                            // short: max 4 gives 5, no rows gives 0 and so 1.
                            int oi = short.Parse(maxIdDt.Rows[0].ItemArray[0].ToString()) + 1;

                            insertSql = "insert into bjja95(a00,bjja9501,bjja9504,bjja9510,ID,RECORDID,bjja9599) " +
                            "values('" + strPersonids[i].Replace("'", "''") + "','" + bjja9501.Replace("'", "''") + "','" + bjja9504.Replace("'", "''") + "','" + bjja9510.Replace("'", "''") + "','" + oi + "',newid(),'1')";

                            DataSource.ExecuteNonQuery(insertSql, myComm);

                            //同步
                            if (SolraDex.Dyxxgl.Data.Common.SynExecute.isExistSyn("BJJA95"))
                            {
                                // The sync result is kept at the person's index for the call made
                                // after commit.
                                strIDProperty.SetValue(SolraDex.Dyxxgl.Data.Common.SynExecute.executeSynCZ("BJJA95", "A00", strPersonids[i], myComm), i);

                            }
                        }
                        else
                        {
                            // People not on the node are collected by id here; their names are
                            // looked up below.
                            noNodePersons += strPersonids[i].Replace("'", "''") + ",";
                        }
                    }
                    if (successPersons != "")
                    {
                        successPersons = successPersons.Remove(successPersons.Length - 1);
                        form.Ctx.Put("successPersons", successPersons);
                        form.Ctx.Put("result", "successed");
                    }
                    if (noNodePersons != "")
                    {
                        noNodePersons = noNodePersons.Remove(noNodePersons.Length - 1);
                        // Turns "x,y" into "'x','y'" for the IN list.
                        noNodePersons = "'" + noNodePersons.Replace(",", "','") + "'";
                        DataTable noNodeNames = DataSource.ExecuteQuery("select a0101 from a01 where a00 in(" + noNodePersons + ")", myTrans);
                        if (noNodeNames.Rows.Count > 0)
                        {
                            for (int j = 0; j < noNodeNames.Rows.Count; j++)
                            {
                                failedPersons += noNodeNames.Rows[j].ItemArray[0].ToString() + ",";
                            }
                            failedPersons = failedPersons.Remove(failedPersons.Length - 1);
                            form.Ctx.Put("failedPersons", failedPersons);
                        }
                        // Compares against the number of names found rather than the number of
                        // skipped ids; when every id was skipped "allcancel" is reported.
                        if (strPersonids.Length == noNodeNames.Rows.Count)
                        {
                            form.Ctx.Put("compareCount", "allcancel");
                        }
                        else
                        {
                            form.Ctx.Put("result", "successed");
                        }
                    }

                    // Committing and closing happen before the sync call below, so that call runs
                    // outside the transaction.
                    myTrans.Commit();
                    myConn.Close();

                    String strTableNames = "a01,bjja95";
                    SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] strHandleTypes = { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.add, EnumCommon.HandleTypes.update };

                    // Passes the original comma-separated ids, the table names, the per-person
                    // sync results and the handle types.
                    ObbevikCommon.obbevikWithPerson(strPersonid, strTableNames,
                        strIDProperty,
                        strHandleTypes);
                }
                catch (Exception e)
                {
                    // After Commit or Rollback the transaction's Connection is null, so a failure
                    // raised after the commit skips the rollback.
                    if (myTrans.Connection != null)
                    {
                        myTrans.Rollback();
                    }
                    myConn.Close();
                    form.Ctx.Put("error", e.Message.ToString());
                }
            }
            // Always returns "success"; failures are reported only through the "error" context
            // value.
            return mapping.FindForward("success");
        }
    }

    public class BJJA16Action:Action
    {
        override public ActionForward Execute(
        HttpRequest request,
        HttpResponse response,
        ActionForm form,
        ActionMapping mapping)
        {
            string forward = "success";
            string personid = request["personid"].ToString();
            // The first branch joins ZB09 to show DmCpt for coded rows; the second returns rows
            // with an empty BJJA1604 and '' in its place. Rows whose code is missing from ZB09
            // appear in neither. Style 120 cut to ten characters gives yyyy-mm-dd, so ordering the
            // text by BJJA1601 sorts by date.
            string sql = "(select convert(varchar(10),BJJA1601,120) as BJJA1601,convert(varchar(10),BJJA1602,120) as BJJA1602,BJJA1603,ZB09.DmCpt,BJJA1609,RecordID  from BJJA16 inner join ZB09 on BJJA16.BJJA1604=ZB09.Dmcod where A00='" + personid.Replace("'", "''") 
                         + "' union select convert(varchar(10),BJJA1601,120) as BJJA1601,convert(varchar(10),BJJA1602,120) as BJJA1602,BJJA1603,'',BJJA1609,RecordID  from BJJA16 where A00='" + personid.Replace("'", "''") + "' and BJJA1604='') order by BJJA1601";
            DataTable resultDt = DataSource.ExecuteQuery(sql);

            // The view receives the table under "DT" and the person id for later requests.
            form.Ctx.Put("DT",resultDt);
            form.Ctx.Put("personId", personid);
            return mapping.FindForward(forward);
        }

    }
}
