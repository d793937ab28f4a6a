/*
 * Renders a calculated report as HTML from an ASP.NET WebControl, including paging, save-as and
 * print links and, for input reports, the form that submits data. RenderContents does the work in
 * a fixed order. First initParameters fills defaults into the string attributes. Then the report
 * source is resolved, either as a file name or as a Report taken from HttpContext.Items. The
 * report is calculated with ReportCalculator and split by PageBuilder, and the pages are cached in
 * CachedReportPool or the session. Paging state travels between requests in hidden fields named
 * from Name plus "_currPage", "_sessionId" and "_cachedId". Dispose runs in a finally block after
 * every render and clears every attribute.
 */
using System;
using System.Text;
using System.Collections;


using com.fenterel.bases.util;
using com.fenterel.report.engine;
using com.fenterel.report.cellset;
using com.fenterel.report.pager;
using com.fenterel.report.usermodel;
using com.fenterel.report.view;

namespace com.fenterel.report.tag
{
	/// <summary>
	/// The {0} placeholder in the toolbox markup is replaced by the page's tag prefix when the
	/// control is dropped onto a page.
	/// </summary>
	[System.Web.UI.ToolboxData("<{0}:HtmlTag runat=server></{0}:HtmlTag>")]
	public class HtmlTag : System.Web.UI.WebControls.WebControl
	{
		/// <summary>
		/// A static counter shared by all instances; checkBindCode increments it on each render and
		/// runs its checks only when it hits a multiple of 200. Starting at 100, the first check
		/// happens on the 100th render (count 200), then every 200 renders after that.
		/// </summary>
		private static int bindCodeCount = 100;
		/// <summary>
		/// Name is the prefix for every generated element id, JavaScript function name and request
		/// key, for example "r1_toPage" and "r1_currPage". RenderContents trims it, so a null Name
		/// raises an exception there that is routed to toExceptionPage.
		/// </summary>
		[System.ComponentModel.Localizable(true), System.ComponentModel.DefaultValue(""), System.ComponentModel.Bindable(true), System.ComponentModel.Category("Appearance")]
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

		/// <summary>
		/// Every attribute field starts null; initParameters replaces the nulls with defaults at
		/// render time, so code after it can call ToUpper on the flags without null checks.
		/// </summary>
		private string name = null;
		private string width = null;
		private string height = null;
		private string reportFileName = null;
		private string scale = null;

		/// <summary>
		/// Compared case-insensitively against "reportBean" and "defineBean"; either value makes
		/// RenderContents read the report from HttpContext.Items[beanName] instead of a file.
		/// Defaults to "file".
		/// </summary>
		private string srcType = null;
		private string beanName = null;

		private string needPageMark = null;
		private string funcBarFontFace = null;
		private string funcBarFontSize = null;
		private string funcBarFontColor = null;
		/// <summary>
		/// Parsed with Int32.Parse together with width and height when the pages are built, so a
		/// non-numeric value throws there; the raw string is also copied into the save-as URLs.
		/// </summary>
		private string columns = null;
		private string needSaveAsExcel = null;
		private string needSaveAsPdf = null;
		private string needSaveAsText = null;
		private string needSaveAsWord = null;
		private string needPrint = null;
		private string functionBarColor = null;
		private string separator = null;
		private string canModifyBeforePrint = null;
		private string funcBarLocation = null;
		private string pageMarkLabel = null;
		private string firstPageLabel = null;
		private string prevPageLabel = null;
		private string nextPageLabel = null;
		private string lastPageLabel = null;
		private string printLabel = null;
		private string excelLabel = null;
		private string pdfLabel = null;
		private string textLabel = null;
		private string wordLabel = null;
		private string textDataSeparator = null;
		private string generateParamForm = null;
		private string displayNoLinkPageMark = null;
		/// <summary>
		/// A semicolon-separated key=value list, parsed by SegmentSet and stored in ParamsPool only
		/// when the request does not already carry a reportParamsId.
		/// </summary>
		private string params_Renamed = null;
		private string saveAsName = null;

		private string submit = null;
		private string submitTarget = null;
		private string needOfflineInput = null;
		private string offline = null;
		private string processor = null;
		/// <summary>
		/// May carry a suffix after a comma; initParameters moves that suffix into canImport2DB and
		/// keeps only the part before the comma here.
		/// </summary>
		private string needImportExcel = null;
		private string importExcelLabel = null;

		private string usePaperSizePrint = null;
		private string excelPageStyle = null;
		/// <summary>
		/// When set, it replaces reportFileName in the save-as and print URLs and stops cachedId
		/// from being added to them.
		/// </summary>
		private string printedRaq = null;
		private string backAndRefresh = null;
		private string excelUsePaperSize = null;
		/// <summary>
		/// Has no public property; initParameters resets it to "1" on every render and may
		/// overwrite it from the needImportExcel suffix.
		/// </summary>
		private string canImport2DB = null;
		private string userFuncBarElements = null;
		private string selectText = null;
		private string needDirectPrint = null;
		private string printButtonWidth = null;
		private string printButtonHeight = null;
		private string needPrintPrompt = null;
		private string savePrintSetup = null;
		private string promptAfterSave = null;

		private string needSelectPrinter = null;
		private string autoCalcOnlyOnSubmit = null;
		private string saveDataByProcessor = null;
		private string inputExceptionPage = null;
		private string exceptionPage = null;
		private string keyRepeatError = null;

		/// <summary>
		/// "yes" turns off paging: the report is built as one page, the navigation form is not
		/// written, and scroll size and border are passed to the HTML generator.
		/// </summary>
		private string needScroll = null;
		/// <summary>
		/// A "px" suffix is appended at render time when missing, so "600" becomes "600px".
		/// </summary>
		private string scrollWidth = null;
		private string scrollHeight = null;
		private string scrollBorder = null;

		private string appletJarName = null;

