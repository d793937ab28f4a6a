/*
 * Holds shared static settings that callers read and overwrite directly: a database connection
 * kept separately for each thread, and two fixed directory paths.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace SolraDex.DXA.Adapter.JalviRex
{
    public class AppVariable
    {
        public AppVariable()
        {
        }
        [ThreadStatic]
        public static SqlConnection conn=Conn.getConn();//这里是接收端的数据库连接
        public static string PicPath = @"C:\test\bin\Debug\照片\";
        public static string LogPath = @"D:\log\";

    }
}
