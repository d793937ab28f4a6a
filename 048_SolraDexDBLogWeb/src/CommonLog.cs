/*
 * Implements IevLog by writing log rows straight into database tables through
 * DataSource.ExecuteNonQuery. User-access events go to BAP_USERACCESS_LOG, query events to
 * BAP_QUERY_LOG and data changes to bap_op_log. Each writing method builds an INSERT statement as
 * text, doubles the single quotes in string values, and lets the database supply the time with
 * GETDATE() and, in most methods, the key with NEWID(). Most overloads read the user, system and
 * node IDs from the ASP.NET session and the client address from the current request, so they need
 * a live HttpContext. Log, Error and the Security overload taking a value and a SecurityType write
 * nothing.
 */
using SolraDex.ezWeb.Log;
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Web;
namespace SolraDex.DBLog.Web
{
    /// <summary>
    /// CommonLog
    /// </summary>
    public class CommonLog : IevLog
    {
        /// <summary>
        /// 调用方类型
        /// </summary>
        private Type _callType;

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value">原始值</param>
        /// <returns>转义后的值</returns>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal. Null
            // comes back as null, which string.Format and string concatenation both render as an
            // empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Log
        /// </summary>
        public void Log(Hashtable hs)
        {
        }

        /// <summary>
        /// 设置类型
        /// </summary>
        public void setCallType(System.Type calltype)
        {
            // The stored type is read only by the short DataModify overload, which writes its full
            // name into op_class, so setCallType must be called before that overload.
            _callType = calltype;

        }
        /// <summary>
        /// 错误
        /// </summary>
        public void Error(string ErrorInfo)
        { }
        /// <summary>
        /// 用户访问日志
        /// </summary>
        public void Security(string value, SolraDex.ezWeb.Log.SecurityType type)
        {
        }

