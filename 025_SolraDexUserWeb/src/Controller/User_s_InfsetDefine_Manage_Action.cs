/*
 * Forwards to "success" without touching the context. It also holds a helper that turns group
 * definition rows into s_GroupDefine objects.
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


using System.Data;



namespace SolraDex.User.Web.Controller
{
    class User_s_InfsetDefine_Manage_Action : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");

        }



        /// <summary>
        /// Builds one s_GroupDefine per row of GetGroupDefine, copying GrpCod and GroupDsc as
        /// strings, in the row order the query returns; an empty table gives an empty list.
        /// </summary>
        private IList GetRoot()
        {
            IList list = new System.Collections.ArrayList();

            System.Data.DataTable dt = new s_FieldsDefineDao().GetGroupDefine();/**获取数据**/
            s_GroupDefine node;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                node = new s_GroupDefine();
                node.GrpCod = dt.Rows[i]["GrpCod"].ToString();
                node.GroupDsc = dt.Rows[i]["GroupDsc"].ToString();

                list.Add(node);

            }


            return list;
            

        }
    }
}
