/*
 * Shows and saves a user's resources for one system. NODE_ID and the User object must both be in
 * the session, or the action goes to error. It always lists the root groups for the node and
 * system. When an id is given, it loads that user's current CognosID values into HidenData. If
 * function or oldfunction are also sent, both lists are diffed through GetOtherArr and saved. The
 * data is then reloaded so the view shows what was stored. The save outcome goes to the view as
 * flag_seccess.
 */
namespace SolraDex.User.Web.Controller
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.SessionState;
    using System.Collections;
    using SolraDex.ezWeb.Log;
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.User.Data;
    internal class User_S_Scheme_Cognos_Action : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            object nodeIdValue = HttpContext.Current.Session["NODE_ID"];
            // If NODE_ID is missing from the session, the action returns error before anything
            // else.
            if (nodeIdValue == null)
                return mapping.FindForward("error");
            string NodeID = nodeIdValue.ToString();

            bool isSuccess = false;
            // Writes the same value back as a string.
            HttpContext.Current.Session["NODE_ID"] = NodeID.ToString();
            HttpSessionState session = HttpContext.Current.Session;
            // The session key here is User, and the as cast turns a missing or wrongly typed value
            // into null, which leads to error.
            SolraDex.User.Data.BAP_USER cureentLoginUser = session["User"] as BAP_USER;
            if (cureentLoginUser == null)
                return mapping.FindForward("error");

            // The default system is 10000. Any systemid supplied must be numeric, because GetRoot
            // passes it to Convert.ToInt32.
            string SYSTEMID = "10000";
            if (request["systemid"] != null)
                SYSTEMID = request["systemid"].ToString();

            form.Ctx.Put("systemid", SYSTEMID);


            System.Collections.IList all = GetRoot(NodeID.ToString(), SYSTEMID);
            form.Ctx.Put("all", all);


            if (request["id"] != null)
            {
                DataTable dt = new s_CognosOption().GetAllCognosResourceOfUser(NodeID.ToString(), request["id"].ToString(), SYSTEMID);
                string HidenData = "";
                // HidenData is put into the context only when the user has resources. For example,
                // rows 3 and 7 produce "3,", then "3,7,", and trimming gives "3,7".
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                        HidenData += dt.Rows[i]["CognosID"].ToString() + ",";
                    HidenData = HidenData.Substring(0, HidenData.Length - 1);
                    form.Ctx.Put("HidenData", HidenData);
                }

                System.Collections.IList newoppList = new System.Collections.ArrayList();

                // A save happens only when at least one of function or oldfunction is sent. The
                // list for a missing parameter stays null.
                if (request["function"] != null || request["oldfunction"] != null)
                {
                    System.Collections.ArrayList ssid = null;
                    System.Collections.ArrayList ssoldid = null;
                    if (request["function"] != null)
                    {
                        string[] ArrId = request["function"].ToString().Split(',');
                        ssid = new System.Collections.ArrayList();
                        for (int i = 0; i < ArrId.Length; i++)
                            ssid.Add(ArrId[i].ToString());
                    }

                    if (request["oldfunction"] != null)
                    {
                        string[] ArrOldId = request["oldfunction"].ToString().Split(',');
                        ssoldid = new System.Collections.ArrayList();
                        for (int i = 0; i < ArrOldId.Length; i++)
                            ssoldid.Add(ArrOldId[i].ToString());
                    }

                    // GetOtherArr is called with the new and old lists in swapped order, giving
                    // ret_add and ret_del. These are passed by reference to
                    // SaveCognosResourceOfUser.
                    System.Collections.ArrayList ret_add = new Function().GetOtherArr(ssid, ssoldid);
                    System.Collections.ArrayList ret_del = new Function().GetOtherArr(ssoldid, ssid);

                    // Any exception from the save is turned into isSuccess = false rather than
                    // propagating.
                    try
                    {
                        new s_CognosOption().SaveCognosResourceOfUser(request["id"].ToString(), ref ret_add, ref ret_del);
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        isSuccess = false;
                    }
                    form.Ctx.Put("flag_seccess", isSuccess);

                    // Reloaded after the save so HidenData reflects what is stored. This time it
                    // is put even when empty, so the stale value from the first load is replaced.
                    HidenData = "";
                    dt = new s_CognosOption().GetAllCognosResourceOfUser(NodeID.ToString(), request["id"].ToString(), SYSTEMID);
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                            HidenData += dt.Rows[i]["CognosID"].ToString() + ",";
                        HidenData = HidenData.Substring(0, HidenData.Length - 1);
                    }
                    form.Ctx.Put("HidenData", HidenData);
                }
            }
            return mapping.FindForward("success");
        }

        private System.Collections.IList GetRoot(string nodeid, string systemid)
        {
            System.Collections.IList op_list = new System.Collections.ArrayList();
            // systemid must be numeric for Convert.ToInt32. Each row needs a GroupId column
            // holding a Guid, because the cast below fails otherwise.
            DataTable dt = new s_CognosOption().GetCognosUrl_GroupRoot(nodeid, Convert.ToInt32(systemid));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                S_Cognos_Group Cognosop = new S_Cognos_Group();
                Cognosop.GroupId = (Guid)dt.Rows[i]["GroupId"];
                Cognosop.GroupName = dt.Rows[i]["GroupName"].ToString();
                Cognosop.SystemId = Convert.ToInt32(systemid);
                op_list.Add(Cognosop);
            }
            return op_list;

        }
    }
}
