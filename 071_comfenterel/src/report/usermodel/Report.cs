using System;
using System.Web;
using System.Drawing.Printing;
using System.IO;
using com.fenterel.bases.util;
using com.fenterel.report.cellset;
using com.fenterel.report.view.html;
using com.fenterel.report.pager;
using com.fenterel.report.engine.function.datatype;
/*
	* This Class generate report
	*/
namespace com.fenterel.report.usermodel {
	/// <summary>
	/// A report wraps one CellSet; data set configs, arguments and the sub report list are parsed
	/// out of cell (0,0) on construction and written back there by the CellSet getter and saveTo.
	/// </summary>
	[Serializable] public class Report {
		protected internal CellSet cs;
		/// <summary>
		/// These three fields are not serialized, so after deserialization they are null until
		/// rebuilt; the CellSet getter and saveTo skip null ones.
		/// </summary>
		[NonSerialized] protected internal ReportDataSetConfigs dsc;
		[NonSerialized] protected internal Arguments args;
		[NonSerialized] protected internal com.fenterel.report.engine.SubRptList srl;
		/*
		* parameter CellSet cs,develop in report desinger engine 
		* before this class init,make a data base configure 
		* before create the CellSet instance
		*/
		public Report(CellSet cs) {
			this.cs = cs;
			dsc = extractDataSetConfigs();
			args = extractArguments();
			srl = extractSubReportList();
		}
		/*
		* parameter fileName ,disk file name of report ,
		* can only read raq format file
		*/
		public Report(string raqFileName) {
			// The stream is closed only if read() returns; an exception from the reader leaves the
			// file handle open.
			FileStream fis = new FileStream(raqFileName,FileMode.Open,FileAccess.Read);
			cs = new CellSetReader(fis).read();
			fis.Close();
			dsc = extractDataSetConfigs();
			args = extractArguments();
			srl = extractSubReportList();
		}
		public Report(Stream raqStream) {
			// The caller keeps ownership of raqStream; it is read but never closed here.
			cs = new CellSetReader(raqStream).read();
			dsc = extractDataSetConfigs();
			args = extractArguments();
			srl = extractSubReportList();
		}
		/*
		* parameter raqFile ,FileInfo instance of report
		*/
		public Report(FileInfo raqFile) {
			FileStream fis = new FileStream(raqFile.FullName,FileMode.Open,FileAccess.Read);
			cs = new CellSetReader(fis).read();
			fis.Close();
			dsc = extractDataSetConfigs();
			args = extractArguments();
			srl = extractSubReportList();
		}
		/*
		* parameter rowCount,height of the report grids
		* parameter colCount,width of the report grids 
		*/
		public Report(int rowCount,int colCount) {
			cs = new CellSet(rowCount,colCount);
			dsc = extractDataSetConfigs();
			args = extractArguments();
			srl = extractSubReportList();
		}
		/*
		* return the CellSet contained in this Report,
		* when this function invoked,it will insert ReportDataSetConfigs, arguments
		* and sub report list into cs
		*/
		public virtual CellSet CellSet {
			// Every read of this property rewrites properties 1102, 1105 and 1108 of cell (0,0),
			// so changes made to dsc, args or srl reach the CellSet only through this getter or
			// saveTo.
			get {
				if(dsc!=null)
					cs.setPropertyValue(0,0,1102,dsc.ToString());
				if(args!=null)
					cs.setPropertyValue(0,0,1105,args.ToString());
				if(srl!=null)
					cs.setPropertyValue(0,0,1108,srl.ToString());
				return cs;
			}

		}
		/*
		* return row count of report
		*/
		public virtual int RowCount {
			get {
				return cs.Row;
			}
		}
		/*
		* return col count of report
		*/
		public virtual int ColCount {
			get {
				return cs.Column;
			}
		}
		/*
		* return split view count of report
		*/
		public virtual int SplitedColumns {
			get {
				object v = cs.getPropertyValue(0,0,1106);
				if(v==null) {
					return 1;
				} else {
					// The stored value must be a boxed int; any other type makes this cast throw.
					return (int)v;
				}

			}
			set {
				// Values below 1 are stored as 1, so there is always at least one split view.
				if(value<1) {
					value = 1;
				}
				cs.setPropertyValue(0,0,1106,value);
			}
		}


		/*
		* set paper type for convert to pdf when print
		*/
		public virtual int PaperType {
			set {
				cs.setPropertyValue(0,0,1201,value);
			}
		}
		/*
		* get paper orientation,we only support Landscape and Vert
		*/
		public virtual int PaperOrientation {
			get {
				object v = cs.getPropertyValue(0,0,1202);
				if(v==null) {
					// With nothing stored the orientation reads as 2, the same value the setter
					// falls back to.
					return 2;
				} else {
					return (int)v;
				}

			}
			set {
				// Only 1 and 2 are accepted; anything else is stored as 2.
				if(value<1||value>2) {
					value = 2;
				}
				cs.setPropertyValue(0,0,1202,value);
			}
		}
		/*
		* page format of report model
		*/
		public virtual PageSettings PaperFormat {
			get {
				CellSetParser parser = new CellSetParser(cs);
				return  parser.PageFormat;
			}
		}
		/*
		* paramter col ,the report column index start from 1
		*intert a column before this column specified by this param
		*/
		public virtual void insertCol(int col) {
			cs.insertColumn(col);
		}
		/*
		* parameter col ,the report column index start from 1
		* insert colNum columns and insert before the column specified by 
		* the col parameter
		*/
		public virtual void insertCols(int col, int insertColNum) {
			// Each insert goes in at the same index, so the new columns stack in front of the
			// column that was at col; with insertColNum of 0 or less nothing happens.
			for(int i =0;i<insertColNum;i++ ) {
				insertCol(col);
			}
		}
		/*
		* parameter row ,the report row index start from 1
		*intert a row before this row specified by this param
		*/
		public virtual void insertRow(int row) {
			cs.insertRow(row);
		}
		/*
		* parameter row ,the report row index start from 1
		* insert rowNum rows and insert before the row specified by 
		* the row parameter
		*/
		public virtual void insertRows(int row, int insertRowNum) {
			for(int i =0;i<insertRowNum;i++ ) {
				insertRow(row);
			}
		}

		/*
		* set paper width when print(unit cm)
		*/
		public virtual void setPaperWidth(float width) {
			// The width is stored only when a paper type is set and equals CPS_USERDEFINED; with
			// no paper type it is ignored as well.
			object ogj = cs.getPropertyValue(0,0,1201);
			if(ogj==null) {
				//ignore config if paper type not custom
			} else {
				if((int)ogj!=CellPropertyDefine.CPS_USERDEFINED) {
					return;
				}
				cs.setPropertyValue(0,0,1203,width);
			}
		}
		/*
		* get paper width at print(unit cm)
		*/
		public virtual double getPaperWidth() {
			CellSetParser parser = new CellSetParser(cs);
			PageSettings page = parser.PageFormat;
			// PaperSize is in hundredths of an inch; *72/100 gives points and *25.4/72 gives
			// millimetres, so 827 becomes about 210.
			return page.PaperSize.Width*72/100*25.4/72;
		}
		/*
		* set paper height when print(unit cm)
		*/
		public virtual void setPaperHeight(float height) {
			object ogj = cs.getPropertyValue(0,0,1201);
			if(ogj==null) {
				//ignore config if paper type not custom
			} else {
				if((int)ogj!=CellPropertyDefine.CPS_USERDEFINED) {
					return;
				}
				cs.setPropertyValue(0,0,1204,height);
			}
		}
		public virtual double getPaperHeight() {
			CellSetParser parser = new CellSetParser(cs);
			PageSettings page = parser.PageFormat;
			return page.PaperSize.Height*72/100*25.4/72;
		}
		/*
		* set left margin of paper when print(unit cm)
		*/
		public virtual void setPaperLeftMargin(float margin) {
			cs.setPropertyValue(0,0,1205,margin);
		}
		/*
		* set right margin of paper when print(unit cm)
		*/
		public virtual void setPaperRightMargin(float margin) {
			cs.setPropertyValue(0,0,1206,margin);
		}
		/*
		* set top margin of paper when print(unit cm)
		*/
		public virtual void setPaperTopMargin(float margin) {
			cs.setPropertyValue(0,0,1207,margin);
		}
		/*
		* set bottom margin of paper when print(unit cm)
		*/
		public virtual void setPaperBottomMargin(float margin) {
			cs.setPropertyValue(0,0,1208,margin);
		}
		/*
		* get left margin of paper when print
		*/
		public virtual double getPaperLeftMargin() {
			object v = cs.getPropertyValue(0,0,1205);
			if(v==null) {
				// With nothing stored the margin reads as 25.
				return 25;
			} else {
				return Convert.ToDouble(v);
			}
		}
		/*
		 * get right margin of paper when print
		 */
		public virtual double getPaperRightMargin() {
			object v = cs.getPropertyValue(0,0,1206);
			if(v==null) {
				return 25;
			} else {
				return Convert.ToDouble(v);
			}
		}
		/*
		* get top margin of paper when print
		*/
		public virtual double getPaperTopMargin() {
			object v = cs.getPropertyValue(0,0,1207);
			if(v==null) {
				return 25;
			} else {
				return Convert.ToDouble(v);
			}
		}
		/*
		* get bottom margin of paper when print
		*/
		public virtual double getPaperBottomMargin() {
			object v = cs.getPropertyValue(0,0,1208);
			if(v==null) {
				return 25;
			} else {
				return Convert.ToDouble(v);
			}
		}


		/*
		* set col cell value
		* parameter col: col index
		* parameter propId:property id ,see property values in com.fenterel.report.cellset.CellPropertyDefine
		* parameter value:value of cell specify the row and col in report
		*/
		public virtual void setColValue(int col,short propId,object value) {
			cs.setPropertyValue(0,col,propId,value);
		}
		/*
		* get col cell value
		* parameter col: col index
		* parameter propId:property id
		*/
		public virtual object getColValue(int col,short propId) {
			return cs.getPropertyValue(0,col,propId);
		}
		/*
		* set cell property value
		* parameter row: row index
		* parameter col: col index
		* parameter propId:property id ,see property values in com.fenterel.report.cellset.CellPropertyDefine
		* parameter value:value of cell specify the row and col in report
		*/
		public virtual void setValue(int row,int col,short propId,object value) {
			cs.setPropertyValue(row,col,propId,value);
		}
		/*
		* set cell expression and cell value,
		*/
		public virtual void setValue(int row,int col,object value) {
			// Both the display value (4102) and the expression (4105) get the same object, so the
			// cell shows it without having to be calculated.
			cs.setPropertyValue(row,col,4102,value);
			cs.setPropertyValue(row,col,4105,value);
		}
		//search row and col number of cell which jsp variable name is
		//parameter cellJspVarName ,eg c6 ,d7... which must lower or upper case
		public virtual int[] getRowColNo(string cellJspVarName) {
			int rowCount=RowCount,colCount=ColCount;
			// Both loops start at 1 and stop before RowCount and ColCount, so row 0 and column 0
			// are never searched; the match ignores case and surrounding spaces on the stored
			// name. Returns null when nothing matches.
			for(int i=1;i<rowCount;i++) {
				for(int j=1;j<colCount;j++) {
					String tmpStr = (String)getValue(i,j,4702); //get jsp var name
					if(tmpStr!=null&&tmpStr.Trim().Length>0) {
						if(tmpStr.Trim().ToUpper().Equals(cellJspVarName.ToUpper())) {
							return new int[]{i,j};
						}
					}

				}
			}
            return null;
		}
		/*
		* get cell value specify the row and col in report
		* parameter row: row index
		* parameter col: col index
		* parameter propId: propety Id ,see property values in com.fenterel.report.cellset.CellPropertyDefine
		*/
		public virtual object getValue(int row,int col,short propId) {
			return cs.getPropertyValue(row,col,propId);
		}

		/*
		 * get value of cell show in html report ,can be number,string and Date
		 */
		public virtual object getValue(int row,int col) {
			return cs.getPropertyValue(row,col,4102);
		}
		/*
		* parameter os,output stream to write the report to
		*/
		public virtual void saveTo(System.IO.Stream os) {
			// As in the CellSet getter, null ones among dsc, args and srl are skipped.
			if(dsc!=null)
				cs.setPropertyValue(0,0,1102,dsc.ToString());
			if(args!=null)
				cs.setPropertyValue(0,0,1105,args.ToString());
			if(srl!=null)
				cs.setPropertyValue(0,0,1108,srl.ToString());
			// The template is written as GBK text. The writer is neither flushed nor closed here.
			StreamWriter tmp=new StreamWriter(os,System.Text.Encoding.GetEncoding("GBK"));
			new CellSetWriter(cs).write(tmp);
		}
		/*
		* create html of the first page of the report
		*/

		public virtual string toHTMLString(string reportName,HttpContext httpContext) {
			// 默认缩放100%
			return toHTMLString(reportName,httpContext,1.0f);
		}

		public virtual string toHTMLString(string reportName,HttpContext httpContext,float scale) {
			// 只显示第一页
			PageBuilder pager =new com.fenterel.report.pager.PageBuilder(cs,999999999,999999999);
			HtmlReport report= new HtmlReport(pager.getPage(1),reportName,httpContext.Request.ApplicationPath,httpContext);
			report.Scale=scale;
			return report.generateHtml();
		}
		public virtual string toHTMLString(string reportName,string domainAndPort,string appMap,float scale) {
			// 只显示第一页
			PageBuilder pager =new com.fenterel.report.pager.PageBuilder(cs,999999999,999999999);
			// No HttpContext is passed, so the application root comes from domainAndPort plus
			// appMap.
			HtmlReport report=new HtmlReport(pager.getPage(1),reportName,appMap,null);
			report.AppRoot=domainAndPort+appMap;
			report.Scale=scale;
			return report.generateHtml();
		}
		/*
		* create report model data base configs while initialize ,configs extracted from
		* CellSet instance
		*/
		private ReportDataSetConfigs extractDataSetConfigs() {
			object value = cs.getPropertyValue(0,0,1102);
			// A missing property gives an empty string rather than null, so a ReportDataSetConfigs
			// object is always created.
			string dscXML = "";
			if(value!=null) {
				dscXML = value.ToString();			
			} 
			
			return new ReportDataSetConfigs(dscXML);
		}

		/*
		* create report model params,this method extracted from
		* CellSet instance property
		*/
		private Arguments extractArguments() {
			object value = cs.getPropertyValue(0,0,1105);
			string argsXML = "";
			if(value!=null) {
				argsXML = value.ToString();
			} 
			return new Arguments(argsXML);
		}

		/*
		* create sub report list form CellSet instance
		*/
		private com.fenterel.report.engine.SubRptList extractSubReportList() {
			object value = cs.getPropertyValue(0,0,1108);
			string srlXML = "";
			if(value!=null) {
				srlXML = value.ToString();
			} 
			return new com.fenterel.report.engine.SubRptList(srlXML);
		}
		/*
		* create inner use report instance
		*/
		public Report() {
		}
		
	}
}

namespace com.fenterel.report.engine {
	/*
	* this Exception is thrown only if report cell is expression and value empty
	* or the calculate result of expression is null,such as upCell(-1) in the first
	* row "A1" situation.It thrown when calculate the report and not catched.so
	* when the report is calculate after this Exception occured,outside a cell which
	* reference D10 in excel or empty row where expression rownumber() will return null
	*/
	[Serializable] public class SequenceNotSetValueException : SystemException {
		protected internal ExtCell cell;
		public SequenceNotSetValueException(ExtCell cell) {
			this.cell = cell;
		}
		/*
		* get ExtCell instance which the exception is
		*/
		public virtual ExtCell Cell {
			get {
				return cell;
			}
		}
		/*
		* return exception description
		*/
		public override string Message {
			get {
				return "单元格没有设置值或者计算错误";
			}
		}
	}
}
