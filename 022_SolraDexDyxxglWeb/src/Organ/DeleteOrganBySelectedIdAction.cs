/*
 * Deletes several organisations chosen on a list page. Their ids arrive as one concatenated
 * selectedid string. Each id is checked against the current node. Only those on the node go to
 * DeleteOrganByGuid, which deletes in its own transaction and reports through the bDelete field.
 * Messages for every id are concatenated into organRemind. Ids that were not deleted are
 * concatenated into nodeleteorganids.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using SolraDex.Dyxxgl.Data;
using NVelocity;


namespace SolraDex.Dyxxgl.Web.Organ
{
    class DeleteOrganBySelectedIdAction : Action
    {
        /// <summary>
        /// Shared between Execute and DeleteOrganByGuid. Execute resets it for each id, and
        /// DeleteOrganByGuid sets it true only after issuing the delete batch.
        /// </summary>
        bool bDelete = false;

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strSelectIDS = "";
            string strReany = "";
            string sha = "";
            string selectIDS = request["selectedid"];
            string nodeID = request["nodeid"] ?? "";
            bool flag = true;
            // Ids are taken as fixed 36-character slices. A 72-character string yields two ids,
            // and a trailing remainder shorter than 36 is ignored. selectedid must be sent, since
            // its Length is read before the try.
            int num = selectIDS.Length / 36;
            try
            {
                for (int i = 0; i < num; i++)
                {
                    //截取组织id
                    string strGuid = selectIDS.Substring(36 * i, 36);
                    bDelete = false;

                    #region 判断组织数据是否属于当前节点
                    DataTable dt = DataSource.ExecuteQuery("select r.nodeid from d01 left join d01_node_R r on d01.d00=r.d00 where d01.d00='" + strGuid.Replace("'", "''") + "'");
                    // Only the first node row of the organisation is compared with nodeID. An
                    // organisation with no node row gives an empty value and is treated as not on
                    // this node.
                    if (dt.Rows[0].ItemArray[0].ToString() == nodeID)
                    {
                        strReany = DeleteOrganByGuid(nodeID, strGuid);//执行删除操作，返回提示信息
                    }
                    else
                    {
                        // haveNotInCurNodeData is put once, on the first foreign id. flag stops it
                        // being put again.
                        if (flag)
                        {
                            form.Ctx.Put("haveNotInCurNodeData", true);
                            flag = false;
                        }
                        dt = DataSource.ExecuteQuery("select dmcpt from partymana where dmcod='" + strGuid.Replace("'", "''") + "'");
                        strReany = dt.Rows[0].ItemArray[0].ToString() + "的数据不属于当前节点未能删除";
                    }
                    #endregion

                    strSelectIDS += strReany;
                    // Ids outside the node never reach the delete, so bDelete is false for them
                    // and they are collected as not deleted too.
                    if (bDelete == false)
                    {
                        sha += strGuid;
                    }
                }

                form.Ctx.Put("organRemind", strSelectIDS);
                form.Ctx.Put("nodeleteorganids", sha);
                form.Ctx.Put("bsuccess", true);
                form.Ctx.Put("selectedid", selectIDS);
                return mapping.FindForward("success");
            }
            catch (Exception ex)
            {
                // Any exception while looping makes bsuccess false, but the success forward is
                // still used. Messages and id lists gathered so far are not put.
                form.Ctx.Put("bsuccess", false);
                return mapping.FindForward("success");
            }
        }
        /// <summary>
        /// Returns an empty string when the organisation was deleted. Otherwise it returns the
        /// reason: the person message, the child-organisation list, or both. It works in its own
        /// transaction and sets bDelete true only after issuing the delete batch.
        /// </summary>
        private string DeleteOrganByGuid(string nodeid, string strGuid)
        {
            string strSql = "";
            string strReany = "";  //是否能删除的提示信息
            string strOrg = "";  //组织提示信息
            DataTable dt;
            string orgname = "";
            // 创建连接
            SqlConnection conn = DataSource.Connection();
            SqlCommand comm = new SqlCommand();
            SqlTransaction st = conn.BeginTransaction();
            comm.Transaction = st;
            comm.Connection = conn;
            bDelete = false;
            try
            {
                dt = SolraDex.Dyxxgl.Data.Organ.GetChildOrgan(nodeid, strGuid);
                // When children exist, strOrg becomes the organisation's name heading followed by
                // each child's Dmcpt, each ending in the Ж marker. A non-empty strOrg skips the
                // person check and the delete.
                if (dt.Rows.Count > 0)
                {
                    orgname = SolraDex.Dyxxgl.Data.Organ.GetOrgNameByID(strGuid);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (strOrg == "")
                        {
                            strOrg = "组织 " + orgname + "存在以下下级组织：   Ж";
                            strOrg = strOrg + dt.Rows[i]["Dmcpt"].ToString() + "Ж   ";
                        }
                        else
                        {
                            strOrg += dt.Rows[i]["Dmcpt"].ToString() + "Ж   ";
                        }
                    }
                }
                if (strOrg == "")
                {
                    //判断该组织下有没有人
                    dt = SolraDex.Dyxxgl.Data.Organ.GetPersonByNodeIDAndOrganID(nodeid, strGuid);
                    if (dt.Rows.Count > 0)
                    {
                        // This loop runs exactly once, so strReany gets a single person message.
                        for (int i = 0; i < 1; i++)
                        {
                            orgname = SolraDex.Dyxxgl.Data.Organ.GetOrgNameByID(strGuid);
                            if (strReany == "")
                            {
                                strReany = "组织" + orgname + "下存在人员，不能删除！Ж";
                            }
                            else
                            {
                                strReany += "组织" + orgname + "下存在人员，不能删除！Ж";
                            }
                        }
                    }
                    // Deletes only when there are neither children nor people. The D01 row is read
                    // for the log text before the batch removes it.
                    if (strOrg == "" && strReany == "")
                    {
                        #region 添加日志信息
                        //添加日志信息
                        SolraDex.ezWeb.Log.DataOpType opType = SolraDex.ezWeb.Log.DataOpType.DELETE;
                        string selectSql = "select * from D01 where D00='" + strGuid.Replace("'", "''") + "'";
                        DataTable dbTable = DataSource.ExecuteQuery(selectSql);
                        string str = "删除组织ID为" + dbTable.Rows[0][0] + "，" + "组织的名称为" + dbTable.Rows[0][1];
                        IevLog logger = LogManage.getLogger(typeof(DeleteOrganBySelectedIdAction));
                        logger.DataModify("删除组织操作！", str, "D01", opType, strGuid);

                        #endregion
                        // The D01 row, the PartyMana row and the Dyxxgl_DeleteOrg procedure run as
                        // one batch on comm, inside the transaction.
                        strSql = "delete from d01 where d00='" + strGuid.Replace("'", "''") + "';\n ";
                        strSql = strSql + "delete from PartyMana where Dmcod ='" + strGuid.Replace("'", "''") + "';\n ";
                        strSql = strSql + "execute Dyxxgl_DeleteOrg @d00='" + strGuid.Replace("'", "''") + "';\n ";
                        DataSource.ExecuteNonQuery(strSql, comm);
                        bDelete = true;
                    }
                }

                st.Commit();
                conn.Close();
            }
            catch (Exception ex)
            {
                // On an exception the rollback runs if the transaction is still pending. The
                // method still returns the message built so far, and bDelete stays false if the
                // batch did not finish.
                if (st.Connection != null)
                {
                    st.Rollback();
                }
                conn.Close();
            }
            // strReany is empty whenever strOrg is set, because the person check is skipped when
            // children exist.
            if (strOrg == "")
            {
                return strReany;
            }
            else
                return strReany + strOrg;
        }
    }
}
