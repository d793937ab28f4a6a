/*
 * Totals the line counts of files that match a set of search patterns in a directory and, by
 * recursion, in all of its subdirectories, reading each file through FileUtil.GetFileLineCount.
 */
using log4net;
using System.IO;

namespace SolraDex.BAP.Util
{
	public class DirUtil
	{
		public DirUtil()
		{}

		private static readonly ILog logger = LogManager.GetLogger(typeof(DirUtil));

        /// <summary>
        /// 统计目录及子目录下匹配文件的行数
        /// </summary>
        /// <param name="di"></param>
        /// <param name="count"></param>
        /// <param name="arrSearchPattern"></param>
        public static void Count(DirectoryInfo di, ref int count, System.Collections.ArrayList arrSearchPattern)
        {
            int i = 0;
            for (i = 0; i < arrSearchPattern.Count; i++)
            {
                // Each pattern is searched separately, so a file that matches two patterns is
                // counted twice.
                FileInfo[] fis = di.GetFiles(arrSearchPattern[i].ToString());
                int j = 0;
                for (j = 0; j < fis.Length; j++)
                {
                    count += FileUtil.GetFileLineCount(fis[j].FullName);
                }
            }

            DirectoryInfo[] children = di.GetDirectories();
            if (children.Length > 0)
            {
                i = 0;
                for (i = 0; i < children.Length; i++)
                {
                    // The recursion passes the same count by reference, so every level adds to one
                    // running total.
                    Count(children[i], ref count, arrSearchPattern);
                }
            }
        }
        public static void Count(string path, ref int count, System.Collections.ArrayList arrSearchPattern)
        {
            DirectoryInfo dd = new DirectoryInfo(path);
            Count(dd, ref count, arrSearchPattern);
        }
        public static int Count(string path, System.Collections.ArrayList arrSearchPattern)
        {
            // Starts at zero. The ref overloads instead add to whatever the caller's count already
            // holds.
            int result = 0;
            Count(path, ref result, arrSearchPattern);
            return result;
        }

		public static int Count()
		{
			return 101;
		}
	}
}
