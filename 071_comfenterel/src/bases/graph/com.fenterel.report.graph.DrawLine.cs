/*
 * Draws a multi-series line chart over categories, with an optional depth effect controlled by
 * coorWidth. After StatisticGraph reserves space, drawGraph sizes one category unit so that
 * category gaps, depth and series slots exactly fill the width. It recentres graphRect and derives
 * gRect1 as the front face and gRect2 as the back face shifted by the depth. A value-axis loop
 * labels each tick from gp.coorValue and finds valueBaseLine, the tick equal to baseValue +
 * minValue. A category loop then plots each series point relative to that baseline and joins it to
 * the same series' point from the previous category, which is kept in p1.
 */
namespace com.fenterel.bases.graph
{
	using System;
	using System.Drawing;
	using System.Drawing.Text;
	using System.Drawing.Drawing2D;
	
	/// <summary> 画线图
	/// 
	/// </summary>
	public class DrawLine:DrawBase
	{
		//数据对象

		internal GraphParam gp;
		
		//生成
		public DrawLine(GraphParam graphParam)
		{
			gp = graphParam;
		}
	  
		/// <summary> 绘图
		/// 
		/// </summary>
		public virtual void  drawGraph(System.Text.StringBuilder sb, System.String link, System.String target)
		{
			//初始化
			gp.coorWidth = 0;
			
			gp.initGraphInset();
			
			gp.createCoorValue();
			
			//计算一些属性
			StatisticGraph.drawLegend(sb, link, target, gp); //声明对象

			//绘标题
			StatisticGraph.drawTitle(gp);
			
			//绘标签
			StatisticGraph.drawLabel(gp);
			
			//为刻度名称和轴值留有空间
			StatisticGraph.keepGraphSpace(gp);
			
			//为属性值留下空间
			gp.adjustCoorInset();
			
			//图表空间
			gp.graphRect = new System.Drawing.Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
			if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
				return ;
			
			// A depth percentage outside 0 to 10000 is treated as 0, which means a flat chart.
			if (gp.coorWidth < 0 || gp.coorWidth > 10000)
			{
				gp.coorWidth = 0;
			}

			// The width is shared out in units of categoryWidth. For example, width 600 with 4
			// categories, 2 series, categorySpan 50 and coorWidth 0 gives 600 / (5 * 0.5 + 0 + 8),
			// about 57.1, and each gap between categories is then about 28.6.
			double categoryWidth = gp.graphRect.Width / ((gp.category.Count + 1) * gp.categorySpan / 100D + gp.coorWidth / 200D + gp.category.Count * gp.series.Count);
			double coor3DWidth = categoryWidth * (gp.coorWidth / 200D);
			double categorySpanWidth = categoryWidth * (gp.categorySpan / 100D);
			
			double yGap;
			// The width is rebuilt from the same parts and truncated to an int, so it can be a
			// pixel short; the leftover is split evenly on both sides.
			int genWidth = (int) ((gp.category.Count + 1) * categorySpanWidth + coor3DWidth + gp.category.Count * gp.series.Count * categoryWidth);
			
			gp.graphRect.X += (gp.graphRect.Width - genWidth) / 2;
			gp.graphRect.Width = genWidth;
			
			// The height left after the depth is split equally among tickNum tick intervals.
			yGap = (gp.graphRect.Height - coor3DWidth) / gp.tickNum;
			
			// The height is rebuilt from yGap and recentred the same way as the width.
			genWidth = (int) (yGap * gp.tickNum + coor3DWidth);
			gp.graphRect.Y += (gp.graphRect.Height - genWidth) / 2;
			gp.graphRect.Height = genWidth;
			
			System.Drawing.Rectangle tmpRect = gp.graphRect;
			gp.gRect1 = new System.Drawing.Rectangle(tmpRect.Location, tmpRect.Size);
			System.Drawing.Rectangle tmpRect_2 = gp.graphRect;
			gp.gRect2 = new System.Drawing.Rectangle(tmpRect_2.Location, tmpRect_2.Size);
			// The front face moves down by the depth and the back face moves right by it, and both
			// shrink by the depth, which gives the offset 3D frame.
			gp.gRect1.Y += (int) coor3DWidth;
			gp.gRect1.Width -= (int) coor3DWidth;
			gp.gRect1.Height -= (int) coor3DWidth;
			gp.gRect2.X += (int) coor3DWidth;
			gp.gRect2.Width -= (int) coor3DWidth;
			gp.gRect2.Height -= (int) coor3DWidth;
			
			StatisticGraph.drawGraphRect(gp);
			
			// The loop runs tickNum + 1 times, so coorValue must hold tickNum + 1 values, bottom
			// to top.
			for (int i = 0; i <= (int) gp.tickNum; i++)
			{
				StatisticGraph.drawGridLine(gp, yGap, i);
				
				// At the bottom tick, a parallelogram of depth coor3DWidth is filled along the
				// floor of the chart.
				if (i == 0)
				{
					int[] px = new int[] {gp.gRect1.X, 
					(int) (gp.gRect1.X + coor3DWidth), 
					(int) (gp.gRect1.X + coor3DWidth + gp.gRect2.Width), 
					gp.gRect1.X + gp.gRect1.Width};
					int[] py = new int[] {(int) (gp.gRect1.Y + gp.gRect1.Height - i * yGap), 
					(int) (gp.gRect1.Y + gp.gRect1.Height - i * yGap - coor3DWidth), 
					(int) (gp.gRect1.Y + gp.gRect1.Height - i * yGap - coor3DWidth), 
					(int) (gp.gRect1.Y + gp.gRect1.Height - i * yGap)};
					
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
					gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(px, py, 4));
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(px, py, 4));
				}
				
