/*
 * Draws a 270-degree dial gauge. Its coloured bands end at the category values, its tick marks and
 * labels come from the coordinate values, and a needle points at the value of the category named
 * "value". prepareMeter must run after createCoorValue and before the legend. It takes the "value"
 * and "begin" categories out and sorts the rest by value. It keeps the ticks at or above the begin
 * value and replaces gp.category with the sorted remaining categories. drawGraph then fits a
 * centred square and draws rim, bands, inner mask, ticks, needle and hub in that order, each
 * painting over the last.
 */
using System;


namespace com.fenterel.bases.graph
{
	public class DrawMeter:DrawBase
	{
		internal GraphParam gp;
		
		/// <summary>
		/// These are the scale ends in data units. minTick ends up as the first tick at or above
		/// beginVal, and maxTick as the top tick if that one is kept; band and needle angles map
		/// between the two.
		/// </summary>
		internal double minTick = 0;
		internal double maxTick = 0;
		/// <summary>
		/// dValue and beginVal come from the "value" and "begin" categories and stay 0 when those
		/// are absent; ticks below beginVal are dropped.
		/// </summary>
		internal double dValue = 0;
		internal double beginVal = 0;
		/// <summary>
		/// vCategory, vValues and vTickValues are only ever appended to, so a second drawGraph on
		/// the same instance adds to what the first one left.
		/// </summary>
		internal System.Collections.ArrayList vCategory = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
		internal System.Collections.ArrayList vValues = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
		internal System.Collections.ArrayList vTickValues = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
		
		
		public DrawMeter(GraphParam graphParam)
		{
			gp = graphParam;
		}

		private void  prepareMeter()
		{
			int catgnum = gp.category.Count;
		
			// Each category needs a string name and an entry in graphData; otherwise gds is null
			// and getValue throws. Only the first value is read, and invalid values count as 0.0.
			for (int j = 0; j < catgnum; j++)
			{
				System.String catg = ((System.String) gp.category[j]);
				GraphDataSource gds = ((GraphDataSource) gp.graphData.get_Renamed(catg));
				System.Object oo = gds.getValue(0);
				System.ValueType value_Renamed;
				if (!GraphParam.isValid(oo))
					value_Renamed = 0.0;
				else
					value_Renamed = (System.ValueType) oo;
				
				// Names compare case-insensitively. Example: low 30, value 55, high 80 and mid 60
				// give dValue 55 and bands low, high, mid; sortValue then orders them low, mid,
				// high.
				if (catg.ToUpper().Equals("value".ToUpper()))
				{
					dValue = System.Convert.ToDouble(value_Renamed);
				}
				else if (catg.ToUpper().Equals("begin".ToUpper()))
				{
					minTick = System.Convert.ToDouble(value_Renamed);
					beginVal = minTick;
				}
				else
				{
					vCategory.Add(catg);
					vValues.Add(value_Renamed);
				}
			}

            sortValue();
			int validNum = 0;
			int k;
			// Example: ticks 0, 25, 50, 75, 100 with begin 20 keep 25 through 100, so minTick is
			// 25 and maxTick is 100. maxTick is set only if the top tick is kept.
			for (k = 0; k <= gp.tickNum; k++)
			{
				System.ValueType val = (System.ValueType) gp.coorValue[k];
				double fVal = System.Convert.ToDouble(val);
				
				if (fVal < beginVal)
					continue;
				
				if (validNum == 0)
				{
					minTick = fVal;
					validNum++;
				}
				
				vTickValues.Add(val);
				if (k == gp.tickNum)
					maxTick = System.Convert.ToDouble(val);
			}
			gp.category = vCategory;
		}

        /// <summary>
        /// Ascending exchange sort of vValues that swaps vCategory in step, so each name keeps its
        /// value. Values are compared by parsing their ToString text, and equal values are not
        /// swapped.
        /// </summary>
        private void sortValue()
        {
            for (int i = 0; i < vValues.Count - 1; i++)
            {
                for (int j = i + 1; j < vValues.Count; j++)
                {
                    bool sign;
                    double x1 = double.Parse(vValues[i].ToString());
                    double x2 = double.Parse(vValues[j].ToString());
                    sign = (x1.CompareTo(x2)) > 0;
                    if (sign == true)
                    {
                        object t = vValues[i];
                        object tc = vValues[j];
                        vValues[i] = tc;
                        vValues[j] = t;
                        t = vCategory[i];
                        tc = vCategory[j];
                        vCategory[i] = tc;
                        vCategory[j] = t;
                    }
                }
            }
        }

