/*
 * Copies one report cell's layout into an Excel worksheet through Office interop. The constructor
 * records the cell set position, the target sheet, the span and the hidden-row and hidden-column
 * offsets. SetStyle then reads alignment, wrap, per-edge border and background properties from the
 * cell set. It writes them to the matching worksheet range, with fonts coming from getFont.
 * FormatStyle controls how much is written: "2" writes nothing, "1" writes only alignment and
 * font, and any other value writes everything. getText and getValue supply the cell's display
 * text, preferring the text property over the raw value.
 */
using System;
using System.Drawing;
using System.Web;

using com.fenterel.bases.util;
using com.fenterel;
using com.fenterel.report.cellset;
using com.fenterel.bases.dictionary;
using com.fenterel.report.resources;
using com.fenterel.bases.dataset;
using com.fenterel.report.scalable;
using com.fenterel.report.FormulaCalculate;
using com.fenterel.bases.jdbc;
using System.Collections;
using Excel = Microsoft.Office.Interop.Excel;



namespace com.fenterel.report.view {
  public class ExcelCell {
		//定义Excel操作类
		//Excel报表
	
	  private CellSet cs;
     private int row;
		private int col;

		//定义
		Excel.Workbooks wbs;
		Excel.Workbook wb;
		ArrayList styles;
		ArrayList fonts;
		Hashtable formats;


		Excel.Worksheet sheet;
		int colSpan;
		int rowSpan;
		/// <summary>
		/// hidRow and hidCol are subtracted from cell-set coordinates to get sheet coordinates. For
		/// example, row 5 with hidRow 2 lands on sheet row 3.
		/// </summary>
		short hidRow;
		short hidCol;
		string[] sFonts;
    string FormatStyle;//是否显示格式
		public ExcelCell(CellSet cs, int row, int col,Excel.Workbook wb,ArrayList fonts,ArrayList styles, Hashtable formats,
			Excel.Worksheet sheet,int colSpan,int rowSpan,short hidRow,short hidCol,string formatStyle) {
			this.cs = cs;
			this.row = row;
			this.col = col;

			this.wb = wb;


			//文件头里边的格式
			//获取样式
			this.fonts = fonts;
			this.styles = styles;
			this.formats = formats;

			this.sheet = sheet;
			this.rowSpan = rowSpan;
			this.colSpan = colSpan;
			this.hidRow = hidRow;
			this.hidCol = hidCol;
	    FormatStyle = formatStyle;
			
			}


