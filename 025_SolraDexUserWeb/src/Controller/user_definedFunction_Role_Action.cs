/*
 * Forwards to "success" without touching the context. It also holds a helper that turns
 * query-function rows for a node and system into s_Qry_Function objects.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.App;
using NVelocity.Context;
using NVelocity.Runtime;
using System.Web;
using System.Collections;
using SolraDex.User.Data;
using System.Collections.Generic;


using System.Runtime.InteropServices;
using System.Data;



namespace SolraDex.User.Web.Controller
{
    class user_definedFunction_Role_Action : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
            
        }


        /// <summary>
        /// Maps each row of GetQry_Function to an s_Qry_Function, keeping the query's row order; an
        /// empty table gives an empty list.
        /// </summary>
        private IList GetRoot(string nodeid, string systemid)
        {
            IList list = new System.Collections.ArrayList();

            System.Data.DataTable dt = new Qry_FunctionDao().GetQry_Function(nodeid, systemid);/**获取数据**/
            s_Qry_Function node;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                node = new s_Qry_Function();
                // FntID and NodeID are cast straight to Guid, so a DBNull or non-Guid value in
                // either column throws InvalidCastException and stops the whole list.
                node.FntID = (Guid)dt.Rows[i]["FntID"];
                node.FntName = dt.Rows[i]["FntName"].ToString();
                node.NodeID = (Guid)dt.Rows[i]["NodeID"];
                node.FntMode = dt.Rows[i]["FntMode"].ToString();

                list.Add(node);
            }
            return list;


        }
    }
}
