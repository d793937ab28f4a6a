/*
 * Draws a radar chart onto the graphics held by a GraphParam. It lays out the legend, title and
 * labels through StatisticGraph, fits a centred square plot area, and draws the outer circle, an
 * optional background fill, one spoke per category and tick values up the vertical axis. It then
 * plots each series by joining its points category by category, closing back to the first point.
 * All state, including insets, graphRect, gRect2 and baseValue, is read from and written back to
 * the shared GraphParam, so category, series, graphData, coorValue and tickNum must be filled
 * before drawGraph runs.
 */
namespace com.fenterel.bases.graph
{
	using System;
	using System.Text;
	
	public class DrawRadar : DrawBase
	{
		/// <summary>
		/// Shared parameters; drawGraph changes its insets, graphRect, gRect2 and baseValue in
		/// place.
		/// </summary>
		internal GraphParam gp;
		
		public DrawRadar(GraphParam graphParam)
		{
			gp = graphParam;
		}
		
		//radar graph
		virtual public void  drawGraph(System.Text.StringBuilder sb, System.String link, System.String target)
		{
			double r;
			// Insets and coordinate values are set up before the legend, title and labels are laid
			// out, and the insets read below come from these calls.
			gp.initGraphInset();
			gp.createCoorValue();
			StatisticGraph.drawLegend(sb, link, target, gp);
			StatisticGraph.drawTitle(gp);
			StatisticGraph.drawLabel(gp);
			StatisticGraph.keepGraphSpace(gp);
			
			int rectSize;
			int width = gp.graphWidth - gp.leftInset - gp.rightInset;
			int height = gp.graphHeight - gp.topInset - gp.bottomInset;
			// Makes the plot square: the shorter side sets rectSize, and the longer side's inset
			// grows by half the surplus to centre it. For example, width 300 and height 200 give
			// rectSize 200 and leftInset plus 50.
			if (width < height)
			{
				rectSize = width;
				gp.topInset = gp.topInset + (height - width) / 2;
			}
			else
			{
				rectSize = height;
				gp.leftInset = gp.leftInset + (width - height) / 2;
			}
			gp.graphRect = new System.Drawing.Rectangle(gp.leftInset, gp.topInset, rectSize, rectSize);
			// rectSize / 2 is integer division, so a size of 201 gives a radius of 100.
			r = rectSize / 2;
			double baseX = gp.leftInset + r;
			double baseY = gp.topInset + r;
			double x, y, xx, yy;
			// A plot under 10 pixels stops here, after the legend, title and labels are already
			// drawn.
			if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
			{
				return ;
			}

			//drawGraph graph area
			System.Drawing.Rectangle rect = gp.graphRect;
			gp.gRect2 = new System.Drawing.Rectangle(rect.Location, rect.Size);
			System.Drawing.Drawing2D.GraphicsPath arc = null;
			
			double lineWidth = 2.5;
			
			//draw large Circle
			SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, (float)lineWidth));
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			// Create an arc. The angles are measured in degrees clockwise
			// from the positive X axis
			arc = SupportClass.Arc2DSupport.CreateArc2D((float) (baseX - r), (float) (baseY - r), (float) (2 * r), (float) (2 * r), 0, 360, 1);
			
