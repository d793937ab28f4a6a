/*
 * Returns an IevLog by trying to create SolraDex.DBLog.Web.CommonLog through reflection, ignoring
 * any failure and falling back to DefaultLog. In both cases it then passes the caller's type to
 * setCallType. Every call builds a new logger.
 */
using System;
using SolraDex.BAP.Util;

namespace SolraDex.ezWeb.Log
{
    /// <summary>
    /// 日志管理 传呼决定是否提交日志
    /// </summary>
    public class LogManage
    {
        public static IevLog getLogger(System.Type calltype)
        {
            IevLog log = null;
            try
            {
                log = (IevLog)ReflectionUtil.GetInstance("SolraDex.DBLog.Web.CommonLog", "SolraDex.DBLog.Web");
            }
            catch (Exception)
            {
            }

             
            if (log == null) {
                log = new DefaultLog();
            }
            log.setCallType(calltype);
            return log;
        }
    }
}
