/*
 * Shows, stores and crops a person's photo, picking the step from the request's type value and
 * forwarding under that same name. The photo is kept as {personID}.jpg in two folders under the
 * application path: the Upload folder holds the full uploaded image, and the photo folder holds
 * the current, possibly cropped, copy. The success step reports the sizes of both copies to the
 * template. The upload step writes both copies, records the file name in A01 and makes a half-size
 * thumbnail. The imagecut step rebuilds the photo-folder copy from the Upload copy and then
 * remakes the thumbnail. MyImage and ImageInformation are a separate crop routine and a width and
 * height holder.
 */
using System;
using System.Web;
using System.Drawing;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;
using System.IO;
using System.Drawing.Imaging;
using ImageHelp = SolraDex.Framework.Drawing.ImageUtil;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    /// <summary>
    /// 照片上传与剪切ACTION
    /// </summary>
    public class PictureUploadAndCut : Action
    {
        /// <summary>
        /// 日志
        /// </summary>
        private static IevLog ezlogger = LogManage.getLogger(typeof(PictureUploadAndCut));
        /// <summary>
        /// 应用程序路径
        /// </summary>
        static string strAppPath = "";

        /// <summary>
        /// 执行动作
        /// </summary>
        /// <param name="request">请求</param>
        /// <param name="response">反馈</param>
        /// <param name="form">表单信息</param>
        /// <param name="mapping">路径映射</param>
        /// <returns>返回动向</returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            //如果未选择类型，默认为主页，加载数据
            string type = "success";
           
           
            // The static field is overwritten on every request before it is used, so every path
            // built below starts from the current application root.
            strAppPath = ezWeb.Constant.AppPath;//应用程序路径
            // The type value picks the branch and, through the FindForward call at the end, also
            // names the forward, so each value needs a matching forward in the mapping.
            if (!string.IsNullOrEmpty(request["type"]))
                type = request["type"];

            //检测目录是否存在，若不存在，新建文件夹路径
            if (!Directory.Exists(strAppPath + "/照片/Upload"))
            {
                // Both the upload and the cut steps write into this folder, so it is created
                // before any branch runs.
                Directory.CreateDirectory(strAppPath + "/照片/Upload");
            }
            
            if (type == "success")
            {
                // When personID is missing or is not a plain name, the name stays empty and the
                // checks below test the folder paths themselves. File.Exists returns false for a
                // directory, so the default sizes are sent.
                string strImageName = "";
                string isExistsPhoto = "false";//是否存在照片
                // 378 by 496 is the size sent to the template when no copy of the photo exists.
                int width = 378;
                int height = 496;
                int cuttedWidth = 378;
                int cuttedHeight = 496;
                if(!string.IsNullOrEmpty(request["personID"]) && IsPlainFileName(request["personID"]))
                    strImageName = "{" + request["personID"] + "}.jpg";
                ImageHelp h = new ImageHelp();
                // The Upload copy is the full uploaded image, and its size goes to width and
                // height.
                if (File.Exists(strAppPath + "/照片/Upload/" + strImageName))
                {
                    //获取图片的宽度和高度
                    var imaginfo = h.GetImageInfo(strAppPath + "/照片/Upload/" + strImageName);
                    width = imaginfo.Width;
                    height = imaginfo.Height;
                    isExistsPhoto = "true";
                }

                // The photo-folder copy is the current, possibly cropped, image, and its size goes
                // to cuttedWidth and cuttedHeight. Either copy existing sets the flag.
                if (File.Exists(strAppPath + "/照片/" + strImageName))
                {
                    //获取图片的宽度和高度
                    var imaginfo = h.GetImageInfo(strAppPath + "/照片/" + strImageName);
                    cuttedWidth = imaginfo.Width;
                    cuttedHeight = imaginfo.Height;
                    isExistsPhoto = "true";
                }
                form.Ctx.Put("width", width);
                form.Ctx.Put("height", height);
                form.Ctx.Put("cuttedWidth", cuttedWidth);
                form.Ctx.Put("cuttedHeight", cuttedHeight);
                // The flag is passed as the text true or false, not as a bool.
                form.Ctx.Put("isExistsPhoto",isExistsPhoto);
            }
            else if (type == "upload")//如果选择的是上传文件 
            {
                // Any exception in this branch, whether from saving, the update or the thumbnail,
                // ends in the false reply put by the catch.
                try
                {
                    // When there is no file, or the file is empty or unnamed, no info value is put
                    // at all.
                    if (request.Files.Count > 0)//如果文件数大于0
                    {
                        string strFileName = "";//存储文件名
                        string strFileThumbnailName = "";//存储文件名
                        if(!string.IsNullOrEmpty(request["personID"]) && IsPlainFileName(request["personID"]))
                        {
                            strFileName = "{" + request["personID"] + "}.jpg";
                            strFileThumbnailName = "{" + request["personID"] + "}_Thumbnail.jpg";
                        }
                         HttpPostedFile file = request.Files[0];//获取第一个文件
                        // The same upload is written to both folders. The Upload copy stays as the
                        // source for later cuts, while each cut replaces the photo-folder copy.
                        if (file.ContentLength > 0 && !string.IsNullOrEmpty(file.FileName))
                        {
                            //保存图片到Upload文件夹
                            file.SaveAs(strAppPath + "/照片/Upload/" + strFileName);
                            //原文件
                            file.SaveAs(strAppPath + "/照片/" + strFileName);
                            // Stores the file name in BJXA0106 of the person's A01 row, doubling
                            // single quotes in both values. The log call that follows reads the
                            // column back and records it as the new value.
                            DataSource.ExecuteNonQuery("UPDATE dbo.A01 SET BJXA0106='"+strFileName.Replace("'", "''")+"' WHERE A00='"+(request["personID"] ?? "").Replace("'", "''")+"'");
                            ezlogger.DataModify("BJXA0106=" + strFileName + "(更新照片文件)", "BJXA0106=" + DataSource.ExecuteScalar("select bjxa0106 from a01 where a00='"+(request["personID"] ?? "").Replace("'", "''")+"'"), "A01", DataOpType.Update, request["personID"]);
                            //生成小头像
                            ImageHelp imageHelp = new ImageHelp();
                            var imaginfo = imageHelp.GetImageInfo(strAppPath + "/照片/Upload/" + strFileName);
                            // The thumbnail is half the upload's size on each side. For example,
                            // an 800 by 600 upload gives a 400 by 300 {id}_Thumbnail.jpg, saved in
                            // the Upload folder.
                            imageHelp.CreateThumbnail(strAppPath + "/照片/" + strFileName, imaginfo.Width / 2, imaginfo.Height / 2).Save(strAppPath + "/照片/Upload/" + strFileThumbnailName, ImageFormat.Jpeg);
                            // The reply carries the full uploaded size so the page can lay out its
                            // crop area.
                            form.Ctx.Put("info", "{success:true,info:{width:" + imaginfo.Width + ",height:" + imaginfo.Height + "}}");
                        }
                    }
                }
                catch (Exception)
                {
                    form.Ctx.Put("info", "{success:false}");
                }
            }
            //图片剪切
            else if (type == "imagecut")
            {
                // All eight values must be present and personID must be a plain name. Otherwise
                // the reply is false and no file is touched.
                if (!string.IsNullOrEmpty(request["imageWidth"]) && !string.IsNullOrEmpty(request["imageHeight"]) && !string.IsNullOrEmpty(request["cutTop"]) &&
                    !string.IsNullOrEmpty(request["cutLeft"]) && !string.IsNullOrEmpty(request["dropWidth"]) && !string.IsNullOrEmpty(request["dropHeight"]) && !string.IsNullOrEmpty(request["personID"])
                    && !string.IsNullOrEmpty(request["personName"]) && IsPlainFileName(request["personID"]))
                {
                    //获取文件名信息
                    string strFileName = "";//存储文件名
                    string strFileThumbnailName = "";//存储文件名
                    if (!string.IsNullOrEmpty(request["personID"]) && !string.IsNullOrEmpty(request["personName"]))
                    {
                        strFileName = "{" + request["personID"] + "}.jpg";
                        strFileThumbnailName = "{" + request["personID"] + "}_Thumbnail.jpg";
                    }
                    //获取图片信息
                    int imageWidth = int.Parse(request["imageWidth"]);
                    int imageHeight = int.Parse(request["imageHeight"]);
                    int cutTop = int.Parse(request["cutTop"]);
                    int cutLeft = int.Parse(request["cutLeft"]);
                    int dropWidth = int.Parse(request["dropWidth"]);
                    int dropHeight = int.Parse(request["dropHeight"]);
                    //对图片进行剪切
                    ImageHelp imageHelp = new ImageHelp();
                    // Reads the uncut Upload copy and overwrites the photo-folder copy, using the
                    // drop size, the cut offsets and the displayed image size. Because the source
                    // is always the Upload copy, repeated cuts each start from the original
                    // upload. The thumbnail that follows is half the drop size, so a 300 by 400
                    // cut gives 150 by 200.
                    imageHelp.GetPart(strAppPath + "/照片/Upload/" + strFileName, strAppPath + "/照片/" + strFileName, 0, 0, dropWidth, dropHeight, cutLeft, cutTop, imageWidth, imageHeight);
                    //生成小头像
                    imageHelp.CreateThumbnail(strAppPath + "/照片/" + strFileName, dropWidth / 2, dropHeight / 2).Save(strAppPath + "/照片/Upload/" + strFileThumbnailName, ImageFormat.Jpeg);
                    form.Ctx.Put("info", "{success:true}");
                }
                else
                {
                    form.Ctx.Put("info", "{success:false}");
                }
            }
            return mapping.FindForward(type);
        }

        /// <summary>
        /// 判断是否为不含路径的文件名
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            // Path.GetInvalidFileNameChars includes the path separators, so a name that passes
            // cannot point outside the photo folders. The names . and .. are rejected separately
            // because they contain no invalid character.
            return !string.IsNullOrEmpty(name)
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name != "." && name != "..";
        }


    }
    /// <summary>
    /// 图片工具
    /// </summary>
    public class MyImage
    {
        
        /// <summary>
        /// 剪切图片
        /// </summary>
        /// <param name="imagePath">原始图片路径</param>
        /// <param name="savePath">剪切后图片保存路径</param>
        /// <param name="StartX">剪切起始x坐标</param>
        /// <param name="StartY">剪切起始y坐标</param>
        /// <param name="iWidth">剪切宽度</param>
        /// <param name="iHeight">剪切高度</param>
        public void KiCut(string imagePath, string savePath, int StartX, int StartY, int iWidth, int iHeight)
        {

            // The using block keeps the source file open until the cut is saved and then releases
            // it.
            using (Image initImage = System.Drawing.Image.FromFile(imagePath))//原始图片
            {
            //判断原始图片是否存在
            if (initImage == null)
            {
                return;
            }

            int initWidth = initImage.Width;//原始图片宽度
            int initHeight = initImage.Height;//原始图片高度


            // A start point at or past the right or bottom edge leaves nothing to copy, so the
            // method returns without writing a file.
            if (StartX >= initWidth || StartY >= initHeight) return;
            //剪切区域超过画布判断
            if (StartX + iWidth > initWidth)
            {
                // Clamps the cut to the image. For example, a 500-wide image with StartX 400 and
                // iWidth 200 gives an iWidth of 100.
                iWidth = initWidth - StartX;
            }
            if (StartY + iHeight > initHeight)
            {
                iHeight = initHeight - StartY;
            }
            // The canvas is 24-bit RGB, so any transparency in the source is lost in the JPEG. Any
            // drawing or saving error is swallowed, so the caller gets no sign of failure and
            // savePath may be left unwritten.
            try
            {
                //建一个bmp作画布
                using (Bitmap bmPhoto = new Bitmap(iWidth, iHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                {
                //建一个Graphics对像用来作画
                Graphics grPhoto = Graphics.FromImage(bmPhoto);
                //开始作图
                grPhoto.DrawImage(initImage, new Rectangle(0, 0, iWidth, iHeight), new Rectangle(StartX, StartY, iWidth, iHeight), GraphicsUnit.Pixel);
                grPhoto.Dispose();
                //保存图片
                bmPhoto.Save(savePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
            }
            catch
            {
            }
            }
        }


     
    }
    /// <summary>
    /// 图片信息
    /// </summary>
    public struct ImageInformation
    {
        /// <summary>
        /// 宽度
        /// </summary>
        private int width;
        /// <summary>
        /// 高度
        /// </summary>
        private int height;
        /// <summary>
        /// 宽度
        /// </summary>
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        /// <summary>
        /// 高度
        /// </summary>
        public int Height
        {
            get { return height; }
            set { height = value; }
        }
    }
   }
