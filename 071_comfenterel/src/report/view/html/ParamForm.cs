/*
 * Turns an input-type cell set into an HTML parameter form. The constructor accepts only a cell
 * set whose cell (0,0) has report type CRT_INPUT. generateHtml walks the body rows and columns and
 * writes one td per cell, skipping cells hidden inside a merge. For parameter cells it adds a
 * control chosen by edit type, taking the value from the cached parameter pool, then the request,
 * then the cell's own text. Calendar, tree and filter scripts are included once per call.
 * Drop-down filter links gathered in idMap are wired up in a closing script.
 */
namespace com.fenterel.report.view.html
{
	
	using System;
	using System.Text;
	using System.Collections;
	using System.Web;
	using Segment = com.fenterel.bases.tool.Segment;
	using ArgumentTokenizer = com.fenterel.bases.util.ArgumentTokenizer;
	using Sentence = com.fenterel.bases.util.Sentence;
	using StringUtils = com.fenterel.bases.util.StringUtils;
	using CellSet = com.fenterel.report.cellset.CellSet;
	using CellSetParser = com.fenterel.report.cellset.CellSetParser;
	using Field = com.fenterel.report.cellset.Field;
	using CellPropertyDefine = com.fenterel.report.cellset.CellPropertyDefine;
	using ExpTransform = com.fenterel.report.input.ExpTransform;
	using InputUtils = com.fenterel.report.input.InputUtils;
	using ExcelNotation = com.fenterel.report.input.ExcelNotation;
	using SupportClass = com.fenterel.utils.SupportClass;
	
	/// <summary> 参数表单生成器</summary>
	public class ParamForm
	{
		/// <summary>
		/// The layout source for the whole form. Row 0 and column 0 carry table, row and column
		/// styles rather than content.
		/// </summary>
		private CellSet cellset;
		/// <summary>
		/// Prefix for every cell id, column id and tree id, and the name of the closing
		/// name_checkValid function, so two forms on one page need different names.
		/// </summary>
		private string name;
		private HttpContext httpContext;
		private string paramsId;
		
		/// <summary>
		/// Write-only. It keys the data-window edit config lookups and the parameter set fetched
		/// from ParamsPool for tree cells.
		/// </summary>
		public virtual string ParamsId
		{
			set
			{
				this.paramsId = value;
			}
			
		}
		
		/// <summary>
		/// A field rather than a local, so its value carries from one cell to the next. It is set
		/// by a drop-down cell's filter_cells segment, cleared by a multiselect data-window cell,
		/// and read after each cell's td to decide whether to emit filter scripts.
		/// </summary>
		private bool needFilter = false;
		
		/// <summary> 创建参数表单生成器对象
		/// 
		/// </summary>
		/// <param name="cs">参数表单格式对象</param>
		public ParamForm(CellSet cs, string name, HttpContext httpContext)
		{
			this.cellset = cs;
			this.httpContext = httpContext;
			this.name = name;
			
			// Property 1101 of cell (0,0) is unboxed straight to int, so it must hold a boxed int
			// or the cast throws.
			int cellType = (int) cs.getPropertyValue(0, 0, (short) 1101);
			if (cellType == com.fenterel.report.cellset.CellPropertyDefine.CRT_INPUT)
			{
				// Resolves the data-validity references held in properties 4803 to 4808 before any
				// HTML is generated; the label string is passed to InputUtils along with the
				// range.
				InputUtils.resolvePropertyRef(this.cellset, 4803, 4808, "数据有效性引用");
			}
			else
			{
				throw new System.Exception("请用“填报/参数表单”类型的报表来生成参数输入表单！");
			}
		}
		
