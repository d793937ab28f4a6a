/*
 * Restores a SQL Server database from a backup listed in Rap_DBbackup: the chosen row gives the
 * file and database name, sessions on that database are killed, RESTORE DATABASE runs over the
 * RestoreDBConStr connection, and the text true is written back as the whole response.
 */
using SolraDex.ezWeb.Controller;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace SolraDex.Report.Web
{
    class RestoreAction :SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string backUpID = request["SelectItem"].ToString();//恢复点
            SqlConnection myConnection = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            // long.Parse turns a non-numeric SelectItem into a FormatException before any query
            // runs.
            string sql3=@"select fileName,dbName from Rap_DBbackup where Backid =" + long.Parse(backUpID);
            DataTable dt2 = Report.Data.DataSource.ExecuteQuery(sql3);
            // Rows[0] requires that the Backid exists; an unknown id throws here.
            string strBackName2 = dt2.Rows[0][0].ToString();
            if (dt2.Rows[0][1] != DBNull.Value)
            {
                // Example: fileName b1 with dbName Sales gives Sales_b1 and then
                // BACKUP_PATH\Sales_b1.bak, while a NULL dbName leaves just b1.bak.
                strBackName2 = dt2.Rows[0][1].ToString() + "_"+strBackName2;
            }
            strBackName2 = ReportConstant.BACKUP_PATH + "\\" + strBackName2 + ".bak";

            // The database whose sessions are killed uses the same NULL fallback as restoreDbName
            // below, so the killed and restored databases are the same one.
            KillProcesses(dt2.Rows[0][1] != DBNull.Value ? dt2.Rows[0][1].ToString() : ReportConstant.DATABASE_BACKUP);
            
            //恢复指定库
            string strSql = @"RESTORE DATABASE @dbName FROM DISK = @disk";
            string restoreDbName;
            if (dt2.Rows[0][1] != DBNull.Value)
            {
                restoreDbName = dt2.Rows[0][1].ToString();
            }
            else
            {
                restoreDbName = ReportConstant.DATABASE_BACKUP;
            }
            //数据库连接语句
            SqlConnection SqlCn = new SqlConnection(ReportConstant.RestoreDBConStr);
            //恢复数据库
            SqlCommand SqlCmd = new SqlCommand(strSql, SqlCn);
            // RESTORE DATABASE accepts variables for both the database name and the disk path,
            // which is why these can be parameters.
            SqlCmd.Parameters.AddWithValue("@dbName", restoreDbName);
            SqlCmd.Parameters.AddWithValue("@disk", strBackName2);
            SqlCmd.Connection.Open();
            SqlCmd.ExecuteNonQuery();
            SqlCmd.Connection.Close();

            
            response.Write("true");
            // Response.End aborts the request thread, so the forward below is normally not
            // reached.
            response.End();
             return mapping.FindForward("success");
         }

        //kill掉该datase进程，防止还原过程中SQLServer占用database
         public void KillProcesses(string dbName)
         {
             string sqlSpids = "";
             SqlCommand commCheck = new SqlCommand();
             // db_id yields NULL for an unknown name, so no rows match and nothing is killed.
             sqlSpids = "select spid from master..sysprocesses where dbid = db_id(@dbName)";
             //数据库连接语句
             SqlConnection SqlCne = new SqlConnection(ReportConstant.RestoreDBConStr);
             SqlDataAdapter Sql = new SqlDataAdapter(sqlSpids, SqlCne);
             Sql.SelectCommand.Parameters.AddWithValue("@dbName", dbName);
             DataSet Dss = new DataSet();
             Sql.Fill(Dss, "UnitSubmit");
             DataTable Dtt = Dss.Tables["UnitSubmit"];

             for (int i = 0; i < Dtt.Rows.Count; i++)
             {
                 // KILL takes a literal session id, so the integer spid is put into the command
                 // text.
                 sqlSpids = "kill " + Dtt.Rows[i][0].ToString();
                 SqlCommand SqlCmd = new SqlCommand(sqlSpids, SqlCne);
                 SqlCmd.Connection.Open();
                 SqlCmd.ExecuteNonQuery();
                 SqlCmd.Connection.Close();
             }
         }
       
         
       
    }
}
