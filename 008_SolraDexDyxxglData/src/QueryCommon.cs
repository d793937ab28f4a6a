/*
 * Static helpers that turn code-table selections into SQL text. A code group's hierarchy table
 * name is read from the Hiberarchy column of S_CodeTableDefine. When that name is empty, codes are
 * matched directly in a table named after the group. Otherwise they are matched in the hierarchy
 * table, and codes with children also match rows whose DmParentCod is that code. IsDmLeafNode
 * decides which form each code gets. GetValue_Dmcod builds an inclusion subquery,
 * GetValue_Dmcod_not supplies the exclusion part for "!"-prefixed codes, and GetValue_In builds a
 * quoted IN list.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
namespace SolraDex.Dyxxgl.Data
{
	/// <summary>
	/// QueryCommon 的摘要说明。
	/// </summary>
	public class QueryCommon
	{
		/// <summary>
		/// 判断是不是码表组编码的叶子节点
		/// </summary>
		/// <param name="dmcod"></param>
		/// <param name="dmgrp"></param>
		/// <returns></returns>
		public static bool IsDmLeafNode(string dmcod,string dmgrp)
		{
			
			try
			{
				string htable="";
				// Appending "" turns a null scalar into an empty string. A group without a
				// hierarchy table therefore treats every code as a leaf.
				htable=DataSource.ExecuteScalar("select isnull(Hiberarchy,'')  from S_CodeTableDefine where dmgrp='"+(dmgrp??"").Replace("'","''")+"'")+"";
				if(htable.Trim()=="")
				{
				
					return true;
					
				}
				// A code counts as a non-leaf when at least one row names it as DmParentCod. Any
				// exception, such as a missing table or an unparsable count, returns false, so the
				// code is then handled as having children.
				if(int.Parse(""+DataSource.ExecuteScalar("select count(*) from "+htable+" where DmParentCod= '"+(dmcod??"").Replace("'","''")+"'"))>0)
				{
					return false;
				}
				return true;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// 获取编码表的编码，带下层节点
		/// </summary>
		/// <param name="value"></param>
		/// <param name="dmgrp"></param>
		/// <returns></returns>
		public static string GetValue_Dmcod(string value,string dmgrp)
		{
			// Splits on commas and delegates to the array overload; the next overload does the
			// same with a caller-chosen separator.
			string[] v = value.Split(new Char[]{','});
			string sql=GetValue_Dmcod(v,dmgrp);
			return sql;
		}
		
		/// <summary>
		/// 获取编码表的编码，带下层节点
		/// </summary>
		/// <param name="value">要转换的字符串</param>
		/// <param name="dmgrp">编码组编码</param>
		/// <param name="splitstr">分隔字符</param>
		/// <returns></returns>
		public static string GetValue_Dmcod(string value,string dmgrp,Char splitstr)
		{
			string[] v = value.Split(new Char[]{splitstr});
			string sql=GetValue_Dmcod(v,dmgrp);
			return sql;
		}
		
		/// <summary>
		/// 获取编码表的编码，带下层节点
		/// </summary>
		/// <param name="arr1">要解析的字符串数析</param>
		/// <param name="dmgrp">编码组编码</param>
		/// <returns></returns>
		public static string GetValue_Dmcod(string[] arr1,string dmgrp)
		{
			//需要排除掉的编码
			IList nowIL = new ArrayList();
			IList notIL = new ArrayList();
			// Entries starting with "!" are exclusions. For example, "01,!0102" gives nowIL ["01"]
			// and notIL ["0102"].
			foreach(string v in arr1)
			{
				if(v.StartsWith("!"))
				{
					notIL.Add(v.Substring(1));
				}
				else
				{
					nowIL.Add(v);
				}
			}
			
			
			string strsdmcod="";
			string sql="";
			string htable="";
			htable=DataSource.ExecuteScalar("select isnull(Hiberarchy,'')  from S_CodeTableDefine where dmgrp='"+(dmgrp??"").Replace("'","''")+"'")+"";
			// Flat group: each non-empty code becomes (dmcod='code'), and the codes are OR-ed
			// together. The subquery selects from the table named by dmgrp itself.
			if(htable.Trim()=="")
			{
				foreach(string v in nowIL)
				{
					string strdmcod="";
					if(v!="")
					{
						strdmcod=" (dmcod='"+v.Replace("'","''")+"') ";
						if(strsdmcod=="")
						{
							strsdmcod=strdmcod;
						}
						else
						{
							strsdmcod=strsdmcod+" or "+strdmcod;
						}
					}
				}

				string strotdmcod="";
				//需要排除的编码
				if(notIL.Count>0)
				{
					strotdmcod=GetValue_Dmcod_not(notIL,dmgrp);
				}

				// With inclusions and exclusions the result is where (inclusions) and not(...).
				// With only exclusions it is where not(...). With neither it is "".
				if(strsdmcod.Trim()!="")
				{
					if(strotdmcod!="")
					{
						strotdmcod =" and "+strotdmcod;
					}
					sql="select dmcod from "+dmgrp+" where ("+strsdmcod+")"+strotdmcod;
				}
				else
				{
					if(strotdmcod!="")
					{
						sql="select dmcod from "+dmgrp+" where "+strotdmcod;
					}
					else
					{
						sql="";

					}
				}
					
			}
			else
			{
				foreach(string v in nowIL)
				{
					string strdmcod="";
					if(v!="")
					{
						// For a leaf, the dmcod match is limited to dmparentlev '0' or '1'. For a
						// non-leaf, rows whose DmParentCod equals the code are also included. For
						// example, non-leaf "01" gives (dmcod='01' and (...)) or ( DmParentCod =
						// '01').
						if(IsDmLeafNode(v,dmgrp))
						{
							strdmcod=" (dmcod='"+v.Replace("'","''")+"' and (dmparentlev='0' or dmparentlev='1')) ";
						}
						else
						{
							strdmcod="(dmcod='"+v.Replace("'","''")+"' and (dmparentlev='0' or dmparentlev='1'))  or ( DmParentCod = '"+v.Replace("'","''")+"')";
						}
						if(strsdmcod=="")
						{
							strsdmcod=strdmcod;
						}
						else
						{
							strsdmcod=strsdmcod+" or "+strdmcod;
						}
					}
				}

				string strotdmcod="";
				//需要排除的编码
				if(notIL.Count>0)
				{
					strotdmcod=GetValue_Dmcod_not(notIL,dmgrp);
				}

				if(strsdmcod.Trim()!="")
				{
					if(strotdmcod!="")
					{
						strotdmcod =" and "+strotdmcod;
					}
					sql="select dmcod from "+htable+" where ("+strsdmcod+")"+strotdmcod;
				}
				else
				{
					if(strotdmcod!="")
					{
						sql="select dmcod from "+htable+" where "+strotdmcod;
					}
					else
					{
						sql="";
					}
				}
			}
			return sql;
		}
		/// <summary>
		/// 获取编码表的编码，带下层节点
		/// </summary>
		/// <param name="arr1">要解析的字符串数析</param>
		/// <param name="dmgrp">编码组编码</param>
		/// <returns></returns>
		public static string GetValue_Dmcod_not(IList arr1,string dmgrp)
		{
			// Builds the same per-code terms as GetValue_Dmcod for the listed codes and wraps them
			// in not(...). It returns "" when no non-empty code is given.
			string strsdmcod="";
			string htable="";
			htable=DataSource.ExecuteScalar("select isnull(Hiberarchy,'')  from S_CodeTableDefine where dmgrp='"+(dmgrp??"").Replace("'","''")+"'")+"";
			if(htable.Trim()=="")
			{
				foreach(string v in arr1)
				{
					string strdmcod="";
					if(v!="")
					{
						strdmcod=" (dmcod='"+v.Replace("'","''")+"') ";
						if(strsdmcod=="")
						{
							strsdmcod=strdmcod;
						}
						else
						{
							strsdmcod=strsdmcod+" or "+strdmcod;
						}
					}
				}
				if(strsdmcod.Trim()!="")
				{
					strsdmcod=" not ( "+strsdmcod+")";
				}
				else
				{
					strsdmcod="";
				}
					
			}
			else
			{
				foreach(string v in arr1)
				{
					string strdmcod="";
					if(v!="")
					{
						if(IsDmLeafNode(v,dmgrp))
						{
							strdmcod=" (dmcod='"+v.Replace("'","''")+"' and (dmparentlev='0' or dmparentlev='1')) ";
						}
						else
						{
							strdmcod="(dmcod='"+v.Replace("'","''")+"' and (dmparentlev='0' or dmparentlev='1'))  or ( DmParentCod = '"+v.Replace("'","''")+"')";
						}
						if(strsdmcod=="")
						{
							strsdmcod=strdmcod;
						}
						else
						{
							strsdmcod=strsdmcod+" or "+strdmcod;
						}
					}
				}
				if(strsdmcod.Trim()!="")
				{
					strsdmcod=" not ("+strsdmcod+")";
				}
				else
				{
					strsdmcod="";
				}
			}
			return strsdmcod;
		}
		/// <summary>
		/// 根据分割符获取用For the IN
		/// </summary>
		/// <param name="value"></param>
		/// <param name="splitstr"></param>
		/// <returns></returns>
		public static string GetValue_In(string value,Char splitstr)
		{
			// For example, "a,'b',,c'd" gives 'a','b','c''d': one leading and one trailing quote
			// are stripped, inner quotes are doubled and empty entries are skipped. An empty input
			// returns "".
			string str="";
			if(value!="")
			{
				string[] arrvalue = value.Split(new Char[]{splitstr});
				foreach(string v in arrvalue)
				{
					if(v!=string.Empty)
					{
						string newv=v;
						if(newv.StartsWith("'"))
						{
							newv=newv.Substring(1);
						}
						if(newv.EndsWith("'"))
						{
							newv=newv.Substring(0,newv.Length-1);
						}
						newv="'"+newv.Replace("'","''")+"'";
						if(str==string.Empty)
						{
							str=newv;
						}
						else
						{
							str=str+","+newv;
						}
					}
				}
			}
			return str;
		}
		/// <summary>
		/// 检测是否是GUID
		/// </summary>
		/// <param name="value">值</param>
		/// <returns></returns>
		public static bool IsGuid(string value)
		{
			// Any exception from the Guid constructor, including for null or "", blanks value so
			// the method returns false. Only text that parses as a GUID returns true.
			try
			{
				Guid gid = new Guid(value);
			}
			catch(Exception)
			{
					value="";
			} 
			
			if(value=="")
				return false;
			else
				return true;
		}
	}
}
