/*
 * Serves the log viewing page. It reads the log kind from the request and loads that kind's rows,
 * from the database or from the error log file. It can narrow them further using other request
 * fields, then puts the DataTable into the template context as "dt" along with "logType".
 * GetLogByType applies the StartTime/EndTime bounds in SQL. GetFilterLogData then applies them
 * again in memory on a DataView, together with user, operation, key, table and text filters.
 * LogOpt calls these two static methods in the same order for backup and clearing, so changing
 * either one also changes what is exported and deleted.
 */
using System;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using ActionMapping = SolraDex.ezWeb.Action.ActionMapping;
using ActionForward = SolraDex.ezWeb.Action.ActionForward;
using ActionForm = SolraDex.ezWeb.Action.ActionForm;
using HttpRequest = System.Web.HttpRequest;
using HttpResponse = System.Web.HttpResponse;


using NVelocity.Context;
using SolraDex.BAP.Util.DB;
using System.Data;


namespace SolraDex.DBLog.Web
{
    public class FilterLog : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string TableName = request["TableName"] ?? "";
            string OptType = request["OptType"] ?? "";
            if (TableName != "")
            {
                // Upper-casing makes the IsAuditLog comparison and the switch in GetLogByType
                // case-insensitive, so "bap_op_log" and "BAP_OP_LOG" behave the same.
                TableName = TableName.ToUpper();
            }
            // Any non-empty IsAuditLog value turns the operation log into the audit view. That
            // view reads the same BAP_OP_LOG table but keeps only the two system ids the normal
            // view excludes. Other table names pass through unchanged, and the template receives
            // AUDITDATALOG as logType.
            if (!string.IsNullOrEmpty(request["IsAuditLog"]))
            {
                if (TableName == "BAP_OP_LOG")
                {
                    TableName = "AUDITDATALOG";
                }
            }
            DataTable dt = GetLogByType(request, TableName);
            // "reload" shows the rows with only the SQL date bounds applied. Any other OptType,
            // including none, also runs the in-memory filters, which keep only two columns when a
            // query text is given.
            if (OptType == "reload")
            {
                form.Ctx.Put("dt", dt);
            }
            else
            {
                form.Ctx.Put("dt", GetFilterLogData(request, dt));
            }
            form.Ctx.Put("logType", TableName);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// 系统管理员查看各系统日志
        /// </summary>
        /// <param name="TableName">日志表名</param>
        public static DataTable GetLogByTable(string TableName)
        {
            // Unfiltered variant of GetLogByType. It returns every row of the named kind, newest
            // first, and nullable text columns come back as empty strings through isnull. A null
            // TableName throws at ToUpper.
            string SQL = "";

            DataTable dt = new DataTable();
            // An unknown name falls to default and returns the new DataTable with no columns and
            // no rows. ERROR_LOG is read from the log file rather than the database.
            switch (TableName.ToUpper())
            {
                case "BAP_OP_LOG":
                    SQL = @"select LOG_ID,LOG_DATE as LOG_DATE,isnull(LOG_TYPE,'')LOG_TYPE, isnull(OP_NAME,'')OP_NAME,isnull(OP_TYPE,'')OP_TYPE,isnull(OP_TABLE,'')OP_TABLE, isnull(BAP_OP_LOG.OP_PK_VALUE,'')OP_PK_VALUE,isnull(description,'')description,isnull(Convert(nvarchar(50),OP_USER_ID),'')OP_USER_ID,isnull(OP_USER_NAME,'')OP_USER_NAME, replace(replace(isnull(OP_OLD,''),char(10),''),char(13),'')as OP_OLD,replace(replace(isnull(OP_NEW,''),char(10),''),char(13),'') as OP_NEW,isnull(OP_DIFF,'')OP_DIFF,isnull(OP_CLASS,'')OP_CLASS, isnull(Convert(nvarchar(50),SYSTEMID),'')SYSTEMID,isnull(USERIP,'')USERIP from BAP_OP_LOG  left join OP_PK_VALUE_Description on BAP_OP_LOG.OP_PK_VALUE=OP_PK_VALUE_Description.OP_PK_VALUE  order by LOG_DATE Desc";
                    dt = DataSource.ExecuteQuery(SQL);
                    break;
                case "BAP_USERACCESS_LOG":
                    SQL = @"select LOG_ID,LOG_DATE as LOG_DATE,isnull(OP_TYPE,'')OP_TYPE,isnull(Convert(nvarchar(50),jb_systemid.systemname),'')SYSTEMID, isnull(OP_CLASS,'')OP_CLASS,isnull(ACCESSVALUE,'')ACCESSVALUE,isnull(Convert(nvarchar(50),OP_USER_ID),'')OP_USER_ID, isnull(bap_user.NAME,'')OP_USER_NAME,isnull(Convert(nvarchar(50),s_function.functionname),'')ACCESSFUNCTIONID ,isnull(USERIP,'')USERIP from BAP_USERACCESS_LOG    left join bap_user on BAP_USERACCESS_LOG.OP_USER_ID=bap_user.user_id    left join jb_systemid on BAP_USERACCESS_LOG.systemid=jb_systemid.systemid    left join s_function on BAP_USERACCESS_LOG.ACCESSFUNCTIONID=s_function.functionid  order by LOG_DATE Desc";
                    dt = DataSource.ExecuteQuery(SQL);
                    break;
                case "ERROR_LOG":
                    dt = GetErrorLog.GetAllErrorLog();
                    break;
                default:
                    break;
            }
            return dt;

        }
        /// <summary>
        /// 拼装SQL查询
        /// </summary>
        /// <param name="request"></param>
        /// <param name="LogType">日志类型</param>
        public static DataTable GetLogByType(HttpRequest request, string LogType)
        {
            #region Sql拼装
            string SQL = "";
            DataTable dt = new DataTable();
            string stTime = "";
            string endTime = "";
            string sustTime = string.Empty;
            string suendTime = string.Empty;
            string sWhere = string.Empty;
            string sAWhere = string.Empty;
            // Each bound is request text inserted into a SQL string literal, with single quotes
            // doubled so the value stays inside its literal. The database compares it against
            // Log_Date.
            if ((request["StartTime"] ?? "") != "")
            {
                sustTime = request["StartTime"].ToString();

                stTime = "Log_Date>='" + sustTime.Replace("'", "''") + "'";
            }
            if ((request["EndTime"] ?? "") != "")
            {
                suendTime = request["EndTime"].ToString();

                endTime = "Log_Date<='" + suendTime.Replace("'", "''") + "'";
            }

            // Two forms are built because the op-log queries already have a where clause and need
            // the " and ..." form, while the access-log query has none and needs "where ...".
            // Example: only StartTime "A" gives sWhere "where Log_Date>='A'" and sAWhere " and
            // Log_Date>='A'". With no bounds both stay empty and no date restriction applies.
            if (stTime == "" && endTime != "")
            {
                sWhere = "where " + endTime;
                sAWhere = " and " + endTime;
            }
            else if (stTime != "" && endTime == "")
            {
                sWhere = "where " + stTime;
                sAWhere = " and " + stTime;
            }
            else if (stTime != "" && endTime != "")
            {
                sWhere = "where " + stTime + " and " + endTime;
                sAWhere = " and " + stTime + " and " + endTime;
            }
            #endregion

            switch (LogType.ToUpper())
            {
                // The normal operation log excludes the two listed system ids. isnull(systemid,'')
                // turns a null systemid into '', which is not in the list, so those rows are kept
                // instead of being dropped by NOT IN. The s_InfsetDefine join adds a tablename
                // column holding the table description.
                case "BAP_OP_LOG":
                    SQL = @"select sin.TableDsc as tablename, LOG_ID,LOG_DATE as LOG_DATE,isnull(LOG_TYPE,'')LOG_TYPE, isnull(OP_NAME,'')OP_NAME,isnull(OP_TYPE,'')OP_TYPE,isnull(OP_TABLE,'')OP_TABLE, isnull(BAP_OP_LOG.OP_PK_VALUE,'')OP_PK_VALUE,isnull(description,'')description,isnull(Convert(nvarchar(50),OP_USER_ID),'')OP_USER_ID,isnull(OP_USER_NAME,'')OP_USER_NAME, replace(replace(isnull(OP_OLD,''),char(10),''),char(13),'')as OP_OLD,replace(replace(isnull(OP_NEW,''),char(10),''),char(13),'') as OP_NEW,isnull(OP_DIFF,'')OP_DIFF,isnull(OP_CLASS,'')OP_CLASS, isnull(Convert(nvarchar(50),SYSTEMID),'')SYSTEMID,isnull(USERIP,'')USERIP from BAP_OP_LOG  left join OP_PK_VALUE_Description on BAP_OP_LOG.OP_PK_VALUE=OP_PK_VALUE_Description.OP_PK_VALUE   left join s_InfsetDefine sin on sin.TblCod =BAP_OP_LOG.OP_TABLE where isnull(systemid,'') not in('4011','4012')  " + sAWhere + " order by LOG_DATE Desc";
                    dt = DataSource.ExecuteQuery(SQL);
                    break;
                case "AUDITDATALOG":
                    // The audit view has the same columns as the operation log minus tablename,
                    // and keeps only rows whose systemid is one of the two ids. Rows with a null
                    // systemid never appear here.
                    SQL = @"select LOG_ID,LOG_DATE as LOG_DATE,isnull(LOG_TYPE,'')LOG_TYPE, isnull(OP_NAME,'')OP_NAME,isnull(OP_TYPE,'')OP_TYPE,isnull(OP_TABLE,'')OP_TABLE, isnull(BAP_OP_LOG.OP_PK_VALUE,'')OP_PK_VALUE,isnull(description,'')description,isnull(Convert(nvarchar(50),OP_USER_ID),'')OP_USER_ID,isnull(OP_USER_NAME,'')OP_USER_NAME, replace(replace(isnull(OP_OLD,''),char(10),''),char(13),'')as OP_OLD,replace(replace(isnull(OP_NEW,''),char(10),''),char(13),'') as OP_NEW,isnull(OP_DIFF,'')OP_DIFF,isnull(OP_CLASS,'')OP_CLASS, isnull(Convert(nvarchar(50),SYSTEMID),'')SYSTEMID,isnull(USERIP,'')USERIP from BAP_OP_LOG  left join OP_PK_VALUE_Description on BAP_OP_LOG.OP_PK_VALUE=OP_PK_VALUE_Description.OP_PK_VALUE  where systemid in('4011','4012') " + sAWhere + " order by LOG_DATE Desc";
                    dt = DataSource.ExecuteQuery(SQL);
                    break;
                case "BAP_USERACCESS_LOG":
                    // User, system and function names are resolved through left joins, so access
                    // rows without a match keep empty strings. The SYSTEMID column here holds the
                    // system name, not the id.
                    SQL = @"select  LOG_ID,LOG_DATE as LOG_DATE,isnull(OP_TYPE,'')OP_TYPE,isnull(Convert(nvarchar(50),jb_systemid.systemname),'')SYSTEMID, isnull(OP_CLASS,'')OP_CLASS,isnull(ACCESSVALUE,'')ACCESSVALUE,isnull(Convert(nvarchar(50),OP_USER_ID),'')OP_USER_ID, isnull(bap_user.NAME,'')OP_USER_NAME,isnull(Convert(nvarchar(50),s_function.functionname),'')ACCESSFUNCTIONID ,isnull(USERIP,'')USERIP from BAP_USERACCESS_LOG    left join bap_user on BAP_USERACCESS_LOG.OP_USER_ID=bap_user.user_id    left join jb_systemid on BAP_USERACCESS_LOG.systemid=jb_systemid.systemid    left join s_function on BAP_USERACCESS_LOG.ACCESSFUNCTIONID=s_function.functionid " + sWhere + " order by LOG_DATE Desc";
                    dt = DataSource.ExecuteQuery(SQL);
                    break;
                case "ERROR_LOG":
                    // The error log ignores the date bounds at this stage. They only take effect
                    // later, in GetFilterLogData, against its string Log_Date column.
                    dt = GetErrorLog.GetAllErrorLog();
                    break;
                default:
                    break;
            }
            return dt;
        }
        /// <summary>
        /// Each non-empty request field appends one clause to dv.RowFilter, joined with " and ", so
        /// a row must match every given field. Values go into the filter expression as given. A
        /// filter on a column the table lacks makes RowFilter throw, and only the query branch
        /// catches that.
        /// </summary>
        public static DataTable GetFilterLogData(HttpRequest request, DataTable SrcDT)
        {
            string OP_USER_NAME = "";
            string OP_NAME = "";
            string BeginTime = "";
            string EndTime = "";
            string OP_PK_VALUE = "";
            string OP_Table = "";
            string querystr = "";
            string BHQ = "";
            // A new DataView starts with an empty RowFilter, so the first clause used becomes the
            // whole filter.
            DataView dv = new DataView(SrcDT);
            if ((request["OP_USER_NAME"] ?? "") != "")
            {
                OP_USER_NAME = request["OP_USER_NAME"].ToString();
                BHQ = "OP_USER_NAME='" + OP_USER_NAME + "'";
                if (dv.RowFilter != "")
                {
                    BHQ = dv.RowFilter + " and " + BHQ;
                }
                dv.RowFilter = BHQ;
            }
            if ((request["OP_NAME"] ?? "") != "")
            {
                OP_NAME = request["OP_NAME"].ToString();
                BHQ = "OP_NAME='" + OP_NAME + "'";
                if (dv.RowFilter != "")
                {
                    BHQ = dv.RowFilter + " and " + BHQ;
                }
                dv.RowFilter = BHQ;
            }
            // The same StartTime/EndTime bounds that GetLogByType used in SQL are applied again
            // here. For ERROR_LOG this is the only place they apply, compared against its string
            // Log_Date column.
            if ((request["StartTime"] ?? "") != "")
            {
                BeginTime = request["StartTime"].ToString();
                BHQ = "Log_Date>='" + BeginTime + "'";
                if (dv.RowFilter != "")
                {
                    BHQ = dv.RowFilter + " and " + BHQ;
                }
                dv.RowFilter = BHQ;
            }
            if ((request["EndTime"] ?? "") != "")
            {
                EndTime = request["EndTime"].ToString();

                BHQ = "Log_Date<='" + EndTime + "'";
                if (dv.RowFilter != "")
                {
                    BHQ = dv.RowFilter + " and " + BHQ;
                }
                dv.RowFilter = BHQ;
            }
            if ((request["OP_PK_VALUE"] ?? "") != "")
            {
                OP_PK_VALUE = request["OP_PK_VALUE"].ToString();

                BHQ = "OP_PK_VALUE='" + OP_PK_VALUE + "'";
                if (dv.RowFilter != "")
                {
                    BHQ = dv.RowFilter + " and " + BHQ;
                }
                dv.RowFilter = BHQ;
            }
            if ((request["OP_Table"] ?? "") != "")
            {
                OP_Table = request["OP_Table"].ToString();

                BHQ = "OP_Table='" + OP_Table + "'";
                if (dv.RowFilter != "")
                {
                    BHQ = dv.RowFilter + " and " + BHQ;
                }
                dv.RowFilter = BHQ;
            }
            // The query text matches description with like '%...%'. The result holds only distinct
            // (OP_PK_VALUE, description) pairs, so every other column, including LOG_ID, is
            // dropped from what the caller gets.
            if ((request["query"] ?? "") != "")
            {
                querystr = request["query"].ToString();
                #region 多词汇查询
                BHQ = "description like '%" + querystr + "%'";
                if (dv.RowFilter != "")
                {
                    BHQ = dv.RowFilter + " and " + BHQ;
                }
                // Tables without a description or OP_PK_VALUE column, such as the access or error
                // log, make this throw. The catch returns an empty DataTable with no columns.
                try
                {
                    dv.RowFilter = BHQ;
                    return dv.ToTable(true, "OP_PK_VALUE", "description");
                }
                catch
                {
                    return new DataTable();
                }
                #endregion
            }
            else { return dv.ToTable(); }




        }
    }
}
