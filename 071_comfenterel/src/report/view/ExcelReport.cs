/*
 * Turns a paged report into an .xls file. The cell-set constructor splits the report into page
 * cell sets with PageBuilder. createWorkbook places those pages on worksheets, either one page per
 * sheet or several pages in a grid per sheet. createAPage writes each page's row heights, column
 * widths, merges, pictures, cell values and page setup, with the values gathered into one array
 * and written in a single Value2 assignment. strPutOut must be the last call: it builds, saves,
 * quits and always runs Dispose.
 */
namespace com.fenterel.report.view
{
	using System;
	using System.Collections;
	using Microsoft.Office.Interop.Excel;
	using com.fenterel.report.pager;
	using com.fenterel.report.cellset;

	/// <summary>
	/// Builds an Excel workbook from a report cell set by driving an Excel instance through COM;
	/// one instance serves one export, since strPutOut releases the COM objects and ends its Excel
	/// process.
	/// </summary>
	public class ExcelReport
	{
		/// <summary>
		/// Full path prefix without extension. The workbook is saved as this plus .xls, and picture
		/// temp files use it plus a row number and .jpg.
		/// </summary>
		private string FilesName;
		private Microsoft.Office.Interop.Excel.Application MyExcel;
		private Microsoft.Office.Interop.Excel.Workbooks  wbs;
		private Microsoft.Office.Interop.Excel.Workbook  wb;
		private Microsoft.Office.Interop.Excel.Worksheet  sheet;
		private com.fenterel.report.pager.PageBuilder pb;
		private DateTime beforeTime;
		private DateTime afterTime;
		/// <summary>
		/// Page cell sets in page order, filled by initPages; createWorkbook reads the first one
		/// for workbook-wide properties.
		/// </summary>
		private ArrayList pages=new ArrayList();
		private string password=null;
		private string FormatStyle = null;
		/// <summary>
		/// Passed for every optional COM argument left at Excel's default.
		/// </summary>
		private object missing= System.Reflection.Missing.Value;
		private int dispRatio=-1;
		/// <summary>
		/// Process ID of the Excel instance this object started, matched by KillExcelProcess so
		/// other Excel processes are left running.
		/// </summary>
		private int excelPid=0;
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);
		public ExcelReport()
		{
			// DisplayAlerts is switched off next so Excel raises no dialogs, such as a
			// confirmation on SaveAs, that would block the export.
			MyExcel= new Microsoft.Office.Interop.Excel.ApplicationClass();
			((Application)MyExcel.Application).DisplayAlerts=false;
			// The process ID is taken from the thread that owns Excel's main window handle.
			GetWindowThreadProcessId(new IntPtr(MyExcel.Hwnd), out excelPid);

			wbs=MyExcel.Workbooks;
			wb=wbs.Add(System.Reflection.Missing.Value);
			
			beforeTime=DateTime.Now;
			afterTime=DateTime.Now;
			GetFilesName();
		}

