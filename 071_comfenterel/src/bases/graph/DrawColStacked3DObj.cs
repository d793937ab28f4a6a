/*
 * Renders a stacked column chart with 3D depth onto gp.g, and appends link output per segment to
 * sb through StatisticGraph.htmlLink. drawGraph first fixes the value range and insets in the
 * shared GraphParam and lets StatisticGraph draw the legend, title and labels. It then sizes the
 * columns and the depth offset from the space left over. Next it draws the box and the value
 * ticks, which also set valueBaseLine. For each category it stacks every series segment upward
 * from that baseline when positive and downward when negative. Layout fields written early
 * (graphRect, gRect1, gRect2, valueBaseLine) are read by later steps and helpers, so the order of
 * steps matters.
 */
using System;
using System.Drawing;
using System.Text;

namespace com.fenterel.bases.graph
{
	/// <summary>
	/// <p> 描述: 绘制三维层叠柱状图</p>
	/// </summary>
	public class DrawColStacked3DObj : DrawBase
	{
		
		/// <summary>
		/// Shared chart state: input data, colours and formats plus the layout fields this method
		/// writes and hands to StatisticGraph helpers.
		/// </summary>
		internal GraphParam gp;
		
		public DrawColStacked3DObj(GraphParam graphParam)
		{
			gp = graphParam;
		}
		
		public virtual void  drawGraph(StringBuilder sb, System.String link, System.String target)
		{
			// The range comes from maxPositive and minNegative, and must be set before
			// createCoorValue builds the tick values.
			gp.maxValue = gp.maxPositive;
			gp.minValue = gp.minNegative;
			gp.initGraphInset();
			gp.createCoorValue();
			
			StatisticGraph.drawLegend(sb, link, target, gp);
			StatisticGraph.drawTitle(gp);
			StatisticGraph.drawLabel(gp);
			StatisticGraph.keepGraphSpace(gp);
			gp.adjustCoorInset();
			gp.graphRect = new Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
			// Too little room after the legend, title and labels: the plot itself is skipped,
			// though those three are already drawn.
			if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
				return ;
			// coorWidth sets depth as a percentage of half a column (width3d = colWidth *
			// coorWidth / 200); values outside 0..10000 give a flat chart.
			if (gp.coorWidth < 0 || gp.coorWidth > 10000)
			{
				gp.coorWidth = 0;
			}
			double colWidth;
			double height3d;
			double width3d;
			double calcSpan;
			int w;
			// A positive barDistance is a fixed pixel gap between columns; otherwise the gap is
			// categorySpan percent of the column width.
			if (gp.barDistance > 0)
			{
				// Caps the gap so each column keeps 1 px: with calcSpan = maxSize, colWidth = (W -
				// (n+1)(W-n)/(n+1)) / n = 1. Example: W 600, n 4 gives maxSize 596 / 5 = 119.2.
				double maxSize = (gp.graphRect.Width - gp.category.Count * 1F) / (gp.category.Count + 1F);
				if (gp.barDistance <= maxSize)
				{
					calcSpan = gp.barDistance;
				}
				else
				{
					calcSpan = maxSize;
				}
				colWidth = (gp.graphRect.Width - (gp.category.Count + 1) * calcSpan) / gp.category.Count;
			}
			else
			{
				// Solves W = (n+1)*gap + depth + n*col for col. Example: W 600, n 4, categorySpan
				// 50, coorWidth 100 gives a divisor of 2.5 + 0.5 + 4 = 7, so colWidth ≈ 85.7 and
				// gap and depth ≈ 42.9 each.
				colWidth = gp.graphRect.Width / ((gp.category.Count + 1) * gp.categorySpan / 100.0 + gp.coorWidth / 200.0 + gp.category.Count);
				calcSpan = colWidth * (gp.categorySpan / 100.0);
			}
			width3d = colWidth * (gp.coorWidth / 200.0);
			// Rebuilds the used width from the parts and centres it. In the barDistance branch the
			// gaps and columns already fill W, so adding the depth makes w wider and shifts X left
			// by half the depth.
			w = (int) ((gp.category.Count + 1) * calcSpan + width3d + gp.category.Count * colWidth);
			gp.graphRect.X += (gp.graphRect.Width - w) / 2;
			gp.graphRect.Width = w;
			// Pixels per tick once the depth is reserved at the top.
			height3d = (gp.graphRect.Height - width3d) / gp.tickNum;
			// Recentres vertically so tick rows plus depth fit exactly after truncation.
			w = (int) (height3d * gp.tickNum + width3d);
			gp.graphRect.Y += (gp.graphRect.Height - w) / 2;
			gp.graphRect.Height = w;
			// gRect1 is the front plane (moved down) and gRect2 the back wall (moved right); both
			// shrink by the depth, and lines between their corners form the box.
			gp.gRect1 = new Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			gp.gRect2 = new Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			gp.gRect1.Y += (int) width3d;
			gp.gRect1.Width -= (int) width3d;
			gp.gRect1.Height -= (int) width3d;
			gp.gRect2.X += (int) width3d;
			gp.gRect2.Width -= (int) width3d;
			gp.gRect2.Height -= (int) width3d;
			SupportClass.GraphicsManager.manager.SetPen(gp.g, new Pen(Brushes.Black, 1));
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y, gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + gp.gRect1.Width, gp.gRect1.Y + gp.gRect1.Height);
			gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect2.X, gp.gRect2.Y, gp.gRect2.Width, gp.gRect2.Height);
			
