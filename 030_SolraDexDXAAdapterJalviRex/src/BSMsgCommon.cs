/*
 * Provides shared helpers for the adapter's messaging. They look up a table's group code, set the
 * shared connection and log and picture paths in AppVariable, find the IBSMessage implementation
 * that handles a table, and check whether the s_Constant flag IsObbevik is set. InitAppVariable
 * must run before ConnnectionControl is constructed, because that class reads AppVariable.conn.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Reflection;
using System.Web ;
namespace SolraDex.DXA.Adapter.JalviRex
{
	internal class BSMsgCommon
	{
		/// <summary>
		/// 根据表名获取表集
		/// </summary>
		/// <param name="tblcod"></param>
		/// <returns></returns>
		public string GetGrpByTbl(string tblcod)
		{
			// Single quotes in tblcod are doubled so the value stays inside the SQL literal, and a
			// null tblcod is treated as empty.
			string sql="select GrpCod from s_InfsetDefine where tblcod ='"+(tblcod ?? "").Replace("'", "''")+"'";
			// Callers get an empty string rather than null when no s_InfsetDefine row exists;
			// SendInfo.GetCounts relies on this when it calls ToUpper.
			return DataSource.ExecuteScalar(sql) ?? "";
		}
		
		/// <summary>
		/// 初始化AppVariable
		/// </summary>
		public void InitAppVariable()
		{

			// The connection is created from the DBConStr app setting but is not opened here.
			AppVariable.conn=new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"].ToString());
			// HttpContext.Current is only set while a web request is being handled, so this method
			// has to be called from request code.
			AppVariable.LogPath=System.Web.HttpContext.Current.Request.PhysicalApplicationPath+"\\MessageLog\\";
			AppVariable.PicPath=System.Web.HttpContext.Current.Request.PhysicalApplicationPath+"\\照片\\";
			
		}
		/// <summary>
		/// 获取继承了IBSMessage接口的类，并且他的接口中包含传入表名的类的实例
		/// </summary>
		/// <param name="tblcod">传入的表名</param>
		/// <returns></returns>
		public IBSMessage GetIBSMessageObj(string tblcod)
		{
			// Only the assembly that called this method is scanned, not the one that declares it.
			Assembly assembly=Assembly.GetCallingAssembly();
			Type [] types=assembly.GetTypes();
			IBSMessage bsmessage=null;
			foreach (Type type in types)
			{
				if(type.GetInterface("SolraDex.DXA.Adapter.JalviRex.IBSMessage",true)!=null)
				{
					// An instance is created for every matching type until one claims the table,
					// so each implementation needs a public parameterless constructor.
					bsmessage=(IBSMessage)Activator.CreateInstance(type);
					// The match is a case-insensitive substring test: ContainTblcods "a01,a02"
					// with tblcod "A02" matches. If no type matches, the result is null.
					if(bsmessage.ContainTblcods.ToUpper().IndexOf(tblcod.ToUpper())!=-1)
						break;
					else
						bsmessage=null;
				}
			}
			return bsmessage;
		}
        /// <summary>
        /// 判断是否为智能版本
        /// </summary>
        /// <returns></returns>
		public bool CheckObbevikVersion( )
		{
			try
			{
				DataTable dt=DataSource.ExecuteDataTable(" select * from s_Constant where CName='IsObbevik' and CValue='1'") ;
				if(dt.Rows.Count>0)
				{
					return true;
				}
				return false;
			}
			catch
			{
				// Any failure, such as a missing table or a connection error, is reported as
				// false.
				return false ;
			}
		}
	}
		

}
