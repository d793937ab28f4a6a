/*
 * Draws a pseudo-3D area chart onto the graphics held by a shared GraphParam. drawGraph first lets
 * GraphParam and StatisticGraph lay out the insets, legend, title and labels. It then fits a
 * plotting rectangle so that the category slots and tick intervals fill it exactly, and splits it
 * into two rectangles offset diagonally by the depth. The Y-axis loop draws the grid lines and
 * value labels and records valueBaseLine. The later category loop reads valueBaseLine and joins
 * each series' point in the previous category to its point in the current one with a top face and
 * a front face.
 */
using System;
using SupportClass = com.fenterel.report.SupportClass;
namespace com.fenterel.bases.graph
{
	
	/// <summary> Class used to process area chart.
	/// <BR>
	/// </summary>
	public class DrawArea:DrawBase
	{
		/// <summary>
		/// Shared parameter set: read for sizes, data and colours, and written back with graphRect,
		/// gRect1, gRect2 and valueBaseLine during drawing.
		/// </summary>
		internal GraphParam gp;
		
		/// <summary> Creates a DrawArea instance.
		/// <BR>
		/// 
		/// </summary>
		/// <param name="graphParam">GraphParam, the whole parameters used to draw area
		/// chart.
		/// </param>
		public DrawArea(GraphParam graphParam)
		{
			gp = graphParam;
		}
		
