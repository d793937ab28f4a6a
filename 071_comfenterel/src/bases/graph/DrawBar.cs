/*
 * Draws a horizontal bar chart into gp.g, with categories stacked down the vertical axis and
 * values running along the horizontal one. drawGraph first has GraphParam and StatisticGraph lay
 * out the insets, legend, title and labels. It then splits the plot height into gaps and bar
 * thicknesses and draws vertical grid lines with value labels. Finally it draws one bar per series
 * in each category. Bars start at valueBaseLine, the x of the tick whose value equals baseValue +
 * minValue, and extend right or left by the scaled value. Each bar's rectangle is also handed with
 * sb, link and target to StatisticGraph.htmlLink.
 */
using System;
using System.Text;
using System.Drawing;
using AssetMgrApps;
using AssetMgrApps.reportChart;
namespace com.fenterel.bases.graph
{
	
	/// <summary> 绘制条状图
	/// 
	/// </summary>
	public class DrawBar : DrawBase
	{
		/// <summary>
		/// drawGraph reads its settings from here and also writes layout fields (coorWidth,
		/// graphRect, gRect1, gRect2, valueBaseLine) that the StatisticGraph helpers read.
		/// </summary>
		internal GraphParam gp;
		
		public DrawBar(GraphParam graphParam)
		{
			gp = graphParam;
		}

	    public virtual void  drawGraph(System.Text.StringBuilder sb, System.String link, System.String target)
		{
		    int i, j;
		    
            double cateValue;
			int x, y;
			gp.coorWidth = 0;
			// Order matters: tick values and insets are set up, and legend, title and labels
			// reserve their space, before adjustCoorInset. graphRect is then built from the final
			// insets.
			gp.initGraphInset();
			gp.createCoorValue();
			StatisticGraph.drawLegend(sb, link, target, gp);
			StatisticGraph.drawTitle(gp);
			StatisticGraph.drawLabel(gp);
			StatisticGraph.keepGraphSpace(gp);
			gp.adjustCoorInset();
			gp.graphRect = new Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
			// A plot under 10 pixels in either direction gets no axes or bars, though the legend,
			// title and labels are already drawn.
			if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
			{
				return ;
			}
			if (gp.coorWidth < 0 || gp.coorWidth > 10000)
			{
				gp.coorWidth = 0;
			}
			//the value span between neighbouring lines.
			double categorySpan;		//the span between two category
			double coorSpan;			//the wave width of y screen coordinate 
			double seriesSpan;			//the span between two series
			double replaceSpan;
			//calculate real width and height
			//bar width and graph width
			if (gp.barDistance > 0)
			{
				// Height left after one pixel per bar, shared among category count + 1 gaps.
				// Example: height 300, 2 series, 4 categories gives (300 - 8) / 5 = 58.4.
				replaceSpan = ((gp.graphRect.Height - (gp.series.Count * gp.category.Count * 1.0f)) / (gp.category.Count + 1.0f));
				if (gp.barDistance <= replaceSpan)
				{
					seriesSpan = gp.barDistance;
				}
				else
				{
					seriesSpan = replaceSpan;
				}
				// Continuing the example with barDistance 10: bar thickness is (300 - 5 * 10) / 8
				// = 31.25.
				categorySpan = (gp.graphRect.Height - (gp.category.Count + 1) * seriesSpan) / (gp.series.Count * gp.category.Count);
			}
			else
			{
				// Example: height 300, gp.categorySpan 50, 4 categories, 2 series gives 300 / (5 *
				// 0.5 + 8) ≈ 28.57 per bar and a gap of about 14.29.
				categorySpan = gp.graphRect.Height / ((gp.category.Count + 1) * gp.categorySpan / 100d + gp.category.Count * gp.series.Count);
				seriesSpan = categorySpan * (gp.categorySpan / 100d);
			}
			coorSpan = (categorySpan * (gp.coorWidth / 200.0));
			// Pixels between vertical grid lines. Example: width 400, coorSpan 0, tickNum 5 gives
			// 80.
			cateValue = ((gp.graphRect.Width - coorSpan) / gp.tickNum);
			//top
			gp.gRect1 = new Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			gp.gRect2 = new Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			//draw axles
			StatisticGraph.drawGraphRect(gp);
			/* deal with x coordinate  */
			int[] tmpX, tmpY;
			Object o;
			System.String s;
			bool flag;
			//draw the grid lines and XLabel
			for (j = 0; j <= gp.tickNum; j++)
			{
				//draw grid line
				StatisticGraph.drawGridLineV(gp, cateValue, j);
				if (j == 0)
				{
					//draw left line
					tmpX =new int[4]{ gp.gRect1.X, gp.gRect2.X, gp.gRect2.X, gp.gRect1.X };
					tmpY =new int[4]{ gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.Y + gp.gRect2.Height, gp.gRect2.Y, gp.gRect1.Y };
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
					gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(tmpX, tmpY, 4));
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(tmpX, tmpY, 4));
				}
				//draw label
				o = gp.coorValue[j];
				s = o.ToString();
				