        /// <summary>
        /// sb, link and target reach only drawLegend; the dial itself writes no per-band link
        /// markup.
        /// </summary>
        public virtual void drawGraph(System.Text.StringBuilder sb, System.String link, System.String target)
        {
            System.Drawing.Drawing2D.GraphicsPath graphicsPath = null;
            gp.initGraphInset();
            gp.createCoorValue();
            prepareMeter();
            StatisticGraph.drawLegend(sb, link, target, gp);
            StatisticGraph.drawTitle(gp);
            StatisticGraph.drawLabel(gp);
            StatisticGraph.keepGraphSpace(gp);

            int availW = gp.graphWidth - gp.leftInset - gp.rightInset;
            int availH = gp.graphHeight - gp.topInset - gp.bottomInset;
            int minSize;
            // The dial uses a square of the shorter side, centred along the longer one: 400 wide
            // and 300 high gives a 300 px square and 50 px more left inset.
            if (availW < availH)
            {
                minSize = availW;
                gp.topInset += (availH - availW) / 2;
            }
            else
            {
                minSize = availH;
                gp.leftInset += (availW - availH) / 2;
            }

            gp.graphRect = new System.Drawing.Rectangle(gp.leftInset, gp.topInset, minSize, minSize);

            double r;    // radius
            double x, y; // location

            // This is integer division, so a 301 px square gives radius 150.
            double centerx = minSize / 2;
            r = centerx;

            if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
                return;

            gp.gRect2 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
            int xx, yy;
            int yy1;
            int j;
            double angle1 = 0;
            double angle2;
            double kk;
            x = gp.leftInset;
            y = gp.topInset;
            xx = (int)(gp.leftInset + centerx);
            yy = (int)(gp.topInset + centerx);
            angle1 = SupportClass.DegreesToRadians(angle1);

            int catgnum = gp.category.Count;

            // draw white space arc
            float linewidth = 2.5f;
            SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, linewidth));
            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);

            graphicsPath = SupportClass.Arc2DSupport.CreateArc2D((float)x, (float)y, (float)(2 * r), (float)(2 * r), -60, 300, 1);
            gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), graphicsPath);
            if (gp.graphBackColor.IsEmpty)
                gp.graphBackColor = System.Drawing.Color.White;
            // Cutting r by 2 and moving x and y in by 2 keeps the circle concentric: the box loses
            // 4 px per side length and its centre stays at xx, yy.
            linewidth -= 0.5f;
            r -= linewidth;
            x += linewidth;
            y += linewidth;
            SupportClass.GraphicsManager.manager.SetColor(gp, gp.graphBackColor);
            graphicsPath = SupportClass.Arc2DSupport.CreateArc2D((float)x, (float)y, (float)(2 * r), (float)(2 * r), -60, 300, 1);
            gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), graphicsPath);


            // draw meter arc
            double k;
            int m, n, alen, blen, dlen;
            double begin;
            double angleBegin = 0;
            double valBegin = 0;

            // k is degrees per data unit over 270 degrees. minTick sits at 225 (lower left, as the
            // tick maths below shows) and maxTick at -45 (lower right). Equal minTick and maxTick
            // make k infinite.
            k = 270 / (maxTick - minTick);
            angle1 = (beginVal - minTick) * k;
            begin = 225 - angle1;

            angleBegin = begin;
            valBegin = beginVal;

            // Bands run end to end toward smaller angles, each sweeping (value - previous value) *
            // k degrees from where the last one ended. Example: ticks 0..100 give k = 2.7. With
            // begin 0 and values 30, 60, 80 the bands run 225 to 144, 144 to 63 and 63 to 9,
            // leaving 80..100 as background.
            for (j = 0; j < vValues.Count; j++)
            {
                double temp = Convert.ToDouble((System.ValueType)vValues[j]);
                angle1 = (temp-valBegin) * k;
                angle2 = angleBegin - angle1;

                bool upperMid = angleBegin > 135 || angleBegin < 45;
                StatisticGraph.setPaint(gp, (int)x, (int)y, (int)(2 * r), (int)(2 * r), ref gp.seriesColor[j%gp.seriesColor.Length], upperMid);
                graphicsPath = SupportClass.Arc2DSupport.CreateArc2D((float)x, (float)y, (float)(2 * r), (float)(2 * r), (float)angle2, (float)angle1, 2);
                gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), graphicsPath);
                angleBegin = angle2;
                valBegin = temp;
            }

            // draw white space arc
            double ganle = r / 15;
            kk = r - ganle;

            SupportClass.GraphicsManager.manager.SetColor(gp, gp.graphBackColor);
            graphicsPath = SupportClass.Arc2DSupport.CreateArc2D((float)(x + ganle), (float)(y + ganle), (float)(2 * kk), (float)(2 * kk), -60, 300, 1);
            gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), graphicsPath);
            graphicsPath = SupportClass.Arc2DSupport.CreateArc2D((float)(x + ganle), (float)(y + ganle), (float)(2 * kk), (float)(2 * kk), -45, 270, 0);
            SupportClass.GraphicsManager.manager.SetColor(gp, System.Drawing.Color.Black);
            SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 0.1f));
            gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), graphicsPath);

            // draw tick and labels
            k = 270f / (vTickValues.Count - 1);
            for (j = 0; j < vTickValues.Count; j++)
            {
                double tlen;
                // Even ticks are major (2 px wide, 1.3 * ganle long) and odd ones minor (1 px, 0.6
                // * ganle); both run inward from the rim at radius r.
                if (j % 2 == 0)
                {
                    SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 2));
                    tlen = ganle * 1.30;
                }
                else
                {
                    SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 1));
                    tlen = ganle * 0.60;
                }

                angle1 = 225 - j * k;
                angle2 = SupportClass.DegreesToRadians(angle1);
                m = xx + (int)((r - tlen) * Math.Cos(angle2));
                n = yy - (int)((r - tlen) * Math.Sin(angle2));
                alen = xx + (int)(r * Math.Cos(angle2));
                blen = yy - (int)(r * Math.Sin(angle2));
                dlen = xx + (int)((r + tlen) * Math.Cos(angle2));
                yy1 = yy - (int)((r + tlen) * Math.Sin(angle2));

                SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), m, n, alen, blen);

                System.Object tempObject;
                tempObject = vTickValues[j];
                System.String strVal = ((System.ValueType)tempObject).ToString();
                try
                {
                    if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
                    {
                        strVal = System.String.Format("{0:" + gp.dataMarkFormat + "}", Convert.ToDouble(tempObject));
                    }
                }
                catch { }
                double xLabelAngle = angle1;
                int xLabelW = gp.GFV_XLABEL.getTextSize(strVal).Width;
                int xLabelH = gp.GFV_XLABEL.getTextSize(strVal).Height;
                // Folding into 0..360 makes -45 read as 315. Labels on the left half (90 to 270)
                // start 2 px right of the tick's inner end, and the rest end 2 px left of it, so
                // all labels sit inside the dial.
                if (xLabelAngle < 0)
                    xLabelAngle = xLabelAngle + 360;
                if (xLabelAngle >= 90 && xLabelAngle < 270)
                {
                    m = m + 2;
                }
                else
                {
                    m = m - xLabelW - 2;
                }

                n = n + xLabelH / 2;

                bool marked = j % (gp.graphXInterval + 1) == 0;
                gp.GFV_XLABEL.outText(m, n + 10, strVal, marked);
            }

            // draw point
            kk = r - ganle + 3;
            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);

            k = 270 / (maxTick - minTick);
            angle1 = 225 - (dValue - minTick) * k;
            
            angle2 = SupportClass.DegreesToRadians(angle1);
            m = (int)(xx + kk * Math.Cos(angle2));
            n = (int)(yy - kk * Math.Sin(angle2));
            // The tail corners lie r / 8 from the centre, 10 degrees either side of the reversed
            // direction (adding 3.14159 turns it half a turn), which makes a thin triangle through
            // the centre.
            double dblAngle = SupportClass.DegreesToRadians(10);
            kk = r / 8;
            alen = (int)(xx + kk * Math.Cos(angle2 + dblAngle + 3.14159));
            blen = (int)(yy - kk * Math.Sin(angle2 + dblAngle + 3.14159));
            dlen = (int)(xx + kk * Math.Cos(angle2 - dblAngle + 3.14159));
            yy1 = (int)(yy - kk * Math.Sin(angle2 - dblAngle + 3.14159));
            int[] arrayX = {m, alen, dlen};
            int[] arrayY = {n, blen, yy1};

            System.Drawing.Color xxc1 = System.Drawing.Color.LightGray;
            System.Drawing.Color xxc2 = System.Drawing.Color.DarkGray;

            // Needle colours follow the background's signed ARGB. Below the first threshold they
            // are cyan and white. Between the two thresholds they are two lighter shades, with
            // channels divided by 0.7 twice. Otherwise they are two darker shades multiplied by
            // 0.7 twice, so a channel of 200 gives 140 and then 98.
            int argb = gp.graphBackColor.ToArgb();
            if (argb < - 10197916)
            {
                xxc1 = System.Drawing.Color.Cyan;
                xxc2 = System.Drawing.Color.White;
            }
            else if (argb < -8355712)
            {
                System.Drawing.Color xxc = gp.graphBackColor;
                // Dividing by 0.7 can give channels above 255, so they are capped at 255.
                xxc1 = System.Drawing.Color.FromArgb(Math.Min(255, Convert.ToInt32(xxc.R / 0.7f)), Math.Min(255, Convert.ToInt32(xxc.G / 0.7f)), Math.Min(255, Convert.ToInt32(xxc.B / 0.7f)));
                System.Drawing.Color xxc3 = xxc1;
                xxc2 = System.Drawing.Color.FromArgb(Math.Min(255, Convert.ToInt32(xxc3.R / 0.7f)), Math.Min(255, Convert.ToInt32(xxc3.G / 0.7f)), Math.Min(255, Convert.ToInt32(xxc3.B / 0.7f)));
            }
            else
            {
                System.Drawing.Color xxc = gp.graphBackColor;
                xxc1 = System.Drawing.Color.FromArgb(Convert.ToInt32(xxc.R * 0.7f), Convert.ToInt32(xxc.G * 0.7f), Convert.ToInt32(xxc.B * 0.7f));
                System.Drawing.Color xxc3 = xxc1;
                xxc2 = System.Drawing.Color.FromArgb(Convert.ToInt32(xxc3.R * 0.7f), Convert.ToInt32(xxc3.G * 0.7f), Convert.ToInt32(xxc3.B * 0.7f));
            }
            // The needle is filled through setPaint over a box from the tip to the second tail
            // corner, then outlined 1 px in xxc2.
            StatisticGraph.setPaint(gp, arrayX[0], arrayY[0], arrayX[2] - arrayX[0], arrayY[2] - arrayY[0], ref xxc1, true);
            gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(arrayX, arrayY, 3));
            SupportClass.GraphicsManager.manager.SetColor(gp, xxc2);
            SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 1));
            gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(arrayX, arrayY, 3));

            // The hub has radius r / 14; (int)kk * 2 truncates before doubling, so r = 150 gives a
            // 20 px circle.
            kk = r / 14;
            StatisticGraph.setPaint(gp, (int)(xx - kk), (int)(yy - kk), (int)kk * 2, (int)kk * 2, ref xxc1, true);
            gp.g.FillEllipse(SupportClass.GraphicsManager.manager.GetPaint(gp.g), (int)(xx - kk), (int)(yy - kk), (int)kk * 2, (int)kk * 2);
            SupportClass.GraphicsManager.manager.SetColor(gp, xxc2);
            SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 1));
            gp.g.DrawEllipse(SupportClass.GraphicsManager.manager.GetPen(gp.g), (int)(xx - kk), (int)(yy - kk), (int)kk * 2, (int)kk * 2);

            int valueMarkW = gp.GFV_XLABEL.getTextSize(System.Convert.ToString(dValue)).Width;
            int valueMarkH = gp.GFV_XLABEL.getTextSize(System.Convert.ToString(dValue)).Height;
            System.String tobeTrans = System.Convert.ToString(dValue);
            try
            {
                if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
                {
                    tobeTrans = System.String.Format("{0:" + gp.dataMarkFormat + "}", dValue);
                }
            }
            catch { }
            // The value text is shown only when dispValueOntop is set, placed under the hub by its
            // own height plus r / 2.
            if (gp.dispValueOntop && GraphParam.isValid(tobeTrans))
                gp.GFV_XLABEL.outText((xx - valueMarkW / 2), yy + valueMarkH + (int)r / 2, tobeTrans);

        }

	}
}
