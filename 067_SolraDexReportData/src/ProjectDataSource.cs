/*
 * Static helpers that run SQL against the database whose connection string comes from an XML file
 * under the application path, or otherwise from AppSettings. Every method looks the string up
 * again through GetAppValue and wraps any failure in an ApplicationException that carries the SQL
 * text. synA00 and SynDataBase use these helpers to copy rows into a target table. On the way,
 * they replace each A00 value with the A00 found through the row's A0184.
 */
using System;
using System.Xml;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using System.IO;

using SolraDex.BAP.Util;
using SolraDex.Report.Data;

namespace SolraDex.Report.Data
{
	/// <summary>
	/// 提供数据源的连接方法及SQL语句执行方法，请在配置文件中配置数据库连接字符串&lt;DBConStr key="..."/&gt;
	/// </summary>
	/// <example>
	/// //执行SQL语句
	/// string sql="select count(*) from t_Person"; 
	/// //打开数据库链接并执行SQL
	/// int count=(int)ProjectDataSource.ExecuteScalar(sql); 
	/// </example>
	public class ProjectDataSource
	{
        /// <summary>
        /// This path is built once, when the type is first used, so the XML file is only read from
        /// this location.
        /// </summary>
        static string FILEPATH = ezWeb.Constant.AppPath + "modules\\gbgz\\config\\gbgz.xml";

        /// <summary>
        /// The private constructor means the class is only used through its static members.
        /// </summary>
        private ProjectDataSource()
		{
		}
         
		/// <summary>
		/// 获取应用程序配置值
		/// </summary>
		/// <param name="keyValue">配置的key值</param>
		/// <returns>对应配置的value值</returns>
		public static string GetAppValue(string keyValue)
		{
            XmlDocument doc = new XmlDocument();
            string strValue = "";
            try
            {
                if (File.Exists(FILEPATH))
                {
                    doc.Load(FILEPATH);
                    // When the XML file exists, its DBConStr key attribute is returned whatever
                    // keyValue holds. keyValue is only used when that attribute is empty or the
                    // file is missing. If the element is missing, the null node throws, and the
                    // catch below turns that into an ApplicationException.
                    XmlNode nodeDb = doc.DocumentElement.SelectSingleNode("DBConStr");
                    strValue = nodeDb.Attributes["key"].Value;
                    if (strValue == "")
                    {
                        strValue = ConfigurationSettings.AppSettings[keyValue];
                    }
                }
                else
                {
                    strValue = ConfigurationSettings.AppSettings[keyValue];
                }
            }
            catch (Exception e)
            {
                // Only the message is kept, so the type and stack trace of the original exception
                // are not passed on.
                throw new ApplicationException(e.Message);
            }
            return strValue;
		}

		/// <summary>
		/// 执行无返回值的SQL语句（DELETE，UPDATE，INSERT等）
		/// </summary>
		/// <param name="sql">无返回值的TSQL语句</param>
		public static void ExecuteNonQuery(string sql)
		{
			string dbcon=ProjectDataSource.GetAppValue("DBConStr");
			SqlConnection con=new SqlConnection(dbcon);
			// Open runs before the try, so a failed connection surfaces as the SqlException itself
			// rather than one wrapped with the SQL text.
			con.Open();
			try
			{
				SqlCommand cmd=con.CreateCommand();
				cmd.CommandText=sql;
				cmd.ExecuteNonQuery();
			}
			catch(Exception excep)
			{
				throw new ApplicationException(sql,excep);
			}
			finally
			{
				con.Close();
			}
		}

		/// <summary>
		/// 执行返回DataTable对象的查询（SELECT语句等）
		/// </summary>
		/// <param name="sql">返回表的TSQL语句</param>
		public static DataTable ExecuteQuery(string sql){
			string dbcon=GetAppValue("DBConStr");
			DataTable dt=null;
			try
			{
				DataSet ds=SqlHelper.ExecuteDataset(dbcon,CommandType.Text,sql);         
				// The result is null when the query returns no tables, and callers reading Rows
				// then throw.
				if(ds!=null&&ds.Tables.Count>0)
					dt= ds.Tables[0];
			}
			catch(Exception excep)
			{
				throw new ApplicationException(sql,excep);
			}
			return dt;
		}

		/// <summary>
		/// 执行返回object对象的查询（SELECT语句等）
		/// </summary>
		/// <param name="sql">返回object的SQL语句</param>
		public static object ExecuteScalar(string sql){
			object obj=null;
			string dbcon=GetAppValue("DBConStr");
			try
			{
               obj=SqlHelper.ExecuteScalar(dbcon,CommandType.Text,sql);
			}
			catch(Exception excep)
			{
				throw new ApplicationException(sql,excep);
			}
			return obj;
		}

		/// <summary>
		/// 同步A00
		/// </summary>
		/// <param name="oldA00">oldA00</param>
		/// <returns>执行A01.A0184对应的NewA00</returns>
		public static string synA00(string oldA00)
		{
			string sql="select A0184 from a01 where A00 = '"+(oldA00+"").Replace("'","''")+"'";
			// A null result becomes "" through the concatenation, which sends the method into the
			// exception below.
			string A0184 = ProjectDataSource.ExecuteScalar(sql) + "";
			string A00="";
			if(A0184!="")
			{
				sql="select A00 from a01 where A0184 = '"+A0184.Replace("'","''")+"'";
				// This second lookup goes through DataSource rather than this class. If nothing is
				// found, the method returns "".
				A00 = DataSource.ExecuteScalar(sql)+"";
			}
			else
			{
				throw new ApplicationException("操作失败，人员身份证号不存在！！");
			}
			return A00;
		}

		/// <summary>
		/// 数据同步
		/// </summary>
		/// <param name="sql">查询语句</param>
		/// <param name="tableName">目标表名</param>
		/// <returns>是否同步成功TRUE or FALSE</returns>
		public static bool SynDataBase(string sql,string tableName)
		{
			string dbcon=GetAppValue("DBConStr");
			try
			{
				DataTable dt= ProjectDataSource.ExecuteQuery(sql);
				if(dt.Rows.Count>0)
				{
					foreach(DataRow row in dt.Rows)
					{
						string InsertSql="insert "+tableName+" values";
						string insertData="";
						for(int i=0;i<row.ItemArray.Length;i++)
						{
							string data=row.ItemArray.GetValue(i)+"";
							//A00 是 人员基本信息表的人员ID号，需根据作替换重新获取新的A00
							if(dt.Columns[i].ColumnName.ToLower()=="a00")
							{
								// Any column named a00, whatever its case, has its value replaced
								// before quoting. An unknown A0184 makes synA00 throw, which ends
								// the whole copy with false.
								data=synA00(data);
							}
							data=data.Replace("'","''");
							insertData=insertData+"'"+data+"',";
						}
						//截掉结尾一个“，”符合
						insertData=insertData.Substring(0,insertData.Length-1);
						//insertData 形如 'A','B','C'
						InsertSql=InsertSql+"("+insertData+")";
						//执行插入
						DataSource.ExecuteNonQuery(InsertSql);
					}
				}
				return true;
			}
			catch(Exception)
			{
				// Every row is inserted by its own call, so a false result can follow rows that
				// have already been written to tableName.
				return false;
			}
		}
	}
}
