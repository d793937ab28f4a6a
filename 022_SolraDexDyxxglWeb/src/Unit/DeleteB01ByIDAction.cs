/*
 * Deletes a unit (its B01 row and its ZB02 code) after a series of guards. First it picks another
 * unit for the page to show next. If the unit still has sub-units or organs, it forwards to
 * "success" with that list and deletes nothing. If the unit is shared, or was not created on this
 * node, it forwards to "error" with a message in "unitRemind". Otherwise it logs the deletion,
 * evaluates a node rule, deletes ZB02 then B01 inside a transaction, and commits. Only when the
 * rule check returned true does it call obbevikOperation to pass the delete on. Any exception puts
 * its message into "errInfo", rolls back and forwards to "error".
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Configuration;
using System.Net.Mail;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;
using System.Data;
using SolraDex.ezWeb.Log;
using SolraDex.DXA.Adapter.JalviRex;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.Unit
{
    public class DeleteB01ByIDAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strsql = "";
            DataTable dt;
            DataOpType loginfo;
            string unitID = request["unitid"] ?? "";
            string nodeID = request["nodeid"] ?? "";
            // Context values are fallbacks for missing request parameters. Both ids are required;
            // otherwise the action forwards to "success" with no change.
            if (unitID == "")
            {
                unitID = form.Ctx.Get("unitid") + "";
            }
            if (nodeID == "")
            {
                nodeID = form.Ctx.Get("nodeid") + "";
            }
            if (unitID == "" || nodeID == "")
            {
                return mapping.FindForward("success");
            }
            SqlConnection con = DataSource.Connection();
            SqlCommand cmd = new SqlCommand();
            // BeginTransaction needs an open connection, so DataSource.Connection must return one
            // already opened. Only statements run with cmd belong to this transaction; the checks
            // and reads below use separate DataSource calls.
            SqlTransaction tx = con.BeginTransaction();
            cmd.Connection = con;
            cmd.Transaction = tx;
            #region try
            try
            {
                //获取组织树中的第一个单位的主键
                string sql = "select top 1 B00 from B01 where b00<>'" + unitID.Replace("'", "''") + "'";
                // Picks any unit other than the one being deleted. If no other unit exists,
                // Rows[0] throws and the catch forwards to "error".
                DataTable dt2 = DataSource.ExecuteQuery(sql);
                if (dt2.Rows[0].ToString() != unitID)
                {
                    // The chosen unit id and its type from dbo.GetUnitTypeOfJB005 go into the
                    // context as "unitid" and "utype", so the page can move to that unit
                    // afterwards.
                    string newunitid = dt2.Rows[0].ItemArray[0].ToString();
                    sql = "select dbo.GetUnitTypeOfJB005('" + newunitid + "') as utype";
                    dt2 = DataSource.ExecuteQuery(sql);
                    //设置下一个单位的类型到session中。
                    if (dt2.Rows.Count > 0)
                    {
                        form.Ctx.Put("utype", dt2.Rows[0].ItemArray[0].ToString());
                    }
                    form.Ctx.Put("unitid", newunitid);

                }
                dt = SolraDex.Dyxxgl.Data.Unit.GetSubUnitsByUnitID(nodeID, unitID);
                // Sub-units block the deletion. The empty transaction is committed, and the list
                // goes to the view as "units" under the "success" forward, so the unit is kept.
                if (dt.Rows.Count > 0)
                {
                    form.Ctx.Put("units", dt);
                    tx.Commit();
                    con.Close();
                    //删除单位报错(下属单位)，提醒给出一个必须内容。
                    return mapping.FindForward("success");
                }
                // Organs are checked only after sub-units. They block the deletion the same way,
                // under "organs".
                dt = SolraDex.Dyxxgl.Data.Unit.GetOrganByUnitID(nodeID, unitID);
                if (dt.Rows.Count > 0)
                {
                    form.Ctx.Put("organs", dt);
                    tx.Commit();
                    con.Close();
                    //删除单位报错(下属处室)，提醒给出一个必须内容。
                    return mapping.FindForward("success");
                }
                //可能调换顺序，比如先删除单位(报错，单位下应该还有处室)，
                //然后删除处室(就变成共享数据了。而不是本节点的数据了。除非重新复制回来)。
                string unitRemind = string.Empty;
                // 首先，判断删除的单位是不是共享单位，如果是共享单位，则删除不掉，提示用户要先取消共享，再删除。
                if (DataSource.ExecuteQuery("select * from b01 where b01.b00='" + unitID.Replace("'", "''") + "' and bjxb0198=1 and bjxb0199=1").Rows.Count == 1)
                {
                    // Reached when the unit's B01 row has both bjxb0198 and bjxb0199 equal to 1.
                    // The unit id stays in the context so the page remains on this unit.
                    unitRemind = "当前单位是共享单位，不能删除！如果要删除，请先取消共享！";
                    form.Ctx.Put("unitRemind", unitRemind);
                    form.Ctx.Put("unitid", unitID);
                    tx.Rollback();
                    con.Close();
                    return mapping.FindForward("error");
                }
                // The unit counts as created on this node only if it has a b01_node_r row with pk
                // = 1.
                if (DataSource.ExecuteQuery("select * from b01_node_r where b00='" + unitID.Replace("'", "''") + "' and pk=1").Rows.Count == 0)
                {
                    unitRemind = "当前单位不是本节点创建，不能删除！";
                    form.Ctx.Put("unitRemind", unitRemind);
                    form.Ctx.Put("unitid", unitID);
                    tx.Rollback();
                    con.Close();
                    return mapping.FindForward("error");
                }
                //加入日志
                loginfo = DataOpType.Delete;
                string selectSql = "select * from b01 where b00='" + unitID.Replace("'", "''") + "'";
                // Fetched before the delete, so the log remark can still read the row's first two
                // columns.
                DataTable dataTable = DataSource.ExecuteQuery(selectSql);
                String remark = "删除单位ID为" + dataTable.Rows[0][0] + "，单位的名称为" + dataTable.Rows[0][1];
                SolraDex.ezWeb.Log.IevLog logger = ezWeb.Log.LogManage.getLogger(typeof(DeleteB01ByIDAction));
                logger.DataModify("删除单位操作！", remark, "B01", loginfo, unitID);

                //---------------------------------删除相应的消息条件-----------
                {
                    // 删除生成自动消息的条件
                    SolraDex.DXA.Adapter.JalviRex.AppVariable.conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
                    SolraDex.DXA.Adapter.JalviRex.AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
                    SolraDex.DXA.Adapter.JalviRex.AppVariable.PicPath = ezWeb.Constant.AppPath + "照片";
                    // The AppVariable connection (from the DBConStr app setting), log path and
                    // picture path are assigned just above, before NodeRule is built. They are set
                    // through the type name, so every request shares them.
                    SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule nr = new SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule(unitID, "B01", SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.DELETE);
                    nr.CheckRuleVersion = true;
                    // checkRule runs while the unit rows still exist. Its result decides whether
                    // obbevikOperation is called after the commit.
                    bool flag = nr.checkRule();
                    // ZB02 is deleted before B01, and both deletes go through cmd, so they commit
                    // or roll back together.
                    strsql = "delete from ZB02 where Dmcod ='" + unitID.Replace("'", "''") + "'";
                    DataSource.ExecuteNonQuery(strsql, cmd);
                    strsql = "delete from B01 where B00 ='" + unitID.Replace("'", "''") + "'";
                    DataSource.ExecuteNonQuery(strsql, cmd);
                    // The commit happens before obbevikOperation, so that call runs after the
                    // deletion is final and outside the transaction.
                    tx.Commit();
                    con.Close();
                    //若规则存在，那么修改组织的数据
                    if (flag == true)
                    {
                        DataSource.obbevikOperation("b01,zb02", unitID, SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.DELETE, nodeID, "", false);
                    }
                }
                return mapping.FindForward("success");
            }
            #endregion
            #region catch
            catch (Exception e)
            {

                form.Ctx.Put("errInfo", e.Message);
                // tx.Connection is null once the transaction has been committed or rolled back.
                // This skips a second rollback when the exception came after Commit, for example
                // from obbevikOperation.
                if (tx.Connection != null)
                {
                    tx.Rollback();
                }
                con.Close();
                return mapping.FindForward("error");
            }
            #endregion
        }
    }
}
