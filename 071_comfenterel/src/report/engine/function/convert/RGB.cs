/*
 * Report function that packs three or four numeric argument expressions into one 32-bit ARGB
 * integer. Each argument is evaluated and unwrapped with Variant2.getValue, converted to int and
 * checked to lie in 0–255. Alpha is the optional fourth argument and defaults to 255.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function.convert
{
	/// <summary>
   /// 调出颜色色谱里的颜色
   /// </summary>
	public class RGB:Function
	{	
		public RGB()
		{
		}
		
		public override object calculate()
		{
			int length = paramList.Count;
			if (length != 3 && length != 4)
			{
				throw new ReportError("rgb函数参数应该为3个或4个");
			}
			int r;
			int g;
			int b;
			// With only three arguments, alpha keeps this value of 255.
			int a = 255;
			Expression exp_r = (Expression) paramList[0];
			object r_value = Variant2.getValue(exp_r.calculate());
			if (r_value is System.ValueType)
			{
				// Convert.ToInt32 rounds fractional numbers to the nearest integer before the
				// range check, so 254.6 becomes 255 and passes and -0.4 becomes 0.
				r = System.Convert.ToInt32(((System.ValueType) r_value));
				if(r<0 || r>255)
					throw new ReportError("rgb函数第一个参数是红色，应该为0-255之间的整数");
			}
			else
			{
				throw new ReportError("rgb函数第一个参数是红色，应该为0-255之间的整数");
			}
			
			Expression exp_g = (Expression) paramList[1];
			object g_value = Variant2.getValue(exp_g.calculate());
			if (g_value is System.ValueType)
			{
				g = System.Convert.ToInt32(((System.ValueType) g_value));
				if(g<0 || g>255)
					throw new ReportError("rgb函数第二个参数是绿色，应该为0-255之间的整数");
			}
			else
			{
				throw new ReportError("rgb函数第二个参数是绿色，应该为0-255之间的整数");
			}
			
			Expression exp_b = (Expression) paramList[2];
			object b_value = Variant2.getValue(exp_b.calculate());
			if (b_value is System.ValueType)
			{
				b = System.Convert.ToInt32(((System.ValueType) b_value));
				if(b<0 || b>255)
					throw new ReportError("rgb函数第三个参数是蓝色，应该为0-255之间的整数");
			}
			else
			{
				throw new ReportError("rgb函数第三个参数是蓝色，应该为0-255之间的整数");
			}
			
			if (length == 4)
			{
				Expression exp_a = (Expression) paramList[3];
				object a_value = Variant2.getValue(exp_a.calculate());
				if (a_value is System.ValueType)
				{
					a = System.Convert.ToInt32(((System.ValueType) a_value));
					if(a<0 || a>255)
						throw new ReportError("rgb函数第四个参数是透明度，应该为0-255之间的整数");
				}
				else
				{
					throw new ReportError("rgb函数第四个参数是透明度，应该为0-255之间的整数");
				}
			}
			// Alpha goes in the top byte, then red, green and blue. For example rgb(255,128,0)
			// gives 0xFF000000 | 0xFF0000 | 0x8000 | 0 = 0xFFFF8000, which as a signed int is
			// -32768, so colours with alpha 128 or more come out negative.
			int gcolor = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | ( b & 0xff);
			return gcolor;
		}
	}
}
