/*
 * Static helpers that turn code lists from a page into SQL text against a code table named by
 * dmgrp. A code counts as a leaf when some row has dmlevcod equal to dmcod and either column equal
 * to the code. Leaves are matched by equality and other codes by prefix LIKE. GetValue_Dmcod
 * builds a dmcod subquery from a comma list and drops codes already covered by a shorter prefix in
 * the same list, while GetValue_In builds a quoted IN list.
 */
using System;


namespace SolraDex.Commons.Data
{
	/// <summary>
	/// QueryCommon 的摘要说明。
	/// [用于将页面编码转换成sql中查询的编码]
	/// </summary>
	public class QueryCommon
	{
		public QueryCommon()
		{
		}

		/// <summary>
		/// 判断dmgrp的dmlevcod是不是叶子节点
		/// 叶子节点是:dmlevcod=dmcod
		/// </summary>
		public static bool IsDmLeafNode(string dmlevcod,string dmgrp)
		{
			// ExecuteScalar's result is concatenated with an empty string, so a missing row or a
			// database null becomes "" and the method returns false.
			string obj=DataSource.ExecuteScalar("select dmcod from "+dmgrp+" where dmlevcod= dmcod and (dmlevcod='"+dmlevcod.Replace("'","''")+"' or dmcod='"+dmlevcod.Replace("'","''")+"') ")+"";
			if(obj=="")
				return false;
			else
				return true;
		}
		/// <summary>
		/// 用于判断是否是一个guid
		/// </summary>
		/// <param name="value">需要判断的值</param>
		public static bool IsGuid(string value)
		{
			try
			{
				Guid guidValue=new Guid(value);
			}
			catch(Exception)
			{
				// Any string the Guid constructor rejects is cleared, so the check below returns
				// false; an accepted string stays non-empty and returns true.
				value="";
			}
			if(value=="")
				return false;
			else
				return true;
		}
		/// <summary>
		/// 根据编码得到查询dmcod的sql语句,上级编码已在列表中的下级编码不再单独查询
		/// </summary>
		/// <param name="value">"2345,78920,39"</param>
		/// <param name="dmgrp">"gb_property"</param>
		/// <returns>" select dmcod from gb_property where  (dmcod='2345')  or  ( dmcod like '78920%') ..."</returns>
		public static string GetValue_Dmcod(string value,string dmgrp)
		{
			string []arr1=value.Split(',');
			string dmcodValue=GetValue_Dmcod(arr1,dmgrp);
			return dmcodValue;
		}
		/// <summary>
		/// 根据编码得到查询dmcod的sql语句,上级编码已在列表中的下级编码不再单独查询
		/// </summary>
		/// <param name="arr1">{"2345","78920","39"}</param>
		/// <param name="dmgrp">"gb_property"</param>
		/// <returns>" select dmcod from gb_property where  (dmcod='2345')  or  ( dmcod like '78920%') ..."</returns>
		public static string GetValue_Dmcod(string[] arr1,string dmgrp)
		{
			//返回的sql语句
			string retSql="";
			bool ifFlag;
			foreach( string value in arr1)
			{
				if(value!="")
				{
					ifFlag=false;
					string dmcod="";
					foreach( string strvalue in arr1)
					{
						// A value is skipped when another, different, non-empty entry is a prefix
						// of it. For "2345,234567", 234567 is dropped and only the 2345 clause is
						// emitted. Identical duplicates are not prefixes of each other, so each
						// copy adds its own clause.
						if(strvalue!="" && value.Length>=strvalue.Length && value!=strvalue)
						{
							if(value.IndexOf(strvalue)==0)
							{
								ifFlag=true;
								break;
							}
						}
					}
					if(ifFlag==false)
					{
						//是否叶子节点
						string sqlValue=value.Replace("'","''");
						string obj=DataSource.ExecuteScalar("select dmcod from "+dmgrp+" where dmlevcod= dmcod and (dmlevcod='"+sqlValue+"' or dmcod='"+sqlValue+"') ")+"";
						if(obj!="")
							dmcod=" (dmcod='"+sqlValue+"') ";
						else
							dmcod=" ( dmcod like '"+sqlValue+"%')";
						if(retSql=="")
						{
							retSql=dmcod;
						}
						else
						{
							retSql=retSql+" or " +dmcod;
						}
					}
				}
			}
			// Empty input, or input made only of empty entries, returns "" rather than a select
			// with an empty where.
			if(retSql!="")
			{
				retSql=" select dmcod from "+dmgrp+" where "+retSql+" ";
			}
			return retSql;
		}			
		/// <summary>
		/// 供grid里查询使用
		/// <例如>
		/// 返回"'23423','242','343'"
		/// </例如>
		/// </summary>
		public static string GetValue_In(string value,char splitstr)
		{
			string retSql="";
			if(value!="")
			{
				string[] arr1=value.Split(splitstr);
				foreach( string tmp in arr1)
				{
					if(tmp!=string.Empty)
					{
						string tmp1=tmp;
						//去掉两端单引号
						if(tmp1.StartsWith("'"))
							tmp1=tmp1.Substring(1);
						// Outer single quotes are stripped and inner ones doubled before
						// rewrapping. With ';' as the separator, "a;'b';o'k" gives
						// "'a','b','o''k'".
						if(tmp1.EndsWith("'"))
							tmp1=tmp1.Substring(0,tmp1.Length-1);
						//加单引号
						tmp1="'"+tmp1.Replace("'","''")+"'";
						if(retSql==string.Empty)
							retSql=tmp1;
						else
							retSql=retSql+","+tmp1;
					}
				}
			}
			return retSql;
		}
	}
}
