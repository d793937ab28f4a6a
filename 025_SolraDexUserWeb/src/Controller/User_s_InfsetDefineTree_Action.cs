/*
 * Loads the field definitions under one parent for a given role and hands them to the template as
 * "nodes", together with an optional "state" value. Nothing is loaded when the parent id is
 * missing or is the all-zero Guid.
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
using System.Data.OleDb;

using NVelocity;

namespace SolraDex.User.Web.Controller
{
    class User_s_InfsetDefineTree_Action : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
           string pid=request["parentid"]??"";
           string roleid = request["roleid"] ?? "";
           string state=request["state"]??"";          
           IList list=new System.Collections.ArrayList();

           // The null test never fires, because the ?? above already turned a missing parameter
           // into an empty string.
           if (pid != "" && pid != "00000000-0000-0000-0000-000000000000" && pid != null)
           { 
                   #region 本主题查询
                   //查询数据

                   s_FieldsDefine

                       node = new s_FieldsDefine();
                   // Each row must hold a Guid in ID; a DBNull or other type makes the cast below
                   // throw, and nothing here catches it.
                   System.Data.DataTable dt = new s_FieldsDefineDao().GetFieldsDefine_Role_R(pid,roleid);/**获取数据**/
                   

                   for (int i = 0; i < dt.Rows.Count; i++)
                   {
                       node = new s_FieldsDefine();
                       node.ID = (Guid)dt.Rows[i]["ID"];
                       node.FldCpt = dt.Rows[i]["FldCpt"].ToString();
                       node.TblCod = dt.Rows[i]["TblCod"].ToString();
                       // The role's RightValue is carried in CdtVal1 of each node.
                       node.CdtVal1 = dt.Rows[i]["RightValue"].ToString();

                       list.Add(node);
                   }

                   #endregion
                  
                   // Only set inside this branch, so for an empty or all-zero parent id the
                   // template receives no "nodes" key at all.
                   form.Ctx.Put("nodes", list);

                   if (state != "" && state != null)
                   {
                       form.Ctx.Put("state", state);
                   }
           
           }

           return mapping.FindForward("success");
        }
    }
}
