/*
 * Converts text to and from an escaped ASCII form. encode writes each character outside printable
 * ASCII as "|u" plus four uppercase hex digits, and backslash-escapes tabs, line breaks, form
 * feeds and separator characters. decode reverses both escape styles and accepts hex digits in
 * either case.
 */
using System;
using System.Text;
namespace com.fenterel.bases.util
{
	public class Native2Ascii{
		/// <summary>
		/// encode puts a backslash before these characters when they are printable, and does the
		/// same for '|', so that decode never reads a literal bar as the start of an escape.
		/// </summary>
		private const string specialSaveChars = "=: " + "\t" + "\r" + "\n" + "\f" + "#!";

		private static readonly char[] hexDigit = {
													  '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
													  'A', 'B', 'C', 'D', 'E', 'F'
												  };

		/// <summary>
		/// Walks the input once, with x as a read cursor that each branch advances. A '|' followed
		/// by 'u' consumes exactly four hex digits, and any other character in those four throws
		/// ArgumentException.
		/// </summary>
		public static string decode(string theString)
		{
			char aChar;
			int len = theString.Length;
			StringBuilder outBuffer = new StringBuilder(len);

			for (int x = 0; x < len;)
			{
				aChar = theString[x++];
				if (aChar == '|')
				{
					aChar = theString[x++];
					if (aChar == 'u')
					{
						// Read the xxxx
						int val = 0;

						// Each digit shifts the value left by four bits: for "|u00e9" the digits
						// give 0, 0, 14, and then 14*16+9 = 233.
						for (int i = 0; i < 4; i++)
						{
							aChar = theString[x++];
							switch (aChar)
							{
								case '0':
								case '1':
								case '2':
								case '3':
								case '4':
								case '5':
								case '6':
								case '7':
								case '8':
								case '9':
									val = (val << 4) + (int)aChar - '0';
									break;
								case 'a':
								case 'b':
								case 'c':
								case 'd':
								case 'e':
								case 'f':
									val = (val << 4) + 10 + (int)aChar - 'a';
									break;
								case 'A':
								case 'B':
								case 'C':
								case 'D':
								case 'E':
								case 'F':
									val = (val << 4) + 10 + (int)aChar - 'A';
									break;
								default:
									throw new
										ArgumentException(
										"Malformed \\uxxxx encoding.");
							}/*end switch*/
						}
						outBuffer.Append((char)val);
					}
					else
					{
						outBuffer.Append("|");
						// Stepping back makes the character after the bar be read again as normal
						// input, so "||u0041" yields a bar followed by the character 0x41.
						x--;
					}
				}
				else if (aChar == '\\')
				{
					aChar = theString[x++];
					if (aChar == 't')
					{
						aChar = '\t';
					}
					else if (aChar == 'r')
					{
						aChar = '\r';
					}
					else if (aChar == 'n')
					{
						aChar = '\n';
					}
					else if (aChar == 'f')
					{
						aChar = '\f';
					}
					// A backslash before any other character drops the backslash and keeps the
					// character, which undoes encode's escaping of backslash, '|' and
					// specialSaveChars.
					outBuffer.Append(aChar);
				}
				else
				{
					outBuffer.Append(aChar);
				}
			}
			string outString = outBuffer.ToString();

			return outString;
		}


		public static string encode(string theString)
		{
			int len = theString.Length;
			StringBuilder outBuffer = new StringBuilder(len * 2);

			for (int x = 0; x < len; x++)
			{
				char aChar = theString[x];
				switch (aChar)
				{
					case ' ':
						// Only a leading space is escaped; later spaces are copied as they are.
						if (x == 0) outBuffer.Append('\\');
						outBuffer.Append(' ');
						break;
					case '\\':
						outBuffer.Append('\\');
						outBuffer.Append('\\');
						break;
					case '\t':
						outBuffer.Append('\\');
						outBuffer.Append('t');
						break;
					case '\n':
						outBuffer.Append('\\');
						outBuffer.Append('n');
						break;
					case '\r':
						outBuffer.Append('\\');
						outBuffer.Append('r');
						break;
					case '\f':
						outBuffer.Append('\\');
						outBuffer.Append('f');
						break;
					default:
						// Example: 0xE9 lies above 0x7E, so its four nibbles 0, 0, E, 9 give
						// "|u00E9".
						if((int)aChar < 0x0020 || (int)aChar > 0x007e) {
							outBuffer.Append('|');
							outBuffer.Append('u');
							outBuffer.Append(toHex((int)(aChar >> 12) & 0xF));
							outBuffer.Append(toHex((int)(aChar >>  8) & 0xF));
							outBuffer.Append(toHex((int)(aChar >>  4) & 0xF));
							outBuffer.Append(toHex((int)aChar        & 0xF));
						} else {
							// Chars in specialSaveChars get a backslash before them, and so
							// does '|'.
							if (specialSaveChars.IndexOf(aChar) != -1 || aChar == '|')
								outBuffer.Append('\\');
							outBuffer.Append(aChar);
						}
						break;
				}
			}
			return outBuffer.ToString();
		}

		private static char toHex(int nibble)
		{
			return hexDigit[(nibble & 0xF)];
		}

		[STAThread]
		public static void Main(string[] a){
			Console.Out.WriteLine(encode("同|志et们\t\r|\n\f  你们好.raq"));
			Console.Out.WriteLine(decode("|u540C||u5FD7et|u4EEC\t\r|\n\f  |u4F60|u4EEC|u597D.raq"));
		}
}
}
