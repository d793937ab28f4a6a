/*
 * Holds one condition row of a query template (left term, operator, one or two right-hand values,
 * brackets and an And_Or joiner) and renders it as a SQL WHERE-clause fragment. GetValue does the
 * rendering. GetValueWithSplitStr does the same but wraps the fragment in " | " markers when a
 * value is a parameter. GetValue_NullParameter renders a neutral " 1=1 " in place of the
 * comparison. When DmGrp is non-empty, values are treated as code-table codes and resolved through
 * QueryCommon. Otherwise the text of Operator_Value picks the SQL form. Values flagged as
 * parameters become ${name} placeholders, and literal values have their single quotes doubled by
 * SqlLiteral.
 */
using System;

namespace SolraDex.Dyxxgl.Data
{
	/// <summary>
	/// BAP_QUERY_TEMPLATEDESC 的摘要说明。
	/// </summary>
	public class BAP_QUERY_TEMPLATEDESC
	{
		private Guid templateID;
		private int itemID;
		/// <summary>
		/// isNot, operator_Element and the two *_IsParameter fields start as null, unlike the
		/// string fields below that start as "". This is why the rendering methods read them
		/// through ?? "".
		/// </summary>
		private string isNot;
		private string operator_Element;
		private string value1_IsParameter;
		private string value2_IsParameter;

		/// <summary>
		/// 查询条件定义子ID
		/// </summary>
		private Guid querySubID=Guid.NewGuid();
		/// <summary>
		/// 构造器
		/// </summary>
		public BAP_QUERY_TEMPLATEDESC()
		{
		}

		/// <summary>
		/// 查询条件定义子ID
		/// </summary>
		public Guid QuerySubID
		{
			// The backing field is initialised with Guid.NewGuid(), so every new instance already
			// carries a distinct QuerySubID before it is saved; the DAO loads and deletes single
			// rows by this value.
			set{querySubID=value;}
			get{return querySubID;}
		}
		/// <summary>
		/// 查询模版编号
		/// </summary>
		public Guid TemplateID
		{
			set{templateID=value;}
			get{return templateID;}
		}
		/// <summary>
		/// 条目序号
		/// </summary>
		public int ItemID
		{
			set{itemID=value;}
			get{return itemID;}
		}

		private string tblCod="";
		/// <summary>
		/// 表编码
		/// </summary>
		public string TblCod
		{
			set{tblCod=value;}
			get{return tblCod;}
		}
		/// <summary>
		/// 字段编码
		/// </summary>
		private string fldCod="";
		
		/// <summary>
		/// 字段编码
		/// </summary>
		public string FldCod
		{
			set{fldCod=value;}
			get{return fldCod;}
		}
		/// <summary>
		/// 字段显示文字
		/// </summary>
		private string fldCpt="";
		/// <summary>
		/// 字段显示文字
		/// </summary>
		public string FldCpt
		{
			set{fldCpt=value;}
			get{return fldCpt;}
		}
		/// <summary>
		/// 码表组编码
		/// </summary>
		private string dmGrp="";
		/// <summary>
		/// 码表组编码
		/// </summary>
		public string DmGrp
		{
			set{dmGrp=value;}
			get{return dmGrp;}
		}
		/// <summary>
		/// 数据类型
		/// </summary>
		private string dataType="";
		/// <summary>
		/// 数据类型
		/// </summary>
		public string DataType
		{
			set{dataType=value;}
			get{return dataType;}
		}
		
		/// <summary>
		/// 是否取非
		/// </summary>
		public string IsNot
		{
			set{isNot = value;}
			// The getter normalises the stored text: null, "0" or "false" in any letter case give
			// "0", and everything else, including "", gives "1". The rendering methods read the
			// isNot field directly, not this property, so they use their own tests.
			get
			{
				if(isNot==null || isNot.ToLower()==false.ToString().ToLower() || isNot=="0")
					return "0";
				else
					return "1";
			}
		}

		/// <summary>
		/// 左条件名称
		/// </summary>
		private string leftTerm_Name="";
		/// <summary>
		/// 左条件名称
		/// </summary>
		public string LeftTerm_Name
		{
			set{leftTerm_Name=value;}
			get{return leftTerm_Name;}
		}

