/*
 * Computes a chart for the current cell while the cell set is in GRAPH state. Property texts
 * parsed from param are first evaluated in place as expressions. Then a GraphDataSource keyed by
 * category is filled: types 18, 23 and 25 go through cal1, which builds three parallel lists per
 * category, and other types go through cal2 and cal21, which build a series-to-value map per
 * category. The image is drawn at a size summed from the graph cell's columns and rows. Format and
 * map text are stored on the cell as properties 4104 and 4105. Head picks the row and column head
 * cells, so each value is read at the position of its category and series cell.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.bases.graph;
using com.fenterel.report.graph;
using com.fenterel.report.cellset;
namespace com.fenterel.report.engine.function
{
	public class CalcGraph:Function
	{
		/// <summary>
		/// Adds up, over every column the merged graph cell spans, property 2101 of the row-0 cell
		/// (or DEFAULT_COL_WIDTH when it is unset). Each column is rounded up separately, so 80.2
		/// and 60 give 81 + 60 = 141.
		/// </summary>
		virtual protected internal int CellWidth
		{
			get
			{
				ExtCell current = cs.Current;
				int cells = 0;
				for (int i = current.Col, to_Renamed = current.Col + current.ColMerge; i < to_Renamed; i++)
				{
					ExtCell left = cs.getCell(0, i);
					System.Object width;
					width = left.getPropValue(2101);
					if (width == null)
					{
						width = CellPropertyDefine.DEFAULT_COL_WIDTH;
					}
					cells += (int) System.Math.Ceiling((System.Convert.ToSingle(width)));
				}
				return cells;
			}
			
		}
		/// <summary>
		/// Adds up, over the spanned rows, property 3101 of each row's column-0 cell (or
		/// DEFAULT_ROW_HEIGHT), rounding up per row. A row with no cell at column 0 adds nothing.
		/// </summary>
		virtual protected internal int CellHeight
		{
			get
			{
				ExtCell current = cs.Current;
				int cells = 0;
				for (int i = current.Row, to_Renamed = current.Row + current.RowMerge; i < to_Renamed; i++)
				{
					ExtCell top = cs.getCell(i, 0);
					if (top != null)
					{
						System.Object height = top.getPropValue(3101);
						if (height == null)
						{
							height = CellPropertyDefine.DEFAULT_ROW_HEIGHT;
						}
						cells += (int) System.Math.Ceiling((System.Convert.ToSingle(height)));
					}
				}
				return cells;
			}
			
		}
		virtual protected internal GraphProperty XAxisValues
		{
			// Each non-blank start and end text of every x-axis value is replaced by the string
			// form of its evaluated expression. Blank or null texts are left as they are, and the
			// list is stored back on the property.
			set
			{
				System.Collections.ArrayList values = value.XAxisValues;
				for (int i = 0, size = values.Count; i < size; i++)
				{
					XAxisValue val_Renamed = (XAxisValue) values[i];
					System.String start = val_Renamed.StartValue;
					if (start != null && start.Trim().Length > 0)
					{
						Expression tempExp = new Expression(cs, start);
						System.Object svalue = Variant2.getValue(tempExp.calculate());
						val_Renamed.StartValue = Variant2.toString(svalue);
					}
					
					System.String end = val_Renamed.EndValue;
					if (end != null && end.Trim().Length > 0)
					{
						Expression tempExp = new Expression(cs, end);
						System.Object svalue = Variant2.getValue(tempExp.calculate());
						val_Renamed.EndValue = Variant2.toString(svalue);
					}
				}
				value.XAxisValues = values;
			}
			
		}
		/// <summary>
		/// This is the raw graph definition given to setParameter; calculate parses it into a
		/// GraphProperty on every call.
		/// </summary>
		protected internal System.String param;
		public CalcGraph()
		{
		}
		/// <summary>
		/// Evaluates each graph property text as an expression and writes the escaped result back
		/// into the same property set. Alarm lines and x values are parsed field by field instead,
		/// and x-axis values are handled last.
		/// </summary>
		protected internal virtual void  calcPropValues(GraphProperty gProp)
		{
			com.fenterel.bases.util.SegmentSet props = gProp.Properties;
			// Keys are copied to an array first, so the loop walks a fixed list while props.put
			// rewrites values.
			System.Object[] temp = SupportClass.ICollectionSupport.ToArray(props.keySet());
			for (int i = 0; i < temp.Length; i++)
			{
				System.String key = (System.String) temp[i];
				// These keys are not evaluated here: category, series and status texts are read
				// raw later by cal2 and cal1.
				if (key.Equals("categoryExp"))
					continue;
				if (key.Equals("seriesValuesExp"))
					continue;
				if (key.Equals("fonts"))
					continue;

				//实时统计图
				if (key.Equals("statusCategery"))
				    continue;
				if (key.Equals("statusState"))
				    continue;
				if (key.Equals("statusStartTime"))
				    continue;
				if (key.Equals("statusEndTime"))
				    continue;

				System.String prop = (System.String) props.get_Renamed(key);
				prop = Escape.removeEscAndQuote(prop);
				// A property that is blank after unescaping keeps its stored text.
				if (prop.Trim().Length > 0)
				{
					if (key.Equals("alarmLines"))
					{
						//报警
						evalAlarmLines(props, prop);
					}
					else if (key.Equals("xValues"))
					{
						//求时间范围
						evalTimeRange(props, prop);
					}
					else
					{
						Expression tempExp = new Expression(cs, prop);
						System.Object temp1 = Variant2.getValue(tempExp.calculate());
						props.put(key, Escape.addEscAndQuote(Variant2.toString(temp1)));
					}
				}
			}
			
			XAxisValues = gProp;
		}
		
		/// <summary>
		/// Records are separated by "/" and each holds six tab-separated fields. Fields 2 and 4
		/// (counting from 0) are evaluated as expressions and the others are copied, then
		/// everything is joined again with the same separators.
		/// </summary>
		private void  evalTimeRange(com.fenterel.bases.util.SegmentSet props, System.String timeRange)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			SupportClass.Tokenizer aLine = new SupportClass.Tokenizer(timeRange, "/");
			for (int i = aLine.Count, l = 0; l < i; l++)
			{
				System.String params_Renamed = aLine.NextToken();
				SupportClass.Tokenizer vk = new SupportClass.Tokenizer(params_Renamed, "\t");
				if (l > 0)
				{
					sb.Append("/");
				}
				
				for (int j = 0; j < 6; j++)
				{
					if (j > 0)
						sb.Append('\t');
					System.String val_Renamed = vk.NextToken();
					if (j == 2 || j == 4)
					{
						Expression tempExp = new Expression(cs, val_Renamed);
						val_Renamed = Variant2.getValue(tempExp.calculate()).ToString();
					}
					sb.Append(val_Renamed);
				}
			}
			props.put("xValues", Escape.addEscAndQuote(sb.ToString()));
		}
		
		private void  evalAlarmLines(com.fenterel.bases.util.SegmentSet props, System.String lineStr)
		{
			if (lineStr == null)
				return ;
			
			// Entries are separated by "&", each as name=expression,color,label. The result has
			// the same shape with a trailing "&" after every entry.
			SupportClass.Tokenizer lines = new SupportClass.Tokenizer(lineStr, "&");
			System.Text.StringBuilder strAlarmLines = new System.Text.StringBuilder(512);
			for (int i = lines.Count, l = 0; l < i; l++)
			{
				System.String line = lines.NextToken();
				System.String lineColor = null, labelName = null;
				int index = line.IndexOf("=");
				// Without an "=" after the first character, the whole entry is taken as the
				// expression, and color and label stay null. Null color and label then add nothing
				// to the output.
				if (index > 0)
				{
					line = line.Substring(index + 1);
					index = line.IndexOf(",");
					if (index > 0)
					{
						lineColor = line.Substring(index + 1);
						line = line.Substring(0, (index) - (0));
						index = lineColor.IndexOf(",");
						if (index > 0)
						{
							labelName = lineColor.Substring(index + 1);
							lineColor = lineColor.Substring(0, (index) - (0));
						}
					}
				}
				
				Expression tempExp = new Expression(cs, line);
				System.Object data = Variant2.getValue(tempExp.calculate());
				
				// The name before "=" is replaced by the entry's index. For example, "a=X,red,max"
				// as the first entry becomes "0=<value of X>,red,max&".
				strAlarmLines.Append(l).Append("=").Append(Variant2.toString(data)).Append(",").Append(lineColor).Append(",").Append(labelName);
				strAlarmLines.Append("&");
			}
			
			props.put("alarmLines", Escape.addEscAndQuote(strAlarmLines.ToString()));
		}
		
		/// <summary>
		/// The category text must name a cell, otherwise ReportError is thrown; that cell is
		/// expanded to its cells. For every category cell, each start-time cell under its heads
		/// adds one entry to three parallel lists at the same index: [0] state or label, [1] start,
		/// [2] end. The method returns false as soon as a category cell's text is null.
		/// </summary>
		private bool cal1(GraphProperty gProp, GraphDataSource catMap, int gType)
		{
			System.String cexp = (System.String) gProp.getPropertyValue("statusCategery");
			ExtCell statusCategery = cs.getSource(cexp);
			if (statusCategery == null)
				throw new ReportError("分类表达式应该为单元格");
			Expression startTimeExp = new Expression(cs, ds, (System.String) gProp.getPropertyValue("statusStartTime"));
			Expression endTimeExp = new Expression(cs, ds, (System.String) gProp.getPropertyValue("statusEndTime"));
			Expression stateExp = null;
			// Type 25 uses the constant state "1", and the label entries alternate between two
			// fixed texts by even or odd category index.
			if (gType == 25)
				stateExp = new Expression(cs, ds, "1");
			else
				stateExp = new Expression(cs, ds, (System.String) gProp.getPropertyValue("statusState"));
			
			CSVariable catValue = new CSVariable(statusCategery);
			catValue = (CSVariable) catValue.calculate();
			System.Collections.IList catCells = catValue.getCells(null);
			int l = 0, u = catCells.Count;
			for (; l < u; l++)
			{
				ExtCell catCell = (ExtCell) catCells[l];
				System.String cat = Variant2.toString(catCell.getValue(true));
				if (cat == null)
					return false;
				// A repeated category text reuses its existing lists, so entries for equal
				// categories build up together.
				ArrayList[] GraphArrays = (ArrayList[]) catMap.get_Renamed(cat);
				if (GraphArrays == null)
				{
					GraphArrays = new ArrayList[3];
					GraphArrays[0] = ArrayList.Synchronized(new ArrayList(10));
					GraphArrays[1] = ArrayList.Synchronized(new ArrayList(10));
					GraphArrays[2] = ArrayList.Synchronized(new ArrayList(10));
					
					catMap.add(cat, GraphArrays);
				}
				
				// The three expressions are recomputed for each category cell. Entries are added
				// only when the start value is a cell variable, so other start values leave that
				// category with empty lists.
				System.Object startTimeObj = startTimeExp.calculate();
				System.Object endTimeObj = endTimeExp.calculate();
				System.Object stateObj = stateExp.calculate();
				if (startTimeObj is CSVariable)
				{
					Head head = new Head(this, catValue, catCell, null, null); //行、列表头有可能不是统一位置上
					System.Collections.IList seriesTimeObjArr = toList(startTimeObj, head.leftHead, head.topHead);
					for (int i = 0, size = seriesTimeObjArr.Count; i < size; i++)
					{
						Head head2 = new Head(this, catValue, catCell, startTimeObj, seriesTimeObjArr[i]);
						System.Collections.IList endTimeValueArr = getListValue(endTimeObj, head2.leftHead, head2.topHead, false);
						System.Collections.IList stateValueArr = getListValue(stateObj, head2.leftHead, head2.topHead, false);
						
						System.String startTime = Variant2.toString(Variant2.getValue(seriesTimeObjArr[i]));
						System.String endTime = Variant2.toString(Variant2.getSingleValue(endTimeValueArr));
						System.String state = Variant2.toString(Variant2.getSingleValue(stateValueArr));
						if (gType == 25)
						{
							if (l % 2 == 0)
								GraphArrays[0].Add("计划完成");
							else
								GraphArrays[0].Add("实际完成");
						}
						else
						{
							GraphArrays[0].Add(state);
						}
						GraphArrays[1].Add(startTime);
						GraphArrays[2].Add(endTime);
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// Turns an expression result into a list: an IList is used as it is, a cell variable is
		/// expanded to its cells under the given heads, and any other value becomes a one-element
		/// list. The result is mapped through Variant2.getValue with dispValue.
		/// </summary>
		private System.Collections.IList getListValue(System.Object obj, ExtCell leftHead, ExtCell topHead, bool dispValue)
		{
			System.Collections.IList objArr = null;
			if (obj is System.Collections.IList)
				objArr = (System.Collections.IList) obj;
			else if (obj is CSVariable)
			{
				CSVariable csVar = (CSVariable) obj;
				ExtCell topLeftCell = csVar.Source;
				ExtCell LHead = csVar.LeftHead;
				ExtCell THead = csVar.TopHead;
				ExtCell LHeadSource = LHead.Source;
				ExtCell THeadSource = THead.Source;
				// A requested head is replaced by the variable's own head when it is null, or when
				// it does not sit between that head's source and the variable's top-left cell.
				// This keeps the lookup within the variable's own head chain.
				if (leftHead == null || !LHeadSource.isLeftHeadOf(leftHead.Source) || !leftHead.Source.isLeftHeadOf(topLeftCell))
				{
					leftHead = LHead;
				}
				if (topHead == null || !THeadSource.isTopHeadOf(topHead.Source) || !topHead.Source.isTopHeadOf(topLeftCell))
				{
					topHead = THead;
				}
				objArr = csVar.getCells(leftHead, topHead, null);
			}
			else
			{
				objArr = new System.Collections.ArrayList(1);
				objArr.Add(obj);
			}
			return (System.Collections.IList) Variant2.getValue(objArr, dispValue);
		}
		
		/// <summary>
		/// Works like getListValue, but returns the raw cells or values without mapping them
		/// through Variant2.getValue.
		/// </summary>
		private System.Collections.IList toList(System.Object obj, ExtCell leftHead, ExtCell topHead)
		{
			if (obj is System.Collections.IList)
				return (System.Collections.IList) obj;
			else if (obj is CSVariable)
			{
				CSVariable csVar = (CSVariable) obj;
				ExtCell topLeftCell = csVar.Source;
				ExtCell LHead = csVar.LeftHead;
				ExtCell THead = csVar.TopHead;
				ExtCell LHeadSource = LHead.Source;
				ExtCell THeadSource = THead.Source;
				if (leftHead == null || !LHeadSource.isLeftHeadOf(leftHead.Source) || !leftHead.Source.isLeftHeadOf(topLeftCell))
				{
					leftHead = LHead;
				}
				if (topHead == null || !THeadSource.isTopHeadOf(topHead.Source) || !topHead.Source.isTopHeadOf(topLeftCell))
				{
					topHead = THead;
				}
				return csVar.getCells(leftHead, topHead, null);
			}
			else
			{
				System.Collections.IList objArr = new System.Collections.ArrayList(1);
				objArr.Add(obj);
				return objArr;
			}
		}
		
		/// <summary>
		/// Gets or creates the per-category series map, so equal category texts merge into one map.
		/// </summary>
		private GraphDataSource getSeriesMap(GraphDataSource catMap, System.Object cat)
		{
			GraphDataSource seriesMap = (GraphDataSource) catMap.get_Renamed(cat);
			if (seriesMap == null)
			{
				seriesMap = new GraphDataSource();
				catMap.add(cat, seriesMap);
			}
			return seriesMap;
		}
		
		/// <summary>
		/// For each series pair (name expression, values expression), fills each category's map
		/// with series name to value. When the series is a cell variable, each series cell narrows
		/// the heads to read a single value. Otherwise, names and values are paired by index, and
		/// names beyond the value count are dropped: [A,B,C] with [10,20] gives A→10 and B→20.
		/// </summary>
		private bool cal21(GraphDataSource catMap, System.Object catValue, System.String[][] seriesArray)
		{
			System.Collections.IList catValueArr1 = toList(catValue, null, null);
			for (int i = 0; i < seriesArray.Length; i++)
			{
				Expression seriesExp = new Expression(cs, seriesArray[i][0]);
				Expression valuesExp = new Expression(cs, seriesArray[i][1]);
				System.Object seriesObj = seriesExp.calculate();
				System.Object valuesObj = valuesExp.calculate();
				// With a cell-based category, the first null category text stops everything with
				// false.
				if (catValue is CSVariable)
				{
					for (int k = 0, size = catValueArr1.Count; k < size; k++)
					{
						System.String cat = Variant2.toString(Variant2.getValue(catValueArr1[k], true));
						if (cat == null)
							return false;
						GraphDataSource seriesMap = getSeriesMap(catMap, cat);
						
						if (seriesObj is CSVariable)
						{
							Head head = new Head(this, catValue, catValueArr1[k], null, null); //行、列表头有可能不是统一位置上
							System.Collections.IList seriesValueArr = toList(seriesObj, head.leftHead, head.topHead);
							for (int i2 = 0, size2 = seriesValueArr.Count; i2 < size2; i2++)
							{
								Head head2 = new Head(this, catValue, catValueArr1[k], seriesObj, seriesValueArr[i2]);
								System.Collections.IList seriesValuesArr = getListValue(valuesObj, head2.leftHead, head2.topHead, false);
								System.Object series = Variant2.getValue(seriesValueArr[i2], true);
								System.Object val_Renamed = Variant2.getSingleValue(seriesValuesArr);
								seriesMap.add(Variant2.toString(series), val_Renamed);
							}
						}
						else
						{
							Head head = new Head(this, catValue, catValueArr1[k], null, null); //行、列表头有可能不是统一位置上
							System.Collections.IList seriesValueArr = getListValue(seriesObj, null, null, true);
							System.Collections.IList seriesValuesArr = getListValue(valuesObj, head.leftHead, head.topHead, false);
							for (int i2 = 0, size2 = seriesValueArr.Count; i2 < size2; i2++)
							{
								if (i2 < seriesValuesArr.Count)
								{
									System.Object series = seriesValueArr[i2];
									System.Object val_Renamed = seriesValuesArr[i2];
									seriesMap.add(Variant2.toString(series), val_Renamed);
								}
							}
						}
					}
				}
				else
				{
					// With a non-cell category, values are read with null heads, or with heads
					// from the series cell only, so they are not narrowed by category.
					for (int k = 0, size = catValueArr1.Count; k < size; k++)
					{
						System.String cat = Variant2.toString(Variant2.getValue(catValueArr1[k]));
						GraphDataSource seriesMap = getSeriesMap(catMap, cat);
						System.Collections.IList seriesValueArr1;
						
						if (seriesObj is CSVariable)
						{
							seriesValueArr1 = toList(seriesObj, null, null);
							for (int i2 = 0, size2 = seriesValueArr1.Count; i2 < size2; i2++)
							{
								Head head2 = new Head(this, null, null, seriesObj, seriesValueArr1[i2]);
								System.Collections.IList seriesValuesArr = getListValue(valuesObj, head2.leftHead, head2.topHead, false);
								System.Object series = Variant2.getValue(seriesValueArr1[i2], true);
								System.Object val_Renamed = Variant2.getSingleValue(seriesValuesArr);
								seriesMap.add(Variant2.toString(series), val_Renamed);
							}
						}
						else
						{
							seriesValueArr1 = getListValue(seriesObj, null, null, true);
							System.Collections.IList seriesValuesArr = getListValue(valuesObj, null, null, false);
							for (int i2 = 0, size2 = seriesValueArr1.Count; i2 < size2; i2++)
							{
								if (i2 < seriesValuesArr.Count)
								{
									System.Object series = seriesValueArr1[i2];
									System.Object val_Renamed = seriesValuesArr[i2];
									seriesMap.add(Variant2.toString(series), val_Renamed);
								}
							}
						}
					}
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Runs cal21 for every category expression and its series, and stops at the first false.
		/// It also returns false when no category key was added at all.
		/// </summary>
		private bool cal2(GraphProperty gProp, GraphDataSource catMap)
		{
			System.String[] categoryArray = gProp.Categories;
			for (int i = 0; i < categoryArray.Length; i++)
			{
				System.String category = categoryArray[i];
				Expression catExp = new Expression(cs, category);
				System.Object catValue = catExp.calculate();
				if (!cal21(catMap, catValue, gProp.getSeries(category)))
				{
					return false;
				}
			}
			return catMap.getKey(0) != null;
		}
		
		/// <summary>
		/// Throws GraphNotSetValueException unless the cell set is in GRAPH state. It returns null,
		/// after writing a message to the console, when data collection fails. A non-numeric "type"
		/// property makes Int32.Parse throw.
		/// </summary>
		public override System.Object calculate()
		{
			if (!(cs.State == ExtCellSet.GRAPH))
				throw new GraphNotSetValueException(cs.Current);
			ExtCell graphCell = cs.Current;
			GraphProperty gProp = new GraphProperty(param);
			calcPropValues(gProp);
			
			com.fenterel.bases.graph.GraphDataSource catMap = new GraphDataSource(); //表格数据
			int gType = System.Int32.Parse(gProp.getPropertyValue("type"));
			bool result = false;
			if ((gType == 18 || gType == 23 || gType == 25))
			{
				result = cal1(gProp, catMap, gType);
			}
			else
			{
				result = cal2(gProp, catMap);
			}
			
			if (!result)
			{
				System.Console.Out.WriteLine("Graph exception:  There exist empty category or current graph has empty data.");
				return null;
			}
			
			// Current is set back to the saved graph cell before measuring, so CellWidth and
			// CellHeight measure the graph cell even if evaluation changed it.
			cs.Current = graphCell;
			System.Text.StringBuilder buff = new System.Text.StringBuilder();
			System.Object image = null;
			try
			{
				image = TransGraphProperty.drawImage(gProp, catMap, CellWidth, CellHeight, buff);
			}
			catch (System.Exception ex)
			{
				throw new ReportError("统计图计算异常:" + ex.Message, ex);
			}
			System.String graphFormat = (System.String) gProp.getPropertyValue("graphFormat");
			if (graphFormat != null)
			{
				graphCell.setPropValue(4104, graphFormat);
			}
			// Property 4105 receives whatever drawImage wrote into buff, which is an empty string
			// when it wrote nothing.
			System.String mapStr = buff.ToString();
			if (mapStr != null)
			{
				graphCell.setPropValue(4105, mapStr);
			}
			return image;
		}
		
		/// <summary>
		/// 设置参数
		/// </summary>
		/// <param name="param">串参数</param>
		public override void  setParameter(System.String param)
		{
			this.param = param;
		}
		
		/// <summary>
		/// Always returns false, so this function is never treated as optimizable.
		/// </summary>
		protected internal override bool canOptimized()
		{
			return false;
		}
		
		/// <summary>
		/// Holds the left and top head cells that locate a value at the crossing of one category
		/// cell and one series cell. With the single-argument constructor, both heads stay null.
		/// </summary>
		internal class Head
		{
			public Head(CalcGraph enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			public Head(CalcGraph enclosingInstance, System.Object catValue, System.Object catCell, System.Object seriesValue, System.Object seriesCell)
			{
				InitBlock(enclosingInstance);
				// ce stays -1 when the category is not a cell variable, so the series step below
				// may then set both heads.
				int ce = - 1;
				ExtCell cell;
				// A vertically expanding category gives the left head and a horizontally expanding
				// one gives the top head; otherwise both heads come from the category cell. A
				// series cell then overrides the same way, so a vertical category with a
				// horizontal series uses the category cell as left head and the series cell as top
				// head.
				if (catValue is CSVariable)
				{
					cell = (ExtCell) catCell;
					ce = ((CSVariable) catValue).getCell().Extensible;
					if (CellPropertyDefine.CEX_VERTICAL.Equals(ce))
					{
						leftHead = cell;
					}
					else if (CellPropertyDefine.CEX_HORIZONTAL.Equals(ce))
					{
						topHead = cell;
					}
					else
					{
						leftHead = cell.getLeftHead();
						topHead = cell.getTopHead();
					}
				}
				int se;
				if (seriesValue is CSVariable)
				{
					cell = (ExtCell) seriesCell;
					se = ((CSVariable) seriesValue).getCell().Extensible;
					if (CellPropertyDefine.CEX_VERTICAL.Equals(se))
					{
						leftHead = (ExtCell) seriesCell;
					}
					else if (CellPropertyDefine.CEX_HORIZONTAL.Equals(se))
					{
						topHead = (ExtCell) seriesCell;
					}
					else
					{
						// Inherited series heads do not overwrite the axis that a vertically or
						// horizontally expanding category has already set.
						if (!CellPropertyDefine.CEX_VERTICAL.Equals(ce))
						{
							leftHead = cell.getLeftHead();
						}
						if (!CellPropertyDefine.CEX_HORIZONTAL.Equals(ce))
						{
							topHead = cell.getTopHead();
						}
					}
				}
			}
			private void  InitBlock(CalcGraph enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private CalcGraph enclosingInstance;
			public CalcGraph Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			internal ExtCell leftHead, topHead;
		}
	}
}
