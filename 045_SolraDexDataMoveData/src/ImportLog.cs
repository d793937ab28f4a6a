/*
 * Formats an import log message by appending the current local time, in long-time format, to the
 * supplied text.
 */
using System;
using System.Data.OleDb;
using System.Data.SqlClient;
using ICSharpCode.SharpZipLib.Zip;

namespace SolraDex.DataMove.Data
{
    internal class ImportLog
    {
        public ImportLog()
        { }

        #region 添加日志

        public void AddInfo(string info)
        {
            string logInfo = info + "当前时间为：" + DateTime.Now.ToLongTimeString();
        }

        #endregion
    }
}
