/*
 * Deletes a batch of selected persons, but only those with bjxa0198=2 whose pk=1 link in
 * A01_node_R is the session node. The first id that fails the bjxa0198 test ends the whole request
 * with that person's remind and deleted 0. Because nothing has been committed at that point,
 * closing the connection in finally rolls back the deletes already made. Ids owned by another node
 * are skipped and their names collected into PersonRemind. All deletes go through one SqlCommand
 * in one transaction committed after the loop, while the checks and remind lookups go through
 * DataSource.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using System.Data.SqlClient;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using System.Data;
using NVelocity.Context;
namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    class DeletePersonBySelectedIdAction : SolraDex.ezWeb.Controller.Action 
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form,
        ActionMapping mapping)
        {
            AbstractContext context = (AbstractContext)form.Ctx;
            string strGuid = request["selectedid"];
            string nodeid = string.Concat(System.Web.HttpContext.Current.Session["node_id"]);
            // selectedid holds back-to-back 36-character ids; for example, 108 characters give 3
            // ids. A null value throws before the try.
            int rowCount = strGuid.Length / 36;
            bool isInserted = true;
            int deleted = 0;
            string strPersonRemind = "";
            string strSinglePersonRemind = "";
            //开启事务
            
            SqlConnection cnn = DataSource.Connection();
            SqlCommand cmd = new SqlCommand();
            SqlTransaction myTransaction = cnn.BeginTransaction();
            cmd.Connection = cnn;
            cmd.Transaction = myTransaction;
            try
            {
                for (int i = 0; i < rowCount; i++)
                {
                    string strID = strGuid.Substring(36 * i, 36);

                    // Any id without exactly one bjxa0198=2 row aborts the whole batch here rather
                    // than being skipped.
                    if (DataSource.ExecuteQuery
                    ("select * from a01 where a00='" + strID.Replace("'", "''") + "' and bjxa0198=2").Rows.Count != 1)
                    {
                        strPersonRemind = GetPerson_Remind(strID);
                        context.Put("PersonRemind", strPersonRemind);
                        context.Put("haveNotInCurNodeData", true);
                        context.Put("deleted", 0);
                        return (mapping.FindForward("success"));
                    }

                    //判断节点id是不是和参数里面的相同，如果不同，说明这条信息不是本节点所创建的，不能删除
                    DataTable dt = DataSource.ExecuteQuery("select r.nodeid from A01 inner join A01_node_R r on A01.A00=r.A00 where A01.A00='"
                        + strID.Replace("'", "''") + "' and r.pk=1");
                    // An id with no pk=1 link is neither deleted nor reported.
                    if (dt.Rows.Count > 0)
                    {
                        if (dt.Rows[0].ItemArray[0].ToString() == nodeid)
                        {
                            DeletePersonByID(strID, cmd);
                            deleted++;
                        }
                        else
                        {
                            strSinglePersonRemind = GetPersonRemind(strID);
                            // The first remind gets a trailing line break and later ones a leading
                            // one, so reminds A then B give A\r\n\r\nB.
                            if (strPersonRemind == "")
                                strPersonRemind = strSinglePersonRemind + "\r\n";
                            else
                                strPersonRemind = strPersonRemind + "\r\n" + strSinglePersonRemind;
                            // isInserted makes the haveNotInCurNodeData flag be put once, however
                            // many ids belong to other nodes.
                            if (isInserted)
                            {
                                context.Put("haveNotInCurNodeData", true);
                                isInserted = false;
                            }
                        }
                    }

                }
                myTransaction.Commit();
                cnn.Close();
                context.Put("PersonRemind", strPersonRemind);
                context.Put("bsuccess", true);
                context.Put("deleted", deleted);
                return (mapping.FindForward("success"));
            }
            catch (Exception e)
            {
                // Rollback is attempted only while the transaction still has its connection, that
                // is, before a commit or rollback has ended it.
                if (myTransaction.Connection!=null)
                    myTransaction.Rollback();
                context.Put("bsuccess", false);
                return (mapping.FindForward("success"));
                
            }
            finally
            {
                // Runs on every path, including the early return; closing a connection that is
                // already closed has no effect.
                cnn.Close();
            }


        }
        /// <summary>
        /// The person type is read with the caller's command, inside its transaction, before the
        /// delete statement is sent. Type P4 appends the Dyxxgl_Update_Data call to the same batch.
        /// </summary>
        private void DeletePersonByID(string strGuid, SqlCommand cmd)
        {
            string strSql = "";
            
            strSql = "delete from a01 where a00='" + strGuid.Replace("'", "''") + "'";
            cmd.CommandText = "select bjxa0111 from a01 where a00='" + strGuid.Replace("'", "''") + "'";
            String strPerType = string.Concat(cmd.ExecuteScalar());
            if (strPerType.ToUpper() == "P4")
            {
                strSql += "\n exec [Dyxxgl_Update_Data]";
            }
            cmd.CommandText = strSql;
            cmd.ExecuteNonQuery();

        }
        /// <summary>
        /// Returns the first row's A0101 followed by the fixed remark text. The inner join to
        /// Z_NodeTree means a person linked only to nodes absent from it yields an empty string.
        /// </summary>
        private string GetPersonRemind(string personid)
        {
            string sql = "";
            string returnStr = "";
            sql = "select A0101 from A01 inner join A01_node_R r on A01.A00 = r.A00 inner join Z_NodeTree t on r.NodeID = t.NodeID where A01.A00='" + personid.Replace("'", "''") + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
                returnStr = dt.Rows[0]["A0101"].ToString() + "  不是本节点创建,不能删除";
            return returnStr;
        }
        /// <summary>
        /// Finds only persons with Bjxa0198 of 1 or 3. Any other case, such as an unknown id, gives
        /// an empty remind while the batch is still aborted.
        /// </summary>
        private string GetPerson_Remind(string personid)
        {
            string sql = "";
            string returnStr = "";
            sql = "select A0101 from A01 where A00='" + personid.Replace("'", "''") + "' and (Bjxa0198 = '1' or Bjxa0198 = '3')";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
                returnStr = dt.Rows[0]["A0101"].ToString() + "  为共享人员,不能删除";
            return returnStr;
        }

    }
}
