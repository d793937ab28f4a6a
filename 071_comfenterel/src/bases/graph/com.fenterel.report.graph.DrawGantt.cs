/*
 * Draws a state-over-time chart in which each series is a horizontal row and each of its state
 * intervals becomes a band running from its begin time to its end time. drawGraph resets the
 * shared GraphParam and builds the time tick labels with createCoorValue. It then lets
 * StatisticGraph draw the legend, title and labels and reserve space before it fixes graphRect.
 * The x axis gives every tick label an equal share of the width, and the rows split the height
 * into series.Count + 1 gaps. A band's colour comes from the state's position in gp.category, and
 * states whose lowercased text contains 计划 or schedule sit above the row line while all others sit
 * below it.
 */
namespace com.fenterel.bases.graph
{
	using System.Drawing;
	using System.Drawing.Text;
	using System.Drawing.Drawing2D;
	using System.Collections;
	using System;

	using System.Globalization;

	/// <summary> 变动状态图
	/// 
	/// </summary>
	public class DrawGantt:DrawBase
	{
		//数据对象

		internal GraphParam gp;
		
		public DrawGantt(GraphParam graphParam)
		{
			// Every step of drawing reads from and writes into this one GraphParam: layout insets,
			// rectangles, tick labels and the Graphics target.
			gp = graphParam;
		}

		/// <summary> 绘图
		/// 
		/// </summary>
		public virtual void drawGraph(System.Text.StringBuilder sb, System.String link, System.String target)
		{
			
			//初始化
			gp.coorWidth = 0;
			// Zeroed before layout so that no depth or base offset left in the same GraphParam
			// shifts this chart.
			gp.baseValue = 0;
			
			// Empty data returns before anything is drawn, so sb receives no legend output.
			if (gp.EmptyData)
				return ;
			
			gp.initGraphInset();
			
			// Fills gp.coorValue and gp.tickNum, which the tick loop below indexes.
			createCoorValue(gp);
			
			//计算一些属性
			StatisticGraph.drawLegend(sb, link, target, gp); //声明对象
			
			//绘标题
			StatisticGraph.drawTitle(gp);
			
			//绘标签
			StatisticGraph.drawLabel(gp);
			
			//为刻度名称和轴值留有空间
			StatisticGraph.keepGraphSpace(gp);
			
			gp.adjustCoorInset();
			//图表空间
			gp.graphRect = new System.Drawing.Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
			// A plot area under 10 pixels in either direction is left blank.
			if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
				return ;
			
			// Height and series.Count are both int, so the division truncates to whole pixels. For
			// example, height 300 with 2 series gives 100, and the rows sit 100 and 200 pixels
			// above the bottom edge.
			double yGap = gp.graphRect.Height / (gp.series.Count + 1);
			
			// With no tick labels there is no time axis, and the width could not be shared out.
			if (gp.coorValue.Count == 0)
				return ;
			// Each tick label gets an equal slice; for example, width 600 with 12 labels gives 50
			// pixels.
			double xGap = (double) gp.graphRect.Width / gp.coorValue.Count;
			
		
		
			int[] xCoor;
			
			int[] yCoor;
			
			int x, y;
			System.Drawing.Rectangle tmpRect = gp.graphRect;
			// Both inner rectangles are plain copies of graphRect, so drawGraphRect draws a flat
			// frame with no depth offset.
			gp.gRect1 = new System.Drawing.Rectangle(tmpRect.Location, tmpRect.Size);
			System.Drawing.Rectangle tmpRect_2 = gp.graphRect;
			gp.gRect2 = new System.Drawing.Rectangle(tmpRect_2.Location, tmpRect_2.Size);
			StatisticGraph.drawGraphRect(gp);
			
			// tickNum is set by createCoorValue to the number of labels it added, so i stays
			// inside coorValue.
			for (int i = 0; i < (int) gp.tickNum; i++)
			{
				// 刻度和参考线
				StatisticGraph.drawGridLineV(gp, xGap, i);
				
				// 刻度名
				System.String tmp = gp.coorValue[i].ToString();
				// TR is a shared rectangle resized to the label's measured text before its width
				// and height are used for placement.
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(tmp));
				// The label is shifted left by its full width, so its right edge lines up with
				// tick i.
				x = (int)(gp.graphRect.X + i*xGap - DrawBase_Fields.TR.Width);
				y =	(int) (gp.graphRect.Y + gp.graphRect.Height + gp.tickLen + DrawBase_Fields.TR.Height);
				// Only every (graphXInterval + 1)-th label is marked; with interval 2, labels 0, 3
				// and 6 are marked.
				bool mark = (i % (gp.graphXInterval + 1) == 0);
				gp.GFV_XLABEL.outText(x, y+15, tmp, mark);
			}
			
