/*
 * Renders a multi-series trend chart of time-keyed samples onto the graphics object held in
 * GraphParam. drawGraph first lets GraphParam and StatisticGraph lay out insets, axis values,
 * legend, title and axis labels. It then fits the plot rectangle so sample spacing and tick
 * spacing divide it evenly, and draws the Y grid with labels and 3D base bands. Last, it walks the
 * samples left to right, drawing X ticks and joining each series' points through gp.drawLine.
 * Every step reads and writes shared fields on gp (graphRect, gRect1, gRect2, valueBaseLine), so
 * the order matters: valueBaseLine is assigned in the Y-grid loop, and the point plotting reads it
 * afterwards.
 */
using System;
using System.Drawing;
using System.Text;

namespace com.fenterel.bases.graph
{
	public class TimeTrend:DrawBase
	{
		/// <summary>
		/// Holds all layout and drawing state; drawGraph mutates its rectangles and valueBaseLine
		/// while it draws.
		/// </summary>
		internal GraphParam gp;
		public TimeTrend(GraphParam graphParam)
		{
			gp = graphParam;
		}
		public virtual void  drawGraph(System.Text.StringBuilder sb, String link, String target)
		{
			
			// The 3D depth starts at zero before the insets and axis values are computed; a later
			// check resets any value outside 0..10000 back to zero.
			gp.coorWidth = 0;
			gp.initGraphInset();
			gp.createCoorValue();
			
			//画图例矩形框
			StatisticGraph.drawLegend(sb, link, target, gp);
			//显示大标题
			StatisticGraph.drawTitle(gp);
			//画XY轴标记
			StatisticGraph.drawLabel(gp);
			
			StatisticGraph.keepGraphSpace(gp);
			
			double incr, step, lop;
			int xx, yy;
			Point[] ptPrevs, ptCurrs;
			String foramtTime = "yyyy-MM-dd HH:mm:ss";
			// The first TIME_RANGE_LABEL entry picks the X label format: 1 to 3 give days, 4 gives
			// hours and 5 gives minutes. Any other number keeps the full seconds format, and a
			// non-numeric entry makes Int32.Parse throw.
			if (gp.timeRange != null && gp.timeRange[GraphParam.TIME_RANGE_LABEL].Count > 0)
			{
				switch (Int32.Parse(gp.timeRange[GraphParam.TIME_RANGE_LABEL][0].ToString()))
				{
					
					case 1 : 
					case 2 : 
					case 3 : 
						 // 天
						foramtTime = "yyyy-MM-dd";
						break;
					
					case 4 : 
						 // 小时
						foramtTime = "yyyy-MM-dd HH";
						break;
					
					case 5 : 
						 //分钟
						foramtTime = "yyyy-MM-dd HH:mm";
						break;
					
				}
			}
			
			gp.adjustCoorInset();
			gp.graphRect = new Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
			// A plot area under 10 pixels in either direction stops the drawing here, after the
			// legend, title and axis labels are already drawn.
			if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
			{
				return ;
			}
			if (gp.coorWidth < 0 || gp.coorWidth > 10000)
			{
				gp.coorWidth = 0;
			}
			
			
			//X横坐标默认横轴每个刻度间距
			step = gp.graphRect.Width * 1.00 / (gp.sampling.Count + 1);
			//Y深度坐标及Y远景坐标
			lop = gp.coorWidth;
			//重新计算主体图区宽高
			xx = (int) ((gp.sampling.Count + 1) * step);
			// Rebuilding the width from step and the height from incr drops any fractional
			// remainder. Half the lost pixels then shift the rectangle so it stays centred.
			gp.graphRect.X += (gp.graphRect.Width - xx) / 2;
			gp.graphRect.Width = xx;
			incr = (gp.graphRect.Height - lop) / gp.tickNum;
			yy = (int) (incr * gp.tickNum + lop);
			gp.graphRect.Y += (gp.graphRect.Height - yy) / 2;
			gp.graphRect.Height = yy;
			// gRect1 is the front face, moved down by the depth lop, and gRect2 the back face,
			// moved right by lop; both shrink by lop. Example: graphRect (50,20,400,300) with lop
			// 5 gives gRect1 (50,25,395,295) and gRect2 (55,20,395,295).
			gp.gRect1 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			gp.gRect2 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			gp.gRect1.Y += (int) lop;
			gp.gRect1.Width -= (int) lop;
			gp.gRect1.Height -= (int) lop;
			gp.gRect2.X += (int) lop;
			gp.gRect2.Width -= (int) lop;
			gp.gRect2.Height -= (int) lop;
			
			
			StatisticGraph.drawGraphRect(gp);
			
			//画Y轴网格和刻度标识
			for (int i = 0; i <= gp.tickNum; i++)
			{
				// Draws tickNum+1 grid lines, with i = 0 at the bottom edge of the front face.
				StatisticGraph.drawGridLine(gp, incr, i);
				// At the bottom line, a parallelogram from the front bottom edge, raised and
				// shifted by lop, is filled and outlined as the 3D floor.
				if (i == 0)
				{
					int[] tmpVarX = new int[]{gp.gRect1.X, (int) (gp.gRect1.X + lop), (int) (gp.gRect1.X + lop + gp.gRect2.Width), gp.gRect1.X + gp.gRect1.Width};
					int[] tmp5X = tmpVarX;
					int[] tmpVarY = new int[]{(int) (gp.gRect1.Y + gp.gRect1.Height - i * incr), (int) (gp.gRect1.Y + gp.gRect1.Height - i * incr - lop), (int) (gp.gRect1.Y + gp.gRect1.Height - i * incr - lop), (int) (gp.gRect1.Y + gp.gRect1.Height - i * incr)};
					int[] tmp5Y = tmpVarY;
					SupportClass.GraphicsManager.manager.SetColor(gp.g,gp.coor3DColor);
					gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(tmp5X, tmp5Y, 4));
					SupportClass.GraphicsManager.manager.SetColor(gp.g,gp.coorColor);
					gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(tmp5X, tmp5Y, 4));
				}
				
