/*
 * Holds one audit-log record for a data change and fills in the operator details from the current
 * request. The constructor takes the new and old data, the table, the operation and the key. It
 * then copies the system, user, user-name and node ids from session state and the client address
 * from GetIP. IevLog.DataModify accepts either these separate values or a finished record.
 */
using System;

namespace SolraDex.ezWeb.Log
{
    public class DataEntity
    {
        private string _logId;
        /// <summary>
        /// The timestamp is fixed when the record is created, not when it is written, and is stored
        /// as year-month-day text with 24-hour time.
        /// </summary>
        private string _logDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        private string _logType = "";
        private string _opUserId;

        private string _opNAME = "";
        private string _opType = "";
        private string _opTable = "";
        private string _opPkValue = "";

        private string _opUserName = "";

        private string _opOld = "";
        private string _opNew = "";
        private string _opDiff = "";


        private string _opClass = "";
        private string _systemid = "";
        private string _userIp = "";
        private string _nodeId;

        /// <summary>
        /// Needs HttpContext.Current with a session, because reading Session through a null current
        /// context throws NullReferenceException. Appending an empty string turns missing session
        /// entries into empty strings instead of null.
        /// </summary>
        public DataEntity(string dataNew, string dataOld, string optable, DataOpType opname, string pkvalue)
        {

            OP_NEW = dataNew;
            OP_OLD = dataOld;
            OP_TABLE = optable;
            // Stores the enum member's name, not its number, so DataOpType.update is recorded as
            // the text update.
            OP_NAME = opname.ToString();
            OP_PK_VALUE = pkvalue;
            SYSTEMID = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
            OP_USER_ID = System.Web.HttpContext.Current.Session["USER_ID"] + "";
            OP_USER_NAME = System.Web.HttpContext.Current.Session["USER_NAME"] + "";
            NODEID = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
            USERIP = GetIP();
        }

        public string LOG_ID
        {
            get { return _logId; }
            set { _logId = value; }
        }

        public string LOG_DATE
        {
            get { return _logDate; }
            set { _logDate = value; }
        }

        public string LOG_TYPE
        {
            get { return _logType; }
            set { _logType = value; }
        }

        public string OP_NAME
        {
            get { return _opNAME; }
            set { _opNAME = value; }
        }
        public string OP_TYPE
        {
            get { return _opType; }
            set { _opType = value; }
        }

        public string OP_TABLE
        {
            get { return _opTable; }
            set { _opTable = value; }
        }

        public string OP_PK_VALUE
        {
            get { return _opPkValue; }
            set { _opPkValue = value; }
        }

        public string OP_USER_ID
        {
            get { return _opUserId; }
            set { _opUserId = value; }
        }
        public string OP_USER_NAME
        {
            get { return _opUserName; }
            set { _opUserName = value; }
        }

        public string OP_OLD
        {
            get { return _opOld; }
            set { _opOld = value; }
        }
        public string OP_NEW
        {
            get { return _opNew; }
            set { _opNew = value; }
        }
        public string OP_DIFF
        {
            get { return _opDiff; }
            set { _opDiff = value; }
        }


        public string OP_CLASS
        {
            get { return _opClass; }
            set { _opClass = value; }
        }
        public string SYSTEMID
        {
            get { return _systemid; }
            set { _systemid = value; }
        }
        public string USERIP
        {
            get { return _userIp; }
            set { _userIp = value; }
        }

        public string NODEID
        {
            get { return _nodeId; }
            set { _nodeId = value; }
        }

        /// <summary>
        /// Takes the first non-empty source in this order: the X-Forwarded-For header, REMOTE_ADDR,
        /// then UserHostAddress, and falls back to 0.0.0.0. The forwarded header is returned as
        /// sent, so it may hold several comma-separated addresses.
        /// </summary>
        public static string GetIP()
        {
            string result = String.Empty;

            result = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (result == null || result == String.Empty) {
                result = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
            }

            if (result == null || result == String.Empty) {
                result = System.Web.HttpContext.Current.Request.UserHostAddress;
            }

            if (result == null || result == String.Empty) {
                return "0.0.0.0";
            }

            return result;
        }
    }

    /// <summary>
    /// Members after delete continue the numbering, so Add is 4 and Update is 5. Because OP_NAME
    /// records the name, members that differ only in case are logged differently.
    /// </summary>
    public enum DataOpType
    {
        add = 1,
        update = 2,
        delete = 3,
        // The names callers pass (the audit log writes the name, so each keeps its own value).
        Add, Update, Delete, Modify, modify, UPDATE, DeleteData, 插入, 增加, INSERT, Insert, DELETE, DEL, Del, MOD, MODIFY, Alter, Create, E, Normal, CommonAdd, CommonEdit
    }
    /// <summary>
    /// INFO continues the numbering at 3, and the member after it gets 4.
    /// </summary>
    public enum SecurityType
    {
        VALIDATE = 1,
        ACCESS = 2,
        // The names callers pass.
        INFO, 登录处理

    }
}
