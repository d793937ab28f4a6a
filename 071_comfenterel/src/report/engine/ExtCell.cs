/*
 * ExtCell models one cell of an extended report grid: a row and column position, a merge span, and
 * a calculated value. Its configuration lives in a nested Engine object: the value expression, the
 * literal and expression property maps, the input map and the extensibility. Clone copies the
 * engine reference, so clones share it; each cell keeps its own cellValue and propSetMap results.
 * A typical run loads properties through the PropValueTable and PropExpTable setters, then calls
 * replaceMacros. checkExtend then parses the value expression, prepareCalculate compiles property
 * expressions and resets the value, and calculate, calcProperties, calcInput and calcFold fill the
 * per-cell results. PropTable merges everything back into one map. Left and top head links form
 * chains used for calculation order, dataset positioning and merge growth, and many virtual
 * members here are empty hooks returning null, 0 or nothing.
 */
using System;
using System.Text;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.cellset;
using com.fenterel.report.input;

namespace com.fenterel.report.engine
{
	
	public class ExtCell:ICloneable, Variable
	{
		
		/// <summary>
		/// Runs first in each constructor, so the shared Engine exists before any of its fields are
		/// assigned.
		/// </summary>
		private void  InitBlock()
		{
			engine = new Engine();
		}
		public virtual ExtCell Source
		{
			get
			{
				// The cell whose constructor created this engine; clones share the engine, so a
				// clone reports the original cell here until clearCellRef sets it to null.
				return engine.source;
			}
			
		}
		public virtual string Id
		{
			get
			{
				// Recomputed from the current row and column, so it follows setLocation and move,
				// unlike SourceId, which is fixed at construction and shared by clones.
				return ExtCellSet.getId(row, col).ToUpper();
			}
			
		}
		public virtual string SourceId
		{
			get
			{
				return engine.sourceId;
			}
			
		}
		
		public virtual ExtCellSet CellSet
		{
			get
			{
				return engine.cs;
			}
			
		}
		
		public virtual int Row
		{
			get
			{
				return row;
			}
			
		}
		
		public virtual int Col
		{
			get
			{
				return col;
			}
			
		}
		
		public virtual int EndRow
		{
			get
			{
				// Last row covered by the merge; for row 3 with rowMerge 2 this gives 4.
				return row + rowMerge - 1;
			}
			
		}
		
		public virtual int EndCol
		{
			get
			{
				return col + colMerge - 1;
			}
			
		}
		
		public virtual bool MergeCell
		{
			get
			{
				return (rowMerge > 1 || colMerge > 1);
			}
			
		}
		public virtual int RowMerge
		{
			get
			{
				return rowMerge;
			}
			
		}
		public virtual int ColMerge
		{
			get
			{
				return colMerge;
			}
			
		}
		public virtual ShortMap PropTable
		{
			get
			{
				// Capacity hint only: the sizes of both maps, plus room for the value and merge
				// entries added below.
				int size = (engine.propGetMap == null?0:engine.propGetMap.size()) + (propSetMap == null?0:propSetMap.size());
				ShortMap propTable = new ShortMap(size + 2);
				ShortMap localMap = engine.propGetMap;
				if (localMap != null)
				{
					for (int i = 0, len = localMap.size(); i < len; i++)
					{
						short key = localMap.getKey(i);
						// These keys from the shared literal map are left out of the output table.
						if (key == CellPropertyDefine.CCP_EXTENSIBLE || key == 1102 || key == 1108 || key == 4502 || key == 4503)
						{
							continue ;
						}
						propTable.add(key, localMap.getValue(i));
					}
				}
				// NULL_VALUE means not yet calculated and null means calculated as empty; neither
				// is written. A sub-report cell set is serialized with write(), and that
				// serialized form replaces cellValue itself, so later reads see it rather than the
				// cell set.
				if (cellValue != NULL_VALUE && cellValue != null)
				{
					if (cellValue is ExtCellSet)
					{
						ExtCellSet sub = (ExtCellSet) cellValue;
						cellValue = sub.write();
					}
					propTable.put(CellPropertyDefine.CCP_VALUE, cellValue);
				}
				// Per-cell results from propSetMap are added after the shared literals.
				if (propSetMap != null)
				{
					for (int i = 0, len = propSetMap.size(); i < len; i++)
					{
						propTable.add(propSetMap.getKey(i), propSetMap.getValue(i));
					}
				}
				if (MergeCell)
				{
					// Merged cells carry their span as the "r1,c1-r2,c2" text built by getMerge.
					propTable.add(CellPropertyDefine.CCP_MERGE, getMerge());
				}
				return propTable;
			}
			
		}
		public virtual ShortMap PropValueTable
		{
			set
			{
				bool newInput = engine.cs.NewInput;
				if (value == null)
					return ;
				for (int i = 0, len = value.size(); i < len; i++)
				{
					short key = value.getKey(i);
					// In input mode, SQL update and input property keys go to propInputMap for
					// calcInput instead of being set as literals. The filter and input type keys
					// are diverted this way only when the cell set also uses the new input form.
					if (engine.cs.Input && (key == CellPropertyDefine.CCP_SQLUPDATE || key == CellPropertyDefine.CCP_INPUT_PROP || key == CellPropertyDefine.CCP_INPUT_FATTR || (newInput && (key == CellPropertyDefine.CCP_FILTER || key == CellPropertyDefine.CCP_INPUT_TYPE))))
					{
						if (engine.propInputMap == null)
						{
							// Created on first use; the map lives in the shared engine, so clones
							// see the same input entries.
							engine.propInputMap = new ShortMap(15, 0.8f);
						}
						engine.propInputMap.add(key, value.getValue(i));
						continue ;
					}
					object v = value.getValue(i);
					// Null literal values are skipped, so they never reach setPropValue.
					if (v != null)
					{
						setPropValue(key, v);
					}
				}
			}
			
		}
		public virtual ShortMap PropExpTable
		{
			set
			{
				if (value == null)
					return ;
				for (int i = 0, len = value.size(); i < len; i++)
				{
					short key = value.getKey(i);
					// Each value must be a string or this cast throws; null, empty and
					// whitespace-only expressions are skipped.
					string expStr = (string) value.getValue(i);
					if ((System.Object) expStr != null && expStr.Trim().Length > 0)
					{
						setPropExp(key, expStr);
					}
				}
			}
			
		}
		/// <summary>
		/// Stored in the shared engine, so setting it on one clone changes it for all of them.
		/// </summary>
		public virtual int Extensible
		{
			get
			{
				return engine.extensible;
			}
			
			set
			{
				engine.extensible = value;
			}
			
		}
		public virtual int LeftSubSize
		{
			get
			{
				// The base cell has no sub cells; these members return fixed empty results for
				// callers that treat every cell alike.
				return 0;
			}
			
		}
		public virtual int TopSubSize
		{
			get
			{
				return 0;
			}
			
		}
		public virtual ExtCell[] ExtCells
		{
			get
			{
				return null;
			}
			set
			{
				
			}
		}
		public virtual int Position
		{
			get
			{
				return 0;
			}
			
		}
		/// <summary>
		/// Row is an int but col is a short, so column values passed to the constructor,
		/// setLocation or move are truncated to short.
		/// </summary>
		internal int row;
		internal int rowMerge;
		internal short col;
		internal short colMerge;
		/// <summary>
		/// Left and top head links; testValue, calculate, setDSCurrent and the expand methods all
		/// walk these chains.
		/// </summary>
		internal ExtCell leftHead;
		internal ExtCell topHead;
		internal Engine engine;
		internal ShortMap propSetMap;
		/// <summary>
		/// Counts how often testValue found this cell still pending; prepareCalculate and Clone
		/// reset it to 0.
		/// </summary>
		internal int movedForCalc;
		/// <summary>
		/// Sentinel for "not yet calculated", kept distinct from null, which is a valid calculated
		/// result.
		/// </summary>
		internal static object NULL_VALUE = new System.Object();
		internal object cellValue = NULL_VALUE;
		
		
		public ExtCell(ExtCellSet cs, int row, int col)
		{
			InitBlock();
			// A null cell set or a negative row or column is rejected before any state is set.
			if (cs == null)
				throw new System.SystemException();
			if (row < 0 || col < 0)
				throw new System.SystemException();
			engine.cs = cs;
			this.row = row;
			this.col = (short) col;
			rowMerge = 1;
			colMerge = 1;
			engine.source = this;
			// SourceId is fixed here from the construction position, for example row 1, column 2,
			// and is not updated by later moves.
			engine.sourceId = ExtCellSet.getId(row, col).ToUpper();
			movedForCalc = 0;
			engine.extensible = CellPropertyDefine.CEX_DEFAULT;
		}
		
