/*
 * Turns a table's field definitions into SQL templates for importing records, with {FIELD}
 * placeholders that ReplaceSql later fills in for each row. RuleBaseClass holds the templates, the
 * ordered field lists and a map from field to type code. ImportNewRule's constructor reads
 * s_fieldsdefine for the table and asks checkMoreTable whether the table holds many records per
 * key. It then builds InsertRule, UpdateRule and DeleteRule for that case. Callers walk
 * UpdateSort, look up each field's type in SortType and substitute row values into a copy of a
 * template.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;


namespace SolraDex.DXA.Adapter.JalviRex
{
	/// <summary>
	/// RuleBaseClass 的摘要说明。
	/// </summary>
	public class RuleBaseClass
	{
	
		private string rule;
		private int systemid;
		private string path;
		private string tblcod;
		private string importSql;
		private System.Data.DataTable ruleTable;
		private string insertRule;
		private string deleteRule;
		private string updateRule;

		public string Rule
		{
			get{return rule;}
			set{rule=value;}
		}
		public int SystemID
		{
			get{return systemid;}
			set{systemid=value;}
		}
		public string Path
		{
			get{return path;}
			set{path=value;}
		}
		public string Tblcod
		{
			get{return tblcod;}
			set{tblcod=value;}
		}

		public string ImportSql
		{
			get{return importSql;}
			set{importSql=value;}
		}

		public System.Data.DataTable RuleTable
		{
			get{return ruleTable;}
			set{ruleTable=value;}
		}
		public string InsertRule
		{
			get{return insertRule;}
			set{insertRule=value;}
		}
		public string DeleteRule
		{
			get{return deleteRule;}
			set{deleteRule=value;}
		}
		public string UpdateRule
		{
			get{return updateRule;}
			set{updateRule=value;}
		}

		/// <summary>
		/// Field names in the order the update template uses them, upper-cased and trimmed; the
		/// constructor replaces it with a new list.
		/// </summary>
		private System.Collections.ArrayList updateSort=new ArrayList();
		public System.Collections.ArrayList UpdateSort
		{
			get{return updateSort;}
			set{updateSort=value;}
		}
		private System.Collections.Hashtable updatesortType=new Hashtable();
		public System.Collections.Hashtable UpdateSortType
		{
			get{return updatesortType;}
			set{updatesortType=value;}
		}

		private System.Collections.ArrayList insertSort=new ArrayList();
		public System.Collections.ArrayList InsertSort
		{
			get{return insertSort;}
			set{insertSort=value;}
		}
		private System.Collections.Hashtable insertsortType=new Hashtable();
		public System.Collections.Hashtable InsertSortType
		{
			get{return insertsortType;}
			set{insertsortType=value;}
		}

		
		private System.Collections.ArrayList deleteSort=new ArrayList();
		public System.Collections.ArrayList DeleteSort
		{
			get{return deleteSort;}
			set{deleteSort=value;}
		}

		private System.Collections.Hashtable deletesortType=new Hashtable();
		public System.Collections.Hashtable DeleteSortType
		{
			get{return deletesortType;}
			set{deletesortType=value;}
		}

		/// <summary>
		/// Maps each upper-case field name to its fldtyp code, the code ReplaceSql switches on, so
		/// lookups must use upper-case names.
		/// </summary>
		private System.Collections.Hashtable sortType=new Hashtable();
		public System.Collections.Hashtable SortType
		{
			get{return sortType;}
			set{sortType=value;}
		}	

		//取得唯一标识
		public string GetX00(string tblcod)
		{
			// Picks the table's key column. The test looks for the lower-cased name inside the
			// list string, so jb01 also matches, through b01_jb01_r, and returns B00; a null name
			// throws here.
			if( ( "b01_node_r,b01_jb01_r,b01_jb02_r".IndexOf(tblcod.ToLower()) ) >= 0 )
				return "B00";

			if(("d01_node_r".IndexOf(tblcod.ToLower())>=0))
				return "D00";

			if(("s_systemid_b01_r".IndexOf(tblcod.ToLower())>=0))
				return "B00";

			// Other tables fall back on the group letter from GetGrpByTbl: A gives A00, B gives
			// B00, D gives D00, and any other letter gives A00.
			switch (new BSMsgCommon().GetGrpByTbl(tblcod).ToUpper())
			{
				case "A":
					return "A00";
				case "B":
					return "B00";
				case "D":
					return "D00";
				default:
					return "A00";
			}

		}

	}

	
	/// <summary>
	/// ImportNewRule 的摘要说明。
	/// </summary>
	public class ImportNewRule : RuleBaseClass
	{
		public ImportNewRule()
		{
		}

		//该表是否具有多条记录
		public bool checkMoreTable(string tblcod)
		{
			// Returns true (many records allowed) when issinglerecord is empty or false, and false
			// only when it is true; the table name is escaped by doubling single quotes.
			string selectsql="select  issinglerecord from s_InfsetDefine where tblcod='"+(tblcod==null?null:tblcod.Replace("'","''"))+"'";
			Object result=DataSource.ExecuteScalar(selectsql);
			if(result.ToString()=="" || !Convert.ToBoolean(result))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		public void InsertAndSortStruct(string outStr,ref ArrayList InsertSort,ref Hashtable SortType)
		{
			// New collections go out through the ref parameters, which hide the properties of the
			// same names, so this instance's lists are not changed. Input A0101=C,A0102=T gives
			// the order A0101, A0102 and the map A0101→C, A0102→T. A repeated name makes
			// Hashtable.Add throw, and an item without = throws when index 1 is read.
			InsertSort=new ArrayList();
			SortType=new Hashtable();

			string[] str=outStr.Split(',');
			for(int i=0;i<str.Length;i++)
			{
				InsertSort.Add(str[i].Split('=')[0].ToString());
				SortType.Add(str[i].Split('=')[0].ToString(),str[i].Split('=')[1].ToString());
			}
		}
		public ImportNewRule(System.Data.DataTable RuleTable,string tblcod,System.Data.DataSet infoStruct)
		{
		
			if(RuleTable==null)
			{
				System.Data.DataTable table=new System.Data.DataTable("Rule");
				DataColumn myDataColumn;
				myDataColumn = new DataColumn("tblcod", typeof(string));
				table.Columns.Add(myDataColumn);
				myDataColumn = new DataColumn("fldcod", typeof(string));
				table.Columns.Add(myDataColumn);
				myDataColumn = new DataColumn("flag", typeof(string));
				table.Columns.Add(myDataColumn);
				myDataColumn = new DataColumn("defined", typeof(string));
				table.Columns.Add(myDataColumn);
				RuleTable=table;
			}
			this.RuleTable=RuleTable;
			// The first four columns are renamed by position whatever their names were, so a
			// supplied rule table needs at least four columns.
			this.RuleTable.Columns[0].ColumnName="tblcod";
			this.RuleTable.Columns[1].ColumnName="fldcod";
			this.RuleTable.Columns[2].ColumnName="flag";
			this.RuleTable.Columns[3].ColumnName="defined";


			//构造模版
			string selectfieldssql="select * from s_fieldsdefine where tblcod='"+(tblcod==null?null:tblcod.Replace("'","''"))+"' ";
			DataTable tableinfo=DataSource.ExecuteQuery(selectfieldssql);

			string tagetx00=GetX00(tblcod);

			// The property is replaced with the rule table that ImportRule builds from infoStruct;
			// the false-flag filters in the loops below use the parameter RuleTable, which hides
			// the property.
			ImportRule importrule= new ImportRule(infoStruct,tblcod);
			this.RuleTable=importrule.RuleTable;
			// Tables that hold many records per key address rows by RECORDID; the other branch
			// uses the key column from GetX00.
			if(checkMoreTable(tblcod))
			{
				string updatesql="update "+tblcod+" set ";
				string updateif=" if exists (select * from "+tblcod;
				string insertif=" if not exists (select * from "+tblcod;
				string insertsql=" insert into "+tblcod;
				string deletesql="delete from "+tblcod+" where RECORDID={RECORDID}";

				string ParameterType="";
				string propertyValue="";
				string Columns=" ";
				string ColumnsValue="    ";


				UpdateSort=new ArrayList();
				InsertSort=new ArrayList();
				SortType=new Hashtable();

				DataRow[] Uniquevalue=tableinfo.Select("fldcod='"+tagetx00+"'");
				string replacemyID="{"+Uniquevalue[0]+"}";

				foreach(DataRow drcolumns in tableinfo.Rows)
				{


					//获得参数方式存在types里
					string ParameterIndex="@P"+tableinfo.Rows.IndexOf(drcolumns).ToString();

					//检测字段的列,去掉在rule里有false的列
					DataRow[] isDefined=RuleTable.Select("fldcod ='"+drcolumns["fldcod"].ToString()+"' and tblcod='"+drcolumns["tblcod"].ToString()+"' and flag='false'");
					// In this branch a field flagged false gets no template entry and no type in
					// SortType.
					if(isDefined.Length>0)
					{
						continue;
					}
					SortType.Add(drcolumns["fldcod"].ToString().Trim().ToUpper(),drcolumns["fldtyp"].ToString().Trim().ToUpper());
					// ID is left out of the update, while RECORDID and every other field are set
					// from placeholders in UpdateSort order.
					if(drcolumns["fldcod"].ToString().ToUpper()!="ID")
					{
						if(drcolumns["fldcod"].ToString().ToUpper()=="RECORDID")
						{
							updatesql+="RECORDID={RECORDID},";
							UpdateSort.Add(drcolumns["fldcod"].ToString().Trim().ToUpper());
						}
						else
						{
							updatesql=updatesql+drcolumns["fldcod"].ToString().ToUpper()+"={"+drcolumns["fldcod"].ToString().ToUpper()+"} ,";
							UpdateSort.Add(drcolumns["fldcod"].ToString().Trim().ToUpper());
						}
					}
					// On insert, ID gets a computed expression instead of a placeholder and
					// RECORDID gets its placeholder; only the remaining fields get a parameter
					// type, a property value and an InsertSort entry.
					if(drcolumns["fldcod"].ToString().ToUpper()=="ID")
					{
						Columns+=" "+drcolumns["fldcod"].ToString().Trim().ToUpper()+",";
						ColumnsValue+=" case  when max (Id) >0  then max (Id)+1  else  1  end  as id ,";
					}
					else if(drcolumns["fldcod"].ToString().ToUpper()=="RECORDID")
					{
						Columns+=" "+drcolumns["fldcod"].ToString().Trim().ToUpper()+",";
						ColumnsValue+="{RECORDID},";
					}
					else
					{
						ParameterType+=GetColumnDataType(ParameterIndex,drcolumns);
						Columns+=" "+drcolumns["fldcod"].ToString().Trim().ToUpper()+",";
						ColumnsValue+="{"+drcolumns["fldcod"].ToString().Trim().ToUpper()+"},";
						propertyValue+=" "+drcolumns["fldcod"].ToString().ToUpper()+"={"+drcolumns["fldcod"].ToString().ToUpper()+"} ,";

						InsertSort.Add(drcolumns["fldcod"].ToString().Trim().ToUpper());
					}
				}
				updatesql=CommonsMethod.GetLastSignDelete(updatesql,",");
				Columns=CommonsMethod.GetLastSignDelete(Columns,",");
				ColumnsValue=CommonsMethod.GetLastSignDelete(ColumnsValue,",");
				propertyValue=CommonsMethod.GetLastSignDelete(propertyValue,",");
				ParameterType=CommonsMethod.GetLastSignDelete(ParameterType,",");

				string strwhere="   where  RECORDID ={RECORDID} ";
				// When infoStruct's first table has an id field, the insert selects from the table
				// filtered by the key, so max(Id) covers only rows with that key. An aggregate
				// without GROUP BY still returns one row. Example: existing Ids 3 and 7 give 8,
				// and no matching rows gives 1.
				if(infoStruct.Tables[0].Select("fldcod='id'").Length==0)
				{
					insertsql=insertsql + "("+Columns +")  values( "+ColumnsValue + " )";
				}
				else
				{
					insertsql=insertsql + "("+Columns +") select "+ColumnsValue + "   from "+tblcod +" where "+tagetx00.ToString()+"={"+tagetx00.ToString()+"} ";

				}

				string singleinsertsql=" exec sp_executesql N'"+insertsql+"',N'"+ParameterType+"',"+propertyValue;

				DeleteRule=deletesql;
				// UpdateRule changes the row only if that RECORDID exists, and InsertRule inserts
				// only if it does not, so inserting the same RECORDID twice adds nothing the
				// second time.
				string strupdate=updateif+strwhere+")  "+updatesql+" "+strwhere;
				UpdateRule=strupdate;

				string strinsert=insertif+strwhere+")  "+insertsql;
				InsertRule=strinsert;
			}
			//单个表
			else
			{
			
				string updatesql="update "+tblcod+" set ";
				string updateif=" if exists ( select * from "+tblcod;
				string insertif=" if not exists ( select * from "+tblcod;

				string insertsql=" insert into "+tblcod;

				// The delete binds the key as the uniqueidentifier parameter @P0 and fills it from
				// the {key} placeholder.
				string deletesql=" exec sp_executesql N' delete from "+tblcod+" where "+tagetx00+" = @P0 ',N'@P0  uniqueidentifier ', @P0={"+tagetx00+"}";
				string Columns=" ";
				string ColumnsValue=" ";
				string ParameterType="";
				string propertyValue="";

				UpdateSort=new ArrayList();
				InsertSort=new ArrayList();
				SortType=new Hashtable();

				DataRow[] Uniquevalue=tableinfo.Select("fldcod='"+tagetx00+"'");
				string replacemyID="{"+Uniquevalue[0]["fldcod"].ToString().ToUpper()+"}";

				//这里的数据应该由Table来得到
				foreach(DataRow drcolumns in tableinfo.Rows)
				{

					// Here the placeholder itself, {fldcod} in the field's stored case, serves as
					// the parameter name.
					string ParameterIndex="{"+drcolumns["fldcod"].ToString()+"}";

					DataRow[] isDefined=RuleTable.Select("fldcod ='"+drcolumns["fldcod"].ToString()+"' and tblcod='"+drcolumns["tblcod"].ToString()+"' and flag='false'");

					// Unlike the many-record branch, the type is recorded before the false-flag
					// check, so excluded fields still appear in SortType.
					SortType.Add(drcolumns["fldcod"].ToString().Trim().ToUpper(),drcolumns["fldtyp"].ToString().Trim().ToUpper());
					if(isDefined.Length>0)
					{
						continue;
					}

					updatesql=updatesql+" "+GetcolumnUpdate(ParameterIndex,drcolumns)+",";
					UpdateSort.Add(drcolumns["fldcod"].ToString().Trim().ToUpper());

					Columns=Columns+" "+drcolumns["fldcod"].ToString().Trim().ToUpper()+",";

					ParameterType+=GetColumnDataType(ParameterIndex,drcolumns);


					propertyValue=propertyValue+" "+GetcolumnInsert(ParameterIndex,drcolumns)+",";
					ColumnsValue=ColumnsValue+ParameterIndex+",";
					InsertSort.Add(drcolumns["fldcod"].ToString().Trim().ToUpper());


				}
				// strwhere closes the parenthesis opened by the exists prefixes, giving an
				// UpdateRule of the form: if exists ( select * from tbl where A00={A00} ) update
				// tbl set A00={A00}, A0101={A0101} where A00={A00}.
				string strwhere="   where   "+tagetx00+"="+replacemyID+" )  ";

				updatesql=CommonsMethod.GetLastSignDelete(updatesql,",");
				Columns=CommonsMethod.GetLastSignDelete(Columns,",");
				ColumnsValue=CommonsMethod.GetLastSignDelete(ColumnsValue,",");
				ParameterType=CommonsMethod.GetLastSignDelete(ParameterType,",");
				propertyValue=CommonsMethod.GetLastSignDelete(propertyValue,",");
				string singleinsertsql=insertsql+"("+Columns+") values ("+ColumnsValue+")";
				string execinsertsql=" exec sp_executesql N'"+singleinsertsql+"',N'"+ParameterType+"',"+propertyValue;

				DeleteRule=deletesql;
				InsertRule=insertif+strwhere+singleinsertsql;
				UpdateRule=updateif+strwhere+updatesql+" where "+tagetx00+"="+replacemyID;
			}

		}

		/// <summary>
		/// Builds one set-list assignment. Field a0101 with index {a0101} gives A0101={a0101}: the
		/// left side is upper-cased and the right side is passed through as given.
		/// </summary>
		public string GetcolumnUpdate(string paramterIndex,DataRow dr)
		{
			string sql="  ";
			sql+=dr["fldcod"].ToString().ToUpper()+"="+paramterIndex+" ";			
			return sql;
		}

		public string GetColumnDataType(string Columns,DataRow dr)
		{
			string sql="";
			sql+=Columns+" ";
				switch(dr["Fldtyp"].ToString().ToUpper())
				{
					case "G":
                        sql += " uniqueidentifier ,";
						break;
					case "B":
						sql+=" bit ,";
						break;
					case "I":
                        sql += " int ,";
						break;
					case "C":
                        sql += " nvarchar(" + dr["fieldLength"].ToString() + ") ,";
						break;
					case "D":
                        sql += " numeric(25,2) ,";
						break;
					case "R":
                        sql += " money ,";
						break;
					case "T":
                        sql += " datetime ,";
						break;
					case "M":
                        sql += " ntext ,";
						break;
					case "L":
                        sql += " bigint ,";
						break;
					default:
                        sql += " nvarchar(" + dr["fieldLength"].ToString() + ") ,";
						break;
				}
			return sql;
		}

		public string GetcolumnInsert(string Columns,DataRow dr)
		{
			string sql=" ";
			sql+=Columns+"={"+dr["fldcod"].ToString().ToUpper()+"} ";			
			return sql;		

		}

		/// <summary>
		/// Replaces every {ReplaceColumnName} in sql with ReplaceColumnData as a quoted literal
		/// with single quotes doubled, so a'b becomes 'a''b'. Blank data becomes null for G, D, R
		/// and T, and an empty string for B, I, C, M and L. Under T, text that does not convert to
		/// a DateTime also becomes null. The name must match the placeholder's case exactly,
		/// because string.Replace is case-sensitive.
		/// </summary>
		public static void ReplaceSql(ref string sql,string ReplaceColumnData,string DataType,string ReplaceColumnName)
		{
			switch(DataType)
			{
				case "G":
					if(ReplaceColumnData.Trim().Length==0)
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","null");
					}
					else
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","'"+ReplaceColumnData.Replace("'","''")+"'");
					}
					break;
				case "B":
					if(ReplaceColumnData.GetType().Name=="DBNull")
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","null");
					}
					else
					{
						if(ReplaceColumnData.Trim().Length==0)
						{
							sql=sql.Replace("{"+ReplaceColumnName+"}","''");
						}
						else
						{
							sql=sql.Replace("{"+ReplaceColumnName+"}","'"+ReplaceColumnData.Replace("'","''")+"'");
						}
					}
					break;
				case "I":
					if(ReplaceColumnData.GetType().Name=="DBNull")
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","null");
					}
					else
					{
						if(ReplaceColumnData.ToString().Trim().Length==0)
						{
							sql=sql.Replace("{"+ReplaceColumnName+"}","''");
						}
						else
						{
							sql=sql.Replace("{"+ReplaceColumnName+"}","'"+ReplaceColumnData.ToString().Replace("'","''")+"'");
						}
					}
					break;
				case "C":
					if(ReplaceColumnData.Trim().Length==0)
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","''");
					}
					else
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","'"+ReplaceColumnData.Replace("'","''")+"'");
					}
					break;
				case "D":
					if(ReplaceColumnData.Trim().Length==0)
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","null");
					}
					else
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","'"+ReplaceColumnData.Replace("'","''")+"'");
					}
					break;
				case "R":
					if(ReplaceColumnData.Trim().Length==0)
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","null");
					}
					else
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","'"+ReplaceColumnData.Replace("'","''")+"'");
					}
					break;
				case "T":
					if(ReplaceColumnData.Trim().Length==0)
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","null");
					}
					else
					{
						try
						{
							DateTime dt=Convert.ToDateTime(ReplaceColumnData);
							sql=sql.Replace("{"+ReplaceColumnName+"}","'"+ReplaceColumnData.Replace("'","''")+"'");
						}
						catch
						{
							sql=sql.Replace("{"+ReplaceColumnName+"}","null");
						}
					}
					break;
				case "M":
					if(ReplaceColumnData.Trim().Length==0)
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","''");
					}
					else
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","'"+ReplaceColumnData.Replace("'","''")+"'");
					}
					break;
				case "L":
					if(ReplaceColumnData.Trim().Length==0)
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","''");
					}
					else
					{
						sql=sql.Replace("{"+ReplaceColumnName+"}","'"+ReplaceColumnData.Replace("'","''")+"'");
					}
					break;
					//去掉计算字段默认值，防止有些视图没有权限，导致同步失败
				default:
					break;

			}
		}
	}
}
