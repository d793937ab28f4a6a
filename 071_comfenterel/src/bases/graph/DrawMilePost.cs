/*
 * Draws a milestone chart: a time axis from startTime to endTime in units set by timeScale, with
 * one row per series. For each item it plots a square at its begin time and a smaller circle at
 * its end time. drawGraph flattens the chart and calls createCoorValue to fill coorValue and
 * tickNum. It then lets StatisticGraph place the legend, title and labels, and lays out time slots
 * of width offset and rows of height rowheight. StatisticGraph.calcDateX turns each item's begin
 * and end text into x positions from offset.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Text;

namespace com.fenterel.bases.graph
{
	
	/// <summary>
	/// <p> 描述: 绘制里程碑图</p>
	/// </summary>
	public class DrawMilePost : DrawBase
	{
		
		internal GraphParam gp;
		
		public DrawMilePost(GraphParam graphParam)
		{
			gp = graphParam;
		}
		
		public virtual void  drawGraph(StringBuilder sb, System.String link, System.String target)
		{
			// No depth and a zero base value.
			gp.coorWidth = 0;
			gp.baseValue = 0.0;
			gp.initGraphInset();
			createCoorValue(gp);
			StatisticGraph.drawLegend(sb, link, target, gp);
			StatisticGraph.drawTitle(gp);
			StatisticGraph.drawLabel(gp);
			StatisticGraph.keepGraphSpace(gp);
			gp.adjustCoorInset();
			gp.graphRect = new Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
			if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
				return ;
			// Rows are spaced evenly, with one spare row, and the int height is divided before
			// conversion. Height 400 and 3 series give rowheight 100, with rows 100, 200 and 300
			// px above the bottom.
			double rowheight = (gp.graphRect.Height / (gp.series.Count + 1));
			// An empty range or unknown timeScale yields no slots; stopping here keeps offset from
			// dividing by zero.
			if (gp.coorValue.Count == 0)
				return ;
			// Integer division, so each slot's width is truncated.
			double offset = (gp.graphRect.Width / gp.coorValue.Count);
			int x;
			int y;
			gp.gRect1 = new Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			gp.gRect2 = new Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			
			StatisticGraph.drawGraphRect(gp);
			// Each label is centred on its slot's left edge, i * offset; the bottom axis line is
			// redrawn on every pass.
			for (int i = 0; i < gp.tickNum; i++)
			{
				StatisticGraph.drawGridLineV(gp, offset, i);
				System.String str = (gp.coorValue[i]).ToString();
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(str));
				x = (int)(gp.graphRect.X + i * offset - DrawBase_Fields.TR.Width / 2);
				y = gp.graphRect.Y + gp.graphRect.Height + gp.tickLen + DrawBase_Fields.TR.Height;
				bool tickShowFlag = i % (gp.graphXInterval + 1) == 0;
				gp.GFV_XLABEL.outText(x - 8, y + 18, str, tickShowFlag);
				gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.graphRect.X, gp.graphRect.Y + gp.graphRect.Height, gp.graphRect.X + gp.graphRect.Width, gp.graphRect.Y + gp.graphRect.Height);
			}
			
			// Series are counted from 1, so the first series lands on the lowest row.
			for (int i = 1; i <= gp.series.Count; i++)
			{
				System.String str = gp.series[i - 1].ToString();
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(str));
				x = gp.graphRect.X - DrawBase_Fields.TR.Width - gp.tickLen;
				y = (int)(gp.graphRect.Y + gp.graphRect.Height - i * rowheight + DrawBase_Fields.TR.Height / 2);
				gp.GFV_YLABEL.outTextY(x, y + 10, str);
				gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.graphRect.X - gp.tickLen, (int)(gp.graphRect.Y + gp.graphRect.Height - i * rowheight), gp.graphRect.X, (int)(gp.graphRect.Y + gp.graphRect.Height - i * rowheight));
				// Three parallel lists (names, begin values, end values) are read together by
				// index j.
				ArrayList[] col = (ArrayList[]) gp.graphData.get_Renamed(str);
				for (int j = 0; j < col[0].Count; j++)
				{
					System.Object name = col[0][j];
					System.Object begin = col[1][j];
					System.Object end = col[2][j];
					
					int x1 = StatisticGraph.calcDateX(gp, begin.ToString(), offset);
					int x2 = StatisticGraph.calcDateX(gp, end.ToString(), offset);
					int y_pos = (int)(gp.graphRect.Y + gp.graphRect.Height - i * rowheight);
					//计算计划点坐标
					int w = 12;
					int _x = w / 2;
					
					System.Drawing.Color l1 = gp.getColor(0);
					StatisticGraph.setPaint(gp, x1 - _x, y_pos, w - 1, w - 1, ref l1, true);
					gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), x1 - _x, y_pos, w - 1, w - 1);
					
					//计算实际点坐标
					w = w - 2;
					_x = w / 2;
					
					System.Drawing.Color l2 = gp.getColor(1);
					StatisticGraph.setPaint(gp, x2 - _x, y_pos, w - 1, w - 1, ref l2, true);
					gp.g.FillEllipse(SupportClass.GraphicsManager.manager.GetPaint(gp.g), x2 - _x, y_pos, w - 1, w - 1);
				}
			}
			
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.graphRect.X, gp.graphRect.Y, gp.graphRect.X, gp.graphRect.Y + gp.graphRect.Height);
		}
		
		/// <summary>
		/// Adds one label per time unit from startTime up to, but not including, endTime and stores
		/// the count in tickNum; timeScale 1 to 6 steps by year, month, day, hour, minute or
		/// second.
		/// </summary>
		public static void  createCoorValue(GraphParam gp)
		{
			gp.coorValue = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
			System.Globalization.GregorianCalendar calen = new System.Globalization.GregorianCalendar();
			System.Globalization.GregorianCalendar calen2 = new System.Globalization.GregorianCalendar();
			SupportClass.CalendarManager.manager.SetDateTime(calen, new System.DateTime(gp.startTime.Ticks));
			SupportClass.CalendarManager.manager.SetDateTime(calen2, new System.DateTime(gp.endTime.Ticks));
			int index = 0;
			int hour;
			DateTime current = gp.startTime;
			DateTime end = gp.endTime;
			switch (gp.timeScale)
			{
				
				case 1: 
					calen2.AddYears(end, 1);
					// Example: a range of exactly three years at scale 1 gives three year labels
					// and tickNum 3.
					while (current < end)
					{
						gp.coorValue.Insert(index, System.Convert.ToString((current.Year)) + "年");
						current = current.AddYears(1);
						index++;
					}
					break;
				
				
				case 2: 
					
					while (current < end)
					{
						gp.coorValue.Insert(index, System.Convert.ToString(current.Year) + "年" + System.Convert.ToString(current.Month) + "月");
						current = current.AddMonths(1);
						index++;
					}
					break;
				
				
				case 3: 
					
					while (current < end)
					{
						// The day scale stops after 21 labels (indices 0 to 20), however long the
						// range.
						if (index > 20)
							break;
						gp.coorValue.Insert(index, System.Convert.ToString(current.Year) + "年" + System.Convert.ToString(current.Month) + "月" + System.Convert.ToString(current.Day) + "日");
						current = current.AddDays(1);
						index++;
					}
					break;
				
				
				case 4: 
					
					while (current < end)
					{
						hour = SupportClass.CalendarManager.manager.Get(calen, 11);
						// When the value read from calen is 0, the label also carries the day.
						if (hour == 0)
						{
							gp.coorValue.Insert(index, System.Convert.ToString(current.Day) + "日" + System.Convert.ToString(current.Hour) + "时");
						}
						else
						{
							gp.coorValue.Insert(index, System.Convert.ToString(current.Hour) + "时");
						}
						current = current.AddHours(1);
						index++;
					}
					break;
				
				
				case 5: 
					
					while (current < end)
					{
						gp.coorValue.Insert(index, System.Convert.ToString(current.Hour) + "时" + System.Convert.ToString(current.Minute) + "分");
						current = current.AddMinutes(1);
						index++;
					}
					break;
				
				
				case 6: 
					
					while (current < end)
					{
						gp.coorValue.Insert(index, System.Convert.ToString(current.Hour) + "时" + System.Convert.ToString(current.Minute) + "分" + System.Convert.ToString(current.Second) + "秒");
						current = current.AddSeconds(1);
						index++;
					}
					break;
				
				// Unknown timeScale: no labels and tickNum 0, so drawGraph returns before
				// plotting.
				default: 
					break;
				
			}
			gp.tickNum = index;
		}

		/// <summary>
		/// Returns the colour at the index of the first category equal to oState; with no match the
		/// index is category.Count.
		/// </summary>
		private Color getStateColor(Object oState)
		{
			int i = 0;
			for(i = 0; i < gp.category.Count; ++i)
			{
				Object obj = gp.category[i];
				if(obj.Equals(oState))
					break;
			}
			return gp.getColor(i);
		}
	}
}