		/// <summary>
		/// 左条件值
		/// </summary>
		private string leftTerm_Value="";
		/// <summary>
		/// 左条件值
		/// </summary>
		public string LeftTerm_Value
		{
			set{leftTerm_Value=value;}

			get
			{
				// The stored value is compared case-insensitively, so "a01.a0101" is also wrapped,
				// giving REPLACE(a01.a0101,' ','') and making spaces in that column ignored in the
				// comparison. Every other value is returned unchanged and lands verbatim in the
				// SQL.
				if(leftTerm_Value.ToUpper()=="A01.A0101")
				{
					return "REPLACE("+leftTerm_Value+",' ','')";
				}
				else
				{
					return leftTerm_Value;
				}
				
			}
		}
		
		/// <summary>
		/// 左条件数据类型
		/// </summary>
		private string leftTerm_DataType="";
		

		/// <summary>
		/// 左条件数据类型
		/// </summary>
		public string LeftTerm_DataType
		{
			set{leftTerm_DataType=value;}
			get{return leftTerm_DataType;}
		}
		/// <summary>
		/// 比较器编号
		/// </summary>
		private string operator_Id="";
		/// <summary>
		/// 比较器编号
		/// </summary>
		public string Operator_Id
		{
			set{operator_Id=value;}
			get{return operator_Id;}
		}
		/// <summary>
		/// 比较器名称
		/// </summary>
		private string operator_Name="";
		/// <summary>
		/// 比较器名称
		/// </summary>
		public string Operator_Name
		{
			set{operator_Name=value;}
			get{return operator_Name;}
		}
		/// <summary>
		/// 比较器值
		/// </summary>
		private string operator_Value="";
		/// <summary>
		/// 比较器值
		/// </summary>
		public string Operator_Value
		{
			set{operator_Value=value;}
			get{return operator_Value;}
		}
		
		/// <summary>
		/// 比较的内容要素
		/// </summary>
		public string Operator_Element
		{
			set{operator_Element=value;}
			get{return operator_Element;}
		}
		
		/// <summary>
		/// Value1是否取参数值
		/// </summary>
		public string Value1_IsParameter
		{
			set{value1_IsParameter=value;}
			get{return value1_IsParameter;}
		}
		/// <summary>
		/// Value2是否取参数值
		/// </summary>
		public string Value2_IsParameter
		{
			set{value2_IsParameter=value;}
			get{return value2_IsParameter;}
		}

		/// <summary>
		/// 右条件值1名称
		/// </summary>
		private string value1_Name="";
		/// <summary>
		/// 右条件值1名称
		/// </summary>
		public string Value1_Name
		{
			set{value1_Name=value;}
			get{return value1_Name;}
		}
		/// <summary>
		/// 右条件值2名称
		/// </summary>
		private string value2_Name="";
		/// <summary>
		/// 右条件值2名称
		/// </summary>
		public string Value2_Name
		{
			set{value2_Name=value;}
			get{return value2_Name;}
		}
		/// <summary>
		/// 右条件值1值
		/// </summary>
		private string value1_Value="";
		/// <summary>
		/// 右条件值1值
		/// </summary>
		public string Value1_Value
		{
			set{value1_Value=value;}
			get{return value1_Value;}
		}
		/// <summary>
		/// 右条件值2值
		/// </summary>
		private string value2_Value="";
		/// <summary>
		/// 右条件值2值
		/// </summary>
		public string Value2_Value
		{
			set{value2_Value=value;}
			get{return value2_Value;}
		}
		/// <summary>
		/// 右条件值1数据类型
		/// </summary>
		private string value1_DataType="";
		/// <summary>
		/// 右条件值1数据类型
		/// </summary>
		public string Value1_DataType
		{
			set{value1_DataType=value;}
			get{return value1_DataType;}
		}
		/// <summary>
		/// 右条件值2数据类型
		/// </summary>
		private string value2_DataType="";
		/// <summary>
		/// 右条件值2数据类型
		/// </summary>
		public string Value2_DataType
		{
			set{value2_DataType=value;}
			get{return value2_DataType;}
		}
		/// <summary>
		/// And_Or
		/// </summary>
		private string and_Or="";
		/// <summary>
		/// And_Or
		/// </summary>
		public string And_Or
		{
			set{and_Or=value;}
			get{return and_Or;}
		}
		/// <summary>
		/// 括号_左
		/// </summary>
		private string bracket_Left="";
		/// <summary>
		/// 括号_左
		/// </summary>
		public string Bracket_Left
		{
			set{bracket_Left=value;}
			get{return bracket_Left;}
		}

