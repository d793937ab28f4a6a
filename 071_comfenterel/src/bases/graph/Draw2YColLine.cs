/*
 * Draws a 3D-style clustered column chart onto gp.g, passing sb, link and target to the legend and
 * to a link call for each bar. All state sits in the shared GraphParam. gp first computes insets
 * and the tick values in coorValue, and the legend, title and labels are drawn. Then the plot is
 * sized and the grid and Y labels are drawn, and only after that the bars. That order matters
 * because the Y-label loop sets gp.valueBaseLine, the row every bar grows from; the same gp
 * finally goes to Draw2Y2Line.drawY2Line.
 */
using System;
namespace com.fenterel.bases.graph
{
	

	public class Draw2YColLine:DrawBase
	{
		internal GraphParam gp;
		public Draw2YColLine(GraphParam graphParam)
		{
			this.gp = graphParam;
		}
		
		public virtual void  drawGraph(System.Text.StringBuilder sb, System.String link, System.String target)
		{
			
            gp.coorWidth = 0;
            gp.initGraphInset();
            gp.createCoorValue();

            StatisticGraph.drawLegend(sb, link, target, gp);
            StatisticGraph.drawTitle(gp);
            StatisticGraph.drawLabel(gp);
            gp.adjustCoorInset();

            gp.graphRect = new System.Drawing.Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
            // A plot under 10 px stops drawing here, after the legend, title and labels have
            // already been drawn.
            if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
                return;

            if (gp.coorWidth < 0 || gp.coorWidth > 10000)
                gp.coorWidth = 0;

            // catgWidth is one bar's width. The plot splits into categories × series bars, plus
            // categories + 1 gaps of categorySpan percent of a bar, plus a depth strip of
            // coorWidth / 200 of a bar. Example: width 600, 3 categories, 2 series, span 100 and
            // depth 0 give 600 / (4 + 0 + 6) = 60 px.
            double catgWidth = gp.graphRect.Width / ((gp.category.Count + 1) * gp.categorySpan / 100.0 + gp.coorWidth / 200.0 + gp.category.Count * gp.series.Count);
            double coor3DwidthX = catgWidth * (gp.coorWidth / 200.0);
            double categoryWidth = catgWidth * (gp.categorySpan / 100.0);
            double coor3DwidthY;

            // The truncated total width replaces the plot width and is centred in the space that
            // was available; in the example it is exactly 600, so nothing moves.
            int graphW = (int)((((gp.category.Count + 1) * categoryWidth) + coor3DwidthX + ((gp.category.Count) * gp.series.Count * catgWidth)));
            gp.graphRect.X += (gp.graphRect.Width - graphW) / 2;
            gp.graphRect.Width = graphW;

            // coor3DwidthY is the height of one tick band once the depth strip is taken off;
            // graphW is reused for the height and centred the same way. Example: height 405, depth
            // 0 and tickNum 4 give 101.25 px.
            coor3DwidthY = (gp.graphRect.Height - coor3DwidthX) / gp.tickNum;
            graphW = (int)(coor3DwidthY * gp.tickNum + coor3DwidthX);
            gp.graphRect.Y += (gp.graphRect.Height - graphW) / 2;
            gp.graphRect.Height = graphW;
            int x, y;

            // gRect1 is the front face, moved down by the depth, and gRect2 is the back face,
            // moved right. Both lose the depth from width and height, and their offset gives the
            // 3D look.
            gp.gRect1 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
            gp.gRect2 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
            gp.gRect1.Y += (int)coor3DwidthX;
            gp.gRect1.Width -= (int)coor3DwidthX;
            gp.gRect1.Height -= (int)coor3DwidthX;
            gp.gRect2.X += (int)coor3DwidthX;
            gp.gRect2.Width -= (int)coor3DwidthX;
            gp.gRect2.Height -= (int)coor3DwidthX;

            StatisticGraph.drawGraphRect(gp);

            int i;
            for (i = 0; i <= gp.tickNum; i++)
            {
                StatisticGraph.drawGridLine(gp, coor3DwidthY, i);
                // At the bottom tick a floor parallelogram runs from the front bottom edge up and
                // right by the depth; it is filled in coor3DColor and outlined in coorColor.
                if (i == 0)
                {
                    int[] xArray = {gp.gRect1.X, (int)(gp.gRect1.X + coor3DwidthX), (int)(gp.gRect1.X + coor3DwidthX + gp.gRect2.Width), gp.gRect1.X + (gp.gRect1.Width)};
                    int[] yArray = {(int)(gp.gRect1.Y + gp.gRect1.Height - i * coor3DwidthY), (int)(gp.gRect1.Y + gp.gRect1.Height - i * coor3DwidthY - coor3DwidthX), (int)(gp.gRect1.Y + gp.gRect1.Height - i * coor3DwidthY - coor3DwidthX), (int)(gp.gRect1.Y + gp.gRect1.Height - i * coor3DwidthY)};
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
                    gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xArray, yArray, 4));
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                    gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xArray, yArray, 4));
                }

                System.ValueType val = (System.ValueType)gp.coorValue[i];
                System.String valStr = val.ToString();
                try
                {
                    // dataMarkFormat is used when it is set, otherwise one decimal, so 3 prints as
                    // "3.0"; if formatting throws, the plain ToString text stays.
                    if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
                    {
                        valStr = System.String.Format("{0:" + gp.dataMarkFormat + "}", Convert.ToDouble(val));
                    }
                    else
                    {
                        valStr = System.String.Format("{0:#0.0}", Convert.ToDouble(val));
                    }
                }
                catch { }
                // The label is measured into the shared DrawBase_Fields.TR. It ends tickLen left
                // of the front face and is shifted down half its height from the tick row.
                SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(valStr));
                x = gp.gRect1.X - DrawBase_Fields.TR.Width - gp.tickLen;
                y = (int)(gp.gRect1.Y + gp.gRect1.Height - i * coor3DwidthY + DrawBase_Fields.TR.Height / 2);
                gp.GFV_YLABEL.outTextY(x, y, valStr);

                // The tick exactly equal to baseValue + minValue becomes valueBaseLine and gets a
                // second floor; if no tick matches, valueBaseLine keeps whatever gp held before.
                if (Convert.ToDouble(val) == gp.baseValue + gp.minValue)
                {
                    gp.valueBaseLine = (int)(gp.gRect1.Y + gp.gRect1.Height - i * coor3DwidthY);
                    int[] xArray = {gp.gRect1.X, (int)(gp.gRect1.X + coor3DwidthX), (int)(gp.gRect1.X + coor3DwidthX + gp.gRect2.Width), gp.gRect1.X + (gp.gRect1.Width)};
                    int[] yArray = {(int)(gp.gRect1.Y + gp.gRect1.Height - i * coor3DwidthY), (int)(gp.gRect1.Y + gp.gRect1.Height - i * coor3DwidthY - coor3DwidthX), (int)(gp.gRect1.Y + gp.gRect1.Height - i * coor3DwidthY - coor3DwidthX), (int)(gp.gRect1.Y + gp.gRect1.Height - i * coor3DwidthY)};
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
                    gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xArray, yArray, 4));
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                    gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xArray, yArray, 4));
                }
            }
            StatisticGraph.drawWarnLine(gp);


            // draw series data
            for (i = 0; i < gp.category.Count; i++)
            {
                // ve is the centre of category i's bar group, measured from gRect1.X: i + 1 gaps,
                // then i groups, then half a group. With 60 px bars and gaps, 2 series and i = 1:
                // 120 + 120 + 60 = 300.
                int ve = (int)(((i + 1) * categoryWidth) + i * catgWidth * gp.series.Count + catgWidth * gp.series.Count / 2.0);
                // Every (graphXInterval + 1)th category counted from 0 is marked, which gives it
                // an axis tick, the outText flag and value labels; interval 2 marks 0, 3 and 6.
                bool marked = i % (gp.graphXInterval + 1) == 0;

                if (marked)
                {
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                    gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + ve, (gp.gRect1.Y + gp.gRect1.Height), gp.gRect1.X + ve, (gp.gRect1.Y + gp.gRect1.Height + gp.tickLen));
                }
                System.String catgVal = gp.category[i].ToString().Trim();
                SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(catgVal));
                x = gp.gRect1.X + ve - DrawBase_Fields.TR.Width / 2;
                y = gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height;
                gp.GFV_XLABEL.outText(x - 10, y + 18, catgVal, marked);

                GraphDataSource gds = ((GraphDataSource)gp.graphData.get_Renamed(gp.category[i]));
                if (gds == null)
                    continue;

                // draw y
                for (int j = 0; j < gp.series.Count; j++)
                {
                    // valCyl is the signed bar height in pixels; a null series or an invalid value
                    // gives 0.
                    int valCyl = 0;
                    System.Object ser = gp.series[j];
                    System.Object valObj = null;

                    if (ser == null)
                    {
                        valCyl = 0;
                    }
                    else
                    {
                        valObj = gds.get_Renamed(ser);
                        if (!GraphParam.isValid(valObj))
                        {
                            valCyl = 0;
                        }
                        else
                        {
                            System.ValueType val = (System.ValueType)valObj;

                            double dVal = Convert.ToDouble(val);
                            dVal -= gp.baseValue;
                            // maxValue * coorScale above minValue fills all tickNum bands.
                            // Example: 100 px bands, tickNum 4, baseValue 0, minValue 0, maxValue
                            // 50, coorScale 1 and value 25 give 400 * 25 / 50 = 200 px. Values
                            // under baseValue + minValue give negative heights.
                            valCyl = (int)(coor3DwidthY * gp.tickNum * (dVal - gp.minValue) / (gp.maxValue * gp.coorScale));
                        }
                    }

                    // This is the left edge of bar j. With the numbers above, i = 1 and j = 1 give
                    // 120 + 3 * 60 = 300, so the group spanning 240..360 is centred on ve.
                    int stxl = (int)(gp.gRect1.X + (i + 1) * categoryWidth + (i * gp.series.Count + j) * catgWidth);

                    if (valObj == null)
                        valObj = "";

                    // Non-negative bars rise from valueBaseLine. Colour follows the category index
                    // when hasSeries is false, otherwise the series index, wrapping around
                    // seriesColor. htmlLink receives the bar rectangle with its series and
                    // category.
                    if (valCyl >= 0)
                    {
                        if (!gp.hasSeries)
                        {
                            StatisticGraph.setPaint(gp, stxl, gp.valueBaseLine - valCyl, (int)catgWidth, valCyl, ref gp.seriesColor[i % gp.seriesColor.Length], true);
                        }
                        else
                        {
                            StatisticGraph.setPaint(gp, stxl, gp.valueBaseLine - valCyl, (int)catgWidth, valCyl, ref gp.seriesColor[j % gp.seriesColor.Length], true);
                        }

                        gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), stxl, gp.valueBaseLine - valCyl, (int)catgWidth, valCyl);
                        SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                        gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), stxl, gp.valueBaseLine - valCyl, (int)catgWidth, valCyl);
                        StatisticGraph.htmlLink(stxl, gp.valueBaseLine - valCyl, (int)catgWidth, valCyl, sb, link, target, ser, gp.category[i]);
                    }
                    else
                    {
                        // Negative bars hang down from valueBaseLine by |valCyl| and get a plain
                        // SetColor fill instead of setPaint.
                        if (!gp.hasSeries)
                        {
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[i % gp.seriesColor.Length]);
                        }
                        else
                        {
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
                        }

                        gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), stxl, gp.valueBaseLine, (int)catgWidth, System.Math.Abs(valCyl));
                        SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                        gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), stxl, gp.valueBaseLine, (int)catgWidth, System.Math.Abs(valCyl));
                        StatisticGraph.htmlLink(stxl, gp.valueBaseLine, (int)catgWidth, System.Math.Abs(valCyl), sb, link, target, ser, gp.category[i]);
                    }


                    // A scaleMark of "2" divides by coorScale and "1" keeps the value. Any other
                    // text is parsed as the divisor, so "1000" turns 25000 into 25; text that
                    // Double.Parse rejects throws out of drawGraph.
                    if (gp.dispValueOntop && GraphParam.isValid(valObj) && marked)
                    {
                        System.ValueType val = (System.ValueType)valObj;
                        double dVal = Convert.ToDouble(val);
                        if (gp.scaleMark.Equals("2"))
                            dVal /= gp.coorScale;
                        else if (!gp.scaleMark.Equals("1"))
                            dVal /= Double.Parse(gp.scaleMark);

                        if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
                        {
                            valObj = System.String.Format("{0:" + gp.dataMarkFormat + "}", dVal);
                        }
                        SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(valObj.ToString()));
                        x = stxl + (int)catgWidth / 2;
                        // A negative bar's label goes one text height below its lower end; for
                        // other bars y is the bar top.
                        if (valCyl < 0)
                            valCyl -= DrawBase_Fields.TR.Height;
                        y = gp.valueBaseLine - valCyl;
                        gp.GFV_VALUE.outText(x, y, valObj.ToString());
                    }
                }
            }
            // The base axis is drawn over the bars: a line along valueBaseLine across the front
            // face, then a diagonal up and right by the depth.
            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
            gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.valueBaseLine, (gp.gRect1.X + gp.gRect1.Width), (gp.valueBaseLine));

            gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), (gp.gRect1.X + gp.gRect1.Width), (gp.valueBaseLine), (int)(gp.gRect1.X + gp.gRect1.Width + coor3DwidthX), (int)(gp.valueBaseLine - coor3DwidthX));
            Draw2Y2Line.drawY2Line(gp, gp.series.Count);
		}
	}
}
