/*
 * Resolves picture file names against the configured image folder and reads picture files into
 * byte arrays, through a single lazily created instance.
 */
using System.IO;

using SolraDex.Report.ExcelReport.Config;

namespace SolraDex.Report.ExcelReport.DataEngine
{
    /// <summary>
    /// 图片帮助类
    /// </summary>
    internal class PictureHelper
    {
        private static object _obj = new object();
        private static PictureHelper _reportPicture = null;

        private PictureHelper()
        {
        }

        /// <summary>
        /// 获取图片帮助类的唯一实例
        /// </summary>
        public static PictureHelper Instance()
        {
            // Every call takes the lock, so the instance is created at most once even when callers
            // run concurrently.
            lock (_obj)
            {
                if (_reportPicture == null)
                {
                    _reportPicture = new PictureHelper();
                }
            }

            return _reportPicture;
        }

        #region Open Functions

        /// <summary>
        /// 获取图片完整的文件名
        /// </summary>
        /// <param name="fileName">图片的文件名</param>
        /// <returns>图片的完整文件名</returns>
        public string GetPictureFullName(string fileName)
        {
            // A name that does not exist as given is prefixed with ImagePath and a backslash; for
            // example, "a.png" with ImagePath "Images" gives "Images\a.png". An existing name, or
            // an empty ImagePath, is returned unchanged, and the result is not checked for
            // existence.
            if (!File.Exists(fileName) && ApplicationConfig.Instance().ImagePath != string.Empty)
            {
                return ApplicationConfig.Instance().ImagePath + "\\" + fileName;
            }
            else
            {
                return fileName;
            }
        }

        /// <summary>
        /// 根据图片的完整文件名获取对应的二进制
        /// </summary>
        public byte[] GetDataByPicturenFullName(string fullName)
        {
            byte[] imageInfo = null;
            // A missing file gives null rather than an exception.
            if (File.Exists(fullName))
            {
                imageInfo = File.ReadAllBytes(fullName);
            }
			return imageInfo;
        }

        #endregion
    }
}
