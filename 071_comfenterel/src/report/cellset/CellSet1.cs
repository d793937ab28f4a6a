/*
 * Stores a report template as a grid of Cell objects in matrix and reads and writes each cell's
 * properties, either as values or as expressions, keyed by a short id. Row 0 and column 0 act as
 * header row and column: row 0 carries column-level settings such as default width, column 0
 * carries default row height, and template content starts at (1,1). Writes grow the grid on demand
 * and stop a value and an expression for the same id from living side by side. They also copy each
 * border property to the facing border of the neighbouring cell through the shared rp object.
 * Merge ranges are stored as text and parsed by the getMerge methods, and HashValue digests the
 * expressions of the body area.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.cellset
{
/// <summary> 实现了一部分底层的报表模版信息的操作及相关算法
	/// </summary>
	[Serializable]
	public class CellSet1
    {
		/// <summary>
		/// Row count of the underlying matrix; the constructor leaves matrix null, so it must be
		/// assigned before this or any other grid member is used.
		/// </summary>
		public virtual int Row{
			get{
				return matrix.Row;
			}
		}
		
		public virtual int Column{
			get{
				return matrix.Column;
			}
		}
		
		//根据cell中信息计算报表模板的hash值
		public virtual sbyte[] HashValue
        {
            get
            {
                // The loops start at 1, so header row 0 and column 0 never reach the digest. The
                // UTF-8 bytes of each CELL_EXPRESSION expression go into one MD5 context in
                // row-major order; plain values are not hashed.
                int m = matrix.RowCount;
                int n = matrix.ColCount;
                MD5 md5 = new MD5();
                md5.md5Init();
                for (int i = 1; i < m; i++)
                {
                    for (int j = 1; j < n; j++)
                    {
                        Cell cell = (Cell)matrix.get_Renamed(i, j);
                        String merge = (String)cell.getValue(CellPropertyDefine.CELL_MERGE);
                        // A merged range is hashed once, through its top-left cell: for cell (3,4)
                        // with merge text "2,3-4,5", r=2 and c=3 differ from (3,4) so it is
                        // skipped, while (2,3) is hashed.
                        if (merge != null)
                        {
                            int r = getMergeRow1(merge);
                            int c = getMergeColumn1(merge);
                            if (r != i || c != j)
                            {
                                continue;
                            }
                        }
                        String exp = cell.getExpression(CellPropertyDefine.CELL_EXPRESSION);
                        if (exp != null)
                        {
                            // Any exception while encoding or updating is swallowed, so that cell
                            // adds nothing to the digest.
                            try
                            {
                                sbyte[] value_Renamed = SupportClass.ToSByteArray(System.Text.Encoding.GetEncoding("utf8").GetBytes(exp));
                                md5.md5Update(value_Renamed, value_Renamed.Length);
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                }
                // A fresh MD5 context is built on every read, so reading twice on an unchanged
                // grid gives the same digest.
                return md5.md5Final();
            }
            
		}
		
		/// <summary>
		/// Delegates with forEditorDisplay false, so width and height come back rounded up to whole
		/// ints.
		/// </summary>
		public virtual Object getPropertyValue(int row,int column, short nCellId)
        {
            return getPropertyValue(row, column, nCellId, false);
		}
		
		/// <summary>
		/// Resolves a property: the cell's stored value if the cell exists and has one, otherwise
		/// the built-in default from getDefaultPropertyValue. Expressions are not consulted here.
		/// </summary>
		public virtual Object getPropertyValue(int row,int column, short nCellId, bool forEditorDisplay)
        {
			Object obj=null;
			Cell cell=(Cell) matrix.get_Renamed(row,column);
			if (cell!=null){
				obj=cell.getValue(nCellId);
			}
			if (obj==null){
				obj=getDefaultPropertyValue(row,column, nCellId);
			}
                
            // Outside the editor, width and height are rounded up: a stored 19.2f becomes the int
            // 20. The editor sees the raw stored value.
            if (!forEditorDisplay)
            {
                if (obj != null && (nCellId == CellPropertyDefine.CELL_WIDTH || nCellId == CellPropertyDefine.CELL_HEIGHT))
                    obj = (int)Math.Ceiling(Convert.ToSingle(obj));
            }
			return obj;
		}
		
		/// <summary>
		/// Fallback table for properties that have no stored value, keyed by property id; ids not
		/// listed give null. Only width and height depend on position.
		/// </summary>
		private Object getDefaultPropertyValue(int row,int column, short nCellId){
			switch (nCellId){
				case 1101: return CellPropertyDefine.CRT_GRID;
				case CellPropertyDefine.CELL_TEXT_ALIGN: return CellPropertyDefine.CA_LEFT;
				case CellPropertyDefine.CELL_PAPER_SIZE: return CellPropertyDefine.CPS_A4;
				case CellPropertyDefine.CELL_PORTRAIT: return CellPropertyDefine.CPO_PORTRAIT;
				case 1205:
				case 1206:
				case 1207:
				case 1208: return 19f;//预设为19毫米
				case 1220: return 100;
				case 1109:
				case 1218:
				case 1222:
				case 1223:
				case 2103:
				case 3102:
				case 3104:
				case 4107:
				case 4108:
				case 4111:
				case 4112:
				case 4304:
				case 4305:
				case 4306:
				case 4601: return false;
				case 4413: return CellPropertyDefine.COLOR_WHITE;
				case 4303:
				case 4415:
				case CellPropertyDefine.CELL_BORDER_LEFT_COLOR:
				case CellPropertyDefine.CELL_BORDER_RIGHT_COLOR:
				case CellPropertyDefine.CELL_BORDER_TOP_COLOR:
				case CellPropertyDefine.CELL_BORDER_BOTTOM_COLOR: return CellPropertyDefine.COLOR_BLACK;
				case CellPropertyDefine.CELL_BORDER_LEFT_LINE:
				case CellPropertyDefine.CELL_BORDER_RIGHT_LINE:
				case CellPropertyDefine.CELL_BORDER_TOP_LINE:
				case CellPropertyDefine.CELL_BORDER_BOTTOM_LINE: return CellPropertyDefine.CBS_NONE;
				case CellPropertyDefine.CELL_BORDER_LEFT_WIDTH:
				case CellPropertyDefine.CELL_BORDER_RIGHT_WIDTH:
				case CellPropertyDefine.CELL_BORDER_TOP_WIDTH:
				case CellPropertyDefine.CELL_BORDER_BOTTOM_WIDTH: return CellPropertyDefine.DEFAULT_BORDER_WIDTH;
                case CellPropertyDefine.CELL_DATA_TYPE: return CellPropertyDefine.CDT_TEXT;
                case CellPropertyDefine.CELL_EXTENSIBLE: return CellPropertyDefine.CEX_DEFAULT;
                case CellPropertyDefine.CELL_INDENT_TYPE: return CellPropertyDefine.DEFAULT_INDENT;
                case CellPropertyDefine.CELL_RUN_MODE: return CellPropertyDefine.CRT_NORMAL;
                case CellPropertyDefine.CELL_CATCH_TYPE: return CellPropertyDefine.CCT_NORMAL;
                case CellPropertyDefine.CELL_FONT_NAME: return "宋体";
                case CellPropertyDefine.CELL_FONT_SIZE: return CellPropertyDefine.DEFAULT_FONT_SIZE;
                case CellPropertyDefine.CELL_VALIGN: return CellPropertyDefine.CVA_MIDDLE;
                case 4414: return CellPropertyDefine.CLL_NONE;
                case 4106:
                case 4602:
                case 4804: return true;
                case CellPropertyDefine.CELL_REPORT_SHOW_TYPE: return CellPropertyDefine.CSU_PIXEL;
                case CellPropertyDefine.CELL_PAPER_REMARK: return CellPropertyDefine.CPS_PAPER;
                case 1211: return 10;
                case 1212:
                case 1213:
                case 1225: return 1;
                case 1226: return 0;
                case CellPropertyDefine.CELL_PRINTLINE_TYPE: return CellPropertyDefine.CPLI_ROW;
                case CellPropertyDefine.CELL_HOTSPOT_TYPE: return CellPropertyDefine.CHS_ALL;
                case CellPropertyDefine.CELL_SUBPAGE_POLICY: return CellPropertyDefine.SP_NONE;
                case 1219: return CellPropertyDefine.PL_CENTER;
                case CellPropertyDefine.CELL_SUBMIT_UPDATE_AUTO: return CellPropertyDefine.SUBMIT_UPDATABLE;
                case 4109: return CellPropertyDefine.CAS_FIXED;
                // Default width exists only on header row 0 and default height only on header
                // column 0. For other cells these give null, so a body cell with no width or
                // height of its own gets null from getPropertyValue.
                case CellPropertyDefine.CELL_WIDTH:
                    if (row == 0)
                    {
                        return CellPropertyDefine.DEFAULT_COL_WIDTH;
                    }
                    return null;
                case CellPropertyDefine.CELL_HEIGHT:
                    if (column == 0)
                    {
                        return CellPropertyDefine.DEFAULT_ROW_HEIGHT;
                    }
                    return null;
                case 4805: return CellPropertyDefine.CES_EDITBOX;
                case 4810: return CellPropertyDefine.CIDT_TEXT;
            default:
                return null;
			}
		}
		
		/// <summary>
		/// Reads only the stored expression; a missing cell gives null and there is no default.
		/// </summary>
		public virtual String getPropertyExpression(int nRow,int nColumn, short nCellId){
			Cell cell=(Cell) matrix.get_Renamed(nRow,nColumn);
			if (cell==null){
				return null;
			}
			return cell.getExpression(nCellId);
		}
		
		public virtual Object setPropertyValue(int row,int column, short nCellId,Object value_Renamed){
			// Border properties are copied to the neighbour by default.
			return setPropertyValue(row,column,nCellId,value_Renamed,true);
		}
		
		/// <summary>
		/// Stores a value for nCellId at (row,column), growing the grid first so the position
		/// exists. A null value removes the stored value instead. Returns the result of the Cell
		/// call that did the store or removal.
		/// </summary>
		public virtual Object setPropertyValue(int row,int column, short nCellId,Object value_Renamed,bool setRelatedBorder){
            int rows = Row;
            int cols = Column;
            // Grows rows first, then columns, filling every new slot with an empty Cell. From a
            // 3x2 grid, writing (4,3) adds rows 3 and 4 across columns 0-1, then columns 2 and 3
            // across all five rows, giving 5x4.
            if (row >= rows)
            {
				matrix.setSize(row + 1,cols);
				for (int c=rows;c<row+1;c++){
                    for (int i = 0; i < cols; i++)
                    {
						matrix.set_Renamed(c,i,new Cell());
					}
				}
				rows = row + 1;
			}
			
			if (column >= cols){
				matrix.setSize(rows,column+1);
				for (int r=0;r<rows;r++){
					for (int c=cols;c<column+1;c++){
						matrix.set_Renamed(r,c,new Cell());
					}
				}
				cols=column+1;
			}
			
			//设置关联边框的信息
			if (setRelatedBorder){
				RelatedProperty rcp=getRelatedBorderPropId(row,column,nCellId);
				setRelatedBorderProp(rcp,value_Renamed);
			}
			
			// On removal the grid has still been grown, and any expression for the id stays in
			// place.
			if (value_Renamed==null){
				Cell cell=(Cell) matrix.get_Renamed(row,column);
				return cell.removeValue(nCellId);
			}else{
				Cell cell=(Cell) matrix.get_Renamed(row,column);
				// A value replaces any expression for the same id, so the two never coexist.
				if (nCellId!=CellPropertyDefine.CELL_WIDTH && nCellId!=CellPropertyDefine.CELL_HEIGHT){
					//宽度和高度不设置表达式
					cell.removeExpression(nCellId);
				}
                
				// A write to row 0 is the column-level setting. It removes the same property from
				// every body row of that column (rows 1 to Row-1), so the column value is the only
				// one left.
				if (row==0 && column>0){
					//value为表列
					for (int r=1,u=Row;r<u;r++){//清除表列下面每行下的设置
						cleanPropertyValue(r,column,nCellId);
					}
					return cell.setValue(nCellId,value_Renamed);
				}else if (row>0 && column>0){
					//如果设置的值与列设置的一样，则去掉
					Object colValue=null;
					Cell col=(Cell) matrix.get_Renamed(0,column);
					if (col!=null){
						colValue=col.getValue(nCellId);
					}
					// Values count as equal only for these types: strings by their text, and
					// Int32, Single or Boolean only when the column value has the same type. An
					// Int32 5 against a column Single 5f is not equal and is stored; values of
					// other types are always stored.
					bool isSame=false;
					if (colValue!=null){
						if (value_Renamed is String){
							isSame=value_Renamed.ToString().Equals(colValue.ToString());
						}else if (value_Renamed is System.Int32){
							isSame=colValue is System.Int32 && System.Convert.ToInt32(value_Renamed)==(System.Int32) colValue;
						}else if (value_Renamed is System.Single){
							isSame=colValue is System.Single && System.Convert.ToSingle(value_Renamed)==(System.Single) colValue;
						}else if (value_Renamed is System.Boolean){
							isSame=colValue is System.Boolean && System.Convert.ToBoolean(value_Renamed)==(System.Boolean) colValue;
						}
					}
                    
					if (isSame){
						return cleanPropertyValue(row,column,nCellId);
					}else{
						return cell.setValue(nCellId,value_Renamed);
					}
				}else return cell.setValue(nCellId,value_Renamed);
			}
		}
		
		/// <summary>
		/// Writes the value to the neighbour named by rcp without copying it any further. A null
		/// rcp means there is no neighbour inside the body area and does nothing.
		/// </summary>
		private void  setRelatedBorderProp(RelatedProperty rcp,Object value_Renamed){
			if (rcp==null){
				return ;
			}else setPropertyValue(rcp.row,rcp.col,rcp.propertyId,value_Renamed,false);
		}
		
		/// <summary>
		/// Removes one property from a cell if the cell exists, returning what removeValue gives,
		/// else null.
		/// </summary>
		private Object cleanPropertyValue(int row,int column, short nCellId){
			Object result=null;
			Cell cell=(Cell) matrix.get_Renamed(row,column);
			if (cell!=null){
				result=cell.removeValue(nCellId);
			}
			return result;
		}
		
        /// <summary>
        /// Replaces the cell's whole value map, then pushes all twelve border properties out to the
        /// four neighbours. The cell must already exist.
        /// </summary>
        public virtual void setPropertyValueMap(int nRow, int nColumn, ShortMap map)
        {
            Cell cell = (Cell)matrix.get_Renamed(nRow, nColumn);
			cell.setValuesMap(map);

            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_LEFT_LINE);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_LEFT_COLOR);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_LEFT_WIDTH);

            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_TOP_LINE);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_TOP_COLOR);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_TOP_WIDTH);

            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_RIGHT_LINE);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_RIGHT_COLOR);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_RIGHT_WIDTH);

            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_BOTTOM_LINE);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_BOTTOM_COLOR);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_BOTTOM_WIDTH);
		}
		
        //设置关联属性的一方
		private void  setRelatedBorderProperty(int nRow,int nColumn,short propId){
            // rcp is the shared rp object. It must be fetched first and used before another
            // getRelatedBorderPropId call overwrites it, and the two calls in between do not make
            // such a call.
            RelatedProperty rcp = getRelatedBorderPropId(nRow, nColumn, propId);
            String exp = getPropertyExpression(nRow, nColumn, propId);
			if (exp!=null && exp.Trim().Length>0){
				setPropertyExpression(rcp,exp);
			}else{
                Object obj = getPropertyValue(nRow, nColumn, propId);
				setRelatedBorderProp(rcp,obj);
			}
		}
		
		/// <summary>
		/// Sets an expression and copies it to the neighbouring border. For ids other than width
		/// and height, a non-blank expression drops the stored value, and through setPropertyValue
		/// the neighbour's too. A blank or null expression is stored as null. The neighbour
		/// receives the expression as given, before blank is turned into null.
		/// </summary>
		public virtual String setPropertyExpression(int row,int column,short nCellId,String strNewExpression){
            RelatedProperty rcp = getRelatedBorderPropId(row, column, nCellId);
			setPropertyExpression(rcp,strNewExpression);
			
			String s=strNewExpression;
			if (s!=null && s.Trim().Length>0){
				if (nCellId!=CellPropertyDefine.CELL_WIDTH && nCellId!=CellPropertyDefine.CELL_HEIGHT){
					setPropertyValue(row,column,nCellId,null);
				}
			}else{
				strNewExpression=null;
			}
			Cell cell=(Cell) matrix.get_Renamed(row,column);
			return cell.setExpression(nCellId,strNewExpression);
		}
		
		/// <summary>
		/// Writes an expression on the neighbour cell only; a null rcp does nothing.
		/// </summary>
		private void  setPropertyExpression(RelatedProperty rcp,String exp){
			if (rcp==null){
				return ;
			}
			Cell cell=(Cell) matrix.get_Renamed(rcp.row,rcp.col);
			cell.setExpression(rcp.propertyId,exp);
		}
		
		/// <summary>
		/// Replaces the expression map wholesale, with no border copying.
		/// </summary>
		public virtual void  setPropertyExpressionMap(int row,int column,ShortMap map){
			Cell cell=(Cell) matrix.get_Renamed(row,column);
			cell.setExpressionsMap(map);
		}

        /// <summary>
        /// Merges the map entries into the cell's values one by one and leaves other properties
        /// untouched. Unlike setPropertyValueMap, it neither replaces the map nor touches
        /// neighbours, and it removes no expressions.
        /// </summary>
        public virtual void addPropertyValueMap(int row, int column, ShortMap map)
        {
            Cell cell = (Cell)matrix.get_Renamed(row, column);
            for (int i = 0, u = map.size(); i < u; i++)
            {
                cell.setValue(map.getKey(i),map.getValue(i));
            }
        }
		
		public virtual ShortMap getPropertyExpressionMap(int row,int column){
			Cell cell=(Cell) matrix.get_Renamed(row,column);
			return cell.getExpressionsMap();
		}
		
		public virtual ShortMap getPropertyValueMap(int row,int column){
			Cell cell=(Cell) matrix.get_Renamed(row,column);
			return cell.getValuesMap();
		}
				
		/// <summary>
		/// Returns null for a missing cell. There is no grid growth, no border copying and no
		/// column-level logic here.
		/// </summary>
		public virtual Object removePropertyValue(int row,int column, short nCellId){
			Cell cell=(Cell) matrix.get_Renamed(row,column);
            if (cell == null)
            {
                return null;
            }
			return cell.removeValue(nCellId);
		}
		
		public virtual String removePropertyExpression(int row,int column, short nCellId){
			Cell cell=(Cell) matrix.get_Renamed(row,column);
            if (cell == null)
            {
                return null;
            }
			return cell.removeExpression(nCellId);
		}
		
		/// <summary>
		/// Acts on every property value of the cell at once; a missing cell is skipped.
		/// </summary>
		public virtual void  removeCellValue(int nRow,int nColumn){
			Cell cell=(Cell) matrix.get_Renamed(nRow,nColumn);
			if (cell!=null){
				cell.setValuesMap(null);
			}
		}
		
		public virtual void  removeCellExpression(int nRow,int nColumn){
			Cell cell=(Cell) matrix.get_Renamed(nRow,nColumn);
			if (cell!=null){
				cell.setExpressionsMap(null);
			}
		}
		
		/// <summary>
		/// No growth; the slot may hold null after duplicateCell copied a null source.
		/// </summary>
		public virtual Cell getCell(int nRow,int nColumn){
			return (Cell) matrix.get_Renamed(nRow,nColumn);
		}
		
		/// <summary>
		/// Puts a Cell at a position, growing the grid as setPropertyValue does, and stores an
		/// empty Cell when given null so the slot is not left null. It then copies the new cell's
		/// twelve border properties to its neighbours and returns the cell that was there before.
		/// </summary>
		public virtual Cell setCell(int nRow,int nColumn,Cell value_Renamed){
            int rows = Row;
            int cols = Column;
			if (nRow>=rows){
				matrix.setSize(nRow+1,Column);
				for (int c=rows;c<nRow+1;c++){
					for (int i=0;i<cols;i++){
						matrix.set_Renamed(c,i,new Cell());
					}
				}
				rows=nRow+1;
			}
			if (nColumn>=cols){
				matrix.setSize(Row,nColumn+1);
				for (int c=0;c<rows;c++){
					for (int i=cols;i<nColumn+1;i++){
						matrix.set_Renamed(c,i,new Cell());
					}
				}
			}
            
			Cell retValue=(Cell) matrix.get_Renamed(nRow,nColumn);
			if (value_Renamed==null){
				value_Renamed=new Cell();
			}
			matrix.set_Renamed(nRow,nColumn,value_Renamed);

            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_LEFT_LINE);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_LEFT_COLOR);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_LEFT_WIDTH);

            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_TOP_LINE);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_TOP_COLOR);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_TOP_WIDTH);

            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_RIGHT_LINE);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_RIGHT_COLOR);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_RIGHT_WIDTH);

            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_BOTTOM_LINE);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_BOTTOM_COLOR);
            setRelatedBorderProperty(nRow, nColumn, CellPropertyDefine.CELL_BORDER_BOTTOM_WIDTH);
			return retValue;
		}
		/**
		 * 完全拷贝指定单元格
		 * @param nRowSource 原单元格的行
		 * @param nColumnSource 原单元格的列
		 * @param nRowTarget 复制到位置的行
		 * @param nColumnTarget 复制到位置的列
		 * @return 返回原位置的单元格信息
		 */
		public virtual Cell duplicateCell(int nRowSource,int nColumnSource, int nRowTarget, int nColumnTarget){
			Cell oldCell=(Cell) matrix.get_Renamed(nRowTarget,nColumnTarget);//要返回旧的结果
			// A clone is stored so source and target do not share one Cell, and a null source
			// leaves the target null. Unlike setCell there is no growth and no border copying, so
			// neighbours keep their old facing borders.
			Cell cell=(Cell) matrix.get_Renamed(nRowSource,nColumnSource);
			if (cell!=null)	{
                Cell newCell = (Cell)cell.Clone();
				matrix.set_Renamed(nRowTarget,nColumnTarget,newCell);
			}else{
				matrix.set_Renamed(nRowTarget,nColumnTarget,null);
			}
			return oldCell;
		}
		
		/// <summary>
		/// Maps a border id to the facing border of the adjacent cell: the left of column c pairs
		/// with the right of column c-1, the top of row r with the bottom of row r-1, and so on.
		/// Neighbours in header row 0 or column 0 are never chosen, because left needs col&gt;1 and
		/// top needs row&gt;1, and neither are cells past the last row or column. Those cases and
		/// non-border ids give null. For example, the left line of (2,3) gives the right line of
		/// (2,2).
		/// </summary>
		protected internal virtual RelatedProperty getRelatedBorderPropId(int row,int col, short propId){
			switch (propId){
				case CellPropertyDefine.CELL_BORDER_LEFT_LINE:
                    return col > 1 ? getRelatedProperty(row, col - 1, CellPropertyDefine.CELL_BORDER_RIGHT_LINE) : null;
                case CellPropertyDefine.CELL_BORDER_LEFT_COLOR:
                    return col > 1 ? getRelatedProperty(row, col - 1, CellPropertyDefine.CELL_BORDER_RIGHT_COLOR) : null;
                case CellPropertyDefine.CELL_BORDER_LEFT_WIDTH:
                    return col > 1 ? getRelatedProperty(row, col - 1, CellPropertyDefine.CELL_BORDER_RIGHT_WIDTH) : null;
				case CellPropertyDefine.CELL_BORDER_RIGHT_LINE:
                    return col < Column - 1 ? getRelatedProperty(row, col + 1, CellPropertyDefine.CELL_BORDER_LEFT_LINE) : null;
				case CellPropertyDefine.CELL_BORDER_RIGHT_COLOR:
                    return col < Column - 1 ? getRelatedProperty(row, col + 1, CellPropertyDefine.CELL_BORDER_LEFT_COLOR) : null;
				case CellPropertyDefine.CELL_BORDER_RIGHT_WIDTH:
                    return col < Column - 1 ? getRelatedProperty(row, col + 1, CellPropertyDefine.CELL_BORDER_LEFT_WIDTH) : null;
				case CellPropertyDefine.CELL_BORDER_TOP_LINE:
                    return row > 1 ? getRelatedProperty(row - 1, col, CellPropertyDefine.CELL_BORDER_BOTTOM_LINE) : null;
				case CellPropertyDefine.CELL_BORDER_TOP_COLOR:
                    return row > 1 ? getRelatedProperty(row - 1, col, CellPropertyDefine.CELL_BORDER_BOTTOM_COLOR) : null;
				case CellPropertyDefine.CELL_BORDER_TOP_WIDTH:
                    return row > 1 ? getRelatedProperty(row - 1, col, CellPropertyDefine.CELL_BORDER_BOTTOM_WIDTH) : null;
				case CellPropertyDefine.CELL_BORDER_BOTTOM_LINE:
                    return row < Row - 1 ? getRelatedProperty(row + 1, col, CellPropertyDefine.CELL_BORDER_TOP_LINE) : null;
				case CellPropertyDefine.CELL_BORDER_BOTTOM_COLOR:
                    return row < Row - 1 ? getRelatedProperty(row + 1, col, CellPropertyDefine.CELL_BORDER_TOP_COLOR) : null;
				case CellPropertyDefine.CELL_BORDER_BOTTOM_WIDTH:
                    return row < Row - 1 ? getRelatedProperty(row + 1, col, CellPropertyDefine.CELL_BORDER_TOP_WIDTH) : null;
			}
			return null;
		}
		
		/// <summary>
		/// Fills and returns the single shared rp, so each call overwrites the previous result;
		/// callers must use it before asking again.
		/// </summary>
		protected internal virtual RelatedProperty getRelatedProperty(int row,int col, short propId){
			rp.row=row;
			rp.col=col;
			rp.propertyId=propId;
			return rp;
		}
		
		/// <summary>
		/// Scratch instance created in the constructor and reused by every getRelatedProperty call.
		/// </summary>
		protected internal RelatedProperty rp;
		
		/// <summary>
		/// Names one property of one cell: row, col and propertyId identify the partner border that
		/// a write is copied to.
		/// </summary>
		[Serializable]
		protected internal class RelatedProperty{
			virtual public CellSet1 Enclosing_Instance{
				get{
					return enclosingInstance;
				}
			}
			private void  InitBlock(CellSet1 enclosingInstance){
				this.enclosingInstance=enclosingInstance;
			}
			public RelatedProperty(CellSet1 enclosingInstance){
				InitBlock(enclosingInstance);
			}
			public RelatedProperty(CellSet1 enclosingInstance, int row,int col,short propId){
				InitBlock(enclosingInstance);
				this.row=row;
				this.col=col;
				this.propertyId=propId;
			}
			private CellSet1 enclosingInstance;
			public int row;
			public int col;
			public short propertyId;
		}
		
		/// <summary>
		/// Creates rp only; matrix stays null until assigned from outside.
		/// </summary>
		public CellSet1(){
			InitBlock();
		}
		
		private void  InitBlock(){
			rp=new RelatedProperty(this);
		}
		
		protected internal Matrix matrix=null;
		
		/// <summary>
		/// A cell counts as merged when its merge text, trimmed, is longer than six characters; a
		/// range such as "1,1-2,2" has seven.
		/// </summary>
		public virtual bool isMerge(int row,int column){
			short nCellId=CellPropertyDefine.CELL_MERGE;
			Object obj=getPropertyValue(row,column, nCellId);
			return (obj!=null && obj.ToString().Trim().Length>6);
		}
		
		/// <summary>
		/// Merge text has the form row1,col1-row2,col2, and this takes the part before the first
		/// comma: "2,3-4,5" gives 2. Text without a comma, or with a non-numeric part, throws.
		/// </summary>
		public virtual int getMergeRow1(String value_Renamed){
			int nPos=value_Renamed.IndexOf((System.Char) ',',0);
			return System.Int32.Parse(value_Renamed.Substring(0,(nPos)-(0)));
		}
		
		/// <summary>
		/// Takes the text between the first comma and the following '-': "2,3-4,5" gives 3.
		/// </summary>
		public virtual int getMergeColumn1(String value_Renamed){
			int nPos1=value_Renamed.IndexOf((System.Char) ',',0) + 1;
			int nPos2=value_Renamed.IndexOf((System.Char) '-',nPos1);
			return System.Int32.Parse(value_Renamed.Substring(nPos1,(nPos2)-(nPos1)));
		}
		
		/// <summary>
		/// Takes the text between the '-' and the next comma: "2,3-4,5" gives 4.
		/// </summary>
		public virtual int getMergeRow2(String value_Renamed){
			int nPos1=value_Renamed.IndexOf((System.Char) '-',0) + 1;
			int nPos2=value_Renamed.IndexOf((System.Char) ',',nPos1);
			return System.Int32.Parse(value_Renamed.Substring(nPos1,(nPos2)-(nPos1)));
		}
		
		/// <summary>
		/// Takes the text after the last comma: "2,3-4,5" gives 5.
		/// </summary>
		public virtual int getMergeColumn2(String value_Renamed){
			int nPos1=value_Renamed.LastIndexOf((System.Char) ',') + 1;
			return System.Int32.Parse(value_Renamed.Substring(nPos1));
		}
		
		/// <summary>
		/// True for exactly the twelve left, right, top and bottom line, colour and width ids that
		/// getRelatedBorderPropId pairs up.
		/// </summary>
		public virtual bool isBorderCell(int nCellId){
			switch (nCellId){
				case CellPropertyDefine.CELL_BORDER_LEFT_COLOR:
				case CellPropertyDefine.CELL_BORDER_LEFT_LINE:
				case CellPropertyDefine.CELL_BORDER_LEFT_WIDTH:
				case CellPropertyDefine.CELL_BORDER_RIGHT_COLOR:
				case CellPropertyDefine.CELL_BORDER_RIGHT_LINE:
				case CellPropertyDefine.CELL_BORDER_RIGHT_WIDTH:
				case CellPropertyDefine.CELL_BORDER_TOP_COLOR:
				case CellPropertyDefine.CELL_BORDER_TOP_LINE:
				case CellPropertyDefine.CELL_BORDER_TOP_WIDTH:
				case CellPropertyDefine.CELL_BORDER_BOTTOM_COLOR:
				case CellPropertyDefine.CELL_BORDER_BOTTOM_LINE:
                case CellPropertyDefine.CELL_BORDER_BOTTOM_WIDTH:
                    return true;
				default:
					return false;
			}
		}
	}
}
