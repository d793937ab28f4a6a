/*
 * Represents one row of a query template's condition list and turns it into a SQL where-clause
 * fragment. The string fields hold the column expression, the operator, one or two operand values,
 * an optional code group (DmGrp), the brackets and the trailing and/or connector. GetValue,
 * GetValueWithSplitStr and GetValue_NullParameter each read these fields and return a fragment
 * that starts with a space and ends with And_Or, so fragments from consecutive rows can be
 * concatenated in ItemID order into one clause. Operands flagged as parameters are written as
 * ${name} placeholders rather than literals.
 */
using System;
using NHibernate;
namespace SolraDex.Query.Data
{ 
	#region BAP_QUERY_TEMPLATEDESC类
	///<summary>
	///BAP_QUERY_TEMPLATEDESC实体类
	///</summary>
	public class BAP_QUERY_TEMPLATEDESC
	{
		#region BAP_QUERY_TEMPLATEDESC例程变量

		/// <summary>
		/// Each new instance gets a fresh key, so a condition built in memory can be saved without
		/// assigning one.
		/// </summary>
		private Guid querySubID=Guid.NewGuid();
		private Guid templateID;
		private int itemID;
		private string tblCod="";
		private string fldCod="";
		private string fldCpt="";
		private string dmGrp="";
		private string dataType="";
		/// <summary>
		/// Left null until set, unlike most string fields, which start empty; the IsNot getter and
		/// the builders each interpret it in their own way.
		/// </summary>
		private string isNot;
		private string leftTerm_Name="";
		private string leftTerm_Value="";
		private string leftTerm_DataType="";
		private string operator_Id="";
		private string operator_Name="";
		private string operator_Value="";
		private string operator_Element;
		/// <summary>
		/// "true" in any letter case marks Value1_Value as a parameter name; null, empty or
		/// anything else means a literal.
		/// </summary>
		private string value1_IsParameter;
		private string value2_IsParameter;

		private string value1_Name="";
		private string value2_Name="";
		private string value1_Value="";
		private string value2_Value="";
		private string value1_DataType="";
		private string value2_DataType="";
		private string and_Or="";
		private string bracket_Left="";
		private string bracket_Right="";


		#endregion
		#region BAP_QUERY_TEMPLATEDESC构造函数
		public BAP_QUERY_TEMPLATEDESC(){
		}
		#endregion

		#region BAP_QUERY_TEMPLATEDESC属性定义
		/// <summary>
		/// QuerySubID
		/// </summary>
		public Guid QuerySubID
		{
			set{  querySubID=value; }
			get{ return querySubID;}
		}
		
		/// <summary>
		/// TemplateID
		/// </summary>
		public Guid TemplateID
		{
			set{  templateID=value; }
			get{ return templateID;}
		}
		
		/// <summary>
		/// ItemID
		/// </summary>
		public int ItemID
		{
			set{  itemID=value; }
			get{ return itemID;}
		}
		
		/// <summary>
		/// TblCod
		/// </summary>
		public string TblCod
		{
			set{  tblCod=value; }
			get{ return tblCod;}
		}
		
		/// <summary>
		/// FldCod
		/// </summary>
		public string FldCod
		{
			set{  fldCod=value; }
			get{ return fldCod;}
		}
		
		/// <summary>
		/// FldCpt
		/// </summary>
		public string FldCpt
		{
			set{  fldCpt=value; }
			get{ return fldCpt;}
		}
		
		/// <summary>
		/// DmGrp
		/// </summary>
		public string DmGrp
		{
			set{  dmGrp=value; }
			get{ return dmGrp;}
		}
		
		/// <summary>
		/// DataType
		/// </summary>
		public string DataType
		{
			set{  dataType=value; }
			get{ return dataType;}
		}

