/*
 * Draws a column chart inside a 3D box, rendering each bar as a cube through
 * StatisticGraph.drawRectCube into the Graphics held by a shared GraphParam. drawGraph runs the
 * same layout sequence and bar-width rules as the flat column chart. It then shrinks and centres
 * graphRect to exactly the space the bars and depth need, and splits it into a front plane
 * (gRect1) and a back plane (gRect2) offset by the depth. Walking the ticks gives the axis labels
 * and the base line row. Bars are then measured from that row and drawn category by category,
 * series by series.
 */
namespace com.fenterel.bases.graph{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Text;
    using com.fenterel.bases.graph;
    using System.Windows.Forms;

    public class DrawCol3DObj : DrawBase
    {
        internal GraphParam gp;

        public DrawCol3DObj(GraphParam graphParam)
        {
            gp = graphParam;
        }

        /// <summary>
        /// Unlike the flat chart, coorWidth is left as configured, so categorySpanLen gives real
        /// depth.
        /// </summary>
        public virtual void  drawGraph(StringBuilder  sb, String link, String target)
        {
            gp.initGraphInset();
            gp.createCoorValue();
            StatisticGraph.drawLegend(sb, link, target, gp);
            StatisticGraph.drawTitle(gp);
            StatisticGraph.drawLabel(gp);
            StatisticGraph.keepGraphSpace(gp);
            gp.adjustCoorInset();
            gp.graphRect = new System.Drawing.Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
            if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
                return ;
            if (gp.coorWidth < 0 || gp.coorWidth > 10000)
                gp.coorWidth = 0;
            double categorySpanLen, coorHeight, tickLen, barLen;
            int graphLen, x, y;
            double barAndSpanLen;

            if (gp.barDistance > 0)
            {
                // Same sizing as the flat column chart: a fixed barDistance capped so bars stay at
                // least 1 px wide, otherwise gaps of categorySpan percent of a bar width.
                barAndSpanLen = (gp.graphRect.Width - gp.series.Count * gp.category.Count * (1f)) / (gp.category.Count + 1f);
                if (gp.barDistance <= barAndSpanLen) tickLen = gp.barDistance;
                else tickLen = barAndSpanLen;
                barLen = (gp.graphRect.Width - (gp.category.Count + 1) * tickLen) / (gp.series.Count * gp.category.Count);
            }
            else
            {
                barLen = gp.graphRect.Width / ((gp.category.Count + 1) * gp.categorySpan / 100d + gp.coorWidth / 200d + gp.category.Count * gp.series.Count);
                tickLen = barLen * (gp.categorySpan / 100d);
            }
            categorySpanLen = barLen * (gp.coorWidth / 200d);
            // Width the gaps, bars and depth actually need, truncated to whole pixels; graphRect
            // is narrowed to it and centred in the leftover space.
            graphLen = (int)((gp.category.Count + 1) * tickLen + categorySpanLen + gp.category.Count * gp.series.Count * barLen);
            gp.graphRect.X = gp.graphRect.X + (gp.graphRect.Width - graphLen) / 2;
            gp.graphRect.Width = graphLen;
            coorHeight = (gp.graphRect.Height - categorySpanLen) / gp.tickNum;
            // Height is recomputed the same way from whole tick intervals plus depth, then centred
            // vertically.
            graphLen = (int)(coorHeight * gp.tickNum + categorySpanLen);
            gp.graphRect.Y = gp.graphRect.Y + (gp.graphRect.Height - graphLen) / 2;
            gp.graphRect.Height = graphLen;
            gp.gRect1 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
            gp.gRect2 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
            // The front plane moves down and shrinks by the depth, keeping the bottom-left corner;
            // the back plane moves right and shrinks, keeping the top-right corner. The lines
            // drawn below join the two into a box.
            gp.gRect1.Y += (int)categorySpanLen;
            gp.gRect1.Width -= (int)categorySpanLen;
            gp.gRect1.Height -= (int)categorySpanLen;
            gp.gRect2.X += (int)categorySpanLen;
            gp.gRect2.Width -= (int)categorySpanLen;
            gp.gRect2.Height -= (int)categorySpanLen;
            // Installs a fresh 1 px pen before the axis color is set.
            SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 1));
            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
            gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y, gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height); //left line
            gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + gp.gRect1.Width, gp.gRect1.Y + gp.gRect1.Height); //lower line
            gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect2.X, gp.gRect2.Y, gp.gRect2.Width, gp.gRect2.Height); //rectangle
            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
            // These join the front and back corners at top-left, bottom-left and bottom-right,
            // which completes the box outline.
            gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y, gp.gRect2.X, gp.gRect2.Y); //Upper line
            gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.X, gp.gRect2.Y + gp.gRect2.Height); //Tilt line
            gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.X + gp.gRect2.Width, gp.gRect2.Y + gp.gRect2.Height); //right line
            StatisticGraph.drawGraphRect(gp);
            int i = 0;
            while (i <= gp.tickNum)
            {
                StatisticGraph.drawGridLine(gp, coorHeight, i);
                ValueType tickValue = (ValueType)gp.coorValue[i];
                String tempStr = tickValue.ToString();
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
                x = gp.gRect1.X - DrawBase_Fields.TR.Width - gp.tickLen;
                y = (int)(gp.gRect1.Y + gp.gRect1.Height - i * coorHeight + (DrawBase_Fields.TR.Height / 2));
                gp.GFV_YLABEL.outTextY(x, y + 10, tempStr);

                // This only records the base line row; no floor is drawn here. The match is exact,
                // so if no tick equals baseValue + minValue, valueBaseLine keeps its earlier
                // value.
                if (Convert.ToDouble(tickValue) == gp.baseValue + gp.minValue)
                {
                    gp.valueBaseLine = (int)(gp.gRect1.Y + gp.gRect1.Height - i * coorHeight);  
                }
                i++;
            }

            StatisticGraph.drawWarnLine(gp);

            // When graphTransparent is set, compositing is switched to gamma-corrected before the
            // cubes are drawn, and set the same way again after them.
            if (gp.graphTransparent)
                gp.g.CompositingQuality = CompositingQuality.GammaCorrected;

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
            Color tempColor;
            while (i < gp.category.Count)
            {
                // Centre of category i's bar group relative to the front plane, computed as in the
                // flat chart.
                base_Renamed = (int)((i + 1) * tickLen + i * barLen * gp.series.Count + barLen * gp.series.Count / 2d);
                ifDraw = i % (gp.graphXInterval + 1) == 0;//IFdraw parameter

                if (ifDraw)
                {
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                    gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + base_Renamed, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + base_Renamed, gp.gRect1.Y + gp.gRect1.Height + gp.tickLen);
                }
                str = gp.category[i].ToString().Trim();
                SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_XLABEL.getTextSize(str));
                x = gp.gRect1.X + base_Renamed - DrawBase_Fields.TR.Width / 2;
                y = (int)(gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height);
                // Category labels here are shifted 15 px left and 20 px down.
                gp.GFV_XLABEL.outText(x - 15, y + 20, str, ifDraw);

                data = (GraphDataSource)gp.graphData.get_Renamed(gp.category[i]);
                if (data == null)
                {
                    i++; continue;
                }
                for (j = 0; j < gp.series.Count; j++)//Gradually from rotation direction compared with the front, columns
                {
                    tempValue = 0;
                    valueName = gp.series[j];
                    obj = null;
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
                            // Bar height in pixels relative to the base line, as in the flat
                            // chart; a negative height is passed on unchanged to drawRectCube.
                            tempValue = (int)(coorHeight * gp.tickNum * (dataValue - gp.minValue) / (gp.maxValue * gp.coorScale));
                        }
                    }
                    // The bar's left edge is truncated here, not rounded as in the flat chart.
                    tempX = (int)(gp.gRect1.X + (i + 1) * tickLen + (i * gp.series.Count + j) * barLen);
                    // Color is a struct, so copying it into a local lets drawRectCube take it by
                    // ref without writing into the palette array.
                    if (!gp.hasSeries)
                    {
                        tempColor = gp.seriesColor[i % gp.seriesColor.Length];
                    }
                    else
                    {
                        tempColor = gp.seriesColor[j % gp.seriesColor.Length];
                    }
                    // Draws the cube with depth categorySpanLen and hands the bar rectangle,
                    // names, and the caller's StringBuilder, link and target along with it.
                    StatisticGraph.drawRectCube(gp, tempX, (int)(barLen), tempValue, (int)(categorySpanLen), 0, ref tempColor, sb, link, target, valueName, gp.category[i]);
                    if (gp.dispValueOntop && GraphParam.isValid(obj) && ifDraw)
                    {
                        obj = gp.getFormattedValue(obj);
                        SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR, gp.GFV_VALUE.getTextSize(obj.ToString()));
                        x = tempX + (int)barLen / 2 - DrawBase_Fields.TR.Width / 2;
                        // Negative values print one text height below the bar end; positive ones
                        // print 3 px above its top.
                        y = gp.valueBaseLine - tempValue;
                        if (tempValue < 0)
                            y = y + DrawBase_Fields.TR.Height;
                        else
                            y = y - 3;
                        gp.GFV_VALUE.outText(x, y, obj.ToString());
                    }
                }
                i++;
            }
            if (gp.graphTransparent)
                gp.g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;

            // Redraws the base line across the front plane over the cubes, then its slanted
            // continuation up to the back plane.
            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
            gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.valueBaseLine, gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine);
            gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine, (int)(gp.gRect1.X + gp.gRect1.Width + categorySpanLen), (int)(gp.valueBaseLine - categorySpanLen));
        }
    }
}
