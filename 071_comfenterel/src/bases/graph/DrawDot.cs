/*
 * Draws a dot chart with an optional pseudo-3D depth onto the graphics held in a shared
 * GraphParam. drawGraph first lets StatisticGraph helpers write the legend, title and labels and
 * reserve space. It then sizes and centres the plot area so that category gaps, depth and one slot
 * per category and series fill it exactly. Grid lines and Y labels are drawn bottom-up, and then a
 * front and back square for each category and series. The grid loop sets gp.valueBaseLine and the
 * dot loop reads it, so the grid must be drawn before the dots.
 */
using System;
using System.Drawing;
using System.Text;
using com.fenterel.bases.graph;

namespace com.fenterel.bases.graph
{

    /// <summary>
    /// Stateless apart from the GraphParam passed to the constructor; every layout value and the
    /// graphics target are read from and written to that object.
    /// </summary>
    public class DrawDot : DrawBase
    {
        internal GraphParam gp;

        public DrawDot(GraphParam graphParam)
        {
            gp = graphParam;
        }

        /// <summary>
        /// sb receives the legend markup built with link and target. The method returns after the
        /// legend, title and labels if the plot area is under 10 pixels in either direction.
        /// </summary>
        public virtual void drawGraph(System.Text.StringBuilder sb, String link, String target)
        {
            // Depth is forced to 0 before layout, so unless a helper below changes it, the chart
            // is flat and each back square lands on its front square.
            gp.coorWidth = 0;
            gp.initGraphInset();
            gp.createCoorValue();

            StatisticGraph.drawLegend(sb, link, target, gp);
            StatisticGraph.drawTitle(gp);
            StatisticGraph.drawLabel(gp);
            StatisticGraph.keepGraphSpace(gp);
            gp.adjustCoorInset();

            // The plot area starts as the full graph minus the insets that the helpers and
            // adjustCoorInset settled on.
            gp.graphRect = new Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);

            if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
            {
                return;
            }

            // Out-of-range depth percentages outside 0..10000 fall back to a flat chart.
            if (gp.coorWidth < 0 || gp.coorWidth > 10000)
            {
                gp.coorWidth = 0;
            }
            // Unit slot width: the width is shared by (categories + 1) gaps of categorySpan% of a
            // slot each, half of coorWidth% of a slot for depth, and one slot per category and
            // series. Example: 600px, 3 categories, 2 series, span 50, depth 0 gives a divisor of
            // 4*0.5 + 0 + 6 = 8, so rectWidth 75 and interWidth 37.5.
            double rectWidth = gp.graphRect.Width // all width(ignore coor and inter width)
                                                / ((gp.category.Count + 1) * gp.categorySpan / 100.0 + gp.coorWidth / 200.0 + gp.category.Count * gp.series.Count);
            double coorWidth = rectWidth * gp.coorWidth / 200.0;
            double interWidth = rectWidth * gp.categorySpan / 100.0;

            // Rebuilds the width from the rounded parts and centres any leftover pixels; in the
            // example it is 4*37.5 + 0 + 6*75 = 600 with nothing to centre.
            int gRectWidth = (int)((gp.category.Count + 1) * interWidth + coorWidth + gp.category.Count * gp.series.Count * rectWidth);
            gp.graphRect.X = gp.graphRect.X + (gp.graphRect.Width - gRectWidth) / 2;
            gp.graphRect.Width = gRectWidth;

            // Height of one tick step after the depth band is removed; the rebuilt height is
            // centred the same way as the width.
            double longRecHeight = (gp.graphRect.Height - coorWidth) / gp.tickNum;
            int gRectHeight = (int)(longRecHeight * gp.tickNum + coorWidth);
            gp.graphRect.Y = gp.graphRect.Y + (gp.graphRect.Height - gRectHeight) / 2;
            gp.graphRect.Height = gRectHeight;

            int textX, textY;
            Point[] points_ = null, points_2 = null;