		/// <summary> Method used to draw chart.
		/// <BR>
		/// 
		/// </summary>
		/// <param name="sb">StringBuilder, receives the legend output
		/// </param>
		/// <param name="link">the link data occurred when user clicks.
		/// </param>
		/// <param name="target">the browser window occurred when user
		/// clicks.
		/// </param>
		public virtual void  drawGraph(System.Text.StringBuilder sb, System.String link, System.String target)
		{
			// Depth starts at zero before the layout calls; any value they leave outside 0..10000
			// is reset to 0 below.
			gp.coorWidth = 0;
			gp.initGraphInset();
			
			gp.createCoorValue();
			//While used to decide the topInset, leftInset, rightInset, bottomInset, and other
			//necessary value.
			StatisticGraph.drawLegend(sb, link, target, gp);
			StatisticGraph.drawTitle(gp);
			StatisticGraph.drawLabel(gp);
			StatisticGraph.keepGraphSpace(gp);
			
			gp.adjustCoorInset();
			
			// Canvas minus the four insets that the legend, title and label calls above have
			// adjusted.
			gp.graphRect = new System.Drawing.Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
			
			// Under 10 pixels in either direction nothing of the plot is drawn, though legend,
			// title and labels already are.
			if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
			{
				return ;
			}
			//Coordinates need to be set.
			if (gp.coorWidth < 0 || gp.coorWidth > 10000)
			{
				// An out-of-range depth draws the chart flat.
				gp.coorWidth = 0;
			}
			
			// Splits the width into units: (categories + 1) gaps of categorySpan percent of a
			// unit, a depth of coorWidth/200 units, and one unit per series per category. Example:
			// width 600, 4 categories, 2 series, categorySpan 100, coorWidth 0 gives 600 / (5 + 0
			// + 8) ≈ 46.15.
			double unitWidth = (double) gp.graphRect.Width / ((gp.category.Count + 1) * gp.categorySpan / 100.0 + gp.coorWidth / 200.0 + gp.category.Count * gp.series.Count);
			
			// Depth in pixels; for example coorWidth 20 makes it a tenth of a unit.
			double value_Renamed = unitWidth * (gp.coorWidth / 200.0);
			double distance = unitWidth * (gp.categorySpan / 100.0);
			// Rebuilt from the same parts and truncated to int, so it is at most graphRect.Width;
			// the leftover pixels are split evenly on both sides on the next line.
			int width = (int) ((gp.category.Count + 1) * distance + value_Renamed + gp.category.Count * gp.series.Count * unitWidth);
			
			gp.graphRect.X = gp.graphRect.X + (gp.graphRect.Width - width) / 2;
			gp.graphRect.Width = width;
			
			// The depth is kept off the height first, so tickNum whole intervals plus the depth
			// fit exactly; the truncated total is then centred vertically like the width.
			double tickInterval = (gp.graphRect.Height - value_Renamed) / gp.tickNum;
			double height = tickInterval * gp.tickNum + value_Renamed;
			width = (int) height;
			gp.graphRect.Y = gp.graphRect.Y + (gp.graphRect.Height - width) / 2;
			gp.graphRect.Height = width;
			//draw  rectangle and axises.
			int[] pointX, pointY;
			// Rectangle is a value type, so gRect1 and gRect2 start as independent copies of
			// graphRect.
			System.Drawing.Rectangle temp1 = gp.graphRect;
			gp.gRect1 = new System.Drawing.Rectangle(temp1.Location, temp1.Size);
			System.Drawing.Rectangle temp2 = gp.graphRect;
			gp.gRect2 = new System.Drawing.Rectangle(temp2.Location, temp2.Size);
			// gRect1 is moved down and gRect2 right by the depth, both shrunk by it, so they form
			// the lower-left and upper-right planes of the 3D box.
			gp.gRect1.Y = gp.gRect1.Y + (int) value_Renamed;
			gp.gRect1.Width = gp.gRect1.Width - (int) value_Renamed;
			gp.gRect1.Height = gp.gRect1.Height - (int) value_Renamed;
			gp.gRect2.X = gp.gRect2.X + (int) value_Renamed;
			gp.gRect2.Width = gp.gRect2.Width - (int) value_Renamed;
			gp.gRect2.Height = gp.gRect2.Height - (int) value_Renamed;
			StatisticGraph.drawGraphRect(gp);
			
			// Runs tickNum + 1 times, one grid line per tick including both ends, so coorValue
			// needs at least tickNum + 1 entries.
			for (int i = 0; i <= gp.tickNum; i++)
			{
				//Draw grid line and calibration rectangle.
				StatisticGraph.drawGridLine(gp, tickInterval, i);
				
				// At the bottom tick, draws the floor parallelogram (x, y), (x + d, y − d), (x + d
				// + gRect2.Width, y − d), (x + gRect1.Width, y), filled in coor3DColor and
				// outlined in coorColor.
				if (i == 0)
				{
					int[] temp_intArray = new int[4];
					temp_intArray[0] = gp.gRect1.X;
					temp_intArray[1] = (int) (gp.gRect1.X + value_Renamed);
					temp_intArray[2] = (int) (gp.gRect1.X + value_Renamed + gp.gRect2.Width);
					temp_intArray[3] = gp.gRect1.X + gp.gRect1.Width;
					pointX = temp_intArray;
					int[] temp_intArray2 = new int[4];
					temp_intArray2[0] = (int) (gp.gRect1.Y + gp.gRect1.Height - i * tickInterval);
					temp_intArray2[1] = (int) (gp.gRect1.Y + gp.gRect1.Height - i * tickInterval - value_Renamed);
					temp_intArray2[2] = (int) (gp.gRect1.Y + gp.gRect1.Height - i * tickInterval - value_Renamed);
					temp_intArray2[3] = (int) (gp.gRect1.Y + gp.gRect1.Height - i * tickInterval);
					pointY = temp_intArray2;
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
					gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(pointX, pointY, 4));
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(pointX, pointY, 4));
				}
				
