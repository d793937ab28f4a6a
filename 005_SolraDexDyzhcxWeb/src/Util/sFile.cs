/*
 * Writes raw image bytes to a file, choosing the saved format from the file's extension.
 */
using System.IO;
using NVelocity;
using SolraDex.BAP.Util;


namespace SolraDex.Dyzhcx.Web.Util
{
    public class sFile
    {
        /// <summary>
        /// 把Byte数据流转化为为图片
        /// </summary>
        /// <param name="byteData"></param>
        /// <returns></returns>
        public static void StringToFile(byte[] byteData, ref string OutPath)
        {

            //下面是根据路径得到文件格式
            System.Drawing.Imaging.ImageFormat format = System.Drawing.Imaging.ImageFormat.Jpeg;
            // GetExtension keeps the dot, and the switch compares exactly, so only lower-case
            // .gif, .bmp, .png and .jpg match; any other extension, such as .PNG or .jpeg, is
            // saved as JPEG.
            string string_file = System.IO.Path.GetExtension(OutPath);

            switch (string_file)
            {
                case ".gif"://gif格式
                    {
                        format = System.Drawing.Imaging.ImageFormat.Gif;
                        break;
                    }
                case ".bmp"://bmp格式
                    {
                        format = System.Drawing.Imaging.ImageFormat.Bmp;
                        break;
                    }
                case ".png"://png格式
                    {
                        format = System.Drawing.Imaging.ImageFormat.Png;
                        break;
                    }
                case ".jpg"://jpg格式
                    {
                        format = System.Drawing.Imaging.ImageFormat.Jpeg;
                        break;
                    }
            }
            System.IO.MemoryStream ms = new System.IO.MemoryStream(byteData);
            // The bytes are decoded before anything is written, so data that is not a readable
            // image throws here; OutPath is passed by ref but never changed.
            System.Drawing.Image image = System.Drawing.Image.FromStream(ms);
            //重要代码，创建图片保存图片
            image.Save(OutPath, format);
         }
    }
}
