/*
 * Tests request values against a regular expression and returns true as soon as any one matches.
 * Each string argument is lower-cased before matching. Each collection argument has its string
 * items tested the same way, and other values are ignored.
 */
using System;
using System.Collections;
using System.Web;
using System.Text.RegularExpressions;

namespace SqlInjectSecurityModule
{
    internal class SqlInjectionTerminator
    {
        const string viciousCharacter = @"\*|(select )|(update )|(insert )|(delete )|( and )|( or )|(')|(exists )|(; )|(<>)|( from )|( into )|(table )|( user )|(backup )|(database)";
        /// <summary>
        /// Used by the one-argument CheckParams overload when no pattern is supplied.
        /// </summary>
        const string viciousSmallCharacter = @"(update )|(insert )|(delete )|(')|(; )|(drop )|(backup )|(alter )";

		public SqlInjectionTerminator()
		{
		}

		/// <summary>
		/// 检验参数，以默认"Regex Patterns"为基础。
		/// </summary>
		/// <param name="args">
		/// 待检验的参数，如URI和各种其他请求集合如Form、Cookies、Request、QueryString等
		/// </param>
		public static bool CheckParams(params Object[] args)
		{
			return CheckParams(SqlInjectionTerminator.viciousSmallCharacter,args);
		}

		/// <summary>
		/// 检验参数
		/// </summary>
		/// <param name="str_Regex">
		/// 校验参数的正则表达式
		/// </param>
		/// <param name="args">
		/// 待检验的参数，如URI和各种其他请求集合如Form、Cookies、Request、QueryString等
		/// </param>
		/// <returns>
		/// 如果参数正常返回false，不正常只返true。
		/// </returns>
		public static bool CheckParams(string str_Regex,params Object[] args)
		{
			foreach(object param in args)
			{
				if(param is string)
					if(Regex.IsMatch(param.ToString().ToLower(), str_Regex)) return true;
				if(param is ICollection)
					foreach(object obj in (ICollection)param)
					{
						if(obj is string)
							if(Regex.IsMatch(obj.ToString().ToLower(), str_Regex)) return true;
					}				
			}
			return false;
		}
    }
}
