/*
 * Reads the JB_SystemID table through DataSource's raw-SQL helpers. One method maps the row with a
 * given SystemID into a JB_SystemID object, and the other returns the table's row count; neither
 * query goes through an NHibernate session.
 */
using System.Data;
using System.Data.SqlClient;
using NHibernate;
using NHibernate.Criterion;




namespace SolraDex.Commons.Data
{
	/// <summary>
	/// JB_SystemIDDAO 的摘要说明。
	/// </summary>
	public class JB_SystemIDDAO
	{
		private ISessionFactory factory;
		private ISession session;
		public JB_SystemIDDAO()
		{
			this.factory = DataSource.GetSessionFactory();
		}

		/// <summary>
		/// 获得系统信息
		/// </summary>
		public JB_SystemID GetJBSystemInfo(int iSystemID)
		{
			string strSQL = "select * from JB_SystemID a where a.systemid = " + iSystemID.ToString();
			
			DataTable dt = DataSource.ExecuteQuery(strSQL);
			JB_SystemID jbsys = new JB_SystemID();
			// When no row matches, a freshly constructed JB_SystemID with nothing assigned is
			// returned, never null.
			if(dt.Rows.Count>0)
			{
				jbsys.SystemID = (int)dt.Rows[0]["SystemID"];
				jbsys.SysNavUrl = dt.Rows[0]["SysNavUrl"].ToString();
				jbsys.Porder = (int)dt.Rows[0]["Porder"];
				jbsys.SystemName = dt.Rows[0]["SystemName"].ToString();
			}
			return jbsys;
		}

		/// <summary>
		/// 获得系统总数
		/// </summary>
		public int GetSystemCount()
		{
			string strSql = "select count(*) from JB_SystemID ";
			return (int)DataSource.ExecuteScalar(strSql);
		}
	}
}
