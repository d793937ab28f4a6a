/*
 * Edits which nodes a role may reach. Execute needs a BAP_USER in session. Given a role id, it
 * first replaces the role's Bap_Role_Node_R rows with the posted nodeids, then reads them back.
 * From them it builds a two-level tree of Z_Node_ZENVEREX_Group objects for the template: groups
 * ordered by pindex, their member nodes by porder, with the role's nodes ticked. Because saving
 * runs before the read-back, the tree shows the new assignment. Z_Node_ZENVEREX_Group serves both
 * levels: ID holds the group id for a group and the node id for a member.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Data;
using NVelocity.Context;
using System.Web.SessionState;
using SolraDex.ezWeb.Util;
using SolraDex.Security;
using SolraDex.ezWeb.Util;
using SolraDex.User.Data;
using log4net;
using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Action;
namespace SolraDex.User.Web.Controller
{
    class Bap_Role_Node_R_Action:Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string strNodeID = Convert.ToString(System.Web.HttpContext.Current.Session["NODE_ID"]);
                bool flag_seccess = false;
                HttpSessionState session = System.Web.HttpContext.Current.Session;
                BAP_USER user = session["User"] as BAP_USER;
                if (user == null) return mapping.FindForward("error");
                // systemid falls back to a fixed default when the request has none, and is echoed
                // to the template either way.
                string systemid = "10000";
                if (null != request["systemid"]) {
                     systemid = request["systemid"].ToString();
                }
                form.Ctx.Put("systemid", systemid);
                if (null != request["id"])
                {
                    string roleID = request["id"].ToString();
                    // A missing nodeids field makes ToString throw, and so does any failed
                    // database call. In either case flag_seccess stays false and the page still
                    // shows the current assignment.
                    try
                    {
                        string nodeids = request.Form["nodeids"].ToString();
                        SaveBap_Role_Node_R(roleID.ToString(), nodeids);
                        flag_seccess = true;
                    }
                    catch (Exception ex)
                    {
                        flag_seccess = false;
                    }
                    DataTable dt = GetNodeOfRole(strNodeID.ToString(),roleID.ToString(),systemid);
                    string oldnodeid="";
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Joins the role's NodeID values into one comma-separated string; for
                            // example, rows A and B give "A,B".
                            oldnodeid = oldnodeid == "" ? dt.Rows[i]["NodeID"].ToString() : oldnodeid + "," + dt.Rows[i]["NodeID"].ToString();
                        }
                    }
                    IList all = GetRoot(strNodeID.ToString(),systemid,oldnodeid);
                    form.Ctx.Put("all", all);

                    form.Ctx.Put("flag_seccess", flag_seccess);
                    form.Ctx.Put("roleid", roleID);
                }
                return mapping.FindForward("success");
        }
        /// <summary>
        /// Builds the top level: one entry per Z_Node_ZENVEREX_Group row, with children loaded only
        /// for groups that have member rows.
        /// </summary>
        private IList GetRoot(string nodeid, string systemid, string oldNodeID)
        {           
            IList rets = new System.Collections.ArrayList();
            DataTable dt = DataSource.ExecuteQuery("select * from Z_Node_ZENVEREX_Group order by pindex");
            Z_Node_ZENVEREX_Group temp;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                temp = new Z_Node_ZENVEREX_Group();
                temp.GroupId = (Guid)dt.Rows[i]["GroupId"]; ;
                temp.ID =(Guid) dt.Rows[i]["GroupId"];
                temp.Name = dt.Rows[i]["GroupName"].ToString(); ;
                // HaveChldren runs its own query on each access, so every group costs one extra
                // query before its children are read.
                if (temp.HaveChldren)
                {
                    temp.Children = getChild(dt.Rows[i]["GroupId"].ToString(),oldNodeID);
                }
                rets.Add(temp);
            }
            return rets;
        }
        private IList getChild(string GroupID, string oldNodeID)
        {
            IList rets = new System.Collections.ArrayList();
            // The inner join keeps only group members that also exist in Z_Node_ZENVEREX_R.
            DataTable dt = DataSource.ExecuteQuery("select a.GroupID,a.NodeID,a.NodeName,b.Name from Z_Node_ZENVEREX_Group_R a inner join Z_Node_ZENVEREX_R b on a.NodeID=b.NodeID and a.GroupID='" + GroupID + "' order by porder ");
            Z_Node_ZENVEREX_Group temp;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                temp = new Z_Node_ZENVEREX_Group();
                temp.GroupId = (Guid)dt.Rows[i]["GroupId"]; ;
                temp.ID = (Guid)dt.Rows[i]["NodeID"];
                // Shows the group-specific NodeName, falling back to the node's own Name when
                // NodeName is empty.
                temp.Name = dt.Rows[i]["NodeName"].ToString()==""? dt.Rows[i]["Name"].ToString() : dt.Rows[i]["NodeName"].ToString() ;

                // A plain substring test against the comma-joined id list decides whether the node
                // is ticked.
                if (oldNodeID.IndexOf(dt.Rows[i]["NodeID"].ToString()) >= 0) temp.IsChk = true;
                rets.Add(temp);
            }
            
            return rets;
        }

        public DataTable GetNodeOfRole(string strNodeID, string strRoleID,string systemid)
        {
            string strSQL = "";
            DataTable DT = null;
            // Single quotes are doubled so the role id stays inside the SQL literal.
            strSQL = "select * from Bap_Role_Node_R where RoleID='" + strRoleID.Replace("'", "''") + "'";
            DT = DataSource.ExecuteQuery(strSQL);
            return DT;
        }
        /// <summary>
        /// Replaces a role's node list by passing one delete and one insert per id to
        /// ExecuteNonQueryLst as a single list. For example, "A,B" yields the delete plus two
        /// inserts. An empty nodeids string leaves only the delete, which clears every node from
        /// the role.
        /// </summary>
        public void SaveBap_Role_Node_R(string strRoleID,string nodeids)
        {
            string sql = "";
            string rid = "";

            string[] strArray = nodeids.Split(',');
            ArrayList arylst = new ArrayList();
            arylst.Add("delete from Bap_Role_Node_R where roleid ='" + strRoleID.Replace("'", "''") + "'");
            if (nodeids.Length > 0)
            {
                for (int i = 0; i < strArray.Length; i++)
                {
                    // Each row gets a fresh Guid as Rid, so a repeated id becomes separate rows;
                    // rightvalue is always 1.
                    rid=System.Guid.NewGuid().ToString();
                    sql = "insert into Bap_Role_Node_R (Rid,roleid,nodeid,rightvalue) values('" + rid + "','" + strRoleID.Replace("'", "''") + "','" + strArray[i].ToString().Replace("'", "''") + "',1)";
                    arylst.Add(sql);
                }
            }
            if (arylst.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref arylst);
            }
        }
    }
    /// <summary>
    /// Template model for the role-node tree; group rows and member rows share this shape.
    /// </summary>
    public class Z_Node_ZENVEREX_Group
    {
        private Guid _GroupId;
        public Guid GroupId
        {
            get { return _GroupId; }
            set { _GroupId = value; }
        }
          private Guid _NodeId;
        public Guid NodeId
        {
            get { return _NodeId; }
            set { _NodeId = value; }
        }
           private Guid _ID;
        public Guid ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private bool _IsChk;
        public bool IsChk
        {
            get { return _IsChk; }
            set { _IsChk = value; }
        }
          private bool haveChldren = false;
        /// <summary>
        /// Computed on every read by querying Z_Node_ZENVEREX_Group_R for GroupId; true when at
        /// least one row exists. The backing field only keeps the last result.
        /// </summary>
        public bool HaveChldren
        {
            get
            {
                DataTable DT = DataSource.ExecuteQuery("select * from Z_Node_ZENVEREX_Group_R where GroupID ='" + GroupId + "'");
                if (DT.Rows.Count < 1)
                {
                    haveChldren = false;
                }
                else
                {
                    haveChldren = true;
                }
                return haveChldren;
            }
        }
        /// <summary>
        /// Starts as an empty list, so a group with no members still exposes a non-null Children.
        /// </summary>
        private IList children = new System.Collections.ArrayList();
        public IList Children
        {
            get { return children; }
            set { children = value; }
        }
    }

}
