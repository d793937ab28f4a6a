/*
 * Shows a user's input template groups for the current node and system, and saves changes to that
 * user's template assignments. It needs NODE_ID and a BAP_USER object in the session and forwards
 * to error without them. The group list comes from GetRoot; when an id is posted, the user's
 * current assignments are packed into HidenData. If function or oldfunction lists are also posted,
 * the difference is saved through SaveTemplateOfUser, and HidenData is rebuilt from a fresh read
 * so the page shows the stored result.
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

using System.Data.OleDb;

using System.Web.SessionState;

namespace SolraDex.User.Web.Controller
{
    /// <summary>
    ///	Action用户模板管理
    /// </summary>
    class User_s_Input_Template_Group_Action : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

           
            var _s_NodeId = System.Web.HttpContext.Current.Session["NODE_ID"];
            if (_s_NodeId == null)
                return mapping.FindForward("error");
            var _s_Nodes2 = _s_NodeId.ToString();

            // The session value is written back as its string form, so later reads see a string
            // whatever type was stored.
            System.Web.HttpContext.Current.Session["NODE_ID"] = _s_Nodes2.ToString(); //赋值

            var _s_Session = System.Web.HttpContext.Current.Session;
            // The as cast yields null both when no user is stored and when the stored object is
            // not a BAP_USER, and both cases forward to error.
            var _s_User = _s_Session["User"] as BAP_USER;

            if (_s_User == null)
                return mapping.FindForward("error");

            // Defaults to "0" when absent; GetRoot converts it with Convert.ToInt32, so a
            // non-numeric systemid throws FormatException there, uncaught.
            string _s_SystemIDs = "0";

            if (request["systemid"] != null)
            {
                _s_SystemIDs = request["systemid"].ToString();

            }

            form.Ctx.Put("systemid", _s_SystemIDs);
            var _s_Roots = this.GetRoot(_s_Nodes2.ToString(), _s_SystemIDs);

            form.Ctx.Put("all", _s_Roots);

            if(request["id"]!=null)
            {
                  // Rows become "templateId=rightValue" pairs joined by commas, e.g. rows (A,1)
                  // and (B,0) give "A=1,B=0" once the trailing comma is cut off. In this first
                  // pass HidenData is set only when rows exist.
                  System.Data.DataTable dtremind = new Input_Template().GetAllTemplateOfUser(_s_Nodes2.ToString(), request["id"].ToString(),_s_SystemIDs);

                 string templatedata = "";
                 if (dtremind.Rows.Count > 0)
                 {
                     for (int z = 0; z < dtremind.Rows.Count; z++)
                     {
                         templatedata = templatedata + dtremind.Rows[z]["InputTemplateID"].ToString() + "=" + dtremind.Rows[z]["RightValue"] + ",";

                     }

                     templatedata = templatedata.Substring(0, templatedata.Length - 1);
                     form.Ctx.Put("HidenData", templatedata);
                 }



                 System.Collections.IList list = new System.Collections.ArrayList();

                 #region functionInfo
                 // Either list may be absent and then stays null when passed on; an empty posted
                 // value splits into a single empty string.
                 if ( request["function"] != null || request["oldfunction"]!=null)
                 {
                     System.Collections.ArrayList arrfunction = null;
                     System.Collections.ArrayList oldarrfunction = null;
                    
                     if (request["function"] != null)
                     {
                         String[] functions = request["function"].ToString().Split(',');
                         
                         arrfunction = new System.Collections.ArrayList();
                         for (int i = 0; i < functions.Length; i++)
                         {

                             arrfunction.Add(functions[i].ToString());
                         }
                     }

                     if (request["oldfunction"] != null)
                     {
                         String[] oldfunctions = request["oldfunction"].ToString().Split(',');

                         oldarrfunction = new System.Collections.ArrayList();
                         for (int i = 0; i < oldfunctions.Length; i++)
                         {

                             oldarrfunction.Add(oldfunctions[i].ToString());
                         }
                     }

                     // The same two lists are passed in opposite order to GetOtherArr1 and
                     // GetOtherArr, and both results go to SaveTemplateOfUser by ref.
                     System.Collections.ArrayList list1 = new Function().GetOtherArr1(arrfunction, oldarrfunction);
                     System.Collections.ArrayList list2 = new Function().GetOtherArr(oldarrfunction, arrfunction);

                     try
                     {
                        new Input_Template().SaveTemplateOfUser(request["id"].ToString(),ref list1, ref list2);
                        form.Ctx.Put("success_flag", "true");
                     }
                     catch (Exception exp)
                     {
                         // A failed save is reported to the template through success_flag and err
                         // rather than by forwarding to error.
                         form.Ctx.Put("success_flag", "false");
                         form.Ctx.Put("err",exp.Message);
                     }

                     templatedata = "";
                     // Re-read after the save attempt, whether it succeeded or not, and HidenData
                     // is always set here, empty when no rows remain.
                     dtremind = new Input_Template().GetAllTemplateOfUser(_s_Nodes2.ToString(), request["id"].ToString(), _s_SystemIDs);

                     if (dtremind.Rows.Count > 0)
                     {
                         for (int z = 0; z < dtremind.Rows.Count; z++)
                         {
                             templatedata = templatedata + dtremind.Rows[z]["InputTemplateID"].ToString() + "=" + dtremind.Rows[z]["RightValue"] + ",";

                         }

                         templatedata = templatedata.Substring(0, templatedata.Length - 1);
                     }
                     form.Ctx.Put("HidenData", templatedata);
                  }
                 #endregion


            }

            return mapping.FindForward("success");

        }


        /// <summary>
        /// Builds one s_Input_Template_Group per root row. NodeID comes from a NodeId column when
        /// the result has one; otherwise it is parsed from nodeid when that string has the
        /// 36-character length of a hyphenated Guid, and it is left at its default if neither
        /// applies.
        /// </summary>
        private IList GetRoot(string nodeid, string systemid)
        {
            var _s_List = new System.Collections.ArrayList();

            // systemid is converted once here and again for every row below, so it must be an
            // integer string.
            System.Data.DataTable dt = new Input_Template().GetTemplate_GroupRoot(nodeid, Convert.ToInt32(systemid));
            /**获取数据**/
            s_Input_Template_Group node;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                node = new s_Input_Template_Group();
                node.GroupID = (Guid)dt.Rows[i]["GroupId"];
                node.GroupName = dt.Rows[i]["GroupName"].ToString();


                if (dt.Columns.Contains("NodeId"))
                    node.NodeID = (Guid)dt.Rows[i]["NodeId"];
                else if (!string.IsNullOrEmpty(nodeid) && nodeid.Length == Guid.Empty.ToString().Length)
                    node.NodeID = new Guid(nodeid);

                node.SystemID = Convert.ToInt32(systemid);
                _s_List.Add(node);

            }

            return _s_List;


        }
    }
}