		public string IsNot
		{
			set{isNot=value;}
			get
			{
				// Normalises the flag to "0" or "1": "false" in any case or "0" reads as "0", and
				// everything else, including null and empty, reads as "1".
				if((isNot ?? "").ToLower()==(false.ToString()).ToLower() || isNot=="0")
					return "0";
				else
					return "1";
			}
		}
		/// <summary>
		/// LeftTerm_Name
		/// </summary>
		public string LeftTerm_Name
		{
			set{  leftTerm_Name=value; }
			get{ return leftTerm_Name;}
		}
		/// <summary>
		/// LeftTerm_Value
		/// </summary>
		public string LeftTerm_Value
		{
			set{  leftTerm_Value=value; }
			get
			{ 
				// When the stored column expression equals this literal (compared upper-cased), it
				// is returned wrapped so that SQL strips spaces before comparing, e.g. a01.a0101
				// becomes REPLACE(a01.a0101,' ',''); every builder reads LeftTerm_Value through
				// this getter.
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
		/// LeftTerm_DataType
		/// </summary>
		public string LeftTerm_DataType
		{
			set{  leftTerm_DataType=value; }
			get{ return leftTerm_DataType;}
		}
		/// <summary>
		/// Operator_Id
		/// </summary>
		public string Operator_Id
		{
			set{  operator_Id=value; }
			get{ return operator_Id;}
		}
		/// <summary>
		/// Operator_Name
		/// </summary>
		public string Operator_Name
		{
			set{  operator_Name=value; }
			get{ return operator_Name;}
		}
		/// <summary>
		/// Operator_Value
		/// </summary>
		public string Operator_Value
		{
			set{  operator_Value=value; }
			get{ return operator_Value;}
		}
		public string Operator_Element
		{
			set{  operator_Element=value; }
			get{ return operator_Element;}
		}
		public string Value1_IsParameter
		{
			set{  value1_IsParameter=value; }
			get{ return value1_IsParameter;}
		}
		public string Value2_IsParameter
		{
			set{  value2_IsParameter=value; }
			get{ return value2_IsParameter;}
		}

		/// <summary>
		/// Value1_Name
		/// </summary>
		public string Value1_Name
		{
			set{  value1_Name=value; }
			get{ return value1_Name;}
		}
		/// <summary>
		/// Value2_Name
		/// </summary>
		public string Value2_Name
		{
			set{  value2_Name=value; }
			get{ return value2_Name;}
		}
		/// <summary>
		/// Value1_Value
		/// </summary>
		public string Value1_Value
		{
			set{  value1_Value=value; }
			get{ return value1_Value;}
		}
		/// <summary>
		/// Value2_Value
		/// </summary>
		public string Value2_Value
		{
			set{  value2_Value=value; }
			get{ return value2_Value;}
		}
		/// <summary>
		/// Value1_DataType
		/// </summary>
		public string Value1_DataType
		{
			set{  value1_DataType=value; }
			get{ return value1_DataType;}
		}
		/// <summary>
		/// Value2_DataType
		/// </summary>
		public string Value2_DataType
		{
			set{  value2_DataType=value; }
			get{ return value2_DataType;}
		}
		/// <summary>
		/// And_Or
		/// </summary>
		public string And_Or
		{
			set{  and_Or=value; }
			get{ return and_Or;}
		}
		/// <summary>
		/// Bracket_Left
		/// </summary>
		public string Bracket_Left
		{
			set{  bracket_Left=value; }
			get{ return bracket_Left;}
		}
		/// <summary>
		/// Bracket_Right
		/// </summary>
		public string Bracket_Right
		{
			set{  bracket_Right=value; }
			get{ return bracket_Right;}
		}
		#endregion

		#region 取得where条件语句
		/// <summary>
		/// Builds " " + optional " not " + Bracket_Left + condition + Bracket_Right + " " + And_Or.
		/// Example with no DmGrp, LeftTerm_Value "t.Age", Operator_Value "&gt;", Value1_Value "30",
		/// empty brackets and And_Or "and": the result is " t.Age &gt; '30'  and".
		/// </summary>
		public string GetValue()
		{
			string value="";
			string op1 = Value1_Value;
			string op2 = Value2_Value;

			string NotStr="";
			// Reads the field rather than IsNot, so only "1" or "true" in any case adds the
			// negation; null or empty adds nothing here.
			if (isNot == "1" || (isNot ?? "").ToLower()==true.ToString().ToLower())
			{
				NotStr=" not ";
			}

			// A parameter operand becomes a placeholder, e.g. Value1_Value "dept" turns into
			// "${dept}", and the rest of the method treats the placeholder as the value.
			if((Value1_IsParameter ?? "").ToLower()==true.ToString().ToLower()){op1 = "${" + op1 + "}";}
			if((Value2_IsParameter ?? "").ToLower()==true.ToString().ToLower()){op2 = "${" + op2 + "}";}
			
			// A non-empty code group selects code-list matching. Here the operator only chooses
			// between the positive and negated forms, and it counts as negated when it is exactly
			// "<>" or contains lower-case "not".
			if(DmGrp!=string.Empty)
			{
				// A parameterised operand is written inside in ( ... ) unquoted, as the
				// placeholder text itself.
				if((Value1_IsParameter ??"").ToLower()==true.ToString().ToLower())
				{
					if(Operator_Value=="<>" || Operator_Value.IndexOf("not")>=0)
					{
						value= " "+ NotStr + Bracket_Left + LeftTerm_Value + " not in ( "+op1+" ) " + Bracket_Right + " " + And_Or;
					}
					else
					{
						value= " "+ NotStr + Bracket_Left + LeftTerm_Value + " in ( "+op1+" ) " + Bracket_Right + " " + And_Or;
					}
				}
				else
				{
					// Comma-separated codes: a single code is matched exactly when
					// QueryCommon.IsDmLeafNode reports it as a leaf of dmGrp, and otherwise as a
					// prefix with like 'code%'. Two or more codes go through
					// QueryCommon.GetValue_Dmcod into an in list.
					string[] Value1Array=op1.Split(',');
					if(Value1Array.Length==1)
					{
						if(QueryCommon.IsDmLeafNode(op1,dmGrp))
						{
							if(Operator_Value=="<>" || Operator_Value.IndexOf("not")>=0)
								value= " "+ NotStr + Bracket_Left + LeftTerm_Value + " <> '"+op1+"' " + Bracket_Right + " " + And_Or;
							else
								value= " "+ NotStr + Bracket_Left + LeftTerm_Value + " = '"+op1+"' " + Bracket_Right + " " + And_Or;
						}
						else
						{
							if(Operator_Value=="<>" || Operator_Value.IndexOf("not")>=0)
								value= " "+ NotStr + Bracket_Left + LeftTerm_Value + " not like  '"+op1+"%' " + Bracket_Right + " " + And_Or;
							else
								value= " "+ NotStr + Bracket_Left + LeftTerm_Value + " like '"+op1+"%' " + Bracket_Right + " " + And_Or;
						
						}
					}
					else
					{
						string Value1str=QueryCommon.GetValue_Dmcod(Value1Array,dmGrp);
						if(Operator_Value=="<>" || Operator_Value.IndexOf("not")>=0)
							value= " "+ NotStr + Bracket_Left + LeftTerm_Value + " not in  ("+Value1str+") " + Bracket_Right + " " + And_Or;
						else
							value= " "+ NotStr + Bracket_Left + LeftTerm_Value + " in  ("+Value1str+") " + Bracket_Right + " " + And_Or;
						
					}
				}
			}
			else
			{
				// The operator tests are lower-cased substring checks taken in this order, and the
				// first match wins. Any operator containing "between" writes a between with op1
				// and op2 as bounds. One containing "like" is copied verbatim and wraps op1 as
				// '%value%'. Any other operator that matches none of the checks is copied between
				// the column and the quoted op1. Quoted literals in this branch have single quotes
				// doubled, e.g. O'Neil becomes 'O''Neil'.
				if(Operator_Value.ToLower().IndexOf("between")>=0)
					value = " " + NotStr + Bracket_Left + LeftTerm_Value + " between  '" + (op1 ?? "").Replace("'", "''") + "' AND '" + (op2 ?? "").Replace("'", "''") + "' " + Bracket_Right + " " + And_Or;
				else if (Operator_Value.ToLower().IndexOf("like")>=0)
					value = " " + NotStr + Bracket_Left + LeftTerm_Value + " " + Operator_Value + " '%" + (op1 ?? "").Replace("'", "''") + "%' " + Bracket_Right + " " + And_Or;
				else if(Operator_Value.ToLower().IndexOf("in")>=0)
				{
					string value1_str = QueryCommon.GetValue_In(op1,char.Parse(","));
					// A "','" sequence past the first character means GetValue_In produced several
					// quoted items, so the operator and the list are written out. Otherwise the
					// single item is compared with <> when the operator contains "not " (with the
					// space), and with = in every other case.
					if(value1_str.IndexOf("','")>0)
					{
						value = " " + NotStr + Bracket_Left + LeftTerm_Value + " "+Operator_Value+" ( " + value1_str+ " ) " + Bracket_Right + " " + And_Or;
					}
					else
					{
						if(Operator_Value.ToLower().IndexOf("not ")>=0)
							value = " " +NotStr+Bracket_Left + LeftTerm_Value +" <> "+value1_str+" "+Bracket_Right+" "+And_Or;
						else
							value = " " +NotStr + Bracket_Left+ LeftTerm_Value + " = "+value1_str+" "+Bracket_Right+" "+And_Or;
					}
				}
                
				else
					value = " " + NotStr + Bracket_Left + LeftTerm_Value + " " + Operator_Value + " '" + (op1 ?? "").Replace("'", "''") + "' " + Bracket_Right + " " + And_Or;
			}


			return value;
		}

		/// <summary>
		/// Same branches and output as GetValue, except that when either operand is a parameter,
		/// the whole fragment, brackets included, is framed by " | " on both sides before And_Or.
		/// Example with DmGrp set, Value1_IsParameter "true", Value1_Value "p", LeftTerm_Value
		/// "t.X", operator "in", And_Or "and": the result is "  | t.X in ( ${p} )  |  and".
		/// </summary>
		public string GetValueWithSplitStr()
		{
			string value="";
			string op1 = Value1_Value;
			string op2 = Value2_Value;

			string NotStr="";
			string ss=""; //参数条件以|分隔
			if (isNot == "1" || (isNot ?? "").ToLower()==true.ToString().ToLower())
			{
				NotStr=" not ";
			}

			if((Value1_IsParameter ?? "").ToLower()==true.ToString().ToLower())
			{
				op1 = "${" + op1 + "}";
				// ss is set by either operand, so a parameter in Value2_Value alone, as in a
				// between, still frames the fragment.
				ss = " | ";
			}
			if((Value2_IsParameter ?? "").ToLower()==true.ToString().ToLower())
			{
				op2 = "${" + op2 + "}";
				ss = " | ";
			}
			
			if(DmGrp!=string.Empty)
			{
				if((Value1_IsParameter ??"").ToLower()==true.ToString().ToLower())
				{
					if(Operator_Value=="<>" || Operator_Value.IndexOf("not")>=0)
					{
						value= " "+ ss + NotStr + Bracket_Left + LeftTerm_Value + " not in ( "+op1+" ) " + Bracket_Right + ss + " " + And_Or;
					}
					else
					{
						value= " " + ss + NotStr + Bracket_Left + LeftTerm_Value + " in ( "+op1+" ) " + Bracket_Right +  ss+ " " + And_Or;
					}
				}
				else
				{
					string[] Value1Array=op1.Split(',');
					if(Value1Array.Length==1)
					{
						if(QueryCommon.IsDmLeafNode(op1,dmGrp))
						{
							if(Operator_Value=="<>" || Operator_Value.IndexOf("not")>=0)
								value= " "+ss+NotStr + Bracket_Left + LeftTerm_Value + " <> '"+op1+"' " + Bracket_Right + ss + " " + And_Or;
							else
								value= " " +ss+NotStr+ Bracket_Left + LeftTerm_Value + " = '"+op1+"' " + Bracket_Right + ss+ " " + And_Or;
						}
						else
						{
							if(Operator_Value=="<>" || Operator_Value.IndexOf("not")>=0)
								value= " " +ss+NotStr+ Bracket_Left + LeftTerm_Value + " not like  '"+op1+"%' " + Bracket_Right + ss + " " + And_Or;
							else
								value= " " +ss+NotStr+ Bracket_Left + LeftTerm_Value + " like '"+op1+"%' " + Bracket_Right + ss + " " + And_Or;
						
						}
					}
					else
					{
						string Value1str=QueryCommon.GetValue_Dmcod(Value1Array,dmGrp);
						if(Operator_Value=="<>" || Operator_Value.IndexOf("not")>=0)
							value= " " + ss+NotStr+ Bracket_Left + LeftTerm_Value + " not in  ("+Value1str+") " + Bracket_Right +ss+ " " + And_Or;
						else
							value= " " + ss+NotStr+ Bracket_Left + LeftTerm_Value + " in  ("+Value1str+") " + Bracket_Right + ss + " " + And_Or;
						
					}
				}
			}
			else
			{
				if(Operator_Value.ToLower().IndexOf("between")>=0)
					value = " " +ss+NotStr+ Bracket_Left + LeftTerm_Value + " between  '" + (op1 ?? "").Replace("'", "''") + "' AND '" + (op2 ?? "").Replace("'", "''") + "' " + Bracket_Right +ss+ " " + And_Or;
				else if (Operator_Value.ToLower().IndexOf("like")>=0)
					value = " " +ss+NotStr+ Bracket_Left + LeftTerm_Value + " " + Operator_Value + " '%" + (op1 ?? "").Replace("'", "''") + "%' " + Bracket_Right + ss+" " + And_Or;
				else if(Operator_Value.ToLower().IndexOf("in")>=0)
				{
					string value1_str = QueryCommon.GetValue_In(op1,char.Parse(","));
					
					if(value1_str.IndexOf("','")>0)
					{
						value = " "  +ss+NotStr+ Bracket_Left + LeftTerm_Value + " "+Operator_Value+" ( " + value1_str+ " ) " + Bracket_Right + ss + " " + And_Or;
					}
					else
					{
						if(Operator_Value.ToLower().IndexOf("not ")>=0)
							value = " " +ss+NotStr+Bracket_Left + LeftTerm_Value +" <> "+value1_str+" "+Bracket_Right+ss+" "+And_Or;
						else
							value = " " +ss+NotStr+Bracket_Left+ LeftTerm_Value + " = "+value1_str+" "+Bracket_Right+ss+" "+And_Or;
					}

				}
                
				else
					value = " " +ss+NotStr+ Bracket_Left + LeftTerm_Value + " " + Operator_Value + " '" + (op1 ?? "").Replace("'", "''") + "' " + Bracket_Right + ss + " " + And_Or;
				
			}


			return value;
		}


		/// <summary>
		/// Emits a neutral " 1=1 " that keeps the negation, both brackets and And_Or, so it can
		/// take a condition's place without unbalancing the parentheses or connectors of the
		/// concatenated clause. Here only a raw "1" adds the negation.
		/// </summary>
		public string GetValue_NullParameter()
		{
			string value="";
			string op1 = Value1_Value;
			string op2 = Value2_Value;
			
			string NotStr="";
			if (isNot == "1")
			{
				NotStr=" not ";
			}

			if((Value1_IsParameter ?? "").ToLower()==true.ToString().ToLower()){op1 = " ${" + op1 + "}";}
			if((Value2_IsParameter ?? "").ToLower()==true.ToString().ToLower()){op2 = " ${" + op2 + "}";}

			value = " " + NotStr + Bracket_Left + " 1=1 " + Bracket_Right + " " + And_Or;
			return value;
		}
		#endregion
	} 
	#endregion
}
