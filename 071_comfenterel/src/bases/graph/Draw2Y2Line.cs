/*
 * Draws a line chart with two value axes onto gp.g. drawGraph lays out the plot area and draws the
 * left axis ticks, labels and grid. It then plots each primary series as a polyline across the
 * categories and calls drawY2Line to plot the secondary series against a right-hand axis. Both
 * methods read and rewrite layout state held in the shared GraphParam: the plot rectangle, gRect1,
 * gRect2 and valueBaseLine. drawY2Line relies on the insets, axis values and graphics that
 * drawGraph prepares first, and it recomputes the same horizontal layout so secondary points sit
 * on the primary category positions.
 */
namespace com.fenterel.bases.graph {
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Text;

    public class Draw2Y2Line : DrawBase
    {
        /// <summary>
        /// Shared chart state: drawGraph reads its settings from here and writes its layout results
        /// back (coorWidth, graphRect, gRect1, gRect2, valueBaseLine).
        /// </summary>
        internal GraphParam gp;
        public Draw2Y2Line(GraphParam graphParam)
        {
            this.gp = graphParam;
        }

        /// <summary>
        /// The order matters. coorWidth is zeroed before the insets and axis values are built, and
        /// the legend, title and labels reserve their space before adjustCoorInset runs and the
        /// plot rectangle is taken from the final insets. link and target are only passed on to
        /// drawLegend.
        /// </summary>
        public virtual void drawGraph(StringBuilder sb, string link, string target)
        {
            this.gp.coorWidth = 0;
            this.gp.initGraphInset();
            this.gp.createCoorValue();
            StatisticGraph.drawLegend(sb, link, target, this.gp);
            StatisticGraph.drawTitle(this.gp);
            StatisticGraph.drawLabel(this.gp);
            StatisticGraph.keepGraphSpace(this.gp);
            this.gp.adjustCoorInset();
            // The plot area is the chart size minus the four insets; if either side is under 10
            // pixels, nothing more is drawn.
            this.gp.graphRect = new Rectangle(this.gp.leftInset, this.gp.topInset, ((this.gp.graphWidth - this.gp.leftInset) - this.gp.rightInset), ((this.gp.graphHeight - this.gp.topInset) - this.gp.bottomInset));
            if ((this.gp.graphRect.Width < 10) || (this.gp.graphRect.Height < 10))
            {
                return;
            }
            // A coorWidth outside 0..10000 is treated as 0, which removes the depth term from the
            // layout below.
            if ((this.gp.coorWidth < 0) || (this.gp.coorWidth > 10000))
            {
                this.gp.coorWidth = 0;
            }
            // The width is split into units: one unit per series per category, categorySpan
            // percent of a unit for each of the category-count-plus-one gaps, and coorWidth/200 of
            // a unit for depth. Example: 600 px, 4 categories, 2 series, categorySpan 50 and
            // coorWidth 0 give 2.5 + 0 + 8 = 10.5 units, so unitWidth is about 57.1 and
            // categoryGap about 28.6.
            double unitWidth = this.gp.graphRect.Width / (((((this.gp.category.Count + 1) * this.gp.categorySpan) / 100.0) + (this.gp.coorWidth / 200.0)) + (this.gp.category.Count * this.gp.series.Count));
            double coorDepth = unitWidth * (this.gp.coorWidth / 200.0);
            double categoryGap = unitWidth * (this.gp.categorySpan / 100.0);
            // Truncating the fitted width leaves a few spare pixels; the rectangle moves right by
            // half of them so the plot stays centred.
            double fitSize = (int)((((this.gp.category.Count + 1) * categoryGap) + coorDepth) + ((this.gp.category.Count * this.gp.series.Count) * unitWidth));
            this.gp.graphRect.X += (int)((this.gp.graphRect.Width - fitSize) / 2.0);
            this.gp.graphRect.Width = (int)Math.Round(fitSize);
            // tickNum must be positive. Example: height 300, coorDepth 0 and tickNum 5 give a
            // tickSpan of 60; the height is then trimmed to the fitted size and recentred the same
            // way as the width.
            double tickSpan = (this.gp.graphRect.Height - coorDepth) / ((double)this.gp.tickNum);
            fitSize = (int)((tickSpan * this.gp.tickNum) + coorDepth);
            this.gp.graphRect.Y += (int)((this.gp.graphRect.Height - fitSize) / 2.0);
            this.gp.graphRect.Height = (int)fitSize;
            // gRect1 and gRect2 each get their own copy of the final rectangle, and all later
            // coordinates are measured from gRect1.
            Rectangle graphRect = this.gp.graphRect;
            this.gp.gRect1 = new Rectangle(graphRect.Location, graphRect.Size);
            Rectangle graphRect2 = this.gp.graphRect;
            this.gp.gRect2 = new Rectangle(graphRect2.Location, graphRect2.Size);
            StatisticGraph.drawGraphRect(this.gp);
            // A pen of near-zero width is set once here for the ticks, markers and lines drawn
            // below.
            SupportClass.GraphicsManager.manager.SetPen(this.gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 1E-05f));
            // Draws tickNum + 1 ticks, from the bottom edge (i = 0) upward, so coorValue needs
            // that many entries. Each tick gets a short mark inward from the left edge, a grid
            // line and a label.
            for (int i = 0; i <= this.gp.tickNum; i++)
            {
                int tickY = (int)((this.gp.gRect1.Y + this.gp.gRect1.Height) - (i * tickSpan));
                SupportClass.GraphicsManager.manager.SetColor(this.gp, this.gp.coorColor);
                this.gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(this.gp.g), this.gp.gRect1.X, tickY, this.gp.gRect1.X + this.gp.tickLen, tickY);
                StatisticGraph.drawGridLine(this.gp, tickSpan, i);
                object valueObj = this.gp.coorValue[i];
                string label = valueObj.ToString();
                // A non-blank dataMarkFormat is used as the numeric format, otherwise one decimal
                // place. If the value is not numeric or the format throws, the label keeps its
                // plain ToString text.
                try
                {
                    if ((this.gp.dataMarkFormat != null) && (this.gp.dataMarkFormat.Trim().Length > 0))
                    {
                        label = string.Format("{0:" + this.gp.dataMarkFormat + "}", Convert.ToDouble(valueObj));
                    }
                    else
                    {
                        label = string.Format("{0:#0.0}", Convert.ToDouble(valueObj));
                    }
                }
                catch (Exception)
                {
                }
                SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, this.gp.GFV_YLABEL.getTextSize(label));
                // The label ends just left of the tick mark; its y is moved down by half the text
                // height plus 5 pixels.
                int labelX = (this.gp.gRect1.X - DrawBase_Fields.TR.Width) - this.gp.tickLen;
                int labelY = (int)((((this.gp.gRect1.Y + this.gp.gRect1.Height) - (i * tickSpan)) + (DrawBase_Fields.TR.Height / 2)));
                this.gp.GFV_YLABEL.outTextY(labelX, labelY + 5, label);
                // The tick whose value exactly equals baseValue + minValue becomes the line that
                // point heights are measured from. If no tick matches, valueBaseLine keeps
                // whatever it held before.
                if (Convert.ToDouble(valueObj) == (this.gp.baseValue + this.gp.minValue))
                {
                    this.gp.valueBaseLine = (int)(((this.gp.gRect1.Y + this.gp.gRect1.Height) - (i * tickSpan)));
                }
            }
            StatisticGraph.drawWarnLine(this.gp);
            // lastPoints holds each series' previous point so that consecutive categories can be
            // joined; both arrays start as Point.Empty.
            System.Drawing.Point[] lastPoints = new System.Drawing.Point[this.gp.series.Count];
            System.Drawing.Point[] markerPoints = new System.Drawing.Point[this.gp.series.Count];
            for (int j = 0; j < this.gp.category.Count; j++)
            {
                // This is the centre of category j's group: j + 1 gaps, plus j full groups, plus
                // half a group. With the numbers above, category 0 sits about 28.6 + 57.1 = 85.7
                // px from the left edge.
                int categoryX = (int)((((j + 1) * categoryGap) + ((j * unitWidth) * this.gp.series.Count)) + ((unitWidth * this.gp.series.Count) / 2.0));
                // Only every (graphXInterval + 1)-th category, counting from 0, gets an x tick,
                // value text and markers; with graphXInterval 2 that is categories 0, 3, 6 and so
                // on. Points and lines are still computed and drawn for every category.
                bool showLabel = (j % (this.gp.graphXInterval + 1)) == 0;
                if (showLabel)
                {
                    SupportClass.GraphicsManager.manager.SetColor(this.gp, this.gp.coorColor);
                    this.gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(this.gp.g), (int)(this.gp.gRect1.X + categoryX), (int)(this.gp.gRect1.Y + this.gp.gRect1.Height), (int)(this.gp.gRect1.X + categoryX), (int)((this.gp.gRect1.Y + this.gp.gRect1.Height) + this.gp.tickLen));
                }
                string text = this.gp.category[j].ToString().Trim();
                SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, this.gp.GFV_XLABEL.getTextSize(text));
                int x = ((int)(this.gp.gRect1.X + categoryX)) - (DrawBase_Fields.TR.Width / 2);
                int y = (((this.gp.gRect1.Y + this.gp.gRect1.Height) + this.gp.tickLen) + DrawBase_Fields.TR.Height);
                // The label is centred on the category, then shifted 10 px left and 20 px down;
                // showLabel is handed to outText along with the text.
                this.gp.GFV_XLABEL.outText(x - 10, y + 20, text, showLabel);
                // This category's values are looked up in its GraphDataSource by series key.
                GraphDataSource source = (GraphDataSource)this.gp.graphData.get_Renamed(this.gp.category[j]);
                for (int k = 0; k < this.gp.series.Count; k++)
                {
                    int valueHeight = 0;
                    object key = this.gp.series[k];
                    object dataValue = "";
                    System.Drawing.Point current = System.Drawing.Point.Empty;
                    // A null series key, or a value that fails isValid, leaves current as
                    // Point.Empty with a height of 0.
                    if (key == null)
                    {
                        current = System.Drawing.Point.Empty;
                        valueHeight = 0;
                    }
                    else
                    {
                        dataValue = source.get_Renamed(key);
                        if (!GraphParam.isValid(dataValue))
                        {
                            current = System.Drawing.Point.Empty;
                            dataValue = 0.0;
                            valueHeight = 0;
                        }
                        else
                        {
                            // The height is the value above baseValue and minValue, scaled so that
                            // maxValue * coorScale spans the full tick height. Example: tickSpan
                            // 60, tickNum 5, value 50, minValue 0, maxValue 100 and coorScale 1
                            // give 300 * 50 / 100 = 150 px above valueBaseLine.
                            double value = Convert.ToDouble(dataValue) - this.gp.baseValue;
                            valueHeight = (int)(((tickSpan * this.gp.tickNum) * (value - this.gp.minValue)) / (this.gp.maxValue * this.gp.coorScale));
                            // This equals the category centre, so all series of one category are
                            // plotted on the same vertical line.
                            double pointX = (this.gp.gRect1.X + ((j + 1) * categoryGap)) + ((((2.0 * j) + 1.0) * this.gp.series.Count) * unitWidth) / 2.0;
                            current = new Point((int)pointX, (this.gp.valueBaseLine - valueHeight));
                        }
                    }
                    System.Drawing.Point marker = current;
                    // Value text is placed VALUE_RADIUS above the point, formatted by
                    // getFormattedValue. It appears only for valid, non-empty points in labelled
                    // categories, and only when dispValueOntop is set.
                    if (((!current.IsEmpty && this.gp.dispValueOntop) && GraphParam.isValid(dataValue)) && showLabel)
                    {
                        dataValue = this.gp.getFormattedValue(dataValue);
                        SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, this.gp.GFV_VALUE.getTextSize(dataValue.ToString()));
                        int textX = current.X;
                        int textY = current.Y;
                        this.gp.GFV_VALUE.outText(textX, textY - DrawBase_Fields.VALUE_RADIUS, dataValue.ToString());
                    }
                    // Square markers appear only on a flat chart (coorWidth 0) with drawLineRect
                    // set. Each is outlined in the axis colour, with side 2 * VALUE_RADIUS around
                    // the point, and then filled in the series colour.
                    if (((!current.IsEmpty && (this.gp.coorWidth == 0)) && this.gp.drawLineRect) && showLabel)
                    {
                        SupportClass.GraphicsManager.manager.SetColor(this.gp, this.gp.coorColor);
                        this.gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(this.gp.g), (current.X - DrawBase_Fields.VALUE_RADIUS), (current.Y - DrawBase_Fields.VALUE_RADIUS), (2 * DrawBase_Fields.VALUE_RADIUS), (2 * DrawBase_Fields.VALUE_RADIUS));
                        this.gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(this.gp.g), (int) (marker.X - DrawBase_Fields.VALUE_RADIUS), (int) (marker.Y - DrawBase_Fields.VALUE_RADIUS), (int) (2 * DrawBase_Fields.VALUE_RADIUS), (int) (2 * DrawBase_Fields.VALUE_RADIUS));
                        SupportClass.GraphicsManager.manager.SetColor(this.gp, this.gp.seriesColor[k % this.gp.seriesColor.Length]);
                        this.gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(this.gp.g), (current.X - DrawBase_Fields.VALUE_RADIUS), (current.Y - DrawBase_Fields.VALUE_RADIUS), (2 * DrawBase_Fields.VALUE_RADIUS), (2 * DrawBase_Fields.VALUE_RADIUS));
                        this.gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(this.gp.g), (int) (marker.X - DrawBase_Fields.VALUE_RADIUS), (int) (marker.Y - DrawBase_Fields.VALUE_RADIUS), (int) (2 * DrawBase_Fields.VALUE_RADIUS), (int) (2 * DrawBase_Fields.VALUE_RADIUS));
                    }
                    // Series colours cycle through seriesColor by index; for example, series 5
                    // with 4 colours uses colour 1. The previous and current points go to
                    // gp.drawLine, and current then becomes the previous point for the next
                    // category.
                    SupportClass.GraphicsManager.manager.SetColor(this.gp, this.gp.seriesColor[k % this.gp.seriesColor.Length]);
                    this.gp.drawLine(ref lastPoints[k], ref current);
                    ref System.Drawing.Point lastPoint = ref lastPoints[k];
                    lastPoint = current;
                    ref System.Drawing.Point markerPoint = ref markerPoints[k];
                    markerPoint = marker;
                }
            }
            // The base line is drawn after the points, so it lies over them. It must be drawn
            // before drawY2Line runs, because that call overwrites valueBaseLine.
            SupportClass.GraphicsManager.manager.SetColor(this.gp, this.gp.coorColor);
            this.gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(this.gp.g), this.gp.gRect1.X, this.gp.valueBaseLine, this.gp.gRect1.X + this.gp.gRect1.Width, this.gp.valueBaseLine);
            drawY2Line(this.gp, this.gp.series.Count);
        }

        /// <summary>
        /// Plots gp.series2 against a right-hand axis built from tickNum2, coorValue2, minValue2,
        /// maxValue2, baseValue2 and coorScale2. It rebuilds the plot rectangle from the insets
        /// drawGraph left in gp and uses gp.series.Count for the x layout, so secondary points line
        /// up with the primary category centres. series1Count offsets the colour index so the
        /// secondary series continue the palette.
        /// </summary>
        public static void drawY2Line(GraphParam gp, int series1Count)
        {
            gp.graphRect = new Rectangle(gp.leftInset, gp.topInset, ((gp.graphWidth - gp.leftInset) - gp.rightInset), ((gp.graphHeight - gp.topInset) - gp.bottomInset));
            if ((gp.graphRect.Width < 10) || (gp.graphRect.Height < 10))
            {
                return;
            }
            if ((gp.coorWidth < 0) || (gp.coorWidth > 10000))
            {
                gp.coorWidth = 0;
            }
            double unitWidth = gp.graphRect.Width / (((((gp.category.Count + 1) * gp.categorySpan) / 100.0) + (gp.coorWidth / 200.0)) + (gp.category.Count * gp.series.Count));
            double coorDepth = unitWidth * (gp.coorWidth / 200.0);
            double categoryGap = unitWidth * (gp.categorySpan / 100.0);
            double fitSize = (int)((((gp.category.Count + 1) * categoryGap) + coorDepth) + ((gp.category.Count * gp.series.Count) * unitWidth));
            gp.graphRect.X += (int)((gp.graphRect.Width - fitSize) / 2.0);
            gp.graphRect.Width = (int)Math.Round(fitSize);
            // The vertical scale uses tickNum2, so if that differs from tickNum the trimmed height
            // and vertical offset can differ slightly from the left axis.
            double tickSpan = (gp.graphRect.Height - coorDepth) / ((double)gp.tickNum2);
            fitSize = (int)((tickSpan * gp.tickNum2) + coorDepth);
            gp.graphRect.Y += (int)((gp.graphRect.Height - fitSize) / 2.0);
            gp.graphRect.Height = (int)fitSize;
            Rectangle graphRect = gp.graphRect;
            gp.gRect1 = new Rectangle(graphRect.Location, graphRect.Size);
            Rectangle graphRect2 = gp.graphRect;
            gp.gRect2 = new Rectangle(graphRect2.Location, graphRect2.Size);
            // Draws tickNum2 + 1 ticks inward from the right edge, with labels to their right, so
            // coorValue2 needs that many entries. Unlike the left axis, there is no default format
            // here, and an exception from formatting is not caught.
            for (int i = 0; i <= gp.tickNum2; i++)
            {
                int tickY = (int)((gp.gRect1.Y + gp.gRect1.Height) - (i * tickSpan));
                SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), (int)((gp.gRect1.X + gp.gRect1.Width) - gp.tickLen), tickY, gp.gRect1.X + gp.gRect1.Width, tickY);
                object valueObj = gp.coorValue2[i];
                string label = valueObj.ToString();
                if ((gp.dataMarkFormat2 != null) && (gp.dataMarkFormat2.Trim().Length > 0))
                {
                    label = string.Format("{0:" + gp.dataMarkFormat2 + "}", Convert.ToDouble(valueObj));
                }
                SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_YLABEL.getTextSize(label));
                int labelX = (gp.gRect1.X + gp.gRect1.Width) + gp.tickLen;
                int labelY = (int)((((gp.gRect1.Y + gp.gRect1.Height) - (i * tickSpan)) + (DrawBase_Fields.TR.Height / 2)));
                gp.GFV_YLABEL.outText(labelX, labelY + 5, label);
                // Overwrites valueBaseLine with the secondary zero tick (baseValue2 + minValue2).
                // If no tick matches, the primary base line position stays, and secondary heights
                // are measured from it.
                if (Convert.ToDouble(valueObj) == (gp.baseValue2 + gp.minValue2))
                {
                    gp.valueBaseLine = (int) ((gp.gRect1.Y + gp.gRect1.Height) - (i * tickSpan));
                }
            }
            SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 1E-05f));
            System.Drawing.Point[] lastPoints = new System.Drawing.Point[gp.series2.Count];
            System.Drawing.Point[] markerPoints = new System.Drawing.Point[gp.series2.Count];
            for (int j = 0; j < gp.category.Count; j++)
            {
                GraphDataSource source = (GraphDataSource) gp.graphData.get_Renamed(gp.category[j]);
                for (int k = 0; k < gp.series2.Count; k++)
                {
                    int valueHeight = 0;
                    object key = gp.series2[k];
                    object dataValue = "";
                    System.Drawing.Point current = System.Drawing.Point.Empty;
                    if (key == null)
                    {
                        valueHeight = 0;
                    }
                    else
                    {
                        dataValue = source.get_Renamed(key);
                        if (!GraphParam.isValid(dataValue))
                        {
                            valueHeight = 0;
                        }
                        else
                        {
                            double value = Convert.ToDouble(dataValue) - gp.baseValue2;
                            // Same scaling as for the primary series, but against maxValue2 *
                            // coorScale2 and the secondary tick span.
                            valueHeight = (int)(((tickSpan * gp.tickNum2) * (value - gp.minValue2)) / (gp.maxValue2 * gp.coorScale2));
                            double pointX = (gp.gRect1.X + ((j + 1) * categoryGap)) + ((((2.0 * j) + 1.0) * gp.series.Count) * unitWidth) / 2.0;
                            current = new Point((int)pointX, (gp.valueBaseLine - valueHeight));
                        }
                    }
                    System.Drawing.Point marker = current;
                    // Same labelling rule as the primary loop: only every (graphXInterval + 1)-th
                    // category gets value text and markers.
                    bool showLabel = (j % (gp.graphXInterval + 1)) == 0;
                    if (((!current.IsEmpty && gp.dispValueOntop) && GraphParam.isValid(dataValue)) && showLabel)
                    {
                        dataValue = gp.getFormattedValue(dataValue, gp.dataMarkFormat2);
                        SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(dataValue.ToString()));
                        int textX = current.X;
                        int textY = current.Y;
                        gp.GFV_VALUE.outText(textX, textY - DrawBase_Fields.VALUE_RADIUS, dataValue.ToString());
                    }
                    // Secondary markers are filled circles rather than squares, using colour index
                    // series1Count + k; for example, 3 primary series and 8 colours put secondary
                    // series 0 on colour 3.
                    if (((!current.IsEmpty && (gp.coorWidth == 0)) && gp.drawLineRect) && showLabel)
                    {
                        SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                        SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 1E-05f));
                        gp.g.DrawEllipse(SupportClass.GraphicsManager.manager.GetPen(gp.g), (current.X - DrawBase_Fields.VALUE_RADIUS), (current.Y - DrawBase_Fields.VALUE_RADIUS), (2 * DrawBase_Fields.VALUE_RADIUS), (2 * DrawBase_Fields.VALUE_RADIUS));
                        SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[(series1Count + k) % gp.seriesColor.Length]);
                        gp.g.FillEllipse(SupportClass.GraphicsManager.manager.GetPaint(gp.g), (current.X - DrawBase_Fields.VALUE_RADIUS), (current.Y - DrawBase_Fields.VALUE_RADIUS), (2 * DrawBase_Fields.VALUE_RADIUS), (2 * DrawBase_Fields.VALUE_RADIUS));
                    }
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[(series1Count + k) % gp.seriesColor.Length]);
                    // Joins this series' previous point to the current one, then keeps current as
                    // the previous point for the next category.
                    gp.drawLine(ref lastPoints[k], ref current);
                    ref System.Drawing.Point lastPoint = ref lastPoints[k];
                    lastPoint = current;
                    markerPoints[k] = marker;
                }
            }
        }
    }
}
