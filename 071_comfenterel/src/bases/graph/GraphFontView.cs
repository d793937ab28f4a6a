/*
 * Holds the font, colour, angle and orientation for one kind of chart text and draws strings onto
 * the Graphics held by GraphParam. outText picks one of three layouts: one character per line when
 * vertical, plain horizontal when angle is 0, and otherwise rotated about the anchor point.
 * outTextY draws right-to-left formatted text and never rotates it. Both first measure the string
 * with getTextSize and, when overlap is disallowed, skip it if its box meets the last drawn box
 * kept in PA. y is treated as the text's bottom edge, since the font height is subtracted before
 * drawing.
 */
using System;
using System.Drawing;

namespace com.fenterel.bases.graph
{
	/// <summary>
	/// 图形视图
	/// </summary>
	public class GraphFontView
	{
		/**
		 * 显示该字型的Text
		 */
		internal System.Drawing.Font font;
		internal System.Drawing.Color color;
		public System.String text = "";
		//主要用在饼形图中，饼形图例
		public System.String text2 = "";
		/// <summary>
		/// Rotation in degrees, used only when vertical is false.
		/// </summary>
		internal int angle;
		internal bool vertical = false;
		private GraphParam gp;
		/// <summary>
		/// Starts true, but the constructor replaces it with gp.dispIntersectValue.
		/// </summary>
		private bool allowIntersect = true;
		/**
		 * 已经显示过的字符区域
		 */
		internal System.Drawing.Rectangle PA = System.Drawing.Rectangle.Empty;
		
		public virtual System.Drawing.Font Font
		{
			set
			{
				font = value;
			}		
		}
		public virtual bool Intersect
		{
			set
			{
				allowIntersect = value;
			}		
		}
		public virtual System.Drawing.Color Color
		{
			set
			{
				color = value;
			}		
		}
		public virtual bool Vertical
		{
			set
			{
				vertical = value;
			}		
		}
		public virtual int Angle
		{
			set
			{
				angle = value;
			}		
		}
		/// <summary>
		/// A null value leaves text unchanged. For two-Y-axis graphs the value is split at its
		/// first ';', so "Sales;Cost" sets text to "Sales" and text2 to "Cost"; without a ';' only
		/// text changes.
		/// </summary>
		public virtual System.String Text
		{
			set
			{
				if (value == null)
					return ;
				if (gp.is2YGraph())
				{
					int idx = - 1;
					if (idx < 0)
					{
						idx = value.IndexOf(';');
					}
					
					if (idx < 0)
					{
						text = value;
					}
					else
					{
						text = value.Substring(0, (idx) - (0));
						text2 = value.Substring(idx + 1);
					}
				}
				
				else
				{
					text = value;
				}
			}		
		}
		
		/// <summary>
		/// gp must not be null: its dispIntersectValue is read here and its Graphics is used by
		/// every drawing call.
		/// </summary>
		public GraphFontView(GraphParam gp)
		{
			this.gp = gp;
			this.allowIntersect = gp.dispIntersectValue;
		}
		
		
		/// <summary>   
		/// 在画布上输出文本
		/// </summary>
		/// <param name="x">输出时的x坐标</param>
		/// <param name="y">输出时的y坐标</param>
		
		public virtual void  outText(int x, int y)
		{
			outText(x, y, text);
		}
		
		
		
		public virtual void  outText(int x, int y, System.String text, bool visible)
		{
			if (visible)
				outText(x, y, text);
		}
		
		
		public virtual void  outTextY(int x, int y, System.String text, bool visible)
		{
			if (visible)
				outTextY(x, y, text);
		}
		
