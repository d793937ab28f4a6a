/*
 * Loads images from files or streams with System.Drawing and writes cropped, resized,
 * region-copied or per-frame copies, every saved file being JPEG. Each operation opens its own
 * source, draws into a fresh bitmap through a Graphics object, and then either saves that bitmap
 * to a path or returns it, in which case the caller must dispose it. Methods call each other in
 * two places: the path overloads of MakeSmallImg forward to their stream versions, and the
 * ten-argument GetPart either hands off to the eight-argument one or first resamples through
 * GetThumbnailImage. No instance state is kept, so instance methods depend only on their
 * arguments.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace SolraDex.Framework.Drawing
{
    /// <summary>
    /// 图片操作类
    /// </summary>
    public class ImageUtil
    {


        /// <summary>
        /// 裁切图片
        /// </summary>
        /// <param name="imagePath">图片地址</param>
        /// <param name="savePath">裁切后保存地址</param>
        /// <param name="StartX">裁切开始点X</param>
        /// <param name="StartY">裁切开始点Y</param>
        /// <param name="iWidth">宽度</param>
        /// <param name="iHeight">高度</param>
        public void KiCut(string imagePath, string savePath, int StartX, int StartY, int iWidth, int iHeight)
        {
            // Copies the rectangle starting at (StartX, StartY) into a new bitmap of the same size
            // and saves it as JPEG at savePath.
            using (Image image = Image.FromFile(imagePath))
            {
            if (image == null) { return; }
            int w = image.Width;
            int h = image.Height;
            // A start at or beyond the right or bottom edge leaves no pixels to copy, so the
            // method returns without creating the output file.
            if (StartX >= w || StartY >= h)
            {
                return;
            }
            // A region running past the edge is shortened to fit. For example, an image 500 wide
            // with StartX 400 and iWidth 200 gives iWidth 100.
            if (StartX + iWidth > w)
            {
                iWidth = w - StartX;
            }
            if (StartY + iHeight > h)
            {
                iHeight = h - StartY;
            }

            // Any exception while building, drawing or saving the crop is caught and dropped, so
            // the caller gets no signal that savePath was not written.
            try
            {
                // 24 bits per pixel carries no alpha channel, matching the JPEG output, which
                // cannot store one.
                using (Bitmap bitmap = new Bitmap(iWidth, iHeight, PixelFormat.Format24bppRgb))
                {
                Graphics graphics = Graphics.FromImage(bitmap);
                // The destination is the whole new bitmap and the source rectangle has the same
                // size, so pixels are copied one to one without scaling.
                graphics.DrawImage(image, new Rectangle(0, 0, iWidth, iHeight), new Rectangle(StartX, StartY, iWidth, iHeight), GraphicsUnit.Pixel);
                graphics.Dispose();
                bitmap.Save(savePath, ImageFormat.Jpeg);
                }
            }
            catch
            {

            }
            }
        }


        /// <summary>
        /// 取得帧
        /// </summary>
        /// <param name="pPath"></param>
        /// <param name="pSavedPath"></param>
        public void GetFrames(string pPath, string pSavedPath)
        {
            // Saves each frame along the image's first frame dimension as frame_0.jpg, frame_1.jpg
            // and so on; the backslash is added here, so pSavedPath names an existing folder
            // itself.
            using (Image gif = Image.FromFile(pPath))
            {
            // For an animated GIF the first dimension is time, so the count is the number of
            // animation frames.
            FrameDimension fd = new
           FrameDimension(gif.FrameDimensionsList[0]);
            int count = gif.GetFrameCount(fd);
            for (int i = 0; i < count; i++)
            {
                // SelectActiveFrame changes which frame the same Image object shows, so the Save
                // in the same iteration writes frame i.
                gif.SelectActiveFrame(fd, i);
                gif.Save(pSavedPath + "\\frame_" + i + ".jpg", ImageFormat.Jpeg);
            }
            }
        }

        /// <summary>
        ///制作小图 
        /// </summary>
        /// <param name="imagePath">原始图片全路径</param>
        /// <param name="imageSavePath">保存图片全路径</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        public static void MakeSmallImg(string imagePath, string imageSavePath, double width, double height)
        {
            // Opens the file and forwards to the stream overload, which does the reading and
            // saving; the stream is closed once that call returns.
            using (FileStream fs = new FileStream(imagePath, FileMode.Open))
            {
                MakeSmallImg(fs, imageSavePath, width, height);
            }
        }

        /// <summary>
        /// 制作小图
        /// </summary>
        /// <param name="imagePath">图片地址</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="zoomType">缩放类型</param>
        /// <returns>Image</returns>
        public static Image MakeSmallImg(string imagePath, double width, double height, ZoomType zoomType)
        {
            Image image = null;
            // The returned bitmap is newly drawn, so closing the stream afterwards does not affect
            // it; the caller owns the bitmap and must dispose it.
            using (FileStream fs = new FileStream(imagePath, FileMode.Open))
            {
                image = MakeSmallImg(fs, width, height, zoomType);
            }
            return image;
        }

        /// <summary>
        /// 制作小图
        /// </summary>
        /// <param name="fromFileStream">原始图片</param>
        /// <param name="fileSaveUrl">保存图片</param>
        /// <param name="templateWidth">最大宽</param>
        /// <param name="templateHeight">最大高</param>
        public static void MakeSmallImg(Stream fromFileStream, string fileSaveUrl, double templateWidth, double templateHeight)
        {
            // Landscape and square images are bounded only by templateWidth and portrait ones only
            // by templateHeight; the aspect ratio is kept and smaller images keep their size
            // rather than being enlarged.
            System.Drawing.Image fromImage = System.Drawing.Image.FromStream(fromFileStream, true);

            double newWidth = fromImage.Width, newHeight = fromImage.Height;

            // For example, 800x600 with templateWidth 200 gives a height of 600*(200/800)=150. A
            // wide image's height is never compared with templateHeight, so 800x790 with limits
            // 200x100 gives 200x197.5.
            if ((fromImage.Width > fromImage.Height) || (fromImage.Width == fromImage.Height))
            {
                if (fromImage.Width > templateWidth)
                {
                    newWidth = templateWidth;
                    newHeight = fromImage.Height * (newWidth / fromImage.Width);
                }
            }
            else
            {
                if (fromImage.Height > templateHeight)
                {
                    newHeight = templateHeight;
                    newWidth = fromImage.Width * (newHeight / fromImage.Height);
                }
            }

            // The casts truncate, so 197.5 becomes 197. A side that scales below 1, such as the 1
            // in 4000x1 fitted to width 200, becomes 0, and the Bitmap constructor then throws.
            System.Drawing.Size newSize = new System.Drawing.Size((int)newWidth, (int)newHeight);
            System.Drawing.Image toImage = new System.Drawing.Bitmap(newSize.Width, newSize.Height);
            Graphics g = Graphics.FromImage(toImage);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            // The white fill comes first so that transparent source pixels appear white in the
            // JPEG.
            g.Clear(Color.White);
            g.DrawImage(fromImage, new Rectangle(0, 0, toImage.Width, toImage.Height), new Rectangle(0, 0, fromImage.Width, fromImage.Height), GraphicsUnit.Pixel);

            // Clearing the attributes first lets a read-only file at fileSaveUrl be deleted and
            // replaced.
            if (File.Exists(fileSaveUrl))
            {
                File.SetAttributes(fileSaveUrl, FileAttributes.Normal);
                File.Delete(fileSaveUrl);
            }

            toImage.Save(fileSaveUrl, ImageFormat.Jpeg);

            g.Dispose();
            fromImage.Dispose();
            toImage.Dispose();
        }

        /// <summary>
        /// 制作小图
        /// </summary>
        /// <param name="fromFileStream">原始图片</param>
        /// <param name="templateWidth">最大宽</param>
        /// <param name="templateHeight">最大高</param>
        /// <param name="zoomType">缩放类型</param>
        /// <returns>Image</returns>
        public static Image MakeSmallImg(Stream fromFileStream, double templateWidth, double templateHeight, ZoomType zoomType)
        {
            // ZoomType.Width fits templateWidth and ZoomType.Height fits templateHeight, each
            // keeping the aspect ratio and ignoring the other limit. ZoomType.None stretches to
            // exactly templateWidth x templateHeight. For example, 800x600 with Height and
            // templateHeight 300 becomes 400x300, and images can be enlarged.
            System.Drawing.Image fromImage = System.Drawing.Image.FromStream(fromFileStream, true);

            double newWidth = fromImage.Width, newHeight = fromImage.Height;
            if (zoomType == ZoomType.Width)
            {
                newWidth = templateWidth;
                newHeight = fromImage.Height * (newWidth / fromImage.Width);
            }
            else if (zoomType == ZoomType.Height)
            {
                newHeight = templateHeight;
                newWidth = fromImage.Width * (newHeight / fromImage.Height);
            }
            else if (zoomType == ZoomType.None)
            {
                newWidth = templateWidth;
                newHeight = templateHeight;
            }

            System.Drawing.Size newSize = new System.Drawing.Size((int)newWidth, (int)newHeight);
            System.Drawing.Image toImage = new System.Drawing.Bitmap(newSize.Width, newSize.Height);
            Graphics g = Graphics.FromImage(toImage);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.Clear(Color.White);
            g.DrawImage(fromImage, new Rectangle(0, 0, toImage.Width, toImage.Height), new Rectangle(0, 0, fromImage.Width, fromImage.Height), GraphicsUnit.Pixel);

            g.Dispose();
            fromImage.Dispose();

            // The caller owns the returned bitmap and must dispose it.
            return toImage;
        }

    

        /// <summary>
        /// 缩放类型
        /// </summary>
        public enum ZoomType
        {
            /// <summary>
            /// 宽度优先
            /// </summary>
            Width,
            /// <summary>
            /// 高度优先
            /// </summary>
            Height,

            /// <summary>
            /// 保持宽高缩放
            /// </summary>
            None
        }

        /// <summary>
        /// 取得图片的一部分
        /// </summary>
        /// <param name="pPath">源图片地址</param>
        /// <param name="pSavedPath">保存路径</param>
        /// <param name="pPartStartPointX">源图片的部分左上角X轴</param>
        /// <param name="pPartStartPointY">源图片的部分左上角Y轴</param>
        /// <param name="pPartWidth">指定部分的宽</param>
        /// <param name="pPartHeight">指定部分的高</param>
        /// <param name="pOrigStartPointX">目标画板的左上角X轴</param>
        /// <param name="pOrigStartPointY">目标画板的左上角Y轴</param>
        public void GetPart(string pPath, string pSavedPath, int pPartStartPointX, int pPartStartPointY, int pPartWidth, int pPartHeight, int pOrigStartPointX, int pOrigStartPointY)
        {
            string pFileName = pSavedPath;
            // Copies a pPartWidth x pPartHeight block without scaling into a new bitmap of that
            // size and saves it as JPEG, replacing any existing file at pSavedPath.
            using (Image image = Image.FromFile(pPath))
            {
                Bitmap b = new Bitmap(pPartWidth, pPartHeight);
                Graphics g = System.Drawing.Graphics.FromImage(b);
                // This rectangle, built from the pPartStart values, is passed as the destination
                // on the new bitmap. The next one, built from the pOrigStart values, is the source
                // read from the image.
                System.Drawing.Rectangle section = new System.Drawing.Rectangle(new System.Drawing.Point(pPartStartPointX, pPartStartPointY), new System.Drawing.Size(pPartWidth, pPartHeight));
                System.Drawing.Rectangle movesection = new System.Drawing.Rectangle(new System.Drawing.Point(pOrigStartPointX, pOrigStartPointY), new System.Drawing.Size(pPartWidth, pPartHeight));
                Graphics drawcavas = System.Drawing.Graphics.FromImage(b);
                System.Drawing.Font crFont = new Font("examplestudio", 6);
                System.Drawing.Brush crBrush = new SolidBrush(Color.Gray);
                // The canvas is cleared to white before drawing, so any area the source does not
                // cover, such as beyond the image edge, stays white in the JPEG.
                drawcavas.Clear(System.Drawing.Color.White);
                g.DrawImage(image, section, movesection, System.Drawing.GraphicsUnit.Pixel);
                drawcavas.Dispose();
                image.Dispose();
                if (File.Exists(pFileName))
                {
                    File.SetAttributes(pFileName, FileAttributes.Normal);
                    File.Delete(pFileName);
                }
                b.Save(pFileName, ImageFormat.Jpeg);
                b.Dispose();
            }
        }

        /// <summary>
        /// 取得图片的一部分
        /// </summary>
        /// <param name="pPath">源图片地址</param>
        /// <param name="pSavedPath">保存路径</param>
        /// <param name="pPartStartPointX">源图片的部分左上角X轴</param>
        /// <param name="pPartStartPointY">源图片的部分左上角Y轴</param>
        /// <param name="pPartWidth">指定部分的宽</param>
        /// <param name="pPartHeight">指定部分的高</param>
        /// <param name="pOrigStartPointX">目标画板的左上角X轴</param>
        /// <param name="pOrigStartPointY">目标画板的左上角Y轴</param>
        /// <param name="imageWidth">图片原始宽度</param>
        /// <param name="imageHeight">图片原始高度</param>
        public void GetPart(string pPath, string pSavedPath, int pPartStartPointX, int pPartStartPointY, int pPartWidth, int pPartHeight, int pOrigStartPointX, int pOrigStartPointY, int imageWidth, int imageHeight)
        {
            string pFileName = pSavedPath;
            using (Image image = Image.FromFile(pPath))
            {
                // When the file already has the expected size, the eight-argument overload does
                // the copy. Otherwise the whole image is first stretched to imageWidth x
                // imageHeight, and the coordinates then refer to that resampled copy.
                if (image.Width == imageWidth && image.Height == imageHeight)
                {
                    GetPart(pPath, pSavedPath, pPartStartPointX, pPartStartPointY, pPartWidth, pPartHeight, pOrigStartPointX, pOrigStartPointY);
                }
                else
                {
                    Image.GetThumbnailImageAbort callb = new Image.GetThumbnailImageAbort(ThumbnailCallback);

                    // Reopens pPath and returns a new bitmap of exactly imageWidth x imageHeight,
                    // whatever the source proportions.
                    Image image_ = GetThumbnailImage(pPath, imageWidth, imageHeight);
                    Bitmap b = new Bitmap(pPartWidth, pPartHeight);
                    Graphics g = System.Drawing.Graphics.FromImage(b);
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                    System.Drawing.Rectangle section = new System.Drawing.Rectangle(new System.Drawing.Point(pPartStartPointX, pPartStartPointY), new System.Drawing.Size(pPartWidth, pPartHeight));
                    System.Drawing.Rectangle movesection = new System.Drawing.Rectangle(new System.Drawing.Point(pOrigStartPointX, pOrigStartPointY), new System.Drawing.Size(pPartWidth, pPartHeight));
                    Graphics drawcavas = System.Drawing.Graphics.FromImage(b);
                    System.Drawing.Brush crBrush = new SolidBrush(Color.Gray);
                    drawcavas.Clear(System.Drawing.Color.White);
                    g.DrawImage(image_, section, movesection, System.Drawing.GraphicsUnit.Pixel);
                    drawcavas.Dispose();
                    image_.Dispose();
                    image.Dispose();
                    if (File.Exists(pFileName))
                    {
                        File.SetAttributes(pFileName, FileAttributes.Normal);
                        File.Delete(pFileName);
                    }
                    b.Save(pFileName, ImageFormat.Jpeg);
                    b.Dispose();
                }
            }
        }

        /// <summary>
        /// 图片宽高信息
        /// </summary>
        /// <param name="path">地址</param>
        /// <returns>ImageInformation</returns>
        public ImageInformation GetImageInfo(string path)
        {
            // Reads only the pixel size into a struct that holds no reference to the image, so
            // disposing the image on return does not affect the result.
            using (Image image = Image.FromFile(path))
            {

                ImageInformation imageInformation = new ImageInformation();
                imageInformation.Width = image.Width;
                imageInformation.Height = image.Height;
                return imageInformation;
            }
        }

        /// <summary>
        /// 缩图回调
        /// </summary>
        /// <returns>返回False</returns>
        public bool ThumbnailCallback()
        {
            // Matches the Image.GetThumbnailImageAbort signature; returning false means thumbnail
            // work is never aborted.
            return false;
        }

        /// <summary>
        /// 获得缩图
        /// </summary>
        /// <param name="originalBmpFileName">原图路径</param>
        /// <param name="desiredWidth">缩图宽度</param>
        /// <param name="desiredHeight">缩图高度</param>
        /// <returns>缩图BMP</returns>
        public Bitmap CreateThumbnail(string originalBmpFileName, int desiredWidth, int desiredHeight)
        {
            // Fits the image inside desiredWidth x desiredHeight while keeping the aspect ratio.
            // An image already within both limits is copied at its own size, never enlarged.
            using (Bitmap originalBmp = new Bitmap(originalBmpFileName))
            {
                if ((originalBmp.Width <= desiredWidth) && (originalBmp.Height <= desiredHeight))
                {
                    // A copy is returned because originalBmp is disposed when the using block
                    // ends; the caller owns either result.
                    return new Bitmap(originalBmp);
                }
                int thumWidth, thumHeight;
                // Cross-multiplying compares desiredWidth/width with desiredHeight/height without
                // dividing, and the tighter ratio decides. For 1000x500 into 200x200,
                // 200*500=100000 is less than 200*1000=200000, so the width is 200 and the height
                // is round(500*200/1000)=100.
                if ((desiredWidth * originalBmp.Height) < (desiredHeight * originalBmp.Width))
                {
                    thumWidth = desiredWidth;
                    // Decimal keeps the fraction for Math.Round, which rounds exact halves to the
                    // even neighbour by default.
                    thumHeight = (int)Math.Round(((decimal)originalBmp.Height * desiredWidth) / originalBmp.Width);
                }
                else
                {
                    thumHeight = desiredHeight;
                    thumWidth = (int)Math.Round(((decimal)originalBmp.Width * desiredHeight) / originalBmp.Height);
                }
                Bitmap thumBmp = new Bitmap(thumWidth, thumHeight);
                //生成缩图
                using (Graphics graphic = Graphics.FromImage(thumBmp))
                {
                    // 设置图形属性
                    graphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    // The white background is filled first so that transparent parts come out
                    // white.
                    graphic.FillRectangle(Brushes.White, 0, 0, thumWidth, thumHeight);
                    //将原图绘入缩图
                    graphic.DrawImage(originalBmp, 0, 0, thumWidth, thumHeight);
                }
                return thumBmp;
            }
        }

        /// <summary>
        /// 特效生成缩图 图片质量比CreateThumbnail高
        /// </summary>
        /// <param name="original_image_file">原图像</param>
        /// <param name="object_width">对象宽</param>
        /// <param name="object_height">对象高</param>
        /// <returns>Bitmap</returns>
        public Bitmap GetThumbnailImage(string original_image_file, int object_width, int object_height)
        {
            int width = 0;
            int height = 0;
            string original_bmp_file_name = original_image_file;
            // Stretches the whole source onto an object_width x object_height canvas, so the
            // proportions change when they differ from the original's; the caller owns the
            // returned bitmap.
            using (Bitmap orginal_image = new Bitmap(original_image_file))
            {
                width = orginal_image.Width;
                height = orginal_image.Height;
                //BitMap的Resolution默认96，此处重新设其为180。
                Bitmap new_image = new Bitmap(object_width, object_height);
                // Resolution only changes the DPI stored with the bitmap; its pixel size stays
                // object_width x object_height.
                new_image.SetResolution(180.0f, 180.0f);
                Graphics draw_image = Graphics.FromImage(new_image);
                draw_image.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                draw_image.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                draw_image.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                draw_image.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                draw_image.FillRectangle(new SolidBrush(Color.White), 0, 0, object_width, object_height);

                Rectangle destRect = new Rectangle(0, 0, object_width, object_height);
                // The source rectangle covers the entire original, from (0, 0) to (width, height),
                // and is scaled into destRect.
                draw_image.DrawImage(orginal_image, destRect, 0, 0, width, height, GraphicsUnit.Pixel);

                EncoderParameters EncoderParams = new EncoderParameters(1);
                EncoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)100);
                ImageCodecInfo CodecInfo = ImageCodecInfo.GetImageEncoders()[0];
                return new_image;
            }
        }

    }

    /// <summary>
    /// 图像信息
    /// </summary>
    public struct ImageInformation
    {
        /// <summary>
        /// 宽
        /// </summary>
        private int width;
        /// <summary>
        /// 高
        /// </summary>
        private int height;

        /// <summary>
        /// 宽
        /// </summary>
        public int Width
        {
            set { width = value; }
            get { return width; }
        }
        /// <summary>
        /// 高
        /// </summary>
        public int Height
        {
            set { height = value; }
            get { return height; }
        }

    }
}
