/*
 * Records a database backup taken from the backup form. It reads the description, time, user name
 * and file name from the request, then runs a SQL Server "backup database" of DATABASE_BACKUP to a
 * .bak file under BACKUP_PATH. Only after that does it insert a Rap_DBbackup row describing the
 * backup, so if the backup call throws, no record is written.
 */
using System;
using System.Web;
using NVelocity;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;
using SolraDex.BAP.Util;

namespace SolraDex.Report.Web
{
    class BackUpAddAction : SolraDex.ezWeb.Controller.Action
    {
         // 动作方法
        public override ActionForward Execute(System.Web.HttpRequest request,
           System.Web.HttpResponse response, 
            ActionForm form, 
            ActionMapping mapping)
        {

            //构造sql
            string descript = request["Descript"].ToString();
            string BackTime = request["BackTime"].ToString();
            string username = request["Name"].ToString();
            string fileName = request["fileName"].ToString();
            // Keeps only the text after the last '\', '/' or ':', so "C:\dir\x" becomes "x". With
            // none of these characters LastIndexOfAny gives -1 and the whole name is kept.
            fileName = fileName.Substring(fileName.LastIndexOfAny(new char[] { '\\', '/', ':' }) + 1);
            // The row stores the bare name and the database name separately. BackUpDeleteAction
            // rebuilds the on-disk name from these two columns.
            string sql = "insert into Rap_DBbackup(descript,backTime,Name,fileName,dbName)  values('" + descript.Replace("'", "''")
                + "','" + BackTime.Replace("'", "''") + "','" + username.Replace("'", "''") + "','" + fileName.Replace("'", "''") + "','" + ReportConstant.DATABASE_BACKUP + "') ";
            // The file on disk gets the database name as a prefix: database "db" and name "x" give
            // BACKUP_PATH\db_x.bak.
            fileName = ReportConstant.DATABASE_BACKUP + "_" + fileName;
            string PATH = ReportConstant.BACKUP_PATH + "\\" + fileName + ".bak";

            string sql1 = "backup database "+ReportConstant.DATABASE_BACKUP+" to disk= '" + PATH.Replace("'", "''") + "'";

            //备份数据
            DataSource.ExecuteNonQuery(sql1);
            

            //更新备份记录
            DataSource.ExecuteNonQuery(sql);


            return mapping.FindForward("success");
        }
    }
}
