/*
 * Reads a whole stream into one signed-byte array, measures the drawn width of text, and breaks
 * text into lines that fit a pixel width, with wrapString calling getStringWidth after each added
 * character.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using com.fenterel.bases.util;


namespace com.fenterel.bases.util
{
	public class PagerUtils
	{
		
		public static sbyte[] getStreamBytes(Stream is_Renamed)
		{
			ArrayList v = new ArrayList();
			int l = 0;
			sbyte[] buffer = new sbyte[102400];
			int i = 0;
			sbyte[] tmp;
			// Reads 100 KB chunks until ReadInput returns zero or less, keeping a copy of each
			// chunk and the running total.
			while ((i = SupportClass.ReadInput(is_Renamed, buffer, 0, buffer.Length)) > 0)
			{
				tmp = new sbyte[i];
				Array.Copy(buffer, 0, tmp, 0, i);
				v.Add(SupportClass.ToByteArray(tmp));
				l += i;
			}
			// The result is sized to the sum of all chunk lengths, so the copies fill it exactly.
			buffer = new sbyte[l];
			int k = 0;
			for (int j = 0; j < v.Count; j++)
			{
				byte[] bb = (byte[]) (v[j]); 
				tmp = SupportClass.ToSByteArray(bb);
				Array.Copy(tmp, 0, buffer, k, tmp.Length);
				k += tmp.Length;
			}
			return buffer;
		}
		
		public static int getStringWidth(string text, System.Drawing.Font font)
		{
			int spaceWidth = TextRenderer.MeasureText("a", font).Width;
			int twoSpaceWidth = TextRenderer.MeasureText("aa", font).Width;
			// Estimates the padding drawn around text: if "a" is 10 and "aa" is 16, the padding is
			// 10 - 6 = 4.
			int bothSideWidth = spaceWidth - (twoSpaceWidth - spaceWidth);
			System.Drawing.Size size = TextRenderer.MeasureText(text, font);
			return size.Width - bothSideWidth;
		}
		
		public static ArrayList wrapString(string text, System.Drawing.Font fm, int w)
		{
			// Keeps a five-pixel margin below the given width.
			w -= 5;
			ArrayList linesV = new ArrayList();
			// Turns literal backslash-n pairs into real line breaks before splitting.
			text = StringUtils.replace(text, "\\n", "\n");
			ArgumentTokenizer t = new ArgumentTokenizer(text, '\n', true, true, true);
			while (t.hasNext())
			{
				string line = t.next();
				if (t.hasNext())
					line += '\n';
				int len = line.Length;
				string sub = "";
				for (int i = 0; i < len; i++)
				{
					char c = line[i];
					sub += Convert.ToString(c);
					// When the new character makes the line too wide, the line before it is stored
					// and that character starts the next one.
					if (getStringWidth(sub, fm) > w)
					{
						linesV.Add(sub.Substring(0, (sub.Length - 1) - (0)));
						sub = Convert.ToString(c);
					}
				}
				linesV.Add(sub);
			}
			return linesV;
		}
	}
}
