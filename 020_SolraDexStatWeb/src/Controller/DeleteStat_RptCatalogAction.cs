/*
 * Deletes one or more catalogs named in the comma-separated "bap_sys_id" parameter. After the DAO
 * removes the rows, it runs a stored procedure once per key to drop the matching per-catalog data
 * table. An empty or absent key list forwards to "error".
 */
using System;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Stat.Web.Controller
{
    public class DeleteStat_RptCatalogAction :  SolraDex.ezWeb.Controller.Action
	{        
		public DeleteStat_RptCatalogAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
			
            String keys = request["bap_sys_id"];
            if ((keys ?? "") == "") return mapping.FindForward("error");
            else
            {
                Stat_RptCatalogDAO dao = new Stat_RptCatalogDAO();
                // IndexOf > 0 means a comma appears after the first character. A list such as
                // "a,b" takes the batch path, while a list beginning with a comma takes the
                // single-key path.
                if (keys.IndexOf(",") > 0)
                {
                    dao.DeleteArray(keys);
                    foreach (string key in keys.Split(','))
                        DataSource.ExecuteNonQuery("exec Stat_Delete_RptUserDataTbl_CID    '" + key.Trim().Trim('\'').Replace("'", "''") + "'");
                }
                else
                {
                    dao.Delete(keys);
                    //需要根据删除的年度来删除对应的统计数据存放表
                    string update = "exec Stat_Delete_RptUserDataTbl_CID    '" + keys.Replace("'", "''") + "'";
                    DataSource.ExecuteNonQuery(update);
                }
                return mapping.FindForward("success");
            }
        }
    }
}