	   /// <summary>
	   /// Every property key is read into locals first, and properties returning null keep the
	   /// defaults set here. All locals are then written to the range in one pass.
	   /// </summary>
	   public void SetStyle(string[] sfonts) {
		sFonts = sfonts;
		
	   Excel.XlHAlign hAlign = Excel.XlHAlign.xlHAlignGeneral;
	   Excel.XlVAlign vAlign = Excel.XlVAlign.xlVAlignCenter;
	   bool wordWrap = false; 

	   Excel.XlLineStyle utLStyle = Excel.XlLineStyle.xlLineStyleNone;
	   int utLColor = 0;
	   Excel.XlLineStyle dtLStyle = Excel.XlLineStyle.xlLineStyleNone;
	   int dtLColor = 0;
	   Excel.XlLineStyle ltLStyle = Excel.XlLineStyle.xlLineStyleNone;
	   int ltLColor = 0;
	   Excel.XlLineStyle rtLStyle = Excel.XlLineStyle.xlLineStyleNone;
	   int rtLColor = 0;
		   Excel.XlBorderWeight utLWeight = Excel.XlBorderWeight.xlMedium;
		   Excel.XlBorderWeight dtLWeight = Excel.XlBorderWeight.xlMedium;
		   Excel.XlBorderWeight ltLWeight = Excel.XlBorderWeight.xlMedium;
		   Excel.XlBorderWeight rtLWeight = Excel.XlBorderWeight.xlMedium;

	   // Background starts as white in OLE form. Only a different colour is written later, so
	   // white cells keep the sheet's default fill.
	   int backColor = getColor(Color.White.ToArgb());

	   object pv;
	   for (int i = 0; i < CellPropertyDefine.prop_keys.Length; i++) {
		short key = CellPropertyDefine.prop_keys[i];
		pv = cs.getPropertyValue(row, col, key);
		if (pv == null)
		  continue;
		switch (key) {
		  case CellSet.CELL_ALIGN:
			int aCode = ((int)pv);
			if (aCode == CellPropertyDefine.CA_LEFT)
			  hAlign = Excel.XlHAlign.xlHAlignLeft;
			if (aCode == CellPropertyDefine.CA_CENTER)
			  hAlign = Excel.XlHAlign.xlHAlignCenter;
			if (aCode == CellPropertyDefine.CA_RIGHT)
			  hAlign = Excel.XlHAlign.xlHAlignRight;
			break;
		  case CellSet.CELL_VALIGN:
			int vCode = ((int)pv);
			if(vCode == CellPropertyDefine.CVA_TOP)
			  vAlign = Excel.XlVAlign.xlVAlignTop;
			if(vCode == CellPropertyDefine.CVA_MIDDLE)
			  vAlign = Excel.XlVAlign.xlVAlignCenter;
			if(vCode == CellPropertyDefine.CVA_BOTTOM)
			  vAlign = Excel.XlVAlign.xlVAlignBottom;
			break;
		  case CellSet.CELL_TEXTWRAP:
			if ((bool)pv) { wordWrap = true;}
			break;
	   // Border
		  case CellSet.CELL_BORDER_UTSTYLE:
			// The width property is consulted only when a style property exists for that edge.
			// Both style and weight are derived from it.
			utLStyle = getBorderStyle(
				pv,
				cs.getPropertyValue(row, col, CellSet.CELL_BORDER_UTWIDTH));
			utLWeight = getBorderWeight(
				pv,
				cs.getPropertyValue(row, col, CellSet.CELL_BORDER_UTWIDTH));
			break;
		  case CellSet.CELL_BORDER_UTCOLOR:
			utLColor = getColor(pv);
			break;

		  case CellSet.CELL_BORDER_RTSTYLE:
			rtLStyle = getBorderStyle(
				pv,
				cs.getPropertyValue(row, col, CellSet.CELL_BORDER_RTWIDTH));
			rtLWeight = getBorderWeight(
				pv,
				cs.getPropertyValue(row, col, CellSet.CELL_BORDER_RTWIDTH));
			break;
		  case CellSet.CELL_BORDER_RTCOLOR:
			rtLColor = getColor(pv);
			break;

		  case CellSet.CELL_BORDER_DTSTYLE:
			dtLStyle = getBorderStyle(
				pv,
				cs.getPropertyValue(row, col, CellSet.CELL_BORDER_DTWIDTH));
			dtLWeight = getBorderWeight(
				pv,
				cs.getPropertyValue(row, col, CellSet.CELL_BORDER_DTWIDTH));
			break;
		  case CellSet.CELL_BORDER_DTCOLOR:
			dtLColor = getColor(pv);
			break;

		  case CellSet.CELL_BORDER_LTSTYLE:
			ltLStyle = getBorderStyle(
				pv,
				cs.getPropertyValue(row, col, CellSet.CELL_BORDER_LTWIDTH));
			ltLWeight = getBorderWeight(
				pv,
				cs.getPropertyValue(row, col, CellSet.CELL_BORDER_LTWIDTH));
			break;
		  case CellSet.CELL_BORDER_LTCOLOR:
			ltLColor = getColor(pv);
			break;

		  case CellSet.CELL_BGCOLOR:
			backColor = getColor(pv);
			break;
		}
	  }
	   Excel.Range range;
	   //格式化时不导出样式
       if (FormatStyle == "2")
       {

       }
       else
       {
           
           // The range covers rowSpan by colSpan cells from the shifted corner. For example, row
           // 4, col 2, rowSpan 2, colSpan 3 with no offsets spans sheet cells (4,2) to (5,4).
           range = sheet.get_Range(sheet.Cells[row - hidRow, col - hidCol], sheet.Cells[row + rowSpan - 1 - hidRow, col + colSpan - 1 - hidCol]);
           range.HorizontalAlignment = hAlign;
           range.VerticalAlignment = vAlign;
           // Font settings are applied only when the cell has non-empty display text.
           if (getText() != null && getText() != "")
           {
               getFont(range);
           }
           //格式化时不要边框和背景色
           if (FormatStyle == "1")
           {
               // With FormatStyle "1" the cell keeps alignment and font but gets no shrink-to-fit,
               // borders, wrap or background.
               return;
           }

           range.ShrinkToFit = true;


           // An edge is written only when its style is not none. Its colour comes from the
           // matching colour property, or 0 when unset.
           if (utLStyle != Excel.XlLineStyle.xlLineStyleNone) {
               range.Borders[Excel.XlBordersIndex.xlEdgeTop].LineStyle = utLStyle;
               range.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = utLColor;
           }



           if (rtLStyle != Excel.XlLineStyle.xlLineStyleNone) {
               range.Borders[Excel.XlBordersIndex.xlEdgeRight].LineStyle = rtLStyle;
               range.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = rtLColor;
           }



           if (dtLStyle != Excel.XlLineStyle.xlLineStyleNone) {
               range.Borders[Excel.XlBordersIndex.xlEdgeBottom].LineStyle = dtLStyle;
               range.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = dtLColor;
           }



           if (ltLStyle != Excel.XlLineStyle.xlLineStyleNone) {
               range.Borders[Excel.XlBordersIndex.xlEdgeLeft].LineStyle = ltLStyle;
               range.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = ltLColor;
           }

           //excel 里有自动换行，如果按照文本格式输出，那么不管是否自动换行，都会被截断；
           //所以这种情况下，要加上此段。
           if (wordWrap) {
               range.WrapText = wordWrap;
           }

           if (backColor!= getColor(Color.White.ToArgb())) {
               range.Interior.Color = backColor;
           }

	   }
		}


	
	