				// On any formatting failure the plain ToString text is kept. dataMarkFormat
				// becomes a composite format spec, so "N2" gives "{0:N2}", and the default "#0.0"
				// turns 5 into "5.0".
				try
				{
					if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
					{
						s = System.String.Format("{0:" + gp.dataMarkFormat + "}", Convert.ToDouble(o));
					}
					else
					{
						s = System.String.Format("{0:#0.0}", Convert.ToDouble(o));
					}
				}
				catch{}
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(s));
				// Centres the label under its grid line.
				x = (int) (gp.gRect1.X + j * cateValue - DrawBase_Fields.TR.Width / 2);
				y = gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height;
				gp.GFV_XLABEL.outText(x, y + 14, s);
				// Exact double equality: valueBaseLine is only updated when some tick equals
				// baseValue + minValue exactly. Otherwise it keeps whatever value it had.
				if (Convert.ToDouble(o) == gp.baseValue + gp.minValue)
				{
					gp.valueBaseLine = (int) (gp.gRect1.X + j * cateValue);
					//draw left line
					tmpX = new int[4]{ (int) (gp.gRect1.X + j * cateValue), (int) (gp.gRect2.X + j * cateValue), (int) (gp.gRect2.X + j * cateValue), (int) (gp.gRect1.X + j * cateValue) };
					tmpY = new int[4] { gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.Y + gp.gRect2.Height, gp.gRect2.Y, gp.gRect1.Y };
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
					gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(tmpX, tmpY, 4));
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(tmpX, tmpY, 4));
				}
			}

			//Warning Line
			StatisticGraph.drawWarnLineH(gp);
		
			
			/* deal with y coordinate value*/
			//draw Y coordinate tickMark and Y tickLabel
			for (i = 0; i < gp.category.Count; i++)
			{
				//draw line
				int mid = (int) ((i + 1) * seriesSpan + i * categorySpan * gp.series.Count + categorySpan * gp.series.Count / 2.0);
				// draw coordinate line
				flag = (i % (gp.graphXInterval + 1) == 0);
				// mid is the centre of category i: i + 1 gaps, i full groups of bars and half a
				// group. Example: gap 14.29, bar 28.57, 2 series, i = 1 gives about 114.3. Only
				// every (graphXInterval + 1)th category is flagged; flagged categories get a tick,
				// and the flag also goes to the label and gates value text.
				if (flag)
				{
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height - mid, gp.gRect1.X - gp.tickLen, gp.gRect1.Y + gp.gRect1.Height - mid);
				}
				// draw label
				s = gp.category[i].ToString();
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(s));
				x = gp.gRect1.X - DrawBase_Fields.TR.Width - gp.tickLen;
				y = gp.gRect1.Y + mid + DrawBase_Fields.TR.Height / 2;
				gp.GFV_YLABEL.outTextY(x, y + 5, s, flag);
				//data
				GraphDataSource gds = (GraphDataSource) gp.graphData.get_Renamed(gp.category[i]);
				// gds holds the category's values keyed by series object, and one bar is drawn per
				// series.
				for (j = 0; j < gp.series.Count; j++)
				{
					Object val = gp.series[j];
					int yTmp = 0;
					Object o1=null;
					
					// A null series or a missing or blank value gives a zero-length bar.
					if (val == null)
					{
						yTmp = 0;
					}
					else
					{
						o1 = gds.get_Renamed(val);
						if (o1==null || o1.ToString().Trim().Length==0)
						{
							yTmp = 0;
						}
						else
						{
							ValueType ov = (ValueType) o1;
							double data = Convert.ToDouble(ov) - gp.baseValue;
							// The full plot width (tickNum * cateValue) stands for maxValue *
							// coorScale. Example: cateValue 80, tickNum 5, value 50, baseValue 0,
							// minValue 0, maxValue 100, coorScale 1 gives 400 * 50 / 100 = 200
							// pixels. The cast needs a boxed numeric value.
							yTmp = (int) ((cateValue * gp.tickNum * (data - gp.minValue)) / (gp.maxValue * gp.coorScale));
						}
					}
					//bar's height
					double yWidth = gp.gRect1.Y + ((i + 1) * seriesSpan + (i * gp.series.Count + j + 1) * categorySpan);
					//set color
					Color colorTmp;
					// yWidth - categorySpan is the top edge of bar j in category i, counted down
					// from the plot top. Without series, colours cycle per category; with series,
					// per series index.
					if (!gp.hasSeries)
					{
						colorTmp = gp.seriesColor[i % gp.seriesColor.Length];
					}
					else
					{
						colorTmp = gp.seriesColor[j % gp.seriesColor.Length];
					}
					// Positive lengths extend right from valueBaseLine. Negative ones start |yTmp|
					// to its left, so the rectangle width stays positive.
					if (yTmp >= 0)
					{
						StatisticGraph.setPaint(gp, gp.valueBaseLine, (int) (yWidth - categorySpan), yTmp, (int) categorySpan, ref colorTmp, false);
						gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), gp.valueBaseLine, (int) (yWidth - categorySpan), yTmp, (int) categorySpan);
						StatisticGraph.htmlLink(gp.valueBaseLine, (int) (yWidth - categorySpan), yTmp, (int) categorySpan, sb, link, target, val, gp.category[i]);
						// Outlines are drawn only when bars are thicker than 3 pixels.
						if (categorySpan > 3)
						{
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.lineColor);
							gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.valueBaseLine, (int) (yWidth - categorySpan), yTmp, (int) categorySpan);
						}
					}
					else
					{
						StatisticGraph.setPaint(gp, gp.valueBaseLine + yTmp, (int) (yWidth - categorySpan), (System.Math.Abs(yTmp)), (int) categorySpan, ref colorTmp, false);
						gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), gp.valueBaseLine + yTmp, (int) (yWidth - categorySpan), (System.Math.Abs(yTmp)), (int) categorySpan);
						StatisticGraph.htmlLink(gp.valueBaseLine + yTmp, (int) (yWidth - categorySpan), (System.Math.Abs(yTmp)), (int) categorySpan, sb, link, target, val, gp.category[i]);
						if (categorySpan > 3)
						{
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.lineColor);
							gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.valueBaseLine + yTmp, (int) (yWidth - categorySpan), (System.Math.Abs(yTmp)), (int) categorySpan);
						}
					}
					
					//draw display data on bar top
					if (gp.dispValueOntop  && GraphParam.isValid(o1) && flag)
					{
						// Value text goes 3 pixels past the bar's end, or for negative bars its
						// own width plus 3 pixels to the left. yTmp is changed only after the bar
						// is drawn.
						o1 = gp.getFormattedValue(o1);
						SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(o1.ToString()));
						y = (int) yWidth - (int) (categorySpan / 2.0) + DrawBase_Fields.TR.Height / 2;
						if (yTmp < 0)
						{
							yTmp = yTmp - DrawBase_Fields.TR.Width - 3;
						}
						else
						{
							yTmp += 3;
						}
						x = gp.valueBaseLine + yTmp;
						gp.GFV_VALUE.outText(x, y, o1.ToString());
					}
				}
			}
		}
	}
}
