/*
 * Handles a web request by reflecting over UserRight and publishing its public static members into
 * the form context for a view. Each static field name is stored under itself, and each static
 * property's current value is stored under its name. The PropertyInfo and MethodInfo arrays are
 * stored under ProPerty and Method. When the request carries a non-empty member parameter, a
 * result for that member goes into ctx and the action forwards to LoadMember instead of success;
 * Area is always added last.
 */
using System;
using System.Reflection;
using SolraDex.ezWeb.Action;
using SolraDex.SystemRight;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace SolraDex.SystemRight.GBXXGL
{
	class GBUserRightHelperAction:SolraDex.ezWeb.Controller.Action
	{
		public GBUserRightHelperAction()
		{

		}
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			//动态读取UserRight里的内容。//BindingFlags.InvokeMethod(方法) BindingFlags.GetProperty(属性) BindingFlags.GetField(字符)
			Type myType = typeof(UserRight);
			string forward="success";
			// Concatenating with an empty string turns a missing member parameter into an empty
			// string, so the later emptiness check covers both absent and empty input.
			string strGetCon=string.Concat(request["member"],"");

			BindingFlags flag = BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod|BindingFlags.Instance;
			
			
			//获取Public型的字段
			System.Reflection.FieldInfo[] tmpFields = myType.GetFields(BindingFlags.Public | BindingFlags.Static);
			foreach(FieldInfo p in tmpFields)
			{
				form.Ctx.Put(p.Name,p.Name);
			}
			//获取Public型的属性
			System.Reflection.PropertyInfo[] tmpProperty = myType.GetProperties( BindingFlags.Static | BindingFlags.Public);
			form.Ctx.Put("ProPerty",tmpProperty);
			foreach(PropertyInfo p in tmpProperty)
			{
				// InvokeMember with a null target reads the static property, so every value passes
				// through UserRight's getter at this moment.
				form.Ctx.Put(p.Name,myType.InvokeMember(p.Name, BindingFlags.GetProperty, null, null, null));
			}
			//获取Public型的方法
			System.Reflection.MethodInfo[] tmpMethod = myType.GetMethods(  BindingFlags.Static | BindingFlags.Public);
			form.Ctx.Put("Method",tmpMethod);

			if(strGetCon!="")
			{
				string cctx=string.Empty;
				// GetNodeChildren and encryptString take arguments, so they are matched by name
				// instead of being invoked without arguments. Scheme also loads the constant table
				// for the current node into dt.
				switch(strGetCon)
				{
					case "GetNodeChildren":
						cctx="GetNodeChildren"; 
						break;
					case "encryptString":
						cctx="";
						break;
					case "Scheme":
						cctx="结点常量配置";
						form.Ctx.Put("dt",ReturnDataTable(UserRight.GetNodeId()));
						break;
					default:
						// Any other name is invoked statically with no arguments. Any failure,
						// including an unknown member or calling ToString on a null result, puts
						// the exception message into ctx instead.
						try
						{ cctx = myType.InvokeMember(strGetCon,flag,null,null,null).ToString(); }
						catch(Exception ex) { cctx =ex.Message; }
						break;
				}
				form.Ctx.Put("ctx",cctx);
				forward="LoadMember";
			}
           
			form.Ctx.Put("Area",UserRight.Area);
			return mapping.FindForward(forward);
        }
		private DataTable ReturnDataTable(string nodeid)
		{
			// Each node-constant link is joined to its constant definition for the given node, and
			// rows are ordered by the link's PORDER.
			string strSql="SELECT  n.ID AS constantid, n.PNAME, nr.CVALUE, nr.CNAME FROM  S_NODE_CONSTANT_R AS nr INNER JOIN  S_NODE_CONSTANT AS n ON nr.NODECONSTANTID = n.ID WHERE (nr.NODEID = @nodeid) ORDER BY nr.PORDER";
			// A null node id is sent as DBNull.Value, because a SqlParameter holding plain null is
			// treated as not supplied.
			SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@nodeid", (object)nodeid ?? DBNull.Value) };
			 DataTable dt = DataSource.ExecuteQuery(strSql,parms);

			return dt;
		}
	}
}
