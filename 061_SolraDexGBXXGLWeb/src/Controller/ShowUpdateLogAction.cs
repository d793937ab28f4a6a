/*
 * Builds the change history for the records tied to one A00 or B00 value in one table. It reads up
 * to 200 update, add and delete entries from BAP_OP_LOG and turns each entry's stored old and new
 * field lists into HTML text. The result is put in the context as Dt_getUpdateLog. Before
 * querying, it chooses the key column and source table that link log entries to that value, using
 * s_InfsetDefine and the fixed list in ShifouDuoxinxiji. s_FieldsDefine supplies captions that
 * replace field codes. Every database or parsing error is swallowed, so the page may receive a
 * null or partly rewritten table.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using NVelocity.Context;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;


namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// Holds one key/value pair parsed from a log entry's OP_OLD or OP_NEW text; a value that
    /// itself contained commas is rejoined with ',' during parsing.
    /// </summary>
    public class LogItem
    {
        public string logItemKey;
        public string logItemValue;
    }

    public class ShowUpdateLogAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            string tblCod = "";
            if (request["tblCod"] != null)
            {
                tblCod = request["TblCod"].ToString();
            }

            string A00 = "";
            if (request["A00"] != null)
            {
                A00 = request["A00"].ToString();
            }

            string B00 = "";
            if (request["B00"] != null)
            {
                B00 = request["B00"].ToString();
            }

            // A type of "1" switches the filter from A00 to B00, and for single-record tables it
            // switches the source from A01 to B01; any other value, including none, means A00.
            string type = "";
            if (request["type"] != null)
            {
                type = request["type"].ToString();
            }

            // 首先判断该表是否单信息集
            string tblCodSql = tblCod.Replace("'", "''");
            string sql_singlerecord = @" SELECT IsSingleRecord FROM s_InfsetDefine WHERE TblCod = '{0}' ";
            string sql_singlerecord2 = string.Format(sql_singlerecord, tblCodSql);
            // singleRecord stays empty if the query or its ToString throws, and that sends control
            // to the else branch below.
            string singleRecord = "";
            try
            {
                singleRecord = DataSource.ExecuteScalar(sql_singlerecord2).ToString();
            }
            catch (Exception e) { }

            #region 构造查询sql
            string pk = "";
            // The default source is the requested table itself, bracket-quoted with ']' doubled
            // and keyed by RecordID; only the last else branch keeps this default.
            string tbl = "[" + tblCod.Replace("]", "]]") + "]";

            // The scalar's text is compared with "True", which is the string form of a true
            // boolean value.
            if ("True" == singleRecord)
            {
                // 对于单信息集，查询主表（a01/b01）日志
                pk = "A00";
                tbl = "A01";
                if ("1" == type)
                {
                    pk = "B00";
                    tbl = "B01";
                }
            }
            else
            {
                // Listed tables match OP_PK_VALUE against A01.A00. Other tables match it against
                // the RecordID of their own rows that carry this A00 or B00.
                if (ShifouDuoxinxiji(tblCod))
                {
                    pk = "A00";
                    tbl = "A01";
                }
                else
                {
                    pk = "RecordID";
                }
            }

            string where = "A00 = '" + A00.Replace("'", "''") + "'";
            if ("1" == type)
            {
                where = "B00 = '" + B00.Replace("'", "''") + "'";
            }

            // The placeholders are: {0} the escaped table code, {1} the key column, {2} the filter
            // and {3} the source table. The key is converted to NVARCHAR(36) so that it compares
            // with OP_PK_VALUE as text. Example: a table in the fixed list that is not
            // single-record, with type "0" and A00 "x", gives OP_PK_VALUE IN (SELECT
            // CONVERT(NVARCHAR(36),A00) FROM A01 WHERE A00 = 'x').
            string sql = @"
                                                    SELECT TOP 200 OP_PK_VALUE,CONVERT(VARCHAR(100),LOG_DATE,20) AS LOG_DATE,OP_NAME,OP_OLD,OP_NEW,USERIP,BAP_USER.NAME 
                                                    FROM BAP_OP_LOG 
                                                    INNER JOIN BAP_USER ON BAP_OP_LOG.OP_USER_ID=BAP_USER.[User_ID] 
                                                    WHERE OP_TABLE='{0}' 
                                                    AND OP_PK_VALUE IN (SELECT CONVERT(NVARCHAR(36),{1}) FROM {3} WHERE {2}) 
                                                    AND (OP_NAME = 'update' or OP_NAME = 'add' or OP_NAME = 'delete') 
                                                    ORDER BY LOG_DATE DESC 
                                                ";
            string sqlstr = string.Format(sql, tblCodSql, pk, where, tbl);
            DataTable dt_getUpdateLog = null;

            try
            {
                // On failure dt_getUpdateLog stays null; the rewrite step below checks for null
                // and the null table is still put in the context.
                dt_getUpdateLog = DataSource.ExecuteQuery(sqlstr);
            }
            catch (Exception ee) { }
            #endregion

            #region sql取集合
            // Only non-primary fields of this table are read; their captions replace the field
            // codes when the log is rendered.
            string sql2 = @" SELECT FldCod,FldCpt FROM s_FieldsDefine WHERE ISNULL(IsPrim,0) <> 1  and tblcod='{0}' ORDER BY Tblcod,FldCod ";
            string sqlstr2 = string.Format(sql2, tblCodSql);
            DataTable metaDt = null;
            try
            {
                metaDt = DataSource.ExecuteQuery(sqlstr2);
            }
            catch (Exception ee2) { }

            // Maps a field code to its caption. For a duplicate FldCod the first caption wins,
            // because Add throws and the inner catch ignores the error.
            Hashtable dic_FK_FC = new Hashtable();
            try
            {
                if (metaDt != null && metaDt.Rows.Count > 0)
                {
                    for (int i = 0, j = metaDt.Rows.Count; i <= j - 1; i++)
                    {
                        string key = metaDt.Rows[i]["FldCod"].ToString();
                        string value = metaDt.Rows[i]["FldCpt"].ToString();
                        try
                        {
                            dic_FK_FC.Add(key, value);
                        }
                        catch (Exception ee5) { }
                    }
                }
            }
            catch (Exception ee3) { }
            #endregion

            // 重组返回的日志
            try
            {
                if (dt_getUpdateLog != null && dt_getUpdateLog.Rows.Count > 0)
                {
                    for (int i = 0, j = dt_getUpdateLog.Rows.Count; i <= j - 1; i++)
                    {
                        // Each log text is treated as key=value pairs joined by '&'. '&' becomes
                        // ';' and '=' becomes ',', so "k1=a&k2=b" splits into "k1,a" and "k2,b".
                        string OP_OLD = dt_getUpdateLog.Rows[i]["OP_OLD"].ToString();
                        string OP_NEW = dt_getUpdateLog.Rows[i]["OP_NEW"].ToString();

                        string OP_OLD_Temp = OP_OLD.Replace('&', ';').Replace('=', ',');
                        string OP_NEW_Temp = OP_NEW.Replace('&', ';').Replace('=', ',');

                        string[] OP_OLD_Set = OP_OLD_Temp.Split(';');
                        string[] OP_NEW_Set = OP_NEW_Temp.Split(';');

                        List<LogItem> OP_OLD_List = new List<LogItem>();
                        List<LogItem> OP_NEW_List = new List<LogItem>();

                        List<LogItem> OP_OLD_List2 = new List<LogItem>();
                        List<LogItem> OP_NEW_List2 = new List<LogItem>();

                        foreach (string OP_OLD_Array in OP_OLD_Set)
                        {
                            if ("" == OP_OLD_Array.Trim())
                            {
                                continue;
                            }

                            // Pieces without a comma are dropped. A value holding commas or '='
                            // splits further and is rejoined with ',' below, so "k,a,b" gives key
                            // k and value "a,b".
                            string[] Item = OP_OLD_Array.Split(',');
                            if (Item.Length > 1)
                            {
                                LogItem newLogItem = new LogItem();
                                newLogItem.logItemKey = Item[0];
                                // Keys containing "_hidden" are skipped and never shown.
                                if (newLogItem.logItemKey.IndexOf("_hidden") > -1)
                                {
                                    continue;
                                }

                                newLogItem.logItemValue = "";
                                for (int k = 1; k <= Item.Length - 1; k++)
                                {
                                    newLogItem.logItemValue += Item[k];
                                    if (k == Item.Length - 1)
                                    {
                                        break;
                                    }
                                    newLogItem.logItemValue += ",";
                                }

                                OP_OLD_List.Add(newLogItem);
                            }
                        }

                        // The new side is parsed exactly like the old side.
                        foreach (string OP_NEW_Array in OP_NEW_Set)
                        {
                            if ("" == OP_NEW_Array.Trim())
                            {
                                continue;
                            }

                            string[] Item = OP_NEW_Array.Split(',');
                            if (Item.Length > 1)
                            {
                                LogItem newLogItem = new LogItem();
                                newLogItem.logItemKey = Item[0];
                                if (newLogItem.logItemKey.IndexOf("_hidden") > -1)
                                {
                                    continue;
                                }
                                newLogItem.logItemValue = "";
                                for (int k = 1; k <= Item.Length - 1; k++)
                                {
                                    newLogItem.logItemValue += Item[k];
                                    if (k == Item.Length - 1)
                                    {
                                        break;
                                    }
                                    newLogItem.logItemValue += ",";
                                }

                                OP_NEW_List.Add(newLogItem);
                            }
                        }

                        // With no old pairs, every non-empty new value is kept except the keys
                        // table, pk, pkvalue, personidvalue, a00, fields and recordid, which are
                        // compared ignoring case.
                        if (OP_OLD_List.Count == 0)
                        {
                            foreach (LogItem item_new in OP_NEW_List)
                            {
                                if (item_new.logItemValue != "")
                                {
                                    if (item_new.logItemKey.ToLower() != "table" && item_new.logItemKey.ToLower() != "pk" && item_new.logItemKey.ToLower() != "pkvalue"
                                                && item_new.logItemKey.ToLower() != "personidvalue"
                                                && item_new.logItemKey.ToLower() != "a00"
                                                && item_new.logItemKey.ToLower() != "fields"
                                                && item_new.logItemKey.ToLower() != "recordid")
                                    {
                                        OP_NEW_List2.Add(item_new);
                                    }
                                }
                            }
                        }
                        else if (OP_NEW_List.Count == 0)
                        {
                            foreach (LogItem item_old in OP_OLD_List)
                            {
                                if (item_old.logItemValue != "")
                                {
                                    if (item_old.logItemKey.ToLower() != "table" && item_old.logItemKey.ToLower() != "pk" && item_old.logItemKey.ToLower() != "pkvalue"
                                                && item_old.logItemKey.ToLower() != "personidvalue"
                                                && item_old.logItemKey.ToLower() != "a00"
                                                && item_old.logItemKey.ToLower() != "fields"
                                                && item_old.logItemKey.ToLower() != "recordid")
                                    {
                                        OP_OLD_List2.Add(item_old);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When both sides are present, only keys found on both sides with
                            // different values are kept, and they are added to both result lists
                            // in the same order. Keys here match case-sensitively, and a key on
                            // only one side is not shown.
                            foreach (LogItem item_old in OP_OLD_List)
                            {
                                foreach (LogItem item_new in OP_NEW_List)
                                {
                                    if (item_old.logItemKey == item_new.logItemKey)
                                    {
                                        // key 相等
                                        if (item_old.logItemValue != item_new.logItemValue)
                                        {
                                            // True/1 and False/0 pairs count as no change. Only
                                            // the old value is upper-cased, so the new value must
                                            // be exactly "1", "0", "TRUE" or "FALSE"; e.g. old
                                            // "True" with new "1" is skipped.
                                            if ((item_old.logItemValue.ToUpper() == "TRUE" && item_new.logItemValue == "1")
                                                  || (item_old.logItemValue.ToUpper() == "1" && item_new.logItemValue == "TRUE")
                                                  || (item_old.logItemValue.ToUpper() == "FALSE" && item_new.logItemValue == "0")
                                                  || (item_old.logItemValue.ToUpper() == "0" && item_new.logItemValue == "FALSE")
                                                  )
                                            {
                                                // 针对这两种情况，不做记录
                                                continue;
                                            }

                                            // A key already kept, compared ignoring case, is not
                                            // added again, so a key repeated in the log is shown
                                            // once.
                                            bool existed = false;
                                            foreach (LogItem temp in OP_OLD_List2)
                                            {
                                                if (temp.logItemKey.ToUpper() == item_old.logItemKey.ToUpper())
                                                {
                                                    existed = true;
                                                    break;
                                                }
                                            }

                                            if (existed)
                                            {
                                                continue;
                                            }

                                            // key 相等 但value 不相等
                                            OP_OLD_List2.Add(item_old);
                                            OP_NEW_List2.Add(item_new);
                                        }
                                    }
                                }
                            }
                        }

                        // The old-side list is rendered into newValue and written to OP_OLD, and
                        // the new-side list into oldValue and written to OP_NEW. Each line is
                        // "caption：value<BR/>" with both parts HTML-encoded.
                        string newValue = "";
                        string oldValue = "";

                        foreach (LogItem item_new in OP_OLD_List2)
                        {
                            string key = item_new.logItemKey;
                            try
                            {
                                // With no caption, the raw field code is used: a missing Hashtable
                                // key returns null, ToString throws, and the catch ignores it.
                                key = dic_FK_FC[item_new.logItemKey].ToString();
                            }
                            catch (Exception ee4) { }
                            newValue += System.Web.HttpUtility.HtmlEncode(key) + "：" + System.Web.HttpUtility.HtmlEncode(item_new.logItemValue) + "<BR/>";
                        }

                        foreach (LogItem item_old in OP_NEW_List2)
                        {
                            string key = item_old.logItemKey;
                            try
                            {
                                key = dic_FK_FC[item_old.logItemKey].ToString();
                            }
                            catch (Exception ee4) { }
                            oldValue += System.Web.HttpUtility.HtmlEncode(key) + "：" + System.Web.HttpUtility.HtmlEncode(item_old.logItemValue) + "<BR/>";
                        }

                        // A fixed note is added to the new-side text whenever the raw OP_NEW
                        // contains the BJXA0106 key, even if that pair was filtered out above.
                        if (OP_NEW.IndexOf("BJXA0106=") > -1)
                        {
                            oldValue += "更新照片 ";
                        }
                        // Rows are rewritten in place. Because the try block wraps the whole loop,
                        // an exception in one row leaves that row and the later rows in their raw
                        // form.
                        dt_getUpdateLog.Rows[i]["OP_OLD"] = newValue;
                        dt_getUpdateLog.Rows[i]["OP_NEW"] = oldValue;
                    }

                }
            }
            catch (Exception e) { }

            form.Ctx.Put("Dt_getUpdateLog", dt_getUpdateLog);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Returns true only for the exact, case-sensitive table codes listed; the list is rebuilt
        /// on every call.
        /// </summary>
        private bool ShifouDuoxinxiji(string tblCod)
        {
            List<string> duoxinxiji = new List<string>();
            duoxinxiji.Add("A36");
            duoxinxiji.Add("A02");

            duoxinxiji.Add("BJJA60");
            duoxinxiji.Add("A05");
            duoxinxiji.Add("A06");
            duoxinxiji.Add("BJJA08");
            duoxinxiji.Add("A14Z2");
            duoxinxiji.Add("A14Z3");
            duoxinxiji.Add("A15");
            duoxinxiji.Add("A11");
            duoxinxiji.Add("A37");
            duoxinxiji.Add("BJJA23");
            duoxinxiji.Add("A23Z3");
            duoxinxiji.Add("BJJA62");
            duoxinxiji.Add("A32");
            duoxinxiji.Add("A29");
            duoxinxiji.Add("A30");
            duoxinxiji.Add("A49");
            duoxinxiji.Add("BJJA47");
            duoxinxiji.Add("A10");
            duoxinxiji.Add("A12");
            duoxinxiji.Add("BJJA61");
            duoxinxiji.Add("BJJA42");
            duoxinxiji.Add("A50");
            duoxinxiji.Add("BJJA55");
            duoxinxiji.Add("BJJA59");

            duoxinxiji.Add("E07");
            duoxinxiji.Add("E08");

            duoxinxiji.Add("BJJA16");

            if (duoxinxiji.Contains(tblCod))
                return true;
            else
            {
                return false;
            }
        }
    }

}
