/*
 * Reads layout facts out of a CellSet for rendering and printing. Index 0 is reserved: row
 * properties live at (row, 0), column properties at (0, col) and sheet-wide settings at (0, 0), so
 * every scan runs from 1 to Row-1 or Column-1. Row regions (title, headers, footers) are found by
 * scanning row types for a contiguous run, and DataField and LeftHeader derive their bounds from
 * those regions. Sizes add up per-row heights and per-column widths, skipping hidden rows and
 * columns where asked. Merge helpers compare neighbouring merge expressions to find region edges,
 * and the paper settings map a paper-type code to millimetres and convert it to points or
 * hundredths of an inch.
 */
namespace com.fenterel.report.cellset
{
	using System;
	
	public class CellSetParser
	{
		/// <summary>
		/// This is the only state, and every member reads it live, so results follow any change
		/// made to the cell set between calls.
		/// </summary>
		private CellSet cellset;
		public virtual int RowCount
		{
			get
			{
				return this.cellset.Row;
			}
			
		}
		public virtual int ColCount
		{
			get
			{
				return this.cellset.Column;
			}
			
		}
		/// <summary>
		/// Null when no row is typed as title; the other row-type properties below behave the same
		/// way.
		/// </summary>
		public virtual Field TitleField
		{
			get
			{
				return getRowField(CellPropertyDefine.CRT_TITLE);
			}
			
		}
		public virtual Field TopHeader
		{
			get
			{
				return getRowField(CellPropertyDefine.CRT_TABLE_HEADER);
			}
			
		}
		public virtual Field FooterField
		{
			get
			{
				return getRowField(CellPropertyDefine.CRT_TABLE_FOOTER);
			}
			
		}
		public virtual Field PageHeader
		{
			get
			{
				return getRowField(CellPropertyDefine.CRT_PAGE_HEADER);
			}
			
		}
		public virtual Field PageFooter
		{
			get
			{
				return getRowField(CellPropertyDefine.CRT_PAGE_FOOTER);
			}
			
		}
		/// <summary>
		/// Finds the first contiguous run of columns whose CCP_TYPE is CCT_TABLE_HEADER. Unlike
		/// getRowField, a column with no type also ends the run once it has started. The header
		/// runs from just below the top header (or below the title when there is no top header, or
		/// from row 1 when neither exists) down to the last row.
		/// </summary>
		public virtual Field LeftHeader
		{
			get
			{
				Field header = new Field();
				bool firstCellFlag = false;
				int startCol = - 1;
				int endCol = - 2;
				int startRow = - 1;
				int endRow = - 2;
				for (int col = 1; col < this.cellset.Column; col++)
				{
					System.Object type = this.cellset.getPropertyValue(0, col, CellPropertyDefine.CCP_TYPE);
					// The cast unboxes, so a stored type must be a boxed int.
					if (type != null && ((System.Int32) type == CellPropertyDefine.CCT_TABLE_HEADER))
					{
						if (!firstCellFlag)
						{
							startCol = col;
							firstCellFlag = true;
						}
						endCol = col;
					}
					else
					{
						if (firstCellFlag)
						{
							break;
						}
					}
				}
				if (!firstCellFlag)
				{
					return null;
				}
				Field tmpField = TopHeader;
				if (tmpField == null)
					tmpField = TitleField;

                if (tmpField == null)
				{
					startRow = 1;
				}
				else
				{
					startRow = tmpField.EndRow + 1;
				}
				header.StartRow = startRow;
				header.EndRow = RowCount - 1;
				header.StartColumn = startCol;
				header.EndColumn = endCol;
				return header;
			}
			
		}
		/// <summary>
		/// Data rows start after the top header, else after the title, else at row 1. They end
		/// before the table footer, else before the page footer, else at the last row. For example,
		/// title rows 1 to 2, no top header and a footer starting at row 20 give data rows 3 to 19
		/// across columns 1 to Column-1. The result is never null, and if the regions leave no rows
		/// between them, EndRow comes out below StartRow.
		/// </summary>
		public virtual Field DataField
		{
			get
			{
				int startRow;
				int endRow;
				Field tmpField = TopHeader;
				if (tmpField == null)
				{
					tmpField = TitleField;
				}
				
				if (tmpField == null)
				{
					startRow = 1;
				}
				else
				{
					startRow = tmpField.EndRow + 1;
				}
				
				tmpField = FooterField;
				if (tmpField == null)
				{
					tmpField = PageFooter;
					
					if (tmpField == null)
					{
						endRow = this.cellset.Row - 1;
					}
					else
					{
						endRow = tmpField.StartRow - 1;
					}
				}
				else
				{
					endRow = tmpField.StartRow - 1;
				}
				Field f = new Field();
				f.StartRow = startRow;
				f.EndRow = endRow;
				f.StartColumn = 1;
				f.EndColumn = this.cellset.Column - 1;
				return f;
			}
			
		}
		/// <summary>
		/// Adds the widths of visible columns only, while CellSetEditWidth below also counts hidden
		/// columns; the two height properties split the same way.
		/// </summary>
		public virtual int CellSetWidth
		{
			get
			{
				int width = 0;
				for (int col = 1; col < ColCount; col++)
				{
					if (isColVisible(col))
					{
						width += getColWidth(col);
					}
				}
				return width;
			}
			
		}
		public virtual int CellSetHeight
		{
			get
			{
				int height = 0;
				for (int row = 1; row < RowCount; row++)
				{
					if (isRowVisible(row))
					{
						height += getRowHeight(row);
					}
				}
				return height;
			}
			
		}
		public virtual int CellSetEditWidth
		{
			get
			{
				int width = 0;
				for (int col = 1; col < ColCount; col++)
				{
					width += getColWidth(col);
				}
				return width;
			}
			
		}
		public virtual int CellSetEditHeight
		{
			get
			{
				int height = 0;
				for (int row = 1; row < RowCount; row++)
				{
					height += getRowHeight(row);
				}
				return height;
			}
			
		}
		/// <summary>
		/// Reads the sheet's column count, treating a missing value as 1 and raising anything below
		/// 1 to 1.
		/// </summary>
		public virtual int Columns
		{
			get
			{
				System.Object o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_COLUMNS);
				if (o != null)
				{
					int columns = System.Convert.ToInt32((System.ValueType) o);
					return columns < 1?1:columns;
				}
				return 1;
			}
			
		}
		/// <summary>
		/// Maps the paper-type code to millimetres, using A4 (210 by 297) when the property is
		/// absent or the code matches none of the listed sizes. A user-defined type reads its own
		/// width and height and keeps the A4 figure for any value that is missing.
		/// </summary>
		public virtual System.Drawing.Printing.PageSettings PageFormat
		{
			get
			{
				System.Object o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PAPERTYPE);
				int paperType = CellPropertyDefine.CPS_A4;
				if (o != null)
				{
					paperType = System.Convert.ToInt32((System.ValueType) o);
				}
				double width = 210;
				double height = 297;
				if (paperType == CellPropertyDefine.CPS_A0)
				{
					width = 841;
					height = 1189;
				}
				else if (paperType == CellPropertyDefine.CPS_A1)
				{
					width = 594;
					height = 841;
				}
				else if (paperType == CellPropertyDefine.CPS_A2)
				{
					width = 420;
					height = 594;
				}
				else if (paperType == CellPropertyDefine.CPS_A3)
				{
					width = 297;
					height = 420;
				}
				else if (paperType == CellPropertyDefine.CPS_A4)
				{
					width = 210;
					height = 297;
				}
				else if (paperType == CellPropertyDefine.CPS_A5)
				{
					width = 148;
					height = 210;
				}
				else if (paperType == CellPropertyDefine.CPS_B0)
				{
					width = 1000;
					height = 1414;
				}
				else if (paperType == CellPropertyDefine.CPS_B1)
				{
					width = 707;
					height = 1000;
				}
				else if (paperType == CellPropertyDefine.CPS_B2)
				{
					width = 500;
					height = 707;
				}
				else if (paperType == CellPropertyDefine.CPS_B3)
				{
					width = 353;
					height = 500;
				}
				else if (paperType == CellPropertyDefine.CPS_B4)
				{
					width = 250;
					height = 353;
				}
				else if (paperType == CellPropertyDefine.CPS_B5)
				{
					width = 176;
					height = 250;
				}
				else if (paperType == CellPropertyDefine.CPS_B4_JIS)
				{
					width = 257;
					height = 364;
				}
				else if (paperType == CellPropertyDefine.CPS_B5_JIS)
				{
					width = 182;
					height = 257;
				}
				else if (paperType == CellPropertyDefine.CPS_USERDEFINED)
				{
					o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PAPERWIDTH);
					if (o != null)
					{
						width = (double)System.Convert.ToDouble((System.ValueType) o);
					}
					o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PAPERHEIGHT);
					if (o != null)
					{
						height = (double)System.Convert.ToDouble((System.ValueType) o);
					}
				}
				System.Drawing.Printing.PageSettings pageFormat = new System.Drawing.Printing.PageSettings();
				// Landscape is only a flag here: unlike PapeSize, the paper width and height below
				// are not swapped.
				pageFormat.Landscape = false;
				o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PAPERORIENTATION);
				if (o != null)
				{
					if (System.Convert.ToInt32((System.ValueType) o) == CellPropertyDefine.CPO_LANDSCAPE)
					{
						pageFormat.Landscape = true;
					}
				}
				// Converts millimetres to points (25.4 mm = 72 pt), then points to hundredths of
				// an inch for PaperSize. For the A4 width, 210 mm is about 595.28 pt, and 595.28 *
				// 100 / 72 truncates to 826.
				double mmToPt = 72 / 25.4;
				double pw = width * mmToPt;
				double ph = height * mmToPt;
				double left = 25.000;
				double top = 25.000;
				double right = 25.000;
				double bottom = 25.000;
				o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PORTRAITLEFTMARGIN);
				if (o != null)
				{
					left = (double)System.Convert.ToDouble((System.ValueType) o);
				}
				o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PORTRAITRIGHTMARGIN);
				if (o != null)
				{
					right = (double)System.Convert.ToDouble((System.ValueType) o);
				}
				o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PORTRAITTOPMARGIN);
				if (o != null)
				{
					top = (double)System.Convert.ToDouble((System.ValueType) o);
				}
				o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PORTRAITBOTTOMMARGIN);
				if (o != null)
				{
					bottom = (double)System.Convert.ToDouble((System.ValueType) o);
				}
				double realLeft = left * mmToPt;
				double realTop = top * mmToPt;
				double rw = (width - left - right) * mmToPt;
				double rh = (height - top - bottom) * mmToPt;
				// Only Width and Height are overwritten, so the returned size keeps the name given
				// here whatever the paper type.
				System.Drawing.Printing.PaperSize ps = new System.Drawing.Printing.PaperSize("Letter Size", 850, 1100);
				ps.Width = (int) (pw * 100 / 72);
				ps.Height = (int) (ph * 100 / 72);
				pageFormat.PaperSize = ps;
				return pageFormat;
			}
			
		}
		/// <summary>
		/// Uses the same paper lookup as PageFormat, but any orientation other than portrait swaps
		/// width and height, so landscape A4 comes out as 1169 by 826 hundredths of an inch.
		/// </summary>
		public virtual System.Drawing.Printing.PaperSize PapeSize
		{
			get
			{
				System.Object o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PAPERTYPE);
				int paperType = CellPropertyDefine.CPS_A4;
				if (o != null)
				{
					paperType = System.Convert.ToInt32((System.ValueType) o);
				}
				double width = 210;
				double height = 297;
				if (paperType == CellPropertyDefine.CPS_A0)
				{
					width = 841;
					height = 1189;
				}
				else if (paperType == CellPropertyDefine.CPS_A1)
				{
					width = 594;
					height = 841;
				}
				else if (paperType == CellPropertyDefine.CPS_A2)
				{
					width = 420;
					height = 594;
				}
				else if (paperType == CellPropertyDefine.CPS_A3)
				{
					width = 297;
					height = 420;
				}
				else if (paperType == CellPropertyDefine.CPS_A4)
				{
					width = 210;
					height = 297;
				}
				else if (paperType == CellPropertyDefine.CPS_A5)
				{
					width = 148;
					height = 210;
				}
				else if (paperType == CellPropertyDefine.CPS_B0)
				{
					width = 1000;
					height = 1414;
				}
				else if (paperType == CellPropertyDefine.CPS_B1)
				{
					width = 707;
					height = 1000;
				}
				else if (paperType == CellPropertyDefine.CPS_B2)
				{
					width = 500;
					height = 707;
				}
				else if (paperType == CellPropertyDefine.CPS_B3)
				{
					width = 353;
					height = 500;
				}
				else if (paperType == CellPropertyDefine.CPS_B4)
				{
					width = 250;
					height = 353;
				}
				else if (paperType == CellPropertyDefine.CPS_B5)
				{
					width = 176;
					height = 250;
				}
				else if (paperType == CellPropertyDefine.CPS_B4_JIS)
				{
					width = 257;
					height = 364;
				}
				else if (paperType == CellPropertyDefine.CPS_B5_JIS)
				{
					width = 182;
					height = 257;
				}
				else if (paperType == CellPropertyDefine.CPS_USERDEFINED)
				{
					o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PAPERWIDTH);
					if (o != null)
					{
						width = (double)System.Convert.ToDouble((System.ValueType) o);
					}
					o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PAPERHEIGHT);
					if (o != null)
					{
						height = (double)System.Convert.ToDouble((System.ValueType) o);
					}
				}
				double mmToPt = 72 / 25.4;
				double pw = width * mmToPt;
				double ph = height * mmToPt;
				System.Drawing.Printing.PaperSize ps = new System.Drawing.Printing.PaperSize("Letter Size", 850, 1100);
				// A missing orientation falls back to portrait through the null-coalescing
				// default.
				int orientation = System.Convert.ToInt32(this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PAPERORIENTATION) ?? CellPropertyDefine.CPO_PORTRAIT);
				if (orientation == CellPropertyDefine.CPO_PORTRAIT)
				{
					ps.Width = (int) (pw * 100 / 72);
				}
				else
				{
					ps.Width = (int) (ph * 100 / 72);
				}
				if (orientation == CellPropertyDefine.CPO_PORTRAIT)
				{
					ps.Height = (int) (ph * 100 / 72);
				}
				else
				{
					ps.Height = (int) (pw * 100 / 72);
				}
				return ps;
			}
			
		}
		/// <summary>
		/// Returns the margin in points, truncated to int. Portrait reads the portrait left-margin
		/// key, and any other orientation reads the numbered key instead. When the property is
		/// absent the result is 25, taken from value without the millimetre conversion. The right,
		/// top and bottom margins below follow the same pattern.
		/// </summary>
		public int LeftMargin
		{
			get
			{
				double mmToPt = 72 / 25.4;
				double value = 25.000;
				int orientation = System.Convert.ToInt32(this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PAPERORIENTATION) ?? CellPropertyDefine.CPO_PORTRAIT);
				
				System.Object o;
				if (orientation == CellPropertyDefine.CPO_PORTRAIT)
				{
					o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PORTRAITLEFTMARGIN);
					if (o != null)
					{
						value = (double)System.Convert.ToDouble((System.ValueType) o) * mmToPt;
					}
				}
				else
				{
					o = this.cellset.getPropertyValue(0, 0, 1208);
					if (o != null)
					{
						value = (double)System.Convert.ToDouble((System.ValueType) o) * mmToPt;
					}
				}
				return (int) value;
			}
			
		}
		public int RightMargin
		{
			get
			{
				double mmToPt = 72 / 25.4;
				double value = 25.000;
				int orientation = System.Convert.ToInt32(this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PAPERORIENTATION) ?? CellPropertyDefine.CPO_PORTRAIT);
				
				System.Object o;
				if (orientation == CellPropertyDefine.CPO_PORTRAIT)
				{
					o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PORTRAITRIGHTMARGIN);
					if (o != null)
					{
						value = (double)System.Convert.ToDouble((System.ValueType) o) * mmToPt;
					}
				}
				else
				{
					o = this.cellset.getPropertyValue(0, 0, 1207);
					if (o != null)
					{
						value = (double)System.Convert.ToDouble((System.ValueType) o) * mmToPt;
					}
				}
				return (int) value;
			}
			
		}
		public int TopMargin
		{
			get
			{
				double mmToPt = 72 / 25.4;
				double value = 25.000;
				int orientation = System.Convert.ToInt32(this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PAPERORIENTATION) ?? CellPropertyDefine.CPO_PORTRAIT);
				
				System.Object o;
				if (orientation == CellPropertyDefine.CPO_PORTRAIT)
				{
					o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PORTRAITTOPMARGIN);
					if (o != null)
					{
						value = (double)System.Convert.ToDouble((System.ValueType) o) * mmToPt;
					}
				}
				else
				{
					o = this.cellset.getPropertyValue(0, 0, 1205);
					if (o != null)
					{
						value = (double)System.Convert.ToDouble((System.ValueType) o) * mmToPt;
					}
				}
				return (int) value;
			}
			
		}
		public int BottomMargin
		{
			get
			{
				double mmToPt = 72 / 25.4;
				double value = 25.000;
				int orientation = System.Convert.ToInt32(this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PAPERORIENTATION) ?? CellPropertyDefine.CPO_PORTRAIT);
				
				System.Object o;
				if (orientation == CellPropertyDefine.CPO_PORTRAIT)
				{
					o = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PORTRAITBOTTOMMARGIN);
					if (o != null)
					{
						value = (double)System.Convert.ToDouble((System.ValueType) o) * mmToPt;
					}
				}
				else
				{
					o = this.cellset.getPropertyValue(0, 0, 1206);
					if (o != null)
					{
						value = (double)System.Convert.ToDouble((System.ValueType) o) * mmToPt;
					}
				}
				return (int) value;
			}
			
		}
		/// <summary>
		/// Defaults to 1 when the property is absent or cannot be converted.
		/// </summary>
		public virtual int LayoutRows
		{
			get
			{
				int layoutRow = 1;
				System.Object tmpObj = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_LAYOUTROWS);
				try
				{
					if (tmpObj != null)
						layoutRow = System.Convert.ToInt32((System.ValueType) tmpObj);
				}
				catch (System.Exception ex)
				{
				}
				return layoutRow;
			}
			
		}
		/// <summary>
		/// There is no null check here, and Convert.ToInt32 maps null to 0, so a missing property
		/// gives 0; the default of 1 survives only when the conversion throws. LayoutIndex and
		/// PagerStyle behave the same way.
		/// </summary>
		public virtual int LayoutCols
		{
			get
			{
				int layoutCol = 1;
				System.Object tmpObj = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_LAYOUTCOLS);
				try
				{
					layoutCol = System.Convert.ToInt32((System.ValueType) tmpObj);
				}
				catch (System.Exception ex)
				{
				}
				return layoutCol;
			}
			
		}
		public virtual int LayoutIndex
		{
			get
			{
				int index = 1;
				System.Object tmpObj = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_LAYOUTINDEX);
				try
				{
					index = System.Convert.ToInt32((System.ValueType) tmpObj);
				}
				catch (System.Exception ex)
				{
				}
				return index;
			}
			
		}
		public virtual int PagerStyle
		{
			get
			{
				int pagerStyle = 1;
				System.Object tmpObj = this.cellset.getPropertyValue(0, 0, CellPropertyDefine.CSP_PAGERSTYLE);
				try
				{
					pagerStyle = System.Convert.ToInt32((System.ValueType) tmpObj);
				}
				catch (System.Exception ex)
				{
				}
				return pagerStyle;
			}
			
		}
		public virtual CellSet CellSet
		{
			get
			{
				return this.cellset;
			}
			
		}
		/// <summary>
		/// Stores the cell set without a null check, and every member dereferences it.
		/// </summary>
		public CellSetParser(CellSet cellset)
		{
			this.cellset = cellset;
		}
		/// <summary>
		/// This overload uses scale 1, which returns the stored height rounded up with no extra
		/// unit.
		/// </summary>
		public virtual int getRowHeight(int row)
		{
			return getRowHeight(row, 1.0f);
		}
		/// <summary>
		/// The height comes from CRP_HEIGHT at (row, 0), and a missing value counts as 0. Any scale
		/// other than 1 adds one after rounding up, so a stored 20 at scale 1.5 gives ceil(30) + 1
		/// = 31.
		/// </summary>
		public virtual int getRowHeight(int row, float scale)
		{
			System.Object o = this.cellset.getPropertyValue(row, 0, CellPropertyDefine.CRP_HEIGHT);
			if (o == null)
			{
				return 0;
			}
			int height = (int) System.Math.Ceiling(System.Convert.ToSingle((System.ValueType) o) * scale);
			if (scale != 1)
			{
				height++;
			}
			return height;
		}
		public virtual int getColWidth(int col)
		{
			return getColWidth(col, 1.0f);
		}
		/// <summary>
		/// Follows the same rule as getRowHeight, reading CCP_WIDTH at (0, col).
		/// </summary>
		public virtual int getColWidth(int col, float scale)
		{
			System.Object o = this.cellset.getPropertyValue(0, col, CellPropertyDefine.CCP_WIDTH);
			if (o == null)
			{
				return 0;
			}
			int width = (int) System.Math.Ceiling(System.Convert.ToSingle((System.ValueType) o) * scale);
			if (scale != 1)
			{
				width++;
			}
			return width;
		}
		public virtual bool isMerged(int row, int col)
		{
			return this.cellset.isMerge(row, col);
		}
		/// <summary>
		/// Returns the cell's merge expression, or an empty string when the cell has none or the
		/// lookup throws. This lets the neighbour comparisons below get an empty string instead of
		/// an exception.
		/// </summary>
		public virtual System.String getMergedExp(int row, int col)
		{
			System.Object value = null;
			try
			{
				value = this.cellset.getPropertyValue(row, col, CellPropertyDefine.CSC_MERGED);
			}
			catch (System.Exception ex)
			{
			}
			if (value == null)
			{
				return "";
			}
			return value.ToString();
		}
		/// <summary>
		/// A merged cell counts as first unless its left or upper neighbour has the same expression
		/// (compared case-insensitively) and that region's end column, or end row, is not the
		/// neighbour's own.
		/// </summary>
		public virtual bool isMergedFirstCell(int row, int col)
		{
			if (!isMerged(row, col))
			{
				return false;
			}
			System.String exp = getMergedExp(row, col);
			System.String expLeft = getMergedExp(row, col - 1);
			if (exp.ToUpper().Equals(expLeft.ToUpper()))
			{
				if (!(getMergedEndCol(row, col - 1) == col - 1))
				{
					return false;
				}
			}
			System.String expTop = getMergedExp(row - 1, col);
			if (exp.ToUpper().Equals(expTop.ToUpper()))
			{
				if (!(getMergedEndRow(row - 1, col) == row - 1))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Each edge test below is true when the neighbour on that side has a different merge
		/// expression, compared case-insensitively; unmerged cells are never on an edge.
		/// </summary>
		public virtual bool isMergedLeftCell(int row, int col)
		{
			if (!isMerged(row, col))
			{
				return false;
			}
			System.String exp = getMergedExp(row, col);
			System.String expLeft = getMergedExp(row, col - 1);
			if (exp.ToUpper().Equals(expLeft.ToUpper()))
			{
				return false;
			}
			return true;
		}
		public virtual bool isMergedTopCell(int row, int col)
		{
			if (!isMerged(row, col))
			{
				return false;
			}
			System.String exp = getMergedExp(row, col);
			System.String expTop = getMergedExp(row - 1, col);
			if (exp.ToUpper().Equals(expTop.ToUpper()))
			{
				return false;
			}
			return true;
		}
		public virtual bool isMergedRightCell(int row, int col)
		{
			if (!isMerged(row, col))
			{
				return false;
			}
			System.String exp = getMergedExp(row, col);
			System.String expRight = getMergedExp(row, col + 1);
			if (exp.ToUpper().Equals(expRight.ToUpper()))
			{
				return false;
			}
			return true;
		}
		public virtual bool isMergedBottomCell(int row, int col)
		{
			if (!isMerged(row, col))
			{
				return false;
			}
			System.String exp = getMergedExp(row, col);
			System.String expBottom = getMergedExp(row + 1, col);
			if (exp.ToUpper().Equals(expBottom.ToUpper()))
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// The cell must have a CSC_MERGED value, because ToString is called on it directly. The
		/// expression is then parsed by the cell set's getMergeRow1, and the three methods below
		/// use getMergeRow2, getMergeColumn1 and getMergeColumn2 the same way.
		/// </summary>
		public virtual int getMergedStartRow(int row, int col)
		{
			System.String exp = this.cellset.getPropertyValue(row, col, CellPropertyDefine.CSC_MERGED).ToString();
			return this.cellset.getMergeRow1(exp);
		}
		public virtual int getMergedEndRow(int row, int col)
		{
			System.String exp = this.cellset.getPropertyValue(row, col, CellPropertyDefine.CSC_MERGED).ToString();
			return this.cellset.getMergeRow2(exp);
		}
		public virtual int getMergedStartCol(int row, int col)
		{
			System.String exp = this.cellset.getPropertyValue(row, col, CellPropertyDefine.CSC_MERGED).ToString();
			return this.cellset.getMergeColumn1(exp);
		}
		public virtual int getMergedEndCol(int row, int col)
		{
			System.String exp = this.cellset.getPropertyValue(row, col, CellPropertyDefine.CSC_MERGED).ToString();
			return this.cellset.getMergeColumn2(exp);
		}
		/// <summary>
		/// Unmerged cells span 1. Otherwise the span is end - start + 1, less one for each hidden
		/// column when includeHideCol is false. For example, a merge over columns 2 to 5 with
		/// column 4 hidden spans 4, or 3 without the hidden column.
		/// </summary>
		public virtual int getColSpan(int row, int col, bool includeHideCol)
		{
			if (!isMerged(row, col))
			{
				return 1;
			}
			int start = getMergedStartCol(row, col);
			int end = getMergedEndCol(row, col);
			int span = end - start + 1;
			if (includeHideCol)
			{
				return span;
			}
			for (int i = start; i <= end; i++)
			{
				if (!isColVisible(i))
				{
					span--;
				}
			}
			return span;
		}
		/// <summary>
		/// The row counterpart of getColSpan, checking row visibility instead.
		/// </summary>
		public virtual int getRowSpan(int row, int col, bool includeHideRow)
		{
			if (!isMerged(row, col))
			{
				return 1;
			}
			int start = getMergedStartRow(row, col);
			int end = getMergedEndRow(row, col);
			int span = end - start + 1;
			if (includeHideRow)
			{
				return span;
			}
			for (int i = start; i <= end; i++)
			{
				if (!isRowVisible(i))
				{
					span--;
				}
			}
			return span;
		}
		public virtual int getMergedWidth(int row, int col, bool includeHideCol)
		{
			return getMergedWidth(row, col, includeHideCol, 1.0f);
		}
		/// <summary>
		/// Walks colSpan columns starting at col rather than at the region's start, so it covers
		/// the whole merge only when called on the first cell. The span always includes hidden
		/// columns, and the flag only decides whether their widths are added. With a scale other
		/// than 1, each column adds its own extra unit from getColWidth.
		/// </summary>
		public virtual int getMergedWidth(int row, int col, bool includeHideCol, float scale)
		{
			int width = 0;
			int colSpan = getColSpan(row, col, true);
			for (int tmpCol = col; tmpCol < col + colSpan; tmpCol++)
			{
				int colWidth = getColWidth(tmpCol, scale);
				if (includeHideCol)
				{
					width += colWidth;
				}
				else
				{
					if (isColVisible(tmpCol))
					{
						width += colWidth;
					}
				}
			}
			return width;
		}
		public virtual int getMergedHeight(int row, int col, bool includeHideRow)
		{
			return getMergedHeight(row, col, includeHideRow, 1.0f);
		}
		/// <summary>
		/// The row counterpart of getMergedWidth, adding getRowHeight over the rows from row
		/// downward.
		/// </summary>
		public virtual int getMergedHeight(int row, int col, bool includeHideRow, float scale)
		{
			int height = 0;
			int rowSpan = getRowSpan(row, col, true);
			for (int tmpRow = row; tmpRow < row + rowSpan; tmpRow++)
			{
				int rowHeight = getRowHeight(tmpRow, scale);
				if (includeHideRow)
				{
					height += rowHeight;
				}
				else
				{
					if (isRowVisible(tmpRow))
					{
						height += rowHeight;
					}
				}
			}
			return height;
		}
		/// <summary>
		/// Returns the first contiguous run of rows whose CRP_TYPE equals fieldType, across columns
		/// 1 to Column-1, or null if no row matches. Rows with no type are skipped without ending
		/// the run, but a row with another type ends it. For types title, title, none, title,
		/// header on rows 1 to 5, the title field is rows 1 to 4.
		/// </summary>
		private Field getRowField(int fieldType)
		{
			Field tmpField = new Field();
			bool firstCell = false;
			int fRow = - 1;
			int lRow = - 2;
			for (int row = 1; row < this.cellset.Row; row++)
			{
				System.Object type = this.cellset.getPropertyValue(row, 0, CellPropertyDefine.CRP_TYPE);
				if (type != null)
				{
					// The cast unboxes, so a stored type must be a boxed int.
					int tmpInt = (System.Int32) type;
					if (tmpInt == fieldType)
					{
						if (!firstCell)
						{
							fRow = row;
							firstCell = true;
						}
						lRow = row;
					}
					else
					{
						if (firstCell)
						{
							break;
						}
					}
				}
			}
			if (!firstCell)
			{
				return null;
			}
			tmpField.StartRow = fRow;
			tmpField.EndRow = lRow;
			tmpField.StartColumn = 1;
			tmpField.EndColumn = this.cellset.Column - 1;
			return tmpField;
		}
		public virtual System.Object getPropertyValue(int row, int col, short key)
		{
			return this.cellset.getPropertyValue(row, col, key);
		}
		public virtual Cell getCell(int row, int col)
		{
			return this.cellset.getCell(row, col);
		}
		/// <summary>
		/// A missing CCP_VISIBLE means visible, and a stored value must be a boxed bool.
		/// </summary>
		public virtual bool isCellVisible(int row, int col)
		{
			System.Object v = this.cellset.getPropertyValue(row, col, CellPropertyDefine.CCP_VISIBLE);
			if (v == null)
			{
				return true;
			}
			return (bool) v;
		}
		public virtual bool isRowVisible(int row)
		{
			return isCellVisible(row, 0);
		}
		public virtual bool isColVisible(int col)
		{
			return isCellVisible(0, col);
		}
		/// <summary>
		/// The field bounds are inclusive, and hidden rows add nothing.
		/// </summary>
		public virtual int getFieldScanHeight(Field field)
		{
			int startRow = field.StartRow;
			int endRow = field.EndRow;
			int height = 0;
			for (int row = startRow; row <= endRow; row++)
			{
				if (isRowVisible(row))
				{
					height += getRowHeight(row);
				}
			}
			return height;
		}
		public virtual System.String getPropertyExpression(int row, int col, short nCellId)
		{
			return this.cellset.getPropertyExpression(row, col, nCellId);
		}
		/// <summary>
		/// Returns {width, height} for an image cell, or {0, 0} when the cell holds no byte array.
		/// </summary>
		public virtual int[] getImageWH(int row, int col, float scale)
		{
			int width = 0;
			int height = 0;
			// The cast unboxes, so CCP_CONTENTTYPE must be present as an int for every cell passed
			// in.
			int contentType = (int) getPropertyValue(row, col, CellPropertyDefine.CCP_CONTENTTYPE);
			// The image bytes come from CDT_FILLVALUE if it holds a byte array, and otherwise from
			// CCP_CONTENT.
			System.Object cnt = getPropertyValue(row, col, CellPropertyDefine.CDT_FILLVALUE);
			if (cnt == null || !(cnt is byte[]))
			{
				cnt = getPropertyValue(row, col, CellPropertyDefine.CCP_CONTENT);
			}
			if (cnt is byte[])
			{
				// 看图片有多大?
				int limitWidth = getMergedWidth(row, col, false) + 2;
				// The limit is the merged size without hidden rows and columns, plus 2 on each
				// axis.
				int limitHeight = getMergedHeight(row, col, false) + 2;
				System.IO.MemoryStream bais = new System.IO.MemoryStream((byte[]) cnt);
				// The bitmap is decoded only to read its pixel size.
				System.Drawing.Image im = new System.Drawing.Bitmap(bais);
				int realWidth = im.Width;
				int realHeight = im.Height;
				System.Object o = getPropertyValue(row, col, CellPropertyDefine.CDT_AUTOSPLIT);
				// When the image exceeds the limit, extend mode or barcode content keeps the real
				// size and fixed mode shrinks it. Any other mode leaves width and height at 0
				// unless fill mode applies below.
				if (realWidth > limitWidth || realHeight > limitHeight)
				{
					if ((o != null && ((int) o) == CellPropertyDefine.CAS_EXTEND) || contentType == CellPropertyDefine.CDT_BARCODE)
					{
						width = realWidth;
						height = realHeight;
					}
					else if (o != null && ((int) o) == CellPropertyDefine.CAS_FIXED)
					{
						// 图片应当适当的压缩
						if (realWidth > limitWidth && realHeight > limitHeight)
						{
							// 宽高都小
							double tmpScale = limitWidth * 1.000 / realWidth;
							// Takes the smaller of the two ratios so both sides fit: a 200 by 100
							// image in a 100 by 80 limit scales by 0.5 to 100 by 50.
							if (limitHeight * 1.000 / realHeight < tmpScale)
								tmpScale = limitHeight * 1.000 / realHeight;
							width = (int) (realWidth * tmpScale);
							height = (int) (realHeight * tmpScale);
						}
						else if (realWidth > limitWidth)
						{
							// 宽小
							width = limitWidth;
							// The width takes the limit, and the height keeps the aspect ratio.
							height = (int) (realHeight * limitWidth * 1.000 / realWidth);
						}
						else if (realHeight > limitHeight)
						{
							// 高小
							height = limitHeight;
							width = (int) (realWidth * limitHeight * 1.000 / realHeight);
						}
					}
				}
				else
				{
					// 显示实际大小
					width = realWidth;
					height = realHeight;
				}

                // For non-barcode content, fill mode overrides every branch above and stretches
                // the image to the limit, ignoring its aspect ratio.
                if (o != null && ((int)o) == CellPropertyDefine.CAS_FILL && contentType != CellPropertyDefine.CDT_BARCODE)
				{
					// 参照单元格的宽和高  
					width = limitWidth;
					height = limitHeight;
				}
				// Scaling is applied last, to whichever size was chosen, and truncates.
				width = (int) (width * scale);
				height = (int) (height * scale);
			}
			int[] wh = new int[2];
			wh[0] = width;
			wh[1] = height;
			return wh;
		}
	}
}
