/*
 * Draws a horizontal stacked bar chart onto gp.g and, through StatisticGraph.htmlLink, writes a
 * link area for each bar segment into sb. All state lives in the shared GraphParam, which
 * drawGraph both reads and changes (maxValue, minValue, coorWidth, graphRect, gRect1/gRect2,
 * valueBaseLine). The order of steps is fixed. First the value range and insets are set up. Then
 * the legend, title and axis labels are drawn and the plot rectangle is sized. The value-axis loop
 * then draws grid lines and labels along X and records the baseline pixel. Finally each category's
 * segments are stacked out from that baseline, and the baseline is redrawn on top.
 */
namespace com.fenterel.bases.graph
{
	using System;
	using System.Text;
	using System.Drawing;
	
	// 柱图绘图类
	public struct DrawBase_Fields
	{
		public static readonly int VALUE_RADIUS = 3; // 值外围小圆的半径
		
		/// <summary>
		/// Shared scratch rectangle whose Width and Height are read to offset tick and value labels
		/// by their text size in both chart drawers.
		/// </summary>
		public static readonly System.Drawing.Rectangle TR = new System.Drawing.Rectangle();
	}
	
	// 堆积柱图绘图类
	public class DrawBarStacked:DrawBase
	{
		
		/// <summary>
		/// Every input and every piece of layout state goes through this object; drawGraph writes
		/// layout results back into it.
		/// </summary>
		internal GraphParam gp;
		
