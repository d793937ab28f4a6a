/*
 * Shows and saves which functions a role may use, within the signed-in user's node and a chosen
 * system. Every request lists the node's root function groups. When a role id is given, the role's
 * current function ids are joined into HidenData. Posted function and oldfunction lists are then
 * turned into saves and deletes through Function, and HidenData is rebuilt from the database.
 */
using System;
using System.Web;
using System.Data;
using System.Collections;
using SolraDex.User.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using SolraDex.User.Web.Controller.Root;

namespace SolraDex.User.Web.Controller
{
    class user_definedFunction_Action : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Session NODE_ID is read before the user check, so it has to be set even for requests
            // that end at "error".
            string NodeID = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
            System.Web.SessionState.HttpSessionState session = System.Web.HttpContext.Current.Session;
            // Stays "0" unless posted; it is passed with the node and role id to every
            // GetFunctionOfRole read.
            string systemid = "0";
            if (request["systemid"] != null)
            {
                systemid = request["systemid"].ToString();
            }
            BAP_USER user = session["User"] as BAP_USER;
            if (user == null)
                return mapping.FindForward("error");

            System.Collections.IList roots = GetRoot(NodeID.ToString());
            form.Ctx.Put("all", roots);
            if (request["id"] != null)
            {
                string id = request["id"].ToString();
                Query_TemplateDao querydao = new Query_TemplateDao();

                DataTable selectQuery = new Function().GetFunctionOfRole(NodeID.ToString(), id.ToString(), systemid);
                string QueryValue = "";
                // Ids are joined with commas and the trailing comma is cut, e.g. rows F1 and F2
                // give "F1,F2". With no rows, HidenData is not set at this point.
                if (selectQuery.Rows.Count > 0)
                {
                    for (int i = 0; i < selectQuery.Rows.Count; i++)
                    {
                        QueryValue = QueryValue + selectQuery.Rows[i]["FunctionId"].ToString() + ",";
                    }
                    QueryValue = QueryValue.Substring(0, QueryValue.Length - 1);
                    form.Ctx.Put("HidenData", QueryValue);
                }

                //更新UserRoleTemplate 		

                if (request["function"] != null || request["oldfunction"] != null)
                {
                    // Runs only on a post carrying at least one of the two lists; afterwards
                    // HidenData shows the saved state.
                    System.Collections.ArrayList queryIds = new System.Collections.ArrayList();
                    if (request["function"] != null)
                    {
                        // Each new id is saved with the suffix "=1", e.g. "a,b" becomes "a=1" and
                        // "b=1".
                        string[] queryId = request.Form["function"].ToString().Split(',');
                        queryIds = new System.Collections.ArrayList();
                        for (int z = 0; z < queryId.Length; z++)
                        {
                            queryIds.Add(queryId[z].ToString() + "=1");
                        }
                        Function dao = new Function();
                        dao.SaveFunctionOfRole(id.ToString(), ref queryIds);
                        if (request["oldfunction"] != null)
                        {
                            queryIds = new System.Collections.ArrayList();
                            string[] oldqueryId = request.Form["oldfunction"].ToString().Split(',');
                            for (int j = 0; j < oldqueryId.Length; j++)
                            {
                                // Old ids whose text occurs nowhere in the posted function string
                                // are collected for deletion, so ids still on the form are kept.
                                if (request.Form["function"].ToString().IndexOf(oldqueryId[j].ToString()) == -1)
                                {
                                    queryIds.Add(oldqueryId[j].ToString());
                                }
                            }
                            dao.DeleteFunctionOfRole(id.ToString(), ref queryIds);
                        }
                    }
                    else
                    {
                        if (request["oldfunction"] != null)
                        {
                            // With no new list posted, every old id is deleted.
                            queryIds = new System.Collections.ArrayList();
                            string[] oldqueryId = request.Form["oldfunction"].ToString().Split(',');
                            for (int k = 0; k < oldqueryId.Length; k++)
                            {
                                queryIds.Add(oldqueryId[k].ToString());
                            }
                            Function dao = new Function();
                            dao.DeleteFunctionOfRole(id.ToString(), ref queryIds);
                        }
                    }
                    QueryValue = "";
                    Function function = new Function();

                    // Rereads the role's functions after the changes. Unlike the first read,
                    // HidenData is set even when empty, so removed ids no longer show.
                    DataTable selectQuery1 = function.GetFunctionOfRole(NodeID.ToString(), id.ToString(), systemid);
                    if (selectQuery1.Rows.Count > 0)
                    {
                        for (int i = 0; i < selectQuery1.Rows.Count; i++)
                        {
                            QueryValue = QueryValue + selectQuery1.Rows[i]["FunctionId"].ToString() + ",";
                        }
                        QueryValue = QueryValue.Substring(0, QueryValue.Length - 1);
                    }
                    form.Ctx.Put("HidenData", QueryValue);
                }
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Turns the rows GetFunction_GroupRoot returns for the node and 0 into s_Function_Group
        /// objects carrying group id, Description as name, and node id. GroupID and NodeId must
        /// hold Guids, or the casts throw.
        /// </summary>
        private IList GetRoot(String nodeid)
        {
            IList nodes = new ArrayList();

            Function node = new Function();
            DataTable dt = node.GetFunction_GroupRoot(nodeid, 0);


            s_Function_Group s_Function_Group;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                s_Function_Group = new s_Function_Group();
                s_Function_Group.GroupId = (System.Guid)dt.Rows[i]["GroupID"];
                s_Function_Group.GroupName = dt.Rows[i]["Description"].ToString();
                s_Function_Group.NodeId = (System.Guid)dt.Rows[i]["NodeId"];
                nodes.Add(s_Function_Group);
            }
            return nodes;
        }
    }
}