		public ExtCell(ExtCellSet cs, int row, int col, bool isNullCell):this(cs, row, col)
		{
		}
		
		public virtual System.Object Clone()
		{
			try
			{
				// MemberwiseClone is shallow: the clone shares engine, the head links and the
				// current cellValue. It starts with no per-cell property results and a zero retry
				// count.
				ExtCell obj = (ExtCell) this.MemberwiseClone();
				obj.propSetMap = null;
				obj.movedForCalc = 0;
				return obj;
			}
			catch (System.Exception e)
			{
				// Any failure is rethrown as ReportError carrying the original exception.
				throw new ReportError(e.Message, e);
			}
		}
		
		public virtual void  setLocation(int row, int col)
		{
			this.row = row;
			this.col = (short) col;
		}
		
		public virtual void  move(int rowInc, int colInc)
		{
			// No range check is made here, unlike in the constructor.
			row += rowInc;
			col += (short)colInc;
		}
		
		public virtual void  setMerge(int rowMerge, int colMerge)
		{
			// Cells in row 0 or column 0 never take a merge, and the call is silently ignored;
			// spans below 1 throw before anything is assigned.
			if (row == 0 || col == 0)
				return ;
			if (rowMerge < 1)
				throw new System.SystemException();
			if (colMerge < 1)
				throw new System.SystemException();
			this.rowMerge = rowMerge;
			this.colMerge = (short) colMerge;
		}
		
		public virtual void  expand(int rowMergeInc, int colMergeInc)
		{
			// The increments are applied first and then checked, and row 0 and column 0 cells are
			// again left unchanged.
			if (row == 0 || col == 0)
				return ;
			rowMerge += rowMergeInc;
			colMerge += (short)colMergeInc;
			if (rowMerge < 1)
				throw new System.SystemException();
			if (colMerge < 1)
				throw new System.SystemException();
		}
		
		public virtual bool containRow(int row)
		{
			// Half-open range: a cell at row 3 with rowMerge 2 contains rows 3 and 4 but not 5.
			return this.row <= row && row < this.row + rowMerge;
		}
		
		public virtual bool sameRowTypeAs(ExtCell other)
		{
			// The row type is read from the column 0 cell of each row; a missing cell or property
			// counts as the normal type.
			ExtCell t1 = engine.cs.getCell(row, 0);
			ExtCell t2 = engine.cs.getCell(other.row, 0);
			System.Object rt1 = null, rt2 = null;
			if (t1 != null && t1.engine.propGetMap != null)
			{
				rt1 = t1.engine.propGetMap.get_Renamed(CellPropertyDefine.CCP_ROW_TYPE);
			}
			if (rt1 == null)
				rt1 = CellPropertyDefine.CRT_NORMAL;
			if (t2 != null && t2.engine.propGetMap != null)
			{
				rt2 = t2.engine.propGetMap.get_Renamed(CellPropertyDefine.CCP_ROW_TYPE);
			}
			if (rt2 == null)
				rt2 = CellPropertyDefine.CRT_NORMAL;
			// Normal rows and table header rows count as the same kind; any other type must match
			// exactly.
			if (CellPropertyDefine.CRT_NORMAL.Equals(rt1) || CellPropertyDefine.CRT_TABLE_HEADER.Equals(rt1))
			{
				return CellPropertyDefine.CRT_NORMAL.Equals(rt2) || CellPropertyDefine.CRT_TABLE_HEADER.Equals(rt2);
			}
			return rt1.Equals(rt2);
		}
		