		/// <summary>
		/// Parsed as an integer page width for PageBuilder; an unset value becomes "0". When
		/// ExcelUsePaperSize is "no" it is also added to the Excel URL.
		/// </summary>
		public virtual string Width
		{
			get
			{
				return width;
			}

			set
			{
				width = value;
			}

		}
		public virtual string Height
		{
			get
			{
				return height;
			}

			set
			{
				height = value;
			}

		}
		/// <summary>
		/// For bean sources RenderContents overwrites this with the srcId pool key, so after that
		/// point it names a cached cell set rather than a file.
		/// </summary>
		public virtual string ReportFileName
		{
			get
			{
				return reportFileName;
			}

			set
			{
				reportFileName = value;
			}

		}
		/// <summary>
		/// Parsed with Single.Parse at render time; any parse failure silently leaves the scale at
		/// 1.0.
		/// </summary>
		public virtual string Scale
		{
			get
			{
				return scale;
			}

			set
			{
				scale = value;
			}

		}
		public virtual string SrcType
		{
			get
			{
				return srcType;
			}

			set
			{
				srcType = value;
			}

		}
		public virtual string BeanName
		{
			get
			{
				return beanName;
			}

			set
			{
				beanName = value;
			}

		}
		public virtual string NeedPageMark
		{
			get
			{
				return needPageMark;
			}

			set
			{
				needPageMark = value;
			}

		}
		/// <summary>
		/// Accepts "top", "bottom" or "both", compared case-insensitively; any other value means
		/// the function bar is built but never written.
		/// </summary>
		public virtual string FuncBarLocation
		{
			get
			{
				return funcBarLocation;
			}

			set
			{
				funcBarLocation = value;
			}

		}
		public virtual string Columns
		{
			get
			{
				return columns;
			}

			set
			{
				columns = value;
			}

		}
		public virtual string FuncBarFontFace
		{
			get
			{
				return funcBarFontFace;
			}

			set
			{
				funcBarFontFace = value;
			}

		}
		public virtual string FuncBarFontSize
		{
			get
			{
				return funcBarFontSize;
			}

			set
			{
				funcBarFontSize = value;
			}

		}
		public virtual string FuncBarFontColor
		{
			get
			{
				return funcBarFontColor;
			}

			set
			{
				funcBarFontColor = value;
			}

		}
		public virtual string NeedSaveAsExcel
		{
			get
			{
				return needSaveAsExcel;
			}

			set
			{
				needSaveAsExcel = value;
			}

		}
		public virtual string NeedSaveAsPdf
		{
			get
			{
				return needSaveAsPdf;
			}

			set
			{
				needSaveAsPdf = value;
			}

		}
		public virtual string NeedSaveAsWord
		{
			get
			{
				return needSaveAsWord;
			}

			set
			{
				needSaveAsWord = value;
			}

		}
		public virtual string NeedPrint
		{
			get
			{
				return needPrint;
			}

			set
			{
				needPrint = value;
			}

		}
		public virtual string FunctionBarColor
		{
			get
			{
				return functionBarColor;
			}

			set
			{
				functionBarColor = value;
			}

		}
		public virtual string Separator
		{
			get
			{
				return separator;
			}

			set
			{
				separator = value;
			}

		}
		public virtual string CanModifyBeforePrint
		{
			get
			{
				return canModifyBeforePrint;
			}

			set
			{
				canModifyBeforePrint = value;
			}

		}
		/// <summary>
		/// May contain the placeholders {currPage} and {totalPage}; the first occurrence of each is
		/// replaced when the page mark is rendered.
		/// </summary>
		public virtual string PageMarkLabel
		{
			get
			{
				return pageMarkLabel;
			}

			set
			{
				pageMarkLabel = value;
			}

		}
		public virtual string FirstPageLabel
		{
			get
			{
				return firstPageLabel;
			}

			set
			{
				firstPageLabel = value;
			}

		}
		public virtual string PrevPageLabel
		{
			get
			{
				return prevPageLabel;
			}

			set
			{
				prevPageLabel = value;
			}

		}
		public virtual string NextPageLabel
		{
			get
			{
				return nextPageLabel;
			}

			set
			{
				nextPageLabel = value;
			}

		}
		public virtual string LastPageLabel
		{
			get
			{
				return lastPageLabel;
			}

			set
			{
				lastPageLabel = value;
			}

		}
		public virtual string PrintLabel
		{
			get
			{
				return printLabel;
			}

			set
			{
				printLabel = value;
			}

		}
		public virtual string ExcelLabel
		{
			get
			{
				return excelLabel;
			}

			set
			{
				excelLabel = value;
			}

		}
		public virtual string PdfLabel
		{
			get
			{
				return pdfLabel;
			}

			set
			{
				pdfLabel = value;
			}

		}
		public virtual string WordLabel
		{
			get
			{
				return wordLabel;
			}

			set
			{
				wordLabel = value;
			}

		}
		public virtual string GenerateParamForm
		{
			get
			{
				return generateParamForm;
			}

			set
			{
				generateParamForm = value;
			}

		}
		/// <summary>
		/// When "yes", first, previous, next and last labels that cannot be followed are still
		/// shown as plain text instead of being left out.
		/// </summary>
		public virtual string DisplayNoLinkPageMark
		{
			get
			{
				return displayNoLinkPageMark;
			}

			set
			{
				displayNoLinkPageMark = value;
			}

		}
		/// <summary>
		/// The raw parameter string is kept here; the parsed values live in ParamsPool under a
		/// newly created reportParamsId.
		/// </summary>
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
		public virtual string SaveAsName
		{
			get
			{
				return saveAsName;
			}

			set
			{
				saveAsName = value;
			}

		}
		public virtual string Submit
		{
			get
			{
				return submit;
			}

			set
			{
				submit = value;
			}

		}
		public virtual string SubmitTarget
		{
			get
			{
				return submitTarget;
			}

			set
			{
				submitTarget = value;
			}

		}
		public virtual string NeedOfflineInput
		{
			get
			{
				return needOfflineInput;
			}

			set
			{
				needOfflineInput = value;
			}

		}
		public virtual string Offline
		{
			get
			{
				return offline;
			}

			set
			{
				offline = value;
			}

		}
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
		/// <summary>
		/// A value such as "yes,0" enables the import link and passes "0" as canImport2DB in the
		/// import URL.
		/// </summary>
		public virtual string NeedImportExcel
		{
			get
			{
				return needImportExcel;
			}

			set
			{
				needImportExcel = value;
			}

		}
		public virtual string ImportExcelLabel
		{
			get
			{
				return importExcelLabel;
			}

			set
			{
				importExcelLabel = value;
			}

		}
		public virtual string UsePaperSizePrint
		{
			get
			{
				return usePaperSizePrint;
			}

			set
			{
				usePaperSizePrint = value;
			}

		}
		/// <summary>
		/// Non-null selects a direct download into the hidden frame with pageStyle "1" when the
		/// value is "1" and "0" otherwise. Null selects the pop-up path through handler action 5.
		/// </summary>
		public virtual string ExcelPageStyle
		{
			get
			{
				return excelPageStyle;
			}

			set
			{
				excelPageStyle = value;
			}

		}
		public virtual string PrintedRaq
		{
			get
			{
				return printedRaq;
			}

			set
			{
				printedRaq = value;
			}

		}
		public virtual string BackAndRefresh
		{
			get
			{
				return backAndRefresh;
			}

			set
			{
				backAndRefresh = value;
			}

		}
		public virtual string ExcelUsePaperSize
		{
			get
			{
				return excelUsePaperSize;
			}

			set
			{
				excelUsePaperSize = value;
			}

		}
		//存为Text文本的功能
		public virtual string NeedSaveAsText
		{
			// When "yes", the text link is added to the function bar; the text-export script
			// function is written either way.
			get
			{
				return needSaveAsText;
			}
			set
			{
				needSaveAsText = value;
			}

		}
		//存为Text文本的功能
		public virtual string TextLabel
		{
			get
			{
				return textLabel;
			}
			set
			{
				textLabel = value;
			}

		}
		//存为Text文本的功能
		public virtual string TextDataSeparator
		{
			// URL-encoded into the text export URL; the default is a tab character.
			get
			{
				return textDataSeparator;
			}
			set
			{
				textDataSeparator = value;
			}

		}
		/// <summary>
		/// Raw markup appended after a separator at the end of the function bar; it is only shown
		/// when the bar already has other content.
		/// </summary>
		public virtual string UserFuncBarElements
		{
			get
			{
				return userFuncBarElements;
			}

			set
			{
				userFuncBarElements = value;
			}

		}
		public virtual string SelectText
		{
			get
			{
				return selectText;
			}

			set
			{
				selectText = value;
			}

		}
		public virtual string NeedDirectPrint
		{
			get
			{
				return needDirectPrint;
			}

			set
			{
				needDirectPrint = value;
			}

		}
		public virtual string NeedPrintPrompt
		{
			get
			{
				return needPrintPrompt;
			}

			set
			{
				needPrintPrompt = value;
			}

		}
		public virtual string NeedSelectPrinter
		{
			get
			{
				return needSelectPrinter;
			}

			set
			{
				needSelectPrinter = value;
			}

		}

		public virtual string SavePrintSetup
		{
			get
			{
				return savePrintSetup;
			}

			set
			{
				savePrintSetup = value;
			}

		}

		public virtual string PrintButtonWidth
		{
			get
			{
				return printButtonWidth;
			}

			set
			{
				printButtonWidth = value;
			}

		}
		public virtual string PrintButtonHeight
		{
			get
			{
				return printButtonHeight;
			}

			set
			{
				printButtonHeight = value;
			}

		}

		public virtual string PromptAfterSave
		{
			get
			{
				return promptAfterSave;
			}

			set
			{
				promptAfterSave = value;
			}

		}
		public virtual string SaveDataByProcessor
		{
			get
			{
				return saveDataByProcessor;
			}

			set
			{
				saveDataByProcessor = value;
			}

		}
		public virtual string InputExceptionPage
		{
			get
			{
				return inputExceptionPage;
			}

			set
			{
				inputExceptionPage = value;
			}

		}
		/// <summary>
		/// Site-relative path used by toExceptionPage; a leading "/" is added if missing. When it
		/// is null or blank, errors are rethrown instead.
		/// </summary>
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
		public virtual string KeyRepeatError
		{
			get
			{
				return keyRepeatError;
			}

			set
			{
				keyRepeatError = value;
			}

		}

		public virtual string AutoCalcOnlyOnSubmit
		{
			get
			{
				return autoCalcOnlyOnSubmit;
			}

			set
			{
				autoCalcOnlyOnSubmit = value;
			}

		}
		public virtual string NeedScroll
		{
			get
			{
				return needScroll;
			}

			set
			{
				needScroll = value;
			}

		}
		public virtual string ScrollWidth
		{
			get
			{
				return scrollWidth;
			}

			set
			{
				scrollWidth = value;
			}

		}
		public virtual string ScrollHeight
		{
			get
			{
				return scrollHeight;
			}

			set
			{
				scrollHeight = value;
			}

		}
		public virtual string ScrollBorder
		{
			get
			{
				return scrollBorder;
			}

			set
			{
				scrollBorder = value;
			}

		}
		/// <summary>
		/// The jar file name, joined to the application path for the applet archive and also
		/// URL-encoded into the print URL.
		/// </summary>
		public virtual string AppletJarName
		{
			get
			{
				return appletJarName;
			}

			set
			{
				appletJarName = value;
			}

		}
		/// <summary>
		/// Sets every attribute to null again, matching the field initializers; canImport2DB is
		/// left for initParameters to set.
		/// </summary>
		public HtmlTag()
		{
			//属性初始化
			name = null;
			width = null;
			height = null;
			srcType = null;
			beanName = null;
			reportFileName = null;
			needPageMark = null;
			columns = null;
			funcBarFontFace = null;
			funcBarFontSize = null;
			funcBarFontColor = null;
			needSaveAsExcel = null;
			needSaveAsPdf = null;
			needSaveAsWord = null;
			needPrint = null;
			functionBarColor = null;
			separator = null;
			canModifyBeforePrint = null;
			funcBarLocation = null;
			pageMarkLabel = null;
			firstPageLabel = null;
			prevPageLabel = null;
			nextPageLabel = null;
			lastPageLabel = null;
			printLabel = null;
			excelLabel = null;
			pdfLabel = null;
			wordLabel = null;
			generateParamForm = null;
			displayNoLinkPageMark = null;
			params_Renamed = null;
			saveAsName = null;
			submit = null;
			submitTarget = null;
			needOfflineInput = null;
			offline = null;
			processor = null;
			needImportExcel = null;
			importExcelLabel = null;
			usePaperSizePrint = null;
			excelPageStyle = null;
			printedRaq = null;
			backAndRefresh = null;
			promptAfterSave = null;
			saveDataByProcessor = null;
			inputExceptionPage = null;
			exceptionPage = null;
			keyRepeatError = null;
			scale = null;
			excelUsePaperSize = null;
			textDataSeparator = null;
			needSaveAsText = null;
			textLabel = null;
			userFuncBarElements = null;
			selectText = null;
			needDirectPrint = null;
			printButtonWidth = null;
			printButtonHeight = null;
			needPrintPrompt = null;
			needSelectPrinter = null;
			savePrintSetup = null;
			autoCalcOnlyOnSubmit = null;
			needScroll = null;
			scrollWidth = null;
			scrollHeight = null;
			scrollBorder = null;
			appletJarName = null;
		}
		