		/// <summary>   在画布上输出文本</summary>
		/// <param name="text">输出的文本</param>
		/// <param name="x">输出时的x坐标</param>
		/// <param name="y">输出时的y坐标</param>
		public virtual void  outText(int x, int y, System.String text)
		{
			// Blank strings are skipped, as are fonts whose size truncates to 0, so sizes below 1
			// draw nothing.
			if (text == null || text.Trim().Length == 0)
				return ;
			
			if ((int) font.Size == 0)
				return ;
			
			System.Drawing.Rectangle bounds;
			// The box is measured at the origin and moved to (x, y). PA holds only the previously
			// drawn string, so overlap is checked against that one alone.
			if (vertical || angle == 0)
			{
				bounds = this.getTextSize(text);
				bounds.X = x;
				bounds.Y = y;
				if (! allowIntersect && ! PA.IsEmpty && bounds.IntersectsWith(PA))
				{
					// 当这个文字有重叠的时候，不输出这个文字。
					return ;
				}
				PA = bounds;
			}
			else
			{
				// Rotated text is measured with the vertical layout, with the flag toggled around
				// the call and restored straight after.
				vertical = true;
				bounds = this.getTextSize(text);
				vertical = false;
				
				bounds.X = x;
				bounds.Y = y;
				if (! allowIntersect && ! PA.IsEmpty && bounds.IntersectsWith(PA))
				{
					// 当这个文字有重叠的时候，不输出这个文字。
					return ;
				}
				PA = bounds;
			}

			// Colour and font are set on the manager first because the DrawString calls below read
			// them back through GetFont and GetPaint.
			SupportClass.GraphicsManager.manager.SetColor(gp.g, color);
			SupportClass.GraphicsManager.manager.SetFont(gp.g, font);

			System.Drawing.Font f = font;
			if (vertical)
			{
				for (int i = 0; i < text.Length; i++)
				{
					// Characters stack downward, each one ascent plus 8 pixels below the last: an
					// ascent of 12 puts them 20 pixels apart.
					gp.g.DrawString(text.Substring(i, (i + 1) - (i)), SupportClass.GraphicsManager.manager.GetFont(gp.g), SupportClass.GraphicsManager.manager.GetPaint(gp.g), (float) x, (float) (y + i * (SupportClass.GetAscent(f) + 8) - SupportClass.GraphicsManager.manager.GetFont(gp.g).GetHeight()));
				}
			}
			else if (angle == 0)
			{
				gp.g.DrawString(text, SupportClass.GraphicsManager.manager.GetFont(gp.g), SupportClass.GraphicsManager.manager.GetPaint(gp.g), (float) x, (float) (y - SupportClass.GraphicsManager.manager.GetFont(gp.g).GetHeight()));
			}
			else
			{
				// The saved transform is restored after drawing; the rotation matrix replaces it
				// rather than combining with it.
				System.Drawing.Drawing2D.Matrix matrix=gp.g.Transform;
				
				System.Drawing.Drawing2D.Matrix mtx = new System.Drawing.Drawing2D.Matrix();
				// 根据水平偏转角度生成Matrix
				// 表示逆时针翻转
				mtx.RotateAt((float) (SupportClass.DegreesToRadians(- angle) * 57.29577951308232), new System.Drawing.PointF((float) x, (float) y));
				System.Drawing.Drawing2D.Matrix mx = mtx;
				
				// 设置自定义坐标系，再底坐标系内旋转座标轴。
				gp.g.Transform = mx;
				
				SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, 1));
				// 表示此字符串依从右至左方向进行格式设置
				// 以使字符串从右至左显示
				System.Drawing.StringFormat myStringFormat = new System.Drawing.StringFormat();
				myStringFormat.FormatFlags = System.Drawing.StringFormatFlags.DirectionRightToLeft;
				
				text = text.Trim();
				// A trailing punctuation mark is drawn on its own and removed from the main
				// string. The earlier blank check guarantees the trimmed text has a last
				// character.
				if (char.IsPunctuation(text, text.Length - 1))
				{
					// 如果字符串末尾是标点符号，1．逆时针翻转角度输出会导致位置不正确      2．内容会与X坐标重叠
					System.String puText = text.Substring(text.Length - 1, 1);
					text = text.Substring(0, text.Length - 1);
					gp.g.DrawString(puText, SupportClass.GraphicsManager.manager.GetFont(gp.g), SupportClass.GraphicsManager.manager.GetPaint(gp.g), (float) (x + 10), (float) (y - SupportClass.GraphicsManager.manager.GetFont(gp.g).GetHeight() + 5));
				}
				
				gp.g.DrawString(text, SupportClass.GraphicsManager.manager.GetFont(gp.g), SupportClass.GraphicsManager.manager.GetPaint(gp.g), (float) (x + 15), (float) (y - SupportClass.GraphicsManager.manager.GetFont(gp.g).GetHeight() + 5), myStringFormat);
				
