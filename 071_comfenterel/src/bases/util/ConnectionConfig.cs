/*
 * Holds the settings of one named database connection and builds OLE DB connections from them.
 * Settings come either from a "name=dbType,encode[,flag]" string or from arguments. On each read,
 * Connection looks up the connection string by name through OleConnectionStrings and wraps any
 * failure in ReportError. The static close method shuts a connection through the shared
 * transaction manager.
 */
using System;

namespace com.fenterel.bases.util
{
	public class ConnectionConfig
	{
		virtual public System.Data.OleDb.OleDbConnection Connection
		{
			get 
			{
				System.Data.OleDb.OleDbConnection con = null;
				try 
				{
					string sOleCon = com.fenterel.report.utils.OleConnectionStrings.getConnectionString(name);

					// Each read of the property returns a new connection object, and the property
					// itself does not open it.
					return new System.Data.OleDb.OleDbConnection(sOleCon);
				}
				catch (System.Exception e) 
				{
					throw new ReportError(e.Message, e);
				}
			}
			
		}
		virtual public System.String Name
		{
			get
			{
				return name;
			}
			
		}
		virtual public System.String Driver
		{
			get
			{
				return driver;
			}
			
		}
		virtual public System.String Url
		{
			get
			{
				return url;
			}
			
		}
		virtual public System.String UserId
		{
			get
			{
				return userId;
			}
			
		}
		virtual public System.String Pass
		{
			get
			{
				return pwd;
			}
			
		}
		virtual public System.String DbType
		{
			get
			{
				return dbType;
			}
			
		}
		virtual public System.String Encode
		{
			get
			{
				return encode;
			}
			
		}
		virtual public int IntDBType
		{
			get
			{
				return DBTypes.getDBType(dbType);
			}
			
		}
		virtual public bool SqlEncode
		{
			get
			{
				return sqlEncode;
			}

		}
		private System.String name;
		private System.String driver;
		private System.String url;
		private System.String userId;
		private System.String pwd;
		private System.String dbType;
		private System.String encode;
		private bool sqlEncode;
		private System.String extendProperties;
		
		/// <summary>
		/// For "sales=oracle,GBK,1", name is "sales", dbType "oracle", encode "GBK" and sqlEncode
		/// true. The third token is not trimmed, so only an exact "1" sets sqlEncode, and it stays
		/// false when that token is absent. A string with no "=" gives pos -1, so Substring(0, -1)
		/// throws.
		/// </summary>
		public ConnectionConfig(System.String cfg)
		{
			int pos = cfg.IndexOf("=");
			name = cfg.Substring(0, (pos) - (0));
			System.String p = cfg.Substring(pos + 1);

			ArgumentTokenizer tok = new ArgumentTokenizer(p, ',');
			dbType = tok.nextToken().Trim();
			encode = tok.nextToken().Trim();
			if (tok.hasMoreTokens())
			{
				p = tok.nextToken();
				sqlEncode = p.Equals("1");
			}
		}
		
		public ConnectionConfig(System.String name, System.String driver, System.String url, System.String userId, System.String pwd, System.String dbType, System.String encode) : this(name, dbType, encode, null)
		{
		}
		
		public ConnectionConfig(System.String name, System.String dbType, System.String encode, System.String extendProperties)
		{
			this.name = name;
			this.dbType = dbType;
			this.encode = encode;
			this.extendProperties = extendProperties;
		}
		
		public static void  close(System.Data.OleDb.OleDbConnection con)
		{
			if (con != null)
			{
				try
				{
					// Already closed connections are skipped, and only OleDbException is wrapped
					// in ReportError; other exceptions pass through as they are.
					if (!(con.State == System.Data.ConnectionState.Closed))
					{
						SupportClass.TransactionManager.manager.Close(con);
					}
				}
				catch (System.Data.OleDb.OleDbException e)
				{
					throw new ReportError(((System.Exception) e).Message, e);
				}
			}
		}
	}
}
