/*
 * Moves an organisation, and optionally its linked unit, to a new parent within one transaction,
 * using stored procedures. It then gives persons whose BJXA0112 is this organisation the
 * organisation's node. When synnode is "1", it also re-parents the node in z_nodeTree and saves it
 * through S_SaveNodeInfo. After the commit it updates the indexes, ignoring failures. The outcome
 * goes to saveresult as two digits.
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data.SqlClient;
using System.Data;
using SolraDex.Dyxxgl.Data;
using System.Web;
using SolraDex.DXA.Adapter.JalviRex;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.Organ
{
    class OrganMoveAction : SolraDex.ezWeb.Controller.Action
    {
        public SqlTransaction myTrans;
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strD00 = "";
            string strD0127 = "";
            string nodeid = "";
            string strB00 = "";
            string b0144b = "";
            string nodeidb = "";
            // Each value comes from the posted form. An empty posted value falls back to the same
            // key in form.Ctx.
            strD00 = request.Form["organid"].ToString();
            if (strD00 == "")
            {
                strD00 = form.Ctx.Get("organid") + "";
            }
            strD0127 = request.Form["oparentcod"].ToString();
            if (strD0127 == "")
            {
                strD0127 = form.Ctx.Get("oparentcod") + "";
            }
            nodeid = request.Form["onodeid"].ToString();
            if (nodeid == "")
            {
                nodeid = form.Ctx.Get("onodeid") + "";
            }
            strB00 = request.Form["unitid"].ToString();
            if (strB00 == "")
            {
                strB00 = form.Ctx.Get("unitid") + "";
            }
            b0144b = request.Form["uparentcod"].ToString();
            if (b0144b == "")
            {
                b0144b = form.Ctx.Get("uparentcod") + "";
            }
            nodeidb = request.Form["unodeid"].ToString();
            if (nodeidb == "")
            {
                nodeidb = form.Ctx.Get("unodeid") + "";
            }
            // Each flag starts at 1 and becomes 0 only when its procedure returns 0. result1 stays
            // 1 when no unit move is requested. For example, "01" means the organisation procedure
            // returned 0 and the unit step was skipped or returned non-zero.
            int result = 1;
            int result1 = 1;
            SqlConnection connection = DataSource.Connection();
            SqlCommand command = new SqlCommand();
            myTrans = connection.BeginTransaction();
            try
            {
                SqlParameter p1 = new SqlParameter();
                p1.Direction = ParameterDirection.ReturnValue;
                SqlParameter[] paramArray = new SqlParameter[]{
                    p1,
                    new SqlParameter("@d00", strD00),
                    new SqlParameter("@d0127", strD0127),
                    new SqlParameter("@nodeid", nodeid),
                    new SqlParameter("@D0114_List",strB00)
                    };
                DataSource.ExecuteNonQuery("Dyxxgl_Org_InfoChange", System.Data.CommandType.StoredProcedure, paramArray,myTrans);
                // Reads the ReturnValue parameter from index 0, after the procedure has run.
                result = (int)paramArray[0].Value == 0 ? 0 : 1;

                // The unit step runs only when both unitid and unodeid are given.
                if (strB00 != "" && nodeidb != "")
                {
                    p1 = new SqlParameter();
                    p1.Direction = ParameterDirection.ReturnValue;
                    paramArray = new SqlParameter[]{

                    p1,
                    new SqlParameter("@b00", strB00),
                    new SqlParameter("@b0144b", b0144b),
                    new SqlParameter("@nodeid",nodeidb)};
                    DataSource.ExecuteNonQuery("Dyxxgl_Unit_InfoChange", System.Data.CommandType.StoredProcedure, paramArray,myTrans);
                    result1 = (int)paramArray[0].Value == 0 ? 0 : 1;
                }
                string organIdSql = strD00.Replace("'", "''");
                string nodeIdSql = nodeid.Replace("'", "''");
                // Persons whose node differs from the organisation's node are captured before the
                // update below clears the difference. Their index entries are refreshed after the
                // commit.
                DataTable dt = DataSource.ExecuteQuery("select a01.a00 from a01 left join a01_node_r on a01.a00=a01_node_r.a00 left join d01_node_r on a01.BJXA0112=d01_node_r.d00 where a01_node_r.nodeid <> d01_node_r.nodeid and d01_node_r.d00='" + organIdSql + "'", myTrans);
                DataSource.ExecuteQuery("update a01_node_r set nodeid=d01_node_r.nodeid from a01,d01_node_r where a01.a00=a01_node_r.a00 and a01.BJXA0112=d01_node_r.d00 and a01_node_r.nodeid <> d01_node_r.nodeid and d01_node_r.d00='" + organIdSql + "'", myTrans);
                // synnode "1" also moves the organisation's node itself under the new parent's
                // node.
                if (request.Form["synnode"].ToString() == "1")
                {
                    // Takes the new parent organisation's node from d01_node_r. If it has none,
                    // Rows[0] throws and the whole move rolls back.
                    string parentnodeid = DataSource.ExecuteQuery("select nodeid from d01_node_r where d00 = '" + strD0127.Replace("'", "''") + "'", myTrans).Rows[0].ItemArray[0].ToString();
                    DataSource.ExecuteQuery("update z_nodeTree set parentid='" + parentnodeid.Replace("'", "''") + "' where nodeid='" + nodeIdSql + "';\n exec dbo.zennorel_SynSpecialNodeTable '" + nodeIdSql + "'", myTrans);
                    // The trailing literal 0 is selected as an extra last value and passed on as
                    // '0'.
                    DataTable dtNode = DataSource.ExecuteQuery("select nodeid,parentid,name,password,isRegisted,adminName,contactPhone,description,physicalNodeid,computerid,nodetype,isGbNode,isDyNode,0 from z_nodetree where nodeid = '" + nodeIdSql + "'", myTrans);
                    if (dtNode.Rows.Count == 1)
                    {
                        string nodeValues = "";
                        for (int col = 0; col < dtNode.Rows[0].ItemArray.Length; col++)
                        {
                            // Boolean columns become 1 or 0, Guid columns become a quoted value or
                            // null when empty, and everything else is quoted with its single
                            // quotes doubled. For example, a row (g, True, 0) gives "'g',1,'0'".
                            string colType = dtNode.Columns[col].DataType.ToString().ToUpper();
                            string colValue = dtNode.Rows[0].ItemArray[col].ToString();
                            if (colType == "SYSTEM.BOOLEAN")
                            {
                                nodeValues = nodeValues + (colValue.ToUpper() == "TRUE" ? "1" : "0") + ",";
                            }
                            else if (colType == "SYSTEM.GUID")
                            {
                                nodeValues = nodeValues + (colValue == "" ? "null" : "'" + colValue + "'") + ",";
                            }
                            else
                            {
                                nodeValues = nodeValues + "'" + colValue.Replace("'", "''") + "',";
                            }
                        }
                        // Drops the trailing comma left by the loop.
                        nodeValues = nodeValues.Remove(nodeValues.Length - 1);
                        DataSource.ExecuteQuery("exec dbo.S_SaveNodeInfo " + nodeValues, myTrans);
                    }
                }
                myTrans.Commit();

                try
                {
                    // Runs only after a successful commit. The unit index call runs even when
                    // unitid is empty.
                    DataSource.obbevikOperation("d01,partymana,partymana_hiber,d01_node_r,d01_b01_r", strD00, EnumCommon.HandleTypes.UPDATE, nodeid, "", true);//维护组织信息相关索引(固定企业)
                    DataSource.obbevikOperation("b01,zb02,zb02_hiber,b01_node_r", strB00, EnumCommon.HandleTypes.UPDATE, nodeidb, "", true);//维护企业信息相关索引(固定企业)
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataSource.obbevikOperation("a01_node_r", dt.Rows[i].ItemArray[0].ToString(), EnumCommon.HandleTypes.UPDATE, nodeid, "", true);
                            //人员节点变化,维护索引
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch(Exception ex)
            {
                // The message goes to the page. result and result1 keep whatever values they had
                // when the exception occurred.
                form.Ctx.Put("error", ex.Message);
                // Connection is null once the transaction has been committed or rolled back, so
                // the rollback is skipped in that case.
                if (myTrans.Connection != null)
                {
                    myTrans.Rollback();
                }
            }
            finally
            {
                connection.Close();
            }
            // Both flags are joined, for example "00" when both procedures returned 0.
            form.Ctx.Put("saveresult",result.ToString()+result1.ToString());
            return mapping.FindForward("success");
        }
    }
}
