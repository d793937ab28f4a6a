/*
 * Displays or updates a node's name and parent in the table named by the table request parameter.
 * It loads the current row via GetZENVEREX_Node, overlays any posted Name or ParentID, and puts
 * the result in the form context. A posted field makes it save through UpdateZENVEREX_Node,
 * optionally push an edit message for that table, and forward to "first"; otherwise it forwards to
 * "success" for display.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.User.Data;
using SolraDex.DXA.Adapter.NodeManage;
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;

namespace SolraDex.User.Web
{
    public class UpdateZ_ZENVEREXAction : SolraDex.ezWeb.Controller.Action
    {
        #region Execute
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            HttpSessionState session = System.Web.HttpContext.Current.Session;

            SolraDex.User.Data.Z_NodeTreeSSODAO_EXT objDAO = new SolraDex.User.Data.Z_NodeTreeSSODAO_EXT();

            Z_Node_ZENVEREX obj = new Z_Node_ZENVEREX();
            string table = "";
            bool submit = false;

            // 目标集合
            if ((request["table"] ?? "") != "" && request["table"] != null)
                table = request["table"].ToString();

            // 节点ID
            if (request["Z_NodeID"].ToString() != null)
                obj.NodeID = new Guid(request["Z_NodeID"].ToString());



            // 读取更新前的节点信息
            DataTable temp = objDAO.GetZENVEREX_Node(obj.NodeID.ToString(), table);

            // 节点ID
            obj.NodeID = new Guid(temp.Rows[0]["NodeID"].ToString());

            // 上级节点
            obj.ParentID = new Guid(temp.Rows[0]["ParentID"].ToString());
            // ParName becomes an empty string when the parent lookup returns null.
            obj.ParName = objDAO.GetZZBNODE(table, obj.ParentID.ToString()) ?? "";

            obj.FullName = temp.Rows[0]["FullName"].ToString();
            
            // 节点名称
            obj.Name = temp.Rows[0]["Name"].ToString();

            // 类型
            obj.NodeType = byte.Parse(temp.Rows[0]["NodeType"].ToString());



            // 节点名称
            if (request["NAME"] != null)
            {
                // Request lookup ignores key case, so "NAME" and "Name" read the same value.
                obj.Name = request["Name"].ToString();
                submit = true;
            }

            // 上级节点
            if (request["ParentID"] != null)
            {
                obj.ParentID = new Guid(request["ParentID"].ToString());
                submit = true;
            }

            form.Ctx.Put("table", table);

            form.Ctx.Put("objects", obj);

            // Any posted Name or ParentID triggers the save; a plain view request skips it.
            if (submit)
            {
                // 更新
                objDAO.UpdateZENVEREX_Node(obj.NodeID.ToString(), obj.Name, obj.ParentID.ToString(), table);

                /* 向动员平台发修改信息 */
                if (objDAO.IsObbevikType())//只有当处于zis平台下才发消息
                {
                    //组件连接到动员平台的数据库连接,数据同步回调方法中使用
                    string connStr = System.Configuration.ConfigurationSettings.AppSettings["DBConStr"].ToString();
                    //组织机构id
                    string Node_ID = string.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]);
                    // Reached only when IsObbevikType is true; the edit message covers just this
                    // one table, filtered on the node id, and is sent only when non-empty.
                    NodeUpdate nd = new NodeUpdate();
                    string contextPath = SolraDex.ezWeb.Constant.AppPath + @"MessageLog\NodeLog\";
                    string strMsg = "";
                    //获取修改消息
                    strMsg = nd.CreateMessage(Node_ID, connStr, "edit", table, "nodeid='" + obj.NodeID + "'", contextPath);

                    if (strMsg != "")
                    {
                        string errorInfo = "";
                        //发送消息
                        bool result = nd.SengMsgToDXS(strMsg, connStr, contextPath, ref errorInfo);
                    }
                }
                /* 向动员平台发修改信息 结束 */

                form.Ctx.Put("temp", table);

                // After saving, "first" is used and the table is also exposed as temp.
                return mapping.FindForward("first");
            }

            return mapping.FindForward("success");
        }
        #endregion
    }
}
