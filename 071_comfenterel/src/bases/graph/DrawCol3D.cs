/*
 * Draws a 3D column chart: a front rectangle gRect1 and a back rectangle gRect2, shifted right and
 * up by a depth offset. Values run up a vertical axis and categories run along X. Within a
 * category, each series is a cube at its own depth, drawn by StatisticGraph.drawRectCube, which
 * also gets sb/link/target for link areas. Layout state is shared through GraphParam.
 * valueBaseLine is set in the value-axis loop and must be known before the cubes are placed, and
 * cubes are drawn from back to front so nearer ones cover deeper ones.
 */
namespace com.fenterel.bases.graph
{
	using System;
	using System.Text;
	using System.Drawing;
	
	// 三维柱图绘图类
	public class DrawCol3D : DrawBase
	{
		
		/// <summary>
		/// Every input and layout result goes through this shared object.
		/// </summary>
		internal GraphParam gp;
		
		/// <summary>
		/// Keeps the parameter object; drawing happens in drawGraph.
		/// </summary>
		public DrawCol3D(GraphParam graphParam) : base()
		{
			gp = graphParam;
		}
		
		
		// 绘制图形
		public virtual void  drawGraph(StringBuilder sb, System.String link, System.String target)
		{
			// barDistanceWidth ends up as one column's width and categoryWidth as the gap between
			// columns. seriesWidth and samllWidth are the depth of one cube and the gap between
			// cubes, and offsetWidth is the total depth.
			double barDistanceWidth;
			double categoryWidth;
			double seriesWidth;
			double samllWidth; // 为了使图形能够弥补因数距离产生的多余空间
			double offsetWidth; // 三维效果的偏移距离
			
			double tick; // 值轴标记之间的距离
			
			// 初始化坐标距离和坐标值
			gp.initGraphInset();
			gp.createCoorValue();
			
			StatisticGraph.drawLegend(sb, link, target, gp);
			
			StatisticGraph.drawTitle(gp);
			
			// 绘制坐标轴的Label
			StatisticGraph.drawLabel(gp);
			
			// 确保图形有足够的空间
			StatisticGraph.keepGraphSpace(gp);
			
			// 创建内容矩阵
			gp.adjustCoorInset();
			// Plot area is the canvas minus insets; under 10 px on either side nothing past the
			// labels is drawn.
			gp.graphRect = new System.Drawing.Rectangle(gp.leftInset, gp.topInset, gp.graphWidth - gp.leftInset - gp.rightInset, gp.graphHeight - gp.topInset - gp.bottomInset);
			if (gp.graphRect.Width < 10 || gp.graphRect.Height < 10)
				return ;
			
			// 所有图形都绘制在这两个矩形中间
			int x, y;
			gp.gRect1 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			gp.gRect2 = new System.Drawing.Rectangle(gp.graphRect.Location, gp.graphRect.Size);
			
			// 得到偏移距离
			offsetWidth = System.Math.Min(gp.graphRect.Width, gp.graphRect.Height) / 2;
			
			// 得到锚点的位置,矩1下移offsetWidth高度
			gp.gRect1.Y += (int) offsetWidth;
			// Depth is half the shorter side. For a 400x300 plot the offset is 150, so gRect1
			// moves down 150 and becomes 250x150.
			gp.gRect1.Width -= (int) offsetWidth;
			gp.gRect1.Height -= (int) offsetWidth;
			
			// 对高度进行调整 ,因为有刻度的交互问题
			tick = (double) (gp.gRect1.Height / gp.tickNum);
			// tick uses integer division, and the unused remainder is split above and below. A
			// height of 150 with 4 ticks gives tick 37, 148 px used, and a 1 px shift down.
			gp.gRect1.Y += (int) ((gp.gRect1.Height - (tick * gp.tickNum)) / 2);
			gp.gRect1.Height = (int) (tick * gp.tickNum);
			
			// The depth is split among s cubes and s+1 gaps. For offset 150, s=2, span 50: the
			// cube depth is 150/(1.5+2)=42.86 and the gap is 21.43. Any leftover is centred by
			// moving gRect1 down.
			seriesWidth = offsetWidth / (((gp.series.Count + 1) * gp.seriesSpan / 100.0) + gp.series.Count);
			samllWidth = seriesWidth * (gp.seriesSpan / 100.0);
			x = (int) ((gp.series.Count + 1) * samllWidth + gp.series.Count * seriesWidth);
			x = (int) ((offsetWidth - x) / 2);
			gp.gRect1.Y += x;
			
			// With a fixed gap, n columns and n+1 gaps share the width; the gap is capped at
			// (W-n)/(n+1).
			if (gp.barDistance > 0)
			{
				barDistanceWidth = (gp.gRect1.Width - (((float) gp.category.Count) * 1f)) / (((float) gp.category.Count) + 1f);
				if (gp.barDistance <= barDistanceWidth)
					categoryWidth = gp.barDistance;
				else
					categoryWidth = barDistanceWidth;
				barDistanceWidth = (gp.gRect1.Width - ((gp.category.Count + 1) * categoryWidth)) / gp.category.Count;
			}
			else
			{
				barDistanceWidth = gp.gRect1.Width / (((gp.category.Count + 1) * gp.categorySpan / 100.0) + (gp.coorWidth / 200.0) + gp.category.Count);
				categoryWidth = barDistanceWidth * (gp.categorySpan / 100.0);
				// A column is at most twice the cube depth. From a 100 px column and 42.86 depth,
				// the column becomes 85.71 and each gap grows by 7.14. Otherwise the depth shrinks
				// to half the column and the depth gaps take half of the lost depth.
				if (barDistanceWidth > seriesWidth * 2)
				{
					categoryWidth += (barDistanceWidth - (seriesWidth * 2)) / 2;
					barDistanceWidth = seriesWidth * 2;
				}
				else
				{
					samllWidth += (seriesWidth - barDistanceWidth / 2) / 2;
					seriesWidth = barDistanceWidth / 2;
				}
			}
			
			// 计算矩2的值
			gp.gRect2.X = (int) (gp.gRect1.X + offsetWidth);
			gp.gRect2.Width = gp.gRect1.Width;
			gp.gRect2.Y = (int) (gp.gRect1.Y - offsetWidth);
			gp.gRect2.Height = gp.gRect1.Height;
			
			SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 1f));
			
