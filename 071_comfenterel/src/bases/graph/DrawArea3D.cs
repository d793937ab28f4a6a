/*
 * Draws a three-dimensional area chart into gp.g, with each series drawn as a ribbon across the
 * categories. GraphParam and StatisticGraph first lay out the legend, title and labels. The plot
 * is then sized so that category gaps, depth and bars fit exactly, and split into a front plane
 * (gRect1) and a back plane (gRect2) offset by the depth. Axes, grid lines and Y labels come next,
 * and that pass fixes valueBaseLine. Categories are then walked left to right, keeping each
 * series' previous front and back points so every step can fill the surface between two
 * consecutive values. The StringBuilder, link and target are only passed on to the legend drawing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace com.fenterel.bases.graph
{
	/// <summary>
	/// 功能说明：统计图绘制区域类 三维面积图
	/// 创建日期：2004-12-25
	/// </summary>
	public class DrawArea3D:DrawBase
	{
	    /// <summary>
	    /// Layout input, computed rectangles, the Graphics target and valueBaseLine are all read
	    /// from and written back to this shared object, so later drawing steps see the values set
	    /// here.
	    /// </summary>
	    internal GraphParam gp;

        public DrawArea3D(GraphParam graphParam)
		{
		    gp = graphParam;
		}

		/// <summary>	
		/// 在指定的Graphics上绘制
		/// </summary>	
		public virtual void drawGraph(System.Text.StringBuilder sb,String link,String target)
		{
			gp.initGraphInset();
			gp.createCoorValue();

			//绘制图例，长和宽将根据固定的图例大小和位置算出
			StatisticGraph.drawLegend(sb,link,target,gp);

			//绘制标题，长和宽将据标题算出
            StatisticGraph.drawTitle(gp);
            StatisticGraph.drawLabel(gp);

			//根据比例调整文字描绘区域
			StatisticGraph.keepGraphSpace(gp);

			//根据描绘区域调整坐标区域
			gp.adjustCoorInset();

			//绘制区域
			gp.graphRect=new Rectangle(gp.leftInset,gp.topInset,gp.graphWidth-gp.leftInset-gp.rightInset,gp.graphHeight-gp.topInset-gp.bottomInset);
			// When either side is below 10 pixels, nothing beyond the legend, title and labels is
			// drawn.
			if(gp.graphRect.Width<10||gp.graphRect.Height<10){
                return;
			}
			
			//为消除显示的变形，调整区域大小
			if(gp.coorWidth<0) gp.coorWidth=0;
			if(gp.coorWidth>10000) gp.coorWidth=0;//宽度过大纠正为0，因为系统会死机
            // Width is counted in units of one bar: (categories+1) gaps of categorySpan percent,
            // the depth as coorWidth/200 of a bar, and one unit per series per category. Example:
            // Width 510, 3 categories, 2 series, categorySpan 100, coorWidth 40 gives 4+0.2+6 =
            // 10.2 units, so groupWidth 50, depth 10, gap 50 and graphWidth 510.
            double groupWidth=gp.graphRect.Width/((gp.category.Count+1)*gp.categorySpan/100.0+gp.coorWidth/200.0+gp.category.Count*gp.series.Count);
            double coorWidth=groupWidth*(gp.coorWidth/200.0);
            double dividWidth=groupWidth*(gp.categorySpan/100.0);
            int graphWidth=(int)((gp.category.Count+1)*dividWidth+coorWidth+gp.category.Count*gp.series.Count*groupWidth);

            // Centers the narrowed plot inside the old rectangle; integer division drops an odd
            // pixel.
            gp.graphRect.X+=(gp.graphRect.Width-graphWidth)/2;
			gp.graphRect.Width=graphWidth;

			// Height less the depth is split into tickNum equal steps, e.g. Height 310, depth 10,
			// tickNum 5 gives tickHeight 60 and graphHeight 310.
			double tickHeight=(gp.graphRect.Height-coorWidth)/gp.tickNum;
			int graphHeight=(int)(tickHeight*gp.tickNum+coorWidth);
			gp.graphRect.Y+=(gp.graphRect.Height-graphHeight)/2;
			gp.graphRect.Height=graphHeight;

			//算出两侧坐标系，为绘制方便
            Rectangle tmpVar = gp.graphRect;
            // gRect1 and gRect2 start as copies of graphRect; gRect1 becomes the front plane moved
            // down by the depth, gRect2 the back plane moved right, both shrunk by the depth in
            // width and height.
            gp.gRect1 =(Rectangle)new System.Drawing.Rectangle();
            gp.gRect1.Location = new System.Drawing.Point(tmpVar.X,tmpVar.Y);
            gp.gRect1.Size = new System.Drawing.Size(tmpVar.Width,tmpVar.Height);

            Rectangle tmpVar2 = gp.graphRect;
            gp.gRect2 =(Rectangle)new System.Drawing.Rectangle();
            gp.gRect2.Location = new System.Drawing.Point(tmpVar2.X,tmpVar2.Y);
            gp.gRect2.Size = new System.Drawing.Size(tmpVar2.Width,tmpVar2.Height);

            gp.gRect1.Y+=(int)coorWidth;
			gp.gRect1.Width-=(int)coorWidth;
			gp.gRect1.Height-=(int)coorWidth;

			gp.gRect2.X+=(int)coorWidth;
			gp.gRect2.Width-=(int)coorWidth;
			gp.gRect2.Height-=(int)coorWidth;
			

			//绘制坐标线
            SupportClass.GraphicsManager.manager.SetPen(gp.g,new System.Drawing.Pen(Brushes.Black));
            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			// The front plane gets only its left and bottom edges, the back plane a full frame.
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g),gp.gRect1.X,gp.gRect1.Y,gp.gRect1.X,gp.gRect1.Y+gp.gRect1.Height);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g),gp.gRect1.X,gp.gRect1.Y+gp.gRect1.Height,gp.gRect1.X+gp.gRect1.Width,gp.gRect1.Y+gp.gRect1.Height);
			gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g),gp.gRect2.X,gp.gRect2.Y,gp.gRect2.Width,gp.gRect2.Height);

			//绘制坐标框线
            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			// Joins the top-left, bottom-left and bottom-right corners of the two planes to show
			// the depth.
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g),gp.gRect1.X,gp.gRect1.Y,gp.gRect2.X,gp.gRect2.Y);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g),gp.gRect1.X,gp.gRect1.Y+gp.gRect1.Height,gp.gRect2.X,gp.gRect2.Y+gp.gRect2.Height);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g),gp.gRect1.X+gp.gRect1.Width,gp.gRect1.Y+gp.gRect1.Height,gp.gRect2.X+gp.gRect2.Width,gp.gRect2.Y+gp.gRect2.Height);
			
		
			//绘制背景
            StatisticGraph.drawGraphRect(gp);

			//绘制数据区
			//绘制标刻差线
			//绘制数据标刻
			int i;
			// Runs tickNum+1 times, so coorValue must hold at least that many entries; tick i sits
			// i*tickHeight above the front plane's bottom.
			for (i=0;i<=gp.tickNum;i++){
                StatisticGraph.drawGridLine(gp, tickHeight, i);
                System.ValueType tmpTick=(System.ValueType)gp.coorValue[i];
				String strTick=tmpTick.ToString();
				// If the value cannot be converted or the format is rejected, the plain ToString
				// text is kept.
				try{
					if(gp.dataMarkFormat!=null&&gp.dataMarkFormat.Trim().Length>0){
						strTick=String.Format("{0:"+gp.dataMarkFormat+"}",Convert.ToDouble(tmpTick));
					}else{
						strTick=String.Format("{0:#0.0}",Convert.ToDouble(tmpTick));
					}
				}catch{}
				SizeF size=gp.GFV_YLABEL.getTextSize(strTick);
                SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR,size);//假设文字最高不会超过长度大小
				// The label is right-aligned against the axis, tickLen plus its own width to the
				// left, and centered vertically on its tick.
				int x=gp.gRect1.X-DrawBase_Fields.TR.Width-gp.tickLen;
				int y=(int)(gp.gRect1.Y+gp.gRect1.Height-i*tickHeight+DrawBase_Fields.TR.Height/2);
				gp.GFV_YLABEL.outTextY(x,y,strTick);
				// valueBaseLine is set only when a tick equals baseValue+minValue exactly;
				// otherwise it keeps whatever gp already held, and every height drawn below is
				// measured from it.
				if(Convert.ToDouble(tmpTick)==(gp.baseValue+gp.minValue)){
					gp.valueBaseLine=(int)(gp.gRect1.Y+gp.gRect1.Height-i*tickHeight);
				}
			}

			//绘制数据警戒线
            StatisticGraph.drawWarnLine(gp);

			//绘制图像 注意：为了充分使用三维的效果，应该先画Z轴
            Point[] p=new Point[gp.series.Count];//各系列上一个点
            Point[] oldpoint=new Point[gp.series.Count];//各系列上一个3D柱体的侧面点
		    
			for (i=0;i<gp.category.Count;i++){
                // Center of category i relative to gRect1.X: i+1 gaps, i full groups and half a
                // group; in the example above category 0 lands at 50+0+50 = 100.
                int x=(int)((i+1)*dividWidth+i*groupWidth*gp.series.Count+groupWidth*gp.series.Count/2.0);//没有Z轴的坐标系
                // With graphXInterval 1 only categories 0, 2, 4 and so on get a tick mark; every
                // label is still passed the flag.
                bool drawTick=(i%(gp.graphXInterval+1)==0);
                if (drawTick)
                {
                    SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                    gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g),gp.gRect1.X+x, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X+x, gp.gRect1.Y + gp.gRect1.Height + gp.tickLen);
                }
                String strTick=gp.category[i].ToString().Trim();

				SizeF size=gp.GFV_XLABEL.getTextSize(strTick);
                SupportClass.RectangleSupport.SetBoundsRectangle(DrawBase_Fields.TR,size);//假设文字最高不会超过长度大小
                int xTick=gp.gRect1.X + x - DrawBase_Fields.TR.Width/2;
                int yTick=gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height;
                gp.GFV_XLABEL.outText(xTick-8, yTick + 18, strTick, drawTick);

			   GraphDataSource tmpGDS=(GraphDataSource)gp.graphData.get_Renamed(gp.category[i]);
			   for (int j = 0; j < gp.series.Count; j++) {
					// A null series entry or a missing or blank value is drawn at height 0, on the
					// base line.
					int tmpHeight=0;
					Object obj=gp.series[j];
					if(obj==null){
						tmpHeight=0;
					}else{
                        Object data_tmp = tmpGDS.get_Renamed(obj);
						if(data_tmp==null||data_tmp.ToString().Trim().Length==0){
							tmpHeight=0;						
						}else{
							ValueType tmpValue=(ValueType)data_tmp;
							double tmpdValue=Convert.ToDouble(tmpValue)-gp.baseValue;
							// Value minus baseValue and minValue, as a share of
							// maxValue*coorScale, times the full tick height; e.g. value 60, bases
							// 0, maxValue 100, coorScale 1, tickHeight 60, tickNum 5 gives 180
							// pixels.
							tmpHeight=(int)(tickHeight*gp.tickNum*(tmpdValue-gp.minValue)/(gp.maxValue*gp.coorScale));
						}
					}

                    // Equals x above plus gRect1.X; p1 is this series' front point and p2 the same
                    // point pushed right and up by the depth.
                    double tmpX = gp.gRect1.X + (i + 1) * dividWidth + (2 * i + 1) * gp.series.Count * groupWidth / 2.0;
                    Point p1 = new System.Drawing.Point((int)tmpX, gp.valueBaseLine - tmpHeight);
                    Point p2 = new System.Drawing.Point((int)(tmpX + coorWidth), (int)(gp.valueBaseLine - tmpHeight - coorWidth));
					
					//绘制数据点
					if(gp.coorWidth==0){
                        if(gp.series.Count>1)
                        {
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
                        }
                        else
                        {
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[i % gp.seriesColor.Length]);
                        }
						gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g),p1.X-2,p1.Y-2,4,4);
                        gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), p2.X - 2, p2.Y - 2, 4, 4);
                        // Outlines are skipped when bars are 3 pixels or narrower.
                        if (groupWidth > 3)
                        {
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                            gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), p1.X - 2, p1.Y - 2, 4, 4);
                            gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), p2.X - 2, p2.Y - 2, 4, 4);
						}
					}

                    //绘制3D反光效果
                    if (i > 0)
                    {
                        // Top surface: quadrilateral from the previous front and back points to
                        // the current back and front points.
                        int[] xpoints = { p[j].X, oldpoint[j].X, p2.X, p1.X };
                        int[] ypoints = { p[j].Y, oldpoint[j].Y, p2.Y, p1.Y };
                        SupportClass.GraphicsManager.manager.SetColor(gp, System.Drawing.Color.Gray);
                        gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xpoints, ypoints, 4));
                        SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
                        gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(xpoints, ypoints, 4));
                        if (gp.coorWidth != 0)
                        {
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                        }
                        else
                        {
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
                        }
                        if (groupWidth > 3)
                        {
                            gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(xpoints, ypoints, 4));
                        }

                        // Front face: from the previous front point down to the base line, across,
                        // and up to the current front point.
                        int[] px = { p[j].X, p[j].X, p1.X, p1.X };
                        int[] py = { p[j].Y, gp.valueBaseLine, gp.valueBaseLine, p1.Y };
                        SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
                        gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(px, py, 4));
                        if (gp.coorWidth != 0)
                        {
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                        }
                        else
                        {
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
                        }
                    }
                    // Must come after the surface drawing, which still needs the previous
                    // category's points.
                    p[j] = p1;
                    oldpoint[j] = p2;

                    //加入3D阴影效果
                    if (tmpHeight >= 0 && i == gp.category.Count - 1 )
                    {
                        int[] px = { p[j].X, p[j].X, p2.X, p2.X };
                        int[] py = { p[j].Y, gp.valueBaseLine, (int)(gp.valueBaseLine - coorWidth), p2.Y };
                        SupportClass.GraphicsManager.manager.SetColor(gp, System.Drawing.Color.Gray);
                        gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(px, py, 4));
                        SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
                        gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(px, py, 4));
                        if (gp.coorWidth != 0)
                        {
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
                        }
                        else
                        {
                            SupportClass.GraphicsManager.manager.SetColor(gp, gp.seriesColor[j % gp.seriesColor.Length]);
                        }
                    }
				}

			}

			//绘制基线
            SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			// Base line across the front plane, then diagonally back by the depth at its right
			// end.
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g),gp.gRect1.X,gp.valueBaseLine,gp.gRect1.X+gp.gRect1.Width,gp.valueBaseLine);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g),gp.gRect1.X+gp.gRect1.Width,gp.valueBaseLine,(int)(gp.gRect1.X+gp.gRect1.Width+coorWidth),(int)(gp.valueBaseLine-coorWidth));

		}
	}
}
