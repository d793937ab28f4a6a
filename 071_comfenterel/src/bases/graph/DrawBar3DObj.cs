/*
 * Draws a horizontal 3D bar chart onto gp.g: categories run down the vertical axis, values run
 * along the horizontal axis, and each bar is a filled front rectangle with a top face and an end
 * face offset by a depth. drawGraph first has GraphParam and StatisticGraph set up insets,
 * coordinate values, legend, title and labels. It then sizes the bars from the plot height and
 * draws the 3D frame and the value ticks, which also set gp.valueBaseLine. Last it draws the bars
 * for each category and series. All layout state lives in gp fields, so the tick loop must run
 * before the bar loop that reads valueBaseLine.
 */
using System;
namespace com.fenterel.bases.graph
{
	
	using GraphicsManager = SupportClass.GraphicsManager;
	
	public class DrawBar3DObj:DrawBase
	{
		/// <summary>
		/// Shared layout and drawing state: drawGraph reads its settings and writes graphRect,
		/// gRect1, gRect2 and valueBaseLine back into it.
		/// </summary>
		internal GraphParam gp;
		public DrawBar3DObj(GraphParam graphParam)
		{
			gp = graphParam;
		}
		public virtual void  drawGraph(System.Text.StringBuilder sb, System.String link, System.String target)
		{
			
			gp.initGraphInset();
			
			gp.createCoorValue();
			
			StatisticGraph.drawLegend(sb, link, target, gp);
			StatisticGraph.drawTitle(gp);
			StatisticGraph.drawLabel(gp);
			
			// 预留图表边距
			StatisticGraph.keepGraphSpace(gp);
			// 依据外框调整坐标框
			gp.adjustCoorInset();
			
			// Plot area left inside the insets. It is shrunk and re-centred further down so that
			// gaps, bars and grid steps fit it exactly.
			gp.graphRect = new System.Drawing.Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
			
			// The area is too small to plot, so the method returns with only the legend, title and
			// labels drawn.
			if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
			{
				return ;
			}
			
			// gp.coorWidth sets the 3D depth as coorWidth/200 of a bar width. Values outside
			// 0..10000 fall back to 0, which gives no depth.
			if (gp.coorWidth < 0 || gp.coorWidth > 10000)
			{
				gp.coorWidth = 0;
			}
			
			double barWidth, coorWidth, categoryLen, graphLen, gridDis;
			int factWidth, factHeight, x0, y0;
			double z;
			// Fixed-gap mode: barDistance is the pixel gap between category groups, capped so that
			// each bar keeps at least one pixel.
			if (gp.barDistance > 0)
			{
				// Largest gap that still leaves one pixel per bar. Example: height 200, 2 series,
				// 3 categories gives (200-6)/4 = 48.5; a barDistance of 60 is cut to 48.5, and
				// barWidth becomes (200-4*48.5)/6 = 1.
				z = ((float) (gp.graphRect.Height - (gp.series.Count * gp.category.Count * 1)) / (gp.category.Count + 1));
				if (gp.barDistance <= z)
				{
					categoryLen = gp.barDistance;
				}
				else
				{
					categoryLen = z;
				}
				// 剩余空间在柱子间平分
				barWidth = (gp.graphRect.Height - (gp.category.Count + 1) * categoryLen) / (gp.series.Count * gp.category.Count);
			}
			else
			{
				// Proportional mode: the height is measured in bar widths, with categorySpan% of a
				// bar for each of the category+1 gaps, coorWidth/200 of a bar for the depth, and
				// one bar per series per category. Example: height 300, 3 categories, 2 series,
				// span 50, coorWidth 100 gives 300/(2+0.5+6) ≈ 35.3 px bars and ≈ 17.6 px gaps.
				barWidth = barWidth = gp.graphRect.Height / ((gp.category.Count + 1) * gp.categorySpan / 100.0 + gp.coorWidth / 200.0 + gp.category.Count * gp.series.Count);
				categoryLen = barWidth * (gp.categorySpan / 100.0);
			}
			coorWidth = barWidth * (gp.coorWidth / 200.0);
			// Height actually used, truncated to int. The next two lines centre the plot
			// vertically by half the leftover pixels.
			factHeight = (int) ((gp.category.Count + 1) * categoryLen + coorWidth + gp.category.Count * gp.series.Count * barWidth);
			
			gp.graphRect.Y += (gp.graphRect.Height - factHeight) / 2;
			gp.graphRect.Height = factHeight;
			
			// The width minus the depth is split into tickNum grid steps, and the plot is
			// re-centred horizontally on the truncated total.
			gridDis = (gp.graphRect.Width - coorWidth) / gp.tickNum; // 网格距离
			factWidth = ((int) (gridDis * gp.tickNum + coorWidth));
			gp.graphRect.X += (gp.graphRect.Width - factWidth) / 2;
			gp.graphRect.Width = factWidth;
			
			// gRect1 is the front face (moved down and narrowed by the depth) and gRect2 the back
			// face (moved right). The lines below draw the front axes, the back box and the corner
			// edges that join them.
			gp.gRect1 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			gp.gRect2 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			gp.gRect1.Y += (int) coorWidth;
			gp.gRect1.Width -= (int) coorWidth;
			gp.gRect1.Height -= (int) coorWidth;
			gp.gRect2.X += (int) coorWidth;
			gp.gRect2.Width -= (int) coorWidth;
			gp.gRect2.Height -= (int) coorWidth;
			
			GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 1f));
			GraphicsManager.manager.SetColor(gp, gp.coorColor);
			