			// 绘制坐标轴3D效果矩形
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			// Front left and bottom axes and the back rectangle, then three edges joining front
			// corners to back corners.
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y, gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + gp.gRect1.Width, gp.gRect1.Y + gp.gRect1.Height);
			gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect2.X, gp.gRect2.Y, gp.gRect2.Width, gp.gRect2.Height);
			
			// 绘制3D的那三条线
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y, gp.gRect2.X, gp.gRect2.Y);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.X, gp.gRect2.Y + gp.gRect2.Height);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.gRect1.Y + gp.gRect1.Height, gp.gRect2.X + gp.gRect2.Width, gp.gRect2.Y + gp.gRect2.Height);
			
			// 为这个区域提供LINK的支持
			StatisticGraph.drawGraphRect(gp);
			
			// 绘制值轴
			for (int i = 0; i <= gp.tickNum; i++)
			{
				// 绘制网格线
				StatisticGraph.drawGridLine(gp, tick, i);
				
				System.ValueType ocv = (System.ValueType) gp.coorValue[i];
				System.String coorValueDisp = ocv.ToString();
				try
				{
					if (gp.dataMarkFormat != null && gp.dataMarkFormat.Trim().Length > 0)
					{
						coorValueDisp = System.String.Format("{0:" + gp.dataMarkFormat + "}", System.Convert.ToDouble(ocv));
					}
					else
					{
						coorValueDisp = System.String.Format("{0:#0.0}", System.Convert.ToDouble(ocv));
					}
				}
				catch
				{
				}
				// Label sits left of the axis at the tick's height, counted up from the bottom.
				x = gp.gRect1.X - DrawBase_Fields.TR.Width - gp.tickLen;
				y = gp.gRect1.Y + gp.gRect1.Height - (int) (i * tick) + DrawBase_Fields.TR.Height / 2;
				gp.GFV_YLABEL.outTextY(x, y + 10, coorValueDisp); // 显示数字
				
				// Exact equality marks the tick where columns start; its Y pixel becomes
				// valueBaseLine for every cube and label below.
				if (System.Convert.ToDouble(ocv) == (gp.baseValue + gp.minValue))
				{
					gp.valueBaseLine = gp.gRect1.Y + gp.gRect1.Height - (int) (i * tick);
				}
			}
			
			// 绘制警示线
			StatisticGraph.drawWarnLine(gp);
			
			// For transparent graphs, compositing is switched to gamma-corrected quality before
			// the cubes are drawn.
			if (gp.graphTransparent)
			{
				gp.g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;
			}
			
			for (int i = 0; i < gp.category.Count; i++)
			{
				// Column centre as an offset from gRect1.X; e.g. gap 20, column 80, i=1:
				// 40+80+40=160.
				x = (int) (((i + 1) * categoryWidth + i * barDistanceWidth + barDistanceWidth / 2));
				
				// 绘制网格线
				SupportClass.GraphicsManager.manager.SetColor(gp, gp.gridColor);
				
				SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 0.00001f));
				
				// Only every (graphXInterval+1)-th category gets a tick, its label flag and top
				// values.
				bool displayTicket = i % (gp.graphXInterval + 1) == 0;				
				if (displayTicket)
				{
					// 绘制坐标轴刻度
					SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
					gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + x, gp.gRect1.Y + gp.gRect1.Height, gp.gRect1.X + x, gp.gRect1.Y + gp.gRect1.Height + gp.tickLen);
				}
				
				System.String catStr = gp.category[i].ToString().Trim();
				// 绘制横轴类别值
				x = gp.gRect1.X + x - DrawBase_Fields.TR.Width / 2;
				y = gp.gRect1.Y + gp.gRect1.Height + gp.tickLen + DrawBase_Fields.TR.Height;
				gp.GFV_XLABEL.outText(x - 6, y + 20, catStr, displayTicket);
				
				GraphDataSource gds = (GraphDataSource) gp.graphData.get_Renamed(gp.category[i]);
				
				// A category with no data still gets its tick and label, but no cubes.
				if (gds == null)
					continue;
				
				// Higher series indexes sit deeper (larger baseZ), so this loop runs from the last
				// series down so that front cubes paint over back ones.
				for (int j = gp.series.Count - 1; j >= 0; j--)
				{
					y = (int) (((i + 1) * samllWidth + i * seriesWidth + barDistanceWidth / 2));
					int maxHeight = 0;
					
					// 获取序列值
					System.Object key = gp.series[j];
					System.Object sv = null;
					
					if (key == null)
					{
						maxHeight = 0;
					}
					else
					{
						sv = gds.get_Renamed(key);
						if (!GraphParam.isValid(sv))
						{
							// 序列值不合法
							maxHeight = 0;
						}
						else
						{
							System.ValueType nsv = (System.ValueType) sv;
							
							// 根据序列值计算序列值对应的 Y 坐标
							double series_coorValue = System.Convert.ToDouble(nsv) - gp.baseValue;
							// The axis length in pixels is scaled by the value less baseValue and
							// minValue. With 148 px, a value of 50, baseValue 0, minValue 0 and
							// maxValue 100, the height is 74 px.
							maxHeight = (int) ((tick * gp.tickNum * ((double) (series_coorValue - gp.minValue))) / (gp.maxValue * gp.coorScale)); // 计算序列值水平高度
						}
					}
					
					// baseY is the column's left X pixel and baseZ its depth offset inside the
					// category.
					int baseY = (int) (gp.gRect1.X + (i + 1) * categoryWidth + i * barDistanceWidth);
					int baseZ = (int) ((j + 1) * samllWidth + j * seriesWidth);
					// 绘制实际的条状体
					
					System.Drawing.Color colo;
					// Without series, colours vary by category; otherwise by series, wrapping the
					// palette.
					if (!gp.hasSeries)
					{
						colo = gp.seriesColor[i % gp.seriesColor.Length];
					}
					else
					{
						colo = gp.seriesColor[j % gp.seriesColor.Length];
					}
					
					StatisticGraph.drawRectCube(gp, baseY, (int) (barDistanceWidth), maxHeight, (int) (seriesWidth), baseZ, ref colo, sb, link, target, key, gp.category[i]);
					
					// 显示值
					if (gp.dispValueOntop && GraphParam.isValid(sv) && displayTicket)
					{
						// 显示值
						sv = gp.getFormattedValue(sv);
						// The value label is centred over the column's face, shifted by its depth.
						// Negative heights put it one text height below, and positive heights put
						// it 3 px above.
						x = baseY + baseZ + (int) barDistanceWidth / 2 - DrawBase_Fields.TR.Width / 2;
						y = gp.valueBaseLine - maxHeight - baseZ;
						
						if (maxHeight < 0)
							y += DrawBase_Fields.TR.Height;
						else
							y -= 3;
						gp.GFV_VALUE.outText(x, y, sv.ToString()); // 显示数字
					}
				}
			}
			
			// 重新绘制x轴，为了使Y轴底面的颜色将x轴覆盖
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			// Redraws the baseline along the front and up its depth edge, so no cube fill covers
			// it.
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, gp.valueBaseLine, gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X + gp.gRect1.Width, gp.valueBaseLine, (int) (gp.gRect1.X + gp.gRect1.Width + offsetWidth), (int) (gp.valueBaseLine - offsetWidth));
		}
	}
}