				gp.g.Transform = matrix;
			}
			// Every outText call that draws ends by resetting the manager's pen to a hairline
			// black pen.
			SupportClass.GraphicsManager.manager.SetPen(gp.g, new System.Drawing.Pen(System.Drawing.Brushes.Black, (float) 0.00001));
		}
		
		
		/// <summary>   输出文本</summary>
		/// <param name="text">输出的文本</param>
		/// <param name="x">输出时的x坐标</param>
		/// <param name="y">输出时的y坐标</param>
		
		public virtual void  outTextY(int x, int y, System.String text)
		{
			// Handles overlap the same way as outText, but angle affects only measuring. The brush
			// comes from GetPaintFont(color) instead of the manager's paint, and the pen is not
			// reset afterwards.
			if (text == null || text.Trim().Length == 0)
				return ;
			
			if ((int) font.Size == 0)
				return ;

			System.Drawing.Rectangle bounds;
			if (vertical || angle == 0)
			{
				bounds = this.getTextSize(text);
				bounds.X = x;
				bounds.Y = y;
				if (! allowIntersect && ! PA.IsEmpty && bounds.IntersectsWith(PA))
				{
					// 当这个文字有重叠的时候，不输出这个文字。
					return ;
				}
				PA = bounds;
			}
			else
			{
				vertical = true;
				bounds = this.getTextSize(text);
				vertical = false;
				
				bounds.X = x;
				bounds.Y = y;
				if (! allowIntersect && ! PA.IsEmpty && bounds.IntersectsWith(PA))
				{
					// 当这个文字有重叠的时候，不输出这个文字。
					return ;
				}
				PA = bounds;
			}

			SupportClass.GraphicsManager.manager.SetColor(gp.g, color);
			SupportClass.GraphicsManager.manager.SetFont(gp.g, font);

			System.Drawing.Font f = font;


			// 显示Y轴坐标时，不翻转。

			System.Drawing.StringFormat myStringFormat = new System.Drawing.StringFormat();
			myStringFormat.FormatFlags = System.Drawing.StringFormatFlags.DirectionRightToLeft;

			text = text.Trim();
			if (char.IsPunctuation(text, text.Length - 1))
			{
				// 如果字符串末尾是标点符号，1．逆时针翻转角度输出会导致位置不正确      2．内容会与X坐标重叠
				System.String puText = text.Substring(text.Length - 1, 1);
				text = text.Substring(0, text.Length - 1);
				// Here the trailing punctuation is placed 5 pixels left of x.
				gp.g.DrawString(puText, f, SupportClass.GraphicsManager.manager.GetPaintFont(color), (float) (x - 5), (float) (y - f.GetHeight()));
			}

			gp.g.DrawString(text, f, SupportClass.GraphicsManager.manager.GetPaintFont(color), (float) x, (float) (y - f.GetHeight()), myStringFormat);
		}
		
		
		
		public virtual System.Drawing.Rectangle getTextSize()
		{
			return this.getTextSize(text);
		}
		
		/// <summary>   返回文本的显示矩形</summary>
		/// <param name="text">显示的文本</param>
		
		public virtual System.Drawing.Rectangle getTextSize(System.String text)
		{
			// The returned rectangle always sits at the origin; callers set its position.
			if (text == null)
				return new System.Drawing.Rectangle();
			
			if (vertical)
			{
				return getVerticalArea(text);
			}
			else if (angle == 0)
			{
				return getHorizonArea(text);
			}
			else
				return getRotationArea(text);
		}
		
		
		private System.Drawing.Rectangle getVerticalArea(System.String text)
		{
			System.Drawing.Rectangle bounds;
			bounds = new System.Drawing.Rectangle();
			
			System.Drawing.Font f = font;
			int ascender = SupportClass.GetAscent(f);
			// Width is the measured width of one CJK character, and height is the ascent times the
			// character count.
			bounds.Width = GetFontSize("字", f);
			bounds.Height = ascender * text.Length;
			
			return bounds;
		}
		
		/// <summary>
		/// Measures through a throwaway 1x1 bitmap's Graphics and rounds the width with
		/// Convert.ToInt32.
		/// </summary>
		private int GetFontSize(System.String text, System.Drawing.Font font)
		{
			System.Drawing.Bitmap b = new System.Drawing.Bitmap(1, 1);
			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b);
			int width = System.Convert.ToInt32(g.MeasureString(text, font).Width);
			return width;
		}

		private System.Drawing.Rectangle getHorizonArea(System.String text)
		{
			System.Drawing.Rectangle bounds;
			bounds = new System.Drawing.Rectangle();
			
			System.Drawing.Font f = font;
			int width = GetFontSize(text, f);
			int ascender = SupportClass.GetAscent(f);
			
			bounds.Width = width;
			bounds.Height = ascender;
			
			return bounds;
		}
		
		private System.Drawing.Rectangle getRotationArea(System.String text)
		{
			System.Drawing.Rectangle bounds;
			bounds = new System.Drawing.Rectangle();
			
			System.Drawing.Font f = font;
			int width = GetFontSize( text, f);
			//  外围区域
			
			int height = SupportClass.GetAscent(f);
			// Rotates the text box by angle: r is its diagonal and t the diagonal's angle. Width
			// 40 and height 30 give r 50 and t about 36.9 degrees, so angle 0 yields about 40x30
			// and angle 90 about 30x40.
			int r = (int) System.Math.Sqrt(width * width + height * height);
			double t = System.Math.Atan(height / (width * 1.0f));
			double alpha = t + SupportClass.DegreesToRadians(angle);
			int w;
			int h = (int) (r * System.Math.Sin(alpha));
			alpha = SupportClass.DegreesToRadians(angle) - t;
			w = (int) (r * System.Math.Cos(alpha));
			// 这一步的目的是为了防止：当扭转角度为0°、9°、90度的时候，RectWidth或RectHeight 为0
			if (w == 0)
			{
				w = GetFontSize("字", f);
			}
			if (h == 0)
				h = height;
			bounds.Width = w;
			bounds.Height = h;
			
			return bounds;
		}
	}
}