		public virtual bool containCol(int col)
		{
			return this.col <= col && col < this.col + colMerge;
		}
		
		public virtual bool containRow(ExtCell sub)
		{
			// True when the sub cell's whole row span lies inside this one; for example, rows 2 to
			// 5 contain a sub cell at rows 3 to 4.
			return row <= sub.row && !(sub.row + sub.rowMerge > row + rowMerge);
		}
		
		public virtual bool containCol(ExtCell sub)
		{
			// Column containment also requires both rows to be of a compatible row type.
			return sameRowTypeAs(sub) && (col <= sub.col && !(sub.col + sub.colMerge > col + colMerge));
		}
		
		public virtual void  testValue()
		{
			// 循环计算控制
			if (cellValue == NULL_VALUE)
			{
				// A pending cell with an expression throws CellNotSetValueException so the caller
				// can retry it later. After more than 10000 such attempts, CircularRefException is
				// thrown instead.
				if (engine.expression != null)
				{
					if (movedForCalc > 10000)
						throw new CircularRefException(this);
					movedForCalc++;
					throw new CellNotSetValueException(this);
				}
				else
				{
					// Without an expression there is nothing to compute, so an unset value becomes
					// null.
					cellValue = null;
				}
			}
			// 主格循环计算控制
			if (leftHead != null)
				leftHead.testValue();
			// Heads are tested recursively, so a cell reads as ready only when its whole head
			// chain is calculated.
			if (topHead != null)
				topHead.testValue();
		}
		
		public virtual System.Object getValue(bool dispValue)
		{
			testValue();
			if (dispValue)
			{
				// The display value is looked up in the per-cell results first, then in the shared
				// literals; the plain value is the fallback.
				System.Object v = getPropValue(CellPropertyDefine.CCP_DISP_VALUE);
				if (v != null)
				{
					return v;
				}
			}
			return cellValue;
		}
		
		public virtual void  setPropValue(short key, System.Object value_Renamed)
		{
			// Extensibility must arrive as a boxed int. A merge string is parsed and moves the
			// cell as well as setting its span. All other keys go into the literal map shared
			// through the engine.
			if (engine.propGetMap == null)
				engine.propGetMap = new ShortMap(15);
			if (key == CellPropertyDefine.CCP_EXTENSIBLE)
			{
				engine.extensible = (System.Int32) value_Renamed;
			}
			else if (key == CellPropertyDefine.CCP_MERGE)
			{
				setMerge((System.String) value_Renamed);
			}
			else
				engine.propGetMap.put(key, value_Renamed);
		}
		public virtual void  setPropExp(short key, string expStr)
		{
			if (key == CellPropertyDefine.CCP_VALUE)
			{
				// Stored as a string; checkExtend later replaces it with a parsed Expression.
				engine.expression = (System.String) expStr;
			}
			else
			{
				if (engine.propEngMap == null)
					engine.propEngMap = new ShortMap(15);
				engine.propEngMap.add(key, expStr);
			}
		}
		
		public virtual void  replaceMacros(System.Collections.IDictionary macros)
		{
			// Must run before checkExtend and prepareCalculate. The value expression and property
			// expressions are cast to string here, and that cast fails once they have been
			// replaced by Expression objects.
			if (macros == null || macros.Count == 0)
				return ;
			ShortMap map = engine.propGetMap;
			System.Object t;
			string expStr;
			if (map != null)
			{
				// Only a literal value that is a string has its macros replaced; other types are
				// left as they are.
				t = map.get_Renamed(CellPropertyDefine.CCP_VALUE);
				if (t is string)
				{
					expStr = (string) t;
					map.put(CellPropertyDefine.CCP_VALUE, MacroResolver.replaceMacros(expStr, macros));
				}
			}
			string str = (string) engine.expression;
			if ((System.Object) str != null)
			{
				engine.expression = MacroResolver.replaceMacros(str, macros);
			}
			map = engine.propEngMap;
			if (map != null)
			{
				for (int i = 0, count = map.size(); i < count; i++)
				{
					string s = (string) map.getValue(i);
					s = MacroResolver.replaceMacros(s, macros);
					map.put(map.getKey(i), s);
				}
			}
		}
		
		public virtual System.String getMerge()
		{
			// Builds "r1,c1-r2,c2"; for row 2, column 3, rowMerge 2 and colMerge 3 this gives
			// "2,3-3,5".
			StringBuilder sb = new StringBuilder(20);
			sb.Append(Row);
			sb.Append(',');
			sb.Append(Col);
			sb.Append('-');
			sb.Append(Row + RowMerge - 1);
			sb.Append(',');
			sb.Append(Col + ColMerge - 1);
			return sb.ToString();
		}
		private void  setMerge(System.String merge)
		{
			// Parses the getMerge form and overwrites both position and span. "2,3-3,5" yields row
			// 2, column 3, rowMerge 2 and colMerge 3; blank text changes nothing.
			if (merge.Trim().Length == 0)
				return ;
			ArgumentTokenizer at = new ArgumentTokenizer(merge, '-');
			string token = at.nextToken();
			string str2 = at.nextToken();
			at = new ArgumentTokenizer(token, ',');
			this.row = System.Int32.Parse(at.nextToken());
			this.col = (short) System.Int32.Parse(at.nextToken());
			at = new ArgumentTokenizer(str2, ',');
			int r2 = System.Int32.Parse(at.nextToken());
			int c2 = System.Int32.Parse(at.nextToken());
			this.rowMerge = r2 - row + 1;
			this.colMerge = (short) (c2 - col + 1);
		}
		internal virtual void  setPropResult(short key, System.Object value_Renamed)
		{
			// Results are per cell and cleared by Clone, unlike the shared literal map.
			if (propSetMap == null)
			{
				propSetMap = new ShortMap(3);
			}
			propSetMap.add(key, value_Renamed);
		}
		public virtual System.Object getPropValue(short key)
		{
			// Calculated results override shared literals for the same key.
			System.Object value_Renamed = null;
			if (propSetMap != null)
			{
				value_Renamed = propSetMap.get_Renamed(key);
			}
			if (value_Renamed == null && engine.propGetMap != null)
			{
				value_Renamed = engine.propGetMap.get_Renamed(key);
			}
			return value_Renamed;
		}
		