			SupportClass.GraphicsManager.manager.SetColor(gp,gp.coorColor);
			// Depth edges join the front top-left, bottom-left and bottom-right corners to the
			// back wall.
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y, gp.gRect2.X, gp.gRect2.Y);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.X, gp.gRect2.Y + gp.gRect2.Height);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.X + gp.gRect2.Width, gp.gRect2.Y + gp.gRect2.Height);
			
			StatisticGraph.drawGraphRect(gp);
			int y;
			// The bound is inclusive, giving one label per tick boundary, so coorValue must hold
			// tickNum + 1 entries.
			for (int i = 0; i <= gp.tickNum; i++)
			{
				StatisticGraph.drawGridLine(gp, height3d, i);
				System.ValueType val = (System.ValueType) gp.coorValue[i];
				System.String str = val.ToString();
				// dataMarkFormat is spliced into a composite format, so "0.00" yields {0:0.00};
				// any formatting error is swallowed and the label stays val.ToString().
				try
				{
					if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
					{
						str = string.Format("{0:" + gp.dataMarkFormat + "}", Convert.ToDouble(val));
					}
					else
					{
						str = string.Format("{0:#0.0}", Convert.ToDouble(val));
					}
				}
				catch
				{
				}
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(str));
				int x = gp.gRect1.X - DrawBase_Fields.TR.Width - gp.tickLen;
				// Tick i sits i * height3d above the bottom of the front plane.
				y = (int) (gp.gRect1.Y + gp.gRect1.Height - i * height3d + DrawBase_Fields.TR.Height / 2);
				gp.GFV_YLABEL.outTextY(x, y + 10, str);
				// Stacks grow from the tick whose value exactly equals baseValue + minValue; if no
				// tick matches, valueBaseLine keeps its earlier value.
				if (Convert.ToDouble(val) == gp.baseValue + gp.minValue)
				{
					gp.valueBaseLine = (int)(gp.gRect1.Y + gp.gRect1.Height - i * height3d);
				}
			}
			for (int i = 0; i < gp.category.Count; i++)
			{
				// Column centre relative to gRect1.X: the gaps before it, the whole columns before
				// it, plus half a column.
				int X = (int)((i + 1) * calcSpan + i * colWidth + colWidth / 2);
				// Only every (graphXInterval + 1)-th category gets a tick and value labels;
				// graphXInterval 1 marks categories 0, 2 and 4.
				bool tickShowFlag = i % (gp.graphXInterval + 1) == 0;
				if (tickShowFlag)
				{
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + X, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + X, gp.gRect1.Y + gp.gRect1.Height + gp.tickLen);
				}
				System.String str = gp.category[i].ToString().Trim();
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(str));
				int x = gp.gRect1.X + X - DrawBase_Fields.TR.Width / 2;
				y = gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height;
				gp.GFV_XLABEL.outText(x - 6, y + 20, str, tickShowFlag);

				GraphDataSource data = (GraphDataSource) gp.graphData.get_Renamed(gp.category[i]);
				
				//柱状图与饼图是基本图形类型，模糊化矩形时存在一些问题
				if (gp.graphTransparent)
				{
					gp.g.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.GammaCorrected ;
				}
				
				// Two cursors start at the baseline: positive segments move valuePositionPos up
				// and negative ones move valuePositionNeg down.
				int valuePositionPos = gp.valueBaseLine;
				int valuePositionNeg = gp.valueBaseLine;
				int xx = (int)(gp.gRect1.X + (i + 1) * calcSpan + i * colWidth);
				for (int j = 0; j < gp.series.Count; j++)
				{
					int height = 0;
					double value_Renamed = 0;
					System.Object colName = gp.series[j];
					if (colName == null)
					{
						height = 0;
					}
					else
					{
						System.Object objVal = data.get_Renamed(colName);
						if (objVal == null || objVal.ToString().Trim().Length == 0)
						{
							height = 0;
						}
						else
						{
							System.ValueType val = (System.ValueType) objVal;
							value_Renamed = Convert.ToDouble(val) - gp.baseValue;
							// The full axis height stands for maxValue * coorScale. Example: 300
							// px, maxValue 100, coorScale 1 and a value 25 above baseValue give 75
							// px; segments under 1 px truncate to 0.
							height =(int) (height3d * gp.tickNum * value_Renamed / (gp.maxValue * gp.coorScale));
						}
					}
					
					// A null series name, an empty value or a zero-pixel segment draws nothing and
					// leaves both cursors unchanged.
					if (height == 0)
					{
						continue;
					}
					
					if (height > 0)
					{
						StatisticGraph.drawRectCubeLine(gp, xx, (int) (valuePositionPos - height), (int) colWidth, height, (int) width3d);
						// 设置颜色
						StatisticGraph.setPaint(gp, xx, valuePositionPos - height, (int) colWidth, height, ref gp.seriesColor[j % gp.seriesColor.Length], true);
						// 柱状图顶部最外接矩形
						gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), xx, valuePositionPos - height, (int) colWidth, height);
						StatisticGraph.htmlLink(xx, valuePositionPos - height, (int) colWidth, height, sb, link, target, colName, gp.category[i]);
						// 绘制柱状图顶部的边框线
						SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
						gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), xx, valuePositionPos - height, (int) colWidth, height);
					}
					else
					{
						// A negative segment hangs below the current bottom of the negative stack
						// and is drawn with its absolute height.
						StatisticGraph.drawRectCubeLine(gp, xx, valuePositionNeg, (int) colWidth, System.Math.Abs(height), (int) width3d);
						// 设置颜色
						StatisticGraph.setPaint(gp, xx, valuePositionNeg, (int) colWidth, System.Math.Abs(height), ref gp.seriesColor[j % gp.seriesColor.Length], true);
						// 柱状图顶部最外接矩形
						gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), xx, valuePositionNeg, (int) colWidth, System.Math.Abs(height));
						StatisticGraph.htmlLink(xx, valuePositionNeg, (int) colWidth, System.Math.Abs(height), sb, link, target, colName, gp.category[i]);
						// 绘制柱状图顶部的边框线
						SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
						gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), xx, valuePositionNeg, (int) colWidth, System.Math.Abs(height));
					}
					
					int[] xPoints;
					int[] yPoints;

                    // Top face: the front top edge skewed right and up by the depth.
                    xPoints = new int[]{xx, (int) (xx + width3d), (int) (xx+width3d+colWidth), (int)(xx+colWidth)};
                    if (height > 0)
                    {
                        // Every positive segment draws a top face, and the segment above covers
                        // it.
                        yPoints = new int[] { valuePositionPos - height, (int)(valuePositionPos - height - width3d), (int)(valuePositionPos-height-width3d), valuePositionPos - height };
                        SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
                        gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
                        // 绘制柱状图顶部的边框线
                        SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
                        gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
                    }
                    else if (valuePositionNeg == gp.valueBaseLine)
                    {
                        // The negative stack gets a top face at the baseline only for its first
                        // segment, and only when positive[i] is zero.
                        double pValue = (double) gp.positive[i];
                        if (pValue == 0)
                        {
                            yPoints = new int[] { valuePositionNeg, (int)(valuePositionNeg- width3d), (int)(valuePositionNeg-width3d), valuePositionNeg };
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
                            gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
                            // 绘制柱状图顶部的边框线
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
                            gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
                        }
                    }
					// The right side face spans the segment's own range, from sided to sided -
					// height: upward for positive heights and downward for negative ones.
					int sided = 0;
					if (height > 0)
					{
						sided = valuePositionPos;
					}
					else
					{
						sided = valuePositionNeg;
					}
					//立柱右侧
					
					xPoints = new int[]{(int) (xx + colWidth), (int) (xx + colWidth),(int) (xx + colWidth + width3d),(int) (xx + colWidth + width3d)};
					yPoints = new int[]{ sided, (sided - height), (int) (sided - height - width3d), (int) (sided - width3d) };

                    Color c = gp.seriesColor[j % gp.seriesColor.Length];
                    Color c1 = c;
                    // Shading keeps 70% of each RGB channel; alpha is not passed, so the face is
                    // opaque.
                    c = System.Drawing.Color.FromArgb(Convert.ToInt32(c1.R * .7f), Convert.ToInt32(c1.G * .7f), Convert.ToInt32(c1.B * .7f));

                    SupportClass.GraphicsManager.manager.SetColor(gp, c);
                    gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));

                    SupportClass.GraphicsManager.manager.SetColor(gp, c);
                    gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xPoints, yPoints, 4));
					string format = null;
					// dispValueType 3 labels each segment with its share of the category's
					// positive or negative sum; the default format prints a share of 0.25 as
					// 25.00%.
					if (gp.dispValueType == 3 && tickShowFlag)
					{
						if (com.fenterel.bases.tool.Tools.isValidString(gp.dataMarkFormat))
						{
							format = gp.dataMarkFormat;
						}
						else
						{
							format = "0.00%";
						}
					}
					if (height > 0)
					{
						if (format != null)
						{
							System.String strValue = gp.getFormattedValue(value_Renamed / gp.getPositiveSumSeries(i), format);
							gp.GFV_VALUE.outText(xx, valuePositionPos - height / 2, strValue);
						}
						// Moves the cursor to the top of this segment so the next series stacks on
						// it.
						valuePositionPos -= height;
					}
					else
					{
						if (format != null)
						{
							System.String strValue = gp.getFormattedValue(value_Renamed / gp.getNegativeSumSeries(i), format);
							gp.GFV_VALUE.outText(xx, valuePositionNeg - height / 2, strValue);
						}
						// Subtracting a negative height moves this cursor down the screen.
						valuePositionNeg -= height;
					}
				}
				
				// 柱状图与饼图是基本图形类型，模糊化矩形时存在一些问题
				if (gp.graphTransparent)
				{
					gp.g.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.GammaCorrected ;
				}
				
				// dispValueType 2 prints the category totals, centred on the column: the positive
				// sum just above the finished positive stack and the negative sum just below the
				// negative one.
				if (gp.dispValueType == 2 && tickShowFlag)
				{
					double psum = gp.getPositiveSumSeries(i);
					if (psum > 0)
					{
						System.String str1 = gp.getFormattedValue(psum);
						SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(str1));
						int X1 = xx + (int)colWidth / 2 - DrawBase_Fields.TR.Width / 2;
						y = (int) (valuePositionPos - 3);
						gp.GFV_VALUE.outText(X1, y, str1);
					}
					
					psum = gp.getNegativeSumSeries(i);
					if (psum < 0)
					{
						System.String str1 = gp.getFormattedValue(psum);
						SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(str1));
						int X1 = xx + (int)colWidth / 2 - DrawBase_Fields.TR.Width / 2;
						y = (int) (valuePositionNeg + DrawBase_Fields.TR.Height + 3);
						gp.GFV_VALUE.outText(X1, y, str1);
					}
				}
			}
			
            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			// The baseline is drawn last so it lies over the columns, and a diagonal carries it
			// into the depth.
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.valueBaseLine, gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine);			
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine,(int)(gp.gRect1.X + gp.gRect1.Width + width3d),(int)(gp.valueBaseLine - width3d));
		}
	}
}
