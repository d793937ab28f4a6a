/*
 * Reads and writes reminder notifications and per-user notify settings by building SQL text with
 * escaped values and running it through DataSource's static helpers. ReminderNotify reads the
 * current user's active notifications and writes a ReminderNotifyItem as an insert-or-update for
 * each recipient. It also loads the display, query and authority templates tied to a reminder ID,
 * which ConnectAllSQL combines for one reminder. ReminderExecuteToNotify implements
 * IReminderExecuteAble and reads the DBUpdateDate constant.
 */
using SolraDex.BAP.Util;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace SolraDex.Reminder.Data
{
    /// <summary>
    /// 提醒消息
    /// </summary>
    public class ReminderNotify
    {
        /// <summary>
        /// 查询用户是否有提醒消息
        /// </summary>
        /// <returns></returns>
        public static bool IsHaveNotify(string UserID)
        {
            return false;
        }

        /// <summary>
        /// 根据用户ID获得所有提醒消息
        /// </summary>
        public static DataTable getAllUsefulNotify(string UserID)
        {
            // The node comes from the NODE_ID session value, so this needs a current HTTP context;
            // string.Concat turns a missing value into an empty string.
            string NodeID = string.Concat(HttpContext.Current.Session["NODE_ID"]);
            string sql;
            DataTable dt;
            // A notification is returned only when it belongs to the user and has state 1. Its
            // reminder must be switched on (isonuse=1) for this node, and the user must be linked
            // to it in bap_user_reminder_r. The database's current date must lie between begintime
            // and endtime, where a null endtime means no end.
            sql = "select rn.NotifyID,rn.ReminderID,rn.UserID, rn.NotifyText,rn.ProcessUrl,rn.BeginTime,rn.EndTime,rn.state from rmd_notify rn "
               + " inner join Rmd_Reminder on rn.reminderid=Rmd_Reminder.reminderid "
               + " inner join rmd_reminder_setting on rn.ReminderID=rmd_reminder_setting.reminderid and rmd_reminder_setting.isonuse=1 "
               + " and rmd_reminder_setting.nodeid='" + DataSource.EscapeSql(NodeID) + "' "
               + " inner join bap_user_reminder_r bur on bur.userid = '" + DataSource.EscapeSql(UserID) + "' and bur.reminderid = rn.reminderid "
               + " where rn.userid='" + DataSource.EscapeSql(UserID) + "'"
               + "and state=1 "
               + " and begintime <=dbo.GetCurDate() and(rn.endtime>=dbo.GetCurDate() or rn.endtime is null)";

            dt = DataSource.ExecuteQuery(sql);
            return dt;
        }

        /// <summary>
        /// 根据消息对象引用写入消息
        /// </summary>
        /// <param name="notifyItem"></param>
        public static void WriteNotify(ReminderNotifyItem notifyItem)
        {
            string sql = "";
            string sqlRetval = "";

            string reminderIDStr = "";
            string beginTimeStr = "";
            string endTimeStr = "";

            int _int_ItemType = 0;

            /**首先检查是否已经有了这个reminder,如果有的话修改,如果没有就增加.
             * 这样可以防止多次拒绝,引起的重复写入问题
             * 但是在原有的逻辑中遇到需要清除历史的,就会丢失
             */
            reminderIDStr = notifyItem.ReminderID == "" ? "null" : "'" + DataSource.EscapeSql(notifyItem.ReminderID) + "'";
            // As with the reminder ID above, an empty begin time falls back to the database's
            // current date via dbo.GetCurDate() and an empty end time to null; other values are
            // escaped and quoted.
            beginTimeStr = notifyItem.BeginTime == "" ? "dbo.GetCurDate()" : "'" + DataSource.EscapeSql(notifyItem.BeginTime) + "'";
            endTimeStr = notifyItem.EndTime == "" ? "null" : "'" + DataSource.EscapeSql(notifyItem.EndTime) + "'";

            // ItemType.Normal is stored as EventType 0 and every other item type as 1.
            _int_ItemType = notifyItem.ItemType.ToString() == ItemType.Normal.ToString() ? 0 : 1;

            // One template keyed on UserID and ReminderID. When no matching row exists, it inserts
            // one with a fresh newid(), the EventType and state 1. Otherwise it updates only
            // NotifyText, Begintime and Endtime, leaving ProcessUrl, EventType and state as they
            // were. $userid$ is filled in per recipient below.
            sql = "if not exists(select * from rmd_notify where UserID = '$userid$' and ReminderID="+reminderIDStr+") "
                + " insert into Rmd_Notify (NotifyID,UserID,ReminderID,NotifyText,ProcessUrl,Begintime,Endtime,EventType,state)"
                + " values (newid(),'$userid$'," + reminderIDStr + ",'" + DataSource.EscapeSql(notifyItem.NotifyText) + "','" + DataSource.EscapeSql(notifyItem.ProcessUrl) + "'," + beginTimeStr + "," + endTimeStr + "," + _int_ItemType + ",1)"
                + " else"
                + " update Rmd_Notify set NotifyText='" + DataSource.EscapeSql(notifyItem.NotifyText) + "',Begintime=" + beginTimeStr + ",Endtime=" + endTimeStr
                + " where UserID = '$userid$' and ReminderID="+reminderIDStr;     
            
            // The template is copied once per non-empty user ID and the copies are joined into one
            // batch sent in a single call; a null UserIDs list throws here, before the try block.
            foreach (String userid in notifyItem.UserIDs)
            {
                if (userid != "")
                {
                    sqlRetval += sql.Replace("$userid$", DataSource.EscapeSql(userid));
                }
            }
            // Any failure while running the batch is swallowed, including the error for an empty
            // batch when every user ID is blank, so the caller gets no sign that nothing was
            // written.
            try
            {
                DataSource.ExecuteNonQuery(sqlRetval);
            }
            catch 
            { 
            }           
        }

        /// <summary>
        /// 得到Operator的提示方式
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public static NotifyType getNotifyTypeByUserID(string userid)
        {
            return NotifyType.POPUP;
        }
        /// <summary>
        /// 更改提示方式
        /// </summary>
        /// <param name="status"></param>
        /// <param name="UserID"></param>
        public void WriteNotifyStatus(string status, string UserID)
        {
            string sql;
            // Only updates an existing Notify row for the user; when the user has none, nothing is
            // written and no error is raised.
            sql = "update bap_UserConfig set configValue='" + DataSource.EscapeSql(status) + "' where UserID='" + DataSource.EscapeSql(UserID) + "' and ConfigKey='Notify'";
            DataSource.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 提示方式
        /// </summary>
        /// <param name="UserID"></param>
        public string GetNotifyStatus(string UserID)
        {
            string sql = "select configvalue from bap_userconfig where UserID='" + DataSource.EscapeSql(UserID) + "' and ConfigKey='Notify'";

            // If the user has no 'Notify' row, ExecuteScalar returns null and an empty string is returned.
            String str = Convert.ToString(DataSource.ExecuteScalar(sql));
            return str;
        }
        /// <summary>
        /// 返回显示提醒消息表
        /// </summary>
        /// <param name="ReminderID"></param>
        /// <returns></returns>
        public DataTable GetDisplayTemplate(string ReminderID)
        {
            DataTable DisplayDT = new DataTable();
            string SQLDisplayTemplate = "select sqlselect,sqljoin,isnull(sqlwhere,'') as sqlwhere,isnull(sqlorderby,'') as sqlorderby,MainTable,GroupID from bap_query_Display_template ";
            // The subquery is compared with =, so more than one rmd_reminder_display row for the
            // reminder makes SQL Server raise an error, which ExecuteQuery rethrows as
            // ApplicationException; no display row gives an empty table.
            SQLDisplayTemplate += "where displaytemplateid=(select displayid from rmd_reminder_display where ReminderID='" + DataSource.EscapeSql(ReminderID) + "')";
            DisplayDT = DataSource.ExecuteQuery(SQLDisplayTemplate);
            return DisplayDT;
        }

        /// <summary>
        /// 返回Template
        /// </summary>
        /// <param name="ReminderID"></param>
        /// <returns></returns>
        public DataTable GetTemplate(string ReminderID)
        {
            DataTable TemplateDT = new DataTable();
            string SQLTemplate = "select TemplateID,MainTable,MainField,JoinSQL,WhereSQL,GroupID from bap_query_template ";
            // Same lookup pattern as GetDisplayTemplate, going through Rmd_Reminder_Query_r to
            // bap_query_template.
            SQLTemplate += "where templateid=(select templateid from Rmd_Reminder_Query_r where ReminderID='" + DataSource.EscapeSql(ReminderID) + "')";
            TemplateDT = DataSource.ExecuteQuery(SQLTemplate);
            return TemplateDT;
        }

        /// <summary>
        /// 显示提醒内容
        /// </summary>
        /// <param name="ReminderID"></param>
        /// <returns></returns>
        public DataTable GetDisplayColumns(string ReminderID)
        {
            DataTable ColumnsDT = new DataTable();
            string SQLColumns = "select * From BAP_QUERY_DISPLAY_COLUMNS where IsVisible=0 and displaytemplateid=";
            // Takes only columns with IsVisible=0, in PIndex order.
            SQLColumns += "(select displayid from rmd_reminder_display where ReminderID='" + DataSource.EscapeSql(ReminderID) + "') order by PIndex";
            ColumnsDT = DataSource.ExecuteQuery(SQLColumns);
            return ColumnsDT;
        }

        public string GetPersonAuthoritySQL(string NodeID, string UserID, string ReminderID)
        {
            string Retval = "";
            // The authority row's SQL column holds query text whose $NodeID and $UserID markers
            // are replaced by the escaped arguments; with no authority row the result is an empty
            // string.
            string SQLAuthority = "select * from S_Authority where AuthID=(select AuthID from Rmd_Authotity_Reminder_R where ReminderID='" + DataSource.EscapeSql(ReminderID) + "')";
            DataTable AuthorityDT = DataSource.ExecuteQuery(SQLAuthority);
            if (AuthorityDT.Rows.Count > 0)
            {
                Retval = AuthorityDT.Rows[0]["SQL"].ToString();
                Retval = Retval.Replace("$NodeID", DataSource.EscapeSql(NodeID));
                Retval = Retval.Replace("$UserID", DataSource.EscapeSql(UserID));

            }
            return Retval;
        }


        /// <summary>
        /// 功能字段拼接SQL自动统计
        /// </summary>
        /// <param name="NodeID"></param>
        /// <param name="UserID"></param>
        /// <param name="ReminderID"></param>
        /// <returns></returns>
        public DataTable ConnectAllSQL(string NodeID, string UserID, string ReminderID)
        {
            string RetSQL = "";
            //1.查询ReminderID找到相关display
            DataTable displaydt = GetDisplayTemplate(ReminderID);
            DataTable templatedt = GetTemplate(ReminderID);
            string strAuthority = GetPersonAuthoritySQL(NodeID, UserID, ReminderID);
            // Row 0 of both the display and the template table is read without a check, so a
            // reminder missing either row throws IndexOutOfRangeException.
            RetSQL = displaydt.Rows[0]["sqlselect"].ToString() + displaydt.Rows[0]["sqljoin"].ToString();
            // The authority subquery is joined in, aliased roletable, only when
            // GetPersonAuthoritySQL returned text.
            if ((strAuthority ?? "") != "")
            {
                //有权限
                RetSQL = RetSQL + "inner join (" + strAuthority + ") roletable on roletable." + displaydt.Rows[0]["GroupID"].ToString() + "00 =";
                RetSQL = RetSQL + displaydt.Rows[0]["MainTable"].ToString() + "." + displaydt.Rows[0]["MainField"].ToString();
            }
            RetSQL = RetSQL + "inner join (" + templatedt.Rows[0]["MainTable"].ToString() + "." + templatedt.Rows[0]["MainField"].ToString();
            RetSQL = RetSQL + ") as col1 from" + templatedt.Rows[0]["MainTable"].ToString() + templatedt.Rows[0]["sqljoin"].ToString();
            // A non-empty where fragment that does not already contain the word where, in any
            // letter case, gets "where " put in front; otherwise it is appended as it is.
            if (templatedt.Rows[0]["sqlwhere"].ToString() != "" && templatedt.Rows[0]["sqlwhere"].ToString().ToLower().IndexOf("where") < 0)
            {
                RetSQL = RetSQL + "where " + templatedt.Rows[0]["sqlwhere"].ToString();
            }
            else
            {
                RetSQL += templatedt.Rows[0]["sqlwhere"].ToString();
            }
            // The result is the display-template table read at the start from GetDisplayTemplate.
            return displaydt;
        }

        /// <summary>
        /// 返回列名
        /// </summary>
        /// <param name="Reminder"></param>
        /// <returns></returns>
        public DataTable GetColumns(string Reminder)
        {

            DataTable dtReturn = new DataTable();
            return dtReturn;
        }

        /// <summary>
        /// 取得所有数据
        /// </summary>
        /// <param name="NodeID"></param>
        /// <param name="UserID"></param>
        /// <param name="ReminderID"></param>
        /// <returns></returns>
        public DataTable GetAllData(String NodeID, String UserID, String ReminderID)
        {
            DataTable dtReturn = new DataTable();
            return dtReturn;
        }
    }

    class ReminderExecuteToNotify : IReminderExecuteAble
    {
        #region IReminderExecuteAble 成员
        /// <summary>
        /// 引擎执行
        /// </summary>
        /// <param name="rc">引擎执行上下文</param>
        void IReminderExecuteAble.Execute(ReminderContex rc)
        {
            string content = "";
            content = "insert into Rmd_Notify()";
        }
        #endregion
        #region IReminderExecuteAble 成员

        /// <summary>
        /// 得到执行结果
        /// </summary>
        /// <param name="tr">引擎执行上下文</param>
        /// <returns>执行结果</returns>
        public DataTable GetExecuteResult(ReminderContex tr)
        {
            // The context argument is not used; the result is the s_constant rows whose CName is
            // DBUpdateDate.
            string sql = "select CValue from s_constant where CName='DBUpdateDate'";
            DataTable dt = new DataTable();
            dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        #endregion
    }
}
