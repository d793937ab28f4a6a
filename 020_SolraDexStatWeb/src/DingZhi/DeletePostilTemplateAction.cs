/*
 * Deletes one postil template identified by the bap_sys_id request value. Its rows in
 * Stat_RptPostil_Files and Stat_RptCellPostil are removed first, then its .cll file under the
 * PostilTemp folder. curTid is always put back into the view context, and the action forwards to
 * "success".
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb;
using NVelocity.Context;

using System.IO;

namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// 删除某一批注模板信息
    /// 先删除数据库中的记录
    /// 再删除存储的模板文件
    /// </summary>

    class DeletePostilTemplateAction : Action
    {
        public DeletePostilTemplateAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string bap_sys_id = request["bap_sys_id"];
            // An empty id skips both deletes and the file removal, but the request still forwards
            // to success.
            if (bap_sys_id!="")
            {
                //先根据bap_sys_id 删除Stat_RptPostil_Files表中的内容
                string sql = "delete from Stat_RptPostil_Files where fileId='" + EscapeSql(bap_sys_id) + "'";
                DataSource.ExecuteNonQuery(sql);
                //再根据bap_sys_id 删除Stat_RptCellPostil表中的内容
                sql = "delete from Stat_RptCellPostil where StyleFile='" + EscapeSql(bap_sys_id) + "'";
                DataSource.ExecuteNonQuery(sql);

                // Both paths are normalized with GetFullPath so that the prefix test compares
                // paths in the same form. For example, an id of "..\\x" resolves outside
                // templateDir, fails StartsWith, and no file is deleted.
                string templateDir = System.IO.Path.GetFullPath(SolraDex.ezWeb.Constant.AppPath+ "modules\\stat\\doc\\PostilTemp\\");
                string fileName = System.IO.Path.GetFullPath(System.IO.Path.Combine(templateDir, bap_sys_id + ".cll"));
                if (fileName.StartsWith(templateDir, StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(fileName))
                     System.IO.File.Delete(fileName);
                
            }
            
            string curTid = request["curTid"];
            form.Ctx.Put("curTid",curTid);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Doubles every single quote for use inside a quoted SQL literal, so "a'b" becomes "a''b".
        /// A null value is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
