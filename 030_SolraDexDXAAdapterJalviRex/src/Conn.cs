/*
 * Holds a SqlConnection that is either built from database, server, user id and password or
 * wrapped as passed in. The connection is never opened here.
 */
using System.Data.SqlClient;

namespace SolraDex.DXA.Adapter.JalviRex
{
	public class Conn
	{
		public SqlConnection conn;
		public string database="";
		public string server="";
		public string userid="";
		public string pwd="";

		public Conn(string database,string server,string userid,string pwd)
		{
			this.database=database;
			this.server=server;
			this.userid=userid;
			this.pwd=pwd;

			string strConn="database="+this.database+";uid="+this.userid+";pwd="+this.pwd+";server="+this.server;

			this.conn=new SqlConnection(strConn);
		}

		public Conn(SqlConnection conn)
		{
			this.conn = conn;
		}

		public static SqlConnection getConn()
		{
			SqlConnection mycon=null;

			return mycon;			
		}
	}
}
