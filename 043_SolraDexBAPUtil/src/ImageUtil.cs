using System.Drawing;
using System.IO;
using System.Web;

namespace SolraDex.BAP.Util
{
    public class ImageUtil
    {
        public ImageUtil()
        {
        }


        /// <summary>
        /// TryConvertToImage
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static System.Drawing.Image TryConvertToImage(HttpPostedFile file)
        {

            byte[] content = new byte[file.ContentLength];
            Stream sr = file.InputStream;
            // Reads the whole body into a buffer that is then unused, then rewinds the stream so
            // that FromStream reads that same stream from its start afterwards.
            sr.Read(content, 0, file.ContentLength);
            sr.Seek(0, SeekOrigin.Begin);
            System.Drawing.Image image = System.Drawing.Image.FromStream(sr);
            return image;
        }

        /// <summary>
        ///  由UpLoadImg中获取长宽比
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public static float GetWidthDivHeigth(System.Drawing.Image image)
        {
            // A zero height gives 0 and does not divide by zero, so 0 also means "unknown".
            if (image.Height > 0)
            {
                return (float)image.Width / (float)image.Height;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 取是否满足要求
        /// </summary>
        /// <param name="image"></param>
        /// <param name="lower"></param>
        /// <param name="upper"></param>
        /// <returns></returns>
        public static int GetImageIsFit(System.Drawing.Image image, string lower, string upper)
        {
            // Returns 1 when the width to height ratio is within the inclusive range [lower,
            // upper], and 0 otherwise. Both bounds are parsed with the current culture, so bad
            // text throws FormatException.
            if (image.Height == 0)
            {
                return 0;
            }
            else
            {
                float l = float.Parse(lower);
                float u = float.Parse(upper);
                float iwh = (float)image.Width / (float)image.Height;
                if (iwh >= l && iwh <= u)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 取长宽比是否在0.75到0.85之间
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public static int GetImageIsFitTemp(System.Drawing.Image image)
        {
            if (image.Height == 0)
            {
                return 0;
            }
            else
            {
                float iwh = (float)image.Width / (float)image.Height;
                // Example: an image 80 wide and 100 tall has ratio 0.8 and returns 1.
                if (iwh >= 0.75 && iwh <= 0.85)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }


        /// <summary>
        /// 由UpLoadImg中获取高宽比
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public static float GetHeigthDivWidth(System.Drawing.Image image)
        {
            if (image.Width > 0)
            {
                return (float)image.Height / (float)image.Width;
            }
            else
            {
                return 0;
            }
        }
    }
}
