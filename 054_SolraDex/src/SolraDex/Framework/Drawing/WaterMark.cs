/*
 * Draws a text string onto an image loaded from a file path or a byte array and saves the result
 * to an output path. Every overload follows the same steps: it loads a Bitmap, draws antialiased
 * text on it through a Graphics object, and saves while the Bitmap and any source stream are still
 * open. The overloads differ in font, brush, placement and output format. Except where left and
 * top are given, the text is placed so that its measured box sits flush with the bottom-right
 * corner.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace SolraDex.Framework.Drawing
{
   public class WaterMark
    {
       /// <summary>
       /// Uses a fixed 10-point regular font in sky blue. For example, an 800x600 image with text
       /// measured at 120x20 puts the text's top-left at (680, 580). Text wider than the image gets
       /// a negative x and is cut off at the left.
       /// </summary>
       public static void AddWaterMark(string inputFilePath, string outputFilePath, string waterMarkString)
       {
           // new Bitmap(path) keeps the input file open until the Bitmap is disposed, so
           // outputFilePath must be a different path.
           using (Bitmap image = new Bitmap(inputFilePath))
           {
               // Graphics.FromImage throws for images with an indexed pixel format, so such inputs
               // fail at this point.
               using (Graphics g = Graphics.FromImage(image))
               {
                   g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                   g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                   string str = waterMarkString;
                   var font = new Font("黑体", 10, FontStyle.Regular);
                   SizeF size = g.MeasureString(str, font);
                   g.DrawString(str, font, Brushes.SkyBlue, image.Width - size.Width, image.Height - size.Height);
                   // Save without a format argument does not use the extension of outputFilePath
                   // to choose the encoder.
                   image.Save(outputFilePath);
               }
           }
       }

       /// <summary>
       /// Uses the same bottom-right placement with a caller-chosen font family, size, style and
       /// brush; a fontSize of 0 makes the Font constructor throw.
       /// </summary>
       public static void AddWaterMark(string inputFilePath, string outputFilePath, string waterMarkString, byte fontSize, string fontFamily, Brush brush, FontStyle fontStyle)
       {
           using (Bitmap image = new Bitmap(inputFilePath))
           {
               using (Graphics g = Graphics.FromImage(image))
               {
                   g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                   g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                   string str = waterMarkString;
                   var font = new Font(fontFamily, fontSize, fontStyle);
                   SizeF size = g.MeasureString(str, font);
                   g.DrawString(str, font, brush, image.Width - size.Width, image.Height - size.Height);
                   image.Save(outputFilePath);
               }
           }
       }

       /// <summary>
       /// Places the text's top-left at (left, top) in pixels whatever the image size, so text near
       /// the right or bottom edge is clipped.
       /// </summary>
       public static void AddWaterMark(string inputFilePath, string outputFilePath, string waterMarkString, byte fontSize, string fontFamily, Brush brush, FontStyle fontStyle,int left,int top)
       {
           using (Bitmap image = new Bitmap(inputFilePath))
           {
               using (Graphics g = Graphics.FromImage(image))
               {
                   g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                   g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                   string str = waterMarkString;
                   var font = new Font(fontFamily, fontSize, fontStyle);
                   SizeF size = g.MeasureString(str, font);
                   g.DrawString(str, font, brush, left,top);
                   image.Save(outputFilePath);
               }
           }
       }
       /// <summary>
       /// The imageFormat argument sets the output encoding explicitly instead of leaving it to the
       /// loaded image.
       /// </summary>
       public static void AddWaterMark(string inputFilePath, string outputFilePath, string waterMarkString, ImageFormat imageFormat)
       {
           using (Bitmap image = new Bitmap(inputFilePath))
           {
               using (Graphics g = Graphics.FromImage(image))
               {
                   g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                   g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                   string str = waterMarkString;
                   var font = new Font("黑体", 10, FontStyle.Regular);
                   SizeF size = g.MeasureString(str, font);
                   g.DrawString(str, font, Brushes.SkyBlue, image.Width - size.Width, image.Height - size.Height);
                   image.Save(outputFilePath, imageFormat);
               }
           }
       }

       /// <summary>
       /// Reads the image from memory, so no input file is held open and outputFilePath may be any
       /// path.
       /// </summary>
       public static void AddWaterMark(byte[] fileBytes, string outputFilePath, string waterMarkString)
       {
           using (MemoryStream ms = new MemoryStream(fileBytes))
           {
               // The MemoryStream must stay open for the Bitmap's whole life, and the nesting
               // keeps it open until after Save.
               using (Bitmap image = new Bitmap(ms))
               {
                   using (Graphics g = Graphics.FromImage(image))
                   {
                       g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                       g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                       string str = waterMarkString;
                       var font = new Font("黑体", 10, FontStyle.Regular);
                       SizeF size = g.MeasureString(str, font);
                       g.DrawString(str, font, Brushes.SkyBlue, image.Width - size.Width, image.Height - size.Height);
                       image.Save(outputFilePath);
                   }
               }
           }
       }

       public static void AddWaterMark(byte[] fileBytes, string outputFilePath, string waterMarkString, ImageFormat imageFormat)
       {
           using (MemoryStream ms = new MemoryStream(fileBytes))
           {
               using (Bitmap image = new Bitmap(ms))
               {
                   using (Graphics g = Graphics.FromImage(image))
                   {
                       g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                       g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                       string str = waterMarkString;
                       var font = new Font("黑体", 10, FontStyle.Regular);
                       SizeF size = g.MeasureString(str, font);
                       g.DrawString(str, font, Brushes.SkyBlue, image.Width - size.Width, image.Height - size.Height);
                       image.Save(outputFilePath, imageFormat);
                   }
               }
           }
       }
    }
}
