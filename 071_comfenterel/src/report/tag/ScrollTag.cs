/*
 * An ASP.NET web control that calculates a report and writes it as one scrolling HTML block, with
 * a function bar of export and print links. RenderContents first fills every unset attribute
 * through initParameters. It takes the source cell set from a report bean in Context.Items or from
 * a file name, stores tag parameters in ParamsPool, and computes the report with ReportCalculator.
 * The result is cached in CachedReportPool, and its id goes into reportHandler.aspx URLs for the
 * Excel, PDF, text and print actions. The toolbar is placed around the HTML, any exception goes to
 * toExceptionPage, and Dispose then clears all attributes.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Web;
using System.Resources;
using com.fenterel.report.view;
using com.fenterel.report.usermodel;
using com.fenterel.report.cellset;
using com.fenterel.report.view.html;
using com.fenterel.report.pager;
using com.fenterel.report.view.excel;
using com.fenterel.bases.util;

namespace com.fenterel.report.tag
{
	/// <summary>
	/// Designer markup template; {0} is replaced by the tag prefix the page registers for this
	/// assembly.
	/// </summary>
	[ToolboxData("<{0}:ScrollTag runat=server></{0}:ScrollTag>")]
	public class ScrollTag : System.Web.UI.WebControls.WebControl
	{
		/// <summary>
		/// Prefix for every generated script function, iframe and applet id, and passed to the HTML
		/// report; it has no default, so it must be set as an attribute, or the Trim in
		/// RenderContents throws.
		/// </summary>
		private string name;
		private string reportFileName;
		private string scale;
		/// <summary>
		/// Defaults to "file"; "reportBean" or "defineBean", compared case-insensitively, switch to
		/// reading a Report object from Context.Items under beanName.
		/// </summary>
		private string srcType;
		private string beanName;
		private string width;
		private string height;
		private string funcBarFontFace;
		private string funcBarFontSize;
		private string funcBarFontColor;

		private string functionBarColor;

		private string separator;
		/// <summary>
		/// The four need* flags below show a link only when they equal "yes" ignoring case; any
		/// other value, including the default "no", hides it.
		/// </summary>
		private string needSaveAsExcel;
		private string needSaveAsPdf;
		private string needSaveAsText;
		private string needPrint;
		private string canModifyBeforePrint;
		private string funcBarLocation;
		private string printLabel;
		private string excelLabel;
		private string pdfLabel;
		private string textLabel;
		private string textDataSeparator;
		/// <summary>
		/// Report parameters split into ';'-separated segments; read only when the request itself
		/// carries no reportParamsId.
		/// </summary>
		private string params_Renamed;
		private string saveAsName;
		private string excelPageStyle;
		/// <summary>
		/// When set, this file name replaces reportFileName in the export and print URLs, and no
		/// cachedId is sent with them.
		/// </summary>
		private string printedRaq;
		/// <summary>
		/// Raw markup appended after the built-in links; it appears only if at least one built-in
		/// link was produced.
		/// </summary>
		private string userFuncBarElements;
		private string needDirectPrint;
		private string savePrintSetup;
		private string needPrintPrompt;

		private string printButtonWidth;
		private string printButtonHeight;
		private string border;
		private string appletJarName;
		/// <summary>
		/// Page that receives rendering failures through Server.Transfer; when unset, failures are
		/// rethrown.
		/// </summary>
		private string exceptionPage;

		/// <summary>
		/// Each property maps one attribute to its field; null means "not given" and is replaced by
		/// initParameters at render time.
		/// </summary>
		public virtual string Name  
		{
			get{return name;}
			set{ name = value; }
		}
		
		public virtual string Width
		{
			get{return width;}
			set{width=value; }
		}

		public virtual string Height  
		{
			get{return height;}
			set{ height = value;}
		}

		public virtual string ReportFileName  
		{
			get{return reportFileName;}
			set{ reportFileName = value;}
		}

		public virtual string Scale  
		{
			get{return scale;}
			set{ scale = value;}
		}

		public virtual string SrcType
		{
			get{return srcType;}
			set{ srcType = value;}
		}

		public virtual string BeanName  
		{
			get{return beanName;}
			set{ beanName = value;}
		}

		public virtual string FuncBarLocation  
		{
			get{return funcBarLocation;}
			set{ funcBarLocation = value;}
		}

		public virtual string FuncBarFontFace  
		{
			get{return funcBarFontFace;}
			set{ funcBarFontFace = value;}
		}

		public virtual string FuncBarFontSize  
		{
			get{return funcBarFontSize;}
			set{ funcBarFontSize = value;}
		}

		public virtual string FuncBarFontColor  
		{
			get{return funcBarFontColor;}
			set{ funcBarFontColor = value;}
		}
	
		public virtual string NeedSaveAsExcel  
		{
			get{return needSaveAsExcel;}
			set{ needSaveAsExcel = value;}
		}
	
		public virtual string NeedSaveAsPdf  
		{
			get{return needSaveAsPdf;}
			set{ needSaveAsPdf = value;}
		}

		public virtual string NeedPrint  
		{
			get{return needPrint;}
			set{ needPrint = value;}
		}

		public virtual string FunctionBarColor  
		{
			get{return functionBarColor;}
			set{ functionBarColor = value;}
		}

		public virtual string Separator  
		{
			get{return separator;}
			set{ separator = value;}
		}

		public virtual string CanModifyBeforePrint  
		{
			get{return canModifyBeforePrint;}
			set{ canModifyBeforePrint = value;}
		}

		public virtual string PrintLabel  
		{
			get{return printLabel;}
			set{ printLabel = value;}
		}

		public virtual string ExcelLabel  
		{
			get{return excelLabel;}
			set{ excelLabel = value;}
		}

		public virtual string PdfLabel  
		{
			get{return pdfLabel;}
			set{ pdfLabel = value;}
		}

		public virtual string Params  
		{
			get{return params_Renamed;}
			set{ params_Renamed = value;}
		}

		public virtual string SaveAsName  
		{
			get{return saveAsName;}
			set{ saveAsName = value;}
		}

		public virtual string ExcelPageStyle  
		{
			get{return excelPageStyle;}
			set{ excelPageStyle = value;}
		}

		public virtual string PrintedRaq  
		{
			get{return printedRaq;}
			set{ printedRaq = value;}
		}
		
		public virtual string NeedSaveAsText  
		{
			get{return needSaveAsText;}
			set{ needSaveAsText = value;}
		}

		public virtual string TextLabel  
		{
			get{return textLabel;}
			set{ textLabel = value;}
		}

		public virtual string TextDataSeparator  
		{
			get{return textDataSeparator;}
			set{ textDataSeparator = value;}
		}

		public virtual string UserFuncBarElements
		{
			get{return userFuncBarElements;}
			set{ userFuncBarElements = value;}
		}

		public virtual string NeedDirectPrint
		{
			get{return needDirectPrint;}
			set{ needDirectPrint = value;}
		}

		public virtual string SavePrintSetup
		{
			get{return savePrintSetup;}
			set{ savePrintSetup = value;}
		}

		public virtual string NeedPrintPrompt
		{
			get{return needPrintPrompt;}
			set{ needPrintPrompt = value;}
		}

		public virtual string PrintButtonWidth
		{
			get{return printButtonWidth;}
			set{ printButtonWidth = value;}
		}

		public virtual string PrintButtonHeight
		{
			get{return printButtonHeight;}
			set{ printButtonHeight = value;}
		}

		public virtual string Border
		{
			get{return border;}
			set{ border = value;}
		}

		public virtual string AppletJarName
		{
			get{return appletJarName;}
			set{ appletJarName = value;}
		}

		public virtual string ExceptionPage
		{
			get{return exceptionPage;}
			set{ exceptionPage = value;}
		}

		/// <summary>
		/// Starts with every attribute null, the same state Dispose leaves, which initParameters
		/// reads as "use the default".
		/// </summary>
		public ScrollTag()
		{
			name = null;
			width = null;
			height = null;
			srcType = null;
			beanName = null;
			reportFileName = null;
			funcBarFontFace = null;
			funcBarFontSize = null;
			funcBarFontColor = null;

			needSaveAsExcel = null;
			needSaveAsPdf = null;
			needPrint = null;

			functionBarColor = null;

			separator = null;
			canModifyBeforePrint = null;
			funcBarLocation = null;
			printLabel = null;
			excelLabel = null;
			pdfLabel = null;
			params_Renamed = null;
			saveAsName = null;
			excelPageStyle = null;
			printedRaq = null;
			scale = null;
			textDataSeparator = null;
			needSaveAsText = null;
			textLabel = null;
			userFuncBarElements = null;
			needDirectPrint = null;
			savePrintSetup = null;
			needPrintPrompt = null;

			printButtonWidth = null;
			printButtonHeight = null;
			border = null;
			appletJarName = null;
			exceptionPage = null;
		}

		/// <summary>
		/// Runs the whole pipeline in one request: resolve defaults, obtain and calculate the cell
		/// set, write one script function per action plus hidden iframes, then the toolbar and
		/// report HTML in the order funcBarLocation asks for.
		/// </summary>
		protected override void RenderContents(HtmlTextWriter output)
		{
			try
			{
				HttpRequest request = this.Context.Request;
				HttpResponse response = this.Context.Response;
				
				// Browsers without "msie" in the user agent get getElementById(...).src in the
				// generated scripts; others get document.<frame>.location.
				bool notIE = request.Headers["user-agent"].ToLower().IndexOf("msie") < 0;

				String appRoot = ReportHandler.getUrlPrefix( this.Context );

				// Shared defaults are resolved once, on the first render, with this application's
				// path; later renders reuse them through the static flag.
				if (!DefaultTagProps.resolved)
				{
					DefaultTagProps.resolve(request.ApplicationPath);
					DefaultTagProps.resolved = true;
				}
				
				// Must come before the Trim and ToUpper calls below, since those need the
				// attributes to be non-null.
				initParameters();

				name = name.Trim();
				CellSet cellSet=null;
				// For bean sources the Report is taken out of Context.Items, so it can be read
				// only once per request, and its cell set is cached; the cache id replaces
				// reportFileName in everything that follows.
				if (srcType.ToUpper().Equals("reportBean".ToUpper()) || srcType.ToUpper().Equals("defineBean".ToUpper()))
				{
					if (beanName==null || beanName.Trim().Length==0)
						throw new System.Exception("请在TAG中指明报表的beanName属性！");
					Report report = (Report) (this.Context.Items[beanName]);
					this.Context.Items.Remove(beanName);
					if (report == null) throw new System.Exception("指定的"+srcType+" “"+ beanName + "”不存在！");
					cellSet = report.CellSet;
					reportFileName = CachedReportPool.put(cellSet);
				}
				// A reportParamsId already on the request wins; the tag's Params attribute is
				// parsed only when the request has none.
				String paramsId = request["reportParamsId"];
				if (paramsId==null)
				{  
					if (params_Renamed != null && params_Renamed.Trim().Length > 0)
					{
						SegmentSet segSet = new SegmentSet(params_Renamed, true, ';');
						System.Collections.IEnumerator enu = segSet.keySet().GetEnumerator();
						Hashtable reportParams = new Hashtable(segSet.size());
						while (enu.MoveNext())
						{
							String paramName = (String) enu.Current;
							String paramValue = segSet.get_Renamed(paramName);
							// Escapes and quotes are removed from each value before it is stored
							// under its segment key.
							paramValue = Escape.removeEscAndQuote(paramValue);
							reportParams[paramName] = paramValue;
						}
						// The new id is what every handler URL and the applet carry, so the
						// handler can find these parameters again.
						paramsId = ParamsPool.createParamsId();
						ParamsPool.put(paramsId, reportParams);
					}
				}

				CellSet calculatedCellSet=null;
				// cellSet is null for file sources, so only bean sources hand the calculator a
				// ready cell set.
				ReportCalculator cal = new ReportCalculator(this.Context);
				cal.setParameter("fileName", reportFileName);
				cal.setParameter("srcType", srcType);
				cal.BeanCellSet = cellSet;
				if (paramsId!=null)
					cal.setParameter("reportParamsId", paramsId);
				calculatedCellSet = cal.calc();

				// Caching the calculated result lets the export and print handlers reuse it
				// through cachedId instead of recalculating.
				String cachedId = CachedReportPool.put(calculatedCellSet);

				PageBuilder pb;
				// A page size of 999999999 in both directions makes page 1 hold the whole report,
				// which is what the scrolling view shows.
				pb = new PageBuilder(calculatedCellSet, 999999999, 999999999);
				CellSet reportCellSet = pb.getPage(1);

				// Opening markup only; it is closed and used just when barElements ends up
				// non-empty.
				String bar = "<table>\n";
				bar = bar + "\t<tr><td style=\"background-color:"+functionBarColor+"\">\n";
				bar += "\t\t<div style=\"font-family:"+funcBarFontFace+
					";font-size:"+funcBarFontSize+";color:"+funcBarFontColor+";\">\n";

				StringBuilder barElements = new StringBuilder();

				String fileName = reportFileName;
				if (printedRaq != null) fileName = printedRaq;
				// Excel export goes through action=4; the t_i_m_e value of current ticks makes
				// each rendered URL distinct.
				String query = appRoot+"/reportHandler.aspx"
					+"?action=4"
					+"&file="+fileName+"&columns=0&srcType="+srcType;
				if (paramsId!=null)
				{
					query += "&reportParamsId=" + HttpUtility.UrlEncode(paramsId);
				}
				if (saveAsName!=null)
				{
					query += "&saveAsName="+saveAsName;
				}
				if (printedRaq==null)
				{
					query += "&cachedId="+cachedId;
				}
				query += "&t_i_m_e=" + DateTime.Now.Ticks;
				
				response.Write("<script language=javascript>\r\n");
				// The script function is always written; only the visible link depends on
				// needSaveAsExcel.
				response.Write("\tfunction "+name+"_saveAsExcel() {\r\n");
				{
					// With excelPageStyle set, the hidden frame loads the export directly with
					// pageStyle "1" when the value is exactly "1", else "0" (for example "2" gives
					// "0"); without it, the whole URL is encoded and handed to action=5 in a small
					// popup window.
					if (excelPageStyle != null)
					{
						String style = "0";
						if (excelPageStyle.Equals("1")) style = "1";
						response.Write("\t\tvar address = \""+query+"&pageStyle="+style+"\";\r\n");
						if(notIE)
						{
							response.Write("\t\tdocument.getElementById( \""+name+"_saveAs_frame\" ).src = address;\r\n");
						}else
							response.Write("\t\tdocument."+name+"_saveAs_frame.location = address;\r\n");
					}
					else
					{
						try
						{
							query = HttpUtility.UrlEncode(query);
						}
						catch (System.Exception)
						{
							query = HttpUtility.UrlEncode(query);
						}
						response.Write("\t\tvar address = \""+appRoot+"/reportHandler.aspx"+ "?action=5"+"&url="+query+"\";\r\n");
						response.Write("\t\twindow.open( address + \"&frame="+name+"_saveAs_frame\", null, \"width=300, height=180, left=250, top=200, status=no resizable=yes\" );\r\n");
					}
				}
				response.Write("\t}\r\n");
				response.Write("</script>\r\n");

				if (needSaveAsExcel.ToUpper().Equals("yes".ToUpper()))
				{
					// The separator is only inserted before an element when one already exists;
					// with Excel and PDF enabled the bar reads ExcelLink, separator, PdfLink.
					if (barElements.Length > 0) barElements.Append(separator);
					barElements.Append("<a href=\"#\" onclick=\""+name+"_saveAsExcel();return false\">"+excelLabel+"</a>");
				}

				// PDF export uses action=6 with the same query parameters as Excel.
				query = appRoot+"/reportHandler.aspx"
					+"?action=6"
					+"&file="+fileName+"&columns=0&srcType="+srcType;
				if (paramsId!=null)
				{
					query += "&reportParamsId=" + HttpUtility.UrlEncode(paramsId);
				}
				if (saveAsName!=null)
				{
					query += "&saveAsName="+saveAsName;
				}
				if (printedRaq==null)
				{
					query += "&cachedId="+cachedId;
				}
				query += "&t_i_m_e=" + DateTime.Now.Ticks;

				response.Write("<script language=javascript>\r\n");
				response.Write("\tfunction "+name+"_saveAsPdf() {\r\n");
				if(notIE)
				{
					response.Write("\t\tdocument.getElementById( \""+name+"_saveAs_frame\" ).src = \""+query+"\";\r\n");
				}else
					response.Write("\t\tdocument."+name+"_saveAs_frame.location = \""+query+"\";\r\n");
				response.Write("\t}\r\n");
				response.Write("</script>\n\r\n");
				// This hidden iframe is the target of all three save functions; the Excel function
				// written earlier can refer to it because it only runs on click.
				response.Write("<iframe name=\""+name+"_saveAs_frame\" id=\""+name+"_saveAs_frame\" src=\"a.html\" style=\"display:none\"></iframe>\r\n");

				if (needSaveAsPdf.ToUpper().Equals("yes".ToUpper()))
				{
					if (barElements.Length > 0) barElements.Append(separator);
					barElements.Append("<a href=\"#\" onclick=\""+name+"_saveAsPdf();return false\">"+pdfLabel+"</a>");
				}

				// Text export uses action=7, drops the columns parameter and sends the cell
				// separator URL-encoded (a tab by default).
				query = appRoot+"/reportHandler.aspx"
					+"?action=7"
					+"&file="+fileName+"&srcType="+srcType+"&separator="+HttpUtility.UrlEncode(textDataSeparator);
				if (paramsId!=null)
				{
					query += "&reportParamsId=" + HttpUtility.UrlEncode(paramsId);
				}
				if (saveAsName!=null)
				{
					query += "&saveAsName=" + saveAsName;
				}
				if (printedRaq==null)
				{
					query += "&cachedId="+cachedId;
				}
				query += "&t_i_m_e=" + DateTime.Now.Ticks;

				response.Write("<script language=javascript>\r\n");
				response.Write("\tfunction "+name+"_saveAsText() {\r\n");
				if(notIE)
				{
					response.Write("\t\tdocument.getElementById( \""+name+"_saveAs_frame\" ).src = \""+query+"\";\r\n");
				}else
					response.Write("\t\tdocument."+name+"_saveAs_frame.location = \""+query+"\";\r\n");
				response.Write("\t}\r\n");
				response.Write("</script>\n\r\n");

				if (needSaveAsText.ToUpper().Equals("yes".ToUpper()))
				{
					if (barElements.Length > 0) barElements.Append(separator);
					barElements.Append("<a href=\"#\" onclick=\""+name+"_saveAsText();return false\">"+textLabel+"</a>");
				}

				//Print
				query = appRoot+"/reportHandler.aspx"
						+"?action=8"
						+"&name=" + name
						+ "&reportFileName=" + Native2Ascii.encode(fileName)
						+ "&canModifyBeforePrint=" + canModifyBeforePrint
						+ "&srcType="+srcType
						+ "&action=print"
						+ "&savePrintSetup=" + savePrintSetup
						+ "&appletJarName="+HttpUtility.UrlEncode(appletJarName);
				// The print URL sets the file name through Native2Ascii, carries the print options
				// and applet jar name, and has no saveAsName.
				if (paramsId!=null)
				{
					query += "&reportParamsId=" + HttpUtility.UrlEncode(paramsId);
				}
				if (printedRaq==null)
				{
					query += "&cachedId="+cachedId ;
				}
				query += "&t_i_m_e=" + DateTime.Now.Ticks;
			
				response.Write("<script language=javascript>\r\n");
				response.Write("\tfunction "+name+"_print() {\r\n");
				if(notIE)
				{
					response.Write("\t\tdocument.getElementById( \""+name+"_printIFrame\" ).src = \""+query+"\";\r\n");
				}else
					response.Write("\t\tdocument."+name+"_printIFrame.location = \""+query+"\";\r\n");
				response.Write("\t}\r\n");
				response.Write("</script>\r\n");
				// Target of the _print function: it is placed at -100px, -100px and sized 50 by
				// 50.
				response.Write("<iframe name=\""+name+"_printIFrame\" id=\""+name+"_printIFrame\" src=\"a.html\" style=\"position:absolute;left:-100px;top:-100px\" width=50 height=50></iframe>\r\n");

				if (needPrint.ToUpper().Equals("yes".ToUpper()))
				{
					if (barElements.Length > 0) barElements.Append(separator);
					barElements.Append("<a href=\"#\" onclick=\""+name+"_print();return false\">"+printLabel+"</a>");
				}

				// Direct print adds an applet button sized by printButtonWidth and
				// printButtonHeight (default 40 by 16). IE gets an object element with param
				// children, and other browsers get an embed element with the same values as
				// attributes.
				if (needDirectPrint.ToUpper().Equals("yes".ToUpper()))
				{
					if (barElements.Length > 0) barElements.Append(separator);

					if (!notIE)
					{
						barElements.Append("<object classid=\"clsid:8AD9C840-044E-11D1-B3E9-00805F499D93\"");
						barElements.Append("\tcodebase=\"" + appRoot + "/j2re-1_4_1-windows-i586-i.exe#Version=1,4,1,0\"");
						barElements.Append("\twidth=\""+printButtonWidth+"\" height=\""+printButtonHeight+"\" id=\""+name+"_directPrintApplet\" style=\"vertical-align:middle\">");
						barElements.Append("\t<param name=\"name\" value=\""+name+"_directPrintApplet\">");
						barElements.Append("\t<param name=\"code\" value=\"com.fenterel.report.view.applet.DirectPrintApplet.class\">");
						barElements.Append("\t<param name=\"archive\" value=\""+request.ApplicationPath.TrimEnd('/') +"/"+ appletJarName + "\">");
						barElements.Append("\t<param name=\"type\" value=\"application/x-java-applet;version=1.4\">");
						barElements.Append("\t<param name=\"appRoot\" value=\"" + appRoot + "\">");
						barElements.Append("\t<param name=\"dataServlet\" value=\"/reportHandler.aspx?action=8\">");
						// The applet receives reportFileName, not printedRaq, and it receives
						// cachedId even when printedRaq is set.
						barElements.Append("\t<param name=\"fileName\" value=\"" + reportFileName + "\">");
						barElements.Append("\t<param name=\"srcType\" value=\"" + srcType + "\">");
						barElements.Append("\t<param name=\"fontFace\" value=\""+funcBarFontFace+"\">");
						barElements.Append("\t<param name=\"fontSize\" value=\""+funcBarFontSize+"\">");
						barElements.Append("\t<param name=\"fontColor\" value=\""+funcBarFontColor+"\">");
						barElements.Append("\t<param name=\"backColor\" value=\""+functionBarColor+"\">");
						barElements.Append("\t<param name=\"label\" value=\""+printLabel+"\">");
						if (paramsId!=null)
						{
							barElements.Append("\t<param name=\"reportParamsId\" value=\"" + HttpUtility.HtmlAttributeEncode(paramsId) + "\">");
						}
						if (cachedId!=null)
						{
							barElements.Append("\t<param name=\"cachedId\" value=\"" + cachedId + "\">");
						}
						barElements.Append("\t<param name=\"scriptable\" value=\"true\">");
						barElements.Append("\t<param name=\"needPrintPrompt\" value=\""+needPrintPrompt+"\">");
						barElements.Append("</object>");
					}
					else
					{
						barElements.Append("<embed type=\"application/x-java-applet;version=1.4\" style=\"vertical-align:middle\"");
						barElements.Append("\tpluginspage=\""+appRoot +"/reportHandler.aspx"
							+"?action=8"
							+"&toDownload=1&action=print\"");
						barElements.Append("\twidth=\""+printButtonWidth+"\"");
						barElements.Append("\theight=\""+printButtonHeight+"\"");
						barElements.Append("\tid=\""+name+"_directPrintApplet\"");
						barElements.Append("\tname=\""+name+"_directPrintApplet\"");
						barElements.Append("\tcode=\"com.fenterel.report.view.applet.DirectPrintApplet.class\"");
						barElements.Append("\tarchive=\""+request.ApplicationPath.TrimEnd('/') +"/"+ appletJarName + "\"");
						barElements.Append("\tappRoot=\"" + appRoot + "\"");
						barElements.Append("\tdataServlet=\"/reportHandler.aspx?action=8\"");
						barElements.Append("\tfileName=\"" + reportFileName + "\"");
						barElements.Append("\tsrcType=\"" + srcType + "\"");
						barElements.Append("\tfontFace=\""+funcBarFontFace+"\"");
						barElements.Append("\tfontSize=\""+funcBarFontSize+"\"");
						barElements.Append("\tfontColor=\""+funcBarFontColor+"\"");
						barElements.Append("\tbackColor=\""+functionBarColor+"\"");
						barElements.Append("\tlabel=\""+printLabel+"\"");
						barElements.Append("\tneedPrintPrompt=\""+needPrintPrompt+"\"");
						if (paramsId!=null)
						{
							barElements.Append("\treportParamsId=\"" + HttpUtility.HtmlAttributeEncode(paramsId) + "\"");
						}
						if (cachedId!=null)
						{
							barElements.Append("\tcachedId=\"" + cachedId + "\"");
						}
						barElements.Append("\tscriptable=\"true\">");
						barElements.Append("</embed>");
					}
				}

				// With no built-in elements the toolbar stays empty, and it is written nowhere.
				String toolbar = "";
				if (barElements.Length > 0)
				{
					toolbar = bar + barElements.ToString();
					if (userFuncBarElements!=null) toolbar = toolbar + separator + userFuncBarElements;
					toolbar += "\t\t</div>";
					toolbar += "\t</td></tr>";
					toolbar += "</table>\n";
				}
				// "top" or "both" writes the toolbar before the report and "bottom" or "both"
				// after it; any other value, such as "left", writes it nowhere.
				if ( toolbar.Length > 0  &&
					(funcBarLocation.ToUpper().Equals("top".ToUpper())
					|| funcBarLocation.ToUpper().Equals("both".ToUpper()))
					)
				{
					response.Write(toolbar);
				}

				// A scale that does not parse as a float leaves 1; the default "1.0" parses to
				// 1.0.
				float scaleData = 1;
				try
				{
					scaleData = float.Parse(scale);
				}
				catch (System.Exception) {}

				Logger.debug("开始生成HTML......");
				ScrollHtmlReport html = new ScrollHtmlReport(reportCellSet, name, this.Context);
				html.Scale = scaleData;
				try 
				{
					// Errors from setSize are swallowed, so bad width or height values leave the
					// HTML report without the size applied.
					html.setSize(width, height);
				}
				catch (System.Exception) {}
				html.Border = border;
				response.Write(html.generateHtml());
				Logger.debug("生成HTML结束......");

				if (toolbar.Length>0)
				{
					if (funcBarLocation.ToUpper().Equals("bottom".ToUpper())
						|| funcBarLocation.ToUpper().Equals("both".ToUpper())
						)
					{
						response.Write(toolbar);
					}
				}
			}
			catch (System.Exception e)
			{
				// Hands every failure above, including missing attributes and a missing bean, to
				// the configured error page or rethrows it.
				toExceptionPage(e);
			}
			finally
			{
				// 释放资源
				this.Dispose();
			}
		}

		/// <summary>
		/// With no exceptionPage the original exception is rethrown wrapped, keeping its message.
		/// Otherwise a leading '/' is added (for example "err.aspx" becomes "/err.aspx"), and the
		/// exception is stored as the "exception" context item for the target page before the
		/// transfer. A failing transfer is rethrown wrapped as well.
		/// </summary>
		private void toExceptionPage(System.Exception e)
		{
			if (exceptionPage == null || exceptionPage.Trim().Length == 0)
			{
				throw new System.Exception(e.Message, e);
			}
			if (!exceptionPage.StartsWith("/")) exceptionPage = "/" + exceptionPage;
			this.Context.Items.Add("exception", e);
			try
			{
				this.Context.Server.Transfer(exceptionPage);
			}
			catch (System.Exception e1)
			{
				throw new System.Exception(e1.Message, e1);
			}
		}

		/// <summary>
		/// Called from RenderContents' finally, so after one render every attribute is null;
		/// rendering the same instance again needs the attributes set anew, or the name Trim fails.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			name = null;
			width = null;
			height = null;
			srcType = null;
			beanName = null;
			reportFileName = null;
			funcBarFontFace = null;
			funcBarFontSize = null;
			funcBarFontColor = null;

			needSaveAsExcel = null;
			needSaveAsPdf = null;
			needPrint = null;

			functionBarColor = null;

			separator = null;
			canModifyBeforePrint = null;
			funcBarLocation = null;
			printLabel = null;
			excelLabel = null;
			pdfLabel = null;
			params_Renamed = null;
			saveAsName = null;
			excelPageStyle = null;
			printedRaq = null;
			scale = null;
			textDataSeparator = null;
			needSaveAsText = null;
			textLabel = null;
			userFuncBarElements = null;
			needDirectPrint = null;
			savePrintSetup = null;
			needPrintPrompt = null;
			printButtonWidth = null;
			printButtonHeight = null;
			border = null;
			appletJarName = null;
			exceptionPage = null;
		}

		/// <summary>
		/// Fills each null attribute with a fixed value or a DefaultTagProps value; the assignments
		/// with a null default leave the field as it was.
		/// </summary>
		private void initParameters()
		{
			width = getDefaultParam(width, "600");
			height = getDefaultParam(height, "400");
			srcType = getDefaultParam(srcType, "file");
			beanName = getDefaultParam(beanName, null);
			funcBarFontFace = getDefaultParam(funcBarFontFace, DefaultTagProps.funcBarFontFace);
			funcBarFontSize = getDefaultParam(funcBarFontSize, DefaultTagProps.funcBarFontSize);

			// A purely numeric font size gains a "px" unit, so "12" becomes "12px"; a value such
			// as "10pt" fails int.Parse and stays as written.
			try 
			{
				int.Parse(funcBarFontSize);
				funcBarFontSize += "px";
			}
			catch (System.Exception) {}

			funcBarFontColor = getDefaultParam(funcBarFontColor, DefaultTagProps.funcBarFontColor);
			needSaveAsExcel = getDefaultParam(needSaveAsExcel, "no");
			needSaveAsPdf = getDefaultParam(needSaveAsPdf, "no");
			needPrint = getDefaultParam(needPrint, "no");
			needDirectPrint = getDefaultParam(needDirectPrint, "no");
			savePrintSetup = getDefaultParam(savePrintSetup, "no");
			needPrintPrompt = getDefaultParam(needPrintPrompt, "no");
			printButtonWidth = getDefaultParam(printButtonWidth, "40");
			printButtonHeight = getDefaultParam(printButtonHeight, "16");
			functionBarColor = getDefaultParam(functionBarColor, DefaultTagProps.functionBarColor);
			separator = getDefaultParam(separator, DefaultTagProps.separator);
			canModifyBeforePrint = getDefaultParam(canModifyBeforePrint, "no");
			funcBarLocation = getDefaultParam(funcBarLocation, "top");
			printLabel = getDefaultParam(printLabel, DefaultTagProps.printLabel);
			excelLabel = getDefaultParam(excelLabel, DefaultTagProps.excelLabel);
			pdfLabel = getDefaultParam(pdfLabel, DefaultTagProps.pdfLabel);
			params_Renamed = getDefaultParam(params_Renamed, null);
			saveAsName = getDefaultParam(saveAsName, null);
			excelPageStyle = getDefaultParam(excelPageStyle, null);
			printedRaq = getDefaultParam(printedRaq, null);
			scale = getDefaultParam(scale, "1.0");
			needSaveAsText = getDefaultParam(needSaveAsText, "no");
			textLabel = getDefaultParam(textLabel, "存为Text");
			textDataSeparator = getDefaultParam(textDataSeparator, "\t");
			userFuncBarElements = getDefaultParam(userFuncBarElements, null);
			border = getDefaultParam(border, null);
			appletJarName = getDefaultParam(appletJarName, "fenterelReportApplet.jar");
			exceptionPage = getDefaultParam(exceptionPage, null);
		}

		/// <summary>
		/// Only null counts as unset, so an empty string attribute is kept rather than replaced by
		/// the default.
		/// </summary>
		private string getDefaultParam(string param, string def)
		{
			if (param==null)
			{
				return def;
			}
			else return param;
		}
	}
}