		public virtual IList getLeftSubCells()
		{
			return null;
		}
		
		public virtual IList getTopSubCells()
		{
			return null;
		}
		
		public virtual ExtCell getLeftSubCell(int index)
		{
			return null;
		}
		
		public virtual ExtCell getTopSubCell(int index)
		{
			return null;
		}
		
		public virtual ExtCell getLeftSubCell(ExtCell source)
		{
			return null;
		}
		
		public virtual ExtCell getTopSubCell(ExtCell source)
		{
			return null;
		}
		
		public virtual void  setLeftHead(ExtCell head)
		{
			// Only a cell naming itself as head is rejected; the chain is not walked. The new head
			// is then told about this sub cell through the setLeftHead1 hook, and null clears the
			// link.
			if ((System.Object) head == this)
				throw new ReportError(SourceId + "左主格循环引用");
			leftHead = head;
			if (head != null)
			{
			    head.setLeftHead1(this);
			}
		}
		
		protected internal virtual void  setLeftHead1(ExtCell sub)
		{
		}
		
		public virtual void  setTopHead(ExtCell head)
		{
			if ((System.Object) head == this)
				throw new ReportError(SourceId + "上主格循环引用");
			topHead = head;
			if (head != null)
			{
			    head.setTopHead1(this);
			}
		}
		
		protected internal virtual void  setTopHead1(ExtCell sub)
		{
		}
		
		public virtual ExtCell getLeftHead()
		{
			return leftHead;
		}
		
		public virtual ExtCell getTopHead()
		{
			return topHead;
		}
		
		public virtual bool isLeftHeadOf(ExtCell sub)
		{
			// The walk starts at sub itself, so a cell counts as its own left head.
			for (ExtCell cell = sub; cell != null; cell = cell.leftHead)
				if ((System.Object) this == cell)
					return true;
			return false;
		}
		
		public virtual bool isTopHeadOf(ExtCell sub)
		{
			for (ExtCell cell = sub; cell != null; cell = cell.topHead)
				if ((System.Object) this == cell)
					return true;
			return false;
		}
		
		public virtual bool isDirectLeftHeadOf(ExtCell sub)
		{
			return false;
		}
		
		public virtual bool isDirectTopHeadOf(ExtCell sub)
		{
			return false;
		}
		
		public virtual ExtCell getCommonLeftHead(ExtCell other)
		{
			// Returns the first cell on this cell's chain, starting with this one, that is also on
			// other's chain. The loop only ends with null when no common head exists.
			ExtCell cell = this;
			for (; cell != null; cell = cell.leftHead)
			{
				if (cell.isLeftHeadOf(other))
					return cell;
			}
			return cell;
		}
		
		public virtual ExtCell getCommonTopHead(ExtCell other)
		{
			ExtCell cell = this;
			for (; cell != null; cell = cell.topHead)
				if (cell.isTopHeadOf(other))
					return cell;
			return cell;
		}
		
		public virtual ExtCell getLeftHead(ExtCell source)
		{
			// Finds the nearest cell on the chain, starting with this one, whose engine originated
			// from source; it returns null if none did.
			ExtCell cell = this;
			for (; cell != null; cell = cell.leftHead)
			{
				if ((System.Object) cell.engine.source == source)
					break;
			}
			return cell;
		}
		
		public virtual ExtCell getTopHead(ExtCell source)
		{
			ExtCell cell = this;
			for (; cell != null; cell = cell.topHead)
				if ((System.Object) cell.engine.source == source)
					break;
			return cell;
		}
		
		public virtual int extCellSize()
		{
			// The base cell stands only for itself, so its only index, 0, returns this.
			return 1;
		}
		
		public virtual ExtCell getExtCell(int index)
		{
			if (index == 0)
				return this;
			return null;
		}
		
		public virtual ExtCell getLeftHead(ExtCell source, int position)
		{
			// The base hook returns null, so this returns a result only for subclasses that
			// override getLeftHead1.
			ExtCell cell = getLeftHead(source);
			if (cell == null)
				return null;
			return cell.getLeftHead1(position);
		}
		
		protected internal virtual ExtCell getLeftHead1(int position)
		{
			return null;
		}
		
		public virtual ExtCell getTopHead(ExtCell source, int position)
		{
			ExtCell cell = getTopHead(source);
			if (cell == null)
				return null;
			return cell.getTopHead1(position);
		}
		
		protected internal virtual ExtCell getTopHead1(int position)
		{
			return null;
		}
		
		public virtual void  expandLeftHead(int mergeInc)
		{
			// Each head up the chain first gets the hook with the previous link and this cell.
			// Then, if its row span covers this cell, its row merge grows by mergeInc; negative
			// increments are rejected.
			if (mergeInc < 0)
				throw new System.SystemException();
			ExtCell lcell = leftHead;
			ExtCell lkcell = this;
			for (; lcell != null; lcell = lcell.leftHead)
			{
				lcell.expandLeftHead1(lkcell, this, mergeInc);
				if (lcell.containRow(this))
					lcell.expand(mergeInc, 0);
				lkcell = lcell;
			}
		}
		
