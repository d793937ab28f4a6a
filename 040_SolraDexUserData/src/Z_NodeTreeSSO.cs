/*
 * Extends Z_NodeTree so that its child list comes from Z_NodeTreeSSODAO_EXT, with an SSO switch
 * passed on to that loader. The children are fetched once, on first read, and then kept. IsSSO and
 * NodeID must therefore be set before Children is first read.
 */
using SolraDex.User.Data;
using System.Collections;

namespace SolraDex.User.Data
{
	/// <summary>
	/// Z_NodeTreeSSO 的摘要说明。
	/// （重载了Z_NodeTree的类，以适应统一认证系统的需要）
	/// </summary>
	public class Z_NodeTreeSSO:Z_NodeTree
	{

		#region 2007-08-07添加，用以判断当前系统是否为SSO
		private bool IsSSOservice=false;
		#endregion
		private Z_NodeTreeSSODAO_EXT ndao = new Z_NodeTreeSSODAO_EXT();

		public Z_NodeTreeSSO()
		{
		}

		#region 重构
		private bool isChildrenInited = false;
		private IList children=new ArrayList();
		/// <summary>
		/// 孩子
		/// </summary>
		public IList Children
		{
			get
			{
				if (!isChildrenInited)
				{
					// The current IsSSO value is copied to the loader just before the load, so
					// only the setting in force at the first read affects the result.
					ndao.IsSSO=IsSSOservice;
					children=ndao.GetChildren(NodeID);
					// After this, later reads return the cached list even if NodeID or IsSSO
					// changes.
					isChildrenInited = true;
				}
				return children;
			}
		}
		#endregion
		#region 添加于2007-08-07
		private string logon_Name="";
		public bool IsSSO
		{
			get
			{
				return IsSSOservice;
			}
			set
			{
				IsSSOservice=value;
			}
		}
		public string Logon_Name
		{
			get
			{
				return logon_Name;
			}
			set
			{
				logon_Name=value;
			}
		}
		#endregion
	}
}
