/*
 * Renders a statistical chart into a GDI+ bitmap, saves it to a stream as GIF, PNG or JPEG, and
 * appends HTML image-map area tags for clickable regions to a StringBuilder. drawImage creates the
 * bitmap and stores its Graphics in the shared GraphParam. paint then picks a chart drawer by
 * graphType and passes it that same GraphParam. The static helpers are the toolkit those drawers
 * call: title, axis labels and legend each draw and then grow gp's inset fields, so each later
 * element is placed inside the space the earlier ones left. Pen, colour and brush live in
 * SupportClass.GraphicsManager, so each helper sets them before it draws.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using SupportClass = com.fenterel.bases.SupportClass;
namespace com.fenterel.bases.graph
{
	/// <summary>统计图表处理
	/// </summary>
	public class StatisticGraph
	{
		/// <summary>
		/// Shared chart state: drawImage writes the Graphics into gp.g, and the drawer chosen by
		/// paint reads all other settings from this object.
		/// </summary>
		private GraphParam gp;
		
		public StatisticGraph(GraphParam gp)
		{
			this.gp = gp;
		}
		
		/// <summary>
		/// bmpType is compared case-insensitively. "gif" and "png" get a 32-bit ARGB surface; any
		/// other value gets a 48-bit RGB surface and is saved as JPEG. gp.g must be assigned before
		/// paint runs, because every drawer and helper draws through it. The bitmap is returned
		/// undisposed after saving, so the caller owns it.
		/// </summary>
		virtual public Bitmap drawImage(Stream out_Renamed, System.String bmpType, System.Text.StringBuilder sb, System.String link, System.String target)
		{
			Bitmap img;
			
			//是否透明
			if (bmpType.ToUpper().Equals("gif".ToUpper()) || bmpType.ToUpper().Equals("png".ToUpper()))
			{
				img = new Bitmap(gp.graphWidth, gp.graphHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			}
			else
			{
				img = new Bitmap(gp.graphWidth, gp.graphHeight, System.Drawing.Imaging.PixelFormat.Format48bppRgb);
			}
			
			gp.g = System.Drawing.Graphics.FromImage(img);
			// An Empty panelBackColor skips this fill and leaves the new bitmap's pixels as
			// created.
			if (!gp.panelBackColor.IsEmpty)
			{
				gp.g.FillRegion(new SolidBrush(gp.panelBackColor), new Region(new Rectangle(0, 0, gp.graphWidth, gp.graphHeight)));
			}
			SupportClass.GraphicsManager.manager.SetPen(gp.g, SupportClass.StrokeConsSupport.CreatePenInstance(1.0f, 2, 2, 0.1f));
			gp.readColor();
			
			gp.g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			// The second assignment replaces the first, so HighQuality is the mode in effect while
			// drawing.
			gp.g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			
			// A null or blank target becomes "_blank". This value ends up in the target attribute
			// of every area tag the chart emits.
			if (target == null || target.Trim().Length == 0)
			{
				target = "_blank";
			}
			paint(sb, link, target);
			// The same case-insensitive test picks the encoder. Any other type string, including
			// "jpg" or an unknown value, is saved as JPEG.
			img.Save(out_Renamed, bmpType.ToUpper().Equals("gif".ToUpper()) ? ImageFormat.Gif : (bmpType.ToUpper().Equals("png".ToUpper()) ? ImageFormat.Png : ImageFormat.Jpeg));
			return img;
		}
		
		
		/// <summary>
		/// Maps a date string to a pixel x inside gp.graphRect in proportion to where it falls in
		/// the chart's time range.
		/// </summary>
		public static int calcDateX(GraphParam gp, System.String valDate, double coorWidth)
		{
			double lenth = 0;
			double del, delStart;
			// The range is widened to whole hours: the start is cut back to its hour, and the end
			// is cut back and then pushed one hour later. For example, a start of 08:20 and an end
			// of 10:45 give 08:00 to 11:00, a 3-hour span. Both bounds are rebuilt as strings and
			// parsed with the current culture.
			DateTime startDate=Convert.ToDateTime(gp.startTime.Year+"-"+ gp.startTime.Month+"-"+ gp.startTime.Day+" "+gp.startTime.Hour+":0:0");
			DateTime endDate=Convert.ToDateTime(gp.endTime.Year+"-"+ gp.endTime.Month+"-"+ gp.endTime.Day+" "+gp.endTime.Hour+":0:0").AddHours(1);
			
			DateTime l_Val = System.DateTime.Parse(valDate);
			TimeSpan tsStart= endDate.Subtract(startDate);
			TimeSpan tsend = l_Val.Subtract(startDate);
			
			// Time scales 1 to 3 measure in hours, and 4, 5 and all others in seconds. TotalHours
			// and TotalSeconds are both fractional, so the resulting ratio is the same either way
			// apart from rounding.
			switch (gp.timeScale)
			{
				
					
				case 1: 
				case 2: 
				case 3: 
					del = tsStart.TotalHours;
					delStart = tsend.TotalHours;
					break;
				
				case 4: 
				case 5: 
					del = tsStart.TotalSeconds;
					delStart = tsend.TotalSeconds;
					break;
				
				default: 
					del = tsStart.TotalSeconds;
					delStart = tsend.TotalSeconds;
					break;
				
			}
			
			// Continuing the example, 09:30 is 1.5 of the 3 hours. With graphRect.Width 600 and X
			// 40 the result is (int)(0.5 * 600) + 40 = 340. A date before the start gives a
			// negative ratio and lands left of graphRect.X.
			lenth = (delStart * 1.0 / del) * (gp.graphRect.Width);
			return ((int) lenth) + gp.graphRect.X;
		}
		
		public static void  drawGraph(Stream out_Renamed, System.String bmpType, Bitmap bi)
		{
			if (bmpType.ToUpper().Equals("jpg".ToUpper()))
			{
			}
			else if (bmpType.ToUpper().Equals("gif".ToUpper()))
			{
				int Width = 400;
				int Height = 300;
				int X = 200;
				int Y = 48;
				
				bi = new Bitmap(Width, Height);
				Graphics g = System.Drawing.Graphics.FromImage(bi);
				g.Clear(System.Drawing.ColorTranslator.FromHtml("#b0c4de"));
				g.FillRectangle(new SolidBrush(ColorTranslator.FromHtml("#b0c4de")), 0, 0, Width, Height);
				PointF pos = new PointF(Y, X);
				
				
				PointF[] arrow1 = new PointF[]{new PointF(pos.Y + 10, pos.Y), new PointF(pos.Y, pos.Y - 5), new PointF(pos.Y, pos.Y + 5)};
				PointF[] arrow2 = new PointF[]{new PointF(pos.X, pos.X - 10), new PointF(pos.X - 5, pos.X), new PointF(pos.X + 5, pos.X)};
				Pen mypen = new Pen(System.Drawing.Color.Black, 2);
				g.DrawLine(mypen, pos.X, pos.Y, pos.Y, pos.Y);
				g.DrawPolygon(mypen, arrow1);
				g.FillPolygon(new SolidBrush(System.Drawing.Color.Black), arrow1);
				g.DrawString("时间(分)", new Font("宋体", 12), System.Drawing.Brushes.Black, new PointF(pos.Y + 10, pos.Y + 10));
				g.DrawLine(mypen, pos.X, pos.Y, pos.X, pos.X);
				g.DrawPolygon(mypen, arrow2);
				g.FillPolygon(new SolidBrush(System.Drawing.Color.Black), arrow2);
				g.DrawString("单位(万元)", new Font("宋体", 12), System.Drawing.Brushes.Black, new PointF(0, 7));
				
				g.DrawString("0", new Font("宋体", 11), System.Drawing.Brushes.Black, new PointF(pos.X - 5, pos.Y + 5));
				bi.Save(out_Renamed, ImageFormat.Gif);
			}
			else
			{
			}
		}
		
		private void  paint(StringBuilder sb, System.String link, System.String target)
		{
			DrawBase d = null;
			// Each chart type maps to one DrawBase subclass built on the same gp. GT_BAR_3D and
			// GT_BAR_3D_OBJ share DrawBar3DObj, and any unlisted type falls back to DrawCol, so d
			// is never null at the call below.
			switch (gp.graphType)
			{
				
					
				case StatisticChart.GT_BAR: 
					d = new DrawBar(gp);
					break;
				
				case StatisticChart.GT_COL: 
					d = new DrawCol(gp);
					break;
				
				case StatisticChart.GT_PIE: 
					d = new DrawPie(gp);
					break;
				
				case StatisticChart.GT_LINE: 
					d = new DrawLine(gp);
					break;
				
				case StatisticChart.GT_COL_3D: 
					d = new DrawCol3D(gp);
					break;
				
				case StatisticChart.GT_PIE_3D: 
					d = new DrawPie3DObj(gp);
					break;
				
				case StatisticChart.GT_BAR_3D: 
				case StatisticChart.GT_BAR_3D_OBJ: 
					d = new DrawBar3DObj(gp);
					break;
				
				case StatisticChart.GT_LINE_3D: 
					d = new DrawLine3DObj(gp);
					break;
				
				case StatisticChart.GT_COL_3D_OBJ: 
					d = new DrawCol3DObj(gp);
					break;
				
				case StatisticChart.GT_COL_STACKED: 
					d = new DrawColStacked(gp);
					break;
				
				case StatisticChart.GT_COL_STACKED_3D_OBJ: 
					d = new DrawColStacked3DObj(gp);
					break;
				
				case StatisticChart.GT_BAR_STACKED: 
					d = new DrawBarStacked(gp);
					break;
				
				case StatisticChart.GT_BAR_STACKED_3D_OBJ: 
					d = new DrawBarStacked3DObj(gp);
					break;
				
				case StatisticChart.GT_TIME_TREND: 
					d = new TimeTrend(gp);
					break;
				
				case StatisticChart.GT_RADAR: 
					d = new DrawRadar(gp);
					break;
				
				case StatisticChart.GT_GANTT: 
					d = new DrawGantt(gp);
					break;
				
				case StatisticChart.GT_TIME_STATE: 
					d = new TimeState(gp);
					break;
				
				case StatisticChart.GT_METER: 
					d = new DrawMeter(gp);
					break;
				
				case StatisticChart.GT_2Y2LINE: 
					d = new Draw2Y2Line(gp);
					break;
				
				case StatisticChart.GT_2YCOLLINE: 
					d = new Draw2YColLine(gp);
					break;
				
				case StatisticChart.GT_MILEPOST: 
					d = new DrawMilePost(gp);
					break;
				
				case StatisticChart.GT_AREA: 
					d = new DrawArea(gp);
					break;
				
				case StatisticChart.GT_AREA_3D: 
					d = new DrawArea3D(gp);
					break;
				
				case StatisticChart.GT_DOT: 
					d = new DrawDot(gp);
					break;
				
				default: 
					d = new DrawCol(gp);
					break;
				
			}
			// The drawer receives sb, link and target so it can append an area tag for each shape
			// it draws.
			d.drawGraph(sb, link, target);
		}
		
		
		/// <summary>
		/// 向图像中指定位置写入字符 
		/// </summary>
		/// <param name="value_Renamed"> 待写入字符
		/// </param>
		/// <param name="x">x坐标
		/// </param>
		/// <param name="y">y坐标
		/// </param>
		/// <param name="angle">字符旋转角度
		/// </param>
		/// <param name="isVertical">是否垂直
		/// </param>
		/// <param name="font">字体
		/// </param>
		public static void  drawString(System.String value_Renamed, int x, int y, int angle, bool isVertical, System.Drawing.Font font, GraphParam gp)
		{
			if ((System.Object) value_Renamed == null || value_Renamed.Trim().Length == 0)
			{
				return ;
			}
			if ((int) font.Size == 0)
			{
				return ;
			}
		}
		
		/// <summary>
		/// 绘制长方体的立体框架
		/// </summary>
		/// <param name="x">长方体起始坐标X
		/// </param>
		/// <param name="w">矩形宽度
		/// </param>
		/// <param name="y">长方体起始坐标Y
		/// </param>
		/// <param name="h">矩形高度
		/// </param>
		/// <param name="z">3d方向的厚度
		/// </param>
		public static void  drawRectCubeLine(GraphParam gp, int x, int y, int w, int h, int z)
		{
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
			
			// (cx, cy) is the back-bottom-left corner, z right and z up from the front face's
			// bottom-left corner (x, y + h). With x=10, y=50, w=20, h=30, z=5 it is (15, 75), and
			// the three lines go to (10, 80), (15, 45) and (35, 75). These are the receding bottom
			// edge, the back vertical edge and the back bottom edge. drawRectCube draws them
			// before its faces, so they show only where the faces are translucent.
			int cx = x + z, cy = y + h - z;
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), cx, cy, cx - z, cy + z);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), cx, cy, cx, cy - h);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), cx, cy, cx + w, cy);
		}
		
		/// <summary>
		/// 绘制长方体
		/// </summary>
		/// <param name="sb"> html连接
		/// </param>
		/// <param name="link"> 连接
		/// </param>
		/// <param name="target"> 定位
		/// </param>
		/// <param name="ser"> 标签
		/// </param>
		/// <param name="cat"> 分类
		/// </param>
		/// <param name="x">长方体起始坐标X
		/// </param>
		/// <param name="w">矩形宽度
		/// </param>
		/// <param name="h">矩形高度（如果h为负数则指示从0开始向下长方体，否则向上长方体）
		/// </param>
		/// <param name="z">3d方向的厚度
		/// </param>
		/// <param name="c">矩形填充的颜色
		/// </param>
		public static void  drawRectCube(GraphParam gp, int x, int w, int h, int z, int dz, ref Color c, StringBuilder sb, System.String link, System.String target, System.Object ser, System.Object cat)
		{
			// Every face is offset dz right and dz up. For h >= 0 the front face rises from
			// valueBaseLine by h; for negative h it hangs below valueBaseLine with height |h|. For
			// example, with valueBaseLine 300 and dz 0, h=80 gives a face at y 220 with height 80,
			// and h=-80 gives a face at y 300 with height 80.
			if (h >= 0)
			{
				drawRectCubeLine(gp, x + dz, gp.valueBaseLine - h - dz, w, h, z);
			}
			else
			{
				drawRectCubeLine(gp, x + dz, gp.valueBaseLine - dz, w, -h, z);
			}
			
			
			// Front face: setPaint installs a gradient or plain c, the fill uses it, the area tag
			// covers the same rectangle, and the outline is then drawn in c.
			if (h >= 0)
			{
				setPaint(gp, x + dz, gp.valueBaseLine - h - dz, w, h, ref c, true);
				gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), x + dz, gp.valueBaseLine - h - dz, w, h);
				htmlLink(x + dz, gp.valueBaseLine - h - dz, w, h, sb, link, target, ser, cat);
				SupportClass.GraphicsManager.manager.SetColor(gp, c);
				gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), x + dz, gp.valueBaseLine - h - dz, w, h);
			}
			else
			{
				setPaint(gp, x + dz,gp.valueBaseLine - dz, w, Math.Abs(h), ref c, true);
				gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), x + dz, gp.valueBaseLine - dz, w, Math.Abs(h));
				htmlLink(x + dz, gp.valueBaseLine - dz, w, Math.Abs(h), sb, link, target, ser, cat);
				SupportClass.GraphicsManager.manager.SetColor(gp, c);
				gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), x + dz, gp.valueBaseLine - dz, w, Math.Abs(h));
			}
			
			
			// The top face is a parallelogram whose back edge is raised by z and shifted right by
			// z. For negative h it sits at the baseline, which is the upper end of the downward
			// box. For example, x=10, w=20, z=5, dz=0, baseline 300 and h=80 give the corners
			// (10,220), (15,215), (35,215), (30,220).
			SupportClass.GraphicsManager.manager.SetColor(gp, c);
			int[] polyX;
			int[] polyY;
			if (h >= 0)
			{
				polyX = new int[]{x + dz, x + z + dz, x + z + w + dz, x + w + dz};
				polyY = new int[]{gp.valueBaseLine - h - dz, gp.valueBaseLine - h - z - dz, gp.valueBaseLine - h - z - dz, gp.valueBaseLine - h - dz};
				gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(polyX, polyY, 4));
				gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(polyX, polyY, 4));
			}
			else
			{
				polyX = new int[]{x + dz, x + z + dz, x + z + w + dz, x + w + dz};
				polyY = new int[]{gp.valueBaseLine - dz, gp.valueBaseLine - z - dz, gp.valueBaseLine - z - dz, gp.valueBaseLine - dz};
				gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(polyX, polyY, 4));
				gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(polyX, polyY, 4));
			}
			
			// The right side face joins the front's right edge to the back's right edge. Its y
			// values use the signed h, so one polygon serves boxes going both up and down.
			polyX = new int[]{x + w + dz, x + w + dz, x + w + z + dz, x + w + z + dz};
			polyY = new int[]{gp.valueBaseLine - dz, gp.valueBaseLine - h - dz, gp.valueBaseLine - h - z - dz, gp.valueBaseLine - z - dz};
			Color cc = c;
			// The side face is c with each channel multiplied by 0.7, so (200, 100, 50) becomes
			// (140, 70, 35). The three-argument FromArgb makes the result opaque, whatever alpha c
			// had.
			SupportClass.GraphicsManager.manager.SetColor(gp, Color.FromArgb(Convert.ToInt32(cc.R * 0.7f), Convert.ToInt32(cc.G * 0.7f), Convert.ToInt32(cc.B * 0.7f)));
			gp.g.FillPath(SupportClass.GraphicsManager.manager.GetPaint(gp.g), SupportClass.CreateGraphicsPath(polyX, polyY, 4));
			gp.g.DrawPath(SupportClass.GraphicsManager.manager.GetPen(gp.g), SupportClass.CreateGraphicsPath(polyX, polyY, 4));
		}
		
		
		
		/// <summary>
		/// 画文字
		/// </summary>
		/// <param name="text">文本中心位置
		/// </param>
		/// <param name="angle">旋转角度
		/// </param>
		/// <param name="x">中心点x
		/// </param>
		/// <param name="y">中心点y
		/// </param>
		public static void  drawOutCircleText(GraphFontView gfv, System.String text, double angle, int x, int y)
		{
			// Positions a label at a point on a circle so that it sits outside the circle.
			// Negative angles are first raised by 360s. Text at 90 < angle < 270 is moved left by
			// its width so it ends at the point. Text at 180 < angle < 360 is moved down by its
			// height. For example, -45 becomes 315: x stays the same and y grows by H.
			double langle = angle;
			int W = gfv.getTextSize(text).Width;
			int H = gfv.getTextSize(text).Height;
			while (langle < 0)
				langle += 360;
			if (langle > 90 && langle < 270)
				x -= W;
			if (langle > 180 && langle < 360)
				y += H;
			gfv.outText(x, y, text);
		}
		
		/// <summary>
		/// 写字符
		/// </summary>
		/// <param name="text"> 待写入字符
		/// </param>
		/// <param name="x">x坐标
		/// </param>
		/// <param name="y">y坐标
		/// </param>
		/// <param name="gf">字体
		/// </param>
		public static void  drawText(System.String text, int x, int y, GraphFont gf, GraphParam gp)
		{
			if (!isValidString(text))
			{
				return ;
			}
			SupportClass.GraphicsManager.manager.SetColor(gp.g, Color.FromArgb(gf.Color));
		}
		
		public static System.Drawing.Pen getGridLineStyle(int style)
		{
			// Uses a thickness of 2e-05f; drawWarnLine calls the two-argument overload with 2f
			// instead.
			return getGridLineStyle(style, 2e-05f);
		}
		
		public static System.Drawing.Pen getGridLineStyle(int style, float thick)
		{
			// Only LINE_STRAIGHT returns a plain solid pen. The other listed styles choose a dash
			// array, and an unlisted style keeps the one-element array {2}. Callers set the colour
			// afterwards through SetColor.
			float[] f = {2};
			switch (style)
			{
				
					
				case StatisticChart.LINE_STRAIGHT: 
					return new System.Drawing.Pen(Brushes.Black, thick);
				
				case StatisticChart.LINE_DOT: 
					f = new float[]{2, 2, 6, 2};
					break;
				
				case StatisticChart.LINE_DOTDOTDASH: 
					f = new float[]{2, 2, 2, 2, 6, 2};
					break;
				
				case StatisticChart.LINE_FIVEDASH: 
					f = new float[]{5, 2};
					break;
				
				case StatisticChart.LINE_DASH: 
					f = new float[]{2, 2};
					break;
				
			}
			return SupportClass.StrokeConsSupport.CreatePenInstance(thick, 0, 1, 1.0f, f, 0.0f);
		}
		
		public static void  drawGridLineV(GraphParam gp, double delx, int ci)
		{
			// Ticks 0 and tickNum are the first and last ones, so no grid line is drawn at either
			// of them. NO_LINE suppresses every grid line.
			if (ci == 0 || ci == gp.tickNum || gp.gridLineStyle == StatisticChart.NO_LINE)
				return ;
			
			// The line sits ci * delx from the left edge: delx 50 with ci 2 puts it at gRect2.X +
			// 100. The first line spans gRect2's height, stopping 1 px below its top. The second
			// line joins the same offset on gRect1's bottom edge to gRect2's bottom edge.
			double tmp = ci * delx;
			SupportClass.GraphicsManager.manager.SetPen(gp.g, getGridLineStyle(gp.gridLineStyle));
			SupportClass.GraphicsManager.manager.SetColor(gp, gp.gridColor);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), (int) (gp.gRect2.X + tmp), gp.gRect2.Y + gp.gRect2.Height, (int) (gp.gRect2.X + tmp), gp.gRect2.Y + 1);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), (int) (gp.gRect1.X + tmp), gp.gRect1.Y + gp.gRect1.Height, (int) (gp.gRect2.X + tmp), gp.gRect2.Y + gp.gRect2.Height);
		}
		
		public static void  drawGridLine(GraphParam gp, double dely, int ci)
		{
			if (ci == 0 || ci == gp.tickNum || gp.gridLineStyle == StatisticChart.NO_LINE)
				return ;
			
			// Height is measured up from gRect2's bottom: a bottom at 400 with dely 40 and ci 3
			// puts the line at y 280. The first line crosses gRect2's width less 1 px. The second
			// joins gRect1's left edge at the same height to gRect2's left edge.
			double tmp = ci * dely;
			SupportClass.GraphicsManager.manager.SetPen(gp.g, getGridLineStyle(gp.gridLineStyle));
			SupportClass.GraphicsManager.manager.SetColor(gp.g, gp.gridColor);
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect2.X, (int) (gp.gRect2.Y + gp.gRect2.Height - tmp), gp.gRect2.X + gp.gRect2.Width - 1, (int) (gp.gRect2.Y + gp.gRect2.Height - tmp));
			gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect1.X, (int) (gp.gRect1.Y + gp.gRect1.Height - tmp), gp.gRect2.X, (int) (gp.gRect2.Y + gp.gRect2.Height - tmp));
		}
		
		public static void  keepGraphSpace(GraphParam gp)
		{
			// Each call adds graphMargin to all four insets again, so calling it twice doubles the
			// margin.
			int tmp = gp.graphMargin;
			gp.leftInset += tmp; gp.rightInset += tmp; gp.topInset += tmp; gp.bottomInset += tmp;
		}
		
		/// <summary>
		/// Holds the most recent text measurement for drawTitle, drawLabel and drawLegend. It is
		/// static, so every render in the process writes to the same field.
		/// </summary>
		private static System.Drawing.Rectangle TR;
		
		public static void  drawTitle(GraphParam gp)
		{
			int x, y;
			
			if (!gp.drawTitle)
				return ;
			
			// The title is centred in the width between leftMargin and rightMargin. It is then
			// moved half of legendBoxWidth away from a side legend, using the value drawLegend
			// last stored on gp. For example, graphWidth 600, margins 20 and 20, and title width
			// 160 give x = 20 + 200 = 220, or 270 with a left legend 100 px wide.
			TR = gp.GFV_TITLE.getTextSize();
			x = gp.leftMargin + (gp.graphWidth - gp.leftMargin - gp.rightMargin - TR.Width) / 2;
			y = gp.topInset + TR.Height;
			if (gp.legendPosition == StatisticChart.LEFT)
				x += gp.legendBoxWidth / 2;
			else if (gp.legendPosition == StatisticChart.RIGHT)
				x -= gp.legendBoxWidth / 2;
			gp.GFV_TITLE.outText(x, y);
			
			// Growing topInset by the title height plus 4 px pushes everything drawn later below
			// the title.
			gp.topInset += (TR.Height + 4);
		}
		
		public static void  drawGraphRect(GraphParam gp)
		{
			SupportClass.GraphicsManager.manager.SetPen(gp.g, new Pen(Brushes.Black, 1.0f));

			SupportClass.GraphicsManager.manager.SetColor(gp.g, gp.coorColor);
			gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), gp.gRect2.X, gp.gRect2.Y, gp.gRect2.Width, gp.gRect2.Height);
		}
		
		public static void  drawLabel(GraphParam gp)
		{
			int x = 0;
			int y = 0;
			System.String text = "";
			if (!gp.drawLabel)
				return ;
			
			/******************drawLabel X**********************/
			if (gp.BarGraph)
			{
				text = gp.GFV_YTITLE.text;
			}
			else
			{
				text = gp.GFV_XTITLE.text;
			}
			TR = gp.GFV_XTITLE.getTextSize(text);
			
			x = gp.leftMargin + (gp.graphWidth - gp.leftMargin - gp.rightMargin - TR.Width) / 2;
			// The label's y is the image's bottom edge. With a bottom legend it is raised by
			// legendBoxHeight + 10, so drawLegend must already have stored that height.
			// bottomInset then grows by the text height plus 4.
			y = gp.graphHeight;
			if (gp.legendPosition == StatisticChart.LEFT)
				x += gp.legendBoxWidth / 2;
			else if (gp.legendPosition == StatisticChart.RIGHT)
				x -= gp.legendBoxWidth / 2;
			
			if (gp.legendPosition == StatisticChart.BOTTOM)
				y -= (gp.legendBoxHeight + 10);
			gp.GFV_XTITLE.outText(x, y, text);
			
			gp.bottomInset += (TR.Height + 4);
			
			/******************drawLabel Y**********************/
			if (gp.BarGraph)
			{
				text = gp.GFV_XTITLE.text;
			}
			else
			{
				text = gp.GFV_YTITLE.text;
			}
			TR = gp.GFV_YTITLE.getTextSize(text);
			
			// The Y label is drawn at the current leftInset, 30 px above the midpoint between
			// topMargin and bottomMargin. That midpoint is shifted by half the legend height for
			// top or bottom legends. leftInset then grows by the label width plus 4, so the plot
			// starts to its right.
			x = gp.leftInset;
			y = gp.topMargin + (gp.graphHeight - gp.topMargin - gp.bottomMargin) / 2;
			if (gp.legendPosition == StatisticChart.TOP)
				y += gp.legendBoxHeight / 2;
			else if (gp.legendPosition == StatisticChart.BOTTOM)
				y -= gp.legendBoxHeight / 2;
			gp.GFV_YTITLE.outText(x, y - 30, text);
			
			gp.leftInset += (TR.Width + 4);
			
			//draw valueY2
			if (gp.is2YGraph())
			{
				TR = gp.GFV_YTITLE.getTextSize(gp.GFV_YTITLE.text2);
				x = gp.graphWidth - gp.rightInset - TR.Width;
				y = gp.topMargin + (gp.graphHeight - gp.topMargin - gp.bottomMargin) / 2;
				if (gp.legendPosition == StatisticChart.TOP)
					y += gp.legendBoxHeight / 2;
				else if (gp.legendPosition == StatisticChart.BOTTOM)
					y -= gp.legendBoxHeight / 2;
				gp.GFV_YTITLE.outText(x, y, gp.GFV_YTITLE.text2);
				
				gp.rightInset += (TR.Width + 4);
			}
		}
		
		/// <summary>
		/// 绘出图例
		/// </summary>
		/// <param name="link">连接地址
		/// </param>
		/// <param name="target">页面打开的目标
		/// </param>
		/// <param name="sb">html
		/// </param>
		public static void  drawLegend(System.Text.StringBuilder sb, System.String link, System.String target, GraphParam gp)
		{
			int x, y;
			int wdt = 0, maxWdt = 0, maxHgt = 0;
			int boxWdt = 0, boxHgt = 0;
			int startX = 0, startY = 0;
			int cols, rows;
			int lWdt, lHgt;
			int nitems;
			int tmp;
			if (!gp.drawLegend)
				return ;
			// Pie, 3D pie, time-state, Gantt and milepost charts, and any chart without series,
			// list categories. Other charts list series, followed by series2 on two-axis charts.
			// maxHgt is the height of the widest label, not of the tallest, and it serves as both
			// swatch size and row pitch.
			if (gp.graphType == StatisticChart.GT_PIE || gp.graphType == StatisticChart.GT_PIE_3D || gp.graphType == StatisticChart.GT_TIME_STATE || gp.graphType == StatisticChart.GT_GANTT || gp.graphType == StatisticChart.GT_MILEPOST || !gp.hasSeries)
			{
				for (tmp = 0; tmp < gp.category.Count; tmp++)
				{
					System.Object obj = gp.category[tmp];
					TR = gp.GFV_LEGEND.getTextSize(obj.ToString());
					wdt = TR.Width;
					if (maxWdt < wdt)
					{
						maxWdt = wdt;
						maxHgt = TR.Height;
					}
				}
			}
			else
			{
				for (tmp = 0; tmp < gp.series.Count; tmp++)
				{
					System.Object obj = gp.series[tmp];
					TR = gp.GFV_LEGEND.getTextSize(obj.ToString());
					wdt = TR.Width;
					if (maxWdt < wdt)
					{
						maxWdt = wdt;
						maxHgt = TR.Height;
					}
				}
				if (gp.is2YGraph())
				{
					for (tmp = 0; tmp < gp.series2.Count; tmp++)
					{
						System.Object obj = gp.series2[tmp];
						TR = gp.GFV_LEGEND.getTextSize(obj.ToString());
						wdt = TR.Width;
						if (maxWdt < wdt)
						{
							maxWdt = wdt;
							maxHgt = TR.Height;
						}
					}
				}
			}
			
			if (gp.graphType == StatisticChart.GT_PIE || gp.graphType == StatisticChart.GT_PIE_3D || gp.graphType == StatisticChart.GT_TIME_STATE || gp.graphType == StatisticChart.GT_GANTT || gp.graphType == StatisticChart.GT_MILEPOST || !gp.hasSeries)
			{
				nitems = gp.category.Count;
			}
			else
			{
				if (gp.is2YGraph())
				{
					nitems = gp.series.Count + gp.series2.Count;
				}
				else
				{
					nitems = gp.series.Count;
				}
			}
			int serNum = gp.series.Count;
			startY = maxHgt;
			
			// Top or bottom legend: one cell is the swatch (maxHgt) + 12 + the widest label. For
			// example, a usable width of 500 with 120 px cells gives 4 columns. Six items then
			// need 2 rows (the rows*cols check rounds up), and with maxHgt 14 the box is 2*14 +
			// 3*4 = 40 px high.
			if (gp.legendPosition == StatisticChart.TOP || gp.legendPosition == StatisticChart.BOTTOM)
			{
				
				boxWdt = startY + 12 + maxWdt;
				lWdt = gp.graphWidth - gp.leftMargin - gp.rightMargin;
				cols = lWdt / boxWdt;
				if (cols < 1) cols = 1;
				rows = nitems / cols;
				if (rows * cols < nitems)
					rows++;
				
				// A top legend box starts at topInset. A bottom legend box is placed so that it
				// ends at bottomInset.
				if (gp.legendPosition == StatisticChart.TOP)
					lHgt = gp.topInset;
				else
					lHgt = gp.graphHeight - gp.bottomInset - ((rows + 1) * 4 + rows * startY);
				// With more than one row the box is cols cells wide. A single row is only nitems
				// cells wide, centred in the usable width.
				if (rows > 1)
				{
					
					startX = gp.leftMargin + (lWdt - boxWdt * cols) / 2;
					x = boxWdt * cols;
				}
				else
				{
					startX = gp.leftMargin + (lWdt - boxWdt * nitems) / 2;
					x = boxWdt * nitems;
				}
				y = startY * rows + (rows + 1) * 4;
				
				SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
				gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), startX, lHgt, x, y);
				// drawTitle and drawLabel read these stored sizes to keep clear of the legend.
				gp.legendBoxWidth = x;
				gp.legendBoxHeight = y;
				
				
				for (int r = 0; r < rows; r++)
				{
					if (rows > 1)
					{
						startX = gp.leftMargin + (lWdt - boxWdt * cols) / 2;
					}
					else
					{
						startX = gp.leftMargin + (lWdt - boxWdt * nitems) / 2;
					}
					
					// Items are laid out row by row, with index r*cols+c. The last row stops once
					// the index reaches nitems.
					for (int c = 0; c < cols; c++)
					{
						if (r * cols + c >= nitems)
							break;
						
						// startY is the bottom of row r's swatch, one (4 + maxHgt) step per row
						// below the box top.
						if (gp.legendPosition == StatisticChart.TOP)
							startY = gp.topInset + ((r + 1) * (4 + maxHgt));
						else
							startY = lHgt + ((r + 1) * (4 + maxHgt));
						
						System.Object legend = null;
						tmp = (int) r * cols + c;
                        if (gp.graphType == StatisticChart.GT_PIE || gp.graphType == StatisticChart.GT_PIE_3D || gp.graphType == StatisticChart.GT_TIME_STATE || gp.graphType == StatisticChart.GT_GANTT || gp.graphType == StatisticChart.GT_MILEPOST || !gp.hasSeries)
						{
							legend = gp.category[tmp];
						}
						else
						{
							// Indexes past series.Count continue into series2. Those second-axis
							// entries get a round swatch instead of a square. getColor receives
							// the combined index, so colours carry on from the first series.
							if (tmp >= serNum)
							{
								legend = gp.series2[(tmp - serNum)];
							}
							else
							{
								legend = gp.series[tmp];
							}
						}
						
						startX += 4;
						if (gp.is2YGraph() && gp.hasSeries && tmp >= serNum)
						{
							SupportClass.GraphicsManager.manager.SetPen(gp.g, new Pen(Brushes.Black, 0.00001F));
							Color col1 = gp.getColor(tmp);
							SupportClass.GraphicsManager.manager.SetColor(gp, col1);
							gp.g.FillEllipse(SupportClass.GraphicsManager.manager.GetPaint(gp.g), startX, startY - maxHgt, maxHgt, maxHgt);
							SupportClass.GraphicsManager.manager.SetPen(gp.g, new Pen(Brushes.Black,0.1f));
							SupportClass.GraphicsManager.manager.SetColor(gp, col1);
							gp.g.DrawEllipse(SupportClass.GraphicsManager.manager.GetPen(gp.g), startX, startY - maxHgt, maxHgt, maxHgt);
						}
						else
						{
							Color col2 = gp.getColor(tmp);
							SupportClass.GraphicsManager.manager.SetColor(gp, col2);
							gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), startX, startY - maxHgt, maxHgt, maxHgt);
							SupportClass.GraphicsManager.manager.SetPen(gp.g, new Pen(Brushes.Black, 0.1f));
							SupportClass.GraphicsManager.manager.SetColor(gp, col2);
							gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), startX, startY - maxHgt, maxHgt, maxHgt);
						}
						// The area's coords run from the swatch's top-left corner to the right end
						// of the label at startY. One tag is emitted per item, and only when a
						// link is given.
						System.String point = startX + "," + (startY - maxHgt) + ",";
						startX += maxHgt + 4;
						
						gp.GFV_LEGEND.outText(startX, startY + 5, legend.ToString());
						TR = gp.GFV_LEGEND.getTextSize(legend.ToString());
						point = point + (startX + TR.Width) + "," + startY;
						if (isValidString(link))
						{
							sb.Append(getStgLinkHtml(link, "rect", point, target, legend.ToString()));
						}
						// The step uses the widest label rather than this one, so the columns line
						// up.
						startX += maxWdt + 4;
					}
				}
				if (gp.legendPosition == StatisticChart.TOP)
				{
					gp.topInset += (rows + 1) * 4 + rows * maxHgt + 4;
				}
				else
				{
					gp.bottomInset += (rows + 1) * 4 + rows * maxHgt + 4;
				}
			}
			else
			{
				// Left or right legend: cells are maxHgt+8 high and stacked in as many rows as the
				// usable height allows; the column count rounds up. For example, a height of 300
				// with 22 px cells gives 13 rows, and 20 items then need 2 columns. Here x holds
				// the box height and y the box width, the reverse of the top/bottom branch.
				boxWdt = startY + 12 + maxWdt;
				boxHgt = startY + 8;
				
				lHgt = gp.graphHeight - gp.topMargin - gp.bottomMargin;
				rows = lHgt / boxHgt;
				if (rows < 1) rows = 1;
				cols = nitems / rows;
				if (rows * cols < nitems)
					cols++;
				// rightX places the box so that its columns, plus 4 px gaps, end at rightInset.
				int rightX = gp.graphWidth - gp.rightInset - ((cols + 1) * 4 + cols * boxWdt);
				int boxY;
				if (cols > 1)
				{
					boxY = gp.topMargin + (lHgt - boxHgt * rows) / 2;
					x = boxHgt * rows;
				}
				else
				{
					boxY = gp.topMargin + (lHgt - boxHgt * nitems) / 2;
					x = boxHgt * nitems;
				}
				if (gp.legendPosition == StatisticChart.LEFT)
					startX = gp.leftInset;
				else
					startX = rightX;
				y = boxWdt * cols;
				
				SupportClass.GraphicsManager.manager.SetColor(gp, gp.coorColor);
				gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), startX, boxY, y, x);
				gp.legendBoxWidth = y;
				gp.legendBoxHeight = x;
				// Items fill column by column, with index c*rows+r, so the first column is filled
				// top to bottom before the next.
				for (int c = 0; c < cols; c++)
				{
					
					if (cols > 1)
					{
						startY = gp.topMargin + (lHgt - boxHgt * rows) / 2 + maxHgt + 4;
					}
					else
					{
						startY = gp.topMargin + (lHgt - boxHgt * nitems) / 2 + maxHgt + 4;
					}
					for (int r = 0; r < rows; r++)
					{
						if (c * rows + r >= nitems)
							break;
						
						if (gp.legendPosition == StatisticChart.LEFT)
							startX = gp.leftInset + c * boxWdt;
						else
							startX = rightX + c * boxWdt;
						
						System.Object legend = null;
						tmp = (int) c * rows + r;
                        if (gp.graphType == StatisticChart.GT_PIE || gp.graphType == StatisticChart.GT_PIE_3D || gp.graphType == StatisticChart.GT_TIME_STATE || gp.graphType == StatisticChart.GT_GANTT || gp.graphType == StatisticChart.GT_MILEPOST || !gp.hasSeries)
						{
							legend = gp.category[tmp];
						}
						else
						{
							if (tmp >= serNum)
							{
								legend = gp.series2[(tmp - serNum)];
							}
							else
							{
								legend = gp.series[tmp];
							}
						}
						
						startX += 4;
						if (gp.is2YGraph() && gp.hasSeries && tmp >= serNum)
						{
							SupportClass.GraphicsManager.manager.SetPen(gp.g, new Pen(Brushes.Black, 0.00001F));
							Color col1 = gp.getColor(tmp);
							SupportClass.GraphicsManager.manager.SetColor(gp, col1);
							gp.g.FillEllipse(SupportClass.GraphicsManager.manager.GetPaint(gp.g), startX, startY - maxHgt, maxHgt, maxHgt);
							SupportClass.GraphicsManager.manager.SetPen(gp.g, new Pen(Brushes.Black, 0.1f));
							SupportClass.GraphicsManager.manager.SetColor(gp, col1);
							gp.g.DrawEllipse(SupportClass.GraphicsManager.manager.GetPen(gp.g), startX, startY - maxHgt, maxHgt, maxHgt);
						}
						else
						{
							Color col2 = gp.getColor(tmp);
							SupportClass.GraphicsManager.manager.SetColor(gp, col2);
							gp.g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(gp.g), startX, startY - maxHgt, maxHgt, maxHgt);
							SupportClass.GraphicsManager.manager.SetPen(gp.g, new Pen(Brushes.Black, 0.1f));
							SupportClass.GraphicsManager.manager.SetColor(gp, col2);
							gp.g.DrawRectangle(SupportClass.GraphicsManager.manager.GetPen(gp.g), startX, startY - maxHgt, maxHgt, maxHgt);
						}
						System.String point = startX + "," + (startY - maxHgt) + ",";
						startX += maxHgt + 4;
						
						gp.GFV_LEGEND.outText(startX, startY + 5, legend.ToString());
						TR = gp.GFV_LEGEND.getTextSize(legend.ToString());
						point = point + (startX + TR.Width) + "," + startY;
						if (isValidString(link))
						{
							sb.Append(getStgLinkHtml(link, "rect", point, target, legend.ToString()));
						}
						startY += boxHgt;
					}
				}
				// The side inset grows by every column plus its gaps, so the plot area shrinks
				// away from the legend.
				if (gp.legendPosition == StatisticChart.LEFT)
				{
					gp.leftInset += (cols + 1) * 4 + cols * boxWdt + 4;
				}
				else
				{
					gp.rightInset += (cols + 1) * 4 + cols * boxWdt + 4;
				}
			}
		}
		
		
		public static void  htmlLink(int x1, int y1, int w, int h, StringBuilder sb, System.String link, System.String target, System.Object legend, System.Object category)
		{
			// The hot spot is at least 10x10 px. For example, w 4 and h 30 at (100, 40) give
			// "100,40,110,70". Nothing is appended when link is blank; otherwise legend and
			// category are converted with ToString.
			int limit = 10;
			if (w < limit)
				w = limit;
			if (h < limit)
				h = limit;
			System.String point = x1 + "," + y1 + "," + (x1 + w) + "," + (y1 + h);
			if (isValidString(link))
			{
				sb.Append(getStgLinkHtml(link, "rect", point, target, legend.ToString(), category.ToString()));
			}
		}

        public static void setPaint(GraphParam gp, int x, int y, int w, int h, ref Color c, bool verticalPillar)
		{
			if (gp.gradientColor)
			{
				LinearGradientBrush brush;
				Color color1 = c;
				Color color2 = c;
				
				
				// The channels are unpacked from the ARGB int. The thresholds are compared as
				// signed ints; for opaque colours this orders by the 24-bit RGB value, which the
				// red channel dominates. Below 0x646464 the gradient runs from LightGray to c.
				// Below 0x808080 it runs from c lightened by /0.7 (capped at 255) to c darkened by
				// *0.7. Otherwise it runs from c to c*0.7. For example, (200,100,50) is 0xC86432,
				// which gives a gradient from c to (140,70,35).
				int rgb = c.ToArgb() ;
				int blu = rgb & 0xff;
				int grn = (rgb >> 8) & 0xff;
				int red = (rgb >> 16) & 0xff;
				
				if (rgb < (255 << 24) + 0x646464)
				{
					color1 = Color.LightGray;
					color2 = c;
				}
				else if (rgb < (255 << 24) + 0x808080)
				{
					color1 = Color.FromArgb(Math.Min(255, Convert.ToInt32(red / 0.7f)), Math.Min(255, Convert.ToInt32(grn / 0.7f)), Math.Min(255, Convert.ToInt32(blu / 0.7f)));
					color2 = Color.FromArgb(Convert.ToInt32(red * 0.7f), Convert.ToInt32(grn * 0.7f), Convert.ToInt32(blu * 0.7f));
				}
				else
				{
					color1 = c;
					color2 = Color.FromArgb(Convert.ToInt32(red * 0.7f), Convert.ToInt32(grn * 0.7f), Convert.ToInt32(blu * 0.7f));
				}
				
				// With graphTransparent, both gradient ends get alpha 180.
				if (gp.graphTransparent)
				{
					color1 = Color.FromArgb(180, color1);
					color2 = Color.FromArgb(180, color2);
				}
				
				
				// verticalPillar true runs the gradient left to right across w; false runs it top
				// to bottom across h. Without gradientColor a plain c is set instead.
				if (verticalPillar)
				{
					brush = SupportClass.GradientConsSupport.CreateGradientBrush((float) x, (float) y, color1, (float) (x + w), (float) y, color2);
				}
				else
				{
					brush = SupportClass.GradientConsSupport.CreateGradientBrush((float) x, (float) y, color1, (float) x, (float) (y + h), color2);
				}
				SupportClass.GraphicsManager.manager.SetPaint(gp.g, brush);
			}
			else
			{
				SupportClass.GraphicsManager.manager.SetColor(gp, c);
			}
		}
		
		public static void  drawWarnLine(GraphParam gp)
		{
			// warnLine holds three parallel lists read by the same index: value, line-style code
			// and ARGB colour integer. The count comes from the first list. Entries that cannot be
			// parsed throw. The pen in use before the loop is restored afterwards; the colour is
			// not.
			if (gp.warnLine == null)
			{
				return ;
			}
			int x, x2, y, y2;
			Pen oldStroke = SupportClass.GraphicsManager.manager.GetPen(gp.g);
			for (int i = 0; i < gp.warnLine[0].Count; i++)
			{
				// warn is the warning value measured from baseValue + minValue.
				double warn = (double) (double.Parse(gp.warnLine[0][i].ToString()) - gp.baseValue - gp.minValue);
				System.String type = (System.String) gp.warnLine[1][i].ToString();
				int color = int.Parse(gp.warnLine[2][i].ToString());
				SupportClass.GraphicsManager.manager.SetPen(gp.g, getGridLineStyle(int.Parse(type), 2f));
				SupportClass.GraphicsManager.manager.SetColor(gp.g, Color.FromArgb(color));
				
				// On an all-non-negative axis, y = top + (1 - warn/(maxValue*coorScale)) * Height.
				// For example, top 20, Height 200, maxValue 100, coorScale 1 and warn 25 give 20 +
				// 0.75*200 = 170. On a mixed-sign axis zero sits at mid-height, and each half
				// spans maxValue*coorScale/2.
				if (gp.minNegative >= 0)
				{
					y = (int) (gp.gRect2.Y + (1.0 - (warn) / (gp.maxValue * gp.coorScale)) * gp.gRect2.Height);
				}
				else if (gp.maxPositive <= 0)
				{
					y = (int) (gp.gRect2.Y - (warn) / (gp.maxValue * gp.coorScale) * gp.gRect2.Height);
				}
				else
				{
					if (warn > 0)
					{
						y = (int) (gp.gRect2.Y + (1.0 - (warn * 2) / (gp.maxValue * gp.coorScale)) * gp.gRect2.Height / 2);
					}
					else
					{
						y = (int) (gp.gRect2.Y + gp.gRect2.Height / 2 - (warn * 2) / (gp.maxValue * gp.coorScale) * gp.gRect2.Height / 2.0);
					}
				}
				
				x = gp.gRect2.X;
				x2 = x + gp.gRect2.Width;
				y2 = y;
				gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), x, y, x2, y2);
			}
			SupportClass.GraphicsManager.manager.SetPen(gp.g, oldStroke);
		}
		
		public static void  drawWarnLineH(GraphParam gp)
		{
			// Draws vertical warning lines across gRect2's height, using the same three parallel
			// lists as drawWarnLine and the default thin pen.
			if (gp.warnLine == null)
			{
				return ;
			}
			int x, x2, y, y2;
			Pen oldStroke = SupportClass.GraphicsManager.manager.GetPen(gp.g);
			for (int i = 0; i < gp.warnLine[0].Count; i++)
			{
				double warn = (double) (gp.baseValue + gp.minValue - double.Parse(gp.warnLine[0][i].ToString()));
				System.String type = (System.String) gp.warnLine[1][i].ToString();
				int color = int.Parse(gp.warnLine[2][i].ToString());
				SupportClass.GraphicsManager.manager.SetColor(gp.g, Color.FromArgb(color));
				SupportClass.GraphicsManager.manager.SetPen(gp.g, getGridLineStyle(int.Parse(type)));
				// The sign of warn is flipped when it is computed and flipped back here, so x = X
				// + (value - base - min)/(maxValue*coorScale) * Width. For example, X 50, Width
				// 400, maxValue 100, scale 1 and warn 25 give 150.
				if (gp.minNegative >= 0)
				{
					warn = warn * (- 1);
					x = (int) (gp.gRect2.X + (warn) / (gp.maxValue * gp.coorScale) * gp.gRect2.Width);
				}
				else if (gp.maxPositive <= 0)
				{
					x = (int) (gp.gRect2.X + (1.0 - (warn) / gp.maxValue * gp.coorScale) * gp.gRect2.Width);
				}
				else
				{
					if (warn > 0)
					{
						x = (int) (gp.gRect2.X + (1.0 - (warn * 2) / (gp.maxValue * gp.coorScale)) * gp.gRect2.Width / 2);
					}
					else
					{
						x = (int) (gp.gRect2.X + gp.gRect2.Width / 2 - (warn * 2) / (gp.maxValue * gp.coorScale) * gp.gRect2.Width / 2.0);
					}
				}
				y = gp.gRect2.Y;
				x2 = x;
				y2 = y + gp.gRect2.Height;
				gp.g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(gp.g), x, y, x2, y2);
			}
			SupportClass.GraphicsManager.manager.SetPen(gp.g, oldStroke);
		}
		
		public static System.String getStgLinkHtml(System.String link, System.String shape, System.String coords, System.String target, System.String legendValue)
		{
			// The "@legend" placeholder in the link is replaced with the legend text. href and
			// target are HTML-encoded; shape and coords are inserted as given.
			link = com.fenterel.bases.util.Sentence.replace(link, 0, "@legend", legendValue, 27); 
		
			System.Text.StringBuilder f = new System.Text.StringBuilder(100);
			f.Append("<area shape=\"").Append(shape).Append("\" coords=\"");
			f.Append(coords).Append("\" href=\"").Append(System.Net.WebUtility.HtmlEncode(link)).Append("\" target=\"").Append(System.Net.WebUtility.HtmlEncode(target));
			f.Append("\">\n");
			return f.ToString();
		}
		
		public static System.String getStgLinkHtml(System.String link, System.String shape, System.String coords, System.String target, System.String legendValue, System.String categoryValue)
		{
			// "@legend" is replaced first and "@category" second, then the area tag is built in
			// the same way as in the other overload.
			link = com.fenterel.bases.util.Sentence.replace(link, 0, "@legend", legendValue, 27); 
			link = com.fenterel.bases.util.Sentence.replace(link, 0, "@category", categoryValue, 27);
			
			System.Text.StringBuilder f = new System.Text.StringBuilder(100);
			f.Append("<area shape=\"").Append(shape).Append("\" coords=\"");
			f.Append(coords).Append("\" href=\"").Append(System.Net.WebUtility.HtmlEncode(link)).Append("\" target=\"").Append(System.Net.WebUtility.HtmlEncode(target));
			f.Append("\">\n");
			return f.ToString();
		}
		
		public static bool isValidString(System.String str)
		{
			// Null, empty and whitespace-only strings all count as invalid, so a blank link turns
			// off every area tag.
			if ((System.Object) str == null)
			{
				return false;
			}
			if (str.Trim().Length == 0)
			{
				return false;
			}
			return true;
		}
		//Test Mathod
		[STAThread]
        public static void Main(System.String[] args)
		{
			Color c = Color.FromArgb(unchecked((int) 0xffffffff));
			System.Console.Out.WriteLine((System.Object) c);
			c = Color.FromArgb(16777215);
			System.Console.Out.WriteLine((System.Object) c);
		}
	}
}
