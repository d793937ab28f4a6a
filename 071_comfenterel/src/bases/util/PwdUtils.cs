/*
 * Turns a string into letters and back. encrypt splits each 16-bit char into four 4-bit groups,
 * from high to low, and writes each group as 'a' plus its value, which gives four letters from 'a'
 * to 'p' per char. decrypt reverses this, so 'A' (0x0041) becomes "aaeb" and back. Main
 * round-trips a sample and prints both forms.
 */
namespace com.fenterel.bases.util
{
	using System;
	
	public class PwdUtils
	{
		public static System.String encrypt(System.String pwd)
		{
			if (pwd == null)
				return null;
			int len = pwd.Length;
			System.Text.StringBuilder str = new System.Text.StringBuilder(2 * len + 2);
			for (int i = 0; i < len; i++)
			{
				char oneChar = pwd[i];
				str.Append((char) ('a' + (SupportClass.URShift(oneChar, 12) & 0xf)));
				str.Append((char) ('a' + (SupportClass.URShift(oneChar, 8) & 0xf)));
				str.Append((char) ('a' + (SupportClass.URShift(oneChar, 4) & 0xf)));
				str.Append((char) ('a' + (oneChar & 0xf)));
			}
			return str.ToString();
		}
		public static System.String decrypt(System.String pwd)
		{
			if (pwd == null)
                return null;
			int len = pwd.Length;
			// Every source char yields exactly four letters, so a length that is not a multiple of
			// four cannot be decoded and throws.
			if (len % 4 != 0)
                throw new System.SystemException("error encrypted password");
			System.Text.StringBuilder str = new System.Text.StringBuilder(len / 4);
			for (int i = 0; i < len / 4; i++)
			{
				char cOrigin;
				// Subtracting 'a' and masking with 0xf recovers each group, and the shifts put the
				// groups back in place, high group first.
				cOrigin = (char) ((pwd[4 * i] - 'a' & 0xf) << 12);
				cOrigin = (char) (cOrigin + (ushort) ((pwd[4 * i + 1] - 'a' & 0xf) << 8));
				cOrigin = (char) (cOrigin + (ushort) ((pwd[4 * i + 2] - 'a' & 0xf) << 4));
				cOrigin = (char) (cOrigin + (ushort) (pwd[4 * i + 3] - 'a' & 0xf));
				str.Append(cOrigin);
			}
			return str.ToString();
		}
		
		[STAThread]
		public static void  Main(System.String[] args)
		{
			System.String encode = PwdUtils.encrypt("abc123");
			System.Console.Out.WriteLine(encode);
			encode = PwdUtils.decrypt(encode);
			System.Console.Out.WriteLine(encode);
		}
	}
}