		/// <summary>
		/// 括号_右
		/// </summary>
		private string bracket_Right="";
		/// <summary>
		/// 括号_右
		/// </summary>
		public string Bracket_Right
		{
			set{bracket_Right=value;}
			get{return bracket_Right;}
		}
		/// <summary>
		/// Turns null into "" and doubles each single quote so the value can sit between '...' in
		/// the SQL, e.g. O'Neil becomes O''Neil.
		/// </summary>
		private static string SqlLiteral(string value)
		{
			return (value??"").Replace("'","''");
		}
		/// <summary>
		/// Builds one fragment of the form " [not ]BracketLeft LeftTerm op value BracketRight
		/// And_Or". Each fragment starts with a space and ends with And_Or, so fragments from rows
		/// in ItemID order can be appended to one another. The returned text still contains any
		/// ${...} placeholders.
		/// </summary>
		public string GetValue()
		{
			string qryCdn="";
			string v1=Value1_Value;
			string v2=Value2_Value;
			string not="";
			// Negation is taken from the raw field: only "1" or "true" in any case gives " not ".
			// This differs from the IsNot getter, for which "" also means "1".
			if(isNot=="1" || (isNot??"").ToLower()==true.ToString().ToLower())
			{
				not=" not ";
			}
			
			// A parameter flag of "true" in any case replaces the value with ${value}. For
			// example, Value1_Value "deptCode" becomes ${deptCode}.
			if((Value1_IsParameter??"").ToLower()==true.ToString().ToLower())
			{
				v1="${"+v1+"}";
			}
			if((Value2_IsParameter??"").ToLower()==true.ToString().ToLower())
			{
				v2="${"+v2+"}";
			}
			
			// Code-table branch. Here an operator counts as negative when it is exactly "<>" or
			// contains "not"; this test is case-sensitive.
			if(dmGrp!=string.Empty)
			{
				// A parameter value is placed inside in ( ... ) without quotes, so whatever later
				// replaces the placeholder must already be a valid list.
				if((Value1_IsParameter??"").ToLower()==true.ToString().ToLower())
				{
					if(Operator_Value=="<>"|| Operator_Value.IndexOf("not")>=0)
					{
						qryCdn=" "+not+Bracket_Left+LeftTerm_Value+" not in ( "+v1+" ) "+Bracket_Right+" "+And_Or;
					}
					else
					{
						qryCdn=" "+not+Bracket_Left+LeftTerm_Value+" in ( "+v1+" ) "+Bracket_Right+" "+And_Or;
					}
			
				}
				else
				{
					// A single code (no comma) is compared directly when it is a leaf of the code
					// group. A code with children is matched by prefix instead, e.g. "01" gives
					// like '01%', which also catches "0101" and "0102".
					string[] vs=v1.Split(new char[]{','});
					if(vs.Length==1)
					{
						if(QueryCommon.IsDmLeafNode(v1,dmGrp))
						{
							if(Operator_Value=="<>"|| Operator_Value.IndexOf("not")>=0)
							{
								qryCdn=" "+not+Bracket_Left+LeftTerm_Value+" <> '"+SqlLiteral(v1)+"' "+Bracket_Right+" "+And_Or;
							}
							else
							{
								qryCdn=" "+not+Bracket_Left+LeftTerm_Value+" = '"+SqlLiteral(v1)+"' "+Bracket_Right+" "+And_Or;
							}
						}
						else
						{
							if(Operator_Value=="<>"|| Operator_Value.IndexOf("not")>=0)
							{
								qryCdn=" "+not+Bracket_Left+LeftTerm_Value+" not like  '"+SqlLiteral(v1)+"%' "+Bracket_Right+" "+And_Or;
							}
							else
							{
								qryCdn=" "+not+Bracket_Left+LeftTerm_Value+" like '"+SqlLiteral(v1)+"%' "+Bracket_Right+" "+And_Or;
							}
						}
					}
					else
					{
						// With several comma-separated codes, QueryCommon.GetValue_Dmcod returns a
						// "select dmcod from ..." subquery. Entries prefixed "!" in that subquery
						// are excluded rather than included.
						string dmstr=QueryCommon.GetValue_Dmcod(vs,dmGrp);
						if(Operator_Value=="<>"|| Operator_Value.IndexOf("not")>=0)
						{
							qryCdn=" "+not+Bracket_Left+LeftTerm_Value+" not in  ("+dmstr+") "+Bracket_Right+" "+And_Or;
						}
						else
						{
							qryCdn=" "+not+Bracket_Left+LeftTerm_Value+" in  ("+dmstr+") "+Bracket_Right+" "+And_Or;
						}
					}
				}
			}
			else
			{
				// The operator text is tested in this order: "between", then "like", then "in",
				// then anything else. The tests are case-insensitive substring checks, so "not
				// like" and "not in" fall into the like and in branches.
				if(Operator_Value.ToLower().IndexOf("between")>=0)
				{
					// Only the between form uses Value2_Value; v2 is ignored by every other form.
					qryCdn=" "+not+Bracket_Left+LeftTerm_Value+" between  '"+SqlLiteral(v1)+"' AND '"+SqlLiteral(v2)+"' "+Bracket_Right+" "+And_Or;
				}
				else if(Operator_Value.ToLower().IndexOf("like")>=0)
				{
					// Operator_Value is inserted verbatim and the value gets % on both sides, so
					// "like" with "abc" gives like '%abc%'.
					qryCdn=" "+not+Bracket_Left+LeftTerm_Value+" "+Operator_Value+" '%"+SqlLiteral(v1)+"%' "+Bracket_Right+" "+And_Or;
				}
				else if(Operator_Value.ToLower().IndexOf("in")>=0)
				{
					// GetValue_In quotes each comma-separated entry. A "','" found after position
					// 0 means at least two entries: "a,b" gives in ( 'a','b' ). A single entry is
					// compared with = 'a', or with <> 'a' when the operator contains "not ".
					string vars=QueryCommon.GetValue_In(v1,',');
					if(vars.IndexOf("','")>0)
					{
						qryCdn=" "+not+Bracket_Left+LeftTerm_Value+" "+Operator_Value+" ( "+vars+" ) "+Bracket_Right+" "+And_Or;
					}
					else
					{
						if(Operator_Value.ToLower().IndexOf("not ")>=0)
						{
							qryCdn=" "+not+Bracket_Left+LeftTerm_Value+" <> "+vars+" "+Bracket_Right+" "+And_Or;
						}
						else
						{
							qryCdn=" "+not+Bracket_Left+LeftTerm_Value+" = "+vars+" "+Bracket_Right+" "+And_Or;
						}
					}

				}
				else
				{
					// Any other operator is used verbatim, e.g. ">=" with "5" gives LeftTerm >=
					// '5'.
					qryCdn=" "+not+Bracket_Left+LeftTerm_Value+" "+Operator_Value+" '"+SqlLiteral(v1)+"' "+Bracket_Right+" "+And_Or;
				}
			}


			return qryCdn;
		}
		/// <summary>
		/// Same branches and text as GetValue. When either value is a parameter, " | " is inserted
		/// after the leading space and again after Bracket_Right, marking the parameter-dependent
		/// part. With no parameters, SplitStr stays "" and the result equals GetValue's.
		/// </summary>
		public string GetValueWithSplitStr()
		{
			string qryCdn="";
			string v1=Value1_Value;
			string v2=Value2_Value;
			string not="";
			string SplitStr="";
			if(isNot=="1" || (isNot??"").ToLower()==true.ToString().ToLower())
			{
				not=" not ";
			}
			
			if((Value1_IsParameter??"").ToLower()==true.ToString().ToLower())
			{
				v1="${"+v1+"}";
				// Either flag alone is enough to switch the markers on, even if only Value2 is a
				// parameter and the chosen form never uses v2.
				SplitStr=" | ";
			}
			if((Value2_IsParameter??"").ToLower()==true.ToString().ToLower())
			{
				v2="${"+v2+"}";
				SplitStr=" | ";
			}
			
			if(dmGrp!=string.Empty)
			{
				if((Value1_IsParameter??"").ToLower()==true.ToString().ToLower())
				{
					if(Operator_Value=="<>"|| Operator_Value.IndexOf("not")>=0)
					{
						qryCdn=" "+SplitStr+not+Bracket_Left+LeftTerm_Value+" not in ( "+v1+" ) "+Bracket_Right+SplitStr+" "+And_Or;
					}
					else
					{
						qryCdn=" "+SplitStr+not+Bracket_Left+LeftTerm_Value+" in ( "+v1+" ) "+Bracket_Right+SplitStr+" "+And_Or;
					}
			
				}
				else
				{
					string[] vs=v1.Split(new char[]{','});
					if(vs.Length==1)
					{
						if(QueryCommon.IsDmLeafNode(v1,dmGrp))
						{
							if(Operator_Value=="<>"|| Operator_Value.IndexOf("not")>=0)
							{
								qryCdn=" "+SplitStr+not+Bracket_Left+LeftTerm_Value+" <> '"+SqlLiteral(v1)+"' "+Bracket_Right+SplitStr+" "+And_Or;
							}
							else
							{
								qryCdn=" "+SplitStr+not+Bracket_Left+LeftTerm_Value+" = '"+SqlLiteral(v1)+"' "+Bracket_Right+SplitStr+" "+And_Or;
							}
						}
						else
						{
							if(Operator_Value=="<>"|| Operator_Value.IndexOf("not")>=0)
							{
								qryCdn=" "+SplitStr+not+Bracket_Left+LeftTerm_Value+" not like  '"+SqlLiteral(v1)+"%' "+Bracket_Right+SplitStr+" "+And_Or;
							}
							else
							{
								qryCdn=" "+SplitStr+not+Bracket_Left+LeftTerm_Value+" like '"+SqlLiteral(v1)+"%' "+Bracket_Right+SplitStr+" "+And_Or;
							}
						}
					}
					else
					{
						string dmstr=QueryCommon.GetValue_Dmcod(vs,dmGrp);
						if(Operator_Value=="<>"|| Operator_Value.IndexOf("not")>=0)
						{
							qryCdn=" "+SplitStr+not+Bracket_Left+LeftTerm_Value+" not in  ("+dmstr+") "+Bracket_Right+SplitStr+" "+And_Or;
						}
						else
						{
							qryCdn=" "+SplitStr+not+Bracket_Left+LeftTerm_Value+" in  ("+dmstr+") "+Bracket_Right+SplitStr+" "+And_Or;
						}
					}
				}
			}
			else
			{
				if(Operator_Value.ToLower().IndexOf("between")>=0)
				{
					qryCdn=" "+SplitStr+not+Bracket_Left+LeftTerm_Value+" between  '"+SqlLiteral(v1)+"' AND '"+SqlLiteral(v2)+"' "+Bracket_Right+SplitStr+" "+And_Or;
				}
				else if(Operator_Value.ToLower().IndexOf("like")>=0)
				{
					qryCdn=" "+SplitStr+not+Bracket_Left+LeftTerm_Value+" "+Operator_Value+" '%"+SqlLiteral(v1)+"%' "+Bracket_Right+SplitStr+" "+And_Or;
				}
				else if(Operator_Value.ToLower().IndexOf("in")>=0)
				{
					string vars=QueryCommon.GetValue_In(v1,',');
					if(vars.IndexOf("','")>0)
					{
						qryCdn=" "+SplitStr+not+Bracket_Left+LeftTerm_Value+" "+Operator_Value+" ( "+vars+" ) "+Bracket_Right+SplitStr+" "+And_Or;
					}
					else
					{
						if(Operator_Value.ToLower().IndexOf("not ")>=0)
						{
							qryCdn=" "+SplitStr+not+Bracket_Left+LeftTerm_Value+" <> "+vars+" "+Bracket_Right+SplitStr+" "+And_Or;
						}
						else
						{
							qryCdn=" "+SplitStr+not+Bracket_Left+LeftTerm_Value+" = "+vars+" "+Bracket_Right+SplitStr+" "+And_Or;
						}
					}

				}
				else
				{
					qryCdn=" "+SplitStr+not+Bracket_Left+LeftTerm_Value+" "+Operator_Value+" '"+SqlLiteral(v1)+"' "+Bracket_Right+SplitStr+" "+And_Or;
				}
			}
			return qryCdn;
		}
		/// <summary>
		/// Renders the row as an always-true comparison that keeps the row's brackets and joiner,
		/// so the surrounding clause stays well formed. Here negation is applied only when isNot is
		/// exactly "1", not "true".
		/// </summary>
		public string GetValue_NullParameter()
		{
			string qryCdn="";
			string v1=Value1_Value;
			string v2=Value2_Value;
			string not="";
			if(isNot=="1")
			{
				not=" not ";
			}
			
			if((Value1_IsParameter??"").ToLower()==true.ToString().ToLower())
			{
				v1=" ${"+v1+"}";
			}
			if((Value2_IsParameter??"").ToLower()==true.ToString().ToLower())
			{
				v2=" ${"+v2+"}";
			}
			// With isNot "1", Bracket_Left "(", Bracket_Right "" and And_Or "and", the result is "
			// not ( 1=1  and".
			qryCdn=" "+not+Bracket_Left+" 1=1 "+Bracket_Right+" "+And_Or;
			
			return qryCdn;
		}

	}
}
