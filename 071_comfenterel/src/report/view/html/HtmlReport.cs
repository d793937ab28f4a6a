/*
 * Renders a cell set as an HTML table with inline JavaScript. The public generateHtml picks a
 * layout: one table for a plain report, or, in scroll mode, a 2×2 grid of corner, top, left and
 * content tables. It then calls the private generateHtml once per region, and that method writes
 * the style element, the column group, the rows and the cells. Output goes through append, which
 * streams straight to the HTTP response when a context exists and otherwise fills a StringBuilder
 * for a static file. In input mode, cells also get editor attributes and helper scripts, and
 * drop-down data windows are filled by querying the database in getDataWinEditConfig. Instance
 * fields carry state between region calls: the style-class table, the script-import flags and the
 * parser. The static counters longtime and bindCodeCount are shared by all instances.
 */
namespace com.fenterel.report.view.html
{
	using System;
	using System.Collections;
	using System.Data;
	using System.IO;
	using System.Text;
	using System.Web;

	using ArgumentTokenizer = com.fenterel.bases.util.ArgumentTokenizer;
	using AppUtils = com.fenterel.bases.util.AppUtils;
	using DBTypes = com.fenterel.bases.util.DBTypes;
	using Logger = com.fenterel.bases.util.Logger;
	using PagerUtils = com.fenterel.bases.util.PagerUtils;
	using Sentence = com.fenterel.bases.util.Sentence;
	using SQLParser = com.fenterel.bases.util.SQLParser;
	using StringUtils = com.fenterel.bases.util.StringUtils;
	using UnrepeatList = com.fenterel.bases.util.UnrepeatList;
	using Segment = com.fenterel.bases.tool.Segment;
	using Section = com.fenterel.bases.tool.Section;
	using DataSetConfig = com.fenterel.bases.module.DataSetConfig;
	using CellPropertyDefine = com.fenterel.report.cellset.CellPropertyDefine;
	using CellSet = com.fenterel.report.cellset.CellSet;
	using CellSetOperator = com.fenterel.report.cellset.CellSetOperator;
	using CellSetParser = com.fenterel.report.cellset.CellSetParser;
	using SQLDataSetFactory = com.fenterel.report.dataset.SQLDataSetFactory;
	using ExtCell = com.fenterel.report.engine.ExtCell;
	using ExtCellSet = com.fenterel.report.engine.ExtCellSet;
	using ExcelNotation = com.fenterel.report.input.ExcelNotation;
	using ExpTransform = com.fenterel.report.input.ExpTransform;
	using InputUtils = com.fenterel.report.input.InputUtils;
	using UpdateProp = com.fenterel.report.input.UpdateProp;
	using PageBuilder = com.fenterel.report.pager.PageBuilder;
	using Env = com.fenterel.report.usermodel.Env;
	using ReportDefine = com.fenterel.report.usermodel.ReportDefine;

	/// <summary>
	/// One instance renders one report. The styles table, the script-import flags and picFileDir
	/// outlive a single region call, so a class or script created for the top region is reused, not
	/// repeated, in the content region.
	/// </summary>
	public class HtmlReport
	{

	/// <summary>
	/// Passed to the parser and HtmlCell for every width, height and image size, so 0.5 halves
	/// every pixel value written into the table.
	/// </summary>
	public virtual float Scale
	{
		/// <summary>
		/// Sets the scale attribute of the HtmlReport object
		/// 
		/// @param scale  The new scale value
		/// </summary>
		set
		{
			scale = value;
		}
	}

	/// <summary>
	/// Set on nested renderers for sub-report cells. It suppresses the license check, the
	/// status-bar script, the per-table mouse handlers, the style element (unless isNP is also set)
	/// and the longtime increment.
	/// </summary>
	internal virtual bool IsSub
	{
		/// <summary>
		/// Sets the sub attribute of the HtmlReport object
		/// 
		/// @param b  The new sub value
		/// </summary>
		set
		{
			isSub = value;
		}
	}

	/// <summary>
	/// Key into ParamsPool for the report parameters and macros that drop-down data windows and
	/// tree editors need when they build their queries.
	/// </summary>
	public virtual string ParamsId
	{
		/// <summary>
		/// Sets the paramsId attribute of the HtmlReport object
		/// 
		/// @param paramsId  The new paramsId value
		/// </summary>
		set
		{
			paramsId = value;
		}
	}

	/// <summary>
	/// Overwritten from the request when an HTTP context exists. It stays null in file mode, and
	/// image cells check for null to choose between writing files to disk and serving through the
	/// report handler.
	/// </summary>
	public virtual string AppRoot
	{
		/// <summary>
		/// Sets the appRoot attribute of the HtmlReport object
		/// 
		/// @param appRoot  The new appRoot value
		/// </summary>
		set
		{
			appRoot = value;
		}
	}

	/// <summary>
	/// True for non-IE browsers. It selects the "4ns" script variants and switches the emitted DOM
	/// access to document.getElementById and attributes.getNamedItem.
	/// </summary>
	public virtual bool InNS
	{
		/// <summary>
		/// Sets the inNS attribute of the HtmlReport object
		/// 
		/// @param b  The new inNS value
		/// </summary>
		set
		{
			inNS = value;
		}
	}

	/// <summary>
	/// Lets a sub-report still emit its own style element, which isSub alone would suppress.
	/// </summary>
	public virtual bool IsNP
	{
		/// <summary>
		/// Sets the NP attribute of the HtmlReport object
		/// 
		/// @param b  The new NP value
		/// </summary>
		set
		{
			isNP = value;
		}
	}

	public virtual bool SelectText
	{
		/// <summary>
		/// Sets the selectText attribute of the HtmlReport object
		/// 
		/// @param selectText  The new selectText value
		/// </summary>
		set
		{
			selectText = value;
		}
	}

	/// <summary>
	/// Appended verbatim as extra CSS to the scroll area's style attribute; only the scroll layout
	/// reads it.
	/// </summary>
	public virtual string Border
	{
		/// <summary>
		/// Sets the border attribute of the HtmlReport object
		/// 
		/// @param s  The new border value
		/// </summary>
		set
		{
			border = value;
		}
	}
	/// <summary>
	/// Sets the needLinkStyle attribute of the HtmlReport object
	/// 
	/// </summary>
	public virtual bool NeedLinkStyle
	{
		set
		{
			needLinkStyle = value;
		}
	}

	private string appRoot = null;
	private bool inNS = false;
	private bool isNP = false;
	/// <summary>
	/// Created lazily on the first image written in file mode; every later image in the same render
	/// goes into the same directory.
	/// </summary>
	private FileInfo picFileDir = null;

	/// <summary>
	/// Mixed into the names of the status-bar over/out functions and into the hidden spans of the
	/// license prompt. It is advanced after each top-level render so that two reports on one page
	/// get distinct function names.
	/// </summary>
	private static long longtime = 416528;

	/// <summary>
	/// Maps generated CSS class names to style text. Cells with identical style text share the
	/// first class created, across all regions of this instance.
	/// </summary>
	private Hashtable styles = new Hashtable();

	private float scale = 1.0f;

	internal bool isSub = false;

	private bool selectText = false;

	private CellSet cellset;

	private string name;

	private string appmap;

	private HttpContext httpContext;

	private string htmlFileName;

	private bool isInput;

	/// <summary>
	/// Filled only by the input constructor and read only when isInput is set.
	/// </summary>
	private UnrepeatList keyCells;
	private UnrepeatList updatableCells;
	/// <summary>
	/// Shared by all instances; checkLLObject runs its IP, bind-code and OS checks only on every
	/// 200th call.
	/// </summary>
	private static int bindCodeCount = 0;

	/// <summary>
	/// The cache key for both data-window queries and tree editors.
	/// </summary>
	private string paramsId; //报表（宏）参数标识
	private CellSetParser parser;

	/// <summary>
	/// These flags make each external script load once per instance, even when many cells need it.
	/// </summary>
	private bool selectJSImported = false;
	private bool calendarJSImported = false;
	private bool treeJSImported = false; //是否已经创建了树表达式编辑功能的js及其组件
	/// <summary>
	/// Set per tree cell during attribute writing and read after that cell's td is closed, to
	/// decide whether the tree div must be emitted.
	/// </summary>
	private bool needCreateTree = false;
	/// <summary>
	/// needFilter is reset at the start of each input cell and read again after the td is written,
	/// to import the filter script and the data-set script.
	/// </summary>
	private bool filterJSImported = false, needFilter = false; //是否支持下拉数据窗口的过滤条件功能

	// cell property ids
	private const short PROP_NS_DETAIL = 1109;
	/// <summary>
	/// Keys passed to getPropertyValue, setPropertyValue and removePropertyValue to read and write
	/// cell properties; their meaning is set by the cell set model.
	/// </summary>
	private const short PROP_BACK_IMAGE = 1221;
	private const short PROP_IS_BACK = 1223;
	private const short PROP_SUBMIT_CELLS = 1224;
	private const short PROP_DATA_TYPE = 4101;
	private const short PROP_EXPRESSION = 4102;
	private const short PROP_EXPRESSION_REF = 4103;
	private const short PROP_FORMAT = 4104;
	private const short PROP_COLOR_GRAPH = 4105;
	private const short PROP_HIDE_PROMPT = 4107;
	private const short PROP_DESIGN_MODEL = 4109;
	private const short PROP_REPEAT = 4414;
	private const short PROP_VARIABLE = 4702;
	private const short PROP_HTML_TARGET = 4703;
	private const short PROP_HIDE_ROWS = 4704;
	private const short PROP_TITLE = 4705;
	private const short PROP_MODIFY_SETTING = 4801;
	private const short PROP_MODIFY_SETTING_EXT = 4802;
	private const short PROP_DATAVALID_FLAG = 4803;
	private const short PROP_MODIFY = 4804;
	private const short PROP_EDIT_STYLE = 4805;
	private const short PROP_DISPLAY_CONFIG = 4806;
	private const short PROP_DISPLAY_CONFIG_EXT = 4808;
	private const short PROP_INPUT_TYPE = 4810;

	// edit styles of input cells
	private const int EDIT_NONE = 0;
	/// <summary>
	/// Compared with the value read from PROP_EDIT_STYLE. The same values are also checked against
	/// the CellPropertyDefine.CES_* constants.
	/// </summary>
	private const int EDIT_TEXT = 1;
	private const int EDIT_LIST = 2;
	private const int EDIT_DATAWIN = 3;
	private const int EDIT_CHECKBOX = 4;
	private const int EDIT_CALENDAR = 6;
	private const int EDIT_UPLOAD = 7;
	private const int EDIT_TREE = 8;
	private const int EDIT_PASSWORD = 9;

	// actions of reportHandler.aspx
	private const int ACTION_LOAD_JS = 1;
	/// <summary>
	/// Values of the action query parameter on reportHandler.aspx: script loading, image serving
	/// and file upload.
	/// </summary>
	private const int ACTION_IMAGE = 2;
	private const int ACTION_UPLOAD = 3;

	private const int SQL_CLAUSE_WHERE = 2;
	private const int SQL_TYPE_SELECT = 1;

	// license kinds
	private const int LL_VERSION_LICENSE = 0;
	/// <summary>
	/// Compared with the Version and Part of the license object in checkLLObject.
	/// </summary>
	private const int LL_VERSION_CLUSTER = 1;
	private const int LL_VERSION_ENTERPRISE = 2;
	private const int LL_VERSION_LICENSE3 = 11;
	private const int LL_PART_REPORT2 = 22;

	/// <summary>
	/// Display-only renderer. A null httpContext selects string output, and sName is then taken as
	/// the target HTML file path.
	/// </summary>
	public HtmlReport(CellSet cs, string sName, string appmap, HttpContext httpContext)
	{
		this.cellset = cs;
		this.appmap = appmap;
		this.httpContext = httpContext;
		name = sName;
	}

	/// <summary>
	/// Input renderer. Property references are resolved on the cell set itself, so the passed
	/// CellSet is changed before the key and updatable cell lists are taken from it.
	/// </summary>
	public HtmlReport(CellSet cs, string sName, string appmap, HttpContext httpContext, bool isInput)
	{
		this.cellset = cs;
		this.appmap = appmap;
		this.httpContext = httpContext;
		name = sName;
		this.isInput = isInput;
		if (isInput)
		{
			InputUtils.resolvePropertyRef(cs, PROP_MODIFY_SETTING, PROP_MODIFY_SETTING_EXT, "更新设置引用");
			keyCells = InputUtils.getKeyCells(cs);
			updatableCells = InputUtils.getUpdatableCells(cs);
			InputUtils.resolvePropertyRef(this.cellset, PROP_DATAVALID_FLAG, PROP_DISPLAY_CONFIG_EXT, "数据有效性引用");
		}
	}

