/*
 * Fills {name} placeholders in a SQL template with literal text chosen by a one-letter data type.
 * ReplaceSql rewrites the caller's string through ref. Each type decides whether DBNull or blank
 * input becomes null or '' and whether the value is quoted. Text, memo and code values pass
 * through GetSqlsData so embedded quotes are doubled. A type letter not listed leaves the SQL
 * unchanged.
 */
using System;
using SolraDex.GBDataMove.Web;
using SolraDex.DataMove.Data;
using SolraDex.GBXXGL;
using SolraDex.ezWeb;

namespace SolraDex.GBDataMove.Web
{
	/// <summary>
	/// 导入外部系统数据辅助类
	/// </summary>
	class ImportDataHelper
	{
		/// <summary>
		/// 把sql中标记替换掉
		/// </summary>
		/// <param name="sql">sql</param>
		/// <param name="ReplaceColumnData">替换列的值</param>
		/// <param name="DataType">数据类型</param>
		/// <param name="ReplaceColumnName">替换列的名称</param>
		public static void ReplaceSql(ref string sql, object ReplaceColumnData, string DataType, string ReplaceColumnName)
		{
			// string.Replace substitutes every occurrence of the placeholder, not just the first.
			switch (DataType)
			{
				case "G":	//图片
					// Blank image data becomes null; otherwise the text is wrapped in quotes as it
					// stands.
					if (ReplaceColumnData.ToString().Trim().Length == 0)
						sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
					else
					{
						sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + ReplaceColumnData.ToString() + "'");
					}
					break;
				case "B":	//布尔值
					// DBNull is tested before the blank check because its text is empty and would
					// otherwise give '' instead of null.
					if (ReplaceColumnData.GetType().Name == "DBNull")
						sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
					else
					{
						// A non-blank value is written as 0 or 1. Example: "True" goes through
						// Convert.ToBoolean to 1, and "0" goes through Convert.ToInt16 to 0. Text
						// that is neither throws out of ReplaceSql.
						if (ReplaceColumnData.ToString().Trim().Length == 0)
							sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
						else
							sql = ReplaceColumnData.ToString().ToUpper() == "FALSE" || ReplaceColumnData.ToString().ToUpper() == "TRUE" ? sql.Replace("{" + ReplaceColumnName + "}", Convert.ToInt16(Convert.ToBoolean(ReplaceColumnData.ToString())).ToString()) : sql.Replace("{" + ReplaceColumnName + "}", Convert.ToInt16(ReplaceColumnData.ToString()).ToString());
					}
					break;
				case "I":	//整数
					if (ReplaceColumnData.GetType().Name == "DBNull")
						sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
					else
					{
						// A blank integer becomes null; otherwise the text is inserted unquoted.
						if (ReplaceColumnData.ToString().Trim().Length == 0)
							sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
						else
							sql = sql.Replace("{" + ReplaceColumnName + "}", ReplaceColumnData.ToString());
					}
					break;
				case "C":	//字符
					if (ReplaceColumnData.GetType().Name == "DBNull")
						sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
					else
					{
						if (ReplaceColumnData.ToString().Trim().Length == 0)
							sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
						else
							sql = sql.Replace("{" + ReplaceColumnName + "}", ("'" + GetSqlsData(ReplaceColumnData.ToString()) + "'"));
					}
					break;
				case "D":	//数值
					// No DBNull test is needed here, because its empty text already takes the null
					// branch; the same holds for R.
					if (ReplaceColumnData.ToString().Trim().Length == 0)
						sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
					else
						sql = sql.Replace("{" + ReplaceColumnName + "}", ReplaceColumnData.ToString());
					break;
				case "R":	//实数
					if (ReplaceColumnData.ToString().Trim().Length == 0)
						sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
					else
						sql = sql.Replace("{" + ReplaceColumnName + "}", ReplaceColumnData.ToString());
					break;
				case "T":	//日期
					if (ReplaceColumnData.ToString().Trim().Length == 0)
					{
						sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
					}
					else
					{
						// Convert.ToDateTime only validates the value. The original text, not a
						// reformatted date, is what gets quoted into the SQL.
						try
						{
							DateTime checkIfIsDateTime = Convert.ToDateTime(ReplaceColumnData.ToString());
							sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + ReplaceColumnData.ToString() + "'");
						}
						catch
						{
							//当日期格式字段传入非法日期字符串时，替换为NULL值入库
							sql = sql.Replace("{" + ReplaceColumnName + "}", "null");
						}
					}
					break;
				case "M":	//备注
					// A blank memo becomes '' rather than null.
					if (ReplaceColumnData.ToString().Trim().Length == 0)
						sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
					else
						sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + GetSqlsData(ReplaceColumnData.ToString()) + "'");
					break;
				case "L":	//代码
					// Code values are quoted with embedded quotes doubled, while a blank code
					// becomes an empty string rather than null.
					if (ReplaceColumnData.ToString().Trim().Length == 0)
						sql = sql.Replace("{" + ReplaceColumnName + "}", "''");
					else
						sql = sql.Replace("{" + ReplaceColumnName + "}", "'" + GetSqlsData(ReplaceColumnData.ToString()) + "'");
					break;
			}
		}

		//处理插入到sql的数据，以免包含单引号
		public static string GetSqlsData(string columnData)
		{
			// Example: a'b becomes a''b; text without quotes is returned unchanged.
			if(columnData.IndexOf('\'') !=-1)
			{
				//处理单引号，再加入一个单引号
				return columnData.Replace("'","''");
			}
			else
			{
				return columnData;
			}
		}
	}
}
