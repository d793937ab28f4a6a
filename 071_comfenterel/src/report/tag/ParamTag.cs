/*
 * Renders a report parameter form as HTML. On each render it fills in default settings and
 * computes the parameter report's cell set with ReportCalculator. It then writes a form that posts
 * to reportHandler.aspx, fills its body from ParamForm, and closes it after hidden inputs and an
 * optional submit link. A non-blank Params string is parsed into a Hashtable and stored in
 * ParamsPool under a new id, which is handed to both the calculator and the form. Failures are
 * logged and passed to toExceptionPage. Dispose always runs afterwards and clears every setting,
 * so the settings apply to one render only.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using com.fenterel.report;
using com.fenterel.report.view;
using com.fenterel.report.cellset;
using com.fenterel.report.view.html;
using com.fenterel.bases.context;
using com.fenterel.bases.util;
namespace com.fenterel.report.tag
{	
	//<ParamTag name="" paramFileName="" resultPage=""/>
	[ToolboxData("<{0}:ParamTag runat=server></{0}:ParamTag>")]
	public class ParamTag : WebControl
	{		
		[System.ComponentModel.Bindable(true), System.ComponentModel.Category("Appearance"), System.ComponentModel.DefaultValue(""), System.ComponentModel.Localizable(true)]
		private string name;//参数表单id，必需
		private string paramFileName;//参数表单对应的rpt文件路径，相对路径，必需
		private string resultPage;//结果报表对应的rpx文件路径，相对路径
		private string target;//相当于HTML表单的target 属性
		private string hiddenParams;//变量名列表
		private string processor;//表单所对应的处理器类
		private string needSubmit;//是否需要提交按钮，yes/no
		private string submitLabel;//提交按钮显示内容，字符串或者如gif:g/query.gif,表示图片名称是g/query.gif
		private string params_Renamed;//自定义参数串
		private string exceptionPage;//异常发生时的转向页面
		
		/// <summary>参数表单Name</summary>
		public virtual string Name
		{
			get
			{
				return name;
			}
			
			set
			{
				name = value;
			}
			
		}
		
		/// <summary>参数表单对应的rpt文件路径，相对路径</summary>
		public virtual string ParamFileName
		{
			get
			{
				return paramFileName;
			}
			
			set
			{
				paramFileName = value;
			}
			
		}
		
		/// <summary>结果报表对应的rpx文件路径，相对路径</summary>
		public virtual string ResultPage
		{
			get
			{
				return resultPage;
			}
			
			set
			{
				resultPage = value;
			}
			
		}
		
		/// <summary>相当于HTML表单的target 属性</summary>
		public virtual string Target
		{
			get
			{
				return target;
			}
			
			set
			{
				target = value;
			}
			
		}
		
		/// <summary>变量名列表, 格式:var1,var2</summary>
		public virtual string HiddenParams
		{
			get
			{
				return hiddenParams;
			}
			
			set
			{
				hiddenParams = value;
			}
			
		}
		
		/// <summary>表单所对应的处理器类, 必须是com.fenterel.report.view.html.ParamHandler的子类</summary>
		public virtual string Processor
		{
			get
			{
				return processor;
			}
			
			set
			{
				processor = value;
			}
			
		}
		
		/// <summary>是否需要提交按钮, yes/no</summary>
		public virtual string NeedSubmit
		{
			get
			{
				return needSubmit;
			}
			
			set
			{
				needSubmit = value;
			}
			
		}
		
		/// <summary>提交按钮显示内容, 字符串或者如gif:g/query.gif, 表示图片名称是g/query.gif</summary>
		public virtual string SubmitLabel
		{
			get
			{
				return submitLabel;
			}
			
			set
			{
				submitLabel = value;
			}
			
		}
		
		/// <summary>用户自定义参数,必须采用URL方式编码 格式：p1=v1;p2=v2</summary>
		public virtual string Params
		{
			get
			{
				return params_Renamed;
			}
			
			set
			{
				params_Renamed = value;
			}
			
		}
		
		/// <summary>异常发生时的转向页面，应该是相对于应用程序路径的路径，如/ex/ex.aspx</summary>
		public virtual string ExceptionPage
		{
			get
			{
				return exceptionPage;
			}
			
			set
			{
				exceptionPage = value;
			}
			
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ParamTag"/> class.
		/// </summary>
		public ParamTag() //declare private variables to null;
		{
			// Every setting starts as null so that initParameters can tell an unset value from one
			// that was given.
			this.name = null;
			this.paramFileName = null;
			this.resultPage = null;
			this.target = null;
			this.hiddenParams = null;
			this.processor = null;
			this.needSubmit = null;
			this.submitLabel = null;
			this.params_Renamed = null;
			this.exceptionPage = null;
		}
		
		/// <summary>
		/// RenderContents also calls this in its finally block, so every setting is null after any
		/// render.
		/// </summary>
		public override void  Dispose()
		{
			base.Dispose();
			
			//You must delete all member variables here.
			this.name = null;
			this.paramFileName = null;
			this.resultPage = null;
			this.target = null;
			this.hiddenParams = null;
			this.processor = null;
			this.needSubmit = null;
			this.submitLabel = null;
			this.params_Renamed = null;
			this.exceptionPage = null;
		}
		
		/// <summary>
		/// Only null settings are replaced; empty strings are kept as given. Name and ParamFileName
		/// get no default.
		/// </summary>
		private void  initParameters()
		{
			resultPage = getDefaultParam(resultPage, null);
			target = getDefaultParam(target, null);
			hiddenParams = getDefaultParam(hiddenParams, null);
			processor = getDefaultParam(processor, null);
			needSubmit = getDefaultParam(needSubmit, "yes");
			submitLabel = getDefaultParam(submitLabel, "查询");
			params_Renamed = getDefaultParam(params_Renamed, null);
			exceptionPage = getDefaultParam(exceptionPage, null);
		}
		
		/// <summary>
		/// For example, getDefaultParam(null, "yes") gives "yes", but getDefaultParam("", "yes")
		/// gives "".
		/// </summary>
		private string getDefaultParam(string param, string def)
		{
			if (param == null)
				return def;
			else
				return param;
		}
		
		protected override void  RenderContents(HtmlTextWriter output)
		{
			try
			{
				initParameters();
				
				HttpRequest request = this.Context.Request;
				HttpSessionState session = this.Context.Session;
				string urlPrefix = ReportHandler.getUrlPrefix(this.Context);
				string urlPrefixNoApplicationPath = ReportHandler.getUrlPrefixNoApplicationPath(this.Context);
				// The trimmed name is used as the form's id and name, and inside the submit link's
				// _submit call.
				name = name.Trim();
				// A blank path, or the literal text "null", writes only a message and no form.
				if (paramFileName.Trim().Length == 0 || paramFileName.Equals("null"))
				{
					output.Write("参数表单文件名不能为空！");
					return ;
				}
				
				// 生成参数传入页的元素前部分标记
				output.Write("<form id=\"" + name + "\" name=\"" + name + "\" " + "method=post action=\"" + urlPrefix + "/reportHandler.aspx?action=" + 16 + "\"");
				if (target != null)
					output.Write(" target=" + target);
				output.Write(">\n");
				
				string paramsId = null;
				// paramsId stays null when Params is null or blank, so no pool entry is made and
				// no reportParamsId is sent.
				if (params_Renamed != null && params_Renamed.Trim().Length > 0)
				{
					// The string is split on ';' into key/value pairs, and each value passes
					// through Escape.removeEscAndQuote before it is stored.
					SegmentSet ss = new SegmentSet(params_Renamed, true, ';');
					IEnumerator it = ss.keySet().GetEnumerator();
					System.Collections.Hashtable paramsMap = new System.Collections.Hashtable(ss.size());
					while (it.MoveNext())
					{
						string key = (string) it.Current;
						string value_Renamed = ss.get_Renamed(key);
						value_Renamed = Escape.removeEscAndQuote(value_Renamed);
						paramsMap[key] = value_Renamed;
					}
					// The map is stored under a newly created id; only that id is passed on to the
					// calculator and the form.
					paramsId = ParamsPool.createParamsId();
					ParamsPool.put(paramsId, paramsMap);
				}
				ReportCalculator calculator = new ReportCalculator(this.Context);
				calculator.setParameter("fileName", paramFileName);
				if (paramsId != null)
				{
					calculator.setParameter("reportParamsId", paramsId);
				}
				CellSet cs = null;
				try
				{
					// A LicenseException is rewrapped as a plain Exception, so the outer catch
					// handles it like any other failure.
					cs = calculator.calc();
				}
				catch (LicenseException e)
				{
					throw new System.Exception(e.Message, e);
				}
				
				ParamForm hform = new ParamForm(cs, name, this.Context);
				hform.ParamsId = paramsId;
				
				output.Write(hform.generateHtml());
				
				// The hidden inputs carry processor, hiddenParams and resultPage along with the
				// posted form fields.
				if (processor != null)
				{
					output.Write("	<input type=hidden name=processor value=\"" + processor + "\">\r\n");
				}
				
				if (hiddenParams != null && hiddenParams.Trim().Length > 0)
				{
					output.Write("	<input type=hidden name=hiddenParams value=\"" + hiddenParams + "\">\r\n");
				}

				if (resultPage != null)
				{
					output.Write("	<input type=hidden name=resultPage value=\"" + resultPage + "\">\r\n");
				}
				else
				{
					// Without a resultPage, the current page's URL is rebuilt by getCurrURL,
					// attribute-encoded and sent in its place.
					output.Write("	<input type=hidden name=resultPage value=\"" + HttpUtility.HtmlAttributeEncode(getCurrURL(request)) + "\">\r\n");
				}

				// The comparison ignores case, so "YES" or "Yes" also shows the link; needSubmit
				// defaults to "yes".
				if (needSubmit.ToUpper().Equals("yes".ToUpper()))
				{
					// The form name is written into the script call as a bare identifier, not as a
					// quoted string.
					output.Write("<div style=\"padding-top:7px\"><a href=\"#\" onclick=\"_submit( " + name + " );return false\">" + submitLabel + "</a></div>\n");
				}
				
				//生成参数传入页的元素后部分标记
				output.Write("</form>\r\n");
			}
			catch (System.Exception e)
			{
				// Any failure above, including one from the calculator or ParamForm, is logged
				// first and then routed to the exception page.
				Logger.error("错误：", e);
				toExceptionPage(e);
			}
			finally
			{
				this.Dispose();
			}
		}
		
		/// <summary>
		/// 处理异常处理信息
		/// </summary>
		/// <param name="e"></param>
		private void  toExceptionPage(System.Exception e)
		{

			// With no exception page set, the error is wrapped and thrown on out of rendering.
			if (exceptionPage == null || exceptionPage.Trim().Length == 0)
			{
				throw new System.Exception(e.Message, e);
			}
			// A relative path is made root-relative; for example, "ex/ex.aspx" becomes
			// "/ex/ex.aspx".
			if (!exceptionPage.StartsWith("/"))
				exceptionPage = "/" + exceptionPage;
			// The exception is stored under the key "exception" so that the page receiving the
			// transfer can read it.
			this.Context.Items.Add("exception", e);
			try
			{
				this.Context.Server.Transfer(exceptionPage);
			}
			catch (System.Exception ex)
			{
				// A failure during the transfer is wrapped and rethrown, so it propagates out of
				// RenderContents.
				throw new System.Exception(ex.Message, ex);
			}
		}
		
		/// <summary>
		/// Gets the curr URL.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		private string getCurrURL(HttpRequest request)
		{
			// SCRIPT_NAME holds the page path without a query string; the query is rebuilt below
			// from the query-string and form names.
			string prefixURL = request.ServerVariables["SCRIPT_NAME"];
			
			StringBuilder sb = new StringBuilder("");
			System.Collections.IEnumerator names = SupportClass.GetParameterNames(request.QueryString.GetEnumerator(), request.Form.GetEnumerator());
			while (names.MoveNext())
			{
				string name = (string) names.Current;
				// The reportParamsId name and any name containing _currPage, _cachedId or
				// _sessionId are left out of the rebuilt URL.
				if (name.Equals("reportParamsId") || name.IndexOf("_currPage") >= 0 || name.IndexOf("_cachedId") >= 0 || name.IndexOf("_sessionId") >= 0)
					continue;
				// Each value of a name is appended as name=value&, with the value URL-encoded and
				// the name left as is.
				string[] values = request.Params.GetValues(name);
				for (int i = 0; i < values.Length; i++)
				{
					sb.Append(name);
					sb.Append("=");
					sb.Append(HttpUtility.UrlEncode(values[i]));
					sb.Append("&");
				}
			}
			
			// For example, name a with values 1 and 2 gives "a=1&a=2&", and the trailing "&" is
			// cut to give "/p.aspx?a=1&a=2".
			if (sb.Length > 0)
			{
				return prefixURL + "?" + sb.ToString().Substring(0, (sb.Length - 1) - (0));
			}
			else
			{
				return prefixURL;
			}
		}
	}
}
