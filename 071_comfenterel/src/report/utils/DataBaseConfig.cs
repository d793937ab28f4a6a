/*
 * Holds the settings of one database entry: name, database type, character encoding, whether SQL
 * text is encoded, and extra properties, each exposed as a plain get/set property. The public
 * static strings hold the key names for these settings. Until they are set, the type is "UNKNOW",
 * the encoding "GBK", SQL encoding off, extended properties empty and the name null.
 */
using System;

namespace com.fenterel.report.utils
{
	public class DataBaseConfig
	{
		public static String NAME = "name";
		public static String DBTYPE = "dbType";
		public static String ENCODE = "encode";
		public static String SQLENCODE = "sqlEncode";
		public static String EXTENDPROPERTIES = "extendProperties";
		
		private String name ;
		private String dbType = "UNKNOW";
		private String encode = "GBK";
		private bool	sqlEncode = false;
		private String extendProperties = "";
		
		public DataBaseConfig()
		{
		}
		
		public String Name
		{
			get
			{
				return name ;
			}
			set
			{
				this.name = value ;
			}
		}
		
		public String DbType 
		{
			get
			{
				return dbType ;
			}
			set
			{
				this.dbType = value ;
			}	
		}
		
		public String Encode
		{
			
			get
			{
				return encode ;
			}
			set
			{
				this.encode = value ;
			}
			
		}
		
		public bool SqlEncode
		{
			get
			{
				return sqlEncode ;
			}
			set
			{
				this.sqlEncode = value ;
			}
			
		}
		
		public String ExtendProperties
		{
			
			get
			{
				return extendProperties ;
			}
			set
			{
				this.extendProperties = value ;
			}
		}
	}
}
