/*
 * Holds one query template: its descriptive fields, SQL fragments and ordering index, plus the
 * logic that turns its condition rows into a SELECT statement. MainTable and MainField fall back
 * to names built from GroupId when unset. The SQL property reads the condition rows through
 * TEMPLATEDESCs, which asks BAP_QUERY_TEMPLATEDESCDAO for them on every access. It then looks up
 * join text for each referenced table in s_TableLinkInf and appends one WHERE clause per row.
 * Nothing is cached, so every read of SQL queries the database again.
 */
using System;
using System.Collections;

namespace SolraDex.Query.Data
{
	/// <summary>
	/// BAP_QUERY_TEMPLATE对象
	/// </summary>
	public class BAP_QUERY_TEMPLATE
	{
		//构造函数
		public BAP_QUERY_TEMPLATE(){}


		/// <summary>
		/// A new instance starts with a fresh random Guid, which loaders overwrite with the stored
		/// id.
		/// </summary>
		private System.Guid templateID = System.Guid.NewGuid();
		public System.Guid TemplateID
		{
			get { return templateID; }
			set { templateID = value; }
		}
		#region 固有属性
		
		private string templateName = "";
		public string TemplateName
		{
			get { return templateName; }
			set { templateName= value; }
		}
		private string template_Desc = "";
		public string Template_Desc
		{
			get { return template_Desc; }
			set { template_Desc = value; }
		}
		#endregion
	
		private string templateSQL = "";
		public string TemplateSQL
		{
			get { return templateSQL; }
			set { templateSQL = value; }
		}


		private string mainTable = "";
		public string MainTable
		{
			get
			{
				// An empty or null stored value falls back to GroupId plus 01, or to A01 when
				// there is no GroupId; e.g. GroupId B gives B01. Setting an empty string keeps the
				// fallback active.
				if ((mainTable??"")==string.Empty)
				{
					if ((GroupId??"")!=string.Empty)
					{
						return GroupId+"01";
					}
					else
					{
						return "A01";
					}
				}
				else
				{
					return mainTable;
				}
			}
			set { mainTable = value; }
		}
		private string mainField = "";
		public string MainField
		{
			get
			{
				// Same fallback as MainTable but with suffix 00: GroupId B gives B00, and no
				// GroupId gives A00.
				if ((mainField??"")==string.Empty)
				{
					if ((GroupId??"")!=string.Empty)
					{
						return GroupId+"00";
					}
					else
					{
						return "A00";
					}
				}
				else
				{
					return mainField;
				}
			}
			set { mainField = value; }
		}
		private string whereSQL = "";
		public string WhereSQL
		{
			get { return whereSQL; }
			set { whereSQL = value; }
		}
		private string joinSQL ="";
		public string JoinSQL
		{
			get { return joinSQL; }
			set { joinSQL = value; }
		}
		private string paramHtml = "";
		public string ParamHtml
		{
			get { return paramHtml; }
			set { paramHtml = value; }
		}
		private string groupId = "";
		public string GroupId
		{
			get { return groupId; }
			set { groupId = value; }
		}
		private bool isAdvanced;
		public bool IsAdvanced
		{
			get { return isAdvanced; }
			set { isAdvanced = value;}
		}
		private int pIndex;
		public int PIndex
		{
			get { return pIndex; }
			set { pIndex = value;}
		}
		
		# region 父对象
		#region 父对象BAP_CT_QUERY_TEMPLATE_TYPE
		private BAP_CT_QUERY_TEMPLATE_TYPE parentBAP_CT_QUERY_TEMPLATE_TYPE;
		public BAP_CT_QUERY_TEMPLATE_TYPE ParentBAP_CT_QUERY_TEMPLATE_TYPE
		{
			get
			{
				return parentBAP_CT_QUERY_TEMPLATE_TYPE;
			}
			set
			{
				parentBAP_CT_QUERY_TEMPLATE_TYPE=value ;
			}
		}
		#endregion
		#endregion

		# region 子对象
		#region 从属对象BAP_QUERY_TEMPLATEDESC生成表格List<BAP_QUERY_TEMPLATEDESC> BAP_QUERY_TEMPLATEDESCs
		public System.Collections.IList TEMPLATEDESCs
		{
			get
			{
				// Each get creates a new DAO and runs a query by this template's id, so read it
				// once and reuse the list.
				return new BAP_QUERY_TEMPLATEDESCDAO().GetByTemplateID(templateID.ToString());
			}
		}
		#endregion
		#endregion

		//根据字段映射和表格映射自动合成sql
		#region 合成sql
		public string SQL
		{
			get
			{
				string sql="SELECT ";
				string table="";
				string where=" WHERE";

				System.Collections.IList list=TEMPLATEDESCs;
				int size = list.Count;

				sql=sql+MainField+" FROM "+MainTable;
				for (int i=0;i<size;i++)
				{
					BAP_QUERY_TEMPLATEDESC query=list[i] as BAP_QUERY_TEMPLATEDESC;
					
					// A join is added only for a table other than MainTable whose name, wrapped in
					// spaces, is not yet in the join text. Both comparisons ignore case.
					if( ( i==0 || table.ToLower().IndexOf(" "+query.TblCod.ToLower()+" ") ==-1 ) && query.TblCod.ToLower()!=MainTable.ToLower())
					{
						// The ON condition comes from s_TableLinkInf for the MainTable to TblCod
						// pair; when no link row exists, no join is added for that table.
						string joinsql=DataSource.ExecuteScalar("select cmpExpr from s_TableLinkInf where srctbl='"+MainTable+"' and destbl='"+query.TblCod+"'")+"";
						if(joinsql!="")
						{ 
							//得到两个表的JOIN语句

							table=table+" left JOIN "+query.TblCod+" ON "+joinsql;
						}
					}

					
					string value1=query.Value1_Value;
					string value2=query.Value2_Value;
					#region 加上参数变量
					// A value flagged as a parameter is written as ${name} instead of a literal;
					// e.g. value deptId becomes ${deptId}. The flag matches the text true in any
					// case.
					if((query.Value1_IsParameter??"").ToLower()==bool.TrueString.ToLower()) 
					{
						value1="${"+value1+"}";
					}
					if((query.Value2_IsParameter??"").ToLower()==bool.TrueString.ToLower()) 
					{
						value2="${"+value2+"}";
					}
					#endregion

					// Any operator containing between uses both values; all other operators use
					// Value1 only. Each clause ends with the row's And_Or. For example, a row with
					// no brackets, LeftTerm A01.A0101, operator = and value x adds A01.A0101= 'x'
					// followed by its connector.
					if(query.Operator_Value.ToLower().IndexOf("between")>=0)
					{
						where=where+" "+query.Bracket_Left+query.LeftTerm_Value+" between  '"+value1+"' AND '"+value2+"' "+query.Bracket_Right+" "+query.And_Or;
					}
					else
					{
						where=where+" "+query.Bracket_Left+query.LeftTerm_Value+query.Operator_Value+" '"+value1+"' "+query.Bracket_Right+" "+query.And_Or;
					}
				}
				// The result is SELECT MainField FROM MainTable, then the joins, then the WHERE
				// text, in that order.
				return sql+table+where;
			}

		}

		#endregion

		#region 是否提示
		private int isremind = 0;
		public int IsRemind
		{
			get { return isremind; }
			set { isremind = value; }
		}
		#endregion
	}

}
