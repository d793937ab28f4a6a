/*
 * Controller actions for a web application built on the ezWeb Action framework. Most Execute
 * methods follow the same path: read request, form-context or session values, build SQL text with
 * the values escaped by SqlText, run it through DataSource, put the results into form.Ctx and
 * return a named forward from the mapping. Several actions read BAP_OP_LOG. Two of them rewrite
 * the stored OP_OLD/OP_NEW text of each row into display HTML before handing the DataTable to the
 * view. LoadDicAction, GetImportRmbDataLogAction and ExcelImportMain also depend on NODE_ID and
 * USER_ID being in the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using NVelocity;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// SQL 文本值转义
    /// </summary>
    internal static class SqlText
    {
        /// <summary>
        /// Escapes a value for use inside a single-quoted SQL literal by doubling every backslash
        /// and every single quote, so O'Neil\x becomes O''Neil\\x. Null is returned as null, and
        /// string concatenation then turns it into an empty literal.
        /// </summary>
        public static string Quote(string value)
        {
            if (value == null)
                return null;
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Removes every character that is not a regex word character (letters, digits and
        /// underscore, Unicode letters included), so the result can be spliced in as a bare table
        /// name. For example, "JB-03; x" becomes "JB03x". Null returns null.
        /// </summary>
        public static string Identifier(string value)
        {
            if (value == null)
                return null;
            return Regex.Replace(value, @"[^\w]", "");
        }
    }

    /// <summary>
    /// 显示简历信息
    /// </summary>
    public class ShowJianliAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personId = request["personId"];
            string resume = "";
            // A missing personId makes Quote return null, and the concatenation then produces an
            // empty literal, so the scalar function is still called.
            string strSql = "select dbo.A17_Jianli('" + SqlText.Quote(personId) + "')";
            DataTable dt = new DataTable();
            dt = DataSource.ExecuteQuery(strSql);
            // Only the first cell of the first row is used. When the query returns no rows, the
            // view receives an empty string.
            if (dt.Rows.Count > 0)
            {
                resume = dt.Rows[0][0].ToString();
            }
            form.Ctx.Put("resume", resume);
            return mapping.FindForward("success");
        }

    }

    /// <summary>
    /// Shows the change log for one unit. It reads the unit name from B01 by B00, then uses
    /// AnalysisLog to reformat the newest A01 log entries whose key value is that unit ID.
    /// </summary>
    public class ShowUpdatePaixuLogAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Calling ToString on the indexer result throws when UnitID or logtype is absent from
            // the request, so both parameters are required.
            string Unit_ID = request["UnitID"].ToString();
            string logtype = request["logtype"].ToString();
            string objname_sql = @"select B0101 from B01 where B00 = '{0}'";
            string objname_strsql = string.Format(objname_sql, SqlText.Quote(Unit_ID));
            string objname = "";
            try
            {
                // Any exception from the lookup or from ToString on its result is rethrown
                // unchanged, so a failed name lookup ends the request before the log is read.
                objname = DataSource.ExecuteScalar(objname_strsql).ToString();
            }
            catch (Exception e)
            {
                throw;
            }
            DataTable Dt_getUpdateLog = null;
            // The table name is fixed to "A01" and the unit ID serves as the key, matching
            // OP_TABLE and OP_PK_VALUE in the log.
            Dt_getUpdateLog = AnalysisLog("A01", Unit_ID, logtype);
            form.Ctx.Put("Dt_getUpdateLog", Dt_getUpdateLog);
            form.Ctx.Put("objName", objname);
            form.Ctx.Put("TemplateName", "集体内排序");
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Loads up to 200 of the newest log rows for one table/key pair and rewrites each row's
        /// OP_OLD and OP_NEW in place; the same DataTable is returned. All exceptions are
        /// swallowed. If the query fails, the result is null. If parsing fails part-way, earlier
        /// rows are left rewritten and later rows keep their raw text.
        /// </summary>
        public DataTable AnalysisLog(string tableName, string Op_key_value, string logtype)
        {
            DataTable dt = null;
            try
            {
                string logtypesql = "";
                // Only the empty string skips the filter. A null logtype is not equal to "", and
                // Quote(null) concatenates as nothing, so null yields the filter log_type=''.
                if (logtype != "")
                {
                    logtypesql = "and log_type='" + SqlText.Quote(logtype) + "'";
                }
                // Placeholder {2} receives the optional filter already built as SQL. The DESC
                // ordering with limit 0, 200 keeps the 200 newest entries.
                string strsql = @"select  OP_PK_VALUE,DATE_FORMAT(LOG_DATE,'%Y-%m-%d %H:%i:%s') AS LOG_DATE,OP_OLD,OP_NEW,USERIP,OP_USER_NAME AS NAME 
                                                    from bap_op_log
                                                    where                                               
                                                    OP_TABLE = '{0}' AND OP_PK_VALUE = '{1}' {2}
                                                    ORDER BY LOG_DATE DESC limit 0, 200";
                string strsqlstr = string.Format(strsql, SqlText.Quote(tableName), SqlText.Quote(Op_key_value), logtypesql);
                dt = DataSource.ExecuteQuery(strsqlstr);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // i holds the row count and ii walks from 0 to i-1.
                    for (int i = dt.Rows.Count, ii = 0; ii <= i - 1; ii++)
                    {
                        // The "女*" replacement runs before any splitting, so the comma it inserts
                        // takes part in the later Split(',') calls.
                        string old = dt.Rows[ii]["OP_OLD"].ToString().Replace("女*", "女,");
                        string news = dt.Rows[ii]["OP_NEW"].ToString().Replace("女*", "女,");
                        // A row with an empty old or new text keeps its raw values.
                        if (old.Length == 0 || news.Length == 0)
                            continue;
                        // Drops the first character of each text and splits the rest on ';' into
                        // segments that are compared position by position.
                        string oldtemp = old.Substring(1, old.Length - 1);
                        string tempnews = news.Substring(1, news.Length - 1);
                        string[] oldstr = oldtemp.Split(';');
                        string[] newstr = tempnews.Split(';');
                        string oldvalue = "";
                        string newvalue = "";


                        // Only positions present in both arrays are compared. Extra segments on
                        // the longer side do not appear in the rebuilt text.
                        for (int k = 0; k < oldstr.Length && k < newstr.Length; k++)
                        {
                            // Each segment must have at least three '|' parts, with a comma in the
                            // second and third; the text after the first comma of each is shown.
                            // For example, "k|n,3|v,Li" yields "3. Li ". A segment without these
                            // parts throws, and the outer catch ends processing.
                            if (oldstr[k] == newstr[k])
                            {
                                oldvalue = oldvalue + oldstr[k].Split('|')[1].Split(',')[1] + ". " + oldstr[k].Split('|')[2].Split(',')[1] + " ";
                                newvalue = newvalue + newstr[k].Split('|')[1].Split(',')[1] + ". " + newstr[k].Split('|')[2].Split(',')[1] + " ";
                            }
                            else
                            {
                                // A segment whose old and new text differ is wrapped in red font
                                // tags in both columns, so the view shows which positions changed.
                                oldvalue = oldvalue + "<font color = red>" + oldstr[k].Split('|')[1].Split(',')[1] + ". " + oldstr[k].Split('|')[2].Split(',')[1] + " </font>";
                                newvalue = newvalue + "<font color = red>" + newstr[k].Split('|')[1].Split(',')[1] + ". " + newstr[k].Split('|')[2].Split(',')[1] + " </font>";
                            }

                        }
                        // The rebuilt HTML overwrites the stored text in the same row, so callers
                        // of AnalysisLog receive display markup rather than the raw log format.
                        dt.Rows[ii]["OP_OLD"] = oldvalue.Replace("女*", "女,");
                        dt.Rows[ii]["OP_NEW"] = newvalue.Replace("女*", "女,");
                    }
                }
            }
            catch (Exception e)
            {
            }

            return dt;
        }

        /// <summary>
        /// Same as the three-argument form with an empty log type, so no log_type filter is added.
        /// </summary>
        public DataTable AnalysisLog(string tableName, string Op_key_value)
        {
            return AnalysisLog(tableName, Op_key_value, "");
        }
    }

    /// <summary>
    /// 简单的测试Action
    /// </summary>
    public class test : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string type = WebCommon.GetContextValue(form, request, "type");

            // The forward name is whatever "type" value WebCommon.GetContextValue finds, so the
            // caller chooses the target view.
            return mapping.FindForward(type);
        }
    }

    /// <summary>
    /// 加载字典
    /// </summary>
    public class LoadDicAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Appending "" turns a missing NODE_ID into an empty string, while USER_ID's ToString
            // throws when the session lacks it.
            string strC = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
            string u_id = System.Web.HttpContext.Current.Session["USER_ID"].ToString();

            // The dictionary code is reduced to word characters because it is spliced unquoted
            // into the SQL below as a table name.
            string dGrp = SqlText.Identifier(WebCommon.GetContextValue(form, request, "code"));
            string addBlank = WebCommon.GetContextValue(form, request, "IsAddBlank");
            string sql = string.Empty;


            // Appending "" turns a missing context value into an empty string before trimming.
            string condition = form.Ctx.Get("condition") + "";
            condition = condition.Trim();
            // A condition longer than two characters is rebuilt to begin with " and ". Whenever
            // "and" occurs anywhere in it (case-sensitive), the first three characters are cut.
            // For example, "and YesPrv=1" becomes " YesPrv=1" and then " and  YesPrv=1  ".
            if (condition.Length > 2)
            {
                if (condition.IndexOf("and") > -1)
                    condition = condition.Substring(3, condition.Length - 3);
                if (!string.IsNullOrEmpty(condition.Trim()))
                    condition = " and " + condition + "  ";

            }
            // JB03 rows are restricted by an inner join with the SQL text returned by
            // UserRight.GetJB03Right, which must expose a dmcod column. The condition is not used
            // in this branch.
            if (dGrp.Equals("JB03"))
            {
                string jb03right = UserRight.GetJB03Right();
                sql = @"SELECT * FROM JB03 
                       inner join ({0}) jr on jr.dmcod= jb03.dmcod
                       ORDER BY JB03.InpFrq ,JB03.DmCod ,JB03.DmCpt";
                sql = string.Format(sql, jb03right);
            }
            else if (dGrp.Equals("BJ015"))
            {
                // BJ015 always returns at most three rows and ignores the condition.
                sql = @"select top 3 * from BJ015 where BJ015.YesPrv=1 ORDER BY BJ015.InpFrq , BJ015.DmCod, BJ015.DmCpt";
            }
            else
            {
                // Any other code is treated as a table with YesPrv, InpFrq, DmCod and DmCpt
                // columns. Up to 1000 rows with YesPrv=1 are returned, further narrowed by the
                // rebuilt condition.
                sql = "select top 1000 * from " + dGrp + " where " + dGrp + ".YesPrv=1 " + condition + " ORDER BY " + dGrp + @".InpFrq , " + dGrp + @".DmCod, " + dGrp + ".DmCpt";

            }
            DataTable codedt = DataSource.ExecuteQuery(sql);
            // The view receives the cleaned code, the result table and the IsAddBlank flag
            // unchanged.
            form.Ctx.Put("Dmgrp", dGrp);
            form.Ctx.Put("codetable", codedt);
            form.Ctx.Put("IsAddBlank", addBlank);
            return mapping.FindForward("success");
        }


    }

    /// <summary>
    /// Lists the change history of one record, identified by A00, from BAP_OP_LOG, joined with the
    /// user name and the table description.
    /// </summary>
    public class ShowRecordInfoAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string strsuccess = "success";
            string specialtype = WebCommon.GetContextValue(form, request, "specialtype");
            // By default only update, add and delete entries are listed. A non-empty specialtype
            // adds one more allowed operation name.
            string expr_a2 = " AND l.OP_NAME IN ( 'update', 'add', 'delete' )";
            if (!string.IsNullOrEmpty(specialtype))
            {
                expr_a2 = " AND l.OP_NAME IN ( 'update', 'add', 'delete'," + "'" + SqlText.Quote(specialtype) + "'" + " )";
            }
            string type = WebCommon.GetContextValue(form, request, "type");
            string a00 = WebCommon.GetContextValue(form, request, "A00");
            string endtime = WebCommon.GetContextValue(form, request, "endtime");
            string begintime = WebCommon.GetContextValue(form, request, "begintime");
            string table = WebCommon.GetContextValue(form, request, "table");
            string personId = WebCommon.GetContextValue(form, request, "personid");
            string whereCondition = "";
            // The date filter is applied only when both bounds are given. Each bound is widened to
            // a whole day, so a day D runs from "D 00:00:00" to "D 23:59:59", and BETWEEN includes
            // both ends.
            if (!String.IsNullOrEmpty(begintime) && !String.IsNullOrEmpty(endtime))
            {
                begintime = begintime + " 00:00:00";
                endtime = endtime + " 23:59:59";
                whereCondition = " AND l.LOG_DATE BETWEEN '" + SqlText.Quote(begintime) + "' AND '" + SqlText.Quote(endtime) + "'";
            }
            // A type of "search" switches the forward to "result"; any other value keeps
            // "success".
            if (type.Equals("search"))
            {
                strsuccess = "result";
            }

            string sql;

            // Placeholder order is {2} for the record key, {0} for the date clause and {1} for the
            // operation clause. The CASE maps each operation name to a label, with '' for unknown
            // names. The ifnull comparison drops entries whose old and new text are equal,
            // treating null as empty.
            sql = @"SELECT  DATE_FORMAT(l.LOG_DATE,'%Y-%m-%d %H:%i:%s') as LOG_DATE,u.NAME ,l.USERIP , CASE l.OP_NAME WHEN 'update' THEN '修改操作' WHEN 'add' THEN '增加操作' WHEN 'delete' THEN '删除操作' WHEN 'rmbword' THEN '导入操作' WHEN 'rmbeditor' THEN '导入操作' ELSE '' END , t.TableDsc, l.LOG_ID, l.OP_TABLE  FROM   BAP_OP_LOG l  LEFT JOIN BAP_USER u ON l.OP_USER_ID = u.User_ID Left join s_InfsetDefine t on t.tblcod = l.OP_TABLE  WHERE    l.OP_PK_VALUE ='{2}' {0} {1}  AND ifnull(OP_OLD,'')!=ifnull(OP_NEW,'') ORDER BY l.LOG_DATE DESC";

            DataTable infotable = DataSource.ExecuteQuery(string.Format(sql, whereCondition, expr_a2, SqlText.Quote(a00)));
            form.Ctx.Put("resultinfo", infotable);

            return mapping.FindForward(strsuccess);
        }

    }

    /// <summary>
    /// Shows one log entry chosen by LOG_ID, with OP_OLD and OP_NEW replaced by HTML lists of the
    /// fields that were added, deleted or changed.
    /// </summary>
    public class ShowRecordDetailAction : Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strsuccess = "success";
            string opid = WebCommon.GetContextValue(form, request, "opid");
            string tabletype = WebCommon.GetContextValue(form, request, "tabletype");
            string sqlSql = @"
                                                    SELECT OP_PK_VALUE, DATE_FORMAT(LOG_DATE,'%Y-%m-%d %H:%i:%s') as LOG_DATE,OP_NAME,OP_OLD,OP_NEW,USERIP
                                                    FROM BAP_OP_LOG 
                                                    WHERE LOG_ID='{0}' 
                                                    ORDER BY LOG_DATE DESC
                                                    limit 0,200;";
            // A query failure is swallowed and leaves log_dt null. The parsing block then skips
            // all work, and the view receives null.
            string log_sql = string.Format(sqlSql, SqlText.Quote(opid));
            DataTable log_dt = null;
            try
            {
                log_dt = DataSource.ExecuteQuery(log_sql);
            }
            catch (Exception e)
            {

            }

            //获取字段信息
            DataTable dtField = new DataTable();

            // dtField holds field code, caption and type. The two hashtables built from it are
            // used later to replace codes with captions and to translate values by type.
            DataColumn dc_FldCod = new DataColumn("FldCod");
            DataColumn dc_FldCpt = new DataColumn("FldCpt");
            DataColumn dc_FldTyp = new DataColumn("FldTyp");

            dtField.Columns.Add(dc_FldCod);
            dtField.Columns.Add(dc_FldCpt);
            dtField.Columns.Add(dc_FldTyp);

            Hashtable ht_FldCod_FldCpt = new Hashtable();

            Hashtable ht_FldCod_FldTyp = new Hashtable();



            try
            {
                // Rows are copied into both maps keyed by FldCod. A duplicate code makes
                // Hashtable.Add throw before either map changes, so the first row for a code wins.
                if (dtField != null && dtField.Rows.Count > 0)
                {
                    for (int ii = dtField.Rows.Count, jj = 0; jj <= ii - 1; jj++)
                    {
                        string FldCod = dtField.Rows[jj]["FldCod"].ToString();
                        string FldCpt = dtField.Rows[jj]["FldCpt"].ToString();
                        string FldTyp = dtField.Rows[jj]["FldTyp"].ToString();
                        try
                        {
                            ht_FldCod_FldCpt.Add(FldCod, FldCpt);
                            ht_FldCod_FldTyp.Add(FldCod, FldTyp);
                        }
                        catch (Exception e)
                        {

                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            try
            {
                if (log_dt != null && log_dt.Rows.Count > 0)
                {

                    for (int i = log_dt.Rows.Count, ii = 0; ii <= i - 1; ii++)
                    {
                        // The stored text has the form key=value&key=value. After '&' becomes ';'
                        // and '=' becomes ',', "A0101=Li&A0104=1" splits into the items A0101→Li
                        // and A0104→1.
                        string old = log_dt.Rows[ii]["OP_OLD"].ToString();
                        string news = log_dt.Rows[ii]["OP_NEW"].ToString();
                        string oldtemp = old.Replace('&', ';').Replace('=', ',');
                        string newstemp = news.Replace('&', ';').Replace('=', ',');
                        string[] oldstr = oldtemp.Split(';');
                        string[] newstr = newstemp.Split(';');
                        List<LogItem> li_Old = new List<LogItem>();
                        List<LogItem> li_New = new List<LogItem>();

                        List<LogItem> li_Old_final = new List<LogItem>();
                        List<LogItem> li_New_final = new List<LogItem>();

                        foreach (string oldVale in oldstr)
                        {
                            if ("" == oldVale.Trim())
                                continue;
                            // A piece without a comma (no '=' in the original) is dropped. Keys
                            // containing "_hidden" are skipped.
                            string[] logItemArry = oldVale.Split(',');
                            if (logItemArry.Length > 1)
                            {
                                LogItem logItemOld = new LogItem();
                                logItemOld.logItemKey = logItemArry[0];
                                //nlog11中有个图片字段，不显示
                                if (logItemOld.logItemKey.IndexOf("_hidden") > -1)
                                    continue;
                                logItemOld.logItemValue = "";
                                // The value is rebuilt from every part after the key, joined with
                                // ','. Because '=' was already turned into ',', a stored value
                                // "a=b,c" comes back as "a,b,c".
                                for (int k = 1; k <= logItemArry.Length - 1; k++)
                                {
                                    logItemOld.logItemValue = logItemOld.logItemValue + logItemArry[k];
                                    if (k == logItemArry.Length - 1)
                                    {
                                        break;
                                    }
                                    logItemOld.logItemValue = logItemOld.logItemValue + ",";
                                }
                                li_Old.Add(logItemOld);
                            }

                        }
                        // Parses the new text the same way as the old text above.
                        foreach (string oldVale in newstr)
                        {
                            if ("" == oldVale.Trim())
                                continue;
                            string[] logItemArry = oldVale.Split(',');
                            if (logItemArry.Length > 1)
                            {
                                LogItem logItemOld = new LogItem();
                                logItemOld.logItemKey = logItemArry[0];
                                //nlog11中有个图片字段，不显示
                                if (logItemOld.logItemKey.IndexOf("_hidden") > -1)
                                    continue;
                                logItemOld.logItemValue = "";
                                for (int k = 1; k <= logItemArry.Length - 1; k++)
                                {
                                    logItemOld.logItemValue = logItemOld.logItemValue + logItemArry[k];
                                    if (k == logItemArry.Length - 1)
                                    {
                                        break;
                                    }
                                    logItemOld.logItemValue = logItemOld.logItemValue + ",";
                                }
                                li_New.Add(logItemOld);
                            }

                        }

                        //根据修改或者增加操作，获取用于显示日志的集合
                        if (li_Old.Count == 0)//新增操作
                        {

                            // In an add entry, new items are listed only when their value is
                            // non-empty and their key, compared case-insensitively, is not table,
                            // pk, pkvalue, personidvalue, a00, fields or recordid.
                            foreach (LogItem li_item in li_New)
                            {
                                if (li_item.logItemValue != "")//非常规排除条件
                                {
                                    if (li_item.logItemKey.ToLower() != "table" && li_item.logItemKey.ToLower() != "pk" && li_item.logItemKey.ToLower() != "pkvalue"
                                        && li_item.logItemKey.ToLower() != "personidvalue" && li_item.logItemKey.ToLower() != "a00" && li_item.logItemKey.ToLower() != "fields"
                                        && li_item.logItemKey.ToLower() != "recordid")
                                    {//常规排除条件
                                        li_New_final.Add(li_item);
                                    }
                                }


                            }
                        }
                        else if (li_New.Count == 0)//删除操作
                        {

                            // A delete entry applies the same value and key exclusions to the old
                            // items.
                            foreach (LogItem li_item in li_Old)
                            {
                                if (li_item.logItemValue != "")//非常规排除条件
                                {
                                    if (li_item.logItemKey.ToLower() != "table" && li_item.logItemKey.ToLower() != "pk" && li_item.logItemKey.ToLower() != "pkvalue"
                                        && li_item.logItemKey.ToLower() != "personidvalue" && li_item.logItemKey.ToLower() != "a00" && li_item.logItemKey.ToLower() != "fields"
                                        && li_item.logItemKey.ToLower() != "recordid")
                                    {//常规排除条件
                                        li_Old_final.Add(li_item);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When both sides have items, each old/new pair with an equal key
                            // (case-sensitive) and a different value is added to both final lists
                            // at the same index, so the two columns line up.
                            foreach (LogItem li_Old_item in li_Old)//获取新旧数据都有的项
                            {
                                foreach (LogItem li_New_item in li_New)
                                {
                                    if (li_Old_item.logItemKey == li_New_item.logItemKey)
                                    {
                                        if (li_Old_item.logItemValue != li_New_item.logItemValue)
                                        {
                                            // The old value is upper-cased and the new value is
                                            // compared as is. So old "true" against new "1" counts
                                            // as unchanged, but old "1" against new "true" does
                                            // not match the "TRUE" test and is listed.
                                            if (li_Old_item.logItemValue.ToUpper() == "TRUE" && li_New_item.logItemValue == "1"
                                                || li_Old_item.logItemValue.ToUpper() == "1" && li_New_item.logItemValue == "TRUE"
                                                || li_Old_item.logItemValue.ToUpper() == "FALSE" && li_New_item.logItemValue == "0"
                                                || li_Old_item.logItemValue.ToUpper() == "0" && li_New_item.logItemValue == "FALSE")
                                            {
                                                continue;
                                            }
                                            //找到内容不一致的项
                                            //排除已经添加过的项
                                            bool isExist = false;
                                            // Only the first differing pair for a key, compared
                                            // case-insensitively, is kept. Later pairs with the
                                            // same key are skipped.
                                            foreach (LogItem li in li_Old_final)
                                            {
                                                if (li.logItemKey.ToUpper() == li_Old_item.logItemKey.ToUpper())
                                                {
                                                    isExist = true;
                                                    break;
                                                }
                                            }
                                            if (isExist)
                                                continue;


                                            li_Old_final.Add(li_Old_item);
                                            li_New_final.Add(li_New_item);
                                        }
                                    }

                                }
                            }
                        }

                        string old_resultstr = "";//转码过的字符串
                        string news_resultstr = "";//转码过的字符串


                        // If either map lookup returns null, ToString throws and the catch keeps
                        // what was already set. The caption is assigned before the type lookup, so
                        // a missing type still shows the caption with the raw value. Only the
                        // value is HTML-encoded, and each item becomes "name：value<BR/>".
                        foreach (LogItem li in li_Old_final)
                        {
                            string keyname = li.logItemKey;
                            string valueResult = li.logItemValue;

                            try
                            {
                                keyname = ht_FldCod_FldCpt[li.logItemKey].ToString();
                                valueResult = TtranslateLogItemValue(valueResult, ht_FldCod_FldTyp[li.logItemKey].ToString());

                            }
                            catch (Exception ex)
                            {
                            }
                            old_resultstr = old_resultstr + keyname + "：" + HttpUtility.HtmlEncode(valueResult) + "<BR/>";
                        }

                        // Renders the new items the same way as the old items.
                        foreach (LogItem li in li_New_final)
                        {
                            string keyname = li.logItemKey;
                            string valueResult = li.logItemValue;

                            try
                            {
                                keyname = ht_FldCod_FldCpt[li.logItemKey].ToString();
                                valueResult = TtranslateLogItemValue(valueResult, ht_FldCod_FldTyp[li.logItemKey].ToString());

                            }
                            catch (Exception ex)
                            {
                            }
                            news_resultstr = news_resultstr + keyname + "：" + HttpUtility.HtmlEncode(valueResult) + "<BR/>";
                        }

                        //self::BJXA0106特殊处理
                        if (news.IndexOf("BJXA0106=") > -1)
                        {
                            news_resultstr += "更新照片 ";
                        }
                        // The rendered HTML overwrites the stored text in the same row before the
                        // table is handed to the view.
                        log_dt.Rows[ii]["OP_OLD"] = old_resultstr;
                        log_dt.Rows[ii]["OP_NEW"] = news_resultstr;

                    }
                }
            }

            catch (Exception e)
            {
            }

            form.Ctx.Put("Dt_getUpdateLog", log_dt);
            return mapping.FindForward(strsuccess);
        }


        /// <summary>
        /// 根据字段类型进行异化
        /// </summary>
        /// <param name="logItemValue"></param>
        /// <param name="fldtyp"></param>
        /// <returns></returns>
        public string TtranslateLogItemValue(string logItemValue, string fldtyp)
        {
            // Only field type "B", in either case, changes the value: "true" (any case) or "1"
            // becomes 是, and "false" (any case) or "0" becomes 否. All other values and types are
            // returned unchanged. A null fldtyp throws, which both callers catch.
            string resultStr = logItemValue;
            if (fldtyp.ToUpper() == "B")//布尔型
            {
                if (resultStr.ToLower() == "true" || resultStr == "1")
                {
                    resultStr = "是";
                }
                else if (resultStr.ToLower() == "false" || resultStr == "0")
                {
                    resultStr = "否";
                }
            }
            return resultStr;

        }

    }

    /// <summary>
    /// 运维管理人员信息导入日志
    /// </summary>
    public class GetImportRmbDataLogAction : Action
    {
        /// <summary>
        /// Feeds a tree of logged operations. It returns either one node per day with an entry
        /// count, or the individual entries for a chosen day or a name search. Only entries by
        /// users who share a group with the current user and belong to the session's node are
        /// shown.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strC = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
            string u_id = System.Web.HttpContext.Current.Session["USER_ID"].ToString();//当前用户的id
            string logTime = WebCommon.GetContextValue(form, request, "logtime");
            string opType = WebCommon.GetContextValue(form, request, "optype");
            string QueryName = WebCommon.GetContextValue(form, request, "QueryName");

            // With no optype given, only "update" entries are listed.
            if (string.IsNullOrEmpty(opType))
                opType = "update";
            // This subquery selects every user who shares any group with the current user. It is
            // formatted first and then inserted whole into IN ({1}), with only the user ID quoted.
            string u_group_sql = "select USER_ID from BAP_USER where GroupID in (select GroupID from BAP_USER where User_ID = '{0}')";
            string strSql = string.Empty;

            //人员名称查询
            if (!string.IsNullOrEmpty(QueryName))
            {
                // A name search takes priority over logtime. It matches A0101 containing the text
                // and ignores the day.
                strSql = @"SELECT OP_PK_VALUE AS ID, CONCAT(A0101 ,',',GB22611.DmCpt ,',',DATE_FORMAT(A0107,'%Y.%m')) as Info,'0' AS HasChildren,'data' AS datatype ,DATE_FORMAT(LOG_DATE,'%Y-%m-%d') AS logdate ,a0101 FROM BAP_OP_LOG inner JOIN A01 ON OP_PK_VALUE = A00 LEFT JOIN GB22611 ON Dmcod = A0104 WHERE OP_NAME = '{0}' and A01.BJXA0109 <> '5' AND A0101 LIKE '%{3}%' AND OP_USER_ID in ({1})  AND NODEID = '{2}' ORDER BY LOG_DATE DESC ";
                strSql = string.Format(strSql, SqlText.Quote(opType), string.Format(u_group_sql, SqlText.Quote(u_id)), SqlText.Quote(strC), SqlText.Quote(QueryName));
            }
            else if (string.IsNullOrEmpty(logTime))
            {
                // Without logtime, one node is returned per day, with HasChildren '1', a fresh
                // UUID as ID and the number of entries that day as childCount.
                strSql = @"SELECT DATE_FORMAT(LOG_DATE,'%Y-%m-%d') AS info,'1' AS HasChildren,UUID() AS ID, 'time' AS datatype ,COUNT(DATE_FORMAT(LOG_DATE,'%Y-%m-%d')) AS childCount FROM BAP_OP_LOG l INNER JOIN A01 a ON l.OP_PK_VALUE = a.A00 WHERE OP_NAME = '{0}' and a.BJXA0109 <> '5' AND OP_USER_ID in ({1}) AND NODEID = '{2}' GROUP BY date(LOG_DATE) ORDER BY date(LOG_DATE) DESC ";
                strSql = string.Format(strSql, SqlText.Quote(opType), string.Format(u_group_sql, SqlText.Quote(u_id)), SqlText.Quote(strC));
            }
            else
            {
                // With logtime, the entries of that day are returned as leaf nodes (HasChildren
                // '0') keyed by OP_PK_VALUE. logtime must use the same yyyy-mm-dd form that
                // DATE_FORMAT produces.
                strSql = @"SELECT OP_PK_VALUE AS ID, CONCAT(A0101 ,',',GB22611.DmCpt ,',',DATE_FORMAT(A0107,'%Y.%m')) as Info,'0' AS HasChildren,'data' AS datatype ,DATE_FORMAT(LOG_DATE,'%Y-%m-%d') AS logdate ,a0101 FROM BAP_OP_LOG inner JOIN A01 ON OP_PK_VALUE = A00 LEFT JOIN GB22611 ON Dmcod = A0104 WHERE OP_NAME = '{0}' and A01.BJXA0109 <> '5' AND DATE_FORMAT(LOG_DATE,'%Y-%m-%d') = '{3}' AND OP_USER_ID in ({1})  AND NODEID = '{2}' ORDER BY LOG_DATE DESC ";
                strSql = string.Format(strSql, SqlText.Quote(opType), string.Format(u_group_sql, SqlText.Quote(u_id)), SqlText.Quote(strC), SqlText.Quote(logTime));
            }

            // Each DataRow is added as is to an ArrayList that the view iterates as tree nodes.
            IList nodes = new System.Collections.ArrayList();
            DataTable ictable = DataSource.ExecuteQuery(strSql);
            for (int i = 0; i < ictable.Rows.Count; i++)
            {
                nodes.Add(ictable.Rows[i]);
            }
            form.Ctx.Put("message", "");
            form.Ctx.Put("nodeID", strC);
            form.Ctx.Put("nodes", nodes);
            form.Ctx.Put("isshow", "false");
            // The view also receives an empty message, the node ID, isshow "false" and a new
            // DataSource instance.
            form.Ctx.Put("dataSource", new DataSource());
            return mapping.FindForward("success");
        }
    }

    /// <summary>
    /// 导入日志
    /// </summary>
    public class ExcelImportMain : Action
    {
        /// <summary>
        /// Uses the same three query modes as GetImportRmbDataLogAction, but defaults to operation
        /// name "Add" and does not put nodeID into the context.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strC = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
            string u_id = System.Web.HttpContext.Current.Session["USER_ID"].ToString();//当前用户的id
            string logTime = WebCommon.GetContextValue(form, request, "logtime");
            string opType = WebCommon.GetContextValue(form, request, "optype");
            string QueryName = WebCommon.GetContextValue(form, request, "QueryName");

            if (string.IsNullOrEmpty(opType))
                opType = "Add";
            string u_group_sql = "select USER_ID from BAP_USER where GroupID in (select GroupID from BAP_USER where User_ID = '{0}')";
            string strSql = string.Empty;

            //人员名称查询
            if (!string.IsNullOrEmpty(QueryName))
            {
                strSql = @"SELECT OP_PK_VALUE AS ID, CONCAT(A0101 ,',',GB22611.DmCpt ,',',DATE_FORMAT(A0107,'%Y.%m')) as Info,'0' AS HasChildren,'data' AS datatype ,DATE_FORMAT(LOG_DATE,'%Y-%m-%d') AS logdate ,a0101 FROM BAP_OP_LOG inner JOIN A01 ON OP_PK_VALUE = A00 LEFT JOIN GB22611 ON Dmcod = A0104 WHERE OP_NAME = '{0}' and A01.BJXA0109 <> '5' AND A0101 LIKE '%{3}%' AND OP_USER_ID in ({1})  AND NODEID = '{2}' ORDER BY LOG_DATE DESC ";
                strSql = string.Format(strSql, SqlText.Quote(opType), string.Format(u_group_sql, SqlText.Quote(u_id)), SqlText.Quote(strC), SqlText.Quote(QueryName));
            }
            else if (string.IsNullOrEmpty(logTime))
            {
                strSql = @"SELECT DATE_FORMAT(LOG_DATE,'%Y-%m-%d') AS info,'1' AS HasChildren,UUID() AS ID, 'time' AS datatype ,COUNT(DATE_FORMAT(LOG_DATE,'%Y-%m-%d')) AS childCount FROM BAP_OP_LOG l INNER JOIN A01 a ON l.OP_PK_VALUE = a.A00 WHERE OP_NAME = '{0}' and a.BJXA0109 <> '5' AND OP_USER_ID in ({1}) AND NODEID = '{2}' GROUP BY date(LOG_DATE) ORDER BY date(LOG_DATE) DESC ";
                strSql = string.Format(strSql, SqlText.Quote(opType), string.Format(u_group_sql, SqlText.Quote(u_id)), SqlText.Quote(strC));
            }
            else
            {
                strSql = @"SELECT OP_PK_VALUE AS ID, CONCAT(A0101 ,',',GB22611.DmCpt ,',',DATE_FORMAT(A0107,'%Y.%m')) as Info,'0' AS HasChildren,'data' AS datatype ,DATE_FORMAT(LOG_DATE,'%Y-%m-%d') AS logdate ,a0101 FROM BAP_OP_LOG inner JOIN A01 ON OP_PK_VALUE = A00 LEFT JOIN GB22611 ON Dmcod = A0104 WHERE OP_NAME = '{0}' and A01.BJXA0109 <> '5' AND DATE_FORMAT(LOG_DATE,'%Y-%m-%d') = '{3}' AND OP_USER_ID in ({1})  AND NODEID = '{2}' ORDER BY LOG_DATE DESC ";
                strSql = string.Format(strSql, SqlText.Quote(opType), string.Format(u_group_sql, SqlText.Quote(u_id)), SqlText.Quote(strC), SqlText.Quote(logTime));
            }

            IList nodes = new System.Collections.ArrayList();
            DataTable ictable = DataSource.ExecuteQuery(strSql);
            for (int i = 0; i < ictable.Rows.Count; i++)
            {
                nodes.Add(ictable.Rows[i]);
            }
            form.Ctx.Put("message", "");
            form.Ctx.Put("nodes", nodes);
            form.Ctx.Put("isshow", "false");
            form.Ctx.Put("dataSource", new DataSource());
            return mapping.FindForward("success");
        }
    }

}
