/*
 * Deletes formula groups named in "bap_sys_id" within the catalog given by "cid", which is also
 * echoed to the view. For each case, the catalog link rows in Stat_RptGroupsCatalog_R are removed
 * first, then the DAO deletes the groups. An empty or absent key list forwards to "error".
 */
using System;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Stat.Web.Controller
{
    public class DeleteStat_RptGroupsAction :  SolraDex.ezWeb.Controller.Action
	{        
		public DeleteStat_RptGroupsAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string cid = "";
            if (request["cid"] != null) cid = request["cid"].ToString();
            form.Ctx.Put("cid", cid);
            String keys = request["bap_sys_id"];
            if ((keys??"")=="") return mapping.FindForward("error");
            else
            {
                Stat_RptGroupsDAO dao = new Stat_RptGroupsDAO();
                if (keys.IndexOf(",") > 0)
                {
                    // Link rows are deleted before the groups, so no link is left pointing at a
                    // removed Gid. The key list is rebuilt by QuoteKeyList for the IN clause.
                    string sql1 = "delete from Stat_RptGroupsCatalog_R where Cid='" + cid.Replace("'", "''") + "' and Gid in (" + QuoteKeyList(keys) + ")";
                    DataSource.ExecuteNonQuery(sql1);
                    dao.DeleteArray(keys);
                }
                else
                {
                    // A single key has its quotes doubled and is compared directly to Gid.
                    string sql1 = "delete from Stat_RptGroupsCatalog_R where Cid='" + cid.Replace("'", "''") + "' and Gid='" + keys.Replace("'", "''") + "'";
                    DataSource.ExecuteNonQuery(sql1);
                    dao.Delete(keys);
                }
                return mapping.FindForward("success");
            }
        }

        /// <summary>
        /// Turns a comma-separated key list into quoted SQL literals. Each part is trimmed, one
        /// pair of enclosing quotes is removed, inner quotes are doubled and the part is rewrapped.
        /// For example, " 'a', o'k" becomes "'a','o''k'".
        /// </summary>
        private static string QuoteKeyList(string keys)
        {
            string[] parts = keys.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                string key = parts[i].Trim();
                // The length check keeps a lone "'" from being stripped to an empty string.
                if (key.Length >= 2 && key.StartsWith("'") && key.EndsWith("'"))
                    key = key.Substring(1, key.Length - 2);
                parts[i] = "'" + key.Replace("'", "''") + "'";
            }
            return string.Join(",", parts);
        }
    }
}