		/// <summary>
		/// 描绘的方法
		/// </summary>
		/// <param name="output"></param>
		protected override void RenderContents(System.Web.UI.HtmlTextWriter output)
		{
			// All rendering happens inside this try. LicenseException and any other exception go
			// to toExceptionPage, and the finally block always disposes the control, even after a
			// successful render.
			try
			{
				System.Web.HttpRequest request = this.Context.Request;
				System.Web.SessionState.HttpSessionState session = this.Context.Session;

				// webUrlPrefix includes the application path and is used for handler URLs.
				// urlPrefix omits it and is combined with SCRIPT_NAME to rebuild the current page
				// URL.
				String webUrlPrefix = com.fenterel.report.view.ReportHandler.getUrlPrefix(this.Context);
				String urlPrefix = com.fenterel.report.view.ReportHandler.getUrlPrefixNoApplicationPath(this.Context);
				// The static flag makes DefaultTagProps load once per process. It must be resolved
				// before initParameters, which reads its label and style defaults.
				if (!DefaultTagProps.resolved)
				{
					DefaultTagProps.resolve(request.ApplicationPath);
					DefaultTagProps.resolved = true;
				}

				// Must run before anything reads the flags below, since they are compared with
				// ToUpper and would throw on null.
				initParameters();
				name = name.Trim();

				// Starts as hidden inputs that echo the current request parameters, so the
				// turn-page form posts them back unchanged.
				String pageParam = getPageParam(request, name);

				bool offLineExcuteRaq = false;
				bool isReportFile = true;
				// isExplorer is true when the user-agent header does not contain "msie". Every
				// later browser-specific branch uses this flag as it stands.
				bool isExplorer = request.Headers["user-agent"].ToLower().IndexOf("msie") < 0;

				CellSet cs = null;//插入到报表池中的计算结果
				// A bean source must name its bean. On the first request the Report object comes
				// from Context.Items; on later postbacks srcId identifies the cell set already
				// placed in the pool.
				if (srcType.ToUpper().Equals("reportBean".ToUpper()) || srcType.ToUpper().Equals("defineBean".ToUpper()))
				{
					isReportFile = false;
					if (beanName == null || beanName.Trim().Length == 0)
					{
						throw new Exception("请在TAG中指明报表的beanName属性！");
					}
					// A null srcId means the first render. The Report is removed from Items, its
					// CellSet is pooled, and the pool key becomes srcId. A missing Report throws.
					String srcId = request["srcId"];
					if (srcId == null)
					{
						com.fenterel.report.usermodel.Report report = (com.fenterel.report.usermodel.Report)this.Context.Items[beanName];
						this.Context.Items.Remove(beanName);
						if (report == null)
						{
							throw new Exception("指定的" + srcType + " “" + beanName + "”不存在！");
						}
						cs = report.CellSet;
						srcId = CachedReportPool.put(cs);
					}
					else
					{
						// On a postback the bean is optional. When it is absent, cs stays null and
						// the calculator relies on the pooled srcId passed as the file name.
						com.fenterel.report.usermodel.Report report = (com.fenterel.report.usermodel.Report)this.Context.Items[beanName];
						if (report != null) cs = report.CellSet;
						this.Context.Items.Remove(beanName);
					}
					// Later code, including the hidden srcId field and all save and print URLs,
					// treats the pool key as the report file name.
					reportFileName = srcId;
				}

				// A reportParamsId from the request takes precedence over the Params attribute.
				// Otherwise, for Params "a=1;b=2", keys a and b are unescaped into a Hashtable and
				// stored under a new ParamsPool id.
				String reportParamsId = request["reportParamsId"];
				if (reportParamsId != null)
				{
					pageParam += "<input type=hidden name=reportParamsId value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(reportParamsId) + "\">\n";
				}
				else
				{
					if (params_Renamed != null && params_Renamed.Trim().Length > 0)
					{
						SegmentSet ss = new SegmentSet(params_Renamed, true, ';');
						IEnumerator itr = ss.keySet().GetEnumerator();
						Hashtable hs = new Hashtable(ss.size());
						while (itr.MoveNext())
						{
							String key = (String)itr.Current;
							String value1 = ss.get_Renamed(key);
							value1 = Escape.removeEscAndQuote(value1);
							hs[key] = value1;
						}
						reportParamsId = ParamsPool.createParamsId();
						ParamsPool.put(reportParamsId, hs);
						pageParam += "<input type=hidden name=reportParamsId value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(reportParamsId) + "\">\n";
					}
				}


				// Echoing srcId makes the next postback take the srcId branch above instead of
				// requiring the bean again.
				if (!isReportFile)
				{
					pageParam += "<input type=hidden name=srcId value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(reportFileName) + "\">\n";
				}

				// cachedId defaults to an empty string so it can always be HTML- and URL-encoded
				// below; it is replaced whenever the report is recalculated.
				String cachedIdKey = name + "_cachedId";
				String cachedId = request[cachedIdKey];
				if (cachedId == null) cachedId = "";
				Object[] result = null;
				String sessionIdKey = name + "_sessionId";
				String sessionId = request[sessionIdKey];
				// The sessionId posted back from the navigation form selects earlier pages. They
				// are looked up first in the session as an array of pool keys, then in
				// CachedReportPool as a CellSet array; if both miss, the report is recalculated.
				if (sessionId != null)
				{
					result = (String[])session[sessionId]; //Session中暂存的分页键数组
					if (result == null)
					{
						result = (CellSet[])CachedReportPool.getReport(sessionId);
					}
				}
				// The recalculation path runs on the first visit, for single-page results that
				// were never stored under a session key, and when the cached pages have expired.
				if (result == null)
				{
					CellSet resultCellSet = null;
					ReportCalculator rc = new ReportCalculator(this.Context);
					rc.setParameter("fileName", reportFileName);
					rc.setParameter("srcType", srcType);
					rc.BeanCellSet = cs;
					if (reportParamsId != null)
					{
						rc.setParameter("reportParamsId", reportParamsId);
					}
					try
					{
						resultCellSet = rc.calc();
					}
					catch (LicenseException e)
					{
						// The license error is rewrapped as a plain Exception, so it reaches the
						// general catch, which logs it, rather than the LicenseException catch.
						throw new Exception(e.Message);
					}

					// The value of property 1101 on cell (0,0) is compared with
					// CellPropertyDefine.CRT_INPUT. Input mode is used only when ExtCellSet also
					// reports that input is enabled; otherwise the report is rendered as a normal
					// paged report.
					if ((int)resultCellSet.getPropertyValue(0, 0, 1101) == CellPropertyDefine.CRT_INPUT)
					{
						if (ExtCellSet.getInstance().inputEnabled())
						{
							offLineExcuteRaq = true;
						}
						else
						{
							offLineExcuteRaq = false;
						}
					}

					// The whole calculated cell set is pooled. Its key is written to hidden fields
					// and to every export and print URL, so those handlers can reuse the result.
					cachedId = CachedReportPool.put(resultCellSet);

					// A null property 1109 means printing is allowed; a non-null value must be a
					// Boolean, because it is unboxed directly.
					Object canPrint = resultCellSet.getPropertyValue(0, 0, 1109);

					//判断报表是否禁止打印
					bool prtProhibit = (canPrint != null && (Boolean)canPrint);

					Logger.debug("开始分页......");
					// Paging uses the tag's width, height and columns only for non-input,
					// printable, non-scrolling reports. Every other case builds one page with
					// 999999999 limits and a single column.
					if (!offLineExcuteRaq && !prtProhibit && !needScroll.ToUpper().Equals("yes".ToUpper()))
					{
						PageBuilder pb = new PageBuilder(resultCellSet, Int32.Parse(width), Int32.Parse(height), Int32.Parse(columns));
						result = pb.AllPages;
						if (result.Length > 1)
						{
							// A key is created only for multi-page results. String arrays of pool
							// keys go into the session, and CellSet arrays go into
							// CachedReportPool. A single page is never stored, so sessionId stays
							// null.
							sessionId = CachedReportPool.createKey();
							if (result is String[])
								session.Add(sessionId, result);
							else
								CachedReportPool.put(sessionId, result);
						}
					}
					else
					{
						PageBuilder pb = new PageBuilder(resultCellSet, 999999999, 999999999, 1);
						result = pb.AllPages;
					}
					Logger.debug("分页结束......");
				}

				// Runs after calculation on every render, but performs its checks only on every
				// 200th call, as counted by bindCodeCount.
				checkBindCode();
				CellSet currPage = null;
				// A String array holds pool keys, so its first entry is fetched from the pool; a
				// CellSet array is used directly. Only the first entry is parsed here, to read
				// layout properties.
				if (result is String[])
				{
					currPage = (CellSet)CachedReportPool.getReport((String)result[0]);
					if (currPage == null) throw new Exception("缓冲池中的报表分页已被清除，请从此报表的显示页面重新访问!");
				}
				else
				{
					currPage = (CellSet)result[0];
				}
				CellSetParser csp = new CellSetParser(currPage);
				// For example, 10 page entries with a 2 by 2 layout give a total of ceil(10 / 4) =
				// 3 pages when property 1210 equals CPS_ROWS. Otherwise there are 10 pages.
				int totalPage = result.Length;
				//由于分页时设定2代表按行分页，但在这里统计总页数的时候默认的是按列分页，因此最后需要进行判断。
				if ((int)csp.getPropertyValue(0, 0, 1210) == CellPropertyDefine.CPS_ROWS)
				{
					totalPage = (int)Math.Ceiling(result.Length * 1.0 / (csp.LayoutRows * csp.LayoutCols));
				}

				String currPageKey = name + "_currPage";
				// Defaults to page 1. Int32.Parse throws on a non-numeric value, and the number is
				// not clamped to totalPage here.
				String currPageStr = request[currPageKey];
				if (currPageStr == null)
				{
					currPageStr = "1";
				}
				int currPageTemp = Int32.Parse(currPageStr);
				// In input mode the client input script is loaded from handler action 1, and
				// "input4ns" is chosen when isExplorer is true.
				if (offLineExcuteRaq)
				{
					String inputJS = "input";
					if (isExplorer) inputJS = "input4ns";

					output.Write("<script language=javascript src=\"" + webUrlPrefix + "/reportHandler.aspx?action=" + 1 + "&file=" + inputJS + "\">\r\n");
					output.Write("</script>\r\n");

					if (autoCalcOnlyOnSubmit.ToUpper().Equals("yes".ToUpper()))
					{
						output.Write("<script language=javascript>\r\n");
						output.Write("\tautoCalcOnlyOnSubmit = true;\r\n");
						output.Write("</script>\r\n");
					}

					// This wrapper div is opened only when not scrolling and is closed by the
					// matching check at the end of the input-mode block.
					if (!needScroll.ToUpper().Equals("yes".ToUpper()))
						output.Write("<div id=\"div_" + name + "\">\r\n");
				}

				// Computed before the function bar, so the parameter form's resultPage returns to
				// this page without the paging state keys.
				String pageUrl = getCurrURL(request, name, urlPrefix);
				String paramsFormHtml = generateParamsFormHtml(generateParamForm, srcType, reportFileName, webUrlPrefix, pageUrl, this.Context, cs, cachedId);
				if (paramsFormHtml.Length > 0)
				{
					output.Write(paramsFormHtml);
				}

				// Holds only the opening table markup. The bar is written only if functionBar gets
				// content, and the closing tags are added when the two are joined.
				String functionBarHtml = "<table>\n";
				functionBarHtml += "\t<tr><td style=\"background-color:" + functionBarColor + "\">\n";
				functionBarHtml += "\t\t<div noWrap style=\"font-family:" + funcBarFontFace + ";font-size:" + funcBarFontSize + ";color:" + funcBarFontColor + ";\">\n";
				StringBuilder functionBar = new StringBuilder();
				// Page navigation and the turn-page form are produced only for paged output, never
				// for input mode or scrolling.
				if (!offLineExcuteRaq && !needScroll.ToUpper().Equals("yes".ToUpper()))
				{
					if (needPageMark.ToUpper().Equals("yes".ToUpper()))
					{
						// This replaces the pageMarkLabel field itself, so the placeholders are
						// gone for the rest of this render.
						pageMarkLabel = Sentence.replace(pageMarkLabel, "{currPage}", Convert.ToString(currPageTemp), 1);
						pageMarkLabel = Sentence.replace(pageMarkLabel, "{totalPage}", Convert.ToString(totalPage), 1);
						functionBar.Append("\t\t\t" + pageMarkLabel + separator);

						// These hidden fields carry the page state back on the next post.
						// sessionId is included only when a multi-page result was stored.
						pageParam += "<input type=hidden name=" + currPageKey + " value=\"" + currPageTemp + "\">\n";
						if (sessionId != null)
							pageParam += "<input type=hidden name=" + sessionIdKey + " value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(sessionId) + "\">\n";
						pageParam += "<input type=hidden name=" + cachedIdKey + " value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(cachedId) + "\">\n";

						// For example, page 1 of 3 shows first and previous as plain text (only
						// when displayNoLinkPageMark is "yes") and links next to 2 and last to 3.
						// Page 3 of 3 links first and previous, and shows next and last as plain
						// text under the same flag.
						if (currPageTemp > 1)
						{
							functionBar.Append("<a href=\"#\" onclick=\"" + name + "_toPage( 1 );return false\">" + firstPageLabel + "</a>" + separator);
							functionBar.Append("<a href=\"#\" onclick=\"" + name + "_toPage( " + (currPageTemp - 1) + " );return false\">" + prevPageLabel + "</a>" + separator);
							if (currPageTemp < totalPage)
							{
								functionBar.Append("<a href=\"#\" onclick=\"" + name + "_toPage( " + (currPageTemp + 1) + " );return false\">" + nextPageLabel + "</a>" + separator);
								functionBar.Append("<a href=\"#\" onclick=\"" + name + "_toPage( " + (totalPage) + " );return false\">" + lastPageLabel + "</a>");
							}
							else if (displayNoLinkPageMark.ToUpper().Equals("yes".ToUpper()))
							{
								functionBar.Append(nextPageLabel + separator);
								functionBar.Append(lastPageLabel);
							}
						}
						else
						{
							if (displayNoLinkPageMark.ToUpper().Equals("yes".ToUpper()))
							{
								functionBar.Append(firstPageLabel + separator);
								functionBar.Append(prevPageLabel + separator);
							}
							if (totalPage > 1)
							{
								functionBar.Append("<a href=\"#\" onclick=\"" + name + "_toPage( " + (currPageTemp + 1) + " );return false\">" + nextPageLabel + "</a>" + separator);
								functionBar.Append("<a href=\"#\" onclick=\"" + name + "_toPage( " + (totalPage) + " );return false\">" + lastPageLabel + "</a>");
							}
							else if (displayNoLinkPageMark.ToUpper().Equals("yes".ToUpper()))
							{
								functionBar.Append(nextPageLabel + separator);
								functionBar.Append(lastPageLabel);
							}
						}
					}

					// The hidden form posts back to the same script. The current Ticks value is
					// appended as the query string, so each form gets a distinct URL.
					pageParam = "<form name=\"" + name + "_turnPageForm\" method=post action=\"" + com.fenterel.report.view.ReportHandler.getUrlPrefixNoApplicationPath(this.Context)
						+ request.ServerVariables["SCRIPT_NAME"] + "?" + System.DateTime.Now.Ticks + "\" style=\"display:none\">\n" + pageParam;
					// The generated toPage function ignores page numbers outside 1 to the total by
					// calling the _getTotalPage function written just below; that function exists
					// by the time toPage runs.
					pageParam += "</form>" + "<script language=javascript>\n\tfunction " + name + "_toPage( pageNo ) {\n\tif( pageNo < 1 || pageNo > " + name + "_getTotalPage() ) return;\n\t\tdocument." + name + "_turnPageForm." + currPageKey + ".value = pageNo;\n\t\tdocument." + name + "_turnPageForm.submit();\n\t}\n</script>\n";
					output.Write(pageParam);
				}

				// These getters are written in every mode, because toPage and client scripts call
				// them to learn the current and total page.
				output.Write("<script language=javascript>\r\n");
				output.Write("\tfunction " + name + "_getCurrPage() {\r\n");
				output.Write("\t\treturn " + currPageTemp + ";\r\n");
				output.Write("\t}\r\n");
				output.Write("\tfunction " + name + "_getTotalPage() {\r\n");
				output.Write("\t\treturn " + totalPage + ";\r\n");
				output.Write("\t}\r\n");
				output.Write("</script>\r\n");

				//地址当中的raq文件名
				String raqFileName = reportFileName;
				// A configured printedRaq replaces the report file name in every export and print
				// URL built below.
				if (printedRaq != null) raqFileName = printedRaq;

				// The Excel script function is always written, but the link appears only when
				// needSaveAsExcel is "yes". Width and height are added only when excelUsePaperSize
				// is "no".
				String savaAsUrl = webUrlPrefix + "/reportHandler.aspx?action=" + 4 + "&file=" + Native2Ascii.encode(raqFileName) + "&columns=" + columns + "&srcType=" + srcType;
				if (excelUsePaperSize.ToUpper().Equals("no".ToUpper()))
				{
					savaAsUrl += "&width=" + width + "&height=" + height;
				}

				if (reportParamsId != null)
				{
					savaAsUrl += "&reportParamsId=" + System.Web.HttpUtility.UrlEncode(reportParamsId);
				}
				if (saveAsName != null)
				{
					savaAsUrl += "&saveAsName=" + Native2Ascii.encode(saveAsName);
				}
				// cachedId is sent only when printedRaq is not set, since a separate printed
				// report cannot reuse this calculated result.
				if (printedRaq == null)
				{
					savaAsUrl += "&cachedId=" + System.Web.HttpUtility.UrlEncode(cachedId);

				}
				savaAsUrl += "&t_i_m_e=" + System.DateTime.Now.Ticks;
				output.Write("<script language=javascript>\r\n");
				output.Write("\tfunction " + name + "_saveAsExcel() {\r\n");
				// With a page style, the hidden frame loads the URL directly. Without one, the
				// full URL is URL-encoded into the url parameter of handler action 5, opened in a
				// small pop-up window, and given the frame name.
				if (excelPageStyle != null)
				{
					String pageStyle = "0";
					if (excelPageStyle.Equals("1")) pageStyle = "1";
					output.Write("\t\tvar address = \"" + savaAsUrl + "&pageStyle=" + pageStyle + "\";\r\n");
					if (isExplorer)
					{
						output.Write("\t\tdocument.getElementById( \"" + name + "_saveAs_frame\" ).src = address;\r\n");
					}
					else
						output.Write("\t\tdocument." + name + "_saveAs_frame.location = address;\r\n");
				}
				else
				{
					try
					{
						savaAsUrl = System.Web.HttpUtility.UrlEncode(savaAsUrl);
					}
					catch (Exception)
					{
						savaAsUrl = System.Web.HttpUtility.UrlEncode(savaAsUrl);
					}
					output.Write("\t\tvar address = \"" + webUrlPrefix + "/reportHandler.aspx?action=" + 5 + "&url=" + savaAsUrl + "\";\r\n");
					output.Write("\t\twindow.open( address + \"&frame=" + name + "_saveAs_frame\", null, \"width=300, height=180, left=250, top=200, status=no resizable=yes\" );\r\n");
				}
				output.Write("\t}\r\n");
				output.Write("</script>\r\n");
				// A separator is inserted only when the bar already has content, so the bar never
				// starts with a separator.
				if (needSaveAsExcel.ToUpper().Equals("yes".ToUpper()))
				{
					if (functionBar.Length > 0)
						functionBar.Append(separator);
					functionBar.Append("<a href=\"#\" onclick=\"" + name + "_saveAsExcel();return false\">" + excelLabel + "</a>");
				}
				// The PDF URL repeats the Excel pattern with handler action 6 but never carries
				// width or height.
				String savaAsPdfUrl = webUrlPrefix + "/reportHandler.aspx?action=" + 6 + "&file=" + Native2Ascii.encode(raqFileName) + "&columns=" + columns + "&srcType=" + srcType;
				
				if (reportParamsId != null)
				{
					savaAsPdfUrl += "&reportParamsId=" + System.Web.HttpUtility.UrlEncode(reportParamsId);
				}
				if (saveAsName != null)
				{
					savaAsPdfUrl += "&saveAsName=" + Native2Ascii.encode(saveAsName);
				}
				if (printedRaq == null)
				{
					savaAsPdfUrl += "&cachedId=" + System.Web.HttpUtility.UrlEncode(cachedId);
				}
				savaAsPdfUrl += "&t_i_m_e=" + System.DateTime.Now.Ticks;
				output.Write("<script language=javascript>\r\n");
				output.Write("\tfunction " + name + "_saveAsPdf() {\r\n");
				if (isExplorer)
				{
					output.Write("\t\tdocument.getElementById( \"" + name + "_saveAs_frame\" ).src = \"" + savaAsPdfUrl + "\";\r\n");
				}
				else
				{
					output.Write("\t\tdocument." + name + "_saveAs_frame.location = \"" + savaAsPdfUrl + "\";\r\n");
				}
				output.Write("\t}\r\n");
				output.Write("</script>\n\r\n");
				if (needSaveAsPdf.ToUpper().Equals("yes".ToUpper()) )
				{
					if (functionBar.Length > 0)
						functionBar.Append(separator);
					functionBar.Append("<a href=\"#\" onclick=\"" + name + "_saveAsPdf();return false\">" + pdfLabel + "</a>");
				}

				//Word
				String savaAsWordUrl = webUrlPrefix + "/reportHandler.aspx?action=" + 9 + "&file=" + Native2Ascii.encode(raqFileName) + "&columns=" + columns + "&srcType=" + srcType;
				
				// The Word URL uses handler action 9 and otherwise matches the PDF URL.
				if (reportParamsId != null)
				{
					savaAsWordUrl += "&reportParamsId=" + System.Web.HttpUtility.UrlEncode(reportParamsId);
				}
				if (saveAsName != null)
				{
					savaAsWordUrl += "&saveAsName=" + Native2Ascii.encode(saveAsName);
				}
				if (printedRaq == null)
				{
					savaAsWordUrl += "&cachedId=" + System.Web.HttpUtility.UrlEncode(cachedId);
				}
				savaAsWordUrl += "&t_i_m_e=" + System.DateTime.Now.Ticks;
				output.Write("<script language=javascript>\r\n");
				output.Write("\tfunction " + name + "_saveAsWord() {\r\n");
				if (isExplorer)
				{
					output.Write("\t\tdocument.getElementById( \"" + name + "_saveAs_frame\" ).src = \"" + savaAsWordUrl + "\";\r\n");
				}
				else
				{
					output.Write("\t\tdocument." + name + "_saveAs_frame.location = \"" + savaAsWordUrl + "\";\r\n");
				}
				output.Write("\t}\r\n");
				output.Write("</script>\n\r\n");
				// One hidden frame is shared by the Excel, PDF, Word and text downloads; it is
				// written once, after the Word script.
				output.Write("<iframe name=\"" + name + "_saveAs_frame\" id=\"" + name + "_saveAs_frame\" src=\"a.html\" style=\"display:none\"></iframe>\r\n");

				if (needSaveAsWord.ToUpper().Equals("yes".ToUpper()) )
				{
					if (functionBar.Length > 0)
						functionBar.Append(separator);
					functionBar.Append("<a href=\"#\" onclick=\"" + name + "_saveAsWord();return false\">" + wordLabel + "</a>");
				}

				//.txt
				String savaAsTextUrl = webUrlPrefix + "/reportHandler.aspx?action=" + 7 + "&file=" + Native2Ascii.encode(raqFileName) + "&srcType=" + srcType + "&separator=" + System.Web.HttpUtility.UrlEncode(textDataSeparator);
				// The text URL uses handler action 7, omits columns, and carries the URL-encoded
				// column separator.
				if (reportParamsId != null)
				{
					savaAsTextUrl += "&reportParamsId=" + System.Web.HttpUtility.UrlEncode(reportParamsId);
				}
				if (saveAsName != null)
				{
					savaAsTextUrl += "&saveAsName=" + Native2Ascii.encode(saveAsName);
				}
				if (printedRaq == null)
				{
					savaAsTextUrl += "&cachedId=" + System.Web.HttpUtility.UrlEncode(cachedId);
				}
				savaAsTextUrl += "&t_i_m_e=" + System.DateTime.Now.Ticks;
				output.Write("<script language=javascript>\r\n");
				output.Write("\tfunction " + name + "_saveAsText() {\r\n");
				if (isExplorer)
				{
					output.Write("\t\tdocument.getElementById( \"" + name + "_saveAs_frame\" ).src = \"" + savaAsTextUrl + "\";\r\n");
				}
				else
				{
					output.Write("\t\tdocument." + name + "_saveAs_frame.location = \"" + savaAsTextUrl + "\";\r\n");
				}
				output.Write("\t}\r\n");
				output.Write("</script>\n\r\n");
				if (needSaveAsText.ToUpper().Equals("yes".ToUpper()) )
				{
					if (functionBar.Length > 0)
						functionBar.Append(separator);
					functionBar.Append("<a href=\"#\" onclick=\"" + name + "_saveAsText();return false\">" + textLabel + "</a>");
				}
				//print
				string printUrl = webUrlPrefix + "/reportHandler.aspx?action=" + 8 + "&name=" + name + "&reportFileName=" + Native2Ascii.encode(raqFileName) + "&canModifyBeforePrint=" + canModifyBeforePrint + "&srcType=" + srcType + "&action=print&savePrintSetup=" + savePrintSetup + "&appletJarName=" + System.Web.HttpUtility.UrlEncode(appletJarName);
				// The print URL uses handler action 8 and carries canModifyBeforePrint,
				// savePrintSetup and the applet jar name, but not saveAsName.
				if (reportParamsId != null)
				{
					printUrl += "&reportParamsId=" + System.Web.HttpUtility.UrlEncode(reportParamsId);
				}
				if (printedRaq == null)
				{
					printUrl += "&cachedId=" + System.Web.HttpUtility.UrlEncode(cachedId);
				}
				printUrl += "&t_i_m_e=" + System.DateTime.Now.Ticks;
				output.Write("<script language=javascript>\r\n");
				output.Write("\tfunction " + name + "_print() {\r\n");
				if (isExplorer)
				{
					output.Write("\t\tdocument.getElementById( \"" + name + "_printIFrame\" ).src = \"" + printUrl + "\";\r\n");
				}
				else
				{
					output.Write("\t\tdocument." + name + "_printIFrame.location = \"" + printUrl + "\";\r\n");
				}
				output.Write("\t}\r\n");
				output.Write("</script>\r\n");
				// The print frame is placed off-screen at 50 by 50 pixels instead of being hidden
				// with display:none.
				output.Write("<iframe name=\"" + name + "_printIFrame\" id=\"" + name + "_printIFrame\" src=\"a.html\" style=\"position:absolute;left:-100px;top:-100px\" width=50 height=50></iframe>\r\n");

				if (needPrint.ToUpper().Equals("yes".ToUpper()) )
				{
					if (functionBar.Length > 0)
						functionBar.Append(separator);
					functionBar.Append("<a href=\"#\" onclick=\"" + name + "_print();return false\">" + printLabel + "</a>");
				}

				// The direct-print applet is written as an object element when isExplorer is false
				// and as an embed element when it is true. Both forms carry the same file, style,
				// label, parameter and cache values, and the archive path is the trimmed
				// application path joined to appletJarName.
				if (needDirectPrint.ToUpper().Equals("yes".ToUpper()))
				{
					if (functionBar.Length > 0)
						functionBar.Append(separator);
					if (!isExplorer)
					{
						functionBar.Append("<object classid=\"clsid:8AD9C840-044E-11D1-B3E9-00805F499D93\"");
						functionBar.Append("\tcodebase=\"" + webUrlPrefix + "/j2re-1_4_1-windows-i586-i.exe#Version=1,4,1,0\"");
						functionBar.Append("\twidth=\"" + printButtonWidth + "\" height=\"" + printButtonHeight + "\" id=\"" + name + "_directPrintApplet\" style=\"vertical-align:middle\">");
						functionBar.Append("\t<param name=\"type\" value=\"application/x-java-applet;version=1.4\">");
						functionBar.Append("\t<param name=\"name\" value=\"" + name + "_directPrintApplet\">");
						functionBar.Append("\t<param name=\"code\" value=\"com.fenterel.report.view.applet.DirectPrintApplet.class\">");
						functionBar.Append("\t<param name=\"archive\" value=\"" + request.ApplicationPath.TrimEnd('/') + "/" + appletJarName + "\">");
						functionBar.Append("\t<param name=\"appRoot\" value=\"" + webUrlPrefix + "\">");
						functionBar.Append("\t<param name=\"dataServlet\" value=\"/reportHandler.aspx?action=" + 8 + "\">");
						functionBar.Append("\t<param name=\"fileName\" value=\"" + raqFileName + "\">");
						functionBar.Append("\t<param name=\"srcType\" value=\"" + srcType + "\">");
						functionBar.Append("\t<param name=\"fontFace\" value=\"" + funcBarFontFace + "\">");
						functionBar.Append("\t<param name=\"fontSize\" value=\"" + funcBarFontSize + "\">");
						functionBar.Append("\t<param name=\"fontColor\" value=\"" + funcBarFontColor + "\">");
						functionBar.Append("\t<param name=\"backColor\" value=\"" + functionBarColor + "\">");
						functionBar.Append("\t<param name=\"label\" value=\"" + printLabel + "\">");
						if (reportParamsId != null)
						{
							functionBar.Append("\t<param name=\"reportParamsId\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(reportParamsId) + "\">");
						}
						if (cachedId != null && printedRaq == null)
						{
							functionBar.Append("\t<param name=\"cachedId\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(cachedId) + "\">");
						}
						functionBar.Append("\t<param name=\"scriptable\" value=\"true\">");
						functionBar.Append("\t<param name=\"needPrintPrompt\" value=\"" + needPrintPrompt + "\">");
						functionBar.Append("\t<param name=\"needSelectPrinter\" value=\"" + needSelectPrinter + "\">");
						functionBar.Append("</object>");
					}
					else
					{
						functionBar.Append("<embed type=\"application/x-java-applet;version=1.4\" style=\"vertical-align:middle\"");
						functionBar.Append("\tpluginspage=\"" + webUrlPrefix + "/reportHandler.aspx?action=" + 8 + "&toDownload=1&action=print\"");
						functionBar.Append("\twidth=\"" + printButtonWidth + "\"");
						functionBar.Append("\theight=\"" + printButtonHeight + "\"");
						functionBar.Append("\tid=\"" + name + "_directPrintApplet\"");
						functionBar.Append("\tname=\"" + name + "_directPrintApplet\"");
						functionBar.Append("\tcode=\"com.fenterel.report.view.applet.DirectPrintApplet.class\"");
						functionBar.Append("\tarchive=\"" + request.ApplicationPath.TrimEnd('/') + "/" + appletJarName + "\"");
						functionBar.Append("\tappRoot=\"" + webUrlPrefix + "\"");
						functionBar.Append("\tdataServlet=\"/reportHandler.aspx?action=" + 8 + "\"");
						functionBar.Append("\tfileName=\"" + raqFileName + "\"");
						functionBar.Append("\tsrcType=\"" + srcType + "\"");
						functionBar.Append("\tfontFace=\"" + funcBarFontFace + "\"");
						functionBar.Append("\tfontSize=\"" + funcBarFontSize + "\"");
						functionBar.Append("\tfontColor=\"" + funcBarFontColor + "\"");
						functionBar.Append("\tbackColor=\"" + functionBarColor + "\"");
						functionBar.Append("\tlabel=\"" + printLabel + "\"");
						functionBar.Append("\tneedPrintPrompt=\"" + needPrintPrompt + "\"");
						functionBar.Append("\tneedSelectPrinter=\"" + needSelectPrinter + "\"");
						if (reportParamsId != null)
						{
							functionBar.Append("\treportParamsId=\"" + System.Web.HttpUtility.HtmlAttributeEncode(reportParamsId) + "\"");
						}
						if (cachedId != null && printedRaq == null)
						{
							functionBar.Append("\tcachedId=\"" + System.Web.HttpUtility.HtmlAttributeEncode(cachedId) + "\"");
						}
						functionBar.Append("\tscriptable=\"true\">");
						functionBar.Append("</embed>");
					}
				}

				// In input mode the bar gets an optional Excel import link followed by a
				// separator, then a submit span that calls _submitTable from the input script
				// loaded earlier.
				if (offLineExcuteRaq)
				{
					if (functionBar.Length > 0)
						functionBar.Append(separator);
					if (needImportExcel.ToUpper().Equals("yes".ToUpper()))
					{
						functionBar.Append("<a href=\"#\" onclick=\"" + name + "_importExcel();return false\">" + importExcelLabel + "</a>" + separator);
					}
					if (isExplorer)
					{
						functionBar.Append("<span id=fenterel_submit style=\"cursor:pointer\" onclick=\"_submitTable( document.getElementById( '" + name + "' ) )\">" + submit + "</span>");
					}
					else
					{
						functionBar.Append("<span id=fenterel_submit style=\"cursor:pointer\" onclick=\"_submitTable( " + name + " )\">" + submit + "</span>");
					}
					// The save name defaults to the report name with its last extension replaced,
					// so "sales.raq" becomes "sales.html". A name whose only dot is at position 0
					// keeps it and just gains ".html".
					if (!isExplorer && needOfflineInput.ToUpper().Equals("yes".ToUpper()))
					{
						String saveAsHtmlName = saveAsName;
						if (saveAsHtmlName == null || saveAsHtmlName.Trim().Length == 0)
						{
							saveAsHtmlName = reportFileName;
							int pos = saveAsHtmlName.LastIndexOf(".");
							if (pos > 0) saveAsHtmlName = saveAsHtmlName.Substring(0, pos);
						}
						saveAsHtmlName = saveAsHtmlName + ".html";
						if (isExplorer)
						{
							functionBar.Append(separator);
							functionBar.Append("<span style=\"cursor:pointer\" onclick=\"_saveToLocal( document.getElementById( '" + name + "' ), '" + saveAsHtmlName + "' )\">" + offline + "</span>");
						}
						else
						{
							functionBar.Append(separator);
							functionBar.Append("<span style=\"cursor:pointer\" onclick=\"_saveToLocal( " + name + ", '" + saveAsHtmlName + "' )\">" + offline + "</span>");
						}
					}
				}

				// When the bar has content, the user elements go after a separator and the table
				// is closed. An empty bar writes nothing at top or bottom.
				String funcBarHtml = "";
				if (functionBar.Length > 0)
				{
					funcBarHtml = functionBarHtml + functionBar.ToString();
					if (userFuncBarElements != null) funcBarHtml += separator + userFuncBarElements;
					funcBarHtml += "\t\t</div>";
					funcBarHtml += "\t</td></tr>";
					funcBarHtml += "</table>\n";
				}

				// Placement is decided here and again after the report HTML, so "both" writes the
				// same bar twice.
				if (funcBarHtml.Length > 0 && (funcBarLocation.ToUpper().Equals("top".ToUpper()) || funcBarLocation.ToUpper().Equals("both".ToUpper())))
				{
					output.Write(funcBarHtml);
				}

				// Any parse failure, such as "abc", leaves the scale at 1.0 without an error.
				float scaleTemp = 1.0F;
				try
				{
					scaleTemp = Single.Parse(scale);
				}
				catch (Exception)
				{
				}
				Logger.debug("开始生成HTML......");
				// Input mode renders the single parsed page through HtmlReport with the params id
				// and text-selection flag. Paged mode passes the whole result array and the
				// current page number to HtmlReportPage.
				if (offLineExcuteRaq)
				{
					com.fenterel.report.view.html.HtmlReport hr = new com.fenterel.report.view.html.HtmlReport(
						csp.CellSet, name, request.ApplicationPath, this.Context, offLineExcuteRaq);
					hr.Scale = scaleTemp;
					hr.ParamsId = reportParamsId;
					hr.SelectText = selectText.ToUpper().Equals("yes".ToUpper());
					if (needScroll.ToUpper().Equals("yes".ToUpper()))
					{
						hr.setNeedScroll();
						try
						{
							// Appending "px" changes the fields themselves; any exception from
							// sizing is swallowed, leaving the generator's own size.
							if (scrollWidth.ToLower().IndexOf("px") == -1)
							{
								scrollWidth += "px";
							}
							if (scrollHeight.ToLower().IndexOf("px") == -1)
							{
								scrollHeight += "px";
							}
							hr.setSize(scrollWidth, scrollHeight);
						}
						catch (Exception)
						{
						}
						hr.Border = scrollBorder;
					}
					output.Write(hr.generateHtml());
				}
				else
				{
					com.fenterel.report.view.html.HtmlReportPage hr = new com.fenterel.report.view.html.HtmlReportPage(
						name, result, currPageTemp, request.ApplicationPath, this.Context);
					hr.Scale = scaleTemp;
					if (needScroll.ToUpper().Equals("yes".ToUpper()))
					{
						hr.setNeedScroll();
						try
						{
							if (scrollWidth.ToLower().IndexOf("px") == -1)
							{
								scrollWidth += "px";
							}
							if (scrollHeight.ToLower().IndexOf("px") == -1)
							{
								scrollHeight += "px";
							}
							hr.setSize(scrollWidth, scrollHeight);
						}
						catch (Exception)
						{
						}
						hr.Border = scrollBorder;
					}
					output.Write(hr.generateHtml());
				}
				Logger.debug("生成HTML结束......");

				if (funcBarHtml.Length > 0)
				{
					if (funcBarLocation.ToUpper().Equals("bottom".ToUpper()) || funcBarLocation.ToUpper().Equals("both".ToUpper()))
					{
						output.Write(funcBarHtml);
					}
				}

				if (offLineExcuteRaq)
				{
					// The submit form posts to handler action 10 in submitTarget. data and
					// originData are left empty for the client input script to fill before
					// submitting.
					String submitForm = "<div style=\"display:none\"><form id=\"" + name + "_submitForm\" method=post action=\"" + webUrlPrefix + "/reportHandler.aspx?action=" + 10 + "\" target=\"" + submitTarget + "\">\n";
					submitForm += "\t<input type=hidden name=fileName value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(reportFileName) + "\">\n";
					submitForm += "\t<input type=hidden name=srcType value=\"" + srcType + "\">\n";
					submitForm += "\t<input type=hidden name=cachedId value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(cachedId) + "\">\n";
					String pageUrlTemp = getCurrURL(request, name, urlPrefix);
					// The reportParamsId is appended to the page URL without encoding; the whole
					// URL is attribute-encoded into pageUrl afterwards.
					if (reportParamsId != null) pageUrlTemp = pageUrlTemp + "&reportParamsId=" + reportParamsId;
					submitForm += "\t<input type=hidden name=pageUrl value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(pageUrlTemp) + "\">\n";
					submitForm += "\t<input type=hidden name=backAndRefresh value=\"" + backAndRefresh + "\">\n";
					submitForm += "\t<input type=hidden name=promptAfterSave value=\"" + promptAfterSave + "\">\n";
					submitForm += "\t<input type=hidden name=saveDataByProcessor value=\"" + saveDataByProcessor + "\">\n";
					if (inputExceptionPage != null)
					{
						submitForm += "\t<input type=hidden name=inputExceptionPage value=\"" + inputExceptionPage + "\">\n";
					}
					submitForm += "\t<input type=hidden name=keyRepeatError value=\"" + keyRepeatError + "\">\n";
					submitForm += "\t<input type=hidden name=data>\n";
					submitForm += "\t<input type=hidden name=originData>\n";

					//刷新前台表格从当前页面取参数
					String @params = "";
					// The stored parameters are rebuilt as "k1=v1;k2=v2" in Hashtable enumeration
					// order. The same string is reused in the import URL below.
					if (reportParamsId != null)
					{
						Hashtable exterPars = ParamsPool.getParams(reportParamsId);
						IEnumerator it = new SupportClass.HashSetSupport(exterPars).GetEnumerator();
						while (it.MoveNext())
						{
							String key = ((System.Collections.DictionaryEntry)it.Current).Key.ToString();
							String value_Renamed = (String)exterPars[key];
							if (@params.Length > 0)
								@params += ";";
							@params += key + "=" + value_Renamed;
						}
						submitForm += "\t<input type=hidden name=params value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(@params) + "\">\n";
					}

					if (processor != null && processor.Trim().Length > 0)
					{
						submitForm += "\t<input type=hidden name=processor value=\"" + processor + "\">\n";
					}

					submitForm += "</form>";
					output.Write(submitForm + "\r\n");

					// The save-to-local form and its hidden frame are written under the same
					// condition as the offline link in the function bar.
					if (!isExplorer && needOfflineInput.ToUpper().Equals("yes".ToUpper()))
					{
						String saveAsLocalForm = "<form id=\"" + name + "_saveToLocalForm\" method=post target=\"" + name + "_saveToLocalFrame\" action=\"" + webUrlPrefix + "/reportHandler.aspx?action=" + 11 + "\">\n";
						saveAsLocalForm += "\t<input type=hidden name=fileContent>\n";
						saveAsLocalForm += "\t<input type=hidden name=saveAsName>\n";
						saveAsLocalForm += "</form>\n";
						saveAsLocalForm += "<iframe name=\"" + name + "_saveToLocalFrame\" id=\"" + name + "_saveToLocalFrame\" src=\"a.html\" style=\"display:none\"></iframe>";

						output.Write(saveAsLocalForm + "\r\n");
					}
					// This closes the display:none div that wraps the submit form.
					output.Write("</div>\r\n");
					output.Write("<script language=javascript>\r\n");
					output.Write("\tfunction " + name + "_importExcel() {\r\n");
					// The import URL uses handler action 12. canImport2DB is added when non-empty,
					// which is always the case unless a needImportExcel suffix left it blank.
					String importExcelUrl = webUrlPrefix + "/reportHandler.aspx?action=" + 12 +
						"&fileName=" + reportFileName + "&srcType=" + srcType + "&cachedId=" + System.Web.HttpUtility.UrlEncode(cachedId) + "&backAndRefresh=" + backAndRefresh + "&webTableName=" + name;
					if (@params.Length > 0)
						importExcelUrl = importExcelUrl + "&params=" + System.Web.HttpUtility.UrlEncode(@params);
					if (processor != null && processor.Trim().Length > 0)
					{
						importExcelUrl = importExcelUrl + "&processor=" + System.Web.HttpUtility.UrlEncode(processor);
					}
					if (canImport2DB != null && canImport2DB.Length > 0)
					{
						importExcelUrl = importExcelUrl + "&canImport2DB=" + canImport2DB;
					}
					output.Write("\t\tvar address = \"" + importExcelUrl + "\";\r\n");
					output.Write("\t\twindow.open( address, null, \"left=200, top=250, height=180, width=400, status=no, resizable=yes\" );\r\n");
					output.Write("\t}\r\n");
					// The generated _save function submits the input table by its element id, the
					// same element the submit span targets.
					output.Write("\tfunction " + name + "_save() {\r\n");
					output.Write("\t\t_submitTable( document.getElementById( \"" + name + "\" ) );\r\n");
					output.Write("\t}\r\n");
					output.Write("</script>\r\n");

					// This closes the wrapper div opened before the parameter form, under the same
					// scrolling check.
					if (!needScroll.ToUpper().Equals("yes".ToUpper()))
						output.Write("</div>\r\n");
				}
			}
			catch (LicenseException e)
			{
				// A LicenseException that escapes directly is sent to the exception page without
				// being logged; the general catch logs first.
				toExceptionPage(e);
			}
			catch (Exception e)
			{
				Logger.error("错误：", e);
				toExceptionPage(e);
			}
			finally
			{
				Dispose();
			}
		}