	/// <summary>
	/// Walks all property keys just to find the wrap flag. The result is true only when that flag
	/// is present and true.
	/// </summary>
	public bool Iswrap() {
		bool rtn=false;

		object pv;
		for (int i = 0; i < CellPropertyDefine.prop_keys.Length; i++) {
		  short key = CellPropertyDefine.prop_keys[i];
		  pv = cs.getPropertyValue(row, col, key);
		  if (pv == null)
			continue;
		  switch (key) {
		 
			case CellSet.CELL_TEXTWRAP:
			  if ((bool)pv) { rtn = true;}
			  break;
		  }
		}
		return rtn;
	  }
	//后期如果需要设置，要改成关于excel对应的style行为。
	private Excel.XlLineStyle getBorderStyle(object borderStyle, object borderWidth) {
	  float bWidth = 1;
	  if(borderWidth != null) {
		bWidth = float.Parse(borderWidth.ToString());
	  }
	  // Maps the cell-set border code to an Excel line style. Dotted maps to dash-dot, and unknown
	  // codes fall back to continuous.
	  int bStyle = int.Parse(borderStyle.ToString());

	  if (bStyle == CellPropertyDefine.CBS_DASHED)
		return Excel.XlLineStyle.xlDash;
	  else if(bStyle == CellPropertyDefine.CBS_DOTTED)
		return Excel.XlLineStyle.xlDashDot;
	  else if(bStyle == CellPropertyDefine.CBS_DOUBLE)
		return Excel.XlLineStyle.xlDouble;
	  else if(bStyle == CellPropertyDefine.CBS_NONE)
		return Excel.XlLineStyle.xlLineStyleNone;
	  else if(bStyle == CellPropertyDefine.CBS_SOLID)
		return Excel.XlLineStyle.xlContinuous;

	  return Excel.XlLineStyle.xlContinuous;
	}


