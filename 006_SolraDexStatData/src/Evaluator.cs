/*
 * Evaluates arithmetic expression strings as JScript and returns the result as a string, double or
 * long. EvalToDouble and EvalToInteger both go through EvalToString. EvalToString rewrites the
 * input, calls EvalToObject and maps evaluation failures or non-numeric answers to "0".
 * EvalToObject hands the text to MyEval, whose single shared script engine sits behind a lock, so
 * calls from several threads run one at a time.
 */
using System;
using System.Reflection;
using System.Security.Policy;
using System.CodeDom.Compiler;
using NVelocity.Util.Introspection;
using System.Text.RegularExpressions;

using Microsoft.JScript;
using Microsoft.JScript.Vsa;

namespace SolraDex.Stat.Data
{
	public   class   Evaluator
	{
		private   static   object   _evaluator   =   null;
		private   static   Type   _evaluatorType   =   null;

		private   static   readonly   string   _jscriptSource   =   "package   Evaluator   \r\n                          {   \r\n                                class   Evaluator   \r\n                                {   \r\n                                      public   function   Eval(expr   :   String)   :   String     \r\n                                      {     \r\n                                            return   eval(expr);     \r\n                                      }   \r\n                                }   \r\n                          }"; 

		/// <summary>
		/// Accepts an optional sign, digits and at most one dot, so "12.5" and "-3" pass while
		/// "1e+21", "NaN" and "Infinity" do not.
		/// </summary>
		public static bool IsNumeric(string value)
		{
			return System.Text.RegularExpressions.Regex.IsMatch(value,@"^[+-]?\d*[.]?\d*$"); 
		}

		/// <summary> 
		/// 输出整数   
		/// </summary>    
		/// <param   name="statement">表达式字符串</param>
		/// <returns>返回运算结果的强制整数值，如果出错，返回0</returns>
		public static long EvalToInteger(string statement)
		{
			string   o   =   EvalToString(statement);
			// The cast truncates toward zero, so "7.9" gives 7 and "-7.9" gives -7.
			return   (long)Double.Parse(o.ToString());
		}

		/// <summary>
		///    
		/// </summary>    
		/// <param   name="statement">表达式字符串</param>
		/// <returns>返回运算结果的双精度浮点值，如果出错，返回0</returns> 
		public static double EvalToDouble(string statement)
		{
			string   o   =   EvalToString(statement);
			return   Double.Parse(o) ;
		}

		/// <summary>
		///    
		/// </summary>  
		/// <param name="statement">表达式字符串</param>
		/// <returns>返回运算结果的字符串形式</returns>
		public   static   string   EvalToString(string   statement)
		{
			string retStr="0";
		
			// A double minus becomes a plus before evaluation, so "5--3" is read as "5+3" and
			// gives 8.
			if (statement.ToString().IndexOf("--")!=-1)
			{
				statement=statement.Replace ("--","+");
			}
			try
			{
				object o=EvalToObject(statement);
				retStr=o.ToString();
				// A result that is not a plain number, such as "Infinity" from dividing by zero,
				// is reported as "0", just like a thrown error.
				if(! IsNumeric(retStr) )
				{
					retStr="0";
				}
			}
			catch(Exception)
			{
				retStr="0";
			}
			return retStr;
		}

		public static object EvalToObject(string statement)
		{
			return MyEval.Eval(statement);
		}



		static   Evaluator()
		{
			ICodeCompiler   icc   =   new   JScriptCodeProvider().CreateCompiler();

			CompilerParameters   cp   =   new   CompilerParameters();

			cp.GenerateInMemory   =   true;

			CompilerResults   cr   =   icc.CompileAssemblyFromSource(cp,   _jscriptSource); 

			Assembly   assembly   =   cr.CompiledAssembly;

			_evaluatorType   =   assembly.GetType( "Evaluator.Evaluator" ); 

			_evaluator   =   Activator.CreateInstance( _evaluatorType );
		}
	}

	public class MyEval
	{
		/// <summary>
		/// One engine is created, initialised once in the static constructor and reused by every
		/// call, which is why Eval holds evalLock.
		/// </summary>
		static VsaEngine v = VsaEngine.CreateEngine(); 
		
		static BaseVsaSite site = new BaseVsaSite(); 

		private static readonly object evalLock = new object();
		
		static MyEval()
		{ 
			v.InitVsaEngine("", site);
		} 
		public static object Eval(string s)
		{
			lock (evalLock)
			{
				return Microsoft.JScript.Eval.JScriptEvaluate(s, v);
			}
		} 

	}


}
