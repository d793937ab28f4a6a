using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using SolraDex.BAP.Util;

// The reminder engine the reminder pages call (021 ReminderDispatchAction, ReminderGetContextAction)
// and 002's own ReminderNotify/ReminderNotifyItem name. A reminder (Rmd_Reminder) selects its records
// through a query template (Rmd_Reminder_Query_r -> BAP_QUERY_TEMPLATE) and may show them through a
// display template (rmd_reminder_display -> BAP_QUERY_DISPLAY_TEMPLATE / BAP_QUERY_DISPLAY_COLUMNS). It
// is switched on per node (rmd_reminder_setting) and given to users (bap_user_reminder_r); running it
// writes one notice per user and reminder (Rmd_Notify) while it finds records.
namespace SolraDex.Reminder.Data
{
    /// <summary>How a user is told of notices.</summary>
    public enum NotifyType { POPUP }

    /// <summary>Kind of a notice (Rmd_Notify.EventType 0 for Normal).</summary>
    public enum ItemType { Normal }

    /// <summary>A step the engine can run for a reminder.</summary>
    public interface IReminderExecuteAble
    {
        void Execute(ReminderContex rc);
        DataTable GetExecuteResult(ReminderContex rc);
    }

    /// <summary>What a reminder is: its system, its display template and columns, and its SQL.</summary>
    public class ReminderContex
    {
        internal static DataTable Query(string sql, params object[] values)
        {
            SqlParameter[] ps = new SqlParameter[values.Length];
            for (int i = 0; i < values.Length; i++) ps[i] = new SqlParameter("@p" + i, values[i]);
            return SqlHelper.ExecuteDataset(ConfigurationManager.AppSettings["DBConStr"], CommandType.Text, sql, ps).Tables[0];
        }

        public string GetSystemID(string reminderID)
        {
            DataTable dt = Query("select SystemID from Rmd_Reminder where ReminderID = @p0", reminderID);
            return dt.Rows.Count > 0 ? dt.Rows[0][0] + "" : "";
        }

        /// <summary>The reminder's display template (with KeyCount), or no row.</summary>
        public DataTable GetQueryView(string reminderID)
        {
            return Query("select d.* from BAP_QUERY_DISPLAY_TEMPLATE d inner join rmd_reminder_display r on r.DisplayID = d.DisplayTemplateID where r.ReminderID = @p0", reminderID);
        }

        /// <summary>The visible columns of the reminder's display template, in order.</summary>
        public DataTable GetQueryViewColumn(string reminderID)
        {
            return Query("select c.* from BAP_QUERY_DISPLAY_COLUMNS c inner join rmd_reminder_display r on r.DisplayID = c.DisplayTemplateID where r.ReminderID = @p0 and c.IsVisible = 0 order by c.PIndex", reminderID);
        }

        /// <summary>
        /// The reminder's SQL, with @NodeID and @UserID left for the caller: the template's key query
        /// ("select MainTable.MainField from MainTable JoinSQL where WhereSQL"); with a display template,
        /// its "SqlSelect SqlJoin" over the rows whose MainTable.GroupID00 the key query gives.
        /// </summary>
        public string GetSqlAll(string reminderID)
        {
            DataTable t = Query("select t.MainTable, t.MainField, t.JoinSQL, t.WhereSQL from BAP_QUERY_TEMPLATE t inner join Rmd_Reminder_Query_r r on r.TemplateID = t.TemplateID where r.ReminderID = @p0", reminderID);
            if (t.Rows.Count == 0) throw new ApplicationException("提醒 " + reminderID + " 没有查询模板");
            DataRow k = t.Rows[0];
            string where = k["WhereSQL"] + "";
            if (where.Trim() != "" && where.ToLower().IndexOf("where") < 0) where = "where " + where;
            string sql = "select " + k["MainTable"] + "." + k["MainField"] + " from " + k["MainTable"] + " " + k["JoinSQL"] + " " + where;
            DataTable v = GetQueryView(reminderID);
            if (v.Rows.Count == 0) return sql;
            DataRow d = v.Rows[0];
            string view = d["SqlSelect"] + " " + d["SqlJoin"] + " where " + d["MainTable"] + "." + d["GroupID"] + "00 in (" + sql + ")";
            if ((d["SqlWhere"] + "").Trim() != "") view += " and (" + d["SqlWhere"] + ")";
            if ((d["SqlOrderBy"] + "").Trim() != "") view += " order by " + d["SqlOrderBy"];
            return view;
        }
    }

    /// <summary>Runs the reminders switched on for users and turns what they find into notices.</summary>
    public class Reminder
    {
        /// <summary>Users given at least one reminder that is switched on somewhere (column UserID).</summary>
        public DataTable GetUsefulUserIDs()
        {
            return ReminderContex.Query("select distinct u.UserID from bap_user_reminder_r u inner join rmd_reminder_setting s on s.ReminderID = u.ReminderID and s.IsOnUse = 1");
        }

        /// <summary>
        /// Runs each of the user's reminders for each node it is on at: records found give the user a
        /// notice "name: n" that opens the reminder's list; none found takes the notice away.
        /// </summary>
        public void ExecuteReminderByUserID(string userID)
        {
            ReminderContex rc = new ReminderContex();
            DataTable rs = ReminderContex.Query("select s.ReminderID, s.NodeID, r.ReminderName from rmd_reminder_setting s inner join Rmd_Reminder r on r.ReminderID = s.ReminderID"
                + " inner join bap_user_reminder_r u on u.ReminderID = s.ReminderID where s.IsOnUse = 1 and u.UserID = @p0", userID);
            foreach (DataRow r in rs.Rows)
            {
                string id = r["ReminderID"] + "";
                string sql = rc.GetSqlAll(id).Replace("@NodeID", "'" + (r["NodeID"] + "").Replace("'", "''") + "'")
                    .Replace("@UserID", "'" + userID.Replace("'", "''") + "'");
                int found = DataSource.ExecuteQuery(sql).Rows.Count;
                if (found > 0)
                    ReminderNotify.WriteNotify(new ReminderNotifyItem(r["ReminderName"] + "：" + found, new List<string> { userID }, id,
                        "/reminder/ReminderGetContextAction.do?ReminderID=" + id));
                else
                    SqlHelper.ExecuteNonQuery(ConfigurationManager.AppSettings["DBConStr"], CommandType.Text, "delete from Rmd_Notify where UserID = @p0 and ReminderID = @p1",
                        new SqlParameter("@p0", userID), new SqlParameter("@p1", id));
            }
        }
    }
}