		/// <summary>
		/// With no exceptionPage configured, the error is rethrown to the page. Otherwise the
		/// exception is stored in Context.Items["exception"] and the request is transferred to the
		/// page, which gets a leading "/" if it lacks one.
		/// </summary>
		private void toExceptionPage(Exception e)
		{
			if (exceptionPage == null || exceptionPage.Trim().Length == 0)
			{
				throw e;
			}
			if (!exceptionPage.StartsWith("/")) exceptionPage = "/" + exceptionPage;
			System.Web.HttpRequest request = this.Context.Request;
			this.Context.Items.Add("exception", e);
			try
			{
				this.Context.Server.Transfer(exceptionPage);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		//防止内存泄露回收所有字符
		public override void Dispose()
		{
			// The base control is disposed first, then every attribute field is nulled, which
			// leaves canImport2DB untouched. After this, the same instance has no Name until it is
			// set again.
			base.Dispose();

			name = null;
			width = null;
			height = null;
			needPageMark = null;
			srcType = null;
			beanName = null;
			reportFileName = null;
			columns = null;
			funcBarFontFace = null;
			funcBarFontSize = null;
			funcBarFontColor = null;
			needSaveAsExcel = null;
			needSaveAsPdf = null;
			needSaveAsWord = null;
			needPrint = null;
			functionBarColor = null;
			separator = null;
			canModifyBeforePrint = null;
			funcBarLocation = null;
			pageMarkLabel = null;
			firstPageLabel = null;
			prevPageLabel = null;
			nextPageLabel = null;
			lastPageLabel = null;
			printLabel = null;
			excelLabel = null;
			pdfLabel = null;
			wordLabel = null;
			generateParamForm = null;
			displayNoLinkPageMark = null;
			params_Renamed = null;
			saveAsName = null;
			submit = null;
			submitTarget = null;
			needOfflineInput = null;
			offline = null;
			processor = null;
			needImportExcel = null;
			importExcelLabel = null;
			usePaperSizePrint = null;
			excelPageStyle = null;
			printedRaq = null;
			backAndRefresh = null;
			promptAfterSave = null;
			saveDataByProcessor = null;
			inputExceptionPage = null;
			exceptionPage = null;
			keyRepeatError = null;
			scale = null;
			excelUsePaperSize = null;
			textDataSeparator = null;
			needSaveAsText = null;
			textLabel = null;
			userFuncBarElements = null;
			selectText = null;
			needDirectPrint = null;
			printButtonWidth = null;
			printButtonHeight = null;
			needPrintPrompt = null;
			needSelectPrinter = null;
			savePrintSetup = null;
			autoCalcOnlyOnSubmit = null;
			needScroll = null;
			scrollWidth = null;
			scrollHeight = null;
			scrollBorder = null;
			appletJarName = null;
		}
		/// <summary>
		/// 初始化tag中的参数值
		/// </summary>
		private void initParameters()
		{
			// Only null values receive defaults; empty strings set by markup are kept.
			// DefaultTagProps must already be resolved, which RenderContents does first.
			width = getDefaultParam(width, "0");
			height = getDefaultParam(height, "0");
			columns = getDefaultParam(columns, "0");
			srcType = getDefaultParam(srcType, "file");
			beanName = getDefaultParam(beanName, null);
			needPageMark = getDefaultParam(needPageMark, "yes");
			funcBarFontFace = getDefaultParam(funcBarFontFace, DefaultTagProps.funcBarFontFace);
			funcBarFontSize = getDefaultParam(funcBarFontSize, DefaultTagProps.funcBarFontSize);
			try
			{
				// A purely numeric font size gains a unit, so "12" becomes "12px". A value such as
				// "12pt" fails to parse and is left unchanged.
				Int32.Parse(funcBarFontSize);
				funcBarFontSize += "px";
			}
			catch (Exception)
			{
			}
			funcBarFontColor = getDefaultParam(funcBarFontColor, DefaultTagProps.funcBarFontColor);
			needSaveAsExcel = getDefaultParam(needSaveAsExcel, "no");
			needSaveAsPdf = getDefaultParam(needSaveAsPdf, "no");
			needSaveAsWord = getDefaultParam(needSaveAsWord, "no");
			needPrint = getDefaultParam(needPrint, "no");
			needDirectPrint = getDefaultParam(needDirectPrint, "no");
			needPrintPrompt = getDefaultParam(needPrintPrompt, "no");
			needSelectPrinter = getDefaultParam(needSelectPrinter, "no");
			savePrintSetup = getDefaultParam(savePrintSetup, "no");
			printButtonWidth = getDefaultParam(printButtonWidth, "40");
			printButtonHeight = getDefaultParam(printButtonHeight, "16");
			functionBarColor = getDefaultParam(functionBarColor, DefaultTagProps.functionBarColor);
			separator = getDefaultParam(separator, DefaultTagProps.separator);
			canModifyBeforePrint = getDefaultParam(canModifyBeforePrint, "no");
			funcBarLocation = getDefaultParam(funcBarLocation, "top");
			pageMarkLabel = getDefaultParam(pageMarkLabel, DefaultTagProps.pageMarkLabel);
			firstPageLabel = getDefaultParam(firstPageLabel, DefaultTagProps.firstPageLabel);
			prevPageLabel = getDefaultParam(prevPageLabel, DefaultTagProps.prevPageLabel);
			nextPageLabel = getDefaultParam(nextPageLabel, DefaultTagProps.nextPageLabel);
			lastPageLabel = getDefaultParam(lastPageLabel, DefaultTagProps.lastPageLabel);
			printLabel = getDefaultParam(printLabel, DefaultTagProps.printLabel);
			excelLabel = getDefaultParam(excelLabel, DefaultTagProps.excelLabel);
			pdfLabel = getDefaultParam(pdfLabel, DefaultTagProps.pdfLabel);
			wordLabel = getDefaultParam(wordLabel, DefaultTagProps.wordLabel);
			generateParamForm = getDefaultParam(generateParamForm, "no");
			displayNoLinkPageMark = getDefaultParam(displayNoLinkPageMark, DefaultTagProps.displayNoLinkPageMark);
			params_Renamed = getDefaultParam(params_Renamed, null);
			saveAsName = getDefaultParam(saveAsName, null);
			submit = getDefaultParam(submit, DefaultTagProps.submit);
			submitTarget = getDefaultParam(submitTarget, "_self");
			needOfflineInput = getDefaultParam(needOfflineInput, "no");
			offline = getDefaultParam(offline, DefaultTagProps.offline);
			processor = getDefaultParam(processor, null);
			needImportExcel = getDefaultParam(needImportExcel, "no");
			importExcelLabel = getDefaultParam(importExcelLabel, DefaultTagProps.importExcelLabel);
			usePaperSizePrint = getDefaultParam(usePaperSizePrint, "yes");
			excelPageStyle = getDefaultParam(excelPageStyle, null);
			printedRaq = getDefaultParam(printedRaq, null);
			backAndRefresh = getDefaultParam(backAndRefresh, "yes");
			promptAfterSave = getDefaultParam(promptAfterSave, "yes");
			saveDataByProcessor = getDefaultParam(saveDataByProcessor, "no");
			inputExceptionPage = getDefaultParam(inputExceptionPage, null);
			exceptionPage = getDefaultParam(exceptionPage, null);
			keyRepeatError = getDefaultParam(keyRepeatError, "no");
			scale = getDefaultParam(scale, "1.0");
			excelUsePaperSize = getDefaultParam(excelUsePaperSize, "no");
			needSaveAsText = getDefaultParam(needSaveAsText, "no");
			textLabel = getDefaultParam(textLabel, "存为Text");
			textDataSeparator = getDefaultParam(textDataSeparator, "\t");
			// Reset on every render before the split. For "yes, 0", needImportExcel becomes "yes"
			// and canImport2DB becomes "0". A comma at position 0 is not split.
			canImport2DB = "1";//导入选项初始化
			int comaPos = needImportExcel.IndexOf(",");
			if (comaPos > 0)//配置为可以导入
			{
				canImport2DB = needImportExcel.Substring(comaPos + 1);
				canImport2DB = canImport2DB.Trim();
				needImportExcel = needImportExcel.Substring(0, comaPos).Trim();
			}
			userFuncBarElements = getDefaultParam(userFuncBarElements, null);
			selectText = getDefaultParam(selectText, "no");
			autoCalcOnlyOnSubmit = getDefaultParam(autoCalcOnlyOnSubmit, "no");
			needScroll = getDefaultParam(needScroll, "no");
			scrollWidth = getDefaultParam(scrollWidth, "600");
			scrollHeight = getDefaultParam(scrollHeight, "400");
			scrollBorder = getDefaultParam(scrollBorder, null);
			appletJarName = getDefaultParam(appletJarName, "fenterelReportApplet.jar");
		}

		/// <summary>
		/// 得到默认值
		/// </summary>
		/// <param name="param"></param>
		/// <param name="def"></param>
		/// <returns></returns>
		private String getDefaultParam(String param, String def)
		{
			// Replaces only null, so an explicit empty string stays empty.
			if (param == null)
			{
				return def;
			}
			return param;
		}

		/// <summary>
		/// Rebuilds the current URL from appRoot plus SCRIPT_NAME with every parameter except the
		/// state keys, without encoding. Query a=1 gives "...?a=1&amp;&amp;", and no parameters
		/// give "...?". Each value from request.Params becomes its own pair.
		/// </summary>
		public static String getCurrURL(System.Web.HttpRequest request, String name, String appRoot)
		{
			String url = appRoot + request.ServerVariables["SCRIPT_NAME"];
			String params_Renamed = "";
			IEnumerator parNames = SupportClass.GetParameterNames(request.QueryString.GetEnumerator(), request.Form.GetEnumerator());
			while (parNames.MoveNext())
			{
				String parName = (String)parNames.Current;
				if (parName.Equals("t_i_m_e") || parName.Equals(name + "_currPage") || parName.Equals(name + "_sessionId") ||
					parName.Equals(name + "_cachedId") || parName.Equals("reportParamsId") || parName.Equals("data") ||
					parName.Equals("originData") || parName.Equals("pageUrl") || parName.Equals("srcId"))
				{
					continue;
				}
				String[] parValues = request.Params.GetValues(parName);
				for (int i = 0; i < parValues.Length; i++)
				{
					params_Renamed += parName + "=" + parValues[i] + "&";
				}
			}
			if (params_Renamed.Length == 0)
			{
				return url + "?";
			}
			return url + "?" + params_Renamed + "&";
		}

		/// <summary>
		/// 注意,是表单提交自己,避免用GET方式提交的用户浏览参数的信息
		/// </summary>
		/// <param name="request"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		private String getPageParam(System.Web.HttpRequest request, String name)
		{
			// Emits an attribute-encoded hidden input for every request value except the paging
			// keys and reportParamsId; RenderContents adds reportParamsId separately, once.
			String html = "";
			IEnumerator parNames = SupportClass.GetParameterNames(request.QueryString.GetEnumerator(), request.Form.GetEnumerator());
			while (parNames.MoveNext())
			{
				String parName = (String)parNames.Current;
				if (parName.Equals(name + "_currPage") || parName.Equals(name + "_sessionId") ||
					parName.Equals(name + "_cachedId"))
				{
					continue;
				}
				if (parName.Equals("reportParamsId"))
				{
					continue;
				}
				String[] parValues = request.Params.GetValues(parName);
				for (int i = 0; i < parValues.Length; i++)
				{
					html += "<input type=hidden name=\"" + System.Web.HttpUtility.HtmlAttributeEncode(parName) + "\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(parValues[i]) + "\">\n";
				}
			}
			return html;
		}

		/// <summary>
		/// 生成参数表单
		/// </summary>
		/// <param name="generateParamForm"></param>
		/// <param name="srcType"></param>
		/// <param name="reportFileName"></param>
		/// <param name="appRoot"></param>
		/// <param name="pageUrl"></param>
		/// <returns></returns>
		public static String generateParamsFormHtml(String generateParamForm, String srcType, String reportFileName, String appRoot, String pageUrl, System.Web.HttpContext httpContext, CellSet cs, String cachedId)
		{
			// Returns an empty string unless the flag is "yes", and also when the report defines
			// no arguments or macros.
			if (generateParamForm == null)
			{
				return "";
			}
			else
			{
				String html = "";
				if (generateParamForm.ToUpper().Equals("yes".ToUpper()))
				{
					CellSet retVal = null;
					ReportCalculator rc = new ReportCalculator(httpContext);
					rc.setParameter("fileName", reportFileName);
					rc.setParameter("srcType", srcType);
					// A bean cell set takes precedence. Otherwise, for non-file sources with a
					// non-blank cachedId, the cached result is used; needCalculate "no" asks for
					// the report definition only.
					if (cs != null) rc.BeanCellSet = cs;
					else if (!srcType.ToUpper().Equals("file".ToUpper()) && cachedId != null && cachedId.Trim().Length > 0)
						rc.setParameter("cachedId", cachedId);
					rc.setParameter("needCalculate", "no");
					try
					{
						while (retVal == null) retVal = rc.calc();
					}
					catch (LicenseException e)
					{
						throw new Exception(e.Message, e);
					}

					String tds = "";
					// Property 1105 is parsed as Arguments and property 1107 as Macros. Each item
					// becomes a label cell and a 70px input named after it, pre-filled with its
					// value or an empty string.
					Object obj = retVal.getPropertyValue(0, 0, 1105);
					if (obj != null && obj.ToString().Trim().Length > 0)
					{
						Arguments ags = new Arguments(obj.ToString());
						int cnt = ags.size();
						for (int i = 0; i < cnt; i++)
						{
							Argument arg = ags.get_Renamed(i);
							String guiValue = arg.value_Renamed;
							if (guiValue == null)
							{
								guiValue = "";
							}
							tds = tds + "\t\t<td>&nbsp;" + arg.chName + "</td><td><input name=\"" +
								arg.enName + "\" value=\"" + guiValue + "\" style=\"width:70px\"></td>\n";
						}
					}

					obj = retVal.getPropertyValue(0, 0, 1107);
					if (obj != null && obj.ToString().Trim().Length > 0)
					{
						Macros macros = new Macros(obj.ToString());
						int cnt = macros.size();
						for (int i = 0; i < cnt; i++)
						{
							String guiValue = macros.getValue(i);
							if (guiValue == null)
							{
								guiValue = "";
							}
							tds = tds + "\t\t<td>&nbsp;" + macros.getTitle(i) + "</td><td><input name=\"" +
								macros.getName(i) + "\" value=\"" + guiValue + "\" style=\"width:70px\"></td>\n";
						}
					}

					if (tds.Length > 0)
					{
						// The form posts to appRoot + "/setReportParams", and resultPage carries
						// the encoded page URL to return to.
						html = html + "<form method=post action=\"" + appRoot + "/setReportParams\">\n";
						html += "\t<table><tr style=\"font-family:宋体;font-size:13px\">\n";
						html += tds;
						html += "\t\t<td><input type=submit value=查询 style=\"font-family:宋体;font-size:13px;width:40px;height:22px\"></td>\n";
						html += "\t</tr></table>\n";
						html = html + "\t<input type=hidden name=resultPage value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(pageUrl) + "\">\n";
						html += "</form>\n";
					}
				}
				return html;
			}
		}

		//核查报表绑定码，加密锁此时已经验证过
		private void checkBindCode()
		{
			// Checks run only when the shared counter reaches a multiple of 200. A version 2
			// license property must contain one of the two bind codes, otherwise a
			// LicenseException is thrown.
			bindCodeCount++;
			if (bindCodeCount % 200 == 0)
			{
				ExtCellSet ecs = ExtCellSet.getInstance();
				//如果是新版license
				if (ecs.Version == 2)
				{
					String property = ecs.Property;
					if (property != null && property.Trim().Length > 0)
					{
						String bindCode = Convert.ToString(ExtCell.getBindCode());
						if (property.IndexOf(bindCode) < 0)
						{
							String bindCode2 = Convert.ToString(ExtCell.getBindCode(true));
							if (property.IndexOf(bindCode2) < 0)
							{
								throw new LicenseException("服务器特征码" + bindCode + "和" + bindCode2 + "都与License文件中授权的特征码" +
									property + "不一致！");
							}
						}
					}
				}

				// For license part 22, "other" allows only systems whose OS variable mentions
				// neither windows nor linux; any other name must appear in the OS variable,
				// compared in lower case.
				if (ecs.Part == 22)
				{
					String osName = ecs.OSName;
					String osName1 = Environment.GetEnvironmentVariable("OS").ToLower();
					if (osName.ToUpper().Equals("other".ToUpper()))
					{
						if (osName1.IndexOf(("windows")) >= 0 || osName1.IndexOf(("linux")) >= 0)
						{
							throw new LicenseException("您现在的报表授权只能在非Windows和非Linux的操作系统中运行!");
						}
					}
					else
					{
						if (osName1.IndexOf(osName.ToLower()) < 0)
						{
							throw new LicenseException("您现在的报表授权只能在" + osName + "操作系统中运行!");
						}
					}
				}
			}
		}
	}
}
