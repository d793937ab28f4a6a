/*
 * Builds and creates a fixed folder chain for stored files. The chain is a ResourceFile root
 * derived from the application base directory, then PersonFile or DeptFile, then a B00 folder,
 * then the named folder. NewFolderPath and ReturnNewFolderPath run the same steps; the first
 * returns true and the second returns the final path. Both rely on CheckFolder and createFolder,
 * thin wrappers over Directory.
 */
using System;
using System.IO;

namespace SolraDex.GBXXGL.Web.gerenanddanweiziliao
{
    public static class FileManager
    {
        public static bool NewFolderPath(string folderName, string B00, string DataType)
        {
            string AppPath = AppDomain.CurrentDomain.BaseDirectory;
            // The last ten characters of the base directory are cut off before ResourceFile is
            // appended. For D:\Root\GBXXGLWeb\ (18 characters) this yields D:\Root\ResourceFile. A
            // base path shorter than ten characters makes Substring throw
            // ArgumentOutOfRangeException.
            string ReStr = AppPath.Substring(0, AppPath.Length - 10) + "ResourceFile";
            if (!CheckFolder(ReStr))
            {
                createFolder(ReStr);
            }
            string PersonPath = "";
            // Only the string "1" selects PersonFile; any other value, including null, selects
            // DeptFile.
            if (DataType == "1")
            {
                PersonPath = ReStr + "\\PersonFile";
                if (!CheckFolder(PersonPath))
                {
                    createFolder(PersonPath);
                }
            }
            else
            {
                PersonPath = ReStr + "\\DeptFile";
                if (!CheckFolder(PersonPath))
                {
                    createFolder(PersonPath);
                }
            }
            string PersonPathB00 = PersonPath + "\\" + B00;
            if (!CheckFolder(PersonPathB00))
            {
                createFolder(PersonPathB00);
            }
            string PersonPathB00Foldername = PersonPathB00 + "\\" + folderName;
            if (!CheckFolder(PersonPathB00Foldername))
            {
                createFolder(PersonPathB00Foldername);
            }
            // Returns true whenever no exception occurred. Permission or path errors from
            // Directory surface as exceptions, not as false.
            return true;
        }
        public static string ReturnNewFolderPath(string folderName, string B00, string DataType)
        {
            string AppPath = AppDomain.CurrentDomain.BaseDirectory;
            string ReStr = AppPath.Substring(0, AppPath.Length - 10) + "ResourceFile";
            if (!CheckFolder(ReStr))
            {
                createFolder(ReStr);
            }
            string PersonPath = "";
            if (DataType == "1")
            {
                PersonPath = ReStr + "\\PersonFile";
                if (!CheckFolder(PersonPath))
                {
                    createFolder(PersonPath);
                }
            }
            else
            {
                PersonPath = ReStr + "\\DeptFile";
                if (!CheckFolder(PersonPath))
                {
                    createFolder(PersonPath);
                }
            }
            string PersonPathB00 = PersonPath + "\\" + B00;
            if (!CheckFolder(PersonPathB00))
            {
                createFolder(PersonPathB00);
            }
            string PersonPathB00Foldername = PersonPathB00 + "\\" + folderName;
            if (!CheckFolder(PersonPathB00Foldername))
            {
                createFolder(PersonPathB00Foldername);
            }

            return PersonPathB00Foldername;
        }
        /*
         * check your folder if exists
         * return true exists 存在  false noExist 不存在
         */
        public static bool CheckFolder(string folderPath)
        {
            return Directory.Exists(folderPath);
        }
        /// <summary>
        /// Directory.CreateDirectory also creates missing parent folders and leaves an existing
        /// folder alone, so whenever this method returns, it returns true.
        /// </summary>
        public static bool createFolder(string folderPath)
        {
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            return true;
        }
        public static bool CheckFile(string filepath)
        {
            //如果文件存在
            return File.Exists(filepath);
            
        }
      

    }
}
