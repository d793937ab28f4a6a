/*
 * Regenerates the stored procedures and cell SQL for a catalog. The scope can be one template,
 * every template in a group, or every template in every group linked to the catalog. Execute reads
 * Cid, Gid and Tid, picks the narrowest scope that was given, and calls GenSpTid once per template
 * id. GenSpTid either replays the template's saved SqlView statements or rebuilds everything from
 * formulas through CellSql. The outcome message is put in the form context under "result", and any
 * exception text under "exception".
 */
using System;
using System.Data;
using System.Web;
using NVelocity.Context;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Template;
using System.Text.RegularExpressions;


namespace SolraDex.Stat.Web.DingZhi
{
    class GenSpAction : SolraDex.ezWeb.Controller.Action
    {

        public GenSpAction()
            : base()
        {
        }
        public override ActionForward Execute(HttpRequest request,
            HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string cid = "";
            string gid = "";
            string tid = "";
            string sql = "";
            string result = "";
            // A missing parameter and an empty one both leave the value as "", so the branch tests
            // below treat them the same.
            if ((request["Cid"] != null) && (request["Cid"] != ""))
            {
                cid = request["Cid"];
            }
            if ((request["Gid"] != null) && (request["Gid"] != ""))
            {
                gid = request["Gid"];
            }
            if ((request["Tid"] != null) && (request["Tid"] != ""))
            {
                tid = request["Tid"];
            }
            try
            {
                // Tid takes precedence over Gid. Cid is required in every generating branch, so a
                // Tid or Gid without a Cid falls through to the "no valid parameters" message.
                if (tid != ""&&cid!="")
                { //根据模板生成存储过程
                    GenSpTid(cid, tid);

                }
                else if(gid!=""&&cid!="")
                {  //根据套表生成存储过程
                    sql = "select * from Stat_RptTemplates where Gid='"+gid.Replace("'", "''")+"'";                    
                    DataTable dt1 = DataSource.ExecuteQuery(sql);
                    // Templates are processed one at a time. An exception in any of them leaves
                    // the loop, and the templates already handled stay regenerated.
                    foreach (DataRow dr in dt1.Rows)
                    {
                        tid = dr["tid"].ToString();
                        GenSpTid(cid, tid);
                    }
                }
                else if (cid != "")
                {
                    sql = "select * from Stat_RptTemplates where Gid in(select gid from Stat_RptGroupsCatalog_R where cid='" + cid.Replace("'", "''") + "')";
                    DataTable dt1 = DataSource.ExecuteQuery(sql);
                    foreach (DataRow dr in dt1.Rows)
                    {
                        tid = dr["tid"].ToString();
                        GenSpTid(cid, tid);
                    }
                    
                }
                else
                {
                    result = "没有传递有效的参数";
                }
                // result is only non-empty at this point when no branch matched, so the completion
                // message never overwrites the parameter error.
                if (result == "")
                {
                    result = "生成完毕";
                }

            }
            catch(Exception ex)
            {
                result = "执行过程中出现异常";
                string str = ex.Message;
                str = Regex.Replace(str, @"/r/n", "");
                // tid holds the template being processed when the failure happened, because the
                // group loops reassign it per row. The exception text therefore names the failing
                // sub-table.
                form.Ctx.Put("exception", "子表"+tid+str);
            }
            form.Ctx.Put("result", result);
            return mapping.FindForward("success");

        }

        /// <summary>
        /// Regenerates one template in the context of one catalog. Which path it takes depends only
        /// on whether Stat_RptCatalogCfg lists this catalog/template pair.
        /// </summary>
        private void GenSpTid(string cid, string tid)
        {
            string sql = "select Tid from Stat_RptCatalogCfg where cid='"+cid.Replace("'", "''")+"' and tid='"+tid.Replace("'", "''")+"'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            // A config row for the pair means the template's saved script is replayed. Without
            // one, the script is generated from the template's formulas.
            if (dt.Rows.Count > 0)
            {
                sql = "select SqlView from Stat_rpttemplates where tid = '" + tid.Replace("'", "''") + "'";
                string spSql = DataSource.ExecuteScalar(sql).ToString();
                if (spSql != "")
                {
                    // SqlView holds several statements separated by ';', and each is executed on
                    // its own. Empty pieces, such as the one after a trailing ';', are skipped.
                    string[] spSqls = spSql.Split(';');
                    foreach (string sqlstr in spSqls)
                    {
                        if (sqlstr != "")
                            DataSource.ExecuteNonQuery(sqlstr);
                    }
                }   
            }
            else
            {
                CellSql cellsql = new CellSql();
                //根据公式生成   存储过程、删除单元格代码和单元格代码
                cellsql.GenSp(tid);
                cellsql.DeleteCellSQL(tid);
                cellsql.GenSQL(tid);
                cellsql.GenSpAndCellSql(tid);
            }
        }
    }
}
