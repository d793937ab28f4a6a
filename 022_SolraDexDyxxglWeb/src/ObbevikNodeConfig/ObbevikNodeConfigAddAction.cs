/*
 * Rebuilds the sync configuration from a comma-separated list of node ids. Every row in
 * Z_NodeTree_PartySyn is first reset to notsyn = 0. Each listed node is then upserted with notsyn
 * = 1, and its children in Z_NodeTree_PartyHiber are flagged or inserted as well. An empty list
 * only clears all flags. Any exception inside the try is caught and reported to the view as
 * "ending" = "not success". No transaction is opened here, so statements run before a failure stay
 * applied.
 */
using System;
using System.Collections;
using System.Web;
using System.Data.SqlClient;
using System.Net.Mail;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;
using System.Data;

namespace SolraDex.Dyxxgl.Web.ObbevikNodeConfig
{
    class ObbevikNodeConfigAddAction:Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodeId;
            string id = "";
            string NodeIdsInfomation = "";
            string strsql1 = string.Empty;
            // A missing parameter makes ToString throw here, before the try block is entered.
            NodeIdsInfomation = request["NodeIdsInfomation"].ToString() ?? "";
            try
            {
                if (NodeIdsInfomation != "")
                {
                    string[] NodeIds = NodeIdsInfomation.Split(',');
                    //首先将所有配置为否 之后根据查询出来的结果更新配置为是
                    nodeId = "update Z_NodeTree_PartySyn set notsyn = 0";
                    // The reset must come first, so that nodes left out of the new list end up at
                    // 0 once the loop finishes.
                    DataSource.ExecuteNonQuery(nodeId);

                    for (int i = 0; i < NodeIds.Length; i++)
                    {
                        id = NodeIds[i].ToString();
                        // Entries of 38 or more characters keep only the 36 characters that start
                        // at index 2. For example, two leading characters plus a 36-character body
                        // leaves just the body.
                        if (id.Length >= 38)
                        {
                            id = id.Substring(2, 36);
                        }
                        id = id.Replace("'", "''");
                        ArrayList list = new ArrayList();
                        // The batch is "if exists then update else insert", so the node ends with
                        // notsyn = 1 whether or not it already had a row.
                        nodeId = "if exists(select * from Z_NodeTree_PartySyn  where nodeid = '" + id + "')";
                        nodeId = nodeId + "update Z_NodeTree_PartySyn set notsyn =1 where nodeid  = '" + id + "'";
                        nodeId = nodeId + " " + "else ";
                        nodeId = nodeId + " insert into Z_NodeTree_PartySyn (nodeid,notsyn) values  ('" + id + "','1') ";
                        list.Add(nodeId);
                        if (list.Count > 0)
                        {
                            for (int j = 0; j < list.Count; j++)
                            {
                                // strsql1 is declared outside the loop and never cleared. Each
                                // pass therefore re-runs the statements for every earlier id along
                                // with the current one; the third id runs three upserts. The
                                // upserts can be repeated without changing the end state.
                                strsql1 = strsql1 + list[j] + ";\n";
                            }
                            /// 执行这些sql语句
                            DataSource.ExecuteNonQuery(strsql1);
                        }
                        // dt lists the node's children, with the child id read from the first
                        // column. dt1 shows whether the node itself has a sync row, which it
                        // normally does after the upsert above.
                        string sql = "select * from Z_NodeTree_PartyHiber where parentnodeid = '" + id + "'";
                        DataTable dt = DataSource.ExecuteQuery(sql);
                        string sql1 = "select * from Z_NodeTree_PartySyn where nodeid = '" + id + "'";
                        DataTable dt1 = DataSource.ExecuteQuery(sql1);
                        string sql2 = string.Empty;
                        string sql3 = string.Empty;

                        // When the node's own row exists, every child is upserted with notsyn = 1.
                        if (dt.Rows.Count > 0 && dt1.Rows.Count > 0)
                        {
                            for (int k = 0; k < dt.Rows.Count; k++)
                            {
                                string childId = dt.Rows[k].ItemArray[0].ToString();
                                sql2 = sql2 + "if exists(select * from Z_NodeTree_PartySyn where nodeid = '" + childId + "') update Z_NodeTree_PartySyn set notsyn = 1 where nodeid = '" + childId + "' else insert into Z_NodeTree_PartySyn (nodeid,notsyn) values ('" + childId + "','1');\n";
                            }
                        }

                        else if (dt.Rows.Count > 0 && dt1.Rows.Count == 0)
                        {
                            for (int k = 0; k < dt.Rows.Count; k++)
                            {
                                // sql3 is overwritten on each pass, so only the last child's
                                // insert remains when it is executed.
                                sql3 = " insert into Z_NodeTree_PartySyn (nodeid,notsyn) values ('" + dt.Rows[k].ItemArray[0].ToString() + "','1') ";
                            }
                        }
                        // sql2 takes priority. sql3 runs only when no upsert batch was built.
                        if (sql2 != string.Empty)
                        {
                            DataSource.ExecuteNonQuery(sql2);
                        }
                        else if (sql3 != string.Empty)
                        {
                            DataSource.ExecuteNonQuery(sql3);
                        }
                    }
                }
                else
                {

                    nodeId = "update Z_NodeTree_PartySyn set notsyn = 0";
                    DataSource.ExecuteNonQuery(nodeId);
                }
                form.Ctx.Put("ending", "successed");

            }
            catch (Exception)
            {
                form.Ctx.Put("ending", "not success");
            }
            return mapping.FindForward("success");
        }


    }
}
