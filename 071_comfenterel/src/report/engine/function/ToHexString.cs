/*
 * Formats a byte array or an integer value as hexadecimal text, with an optional Boolean second
 * argument that puts a space between bytes. When spacing is requested, integers are split into
 * bytes, most significant first, and passed with byte arrays to byteToHextString, which formats
 * each byte and joins them. Without spacing, integers go straight to StringUtils.toHexString
 * together with their size in bytes.
 */
using System;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function
{
	/// <summary> 将字节码转换为16进制字符串。格式hexstring(bytes[,boolean])。
	/// boolean：true用空格分开，false不用。
	/// 默认不用空格分开
	/// </summary>
    public class ToHexString:Function
    {
        public ToHexString()
        {
        }
        public override System.Object calculate()
        {
            if (paramList.Count == 0)
            {
                throw new ReportError("hexstring函数参数为空" );
            }

            Expression exp = (Expression)paramList[0];
            System.Object data = Variant2.getValue(exp.calculate());
            // Spacing stays off unless the second argument evaluates to a Boolean; any other type
            // is ignored.
            System.Boolean space = false;
            if (paramList.Count > 1)
            {
                Expression spaceExp = (Expression)paramList[1];
                System.Object o = Variant2.getValue(spaceExp.calculate());
                if(o is System.Boolean)
                    space = (System.Boolean)o;
            }

			System.String hex = null;
			if(data is sbyte[])
				hex = byteToHextString((sbyte[])data, space);
			else if(data is System.Int32)
			{
				if(space)
				{
					System.Int32 x = (System.Int32)data;
					// Each byte is shifted down and masked to 0..255, most significant first, so
					// 0x01020304 gives {1, 2, 3, 4}. In the default unchecked context, masked
					// values above 127 wrap to negative sbyte values.
					sbyte[] bytes = new sbyte[]{(sbyte)(((System.Int32)(x >> 24)) & 255), (sbyte)(((System.Int32)(x >> 16)) & 255),(sbyte)(((System.Int32)(x >> 8)) & 255),(sbyte)(((System.Int32)(x )) & 255),					};
					hex = byteToHextString(bytes, space);
				}
				else
					hex = StringUtils.toHexString((System.Int32)data, 4);
			}
			else if(data is System.Int64)
			{
				if(space)
				{
					System.Int64 x =(System.Int64)data;
					sbyte[] bytes = new sbyte[]{(sbyte)(((System.Int64)(x >> 56)) & 255), (sbyte)(((System.Int64)(x >> 48)) & 255),(sbyte)(((System.Int64)(x >> 40)) & 255),(sbyte)(((System.Int64)(x >> 32)) & 255),
												   (sbyte)(((System.Int64)(x >> 24)) & 255), (sbyte)(((System.Int64)(x >> 16)) & 255),(sbyte)(((System.Int64)(x >> 8)) & 255),(sbyte)(((System.Int64)(x)) & 255),
					};
					hex = byteToHextString(bytes, space);
				}
				else
					hex = StringUtils.toHexString((System.Int64)data, 8);
			}
			else if(data is short)
			{
				if(space)
				{
					// The Int16 is widened to Int32, and the & 255 mask removes the sign-extended
					// high bits, so -1 gives the bytes {0xFF, 0xFF} after the sbyte wrap.
					System.Int32 x = (System.Int16)data;
					sbyte[] bytes = new sbyte[]{(sbyte)(((System.Int32)(x >> 8)) & 255),(sbyte)(((System.Int32)(x )) & 255),					};
					hex = byteToHextString(bytes, space);
				}
				else
					hex = StringUtils.toHexString((System.Int16)data, 2*1);
			}
			else if(data is sbyte)
				hex = StringUtils.toHexString((sbyte)data, 1);
			else
			{
				// Null and every type not tested above end up here.
				throw new ReportError("hexstring函数第一个参数为数字或者byte数组");
			}
			return hex;
        }
		
		/// <summary>
		/// An empty array gives null, not an empty string. Otherwise each byte is formatted on its
		/// own and appended, with a single space before every byte after the first when spacing is
		/// on.
		/// </summary>
		private System.String byteToHextString(sbyte[] data, System.Boolean space)
		{
			System.Int32 len =  data.Length;
			
			if (len == 0)
			{
				return null;
			}			
			else			
			{
				System.String result = StringUtils.toHexString(data[0],1);
				for(System.Int32 i=1; i<len; i++)
				{					
					if(space)
					{
						result += ' ';
					}
					result += StringUtils.toHexString(data[i],1);
				}
				return result;
			}			
		}
    }
}
