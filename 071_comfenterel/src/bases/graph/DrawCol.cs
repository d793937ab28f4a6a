/*
 * Draws a clustered column chart with a flat 3D floor into the Graphics held by a shared
 * GraphParam. drawGraph first lets GraphParam and StatisticGraph lay out the insets, tick values,
 * legend, title and labels. From that layout it derives the plot rectangle, bar width and gap
 * width from the category and series counts. It then walks the ticks from bottom to top to label
 * the value axis and to find the pixel row of the base value, which every bar grows up or down
 * from. Finally it draws each category's tick, label and one bar per series, optionally with the
 * value printed beside the bar end.
 */
namespace com.fenterel.bases.graph{
    using System;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;

    public class DrawCol : DrawBase
    {
        /// <summary>
        /// Shared chart state: the input data, layout settings, the Graphics target, and the
        /// rectangles and base line row that drawGraph reads and writes.
        /// </summary>
        internal GraphParam gp;

        public DrawCol(GraphParam graphParam)
        {
            gp = graphParam;
        }

        /// <summary>
        /// Renders the whole chart in one pass; the layout calls up to adjustCoorInset must run
        /// before graphRect is built, since it is cut from the insets they leave in gp.
        /// </summary>
        public virtual void  drawGraph(StringBuilder  sb, String link, String target)
        {
            // coorWidth sets the depth offset as a percentage of bar width (see categorySpanLen);
            // it is cleared before layout.
            gp.coorWidth = 0;
            gp.initGraphInset();
            gp.createCoorValue();
            StatisticGraph.drawLegend(sb, link, target, gp);
            StatisticGraph.drawTitle(gp);
            StatisticGraph.drawLabel(gp);
            StatisticGraph.keepGraphSpace(gp);
            gp.adjustCoorInset();
            gp.graphRect = new System.Drawing.Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
            // Below 10 px in either direction nothing past the legend, title and labels is drawn.
            if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
                return ;
            // Keeps the depth percentage within 0..10000; anything outside is treated as no depth.
            if (gp.coorWidth < 0 || gp.coorWidth > 10000)
                gp.coorWidth = 0;
            double categorySpanLen, barAndSpanLen, coorHeight, tickLen, barLen;
            int x, y;

            if (gp.barDistance > 0)
            {
                // Gap width left over if every bar were only 1 px wide, shared by category count
                // plus one gaps; capping barDistance at this keeps barLen at 1 px or more.
                barAndSpanLen = (gp.graphRect.Width - gp.series.Count * gp.category.Count * (1f)) / (gp.category.Count + 1f);
                if (gp.barDistance <= barAndSpanLen)
                    tickLen = gp.barDistance;
                else
                    tickLen = barAndSpanLen;//Span is assigned the value
                // Fixed-gap example: width 400, 2 categories, 3 series and barDistance 20 give
                // barAndSpanLen 131.3, tickLen 20 and barLen (400 - 60) / 6 = 56.7.
                barLen = (gp.graphRect.Width - (gp.category.Count + 1) * tickLen) / (gp.series.Count * gp.category.Count);
            }
            else
            {
                // Proportional case: each gap is categorySpan percent of a bar and the depth adds
                // coorWidth/200 of a bar, so the width is split into that many bar units. Example:
                // width 400, 2 categories, 3 series, categorySpan 50, coorWidth 0 give 400 / 7.5 =
                // 53.3 px bars and 26.7 px gaps, which fill the 400 exactly.
                barLen = gp.graphRect.Width / ((gp.category.Count + 1) * gp.categorySpan / 100d + gp.coorWidth / 200d + gp.category.Count * gp.series.Count);

                tickLen = barLen * (gp.categorySpan / 100d);
            }
            // Depth offset in pixels for the floor and for the slanted end of the base line; 0
            // when coorWidth is 0.
            categorySpanLen = barLen * (gp.coorWidth / 200d);
            // Pixel height of one tick interval; the depth offset is taken off the top so the
            // slanted floor fits inside graphRect.
            coorHeight = (gp.graphRect.Height - categorySpanLen) / gp.tickNum;
            // Both planes equal the plain plot rectangle here; this chart does not shift them
            // apart.
            gp.gRect1 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
            gp.gRect2 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
            StatisticGraph.drawGraphRect(gp);
            int i = 0;
            // Runs tickNum + 1 times, one pass per tick from the bottom (i = 0) upward, so
            // coorValue must hold at least tickNum + 1 entries.
            while (i <= gp.tickNum)
            {
                StatisticGraph.drawGridLine(gp, coorHeight, i);
                // At the bottom tick the floor is drawn as a parallelogram: from bottom-left, up
                // and right by categorySpanLen, along the width, then back down to bottom-right.
                if (i == 0)
                {
                    //cube 3D effect
                    int[] plainPointX = new int[]{gp.gRect1.X, (int)(gp.gRect1.X + categorySpanLen), (int)(gp.gRect1.X + categorySpanLen + gp.gRect2.Width), gp.gRect1.X + gp.gRect1.Width};
                    int[] plainPointY = new int[]{(int)(gp.gRect1.Y + gp.gRect1.Height - i * coorHeight), (int)(gp.gRect1.Y + gp.gRect1.Height - i * coorHeight - categorySpanLen), (int)(gp.gRect1.Y + gp.gRect1.Height - i * coorHeight - categorySpanLen), (int)(gp.gRect1.Y + gp.gRect1.Height - i * coorHeight)};
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
                    gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(plainPointX, plainPointY, plainPointX.Length));
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                    gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(plainPointX, plainPointY, plainPointX.Length));
                }
                ValueType tickValue = (ValueType)gp.coorValue[i];
                String tempStr = tickValue.ToString();
                // If the format is rejected or the value cannot be converted, the exception is
                // swallowed and the plain ToString text is kept.
                try
                {
                    if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
                        tempStr = String.Format("{0:" + gp.dataMarkFormat + "}", Convert.ToDouble(tickValue));
                    else
                        tempStr = String.Format("{0:#0.0}", Convert.ToDouble(tickValue));
                }
                catch
                { }
                SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(tempStr));
                // Places the label so it ends tickLen pixels left of the axis; y sets its middle
                // near the tick row before the extra 10 px offset given to outTextY.
                x = gp.gRect1.X - DrawBase_Fields.TR.Width - gp.tickLen;
                y = (int)(gp.gRect1.Y + gp.gRect1.Height - i * coorHeight + (DrawBase_Fields.TR.Height / 2));
                gp.GFV_YLABEL.outTextY(x, y + 10, tempStr);
                // The tick whose value equals baseValue + minValue becomes the zero line for bars:
                // its row is stored in valueBaseLine and a second floor is drawn there. The
                // comparison is exact, so if no tick matches, valueBaseLine keeps whatever gp
                // already held.
                if (Convert.ToDouble(tickValue) == gp.baseValue + gp.minValue)
                {
                    gp.valueBaseLine = (int)(gp.gRect1.Y + gp.gRect1.Height - i * coorHeight);
                    int[] plainPointX = new int[]{gp.gRect1.X,(int)(gp.gRect1.X + categorySpanLen),(int)(gp.gRect1.X + categorySpanLen +gp.gRect2.Width),gp.gRect1.X + gp.gRect1.Width};
                    int[] plainPointY = new int[]{(int)(gp.gRect1.Y + gp.gRect1.Height - i * coorHeight),(int)(gp.gRect1.Y + gp.gRect1.Height - i * coorHeight - categorySpanLen),(int)(gp.gRect1.Y + gp.gRect1.Height - i * coorHeight - categorySpanLen),(int)(gp.gRect1.Y + gp.gRect1.Height - i * coorHeight)};
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
                    gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(plainPointX, plainPointY, plainPointX.Length));
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                    gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(plainPointX, plainPointY, plainPointX.Length));
                }
                i++;
            }

            StatisticGraph.drawWarnLine(gp);

            i = 0;
            int base_Renamed;
            bool ifDraw;
            String str;
            GraphDataSource data;
            int j, tempValue;
            Object valueName, obj;
            ValueType tempObj;
            double dataValue;
            int tempX;
            while (i < gp.category.Count)
            {
                // Offset from gRect1.X to the centre of category i's bar group: the gaps before
                // it, the earlier groups, then half of this group. Example with 26.7 px gaps, 53.3
                // px bars and 3 series: category 0 centres at 26.7 + 80 = 106.
                base_Renamed = (int)((i + 1) * tickLen + i * barLen * gp.series.Count + barLen * gp.series.Count / 2d);
                // With graphXInterval n only every (n+1)th category gets a tick mark and value
                // text, and outText receives the flag; graphXInterval 1 marks categories 0, 2, 4
                // and so on.
                ifDraw = i % (gp.graphXInterval + 1) == 0;//IFdraw parameter

                if (ifDraw)
                {
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                    gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + base_Renamed, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + base_Renamed, gp.gRect1.Y + gp.gRect1.Height + gp.tickLen);
                }
                str = gp.category[i].ToString().Trim();
                SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(str));
                x = gp.gRect1.X + base_Renamed - DrawBase_Fields.TR.Width / 2;
                y = gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height;
                gp.GFV_XLABEL.outText(x - 5, y + 15, str, ifDraw);
                // A category with no data source keeps its tick and label but gets no bars.
                data = (GraphDataSource)gp.graphData.get_Renamed(gp.category[i]);
                if (data == null)
                {
                    i++; continue;
                }
                for (j = 0; j < gp.series.Count; j++)
                {
                    tempValue = 0;
                    valueName = gp.series[j];
                    obj = null;
                    // A null series name or an invalid value yields a zero-height bar at the base
                    // line.
                    if (valueName == null)
                        tempValue = 0;
                    else
                    {
                        obj = data.get_Renamed(valueName);
                        if (!(GraphParam.isValid(obj)))
                            tempValue = 0;
                        else
                        {
                            tempObj = (ValueType)obj;
                            dataValue = Convert.ToDouble(tempObj) - gp.baseValue;
                            // Scales the value, measured from baseValue + minValue, to pixels as
                            // full axis height times value over maxValue * coorScale. Example: 30
                            // px ticks, tickNum 10, a value 50 above the minimum, maxValue 100 and
                            // coorScale 1 give 300 * 50 / 100 = 150 px; negative results hang
                            // below the base line.
                            tempValue = (int)(coorHeight * gp.tickNum * (dataValue - gp.minValue) / (gp.maxValue * gp.coorScale));
                        }
                    }
                    // Left edge of bar j in category i: i + 1 gaps plus all earlier bars, rounded
                    // to the nearest pixel.
                    tempX = (int)Math.Round(gp.gRect1.X + (i + 1) * tickLen + (i * gp.series.Count + j) * barLen);
                    if (tempValue >= 0)
                    {
                        // Without series, colors cycle by category index; with series, they cycle
                        // by series index. The palette entry itself is passed by ref.
                        if (!gp.hasSeries)
                        {
                            StatisticGraph.setPaint(gp, tempX, gp.valueBaseLine - tempValue, (int)barLen, tempValue, ref gp.seriesColor[i % gp.seriesColor.Length], true);
                        }
                        else
                        {
                            StatisticGraph.setPaint(gp, tempX, gp.valueBaseLine - tempValue, (int)barLen, tempValue, ref gp.seriesColor[j % gp.seriesColor.Length], true);
                        }
                        gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), tempX, gp.valueBaseLine - tempValue, (int)barLen, tempValue);
                        // Hands the bar rectangle, series and category names, and the caller's
                        // StringBuilder, link and target to htmlLink.
                        StatisticGraph.htmlLink(tempX, gp.valueBaseLine - tempValue, (int)(barLen), tempValue, sb, link, target, valueName, gp.category[i]);
                        SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                        gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), tempX, gp.valueBaseLine - tempValue, (int)barLen, tempValue);
                    }
                    else
                    {
                        // Negative bars start at the base line and extend downward by the absolute
                        // height.
                        if (!gp.hasSeries)
                        {
                            StatisticGraph.setPaint(gp, tempX, gp.valueBaseLine, (int)barLen, System.Math.Abs(tempValue), ref gp.seriesColor[i % gp.seriesColor.Length], true);
                        }
                        else
                        {
                            StatisticGraph.setPaint(gp, tempX, gp.valueBaseLine, (int)barLen, System.Math.Abs(tempValue), ref gp.seriesColor[j % gp.seriesColor.Length], true);
                        }
                        gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), tempX, gp.valueBaseLine, (int)barLen, System.Math.Abs(tempValue));
                        StatisticGraph.htmlLink(tempX, gp.valueBaseLine, (int)barLen, System.Math.Abs(tempValue), sb, link, target, valueName, gp.category[i]);
                        SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                        gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), tempX, gp.valueBaseLine, (int)barLen, System.Math.Abs(tempValue));
                    }

                    if (gp.dispValueOntop && GraphParam.isValid(obj) && ifDraw)
                    {
                        obj = gp.getFormattedValue(obj);
                        SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(obj.ToString()));
                        x = tempX + (int)barLen / 2 - DrawBase_Fields.TR.Width / 2;
                        // Positive values print 3 px above the bar top; for negative ones
                        // tempValue is pushed further down by the text height plus 3 px, so the
                        // text lands below the bar end.
                        if (tempValue < 0)
                            tempValue = tempValue - DrawBase_Fields.TR.Height - 3;
                        else
                            tempValue = tempValue + 3;
                        y = gp.valueBaseLine - tempValue;
                        gp.GFV_VALUE.outText(x, y, obj.ToString());
                    }
                }
                i++;
            }
            // Redraws the base line over the bars, then a slanted stub from its right end, up and
            // to the right by the depth offset.
            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
            gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.valueBaseLine, gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine);
            gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine, (int)(gp.gRect1.X + gp.gRect1.Width + categorySpanLen), (int)(gp.valueBaseLine - categorySpanLen));
        }
    }
}