				// Tick values must be boxed numbers, or this cast throws.
				object maxV = (System.ValueType) gp.coorValue[i];
				System.String valueX = maxV.ToString();
				// dataMarkFormat is used as a custom numeric format; otherwise one decimal is
				// shown, so 12.345 becomes 12.3. If formatting fails, the plain ToString text
				// stays.
				try
				{
					if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
						valueX = System.String.Format("{0:"+gp.dataMarkFormat+"}", System.Convert.ToDouble(maxV));
					else
						valueX = System.String.Format("{0:#0.0}", System.Convert.ToDouble(maxV));
				}
				catch
				{}

				int ix = (int) (gp.gRect1.X -  DrawBase_Fields.TR.Width - gp.tickLen);
				int iy = (int) (gp.gRect1.Y + gp.gRect1.Height - i * yGap + DrawBase_Fields.TR.Height / 2);
				gp.GFV_YLABEL.outTextY(ix, iy+10, valueX);
				
				//寻找零轴线的位置
				if (System.Convert.ToDouble(maxV) == gp.baseValue + gp.minValue)
				{
					gp.valueBaseLine = (int) (gp.gRect1.Y + gp.gRect1.Height - i * yGap);
				}
			}
			StatisticGraph.drawWarnLine(gp);
			
			// p1 holds each series' point from the previous category and starts as default points;
			// p2 holds the current category's points.
			System.Drawing.Point[] p1 = new System.Drawing.Point[gp.series.Count];
			System.Drawing.Point[] p2 = new System.Drawing.Point[gp.series.Count];
			
			for (int i1 = 0; i1 < gp.category.Count; i1++)
			{
				int x;
				bool mark;

				// x is the centre of category i1's block of series slots, measured from gRect1.X.
				// In the example above, category 0 gives 28.6 + 0 + 57.1, which truncates to 85.
				x = (int) ((i1 + 1) * categorySpanWidth + i1 * categoryWidth * gp.series.Count + categoryWidth * gp.series.Count / 2);
				// Only every (graphXInterval + 1)-th category gets a tick mark, a value label and
				// point boxes. Lines are still drawn for every category.
				mark = (i1 % (gp.graphXInterval + 1) == 0);
				
				if (mark)
				{
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + x, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + x, gp.gRect1.Y + gp.gRect1.Height + gp.tickLen);
				}
				