			// Draw the arc
			gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), arc);
			
			// Pulls the radius in by half the pen width so the fill and the data sit inside the
			// circle's stroke.
			r -= lineWidth / 2;
			if (!gp.graphBackColor.IsEmpty)
			{
				SupportClass.GraphicsManager.manager.SetColor(gp, gp.graphBackColor);
				arc = SupportClass.Arc2DSupport.CreateArc2D((float) (baseX - r + 0.8), (float) (baseY - r + 0.8), (float) (2 * r), (float) (2 * r), 0, 360, 1);
				gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), arc);
			}
			int lineNum = gp.category.Count;
			// Spokes are spread evenly from 90 degrees. With 4 categories, baseAngle is 90 and the
			// spokes fall at 90, 180, 270 and 360. Because y is subtracted below, 90 points
			// straight up on screen.
			double baseAngle = 360.0f / lineNum;
			//draw lines and their label
			for (int i = 0; i < gp.category.Count; i++)
			{
				System.String s = gp.category[i].ToString();
				//angle
				double lineAngle = baseAngle * i + 90;
				double angle = SupportClass.DegreesToRadians(lineAngle);
				//line's end point
				xx = baseX + (int) ((r + lineWidth) * System.Math.Cos(angle));
				yy = baseY - (int) ((r + lineWidth) * System.Math.Sin(angle));
				
				//draw line
				SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 1.0f));
				SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
				gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), (int) baseX, (int) baseY, (int) xx, (int) yy);
				//draw label
				StatisticGraph.drawOutCircleText(gp.GFV_XLABEL, s, lineAngle, (int) xx, (int) yy);
			}
			//set small gambitNum cicrle's radius==r/gambitNum
			double baseR = r / gp.tickNum;
			// Tick label i sits i * baseR above the centre, so coorValue needs at least tickNum
			// entries. The first tick value becomes baseValue, which is subtracted from every data
			// value.
			for (int i = 0; i < gp.tickNum; i++)
			{
				double tmp = i * baseR;
				x = baseX - ((int) tmp);
				y = baseY - ((int) tmp);
				
				System.Drawing.Pen pen = StatisticGraph.getGridLineStyle(gp.gridLineStyle, 0.1f);
				pen.Color = gp.gridColor;
				
				//draw number
				System.ValueType gambit = (System.ValueType) gp.coorValue[i];
				if (i == 0)
				{
					gp.baseValue = System.Convert.ToDouble(gambit);
				}
				System.String text = gambit.ToString();
				// If formatting fails, the label keeps the plain ToString text. With no
				// dataMarkFormat, it shows one decimal place.
				try
				{
					if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
					{
						text = System.String.Format("{0:" + gp.dataMarkFormat + "}", System.Convert.ToDouble(gambit));
					}
					else
					{
						text = System.String.Format("{0:#0.0}", System.Convert.ToDouble(gambit));
					}
				}
				catch
				{
				}
				SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(text));
				
				x = baseX;
				y = baseY - ((int) tmp);
				gp.GFV_YLABEL.outText((int) x, (int) y, text);
			}
			
			//draw points and lines
			
			System.Drawing.Point[] last = new System.Drawing.Point[gp.series.Count];
			System.Drawing.Point[] first = new System.Drawing.Point[gp.series.Count];
			for (int i = 0; i < gp.category.Count; i++)
			{
				GraphDataSource d = (GraphDataSource) gp.graphData.get_Renamed(gp.category[i]); //rowData
				for (int j = 0; j < gp.series.Count; j++)
				{
					//set gambit number
					int tmpInt = 0;
					object serie = gp.series[j];
					System.Object tmp1 = "";
					// A null series or an invalid value is plotted at the centre, radius 0.
					if (serie == null)
					{
						tmpInt = 0;
					}
					else
					{
						tmp1 = d.get_Renamed(serie);
						if (!GraphParam.isValid(tmp1))
						{
							tmpInt = 0;
						}
						else
						{
							System.ValueType value_Renamed = (System.ValueType) tmp1;
							double tmpDouble = System.Convert.ToDouble(value_Renamed) - gp.baseValue;
							// Maps the value onto the full radius baseR * tickNum. For example,
							// baseR 20, tickNum 5, value minus base 50, minValue 0, maxValue 100
							// and coorScale 1 give 100 * 50 / 100 = 50 pixels.
							tmpInt = (int) (baseR * gp.tickNum * (tmpDouble - gp.minValue) / (gp.maxValue * gp.coorScale));
						}
					}
					
					double lineAngle = baseAngle * i + 90;
					double angle = SupportClass.DegreesToRadians(lineAngle);
					// r is reused here for the point's distance, since the circle radius is no
					// longer needed.
					r = tmpInt;
					x = baseX + ((int) (r * System.Math.Cos(angle)));
					y = baseY - ((int) (r * System.Math.Sin(angle)));
					System.Drawing.Point ptEnd = new System.Drawing.Point((int) x, (int) y);
					//draw points
					if (gp.drawLineRect)
					{
						//draw Rect
						SupportClass.GraphicsManager.manager.SetColor(gp.g, gp.seriesColor[j % gp.seriesColor.Length]);
						SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 1.0f));
						gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), ptEnd.X - 2, ptEnd.Y - 2, 4, 4);
						SupportClass.GraphicsManager.manager.SetColor(gp.g, gp.coorColor);
						gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), ptEnd.X - 2, ptEnd.Y - 2, 4, 4);
					}
					
					//draw line
					if (i == 0)
					{
						first[j] = ptEnd;
					}
					else if (i == gp.category.Count - 1)
					{
						
						SupportClass.GraphicsManager.manager.SetColor(gp.g, gp.seriesColor[j % gp.seriesColor.Length]);
						SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 1.0f));
						gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), last[j].X, last[j].Y, ptEnd.X, ptEnd.Y);
						gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), first[j].X, first[j].Y, ptEnd.X, ptEnd.Y);
					}
					else
					{
						//else draw line
						SupportClass.GraphicsManager.manager.SetColor(gp.g, gp.seriesColor[j % gp.seriesColor.Length]);
						SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 1.0f));
						gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), last[j].X, last[j].Y, ptEnd.X, ptEnd.Y);
					}
					// Updated after drawing, so the next category joins from this point.
					last[j] = ptEnd;
				}
			}
		}
	}
}