			gp.g.DrawLine(GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y, gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height);
			gp.g.DrawLine(GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + gp.gRect1.Width, gp.gRect1.Y + gp.gRect1.Height);
			gp.g.DrawRectangle(GraphicsManager.manager.GetPen(gp.g), gp.gRect2.X, gp.gRect2.Y, gp.gRect2.Width, gp.gRect2.Height);
			
			// 左上角连线
			GraphicsManager.manager.SetColor(gp, gp.coorColor);
			gp.g.DrawLine(GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y, gp.gRect2.X, gp.gRect2.Y);
			// 左下角连线
			gp.g.DrawLine(GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.X, gp.gRect2.Y + gp.gRect2.Height);
			//	右下角连线
			gp.g.DrawLine(GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.X + gp.gRect2.Width, gp.gRect2.Y + gp.gRect2.Height);
			
			StatisticGraph.drawGraphRect(gp);
			
			// 给值坐标刻度
			int i = 0;
			System.ValueType value_Renamed;
			System.String tickXStr;
			// Runs from 0 to tickNum inclusive, so gp.coorValue must hold tickNum+1 entries.
			for ( ; i <= gp.tickNum; i++)
			{
				StatisticGraph.drawGridLineV(gp, gridDis, i);
				value_Renamed = (System.ValueType) (gp.coorValue[i]);
				
				tickXStr = value_Renamed.ToString();
				// If formatting throws, the plain ToString text from above is used as the label.
				try
				{
					if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
					{
						// dataMarkFormat is inserted as a .NET numeric format string, for example
						// "0.00".
						tickXStr = System.String.Format("{0:" + gp.dataMarkFormat + "}", System.Convert.ToDouble(value_Renamed));
					}
					else
					{
						tickXStr = System.String.Format("{0:#0.0}", System.Convert.ToDouble(value_Renamed));
					}
				}
				catch
				{
				}
				
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(tickXStr));
				x0 = (int) (gp.gRect1.X + i * gridDis - DrawBase_Fields.TR.Width / 2);
				// The label is centred on its grid line and placed below the front axis, past the
				// tick length.
				y0 = gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height;
				gp.GFV_XLABEL.outText(x0, y0 + 14, tickXStr);
				// The tick whose value exactly equals baseValue+minValue gives the x position
				// where bars start. If no tick matches exactly, valueBaseLine keeps whatever gp
				// already held.
				if (System.Convert.ToDouble(value_Renamed) == gp.baseValue + gp.minValue)
				{
					gp.valueBaseLine = (int) (gp.gRect1.X + i * gridDis);
				}
			}
			
			
			StatisticGraph.drawWarnLineH(gp);
			
			// 给范畴坐标刻度,画柱子
			i = 0;
			
			for (; i < gp.category.Count; i++)
			{
				// 画柱子
				int cateroryCoor = ((int) ((i + 1) * categoryLen + i * barWidth * gp.series.Count + barWidth * gp.series.Count / 2));
				System.String value_Renamed1;
				
				// graphXInterval thins the marks: with 1, only categories 0, 2, 4… get a tick, and
				// mark also controls their label and the value text on the bars.
				bool mark = i % (gp.graphXInterval + 1) == 0;
				if (mark)
				{
					GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawLine(GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height - cateroryCoor, gp.gRect1.X - gp.tickLen, gp.gRect1.Y + gp.gRect1.Height - cateroryCoor);
				}
				
				value_Renamed1 = ((System.Object) gp.category[i]).ToString();
				
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(value_Renamed1));
				x0 = gp.gRect1.X - DrawBase_Fields.TR.Width - gp.tickLen;
				y0 = gp.gRect1.Y + cateroryCoor + DrawBase_Fields.TR.Height / 2;
				gp.GFV_YLABEL.outTextY(x0, y0 + 10, value_Renamed1, mark);
				
				// Per-category data, looked up by series name. A null series or an empty value
				// draws a zero-length bar.
				GraphDataSource dataSource = (GraphDataSource) (gp.graphData.get_Renamed(gp.category[i]));
				for (int j = 0; j < gp.series.Count; j++)
				{
					int posValue = 0, value_Renamed_0 = 0;
					double saveValue;
					
					System.Object seriesName = gp.series[j];
					System.Object valueZZ = null;
					
					if (gp.graphTransparent)
					{
						gp.g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;
					}
					
					if (seriesName == null)
					{
						posValue = 0;
					}
					else
					{
						valueZZ = dataSource.get_Renamed(seriesName);
						if (valueZZ == null || valueZZ.ToString().Trim().Length == 0)
							posValue = 0;
						else
						{
							// 把值按网格间距进行转换
							value_Renamed = (System.ValueType) valueZZ;
							// The value minus baseValue and minValue, over maxValue*coorScale, is
							// scaled to the full axis length. Example: gridDis 50, tickNum 4,
							// value 75, max 100, scale 1, base and min 0 gives 200*75/100 = 150
							// px.
							saveValue = System.Convert.ToDouble(value_Renamed) - gp.baseValue;
							posValue = (int) (gridDis * gp.tickNum * (saveValue - gp.minValue) / (gp.maxValue * gp.coorScale));
						} // end else
					} // end else
					// Keeps the signed length for placing the value text, because posValue is
					// clamped to 0 further down.
					value_Renamed_0 = posValue;
					
					int barY;
					// Bottom edge of bar j in category i, measured from the top of the front face;
					// the bar spans barY-barWidth to barY. Example: gap 10, bar 20, 2 series, i=0,
					// j=1 gives Y+50, so the bar covers Y+30 to Y+50.
					barY = (int) (gp.gRect1.Y + (i + 1) * categoryLen + (i * gp.series.Count + j + 1) * barWidth);
					// Positive bars grow right from valueBaseLine. Negative bars start at
					// valueBaseLine+posValue and use |posValue|, so the rectangle width stays
					// positive.
					if (posValue >= 0)
					{
						// 画左侧空间柱体
						StatisticGraph.drawRectCubeLine(gp, gp.valueBaseLine, (int) (barY - barWidth), posValue, (int) barWidth, (int) coorWidth);
						// 画正面矩形
						
						System.Drawing.Color drawColor;
						// Without series, colours cycle by category index, otherwise by series
						// index. The modulo wraps when there are more items than colours.
						if (!gp.hasSeries)
						{
							drawColor = gp.seriesColor[i % gp.seriesColor.Length];
						}
						else
						{
							drawColor = gp.seriesColor[j % gp.seriesColor.Length];
						}
						StatisticGraph.setPaint(gp, gp.valueBaseLine, (int) (barY - barWidth), posValue, (int) barWidth, ref drawColor, false);
						gp.g.FillRectangle(GraphicsManager.manager.GetPaint(gp.g), gp.valueBaseLine, (int) (barY - barWidth), posValue, (int) barWidth);
						
						StatisticGraph.htmlLink(gp.valueBaseLine, (int) (barY - barWidth), posValue, (int) barWidth, sb, link, target, seriesName, gp.category[i]);
						
						// Outlines are drawn only on bars more than 3 px tall, so edges don't
						// cover thin bars.
						if (barWidth > 3)
						{
							GraphicsManager.manager.SetColor(gp, gp.coorColor);
							gp.g.DrawRectangle(GraphicsManager.manager.GetPen(gp.g), gp.valueBaseLine, (int) (barY - barWidth), posValue, (int) barWidth);
						}
					}
					else
					{
						// 画右侧空间柱体
						StatisticGraph.drawRectCubeLine(gp, gp.valueBaseLine + posValue, (int) (barY - barWidth), System.Math.Abs(posValue), (int) barWidth, (int) coorWidth);
						// 画正面矩形
						
						System.Drawing.Color drawColor;
						if (!gp.hasSeries)
						{
							drawColor = gp.seriesColor[i % gp.seriesColor.Length];
						}
						else
						{
							drawColor = gp.seriesColor[j % gp.seriesColor.Length];
						}
						StatisticGraph.setPaint(gp, gp.valueBaseLine + posValue, (int) (barY - barWidth), System.Math.Abs(posValue), (int) barWidth, ref drawColor, false);
						gp.g.FillRectangle(GraphicsManager.manager.GetPaint(gp.g), gp.valueBaseLine + posValue, (int) (barY - barWidth), System.Math.Abs(posValue), (int) barWidth);
						
						StatisticGraph.htmlLink(gp.valueBaseLine + posValue, (int) (barY - barWidth), System.Math.Abs(posValue), (int) barWidth, sb, link, target, seriesName, gp.category[i]);
						
						if (barWidth > 3)
						{
							GraphicsManager.manager.SetColor(gp, gp.coorColor);
							gp.g.DrawRectangle(GraphicsManager.manager.GetPen(gp.g), gp.valueBaseLine + posValue, (int) (barY - barWidth), System.Math.Abs(posValue), (int) barWidth);
						}
					}
					
					// 画顶部平行四边形
					if (!gp.hasSeries)
					{
						GraphicsManager.manager.SetColor(gp, gp.seriesColor[i % gp.seriesColor.Length]);
					}
					else
					{
						GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
					}
					// The top face spans the bar's length and is shifted up and right by the depth
					// coorWidth.
					if (posValue >= 0)
					{
						// 填充平行四边形
						int[] xPoints1 = new int[]{gp.valueBaseLine, (int) (gp.valueBaseLine + coorWidth), (int) (gp.valueBaseLine + posValue + coorWidth), gp.valueBaseLine + posValue};
						int[] yPoints1 = new int[]{(int) (barY - barWidth), (int) (barY - barWidth - coorWidth), (int) (barY - barWidth - coorWidth), (int) (barY - barWidth)};
						gp.g.FillPath(GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xPoints1, yPoints1, 4));
						// 画平行四边形边线
						if (barWidth > 3)
						{
							GraphicsManager.manager.SetColor(gp, gp.coorColor);
							gp.g.DrawPath(GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xPoints1, yPoints1, 4));
						}
					}
					else
					{
						// 填充平行四边形
						int[] xPoints1 = new int[]{gp.valueBaseLine + posValue, (int) (gp.valueBaseLine + posValue + coorWidth), (int) (gp.valueBaseLine + coorWidth), gp.valueBaseLine};
						int[] yPoints1 = new int[]{(int) (barY - barWidth), (int) (barY - barWidth - coorWidth), (int) (barY - barWidth - coorWidth), (int) (barY - barWidth)};
						gp.g.FillPath(GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xPoints1, yPoints1, 4));
						// 画平行四边形边线
						if (barWidth > 3)
						{
							GraphicsManager.manager.SetColor(gp, gp.coorColor);
							gp.g.DrawPath(GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xPoints1, yPoints1, 4));
						}
					}
					
					System.Drawing.Color fromColor = System.Drawing.Color.Empty;
					// 设置颜色
					if (!gp.hasSeries)
					{
						fromColor = gp.seriesColor[i % gp.seriesColor.Length];
					}
					else
					{
						fromColor = gp.seriesColor[j % gp.seriesColor.Length];
					}
					// For positive bars the end face sits at the bar's tip.
					if (posValue < 0)
					{
						posValue = 0; // 使负值也能显示底层
					}
					// 画右侧正平行四边形
					int[] xPoints = new int[]{gp.valueBaseLine + posValue, (int) (gp.valueBaseLine + posValue + coorWidth), (int) (gp.valueBaseLine + posValue + coorWidth), gp.valueBaseLine + posValue};
					int[] yPoints = new int[]{(int) (barY - barWidth), (int) (barY - barWidth - coorWidth), (int) (barY - coorWidth), barY};
					// 设置画笔颜色
					System.Drawing.Color toColor = fromColor;
					// The end face uses 70% of each channel for shading, e.g. (200,100,50) becomes
					// (140,70,35).
					fromColor = System.Drawing.Color.FromArgb(System.Convert.ToInt32(toColor.R * 0.7f), System.Convert.ToInt32(toColor.G * 0.7f), System.Convert.ToInt32(toColor.B * 0.7f));
					GraphicsManager.manager.SetColor(gp, fromColor);
					gp.g.FillPath(GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
					// 画正侧平行四边形边线
					if (barWidth > 3)
					{
						GraphicsManager.manager.SetColor(gp, gp.coorColor);
						gp.g.DrawPath(GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
					}
					
					// 写值
					if (gp.dispValueOntop && GraphParam.isValid(valueZZ) && mark)
					{
						valueZZ = gp.getFormattedValue(valueZZ);
						SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(((System.Object) valueZZ).ToString()));
						y0 = barY - (int) barWidth / 2 + DrawBase_Fields.TR.Height / 2;
						// The text goes 3 px beyond the bar's tip, or for negative bars its full
						// width plus 3 px left of the tip.
						if (value_Renamed_0 < 0)
						{
							value_Renamed_0 = value_Renamed_0 - DrawBase_Fields.TR.Width - 3;
						}
						else
						{
							value_Renamed_0 += 3;
						}
						x0 = gp.valueBaseLine + value_Renamed_0;
						gp.GFV_VALUE.outText(x0, y0, ((System.Object) valueZZ).ToString());
					}
				}
				if (gp.graphTransparent)
				{
					gp.g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;
				}
			}
			
			// 底面线加深
			GraphicsManager.manager.SetColor(gp, gp.coorColor);
			// The baseline and its depth edge are drawn again after the bars, so they stay on top
			// of them.
			gp.g.DrawLine(GraphicsManager.manager.GetPen(gp.g), gp.valueBaseLine, gp.gRect1.Y, gp.valueBaseLine, gp.gRect1.Y + gp.gRect1.Height);
			gp.g.DrawLine(GraphicsManager.manager.GetPen(gp.g), gp.valueBaseLine, gp.gRect1.Y, gp.valueBaseLine + (int) coorWidth, gp.gRect1.Y - (int) coorWidth);
		}
	}
}