				System.String value_Renamed = gp.category[i1].ToString().Trim();
				int ix = (int) (gp.gRect1.X + x - DrawBase_Fields.TR.Width / 2);
				int iy = (int) (gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height);
				gp.GFV_XLABEL.outText(ix-15, iy+20, value_Renamed, mark);
				
				// graphData maps each category to a GraphDataSource that maps series to values.
				GraphDataSource gfData = (GraphDataSource) gp.graphData.get_Renamed(gp.category[i1]);
				
				for (int j = 0; j < gp.series.Count; j++)
				{
					int value;
					
					object serie = gp.series[j];
					
					
					object tV = "";
					
					// A null series or an invalid value leaves an empty point and a value of 0.
					if (serie == null)
					{
						value = 0;
						p2[j] = System.Drawing.Point.Empty;
					}
					else
					{
						tV = gfData.get_Renamed(serie);
						if (!GraphParam.isValid(tV))
						{
							p2[j] = System.Drawing.Point.Empty;
							tV = 0D;
							value = 0;
						}
						else
						{
							System.ValueType g = (System.ValueType) tV;
							double vGraph = System.Convert.ToDouble(g) - gp.baseValue;
							
							// The value becomes a height in pixels above the baseline. For
							// example, yGap 40 with tickNum 5 gives 200 pixels; then v 50, min 0,
							// max 100 and coorScale 1 give 100 pixels.
							value = (int) (yGap * gp.tickNum * (vGraph - gp.minValue) / (gp.maxValue * gp.coorScale));
							
							// This is the same category centre as x, but with gRect1.X included,
							// so the point is an absolute coordinate.
							double dx = gp.gRect1.X + (i1 + 1) * categorySpanWidth + (2 * i1 + 1) * gp.series.Count * categoryWidth / 2;
							p2[j] = new System.Drawing.Point((int) dx, gp.valueBaseLine - value);
						}
					}
					
					// 写属性值  数值正负都写
					System.Drawing.Point tmpP2 = p2[j];
					// Value text is drawn just above the point, and only when the point exists,
					// the value is valid and the category is marked.
					if ((!p2[j].IsEmpty) && gp.dispValueOntop && GraphParam.isValid(tV) && mark)
					{
						tV = gp.getFormattedValue(tV);
						ix = (int) tmpP2.X;
						iy = (int) tmpP2.Y;
						gp.GFV_VALUE.outText(ix, iy-DrawBase_Fields.VALUE_RADIUS, tV.ToString());
					}
					
					// 线上点标志
					if ((!p2[j].IsEmpty) && gp.coorWidth == 0 && gp.drawLineRect && mark)
					{
						SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
						gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), p2[j].X - DrawBase_Fields.VALUE_RADIUS, p2[j].Y - DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS);
						gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), tmpP2.X - DrawBase_Fields.VALUE_RADIUS, tmpP2.Y - DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS);
						
						
						// Without series, colours cycle by category index; with series, they cycle
						// by series index. Both wrap modulo the length of seriesColor.
						if (!gp.hasSeries)
						{
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[i1 % gp.seriesColor.Length]);
						}
						else
						{
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
						}

						gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), p2[j].X - DrawBase_Fields.VALUE_RADIUS, p2[j].Y - DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS);
                        gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), tmpP2.X - DrawBase_Fields.VALUE_RADIUS, tmpP2.Y - DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS);
					}
					else
					{
						if (!gp.hasSeries)
						{
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[i1 % gp.seriesColor.Length]);
						}
						else
						{
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
						}
					}
					// drawLine receives both points by ref. p1 then takes the point as drawLine
					// left it, so the next category's segment starts there, and p2 gets back the
					// copy taken before the call.
					gp.drawLine(ref p1[j], ref p2[j]);
					p1[j] = p2[j];
					p2[j] = tmpP2;
				}
			}
			
			// The baseline is drawn last, across the front face and then diagonally back along the
			// depth, so no data line covers it.
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.valueBaseLine, gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine, (int) (gp.gRect1.X + gp.gRect1.Width + coor3DWidth), (int) (gp.valueBaseLine - coor3DWidth));
		}
	} // end of DrawLine
}