	//后期如果需要设置，要改成关于excel对应的style行为。
	private Excel.XlBorderWeight getBorderWeight(object borderStyle, object borderWidth) {
	  float bWidth = 1;
	  if(borderWidth != null) {
		bWidth = float.Parse(borderWidth.ToString());
	  }
	  int bStyle = int.Parse(borderStyle.ToString());

	  // The weight depends on width: below 0.75 is hairline, up to 1.0 is thin, up to 1.5 is
	  // medium and up to 2.0 is thick, so 1.2 gives medium. Wider borders get weight 0 for the
	  // none style and thin otherwise.
	  if(bWidth < 0.75){
		return Excel.XlBorderWeight.xlHairline;
	  } else if( bWidth <= 1.0)   {
		return Excel.XlBorderWeight.xlThin;
	  } else if( bWidth <= 1.5)   {
		return Excel.XlBorderWeight.xlMedium;
	  } else if( bWidth <= 2.0)   {
		return Excel.XlBorderWeight.xlThick;
	  } else if(bStyle == CellPropertyDefine.CBS_NONE) {
		return (Excel.XlBorderWeight)0;
	  }
	  return Excel.XlBorderWeight.xlThin;
	}


	private int getColor(Object c) {
	   // Parses the value's text as a signed ARGB integer and converts it to the OLE colour value
	   // Excel uses. Non-numeric text throws FormatException.
	   return System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(int.Parse(c.ToString())));
	}

	public bool isVisible() {
		object o = cs.getPropertyValue(row, col, CellSet.CELL_VISIBLE);
		// A cell with no visibility property counts as visible.
		if (o == null) {
			return true;
		} else
			return (bool)o;
	}


	//得到单元格显示的文本
	public string getText()
	{
		try
		{
			// Display text wins over the raw value. Any exception, such as a text property that is
			// not a string, yields an empty string.
			string str=(string)cs.getPropertyValue(row,col,CellSet.CELL_TEXT);
			if(str!=null)
				return str;
			else
				return getValue();
		}
		catch(Exception e)
		{
			return "";
		}
	}

   
	//得到单元格的值
	public string getValue() 
	{
		// A null value gives an empty string. Every other value, byte arrays included, is turned
		// to text with ToString.
		object o=cs.getPropertyValue(row,col,CellSet.CELL_VALUE);
		if (o == null) {
			return "";
		} else {
			string value="";
			if ( o is byte[])
			{
				try
				{
					value=o.ToString();
				}
				catch(Exception e)
				{}
			}
			else
				value=o.ToString();
			return value;
		}
	}

	//设置单元格的字体
	private void getFont(Excel.Range range)
	{
		// Unset properties default to the fixed font name, size 12 and black. The size written is
		// two less, so 12 becomes 10.
		object o=cs.getPropertyValue(row,col,CellSet.CELL_FONT_NAME);
		string name="宋体";
		if (o != null)
			name = o.ToString();


		o=cs.getPropertyValue(row,col,CellSet.CELL_FONTSIZE);
		short size=12;
		if (o != null)
			size = short.Parse(o.ToString());

		o=cs.getPropertyValue(row,col,CellSet.CELL_FONTCOLOR);
		int FontColor = getColor(System.Drawing.Color.Black.ToArgb());
		if (o != null)
			FontColor = getColor(o);     
      

		o=cs.getPropertyValue(row,col,CellSet.CELL_BOLD);
		bool b = false;
		if (o != null && ((bool)o))
			b=true;
    	
		o=cs.getPropertyValue(row,col,CellSet.CELL_ITALIC);
		bool i = false;
		if (o != null)
			i=(bool)o;
    

		o=cs.getPropertyValue(row,col,CellSet.CELL_UNDERLINE);
		bool u = false;
		if (o != null && ((bool)o))
			u=true;
			
		range.Font.Name = name;
		range.Font.Size = size - 2;
		range.Font.Color = FontColor;
		range.Font.Bold = b;
		range.Font.Italic = i;
		range.Font.Underline = u;


	}
  }
}
