/*
 * Replaces a unit's Stat_RptUnitRel rows with the comma-separated values in str. It then loads
 * what the relation view needs: the unit's new rows and either the child units of parentid or the
 * top-level units of the session's node and system.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using System.Collections;
using NVelocity.Context;
namespace SolraDex.Stat.Web.MeldaLin{ 
    /// <summary>
    /// SaveRelAction 的摘要说明。
    /// </summary>
    class SaveRelAction : SolraDex.ezWeb.Controller.Action
    {
        public SaveRelAction()
        {
          
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string str = request["str"] ?? "";
            string uid = request["uid"] ?? "";

            if (uid != "")
            {
                uid = request["uid"].ToString();
            }
            string sql1 = "select * from Stat_RptUnitRel where uid='" + uid.Replace("'", "''") + "'";            
            DataTable dt1 = DataSource.ExecuteQuery(sql1);
            if (dt1.Rows.Count > 0) //存在 则删除
            {
                string sql2 = "delete from Stat_RptUnitRel where uid='" + uid.Replace("'", "''") + "'";
                DataSource.ExecuteNonQuery(sql2);
            }

            if (str != "")
            {
                // Each value becomes one row of uid, the value and an empty third column, in the
                // table's column order. Duplicates are inserted as given, and an empty str leaves
                // the unit with no rows.
                string[] list = str.Split(',');
                foreach (string value in list)
                {                                       
                    string sql = "insert into Stat_RptUnitRel values('" + uid.Replace("'", "''") + "','" + value.Replace("'", "''") + "','')";
                    DataSource.ExecuteNonQuery(sql);               
                }
            }

            string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
            string systemid = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";    
           
            if (uid != "")
            {
                uid = request["uid"].ToString();
                string sql3 = "select * from Stat_RptUnitRel where uid='" + uid.Replace("'", "''") + "'";
                DataTable dt2 = DataSource.ExecuteQuery(sql3);
                // "ds" is put only when rows exist, so the view must cope with its absence.
                if (dt2.Rows.Count > 0)
                {
                    form.Ctx.Put("ds", dt2);
                }
            }
            string parentid = request["parentid"] ?? "";
            Stat_RptUnitsDAO unitdao = new Stat_RptUnitsDAO();
            // parentid values other than empty and the fixed GUID literal load that unit's
            // children. Otherwise top-level units are loaded. The DAO is also put in the context
            // so the view can call it.
            if (
           (!((parentid == "") || (parentid == "{00000000-0000-0000-0000-000000000000}")))
           )
            {
                //子节点
                DataTable childnodes = unitdao.GetChildUnitRel(parentid);
                form.Ctx.Put("nodes", childnodes);
            }
            else
            {
                //一级节点
                DataTable nodes = unitdao.GetUnitRel(nodeid, systemid);
                form.Ctx.Put("nodes", nodes);
            }
            form.Ctx.Put("dao", unitdao);
            return mapping.FindForward("success");
        }
    }
}
