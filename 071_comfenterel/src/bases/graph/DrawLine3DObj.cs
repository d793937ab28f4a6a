/*
 * Draws a line chart as 3-D ribbons into gp.g, with categories along the horizontal axis and
 * values up the vertical one. drawGraph repeats the bar chart's layout steps, then resizes the
 * plot to whole category slots and ticks and centres it. It draws a box axis whose back face is
 * offset by coorSpan and labels horizontal grid lines. For each series it keeps the previous
 * category's front and back points in point and pointTop, and fills the quadrilateral between them
 * and the current pair, giving a band coorSpan deep. Last, it draws a line along valueBaseLine
 * with a diagonal into the depth.
 */
using System;
using System.Drawing;
using AssetMgrApps;
using AssetMgrApps.reportChart;
namespace com.fenterel.bases.graph
{
	
	/// <summary> 绘制折线图
	/// 
	/// </summary>
	public class DrawLine3DObj : DrawBase
	{
		/// <summary>
		/// drawGraph reads settings from here and writes layout fields such as graphRect, gRect1,
		/// gRect2 and valueBaseLine.
		/// </summary>
		internal GraphParam gp;
		
		public DrawLine3DObj(GraphParam graphParam)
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
			StatisticGraph.keepGraphSpace(gp);
			gp.adjustCoorInset();
			gp.graphRect = new Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
			if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
			{
				return ;
			}
			// Values outside 0..10000 are treated as 0, meaning no depth.
			if (gp.coorWidth < 0 || gp.coorWidth > 10000)
			{
				gp.coorWidth = 0;
			}
			// categorySpan is one series slot's width. The width divides into category count + 1
			// gaps (each gp.categorySpan percent of a slot), the depth (coorWidth / 200 of a slot)
			// and categories × series slots. Example: width 500, 4 categories, 2 series,
			// categorySpan 50, coorWidth 100 gives 500 / 11 ≈ 45.45, and both coorSpan and
			// seriesSpan about 22.73.
			double categorySpan = (gp.graphRect.Width / ((gp.category.Count + 1) * gp.categorySpan / 100d + gp.coorWidth / 200d + gp.category.Count * gp.series.Count));
			double coorSpan = categorySpan * (gp.coorWidth / 200.0);
			double seriesSpan = categorySpan * (gp.categorySpan / 100d);
			// The width is recomputed from the spans and truncated, and the plot is re-centred
			// horizontally. The result can be a pixel narrower than the original.
			int width = (int) ((gp.category.Count + 1) * seriesSpan + coorSpan + gp.category.Count * gp.series.Count * categorySpan);
			gp.graphRect.X += (gp.graphRect.Width - width) / 2;
			gp.graphRect.Width = width;
			// Pixels per tick once the depth is reserved. Example: height 300, coorSpan 22.73,
			// tickNum 5 gives about 55.45. The height is then rebuilt and the plot centred
			// vertically.
			double valueSpan = ((gp.graphRect.Height - coorSpan) / gp.tickNum);
			int height = (int) (valueSpan * gp.tickNum + coorSpan);
			gp.graphRect.Y += (gp.graphRect.Height - height) / 2;
			gp.graphRect.Height = height;
			int i, j;
			//时间点数量
			Point[] point = new Point[gp.series.Count];
			// Per series, the front and back points from the last drawn category. A default Point
			// is (0,0) and reports IsEmpty, which keeps the fill from starting at the origin.
			Point[] pointTop = new Point[gp.series.Count];
			//draw coordinate
			//top
			//draw axles
			gp.gRect1 = new Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			gp.gRect2 = new Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			// gRect1 is the front face, moved down by coorSpan. gRect2 is the back face, moved
			// right. Both shrink by coorSpan, so the faces sit diagonally apart.
			gp.gRect1.Y += (int) coorSpan;
			gp.gRect1.Width -= (int) coorSpan;
			gp.gRect1.Height -= (int) coorSpan;
			gp.gRect2.X += (int) coorSpan;
			gp.gRect2.Width -= (int) coorSpan;
			gp.gRect2.Height -= (int) coorSpan;
			//draw axles
			SupportClass.GraphicsManager.manager.SetPen(gp.g, new Pen(Color.Black, 1f));
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y, gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + gp.gRect1.Width, gp.gRect1.Y + gp.gRect1.Height);
			// draw right line
			gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect2.X, gp.gRect2.Y, gp.gRect2.Width, gp.gRect2.Height);
			// draw intersect line
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			// These three lines join matching corners of the front and back faces.
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y, gp.gRect2.X, gp.gRect2.Y);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.X, gp.gRect2.Y + gp.gRect2.Height);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.X + gp.gRect2.Width, gp.gRect2.Y + gp.gRect2.Height);
			StatisticGraph.drawGraphRect(gp);
			int k;
			int xLbl, yLbl;
			Object o;
			System.String s;
			//draw grid line
			for (k = 0; k <= gp.tickNum; k++)
			{
				// k runs 0..tickNum, so coorValue needs tickNum + 1 entries.
				StatisticGraph.drawGridLine(gp, valueSpan, k);
				//draw label
				o = gp.coorValue[k];
				s = o.ToString();
				
				// On any formatting failure the plain ToString text is kept.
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
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(s));
				xLbl = gp.gRect1.X - DrawBase_Fields.TR.Width - gp.tickLen;
				yLbl = (int) (gp.gRect1.Y + gp.gRect1.Height - (k * valueSpan) + DrawBase_Fields.TR.Height / 2);
				gp.GFV_YLABEL.outTextY(xLbl, yLbl + 10, s);
				// Exact equality again: valueBaseLine becomes the y of the tick equal to baseValue
				// + minValue, and points are measured up from it.
				if (Convert.ToDouble(o) == gp.baseValue + gp.minValue)
				{
					gp.valueBaseLine = (int) (gp.gRect1.Y + gp.gRect1.Height - (k * valueSpan));
				}
			}
			StatisticGraph.drawWarnLine(gp);
			
			//draw data
			if (gp.graphTransparent)
			{
				// Transparency only switches compositing to GammaCorrected.
				gp.g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;
			}			
			for (i = 0; i < gp.category.Count; i++)
			{
				//draw data series lines and XLabel
				int midPoint = (int) ((i + 1) * seriesSpan + i * categorySpan * gp.series.Count + categorySpan * gp.series.Count / 2.0);
				// draw coordinate line
				bool flag = (i % (gp.graphXInterval + 1) == 0);
				// flag marks every (graphXInterval + 1)th category; flagged categories get a tick,
				// and the flag also goes to the label call. midPoint is the slot centre: i + 1
				// gaps plus i full groups plus half a group.
				if (flag)
				{
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + midPoint, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + midPoint, gp.gRect1.Y + gp.gRect1.Height + gp.tickLen);
				}
				// draw label
				s = gp.category[i].ToString().Trim();
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(s));
				// Here yLbl holds the horizontal position and xLbl the vertical one.
				yLbl = gp.gRect1.X + midPoint - DrawBase_Fields.TR.Width / 2;
				xLbl = gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height;
				gp.GFV_XLABEL.outText(yLbl - 6, xLbl + 20, s, flag);
				GraphDataSource gds = (GraphDataSource) gp.graphData.get_Renamed(gp.category[i]);
				for (j = 0; j < gp.series.Count; j++)
				{
					int yTmp = 0;
					Object val = gp.series[j];
					Object o1 ="";
					if (val == null)
					{
						// Skipping leaves point[j] holding the last valid category, so the next
						// band joins back to it across the gap.
						continue;
					}
					o1 = gds.get_Renamed(val);
					if (!GraphParam.isValid(o1))
					{
						continue;
					}
					ValueType ov = (ValueType) o1;
					double data = Convert.ToDouble(ov) - gp.baseValue;
					// Same scaling as the bar chart, but vertical: the full tick height stands for
					// maxValue * coorScale.
					yTmp = (int) ((valueSpan * gp.tickNum * (data - gp.minValue)) / (gp.maxValue * gp.coorScale));
					//计算线的结束坐标
					double xTmp = gp.gRect1.X + ((i + 1) * seriesSpan + (i * gp.series.Count * 2 + gp.series.Count) * categorySpan / 2.0);
					// xTmp equals gRect1.X plus the category's midPoint before truncation, so all
					// series in a category share one x. The back point is coorSpan to the right
					// and up.
					Point tmpPoint = new Point((int) xTmp, gp.valueBaseLine - yTmp);
					Point tmpPointTop = new Point((int) (xTmp + coorSpan), (int) (gp.valueBaseLine - yTmp - coorSpan));
					// With no depth, 4×4 markers are drawn at each point, coloured per category
					// for a single series and per series otherwise.
					if (gp.coorWidth == 0)
					{
						if (gp.series.Count == 1)
						{
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[i % gp.seriesColor.Length]);
						}
						else
						{
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
						}
						gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), tmpPoint.X-2, tmpPoint.Y-2, 4, 4);
						gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), tmpPointTop.X-2,tmpPointTop.Y-2, 4, 4);
						if (categorySpan > 3)
						{
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
							gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), tmpPoint.X-2, tmpPoint.Y-2, 4, 4);
							gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), tmpPointTop.X-2, tmpPointTop.Y-2, 4, 4);
						}
					}
					//填充每线之间的面积
					if (i > 0)
					{
						// From the second category on, fills previous front, previous back,
						// current back, current front. A point landing exactly on (0,0) counts as
						// empty and is skipped.
						if (!point[j].IsEmpty && !pointTop[j].IsEmpty && !tmpPoint.IsEmpty && !tmpPointTop.IsEmpty)
						{
							int[] tX = new int[4] { point[j].X, pointTop[j].X, tmpPointTop.X, tmpPoint.X };
							int[] tY = new int[4] { point[j].Y, pointTop[j].Y, tmpPointTop.Y, tmpPoint.Y };
							if (!gp.hasSeries)
							{
								StatisticGraph.setPaint(gp, tX[0], tY[0], tX[3] - tX[0], tY[3] - tY[0], ref gp.seriesColor[i % gp.seriesColor.Length], true);
							}
							else
							{
								StatisticGraph.setPaint(gp, tX[0], tY[0], tX[3] - tX[0], tY[3] - tY[0], ref gp.seriesColor[j % gp.seriesColor.Length], true);
							}
							gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(tX, tY, 4));
							//画边线
							if (gp.coorWidth != 0)
							{
								SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
							}
							else
							{
								SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
							}
							if (categorySpan > 3)
							{
								gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(tX, tY, 4));
							}
						}
					}
					// Kept for the band to the next category.
					point[j] = tmpPoint;
					pointTop[j] = tmpPointTop;
				}
			}
			// Drawn after the data so the base line sits on top, with a diagonal into the depth at
			// its right end.
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.valueBaseLine, gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine, (int) (gp.gRect1.X + gp.gRect1.Width + coorSpan), (int) (gp.valueBaseLine - coorSpan));
		}
	}
}