				// Tick values are boxed numbers; a non-blank dataMarkFormat is used as the numeric
				// format, otherwise one decimal, e.g. 12.345 becomes "12.3". If formatting throws,
				// the plain ToString text stays.
				System.ValueType obj = (System.ValueType) gp.coorValue[i];
				System.String strValue = obj.ToString();
				try
				{
					if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
					{
						strValue = System.String.Format("{0:" + gp.dataMarkFormat + "}", System.Convert.ToDouble(obj));
					}
					else
					{
						strValue = System.String.Format("{0:#0.0}", System.Convert.ToDouble(obj));
					}
				}
				catch (Exception exc)
				{
				}
				// TR is resized to the label text so the label ends tickLen left of gRect1 and is
				// offset by half its height around the grid line.
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(strValue));
				int axisX = gp.gRect1.X - DrawBase_Fields.TR.Width - gp.tickLen;
				int axisY = (int) (gp.gRect1.Y + gp.gRect1.Height - i * tickInterval + DrawBase_Fields.TR.Height / 2);
				gp.GFV_YLABEL.outTextY(axisX, axisY, strValue);
				// Exact double comparison: the tick equal to baseValue + minValue becomes
				// valueBaseLine and gets a parallelogram like the floor one; with no exact match,
				// valueBaseLine keeps whatever value gp already held.
				if (System.Convert.ToDouble(obj) == gp.baseValue + gp.minValue)
				{
					gp.valueBaseLine = (int) (gp.gRect1.Y + gp.gRect1.Height - i * tickInterval);
					//Draw cube.
					int[] temp_intArray3 = new int[4];
					temp_intArray3[0] = gp.gRect1.X;
					temp_intArray3[1] = (int) (gp.gRect1.X + value_Renamed);
					temp_intArray3[2] = (int) (gp.gRect1.X + value_Renamed + gp.gRect2.Width);
					temp_intArray3[3] = gp.gRect1.X + gp.gRect1.Width;
					pointX = temp_intArray3;
					int[] temp_intArray4 = new int[4];
					temp_intArray4[0] = (int) (gp.gRect1.Y + gp.gRect1.Height - i * tickInterval);
					temp_intArray4[1] = (int) (gp.gRect1.Y + gp.gRect1.Height - i * tickInterval - value_Renamed);
					temp_intArray4[2] = (int) (gp.gRect1.Y + gp.gRect1.Height - i * tickInterval - value_Renamed);
					temp_intArray4[3] = (int) (gp.gRect1.Y + gp.gRect1.Height - i * tickInterval);
					pointY = temp_intArray4;
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
					gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(pointX, pointY, 4));
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(pointX, pointY, 4));
				}
			}
			//Draw warning line.
			StatisticGraph.drawWarnLine(gp);
			
			//Draw area and title named with category.
			System.Drawing.Point[] topPoints = new System.Drawing.Point[gp.series.Count];
			System.Drawing.Point[] bottomPoints = new System.Drawing.Point[gp.series.Count];
			
			for (int i = 0; i < gp.category.Count; i++)
			{
				// Centre of category i's group relative to gRect1.X: i + 1 gaps, i full groups,
				// half a group. Example with distance 46, unitWidth 46, 2 series, i = 0: 46 + 0 +
				// 46 = 92.
				int hPosition = (int) ((i + 1) * distance + i * unitWidth * gp.series.Count + unitWidth * gp.series.Count / 2);
				// Ticks, and the flag passed to outText, apply only to every (graphXInterval +
				// 1)-th category; interval 2 gives categories 0, 3, 6.
				bool isDrawLine = i % (gp.graphXInterval + 1) == 0;
				if (isDrawLine)
				{
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + hPosition, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + hPosition, gp.gRect1.Y + gp.gRect1.Height + gp.tickLen);
				}
				System.String titleStr = gp.category[i].ToString().Trim();
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(titleStr));
				int w;
				
				int h;
				w = gp.gRect1.X + hPosition - DrawBase_Fields.TR.Width / 2;
				h = gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height;
				// The label is placed 5 pixels left of and 20 pixels below its computed corner.
				gp.GFV_XLABEL.outText(w - 5, h + 20, titleStr, isDrawLine);
				// Per-category lookup of the values keyed by series object.
				GraphDataSource dataSource = (GraphDataSource) gp.graphData.get_Renamed(gp.category[i]);
				for (int j = 0; j < gp.series.Count; j++)
				{
					int y2;
					System.Object tempo = gp.series[j];
					// A null series or a missing or blank value plots at height 0, on
					// valueBaseLine.
					if (tempo == null)
						//遇到NULL的情况下等于0
						y2 = 0;
					else
					{
						System.Object temp = dataSource.get_Renamed(tempo);
						if (temp == null || temp.ToString().Trim().Length == 0)
							y2 = 0;
						else
						{
							System.ValueType item = (System.ValueType) temp;
							double dataValue;
							dataValue = System.Convert.ToDouble(item) - gp.baseValue;
							// Pixel height = full axis height × (value − baseValue − minValue) /
							// (maxValue × coorScale). Example: tickInterval 50, tickNum 5, value
							// 60, base 0, min 0, max 100, scale 1 gives 250 × 60 / 100 = 150.
							y2 = (int) (tickInterval * gp.tickNum * (dataValue - gp.minValue) / (gp.maxValue * gp.coorScale));
						}
					}
					// Same x as gRect1.X + hPosition, since (2i + 1) × series × unit / 2 equals i
					// × series × unit plus half a group.
					double temp2 = gp.gRect1.X + (i + 1) * distance + (2 * i + 1) * gp.series.Count * unitWidth / 2;
					//Contains top, right points to draw area.
					System.Drawing.Point in_Renamed = new System.Drawing.Point((int) temp2, gp.valueBaseLine - y2);
					// Back point, shifted right and up by the depth from the front point.
					System.Drawing.Point out_Renamed = new System.Drawing.Point((int) (temp2 + value_Renamed), (int) (gp.valueBaseLine - y2 - value_Renamed));
					// The first category only records its points; each later one draws the segment
					// back to the previous category.
					if (i > 0)
					{
						// Top face: previous front, previous back, current back, current front.
						// Filled in the series colour, and outlined in coorColor only when there
						// is depth; otherwise the outline matches the fill.
						int[] temp_intArray5 = new[]{topPoints[j].X, bottomPoints[j].X, out_Renamed.X, in_Renamed.X};
						pointX = temp_intArray5;
						int[] temp_intArray6 = new[]{topPoints[j].Y, bottomPoints[j].Y, out_Renamed.Y, in_Renamed.Y};
						pointY = temp_intArray6;
						SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
						gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(pointX, pointY, 4));
						if (gp.coorWidth != 0)
						{
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
						}
						else
						{
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
						}
						gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(pointX, pointY, 4));
						// Front face runs from the previous front point down to valueBaseLine,
						// across, and up to the current point; values below the base give negative
						// heights, so the face hangs below the line.
						int[] temp_intArray7 = new[]{topPoints[j].X, topPoints[j].X, in_Renamed.X, in_Renamed.X};
						int[] xArr = temp_intArray7;
						int[] temp_intArray8 = new[]{topPoints[j].Y, gp.valueBaseLine, gp.valueBaseLine, in_Renamed.Y};
						int[] yArr = temp_intArray8;
						SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
						gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xArr, yArr, 4));
						if (gp.coorWidth != 0)
						{
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
						}
						else
						{
							SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
						}
						// With units of 3 pixels or less the front-face outline is skipped, so
						// dense charts show only fills.
						if (unitWidth > 3)
						{ //解决大数据量下显示不正确的问题
							gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xArr, yArr, 4));
						}
					}
					// Stored after drawing so the next category connects to this one.
					topPoints[j] = in_Renamed;
					bottomPoints[j] = out_Renamed;
				}
			}
			// Baseline and its depth diagonal at the right end are drawn last, over the filled
			// areas.
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.valueBaseLine, gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine, (int) (gp.gRect1.X + gp.gRect1.Width + value_Renamed), (int) (gp.valueBaseLine - value_Renamed));
		}
	}
}