	/// <summary>
	/// 专门用于要求滚动的报表，固定表头，加快表头的显示速度
	/// </summary>
	public virtual void setNeedScroll()
	{
		// Switches generateHtml to the split layout, in which the title, top header and left
		// header stay fixed while the content div scrolls.
		isScroll = true;
	}

	public virtual void setSize(string width, string height)
	{
		// Inserted unchanged as the CSS width and height of the scroll area.
		W = width;
		H = height;
	}

	private bool isScroll = false;
	private string W = "600";

	private string H = "400";

	private string border = "";
	private bool needLinkStyle = true;

	/// <summary>
	/// Entry point. It returns the full HTML in file mode. With an HTTP context it writes
	/// everything to the response and returns an empty string.
	/// </summary>
	public virtual string generateHtml()
	{
		if (httpContext != null)
		{
			// Web mode: the URL prefix is used for handler links, and inNS is set for any browser
			// that is not IE.
			appRoot = AppUtils.getUrlPrefix(httpContext.Request);
			inNS = !AppUtils.isIE(httpContext.Request);
		}
		else
		{
			// File mode: the name passed in is the output file path, kept for image files, and
			// element ids use a fixed report name.
			htmlFileName = name;
			name = "report1";
		}

		// Must exist before anything else reads rows, fields or properties; processLeftHeaderCut
		// may later replace it.
		parser = new CellSetParser(this.cellset);

		StringBuilder sb = new StringBuilder(3000);
		string llCheckResult = "";

		// Only top-level reports run the license check. Sub-reports rely on the parent's status
		// functions.
		if (!isSub)
		{
			ExtCellSet llo = ExtCellSet.getInstance();
			try
			{
				llCheckResult = checkLLObject(llo);
			}
			catch (LicenseException e)
			{
				// A license failure aborts rendering as a plain Exception carrying the same
				// message.
				throw new Exception(e.Message);
			}
			string llCheckResult4Display = "";
			// An empty check result shows only the license prompt on the status bar. A non-empty
			// result is also shown, with hidden spans between its characters, in a visible div
			// appended after the report.
			if (llCheckResult.Length == 0)
			{
				llCheckResult4Display = llo.Prompt;
			}
			else
			{
				llCheckResult4Display = llCheckResult;
				llCheckResult = "<div style=\"color:#000000; font-family:宋体; font-size:9pt; padding-top:3px\" class=" + name + ">" + processLicenseInfo(llCheckResult) + "</div>\n";
			}

			// Defines over/out functions that save window.status, show the prompt and restore it.
			// The table's onmouseout and some cells' onmouseover call them by the same
			// name+longtime names.
			append(sb, "<script language=javascript>\n");
			append(sb, "\tvar " + name + "oldstatus = \"\";\n");
			append(sb, "\tfunction " + name + longtime + "over(){\n");
			append(sb, "\t\t" + name + "oldstatus = window.status;\n");
			append(sb, "\t\twindow.status = \"" + llCheckResult4Display + "\";\n");
			append(sb, "\t}\n");
			append(sb, "\tfunction " + name + longtime + "out(){\n");
			append(sb, "\t\twindow.status = " + name + "oldstatus;\n");
			append(sb, "\t}\n");
			append(sb, "</script>\n");

		}

		// Row and column 0 hold sheet-wide, per-row and per-column properties, so rendering starts
		// at index 1. Example: 20 rows (0–19), page header rows 1–2 and footer 18–19 give rows
		// 3–17.
		if (!isScroll)
		{
			int rowCount = parser.RowCount;
			int colCount = parser.ColCount;
			int startRowBeforeHeader = 1;
			int endRowAfterFooter = rowCount - 1;
			com.fenterel.report.cellset.Field header = parser.PageHeader;
			com.fenterel.report.cellset.Field footer = parser.PageFooter;
			if (header != null)
			{
				startRowBeforeHeader = header.EndRow + 1;
			}
			if (footer != null)
			{
				endRowAfterFooter = footer.StartRow - 1;
			}
			generateHtml("", startRowBeforeHeader, endRowAfterFooter, 1, colCount - 1, sb);
		}
		else
		{
			//固定标题、表尾、左报表头（如果有）的情况
			string scrollJS = "scrollJS";
			// The scroll script comes in an IE and a non-IE variant, chosen by inNS.
			if (inNS)
			{
				scrollJS = "scroll4nsJS";
			}
			append(sb, "<script language=javascript src=\"" + appRoot + "/reportHandler.aspx?action=" + ACTION_LOAD_JS + "&file=" + scrollJS + "\"></script>\n");
			append(sb, "<div id=\"" + name + "_scrollArea\" style=\"overflow:hidden;width:" + W + ";height:" + H + "");
			if (border != null && border.Trim().Length > 0)
				append(sb, ";" + border);
			if (inNS)
				append(sb, "\">\n");
			else
				append(sb, "\" onresize=\"_resizeScroll( '" + name + "' )\">\n");


			com.fenterel.report.cellset.Field title = parser.TitleField;
			com.fenterel.report.cellset.Field topHeader = parser.TopHeader;
			com.fenterel.report.cellset.Field leftHeader = parser.LeftHeader;
			com.fenterel.report.cellset.Field footer = parser.FooterField;

			// Must run before any region is rendered, because it may swap in a copied cell set in
			// which merges crossing the left header's edge are split.
			processLeftHeaderCut(title, topHeader, leftHeader, footer);

			// Start 0 and end -1 form an empty range; they are only used inside the block that
			// sets them.
			int startRowOfTitleOrHeader = 0;
			int endRowOfTitleOrHeader = -1;

			com.fenterel.report.cellset.Field dataField = parser.DataField;
			int startRowOfData = dataField.StartRow;
			int endRowOfData = dataField.EndRow;
			// With a footer, the scrolling content area runs through the footer rows, so the
			// footer scrolls with the data.
			if (footer != null)
				endRowOfData = footer.EndRow;

			int startColOfReport = 1;
			int endColOfReport = parser.ColCount - 1;

			if (leftHeader != null)
			{
				// Columns of the left header are rendered in the left and corner tables and
				// excluded from the top and content tables.
				startColOfReport = leftHeader.EndColumn + 1;
			}

			append(sb, "<table  cellSpacing=0 cellPadding=0>\n");

			//画表头区
			if (title != null || topHeader != null)
			{
				append(sb, "<tr>\n");
				// A title and a top header are drawn as one band, from the title's first row to
				// the header's last row.
				if (title != null && topHeader != null)
				{
					startRowOfTitleOrHeader = title.StartRow;
					endRowOfTitleOrHeader = topHeader.EndRow;
				}
				else if (title != null)
				{
					startRowOfTitleOrHeader = title.StartRow;
					endRowOfTitleOrHeader = title.EndRow;
				}
				else if (topHeader != null)
				{
					startRowOfTitleOrHeader = topHeader.StartRow;
					endRowOfTitleOrHeader = topHeader.EndRow;
				}

				// The corner cell repeats the band's rows for the left-header columns so that the
				// top-left block stays fixed in both directions.
				if (leftHeader != null)
				{
					append(sb, "<td>\n");
					generateHtml("_$_corner", startRowOfTitleOrHeader, endRowOfTitleOrHeader, leftHeader.StartColumn, leftHeader.EndColumn, sb);
					append(sb, "</td>\n");
				}
				append(sb, "<td>\n");
				append(sb, "<div id=\"" + name + "_topdiv\" style=\"overflow:hidden\">\n");
				generateHtml("_$_top", startRowOfTitleOrHeader, endRowOfTitleOrHeader, startColOfReport, endColOfReport, sb);
				append(sb, "</div>\n");
				append(sb, "</td>\n");
				append(sb, "</tr>\n");
			}

			append(sb, "<tr>\n");

			if (leftHeader != null)
			{
				append(sb, "<td valign=top>\n");
				append(sb, "<div id=\"" + name + "_leftdiv\" style=\"overflow:hidden\">\n");
				// The left table uses the same rows as the content table so that the scroll script
				// can keep their row positions in step.
				generateHtml("_$_left", startRowOfData, endRowOfData, leftHeader.StartColumn, leftHeader.EndColumn, sb);
				append(sb, "</div>\n");
				append(sb, "</td>\n");
			}

			append(sb, "<td>\n");
			//display:none 不能放在这里，否则会造成滚动时左右表头不跟着同时滚动
			append(sb, "<div id=\"" + name + "_contentdiv\" style=\"overflow:auto\" onscroll=\"_reportScroll( '" + name + "' )\">\n");
			generateHtml("", startRowOfData, endRowOfData, startColOfReport, endColOfReport, sb);
			append(sb, "</div>\n");
			append(sb, "</td>\n");
			append(sb, "</tr>\n");
			append(sb, "</table>\n");

			append(sb, "</div>\n");

			append(sb, "<script language=javascript>\n");
			// Non-IE browsers size the grid immediately and on resize. IE keeps any earlier onload
			// handler in oldOnload and sizes on load.
			if (inNS)
			{
				append(sb, "\t_resizeScroll();\n");
				append(sb, "\twindow.onresize=_resizeScroll;\n");
			}
			else
			{
				append(sb, "\tif( document.body.oldOnload == null ) document.body.oldOnload = document.body.onload;\n");
				append(sb, "\tdocument.body.onload = _resizeScroll;\n");
			}
			append(sb, "</script>\n");
		}

		// Input mode adds two report-wide functions: autoCalc for recalculating dependent cells,
		// called once with an empty cell name right away, and checkValid for validation.
		if (isInput)
		{
			append(sb, "<script language=javascript>\n");
			append(sb, "\tfunction " + name + "_autoCalc( cellName ) {\n");
			append(sb, InputUtils.createAutoCalcScript(this.cellset, name, inNS));
			append(sb, "\t}\n\n");
			append(sb, "\t" + name + "_autoCalc( '' );\n");

			append(sb, "\tfunction " + name + "_checkValid() {\n");
			append(sb, InputUtils.createCheckValidScript(this.cellset, name, inNS));
			append(sb, "\t}\n\n");
			append(sb, "</script>\n");
		}

		// Advanced only after the status functions and table handlers above have used the current
		// value.
		if (!isSub)
		{
			longtime++;
		}


		// In web mode the table has already been written to the response by append, so only the
		// license div is added here.
		if (httpContext != null)
		{
			httpContext.Response.Write(llCheckResult);
			httpContext.Response.Flush();
			return "";
		}
		else
			return sb.ToString() + llCheckResult;
	}

