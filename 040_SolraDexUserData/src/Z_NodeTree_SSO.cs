/*
 * Extends Z_NodeTree with child lookups taken from an SSO web service instead of the local DAO.
 * The service URL is read from the SSO_ServicePath app setting, and each call bypasses any proxy.
 * HasSSONodeChildren also reads the ASP.NET session, so it only works inside a web request. Both
 * child getters store their results in this instance. LocationID reads from the same service
 * client each time it is called.
 */
using System;
using System.Configuration;
using System.Web;
using System.Collections;
using System.Data;
using SolraDex.User.Data;
using System.Net;

namespace SolraDex.User.Data
{
	/// <summary>
	/// Z_NodeTree_SSO 的摘要说明。
	/// 重载了 Z_NodeTree 类以适应统一认证数据库的需要，其中的修改已作标注。
	/// </summary>
	public class Z_NodeTree_SSO:Z_NodeTree
	{
		//添加于2007-08-07，用于存储统一认证时不允许绑定的节点ID
		private string userNodeID;
		private string locationid;
		private Z_NodeTreeDAO dao=new Z_NodeTreeDAO();

	    //定义统一认证网络服务类的实例
        private SSOWebService.UserCenterService searchUserNode=new SolraDex.User.Data.SSOWebService.UserCenterService();

		public Z_NodeTree_SSO()
		{
		}
		//修改于2007-08-07，以适应Session的获取
		//判断当前节点是否有子节点
		private bool ishasSSONodeChildrenInit=false;
		private bool hasSSONodeChildren=false;
		public bool HasSSONodeChildren
		{
			get
			{
				// Appending "" turns a missing session entry into an empty string, so only an
				// exact "Yes" counts as logged on. Any other value returns false without calling
				// the service.
				if(HttpContext.Current.Session["SSOLOGON"]+""!="Yes")	
				{	
					return false;
				}
				else
				{
					if(!ishasSSONodeChildrenInit)
					{
							string url=ConfigurationManager.AppSettings["SSO_ServicePath"]+"" ;
							// An empty proxy makes the request connect directly, whatever proxy
							// settings the machine has.
							searchUserNode.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
							searchUserNode.Url=url;
							DataSet ds=searchUserNode.GetChildrenNodes(NodeID.ToString());	
							// The result is cached only when rows come back. A node with no
							// children calls the service again on every read.
							if(ds.Tables[0].Rows.Count>0)	
						{
							hasSSONodeChildren=true;
							ishasSSONodeChildrenInit=true;
						}
						else
							hasSSONodeChildren=false;
						}
					return hasSSONodeChildren;
				}
			}
		}

		//把子节点作成IList返回
		private bool ssoChildrenNodesInit=false;
		private IList ssoChildrenNodes=new ArrayList();
		public IList SSOChildrenNodes
		{
			get
			{
				// Unlike HasSSONodeChildren, this getter caches after the first call even when the
				// table is empty.
				if(!ssoChildrenNodesInit)
				{
					string url=ConfigurationManager.AppSettings["SSO_ServicePath"]+"";
					searchUserNode.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
					searchUserNode.Url=url;
					DataSet ds=searchUserNode.GetChildrenNodes(NodeID.ToString());
					DataTable dt = ds.Tables[0];
					IList nodes=new ArrayList();
					for (int i=0;i<dt.Rows.Count;i++)
					{
						Z_NodeTree_SSO node=new Z_NodeTree_SSO();
						// Appending "" turns DBNull into an empty string, and new Guid("") throws
						// a FormatException, so every row needs a well-formed NodeID.
						node.NodeID=new Guid(dt.Rows[i]["NodeID"]+"");
						node.Name=dt.Rows[i]["Name"]+"";
						node.FullName=dt.Rows[i]["FullName"]+"";
						node.Description=dt.Rows[i]["Description"]+"";
						node.ContactPhone=dt.Rows[i]["ContactPhone"]+"";
						node.ComputerID=dt.Rows[i]["ComputerID"]+"";
						node.AdminName=dt.Rows[i]["AdminName"]+"";
						// This is an unboxing cast, so a DBNull or non-Guid ParentID throws an
						// InvalidCastException and stops the whole list from being built.
						node.ParentID=(Guid)dt.Rows[i]["ParentID"];
						nodes.Add(node);
					}
					ssoChildrenNodesInit=true;
					ssoChildrenNodes=nodes;
				}
				return ssoChildrenNodes;
			}
		}
		
		//添加于2007-08-07，用于判断当前节点是否为统一认证用户。
		public string UserNodeID
		{
			get
			{
				// The getter reads only the CurrentUser session value and returns "" when it is
				// absent. It does not return the value given to the setter.
				if(HttpContext.Current.Session["CurrentUser"] != null)
					return HttpContext.Current.Session["CurrentUser"].ToString();
				else
					return "";
			}
			set
			{
				userNodeID=value;
			}
		}
		//当前节点的定位ID
		public string LocationID
		{
			get
			{
				// This calls the service on every read, using whatever Url the client holds at
				// that moment. That Url is set from SSO_ServicePath only after one of the two
				// child getters has run.
				return searchUserNode.GetLocationIDOfNode(NodeID.ToString());	
			}
		}

	}
}
