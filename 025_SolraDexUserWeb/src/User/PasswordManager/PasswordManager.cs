/*
 * Reads password policy settings from s_Constant and password ages from BAP_USER through
 * DataSource. getPasswordValidity combines them into a status. It checks that the user's node is
 * listed under passwordValidNode and that passwordValidTime is positive, then compares the whole
 * days since PasswordUpdateTime with that limit. The other methods each return one setting or age
 * on its own, and any failure returns 0. User ids are quoted with EscapeSql before they go into
 * the query text.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SolraDex.User.Web.User.PasswordManager
{
    class PasswordManager
    {        
        /// <summary>
        /// 根据参数得到用户密码维护的状态
        /// </summary>
        /// <returns>返回密码维护的状态：
        ///                              0表示用户密码管理没有开启，或用户所在的节点不需要进行密码控制
        ///                              1表示用户密码管理虽然开启，但是时间没有设置
        ///                              2表示密码管理开启，并且距上次修改密码的天数小于有效期
        ///                              3表示密码管理开启，并且距上次修改密码的天数已达到有效期</returns>
        public static int getPasswordValidity(string user_ID)
        {
            int result = 0;//返回结果
            //查询结果为空时默认为 0 ，表示用户密码管理没有开启

            string sqlString = "";//查询语句 

            string node = "";

            //查询需要进行密码控制的节点，如果没有则返回 0
            sqlString = "SELECT Cvalue FROM dbo.s_Constant WHERE cName='passwordValidNode'";

            // Appending "" turns a null or DBNull result into an empty string, so a missing
            // setting returns 0.
            node = DataSource.ExecuteScalar(sqlString) + "";

            if (node == "")
            {
                return 0;
            }

            #region ==验证是否需要进行密码认证==
            string userNode = "";

            sqlString = @" SELECT NodeID FROM BAP_USER WHERE   BAP_USER.User_ID = '{0}' ";
            string get_node_sql = String.Format(sqlString, EscapeSql(user_ID));
            userNode = DataSource.ExecuteScalar(get_node_sql) + "";
            // Membership is a case-insensitive substring test against the whole setting. For
            // example, node "N1,N2" contains "n2", so the check passes.
            if (node.ToUpper().IndexOf(userNode.ToUpper()) < 0)
            {
                return 0;
            }
            #endregion

            //查询是否开启密码管理,不管是否开启，是否能够从表s_constant中得到结果，还是不能得到结果，都返回
            int passwordValidTime = 0;
            sqlString = "SELECT Cvalue FROM dbo.s_Constant WHERE cName='passwordValidTime'";

            try
            {
                // A missing or non-numeric setting throws here and yields 0.
                passwordValidTime = Convert.ToInt32(DataSource.ExecuteScalar(sqlString));
            }
            catch (Exception ex)
            {
                return 0;
            }

            // Zero or a negative value disables the check and returns 0.
            if (passwordValidTime > 0)
            {
                //如果开启密码管理，获取当前时间和用户上次修改密码的时间间隔
                sqlString = @"
                                                            SELECT  GETDATE() AS nowTime,
                                                                    PasswordUpdateTime AS passwordUpdateTime
                                                            FROM    BAP_USER
                                                            WHERE   BAP_USER.User_ID = '{0}'
                                                            ";

                string timestamp = String.Format(sqlString, EscapeSql(user_ID));
                
                DataTable dt = new DataTable();
                int timeBetween = 0;

                try
                {
                    dt = DataSource.ExecuteQuery(timestamp);
                    // GETDATE() is read from the database in the same row, so the age uses the
                    // database clock. Any failure, including no matching row, returns 0.
                    DateTime nowTime = Convert.ToDateTime(dt.Rows[0]["nowTime"]);
                    DateTime passwordUpdateTime = Convert.ToDateTime(dt.Rows[0]["passwordUpdateTime"]);
                    TimeSpan tSpan = nowTime - passwordUpdateTime;
                    // Days counts whole days only, so 89 days and 23 hours counts as 89.
                    timeBetween = tSpan.Days;
                }
                catch (Exception ex)
                {
                    return 0;
                }


                // An age over 36500 days is reported as 1.
                if (timeBetween > 36500)
                {
                    return 1;
                }

                // With a limit of 90, an age of 90 gives 3 and an age of 89 gives 2.
                if (timeBetween >= passwordValidTime)
                {
                    result = 3;
                }
                else
                {
                    result = 2;
                }
            }
            else
            {
                return 0;
            }

            return result;
        }

        /// <summary>
        /// 获取系统设置的安全级别
        /// </summary>
        /// <returns>返回系统设置的密码级别：
        /// 安全级别分1-5级：1：表示 任意字符，密度不低于6
        /// 2：表示 数字字母组合，强密度 8
        /// 3：表示 数字、大小写字母、符号 至少三种组合，强密度 8
        /// 4：表示 数字、大小写字母、符号 至少三种组合，强密度 10
        /// 5：表示 数字、大小写字母、符号 全部种类，强密度 10
        /// </returns>
        public static int getPasswordSecurityLevel()
        {
            int result = 0;

            string sqlString = @"
                                                    SELECT  Cvalue
                                                    FROM    dbo.s_Constant
                                                    WHERE   cName = 'passwordSecurityLevel'
                                                    ";

            try
            {
                // A missing or non-numeric setting returns 0, which lies outside levels 1 to 5.
                result = Convert.ToInt32(DataSource.ExecuteScalar(sqlString));
            }
            catch (Exception ex)
            {
                return 0;
            }

            return result;
        }

        /// <summary>
        /// 获取口令有效期（天）
        /// </summary>
        /// <returns>返回口令有效期（天）：如果没有登录用户密码管理没有开启，则返回0</returns>
        public static int getPasswordValidTime()
        {
            int result = 0;

            string sqlString = "SELECT Cvalue FROM dbo.s_Constant WHERE cName='passwordValidTime'";

            try
            {
                // Reads the same setting that getPasswordValidity reads, with the same 0 on
                // failure.
                result = Convert.ToInt32(DataSource.ExecuteScalar(sqlString));
            }
            catch (Exception ex)
            {
                return 0;
            }

            return result;
        }

        /// <summary>
        /// 获取用户距离上次修改密码以来的天数
        /// </summary>
        /// <param name="user_ID">用户ID</param>
        /// <returns>返回距离上次修改密码的天数：出现错误时返回 0</returns>
        public static int getDaysSinceUpdatePassword(string user_ID)
        {
            int result = 0;//返回结果

            string sqlString = @"
                                                            SELECT  GETDATE() AS nowTime,
                                                                    PasswordUpdateTime AS passwordUpdateTime
                                                            FROM    BAP_USER
                                                            WHERE   BAP_USER.User_ID = '{0}'
                                                            ";

            string sql = String.Format(sqlString, EscapeSql(user_ID));
           

            DataTable dt = new DataTable();

            try
            {
                dt = DataSource.ExecuteQuery(sql);
                // Ages are computed as in getPasswordValidity, so a missing user or an unparsable
                // time gives 0.
                DateTime nowTime = Convert.ToDateTime(dt.Rows[0]["nowTime"]);
                DateTime passwordUpdateTime = Convert.ToDateTime(dt.Rows[0]["passwordUpdateTime"]);
                TimeSpan tSpan = nowTime - passwordUpdateTime;
                result = tSpan.Days;
            }
            catch (Exception ex)
            {
                return 0;
            }

            return result;
        }

        #region  ==今后考虑使用，或者能够参考==
        /// <summary>
        /// 获取用户所在的部门
        /// </summary>
        /// <param name="user_ID">用户ID</param>
        /// <returns>返回用户的部门</returns>
        public static string getDepartmentOfUser(string user_ID)
        {
            string result = "";
            string sqlString = @"
                                                        SELECT  department AS department 
                                                        FROM    BAP_USER
                                                        WHERE   BAP_USER.User_ID = '{0}'
                                                        ";
            string sql = String.Format(sqlString, EscapeSql(user_ID));
            try
            {
                // Any exception is swallowed, so a failed query and a missing department both
                // return an empty string.
                result = DataSource.ExecuteScalar(sql) + "";
            }
            catch (Exception ex)
            {

            }
            return result;
        }
        #endregion

        /// <summary>
        /// Doubles single quotes for embedding in a quoted literal. For example, "O'Neil" becomes
        /// "O''Neil", and null becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
