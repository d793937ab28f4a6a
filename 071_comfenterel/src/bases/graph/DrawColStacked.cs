/*
 * Draws a stacked column chart with a 3D depth onto gp.g and appends hyperlink output for each
 * segment to sb. drawGraph first sets the value range from maxPositive and minNegative, then lets
 * GraphParam and StatisticGraph lay out the legend, title, labels and insets. It derives the bar
 * width, gap and depth from the resulting plot rectangle. The tick loop draws grid lines and Y
 * labels and records valueBaseLine, which the column loop then reads: each category stacks
 * positive series values upward and negative ones downward from that line, each segment with a
 * front, side and sometimes top face. All shared state lives in gp, so the layout calls must
 * precede the rectangle and the tick loop must precede the columns.
 */
using System;
using System.Drawing;
using System.Text;
using com.fenterel.bases.tool;

namespace com.fenterel.bases.graph
{
	// 堆积直方图，2002-8-11
	public class DrawColStacked:DrawBase
	{
		/// <summary>
		/// Chart state shared with StatisticGraph: data, colours, insets, fonts and graphics;
		/// drawGraph both reads and writes it.
		/// </summary>
		internal GraphParam gp;
		public DrawColStacked(GraphParam graphParam)
		{
			gp = graphParam;
		}

		override public void  drawGraph(StringBuilder sb, String link, String target)
		{
			// The range is set before initGraphInset and createCoorValue run, so the tick values
			// are built from it.
			gp.maxValue = gp.maxPositive;
			gp.minValue = gp.minNegative;
			// The range check further down sets any value the layout calls leave outside 0..10000
			// back to 0.
			gp.coorWidth = 0;
			// 0是默认值
			gp.initGraphInset();
			gp.createCoorValue();
			StatisticGraph.drawLegend(sb, link, target, gp);
			StatisticGraph.drawTitle(gp);
			StatisticGraph.drawLabel(gp);
			StatisticGraph.keepGraphSpace(gp);
			gp.adjustCoorInset();
			
			// Plot area is the canvas minus the four insets computed by the layout calls above.
			gp.graphRect = new Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
			
			// 检查边界
			if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
			{
				// Legend, title and labels have already been handled by this point; only the plot
				// itself is skipped.
				return ;
			}
			
			// 取得参数
			if (gp.coorWidth < 0 || gp.coorWidth > 10000)
			{
				gp.coorWidth = 0;
			}
			double barWidth;
			double barDistance;
			double coorWidth;
			double distValue;
			// Fixed-gap mode: the requested gap is capped so every bar keeps at least 1 px.
			// Example: width 400, 4 categories, barDistance 100 gives otherWidth 396, dis 79.2, so
			// the gap is 79.2 and barWidth = (400 - 5*79.2)/4 = 1.
			if (gp.barDistance > 0)
			{
				float otherWidth = gp.graphRect.Width - gp.category.Count * 1;
				// // 1是被其他参数覆盖掉
				double dis = otherWidth / (gp.category.Count + 1);
				if (gp.barDistance <= dis)
				{
					barDistance = gp.barDistance;
				}
				else
				{
					barDistance = dis;
				}
				
				barWidth = (gp.graphRect.Width - (gp.category.Count + 1) * barDistance) / gp.category.Count;
			}
			else
			{
				// Proportional mode: Count bars, Count+1 gaps of categorySpan percent of a bar,
				// plus depth of coorWidth/200 of a bar. Example: width 400, 4 categories, span 25,
				// coorWidth 0 gives 400/5.25 ≈ 76.19 per bar and gaps ≈ 19.05.
				barWidth = gp.graphRect.Width / ((gp.category.Count + 1) * gp.categorySpan / 100.0 + gp.coorWidth / 200.0 + (gp.category.Count));
				barDistance = barWidth * gp.categorySpan / 100.0;
			}
			
			// Depth in pixels, e.g. bar 80 and coorWidth 50 give 20. distValue spreads the
			// remaining height over the ticks: height 300, depth 20, tickNum 5 gives 56 px.
			coorWidth = barWidth * gp.coorWidth / 200.0;
			distValue = (gp.graphRect.Height - coorWidth)  / gp.tickNum;
			
			gp.gRect1 = new Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			gp.gRect2 = new Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			
			// 画大小矩形
			StatisticGraph.drawGraphRect(gp);
			
			int i = 0;
			// Inclusive bound: tickNum+1 grid lines and labels, so coorValue must hold at least
			// tickNum+1 entries.
			while (i <= gp.tickNum)
			{
				// 画网格线
				StatisticGraph.drawGridLine(gp, distValue, i);
				
				// 画坐标的侧面
				if (i == 0)
				{
					// Floor parallelogram along the bottom edge, its back edge shifted right and
					// up by the depth.
					int[] xPoints = new int[]{gp.gRect1.X, (int) (gp.gRect1.X + coorWidth), (int) (gp.gRect1.X + coorWidth + gp.gRect2.Width), gp.gRect1.X + gp.gRect1.Width};
					int[] yPoints = new int[]{(int) (gp.gRect1.Y + gp.gRect1.Height - i * distValue), (int) (gp.gRect1.Y + gp.gRect1.Height - i * distValue - coorWidth), (int) (gp.gRect1.Y + gp.gRect1.Height - i * distValue - coorWidth), (int) (gp.gRect1.Y + gp.gRect1.Height - i * distValue)};
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
					gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
				}
				
				// 画Y刻度
				Object obj = gp.coorValue[i];
				System.ValueType value_Renamed = (System.ValueType) obj;
				
				String s = value_Renamed.ToString();
				// If formatting throws, s keeps the plain ToString text. The default format shows
				// one decimal, e.g. 12.345 becomes "12.3".
				try
				{
					if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
					{
						s = System.String.Format("{0:" + gp.dataMarkFormat + "}", System.Convert.ToDouble(value_Renamed));
					}
					else
					{
						s = System.String.Format("{0:#0.0}", System.Convert.ToDouble(value_Renamed));
					}
				}
				catch
				{
				}
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(s));
				// Label is right-aligned, ending tickLen left of the plot; the half text height
				// centres it on the tick.
				int textX = gp.gRect1.X - DrawBase_Fields.TR.Width - gp.tickLen;
				int textY = (int) (gp.gRect1.Y + gp.gRect1.Height - i * distValue + DrawBase_Fields.TR.Height / 2);
				gp.GFV_YLABEL.outTextY(textX, textY, s);
				// 最小刻度的平面画到范围最小值上，并加厚
				if (System.Convert.ToDouble(value_Renamed) == (gp.baseValue + gp.minValue))
				{
					gp.valueBaseLine = (int) (gp.gRect1.Y + gp.gRect1.Height - i * distValue);
					int[] xPoints;
					int[] yPoints;
					xPoints = new int[]{gp.gRect1.X, (int) (gp.gRect1.X + coorWidth), (int) (gp.gRect1.X + coorWidth + gp.gRect2.Width), gp.gRect1.X + gp.gRect1.Width};
					yPoints = new int[]{(int) (gp.gRect1.Y + gp.gRect1.Height - i * distValue), (int) (gp.gRect1.Y + gp.gRect1.Height - i * distValue - coorWidth), (int) (gp.gRect1.Y + gp.gRect1.Height - i * distValue - coorWidth), (int) (gp.gRect1.Y + gp.gRect1.Height - i * distValue)};
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
					gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
				}
				
				i++;
			}
			
