// ValidateCode: the captcha helper GetValidateCode calls: CreateValidateCode(length) makes a random
// code of letters and digits; CreateValidateGraphic(code) draws it with some noise and writes it to the
// current response as a PNG image.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;

namespace SolraDex.User.Web.Root
{
	internal class ValidateCode
	{
		private const string Chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
		private static readonly Random rnd = new Random();

		public string CreateValidateCode(int length)
		{
			char[] code = new char[length];
			lock (rnd)
				for (int i = 0; i < length; i++)
					code[i] = Chars[rnd.Next(Chars.Length)];
			return new string(code);
		}

		public void CreateValidateGraphic(string code)
		{
			using (Bitmap image = new Bitmap(code.Length * 14 + 10, 24))
			using (Graphics g = Graphics.FromImage(image))
			using (Font font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold))
			using (MemoryStream ms = new MemoryStream())
			{
				g.Clear(Color.White);
				lock (rnd)
					for (int i = 0; i < 20; i++)
						g.DrawLine(Pens.Silver, rnd.Next(image.Width), rnd.Next(image.Height), rnd.Next(image.Width), rnd.Next(image.Height));
				g.DrawString(code, font, Brushes.DarkBlue, 4, 3);
				image.Save(ms, ImageFormat.Png);
				HttpResponse response = HttpContext.Current.Response;
				response.ClearContent();
				response.ContentType = "image/png";
				response.BinaryWrite(ms.ToArray());
			}
		}
	}
}