		protected internal virtual void  expandLeftHead1(ExtCell sub, ExtCell cur, int mergeInc)
		{
		}
		
		public virtual void  expandTopHead(int mergeInc)
		{
			if (mergeInc < 0)
				throw new System.SystemException();
			ExtCell tcell = topHead;
			ExtCell tkcell = this;
			for (; tcell != null; tcell = tcell.topHead)
			{
				tcell.expandTopHead1(tkcell, this, mergeInc);
				// Horizontal growth uses containCol, so a head also grows only when its row is of
				// a compatible type.
				if (tcell.containCol(this))
					tcell.expand(0, mergeInc);
				tkcell = tcell;
			}
		}
		
		protected internal virtual void  expandTopHead1(ExtCell sub, ExtCell cur, int mergeInc)
		{
		}
		
		public virtual bool checkExtend()
		{
			// Turns the expression string into an Expression, so this must run once. A second call
			// would cast the Expression back to String and throw. With default extensibility, the
			// expression decides whether the cell extends; otherwise only explicit vertical or
			// horizontal settings count.
			int ext = engine.extensible;
			if (engine.expression != null)
			{
				if (CellPropertyDefine.CEX_DEFAULT.Equals(ext))
				{
					engine.expression = new Expression(engine.cs, (String) engine.expression);
					engine.isDsFunction = ((Expression) engine.expression).DSFunction;
					return ((Expression) engine.expression).Extended;
				}
				else
				{
					engine.expression = new Expression(engine.cs, (String) engine.expression);
					engine.isDsFunction = ((Expression) this.engine.expression).DSFunction;
				}
			}
			return CellPropertyDefine.CEX_VERTICAL.Equals(ext) || CellPropertyDefine.CEX_HORIZONTAL.Equals(ext);
		}
		
		public virtual void  prepareCalculate()
		{
			try
			{
				// Resetting the retry count and setting cellValue to NULL_VALUE marks the cell as
				// pending for calculate. The base prepareCalculate1 also turns extensibility off.
				movedForCalc = 0;
				if (engine.expression != null)
				{
					((Expression) engine.expression).updateExpression();
					prepareCalculate1();
					cellValue = NULL_VALUE;
				}
				else
				{
					ShortMap map = engine.propGetMap;
					if (map != null)
					{
						// A cell without an expression takes its literal value directly. Untyped
						// or text strings are parsed through Variant2.parse.
						cellValue = map.get_Renamed(CellPropertyDefine.CCP_VALUE);
						System.Object type = map.get_Renamed(CellPropertyDefine.CCD_DATA_TYPE);
						if (cellValue != null && (type == null || type.Equals(CellPropertyDefine.CDT_TEXT)))
						{
							if (cellValue is string)
							{
								cellValue = Variant2.parse((string) cellValue, false);
							}
							// The formatted display value is stored in the shared literal map, so
							// it is computed only once for all clones.
							if (map.get_Renamed(CellPropertyDefine.CCP_DISP_VALUE) == null)
							{
								string str = (string) map.get_Renamed(CellPropertyDefine.CCD_FORMAT);
								if (!StringUtils.isSpaceString(str))
								{
									map.put(CellPropertyDefine.CCP_DISP_VALUE, Variant2.format(cellValue, str));
								}
							}
						}
					}
				}
				// Property expressions are compiled in place, replacing their strings; like
				// checkExtend, this must run only once.
				ShortMap propEngMap = engine.propEngMap;
				if (propEngMap != null)
				{
					for (int i = 0, len = propEngMap.size(); i < len; i++)
					{
						System.Object value_Renamed = propEngMap.getValue(i);
						value_Renamed = new Expression(engine.cs, (String) value_Renamed);
						propEngMap.put(propEngMap.getKey(i), value_Renamed);
					}
				}
			}
			catch (ReportError e)
			{
				// Errors are tagged with the template cell's id; other exceptions are wrapped with
				// it in the message.
				e.CellId = SourceId;
				throw e;
			}
			catch (System.Exception e)
			{
				throw new ReportError("单元格" + SourceId + "中有错误，" + e.Message, e);
			}
		}
		
		protected internal virtual void  prepareCalculate1()
		{
			this.engine.extensible = CellPropertyDefine.CEX_NONE;
		}
		
		protected internal virtual void  setDSCurrentLeftHead()
		{
		}
		protected internal virtual void  setDSCurrentTopHead()
		{
		}
		
		public virtual void  setDSCurrent()
		{
			// The cell set's dataset positions are reset, each head on both chains applies its own
			// position through the hooks, and then the cell set applies the result.
			engine.cs.resetDSCurrent();
			ExtCell lcell = leftHead;
			for (; lcell != null; lcell = lcell.leftHead)
				lcell.setDSCurrentLeftHead();
			ExtCell tcell = topHead;
			for (; tcell != null; tcell = tcell.topHead)
				tcell.setDSCurrentTopHead();
			engine.cs.setDSCurrent();
		}
		
		protected internal virtual void  calculate1(System.Object result)
		{
			System.Object dataType = getPropValue(CellPropertyDefine.CCD_DATA_TYPE);
			// A display value is computed only for untyped or text cells.
			if (dataType == null || CellPropertyDefine.CDT_TEXT.Equals(dataType))
			{
				setPropResult(CellPropertyDefine.CCP_DISP_VALUE, calcDispValue(result));
			}
			cellValue = Variant2.getValue(result);
		}
		