			for (int i1 = 1; i1 <= gp.series.Count; i1++)
			{
				System.String tmp = gp.series[i1 - 1].ToString();
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(tmp));
				x = gp.graphRect.X - DrawBase_Fields.TR.Width - gp.tickLen;
				// Adding half the text height centres the series name on its row line.
				y = (int) (gp.graphRect.Y + gp.graphRect.Height - i1 * yGap + DrawBase_Fields.TR.Height / 2);
				gp.GFV_YLABEL.outTextY(x, y+10, tmp);

				gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.graphRect.X - gp.tickLen, (int) (gp.graphRect.Y + gp.graphRect.Height - i1 * yGap), gp.graphRect.X, (int) (gp.graphRect.Y + gp.graphRect.Height - i1 * yGap));
				
				// For each series, graphData holds three parallel lists: states, begin times and
				// end times, all at the same index.
				ArrayList[] handle = (ArrayList[])gp.graphData.get_Renamed(tmp);
				
				for (int j1 = 0; j1 < handle[0].Count; j1++)
				{
					object curState = handle[0][j1];
					object beginTime = handle[1][j1];
					object endTime = handle[2][j1];

					// calcDateX turns each time's text into a pixel x, so a band spans from ix to
					// jx.
					int ix = StatisticGraph.calcDateX(gp, beginTime.ToString(), xGap);
					int jx = StatisticGraph.calcDateX(gp, endTime.ToString(), xGap);
					int[] x1 = new int[]{ix, ix, jx, jx};
					int iy = (int) (gp.graphRect.Y + gp.graphRect.Height - i1 * yGap);
					// The band is stateH pixels tall and is split around the row line; the upper
					// half is used for plan states and the lower half for the rest.
					int m = iy - gp.stateH / 2; //状态上边框纵坐标
					int n = iy + gp.stateH / 2; //状态下边框纵坐标
					int[] fy = new int[]{iy - 1, m, m, iy - 1};
					int[] xx = new int[]{n, iy + 1, iy + 1, n};
					System.String curS = curState.ToString().ToLower();
					// The text is lowercased first, so Schedule or SCHEDULE match as well.
					if (curS.IndexOf((System.String) "计划") >= 0 || curS.IndexOf((System.String) "schedule") >= 0)
					{
						//未计划状态
						Color color1 = getStateColor(curState);
						
						//gdChange 获得数值正负转换的颜色
						StatisticGraph.setPaint(gp, x1[0], fy[1], x1[2] - x1[0], fy[0] - fy[1],ref color1,  false);
						
						gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(x1, fy, 4));
						SupportClass.GraphicsManager.manager.SetColor(gp, gp.lineColor);
						gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(x1, fy, 4));
					}
					else if (curS.IndexOf((System.String) "计划") < 0 || curS.IndexOf((System.String) "schedule") < 0)
					{
						//非计划状态
						Color color1 = getStateColor(curState);
						
						//gdChange 获得数值正负转换的颜色
						StatisticGraph.setPaint(gp, x1[0], xx[1], x1[2] - x1[0], xx[0] - xx[1], ref color1, false);
						
						gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(x1, xx, 4));
						SupportClass.GraphicsManager.manager.SetColor(gp, gp.lineColor);
						gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(x1, xx, 4));
					}
				}
			}
			
			// The left axis is drawn last so it stays visible over any band that starts at the
			// left edge.
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.graphRect.X, gp.graphRect.Y, gp.graphRect.X, gp.graphRect.Y + gp.graphRect.Height);
		}
		
		/// <summary> 生成与绘图相关参数
		/// 
		/// </summary>
		public static void  createCoorValue(GraphParam gp)
		{
			// Each loop below inserts at tickCount, which always equals the list length, so every
			// insert appends.
			gp.coorValue = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
			System.Globalization.GregorianCalendar calendar = new System.Globalization.GregorianCalendar();
			System.Globalization.GregorianCalendar toCalendar = new System.Globalization.GregorianCalendar();
			
			int tickCount = 0;
			
			int year;
			int month;
			int day;
			int hour;
			int minute;
			int second;
			
			System.DateTime timeBegin = gp.startTime;
			System.DateTime timeEnd = gp.endTime;
			
			// Scale codes 1 to 6 select years, months, days, hours, minutes or seconds. Any other
			// code adds no labels, and drawGraph then stops at its coorValue.Count check.
			switch (gp.timeScale)
			{
				
				case 1:  //以“年”统计
					toCalendar.AddYears(timeEnd, 1);
					
					// The loop steps from the start until the end is reached. A start halfway
					// through one year with an end eighteen months later gives two year labels,
					// because the third step lands past the end.
					while (timeBegin < timeEnd)
					{
						gp.coorValue.Insert(tickCount, System.Convert.ToString(timeBegin.Year) + "年");
						timeBegin = timeBegin.AddYears(1);

						tickCount++;
					} // end of while
					break;
				
				case 2:  //以“月”统计
					while (timeBegin < timeEnd)
					{
						gp.coorValue.Insert(tickCount, System.Convert.ToString(timeBegin.Year) + "年" + System.Convert.ToString(timeBegin.Month) + "月");
						timeBegin = timeBegin.AddMonths(1);
						tickCount++;
					}  // end of while
					break;
				
				case 3:  //以“日”统计
					while (timeBegin < timeEnd)
					{
						// Day labels are capped: once 21 labels exist the loop stops, even if the
						// end has not been reached.
						if (tickCount > 20)
						{
							break; //限制刻度大于20的时候
						}
						gp.coorValue.Insert(tickCount, System.Convert.ToString(timeBegin.Year) + "年" + System.Convert.ToString(timeBegin.Month) + "月" + System.Convert.ToString(timeBegin.Day) + "日");
						timeBegin = timeBegin.AddDays(1);

						tickCount++;
					}
					break;
				
				case 4:  //以“时”统计
					while (timeBegin < timeEnd)
					{
						// The field is read from a fresh calendar that does not depend on
						// timeBegin, so every hour label takes the same form. When it returns 0
						// the day is added to the label.
						year = SupportClass.CalendarManager.manager.Get(calendar, 11);
						if (year == 0)
						{
							//0表示12小时制;
							gp.coorValue.Insert(tickCount, System.Convert.ToString(timeBegin.Day) + "日" + System.Convert.ToString(timeBegin.Hour) + "时");
						}
						else
						{
							gp.coorValue.Insert(tickCount, System.Convert.ToString(timeBegin.Hour) + "时");
						}
						
						timeBegin = timeBegin.AddHours(1);

						tickCount++;
					}
					break;
				
				case 5:  //以“分”统计
					while (timeBegin < timeEnd)
					{
						gp.coorValue.Insert(tickCount, System.Convert.ToString(timeBegin.Hour) + "时" + System.Convert.ToString(timeBegin.Minute) + "分");
						timeBegin = timeBegin.AddMinutes(1);
						tickCount++;
					}
					break;
				
				case 6:  //以“秒”统计
					while (timeBegin < timeEnd)
					{
						gp.coorValue.Insert(tickCount, System.Convert.ToString(timeBegin.Hour) + "时" + System.Convert.ToString(timeBegin.Minute) + "分" + System.Convert.ToString(timeBegin.Second) + "秒");
						timeBegin = timeBegin.AddSeconds(1);
						tickCount++;
					}  // end of while
					break;
				}  // end of switch(gp.timeScale)
			// tickNum records how many labels were added and bounds the tick loop in drawGraph.
			gp.tickNum = tickCount;
		} // end of createCoorValue(GraphParam gp)
		
		//获取状态代表的Color对象
		private Color getStateColor(System.Object oState)
		{
			// 这里可以从一个颜色列表里面取色;
			int i = 0;
			// A linear search for the state among the categories, compared with Equals. An
			// unmatched state leaves i at category.Count, and that value is passed to getColor.
			for (i = 0; i < gp.category.Count; i++)
			{
				object tmp = gp.category[i];
				if (tmp.Equals(oState))
				{
					break;
				}
			}
			return gp.getColor(i);
		}
	} //end of DrawGantt
}