				// coorValue is indexed from 0 to tickNum, so it needs at least tickNum+1 entries,
				// and each must be a value type.
				ValueType dtemp = (ValueType) gp.coorValue[i];
				String yLabel = dtemp.ToString();
				// dataMarkFormat is used when set, otherwise "#.0", which prints zero as ".0". If
				// formatting throws, the label stays the plain ToString text.
				try
				{
					if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
					{
						yLabel = System.String.Format("{0:" + gp.dataMarkFormat + "}", Convert.ToDouble(dtemp));
					}
					else
					{
						yLabel = System.String.Format("{0:#.0}", Convert.ToDouble(dtemp));
					}
				}
				catch
				{
				}
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(yLabel));//GFVY一定不为空
				// Right-aligns the label against the tick: its x is the front face's left edge
				// minus the text width minus tickLen, and y adds half the text height.
				xx = gp.gRect1.X - DrawBase_Fields.TR.Width - gp.tickLen;
				yy = (int) (gp.gRect1.Y + gp.gRect1.Height - i * incr + DrawBase_Fields.TR.Height / 2);
				gp.GFV_YLABEL.outTextY(xx, yy, yLabel);
				
				//baseLine
				if (Convert.ToDouble(dtemp) == gp.baseValue + gp.minValue)
				{
					// The tick whose value exactly equals baseValue + minValue becomes
					// valueBaseLine, the pixel row that plotted points are measured up from. A
					// second base band is drawn there.
					gp.valueBaseLine = (int) (gp.gRect1.Y + gp.gRect1.Height - i * incr);
					int[] tmpVarX1 = new int[]{gp.gRect1.X, (int) (gp.gRect1.X + lop), (int) (gp.gRect1.X + lop + gp.gRect2.Width), gp.gRect1.X + gp.gRect1.Width};
					int[] tmp12X = tmpVarX1;
					int[] tmpVarY1 = new int[]{(int) (gp.gRect1.Y + gp.gRect1.Height - i * incr), (int) (gp.gRect1.Y + gp.gRect1.Height - i * incr - lop), (int) (gp.gRect1.Y + gp.gRect1.Height - i * incr - lop), (int) (gp.gRect1.Y + gp.gRect1.Height - i * incr)};
					int[] tmp12Y = tmpVarY1;
					SupportClass.GraphicsManager.manager.SetColor(gp.g,gp.coor3DColor);
					gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(tmp12X, tmp12Y, 4));
					SupportClass.GraphicsManager.manager.SetColor(gp.g,gp.coorColor);
					gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(tmp12X, tmp12Y, 4));
				}
			}
			
			// Warning lines go in after the grid and before the series, so the series lines draw
			// over them.
			StatisticGraph.drawWarnLine(gp);
			
			//每条线最后一次绘制的位置,
			ptPrevs = new Point[gp.series.Count];
			// 用于画点
			ptCurrs = new Point[gp.series.Count];
			
			// Sample i sits at x = gRect1.X + (i+1)*step; with step 100, the first sample falls
			// 100 pixels right of the front face.
			for (int i = 0; i < gp.sampling.Count; i++)
			{
				Object tempObj = gp.sampling[i];
				String mLabel;
				xx = (int) ((i + 1) * step);
				//x坐标轴
				SupportClass.GraphicsManager.manager.SetColor(gp.g,gp.coorColor);
				// Only samples found in category get a tick and label. The label parses the sample
				// as a DateTime and reformats it, so a non-date sample throws here, and the text
				// is drawn 10 pixels left and 20 pixels below the computed spot.
				if (gp.category.Contains(tempObj))
				{
					mLabel = tempObj.ToString();
					mLabel = System.String.Format("{0:" + foramtTime + "}", DateTime.Parse(tempObj.ToString()));
					gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + xx, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + xx, gp.gRect1.Y + gp.gRect1.Height + gp.tickLen);
                    SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(mLabel));
					xx = gp.gRect1.X + xx - DrawBase_Fields.TR.Width / 2;
					yy = gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height;
					gp.GFV_XLABEL.outText(xx-10, yy + 20, mLabel);
				}
				
				GraphDataSource row = (GraphDataSource) gp.graphData.get_Renamed(tempObj);
				Object key = gp.graphData.getKey(1);
				// A sample with no data row is skipped, so ptPrevs keeps each series' last drawn
				// point.
				if (row == null)
				{
					continue;
				}
				for (int j = 0; j < gp.series.Count; j++)
				{
					double value_Renamed;
					int p = 0;
					Object col = gp.series[j];
					Point pt;
					// A missing series column, or a null or blank value, becomes Point.Empty,
					// which is still passed to gp.drawLine and stored as the previous point.
					if (col == null)
					{
						pt = Point.Empty;
						p = 0;
					}
					else
					{
						Object valobj = row.get_Renamed(col);
						if (valobj == null || valobj.ToString().Trim().Length == 0)
						{
							p = 0;
							pt = Point.Empty;
						}
						else
						{
							ValueType valueObj = (System.ValueType) valobj;
							value_Renamed = System.Convert.ToDouble((System.ValueType) valueObj) - gp.baseValue;
							// Height above the base line: (value - baseValue - minValue) scaled by
							// the full grid height over maxValue*coorScale. Example: incr 75 and
							// tickNum 4 (300 px), value 60, base 0, min 0, max 100, coorScale 1.2
							// give p = 300*60/120 = 150.
							p = (int) (incr * gp.tickNum * (value_Renamed - gp.minValue) / (gp.maxValue * gp.coorScale));
							double d2 = gp.gRect1.X + (i + 1) * step;
							pt = new Point((int) d2, gp.valueBaseLine - p);
						}
					}
					
					Point ptDot = pt;
					// Resets to a 1-pixel pen, then colours series j by cycling through
					// seriesColor with j modulo its length.
					SupportClass.GraphicsManager.manager.SetPen(gp.g, new Pen(Brushes.Black, 1));
					SupportClass.GraphicsManager.manager.SetColor(gp.g,gp.seriesColor[j % gp.seriesColor.Length]);
					// Joins the previous point to this one; pt then becomes the previous point for
					// series j.
					gp.drawLine(ref ptPrevs[j], ref pt);
					ptPrevs[j] = pt;
					ptCurrs[j] = ptDot;
					
					
				}
			}
			
			// After the series, the base line is redrawn across the front face. A short diagonal
			// then runs from its right end up and right by lop to meet the back face.
			SupportClass.GraphicsManager.manager.SetColor(gp.g,gp.coorColor);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.valueBaseLine, gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine);
			//画Y轴的箭头
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine, (int) (gp.gRect1.X + gp.gRect1.Width + lop), (int) (gp.valueBaseLine - lop));
		}
	}
}