		public virtual void  calculate()
		{
			// Calculates at most once per prepareCalculate; literal cells and already calculated
			// cells return at once.
			if (engine.expression == null || cellValue != NULL_VALUE)
				return ;
			// If a head is still pending, testValue throws here, which defers this cell until its
			// heads are done.
			if (leftHead != null)
				leftHead.testValue();
			if (topHead != null)
				topHead.testValue();
			if (engine.isDsFunction)
			{
				setDSCurrent();
			}
			System.Object result = ((Expression) engine.expression).calculate();
			// For sub-report cells the result must be an ExtCellSet. Import-type sub-reports are
			// expanded into the cell set by SubRpt; others are kept as the cell's value.
			if (engine.propGetMap != null && CellPropertyDefine.CDT_SUBREPORT.Equals(engine.propGetMap.get_Renamed(CellPropertyDefine.CCD_DATA_TYPE)))
			{
				ExtCellSet sub = (ExtCellSet) result;
				if (sub.SubRptType == ExtCellSet.SRT_IMPORT)
				{
					SubRpt subRpt = new SubRpt(engine.cs, this, sub);
					subRpt.extendSubRpt();
				}
				else
				{
					cellValue = result;
				}
			}
			else
			{
				calculate1(result);
			}
		}
		
		protected internal virtual System.String calcDispValue1()
		{
			// A configured literal display value is used as is. A non-text data type returns null,
			// meaning no display value, and otherwise the empty string is the starting value.
			System.String dispValue = null;
			if (engine.propGetMap != null)
			{
				dispValue = (System.String) engine.propGetMap.get_Renamed(CellPropertyDefine.CCP_DISP_VALUE);
				if ((System.Object) dispValue != null)
				{
					return dispValue.ToString();
				}
				System.Object type = engine.propGetMap.get_Renamed(CellPropertyDefine.CCD_DATA_TYPE);
				if (type != null && !CellPropertyDefine.CDT_TEXT.Equals(type))
				{
					return null;
				}
			}
			return "";
		}
		
		protected internal virtual System.String calcDispValue2(System.String dispValue)
		{
			string format = null;
			if (engine.propEngMap != null)
			{
				// A format expression that yields a string is cached as a per-cell result; a
				// display expression replaces cellValue for the rest of this method.
				Expression ex = (Expression) engine.propEngMap.get_Renamed(CellPropertyDefine.CCD_FORMAT);
				if (ex != null)
				{
					System.Object result = Variant2.getSingleValue(((Expression) ex).calculate());
					if (result is System.String)
					{
						format = (System.String) result;
						setPropResult(CellPropertyDefine.CCD_FORMAT, format);
					}
				}
				ex = (Expression) engine.propEngMap.get_Renamed(CellPropertyDefine.CCP_DISP_VALUE);
				if (ex != null)
				{
					cellValue = Variant2.getSingleValue(((Expression) ex).calculate());
				}
			}
			// The literal format is the fallback when no expression produced one.
			if ((System.Object) format == null && engine.propGetMap != null)
			{
				format = (System.String) engine.propGetMap.get_Renamed(CellPropertyDefine.CCD_FORMAT);
			}
			if (StringUtils.isSpaceString(format))
			{
				// Without a format, the value's plain text is used, except for byte arrays, which
				// keep the incoming display value.
				if (!(cellValue is sbyte[]))
					dispValue = Variant2.toString(cellValue);
			}
			else
			{
				dispValue = Variant2.format(cellValue, format);
			}
			return dispValue;
		}
		
		protected internal virtual System.String calcDispValue(System.Object result)
		{
			System.String dispValue = calcDispValue1();
			if ((System.Object) dispValue == null)
			{
				return null;
			}
			// The new result is placed in cellValue so format and display expressions see it. The
			// finally block restores the old value, and calculate1 then sets the final one.
			System.Object oldValue = cellValue;
			try
			{
				cellValue = Variant2.getValue(result);
				dispValue = calcDispValue2(dispValue);
			}
			finally
			{
				cellValue = oldValue;
			}
			return dispValue;
		}
		
		public virtual void  calcProperties()
		{
			ShortMap propEngMap = engine.propEngMap;
			if (propEngMap != null)
			{
				// Dataset positions are set before evaluation. Format and display value are
				// skipped here because calcDispValue2 already evaluates them.
				setDSCurrent();
				for (int i = 0, len = propEngMap.size(); i < len; i++)
				{
					short key = propEngMap.getKey(i);
					if (key == CellPropertyDefine.CCD_FORMAT || key == CellPropertyDefine.CCP_DISP_VALUE)
					{
						continue ;
					}
					Expression ex = (Expression) propEngMap.getValue(i);
					System.Object result = Variant2.getSingleValue(ex.calculate());
					setPropResult(key, result);
				}
			}
		}
		
		//支持$[B2]并排主子表动态过滤动态的分隔列
		private static string remove_(string s)
		{
			// Strips every '$'; for example "$B$2" becomes "B2". Resuming at the same index also
			// catches consecutive '$' characters.
			int i = 0, l = s.Length;
			while (i < l)
			{
				int index = s.IndexOf('$', i);
				if (index < 0)
				{
					break;
				}
				s = s.Substring(0, index) + s.Substring(index + 1);
				i = index;
			}
			return s;
		}
		
