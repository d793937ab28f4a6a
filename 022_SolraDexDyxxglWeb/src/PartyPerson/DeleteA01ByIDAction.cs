/*
 * Deletes one person row from A01 when it is not shared and was created by the current session
 * node. Two checks gate the delete: the row must have bjxa0198=2, and its a01_node_r link to the
 * session node must have PK read as True. Failing either check puts errInfo and returns the error
 * forward. The NodeRule adapter is configured and checked before the delete, the row is deleted,
 * and a delete notification is sent when the rule check passed. Any exception's message becomes
 * errInfo.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.DXA.Adapter.JalviRex;
using System.Data.SqlClient;
using System.Configuration;
using SolraDex.ezWeb;


using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using NVelocity.Context;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;
namespace SolraDex.Dyxxgl.Web.PartyPerson
{
   public class DeleteA01ByIDAction:SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            AbstractContext context = (AbstractContext)form.Ctx;
            string strSql = "";
            // The id comes from the request, falling back to the context. With neither, the action
            // returns success without touching the database.
            String strId = request["personid"] ?? "";
                if (strId == "")
                {
                    strId = string.Concat(context.Get("personid"));
                }
                if (strId == "")
                {
                    return (mapping.FindForward("success"));
                }
                string strSafeId = strId.Replace("'", "''");
                try
                {
                    // Exactly one matching row is required. Zero rows, from a bjxa0198 other than
                    // 2 or an unknown id, is reported as a shared person.
                    if (DataSource.ExecuteQuery
                    ("select * from a01 where a00='" + strSafeId + "' and bjxa0198=2").Rows.Count != 1)
                    {
                        context.Put("errInfo", "不能删除共享人员");
                        
                        return (mapping.FindForward("error"));
                    }
                    string strNodeId = System.Web.HttpContext.Current.Session["node_id"].ToString().Replace("'", "''");
                    //判断节点id是不是和参数里面的相同，如果不同，说明这条信息不是本节点所创建的，不能删除
                    if (DataSource.ExecuteScalar("select PK from a01_node_r where a00='" + strSafeId + "' and nodeid='" + strNodeId + "'").ToString() != "True")
                    {
                        context.Put("errInfo", "不是本节点创建！");
                        return (mapping.FindForward("error"));
                    }

                    // Repeats the bjxa0198 test and adds a plain existence test on the node link.
                    // Falling past this block gives the shared-person error again.
                    if (DataSource.ExecuteQuery
                     ("select * from a01 where a00='" + strSafeId + "' and bjxa0198=2").Rows.Count == 1
                     &&
                     DataSource.ExecuteQuery("select * from a01_node_r where a00='" + strSafeId + "' and nodeid='" + strNodeId + "'").Rows.Count > 0
                        )
                    {


                        // The adapter's static connection, log path and photo path are assigned on
                        // every request before NodeRule is built from this person id.
                        AppVariable.conn = new SqlConnection(ConfigurationManager.AppSettings["DBConStr"]);
                        AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
                        AppVariable.PicPath = SolraDex.ezWeb.Constant.AppPath + "照片";

                        SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule sn = new SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule(strId, "A01", EnumCommon.HandleTypes.to_Del);
                        sn.CheckRuleVersion = true;



                        // The rule result and the person type are both read before the DELETE
                        // runs, while the A01 row still exists.
                        bool blnRule = sn.checkRule();
                        string strPerType = string.Concat(DataSource.ExecuteScalar("select bjxa0111 from a01 where a00='" + strSafeId + "'"));

                        strSql = "delete from A01 where A00 ='" + strSafeId + "'";
                        // For type P4, compared after ToUpper, the Dyxxgl_Update_Data call is sent
                        // in the same batch as the delete.
                        if (strPerType.ToUpper() == "P4")
                        {
                            strSql += "\n exec [Dyxxgl_Update_Data]";
                        }
                        DataSource.ExecuteNonQuery(strSql);
                        if (blnRule)
                        {
                            // Passes the unescaped id and the session node_id; skipped when
                            // checkRule returned false.
                            DataSource.obbevikOperation("a01",
                                  strId, EnumCommon.HandleTypes.to_Del, System.Web.HttpContext.Current.Session["node_id"].ToString(), "", false);
                        }

                        return (mapping.FindForward("success"));
                    }

                    context.Put("errInfo", "不能删除共享人员");
                    return (mapping.FindForward("error"));

                }

                catch (Exception e)
                {
                    context.Put("errInfo", e.Message);

                    return (mapping.FindForward("error"));
                }



            }
       }
   }
