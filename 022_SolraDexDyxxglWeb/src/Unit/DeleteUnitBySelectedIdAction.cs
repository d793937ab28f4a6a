/*
 * Deletes a batch of units whose ids arrive as 36-character GUIDs joined with no separator, read
 * from the request or the form context. Execute splits the batch and checks each unit's node in
 * B01_node_R. A unit owned by the session's node goes to DeleteUnitByGuid, and any other unit gets
 * a "not in this node" message. DeleteUnitByGuid refuses to delete a unit that has sub-units,
 * linked organisations, sharing flags set, or no creator row for the node; otherwise it deletes
 * the B01 and ZB02 rows in one transaction, may send a sync operation, and writes a log entry. The
 * two methods share the bDelete field, and Execute reads it after each unit to collect the ids
 * that were not deleted.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;

namespace SolraDex.Dyxxgl.Web.Unit
{
    public class DeleteUnitBySelectedIdAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// DeleteUnitByGuid writes this flag and Execute reads it right after each call. Execute
        /// resets it at the top of every loop pass and DeleteUnitByGuid resets it again on entry,
        /// so it only ever describes the unit just handled.
        /// </summary>
        bool bDelete = false;//判断删除操作是否成功
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string remind = "";
            string oneremind = "";
            string nodeleteunitids = "";
            bool isOtherNodeData = true;//其他节点数据,只提醒一次
            // The request value wins. The form context is only a fallback when the request value
            // is missing or empty.
            string unitids = request["selectedid"] ?? "";
            string nodeid = request["nodeid"]==null?"":request["nodeid"];
            if (unitids == "") {
                // string.Concat on a null context value yields an empty string, so a missing key
                // falls through to the check below.
                unitids = string.Concat(form.Ctx.Get("selectedid"));
            }
            if (nodeid == "") {
                nodeid = string.Concat(form.Ctx.Get("nodeid"));
            }
            // If either value is missing, the action forwards with nothing put in the context, not
            // even bsuccess.
            if (unitids == "" || nodeid == "") {
                return mapping.FindForward("success");
            }
            // Integer division gives the number of whole GUIDs. For example, 108 characters give 3
            // ids, and any trailing characters short of 36 are ignored.
            int Count = unitids.Length / 36;
            // This is an empty string when the session has no node. In that case every unit takes
            // the else branch and none is deleted.
            string curNodeId = string.Concat(HttpContext.Current.Session["node_id"]);
            try
            {
                for (int i = 0; i < Count; i++)
                {
                    bDelete = false;
                    // Takes the i-th 36-character slice. For example, i = 1 reads characters 36 to
                    // 71.
                    string strGuid = unitids.Substring(36 * i, 36);
                    //如果删除的单位是别的节点的创建数据，不允许删除(2010-6-1)
                    DataTable temp = DataSource.ExecuteQuery("select r.nodeid from B01 left join B01_node_R r on B01.B00=r.B00 where B01.B00='" + strGuid.Replace("'", "''") + "'");
                    // The first column of the first row is the node linked to the unit. An id with
                    // no B01 row returns no rows, so Rows[0] throws and the outer catch reports
                    // bsuccess false.
                    if (curNodeId != "" && temp.Rows[0].ItemArray[0].ToString() == curNodeId)
                    {
                        oneremind = DeleteUnitByGuid(curNodeId, strGuid);
                    }
                    else
                    {
                        // haveNotInCurNodeData is put only once per request, however many foreign
                        // units the batch holds.
                        if (isOtherNodeData)
                        {
                            form.Ctx.Put("haveNotInCurNodeData", true);
                            isOtherNodeData = false;
                        }
                        // The message uses the unit's caption from zb02 rather than its GUID.
                        temp = DataSource.ExecuteQuery("select dmcpt from zb02 where dmcod='" + strGuid.Replace("'", "''") + "'");
                        oneremind = temp.Rows[0].ItemArray[0].ToString() + "的数据不属于当前节点未能删除";
                    }
                    remind += oneremind;
                    // bDelete is still false here for foreign units, because nothing set it after
                    // the reset at the top of the loop.
                    if (!bDelete) {
                        nodeleteunitids += strGuid;
                    }
                }

                // Messages for all units are joined with no separator. A successfully deleted unit
                // adds an empty string.
                form.Ctx.Put("unitRemind", remind);//返回删除失败信息
                // nodeleteunitids has the same layout as the input: whole 36-character GUIDs
                // joined together.
                form.Ctx.Put("nodeleteunitids", nodeleteunitids);
                form.Ctx.Put("bsuccess", true);
                return mapping.FindForward("success");
            }
            catch (Exception ex)
            {
                // Units deleted before the exception stay deleted, because each unit commits its
                // own transaction. The view tells the two outcomes apart only by bsuccess, since
                // both paths forward to "success".
                form.Ctx.Put("bsuccess", false);
                return mapping.FindForward("success");
            }
        }
        /// <summary>
        /// 删除objectid
        /// </summary>
        /// <param name="strGuid"></param>
        private string DeleteUnitByGuid(string nodeid, string strGuid)
        {
            //删除是如果还存在下级单位（2010-6-11）
            string cmdText = "";
            // unitRemind and organRemind hold the refusal text. Both stay empty only when the unit
            // was deleted.
            string unitRemind = "";
            string organRemind = "";
            SqlConnection myConnection = DataSource.Connection();
            SqlCommand myCommand = new SqlCommand();
            SqlTransaction myTrans;
            // The transaction covers only the statements run through myCommand, which are the two
            // deletes. The checks before them are made through calls that do not receive
            // myCommand.
            myTrans = myConnection.BeginTransaction();
            myCommand.Transaction = myTrans;
            myCommand.Connection = myConnection;
            bDelete = false;//初始化
            System.Data.DataTable dt = null;
            System.Data.DataTable dtTemp = null;
            try
            {
                // The checks run in a fixed order: sub-units, then organisation links, then the
                // sharing flags, then the creator row. The first check that fails sets a message
                // and stops the later ones.
                dt = Data.Unit.GetSubUnitsByUnitID(nodeid, strGuid);
                if (dt.Rows.Count > 0)
                {
                    dtTemp = Data.Unit.GetUnitByID(strGuid, nodeid);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (unitRemind == "")
                        {
                            // The first sub-unit starts the message with the parent's name from
                            // GetUnitByID. Later sub-unit names are appended directly with no
                            // separator.
                            unitRemind = "单位 " + dtTemp.Rows[0]["B01_B0101"] + "存在以下下级单位：" + dt.Rows[i]["B0101"];
                        }
                        else
                        {
                            unitRemind += dt.Rows[i]["B0101"];
                        }
                    }
                }
                // Organisation links are checked only when no sub-units were found.
                if (unitRemind == "")
                {
                    dt = Data.Unit.GetOrganByUnitID(nodeid, strGuid);
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            dtTemp = Data.Unit.GetUnitByID(strGuid, nodeid);
                            if (organRemind == "")
                            {
                                organRemind = "单位" + dtTemp.Rows[0]["B01_B0101"] + "与以下组织进行了关联：" + dt.Rows[i]["Dmcpt"];
                            }
                            else
                            {
                                organRemind += dt.Rows[i]["PartyMana.Dmcpt"];
                            }
                        }
                    }
                    // The sharing and creator checks run only when no sub-unit and no organisation
                    // link was found.
                    if (unitRemind == "" && organRemind == "")
                    {
                        // A unit counts as shared when its B01 row has both bjxb0198 and bjxb0199
                        // equal to 1, and exactly one such row must match.
                        if (DataSource.ExecuteQuery("select * from b01 where b01.b00='" + strGuid.Replace("'", "''") + "' and bjxb0198=1 and bjxb0199=1").Rows.Count == 1)
                        {
                            bDelete = false;
                            unitRemind = "当前单位是共享单位，不能删除！如果要删除，请先取消共享！";
                        }
                        else if (DataSource.ExecuteQuery("select * from b01_node_r where b00='" + strGuid.Replace("'", "''") + "' and pk=1").Rows.Count == 0)
                        {
                            bDelete = false;
                            unitRemind = "当前单位不是本节点创建，不能删除！";
                        }
                        else
                        {
                            // These static AppVariable settings are assigned before NodeRule is
                            // built. The connection comes from the DBConStr application setting.
                            SolraDex.DXA.Adapter.JalviRex.AppVariable.conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
                            SolraDex.DXA.Adapter.JalviRex.AppVariable.LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
                            SolraDex.DXA.Adapter.JalviRex.AppVariable.PicPath = SolraDex.ezWeb.Constant.AppPath + "照片";
                            SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule rule = new SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule(strGuid, "B01", SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Delete);
                            rule.CheckRuleVersion = true;
                            // The rule result is taken before the delete runs. It decides whether
                            // the delete operation is sent on after the rows are removed.
                            bool useDeleteRule = rule.checkRule();
                            cmdText = "delete from B01 where B00='" + strGuid.Replace("'", "''") + "'";
                            // B01 is deleted first, then ZB02. Both statements run on the same
                            // transactional command.
                            DataSource.ExecuteNonQuery(cmdText, myCommand);
                            cmdText = "delete from ZB02 where Dmcod ='" + strGuid.Replace("'", "''") + "'";
                            DataSource.ExecuteNonQuery(cmdText, myCommand);
                            bDelete = true;//设置删除成功标志为真
                            if (useDeleteRule)
                            {
                                // The sync operation names both tables and uses the session's
                                // node_id.
                                DataSource.obbevikOperation("b01,zb02", strGuid, SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Delete, HttpContext.Current.Session["node_id"].ToString(),"",false);
                            }
                        }
                    }
                }
                // The commit also runs when a check refused the delete, in which case the
                // transaction holds no writes.
                myTrans.Commit();
                myConnection.Close();
                // The log is written only after the commit. It passes the static
                // Data.Unit.strLogOldB01B99 text and then clears it, so the next deletion does not
                // reuse it.
                if (bDelete)//增加删除成功，记录日志
                {
                    SolraDex.ezWeb.Log.DataOpType optype = SolraDex.ezWeb.Log.DataOpType.Delete;
                    System.Data.DataTable odt = Data.Unit.GetUnitByID(strGuid, nodeid);
                    SolraDex.ezWeb.Log.IevLog ievLog = SolraDex.ezWeb.Log.LogManage.getLogger(typeof(DeleteUnitBySelectedIdAction));
                    ievLog.DataModify("删除单位操作！", Data.Unit.strLogOldB01B99, "B01", optype, strGuid);
                    Data.Unit.strLogOldB01B99 = "";
                }
            }
            catch (Exception ex)
            {
                // After Commit the transaction's Connection becomes null, so an exception raised
                // after committing, such as during logging, skips the rollback.
                if (myTrans.Connection != null)
                {
                    myTrans.Rollback();
                }
                myConnection.Close();
            }
            // After a refusal only one of the two messages is non-empty, because organisation
            // links are checked only when unitRemind is empty. After a successful delete both are
            // empty.
            if (organRemind == "")
            {
                return unitRemind;//返回删除失败信息
            }
            else
            {
                return unitRemind + organRemind;//返回删除失败信息
            }
        }
    }
}