		public virtual void  calcInput()
		{
			// In the new input form every cell processes its inputs, clones included; in the older
			// form only the template cell does, further below.
			ShortMap propInputMap = engine.propInputMap;
			if (propInputMap == null)
				return ;
			if (engine.cs.NewInput)
			{
				for (int i = 0, len = propInputMap.size(); i < len; i++)
				{
					short key = propInputMap.getKey(i);
					System.Object v = propInputMap.getValue(i);
					// Blank string entries are skipped in both forms.
					if (v is string && StringUtils.isSpaceString((String) v))
					{
						continue ;
					}
					switch (key)
					{
						
						case CellPropertyDefine.CCP_INPUT_TYPE: 
							setPropResult(key, engine.propInputMap.get_Renamed(CellPropertyDefine.CCP_INPUT_TYPE));
							break;
						
						case CellPropertyDefine.CCP_FILTER: 
							// Filters pass through unchanged unless the input type is a data
							// window. The input type must be stored as a boxed int.
							System.Object type = engine.propInputMap.get_Renamed(CellPropertyDefine.CCP_INPUT_TYPE);
							if (type == null)
							{
								setPropResult(key, (System.String) v);
							}
							else
							{
								int tp = (System.Int32) type;
								if (tp != CellPropertyDefine.CES_DATAWIN)
								{
									setPropResult(key, (System.String) v);
								}
								else
								{
									//只有数据窗需要继续解析
									SegmentSet ss = new SegmentSet((System.String) v, true);
									string fc = ss.get_Renamed("filter_cells");
									if ((System.Object) fc != null)
									{
										// The filter_cells and filter_exp segments are unescaped,
										// each macro is replaced by the text of the Expression
										// parsed from it, and the result is re-escaped into the
										// segment set.
										fc = Escape.removeEscAndQuote(fc);
										MacroResolver mr2 = new MacroResolver(fc);
										while (mr2.hasNext())
										{
											string b = mr2.next();
											Expression ex = new Expression(engine.cs, b);
											mr2.Value = ex.Exp;
										}
										string t_str = mr2.ResolvedStr;
										ss.put("filter_cells", Escape.addEscAndQuote(t_str));
									}
									string fe = ss.get_Renamed("filter_exp");
									if ((System.Object) fe != null)
									{
										fe = Escape.removeEscAndQuote(fe);
										MacroResolver mr2 = new MacroResolver(fe);
										while (mr2.hasNext())
										{
											string b = mr2.next();
											Expression ex = new Expression(engine.cs, b);
											mr2.Value = ex.Exp;
										}
										string t_str = mr2.ResolvedStr;
										ss.put("filter_exp", Escape.addEscAndQuote(t_str));
									}
									setPropResult(key, ss.ToString());
								}
							}
							break;
						
						case CellPropertyDefine.CCP_INPUT_PROP: 
						case CellPropertyDefine.CCP_INPUT_FATTR: 
							// Macros are resolved the same way; an empty or whitespace result is
							// stored as null.
							MacroResolver mr = new MacroResolver((System.String) v);
							while (mr.hasNext())
							{
								string b = mr.next();
								Expression ex = new Expression(engine.cs, b);
								mr.Value = ex.Exp;
							}
							string f = mr.ResolvedStr;
							if ((System.Object) f == null || f.Trim().Length == 0)
								f = null;
							setPropResult(key, f);
							break;
						
						case CellPropertyDefine.CCP_SQLUPDATE: 
							// For each update entry, the comma-separated key list and value list
							// are split, '$' is removed, and each part is parsed and rejoined from
							// Expression.Exp. For example "$A1,$B1" is parsed as "A1" and "B1".
							UpdateProp up = new UpdateProp((String) v);
							for (int j = 0, count = up.UpdateCount; j < count; j++)
							{
								bool one = true;
								String keyValue = up.getKeyValue(j);
								SupportClass.Tokenizer keyTkn = new SupportClass.Tokenizer(keyValue, ",");
								StringBuilder keySB = new StringBuilder(keyValue.Length);
								while (keyTkn.HasMoreTokens())
								{
									keyValue = remove_(keyTkn.NextToken());
									Expression exp = new Expression(engine.cs, keyValue);
									if (one)
									{
										one = false;
									}
									else
									{
										keySB.Append(',');
									}
									keySB.Append(exp.Exp);
								}
								up.setKeyValue(j, keySB.ToString());
								String updateValue = up.getUpdateValue(j);
								one = true;
								keyTkn = new SupportClass.Tokenizer(updateValue, ",");
								keySB.Length = 0;
								while (keyTkn.HasMoreTokens())
								{
									keyValue = remove_(keyTkn.NextToken());
									Expression exp = new Expression(engine.cs, keyValue);
									if (one)
									{
										one = false;
									}
									else
									{
										keySB.Append(',');
									}
									keySB.Append(exp.Exp);
								}
								up.setUpdateValue(j, keySB.ToString());
							}
							setPropResult(key, up.ToString());
							break;
					}
				}
				return ;
			}
			// Older input form: only the template cell resolves input property macros and copies
			// the SQL update text as it is.
			if ((System.Object) this != engine.source)
				return ;
			for (int i = 0, len = propInputMap.size(); i < len; i++)
			{
				short key = propInputMap.getKey(i);
				System.Object v = propInputMap.getValue(i);
				if (v is string && StringUtils.isSpaceString((String) v))
				{
					continue ;
				}
				switch (key)
				{
					
					case CellPropertyDefine.CCP_INPUT_PROP: 
					case CellPropertyDefine.CCP_INPUT_FATTR: 
						MacroResolver mr = new MacroResolver((string) v);
						while (mr.hasNext())
						{
							string b = mr.next();
							Expression ex = new Expression(engine.cs, b);
							mr.Value = ex.Exp;
						}
						setPropResult(key, mr.ResolvedStr);
						break;
					
					case CellPropertyDefine.CCP_SQLUPDATE: 
						setPropResult(key, v);
						break;
					}
			}
		}
		
