/*
 * Wraps one report data table: the object is either built from report XML, where Name and Sql come
 * from attributes and GenerateDataTable fills the table from the database, or built around an
 * existing DataTable. GenerateDataTable passes the SQL through AnalysisSql, which fills in the
 * report parameters with a Velocity template, then runs it. The header, column, picture, group and
 * sheet settings are only stored here. Count, First, Last, Fields, ColumnNum and RowNum read the
 * loaded table, so they need Table to be set first.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

using System.Data;

using SolraDex.Framework;
using SolraDex.Framework.Web.TemplateEngine;
using SolraDex.Framework.Data;

namespace SolraDex.Report.ExcelReport.DataEngine
{
	#region 报表DataTable类

	/// <summary>
	/// 报表DataTable类
	/// </summary>
	[XmlType("DataTable")]
	public class ReportDataTable
	{
		/// <summary>
		/// Used when the object is read from XML; the table stays null until GenerateDataTable runs
		/// or Table is assigned.
		/// </summary>
		public ReportDataTable()
		{
		}
		/// <summary>
		/// Sql keeps its default empty value here, so only this table's own TableName is copied.
		/// </summary>
		public ReportDataTable(DataTable dataTable)
		{
			name = dataTable.TableName;
			table = dataTable;
		}
		/// <summary>
		/// The given name takes priority, and the passed DataTable is renamed to match it.
		/// </summary>
		public ReportDataTable(string name, DataTable dataTable)
		{
			this.name = name;
			this.sql = "";
			table = dataTable;
			table.TableName = this.name;
		}

		/// <summary>
		/// 执行SQL语句生成table对象
		/// </summary>
		public void GenerateDataTable()
		{
			// If the SQL fails, Table keeps its previous value, because it is assigned only after
			// GetDataTable returns.
			try
			{
				string evaluatedSql = AnalysisSql(sql);

				// The result is renamed to Name, replacing whatever name the query gave it, so the
				// table can be looked up by its report name.
				table = sqlHelper.GetDataTable(evaluatedSql);
				table.TableName = name;
			}
			catch (Exception e)
			{
				// The error is logged in full, then passed on to the caller.
				SolraDex.Framework.Logging.Logger.Instance().Error("生成数据表过程中发生错误！错误信息：" + Environment.NewLine + e.ToString());
				throw e;
			}
		}

		/// <summary>
		/// When ReportParam.IsInit is false, the SQL is returned exactly as given, so any template
		/// references in it stay unresolved.
		/// </summary>
		private string AnalysisSql(string sql)
		{
			if (ReportParam.IsInit)
			{
				VelocityHelper velocity = new VelocityHelper();

				foreach (string key in ReportParam.Params.Keys)
				{
					// Text parameters go into the SQL with their quotes doubled, for use inside '...'.
					object value = ReportParam.Params[key];
					// Values that are not strings are put into the template unchanged, with no
					// quoting.
					velocity.Put(key, value is string ? ((string)value).Replace("'", "''") : value);
				}
				sql = velocity.Evaluate(sql);
			}

			return sql;
		}

		/// <summary>
		/// Defaults to "dt" when the XML gives no Name attribute.
		/// </summary>
		private string name = "dt";
		private string sql = "";
		private bool _autoNumber = false;
		private DataTable table = null;
		/// <summary>
		/// Every instance creates its own SqlHelper with "DBConStr" when it is built, even when the
		/// table is supplied directly.
		/// </summary>
		private SqlHelper sqlHelper = new SqlHelper("DBConStr");
		private bool _autoHeader = false;
		private int _headerRowIndex = 0;
		private int _headerStartColumn = 0;
		private int _headerEndColumn = 0;
		private bool _autoColumnDefine = false;
		private int _columnDefineRowIndex = 0;
		private int _columnDefineStartColumn = 0;
		private int _columnDefineEndColumn = 0;
		private string _pictureColumns = null;
		private string _groupID = null;
		private string _groupName = null;
		private int _sheetIndex = 0;


		/// <summary>
		/// 表格的名称（可选，若为空则使用Default）
		/// </summary>
		[XmlAttribute]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// 数据集的SQL语句
		/// </summary>
		[XmlAttribute]
		public string Sql
		{
			get { return sql; }
			set { sql = value; }
		}

		/// <summary>
		/// 数据表对象
		/// </summary>
		public DataTable Table
		{
			get { return table; }
			set { table = value; }
		}

		/// <summary>
		/// 需要生成列头
		/// </summary>
		[XmlAttribute]
		public bool AutoHeader
		{
			get { return _autoHeader; }
			set { _autoHeader = value; }
		}

		/// <summary>
		/// 列头的行索引
		/// </summary>
		[XmlAttribute]
		public int HeaderRowIndex
		{
			get { return _headerRowIndex; }
			set { _headerRowIndex = value; }
		}

		/// <summary>
		/// 列头的起始列
		/// </summary>
		[XmlAttribute]
		public int HeaderStartColumn
		{
			get { return _headerStartColumn; }
			set { _headerStartColumn = value; }
		}

		/// <summary>
		/// 列头的结束列（若为0，则表示到列的尾部）
		/// </summary>
		[XmlAttribute]
		public int HeaderEndColumn
		{
			get { return _headerEndColumn; }
			set { _headerEndColumn = value; }
		}

		/// <summary>
		/// 需要根据数据源生成列定义
		/// </summary>
		[XmlAttribute]
		public bool AutoColumnDefine
		{
			get { return _autoColumnDefine; }
			set { _autoColumnDefine = value; }
		}

		/// <summary>
		/// 列定义的行索引
		/// </summary>
		[XmlAttribute]
		public int ColumnDefineRowIndex
		{
			get { return _columnDefineRowIndex; }
			set { _columnDefineRowIndex = value; }
		}

		/// <summary>
		/// 列定义的起始列
		/// </summary>
		[XmlAttribute]
		public int ColumnDefineStartColumn
		{
			get { return _columnDefineStartColumn; }
			set { _columnDefineStartColumn = value; }
		}

		/// <summary>
		/// 列定义的结束列（若为0则表示到列的尾部）
		/// </summary>
		[XmlAttribute]
		public int ColumnDefineEndColumn
		{
			get { return _columnDefineEndColumn; }
			set { _columnDefineEndColumn = value; }
		}

		/// <summary>
		/// 自动生成编号列
		/// </summary>
		[XmlAttribute]
		public bool AutoNumber
		{
			get { return _autoNumber; }
			set { _autoNumber = value; }
		}

		/// <summary>
		/// 需要转换为Image类型数据的列（若选择自动生成列头，则为显示与表格的列名；否则为DataSet中的列名）
		/// </summary>
		[XmlAttribute]
		public string PictureColumns
		{
			get { return _pictureColumns; }
			set { _pictureColumns = value; }
		}

		/// <summary>
		/// 分组ID
		/// </summary>
		[XmlAttribute]
		public string GroupID
		{
			get { return _groupID; }
			set { _groupID = value; }
		}

		/// <summary>
		/// 分组名称
		/// </summary>
		[XmlAttribute]
		public string GroupName
		{
			get { return _groupName; }
			set { _groupName = value; }
		}

		/// <summary>
		/// 表格的工作表索引
		/// </summary>
		[XmlAttribute]
		public int SheetIndex
		{
			get { return _sheetIndex; }
			set { _sheetIndex = value; }
		}

		/// <summary>
		/// 根据表达式查询出符合条件的记录，并返回记录数
		/// </summary>
		/// <param name="expression">查询表达式</param>
		/// <returns></returns>
		public int Count(string expression)
		{
			// Returns the number of rows matching a DataTable filter expression; an empty
			// expression matches every row.
			return table.Select(expression).Length;
		}

		/// <summary>
		/// 根据表达式查询出符合条件的记录，并返回记录数
		/// </summary>
		/// <param name="distinctFieldExpression">去重字段表达式</param>
		/// <param name="expression">查询表达式</param>
		/// <returns></returns>
		public int Count(string distinctFieldExpression, string expression)
		{
			// The field list is split on '|', so "Dept|Year" gives the two fields Dept and Year.
			string[] fields = SolraDex.Framework.StringExtensions.ToArray(distinctFieldExpression, '|');

			// The expression filters the table returned by Distinct on those fields, so rows that
			// repeat those values are counted once.
			return table.Distinct(fields).Select(expression).Length;
		}

		/// <summary>
		/// 获取图片类型列集合
		/// </summary>
		/// <returns></returns>
		public List<string> GetPictureColumns()
		{
			// Adding string.Empty turns a null PictureColumns into "", which gives an empty list.
			// Entries are not trimmed: "Photo,,Logo" gives Photo and Logo, but "Photo, Logo" gives
			// " Logo" with a leading space.
			string[] columns = (PictureColumns + string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

			List<string> ret = new List<string>();
			foreach (string column in columns)
			{
				ret.Add(column);
			}

			return ret;
		}

		/// <summary>
		/// 表格列头集合
		/// </summary>
		/// <returns></returns>
		public List<string> Fields()
		{
			List<string> columnNames = new List<string>();
			// Names are returned in the table's column order.
			foreach (DataColumn column in this.table.Columns)
			{
				columnNames.Add(column.ColumnName);
			}

			return columnNames;
		}

		/// <summary>
		/// 检索表格中的数据，获取第0行第columnName列对应的值
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <returns></returns>
		public string First(string columnName)
		{
			string ret = "";
			// An empty table gives "" instead of an error. An unknown columnName still throws, and
			// a DBNull cell also comes back as "".
			if (this.Table.Rows.Count > 0)
			{
				ret = this.Table.Rows[0][columnName].ToString();
			}

			return ret;
		}

		/// <summary>
		/// 检索表格中的数据，获取符合条件的第0行第columnName列对应的值
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="condition">筛选条件</param>
		/// <returns></returns>
		public string First(string columnName, string condition)
		{
			string ret = "";
			// Select is run once for this check and again to read the row; when no row matches,
			// the result is "".
			if (this.Table.Select(condition).Length > 0)
			{
				ret = this.Table.Select(condition)[0][columnName].ToString();
			}

			return ret;
		}

		/// <summary>
		/// 检索表格中的数据，获取最后一行第columnName列对应的值
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <returns></returns>
		public string Last(string columnName)
		{
			string ret = "";
			if (this.Table.Rows.Count > 0)
			{
				// For 5 rows this reads index 4.
				ret = this.Table.Rows[this.Table.Rows.Count - 1][columnName].ToString();
			}

			return ret;
		}

		/// <summary>
		/// 检索表格中的数据，获取符合条件的最后一行第columnName列对应的值
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="condition">筛选条件</param>
		/// <returns></returns>
		public string Last(string columnName, string condition)
		{
			string ret = "";
			if (this.Table.Select(condition).Length > 0)
			{
				// Reads the last row of the filtered set, in the order Select returns it; when
				// nothing matches, the result is "".
				ret = this.Table.Select(condition)[this.Table.Select(condition).Length - 1][columnName].ToString();
			}

			return ret;
		}

		/// <summary>
		/// 数据表的列数
		/// </summary>
		/// <returns></returns>
		public int ColumnNum()
		{
			return this.Table.Columns.Count;
		}

		/// <summary>
		/// 数据表的行数
		/// </summary>
		/// <returns></returns>
		public int RowNum()
		{
			return this.Table.Rows.Count;
		}
	}

	#endregion
}
