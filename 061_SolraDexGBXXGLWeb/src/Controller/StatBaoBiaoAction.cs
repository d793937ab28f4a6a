/*
 * Looks up the description of one report by its name, which comes from the "name" request value,
 * in table s_StatInfo. When a row matches, its statdesc and statinfo columns go into the form
 * context and the "success" forward is used. A missing name, or a name with no row, puts a fixed
 * "no description" message under "desc" and forwards to "error".
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>报表说明</summary>
    public class StatBaoBiaoAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string name = WebCommon.GetContextValue(form, request, "name");
            string name1 = request["name"] == null ? "" : request["name"];
            DataTable dacol = new DataTable();
            string desc = "没有报表说明!";
            //按报表名称获取报表说明
            if (name1 != "")
            {
                dacol = GetProcName(name1);
                if (dacol.Rows.Count > 0)
                {
                    form.Ctx.Put("statdesc", dacol.Rows[0]["statdesc"]);
                    form.Ctx.Put("statinfo", dacol.Rows[0]["statinfo"]);
                    return mapping.FindForward("success");
                }
                else
                {
                    form.Ctx.Put("desc", desc);
                    return mapping.FindForward("error");
                }
            }
            form.Ctx.Put("desc", desc);
            return mapping.FindForward("error");
        }

        /// <summary>获取报表信息</summary>
        /// <param name="procName"></param>
        /// <returns></returns>
        public System.Data.DataTable GetProcName(string procName)
        {
            // Quotes in the name are doubled so it stays inside the single-quoted literal, and a
            // null name is treated as empty.
            string sql = string.Format("select * from s_StatInfo where statname='{0}'", (procName ?? "").Replace("'", "''"));
            System.Data.DataTable dt = null;
            try
            {
                dt = DataSource.ExecuteQuery(sql);
            }
            catch (Exception dex)
            {
                Console.Write(dex.Message);
            }
            return dt;
        }
    }
}