		public virtual void  calcFold()
		{
			// Only vertical or horizontal extending cells compute folds.
			int ext = engine.extensible;
			if (!CellPropertyDefine.CEX_VERTICAL.Equals(ext) && !CellPropertyDefine.CEX_HORIZONTAL.Equals(ext))
				return ;
			int beginRow = engine.cs.getBeginRow(this);
			int endRow = engine.cs.getEndRow(this);
			StringBuilder sb = new StringBuilder(32);
			bool first = true;
			ExtCell leftTop = engine.cs.getCell(0, 0);
			// Rows are scanned from beginRow up to, but not including, endRow.
			for (int i = beginRow; i < endRow; i++)
			{
				bool foldAll = false;
				ExtCell cellr1 = engine.cs.getCell(i, 0);
				if (cellr1 != null)
				{
					ShortMap map = cellr1.engine.propGetMap;
					if (map != null)
					{
						// A true flag on the row's column 0 cell folds the whole row outright.
						foldAll = true.Equals(map.get_Renamed(3104));
					}
				}
				if (!foldAll)
				{
					for (int j = 1, colCount = engine.cs.ColSize; j < colCount; j++)
					{
						ExtCell cellr2 = engine.cs.getCell(i, j);
						// Cells with no head, or whose head is the top-left corner cell, and this
						// cell itself do not affect the decision.
						if (cellr2 == null || cellr2.leftHead == null || (System.Object) cellr2.leftHead == leftTop)
							continue ;
						if ((System.Object) cellr2 == this)
							continue ;
						foldAll = true;
						int ext2 = cellr2.Extensible;
						// A row folds when some qualifying cell exists and none of them is a
						// non-extending direct sub cell of this cell or hangs under a head of this
						// cell.
						if (cellr2.leftHead == this && !CellPropertyDefine.CEX_VERTICAL.Equals(ext2) && !CellPropertyDefine.CEX_HORIZONTAL.Equals(ext2) || cellr2.leftHead != this && cellr2.leftHead.isLeftHeadOf(this))
						{
							foldAll = false;
							break;
						}
					}
				}
				if (foldAll)
				{
					if (first)
					{
						// Only the first row number is written without a leading comma, giving
						// text like "4,5,7".
						first = !first;
					}
					else
					{
						sb.Append(',');
					}
					sb.Append(i);
				}
			}
			if (!first)
			{
				// Nothing is stored when no row folds.
				setPropResult(CellPropertyDefine.CCP_FOLDS, sb.ToString());
			}
		}
		
		public virtual void  clearDSRef()
		{
		}
		
		public virtual void  clearCellRef()
		{
			// The source is cleared on the shared engine, so all clones lose it at once.
			engine.source = null;
			leftHead = null;
			topHead = null;
		}
		
		/// <summary> 获取特征码</summary>
		/// <returns> 特征码
		/// 
		/// </returns>
		public static int getBindCode()
		{
			// Same as the overload without OS values.
			return getBindCode(false);
		}
		
		/// <summary> 获取特征码</summary>
		/// <param name="includeOS">includeOS</param>
		/// <returns> 特征码
		/// 
		/// </returns>
		public static int getBindCode(bool includeOS)
		{
			try
			{
				// Builds a grid of 50 rows, or 30 when the path separator is a backslash, with 10
				// columns.
				int max = 50;
				bool b = System.IO.Path.DirectorySeparatorChar.ToString().Equals("\\");
				if (b)
				{
					max = 30;
				}
				com.fenterel.report.cellset.CellSet cs = new com.fenterel.report.cellset.CellSet(max, 10);
				cs.setPropertyValue(1, 1, CellPropertyDefine.CCP_VALUE, "$$$");
				// Cell (1,2) sums the grid below, for example "sum(A2:I29)" when max is 30.
				cs.setPropertyExpression(1, 2, CellPropertyDefine.CCP_VALUE, "sum(A2:I" + (max - 1) + ")");
				int os1 = getCode(System.Environment.GetEnvironmentVariable("OS"));
				int os2 = getCode(System.Environment.OSVersion.ToString());
				for (int i = 2; i < max; i++)
				{
					for (int j = 1; j < 10; j++)
					{
						if (includeOS)
						{
							// With includeOS, rows 3 and 5 hold character sums of the OS variable
							// and OS version; every other cell gets a generated expression.
							if (i == 3)
							{
								cs.setPropertyValue(i, j, CellPropertyDefine.CCP_VALUE, os1);
							}
							else if (i == 5)
							{
								cs.setPropertyValue(i, j, CellPropertyDefine.CCP_VALUE, os2);
							}
							else
							{
								cs.setPropertyExpression(i, j, CellPropertyDefine.CCP_VALUE, "select" + i + j + "}(" + (i % j) + ")");
							}
						}
						else
						{
							cs.setPropertyExpression(i, j, CellPropertyDefine.CCP_VALUE, "select" + i + j + "}(" + (i % j) + ")");
						}
					}
				}
				// The grid is calculated as a full report and the resulting value of cell (1,2) is
				// returned as an int.
				com.fenterel.report.usermodel.ReportDefine rd = new com.fenterel.report.usermodel.ReportDefine(cs);
				com.fenterel.report.usermodel.Env env = new com.fenterel.report.usermodel.Env(rd);
				com.fenterel.report.usermodel.Engine calc = new com.fenterel.report.usermodel.Engine(env);
				com.fenterel.report.usermodel.Report rpt = calc.calc();
				cs = rpt.CellSet;
				object bc = cs.getPropertyValue(1, 2, CellPropertyDefine.CCP_VALUE);
				return System.Convert.ToInt32(bc);
			}
			catch (System.Exception e)
			{
				Logger.debug("读取服务器特征码错误：", e);
				// Any failure is logged and reported as -1.
				return - 1;
			}
		}
		private static int getCode(string s)
		{
			// Adds the UTF-16 code units; for example "AB" gives 65 + 66 = 131, and null gives 0.
			if ((System.Object) s == null)
				return 0;
			int res = 0;
			for (int i = 0; i < s.Length; i++)
			{
				res += s[i];
			}
			return res;
		}
		
		/// <summary>
		/// Configuration shared by a cell and its clones. expression and the values in propEngMap
		/// start as strings and are replaced by Expression objects in checkExtend and
		/// prepareCalculate.
		/// </summary>
		internal class Engine
		{
			public ExtCellSet cs;
			public ExtCell source;
			public System.Object expression;
			public ShortMap propGetMap;
			public ShortMap propEngMap;
			public ShortMap propInputMap;
			
			public string sourceId;
			public int extensible;
			public bool isDsFunction;	 //连接数据集的函数
		}
	}
}