			i = 0;
			while (i < gp.category.Count)
			{
				// 横轴刻度位置
				int pos = (int) ((i + 1) * barDistance + i * barWidth + barWidth / 2.0);
				
				// 画刻度
				bool tickFlag = (i % (gp.graphXInterval + 1)) == 0;
				// 取间隔时第一个总有刻度标记
				
				if (tickFlag)
				{
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + pos, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + pos, gp.gRect1.Y + gp.gRect1.Height + gp.tickLen);
				}
				
				// 画横轴标记
				String s = gp.category[i].ToString().Trim();
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(s));
				int textX = gp.gRect1.X + pos - DrawBase_Fields.TR.Width / 2;
				int textY = gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height;
				gp.GFV_XLABEL.outText(textX - 7, textY + 20, s, tickFlag);
				
				
				// 画堆积条
				GraphDataSource dataSlip = (GraphDataSource) gp.graphData.get_Renamed(gp.category[i]);
				// posB is the top of the positive stack and nagB the bottom of the negative stack;
				// both start at the base line and move apart.
				int posB = gp.valueBaseLine;
				int nagB = gp.valueBaseLine;
				
				int barX = (int) (gp.gRect1.X + (i + 1) * barDistance + i * barWidth);
				int j = 0;
				while (j < gp.series.Count)
				{
					int barHeight = 0;
					double d = 0;
					Object ckey = gp.series[j];
					// A null series key or an empty value gives height 0, so the segment is
					// skipped below.
					if (ckey == null)
					{
						barHeight = 0;
					}
					else
					{
						Object cvalue = dataSlip.get_Renamed(ckey);
						if (cvalue == null || cvalue.ToString().Trim().Length == 0)
						{
							cvalue = (Double) 0;
							barHeight = 0;
						}
						else
						{
							System.ValueType value_Renamed = (System.ValueType) cvalue;
							d = System.Convert.ToDouble(value_Renamed);
							// The sign of the height follows d. A negative result is
							// stacked below the base line.
							barHeight = (int) ((gp.tickNum * distValue) * d / (gp.maxValue * gp.coorScale));
						}
					}
					
					// Zero-height segments draw nothing, get no label and leave both stack edges
					// unchanged.
					if (barHeight == 0)
					{
						j++;
						continue;
					}
					if (barHeight > 0)
					{
						// Positive segment spans from posB - barHeight up to posB; colours cycle
						// through seriesColor by j modulo its length.
						StatisticGraph.setPaint(gp, barX, posB - barHeight, (int) barWidth, barHeight, ref gp.seriesColor[j % gp.seriesColor.Length], true);
						gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), barX, posB - barHeight, (int) barWidth, barHeight);
						