	/// <summary>
	/// Writes one table for the given inclusive row and column range. suffixName (empty,
	/// "_$_corner", "_$_top" or "_$_left") gives each region distinct ids for its table, style
	/// element and list box.
	/// </summary>
	private void generateHtml(string suffixName, int startRow, int endRow, int startCol, int endCol, StringBuilder sb)
	{

		HtmlCell cell = null;

		// The empty style element is the target for the IE addRule calls that register cell
		// classes.
		if (!isSub || isNP)
			append(sb, "<style id=\"" + name + suffixName + "_style\"></style>\n");

		// Sub-report names have the form parent_sub_r_c, so "report1_sub_3_4" becomes "report1".
		// Sub-reports without their own style element then add their rules to the parent's sheet.
		// A name that starts with "_sub_" is left whole, because ptr must be greater than 0.
		string nameOfParent = name;
		int ptr = nameOfParent.IndexOf("_sub_");
		if (ptr > 0)
			nameOfParent = name.Substring(0, ptr);

		append(sb, "<table id=\"" + name + suffixName + "\" cellSpacing=0 cellPadding=0");

		if (selectText)
			append(sb, " selectText=yes");

		if (!isSub)
		{
			append(sb, " onmouseout=\"" + name + longtime + "out()\"");
		}

		if (isInput)
		{
			// The client scripts receive counts without the property row and column 0.
			append(sb, " rowCount=" + (parser.RowCount - 1) + " cols=" + (parser.ColCount - 1));
			int submitCells = (int)parser.getPropertyValue(0, 0, PROP_SUBMIT_CELLS);
			append(sb, " submitCells=" + submitCells);
		}

		bool hasBackImage = false;

		// Only the main region can carry a background image, and never in scroll mode. The bytes
		// go into GraphPool under a fresh id, and the tick count makes each render's URL distinct.
		if (suffixName.Length == 0)
		{
			bool isBackground = (bool)parser.getPropertyValue(0, 0, PROP_IS_BACK);
			if (!isScroll && isBackground)
			{
				object backImg = parser.getPropertyValue(0, 0, PROP_BACK_IMAGE);
				if (backImg != null && backImg is sbyte[])
				{
					string graphId = GraphPool.createParamsId();
					GraphPool.put(graphId, (sbyte[]) backImg);
					append(sb, " background=\"" + appRoot + "/reportHandler.aspx?action=" + ACTION_IMAGE + "&graphId=" + graphId + "&time=" + DateTime.Now.Ticks + " no-repeat\"");
					hasBackImage = true;
				}
			}
		}

		cell = new HtmlCell(this.cellset, 0, 0, appmap, scale);

		// The table width is the sum of the row-0 merged widths over the range. Example: columns
		// of 80, 100 and 120 at scale 1 give width:300.
		int w;
		{
			w = 0;
			for (int col = startCol; col <= endCol; col++)
			{
				w += parser.getMergedWidth(0, col, false, scale);
			}
		}

		bool olapable = (bool)parser.getPropertyValue(0, 0, PROP_NS_DETAIL);
		if (isInput || isScroll)
			olapable = false;
		olapable = false;
		append(sb, " style=\"width:" + w);

		if (hasBackImage)
			append(sb, ";background-repeat:no-repeat");

		if (olapable)
			append(sb, ";border-collapse:collapse\">\n");
		else
			append(sb, ";table-layout:fixed;border-collapse:collapse\">\n");

		// Hidden columns get no col element. Each col takes its style from the column's row-0
		// cell.
		append(sb, "\t<colgroup>\n");

		for (int col = startCol; col <= endCol; col++)
		{
			if (!parser.isColVisible(col))
				continue;
			cell = new HtmlCell(this.cellset, 0, col, appmap, scale);
			append(sb, "\t\t<col style=\"" + cell.Style);

			if (hasBackImage)
				append(sb, ";background:none");

			append(sb, "\"></col>\n");
		}
		append(sb, "\t</colgroup>\n");

		// Tracks whether this region's shared list box has been created; it is per region because
		// the box name includes suffixName.
		bool bSetSelect = false; //是否已经生成了listbox的js
		string sDisp = "";
		// Cells whose data-window configs produce the same key reuse one query result, so the
		// database is hit once per distinct config in each region.
		Hashtable dddwTab = new Hashtable(); //每个同一个下拉数据窗口中相同的判断条件排序时，基于相同的下拉数据窗口，因此只用从报表数据源中获取一次数据即可，使用dddwTab来保存已生成的扩展数据

		Hashtable treeTab = new Hashtable(); //树表达式保存
		// Maps an uppercased cell name to the comma-joined ids of data-window cells that filter on
		// it; written as a filterCells property once the table is complete.
		Hashtable filterCells = new Hashtable();

		for (int row = startRow; row <= endRow; row++)
		{
			// Input mode keeps hidden rows but marks them display:none, so every row the table's
			// rowCount attribute counts is present. Display mode drops them.
			if (!isInput && !parser.isRowVisible(row))
				continue;
			cell = new HtmlCell(this.cellset, row, 0, appmap, scale);
			append(sb, "\t<tr ");
			if (olapable)
				append(sb, "id=\"" + name + "_row" + row + "\" ");
			append(sb, "height=" + parser.getRowHeight(row, scale) + " style=\"" + cell.Style);
			if (!parser.isRowVisible(row))
			{
				append(sb, ";display:none");
			}
			append(sb, "\">\n");


			for (int col = startCol; col <= endCol; col++)
			{

				// Runs even for cells that are skipped below, so report variables are published
				// for every region cell before its markup.
				addVar(sb, row, col, parser); //添加js变量

				int width = parser.getColWidth(col, scale);
				int height = parser.getRowHeight(row, scale);
				cell = new HtmlCell(this.cellset, row, col, appmap, scale);
				cell.HasBackImage = hasBackImage;

				//////////////////////
				string dataSetScript = "";
				string cellStyle = cell.Style;

				// Linear search for a class whose style text equals this cell's style. The first
				// match wins and its class is reused.
				object objClassName = "";
				bool lBlnFound = false;
				System.Collections.IEnumerator lIterator = styles.Keys.GetEnumerator();
				while (lIterator.MoveNext())
				{
					objClassName = lIterator.Current;
					Object object2 = styles[objClassName];
					if (cellStyle.Equals(object2))
					{
						lBlnFound = true;
						break;
					}
				}

				if (!lBlnFound)
				{
					// The class name comes from the first cell that used the style, e.g.
					// report1_5_3. It is emitted as a style block for non-IE and as an addRule on
					// the region's style sheet for IE.
					objClassName = name + "_" + row + "_" + col;
					styles[objClassName] = cellStyle;

					if (inNS)
					{
						append(sb, "\t\t<style> ." + objClassName + " { " + cellStyle + "}</style>\n");
					}
					else
					{
						append(sb, "\t\t<script language=javascript>" + nameOfParent + suffixName + "_style.styleSheet" + ".addRule( \"." + objClassName + "\", \"" + cellStyle + "\" );</script>\n");
					}
				}
				//////////////////////

				if (parser.isMerged(row, col))
				{
					if (parser.isMergedFirstCell(row, col))
					{
						append(sb, "\t\t<td");

						int cols = parser.getColSpan(row, col, false);
						int rows = parser.getRowSpan(row, col, false);
						// IE input tables use the span variant of getRowSpan with the flag set to
						// true, and non-IE input tables use the false variant. This keeps the
						// client's row indexing consistent with the rowCount and cols attributes.
						if (isInput && !inNS)
							rows = parser.getRowSpan(row, col, true);
						if (rows > 1)
						{
							append(sb, " rowSpan=" + rows);
							if (olapable)
								append(sb, " tempRowSpan=" + rows);
							// Height and width switch to the merged size so that fill-mode images
							// and graphs cover the whole merged area.
							height = parser.getMergedHeight(row, col, false, scale);

						}
						if (cols > 1)
						{
							append(sb, " colSpan=" + cols);
							width = parser.getMergedWidth(row, col, false, scale);
						}
					}
					else
					{
						continue;
					}
				}
				else
				{
					append(sb, "\t\t<td");
				}

				// A missing data type means plain text.
				object dataType = parser.getPropertyValue(row, col, PROP_DATA_TYPE);

				if (dataType == null)
				{
					dataType = CellPropertyDefine.CDT_TEXT;
				}

				int iDataType = int.Parse(dataType.ToString());

				int editStyle = EDIT_TEXT;
				string editConfig = "";

				// The spreadsheet-style cell name used in element ids, key/updatable lookups and
				// filter-cell references.
				string cell2 = ExcelNotation.toExcelNotation(row, col);

				string checkString = "";

				if (isInput)
				{
					// needFilter is an instance field, so it must be cleared per cell or a
					// previous data-window cell would leak into this one.
					needFilter = false;

					append(sb, " id=\"" + name + "_" + cell2 + "\"");
					editStyle = (int)this.cellset.getPropertyValue(row, col, PROP_EDIT_STYLE);

					editConfig = (string) parser.getPropertyValue(row, col, PROP_DISPLAY_CONFIG);
					if (editConfig == null)
						editConfig = "";

					if (editStyle == CellPropertyDefine.CES_LISTBOX)
					{
						// A list-box config may wrap its entries under the key "list"; a non-blank
						// value replaces the whole config.
						Segment seg = new Segment(editConfig);
						string list = seg.get_Renamed("list");
						if (list != null && list.Trim().Length > 0)
							editConfig = list;
					}

					string ds = "";


					if (editStyle == CellPropertyDefine.CES_DATAWIN)
					{
						Segment seg = new Segment(editConfig);
						string filterCellsStr = seg.get_Renamed("filter_cells");
						needFilter = filterCellsStr != null && filterCellsStr.Trim().Length > 0;

						ArgumentTokenizer tokenizer = new ArgumentTokenizer(filterCellsStr, ',');
						while (tokenizer.hasMoreTokens())
						{
							// Each named filter cell collects the ids of cells that depend on it.
							// Example: B3 and C3 both filter on A1 gives "report1_B3,report1_C3"
							// under "A1".
							string cellName = tokenizer.nextToken().ToUpper();
							Object obj = filterCells[cellName];
							if (obj == null)
								obj = name + "_" + cell2;
							else
								obj = obj + "," + name + "_" + cell2;
							filterCells[cellName] = obj;
						}

						string ddKey = toDddwKey(seg);
						DropDownDW ddw = (DropDownDW)dddwTab[ddKey];
						// A later cell with the same config points at the first cell through
						// "ref:" plus its id and reuses its list. Only the first such cell emits
						// the data-set script.
						if (ddw != null)
						{
							ds = "ref:" + name + "_" + ddw.cellName;
							editConfig = ddw.editConfig;
						}
						else
						{
							ddw = getDataWinEditConfig(editConfig, row, col, this.cellset, paramsId, name);
							editConfig = ddw.editConfig;
							ddw.cellName = cell2;
							dddwTab[ddKey] = ddw;
							if (needFilter)
								dataSetScript = ddw.dsScript;
						}

						if (needFilter)
						{
							append(sb, " dataSet=\"" + ddw.dsName + "\"");
							string filterExp = seg.get_Renamed("filter_exp");
							// The filter expression is turned into JavaScript: the equality
							// handled by replaceEqual, <> to !=, and/or to && and ||. Data-set
							// column names are lowercased to match the script's columns, and cell
							// references become DOM value reads.
							filterExp = InputUtils.replaceEqual(filterExp,0);
							filterExp = Sentence.replace(filterExp, "<>", "!=",2);
							filterExp = Sentence.replace(filterExp, " and ", " && ",3);
							filterExp = Sentence.replace(filterExp, " or ", " || ",3);
							ExpTransform et = new ExpTransform(filterExp, this.cellset);
							System.Collections.ArrayList parts = et.Parts;

							for (int i = 0; i < parts.Count; i++)
							{
								string part = (string)parts[i];
								if (("," + ddw.colNames + ",").IndexOf(part.ToLower()) < 0)
									continue;
								parts[i] = part.ToLower();
							}
							if (inNS)
							{
								et.replaceExcelNotation("_parseValue( document.getElementById( '" + name + "_[EXCELNOTATION]' ) )", "document.getElementById( '" + name + "_[EXCELNOTATION]' ).attributes.getNamedItem( 'value' ).value");
							}
							else
							{
								et.replaceExcelNotation("_parseValue( document.getElementById( '" + name + "_[EXCELNOTATION]' ) )", "document.getElementById( '" + name + "_[EXCELNOTATION]' ).value");
							}

							append(sb, " filterExp=\"" + et.ToString() + "\"");
						}
					}

					bool modifiable = (bool)this.cellset.getPropertyValue(row, col, PROP_MODIFY);
					if (iDataType == CellPropertyDefine.CDT_TEXT)
					{
						if (modifiable)
							append(sb, " modifiable=true");
						// These editors handle their own clicks, so the generic text editor must
						// not open for them.
						if (editStyle == CellPropertyDefine.CES_CHECKBOX || editStyle == CellPropertyDefine.CES_RADIO || editStyle == CellPropertyDefine.CES_CALENDAR || editStyle == CellPropertyDefine.CES_TREE || editStyle == CellPropertyDefine.CES_UPLOAD)
						{
							modifiable = false;
						}

						if (modifiable)
						{
							// A hidden prompt turns off the dropdown editor while the cell stays
							// writable.
							dataType = parser.getPropertyValue(row, col, PROP_HIDE_PROMPT);
							if (dataType != null && ((bool)dataType))
							{
								editStyle = EDIT_NONE;
							}

							append(sb, " writable=true");
							append(sb, " editStyle=\"" + editStyle + "\"");
							if (editStyle == EDIT_LIST || editStyle == EDIT_DATAWIN)
							{
								if (editConfig == null || editConfig.Trim().Length == 0)
								{
									editConfig = "";
								}
								// A literal list is attribute-encoded into editConfig. A filtered
								// data window gets an empty config because its rows come from the
								// data-set script. A shared window gets its "ref:" pointer.
								if (ds.Trim().Length == 0) //ds指向了另外的单元格
								{
									if (!needFilter)
										append(sb, " editConfig=\"" + HttpUtility.HtmlAttributeEncode(editConfig) + "\"");
									else
										append(sb, " editConfig=\"\"");
								}
								else
									append(sb, " editConfig=\"" + ds + "\"");
							}

							int inputType = (int)parser.getPropertyValue(row, col, PROP_INPUT_TYPE);
							append(sb, " inputDataType=\"" + inputType + "\"");
						}
						if (isKeyCell(cell2))
						{
							// The original value is kept so that the submit side can tell which
							// key the row had before editing.
							append(sb, " keyCell=true originValue='" + HttpUtility.HtmlEncode(cell.Value) + "'");
						}
						if (isUpdatableCell(cell2))
						{
							append(sb, " updatable=true");
						}

						string cellValue = HttpUtility.HtmlEncode(cell.Value);

						append(sb, " value='" + cellValue + "'");
						// The digits attribute is added only when the value parses as a number.
						// digits counts the characters after the first '.' of the format:
						// "#,##0.00" gives 8 - 5 - 1 = 2. A format starting with '.' gives 0.
						// Non-numeric values throw and are silently skipped.
						try
						{
							double.Parse(cell.Value);
							string inputDigit = (string)parser.getPropertyValue(row, col, PROP_FORMAT);
							if (inputDigit != null && inputDigit.Trim().Length > 0)
							{
								inputDigit = inputDigit.Trim();
								int digits = 0;
								int pos = inputDigit.IndexOf(".");
								if (pos > 0)
									digits = inputDigit.Length - pos - 1;
								append(sb, " digits=\"" + digits + "\"");
							}
						}
						catch (Exception)
						{
						}

						// A non-empty validity script becomes a per-cell function
						// name_row_col_dataValid, written after the td and referenced by the
						// dataValid attribute.
						checkString = InputUtils.createCheckValidScript(this.cellset, name, row, col, inNS);
						if (checkString.Length > 0)
						{
							append(sb, " dataValid=\"" + name + "_" + row + "_" + col + "_dataValid()\"");
						}

						if (editStyle == EDIT_CALENDAR)
						{
							if ((bool)parser.getPropertyValue(row, col, PROP_MODIFY))
							{
								Segment inCfgSegment = new Segment(editConfig);
								// The separator "无" stands for no separator. Value types map to
								// day, month and, for anything else, year.
								string separator = inCfgSegment.get_Renamed("separator");
								if (separator.Equals("无"))
									separator = "";

								string valueType = inCfgSegment.get_Renamed("valueType");
								if (valueType.Equals("年月日"))
									valueType = "day";
								else if (valueType.Equals("年月"))
									valueType = "month";
								else
									valueType = "year";

								append(sb, " editStyle=\"" + editStyle + "\"");
								if (inNS)
								{
									append(sb, " onclick=\"_hideEditor( event ); _fenterelCalendar().separator='" + separator + "'; _fenterelCalendar().type= '" + valueType + "';_showCalendar( event );_setRowColBackColor(this)\"");
								}
								else
								{
									append(sb, " onclick=\"_hideEditor(); _fenterelCalendar.separator='" + separator + "'; _fenterelCalendar.type= '" + valueType + "';_showCalendar();_setRowColBackColor(this)\"");
								}
							}
						}
						else if (editStyle == EDIT_TREE)
						{ //更改为编辑表达式方式之后，需要使用js动态创建树

							if ((bool)parser.getPropertyValue(row, col, PROP_MODIFY))
							{
								// Cells with identical tree configs share one tree div.
								// needCreateTree tells the post-td step whether to build the div
								// for this cell.
								string treeKey = toTreeKey(editConfig);
								sDisp = (string) treeTab[treeKey];
								if (sDisp == null)
								{
									sDisp = "tree_" + name + "" + row + "" + col; //树显示层
									treeTab[treeKey] = sDisp;
									needCreateTree = true;
								}
								else
									needCreateTree = false;

								append(sb, " editStyle=\"" + editStyle + "\"");
								if (inNS)
								{
									append(sb, " onclick=\"_hideEditor( event ); tree_show( this, '" + sDisp + "' );_setRowColBackColor(this)\"");
								}
								else
								{
									append(sb, " onclick=\"_hideEditor(); tree_show( this, '" + sDisp + "' );_setRowColBackColor(this)\"");
								}
							}
						}
					}
					else
					{
						modifiable = false;
					}

					if (editStyle == EDIT_UPLOAD)
					{
						append(sb, " onmousemove=\"_uploadPrompt( 'block', event )\" onmouseout=\"_uploadPrompt( 'none', event )\"");
						if (inNS)
						{
							append(sb, " onclick=\"_hideEditor( event )\"");
						}
						string prop = (string) parser.getPropertyValue(row, col, PROP_MODIFY_SETTING);
						if (prop == null || prop.Trim().Length == 0)
							prop = "";
						UpdateProp up = new UpdateProp(prop);
						string keyValue = "";
						string denotation = "";
						// Only the first update entry supplies the key value and target passed to
						// the upload dialog. A missing setting gives empty strings.
						if (up.UpdateCount > 0)
						{
							keyValue = up.getKeyValue(0);
							denotation = up.getUpdateValue(0);
						}

						string fileType = editConfig;
						if (fileType == null || fileType.Trim().Length == 0)
							fileType = "*.*";

						// The report name from the request is URL-, then JavaScript-, then
						// attribute-encoded, because it sits inside a JS string inside an HTML
						// attribute.
						append(sb, " ondblclick=\"_uploadFile( '" + appRoot + "/reportHandler.aspx?action=" + ACTION_UPLOAD + "&report=" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(httpContext.Request["report"]))) + "', document.getElementById( '" + name + suffixName + "' ), '" + prop + "', '" + keyValue + "', '" + denotation + "', '" + fileType + "' )\"");
					}
					else
					{
						// Modifiable cells open the editor on click. Others close any open editor,
						// except calendar and tree cells, which already have their own onclick.
						if (inNS)
						{
							if (modifiable)
							{
								append(sb, " onclick=\"_displayEditor( event )\"");
							}
							else if (editStyle != EDIT_CALENDAR && editStyle != EDIT_TREE)
							{
								append(sb, " onclick=\"_hideEditor( event )\"");
							}
						}
						else
						{
							if (modifiable)
							{
								append(sb, " onclick=\"_displayEditor()\"");
							}
							else if (editStyle != EDIT_CALENDAR && editStyle != EDIT_TREE)
							{
								append(sb, " onclick=\"_hideEditor()\"");
							}
						}
					}
				}

				string hideRows = null;
				if (olapable)
				{
					hideRows = (string) parser.getPropertyValue(row, col, PROP_HIDE_ROWS);
					if (hideRows != null && hideRows.Trim().Length > 0)
					{
						if (!parser.isMerged(row, col))
							hideRows = null;
						else
						{
							append(sb, " id=\"" + name + "_" + cell2 + "\"");
							append(sb, " hideRows=\"" + hideRows + "\"");
						}
					}
				}

				if (!isSub)
				{
					// NextDouble above 0.6 gives roughly 40% of the cells the hover handler that
					// shows the status-bar prompt.
					if (SupportClass.Random.NextDouble() > 0.6)
						append(sb, " onmouseover=\"" + name + longtime + "over()\"");
				}

				append(sb, " class=\"" + objClassName + "\"");

				if (!parser.isColVisible(col))
				{
					append(sb, " style=\"display:none\"");
				}

				{
					// A non-blank title property becomes the cell's tooltip, inserted as is.
					string title = (string) parser.getPropertyValue(row, col, PROP_TITLE);
					if (title != null && title.Trim().Length > 0)
					{
						append(sb, " title=\"" + title + "\"");
					}
				}
				append(sb, ">");


				if (cell.Visible)
				{

					if (olapable && hideRows != null && hideRows.Trim().Length > 0)
					{
						append(sb, "<img src=\"" + appRoot + "/reportHandler.aspx?action=" + ACTION_IMAGE + "&picFile=%2Fcom%2Ffenterel%2Freport%2Fview%2Fhtml%2Ffolded.gif\" onclick=\"_extendCell( document.getElementById( '" + name + "_" + cell2 + "' ) )\" style=\"cursor:hand;vertical-align:bottom\">");
						append(sb, "<img src=\"" + appRoot + "/reportHandler.aspx?action=" + ACTION_IMAGE + "&picFile=%2Fcom%2Ffenterel%2Freport%2Fview%2Fhtml%2Fextended.gif\" onclick=\"_foldCell( document.getElementById( '" + name + "_" + cell2 + "' ) )\" style=\"cursor:hand;vertical-align:bottom\">");
					}

					// The anchor wraps all cell content and is closed after the content branches.
					string link = cell.Link;
					if (link != null)
					{
						append(sb, "<a href=\"" + link + "\"");
						if (needLinkStyle)
							append(sb, " style=\"" + cell.LinkStyle + "\"");

						dataType = parser.getPropertyValue(row, col, PROP_HTML_TARGET);
						if (dataType != null && dataType.ToString().Trim().Length > 0)
						{

							append(sb, " target=\"" + dataType.ToString().Trim() + "\"");
						}
						append(sb, ">");
					}

					dataType = parser.getPropertyValue(row, col, PROP_REPEAT);
					// A repeat count above 1 sends text cells to the image branch below instead of
					// printing text.
					bool repeat = dataType != null && ((int)dataType) > 1;

					if (iDataType == CellPropertyDefine.CDT_TEXT && !repeat || iDataType == CellPropertyDefine.CDT_HTML)
					{ //增加html 数据类型设置，把SpreadSheet格式转换为html格式
						if (isInput)
						{
							switch (editStyle)
							{
								case EDIT_LIST:
								case EDIT_DATAWIN:
									// List and data-window cells show the display text mapped from
									// the stored real value.
									append(sb, HttpUtility.HtmlEncode(lookupDisplay(editConfig, cell.Value)));
									break;
								case EDIT_CHECKBOX:
									string cellv = cell.Value;

									if (editConfig == null || editConfig.Trim().Length == 0)
									{
										// A checkbox cell without a config aborts the whole render
										// with a row/column message.
										throw new Exception("第" + row + "行第" + col + "列的复选框编辑方式没有配置！");
									}
									Segment seg = new Segment(editConfig);
									string text = seg.get_Renamed("text");
									string align = seg.get_Renamed("align");
									string on = seg.get_Renamed("on");
									string off = seg.get_Renamed("off");

									StringBuilder checkBox = new StringBuilder();
									if (inNS)
									{
										// The click handler writes the on or off value into the
										// td's value, reruns autoCalc for this cell and marks the
										// report table as changed.
										checkBox.Append("<input type=checkbox onclick=\"_setRowColBackColor(this.parentNode);if( this.checked ) document.getElementById( '" + name + "_" + cell2 + "' ).attributes.getNamedItem( 'value' ).value = '" + on + "';" + "else document.getElementById( '" + name + "_" + cell2 + "' ).attributes.getNamedItem( 'value' ).value='" + off + "';" + name + "_autoCalc( '" + cell2 + "' );document.getElementById( '" + name + "' ).changed = true;\"");
									}
									else
									{
										checkBox.Append("<input type=checkbox onclick=\"_setRowColBackColor(this.parentElement);if( this.checked ) " + name + "_" + cell2 + ".value = '" + on + "';" + "else " + name + "_" + cell2 + ".value='" + off + "';" + name + "_autoCalc( '" + cell2 + "' );" + name + ".changed = true;\"");
									}
									if (cellv.Equals(on))
										checkBox.Append(" checked");

									bool modify = (bool)this.cellset.getPropertyValue(row, col, PROP_MODIFY);
									if (!modify)
										checkBox.Append(" disabled");
									checkBox.Append(">");
									if (text != null && text.Trim().Length > 0)
									{
										// Align "0" puts the label before the box; any other value
										// puts it after.
										if (align.Equals("0"))
											checkBox.Insert(0, text);
										else
											checkBox.Append(text);
									}
									append(sb, checkBox.ToString());
									break;
								case EDIT_PASSWORD:
									// Shows one asterisk per character of the cell text, so the
									// length stays visible but the content does not.
									string values = cell.getText();
									int length = values.Length;
									values = "";
									for (int j = 0;j < length;j++)
										values += "*";
									append(sb, values);
									break;
								default:
									string cellText = cell.getText();
									if (editStyle == EDIT_UPLOAD && cellText.Length == 0)
										cellText = "双击上载文件";
									append(sb, cellText);
									break;
							}
						}
						else
						{
							string cellText = cell.getText();
							// Display mode wraps the text in a no-wrap div so that it does not
							// break inside the fixed-layout cell.
							append(sb, "<div noWrap>" + cellText + "</div>");
						}
					}
					else if (iDataType == CellPropertyDefine.CDT_SUBREPORT)
					{
						object cValObj = parser.getPropertyValue(row, col, PROP_EXPRESSION);
						if (cValObj != null && cValObj is CellSet)
						{
							CellSet cs = (CellSet) cValObj;

							try
							{
								// The huge page size puts the whole sub-report on page 1. It
								// renders through a nested instance named parent_sub_row_col. In
								// web mode that instance writes to the response itself and returns
								// an empty string.
								PageBuilder cp = new PageBuilder(cs, 999999999, 999999999);
								CellSet cs1 = cp.getPage(1);
								HtmlReport fip = new HtmlReport(cs1, name + "_sub_" + row + "_" + col, appmap, httpContext);
								fip.IsSub = true;
								fip.Scale = scale;
								append(sb, fip.generateHtml());
							}
							catch (Exception)
							{
							}
						}
					}
					else if (iDataType == CellPropertyDefine.CDT_PIC_FILE)
					{
						object cValObj = parser.getPropertyValue(row, col, PROP_EXPRESSION);
						if (cValObj != null && cValObj is sbyte[])
						{
							// Image size follows the cell's display model; a 0 in either dimension
							// means nothing is drawn.
							int[] ret = calcGraphSize((sbyte[]) cValObj, row, col, width, height);
							int imgWidth = ret[0];
							int imgHeight = ret[1];
							if (imgWidth > 0 && imgHeight > 0)
							{
								string graphId = GraphPool.createParamsId();
								GraphPool.put(graphId, (sbyte[]) cValObj);
								append(sb, "<img src=\"" + appRoot + "/reportHandler.aspx?action=" + ACTION_IMAGE + "&graphId=" + graphId + "&time=" + DateTime.Now.Ticks + "\" width=" + imgWidth + " height=" + imgHeight + " border=no usemap=\"#" + graphId + "\" ismap>");
							}
						}
						else if (cValObj is string && cValObj.ToString().Trim().Length > 0)
						{
							string picFile = cValObj.ToString().Trim();
							// A string value is a file path; an unreadable file gives null and no
							// image.
							sbyte[] bs = getFileBytes(picFile, httpContext);
							if (bs != null)
							{
								int[] ret = calcGraphSize(bs, row, col, width, height);
								int imgWidth = ret[0];
								int imgHeight = ret[1];
								if (imgWidth > 0 && imgHeight > 0)
								{
									string graphId = GraphPool.createParamsId();
									GraphPool.put(graphId, bs);
									append(sb, "<img src=\"" + appRoot + "/reportHandler.aspx?action=" + ACTION_IMAGE + "&graphId=" + graphId + "&time=" + DateTime.Now.Ticks + "\" width=" + imgWidth + " height=" + imgHeight + " border=no usemap=\"#" + graphId + "\" ismap>");
								}
							}
						}
					}
					else if (iDataType == CellPropertyDefine.CDT_PIC_DB)
					{
						object cValObj = parser.getPropertyValue(row, col, PROP_EXPRESSION);
						if (cValObj != null && cValObj is sbyte[])
						{
							string graphId = GraphPool.createParamsId();
							GraphPool.put(graphId, (sbyte[]) cValObj);
							// Database images are always drawn at the cell's full width and
							// height.
							append(sb, "<img src=\"" + appRoot + "/reportHandler.aspx?action=" + ACTION_IMAGE + "&graphId=" + graphId + "&time=" + DateTime.Now.Ticks + "\" width=" + width + " height=" + height + " border=no usemap=\"#" + graphId + "\" ismap>");
							hasBackImage = true;
						}
					}
					else
					{
						object cValObj;
						// A null appRoot means file mode. Graphs and images are then written next
						// to the HTML file instead of being served from GraphPool.
						if (appRoot == null)
						{
							cValObj = parser.getPropertyValue(row, col, PROP_COLOR_GRAPH);
							if (cValObj == null || !(cValObj is sbyte[]))
								cValObj = parser.getPropertyValue(row, col, PROP_EXPRESSION);
							if (cValObj != null && cValObj is sbyte[])
							{
								try
								{

									if (picFileDir == null)
									{
										// Example: "c:\out\rep.html" becomes "c:/out/", and
										// htmlFileName becomes "rep.html". Images then go to
										// "c:/out/rep.html_files", and img src is the relative
										// "rep.html_files/rep.html_3_2.jpg".
										string path = StringUtils.replace(htmlFileName, "\\", "/");
										int i = path.LastIndexOf("/");
										if (i >= 0)
										{
											htmlFileName = path.Substring(i + 1);
											path = path.Substring(0, i + 1);
											picFileDir = new FileInfo(path + htmlFileName + "_files");
										}
										else
										{
											picFileDir = new FileInfo(htmlFileName + "_files");
										}

										if (!File.Exists(picFileDir.FullName) && !Directory.Exists(picFileDir.FullName))
										{
											Directory.CreateDirectory(picFileDir.FullName);
										}
									}

									string fileType = (string) parser.getPropertyValue(row, col, PROP_FORMAT);
									if (fileType == null)
										fileType = "jpg";
									fileType = fileType.ToLower();
									// Any format other than jpg, gif or png is written with a jpg
									// extension.
									if (!fileType.Equals("jpg") && !fileType.Equals("gif") && !fileType.Equals("png"))
										fileType = "jpg";

									string fName = htmlFileName + "_" + row + "_" + col + "." + fileType;
									FileInfo picFile = new FileInfo(picFileDir.FullName + "\\" + fName);
									FileStream fw = new FileStream(picFile.FullName, FileMode.Create);
									SupportClass.WriteOutput(fw, (sbyte[])cValObj);
									fw.Flush();
									fw.Close();
									int[] ret = parser.getImageWH(row, col, scale);
									int imgWidth = ret[0];
									int imgHeight = ret[1];
									append(sb, "<img src=\"" + htmlFileName + "_files/" + fName + "\" border=no width=" + imgWidth + " height=" + imgHeight + ">");
								}
								catch (Exception e)
								{
									throw e;
								}
							}
						}
						else
						{
							if (iDataType == CellPropertyDefine.CDT_GRAPH)
							{
								cValObj = parser.getPropertyValue(row, col, PROP_EXPRESSION);
								if (cValObj != null)
								{
									string graphId = GraphPool.createParamsId();
									GraphPool.put(graphId, (sbyte[]) cValObj);
									string fileType = (string) parser.getPropertyValue(row, col, PROP_FORMAT);
									if (fileType == null)
									{
										fileType = "jpg";
									}
									//图表或矩形背景色生成背景透明的png图片，IE6中必须采用滤镜才能显示透明背景
									if (fileType.ToUpper().Equals("png".ToUpper()) && isIE55(httpContext.Request))
									{
										append(sb, "<DIV STYLE=\"");
										append(sb, "width:" + width + "px;height:" + height + "px;");
										append(sb, "filter:progid:DXImageTransform.Microsoft.AlphaImageLoader(src='");
										append(sb, appRoot + "/reportHandler.aspx?action=" + ACTION_IMAGE + "&graphId=" + graphId + "&time=" + DateTime.Now.Ticks);
										append(sb, "', sizingMethod='image');\" ></DIV>");
									}
									else
									{
										append(sb, "<img src=\"" + appRoot + "/reportHandler.aspx?action=" + ACTION_IMAGE + "&graphId=" + graphId + "&time=" + DateTime.Now.Ticks + "\" width=" + width + " height=" + height + " border=no usemap=\"#" + graphId + "\" ismap>");
									}

									// The map text holds area elements for the graph. {APPMAP} is
									// replaced by the URL prefix so its links resolve against the
									// application.
									string mapString = (string) parser.getPropertyValue(row, col, PROP_COLOR_GRAPH);
									if (mapString != null)
									{
										mapString = Sentence.replace(mapString, "{APPMAP}", appRoot,19);
										append(sb, "<map name=\"" + graphId + "\">");
										append(sb, mapString);
										append(sb, "</map>");
									}
								}
							}
							else
							{
								cValObj = parser.getPropertyValue(row, col, PROP_COLOR_GRAPH);
								if (cValObj == null || !(cValObj is sbyte[]))
									cValObj = parser.getPropertyValue(row, col, PROP_EXPRESSION);
								if (cValObj is sbyte[])
								{
									string graphId = GraphPool.createParamsId();
									GraphPool.put(graphId, (sbyte[]) cValObj);
									int[] ret = parser.getImageWH(row, col, scale);
									int imgWidth = ret[0];
									int imgHeight = ret[1];
									// Fixed-size merged cells get an image one pixel shorter.
									if (!repeat && parser.isMerged(row, col))
									{
										int cellDispModel = (int)this.cellset.getPropertyValue(row, col, PROP_DESIGN_MODEL);
										if (cellDispModel == CellPropertyDefine.CAS_FIXED)
											imgHeight = imgHeight - 1;
									}

									append(sb, "<img src=\"" + appRoot + "/reportHandler.aspx?action=" + ACTION_IMAGE + "&graphId=" + graphId + "&time=" + DateTime.Now.Ticks + "\" width=" + imgWidth + " height=" + imgHeight + " border=no>");
								}
								else if (isInput && editStyle == EDIT_UPLOAD && (cValObj == null || cValObj.ToString().Length == 0) && iDataType == CellPropertyDefine.CDT_PIC_DB)
								{
									append(sb, "<img src=\"\" alt=\"双击上载图像\" width=" + width + " height=" + (height - 2) + " border=no>");
								}
							}
						}
					}
					if (link != null)
					{
						append(sb, "</a>");
					}
				}

				append(sb, "</td>\n");

				if (isInput)
				{
					if (editStyle == EDIT_LIST || editStyle == EDIT_DATAWIN)
					{
						// Each script is imported once per instance, but each region creates its
						// own list box, named by region, once.
						if (!selectJSImported)
						{
							string s = "select";
							if (inNS)
								s = "select4ns";
							append(sb, "<script language=javascript src=\"" + appRoot + "/reportHandler.aspx?action=" + ACTION_LOAD_JS + "&file=" + s + "\"></script>\n");
							selectJSImported = true;
						}
						if (!bSetSelect)
						{
							append(sb, "<script language=javascript>var " + name + suffixName + "_listBox = SS_write( \"<select style='width:10px'><option></option></select>\" );</script>\n");
							bSetSelect = true;
						}
						if (needFilter)
						{
							if (!filterJSImported)
							{
								append(sb, "<script language=javascript src=\"" + appRoot + "/reportHandler.aspx?action=" + ACTION_LOAD_JS + "&file=filter\"></script>\n");
								filterJSImported = true;
							}
							// Only the first cell of a shared data window carries the data-set
							// script; later cells use the same data-set name.
							if (dataSetScript != null && dataSetScript.Trim().Length > 0)
							{
								append(sb, "<script language=javascript>\n" + dataSetScript + "</script>\n");
							}
						}
					}
					if (editStyle == EDIT_CALENDAR && !calendarJSImported)
					{
						string s = "calendar";
						if (inNS)
							s = "calendar4ns";
						append(sb, "<script language=javascript src=\"" + appRoot + "/reportHandler.aspx?action=" + ACTION_LOAD_JS + "&file=" + s + "\"></script>\n");
						append(sb, "<script language=javascript>_createFenterelCalendar();</script>\n");
						calendarJSImported = true;
					}
					if (editStyle == EDIT_TREE)
					{
						if (!treeJSImported)
						{
							string s = "tree";
							if (inNS)
								s = "tree4ns";
							append(sb, "<script language=javascript src=\"" + appRoot + "/reportHandler.aspx?action=" + ACTION_LOAD_JS + "&file=" + s + "\"></script>\n");
							treeJSImported = true;
						}

						if (needCreateTree)
						{
							Hashtable treeParams = null;
							// Tree queries use the cached report parameters when a params id is
							// set; otherwise they get null.
							if (paramsId != null)
								treeParams = ParamsPool.getParams(paramsId);

							Tree tree = new Tree(editConfig, treeParams, httpContext.Request.ApplicationPath, sDisp);
							tree.InNS = inNS;
							append(sb, tree.generateHtml());
							// Adds this tree div's id to a comma list on document.body, so the
							// client can find every tree on the page.
							append(sb, "<script language=javascript>if( document.body.fenterelTrees ) document.body.fenterelTrees += ',' + '" + sDisp + "'; else document.body.fenterelTrees = '" + sDisp + "';</script>\n");
						}
					}

					// Defines the validity function that the td's dataValid attribute names.
					if (checkString.Length > 0)
					{
						append(sb, "<script language=javascript>\n");
						append(sb, "\tfunction " + name + "_" + row + "_" + col + "_dataValid() {\n");
						append(sb, checkString);
						append(sb, "\t}\n");
						append(sb, "</script>\n");
					}
				}
			}
			append(sb, "\t</tr>\n");
		}

