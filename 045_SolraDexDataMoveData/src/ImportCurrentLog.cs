/*
 * Limits how many package imports run at once by keeping one row per package in
 * DataMoveCurrentLog, stamped with its last active time. InsertCurrentLog adds or refreshes a
 * package's row, UpdataCurrentLog refreshes its time, and DeleteCurrentLog removes it.
 * AllowImporting first purges stale rows, then compares the number of recently active rows with a
 * limit. The limit and both time spans come from s_Constant, with built-in defaults when no value
 * is found.
 */
using System;

//程序并发控制
namespace SolraDex.DataMove.Data
{
    public class ImportCurrentLog
    {
        /// <summary>
        /// 在导入表中插入信息
        /// </summary>
        /// <param name="PackageName">导入包名字</param>
        /// <param name="NodeID">登录节点</param>
        /// <param name="UserId">使用者Id</param>
        /// <param name="ImportTime">当前导入时间</param>
        public static void InsertCurrentLog(string PackageName, string NodeID, string UserId, DateTime ImportTime)
        {
            string sql = "";
            // Upserts on PackageName. A new package gets a row whose VALUES follow the table's
            // column order, while an existing row only has its ImportTime refreshed and keeps its
            // earlier NodeID and UserId.
            sql = " IF NOT EXISTS(SELECT * FROM DataMoveCurrentLog WHERE PackageName='{0}')\r\n                        BEGIN \r\n\t                        INSERT INTO DataMoveCurrentLog VALUES('{1}', '{2}', '{3}', '{4}')\r\n                        END ELSE BEGIN\r\n\t                        UPDATE DataMoveCurrentLog SET ImportTime = '{5}' WHERE PackageName='{6}'\r\n                        END ";
            // ImportTime is written in DateTime's default current-culture text, which the database
            // must be able to parse. Every other argument has its single quotes doubled.
            sql = String.Format(sql, EscapeSql(PackageName), EscapeSql(PackageName), EscapeSql(NodeID), EscapeSql(UserId), ImportTime, ImportTime, EscapeSql(PackageName));
            try
            {
                DataSource.ExecuteNonQuery(sql);
            }
            catch 
            { }
        }
        /// <summary>
        /// 更新当前时间
        /// </summary>
        /// <param name="PackageName"></param>
        /// <param name="ImportTime"></param>
        public static void UpdataCurrentLog(string PackageName, DateTime ImportTime)
        {
            string sql = "";
            sql = " UPDATE DataMoveCurrentLog SET ImportTime = '{0}' WHERE PackageName = '{1}' ";
            sql = String.Format(sql, ImportTime, EscapeSql(PackageName));
            try
            {
                DataSource.ExecuteNonQuery(sql);
            }
            catch 
            { }
        }
        /// <summary>
        /// 删除该信息
        /// </summary>
        /// <param name="PackageName"></param>
        public static void DeleteCurrentLog(string PackageName)
        {
            string sql = "";
            sql = " DELETE FROM DataMoveCurrentLog WHERE PackageName = '{0}' ";
            sql = String.Format(sql, EscapeSql(PackageName));
            try
            {
                DataSource.ExecuteNonQuery(sql);
            }
            catch 
            { }
        }
        /// <summary>
        /// 返回是否允许使用程序
        /// </summary>
        /// <returns></returns>
        public static bool AllowImporting()
        {
            bool flag = false;
            int maxNum = 0;
            int defaultValue_maxNum = 10;//默认的当前最大使用人数
            // Stale rows are purged first so they drop out of the count below.
            ClearTheOldRecords();
            string iniSql = " SELECT CValue FROM s_Constant WHERE CName = 'currentImportUserNum_max' ";
            string valueStr = "";
            try
            {
                // A null or DBNull result plus "" gives empty text, which selects the default of
                // 10. Text that is not an integer makes Convert.ToInt32 throw out of this method.
                valueStr = DataSource.ExecuteScalar(iniSql) + "";
            }
            catch 
            { }
            if ( valueStr != "")
            {
                maxNum = Convert.ToInt32(valueStr);
            }
            else
            {
                maxNum = defaultValue_maxNum;
            }
            // Taken together, the three checks allow importing only when active rows are fewer
            // than the limit. With a limit of 10, 9 active rows allow it, while 10 or more refuse
            // it.
            int importUsers = CurrentImportUserNum();
            if (importUsers > maxNum)
            {
                flag = false;
            }
    
            if ( importUsers == maxNum)
            {
                flag = false;
            }
            if ( importUsers < maxNum)
            {
                flag = true;
            }
            return flag;
        }
        /// <summary>
        /// 当前使用者人数
        /// </summary>
        /// <returns></returns>
        public static int CurrentImportUserNum()
        {
            int cnum = 0;
            int dvalue = 0;//更新时间向前推的分钟数
            int defaultValue = 20;
            DateTime now = DateTime.Now;
            string sql = "";
            sql = " SELECT CValue FROM s_Constant WHERE CName = 'timeAsImporting_minutes' ";
            string dvalueCon = "";
            try
            {
                dvalueCon = DataSource.ExecuteScalar(sql) + "";
            }
            catch 
            { }
            if (dvalueCon != "")
            {
                dvalue = Convert.ToInt32(dvalueCon);
            }
            else
            {
                dvalue = defaultValue;
            }
            // Counts rows refreshed within the last dvalue minutes. With the default of 20 at
            // 10:30, rows with ImportTime from 10:10 to 10:30 count, and later timestamps do not.
            DateTime sTime = now.AddMinutes(-1 * dvalue);
            DateTime eTime = now;
            sql = " SELECT COUNT(*) FROM DataMoveCurrentLog WHERE ImportTime >= '{0}' AND ImportTime <= '{1}' ";
            sql = String.Format(sql, sTime, eTime);
            try
            {
                // A failed count query leaves cnum at 0, which makes AllowImporting allow.
                cnum = Convert.ToInt32(DataSource.ExecuteScalar(sql).ToString());
            }
            catch 
            { }

            return cnum;
        }
        /// <summary>
        /// 清除数据库中记录的老数据
        /// </summary>
        private static void ClearTheOldRecords()
        {
            int dvalue = 0;//更新时间向前推的分钟数
            int defaultValue = 60;
            DateTime now = DateTime.Now;
            string sql = "";
            sql = " SELECT CValue FROM s_Constant WHERE CName = 'timeAsImported_minutes' ";
            string dvalueCon = "";
            try
            {
                dvalueCon = DataSource.ExecuteScalar(sql) + "";
            }
            catch 
            { }
            if (dvalueCon != "")
            {
                dvalue = Convert.ToInt32(dvalueCon);
            }
            else
            {
                dvalue = defaultValue;
            }
            // With the default of 60 minutes, rows last refreshed an hour or more ago are deleted.
            // Rows older than the counting window but newer than this cutoff stay in the table
            // without being counted.
            DateTime cTime = DateTime.Now.AddMinutes(-1 * dvalue);
            sql = " DELETE FROM DataMoveCurrentLog WHERE ImportTime <= '{0}' ";
            sql = String.Format(sql, cTime);
            try
            {
                DataSource.ExecuteNonQuery(sql);
            }
            catch 
            { }
        }
        private static string EscapeSql(string value)
        {
            // Doubles single quotes so the value can sit inside quoted SQL text. Null stays null,
            // and String.Format renders it as empty.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