		/// <summary> 生成参数表单的html代码</summary>
		/// <returns> 参数表单的html代码
		/// 
		/// </returns>
		public virtual System.String generateHtml()
		{
			/** Html格式单元格对象 */
			HtmlCell cell = null;
			
			System.String urlPrefix = "";
			if (httpContext != null)
			{
				urlPrefix = ReportHandler.getUrlPrefix(httpContext);
			}
			
			System.String webApp = httpContext.Request.ApplicationPath;
			
			System.String userAgent = httpContext.Request.Headers["user-agent"];
			// Any user agent without "msie", or no user-agent header at all, counts as non-IE and
			// gets the NS variants of the calendar and tree scripts and of the calendar onclick.
			bool isNSVersion = userAgent == null || userAgent.ToLower().IndexOf("msie") < 0;
			
			//创建Html字符串 
			//用作最终生成的Html字符串
			
			System.Text.StringBuilder sb = new System.Text.StringBuilder(1000);
			//加载表单的js文件
			System.String jsfile = "paramForm";
			// The form's own script is fetched from reportHandler.aspx with action 1 and the file
			// name; calendar, tree and filter scripts below use the same pattern.
			sb.Append("<script language=javascript src=\"" + urlPrefix + "/reportHandler.aspx?action=" + 1 + "&file=" + jsfile + "\"></script>\n");
			
			sb.Append("<table cellSpacing=0 cellPadding=0");
			// The style of cell (0,0) becomes the table style, which is why the body starts at row
			// 1.
			cell = new HtmlCell(this.cellset, 0, 0, webApp, 1F);
			sb.Append(" style=\"" + cell.Style + "table-layout:fixed;border-collapse:collapse\">\n");
			
			CellSetParser cse = new CellSetParser(this.cellset);
			
			int rows = cse.RowCount;
			int cols = cse.ColCount;
			// By default the body is rows 1 to rows-1. A page header or footer narrows it: with 10
			// rows, a header ending at row 2 and a footer starting at row 8, rows 3 to 7 are
			// emitted.
			int startRow = 1;
			int endRow = rows - 1;
			
			Field pageHeader = cse.PageHeader;
			Field pageFooter = cse.PageFooter;
			if (pageHeader != null)
				startRow = pageHeader.EndRow + 1;
			if (pageFooter != null)
				endRow = pageFooter.StartRow - 1;
			
			sb.Append("	<colgroup>\n");
			// Column 0 only holds styles, so it is skipped. Hidden columns get no col element, but
			// their cells are still written below with display:none.
			for (int j = 1; j < cols; j++)
			{
				if (! cse.isColVisible(j))
				{
					continue;
				}
				cell = new HtmlCell(this.cellset, 0, j, webApp, 1F);
				sb.Append("		<col id=\"" + name + "_col" + j + "\" style=\"" + cell.Style);
				sb.Append("\"></col>\n");
			}
			sb.Append("	</colgroup>\n");
			
			bool hasDateWin = false;
			bool hasTree = false;
			bool hasFilter = false;
			
			// Maps an uppercased filter-source notation to a comma-joined list of the ids of the
			// drop-downs it filters. For example, two drop-downs whose notations are B2 and C2,
			// both listing A1, give A1 -> "form_B2,form_C2".
			System.Collections.Hashtable idMap = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
			
			for (int i = startRow; i <= endRow; i++)
			{
				cell = new HtmlCell(this.cellset, i, 0, webApp, 1F);
				// Column 0 of row i supplies the row's style, and hidden rows stay in the markup
				// with display:none.
				sb.Append("	<tr " + "height=" + cse.getRowHeight(i) + " style=\"" + cell.Style);
				if (! cse.isRowVisible(i))
					sb.Append(";display:none");
				sb.Append("\">\n");
				
				for (int j = 1; j < cols; j++)
				{
					int currentColWidth = cse.getColWidth(j);
					int currentRowHeight = cse.getRowHeight(i);
					// Only the first cell of a merge writes a td, carrying rowSpan and colSpan.
					// The spanned width and height then size the control placed inside it.
					if (cse.isMerged(i, j))
					{
						if (! cse.isMergedFirstCell(i, j))
						{
							continue;
						}
						sb.Append("		<td");
						
						int englishCharSpan = cse.getColSpan(i, j, false);
						/**是否跨行*/
						int rowSpan = cse.getRowSpan(i, j, true);
						if (rowSpan > 1)
						{
							sb.Append(" rowSpan=" + rowSpan);
							currentRowHeight = cse.getMergedHeight(i, j, false);
						}
						
						if (englishCharSpan > 1)
						{
							sb.Append(" colSpan=" + englishCharSpan);
							currentColWidth = cse.getMergedWidth(i, j, false);
						}
					}
					else
					{
						sb.Append("		<td");
					}
					
					// The td id is name_ plus the cell's notation. filter_cells tokens are looked
					// up against this same notation, and the closing script finds controls through
					// it.
					System.String excelNotation = ExcelNotation.toExcelNotation(i, j);
					
					//当前单元格的 id属性 
					sb.Append(" id=" + name + "_" + excelNotation);
					
					// A cell shows an input only when property 4804 is true and it has a non-blank
					// parameter name in 4702.
					bool isParamCell = (bool) this.cellset.getPropertyValue(i, j, (short) 4804);
					System.String paramName = (System.String) cse.getPropertyValue(i, j, 4702);
					bool paramCellShowing = isParamCell && paramName != null && paramName.Trim().Length > 0;
					
					cell = new HtmlCell(this.cellset, i, j, webApp, 1F);
					cell.IsParamCell = paramCellShowing;
					
					// A cell with no data type set is treated as text.
					System.Object cellType = cse.getPropertyValue(i, j, 4101);
					if (cellType == null)
					{
						cellType = com.fenterel.report.cellset.CellPropertyDefine.CDT_TEXT;
					}
					int currentCellType = System.Int32.Parse(cellType.ToString());
					
					int editType = (int) this.cellset.getPropertyValue(i, j, (short) 4805);
					
					System.String checkExp = "";
					System.String checkScript = "";
					
					sb.Append(" style=\"");
					
					//如果不是参数格，或是复选框，那么采用统一的样式
					if (paramCellShowing == false || editType == com.fenterel.report.cellset.CellPropertyDefine.CES_CHECKBOX)
					{
						sb.Append(cell.Style);
						if (! cse.isColVisible(j))
						{
							sb.Append(";display:none");
						}
					}
					sb.Append("\">");
					
					if (cell.Visible)
					{
						System.String link = cell.Link;
						if (link != null)
						{
							sb.Append("<a href=\"" + link + "\"");
							// cellType is reused here to hold the optional link target from
							// property 4703.
							cellType = cse.getPropertyValue(i, j, 4703);
							if (cellType != null && cellType.ToString().Trim().Length > 0)
							{
								sb.Append(" target=\"" + cellType.ToString().Trim() + "\"");
							}
							sb.Append(">");
						}
						
						if (currentCellType == com.fenterel.report.cellset.CellPropertyDefine.CDT_TEXT || currentCellType == com.fenterel.report.cellset.CellPropertyDefine.CDT_HTML)
						{
							if (paramCellShowing)
							{
								checkExp = (System.String) cse.getPropertyValue(i, j, 4806);
								if (checkExp == null)
									checkExp = "";
								
								bool isMultiselect = false;
								
								// For a list box, a non-blank "list" segment replaces the whole
								// edit config as the option list, and multiselect="1" switches to
								// a multi-select.
								if (editType == com.fenterel.report.cellset.CellPropertyDefine.CES_LISTBOX)
								{
									Segment segment = new Segment(checkExp);
									System.String list = segment.get_Renamed("list");
									if (list != null && list.Trim().Length > 0)
										checkExp = list;
									list = segment.get_Renamed("multiselect");
									if (list != null && list.Equals("1"))
										isMultiselect = true;
								}
								
								if (editType == com.fenterel.report.cellset.CellPropertyDefine.CES_DATAWIN)
								{
									Segment segment = new Segment(checkExp);
									System.String list = segment.get_Renamed("multiselect");
									if (list != null && list.Equals("1"))
										isMultiselect = true;
									
									// A multiselect data window swaps its config for the generated
									// option list and turns filtering off.
									if (isMultiselect)
									{
										checkExp = HtmlReport.getDataWinEditConfig(checkExp, i, j, this.cellset, paramsId, name).editConfig;
										needFilter = false;
									}
								}
								
								System.String value_Renamed = "";
								
								// Value precedence: first the parameters cached under the
								// request's reportParamsId (an expired cache throws), then a
								// request field of the same name, then the cell's own text. An
								// empty string at any step falls through to the next.
								System.String requestParamsId = httpContext.Request["reportParamsId"];
								System.Collections.Hashtable params_Renamed = null;
								
								if (requestParamsId != null)
								{
									params_Renamed = com.fenterel.report.view.html.ParamsPool.getParams(requestParamsId);
									if (params_Renamed == null)
									{
										throw new System.Exception("缓存的报表参数或报表宏因超时已被清除，请重新输入参数及宏!");
									}
									else
									{
										value_Renamed = (System.String) params_Renamed[paramName];
									}
								}
								if (value_Renamed == null || value_Renamed.Trim().Length == 0)
								{
									value_Renamed = httpContext.Request[paramName];
								}
								
								if (value_Renamed == null || value_Renamed.Trim().Length == 0)
								{
									value_Renamed = cell.getText(false);
								}
								
								
								//创建列表框或下拉列表
								if (editType == 2 || editType == 3)
								{
									if (isMultiselect)
									{
										// The multi-select is named multi_ plus the parameter
										// name, and the hidden input carrying the parameter name
										// itself starts empty.
										sb.Append("<select name=multi_" + paramName + " id=multi_" + paramName + " size=2 multiple style=\"" + cell.Style);
										sb.Append(";width:" + currentColWidth + "px;height:" + currentRowHeight + "px\" onclick=\"_hideDropDown();\">\n");
										
										ArgumentTokenizer list = new ArgumentTokenizer(checkExp, ';');
										while (list.hasMoreTokens())
										{
											System.String nameValuePair = list.nextToken();
											int pos = nameValuePair.IndexOf(",");
											System.String optionValue = nameValuePair.Substring(0, (pos) - (0));
											sb.Append("<option value=\"" + optionValue + "\"");
											// Wrapping both sides in commas matches whole items
											// only: for a value of "a,bc", option "bc" is selected
											// but option "b" is not.
											if (("," + value_Renamed + ",").IndexOf("," + optionValue + ",") >= 0)
												sb.Append(" selected");
											sb.Append(">" + nameValuePair.Substring(pos + 1) + "</option>\n");
										}
										sb.Append("</select>");
										sb.Append("<input type=hidden name=" + paramName + " id=" + paramName + " value=\"\">");
									}
									else
									{
										sb.Append("<select name=" + paramName + " id=" + paramName + " value=\"" + HttpUtility.HtmlAttributeEncode(value_Renamed) + "\"");
										if (editType == 3)
										{
											// Each filter_cells token is uppercased and this
											// drop-down's id is appended under it in idMap.
											// needFilter is true only when the segment is
											// non-blank.
											Segment segment = new Segment(checkExp);
											System.String list = segment.get_Renamed("filter_cells");
											needFilter = list != null && list.Trim().Length > 0;
											ArgumentTokenizer filterCells = new ArgumentTokenizer(list, ',');
											while (filterCells.hasMoreTokens())
											{
												System.String filterCell = filterCells.nextToken().ToUpper();
												System.String filterCellId = (System.String) idMap[filterCell];
												if (filterCellId == null)
													filterCellId = name + "_" + excelNotation;
												else
													filterCellId = filterCellId + "," + name + "_" + excelNotation;
												idMap[filterCell] = filterCellId;
											}
											
											// The data-window config supplies the option list and,
											// when filtering, the dataset name and the script that
											// defines it.
											HtmlReport.DropDownDW dw = HtmlReport.getDataWinEditConfig(checkExp, i, j, this.cellset, paramsId, name);
											checkExp = dw.editConfig;
											
											if (needFilter)
											{
												checkScript = dw.dsScript;
												
												sb.Append(" dataSet=\"" + dw.dsName + "\"");
												
												System.String filterExp = segment.get_Renamed("filter_exp");
												// The design-time filter expression is turned into
												// JavaScript: "=" goes through replaceEqual, "<>"
												// becomes "!=", and " and "/" or " become "&&"/"||".
												// So "A1<>2 and B1<>3" yields "A1!=2 && B1!=3"
												// before notations are replaced.
												filterExp = InputUtils.replaceEqual(filterExp, 0);
												filterExp = Sentence.replace(filterExp, "<>", "!=", 2);
												filterExp = Sentence.replace(filterExp, " and ", " && ", 3);
												filterExp = Sentence.replace(filterExp, " or ", " || ", 3);
												
												ExpTransform et = new ExpTransform(filterExp, this.cellset);
												// Each cell reference in the expression becomes a
												// read of the value of the first child of that
												// cell's td, so the referenced control must be the
												// td's first node.
												et.replaceExcelNotation("document.getElementById( '" + name + "_[EXCELNOTATION]' ).childNodes[0].value", "document.getElementById( '" + name + "_[EXCELNOTATION]' ).childNodes[0].value");
												
												sb.Append(" filterExp=\"" + et.ToString() + "\"");
											}
										}
										sb.Append(" style=\"" + cell.Style);
										sb.Append(";width:" + currentColWidth + "px;height:" + currentRowHeight + "px\" onclick=\"_hideDropDown();\">\n");
										// A blank option is always first and marked selected; an
										// option equal to the value is also marked selected after
										// it.
										sb.Append("<option value=\"\" selected></option>\n");
										ArgumentTokenizer list2 = new ArgumentTokenizer(checkExp, ';');
										while (list2.hasMoreTokens())
										{
											System.String nameValuePair = list2.nextToken();
											int pos = nameValuePair.IndexOf(",");
											System.String optionValue = nameValuePair.Substring(0, (pos) - (0));
											sb.Append("<option value=\"" + optionValue + "\"");
											if (optionValue.Equals(value_Renamed))
												sb.Append(" selected");
											sb.Append(">" + nameValuePair.Substring(pos + 1) + "</option>\n");
										}
										sb.Append("</select>");
									}
								}
								else if (editType == 4)
								{
									// A checkbox needs a config with text, align, on and off
									// segments. The hidden input carries the parameter, and the
									// onclick copies the on or off value into it.
									if (checkExp == null || checkExp.Trim().Length == 0)
										throw new System.Exception("第" + i + "行第" + j + "列的复选框编辑方式没有配置！");
									
									Segment segment = new Segment(checkExp);
									System.String text = segment.get_Renamed("text");
									System.String align = segment.get_Renamed("align");
									System.String on = segment.get_Renamed("on");
									System.String off = segment.get_Renamed("off");
									
									System.Text.StringBuilder checkBox = new System.Text.StringBuilder();
									checkBox.Append("<input type=hidden name=" + paramName + " id=" + paramName + " value=\"" + HttpUtility.HtmlAttributeEncode(value_Renamed) + "\">\n");
									checkBox.Append("<input type=checkbox onclick=\"_hideDropDown();" + "if( this.checked ) document.getElementById( '" + paramName + "' ).value = '" + on + "';" + "else document.getElementById( '" + paramName + "' ).value='" + off + "';\"");
									if (value_Renamed.Equals(on))
										checkBox.Append(" checked");
									checkBox.Append(">");
									
									if (text != null && text.Trim().Length > 0)
									{
										// align "0" puts the label before both inputs; any other
										// value puts it after the checkbox.
										if (align.Equals("0"))
											checkBox.Insert(0, text);
										else
											checkBox.Append(text);
									}
									sb.Append(checkBox.ToString());
								}
								else if (editType == 6)
								{
									//创建一个输入框和日期输入按钮
									sb.Append("<input type=text name=" + paramName + " id=" + paramName + " value=\"" + HttpUtility.HtmlAttributeEncode(value_Renamed) + "\" " + "style=\"" + cell.Style);
									sb.Append(";width:" + currentColWidth + "px;height:" + currentRowHeight + "px\"");
									
									checkScript = InputUtils.createParamCheckValidScript(this.cellset, name, i, j);
									if (checkScript.Length > 0)
									{
										// The attribute only names the validation function, and
										// that function is written just after the input.
										sb.Append(" dataValid=\"" + paramName + "_dataValid()\"");
									}
									
									Segment segment = new Segment(checkExp);
									System.String separator = segment.get_Renamed("separator");
									// A separator of "无" (none) becomes an empty separator.
									// valueType 年月日 maps to day, 年月 to month, and anything else to
									// year.
									if (separator.Equals("无"))
										separator = "";
									System.String dateTimeType = segment.get_Renamed("valueType");
									if (dateTimeType.Equals("年月日"))
										dateTimeType = "day";
									else if (dateTimeType.Equals("年月"))
										dateTimeType = "month";
									else
										dateTimeType = "year";
									
									// The NS calendar script exposes _fenterelCalendar as a
									// function and needs the event passed; the IE script uses an
									// object.
									if (isNSVersion)
									{
										sb.Append(" onclick=\"_hideDropDown();_fenterelCalendar().separator='" + separator + "';_fenterelCalendar().type= '" + dateTimeType + "';_showCalendar( event )\">");
									}
									else
									{
										sb.Append(" onclick=\"_hideDropDown();_fenterelCalendar.separator='" + separator + "';_fenterelCalendar.type= '" + dateTimeType + "';_showCalendar()\">");
									}
									
									if (checkScript.Length > 0)
									{
										sb.Append("<script language=javascript>\n");
										sb.Append("	function " + paramName + "_dataValid() {\n");
										sb.Append(checkScript);
										sb.Append("	}\n");
										sb.Append("</script>\n");
									}
								}
								else if (editType == 8)
								{
									// A tree cell pairs a hidden input holding the value with a
									// read-only text box. The text box shows paramName_text from
									// the cached parameters, or the value itself when that is
									// missing.
									sb.Append("<input type=hidden name=" + paramName + " id=" + paramName + " value=\"" + HttpUtility.HtmlAttributeEncode(value_Renamed) + "\">");
									System.String treeName = paramName + "_text";
									System.String text = "";
									if (params_Renamed != null)
										text = (System.String) params_Renamed[treeName];
									if (text == null || text.Trim().Length == 0)
										text = value_Renamed;
									sb.Append("<input type=text name=" + treeName + " id=" + treeName + " value=\"" + HttpUtility.HtmlAttributeEncode(text) + "\" " + "style=\"" + cell.Style);
									sb.Append(";width:" + currentColWidth + "px;height:" + currentRowHeight + "px\"");
									sb.Append(" readonly onclick=\"_hideDropDown();tree_show( this, 'tree_" + name + i + j + "' )\">");
								}
								else if (editType == 9)
								{
									//创建<input>
									//创建html语句 e.g.<input type="text" name="aaa" value="haaablahhh" style="...">
									sb.Append("<input type=password name=" + paramName + " id=" + paramName + " value=\"" + HttpUtility.HtmlAttributeEncode(value_Renamed) + "\" " + "style=\"" + cell.Style);
									sb.Append(";width:" + currentColWidth + "px;height:" + currentRowHeight + "px\"");
									System.String checkValidScript = InputUtils.createParamCheckValidScript(this.cellset, name, i, j);
									if (checkValidScript.Length > 0)
									{
										//如果该参数格定义了有效数据性引用，创建输入参数有效性检查函数
										//将该单元格定义的有效数据性引用作为检查条件，创建参数检查的js函数，当离开该单元格时被自动调用
										sb.Append(" onblur=\"if( ! " + paramName + "_dataValid() ) this.focus();\"");
									}
									sb.Append(" onclick=\"_hideDropDown();\">\n");
									if (checkValidScript.Length > 0)
									{
										sb.Append("<script language=javascript>\n");
										sb.Append("	function " + paramName + "_dataValid() {\n");
										sb.Append(checkValidScript);
										sb.Append("	}\n");
										sb.Append("</script>\n");
									}
								}
								else
								{
									//根据参数格的数据类型创建输入框
									if (currentCellType == com.fenterel.report.cellset.CellPropertyDefine.CDT_HTML)
									{
										// For an HTML-type cell, the cell's own HTML is cut just
										// before its last ">" and name, id, value and style are
										// appended; the tag is closed further down. Text with no
										// ">" after position 0 throws.
										System.String html4ParamText = cell.getText();
										/**	取得显示参数值的html代码最后一个">"的位置	*/
										int lastIdx = html4ParamText.LastIndexOf(">");
										if (lastIdx <= 0)
											throw new System.Exception("此参数表单中第行第列的内容不正确！请输入HTML类型的语法");
										
										// If the value fell back to the cell text, the HTML
										// template itself, the field starts empty instead.
										if (value_Renamed.Equals(html4ParamText))
											value_Renamed = "";
										
										//创建html语句
										html4ParamText = html4ParamText.Substring(0, (lastIdx) - (0)) + " name=" + paramName + " id=" + paramName + " value=\"" + HttpUtility.HtmlAttributeEncode(value_Renamed) + "\" " + "style=\"" + cell.Style;
										sb.Append(html4ParamText);
									}
									else
									{
										//创建<input>
										//创建html语句 e.g.<input type="text" name="aaa" value="haaablahhh" style="...">
										sb.Append("<input type=text name=" + paramName + " id=" + paramName + " value=\"" + HttpUtility.HtmlAttributeEncode(value_Renamed) + "\" " + "style=\"" + cell.Style);
									}
									sb.Append(";width:" + currentColWidth + "px;height:" + currentRowHeight + "px\"");
									//检查参数格中输入数据的类型状况
									int dataType = (int) cse.getPropertyValue(i, j, 4810);
									// Data type codes from property 4810 are checked on blur by
									// the generated _checkDataType4Form, and focus returns to the
									// field when the check fails.
									sb.Append(" onblur=\"if( ! _checkDataType4Form( '" + dataType + "', value ) ) this.focus();");
									
									System.String checkValidScript = InputUtils.createParamCheckValidScript(this.cellset, name, i, j);
									if (checkValidScript.Length > 0)
									{
										//如果该参数格定义了有效数据性引用，创建输入参数有效性检查函数
										//将该单元格定义的有效数据性引用作为检查条件，创建参数检查的js函数，当离开该单元格时被自动调用
										sb.Append("if( ! " + paramName + "_dataValid() ) this.focus();");
									}
									
									sb.Append("\" onclick=\"_hideDropDown();\">\n");
									
									if (checkValidScript.Length > 0)
									{
										sb.Append("<script language=javascript>\n");
										sb.Append("	function " + paramName + "_dataValid() {\n");
										sb.Append(checkValidScript);
										sb.Append("	}\n");
										sb.Append("</script>\n");
									}
									
									// The helper functions are written again for each text-input
									// parameter cell, always with the same body.
									sb.Append("<script language=javascript>\n");
									sb.Append("function _checkDataType4Form( type, value ) {");
									sb.Append("if( value.length == 0 ) return true;");
									sb.Append(" switch( type ) {");
									
									sb.Append("case \"1\": return true;");
									
									sb.Append("case \"2\":");
									sb.Append("if( isNaN( value ) ) {alert( \"请输入数字值！\" );return false;}");
									sb.Append("return true;");
									
									sb.Append("case \"3\":");
									// A date must use the same separator twice (the \2
									// backreference). It is then rebuilt with Date, so month 2 day
									// 30 rolls over and is rejected.
									sb.Append("var r = value.match(/^(\\d{1,4})(-|\\/)(\\d{1,2})\\2(\\d{1,2})$/);");
									sb.Append(" if( r == null ) {alert( \"请输入有效的日期！\" );return false; }");
									sb.Append("var d = new Date( r[1], r[3]-1, r[4] ); ");
									sb.Append("if( ! ( d.getFullYear() == r[1] && ( d.getMonth()+1 ) == r[3] && d.getDate() == r[4] ) ) {alert( \"请输入有效的日期！\" );\treturn false; }");
									sb.Append("return true;");
									
									sb.Append("case \"4\":");
									sb.Append("if( isNaN( value ) ) {");
									sb.Append("\talert( \"请输入全是由数字组成的字符串！\" );");
									sb.Append("\treturn false;");
									sb.Append("}");
									sb.Append("return true;");
									
									sb.Append("case \"5\":");
									sb.Append("var pos = value.indexOf( \"@\" );");
									// An email only needs an "@" that is neither the first nor the
									// last character.
									sb.Append("if( pos < 1 || pos == value.length - 1 ) {alert( \"请输入正确的Email地址！\" );return false;}");
									sb.Append("return true;");
									
									sb.Append("case \"6\":");
									// An integer is any numeric string without ".".
									sb.Append("if( isNaN( value ) || value.indexOf( \".\" ) >= 0 ) {alert( \"请输入整数值！\" );return false;}");
									sb.Append("return true;");
									sb.Append("}");
									sb.Append("return true;");
									
									sb.Append("}");
									
									sb.Append("function _hideDropDown() {");
									// Each hide call is wrapped in try so the function still works
									// when the calendar or tree script was not loaded.
									sb.Append("try {_hiddenCalendar();}catch( e ) {}");
									sb.Append("try {tree_hide();}catch( e ) {}");
									sb.Append("}");
									sb.Append("</script>\n");
								}
								
							}
							else
							{
								System.String text = cell.getText();
								
								cellType = cse.getPropertyValue(i, j, 4107);
								// Property 4107, when true, turns &nbsp; entities back into
								// ordinary spaces in display text.
								if (cellType != null && (bool) cellType)
								{
									text = StringUtils.replace(text, "&nbsp;", " ");
								}
								
								sb.Append(text);
							}
						} // 显示类型为普通单元格
						else if (currentCellType == com.fenterel.report.cellset.CellPropertyDefine.CDT_SUBREPORT)
						{
							// Subreport bytes from property 4102 are stored in GraphPool under a
							// fresh id and served as an image through action 2. The tick count
							// makes each image URL different.
							cellType = cse.getPropertyValue(i, j, 4102);
							//子表
							if (cellType is sbyte[])
							{
								System.String id = GraphPool.createParamsId();
								GraphPool.put(id, (sbyte[]) cellType);
								sb.Append("<img src=\"" + urlPrefix + "/reportHandler.aspx?action=" + 2 + "&graphId=" + id + "&time=" + DateTime.Now.Ticks + "\" border=no>");
								}
							}// 显示类型为子表
						
						if (link != null)
						{
							sb.Append("</a>");
						}
					} // 单元格可见
					sb.Append("</td>\n");
					
					// The calendar script and its creation call are written once per generateHtml
					// call, right after the first date cell's td.
					if (editType == 6 && ! hasDateWin)
					{
						System.String jsPath = "calendar";
						if (isNSVersion)
							jsPath = "calendar4ns";
						sb.Append("<script language=javascript src=\"" + urlPrefix + "/reportHandler.aspx?action=" + 1 + "&file=" + jsPath + "\"></script>\n");
						sb.Append("<script language=javascript>_createFenterelCalendar();</script>\n");
						hasDateWin = true;
					}
					if (editType == 8)
					{
						if (! hasTree)
						{
							System.String jsPath = "tree";
							if (isNSVersion)
								jsPath = "tree4ns";
							sb.Append("<script language=javascript src=\"" + urlPrefix + "/reportHandler.aspx?action=" + 1 + "&file=" + jsPath + "\"></script>\n");
							hasTree = true;
						}
						
						// Each tree is built from the cell's config and the parameters cached
						// under ParamsId. Its id is added to the comma list in
						// document.body.fenterelTrees.
						System.String treeId = "tree_" + name + i + j;
						Hashtable treeParams = null;
						if (paramsId != null)
							treeParams = com.fenterel.report.view.html.ParamsPool.getParams(paramsId);
						Tree tree = new Tree(checkExp, treeParams, httpContext.Request.ApplicationPath, treeId);
						tree.InNS = isNSVersion;
						sb.Append(tree.generateHtml());
						//将生成的树加入到已创建的树列表里
						sb.Append("<script language=javascript>if( document.body.fenterelTrees ) document.body.fenterelTrees += ',' + '" + treeId + "'; else document.body.fenterelTrees = '" + treeId + "';</script>\n");
					}
					// The filter script is included once; each filtering drop-down then adds its
					// own dataset script.
					if (editType == 3 && needFilter)
					{
						if (! hasFilter)
						{
							sb.Append("<script language=javascript src=\"" + urlPrefix + "/reportHandler.aspx?action=" + 1 + "&file=filter\"></script>\n");
							hasFilter = true;
						}
						
						if (checkScript != null && checkScript.Trim().Length > 0)
						{
							sb.Append("<script language=javascript>\n" + checkScript + "</script>\n");
						}
					}
				}//<col>
				sb.Append("	</tr>\n");
			}
			sb.Append("</table>");
			
			sb.Append("<script language=javascript>\n");
			// name_checkValid wraps the validity script for the whole form. The loop below writes
			// top-level statements after the function, so they run when the script loads.
			sb.Append("	function " + name + "_checkValid() {\n");
			sb.Append(InputUtils.createParamCheckValidScript(this.cellset, name));
			sb.Append("	}\n");
			
			System.Collections.IEnumerator iterator = new SupportClass.HashSetSupport(idMap).GetEnumerator();
			while (iterator.MoveNext())
			{
				// Each idMap key is a filter source. Its first child learns the ids of the
				// drop-downs it drives, gets _onFilter as its onchange handler, and is filtered
				// once straight away.
				System.String filterCell = ((System.Collections.DictionaryEntry) iterator.Current).Key.ToString();
				sb.Append("	document.getElementById( '" + name + "_" + filterCell + "' ).childNodes[0].filterCells = \"" + idMap[filterCell] + "\";\n");
				sb.Append("	document.getElementById( '" + name + "_" + filterCell + "' ).childNodes[0].onchange = _onFilter;\n");
				sb.Append("	_filterOnload( document.getElementById( '" + name + "_" + filterCell + "' ).childNodes[0] );\n");
			}
			
			sb.Append("</script>\n");
			
			return sb.ToString();
		}
	}
}
