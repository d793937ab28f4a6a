/*
 * Deletes the backups whose ids arrive in the comma-separated DelList. For each id it reads the
 * stored file name and database name, then deletes the Rap_DBbackup row. It then rebuilds the .bak
 * path the same way BackUpAddAction built it and has SQL Server delete that file through
 * xp_cmdshell on the RestoreDBConStr connection.
 */
using System;
using System.Web;
using System.Data;
using NVelocity;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;
using SolraDex.BAP.Util;
using System.Data.SqlClient;


namespace SolraDex.Report.Web
{
   class BackUpDeleteAction : SolraDex.ezWeb.Controller.Action
    {
        // 动作方法
        public override ActionForward Execute(System.Web.HttpRequest request,
           System.Web.HttpResponse response, 
            ActionForm form, 
            ActionMapping mapping)
        {
            //得到备份文件库ID
            string arr = request["DelList"].ToString();
            string[] delList = arr.Split(',');
            //循环删除文件
            for (int i = 0; i < delList.GetLength(0); i++)
            {
                int backId;
                // Non-numeric entries, including empty ones from "1,,2" or a trailing comma, are
                // skipped. Only the parsed integer reaches the SQL text.
                if (!int.TryParse(delList[i], out backId))
                    continue;
                //构造sql
                string sql = "select fileName,dbName from Rap_DBbackup where Backid=" + backId;
                DataTable dt = DataSource.ExecuteQuery(sql);
                string fileName = "";
                // Assumes the id exists: with no matching row, Rows[0] throws and the remaining
                // ids are not processed.
                if (dt.Rows[0][0] != null)
                {
                    fileName = dt.Rows[0][0].ToString();            //得到文件名
                } 
                if (dt.Rows[0][1] != null)
                {
                    // Produces "dbName_fileName", matching the prefix added when the backup was
                    // made.
                    fileName = dt.Rows[0][1].ToString()+"_"+fileName;            //得到文件名
                } 
                sql = "delete from Rap_DBbackup where Backid=" + backId;
                DataSource.ExecuteNonQuery(sql);                        //删除数据
                // Strips any directory part again before joining the name with BACKUP_PATH and
                // ".bak".
                fileName = fileName.Substring(fileName.LastIndexOfAny(new char[] { '\\', '/', ':' }) + 1);
                fileName = ReportConstant.BACKUP_PATH + "\\" + fileName + ".bak";
                SqlConnection MyConn = new SqlConnection(ReportConstant.RestoreDBConStr);
                string strcmd = "Exec xp_cmdshell @cmd";
                SqlCommand cmdcmd = new SqlCommand(strcmd,MyConn);
                // Double quotes are removed so the path stays one quoted argument to del. The
                // whole command travels as the @cmd parameter.
                cmdcmd.Parameters.AddWithValue("@cmd", "del \"" + fileName.Replace("\"", "") + "\"");
                cmdcmd.Connection.Open();
                cmdcmd.ExecuteNonQuery();
                cmdcmd.Connection.Close();
            }

            return mapping.FindForward("success");
        }
    }
}
