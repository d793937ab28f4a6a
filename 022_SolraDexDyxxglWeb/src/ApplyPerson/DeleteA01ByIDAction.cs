/*
 * Deletes one A01 record by its a00 key, which comes from the request or the form context, and
 * then optionally syncs the delete. The record must have bjxa0198 equal to 2 and must be linked in
 * a01_node_r to the session's node_id. Before deleting, it sets values on AppVariable and runs a
 * NodeRule DELETE check. The delete runs whatever that check returns; the result only decides
 * whether ObbevikCommon.DoObbevik is called afterwards. Any exception becomes an errInfo message
 * and the error forward.
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Config;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using SolraDex.Dyxxgl.Data;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.DXA.Adapter.JalviRex.DYGL;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.ApplyPerson
{
    public class DeleteA01ByIDAction : SolraDex.ezWeb.Controller.Action
    {
        /// <param name="request">HttpRequest</param>
        /// <param name="response">HttpResponse</param>
        /// <param name="form">ActionForm</param>
        /// <param name="mapping">ActionMapping</param>
        /// <returns>ActionForward</returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string delSql = "";
            // The request parameter takes priority. The form context is read only when the
            // parameter is missing or empty.
            string personid = request["personid"] ?? "";
            if (personid=="")
            {
                // Appending "" turns a null context value into an empty string, so the next test
                // catches both cases.
                personid = form.Ctx.Get("personid")+"";
            }
            if (personid == "")
            {
                // With no id at all, nothing is queried or deleted, and the action still reports
                // success.
                return mapping.FindForward("success");
            }
            // Single quotes are doubled because the id is concatenated into SQL string literals.
            // NodeRule and DoObbevik get the unescaped personid.
            string sqlPersonid = personid.Replace("'", "''");
            try
            {
                // Exactly one matching row is required. No such id, another bjxa0198 value, or
                // duplicate rows all end at the error forward.
                if (DataSource.ExecuteQuery("select * from a01 where a00='" + sqlPersonid + "' and bjxa0198=2").Rows.Count!=1)
                {
                    form.Ctx.Put("errInfo", "不能删除共享人员");
                    return mapping.FindForward("error");
                }
                //判断是否是本节点创建
                Object otjct = DataSource.ExecuteScalar("select PK from a01_node_r where a00='" + sqlPersonid + "' and nodeid='" + HttpContext.Current.Session["node_id"].ToString() + "'");
                // The scalar is compared as text with "True"; any other value ends at the error
                // forward.
                if (otjct.ToString() != "True")
                {
                    form.Ctx.Put("errInfo", "不是本节点创建！");
                    return mapping.FindForward("error");
                }

                // These two queries repeat the conditions already tested above.
                if (DataSource.ExecuteQuery("select * from a01 where a00='" + sqlPersonid + "' and bjxa0198=2").Rows.Count == 1)
                {
                    if (DataSource.ExecuteQuery("select * from a01_node_r where a00='" + sqlPersonid + "' and nodeid='" + HttpContext.Current.Session["node_id"].ToString() + "'").Rows.Count > 0)
                    {
                        delSql = "delete from A01 where A00 ='" + sqlPersonid + "'";
                        // These values are assigned through the AppVariable type itself rather
                        // than a per-request object, so every request shares them.
                        AppVariable.conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
                        AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + @"MessageLog\Dy\";
                        AppVariable.PicPath = Constant.AppPath + @"照片";
                        NodeRule rule = new NodeRule(personid, "A01", EnumCommon.HandleTypes.DELETE);
                        rule.CheckRuleVersion = true;
                        // The rule check runs before the delete, and its result is kept for the
                        // sync decision after it.
                        bool conflictBool = rule.checkRule();
                        
                        DataSource.ExecuteNonQuery(delSql);

                        //同步删除
                        string[] person = new string[] { personid };
                        string maintable = "a01";
                        // Only the main table a01 is named; the sync gets an empty list of other
                        // tables.
                        string[] otherTable = new string[] { };
                        if (conflictBool)
                        {
                            ObbevikCommon.DoObbevik(person, maintable, otherTable, new EnumCommon.HandleTypes[] { EnumCommon.HandleTypes.DELETE }, false);
                        }
                    }
                }

            
            // Reached after a delete, and also when the repeated checks above find no rows.
            return mapping.FindForward("success");
            }
            catch (Exception e)
            { form.Ctx.Put("errInfo", e.Message); return mapping.FindForward("error"); }
            
        }
    }
}
