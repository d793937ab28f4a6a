/*
 * Decodes image bytes with System.Drawing and saves them to OutPath, choosing the format from the
 * path's extension. .gif, .bmp and .png map to their own formats; .jpg and any other extension
 * save as JPEG. The match is case-sensitive, so ".PNG" also saves as JPEG. OutPath is passed by
 * ref but is not changed.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace SolraDex.Dyxxgl.Web.Util
{
    public class sFile
    {
        public static void StringToFile(byte[] byteData, ref string OutPath)
        {
            System.Drawing.Imaging.ImageFormat fmt = System.Drawing.Imaging.ImageFormat.Jpeg;
            switch (Path.GetExtension(OutPath))
            {
                case ".gif":
                    fmt = System.Drawing.Imaging.ImageFormat.Gif;
                    break;
                case ".bmp":
                    fmt = System.Drawing.Imaging.ImageFormat.Bmp;
                    break;
                case ".png":
                    fmt = System.Drawing.Imaging.ImageFormat.Png;
                    break;
                case ".jpg":
                    fmt = System.Drawing.Imaging.ImageFormat.Jpeg;
                    break;
            }
            System.IO.MemoryStream ms = new System.IO.MemoryStream(byteData);
            System.Drawing.Image img = System.Drawing.Image.FromStream(ms);
            img.Save(OutPath, fmt);
        }
    }
}
