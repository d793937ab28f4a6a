/*
 * Renders a horizontal stacked bar chart with a 3D look onto gp.g, and appends a clickable link
 * area for each segment to the StringBuilder. drawGraph first lets StatisticGraph and gp lay out
 * the legend, title, labels and insets. It then sizes the bars so the categories fill the plot
 * height, and draws a front plane and a back plane joined at their corners. Next come the
 * value-axis labels, then the category labels. Each category stacks positive series values
 * rightwards and negative ones leftwards from the baseline pixel found while labelling the value
 * axis, so the value-axis loop must run before the bars. All state lives in the GraphParam given
 * to the constructor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using com.fenterel.bases.tool;
using com.fenterel.report.graph;
namespace com.fenterel.bases.graph
{
	public class DrawBarStacked3DObj:DrawBase
	{
		public virtual void drawGraph(System.Text.StringBuilder sb, String link, String target)
		{
			// The scale bounds are taken from gp.maxPositive and gp.minNegative before the axis
			// values are created from them.
			gp.maxValue = gp.maxPositive;
			gp.minValue = gp.minNegative;
			
			// These calls run in this order on gp. graphRect below is built from the insets as
			// they stand after adjustCoorInset.
			gp.initGraphInset();
			
			gp.createCoorValue();
			
			StatisticGraph.drawLegend(sb, link, target, gp);
			
			StatisticGraph.drawTitle(gp);
			
			StatisticGraph.drawLabel(gp);
			
			StatisticGraph.keepGraphSpace(gp);
			gp.adjustCoorInset();
			gp.graphRect = new Rectangle(gp.leftInset, gp.topInset, 
				 gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
			// A plot under 10 pixels in either direction is skipped entirely, so only the legend,
			// title and labels are drawn.
			if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
			{
				// 指定的绘图区域太小
				return ;
			}
			// A depth percentage outside 0..10000 is treated as 0, which makes thickDeep 0 and
			// gives flat bars with no 3D depth.
			if (gp.coorWidth < 0 || gp.coorWidth > 10000)
			{
				gp.coorWidth = 0;
			}
			double barHeight, thickDeep, barSpace, tickScaleV;
			int graphHeight, graphWidth, _x, y_Renamed;
			
			// 规划绘图区域
			if (gp.barDistance > 0)
			{
				// Fixed bar spacing. tmphe is the largest gap that still leaves one pixel per bar,
				// and the requested distance is capped at it. Example: height 300, 4 categories
				// and barDistance 20 give tmphe 59.2, barSpace 20 and barHeight (300 - 5*20)/4 =
				// 50.
				double tmphe = (gp.graphRect.Height - gp.category.Count * 1f) / (gp.category.Count + 1f);
				if (gp.barDistance <= tmphe)
					barSpace = gp.barDistance;
				else
					barSpace = tmphe;
				barHeight = (gp.graphRect.Height - (gp.category.Count + 1) * barSpace) / gp.category.Count;
			}
			else
			{
			    // Proportional spacing. The height is split into n bars, n+1 gaps of categorySpan
			    // percent of a bar, and a depth of coorWidth/200 of a bar. Example: height 300, 4
			    // categories, categorySpan 50 and coorWidth 20 give 300/(2.5 + 0.1 + 4) ≈ 45.45
			    // per bar, gaps ≈ 22.73 and depth ≈ 4.55, which add back up to 300.
			    barHeight = barHeight = (double) gp.graphRect.Height / ((gp.category.Count + 1) * gp.categorySpan/100d + gp.coorWidth/200d + gp.category.Count);
			    barSpace = barHeight * (gp.categorySpan / 100d);
			}
            // The depth of the 3D offset in pixels, as a share of bar height; it is applied both
            // to the right and upwards.
            thickDeep = barHeight * (gp.coorWidth / 200d);
			
			// The plot is shrunk to the exact height the bars need and re-centred vertically in
			// the space it had.
			graphHeight = (int) ((gp.category.Count + 1) * barSpace + thickDeep + gp.category.Count * barHeight);
			gp.graphRect.Y = gp.graphRect.Y + (gp.graphRect.Height - graphHeight) / 2;
			gp.graphRect.Height = graphHeight;
			
			// The width between ticks leaves room for the depth on the right. The plot is then
			// narrowed to a whole number of ticks plus the depth and centred horizontally.
			tickScaleV = (gp.graphRect.Width - thickDeep) / gp.tickNum;
			graphWidth = (int) (tickScaleV * gp.tickNum + thickDeep);
			gp.graphRect.X = gp.graphRect.X + (gp.graphRect.Width - graphWidth) / 2;
			gp.graphRect.Width = graphWidth;
			
			// gRect1 is the front plane, moved down and narrowed by the depth; gRect2 is the back
			// plane, moved right by the same amount. The lines below draw the front left and
			// bottom axes, the full back rectangle, and three diagonals joining matching corners.
			gp.gRect1 = new Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			gp.gRect2 = new Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			gp.gRect1.Y = gp.gRect1.Y + (int) thickDeep;
			gp.gRect1.Width = gp.gRect1.Width - (int) thickDeep;
			gp.gRect1.Height = gp.gRect1.Height - (int) thickDeep;
			gp.gRect2.X = gp.gRect2.X + (int) thickDeep;
			gp.gRect2.Width = gp.gRect2.Width - (int) thickDeep;
			gp.gRect2.Height = gp.gRect2.Height - (int) thickDeep;
			com.fenterel.bases.SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(Brushes.Black, 1.0F));
			com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			gp.g.DrawLine(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y, gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height);
			gp.g.DrawLine(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + gp.gRect1.Width, gp.gRect1.Y + gp.gRect1.Height);
			gp.g.DrawRectangle(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect2.X, gp.gRect2.Y, gp.gRect2.Width, gp.gRect2.Height);
			
			com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			gp.g.DrawLine(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y, gp.gRect2.X, gp.gRect2.Y);
			gp.g.DrawLine(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.X, gp.gRect2.Y + gp.gRect2.Height);
			gp.g.DrawLine(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.X + gp.gRect2.Width, gp.gRect2.Y + gp.gRect2.Height);
			StatisticGraph.drawGraphRect(gp);
			// 绘制 XLabel, XGridLine
			
			for (int i = 0; i <= gp.tickNum; i++)
			{
				// Grid line i and its value label share the same x, gRect1.X + i * tickScaleV.
				// There are tickNum + 1 of them, read from gp.coorValue.
				StatisticGraph.drawGridLineV(gp, tickScaleV, i);
				
				ValueType o = (ValueType) (gp.coorValue[i]);
				String vStr = o.ToString();
				// A custom dataMarkFormat is tried first, otherwise one decimal place. If the
				// value cannot be formatted, vStr keeps its plain ToString text.
				try
				{
					if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
					{
						vStr = System.String.Format("{0:" + gp.dataMarkFormat + "}", System.Convert.ToDouble(o));
					}
					else
					{
						vStr = System.String.Format("{0:#0.0}", System.Convert.ToDouble(o));
					}
				}
				catch
				{
				}
				com.fenterel.bases.SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(vStr));
				
				// The label is centred on the tick and placed below the axis by tickLen, its own
				// height and a further 14 pixels.
				_x = (int) (gp.gRect1.X + i * tickScaleV - DrawBase_Fields.TR.Width / 2);
				y_Renamed = gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height;
				
				gp.GFV_XLABEL.outText(_x, y_Renamed+14, vStr);
				// The tick whose value equals baseValue + minValue becomes the baseline pixel
				// where every bar starts. If no tick matches exactly, valueBaseLine keeps whatever
				// gp held before.
				if (System.Convert.ToDouble(o) == gp.baseValue + gp.minValue)
				{
					gp.valueBaseLine = (int) (gp.gRect1.X + i * tickScaleV);
				}
			}
			
			// 绘制 YLable
			
			for (int idx = 0; idx < (gp.category.Count); idx++)
			{
				// The distance in pixels to the centre of category idx: idx+1 gaps, idx bars and
				// half a bar. Example: barSpace 20 and barHeight 50 give 40 + 50 + 25 = 115 for
				// idx 1.
				int y = (int) ((idx + 1) * barSpace + idx * barHeight+ barHeight/2);
				
				// Only every (graphXInterval + 1)th category gets a tick mark and value text, and
				// isTick is also passed to outTextY. With graphXInterval 1, categories 0, 2, 4 and
				// so on qualify.
				bool isTick = (idx % (gp.graphXInterval + 1) == 0);
				if (isTick)
				{
					com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					// The tick is placed y pixels above the bottom of the front plane and reaches
					// tickLen to the left of it.
					gp.g.DrawLine(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height - y, gp.gRect1.X - gp.tickLen, gp.gRect1.Y + gp.gRect1.Height - y);
				}
				String vStr = gp.category[idx].ToString();
				com.fenterel.bases.SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(vStr));
				
				// The label is right-aligned against the tick, y pixels below the top of the front
				// plane.
				_x = gp.gRect1.X - DrawBase_Fields.TR.Width - gp.tickLen;
				y_Renamed = gp.gRect1.Y + y + DrawBase_Fields.TR.Height / 2;
				
				gp.GFV_YLABEL.outTextY(_x, y_Renamed+5, vStr, isTick);
			
				GraphDataSource valueStore = (GraphDataSource) (gp.graphData.get_Renamed(gp.category[idx]));
				//  draw block
				if (gp.graphTransparent)
				{
					gp.g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;
				}
				
				// Positive segments grow rightwards from xPos and negative ones leftwards from
				// negtivexPos. Both start on the baseline and advance as segments are added.
				int xPos=gp.valueBaseLine;
				int negtivexPos=gp.valueBaseLine;
				
				// The bottom edge of this category's bar; the bar occupies yPos - barHeight to
				// yPos.
				double yPos = gp.gRect1.Y + (idx + 1) * barSpace + (idx + 1) * barHeight;
				for (int j = 0; j < (gp.series.Count); j++)
				{
					int length = 0;
					double lengthValue = 0;
					
					//Begin every value
					Object seriesObj = gp.series[j];
					// A null series, a missing value or a blank value gives length 0, and the
					// whole drawing block is skipped for it.
					if (seriesObj == null)
					{
						length = 0;
					}
					else
					{
						Object value = valueStore.get_Renamed(seriesObj);
						if (value == null || value.ToString().Trim().Length == 0)
						{
						length = 0;
						}
						else
						{
						ValueType element = (ValueType) value;
						
						// The pixel length is the value above baseValue as a share of maxValue *
						// coorScale, scaled to the full tick width. Example: 8 ticks of 50 pixels,
						// maxValue 100, coorScale 1 and baseValue 0 turn a value of 30 into 120
						// pixels and -30 into -120. Truncating to int makes segments under one
						// pixel 0, so they are not drawn.
						lengthValue = System.Convert.ToDouble(element) - gp.baseValue;
						length = (int) (tickScaleV * gp.tickNum * lengthValue / (gp.maxValue * gp.coorScale));
						}
					}
					if(length==0)
					{
					} //end
					else
					{
					System.Drawing.Color barColor;
					//Begin  not =0
					
					if (gp.series.Count == 1)
					{
						barColor = gp.seriesColor[idx % gp.seriesColor.Length];
					}
					else
					{
						barColor = gp.seriesColor[j % gp.seriesColor.Length];
					}
					if(length>0)
					{
					// The front face of a positive segment is drawn as edges, then paint and fill,
					// then an image-map link appended to sb for the same rectangle. The outline is
					// drawn only when bars are taller than 3 pixels.
					com.fenterel.bases.graph.StatisticGraph.drawRectCubeLine(gp, xPos, (int) ((yPos - barHeight)), length, (int) barHeight, (int) thickDeep);
					
					com.fenterel.bases.graph.StatisticGraph.setPaint(gp, xPos, (int) ((yPos - barHeight)), length, (int) barHeight, ref barColor, false);
					
					gp.g.FillRectangle(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPaint(gp.g), xPos, (int) (yPos - barHeight), length, (int) barHeight);
					
					StatisticGraph.htmlLink(xPos, (int) (yPos - barHeight), length, (int) barHeight, sb, link, target, seriesObj, gp.category[idx]);
					if (barHeight > 3)
					{
						com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
						gp.g.DrawRectangle(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPen(gp.g), xPos, (int) (yPos - barHeight), length, (int) barHeight);
					}
					}
					else
					{
					// A negative length places the front face at negtivexPos + length, to the left
					// of the current negative edge, with width |length|.
					com.fenterel.bases.graph.StatisticGraph.drawRectCubeLine(gp, negtivexPos + length, (int) ((yPos - barHeight)), System.Math.Abs(length), (int) barHeight, (int) thickDeep);
					
					com.fenterel.bases.graph.StatisticGraph.setPaint(gp, negtivexPos + length, (int) ((yPos - barHeight)), System.Math.Abs(length), (int) barHeight, ref barColor, false);
					
					gp.g.FillRectangle(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPaint(gp.g), negtivexPos + length, (int) (yPos - barHeight), System.Math.Abs(length), (int) barHeight);
					
					StatisticGraph.htmlLink(negtivexPos + length, (int) (yPos - barHeight), System.Math.Abs(length), (int) barHeight, sb, link, target, seriesObj, gp.category[idx]);
					if (barHeight > 3)
					{
						com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
						gp.g.DrawRectangle(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPen(gp.g), negtivexPos + length, (int) (yPos - barHeight), System.Math.Abs(length), (int) barHeight);
					}
					}
					//Begin draw 3d effect
					int[] pointX; int[] pointY;
		          	if(length>0)
		          	{  
		          	// The top face is a parallelogram over the segment, shifted thickDeep up and
		          	// to the right, filled in the segment colour.
		          	pointX = new int[]{xPos, (int)(xPos + thickDeep), (int)(xPos + length + thickDeep), xPos + length};
		          	pointY = new int[]{(int)(yPos - barHeight),(int)(yPos - barHeight - thickDeep),(int)(yPos - barHeight - thickDeep),(int)(yPos - barHeight)};
		          	if(gp.series.Count == 1)
					{   
						com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[idx % gp.seriesColor.Length]);
					}
					else
					{   
						com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
					}
		          	gp.g.FillPath(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPaint(gp.g),SupportClass.CreateGraphicsPath(pointX,pointY,4));
		          	if(barHeight>3)
			        {
		          	com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
		          	gp.g.DrawPath(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPen(gp.g),SupportClass.CreateGraphicsPath(pointX,pointY,4));
		          	}
		          	}
		          	else
		          	{
		          	// The same top face for a negative segment, spanning from its left end back to
		          	// negtivexPos.
		          	pointX = new int[]{(negtivexPos + length),(int)(negtivexPos + length+ thickDeep), (int)(negtivexPos + thickDeep), negtivexPos};
		          	pointY = new int[]{(int)(yPos - barHeight),(int)(yPos - barHeight - thickDeep),(int)(yPos - barHeight - thickDeep),(int)(yPos - barHeight)};
		          	if(gp.series.Count == 1)
					{   
						com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[idx % gp.seriesColor.Length]);
					}
					else
					{   
						com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
					}
		          	gp.g.FillPath(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPaint(gp.g),SupportClass.CreateGraphicsPath(pointX,pointY,4));
		          	if(barHeight>3)
		          	{
		          	com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
		          	gp.g.DrawPath(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPen(gp.g),SupportClass.CreateGraphicsPath(pointX,pointY,4));
		          	}
		          	}
		          	//End draw 3d effect
		          	
			      //Begin draw wide side
			        
		          	//Begin side of the bar
					Color barSideColor=Color.Empty;
					if (gp.series.Count == 1)
					{
						 barSideColor = gp.seriesColor[idx % gp.seriesColor.Length];
					}
					else
					{
						 barSideColor =  gp.seriesColor[j % gp.seriesColor.Length];
					}
		          	
		          	if(length>0)
		          	{  
		          	// The right-hand end face of a positive segment. The next segment's front face
		          	// is drawn over it, so only the outermost end face stays fully visible.
		          	pointX = new int[]{(xPos + length), (int)(xPos + length + thickDeep), (int)(xPos + length + thickDeep), xPos + length};
		          	pointY = new int[]{(int)(yPos - barHeight),(int)(yPos - barHeight - thickDeep),(int)(yPos - thickDeep),(int)(yPos)};
		          		Color color=barSideColor;
		          		// The shaded side uses 70% of each RGB channel. Example: (200, 100, 50)
		          		// becomes (140, 70, 35).
		          		barSideColor=System.Drawing.Color.FromArgb(Convert.ToInt32(color.R * 0.7f), Convert.ToInt32(color.G * 0.7f), Convert.ToInt32(color.B * 0.7f));		
		          	com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, barSideColor);
		          		gp.g.FillPath(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPaint(gp.g),SupportClass.CreateGraphicsPath(pointX,pointY,4));
		          	if(barHeight>3)
			        {		
		          	com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
		          		gp.g.DrawPath(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPen(gp.g),SupportClass.CreateGraphicsPath(pointX,pointY,4));
		          	}
		          	}
		          	else if(negtivexPos == gp.valueBaseLine)
		          	{
		          	
		          	// For negative segments the end face sits at the baseline. It is drawn only
		          	// for the first negative segment of a category, and only when gp.positive[idx]
		          	// is 0.
		          	double posValue = (double)gp.positive[idx];
		          	if(posValue == 0)
		          	{
		          	pointX = new int[]{negtivexPos,(int)(negtivexPos + thickDeep), (int)(negtivexPos + thickDeep), negtivexPos};
		          	pointY = new int[]{(int)(yPos - barHeight),(int)(yPos - barHeight - thickDeep),(int)(yPos - thickDeep),(int)(yPos)};
		          	Color color=barSideColor;
		          		barSideColor=System.Drawing.Color.FromArgb(Convert.ToInt32(color.R * 0.7f), Convert.ToInt32(color.G * 0.7f), Convert.ToInt32(color.B * 0.7f));		
		          	com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, barSideColor);
		          		gp.g.FillPath(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPaint(gp.g),SupportClass.CreateGraphicsPath(pointX,pointY,4));
		          	if(barHeight>3)
			        {		
		          	com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
		          	gp.g.DrawPath(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPen(gp.g),SupportClass.CreateGraphicsPath(pointX,pointY,4));
		          	}
		          	}
		          	
		          	}
		          	//End side of the bar
		          	//End draw wide side
                   //Begin dispValueType 
		          	String negtivePercentageFormat = null;
					// Percentage mode (dispValueType 3) labels every segment of a tick category
					// with its share of the category's positive or negative total, formatted with
					// dataMarkFormat or 0.00%.
					if (gp.dispValueType == 3 && isTick)
					{
						if (Tools.isValidString(gp.dataMarkFormat))
						{
							negtivePercentageFormat = gp.dataMarkFormat;
						}
						else
						{
							negtivePercentageFormat = "0.00%";
						}
					}
					if(length>0)
					{
					if (null != negtivePercentageFormat)
					{
						// Example: a segment of 30 in a category whose positive sum is 120 is
						// passed as the ratio 0.25.
						String formatedValue = gp.getFormattedValue(lengthValue / gp.getPositiveSumSeries(idx), negtivePercentageFormat);
						gp.GFV_VALUE.outText(xPos, (int) yPos, formatedValue);
					}
					// Advances the stack edge past this segment; for negatives length is below 0,
					// so negtivexPos moves left at 345.
					xPos += length;
					}
					else
					{
					if (null != negtivePercentageFormat)
					{
						String formatedValue = gp.getFormattedValue(lengthValue / gp.getNegativeSumSeries(idx), negtivePercentageFormat);
						gp.GFV_VALUE.outText(negtivexPos+ length, (int) yPos, formatedValue);
					}
					negtivexPos += length;
					}
					
					
					
		          	
					}//End not = 0 
				}
				//End every value
				
				// 绘制 value
				if (gp.graphTransparent)
				{
					gp.g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;
				}
				// Total mode (dispValueType 2) prints the positive sum 3 pixels right of the
				// stack's end and the negative sum 3 pixels left of its start, vertically centred
				// on the bar.
				if (gp.dispValueType == 2 && isTick)
				{
					// for positive
					double total = gp.getPositiveSumSeries(idx);
					if (total > 0)
					{
						
						String barValueStr = gp.getFormattedValue(total);
						
						com.fenterel.bases.SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(barValueStr));
						
						_x = xPos + 3;
						y_Renamed = (int) yPos - (int) (barHeight / 2) + DrawBase_Fields.TR.Height / 2;
						gp.GFV_VALUE.outText(_x, y_Renamed, barValueStr);
					}
					total = gp.getNegativeSumSeries(idx);
					if (total < 0)
					{
						
						String barValueStr = gp.getFormattedValue(total);
						
						com.fenterel.bases.SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(barValueStr));
						
						_x = negtivexPos - DrawBase_Fields.TR.Width - 3;
						y_Renamed = (int) yPos - (int) (barHeight / 2) + DrawBase_Fields.TR.Height / 2;
						gp.GFV_VALUE.outText(_x, y_Renamed, barValueStr);
					}
				}
			}
			com.fenterel.bases.SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			// The baseline is drawn after all bars, so it lies on top of them.
			gp.g.DrawLine(com.fenterel.bases.SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.valueBaseLine, gp.gRect1.Y, gp.valueBaseLine, gp.gRect1.Y + gp.gRect1.Height);
		}
		/// <summary>
		/// drawGraph reads its inputs from this GraphParam and writes the computed rectangles and
		/// valueBaseLine back into it.
		/// </summary>
		public DrawBarStacked3DObj(GraphParam graphParam)
		{
			gp = graphParam;
		}
		internal GraphParam gp;
	}
}