		append(sb, "</table>");

		if (isInput)
		{
			append(sb, "<script language=javascript>\n");
			// The client script initialises editing and formats values only after the whole table
			// exists.
			append(sb, "\t_initInput( document.getElementById( '" + name + suffixName + "' ) );\n");
			append(sb, "\t_formatData( document.getElementById( '" + name + suffixName + "' ) );\n");

			System.Collections.IEnumerator lIterator = filterCells.Keys.GetEnumerator();
			while (lIterator.MoveNext())
			{
				string cellName = (string) lIterator.Current;
				append(sb, "\tdocument.getElementById( '" + name + "_" + cellName + "' ).filterCells = \"" + filterCells[cellName] + "\";\n");
			}
			append(sb, "</script>\n");
		}

		if (olapable)
		{
			string s = "olap";
			if (inNS)
				s = "olap4ns";
			append(sb, "<script language=javascript src=\"" + appRoot + "/reportHandler.aspx?action=" + ACTION_LOAD_JS + "&file=" + s + "\"></script>\n");
			append(sb, "<script language=javascript>_initDrill( document.getElementById( '" + name + "' ) );</script>\n");
		}
	}


	/// <summary>
	/// Publishes report variables to the current request. The first cell of a merge, or an unmerged
	/// cell, that has a variable name and text data type stores its trimmed expression in
	/// HttpContext.Items under that name. In file mode, or without a request, nothing is stored.
	/// </summary>
	private void addVar(StringBuilder sb, int row, int col, CellSetParser parser)
	{

		if (parser.isMerged(row, col))
		{
			if (!parser.isMergedFirstCell(row, col))
			{
				return;
			}
		}

		object value = parser.getPropertyValue(row, col, PROP_VARIABLE);

		if (value == null)
		{
			return;
		}

		string variableName = value.ToString().Trim();

		if (variableName.Length == 0)
		{
			return;
		}

		value = parser.getPropertyValue(row, col, PROP_DATA_TYPE);
		if (value != null && int.Parse(value.ToString()) != CellPropertyDefine.CDT_TEXT)
		{
			return;
		}

		value = parser.getPropertyValue(row, col, PROP_EXPRESSION);
		string variableValue = "";
		if (value != null)
		{
			variableValue = value.ToString().Trim();
		}

		if (httpContext != null && httpContext.Request != null)
		{
			httpContext.Items[variableName] = variableValue;
		}
	}

	/// <summary>
	/// Takes the text between "MSIE" and the next ';' as the version. For "Mozilla/4.0 (compatible;
	/// MSIE 6.0; Windows NT 5.1)" that is " 6.0", which trims to 6.0 and gives true. "MSIE" at
	/// index 0 or no ';' after it gives false.
	/// </summary>
	private bool isIE55(HttpRequest request)
	{

		if (request == null)
			return false;
		string userAgent = request.Headers["user-agent"];
		int pos = userAgent.IndexOf("MSIE");
		if (pos > 0)
		{
			int pos2 = userAgent.IndexOf(";",pos + 4);
			if (pos2 > 0)
			{
				double version = double.Parse(userAgent.Substring(pos + 4,pos2-(pos + 4)).Trim());
				return (version >= 5.5);
			}
		}
		return false;
	}
	private bool isKeyCell(string cell)
	{
		return keyCells.Contains(cell);
	}
	private bool isUpdatableCell(string cell)
	{
		return updatableCells.Contains(cell);
	}

	/// <summary>
	/// The config has the form "real,display;real,display". Example: "1,Male;2,Female" with value
	/// "2" returns "Female". Entries with a blank real value are skipped, and with no match the
	/// value itself is returned.
	/// </summary>
	private string lookupDisplay(string editConfig, string value)
	{

		if (editConfig == null)
			return value;

		ArgumentTokenizer pairs = new ArgumentTokenizer(editConfig, ';');
		while (pairs.hasMoreTokens())
		{

			ArgumentTokenizer pair = new ArgumentTokenizer(pairs.nextToken(), ',');

			string realValue = pair.nextToken();
			if (realValue == null || realValue.Trim().Length == 0)
				continue;
			realValue = realValue.Trim();

			if (realValue.Equals(value))
			{
				return pair.nextToken();
			}
		}

		return value;
	}

	/// <summary>
	/// Concatenates the config fields that decide the query result; a missing field adds nothing to
	/// the key.
	/// </summary>
	private string toDddwKey(Segment seg)
	{
		string key;
		key = seg.get_Renamed("tbl") + seg.get_Renamed("code") + seg.get_Renamed("disp") + seg.get_Renamed("where") + seg.get_Renamed("ds") + seg.get_Renamed("where_para_names") + seg.get_Renamed("where_para_types") + seg.get_Renamed("attach_fields");
		return key;
	}

	/// <summary>
	/// 生成列表框方式的配置文本
	/// 	必须返回真实值,并使用影象值显示
	/// </summary>
	public static DropDownDW getDataWinEditConfig(string cfg, int row, int col, CellSet cs, string paramsId, string name)
	{
		DropDownDW ddw = new DropDownDW();

		string retValue = "";
		Segment seg = new Segment(cfg);
		string table = seg.get_Renamed("tbl");
		if (table == null || table.Trim().Length == 0)
			throw new Exception("单元格" + ExcelNotation.toExcelNotation(row, col) + "的下拉数据窗口编辑配置错误，没有指定数据表！");

		string realValue = seg.get_Renamed("code");
		if (realValue == null || realValue.Trim().Length == 0)
			throw new Exception("单元格" + ExcelNotation.toExcelNotation(row, col) + "的下拉数据窗口编辑配置错误，没有指定真实值列！");

		string dispValue = seg.get_Renamed("disp");
		if (dispValue == null || dispValue.Trim().Length == 0)
			dispValue = realValue;

		string where = seg.get_Renamed("where");
		string lookupSql = "select distinct " + realValue + " from " + table;
		bool sqlIsComplete = false;

		if (where != null)
		{
			// A where value starting with "select " is a complete query. Its own where clause is
			// extracted, so the parameterised path still sees a non-empty condition.
			if (where.Trim().ToLower().StartsWith("select "))
			{
				sqlIsComplete = true;
				lookupSql = where;
				where = SQLParser.getClause(lookupSql, SQL_CLAUSE_WHERE);
			}
		}

		string sDsName = seg.get_Renamed("ds");

		string filterCells = seg.get_Renamed("filter_cells");
		bool needFilter = filterCells != null && filterCells.Trim().Length > 0;

		//List=张三,3023;李四,3028 表示下拉列表框编辑方式，真实值为3023,3028，影像值为张三，李四
		DBObject db = ReportCalculator.getDBObject(sDsName);

		System.Data.OleDb.OleDbConnection lConn = null;

		System.Data.OleDb.OleDbCommand lStmt = null;
		System.Data.OleDb.OleDbDataReader lRs = null;

		try
		{
			lConn = db.Connection;
			string dbEncode = db.DbEncode;
			bool isNeedTransSQLcode = db.SqlEncode;
			lStmt = SupportClass.TransactionManager.manager.CreateStatement(lConn);

			int dataType;
			if (!needFilter)
			{
				if (sqlIsComplete)
				{
					lStmt.CommandText = lookupSql;
					lRs = lStmt.ExecuteReader();
				}
				else
				{
					// "where 1=0" returns no rows but still gives the schema, which supplies the
					// provider type of the real-value column for the literal built later.
					lStmt.CommandText = lookupSql + " where 1=0";
					lRs = lStmt.ExecuteReader();
				}

				dataType = (int)lRs.GetSchemaTable().Rows[0]["ProviderType"];

				// Parameterised path: two data sets through the report engine, the distinct real
				// values and then real/display pairs. Each real value takes the display of its
				// first matching pair. Reals with no non-blank display are dropped.
				if (where != null && where.Trim().Length > 0)
				{
					if (!sqlIsComplete)
						lookupSql = lookupSql + " where " + where;

					string wheneParaNames = seg.get_Renamed("where_para_names");
					string whereParaTypes = seg.get_Renamed("where_para_types");

					DataSetConfig dsc = new DataSetConfig();
					dsc.SQL = lookupSql;
					dsc.SQLType = SQL_TYPE_SELECT;
					dsc.Name = "ds_dropDown";

					string[] args = new Section(wheneParaNames, true).toStringArray();
					int[] types = getIntArray(new Section(whereParaTypes, true).toStringArray());
					dsc.setSQLArguments(args, types);

					dsc.DataSourceName = sDsName;

					ReportDefine rd = new ReportDefine(cs);
					Env lEnv = new Env(rd);
					Hashtable lParams = null;

					// A params id whose cached parameters have expired aborts the query with a
					// message asking for the parameters again.
					if (paramsId != null && paramsId.Trim().Length > 0)
					{
						lParams = ParamsPool.getParams(paramsId);
						if (lParams == null)
						{
							throw new Exception("缓存的报表参数或报表宏因超时已被清除，请重新输入参数及宏!");
						}
					}
					ReportCalculator.putParamMacro2Env(rd, lParams, lEnv);

					if (sDsName == null || sDsName.Trim().Length == 0)
					{
						lEnv.setConnection(lConn, dbEncode, db.DbType);
					}
					else
						lEnv.setConnection(sDsName, lConn, dbEncode, db.DbType);
					lEnv.setNeedTransSQLcode(isNeedTransSQLcode);
					ExtCellSet lcs = new ExtCellSet(lEnv);
					Hashtable prop = new Hashtable();
					prop.Add("dsc", dsc);
					prop.Add("ecs", lcs);

					SQLDataSetFactory factory = new SQLDataSetFactory();
					factory.Properties = prop;
					com.fenterel.report.dataset.DataSet ds = factory.getDataSet(lEnv);
					// The second query keeps the same where clause and parameters but selects both
					// columns; for a complete SQL the same query is run again.
					if (!sqlIsComplete)
						lookupSql = "select " + realValue + ", " + dispValue + " from " + table + " where " + where;

					dsc.SQL = lookupSql;

					com.fenterel.report.dataset.DataSet lkds = factory.getDataSet(lEnv);

					int allRow = ds.AllRowCount;
					for (int i = 1; i <= allRow; i++)
					{
						object key = ds.getData(i, 1); //1表示真实值
						if (key == null)
							continue;
						string realKey = key.ToString().Trim();
						if (realKey.Length == 0)
							continue;

						string dispKey = "";
						for (int j = 1; j <= lkds.AllRowCount; j++)
						{
							key = lkds.getData(j, 1); //1表示真实值
							if (key == null)
								continue;
							if (key.ToString().Trim().Equals(realKey))
							{
								Object obj = lkds.getData(j, 2);
								if (obj == null)
									continue;
								dispKey = obj.ToString().Trim();
								break;
							}
						}

						if (dispKey.Length == 0)
							continue;

						if (retValue.Length > 0)
							retValue += ";";

						retValue += realKey + "," + dispKey;
					}
				}
				else
				{
					// Complete SQL without parameters: column 0 is the real value and column 1 the
					// display. Rows with a blank display are skipped.
					if (sqlIsComplete)
					{
						//sql编码
						if (isNeedTransSQLcode)
						{
							// When the data source needs it, the SQL text is re-encoded from GBK
							// into the database encoding, and every result string is converted
							// back.
							lookupSql = System.Text.Encoding.GetEncoding(dbEncode).GetString(SupportClass.ToByteArray(SupportClass.ToSByteArray(System.Text.Encoding.GetEncoding("GBK").GetBytes(lookupSql))));
						}
						if (lRs != null)
							lRs.Close();
						lStmt.CommandText = lookupSql;
						System.Data.OleDb.OleDbDataReader oDataR = lStmt.ExecuteReader();
						while (oDataR.Read())
						{
							string realKey = System.Convert.ToString(oDataR[0]);
							if (realKey == null)
								continue;
							realKey = System.Text.Encoding.GetEncoding("GBK").GetString(SupportClass.ToByteArray(SupportClass.ToSByteArray(System.Text.Encoding.GetEncoding(dbEncode).GetBytes(realKey.Trim()))));
							string dispKey = System.Convert.ToString(oDataR[1]);
							if (dispKey == null || dispKey.Trim().Length == 0)
								continue;

							dispKey = System.Text.Encoding.GetEncoding("GBK").GetString(SupportClass.ToByteArray(SupportClass.ToSByteArray(System.Text.Encoding.GetEncoding(dbEncode).GetBytes(dispKey.Trim()))));

							if (retValue.Length > 0)
								retValue += ";";

							retValue += realKey + "," + dispKey;
						}
						if (oDataR != null)
							oDataR.Close();
					}
					else
					{
						//sql编码
						if (isNeedTransSQLcode)
						{
							lookupSql = System.Text.Encoding.GetEncoding(dbEncode).GetString(SupportClass.ToByteArray(SupportClass.ToSByteArray(System.Text.Encoding.GetEncoding("GBK").GetBytes(lookupSql))));
						}
						System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();

						System.Data.OleDb.OleDbDataReader oDataR = null;

						// Reads all distinct real values first, then runs one display query per
						// value, with the real value typed as a literal by DBTypes from the probed
						// column type.
						ArrayList values = new ArrayList();
						try
						{
							cmd.Connection = lConn;
							cmd.CommandText = lookupSql;
							oDataR = cmd.ExecuteReader();
							while (oDataR.Read())
							{
								string realKey = System.Convert.ToString(oDataR[0]);
								if (realKey == null)
									continue;
								realKey = System.Text.Encoding.GetEncoding("GBK").GetString(SupportClass.ToByteArray(SupportClass.ToSByteArray(System.Text.Encoding.GetEncoding(dbEncode).GetBytes(realKey.Trim()))));
								values.Add(realKey);
							}
						}
						catch (Exception err)
						{
							throw new Exception(err.Message, err);
						}
						finally
						{
							if (oDataR != null)
								oDataR.Close();
							if (cmd != null)
								cmd.Dispose();
						}

						for (int i = 0; i < values.Count; i++)
						{
							string realKey = (string)values[i];
							string sqls = "select " + dispValue + " from " + table + " where " + realValue + " = " + DBTypes.getDBConst(db.DbType, realKey, dataType);
							//sql编码
							if (isNeedTransSQLcode)
							{
								sqls = System.Text.Encoding.GetEncoding(dbEncode).GetString(SupportClass.ToByteArray(SupportClass.ToSByteArray(System.Text.Encoding.GetEncoding("GBK").GetBytes(sqls))));
							}
							if (lRs != null)
								lRs.Close();
							lStmt.CommandText = sqls;
							lRs = lStmt.ExecuteReader();

							// Real values without a matching row or with a blank display are left
							// out of the list.
							if (!lRs.Read())
							{
								continue;
							}

							string dispKey = System.Convert.ToString(lRs[0]);
							if (dispKey == null || dispKey.Trim().Length == 0)
								continue;

							dispKey = System.Text.Encoding.GetEncoding("GBK").GetString(SupportClass.ToByteArray(SupportClass.ToSByteArray(System.Text.Encoding.GetEncoding(dbEncode).GetBytes(dispKey.Trim()))));

							if (retValue.Length > 0)
								retValue += ";";

							retValue += realKey + "," + dispKey;
						}
					}
				}
			}
			else
			{ //需要处理过滤条件
				string checkSql = "";
				// For a table-based config, the probe selects the real, display and any
				// attach_fields columns; their names and types describe the client data set.
				if (!sqlIsComplete)
				{
					string otherFields = seg.get_Renamed("attach_fields");
					checkSql = realValue + "," + dispValue;
					if (otherFields != null && otherFields.Trim().Length > 0)
						checkSql = checkSql + "," + otherFields;
					lookupSql = "select distinct " + checkSql + " from " + table + " where 1=0";
				}

				lStmt.CommandText = lookupSql;
				DataTable schemaTable = lStmt.ExecuteReader().GetSchemaTable();

				string colTypes = "";
				string colNames = "";
				for (int c = 1; c <= schemaTable.Rows.Count; c++)
				{
					dataType = (int)schemaTable.Rows[c - 1]["ProviderType"];
					if (colTypes.Length > 0)
					{
						colTypes += ",";
						colNames += ",";
					}
					// Client column types are "2" for numeric provider types and "1" for
					// everything else.
					colTypes += toFilterColType(dataType);
					colNames += System.Convert.ToString(schemaTable.Rows[c - 1]["ColumnName"]).ToLower();
				}
				// The data-set variable name is the report name plus "_ds", the row and the
				// column, e.g. report1_ds35 for row 3, column 5.
				ddw.dsName = name + "_ds" + row + col;
				string script = "var " + ddw.dsName + " = new _rqDataSet( '" + realValue.ToLower() + "', '" + dispValue.ToLower() + "' );\n";
				script += ddw.dsName + ".setColNames( '" + colNames + "' );\n";
				script += ddw.dsName + ".setColTypes( '" + colTypes + "' );\n";
				ddw.colNames = colNames;

				if (!sqlIsComplete)
					lookupSql = "select distinct " + checkSql + " from " + table;
				DataSetConfig dsc = new DataSetConfig();
				if (where != null && where.Trim().Length > 0)
				{
					if (!sqlIsComplete)
						lookupSql = lookupSql + " where " + where;

					string wheneParaNames = seg.get_Renamed("where_para_names");
					string whereParaTypes = seg.get_Renamed("where_para_types");
					string[] wheneParas = new Section(wheneParaNames, true).toStringArray();
					int[] whereTypes = getIntArray(new Section(whereParaTypes, true).toStringArray());
					dsc.setSQLArguments(wheneParas, whereTypes);
				}

				dsc.SQL = lookupSql;
				dsc.SQLType = SQL_TYPE_SELECT;
				dsc.Name = "ds_dropDown";
				dsc.DataSourceName = sDsName;

				ReportDefine rd = new ReportDefine(cs);
				Env lEnv = new Env(rd);
				Hashtable lParams = null;

				if (paramsId != null && paramsId.Trim().Length > 0)
				{
					lParams = ParamsPool.getParams(paramsId);
					if (lParams == null)
					{
						throw new Exception("缓存的报表参数或报表宏因超时已被清除，请重新输入参数及宏!");
					}
				}
				ReportCalculator.putParamMacro2Env(rd, lParams, lEnv);

				if (sDsName == null || sDsName.Trim().Length == 0)
				{
					lEnv.setConnection(lConn, dbEncode, db.DbType);
				}
				else
					lEnv.setConnection(sDsName, lConn, dbEncode, db.DbType);
				lEnv.setNeedTransSQLcode(isNeedTransSQLcode);

				ExtCellSet lcs = new ExtCellSet(lEnv);
				Hashtable prop = new Hashtable();
				prop.Add("dsc", dsc);
				prop.Add("ecs", lcs);

				SQLDataSetFactory factory = new SQLDataSetFactory();
				factory.Properties = prop;
				com.fenterel.report.dataset.DataSet ds = factory.getDataSet(lEnv);

				int allRow = ds.AllRowCount;
				for (int i = 1; i <= allRow; i++)
				{
					Object obj = ds.getData(i, 1); //1表示真实值
					if (obj == null)
						continue;
					string realKey = obj.ToString().Trim();
					if (realKey.Length == 0)
						continue;
					Object objDisp = ds.getData(i, 2); //2表示显示值
					string dispKey = "";
					if (objDisp != null)
					{
						dispKey = objDisp.ToString();
					}
					if (retValue.Length > 0)
						retValue += ";";

					retValue += realKey + "," + dispKey;
					// Each client row is the tab-joined real, display and attach values, encoded
					// as a JavaScript string literal.
					string check = realKey + "\t" + dispKey;
					for (int j = 3; j <= ds.ColumnCount; j++)
					{
						Object objTemp = ds.getData(i, j);
						string stemp = "";
						if (objTemp != null)
						{
							stemp = objTemp.ToString();
						}
						check += "\t" + stemp;
					}
					script += ddw.dsName + ".appendData( '" + HttpUtility.JavaScriptStringEncode(check) + "' );\n";
				}
				ddw.dsScript = script;
			}
		}
		finally
		{
			// Closes the connection, the command and the last reader. A failure while closing
			// replaces any earlier exception.
			try
			{
				if (lConn != null && lConn.State != System.Data.ConnectionState.Closed)
					lConn.Close();
				if (lStmt != null)
					lStmt.Dispose();
				if (lRs != null)
					lRs.Close();
			}
			catch (Exception err)
			{
				throw err;
			}
		}
		ddw.editConfig = retValue;
		return ddw;
	}

	/// <summary>
	/// Maps an OleDb provider type code to the client filter's column type: "2" for numeric, "1"
	/// for all others.
	/// </summary>
	private static string toFilterColType(int type)
	{
		switch (type)
		{

			case (int)System.Data.OleDb.OleDbType.SmallInt:
			case (int)System.Data.OleDb.OleDbType.Integer:
			case (int)System.Data.OleDb.OleDbType.Single:
			case (int)System.Data.OleDb.OleDbType.Double:
			case (int)System.Data.OleDb.OleDbType.Decimal:
			case (int)System.Data.OleDb.OleDbType.TinyInt:
			case (int)System.Data.OleDb.OleDbType.BigInt:
			case (int)System.Data.OleDb.OleDbType.Numeric:
				return "2";
			default:
				return "1";

		}
	}

	/// <summary>
	/// Parses each string as an int; any non-numeric entry throws FormatException.
	/// </summary>
	public static int[] getIntArray(string[] sa)
	{
		int[] values = new int[sa.Length];
		for (int i = 0; i < sa.Length; i++)
		{
			values[i] = int.Parse(sa[i]);
		}
		return values;
	}

	/// <summary>
	/// All markup goes through here. With a context it streams to the response and the builder
	/// stays empty, which is why generateHtml returns "" in web mode.
	/// </summary>
	private void append(StringBuilder sb, string s)
	{
		if (httpContext == null)
			sb.Append(s);
		else
			httpContext.Response.Write(s);
	}

	/// <summary>
	/// Key made of the tree's name, size and options, then the ds, table, code, disp and where
	/// fields of each of the count nodes, 0 to count-1. A missing or non-numeric count throws.
	/// </summary>
	private string toTreeKey(string cfg)
	{
		string key = "";
		Segment seg = new Segment(cfg);
		key = seg.get_Renamed("name") + seg.get_Renamed("w") + seg.get_Renamed("h") + seg.get_Renamed("loop") + seg.get_Renamed("leafonly");
		int nodeCount = int.Parse(seg.get_Renamed("count"));
		key += nodeCount;
		for (int i = 0; i < nodeCount; i++)
		{
			key += seg.get_Renamed("ds" + i);
			key += seg.get_Renamed("table" + i);
			key += seg.get_Renamed("code" + i);
			key += seg.get_Renamed("disp" + i);
			key += seg.get_Renamed("where" + i);
		}
		return key;
	}

	/// <summary>
	/// 当报表同时设置标题、表头左侧列、表尾时，按Excel方式的报表切割左侧列时，左列跨过了标题、表头右侧，左列切割时，需切割标题和表头右侧的跨列。但是当
	/// 表格区开始位置是数据区时，标题、表头、表尾都不可能是数据区，绝对不会出现这种情况。
	/// 而当标题区与表头区紧相连时，则表头与标题合起来考虑，继续进行以下切分。
	/// </summary>
	private void processLeftHeaderCut(com.fenterel.report.cellset.Field title, com.fenterel.report.cellset.Field topHeader, com.fenterel.report.cellset.Field leftHeader, com.fenterel.report.cellset.Field footer)
	{

		// Passed into process1 and returned from it, so the cell set is copied at most once, even
		// when both the header band and the footer band need cutting.
		bool cloned = false; //只在必要时拷贝新报表，因为报表生成后，格式就不会再变了，在使用一个报表生成多个报表时将提高效率

		if (leftHeader == null)
			return;

		int startCut = leftHeader.StartColumn; //切割起始列
		int endCut = leftHeader.EndColumn; //切割结束列

		if (title != null || topHeader != null)
		{
			int start = 0;
			int end = -1;
			if (title != null && topHeader != null)
			{
				start = title.StartRow;
				end = topHeader.EndRow;
			}
			else if (title != null)
			{
				start = title.StartRow;
				end = title.EndRow;
			}
			else
			{
				start = topHeader.StartRow;
				end = topHeader.EndRow;
			}
			cloned = process1(start, end, startCut, endCut, cloned);
		}

		if (footer != null)
		{
			process1(footer.StartRow, footer.EndRow, startCut, endCut, cloned);
		}
	}

	/// <summary>
	/// Splits every merge that starts in the band inside the left-header columns and extends past
	/// endCol. Example: a merge over rows 1–2, columns 1–4 with endCol 2 gives refs "1,1-2,2" for
	/// columns 1–2, which lose their value, and "1,3-2,4" for columns 3–4, which receive the value.
	/// </summary>
	private bool process1(int startRow, int endRow, int startCol, int endCol, bool cloned)
	{

		CellSetOperator op = new CellSetOperator(this.cellset);

		for (int r = startRow; r <= endRow; r++)
		{
			for (int c = startCol; c <= endCol; c++)
			{
				if (parser.isMergedFirstCell(r, c))
				{
					int startRowCut = parser.getMergedStartRow(r, c); //跨单元格起始行、起始列、结束行、结束列
					int endRowCut = parser.getMergedEndRow(r, c);
					int startColCut = parser.getMergedStartCol(r, c);
					int endColCut = parser.getMergedEndCol(r, c);
					if (startColCut <= endCol && endColCut > endCol)
					{ //报表内容源，非计算报表，单元格值对象是String类型
						CellSet newCellSet;
						// The first cut copies every row into a new CellSet of the same size and
						// rebinds the parser, so the caller's cell set is not changed.
						if (!cloned)
						{
							newCellSet = new CellSet(this.cellset.Row, this.cellset.Column);
							for (int tempI = 0;tempI < this.cellset.Row;tempI++)
								op.copyRowTo(tempI, newCellSet, tempI, false);
							this.cellset = newCellSet;
							parser = new CellSetParser(this.cellset);
							cloned = true;
						}
						for (int i = startRowCut; i <= endRowCut; i++)
						{
							for (int j = startColCut; j <= endColCut; j++)
							{
								if (i == startRowCut && j == startColCut)
									continue; //跳过第一个单元格
								// Each covered cell gets its own cloned cell, which breaks the
								// merge into separate cells that can carry the references below.
								this.cellset.setCell(i, j, this.cellset.cloneCell(i, j));
							}
						}

						object cellValue = this.parser.getPropertyValue(startRowCut, startColCut, PROP_EXPRESSION);
						string firstCut = startRowCut + "," + startColCut + "-" + endRowCut + "," + endCol;
						string secondCut = startRowCut + "," + (endCol + 1) + "-" + endRowCut + "," + endColCut;
						for (int i = startRowCut; i <= endRowCut; i++)
						{
							for (int j = startColCut; j <= endCol; j++)
							{
								this.cellset.removePropertyValue(i, j, PROP_EXPRESSION);
								this.cellset.removePropertyValue(i, j, PROP_COLOR_GRAPH);
								this.cellset.setPropertyValue(i, j, PROP_EXPRESSION_REF, firstCut);
							}
							for (int j = endCol + 1; j <= endColCut; j++)
							{
								this.cellset.setPropertyValue(i, j, PROP_EXPRESSION, cellValue);
								this.cellset.setPropertyValue(i, j, PROP_EXPRESSION_REF, secondCut);
							}

						}
					}
				}
			}
		}
		return cloned;
	}


	//此操作是为了保证没有破解license的用户不受license保护限制而特意配合出信息条

	internal static string processLicenseInfo(string info)
	{
		string prompt = "<span style=\"display:none\">" + longtime + "</span>";
		string retStr = "";
		for (int i = 0; i < info.Length; i++)
		{
			retStr = retStr + info.Substring(i, (i + 1) - (i));
			if (i < info.Length - 1)
				retStr = retStr + prompt;
		}
		return retStr;
	}

	/// <summary>
	/// Returns the license text to show, or "" when nothing is to be shown. Every 200th call also
	/// checks the host IP and bind code for the enterprise version and the operating system for the
	/// report2 part, and throws LicenseException on a mismatch.
	/// </summary>
	public static string checkLLObject(ExtCellSet llo)
	{ //用于检查从iReport中收集的license信息，判断主机IP是否相符
		//这些检查是为了防止对类的替换而做的
		bindCodeCount++;

		if (bindCodeCount % 200 == 0)
		{
			if (llo.Version == LL_VERSION_ENTERPRISE)
			{
				string ip = "127.0.0.1";
				try
				{
					// If host lookup fails, the IP check runs with the loopback address.
					ip = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName()).AddressList[0].ToString();
				}
				catch (Exception)
				{
				}
				if (!llo.checkIP(ip))
				{
					throw new LicenseException("服务器IP地址" + ip + "与License文件中授权的IP地址不符！");
				}

				string bindStr = llo.Property;
				if (bindStr != null && bindStr.Trim().Length > 0)
				{
					string bindCode = System.Convert.ToString(ExtCell.getBindCode());
					// The property may hold either form of the bind code; it fails only when
					// neither is found.
					if (bindStr.IndexOf(bindCode) < 0)
					{
						string bindCode2 = System.Convert.ToString(ExtCell.getBindCode(true));
						if (bindStr.IndexOf(bindCode2) < 0)
						{
							throw new LicenseException("服务器特征码" + bindCode + "和" + bindCode2 + "都与License文件中授权的特征码" + bindStr + "不一致！");
						}
					}
				}
			}
			if (llo.Part == LL_PART_REPORT2)
			{ //专业版
				string os = llo.OSName;
				string currentOS = System.Environment.GetEnvironmentVariable("OS").ToLower();
				// "other" allows any OS whose OS variable contains neither windows nor linux. Any
				// other value must appear in the lowercased OS variable.
				if (os.ToUpper().Equals("other".ToUpper()))
				{
					if (currentOS.IndexOf("windows") >= 0 || currentOS.IndexOf("linux") >= 0)
					{
						throw new LicenseException("您现在的报表授权只能在非Windows和非Linux的操作系统中运行!");
					}
				}
				else
				{
					if (currentOS.IndexOf(os.ToLower()) < 0)
					{
						throw new LicenseException("您现在的报表授权只能在" + os + "操作系统中运行!");
					}
				}
			}
		}

		long iTime = llo.ExpirationTime;
		// Ticks are 100 ns units, so dividing by 10000 gives milliseconds, the unit ExpirationTime
		// is compared in here.
		long iCurrentTime = (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
		// Integer division truncates toward zero. 3.5 days left gives 3, and half a day past
		// expiry also gives 0, so both fall in the 0–6 warning window.
		long tt = (iTime - iCurrentTime) / (24 * 3600 * 1000);
		if (tt < 7 && tt > -1)
			return "报表系统授权将在" + tt + "天内过期，请重新申请授权";
		if (llo.Version == LL_VERSION_LICENSE3)
			return llo.Prompt;
		else if (llo.Version == LL_VERSION_LICENSE || llo.Version == LL_VERSION_CLUSTER)
		{
			return llo.Prompt;
		}

		return "";
	}

	/// <summary>
	/// Paths containing ':' are taken as absolute, and any error returns null. Other paths are
	/// taken relative to the application base directory, and open errors propagate to the caller.
	/// </summary>
	private static sbyte[] getFileBytes(string picFile, HttpContext httpContext)
	{
		if (picFile.IndexOf(":")>=0)
		{ //表明为全文件名
			try
			{
				System.IO.Stream fis = new System.IO.FileStream(picFile,System.IO.FileMode.Open,System.IO.FileAccess.Read);
				if (fis == null)
				{
					Logger.info("相对于应用根目录的图片文件\"" + picFile + "\"不存在！");
					return null;
				}
				sbyte[] barr = PagerUtils.getStreamBytes(fis);
				return barr;
			}
			catch (Exception)
			{
				return null;
			}
		}
		else
		{
			string root = System.AppDomain.CurrentDomain.BaseDirectory;
			picFile = root + picFile;
			System.IO.Stream fis = new System.IO.FileStream(picFile,System.IO.FileMode.Open,System.IO.FileAccess.Read);
			if (fis == null)
			{
				Logger.info("相对于应用根目录的图片文件\"" + picFile + "\"不存在！");
				return null;
			}
			sbyte[] barr = PagerUtils.getStreamBytes(fis);
			return barr;
		}
	}

	/// <summary>
	/// 计算报表Web方式下单元格大小
	/// </summary> 
	/// <param name="obj">获取文件大小的文件的字节数组</param>
	/// <param name="row">要计算单元格的行</param>
	/// <param name="col">要计算单元格的列</param>
	/// <param name="width">单元格的宽度(单位：1/96英寸)</param>
	/// <param name="height">单元格的高度(单位：1/96英寸)</param>
	/// <returns></returns>
	private int[] calcGraphSize(sbyte[] obj, int row, int col, int width, int height)
	{
		int[] result = new int[2];
		int extendView = (int)parser.getPropertyValue(row, col, PROP_DESIGN_MODEL);
		if (extendView.Equals(CellPropertyDefine.CAS_SHRINK))
		{ //收缩至空白
			return result;
		}
		else if (extendView.Equals(CellPropertyDefine.CAS_FILL))
		{ //铺满
			result[0] = width;
			result[1] = height;
			return result;
		}
		int[] imageSize = getGraphSize(obj);
		if (extendView.Equals(CellPropertyDefine.CAS_EXTEND))
		{ //铺展到空白
			return imageSize;
		}
		int picWidth = imageSize[0];
		int picHeight = imageSize[1];
		if (picHeight <= height && picWidth <= width)
		{
			return imageSize;
		}

		// Compares the aspect ratios by cross-multiplying. Example: a 200×100 image in a 100×100
		// cell gives 20000 > 10000, so the width is 100 and the height is 10000/200 = 50.
		int temp_width = picWidth * height;
		int temp_height = picHeight * width;
		if (temp_width > temp_height)
		{
			result[0] = width;
			result[1] = temp_height / picWidth;
		}
		else
		{
			result[0] = temp_width / picHeight;
			result[1] = height;
		}
		return result;
	}

	/// 获取图片的大小，从png，gif，jpeg图片中获取
	/// @param image 表示图片的文件数组
	/// @return int[];
	private static int[] getGraphSize(sbyte[] image)
	{
		int[] size = new int[2];
		int[] flag = new int[3];
		byte[] buf = SupportClass.ToByteArray(image);
		flag[0] = buf[0];
		flag[1] = buf[1];
		flag[2] = buf[2];
		// is PNG?
		int a;
		int b;
		if (flag[0] == 137 && flag[1] == 80 && flag[2] == 78)
		{
			// PNG stores the dimensions big-endian; GIF stores them little-endian.
			a = buf[18];
			b = buf[19];
			size[0] = (a << 8) + b;
			a = buf[22];
			b = buf[23];
			size[1] = (a << 8) + b;
		}
		// is GIF?
		else if (flag[0] == 71 && flag[1] == 73 && flag[2] == 70)
		{
			a = buf[6];
			b = buf[7];
			size[0] = (b << 8) + a;
			a = buf[8];
			b = buf[9];
			size[1] = (b << 8) + a;
		}
		// is JPEG?
		else if (flag[0] == 255 && flag[1] == 216 && flag[2] == 255)
		{
			int offset = 3;
			int n;
			// JPEG: skips 0xFF fill bytes and stops on a marker between 0xC0 and 0xC3. Any other
			// segment is skipped by its two-byte length, which includes the length bytes
			// themselves.
			while (true)
			{
				while ((n = buf[offset++]) == 0xff && offset < buf.Length);
				if (n > 0xbf && n < 0xc4)
				{ //  0xbf<n<0xc4 是图片的宽度
					break;
				}
				n = (buf[offset++] << 8) + buf[offset++];
				offset += n - 2;
			}
			// Skips the segment length and one more byte. Height comes before width in this
			// segment.
			offset += 3;
			a = buf[offset++];
			b = buf[offset++];
			size[1] = (a << 8) + b;
			a = buf[offset++];
			b = buf[offset++];
			size[0] = (a << 8) + b;
		}
		return size;
	}

	/// <summary>
	/// Result of getDataWinEditConfig. editConfig holds the list, dsName, dsScript and colNames are
	/// set only for filtered windows, and the caller sets cellName so later identical cells can
	/// point to the first one.
	/// </summary>
	public class DropDownDW
	{
		public string editConfig;
		public string dsName;
		public string dsScript;
		public string cellName;
		public string colNames;
	}
	}
}
