/*
 * Shows and saves the edit form for a node in the node tree, or for the signed-in user's own node
 * administrator record. One Execute call loads the target node through Z_NodeTreeSSODAO_EXT and
 * puts it and its display values into the form context. Without an actionUpdate parameter it
 * forwards to "first" to render the form. With that parameter it copies posted fields onto the
 * node and saves it; on success it stamps the account's password time, writes an audit record of
 * before and after values, and may push an edit message to another platform. Session NODE_ID and
 * USER_ID must be set before it runs.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using System.Web.SessionState;
using System.Configuration;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using NVelocity;
using NVelocity.Context;
using SolraDex.Security;
using SolraDex.DXA.Adapter.NodeManage;
using System.Data.SqlClient;

namespace SolraDex.User.Web.Controller
{
    public class UpdateZ_NodeTreeAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Shared by all requests; used only to write the audit record after a successful save.
        /// </summary>
        private static IevLog ezlogger = LogManage.getLogger(typeof(UpdateZ_NodeTreeAction));


        public UpdateZ_NodeTreeAction()
            : base()
        {

        }
        #region Execute
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Passed to the template as updateMySelf so the form can tell a self-edit from a node
            // edit.
            bool IsMySelf = false;// 标记是修改节点还是修改自己管理员信息

            bool IsGBFlag = false;//国家局节点标记
            bool IsDYFlag = false;//动员平台节点标记

            string nodeType = "";

            HttpSessionState session = System.Web.HttpContext.Current.Session;

            SolraDex.User.Data.Z_NodeTreeSSODAO_EXT objDAO = new SolraDex.User.Data.Z_NodeTreeSSODAO_EXT();
            
            SolraDex.User.Data.Z_NodeTreeSSO objParent;
            
            SolraDex.User.Data.Z_NodeTreeSSO obj = new SolraDex.User.Data.Z_NodeTreeSSO();
            objDAO.IsSSO = false;
            obj.IsSSO = false;
            string nodeId = "";

            // Placeholder entry so the context always has an object; it is overwritten once the
            // real node has been loaded.
            form.Ctx.Put("object", obj);
            form.Ctx.Put("action", "actionUpdate");
            
            // Session USER_ID must exist, since ToString is called on it directly.
            form.Ctx.Put("User_ID", session["USER_ID"].ToString());


            int securitylevel = 0;
            try
            {
                // If the lookup throws, the level stays 0 and the form still renders.
                securitylevel = SolraDex.User.Web.User.PasswordManager.PasswordManager.getPasswordSecurityLevel();
            }
            catch (Exception e)
            {
            }
            form.Ctx.Put("passwordSecurityLevel", securitylevel);
            //组织机构
            if (request["NODE_ID"] == session["NODE_ID"].ToString())
            {
                // Reached when the posted NODE_ID equals the session node: the record loaded comes
                // from the query id, while nodeId holds the session node for the before-image
                // below.
                nodeId = request["NODE_ID"] ?? "";

                obj = objDAO.Get_Node(new Guid(request.QueryString["id"]));

                IsMySelf = true;// 修改个人管理员，而不是修改节点
            }
            else if ((request.QueryString["id"] ?? "") != "")
            {
                // Editing another node named by the query id; its IsGBNode and IsDYNode values are
                // copied into local flags.
                nodeId = request.QueryString["id"] ?? "";

                obj = objDAO.Get_Node(new Guid(request.QueryString["id"]));
                IsGBFlag = obj.IsGBNode;
                IsDYFlag = obj.IsDYNode;
            }
            else
            {
                // No query id: the session's own node is loaded and treated as a self-edit.
                nodeId = session["NODE_ID"].ToString();

                obj = objDAO.Get_Node(new Guid(nodeId));

                IsMySelf = true;// 修改个人管理员，而不是修改节点
            }
            /* 查询节点 */
            objParent = objDAO.Get_Node(new Guid(nodeId));
            // Before-image for the audit log, taken from the node stored under nodeId before any
            // posted value is applied, with the password always masked; in the first branch this
            // is the session node, not necessarily the query id node.
            string strNodeVal = 
                "z_nodetree"
                + ",NodeID=" + objParent.NodeID
                + "&ParentID=" + objParent.ParentID
                + "&Name=" + objParent.Name
                + "&AdminName=" + objParent.AdminName
                + "&Password=******"
                + "&ContactPhone=" + objParent.ContactPhone
                + "&Description=" + objParent.Description
                + "&NodeType=" + objParent.NodeType;
            form.Ctx.Put("tables", "Z_NodeTree");             

            form.Ctx.Put("updateMySelf", IsMySelf);

            form.Ctx.Put("object", obj);

            // Chooses the parent label: a root node (empty ParentID) shows its own name, a found
            // parent shows the parent's name, and a missing parent falls back to the
            // second-to-last dot segment of FullName, e.g. "A.B.C" gives "B", or to the parent
            // GUID text when FullName is null or has no dot.
            if (obj.ParentID.ToString() != Guid.Empty.ToString())
            {
                SolraDex.User.Data.Z_NodeTreeSSO objTemp = new SolraDex.User.Data.Z_NodeTreeSSO();
                  objTemp = objDAO.Get_Node(obj.ParentID);

                  if (objTemp==null)
                  {
                      if (obj.FullName != null)
                      {
                          string[] myFullName = obj.FullName.Split('.');
                          if(myFullName.Length>=2)
                            form.Ctx.Put("mynode", myFullName[myFullName.Length - 2]);
                          else
                            form.Ctx.Put("mynode", obj.ParentID.ToString());
                      }
                      else
                      {
                          form.Ctx.Put("mynode", obj.ParentID.ToString());
                      }
                  }
                  else
                  {
                      form.Ctx.Put("mynode", objTemp.Name);
                  }
            }
            else
                form.Ctx.Put("mynode", obj.Name);

            // No actionUpdate parameter means the form is being opened, not submitted.
            if (request.Params["actionUpdate"] == null)
            {// 请求修改节点
                if (request.UrlReferrer != null) form.Ctx.Put("historyquery", request.UrlReferrer.Query);


                // Node not found sends the user to the error forward instead of the form.
                if (obj == null) return mapping.FindForward("error");

                // A non-empty parent name from this lookup replaces the label chosen above.
                string parentNodeName = objDAO.Get_NodeName(obj.ParentID.ToString());

                if ((parentNodeName ?? "") != "")
                    form.Ctx.Put("mynode", parentNodeName);

                return mapping.FindForward("first");
            }
            else
            {// 修改节点

                // Each field is overwritten only when its parameter is posted; absent parameters
                // keep the stored value.
                if (request.Params["Node_ID"] != null)
                    obj.NodeID = new Guid(request.Params["Node_ID"]);

                if (request.Params["NAME"] != null)
                    obj.Name = request.Params["NAME"];

                if (request.Params["Description"] != null)
                    obj.Description = request.Params["Description"];

                if (request.Params["Logon_Name"] != null)
                    obj.Logon_Name = request.Params["Logon_Name"];

                if (request.Params["AdminName"] != null)
                    obj.AdminName = request.Params["AdminName"];

                if (request.Params["user_pass"] != null)
                {
                    // The password is encrypted only when the posted text differs from the stored
                    // value, so posting back the stored string leaves it unchanged.
                    if (obj.Password != request.Params["user_pass"])
                        obj.Password = CryptoString.Encrypt(request.Params["user_pass"]);
                }

                if (request.Params["ContactPhone"] != null)
                    obj.ContactPhone = request.Params["ContactPhone"];

                if (request.Params["NodeType"] != null)
                    nodeType = request.Params["NodeType"];

                if (request.Params["parentID"] != null)
                    obj.ParentID = new Guid(request.Params["parentID"]);
                // NodeType must be posted as a number from 0 to 255; if it is missing, nodeType
                // stays empty and byte.Parse throws.
                obj.NodeType = byte.Parse(nodeType);
                    
                //更新动员平台模块的节点
                string ComputerID = ConfigurationManager.AppSettings["DBConStr"];
                // ComputerID is taken from the DBConStr app setting and set only when that setting
                // is non-empty.
                if ((ComputerID ?? "") != "")
                    obj.ComputerID = ComputerID;

                // A missing flag parameter means false; a present one must be "true" or "false" in
                // any case, or bool.Parse throws.
                if (request.Params["JD_System_GB"] != null)
                    obj.IsGBNode = bool.Parse(request.Params["JD_System_GB"].ToString());
                else
                    obj.IsGBNode = false;

                if (request.Params["JD_System_DY"] != null)
                    obj.IsDYNode = bool.Parse(request.Params["JD_System_DY"].ToString());
                else
                    obj.IsDYNode = false;

                string USER_ID = string.Concat(System.Web.HttpContext.Current.Session["USER_ID"]);
                string NODE_ID = string.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]);
                // SaveNode answers "1" for a duplicate node name, "2" for a duplicate
                // administrator logon name and "3" for success; any other value is reported as a
                // generic data error.
                string returnCode = objDAO.SaveNode(obj, 0, USER_ID, NODE_ID);

                if (returnCode == "1")
                {
                    form.Ctx.Put("error", string.Format("已存在部门名为{0}的节点", obj.Name));
                    return mapping.FindForward("first");
                }
                else if (returnCode == "2")
                {
                    form.Ctx.Put("error", string.Format("已存在名为{0}的节点管理员", obj.Logon_Name));
                    return mapping.FindForward("first");
                }
                else if (returnCode == "3")
                {
                    //更新保存对应账号的安全性
                    string sqlCmd =
                    @"
                                                            UPDATE BAP_USER SET 
                                                            PasswordUpdateTime = GETDATE() 
                                                            WHERE   BAP_USER.User_ID = '{0}' 
                                                            ";
                    // Stamps PasswordUpdateTime for the node's User_ID; any exception is
                    // swallowed, so the save still counts as a success.
                    sqlCmd = string.Format(sqlCmd, obj.User_ID.ToString());
                    try
                    {
                        DataSource.ExecuteNonQuery(sqlCmd);
                    }
                    catch (Exception e)
                    {
                    }
                    /* 修改完成保存日志 */
                    string data = "z_nodetree"
                        + ",NodeID=" + obj.NodeID
                        + "&ParentID=" + obj.ParentID
                        + "&Name=" + obj.Name
                        + "&AdminName=" + obj.AdminName
                        + "&Password=******"
                        + "&ContactPhone=" + obj.ContactPhone
                        + "&Description=" + obj.Description
                        + "&NodeType=" + obj.NodeType
                        ;

                    // Logs the new values against the before-image taken earlier, keyed by the
                    // node id, with the password masked in both.
                    ezlogger.DataModify(
                            data,
                            strNodeVal,
                            "Z_NodeTree", //当前表名
                            DataOpType.UPDATE,
                            obj.NodeID.ToString()
                        );

                    /* 向动员平台发修改信息 */
                    if (objDAO.IsObbevikType())//只有当处于zis平台下才发消息
                    {
                        //组件连接到动员平台的数据库连接,数据同步回调方法中使用
                        string connStr = System.Configuration.ConfigurationSettings.AppSettings["DBConStr"].ToString();
                        // Reached only when IsObbevikType is true: builds an edit message for this
                        // node over the five listed tables, filtered on its nodeid, and sends it
                        // only when the message is non-empty; message files go under
                        // AppPath\MessageLog\NodeLog\.
                        NodeUpdate nd = new NodeUpdate();
                        string contextPath = SolraDex.ezWeb.Constant.AppPath + @"MessageLog\NodeLog\";
                        //组织机构id
                        string Node_ID = NODE_ID;
                        string strMsg = "";
                        //获取修改消息
                        strMsg = nd.CreateMessage(Node_ID, connStr, "edit", "Z_NodeTree,Z_Node_ZENVEREX_R,Z_Node_PartyStat_R,Z_Node_ZENVEREXStat_R,Z_Node_ZaldetorStat_R", "nodeid='" + obj.NodeID + "'", contextPath);
                        if (strMsg != "")
                        {
                            string errorInfo = "";
                            //发送消息
                            bool result = nd.SengMsgToDXS(strMsg, connStr, contextPath, ref errorInfo);
                        }
                    }
                    /* 向动员平台发修改信息 结束 */

                    return mapping.FindForward("success");
                }
                else
                {
                    // Any other return code redisplays the form with a generic error.
                    form.Ctx.Put("error", "数据操作错误");
                    return mapping.FindForward("first");
                }
            }


        }



        #endregion

    }

}