						// 添加超链接
						StatisticGraph.htmlLink(barX, posB - barHeight, (int) barWidth, barHeight, sb, link, target, ckey, gp.category[i]);
						
						SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
						gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), barX, posB - barHeight, (int) barWidth, barHeight);
					}
					else
					{
						// Negative segment starts at nagB and extends |barHeight| downward.
						StatisticGraph.setPaint(gp, barX, nagB, (int) barWidth, Math.Abs(barHeight), ref gp.seriesColor[j % gp.seriesColor.Length], true);
						gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), barX, nagB, (int) barWidth, Math.Abs(barHeight));
						
						// 添加超链接
						StatisticGraph.htmlLink(barX, nagB, (int) barWidth, Math.Abs(barHeight), sb, link, target, ckey, gp.category[i]);
						
						SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
						gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), barX, nagB, (int) barWidth, Math.Abs(barHeight));
					}
					
					
					int[] xPoints;
					int[] yPoints;
					
					if (barHeight > 0)
					{
						xPoints = new int[]{barX, (int) (barX + coorWidth), (int) (barX + coorWidth + barWidth), (int) (barX + barWidth)};
						yPoints = new int[]{(int) (posB - barHeight), (int) (posB - barHeight - coorWidth), (int) (posB - barHeight - coorWidth), posB - barHeight};
						SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
						gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
						SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
						gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
					}
					
					// Only for the first negative segment of a column whose positive total is
					// zero: a top face is drawn at the base line.
					if (barHeight < 0 && nagB == gp.valueBaseLine)
					{
						// w 取工作值，必须用double，因为Math.Abs(gp.positive[i] - Math.Abs(gp.negative[i]))接近0时不准确
						double w = (double) gp.positive[i];
						if (w == 0)
						{
							xPoints = new int[]{barX, (int) (barX + coorWidth), (int) (barX + coorWidth + barWidth), (int) (barX + barWidth)};
							yPoints = new int[]{nagB, (int) (nagB - coorWidth), (int) (nagB - coorWidth), nagB};
							
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
							gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
							gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
						}
					}
					
					// The side face starts from the stack edge this segment grew from.
					int y = 0;
					if (barHeight > 0)
					{
						y = posB;
					}
					else
					{
						y = nagB;
					}
					
					xPoints = new int[]{(int) (barX + barWidth), (int) (barX + barWidth), (int) (barX + barWidth + coorWidth), (int) (barX + barWidth + coorWidth)};
					// For negative heights y - barHeight lies below y, so the same formula draws
					// the side face downward.
					yPoints = new int[]{y, y - barHeight, (int) (y - barHeight - coorWidth), (int) (y - coorWidth)};
					
					Color sColor = gp.seriesColor[j % gp.seriesColor.Length];
					Color bColor = sColor;
					// Side face at 70% brightness, e.g. (200, 100, 50) becomes (140, 70, 35).
					sColor = Color.FromArgb(Convert.ToInt32(bColor.R * (float) 0.7), Convert.ToInt32(bColor.G * (float) 0.7), Convert.ToInt32(bColor.B * (float) 0.7));
					SupportClass.GraphicsManager.manager.SetColor(gp, sColor);
					gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
					
					String value = null;
					
					// Mode 3 labels each segment of a ticked column with its share of the column
					// total, in dataMarkFormat or "0.00%".
					if ((gp.dispValueType == 3) && tickFlag)
					{
						if (Tools.isValidString(gp.dataMarkFormat))
						{
							value = gp.dataMarkFormat;
						}
						else
						{
							value = "0.00%";
						}
					}
					
					if (barHeight > 0)
					{
						if (value != null)
						{
							// Example: d = 25 with a positive sum of 100 gives 0.25, shown as
							// "25.00%" at the segment's vertical middle.
							String ss = gp.getFormattedValue(d / gp.getPositiveSumSeries(i), value);
							gp.GFV_VALUE.outText(barX, posB - barHeight / 2, ss);
						}
						posB -= barHeight;
					}
					else
					{
						if (value != null)
						{
							// d and the negative sum are both negative, so the share comes out
							// positive.
							String ss = gp.getFormattedValue(d / gp.getNegativeSumSeries(i), value);
							gp.GFV_VALUE.outText(barX, nagB - barHeight / 2, ss);
						}
						// barHeight is negative here, so nagB moves down.
						nagB -= barHeight;
					}
					
					j++;
				}
				
				// Mode 2 prints the positive total 3 px above the positive stack and the negative
				// total below the negative stack.
				if (gp.dispValueType == 2 && tickFlag)
				{
					double d = gp.getPositiveSumSeries(i);
					if (d > 0)
					{
						String value = gp.getFormattedValue(d);
						
						SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(value));
						textX = barX + (int) barWidth / 2 - DrawBase_Fields.TR.Width / 2;
						textY = posB - 3;
						gp.GFV_VALUE.outText(textX, textY, value);
					}
					
					d = gp.getNegativeSumSeries(i);
					if (d < 0)
					{
						String value = gp.getFormattedValue(d);
						
						SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(value));
						textX = barX + (int) barWidth / 2 - DrawBase_Fields.TR.Width / 2;
						textY = nagB + DrawBase_Fields.TR.Height + 3;
						gp.GFV_VALUE.outText(textX, textY, value);
					}
				}
				
				i++;
			}
			
			// 使横轴与纵轴连接
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			// Drawn after all columns so the base line and its depth diagonal lie over the bars.
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.valueBaseLine, gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine, (int) (gp.gRect1.X + gp.gRect1.Width + coorWidth), (int) (gp.valueBaseLine - coorWidth));
		}
	}
}