            // gRect1 is the front face, moved down by the depth, and gRect2 is the back face,
            // moved right. Both shrink by the depth so their offset draws the 3D band.
            gp.gRect1 = new Rectangle(gp.graphRect.Location, gp.graphRect.Size);
            gp.gRect2 = new Rectangle(gp.graphRect.Location, gp.graphRect.Size);
            gp.gRect1.Y += (int)coorWidth; gp.gRect1.Width -= (int)coorWidth; gp.gRect1.Height -= (int)coorWidth;
            gp.gRect2.X += (int)coorWidth; gp.gRect2.Width -= (int)coorWidth; gp.gRect2.Height -= (int)coorWidth;

            StatisticGraph.drawGraphRect(gp);

            // paint grid lines and tick labels
            for (int yi = 0; yi <= gp.tickNum; yi++)
            {
                // line
                StatisticGraph.drawGridLine(gp, longRecHeight, yi);

                // On the bottom gridline a parallelogram floor is filled in coor3DColor and
                // outlined in coorColor. It runs from the front-left corner up by the depth,
                // across the back width, and down to the front-right corner.
                if (yi == 0)
                {
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
                    gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g),
                        SupportClass.CreateGraphicsPath(new int[] { gp.gRect1.X, (int) (gp.gRect1.X+coorWidth), (int) (gp.gRect1.X + coorWidth + gp.gRect2.Width), gp.gRect1.X + gp.gRect1.Width },
                            new int[] { (int) (gp.gRect1.Y + gp.gRect1.Height- yi*longRecHeight), (int) (gp.gRect1.Y + gp.gRect1.Height - yi*longRecHeight - coorWidth), (int) (gp.gRect1.Y + gp.gRect1.Height - yi*longRecHeight - coorWidth), (int) (gp.gRect1.Y + gp.gRect1.Height- yi*longRecHeight)}, 4));
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                    gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g),
                        SupportClass.CreateGraphicsPath(new int[]{gp.gRect1.X, (int) (gp.gRect1.X+coorWidth),
											(int) (gp.gRect1.X + coorWidth + gp.gRect2.Width),
											gp.gRect1.X + gp.gRect1.Width},
                            new int[]{(int) (gp.gRect1.Y + gp.gRect1.Height- yi*longRecHeight),
											(int) (gp.gRect1.Y + gp.gRect1.Height - yi*longRecHeight - coorWidth),
											(int) (gp.gRect1.Y + gp.gRect1.Height - yi*longRecHeight - coorWidth),
											(int) (gp.gRect1.Y + gp.gRect1.Height- yi*longRecHeight)}, 4));
                }
                // coorValue entries must be boxed numbers. The label uses dataMarkFormat when set,
                // otherwise one decimal (12.345 becomes "12.3"). Any formatting error is swallowed
                // and plain ToString text is kept.
                ValueType yValue = (ValueType)gp.coorValue[yi];
                string yLabel = yValue.ToString();
                try
                {
                    if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
                    {
                        yLabel = string.Format("{0:" + gp.dataMarkFormat + "}", Convert.ToDouble(yValue));
                    }
                    else
                    {
                        yLabel = string.Format("{0:#0.0}", Convert.ToDouble(yValue));
                    }
                }
                catch
                {
                }
                // TR is a shared rectangle resized to the label. The label ends tickLen pixels
                // left of the front face, and its y sits half a text height below the gridline.
                SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(yLabel));
                textX = gp.gRect1.X - DrawBase_Fields.TR.Width - gp.tickLen;
                textY = (int)(gp.gRect1.Y + gp.gRect1.Height - yi * longRecHeight + DrawBase_Fields.TR.Height / 2);
                gp.GFV_YLABEL.outTextY(textX, textY, yLabel);

                // An exact match with baseValue makes that gridline the value baseline for the
                // dots and gives it its own floor band. If no tick matches, valueBaseLine keeps
                // whatever gp already held.
                if (Convert.ToDouble(yValue) == gp.baseValue)
                {

                    gp.valueBaseLine = (int)(gp.gRect1.Y + gp.gRect1.Height - yi * longRecHeight);
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coor3DColor);
                    gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g),
                        SupportClass.CreateGraphicsPath(new int[] { gp.gRect1.X, (int) (gp.gRect1.X+coorWidth), (int) (gp.gRect1.X + coorWidth + gp.gRect2.Width), gp.gRect1.X + gp.gRect1.Width },
                            new int[] { (int) (gp.gRect1.Y + gp.gRect1.Height- yi*longRecHeight), (int) (gp.gRect1.Y + gp.gRect1.Height - yi*longRecHeight - coorWidth), (int) (gp.gRect1.Y + gp.gRect1.Height - yi*longRecHeight - coorWidth), (int) (gp.gRect1.Y + gp.gRect1.Height- yi*longRecHeight)}, 4));
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                    gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g),
                        SupportClass.CreateGraphicsPath(new int[]{gp.gRect1.X, (int) (gp.gRect1.X+coorWidth),
											(int) (gp.gRect1.X + coorWidth + gp.gRect2.Width),
											gp.gRect1.X + gp.gRect1.Width},
                            new int[]{(int) (gp.gRect1.Y + gp.gRect1.Height- yi*longRecHeight),
											(int) (gp.gRect1.Y + gp.gRect1.Height - yi*longRecHeight - coorWidth),
											(int) (gp.gRect1.Y + gp.gRect1.Height - yi*longRecHeight - coorWidth),
											(int) (gp.gRect1.Y + gp.gRect1.Height- yi*longRecHeight)}, 4));
                }

            } // end of for(yi), bottom->up
            // The warning line is drawn over the grid and before the dots.
            StatisticGraph.drawWarnLine(gp);
            // create buffer point arrays
            points_ = new Point[gp.series.Count];
            // Holds the front and back points of each series for the current category; it is
            // overwritten for every category.
            points_2 = new Point[gp.series.Count];

            for (int xi = 0; xi < gp.category.Count; xi++)
            {
                // Centre of the category's group, counted from the front face's left edge: the
                // gaps before it, the earlier groups, and half a group. Example: xi = 1 gives
                // 2*37.5 + 1*150 + 75 = 300.
                int x = (int)((xi + 1) * interWidth + xi * rectWidth * gp.series.Count + rectWidth * gp.series.Count / 2.0);
                // Only every (graphXInterval + 1)th category gets a tick and a value label, and
                // outText is told the same. Example: an interval of 1 marks categories 0, 2 and 4.
                bool textFloorEven = xi % (gp.graphXInterval + 1) == 0;

                // bottom line calibration
                if (textFloorEven)
                {
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                    gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g),
                        gp.gRect1.X + x, gp.gRect1.Y + gp.gRect1.Height,
                        gp.gRect1.X + x, gp.gRect1.Y + gp.gRect1.Height + gp.tickLen);
                }

                String xLabel = gp.category[xi].ToString().Trim();
                SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(xLabel));
                textX = gp.gRect1.X + x - DrawBase_Fields.TR.Width / 2;
                textY = gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height;
                // The label is centred under the tick and then moved 5 pixels left and 20 down.
                gp.GFV_XLABEL.outText(textX - 5, textY + 20, xLabel, textFloorEven);

                // Category values are looked up by the category object; the series objects are the
                // keys inside the result.
                GraphDataSource gds = (GraphDataSource)gp.graphData.get_Renamed(gp.category[xi]);

                for (int ssi = 0; ssi < gp.series.Count; ssi++)
                {
                    // Dot height above the baseline, in pixels. A null series, or a null or blank
                    // value, gives 0 and puts the dot on the baseline, with the value set to 0.0.
                    int column_high = 0;
                    object sVal = gp.series[ssi];
                    Object value = "";
                    if (sVal == null)
                    {
                        column_high = 0;
                    }
                    else
                    {
                        value = gds.get_Renamed(sVal);
                        if (value == null || value.ToString().Trim().Length == 0)
                        {
                            value = 0.0;
                            column_high = 0;
                        }
                        else
                        {
                            ValueType val = (ValueType)value;
                            double adjVal = Convert.ToDouble(val) - gp.baseValue;
                            // The value is shifted by baseValue and minValue and scaled against
                            // maxValue*coorScale over the full axis height. Example: step 40, 5
                            // ticks (200px), value 30, base 0, min 0, max 50, scale 1 gives
                            // 200*30/50 = 120.
                            column_high = (int)(longRecHeight * gp.tickNum * (adjVal - gp.minValue) / (gp.maxValue * gp.coorScale));
                        }
                    }

                    // Absolute x of the dot. Algebraically it equals gRect1.X + x from above,
                    // since (2xi+1)*S*r/2 = xi*S*r + S*r/2.
                    double points_x = gp.gRect1.X + (xi + 1) * interWidth + (2 * xi + 1) * gp.series.Count * rectWidth / 2.0;

                    Point point2 = new Point((int)(points_x), gp.valueBaseLine - column_high);
                    // The back point sits up and to the right of the front point by the depth.
                    Point point2_2 = new Point((int)(points_x + coorWidth), (int)(gp.valueBaseLine - column_high - coorWidth));

                    // The value label is printed above the dot, one VALUE_RADIUS higher, only for
                    // marked categories.
                    if (gp.dispValueOntop && GraphParam.isValid(value) && textFloorEven)
                    {
                        value = gp.getFormattedValue(value);
                        SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(value.ToString()));
                        textX = point2.X;
                        textY = point2.Y;
                        gp.GFV_VALUE.outText(textX, textY - DrawBase_Fields.VALUE_RADIUS, value.ToString());
                    }
                    // Dot squares are painted at any depth. The back square point2_2 is offset by
                    // the depth, and falls on point2 when coorWidth is 0.
                    if (gp.coorWidth >= 0)
                    {
                        // Without series, colours cycle per category; with series, they cycle per
                        // series. The modulo wraps round the palette.
                        if (!gp.hasSeries)
                        {
                            StatisticGraph.setPaint(gp, point2.X - DrawBase_Fields.VALUE_RADIUS, point2.Y - DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS, ref gp.seriesColor[xi % gp.seriesColor.Length], true);
                        }
                        else
                        {
                            StatisticGraph.setPaint(gp, point2.X - DrawBase_Fields.VALUE_RADIUS, point2.Y - DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS, ref gp.seriesColor[ssi % gp.seriesColor.Length], true);
                        }
                        // Both squares are filled with the same paint, front first and then back,
                        // so the back square is painted over the front where they overlap. Both
                        // are then outlined in coorColor.
                        gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), point2.X - DrawBase_Fields.VALUE_RADIUS, point2.Y - DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS);
                        gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), point2_2.X - DrawBase_Fields.VALUE_RADIUS, point2_2.Y - DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS);
                        SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                        gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g),
                            point2.X - DrawBase_Fields.VALUE_RADIUS, point2.Y - DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS);
                        gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g),
                            point2_2.X - DrawBase_Fields.VALUE_RADIUS, point2_2.Y - DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS, 2 * DrawBase_Fields.VALUE_RADIUS);
                    }
                    // Stores this series' points for the current category.
                    points_[ssi] = point2;
                    points_2[ssi] = point2_2;
                }
            } // end of for(xi), left->right
            // draw bottom line
            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
            // The baseline is drawn across the front face, followed by a diagonal depth edge
            // rising from its right end.
            gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g),
                        gp.gRect1.X, gp.valueBaseLine, gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine);
            gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g),
                        gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine, (int)(gp.gRect1.X + gp.gRect1.Width + coorWidth), (int)(gp.valueBaseLine - coorWidth));
        }
    }
}
