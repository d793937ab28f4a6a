/*
 * Handles the add-node form. A license check on how many users may be created comes first. It then
 * fills an NVelocity context with a Z_NodeTreeSSO built from session and request values, saves it
 * through Z_NodeTreeSSODAO_EXT, and turns the DAO's string result into an error or success
 * forward. After a successful insert it reads the row back and writes a data-change log entry.
 * When IsObbevikType holds, it also builds and sends a NodeUpdate message for the new node. The
 * session must already hold NODE_ID, because calling ToString on a missing value and parsing it as
 * a Guid both throw.
 */
using System;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using SolraDex.User.Data;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Log;
using SolraDex.Security;
using SolraDex.DXA.Adapter.NodeManage;
using SolraDex.ezWeb;
using System.Configuration;

namespace SolraDex.User.Web.Controller
{
    /// <summary>
    /// 新增节点
    /// </summary>
    public class AddZ_NodeTreeAction : Action
    {
        /// <summary>
        /// Shared by all requests; used only to record the data-change entry after a successful
        /// insert.
        /// </summary>
        static private IevLog ezlogger = LogManage.getLogger(typeof(AddZ_NodeTreeAction));

        public AddZ_NodeTreeAction()
        {
        }
        /// <summary>
        /// 执行Action
        /// </summary>
        /// <param name="request">包含HttpRequest</param>
        /// <param name="response">包含HttpResponse</param>
        /// <param name="form">表单</param>
        /// <param name="mapping">配置管理器</param>
        /// <returns>ActionForward</returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // When the licensed user count has been reached, the else branch reloads the license
            // and shows the limit instead of the form.
            if (SecurityHelper.CanCreateUser()) 
            {
                HttpSessionState session = HttpContext.Current.Session;
                Z_NodeTreeSSODAO_EXT dao = new Z_NodeTreeSSODAO_EXT(); Z_NodeTreeSSO tree = new Z_NodeTreeSSO();
                dao.IsSSO = false;
                tree.IsSSO = false;
                // The same tree object goes into the context before its fields are filled, so the
                // template shows defaults on the first visit and the submitted values when a save
                // fails.
                form.Ctx.Put("object", tree);
                form.Ctx.Put("parentID", session["NODE_ID"].ToString());
                form.Ctx.Put("action", "actionAdd");
                string mynode = dao.Get_NodeName(session["NODE_ID"].ToString());
                form.Ctx.Put("mynode", dao.Get_Node(new Guid(session["NODE_ID"].ToString())).Name);
                // Before anything is posted, the logon name is prefilled from GetAdminName; once
                // Logon_Name is posted, the posted value is used further down.
                if (request.Params["Logon_Name"] == null) { tree.Logon_Name = dao.GetAdminName(); }
                // Every new node starts with a fixed default password in encrypted form; a posted
                // user_pass replaces it below.
                tree.Password = CryptoString.Encrypt("666666");
                // Without actionAdd the request only opens the form, so it returns to the first
                // view with the prepared defaults and saves nothing.
                if ((null == request.Params["actionAdd"])) return mapping.FindForward("first");
                if (null != request.Params["NAME"]) {tree.Name = request.Params["NAME"]; }
                if (null != request.Params["Description"]) { tree.Description = request.Params["Description"]; }
                if (null != request.Params["Logon_Name"]) { tree.Logon_Name = request.Params["Logon_Name"];}
                if (null != request.Params["AdminName"]) { tree.AdminName = request.Params["AdminName"]; }
                if (null != request.Params["user_pass"])
                {
                    // A posted value equal to the encrypted default is kept as it is, so echoing
                    // the prefilled password back does not encrypt it twice; any other value is
                    // encrypted.
                    if (request.Params["user_pass"] != tree.Password) tree.Password = CryptoString.Encrypt(request.Params["user_pass"].ToString());
                    else tree.Password = request.Params["user_pass"];
                }
                if (null != request.Params["ContactPhone"]) { tree.ContactPhone = request.Params["ContactPhone"]; }
                if (null != request.Params["parentID"]) tree.ParentID = new Guid(request.Params["parentID"]);
                // NodeType defaults to 1 when absent; byte.Parse throws on text that is not a
                // number or is above 255.
                if (null != request.Params["NodeType"]) tree.NodeType = byte.Parse(request.Params["NodeType"].ToString()); else tree.NodeType = byte.Parse("1");
                string connstr = ConfigurationManager.AppSettings["DBConStr"];
                // ComputerID is set only when the DBConStr setting exists and is not empty;
                // otherwise the object keeps its own value.
                if ((connstr ?? "") != "") tree.ComputerID = connstr;
                // bool.Parse accepts only true or false, ignoring case; any other text throws.
                if (null != request.Params["JD_System_GB"]) tree.IsGBNode = bool.Parse(request.Params["JD_System_GB"].ToString()); else tree.IsGBNode = false;
                if (null != request.Params["JD_System_DY"]) tree.IsDYNode = bool.Parse(request.Params["JD_System_DY"].ToString()); else tree.IsDYNode = false;
                string user_id = Convert.ToString(HttpContext.Current.Session["USER_ID"]);
                string node_id = Convert.ToString(HttpContext.Current.Session["NODE_ID"]);
                string result = "";
                // IsSSO was set false at the top, so SaveZ_NodeTree is the path taken here;
                // SaveNode would also receive the session user and node.
                if (!dao.IsSSO) result = dao.SaveZ_NodeTree(tree); else result = dao.SaveNode(tree, 1, user_id, node_id);                
                // As the messages show, result "1" means the department name already exists and
                // "2" means the admin logon name already exists. Result "3" means the node was
                // stored, and any other value gives a generic data error.
                if (result == "1")
                {
                    form.Ctx.Put("error", string.Format("已存在部门名为{0}的节点", tree.Name));
                    return mapping.FindForward("first");
                }
                else if (result == "2")
                {
                    form.Ctx.Put("error", string.Format("已存在名为{0}的节点管理员",tree.Logon_Name ));
                    return mapping.FindForward("first");
                }
                else if (result == "3")//入库
                {
                    // Reads the stored row back by the tree's NodeID so the log records the values
                    // as persisted.
                    Z_NodeTree v_record1 = new Z_NodeTreeSSODAO_EXT().Get_Node(tree.NodeID);
                    // The log text is the table name followed by field=value pairs joined with &,
                    // for example z_nodetree,NodeID=...&ParentID=...&Name=....
                    string strlog = "z_nodetree,NodeID=" + v_record1.NodeID + "&ParentID=" + v_record1.ParentID + "&Name=" + v_record1.Name + "&AdminName=" + v_record1.AdminName + "&ContactPhone=" + v_record1.ContactPhone + "&Description=" + v_record1.Description + "&NodeType=" + v_record1.NodeType;
                    ezlogger.DataModify(strlog, "", "Z_NodeTree", DataOpType.Add, v_record1.NodeID.ToString());
                    //发送机构库
                    if (dao.IsObbevikType())
                    {
                        string connectionString = System.Configuration.ConfigurationSettings.AppSettings["DBConStr"].ToString();
                        string DXS_MessageXML = "";
                        string returnMsg = "";
                        NodeUpdate nodeUpdate = new NodeUpdate();
                        string msgLogFolder = Constant.AppPath + "MessageLog\\NodeLog\\";
                        // The message is built for the add operation over the listed tables and
                        // filtered to the new node; an empty result means nothing is sent.
                        DXS_MessageXML = nodeUpdate.CreateMessage(node_id,connectionString, "add", "Z_NodeTree,Z_Node_ZENVEREX_R,Z_Node_PartyStat_R,Z_Node_ZENVEREXStat_R,Z_Node_ZaldetorStat_R", "nodeid='" + tree.NodeID.ToString() + "'", msgLogFolder);

                        if (DXS_MessageXML != "")
                        {
                            nodeUpdate.SengMsgToDXS(DXS_MessageXML, connectionString, msgLogFolder, ref returnMsg);
                        }
                    }
                    return mapping.FindForward("success");
                }
                else
                {
                    form.Ctx.Put("error", "数据操作错误");
                    return mapping.FindForward("first");                
                }
            }
            else
            {
                // Reloads license data, then reports SecurityHelper.userCount as the limit in the
                // error.
                SecurityHelper.InitLicense();
                form.Ctx.Put("error", string.Format("用户数超过上限，您不能再创建用户！用户数上限为："+SecurityHelper.userCount));
                return mapping.FindForward("first");
            }
            
        }

    }
}