		public ExcelReport(	//生成对象
						com.fenterel.report.cellset.CellSet  cs		// 报表对象,
						,int pageWidth		// 页宽
						,int pageHeight		// 页高
						,int columns		// 生成报表的列数
						,string formatStyle //格式样式
						)
		{
			MyExcel= new Microsoft.Office.Interop.Excel.ApplicationClass();
			((Application)MyExcel.Application).DisplayAlerts=false;

			wbs=MyExcel.Workbooks;
			wb=wbs.Add(System.Reflection.Missing.Value);
			FormatStyle = formatStyle;
			GetWindowThreadProcessId(new IntPtr(MyExcel.Hwnd), out excelPid);
			beforeTime=DateTime.Now;
			afterTime=DateTime.Now;
			// A report with more than 65536 rows, the row limit of an .xls sheet, is paged with
			// page height 0. Meanwhile properties 1210 and 1211 of cell (0,0) are temporarily
			// replaced, and the values setPropertyValue returned are written back afterwards.
			if (cs.Row>65536)
			{
				object tmpv = cs.setPropertyValue(0,0,(short)1210,com.fenterel.report.cellset.CellPropertyDefine.CPS_ROWS);
				object tmpv2 = cs.setPropertyValue(0,0,(short)1211,65500);
				pb = new com.fenterel.report.pager.PageBuilder(cs,pageWidth,0,columns);
				cs.setPropertyValue(0,0,(short)1210,tmpv);
				cs.setPropertyValue(0,0,(short)1211,tmpv2);
			}
			else
				pb = new com.fenterel.report.pager.PageBuilder(cs,pageWidth,pageHeight,columns);
			initPages();	
			GetFilesName();
		}
		private void GetFilesName()
		{
			try
			{
				// Example: with no cache directory and current directory D:\app, FilesName becomes
				// D:/temp\filexlsjpeg482913.
				string fileName="filexlsjpeg"+RandomNum();
				FilesName=GetCurrentPath()+"\\"+fileName;
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		
		public string GetCurrentPath() 
		{ 
			string currentPath = "c:";
			currentPath = com.fenterel.report.usermodel.Context.ReportConfig.CachedReportDir;
			// With no configured cache directory, the drive part of the current directory plus
			// /temp is used and created if missing. D:\app\bin gives D:/temp, while a path with no
			// colon gives /temp because IndexOf returns -1.
			if ((currentPath == null) || (currentPath.Equals(string.Empty))) {
				currentPath = System.Environment.CurrentDirectory;
				currentPath = currentPath.Substring(0, currentPath.IndexOf(":") + 1) + "/temp";
				if (!System.IO.Directory.Exists(currentPath)) {
					System.IO.Directory.CreateDirectory(currentPath);
				}
			}
			return currentPath; 
		}

		public string RandomNum()
		{
			Random rd=new Random();
			// Next's upper bound is exclusive, so the result is a six-digit number from 100000 to
			// 999998.
			return rd.Next(100000,999999).ToString();
		}

		public void setDispRatio(int ratio)
		{
			this.dispRatio=ratio;
		}

		public void setPassword(string pwd)
		{
			password=pwd;
		}
		
		private void initPages()
		{
			try
			{
			// Page numbers passed to getPage are 1-based. An exception stops the loop and is
			// ignored, so pages keeps those already fetched.
			for(int i=0;i<pb.PageCount;i++){
				pages.Add(pb.getPage(i+1));
			}
			}
			catch(System.Exception e)
			{
				
			}
		}

		/// <summary>
		/// Finds a key case-insensitively and returns the text after it, skipping the key plus two
		/// characters and dropping the character before the next ';' (or the last character when
		/// none follows). Example: in a=1;EXCEL_PASSWORD='abc';b=2, str is abc';b=2, ';' is at 4,
		/// end_pos is 3 and the result is abc. A missing key gives null.
		/// </summary>
		private string GetField(string pwd,string excel_pwd)
		{ 
			string excelPwd = null;
			int pos = pwd.ToLower().IndexOf(excel_pwd.ToLower());//密码的开始位置 
			if(pos == -1)
			{ 
				excelPwd = null;
			}
			else
			{ 
				int start_pos = pos + excel_pwd.Length + 1 + 1; 
				string str = pwd.Substring(start_pos); 
				int end_pos = str.IndexOf(";")-1; 
				// end_pos is -2 only when no ';' follows the value.
				if(end_pos > -2) 
				{ 
					excelPwd =  str.Substring(0,end_pos); 
				}
				else
				{ 
					end_pos = str.Length-1; 
					excelPwd = str.Substring(0,end_pos); 
				}
			}
			return excelPwd;
		}

		/// <summary>
		/// Returns the largest count of visible body rows among the non-null cell sets. Body rows
		/// run from after the page header to before the page footer, or from 1 to RowCount-1
		/// without them. The result is 0 when every entry is null.
		/// </summary>
		private short lookupMaxRows(CellSet[] css)
		{
			short c = 0;
			for (int i=0; i<css.Length; i++){
				CellSet cs = css[i];
				if (cs == null) continue;
				CellSetParser csp = new CellSetParser(cs);
				int rowStart=1, rowEnd=csp.RowCount-1;
				com.fenterel.report.cellset.Field pageHeader = csp.PageHeader;
				com.fenterel.report.cellset.Field pageFooter = csp.PageFooter;
				if (pageHeader!=null){
					rowStart = pageHeader.EndRow + 1;
				}
				if (pageFooter!=null) {
					rowEnd = pageFooter.StartRow - 1;
				}
				short count = 0;
				for (int j=rowStart; j<=rowEnd; j++){
					if (csp.isRowVisible(j)) count++;
				}
				if (count>c){
					c = count;
				}
			}//end for i
			return c;
		}

		/// <summary>
		/// Counts visible columns 1 to ColCount-1 the same way; column 0 is never counted.
		/// </summary>
		private short lookupMaxCols(CellSet[] css)
		{
			short c = 0;
			for (int i=0; i<css.Length; i++)
			{
				CellSet cs = css[i];
				if (cs == null) continue;
				CellSetParser csp = new CellSetParser(cs);
				short count = 0;
				for (int j=1; j<csp.ColCount; j++){
					if (csp.isColVisible(j)) count++;
				}
				if (count > c){
					c = count;
				}
			}//end for
			return c;
		}

		// 产生报表页
		public void createWorkbook()
		{   CellSet cs=(CellSet)pages[0];
			// A password given to setPassword wins; otherwise EXCEL_PASSWORD is read from property
			// 1110 of the first page and passed through PwdUtils.decrypt.
			if(password!=null&&password.Trim().Length>0)
			{
				((Workbook)wb).Password=password.Trim();
			}
			else
			{
				string propValue = (string)cs.getPropertyValue(0,0,(short)1110);
				if(propValue!=null && propValue.Trim().Length>0)
				{
					com.fenterel.bases.tool.Segment starg = new com.fenterel.bases.tool.Segment(propValue);
					propValue = GetField(propValue,"EXCEL_PASSWORD");
					if(propValue!=null && propValue.Trim().Length>0 )
					{
						((Workbook)wb).Password = com.fenterel.bases.util.PwdUtils.decrypt(propValue.Trim());
					}
				}
			}

			
			Hashtable formats = new Hashtable();
			ArrayList fonts = new ArrayList();
			ArrayList styles = new ArrayList();
			CellSetParser csp = new CellSetParser(cs);
			// The first page's PagerStyle picks the layout: CPS_PAPER puts one page per sheet and
			// CPS_ROWS packs several pages per sheet. Any other value writes no pages.
			int i = csp.PagerStyle;

			if(i == com.fenterel.report.cellset.CellPropertyDefine.CPS_PAPER)
			{
				// Sheets are added until there is one per page; when pages are fewer, the surplus
				// sheets are hidden, not deleted.
				if(pages.Count > ((Workbook)wb).Sheets.Count )
				{
					//页数比sheet多时，按页添加到前面的sheet中
					for(int j=((Workbook)wb).Sheets.Count;j<pages.Count;j++)
					{
						Worksheet newSheet = (Worksheet)((Workbook)wb).Sheets.get_Item(j);
						((Workbook)wb).Sheets.Add(missing,newSheet,1,missing);
					}
				}
				else
				{
					//页数比sheet少时，将多余的sheet设为隐藏
					for(int j = (pages.Count+1);j <= ((Workbook)wb).Sheets.Count;j++)
					{
						Worksheet ws = (Worksheet)((Workbook)wb).Sheets.get_Item(j);
						ws.Visible = XlSheetVisibility.xlSheetHidden;
					}
				}

				// Page j goes to sheet j+1, since Sheets is 1-based.
				for(int j=0;j<pages.Count;j++)
				{
					sheet = (Worksheet)((Workbook)wb).Sheets.get_Item(j+1);
					sheet.Activate();
					CellSet pcs = (CellSet)pages[j];
					int[] size = createAPage(sheet,pcs,fonts,styles,(short)0,(short)0,formats);
					setRepeatRowsCols(wb,j,pcs);
					// setUserUnitName returns true for any input, so size[0] is always advanced by
					// one.
					if(setUserUnitName(sheet,size[0]+1)) size[0]++;//底部注脚
				}
				((Worksheet)((Workbook)wb).Sheets[1]).Activate();
			}

			if(i == com.fenterel.report.cellset.CellPropertyDefine.CPS_ROWS)
			{
				int rows = csp.LayoutRows;
				int cols = csp.LayoutCols;
				int index = csp.LayoutIndex;
				// Example: 10 pages with a 2 x 2 layout give ceil(10/4) = 3 sheets, the last
				// holding pages 8 and 9.
				int reportsheetnum = (int)Math.Ceiling(pages.Count*1.0/(rows*cols));
				//按sheet页生成
				for(int j=0;j< reportsheetnum;j++)
				{
					int maxrow=-1;
					int maxcol=-1;
					// A sheet is added after the last one only when the workbook has fewer than
					// j+1 worksheets.
					if(j+1 > ((Workbook)wb).Worksheets.Count)
						((Workbook)wb).Worksheets.Add(missing,((Workbook)wb).Worksheets[((Workbook)wb).Worksheets.Count],1,missing);
					sheet = (Worksheet)((Workbook)wb).Worksheets[j+1];
					int start = j*(rows*cols);
					//当前sheet页对应的组织好的cellset
					CellSet[] css = new CellSet[rows*cols];
					for(int k=0;k<css.Length;k++)
					{
						CellSet cts = null;
						try
						{
							// Past the last page the ArrayList throws and the loop stops; the
							// remaining slots stay null and are skipped below.
							cts = (CellSet)pages[start+k];
						}
						catch(Exception ex)
						{
							break;
						}
						css[k] = cts;
					}
					//cellsets中最大的行和列
					short maxRows = lookupMaxRows(css);
					short maxCols = lookupMaxCols(css);
					short firstRow = 0;
					for(int row=1;row<=rows;row++)
					{
						if(row>1)
						{
							// Each grid row starts maxRows+1 rows below the previous one, leaving
							// one spare row; columns step by maxCols+1 the same way.
							firstRow += Convert.ToInt16((maxRows+1));
						}
						short firstCol = 0;
						for(int col=1;col<=cols;col++)
						{
							if(col>1)
							{
								firstCol += Convert.ToInt16((maxCols+1));
							}
							//决定每个网格中的cellset
							int csindex = 0;
							// CPLI_ROW fills the grid row by row and CPLI_COL column by column: in
							// a 2 x 3 grid, row 2 col 1 is slot 3 by rows and slot 1 by columns.
							if(index == com.fenterel.report.cellset.CellPropertyDefine.CPLI_ROW)
							{
								csindex = (row-1)*cols+(col-1);
							}
							else if(index == com.fenterel.report.cellset.CellPropertyDefine.CPLI_COL)
							{
								csindex = (col-1)*rows+(row-1);
							}

							if(css[csindex] != null)
							{
								int[] size = createAPage(sheet,css[csindex],fonts,styles,firstRow,firstCol,formats);
								// maxrow keeps the largest extent returned and gives the row
								// passed to setUserUnitName below.
								if(size[0] > maxrow)
									maxrow = size[0];
								if(size[1] > maxcol)
									maxcol = size[1];
							}//end if(css[csindex] != null)
						}//end for col
					}//end for row

					if(setUserUnitName(sheet,maxrow+1)) maxrow++;
				}//end for report
			}
		}
		
		/// <summary>
		/// Writes one page into the sheet and returns {last row, last column}; column widths are
		/// set only while the first processed body row is handled.
		/// </summary>
		private int[] createAPage(
		Worksheet sheet,CellSet cellset,ArrayList fonts
			,ArrayList styles,short firstRow,short firstCol
			,Hashtable formats
			)
		{
			ExcelCell ec = null;
			CellSetParser csp = new CellSetParser(cellset);

			int rowCount = csp.RowCount;//报表总行数
			int colCount = csp.ColCount;//报表总列数

			//重复表头和表尾之间的数据行起始序号和结束序号
			int rowStart = 1;
			int rowEnd = rowCount-1;//减1是去掉注脚
			com.fenterel.report.cellset.Field pageHeader = csp.PageHeader;
			com.fenterel.report.cellset.Field pageFooter = csp.PageFooter;
			if(pageHeader!=null)
			{
				rowStart = pageHeader.EndRow + 1;
			}
			if(pageFooter!=null)
			{
				rowEnd = pageFooter.StartRow - 1;
			}

			// excel_hiderows and excel_hidecols from property 1110 decide whether invisible rows
			// and columns are dropped (true) or kept at zero size (false, the default). A value
			// other than true or false makes Convert.ToBoolean throw.
			bool hideRows=false;
			bool hideCols=false;
			string propValue = (string)csp.getPropertyValue(0,0,1110);
			if(propValue!=null && propValue.Trim().Length>0)
			{
				com.fenterel.bases.tool.Segment starg = new com.fenterel.bases.tool.Segment(propValue);
				string fieldValue = GetField(propValue,"excel_hiderows");
				if(fieldValue!=null)hideRows =Convert.ToBoolean( fieldValue);
				fieldValue = GetField(propValue,"excel_hidecols");
				if(fieldValue!=null) hideCols = Convert.ToBoolean(fieldValue);
			}

			//报表第1列在图表中的起始列号
			short col = firstCol;
			//被隐藏掉的行数
			short invisibleRows = (short)0;
			//报表第1行在图表中的起始行号
			short row = firstRow;
			
			//将数据存储到数组
			object[,] data = new object[rowEnd+1,colCount];
			string[] bs = new string[8];
			bool colWidthsSet = false;
			for(int j=rowStart;j<=rowEnd;j++)//跳过标题和注脚
			{
				float rowHeight = (short)csp.getRowHeight(j);
				// Heights are divided by 1.33, so 20 becomes about 15.04.
				rowHeight = float.Parse((Convert.ToDouble(rowHeight)/1.33).ToString());
				if(!csp.isRowVisible(j))
				{
					// Dropped rows are counted in invisibleRows so later rows move up; hidden rows
					// that are kept get height 0.
					if(!hideRows)rowHeight = (float)0;
					else{
						invisibleRows ++;
						continue;
					}
				}
				//调整行高
				Range r = sheet.get_Range(sheet.Cells.get_Item(j-invisibleRows,1),(object)sheet.Cells[j-invisibleRows,1]);
				r.RowHeight = rowHeight;

				//被隐藏掉的列数
				short invisibleCols = (short)0;
				col = firstCol;
				for(int i=1;i<colCount;i++)
				{
					double colWidth = csp.getColWidth(i);
					// Widths are divided by 8, so 64 becomes 8.
					colWidth = (double)(colWidth/8);
					if(!csp.isColVisible(i))
					{
						if(!hideCols)
							colWidth = 0;
						else
						{
							invisibleCols ++;
							continue;
						}
					}
					//调整列宽
					if(!colWidthsSet)
						sheet.get_Range(sheet.Cells.get_Item(1,i-invisibleCols),sheet.Cells.get_Item(1,i-invisibleCols)).ColumnWidth = colWidth;


					//cellset中的合并列，对应到excel需要合并多列
					int colSpan = 1;
					//cellset中的合并行，对应到excel需要合并多行
					int rowSpan = 1;
					if(csp.isMerged(j,i))
					{
						// Only the first cell of a merged area is merged and written; its other
						// cells advance col and are skipped.
						if(!csp.isMergedFirstCell(j,i))
						{
							col ++;
							continue;
						}
						//处理合并格
						colSpan = csp.getColSpan(j,i,hideCols);
						rowSpan = csp.getRowSpan(j,i,hideRows);
						//合并区域到一个单元格
						sheet.get_Range(sheet.Cells.get_Item(j-invisibleRows,i-invisibleCols),sheet.Cells.get_Item(j+rowSpan-1-invisibleRows,i+colSpan-1-invisibleCols)).MergeCells=true;
					}
					//取出每个单元格的值
					ec = new ExcelCell(cellset,j,i,wb,fonts,styles,formats,sheet,colSpan,rowSpan,invisibleRows,invisibleCols,FormatStyle); 

					ec.SetStyle(bs);
					if(ec.isVisible())
					{
						object colValue = csp.getPropertyValue(j,i,4101);
						int colType = int.Parse(colValue.ToString());
						object objcolHeight = csp.getPropertyValue(j,i,4414);
						// When property 4414 exceeds 1, the cell takes the picture branch even if
						// its type is text. Pictures come from property 4105 and other non-text
						// cells from 4102. Values that are not byte arrays write nothing.
						bool isPic = (objcolHeight!=null && (int)objcolHeight>1)?true:false;
						if(colType ==  com.fenterel.report.cellset.CellPropertyDefine.CDT_TEXT&&!isPic)
						{//字符串
							string celltext = ec.getText();
							data[j-invisibleRows-1,i-invisibleCols-1] = celltext;
						}
						else
						{//含有图片 
							if(isPic) colValue = csp.getPropertyValue(j,i,4105);
							else colValue = csp.getPropertyValue(j,i,4102);
							if(colValue!=null&&colValue is byte[])
							{                          
								byte[] data2=(byte[])colValue;
								short colspan = (short)(i + csp.getColSpan(j,i, hideCols) -2);
								int rowspan = (j + csp.getRowSpan(j,i, hideRows) -2);

								int cellpicstyle = (int)csp.getPropertyValue(j,i,4109);
								System.Drawing.Image img = null;
								// Only pictures with style CAS_FIXED are inserted. They keep the
								// image's own size divided by 1.33, with 3 taken off the height.
								if(cellpicstyle == CellPropertyDefine.CAS_FIXED)
								{
									int wid = csp.getMergedWidth(j,i,hideCols);
									int hei = csp.getMergedHeight(j,i,hideRows);
									if(img == null) 
									{
										System.IO.MemoryStream ms = new System.IO.MemoryStream(data2);
										img = System.Drawing.Image.FromStream(ms);
									}
									float ww = float.Parse((Convert.ToDouble(img.Width)/1.33).ToString());
									float hh = float.Parse((Convert.ToDouble(img.Height)/1.33).ToString());
									string suffix = ".jpg";
									// AddPicture reads from a file, so the image is saved as a
									// temporary JPEG named from FilesName and the row number, then
									// deleted once inserted.
									img.Save(FilesName+j+suffix, System.Drawing.Imaging.ImageFormat.Jpeg);
							  
										//设置图片位置
										sheet.get_Range(sheet.Cells.get_Item(j-invisibleRows,i-invisibleCols),sheet.Cells[j + rowSpan-1-invisibleRows,i+colSpan-1-invisibleCols]).Select();
										// The picture is placed one point right of and below the
										// top-left cell of its area.
										float Left=Convert.ToSingle(sheet.get_Range(sheet.Cells.get_Item(j-invisibleRows,i-invisibleCols),sheet.Cells.get_Item(j-invisibleRows,i-invisibleCols)).Left)+1;
										float Top=Convert.ToSingle(sheet.get_Range(sheet.Cells.get_Item(j-invisibleRows,i-invisibleCols),sheet.Cells.get_Item(j-invisibleRows,i-invisibleCols)).Top)+1;
										sheet.Shapes.AddPicture(FilesName+j+suffix,Microsoft.Office.Core.MsoTriState.msoFalse,Microsoft.Office.Core.MsoTriState.msoTrue,Left,Top,ww,hh-3);
										//删除图片
										System.IO.File.Delete((FilesName+j+suffix));
								}
							}
						}
					}//end if isvisible
					col ++;
				}//end for col
				// Set after the first processed body row, so later rows leave column widths alone.
				colWidthsSet = true;
				if(row==-1)
				{
					break;
				}
				row ++ ;
			}//end for row

			sheet.get_Range(sheet.Cells.get_Item(1,1),sheet.Cells.get_Item(rowEnd,colCount)).Value2=data;
			Microsoft.Office.Interop.Excel.PageSetup  ps = sheet.PageSetup;
			int ppsize = CellPropertyDefine.CPS_A4;
			// A missing or non-int property 1201 keeps A4; only CPS_A5 selects A5.
			try
			{
				ppsize = (int)csp.getPropertyValue(0,0,1201);
			}catch(Exception e)
			{
			}
			XlPaperSize size = XlPaperSize.xlPaperA4;
			if( ppsize == com.fenterel.report.cellset.CellPropertyDefine.CPS_A5)
			{
				size = XlPaperSize.xlPaperA5;
			}
			ps.PaperSize = size;

			int po = com.fenterel.report.cellset.CellPropertyDefine.CPO_PORTRAIT;
			try
			{
				po = (int)csp.getPropertyValue(0,0,1202);
			}catch(Exception e)
			{
			}

			// The orientation is passed along so setMargin can move each value to another side in
			// landscape.
			setMargin(csp,sheet,1208,sheet.PageSetup.BottomMargin,po);
			setMargin(csp,sheet,1205,sheet.PageSetup.LeftMargin,po);
			setMargin(csp,sheet,1206,sheet.PageSetup.RightMargin,po);
			setMargin(csp,sheet,1207,sheet.PageSetup.TopMargin,po);
			int[] ss = new int[2];
			// Returns the last row and column used: with firstRow 0 and five body rows processed,
			// row is 5 and ss[0] is 4.
			ss[0] = row-1;
			ss[1] = col-1;
			return ss;
		}
 
		/// <summary>
		/// Returns true only if every character is an ASCII digit. An empty string gives true;
		/// signs or decimal points give false.
		/// </summary>
		public bool isnumeric(string str)
		{ 
			char[] ss= new char[str.Length];
			ss=str.ToCharArray();
			for (int i=0;i<ss.Length;i++)
				if(ss[i]<'0'||ss[i]>'9')
					return false;
			return true;
		} 
		
		private void setMargin(CellSetParser parser,Worksheet sheet,short key,double location,int orientation)
		{
			// An unreadable property keeps the 19 mm default.
			double basesize=19;
			try
			{
				basesize = Convert.ToDouble(parser.getPropertyValue(0,0,key));
			}catch(Exception e)
			{
			}
			// Margins are stored in millimetres and converted through inches to points; the default
			// of 19 mm becomes about 54.
			double size = basesize/25.4*72;
			// In landscape each key goes to the side a quarter turn away. The key that sets
			// BottomMargin in portrait sets LeftMargin here; likewise Left moves to Top, Top to
			// Right, and Right to Bottom.
			if(orientation == com.fenterel.report.cellset.CellPropertyDefine.CPO_LANDSCAPE)
			{
				switch(key)
				{
					case 1208:
						sheet.PageSetup.LeftMargin = size;
						break;
					case 1205:
						sheet.PageSetup.TopMargin = size;
						break;
					case 1207:
						sheet.PageSetup.RightMargin = size;
						break;
					case 1206:
						sheet.PageSetup.BottomMargin = size;
						break;
				}
			}
			else
			{
				switch(key)
				{
					case 1208:
						sheet.PageSetup.BottomMargin = size;
						break;
					case 1205:
						sheet.PageSetup.LeftMargin = size;
						break;
					case 1206:
						sheet.PageSetup.RightMargin = size;
						break;
					case 1207:
						sheet.PageSetup.TopMargin = size;
						break;
				}
			}
		}

		/// <summary>
		/// Serializes obj with BinaryFormatter into a memory stream and returns the stream's
		/// buffer.
		/// </summary>
		public static byte[] SerializeBinary(Object obj) 
		{ 
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(); 
			System.IO.MemoryStream mStream = new System.IO.MemoryStream(); 
			bf.Serialize(mStream, obj); 
			byte[] b = mStream.GetBuffer( ); 
			return b; 
		} 
		/// <summary>
		/// Returns FilesName without extension; the saved file is that path plus .xls. The finally
		/// block disposes even on failure, so one instance exports at most once.
		/// </summary>
		public string strPutOut()
		{
			string suffix = ".xls";

			try{
				// 添加Excel中的WorkSheet
				createWorkbook();

				// xlWorkbookNormal saves in the binary .xls format.
				wb.SaveAs(FilesName + suffix,XlFileFormat.xlWorkbookNormal,missing,missing,missing,missing,XlSaveAsAccessMode.xlNoChange,missing,missing,missing,missing,missing);
				wbs.Close();

				MyExcel.Quit();

				return FilesName;
			}catch(Exception e){
				throw e;
			}finally{
				Dispose();
			}
		}

		/// <summary>
		/// Releases the COM references from the sheet up to the application, forces a garbage
		/// collection, then kills the process recorded at construction.
		/// </summary>
		private void Dispose()
		{
			if(sheet!=null){
				System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
				sheet = null;
			}
			
			if(wb!=null){
				System.Runtime.InteropServices.Marshal.ReleaseComObject(wb);
				wb = null;
			}
			
			if(wbs!=null){
				System.Runtime.InteropServices.Marshal.ReleaseComObject(wbs);
				wbs = null;
			}
			
			if(MyExcel!=null){
				System.Runtime.InteropServices.Marshal.ReleaseComObject(MyExcel);
				MyExcel = null;
			}
			
			System.GC.Collect();
			KillExcelProcess();
		}
		
		public void KillExcelProcess()        
		{       
			// Ends the process named EXCEL that this export started.
			System.Diagnostics.Process[] localByName = System.Diagnostics.Process.GetProcessesByName("EXCEL");       
			foreach (System.Diagnostics.Process p in localByName)       
			{
				if(p.Id == excelPid) p.Kill();
			}
		} 
		#region 获取需要重复的行列
		/// <summary>
		/// Derives zero-based repeat ranges: left header columns shifted down by one, and rows from
		/// 0 to the combined title and top header extent. Example: title rows 1–2 and top header
		/// rows 3–4 give rows 0 to 3.
		/// </summary>
		private void setRepeatRowsCols(Microsoft.Office.Interop.Excel.Workbook wb,int page,com.fenterel.report.cellset.CellSet cellset)
		{
			com.fenterel.report.cellset.CellSetParser parser = new com.fenterel.report.cellset.CellSetParser(cellset);

			int firstRow = -1;
			int lastRow = -1;
			int firstCol = -1;
			int lastCol = -1;

			//取得页区域左表头
			com.fenterel.report.cellset.Field leftHeader = parser.LeftHeader;
			if(leftHeader != null)
			{
				firstCol = leftHeader.StartColumn-1;
				lastCol = leftHeader.EndColumn-1;
			}
			//取得页区域上表头
			com.fenterel.report.cellset.Field title = parser.TitleField;
			com.fenterel.report.cellset.Field topHeader = parser.TopHeader;
			if(title != null && topHeader != null)
			{
				firstRow = 0;
				lastRow = topHeader.EndRow - title.StartRow;
			}
			else
			{
				if(title == null && topHeader != null)
				{
					firstRow = 0;
					lastRow = topHeader.EndRow-topHeader.StartRow;
				}
				else if(title != null && topHeader == null)
				{
					firstRow = 0;
					lastRow = title.EndRow-title.StartRow;
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns true for any sheet and row.
		/// </summary>
		private bool setUserUnitName(Microsoft.Office.Interop.Excel.Worksheet sheet,int row)
		{
			return true;
		}
	}
}
