/*
 * Computes automatic fill values for a daily report template and stores them per user. Execute
 * reads the template's auto-title definitions, records parameter names and values in
 * daily_rptpramlist and Daily_rptPramValue, and builds a scratch table Daily_TemplateTempTable
 * with a SELECT INTO from the record set SQL. Each row returned by the title query becomes one
 * report row: its title goes to daily_rptautotitle and, for each fill area and each column from 2
 * up to ColNum, a batch deletes the old cell and inserts the new count or aggregate into
 * Daily_RptData<Tid>. The per-row batches run through one transaction, committed after the last
 * row and rolled back on any exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using SolraDex.BAP;
using SolraDex.BAP.Util;
using System.Web;

namespace SolraDex.XTDZ.Web.Daily
{
    class genAutoData : SolraDex.ezWeb.Controller.Action
    {
        public genAutoData() : base() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Fixed parameter value string; it is split on commas against each pramList and also
            // written into every parmValue column.
            string pdata = "1B93DDCE-F530-4632-A634-AAF550D8EB12";
            string params1 = "";
            string qid = "";
            string queryid301 = "";
            string[] pdataList;
            string[] paramList;
            string splitStr = ",";
            string sCdtFld = "";
            string sTtlFld = "";
            string sCdtSQL = "";
            string sCdtTbl = "";
            string sCdtFldTbl = "";
            string sSQLFld = "";
            string sSQLFldtj = "";
            string sQSQL = "";
            string sQTitle = "";
            string sSQL1 = "declare @val as int; ";
            string userId = "";
            int rowId = 1;

            string sValue = "";
            //调用格式
            //webapp/dailyRpt/generate.rpt?&Tid=${form['QueryboxID5']}&_st=1
            //webapp/dailyRpt/generate.rpt?&Tid=${form['101']}&_st=1&parmValue=002&UserID=${user_id}          
            if (request["Tid"] != "")
            {
                queryid301 = request["Tid"] ?? "";
                // A Tid with characters other than letters, digits, underscore and hyphen is
                // cleared, so the later queries match no template.
                if (!Regex.IsMatch(queryid301, @"^[\w\-]*$"))
                {
                    queryid301 = "";
                }
            }
            //获取动态用户
            if (request["UserID"] != "")
            {
                // Quotes are doubled because the user id is pasted into SQL literals below.
                userId = (request["UserID"] ?? "").Replace("'", "''");
            }
            //加载所有的自动填报
            string sqlStr301 = "select QID ,pramList,cdtFld, titleFld,Qsql,autoCdtSql,autoCdtTbl,autoCdtFld from Daily_RptAutoTitleDfn where Tid = '" + queryid301 + "'";
            DataTable dtPlDataParams = DataSource.ExecuteQuery(sqlStr301);

            // The parameter tables are emptied before every run, so they hold only the pairs
            // written by this request.
            DataSource.ExecuteNonQuery(@"delete from daily_rptpramlist;delete from Daily_rptPramValue");

            // The scratch table is dropped first because the SELECT INTO built below fails if the
            // table already exists.
            sqlStr301 = @"if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[Daily_TemplateTempTable]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) drop table [dbo].[Daily_TemplateTempTable]";
            DataSource.ExecuteNonQuery(sqlStr301);

            foreach (DataRow plRows in dtPlDataParams.Rows)
            {
                params1 = plRows["pramList"].ToString();
                if (pdata == "" && params1 == "")
                {
                    qid = plRows["QID"].ToString();
                }
                else if (pdata != "" && params1 != "")
                {
                    pdataList = pdata.Split(splitStr.ToCharArray());
                    paramList = params1.Split(splitStr.ToCharArray());
                    // Only definitions whose pramList has as many comma items as pdata are used;
                    // pairs are stored with their index as orderid, e.g. pramList "@a,@b" gives
                    // ('@a','0') and ('@b','1'), which the join on orderid later pairs with the
                    // matching values.
                    if (pdataList.Length == paramList.Length)
                    {
                        qid = plRows["QID"].ToString();
                        for (int i = 0; i < paramList.Length; i++)
                        {
                            string sql = "insert into daily_rptpramlist values('" + paramList[i] + "','" + i + "')";
                            string sql2 = "insert into Daily_rptPramValue values('" + pdataList[i] + "','" + i + "')";
                            DataSource.ExecuteNonQuery(sql);
                            DataSource.ExecuteNonQuery(sql2);
                        }
                    }
                }
            }

            //打开数据库连接
            SqlConnection conn = DataSource.getConnection();
            SqlCommand command = conn.CreateCommand();
            SqlTransaction transaction = conn.BeginTransaction();
            command.Connection = conn;
            command.Transaction = transaction;

            // With no matching definition qid stays empty and nothing is computed, though the
            // transaction is still opened and disposed.
            if (qid != "")
            {
                try
                {
                    //获取日常报表自动填报主子表数据
                    string datalistSql = "select * from Daily_RptAutoTitleDfn where QID = '" + qid + "'";
                    DataTable dtListData = DataSource.ExecuteQuery(datalistSql);
                    // Rows[0] throws when the QID has no definition row, which the catch turns
                    // into a rollback.
                    DataRow drListData = dtListData.Rows[0];
                    sCdtFld = drListData["cdtFld"].ToString();
                    sTtlFld = drListData["titleFld"].ToString();
                    sQTitle = drListData["Qsql"].ToString();
                    sCdtSQL = drListData["autoCdtSql"].ToString();
                    sCdtTbl = drListData["autoCdtTbl"].ToString();
                    sCdtFldTbl = drListData["autoCdtFld"].ToString();

                    // Column definitions for this template's fill areas (relrid below 100),
                    // leaving out sqltyp 100 entries.
                    sqlStr301 = "select * from daily_rptrcdfn a, daily_rptareadfn b where a.RelRid=b.RelRid and a.tid=b.tid and a.Tid='" + queryid301 + "' and b.relrid<100 and a.sqltyp<>100";
                    DataTable dtColConditions = DataSource.ExecuteQuery(sqlStr301);

                    
                    sqlStr301 = "SELECT distinct a.* FROM DAILY_RPTRECORDSET a,daily_rptareadfn b  WHERE a.tid=b.tid and a.id=b.rid and a.TID='" + queryid301 + "'  and b.relrid<100";
                    DataTable dtTypes = DataSource.ExecuteQuery(sqlStr301);
                    foreach (DataRow dRow in dtTypes.Rows)
                    {
                        // Collects the distinct Table.Field names used by this record set's
                        // columns or by any cross-area column.
                        DataRow[] dRows = dtColConditions.Select("Rid='" + dRow["ID"].ToString() + "' OR IsCrossArea='1'");
                        //关联表的去重
                        ArrayList conArrayList = new ArrayList();
                        //关联表
                        foreach (DataRow dr2 in dRows)
                        {
                            string apTable = dr2["TblCod"].ToString() + "." + dr2["FLDCOD"].ToString();
                            if (!conArrayList.Contains(apTable))
                            {
                                conArrayList.Add(apTable);
                            }
                        }

                        sQSQL = dRow["SQL"].ToString();
                        //自增表的后三位为200即是学校备选表                       
                        string ty = dRow["Type"].ToString();
                        // The id column is the first character of Type followed by "00": for Type
                        // "S200" it is "S00" and SQLTemp starts as "S200.S00"; an empty Type makes
                        // Substring throw.
                        string idfld = ty.Substring(0, 1) + "00";
                        string SQLTemp = ty + "." + idfld;
                        // The id column is removed from the list because it is already the first
                        // entry of SQLTemp.
                        conArrayList.Remove(ty + "." + idfld);
                        foreach (string apTable1 in conArrayList)
                        {
                            string apTable = apTable1;
                            SQLTemp = SQLTemp + "," + apTable;
                        }
                        // Replacing every "*" with the column list plus "into
                        // [Daily_TemplateTempTable]" turns the record set query into a SELECT
                        // INTO, e.g. "select * from X" becomes "select
                        // S200.S00,...,<autoCdtTbl>.<autoCdtFld> into [Daily_TemplateTempTable]
                        // from X".
                        sQSQL = sQSQL.Replace("*", SQLTemp + "," + sCdtTbl + "." + sCdtFldTbl + @" into [Daily_TemplateTempTable]");
                           
                    }
                    // Creates the scratch table whose flat column names the WHERE clauses below
                    // refer to.
                    DataSource.ExecuteNonQuery(sQSQL);

                    

                    Paste paste = new Paste();
                    //刪除之前记录
                    DataSource.ExecuteNonQuery("delete from daily_rptautotitle where user_ID='" + userId + "'");

                    //获取问题列SQL动态参数
                    sqlStr301 = "select L.pram,v.pramValue from daily_rptpramlist L inner join Daily_rptPramValue v on L.orderid=v.orderid";
                    DataTable dtParams = DataSource.ExecuteQuery(sqlStr301);
                    foreach (DataRow drParam in dtParams.Rows)
                    {
                        // Each parameter name in the title SQL is replaced by its quoted value;
                        // Replace is plain substring matching, so a name that begins another, such
                        // as @a inside @ab, is replaced there too.
                        sQTitle = sQTitle.Replace(drParam["pram"].ToString(), "'" + drParam["pramvalue"].ToString() + "'");
                    }
                    DataTable dtQTitle = DataSource.ExecuteQuery(sQTitle);
                    // Each title row is one report row; rowId numbers them from 1.
                    foreach (DataRow drQTitle in dtQTitle.Rows)
                    {
                        // The not-exists guard keeps one title per QID, Tid, user and row number.
                        sqlStr301 = "if not exists(select * from daily_rptautotitle where QID='" + qid + "' and TID='" + queryid301 +
                                "' and user_id='" + userId + "' and Roworcolid=" + rowId + ")insert into daily_rptautotitle " +
                                "(TitleID,QID,Tid,User_ID,parmValue,relrid,roworcolid,title) values ('" + Guid.NewGuid() + "','" + qid + "','" + queryid301 + "','" + userId + "','" + pdata + "',1," + rowId + ",'" + drQTitle[sTtlFld].ToString().Replace("'", "''") + "')";

                        DataSource.ExecuteNonQuery(sqlStr301);


                        //获取填报区域
                        sqlStr301 = "select * from daily_rptAreaDfn where Tid='" + queryid301 + "'  and relrid<100";
                        DataTable dtArea = DataSource.ExecuteQuery(sqlStr301);

                        //填报区域列条件
                        foreach (DataRow dr in dtArea.Rows)
                        {
                            // ColNum and RelRid are cast with (int), so these columns must hold
                            // int values or an InvalidCastException rolls back the run.
                            int col = (int)dr["ColNum"];
                            // GetValue(0) throws when the area's Rid has no record set row.
                            DataRow drRDTypes = (DataRow)dtTypes.Select("ID='" + dr["Rid"] + "'").GetValue(0);
                            string ty = drRDTypes["Type"].ToString();
                            string idfld = ty.Substring(0, 1) + "00";
                            int relrid = (int)dr["RelRid"];
                            // Columns are computed from 2 up to ColNum; column 1 is not filled
                            // here.
                            for (int j = 2; j <= col; j++)
                            {
                                //判断该列是否为校导致的优秀数列
                                sqlStr301 = "select * from daily_rptrcdfn where Tid='" + queryid301 + "' and (relrid=" + relrid + "  OR IsCrossArea='1') and  colid=" + j + " and sqltyp=100";
                                DataTable dtXuZydIsSchoolDataSql = DataSource.ExecuteQuery(sqlStr301);
                                // Columns that have a sqltyp 100 definition are skipped.
                                if (dtXuZydIsSchoolDataSql.Rows.Count == 0)
                                {
                                    // The base filter puts this title row's cdtFld value, quoted,
                                    // in place of @cdtFld and strips table prefixes to match the
                                    // scratch table, e.g. "S200.Name=@Name" becomes "1=1 and
                                    // Name='X'".
                                    sSQLFld = "1=1 and " + paste.TrimTableName(sCdtSQL.Replace("@" + sCdtFld, "'" + drQTitle[sCdtFld].ToString().Replace("'", "''") + "'"));
                                    //查询统计数量与过滤的SQL

                                    string sSQLTemp = "( ROWID=0 AND COLID=0) OR (COLID=" + j + ")";//rowid=0 and colid=0  是同类学校里面的满足条件的学校SQL

                                    // Plain filters are definitions with no FLDTJFNT, in this area
                                    // or cross-area for this column, that apply either to the
                                    // whole area (ROWID 0, COLID 0) or to column j; each non-empty
                                    // CdtStr is ANDed on.
                                    sSQLTemp = "isnull(FLDTJFNT,'')='' AND (" + sSQLTemp + ") AND (RelRid=" + relrid + " OR (IsCrossArea=1 AND COLID=" + j + "))";
                                    DataRow[] drSQLTemps = dtColConditions.Select(sSQLTemp);
                                    foreach (DataRow drTempSQL in drSQLTemps)
                                    {
                                        sSQLFldtj = drTempSQL["CdtStr"].ToString();
                                        if (sSQLFldtj != "")
                                        {
                                            //筛选备选表的条件
                                            sSQLFld = sSQLFld + " and (" + paste.TrimTableName(sSQLFldtj) + ")";
                                        }
                                    }

                                    // The old cell for this user, area, row and column is deleted
                                    // before the new value is computed.
                                    sSQL1 = sSQL1 + @"delete from [Daily_RptData" + queryid301 + "] where User_ID='" + userId + "' and relrid='" + relrid + "' and rowid=" + rowId + " and colid='" + j + "'" + Environment.NewLine;

                                    sSQLTemp = "(relrid=" + relrid + " and ROWID=0 AND COLID=0) OR  (relrid=" + relrid + "  AND COLID=" + j + ") OR (relrid=" + relrid + "  AND COLID=" + j + ")";
                                    sSQLTemp = "isnull(FLDTJFNT,'')<>'' and (" + sSQLTemp + ") AND RelRid=" + relrid;
                                    DataRow[] drSQLs = dtColConditions.Select(sSQLTemp);
                                    // When an aggregate definition exists, the first one applies
                                    // FLDTJFNT to isnull(FldCod,0); otherwise the value is the
                                    // count of distinct id values.
                                    if (drSQLs.Length > 0)
                                    {
                                        DataRow statSQL = (DataRow)drSQLs.GetValue(0);
                                        sSQL1 = sSQL1 + "SELECT @val=" + statSQL["FLDTJFNT"] + "(isnull(" + statSQL["FldCod"].ToString() + ",0)) FROM [Daily_TemplateTempTable]";
                                    }
                                    else
                                    {
                                        sSQL1 = sSQL1 + "SELECT @val=COUNT(distinct cast(" + idfld + " as varchar(36))) FROM [Daily_TemplateTempTable]";
                                    }
                                    sSQL1 = sSQL1 + " WHERE " + sSQLFld + Environment.NewLine;
                                    //插入目标表

                                    sSQL1 = sSQL1 + @" if @val>0  insert into [Daily_RptData" + queryid301 + "] (DataID,User_ID,Qid,parmValue, RelRid, Rowid, Colid, Val, v_Type)" +
                                         "values('" + Guid.NewGuid() + "','" + userId + "', '" + qid + "','" + pdata + "'," + relrid + ", " + rowId + ", " + j + ", @val, 0);";
                                }
                            }
                        }
                        // The whole batch for one title row runs in the transaction; sSQL1 is then
                        // reset to its declare line and rowId moves on.
                        command.CommandText = sSQL1;
                        command.ExecuteNonQuery();
                        sSQL1 = "declare @val as int; ";
                        rowId = rowId + 1;
                    }
                    transaction.Commit();
                    form.Ctx.Put("result", sValue);
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    conn.Close();
                    throw ex;
                }
            }
            transaction.Dispose();
            conn.Close();
            return mapping.FindForward("success");
        }
    }
}
