/*
 * Deletes one organisation after checks. It takes organid and nodeid from the request, falling
 * back to the context. It looks up the node's first organisation and its type for the page. If the
 * organisation has child organisations or people, it only lists them. Otherwise it logs the
 * deletion, runs the NodeRule check, and deletes the rows in one batch on a transaction. When the
 * rule check passed, it runs the sync operation. Commit and Close happen on every normal exit. On
 * any exception the transaction is rolled back and the error forward is used.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using SolraDex.Dyxxgl.Data;
using NVelocity;
using SolraDex.DXA.Adapter.JalviRex.DYGL;
using JalviRex = SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.Dyxxgl.Web.Organ
{
    public class DeleteD01ByIDAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strSql = "";
            DataTable dt;
            string strGuid = request["organid"] ?? "";
            string nodeID = request["nodeid"] ?? "";
            string havegoback = request["havegoback"] ?? "";  //是否有返回
            bool bDelete = false;  //可以完成删除操作
            // havegoback is echoed back unchanged for the page.
            form.Ctx.Put("havegoback", havegoback);
            if (strGuid == "")
            {
                strGuid = form.Ctx.Get("organid")+""; 
            }
            if (nodeID == "")
            {
                nodeID = form.Ctx.Get("nodeid")+"";
            }
            // Without both ids nothing is queried, and the success forward is returned at once.
            if (strGuid == "" || nodeID == "")
            {
                return mapping.FindForward("success");
            }
            // 创建连接
            SqlConnection conn = DataSource.Connection();
            SqlCommand comm = new SqlCommand();
            // comm carries this transaction. Only statements run through comm are undone by the
            // Rollback in the catch.
            SqlTransaction st = conn.BeginTransaction();
            comm.Connection = conn;
            comm.Transaction = st;
            try
            {
                //判断组织是否属于传入的节点
                string findOrgStr = "select top 1 d01.d00 from d01 inner join D01_Node_R as DNR on D01.D00= DNR.D00  where DNR.NodeID ='"+nodeID.Replace("'", "''")+"' or dbo.IsParentChildNode('"+ nodeID.Replace("'", "''")+"',DNR.NodeID) = 1";
                dt = DataSource.ExecuteQuery(findOrgStr); //先按照节点id查询组织ID

                // If the node's first organisation (on the node itself or a descendant per
                // IsParentChildNode) is not the one being deleted, the context gets otype and
                // organid for that first organisation. Any organid already in the context is
                // replaced.
                if (dt.Rows[0].ItemArray[0].ToString()!=strGuid)
                {
                    string orgstr = dt.Rows[0].ItemArray[0].ToString();   //按照节点查询出组织ID
                    findOrgStr = "select dbo.GetOrgTypeOfJB006('"+orgstr.Replace("'", "''")+"') as otype";
                    dt = DataSource.ExecuteQuery(findOrgStr);
                   
                    if (dt.Rows.Count > 0)
                    {
                        form.Ctx.Put("otype", dt.Rows[0].ItemArray[0].ToString());
                    }
                    form.Ctx.Put("organid", orgstr);
                }
                //查询组织下有没有下级组织
                dt = SolraDex.Dyxxgl.Data.Organ.GetChildOrgan(nodeID, strGuid);
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        form.Ctx.Put("organs", dt);
                        // With child organisations present, the list goes to the page and the
                        // method commits and returns. Nothing is deleted or logged.
                        st.Commit();
                        conn.Close();
                        return mapping.FindForward("success");
                    }
                }

                //查询组织人员是否存在，若存在则查询出来返回页面
                dt = SolraDex.Dyxxgl.Data.Organ.GetPersonByOrganID(nodeID, strGuid);
                if (dt != null)
                {
                    // People under the organisation block deletion. They are put into persons, and
                    // the method commits without deleting.
                    if (dt.Rows.Count > 0)
                    {
                        form.Ctx.Put("persons", dt);
                    }
                    else
                    {
                        #region 添加日志信息
                        //添加日志信息
                        SolraDex.ezWeb.Log.DataOpType opType = SolraDex.ezWeb.Log.DataOpType.DELETE;
                        // The D01 row is read before it is deleted. Its first two columns fill the
                        // log text, so the log entry is written first.
                        string selectSql = "select * from D01 where D00='" + strGuid.Replace("'", "''") + "'";
                        DataTable dbTable = DataSource.ExecuteQuery(selectSql);
                        string str = "删除组织ID为" + dbTable.Rows[0][0] + "，" + "组织的名称为" + dbTable.Rows[0][1];
                        IevLog logger = LogManage.getLogger(typeof(DeleteD01ByIDAction));
                        logger.DataModify("删除组织操作！", str, "D01", opType, strGuid);

                        #endregion

                        // These are static AppVariable settings, reassigned on every delete before
                        // NodeRule is built.
                        JalviRex.AppVariable.conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
                        JalviRex.AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + @"MessageLog\Dy\";
                        JalviRex.AppVariable.PicPath = SolraDex.ezWeb.Constant.AppPath + "照片";//照片路径
                        JalviRex.DYGL.NodeRule nr = new JalviRex.DYGL.NodeRule(strGuid, "D01", JalviRex.EnumCommon.HandleTypes.DELETE);
                        nr.CheckRuleVersion = true;
                        // check only decides whether the sync operation runs. The three delete
                        // statements below run whatever it returns.
                        bool check = nr.checkRule();

                        // The PartyMana row, the D01 row and the Dyxxgl_DeleteOrg procedure go out
                        // as one batch on comm, inside the transaction.
                        strSql = "delete from PartyMana where Dmcod ='" + strGuid.Replace("'", "''") + "';\n ";
                        strSql = strSql + "delete from D01 where D00 ='" + strGuid.Replace("'", "''") + "';\n ";
                        strSql = strSql + "execute Dyxxgl_DeleteOrg @d00='" + strGuid.Replace("'", "''") + "';\n ";
                        DataSource.ExecuteNonQuery(strSql, comm);

                        bDelete = true;

                        //最后执行节点关系和组织同步关系删除
                        if(check)
                        {
                            // Runs only when checkRule returned true, after the batch, with the
                            // D01 and partymana names, the organisation id and the node id.
                            DataSource.obbevikOperation("D01,partymana", strGuid, JalviRex.EnumCommon.HandleTypes.DELETE, nodeID, "", false);
                        }
                    }
                }


                st.Commit();
                conn.Close();


                return mapping.FindForward("success");
            }
            catch (Exception ex)
            {
                // Once a transaction is committed or rolled back its Connection is null, so
                // Rollback is only tried while it is still pending.
                if (st.Connection != null)
                {
                    st.Rollback();
                }
                conn.Close();
                return mapping.FindForward("error");
            }
        }
    }
}