		/// <summary>
		/// Keeps the parameter object; nothing is drawn until drawGraph is called.
		/// </summary>
		public DrawBarStacked(GraphParam graphParam)
		{
			gp = graphParam;
		}
		
		
		// 绘制图形
		public virtual void  drawGraph(StringBuilder sb, System.String link, System.String target)
		{
			// barDistanceHeight ends up as the thickness of one bar and categoryHeight as the gap
			// between bars. seriesWidth is the depth of the 3D faces, and tick is the pixel
			// distance between value-axis marks.
			double barDistanceHeight;
			double categoryHeight;
			double seriesWidth;
			double tick; // 值轴标记之间的距离
			
			// 初始化坐标距离和坐标值
			gp.maxValue = gp.maxPositive;
			gp.minValue = gp.minNegative;
			// This is the flat stacked bar chart, so coorWidth is set to 0 and the 3D faces below
			// get no depth (DrawBarStacked3DObj draws the chart with depth).
			gp.coorWidth = 0;
			// These calls must run before graphRect is built, because they set the insets and the
			// coorValue tick values used below.
			gp.initGraphInset();
			gp.createCoorValue();
			
			StatisticGraph.drawLegend(sb, link, target, gp);
			
			StatisticGraph.drawTitle(gp);
			
			// 绘制坐标轴的Label
			StatisticGraph.drawLabel(gp);
			
			// 确保图形有足够的空间
			StatisticGraph.keepGraphSpace(gp);
			
			// 创建内容矩阵
			gp.adjustCoorInset();
			// The plot area is the canvas minus the four insets. If either side is under 10 px,
			// the method returns after the legend, title and labels are drawn, and no bars appear.
			gp.graphRect = new System.Drawing.Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
			if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
				return ;
			
			// Clamps an out-of-range depth to 0 so the divisions below stay bounded.
			if (gp.coorWidth < 0 || gp.coorWidth > 10000)
			{
				gp.coorWidth = 0;
			}
			
			// With a fixed gap, n bars and n+1 gaps share the height. For H=200, n=3,
			// barDistance=20, the limit is (200-3)/4=49.25, so the gap stays 20 and the bar is
			// (200-4*20)/3=40 px. A gap larger than the limit is cut down to it.
			if (gp.barDistance > 0)
			{
				barDistanceHeight = (gp.graphRect.Height - (((float) gp.category.Count) * 1f)) / (((float) gp.category.Count) + 1f);
				
				if (gp.barDistance <= barDistanceHeight)
					categoryHeight = gp.barDistance;
				else
					categoryHeight = barDistanceHeight;
				barDistanceHeight = (gp.graphRect.Height - ((gp.category.Count + 1) * categoryHeight)) / gp.category.Count; // 宽度,不考虑底轴y坐标的矩形
			}
			else
			{
				// Without a fixed gap, the gap is categorySpan percent of a bar. For H=200, n=3,
				// span=50, coorWidth=0, the bar is 200/(4*0.5+0+3)=40 and the gap is 20.
				barDistanceHeight = barDistanceHeight = gp.graphRect.Height / (((gp.category.Count + 1) * gp.categorySpan / 100.0) + (gp.coorWidth / 200.0) + gp.category.Count);
				categoryHeight = barDistanceHeight * (gp.categorySpan / 100.0);
			}
			
			// With coorWidth 0 this depth is 0, and the top and side face polygons below collapse
			// to lines.
			seriesWidth = barDistanceHeight * (gp.coorWidth / 200.0); // 数列三维效果的宽度
					
			// For a 300 px wide plot and 5 ticks, each tick is 60 px apart.
			tick = (gp.graphRect.Width - seriesWidth) / gp.tickNum; // 值轴刻度之间的距离
			
			// 所有图形都绘制在这两个矩形中间
			gp.gRect1 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			// Both rectangles are copies of graphRect, so the axis "3D" polygons drawn from them
			// have no depth.
			gp.gRect2 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			
			// 绘制控制区域,3D效果
			StatisticGraph.drawGraphRect(gp);
			
			// 绘制值轴数值轴网、刻度及数值
			for (int i = 0; i <= gp.tickNum; i++)
			{
				// 绘制网格线
				StatisticGraph.drawGridLineV(gp, tick, i);
				
				// On the first tick, the left wall polygon is filled with coor3DColor and then
				// outlined with coorColor.
				if (i == 0)
				{
					// 绘制坐标的3D效果
					int[] xs = new int[]{gp.gRect1.X, gp.gRect2.X, gp.gRect2.X, gp.gRect1.X};
					int[] ys = new int[]{gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.Y + gp.gRect2.Height, gp.gRect2.Y, gp.gRect1.Y};
					
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
					gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xs, ys, 4));
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xs, ys, 4));
				}
				
				// The tick value is formatted with dataMarkFormat if one is set, else with "#0.0"
				// (12.345 becomes "12.3"). If formatting throws, the catch keeps the plain
				// ToString text.
				System.ValueType ocv = (System.ValueType) gp.coorValue[i];
				System.String coorValueDisp = ocv.ToString();
				try
				{
					if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
					{
						coorValueDisp = System.String.Format("{0:" + gp.dataMarkFormat + "}", System.Convert.ToDouble(ocv));
					}
					else
					{
						coorValueDisp = System.String.Format("{0:#0.0}", System.Convert.ToDouble(ocv));
					}
				}
				catch
				{
				}
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(coorValueDisp));
				// Centres the label under the tick: with X=50, tick=60, i=2 and a 20 px wide
				// label, x=50+120-10=160.
				int x = gp.gRect1.X + (int) (i * tick) - (DrawBase_Fields.TR.Width / 2);
				int y = gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height;
				gp.GFV_XLABEL.outText(x, y + 14, coorValueDisp); // 显示数字
				
				// Exact double equality picks the tick where bars start. Its X pixel becomes
				// valueBaseLine, which the category loop uses as the start of every stack. If no
				// tick matches, valueBaseLine keeps its earlier value.
				if (System.Convert.ToDouble(ocv) == (gp.baseValue + gp.minValue))
				{
					gp.valueBaseLine = gp.gRect1.X + (int) (i * tick);
					
					// 绘制横轴刻度
					int[] xs = new int[]{(int) (gp.gRect1.X + i * tick), (int) (gp.gRect2.X + i * tick), (int) (gp.gRect2.X + i * tick), (int) (gp.gRect1.X + i * tick)};
					int[] ys = new int[]{gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.Y + gp.gRect2.Height, gp.gRect2.Y, gp.gRect1.Y};
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
					gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xs, ys, 4));
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xs, ys, 4));
					
				}
			}
			
			for (int i = 0; i < gp.category.Count; i++)
			{
				// Centre of bar i measured up from the bottom edge. With a 20 px gap and 40 px
				// bars, i=0 gives 20+0+20=40.
				int y = (int) (((i + 1) * categoryHeight + i * barDistanceHeight + barDistanceHeight / 2));
				
				// 绘制坐标轴刻度
				bool displayTicket = i % (gp.graphXInterval + 1) == 0;
				// Only every (graphXInterval+1)-th category gets a tick and value texts. With an
				// interval of 2, categories 0, 3 and 6 are marked.
				if (displayTicket)
				{
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height - y, gp.gRect1.X - gp.tickLen, gp.gRect1.Y + gp.gRect1.Height - y);
				}
				
				
				// 绘制横轴类别值
				System.String catStr = gp.category[i].ToString();
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(catStr));
				int x = gp.gRect1.X - DrawBase_Fields.TR.Width - gp.tickLen;
				y = gp.gRect1.Y + y + DrawBase_Fields.TR.Height / 2;
				// The displayTicket flag is passed on, so outTextY can treat unmarked categories
				// differently.
				gp.GFV_YLABEL.outTextY(x, y + 5, catStr, displayTicket);
				
				// 得到该类别下的数据集合
				GraphDataSource gds = (GraphDataSource) gp.graphData.get_Renamed(gp.category[i]);
				
				// maximum is the right end of the positive stack and minimum the left end of the
				// negative stack. Both start at the baseline and move outward as segments are
				// drawn.
				int maximum = gp.valueBaseLine;
				int minimum = gp.valueBaseLine;
				
				// Bottom edge of category i's bar, counted down from the top. Each segment is
				// drawn from y1-barDistanceHeight to y1: with a 20 px gap and 40 px bars, i=0
				// spans Y+20 to Y+60.
				double y1 = gp.gRect1.Y + (i + 1) * categoryHeight + (i + 1) * barDistanceHeight;
				
				for (int j = 0; j < gp.series.Count; j++)
				{
					int maxWidth = 0;
					double series_coorValue = 0;
					
					// 获取序列值
					System.Object key = gp.series[j];
					
					// A null series key or a blank value gives width 0, and the continue below
					// skips that segment.
					if (key == null)
					{
						maxWidth = 0;
					}
					else
					{
						System.Object value_Renamed = gds.get_Renamed(key);
						if (value_Renamed == null || value_Renamed.ToString().Trim().Length == 0)
						{
							// 序列值不合法
							maxWidth = 0;
						}
						else
						{
							System.ValueType sv = (System.ValueType) value_Renamed;
							
							// 根据序列值计算序列值对应的 X 坐标
							series_coorValue = System.Convert.ToDouble(sv) - gp.baseValue;
							// tick*tickNum is the full axis length in pixels. The value minus
							// baseValue is scaled against maxValue*coorScale: 300 px, value 25,
							// maxValue 100, scale 1 gives 75 px. Negative values give negative
							// widths, and widths under one pixel truncate to 0 and are skipped.
							maxWidth = (int) ((tick * gp.tickNum * ((double) (series_coorValue))) / (gp.maxValue * gp.coorScale)); // 计算序列值水平宽度
						}
					}
					
					if (maxWidth == 0)
					{
						// 序列值为 0，不绘制该分段
						continue;
					}
					
					// 画出矩形
					
					// 得到柱子的颜色
					System.Drawing.Color colo;
					// With a single series, colours vary by category; otherwise by series. The
					// modulo wraps around a short palette.
					if (gp.series.Count == 1)
					{
						colo = gp.seriesColor[i % gp.seriesColor.Length];
					}
					else
					{
						colo = gp.seriesColor[j % gp.seriesColor.Length];
					}
					
					// 画出矩形
					if (maxWidth > 0)
					{
						// A positive segment starts at the current right end of the positive
						// stack.
						StatisticGraph.setPaint(gp, maximum, (int) (y1 - barDistanceHeight), maxWidth, (int) (barDistanceHeight), ref colo, false);
						gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), maximum, (int) (y1 - barDistanceHeight), maxWidth, (int) (barDistanceHeight));
						StatisticGraph.htmlLink(maximum, (int) (y1 - barDistanceHeight), maxWidth, (int) (barDistanceHeight), sb, link, target, key, gp.category[i]);
						
						// 设置边界
						if (barDistanceHeight > 3)
						{
							// Outlines are only drawn when a bar is thicker than 3 px, so thin
							// bars are not covered by their borders.
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
							gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), maximum, (int) (y1 - barDistanceHeight), maxWidth, (int) (barDistanceHeight));
						}
					}
					else
					{
						// A negative segment is placed left of the current negative end, with its
						// absolute width.
						StatisticGraph.setPaint(gp, minimum + maxWidth, (int) (y1 - barDistanceHeight), System.Math.Abs(maxWidth), (int) (barDistanceHeight), ref colo, false);
						gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), minimum + maxWidth, (int) (y1 - barDistanceHeight), System.Math.Abs(maxWidth), (int) (barDistanceHeight));
						StatisticGraph.htmlLink(minimum + maxWidth, (int) (y1 - barDistanceHeight), System.Math.Abs(maxWidth), (int) (barDistanceHeight), sb, link, target, key, gp.category[i]);
						
						// 设置边界
						if (barDistanceHeight > 3)
						{
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
							gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), minimum + maxWidth, (int) (y1 - barDistanceHeight), System.Math.Abs(maxWidth), (int) (barDistanceHeight));
						}
					}
					
					// 绘制三维效果
					
					// 上表面
					System.Drawing.Color color = colo;
					SupportClass.GraphicsManager.manager.SetColor(gp, color);
					if (maxWidth > 0)
					{
						// Top face: a parallelogram shifted right and up by seriesWidth from the
						// segment's top edge.
						int[] xs = new int[]{maximum, (int) (maximum + seriesWidth), (int) (maximum + maxWidth + seriesWidth), maximum + maxWidth};
						int[] ys = new int[]{(int) (y1 - barDistanceHeight), (int) (y1 - barDistanceHeight - seriesWidth), (int) (y1 - barDistanceHeight - seriesWidth), (int) (y1 - barDistanceHeight)};
						gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xs, ys, 4));
						
						// 设置边界
						if (barDistanceHeight > 3)
						{
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
							gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xs, ys, 4));
						}
					}
					else
					{
						int[] xs = new int[]{(minimum + maxWidth), (int) (minimum + maxWidth + seriesWidth), (int) (minimum + seriesWidth), minimum};
						int[] ys = new int[]{(int) (y1 - barDistanceHeight), (int) (y1 - barDistanceHeight - seriesWidth), (int) (y1 - barDistanceHeight - seriesWidth), (int) (y1 - barDistanceHeight)};
						gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xs, ys, 4));
						// 设置边界
						if (barDistanceHeight > 3)
						{
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
							gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xs, ys, 4));
						}
					}
					
					// 侧表面
					System.Drawing.Color sideC = System.Drawing.Color.Empty;
					if (gp.series.Count == 1)
					{
						sideC = gp.seriesColor[i % gp.seriesColor.Length];
					}
					else
					{
						sideC = gp.seriesColor[j % gp.seriesColor.Length];
					}
					
					// End face of a positive segment, darkened to 70 percent: R=200 becomes 140.
					if (maxWidth > 0)
					{
						// 画实际矩形时候,该柱>0
						int[] xs = new int[]{maximum + maxWidth, (int) (maximum + maxWidth + seriesWidth), (int) (maximum + maxWidth + seriesWidth), maximum + maxWidth};
						int[] ys = new int[]{(int) (y1 - barDistanceHeight), (int) (y1 - barDistanceHeight - seriesWidth), (int) (y1 - seriesWidth), (int) y1};
						color = sideC;
						sideC = System.Drawing.Color.FromArgb(System.Convert.ToInt32(color.R * 0.7f), System.Convert.ToInt32(color.G * 0.7f), System.Convert.ToInt32(color.B * 0.7f));
						SupportClass.GraphicsManager.manager.SetColor(gp, sideC);
						gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xs, ys, 4));
						
						// 设置边界
						if (barDistanceHeight > 3)
						{
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
							gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xs, ys, 4));
						}
					}
					else if (minimum == gp.valueBaseLine)
					{
						// 如果是负的柱，而且是柱底部时才绘制底面
						double positiveSum = (double) gp.positive[i];
						// The baseline face of a negative segment is only drawn when the category
						// has no positive total, because otherwise the positive stack starts at
						// that spot.
						if (positiveSum == 0)
						{
							int[] xs = new int[]{minimum, (int) (minimum + seriesWidth), (int) (minimum + seriesWidth), minimum};
							int[] ys = new int[]{(int) (y1 - barDistanceHeight), (int) (y1 - barDistanceHeight - seriesWidth), (int) (y1 - seriesWidth), (int) y1};
							color = sideC;
							sideC = System.Drawing.Color.FromArgb(System.Convert.ToInt32(color.R * 0.7f), System.Convert.ToInt32(color.G * 0.7f), System.Convert.ToInt32(color.B * 0.7f));
							SupportClass.GraphicsManager.manager.SetColor(gp, sideC);
							gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xs, ys, 4));
							// 设置边界
							if (barDistanceHeight > 3)
							{
								SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
								gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xs, ys, 4));
							}
						}
					}
					
					// 绘制数值和百分比
					System.String pattern = null; // 存放百分比的格式化字符串
					// Value-type 3 puts a percentage on each segment of a marked category, using
					// dataMarkFormat if valid, else "0.00%".
					if (gp.dispValueType == 3 && displayTicket)
					{
						if (com.fenterel.bases.tool.Tools.isValidString(gp.dataMarkFormat))
						{
							pattern = gp.dataMarkFormat;
						}
						else
						{
							pattern = "0.00%";
						}
					}
					
					// 数值显示,根据不同的分类显示的位置也不同
					if (maxWidth > 0)
					{
						if (pattern != null)
						{
							// The segment is divided by its category's positive total, so 25 of
							// 100 shows "25.00%". Negative segments divide by the negative total,
							// which also gives a positive share.
							System.String perStr = gp.getFormattedValue(series_coorValue / gp.getPositiveSumSeries(i), pattern);
							gp.GFV_VALUE.outText(maximum, (int) (y1 - barDistanceHeight), perStr);
						}
						// The stack end moves only after the segment is drawn, so segments are
						// laid out in series order.
						maximum += maxWidth;
					}
					else
					{
						if (pattern != null)
						{
							System.String perStr = gp.getFormattedValue(series_coorValue / gp.getNegativeSumSeries(i), pattern);
							gp.GFV_VALUE.outText(minimum + maxWidth, (int) (y1 - barDistanceHeight), perStr);
						}
						minimum += maxWidth;
					}
				} // 序列结束
				
				// 显示值
				if (gp.dispValueType == 2 && displayTicket)
				{
					// Value-type 2 prints category totals instead: the positive sum 3 px right of
					// the positive stack, and the negative sum 3 px left of the negative stack,
					// less the text width.
					double ps = gp.getPositiveSumSeries(i);
					
					if (ps > 0)
					{
						// 显示值
						System.String perStr = gp.getFormattedValue(ps);
						SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(perStr));
						x = maximum + 3;
						y = (int) y1 - (int) (barDistanceHeight / 2) + DrawBase_Fields.TR.Height / 2;
						gp.GFV_VALUE.outText(x, y, perStr); // 显示数字
					}
					
					ps = gp.getNegativeSumSeries(i);
					if (ps < 0)
					{
						// 显示值
						System.String perStr = gp.getFormattedValue(ps);
						SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(perStr));
						x = minimum - DrawBase_Fields.TR.Width - 3;
						y = (int) y1 - (int) (barDistanceHeight / 2) + DrawBase_Fields.TR.Height / 2;
						gp.GFV_VALUE.outText(x, y, perStr);
					}
				}
			}
			
			// 重新绘制x轴，为了使Y轴底面的颜色将y轴覆盖
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			// The baseline is drawn last so that no segment fill covers it.
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.valueBaseLine, gp.gRect1.Y, gp.valueBaseLine, gp.gRect1.Y + gp.gRect1.Height);
		}
	}
}