        /// <summary>
        ///记录查询日志
        /// </summary>
        public void SecurityForQueryLog(string opType, string userId, string userName, string opSql,
            string systemId, string userIP, string nodeID, string condition)
        {
            // opSql has its quotes doubled here, so it goes into the format below without
            // EscapeSql; escaping it a second time would quadruple each quote.
            opSql = opSql.Replace("'", "''");
            string insertQueryLog = @"insert into BAP_QUERY_LOG
                                       (LOG_ID
                                       ,LOG_DATE
                                       ,OP_TYPE
                                       ,OP_USER_ID
                                       ,OP_USER_NAME
                                       ,OP_SQL
                                       ,SYSTEMID
                                       ,USERIP
                                       ,NODEID
                                       ,OP_CONDITION)
                                 values
                                       ('{0}',GETDATE(),'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')";
            // Placeholder {0} gets a fresh Guid for LOG_ID, and {1} to {8} follow the column list
            // in order. Reordering either the columns or the arguments puts values in the wrong
            // columns.
            string resultQueryLog = string.Format(insertQueryLog, Guid.NewGuid(), EscapeSql(opType),
                EscapeSql(userId), EscapeSql(userName), opSql, EscapeSql(systemId), EscapeSql(userIP), EscapeSql(nodeID), EscapeSql(condition));

            try
            {
                SolraDex.BAP.Util.DB.DataSource.ExecuteNonQuery(resultQueryLog);
            }
            catch (Exception)
            {
                // Any database failure is rethrown unchanged, so the caller sees the error, unlike
                // in the DataSet overload of Security.
                throw;
            }

        }
        /// <summary>
        /// 用户访问日志
        /// </summary>
        public void Security(string value,DataSet ds)
        {
            string systemId = ""; //系统ID
            string userId = ""; //用户ID
            string type = ""; //日志类型
            string userIP = ""; //IP
            string nodeId = ""; //站点ID
            string xmlStr = ""; //数据集的Xml
            // A missing session entry leaves the matching column as an empty string instead of
            // failing.
            if (null != HttpContext.Current.Session["USER_ID"])
            {
                userId = HttpContext.Current.Session["USER_ID"].ToString();
            }
            if (null != HttpContext.Current.Session["SYSTEM_ID"])
            {
                systemId = HttpContext.Current.Session["SYSTEM_ID"].ToString();
            }
            // OP_TYPE is always the text that ToString gives for SecurityType value 1, whatever
            // the caller logs.
            type = ((SolraDex.ezWeb.Log.SecurityType)1).ToString();
            // Reading the client address needs a current request; outside one, HttpContext.Current
            // is null.
            userIP = HttpContext.Current.Request.UserHostAddress;
            if (null != HttpContext.Current.Session["NODE_ID"])
            {
                nodeId = HttpContext.Current.Session["NODE_ID"].ToString();
            }
            try
            {
                // The whole DataSet is serialized to XML for OP_Parameters. If this throws,
                // including when ds is null, the column is stored empty.
                xmlStr = ds.GetXml();
            }
            catch(Exception)
            {}
            string strsql = @"
                                            INSERT INTO BAP_USERACCESS_LOG (LOG_ID,LOG_DATE,OP_TYPE,SYSTEMID,ACCESSVALUE,OP_USER_ID,USERIP,NODEID,OP_Parameters)
                                            VALUES
                                            (
                                                NEWID(),
                                                GETDATE(),
                                                '{0}',
                                                '{1}',
                                                '{2}',
                                                '{3}',
                                                '{4}',
                                                '{5}',
                                                '{6}'
                                            )
                                        ";
            // type is left unescaped because it is produced from an enum value, not from caller
            // input.
            string strSql = string.Format(strsql, type, EscapeSql(systemId), EscapeSql(value), EscapeSql(userId), EscapeSql(userIP), EscapeSql(nodeId), EscapeSql(xmlStr));
            // A failed insert is swallowed, so this overload never interrupts the page that called
            // it.
            try
            {
                SolraDex.BAP.Util.DB.DataSource.ExecuteNonQuery(strSql);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 用鼠标单击访问菜单，或模块。注：属性「op_class」存储访问的菜单ID
        /// </summary>
        /// <param name="optype">访问动作的类型</param>
        /// <param name="systemid">操作人当前登录的系统ID</param>
        /// <param name="opclass">操作的类名称</param>
        /// <param name="value">模块名称</param>
        /// <param name="op_user_id">操作人ID</param>
        /// <param name="functionid">菜单/模块的ID如：T11001</param>
        public void Security(SolraDex.ezWeb.Log.SecurityType optype, string systemid, string opclass, string value, string op_user_id,string functionid)
        {
            // value has its quotes doubled here and is later concatenated without EscapeSql; the
            // other strings are escaped inline.
            value = value.Replace("'", "''");
            string op = optype.ToString();
            string ip = HttpContext.Current.Request.UserHostAddress;
            string sql = "insert into bap_useraccess_log(log_id,log_date,op_type,systemid,op_class,";
            sql += " accessvalue,op_user_id,accessfunctionid,UserIP,nodeid)";
            // optype is concatenated directly, so its enum member name is what lands in op_type.
            sql += " values(newid(),GETDATE() ,'" + optype + "','" + EscapeSql(systemid) + "',";//op,systemid
            // Adding an empty string turns a missing NODE_ID session entry into an empty string.
            // functionid goes into accessfunctionid, the only column this overload adds to the
            // five-argument one.
            sql += " '" + EscapeSql(opclass) + "','" + value + "','" + EscapeSql(op_user_id) + "','" + EscapeSql(functionid) + "','" + EscapeSql(ip) + "','" + EscapeSql(HttpContext.Current.Session["NODE_ID"] + "") + "')";//value,op_user_id
            // Exceptions from this insert are not caught and reach the caller.
            SolraDex.BAP.Util.DB.DataSource.ExecuteNonQuery(sql);
        }
        /// <summary>
        /// 用鼠标单击访问菜单，或模块。注：属性「op_class」存储访问的菜单ID
        /// </summary>
        /// <param name="optype">访问动作的类型</param>
        /// <param name="systemid">操作人当前登录的系统ID</param>
        /// <param name="opclass">操作的类名称</param>
        /// <param name="value">模块名称</param>
        /// <param name="op_user_id">操作人ID</param>
        public void Security(SolraDex.ezWeb.Log.SecurityType optype, string systemid, string opclass, string value, string op_user_id)
        {
            value = value.Replace("'", "''");
            string op = optype.ToString();
            string ip = HttpContext.Current.Request.UserHostAddress;
            // This statement matches the six-argument overload except that it has no
            // accessfunctionid column, so the value count is one lower.
            string sql = "insert into bap_useraccess_log(log_id,log_date,op_type,systemid,op_class,";
            sql += " accessvalue,op_user_id,userip,nodeid)";
            sql += " values(newid(),GETDATE(),'" + optype + "','" + EscapeSql(systemid) + "',";//op,systemid
            sql += " '" + EscapeSql(opclass) + "','" + value + "','" + EscapeSql(op_user_id) + "','" + EscapeSql(ip) + "','" + EscapeSql(HttpContext.Current.Session["NODE_ID"] + "") + "')";//value,op_user_id
            SolraDex.BAP.Util.DB.DataSource.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 数据操作日志
        /// </summary>
        public void DataModify(string dataNew, string dataOld, string optable, SolraDex.ezWeb.Log.DataOpType dataoptype, string objectkey)
        {
            string systemid = "";
            string op_user_id = "";
            string opclass = "";
            string userip = "";
            // With no USER_ID in the session, nothing is recorded and the method returns quietly.
            if (null == HttpContext.Current.Session["USER_ID"])
            {
                return;
            }
            op_user_id = HttpContext.Current.Session["USER_ID"].ToString();
            if (null != HttpContext.Current.Session["SYSTEM_ID"])
            {
                systemid = HttpContext.Current.Session["SYSTEM_ID"].ToString();
            }
            // Throws NullReferenceException if setCallType was never called, because _callType is
            // still null.
            opclass = _callType.ToString();
            userip = HttpContext.Current.Request.UserHostAddress;
            // Delegates to the full overload, which still reads USER_NAME and NODE_ID from the
            // session itself.
            DataModify(dataNew, dataOld, optable, dataoptype, objectkey, systemid, opclass, op_user_id, userip);
        }
        /// <summary>
        /// 数据操作日志
        /// </summary>
        /// <param name="dataNew">更新/删除的数据历史数据</param>
        /// <param name="dataOld">插入/更新的数据最新的数据</param>
        /// <param name="optable">数据表名</param>
        /// <param name="dataoptype">数据操作的类型（插入，删除，更新）</param>
        /// <param name="objectkey">更新/插入/删除的键值ID </param>
        /// <param name="systemid">当前用户登录的系统ID</param>
        /// <param name="opclass">操作的类</param>
        /// <param name="op_user_id">操作著ID</param>
        /// <param name="userip">IP</param>
        public void DataModify(string dataNew, string dataOld, string optable, SolraDex.ezWeb.Log.DataOpType dataoptype, string objectkey, string systemid, 
            string opclass, string op_user_id, string userip)
        {
            // The DataOpType member name is written to op_name, while op_type is inserted as an
            // empty string.
            string op = dataoptype.ToString();
 // A missing USER_NAME becomes an empty string because of the appended "".
 string username = System.Web.HttpContext.Current.Session["USER_NAME"]+"";
                 string nodeID = EscapeSql(HttpContext.Current.Session["NODE_ID"] + "");
            string sql = "insert into bap_op_log(log_id,log_date,op_name,op_type,op_table,op_pk_value,op_user_id,op_old,op_new,op_class,systemid,userip,nodeid,op_user_name)";
            // dataOld is written to op_old and dataNew to op_new. nodeID was escaped when it was
            // read, so it is concatenated as it is.
            sql += " values(newid(),GETDATE() ,'" + op + "','','" + EscapeSql(optable) + "','" + EscapeSql(objectkey) + "','" + EscapeSql(op_user_id)
                + "','" + EscapeSql(dataOld) + "','" + EscapeSql(dataNew) + "','" + EscapeSql(opclass) + "','" + EscapeSql(systemid) + "','"
                + EscapeSql(userip) + "','" + nodeID + "','" + EscapeSql(username) + "')";
            SolraDex.BAP.Util.DB.DataSource.ExecuteNonQuery(sql);
        }
        /// <summary>
        /// 数据操作日志
        /// </summary>
        /// <param name="objlog">操作日志封装实体类</param>
        public void DataModify(SolraDex.ezWeb.Log.DataEntity objlog)
        {
            string fields = "";
            string fieldvalues = "";

            Type t = objlog.GetType();


            // Every public property of the runtime type of objlog becomes a candidate column with
            // exactly the property's name, so property names must match bap_op_log column names.
            PropertyInfo[] m = t.GetProperties();
            for (var i = 0; i < m.Length; i++)
            {
                PropertyInfo p = m[i];
                object curValue = p.GetValue(objlog, null);
                string curName = p.Name;
                string curValueStr = null;
                // Values are turned to text with ToString. Null or empty results are skipped, so
                // those columns get whatever the table supplies by itself.
                if (curValue != null) curValueStr = curValue.ToString();

                if (!string.IsNullOrEmpty(curValueStr))
                {
                    fields += curName + ",";
                    fieldvalues += "'" + EscapeSql(curValueStr) + "',";
                }
            }
            // When no LOG_ID value was supplied, the key comes from newid(); the match is
            // case-sensitive. Example: with only OP_NAME set to Insert and OP_TABLE set to T1,
            // fields becomes LOG_ID,OP_NAME,OP_TABLE and the values become newid(),'Insert','T1'.
            if (fields.IndexOf("LOG_ID,") < 0)
            {
                fields = "LOG_ID," + fields;
                fieldvalues = "newid()," + fieldvalues;
            }
            // Each appended item ended with a comma, so the final one is trimmed from both lists.
            fields = fields.TrimEnd(',');
            fieldvalues = fieldvalues.TrimEnd(',');


            if (fields != "" && fieldvalues != "")
            {
                // Columns and values pair up by position. They stay aligned because the same loop
                // built both lists.
                string sql = "insert into bap_op_log({0}) values({1});";
                sql = String.Format(sql, fields, fieldvalues);

                SolraDex.BAP.Util.DB.DataSource.ExecuteNonQuery(sql);
            }
        }
    }
}
