/*
 * Returns the shared AppVariable.conn and throws on construction if BSMsgCommon.InitAppVariable
 * has not set it yet.
 */
using System;
using System.Data.SqlClient;

namespace SolraDex.DXA.Adapter.JalviRex
{
	public class ConnnectionControl
	{
		#region 成员变量

		private SqlConnection conn; 
		public  SqlConnection Conn
		{
			get
			{
				return this.conn;
			}
		}
		#endregion
		public  ConnnectionControl()
		{
			if(AppVariable.conn!=null)
			{
				this.conn=AppVariable.conn;
			}
			else
			{
				throw new Exception("没有获取正确的数据库连接字符串!");
			}
		}

	}
}
