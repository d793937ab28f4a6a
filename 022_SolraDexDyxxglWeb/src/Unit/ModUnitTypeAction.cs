/*
 * Changes a unit's type, but only when the unit belongs to the session's node. It runs the
 * SYNB01_ChangeUnitType procedure locally, then sends a sync package that carries the B01 row
 * together with the same procedure call. isCurNodeData tells the view whether the change was made.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using System.Data;
using System.Data.SqlClient;

namespace SolraDex.Dyxxgl.Web.Unit
{
    class ModUnitTypeAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string unitid = request["unitid"] ?? "";
            string newType = request["newtype"] ?? ""; 
            // NODE_ID is read outside the try block, so a session without it throws out of
            // Execute.
            string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
            bool isCurNodeData = false;
            //如果修改类型的单位不是本节点创建的数据，不允许修改（2010-6-1）

            try
            {
                if (unitid != "")
                {
                    /// 获得当前节点
                    DataTable dtTemp = DataSource.ExecuteQuery("select r.nodeid from b01 left join b01_node_R r on b01.b00=r.b00 where b01.b00='" + unitid.Replace("'", "''") + "'");
                    // A unit with no rows leaves isCurNodeData false and changes nothing.
                    if (dtTemp.Rows.Count > 0)
                    {
                        // 是当前节点
                        if (dtTemp.Rows[0].ItemArray[0].ToString() == nodeid)
                        {
                            isCurNodeData = true;                                                            
                            DataSource.ExecuteNonQuery("Execute dbo.SYNB01_ChangeUnitType @b00='" + unitid.Replace("'", "''") + "',@NewUnitType='" + newType.Replace("'", "''") + "'");

                            // The package is addressed from the current node and carries the B01
                            // row as an Add.
                            DXA.Adapter.JalviRex.SendParaObj sendPara = new DXA.Adapter.JalviRex.SendParaObj(nodeid, "", 2000);
                            sendPara.Addtable(new DXA.Adapter.JalviRex.tableSendObj(unitid, "B01", DXA.Adapter.JalviRex.EnumCommon.HandleTypes.Add));
                            sendPara.AddProcedure(" dbo.SYNB01_ChangeUnitType @b00='" + unitid.Replace("'", "''") + "',@NewUnitType='" + newType.Replace("'", "''") + "'");
                            ///重发消息
                            ///修改操作的同步编码消息存在问题   消息由以前某节点发上来 修改其单位 再下发同步消息 下级节点无法执行存储过程
                            ///用该方法 采用附加存储过程的方式避免了该问题
                            sendPara.SendSingleBag();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return mapping.FindForward("error");
            }
            // isCurNodeData is false both when unitid is empty and when the unit belongs to
            // another node.
            form.Ctx.Put("isCurNodeData", isCurNodeData);
            return mapping.FindForward("success");
        }
    }
}
