/*
 * Provides static string and collection helpers used to build SQL fragments and delimited lists.
 * Most joining helpers append a separator after each item and then call GetLastSignDelete to
 * remove the trailing one. The rest split delimited text into an ArrayList or Hashtable, quote or
 * escape values for SQL, and Base64-encode a file.
 */
using System;
using System.Collections;
using System.IO;
namespace SolraDex.DXA.Adapter.JalviRex
{
	public class CommonsMethod
	{
		/// <summary>
		/// Removes exactly one trailing character when the last occurrence of sign sits at the
		/// final index. For example, ("a,b,", ",") gives "a,b". A sign of two or more characters
		/// can never end at the final index, so the string is returned unchanged.
		/// </summary>
		public static string GetLastSignDelete(string Str,string sign)
		{
			if(Str ==null || Str == "")
			{
				return "";
			}
			if(Str.Length>0)
			{
				if(Str.LastIndexOf(sign)==Str.Length-1)
				{
					Str=Str.Substring(0,Str.Length-1);
				} 
			}
			return Str;
		}
		/// <summary>
		/// 去掉最后一个分隔符
		/// </summary>
		/// <param name="Str"></param>
		/// <param name="sign"></param>
		public static void GetLastSignDelete(ref string Str,string sign)
		{
			if(Str.Length>0)
			{
				if(Str.LastIndexOf(sign)==Str.Length-1)
				{
					Str=Str.Substring(0,Str.Length-1);
				} 
			}
		}
		/// <summary>
		/// 将ArrayList类型数据转换成字符串
		/// </summary>
		/// <param name="arr"></param>
		/// <param name="sign"></param>
		/// <returns></returns>
		public static string GetArrayStr(ArrayList arr,string sign)
		{
			string str="";
			for(int i=0;i<arr.Count;i++)
			{
				// Each item is turned into text with ToString before the separator is added. For
				// example, [1,2] with "," becomes "1,2,", and the call below reduces it to "1,2".
				// An empty list gives "".
				str+=arr[i].ToString() + sign;
			}
			return  GetLastSignDelete(str,sign);
		}
		/// <summary>
		/// 将一个数组转化为字符串
		/// </summary>
		/// <param name="arr"></param>
		/// <returns></returns>
		public static string  GetArrayStr(string[] arr)
		{
			string str="";
			for(int i=0;i<arr.Length;i++)
			{
				str+=arr[i].ToString() + ",";
			}
			return GetLastSignDelete(str,",");
		}
		/// <summary>
		/// 给该字符串加单引号,但是自身不含逗号分隔符
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string AddSign(string str)
		{
			// All single quotes are stripped first, so a value can never close the quote added
			// below.
			str = str.Replace("'", ""); 
			if(str != null && str != "")
			{
				// Each comma-separated piece is wrapped in quotes without trimming. For example,
				// "a,b" gives "'a','b'", while "a, b" gives "'a',' b'".
				string [] pidStr = str.Split(',');
				str = "";
				for(int i= 0;i < pidStr.Length;i++)
				{
					str += "'"+pidStr[i].ToString()+"',";
				}
				GetLastSignDelete(ref str,",");
			}
			else
			{
				str = "";
			}
			return str;
		}

		/// <summary>
		/// 将Arraylist序列化
		/// </summary>
		/// <param name="ht"></param>
		/// <returns></returns>
		public static string GetArraySerialization(ArrayList ht,string symbol)
		{
			string data="";
			if(ht.Count>0)
			{
				for(int i=0;i<ht.Count;i++)
				{
					data+=ht[i].ToString()+symbol;
				}
			}
			// An empty list leaves data as "", and the trim call then leaves it unchanged.
			GetLastSignDelete(ref data,symbol);
			return data;
		}

		/// <summary>
		/// 实现分割字符串并返回ArrayList类型数据的方法
		/// </summary>
		/// <param name="str"></param>
		/// <param name="symbol"></param>
		/// <returns></returns>
		public static ArrayList GetArrayFromString(string Str,char symbol)
		{
			ArrayList arrellist=new ArrayList();
			// A blank or all-space input gives an empty list. Pieces are upper-cased but not
			// trimmed.
			if(Str.Trim().Length>0)
			{
				string[] str=Str.Split(symbol);
				for(int i=0;i<str.Length;i++)
				{
					arrellist.Add(str[i].ToUpper());
				}
			}
			return arrellist;
		}
		/// <summary>
		/// 从字符串转到HashTable
		/// </summary>
		/// <param name="str"></param>
		/// <param name="symbol"></param>
		/// <returns></returns>
		public static Hashtable GetHashTableFromString(string str,char symbol)
		{
			Hashtable ht=new Hashtable();
			if(str.Trim().Length>0)
			{
				string[] sortExpStrArr=str.Split(symbol);
				for(int i=0;i<sortExpStrArr.Length;i++)
				{  
					// Each piece is split on '=' and only the first two parts are used, so "k=v=w"
					// maps k to v. A piece without '=' throws IndexOutOfRangeException, and a
					// repeated key makes Hashtable.Add throw ArgumentException.
					ht.Add(sortExpStrArr[i].Split('=')[0].ToString() ,sortExpStrArr[i].Split('=')[1].ToString());
				}
			}
			return ht;
		}

		/// <summary>
		/// 如果单字符串里有'',则先替换为'',否则不替换
		/// </summary>
		/// <param name="columnData"></param>
		/// <returns></returns>
		public static string GetSqlsData(string columnData)
		{
			if(columnData.IndexOf('\'')!=-1)
			{
				// Single quotes are doubled for use inside a SQL string literal, so O'Neil becomes
				// O''Neil.
				return columnData.Replace("'","''");
			}else
			{
				return columnData;
			}
		}

		/// <summary>
		/// 图片转换为BASE64字符串
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static string GetpicString(string filePath)
		{
			System.IO.FileStream fs=new System.IO.FileStream(filePath,System.IO.FileMode.Open,System.IO.FileAccess.Read) ;
			System.IO.BinaryReader br=new BinaryReader(fs);
			// The whole file is read at once; closing the BinaryReader also closes the FileStream
			// it wraps.
			Byte[] imagedatabyte=br.ReadBytes((int)fs.Length);
			br.Close();
			// InsertLineBreaks breaks the Base64 text into lines of 76 characters.
			string base64 =Convert.ToBase64String(imagedatabyte,0,imagedatabyte.Length, Base64FormattingOptions.InsertLineBreaks);

			return base64;

		}
	}
}
