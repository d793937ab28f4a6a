/*
 * Renders a report print control into an ASP.NET page. doStart fills defaults for blank tag
 * attributes and resolves the report source, either a file name or a Report taken once from
 * Context.Items and cached in CachedReportPool. It then writes an optional parameter form,
 * registers inline parameters and the connection in their pools, and writes an object element with
 * a nested embed carrying the same settings. Failures are logged and passed to toExceptionPage,
 * which transfers or rethrows. Dispose resets every attribute after each doStart.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using com.fenterel.bases.util;
using com.fenterel.report.cellset;
using com.fenterel.report.usermodel;
using com.fenterel.report.view;

namespace com.fenterel.report.tag {

	/// <summary>
	/// 定义打印报表标签PrintTag类
	/// </summary>
	[System.Serializable]
	public class PrintTag : WCIterationImpl
	{
		/// <summary>
		/// 显示报表的 Applet 控件的名字
		/// </summary>
		private System.String name;
		/// <summary>
		/// 显示报表的 Applet 控件的名字
		/// </summary>
		public virtual System.String Name
		{
			get
			{
				return name;
			}
			// Name becomes the id and name of both elements and is passed to HtmlTag.getCurrURL;
			// it has no default, so it stays null when unset.
			set
			{
				name = value;
			}

		}
		/// <summary>
		/// 报表显示控件的宽度(包括报表参数录入界面的宽度)
		/// 如果数据量大(记录数在1000行以上时),建议取大一些
		/// 否则可能会导致java控制台打印出内存溢出的错误
		/// </summary>
		private System.String width;
		/// <summary>
		/// 报表显示控件的宽度(包括报表参数录入界面的宽度)
		/// </summary>
		public virtual System.String Width
		{
			get
			{
				return width;
			}
			// A blank value becomes "600" in doStart; the text is copied into the width attribute
			// of both the object and the embed element.
			set
			{
				width = value;
			}

		}
		/// <summary>
		/// 报表显示控件的高度(包括报表参数录入界面的高度)
		/// </summary>
		private System.String height;
		/// <summary>
		/// 报表显示控件的高度(包括报表参数录入界面的高度)
		/// </summary>
		public virtual System.String Height
		{
			get
			{
				return height;
			}
			// A blank value becomes "480"; it is used the same way as Width.
			set
			{
				height = value;
			}

		}
		/// <summary>
		/// 要显示的报表样式文件名
		/// </summary>
		private System.String reportFileName;
		/// <summary>
		/// 要显示的报表样式文件名
		/// </summary>
		public virtual System.String ReportFileName
		{
			get
			{
				return reportFileName;
			}
			// For reportBean or defineBean sources, doStart replaces this with the id returned by
			// CachedReportPool.put, and that id is sent as the fileName parameter.
			set
			{
				reportFileName = value;
			}

		}
		/// <summary>
		/// 报表文件来源: file-来自服务器文件,reportBean/defineBean-来自Context.Items中的报表对象
		/// </summary>
		private System.String srcType;
		/// <summary>
		/// 报表文件来源: file-来自服务器文件,reportBean/defineBean-来自Context.Items中的报表对象
		/// </summary>
		public virtual System.String SrcType
		{
			get
			{
				return srcType;
			}
			// Compared case-insensitively, so "REPORTBEAN" also selects the bean path; a blank
			// value becomes "file".
			set
			{
				srcType = value;
			}

		}
		/// <summary>
		/// 报表对象在Context.Items中保存的键值
		/// 当srcType指定为reportBean或defineBean时,必须指定
		/// </summary>
		private System.String beanName;
		/// <summary>
		/// 报表对象在Context.Items中保存的键值
		/// 当srcType指定为reportBean或defineBean时,必须指定
		/// </summary>
		public virtual System.String BeanName
		{
			get
			{
				return beanName;
			}
			// Checked only on the bean path, where a blank value raises an error; the
			// Context.Items entry under this key is removed once read.
			set
			{
				beanName = value;
			}

		}	
		/// <summary>
		/// 要预览的分栏数量,可以不同于报表样式定义的结果
		/// </summary>
		private System.String columns;
		/// <summary>
		/// 要预览的分栏数量,可以不同于报表样式定义的结果
		/// </summary>
		public virtual System.String Columns
		{
			get
			{
				return columns;
			}
			// A blank value becomes "0", which is passed as the columns parameter.
			set
			{
				columns = value;
			}

		}		
		/// <summary>
		/// 是否只允许修改参数,不允许修改报表模板结构及格式　取值：" yes "，" no "　默认值为："no"
		/// </summary>		
		private System.String canModify;		
		/// <summary>
		/// 是否只允许修改参数,不允许修改报表模板结构及格式
		/// </summary>
		public virtual System.String CanModify
		{
			get
			{
				return canModify;
			}
			// A blank value becomes "no"; the text is passed through as the canModify parameter
			// without further checks.
			set
			{
				canModify = value;
			}

		}
		/// <summary>
		/// 是否生成参数录入页面(在不指定的情况下,如果报表需要参数,
		/// 会自动生成参数录入界面)　取值：" yes "，" no "　默认值为：" no "
		/// </summary>		
		private System.String generateParamForm;
		/// <summary>
		/// 是否生成参数录入页面(在不指定的情况下,如果报表需要参数,
		/// 会自动生成参数录入界面)
		/// </summary>
		public virtual System.String GenerateParamForm
		{
			get
			{
				return generateParamForm;
			}
			// A blank value becomes "no" and is handed to HtmlTag.generateParamsFormHtml, which
			// decides what form markup, if any, is written.
			set
			{
				generateParamForm = value;
			}

		}
		/// <summary>
		/// 定义JDBCinfo的名字,以便在报表中引用
		/// </summary>
		private System.String connection;
		/// <summary>
		/// 定义JDBCinfo的名字,以便在报表中引用
		/// </summary>
		public virtual System.String Connection
		{
			get
			{
				return connection;
			}
			// doStart replaces a non-blank value with the result of ConnectionConfigPool.put and
			// writes that result into the connection parameter.
			set
			{
				connection = value;
			}
		}
		/// <summary>
		/// 自定义参数的值	(格式: paramName:=paramValue;paramName:=paramValue )
		/// </summary>
		private System.String params_Renamed;
		/// <summary>
		/// 自定义参数的值	(格式 : paramName:=paramValue;paramName:=paramValue )
		/// </summary>
		public virtual System.String Params
		{
			get
			{
				return params_Renamed;
			}
			// Parsed by SegmentSet with ';' as separator, and only when the request carries no
			// reportParamsId.
			set
			{
				params_Renamed = value;
			}
		}	
		/// <summary>
		/// 指定报表解析出现异常时跳转到的页面
		/// </summary>
		private System.String exceptionPage;
		/// <summary>
		/// 指定报表解析出现异常时跳转到的页面
		/// </summary>
		public virtual System.String ExceptionPage
		{
			get
			{
				return exceptionPage;
			}
			set
			{
				// toExceptionPage prepends a slash when the value lacks one.
				exceptionPage = value;
			}
		}

		///<summary>
		///默认构造方法
		///</summary>
		public PrintTag()
		{
			// All fields start null, so the first initParameters applies every default.
			name = null;
			width = null;		
			height = null;
			srcType = null;
			beanName =  null;
			reportFileName = null;
			columns = null;
			canModify = null;
			generateParamForm = null;
			connection = null;
			params_Renamed = null;
			exceptionPage = null;
		}
			
		/// <summary>
		/// 处理标签的开始标签信息
		/// </summary>
		/// <returns></returns>
		public override int doStart()
		{
			try
			{
				// Defaults must come first, because srcType is dereferenced below and is non-null
				// only after initParameters.
				initParameters();
				HttpRequest req = Context.Request;
				System.Web.SessionState.HttpSessionState s = Context.Session;
				System.Web.HttpResponse res = Context.Response;
				// The handler URLs below are relative; the control receives urlPrefix separately
				// as appRoot.
				System.String urlPrefix = ReportHandler.getUrlPrefix(Context);
				System.String dataServlet = "/reportHandler.aspx?action=" + 8;
				System.String postServlet = "/reportHandler.aspx?action=" + 14;
				System.String excelServlet = "/reportHandler.aspx?action=" + 13;
				
				CellSet cs = null;
				if (srcType.ToUpper().Equals("reportBean".ToUpper()) || srcType.ToUpper().Equals("defineBean".ToUpper()))
				{
					if(beanName == null || beanName.Trim().Length == 0)
						throw new Exception("请在TAG中指明报表的beanName属性！");
					
					// The Report is removed from Context.Items right after being read, so a second
					// tag with the same beanName in the same request finds nothing and fails.
					Report r = (Report) Context.Items[beanName];
					Context.Items.Remove(beanName);
					if (r == null)
						throw new Exception("指定的" + srcType + " “" + beanName + "”不存在！");
					cs = r.CellSet;
					// The cell set is cached and its id replaces reportFileName, so the control
					// loads the cached report instead of a file.
					System.String cachedReportID = CachedReportPool.put(cs);
					reportFileName = cachedReportID;
				}
				
				// 取当前报表文件的URL, 也可自定义URL
				System.String currURL = HtmlTag.getCurrURL(req, name, urlPrefix);
				// 如果是显示参数录入界面则在HTML页面中输出所必须的HTML代码
				System.String formHtml = HtmlTag.generateParamsFormHtml(generateParamForm, 
					srcType, reportFileName, urlPrefix, currURL, Context, cs, null);
				// Empty form markup writes nothing to the response.
				if (formHtml.Length > 0)
					res.Write(formHtml + "\r\n");
				// 处理params传递的参数
				System.String rpId = req["reportParamsId"];
				// A reportParamsId already in the request takes precedence and Params is ignored;
				// otherwise an id is created only for non-blank Params, so rpId can stay null.
				if (rpId == null)
				{
					// 存储初始化参数
					if (params_Renamed != null && params_Renamed.Trim().Length > 0)
					{
						SegmentSet ss = new SegmentSet(params_Renamed, true, ';');
						System.Collections.IEnumerator it = ss.keySet().GetEnumerator();
						System.Collections.Hashtable paramHash = new System.Collections.Hashtable(ss.size());
						while (it.MoveNext())
						{
							System.String key = (System.String) it.Current;
							System.String val = ss.get_Renamed(key);
							paramHash[key]= (System.String) val;
						}
						// The parsed key/value pairs are stored in ParamsPool under a fresh id,
						// and that id is sent to the control as reportParamsId.
						rpId = ParamsPool.createParamsId();
						ParamsPool.put(rpId, paramHash);
					}
				}
				// 输出报表控件
				if (connection != null)
				{
					// The control receives whatever ConnectionConfigPool.put returns, not the
					// attribute text itself.
					connection = ConnectionConfigPool.put(connection);
				}
				StringBuilder appletHtml = new StringBuilder();

				// The object element and the embed inside comment carry the same settings, so a
				// change to one parameter list belongs in both.
				appletHtml.Append("<object classid=\"clsid:8AD9C840-044E-11D1-B3E9-00805F499D93\"");
				appletHtml.Append("\tcodebase=\"" + urlPrefix + "/j2re-1_4_1-windows-i586-i.exe#Version=1,4,0,0\"");
				appletHtml.Append("\twidth=\"" + width + "\" height=\"" + height + "\" id=\"" + name + "\">");
				appletHtml.Append("\t<param name=\"name\" value=\"" + name + "\">");
				appletHtml.Append("\t<param name=\"code\" value=\"com.fenterel.report.view.applet.PrintReport.class\">");
				appletHtml.Append("\t<param name=\"archive\" value=\"" + req.ApplicationPath.TrimEnd('/') + "/fenterelReportApplet.jar\">");
				appletHtml.Append("\t<param name=\"type\" value=\"application/x-java-applet;version=1.4\">");
				appletHtml.Append("\t<param name=\"appRoot\" value=\"" + urlPrefix + "\">");
				appletHtml.Append("\t<param name=\"dataServlet\" value=\"" + dataServlet + "\">");
				appletHtml.Append("\t<param name=\"postServlet\" value=\"" + postServlet + "\">");
				appletHtml.Append("\t<param name=\"excelServlet\" value=\"" + excelServlet + "\">");
				appletHtml.Append("\t<param name=\"fileName\" value=\"" + reportFileName + "\">");
				appletHtml.Append("\t<param name=\"srcType\" value=\"" + srcType + "\">");
				appletHtml.Append("\t<param name=\"canModify\" value=\"" + canModify + "\">");
				appletHtml.Append("\t<param name=\"columns\" value=\"" + columns + "\">");	
				if (rpId != null)
				{
					// rpId may come from the request's reportParamsId value; it goes through
					// HtmlAttributeEncode here and in the embed element.
					appletHtml.Append("\t<param name=\"reportParamsId\" value=\"" + HttpUtility.HtmlAttributeEncode(rpId) + "\">");
				}
				if (connection != null)
				{
					appletHtml.Append("\t<param name=\"connection\" value=\"" + connection + "\">");
				}
				appletHtml.Append("\t<param name=\"scriptable\" value=\"true\">");

				appletHtml.Append("\t<comment>");
				appletHtml.Append("\t\t<embed type=\"application/x-java-applet;version=1.4\"");
				appletHtml.Append("\t\t\tpluginspage=\"http://java.sun.com/products/plugin/index.html#download\"");
				appletHtml.Append("\t\t\twidth=\"" + width + "\"");
				appletHtml.Append("\t\t\theight=\"" + height + "\"");
				appletHtml.Append("\t\t\tid=\"" + name + "\"");
				appletHtml.Append("\t\t\tname=\"" + name + "\"");
				appletHtml.Append("\t\t\tcode=\"com.fenterel.report.view.applet.PrintReport.class\"");
				appletHtml.Append("\t\t\tarchive=\"" + req.ApplicationPath.TrimEnd('/') + "/fenterelReportApplet.jar\"");
				appletHtml.Append("\t\t\tappRoot=\"" + urlPrefix + "\"");
				appletHtml.Append("\t\t\tdataServlet=\"" + dataServlet + "\"");
				appletHtml.Append("\t\t\tpostServlet=\"" + postServlet + "\"");
				appletHtml.Append("\t\t\texcelServlet=\"" + excelServlet + "\"");
				appletHtml.Append("\t\t\tfileName=\"" + reportFileName + "\"");
				appletHtml.Append("\t\t\tsrcType=\"" + srcType + "\"");
				appletHtml.Append("\t\t\tcanModify=\"" + canModify + "\"");
				appletHtml.Append("\t\t\tcolumns=\"" + columns + "\"");
				if (rpId != null)
				{
					appletHtml.Append("\t\t\treportParamsId=\"" + HttpUtility.HtmlAttributeEncode(rpId) + "\"");
				}
				if (connection != null)
				{
					appletHtml.Append("\t\t\tconnection=\"" + connection + "\"");
				}
				appletHtml.Append("\t\t\tscriptable=\"true\">");
				appletHtml.Append("\t\t</embed>");
				appletHtml.Append("\t</comment>");
				appletHtml.Append("</object>");
				// The whole control markup is written to the response in one call, followed by
				// CRLF.
				res.Write(appletHtml.ToString() + "\r\n");
			}
			catch (System.Exception e)
			{
				Logger.error("错误：", e);
				// The finally block runs Dispose after this catch, so exceptionPage is still set
				// when toExceptionPage reads it.
				toExceptionPage(e);
				return WCBase.SkipBody;
			}
			finally
			{
				// Dispose runs on every path, clearing this instance's attributes, so they must be
				// set again before another doStart.
				Dispose();
			}
			return WCBase.SkipBody;
		}

		/// <summary>
		/// 转向异常处理页面
		/// </summary>
		/// <param name="e">异常对象</param>
		private void  toExceptionPage(System.Exception e)
		{
			// With no error page, a new Exception carrying only the message is thrown, so the
			// original type and stack trace are not passed on.
			if (exceptionPage == null || exceptionPage.Trim().Length == 0)
                throw new System.Exception(e.Message);
			if (!exceptionPage.StartsWith("/"))
				exceptionPage = "/" + exceptionPage;
			
			// The exception is stored under "exception" for the target page; Items.Add throws if
			// that key is already present.
			Context.Items.Add("exception", e);
			try {
				// Any failure of the transfer is rethrown as a plain Exception carrying only its
				// message.
				Context.Server.Transfer(exceptionPage);
			}catch (System.Exception e2){
                throw new System.Exception(e2.Message);
			}
		}

		/// <summary>
		/// 释放资源
		/// </summary>
		public override void  Dispose()
		{
			// base.Dispose runs first, then every attribute returns to null, matching the state
			// the constructor creates.
			base.Dispose();
			name = null;
			width = null;
			height = null;
			srcType = null;
			beanName = null;
			reportFileName = null;
			columns = null;
			canModify = null;
			generateParamForm = null;
			connection = null;
			params_Renamed = null;
			exceptionPage = null;
		}
		/// <summary>
		/// 初始化参数
		/// </summary>
		private void initParameters()
		{
			// Each blank or null attribute takes its default; beanName, connection, params and
			// exceptionPage default to null, so blank strings for them become null.
			width = getDefaultParam(width, "600");
			height = getDefaultParam(height, "480");
			columns = getDefaultParam(columns, "0");
			srcType = getDefaultParam(srcType, "file");
			beanName = getDefaultParam(beanName, null);
			canModify = getDefaultParam(canModify, "no");
			generateParamForm = getDefaultParam(generateParamForm, "no");
			connection = getDefaultParam(connection, null);
			params_Renamed = getDefaultParam(params_Renamed, null);
			exceptionPage = getDefaultParam(exceptionPage, null);
		}
		/// <summary>
		/// 如果属性为null则取defaultValue值
		/// </summary>
		/// <param name="param"></param>
		/// <param name="def"></param>
		/// <returns></returns>
		private System.String getDefaultParam(System.String param, System.String def)
		{
			// Whitespace-only counts as missing, so "  " for width yields "600".
			if (param == null || param.Trim().Length == 0)
			{
				return def;
			}
			return param;
		}
	}
}
