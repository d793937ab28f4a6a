/*
 * Adds a unit node together with its administrator login. It first prefills a Z_NodeTreeSSO with a
 * fixed parent ID, a posted or looked-up logon name and an encrypted password. It returns to the
 * 'first' form until an actionAdd parameter is posted. On submit it copies the posted fields,
 * saves through SaveNode, and turns result codes 1 and 2 into duplicate-name errors. On code 3 it
 * writes an audit entry, may send the node tables out as a message, and rebuilds the new
 * administrator's role functions before forwarding to 'success'.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Template;
using SolraDex.Security;
using SolraDex.User.Data;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;

using System.Configuration;
using SolraDex.DXA.Adapter.NodeManage;

namespace SolraDex.User.Web.Controller
{
    /// <summary>
    /// 添加节点
    /// </summary>
	public class AddZ_UnitNodeTreeAction : Action
	{
		private static IevLog ezlogger = LogManage.getLogger(typeof(AddZ_NodeTreeAction));
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			HttpSessionState currentUser=HttpContext.Current.Session;

			Z_NodeTreeSSODAO_EXT dao = new Z_NodeTreeSSODAO_EXT();

			SolraDex.User.Data.Z_NodeTreeSSO obj=new SolraDex.User.Data.Z_NodeTreeSSO();

			// Both flags are set false, so the save below takes the SaveNode path with the session
			// user and node IDs.
			dao.IsSSO = false;
			obj.IsSSO = false;

			form.Ctx.Put("object",obj);

			obj.ParentID = new System.Guid("7E9DCFE0-3E12-4BC3-A219-F0527DC95289");
			

			form.Ctx.Put("action","actionAdd");

			{
                #region Logon_Name
                if (request.Params["Logon_Name"] == null)
                {
                    // Without a posted Logon_Name, the form is prefilled with the name the DAO
                    // supplies.
                    obj.Logon_Name = dao.GetAdminName();
                }
                else
                {
                    obj.Logon_Name = request.Params["Logon_Name"];
                }
                #endregion

                // The password starts as the encrypted form of a fixed default string.
                obj.Password = SolraDex.Security.CryptoString.Encrypt("666666");

                if (request.Params["user_pass"] != null)
				{
                    // A posted value equal to the encrypted default is kept as it is, so
                    // re-posting the prefilled default is not encrypted a second time; any other
                    // posted value is encrypted.
                    if (request.Params["user_pass"] != obj.Password)
                    {
                        obj.Password = SolraDex.Security.CryptoString.Encrypt(request.Params["user_pass"].ToString());
                    }
                    else
                        obj.Password = request.Params["user_pass"];
				}

				// Without actionAdd the request only shows the form, prefilled with the logon name
				// and password set above.
				if (request.Params["actionAdd"] == null)
					return mapping.FindForward("first");

				if (request.Params["NAME"]!=null)
					obj.Name = request.Params["NAME"];

				if (request.Params["Description"]!=null)
					obj.Description = request.Params["Description"];
				
				if (request.Params["AdminName"]!=null)
					obj.AdminName = request.Params["AdminName"];

				if (request.Params["ContactPhone"]!=null)
					obj.ContactPhone = request.Params["ContactPhone"];

				//设置节点类型
				if (request.Params["NodeType"]!=null)
					obj.NodeType = byte.Parse(request.Params["NodeType"].ToString());
				else
						obj.NodeType = byte.Parse("1");

				//设置计算机ID
				string computerID = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
				// ComputerID takes the DBConStr setting and keeps its prior value when that
				// setting is missing or empty.
				if((computerID ?? "") != "")
				{
					obj.ComputerID = computerID;
				}

				// bool.Parse accepts only 'true' or 'false' in any letter case and throws on other
				// text; an absent flag gives false.
				if (request.Params["JD_System_GB"]!=null)
					obj.IsGBNode = bool.Parse(request.Params["JD_System_GB"].ToString());
				else
					obj.IsGBNode = false;

				if (request.Params["JD_System_DY"]!=null)
					obj.IsDYNode = bool.Parse(request.Params["JD_System_DY"].ToString());
				else
					obj.IsDYNode = false;
				// Both session values become strings, so a missing entry gives an empty string.
				string CREATEBY=@"" + HttpContext.Current.Session["USER_ID"];
				string NODEID=@"" + HttpContext.Current.Session["NODE_ID"];
				string result="";
				if (dao.IsSSO)
					result=dao.SaveZ_NodeTree(obj);
				else
					result=dao.SaveNode(obj,1,CREATEBY,NODEID);
					
				// SaveNode's result codes are read here: 1 means a duplicate unit name, 2 a
				// duplicate logon name, and 3 leads to success. Any other value falls through to
				// the generic error.
				if (result=="1")
				{
					form.Ctx.Put("errorUnit", string.Format("已存在名为{0}的申请单位", obj.Name));
					return mapping.FindForward("first");
				}

				if (result=="2")
				{
					form.Ctx.Put("errorUserName",string.Format("已存在名为{0}的用户名", obj.Logon_Name));
					return mapping.FindForward("first");
				}

				if (result=="3")
				{
                    #region  alter 2011-09-08 
                    // The node is re-read by obj.NodeID, and its fields build the audit key with
                    // the password masked.
                    SolraDex.User.Data.Z_NodeTreeSSO oldNode = (new Z_NodeTreeSSODAO_EXT()).Get_Node(obj.NodeID);

                    string strKey = "z_nodetree,NodeID=" + oldNode.NodeID + "&ParentID=" + oldNode.ParentID + "&Name=" + oldNode.Name + "&AdminName=" + oldNode.AdminName + "&Password=" + "******" + "&ContactPhone=" + oldNode.ContactPhone + "&Description=" + oldNode.Description + "&NodeType=" + oldNode.NodeType;
                    ezlogger.DataModify(strKey, "", "Z_NodeTree", DataOpType.增加, oldNode.NodeID.ToString());

                    // A change message is built only when IsObbevikType holds. It covers the node
                    // table and its related tables, filtered on the new NodeID. It is sent only if
                    // CreateMessage returned a non-empty header, and its logs go under
                    // MessageLog\NodeLog.
                    if (dao.IsObbevikType())
                    {
                        string strConn = System.Configuration.ConfigurationManager.AppSettings["DBConStr"].ToString();
                        string messageHeader = "";
                        string updateResult = "";
                        NodeUpdate nodeUpdate = new NodeUpdate();
                        string logFolder = SolraDex.ezWeb.Constant.AppPath + "MessageLog\\NodeLog\\";
                        messageHeader = nodeUpdate.CreateMessage(NODEID, strConn, "add", "Z_NodeTree,Z_Node_ZENVEREX_R,Z_Node_PartyStat_R,Z_Node_ZENVEREXStat_R,Z_Node_ZaldetorStat_R", "nodeid='" + obj.NodeID.ToString() + "'", logFolder);
                        if (messageHeader != "")
                        {
                            nodeUpdate.SengMsgToDXS(messageHeader, strConn, logFolder, ref updateResult);
                        }
                    }
                    #endregion

                    #region 修正添加单位时产生的administrator的功能权限
                    // 修正添加单位时产生的administrator的权限
                    try
                    {
                        // The NodeID text must be as long as a standard GUID string (36
                        // characters) before any SQL runs.
                        if (obj.NodeID != null
                            && !String.IsNullOrEmpty(obj.NodeID.ToString())
                            && obj.NodeID.ToString().Length == System.Guid.NewGuid().ToString().Length)
                        {
                            // Single quotes are doubled so the logon name fits inside the SQL
                            // string literals.
                            string logonName = (obj.Logon_Name ?? "").Replace("'", "''");
                            // One batch runs here. It sets a fixed url on the new admin user,
                            // deletes the role-function rows of that admin's roles, and inserts
                            // one row per function held by the 'zenverex' user's roles in the
                            // fixed node, all under the admin's first role. Any exception is
                            // swallowed, so the add still forwards to success.
                            DataSource.ExecuteNonQuery(string.Format("IF EXISTS (SELECT * FROM BAP_USER WHERE LOGON_NAME='{0}' AND NodeID = '{1}') UPDATE dbo.BAP_USER SET url = 'AE3AE64B-6561-4A09-B274-78DBEB98D454' WHERE LOGON_NAME='{0}' AND NodeID = '{1}';DELETE FROM dbo.BAP_Role_Function_R WHERE RoleID IN (SELECT Role_ID FROM dbo.BAP_USER_ROLE WHERE User_ID IN (SELECT User_ID FROM BAP_USER WHERE LOGON_NAME='{0}' AND NodeID = '{1}'));INSERT INTO dbo.BAP_Role_Function_R SELECT NEWID(),(SELECT TOP 1 Role_ID FROM dbo.BAP_USER_ROLE WHERE User_ID IN (SELECT User_ID FROM BAP_USER WHERE LOGON_NAME='{0}' AND NodeID = '{1}')),FunctionID,1 FROM (SELECT FunctionID FROM dbo.BAP_Role_Function_R WHERE RoleID IN (SELECT Role_ID FROM dbo.BAP_USER_ROLE WHERE User_ID IN (SELECT User_ID FROM BAP_USER WHERE LOGON_NAME='zenverex' AND NodeID = '7E9DCFE0-3E12-4BC3-A219-F0527DC95289'))) FunctionID", logonName, obj.NodeID));
                        }
                    }
                    catch (Exception)
                    {
                    }
                    #endregion
					return mapping.FindForward("success");
				}
				// Any result other than 1, 2 or 3 returns to the form with a generic data error.
				form.Ctx.Put("error", "数据操作错误");
				return mapping.FindForward("first");

			}
		}
	}
}
