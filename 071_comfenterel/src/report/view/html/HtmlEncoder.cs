/*
 * Escapes text for HTML: < > & and " become entities, each space becomes &nbsp;, and CR, LF or
 * CRLF each become a single <br>; null returns null.
 */
using System;
using System.Text;

namespace com.fenterel.report.view.html
{
	public class HtmlEncoder
	{
		public static String encode(String str)
		{
			if (str == null)
				return null ;
			
			int len = str.Length;
			StringBuilder sb = new StringBuilder(len + 50);
			for (int i = 0; i < len; i++)
			{
				char c = str[i];
				switch (c)
				{
					case '<':  sb.Append("&lt;"); break;
					case '>':  sb.Append("&gt;"); break;
					case '&':  sb.Append("&amp;"); break;
					case '\"': sb.Append("&quot;"); break;
					case ' ':  sb.Append("&nbsp;"); break;
					case '\r':  // normalize linebreaks to a single <br>
						// i skips the LF so CRLF yields one break.
						if ((i+1) < len && str[i+1] == '\n')
							{ sb.Append("<br>"); ++i; } 
						else { sb.Append("<br>"); }
						break;
					case '\n':  sb.Append("<br>"); break;
					default:    sb.Append(c); break;
				}
			}
			
			return sb.ToString();
		}
	}
}
