using System;

namespace SolraDex.Report.ExcelReport.Excel
{

    /// <summary>
    /// 模板文件
    /// </summary>
    public class ExcelTemplate
    {
        /// <summary>
        /// 定义静态对象实现单件模式
        /// </summary>
        private static Object _obj = new Object();

        /// <summary>
        /// 类型为ExcelTemplate的静态对象
        /// </summary>
        [ThreadStatic]
        private static ExcelTemplate _excelTemplate;

        /// <summary>
        /// 模板文件全路径
        /// </summary>
        private string _fileFullPath = String.Empty;

        /// <summary>
        /// 模板文件名称
        /// </summary>
        private string _fileName = String.Empty;

        /// <summary>
        /// 模板文件目录
        /// </summary>
        private string _fileDirectory = String.Empty;

        /// <summary>
        /// 私有化构造函数，确保只有静态方法可以创建对象
        /// </summary>
        private ExcelTemplate() { }

        /// <summary>
        /// 实例化类，用于实现单件模式
        /// </summary>
        /// <returns>返回类型为ExcelTemplate</returns>
        public static ExcelTemplate Instance()
        {
            // 定义同步锁
            lock (_obj)
            {
                // One instance is created per thread. Init on it sets FileDirectory and FileName
                // only for callers on that thread, so concurrent reports keep their own template.
                if (_excelTemplate == null)
                {
                    _excelTemplate = new ExcelTemplate();
                }
            }

            return _excelTemplate;
        }

        /// <summary>
        /// 模板文件目录
        /// </summary>
        public string FileDirectory
        {
            get { return _fileDirectory; }
            set { _fileDirectory = value; }
        }

        /// <summary>
        /// 模板文件名称
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// 模板文件的全路径
        /// </summary>
        public string FileFullPath
        {
            // Joins with a backslash without trimming, so a directory ending in "\\" yields a
            // doubled separator.
            get { return FileDirectory + "\\" + FileName; }
        }

        /// <summary>
        /// 初始化类
        /// </summary>
        /// <param name="templateDirectory">模板文件目录</param>
        /// <param name="templateName">模板文件名称</param>
        public void Init(string templateDirectory, string templateName)
        {
            FileDirectory = templateDirectory;
            // The custom template file name is tried first; the reserve extension is used only
            // when that file does not exist, and that fallback is not checked for existence.
            FileName = templateName + Config.ReportConstParams.ExcelFileExtension;

            // 如果没有发现自定义模板文件
            // 则设置为预留模板文件
            if (!System.IO.File.Exists(FileFullPath))
            {
                FileName = templateName + Config.ReportConstParams.ExcelReserveFileExtension;
            }
        }
    }
}
