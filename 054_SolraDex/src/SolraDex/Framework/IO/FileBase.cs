/*
 * Wraps System.IO in static helpers for directories and files: existence checks, creating,
 * deleting, moving and copying, slicing path strings, guessing a file type from its first two
 * bytes, whole-file text and byte writes, and recursive searches by name, by account rights or by
 * last-write time. Most mutating helpers test existence first and return quietly when the source
 * is absent or, for moves, when the target already exists. The directory delete, copy and clear
 * routines walk trees through FileSearch and call FileSearch.InitFileInfoList before every query,
 * so each listing starts fresh. Each recursive search pairs a public method that makes an empty
 * list with a private overload that fills it depth first through a ref parameter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace SolraDex.Framework.IO
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public static class FileBase
    {
        /// <summary>
        /// 判断文件夹是否存在。
        /// </summary>
        /// <param name="fullPath">文件夹路径</param>
        public static bool DirectoryExists(string fullPath)
        {
            // Returns false rather than throwing for null, empty or malformed paths and for paths
            // that name a file, because Directory.Exists reports only existing directories.
            if (Directory.Exists(fullPath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 判断文件夹是否存在。
        /// </summary>
        /// <param name="fullPath">文件夹路径</param>
        [Obsolete("请使用DirectoryExists(string)方法代替。")]
        public static bool DirectoryBeing(string fullPath)
        {
            // Gives the same result as DirectoryExists, and the Obsolete attribute points callers
            // there.
            if (Directory.Exists(fullPath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 创建文件夹。
        /// </summary>
        /// <param name="fullPath">文件夹路径</param>
        public static void CreateDirectory(string fullPath)
        {
            // The existence check makes repeated calls harmless. Directory.CreateDirectory also
            // builds any missing parent folders, so "D:\a\b\c" works when only "D:\" exists.
            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }
        }

        /// <summary>
        /// 删除文件夹。
        /// </summary>
        /// <param name="fullPath">文件夹路径</param>
        public static void DeleteDirectory(string fullPath)
        {
            if (Directory.Exists(fullPath))
            {
                // InitFileInfoList is called before each FileSearch query so the returned list
                // reflects only this path. Files are removed first because Directory.Delete
                // without a recursive flag refuses a directory that still holds entries.
                FileSearch.InitFileInfoList();
                List<string> filelist = FileSearch.GetFilesByDictionary(fullPath);
                foreach (var item in filelist)
                {
                    string strTemp = item;
                    DeleteFile(strTemp);
                }

                FileSearch.InitFileInfoList();
                filelist = FileSearch.GetDirectoriesByDictionary(fullPath);
                foreach (var item in filelist)
                {
                    string strTemp = item;

                    // For a directory path File.Exists is false, so this DeleteFile call does
                    // nothing. The Directory.Delete below does the removal and needs the subfolder
                    // to be empty at that moment, so it relies on the order in which FileSearch
                    // lists folders.
                    DeleteFile(strTemp);
                    Directory.Delete(strTemp);
                }
                // The root is removed last, after its files and subfolders are gone.
                Directory.Delete(fullPath);
            }
        }

        /// <summary>
        /// 移动文件夹。
        /// </summary>
        /// <param name="sourceFullPath">源文件夹路径</param>
        /// <param name="destinationFullPath">目标文件夹路径</param>
        public static void MoveDirectory(string sourceFullPath, string destinationFullPath)
        {
            // Does nothing when the source is missing or the destination already exists, so an
            // existing target is never merged or overwritten. Directory.Move relocates the whole
            // tree in one call.
            if (Directory.Exists(sourceFullPath))
            {
                if (!Directory.Exists(destinationFullPath))
                {
                    Directory.Move(sourceFullPath, destinationFullPath);
                }
            }
        }

        /// <summary>
        /// 复制文件夹。保留原文件夹。
        /// </summary>
        /// <param name="sourceFullPath">源文件夹路径</param>
        /// <param name="destinationFullPath">目标文件夹路径</param>
        public static void CopyDirectory(string sourceFullPath, string destinationFullPath)
        {
            // The destination root is made even when the source does not exist, so a call with a
            // bad source still leaves an empty destination folder.
            if (!Directory.Exists(destinationFullPath))
            {
                CreateDirectory(destinationFullPath);
            }

            if (Directory.Exists(sourceFullPath))
            {
                //复制子文件夹
                FileSearch.InitFileInfoList();
                // Folders are created before any file is copied, so every File.Copy target
                // directory already exists.
                List<string> folderList = FileSearch.GetDirectoriesByDictionary(sourceFullPath);
                string strFullName = "";
                foreach (var item in folderList)
                {
                    // The relative part comes from deleting the source prefix from the listed
                    // path. With source "D:\a" and item "D:\a\b", Replace leaves "\b", which is
                    // appended to the destination after a backslash.
                    strFullName = destinationFullPath + @"\" + item.Replace(sourceFullPath, "");
                    if (!Directory.Exists(strFullName))
                    {
                        CreateDirectory(strFullName);
                    }
                }

                //复制文件
                FileSearch.InitFileInfoList();
                List<string> fileList = FileSearch.GetFilesByDictionary(sourceFullPath);
                foreach (var item in fileList)
                {
                    strFullName = destinationFullPath + @"\" + item.Replace(sourceFullPath, "");
                    // Passing true lets File.Copy overwrite a file already at the destination, so
                    // copying twice refreshes files instead of throwing.
                    File.Copy(item, strFullName, true);
                }
            }
        }

        /// <summary>
        /// 复制文件夹。受限文件夹，将文件夹中的子文件夹只读属性去掉。
        /// 使用从文件夹将属性设置为非只读是很好的示例。
        /// 例如，若仅对文件夹的显式访问权限拒绝给用户，则若未将文件夹设置为非只读属性，用户仍可从文件夹删除文件。
        /// </summary>
        /// <param name="sourceFullPath">源文件夹路径</param>
        /// <param name="destinationFullPath">目标文件夹路径</param>
        /// <param name="removeReadonly">只读属性标志</param>
        public static void CopyDirectory(string sourceFullPath, string destinationFullPath, bool removeReadonly)
        {
            // Walks the tree the same way as the two-argument overload. The flag only changes how
            // existing destination files are handled.
            if (!Directory.Exists(destinationFullPath))
            {
                CreateDirectory(destinationFullPath);
            }

            if (Directory.Exists(sourceFullPath))
            {
                //复制子文件夹
                FileSearch.InitFileInfoList();
                List<string> folderList = FileSearch.GetDirectoriesByDictionary(sourceFullPath);
                string strFullName = "";
                foreach (var item in folderList)
                {
                    strFullName = destinationFullPath + @"\" + item.Replace(sourceFullPath, "");
                    if (!Directory.Exists(strFullName))
                    {
                        CreateDirectory(strFullName);
                    }
                }

                //复制文件
                FileSearch.InitFileInfoList();
                List<string> fileList = FileSearch.GetFilesByDictionary(sourceFullPath);
                foreach (var item in fileList)
                {
                    strFullName = destinationFullPath + @"\" + item.Replace(sourceFullPath, "");
                    // File.Copy cannot overwrite a read-only destination file, so when the flag is
                    // set that file's attributes are reset to Normal first. A file that does not
                    // exist yet needs no change.
                    if (removeReadonly && File.Exists(strFullName))
                    {
                        File.SetAttributes(strFullName, FileAttributes.Normal);
                    }
                    File.Copy(item, strFullName, true);
                }
            }
        }

        #region 判断文件是否存在

        /// <summary>
        /// 判断文件是否存在。
        /// </summary>
        /// <param name="fullPath">文件路径</param>
        public static bool FileExists(string fullPath)
        {
            if (File.Exists(fullPath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 判断文件是否存在。
        /// </summary>
        /// <param name="fullPath">文件路径</param>
        [Obsolete("请使用FileExists(string)方法代替。")]
        public static bool FileBeing(string fullPath)
        {
            if (File.Exists(fullPath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion 判断文件是否存在

        #region 创建文件

        /// <summary>
        /// 创建文件。
        /// </summary>
        /// <param name="fullPath">文件全路径</param>
        public static void CreateFile(string fullPath)
        {
            if (!File.Exists(fullPath))
            {
                // File.Create returns an open FileStream. Disposing it at once releases the
                // handle, so the new empty file can be opened elsewhere straight away. An existing
                // file is left untouched, content included.
                File.Create(fullPath).Dispose();
            }
        }

        #endregion 创建文件

        #region 删除文件

        /// <summary>
        /// 删除文件。
        /// </summary>
        /// <param name="fullPath">文件路径</param>
        public static void DeleteFile(string fullPath)
        {
            // Missing files are skipped quietly. File.Delete itself still throws for read-only or
            // locked files.
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        #endregion 删除文件

        #region 移动文件

        /// <summary>
        /// 移动文件。
        /// </summary>
        /// <param name="sourceFullPath">源文件路径</param>
        /// <param name="destinationFullPath">目标文件路径</param>
        public static void MoveFile(string sourceFullPath, string destinationFullPath)
        {
            // Both checks must pass. A missing source or an already present destination makes the
            // call a silent no-op, so an existing target file is never replaced.
            if (File.Exists(sourceFullPath))
            {
                if (!File.Exists(destinationFullPath))
                {
                    File.Move(sourceFullPath, destinationFullPath);
                }
            }
        }

        #endregion 移动文件

        #region 复制文件

        /// <summary>
        /// 复制文件。
        /// </summary>
        /// <param name="sourceFullPath">源文件全路径</param>
        /// <param name="destinationFullPath">目标文件全路径</param>
        public static void CopyFile(string sourceFullPath, string destinationFullPath)
        {
            if (File.Exists(sourceFullPath))
            {
                // Unlike MoveFile, this overwrites an existing destination, because overwrite is
                // true.
                File.Copy(sourceFullPath, destinationFullPath, true);
            }
        }

        #endregion 复制文件

        #region 移动一个文件夹中的所有文件

        /// <summary>
        /// 移动文件。源文件夹中不存在相同名称的文件。
        /// </summary>
        /// <param name="sourceFullPath">源文件夹地址</param>
        /// <param name="destinationFullPath">目标文件夹地址</param>
        public static void MoveFilesByDirectory(string sourceFullPath, string destinationFullPath)
        {
            //如果目标文件夹不存在则创建
            if (!Directory.Exists(destinationFullPath))
            {
                CreateDirectory(destinationFullPath);
            }
            // Only the files directly inside the source are moved. Subfolders and their contents
            // stay behind.
            if (Directory.Exists(sourceFullPath))
            {
                string[] files = Directory.GetFiles(sourceFullPath);
                foreach (string file in files)
                {
                    string name = System.IO.Path.GetFileName(file);
                    string destinationFile = Path.Combine(destinationFullPath, name);
                    // File.Move without overwrite throws if a file of that name is already in the
                    // destination. That ends the loop, and the files handled before it have
                    // already been moved.
                    File.Move(file, destinationFile);
                }
            }
        }

        #endregion 移动一个文件夹中的所有文件

        #region 删除一个文件夹中的所有文件

        /// <summary>
        /// 删除文件夹中的所有文件
        /// </summary>
        /// <param name="FullPath">文件夹路径</param>
        public static void DeleteFilesByDirectory(string FullPath)
        {
            if (Directory.Exists(FullPath))
            {
                // Only top-level files are deleted. Subfolders and everything under them are kept.
                string[] files = Directory.GetFiles(FullPath);
                foreach (string file in files)
                {
                    string name = System.IO.Path.GetFileName(file);
                    // GetFileName plus Path.Combine rebuilds the same path that GetFiles returned.
                    // For example, "D:\a\x.txt" gives the name "x.txt" and then "D:\a\x.txt"
                    // again.
                    string destinationFile = Path.Combine(FullPath, name);
                    File.Delete(destinationFile);
                }
            }
        }

        #endregion 删除一个文件夹中的所有文件

        #region 获取文件名

        /// <summary>
        /// 获取文件名
        /// </summary>
        /// <param name="path">文件的路径</param>
        /// <returns>string</returns>
        public static string GetFileName(string path)
        {
            return System.IO.Path.GetFileName(path);
        }

        #endregion 获取文件名

        #region 获取不带扩展名的文件名

        /// <summary>
        /// 获取不带扩展名的文件名
        /// </summary>
        /// <param name="path">文件的路径</param>
        /// <returns>string</returns>
        public static string GetFileNameWithoutExtension(string path)
        {
            return System.IO.Path.GetFileNameWithoutExtension(path);
        }

        #endregion 获取不带扩展名的文件名

        #region 获取文件扩展名

        /// <summary>
        /// 获取文件扩展名
        /// </summary>
        /// <param name="path">文件的路径</param>
        /// <returns>string,以.开头</returns>
        public static string GetFileExtension(string path)
        {
            // The returned extension includes the dot, so "file.txt" gives ".txt". It is empty
            // when the name has none.
            return System.IO.Path.GetExtension(path);
        }

        #endregion 获取文件扩展名

        #region 获取文件夹

        /// <summary>
        /// 根据文件全路径获取文件夹路径。
        /// </summary>
        /// <param name="path">文件路径</param>
        public static string GetDirectoryByFullName(string path)
        {
            // Cuts at the last backslash, so "E:\Public\Data\file.txt" gives "E:\Public\Data".
            // Forward slashes are not considered. A path with no backslash makes LastIndexOf
            // return -1, and Substring then throws ArgumentOutOfRangeException.
            return path.Substring(0, path.LastIndexOf(@"\"));
        }

        #endregion 获取文件夹

        #region 获取文件大小

        /// <summary>
        /// 获取文件大小。
        /// <remarks>字节。</remarks>
        /// </summary>
        /// <param name="fullName">文件路径。</param>
        /// <returns></returns>
        public static long GetFileSize(string fullName)
        {
            FileInfo fileInfo = new FileInfo(fullName);
            // Length is in bytes. It throws FileNotFoundException when the file is absent or the
            // path names a directory.
            return fileInfo.Length;
        }

        #endregion 获取文件大小

        #region 获取系统盘路径

        /// <summary>
        /// 获取操作系统主目录名称。e.g. "C:"。
        /// </summary>
        public static string GetSystemDrive()
        {
            // If the SystemDrive variable is not defined, ExpandEnvironmentVariables leaves the
            // text unchanged, so the literal "%SystemDrive%" is returned.
            return Environment.ExpandEnvironmentVariables("%SystemDrive%");
        }

        #endregion 获取系统盘路径

        #region 当前计算机的所有驱动器

        /// <summary>
        /// 当前计算机的所有驱动器
        /// </summary>
        public static List<string> GetDrives()
        {
            List<string> driveList = new List<string>();
            // Each entry is a root name such as "C:\", including the trailing backslash. The array
            // is copied into a List so callers can add or remove entries.
            foreach (string drive in Directory.GetLogicalDrives())
            {
                driveList.Add(drive);
            }
            return driveList;
        }

        #endregion 当前计算机的所有驱动器

        #region 指定文件或文件夹的绝对路径中级别对应的文件夹名称

        /// <summary>
        /// 获取指定文件或文件夹的绝对路径中级别对应的文件夹名称。
        /// </summary>
        /// <param name="absolutePath">文件或文件夹的绝对路径</param>
        /// <param name="isReverse">是否反向（从下级开始）</param>
        /// <param name="level">级别数。内部作减1运算，所以传入值应从1开始。</param>
        /// <remarks>
        /// <code>
        /// string str = FileBase.GetDirectoryNameByLevel(@"E:\Public\Data\file.txt", false, 1);
        /// 
        /// str等于E:
        /// </code>
        /// </remarks>
        public static string GetDirectoryNameByLevel(string absolutePath, bool isReverse, byte level)
        {
            string strLevelFormAbsolutePath = string.Empty;
            string[] arr;
            // Segments are made by turning backslashes into commas and splitting on commas, so
            // @"E:\Public\Data\file.txt" becomes "E:", "Public", "Data", "file.txt". A path with
            // no backslash takes the other branch and stays a single segment.
            if (absolutePath.IndexOf('\\') != -1)
            {
                arr = absolutePath.Replace(@"\", ",").Split(',');
            }
            else
            {
                arr = absolutePath.Split('\\');
            }

            if (isReverse)
            {
                // Reversing makes level 1 the last segment. Reversed, level 1 is "file.txt" and
                // level 2 is "Data".
                Array.Reverse(arr);
            }

            // Levels above arr.Length return an empty string, so with 4 segments the highest
            // usable level is 4. Level 0 passes this check, and arr[-1] then throws
            // IndexOutOfRangeException.
            if (level <= arr.Length)
            {
                // Checks the whole path, not the segment. When the path is an existing directory,
                // every segment is returned as written.
                if (Directory.Exists(absolutePath))
                {
                    strLevelFormAbsolutePath = arr[level - 1];
                }
                else
                {
                    // Otherwise the path is treated as a file, and the segment holding the file
                    // name loses its extension. That segment is last when reading forward and
                    // first when reversed, so forward level 4 and reversed level 1 both give
                    // "file". Other levels come back unchanged.
                    if (isReverse && level == 1 || !isReverse && level == arr.Length)
                    {
                        strLevelFormAbsolutePath = FileBase.GetFileNameWithoutExtension(arr[level - 1]);
                    }
                    else
                    {
                        strLevelFormAbsolutePath = arr[level - 1];
                    }
                }
            }
            return strLevelFormAbsolutePath;
        }

        /// <summary>
        /// 目录裁剪，保留指定目录之后的子目录地址或之前的子目录。
        /// </summary>
        /// <param name="fullName">文件或文件夹的绝对路径，或相对路径均可</param>
        /// <param name="folderName">在路径中存在的文件夹名称</param>
        /// <param name="includeFolderName">是否包含指定文件夹名称</param>
        /// <param name="isReverse">是否反向，true：返回指定文件夹文件夹之后的子目录，false：返回指定文件夹之前的子目录</param>
        public static string GetSubDirectoryByFolderName(string fullName, string folderName, bool includeFolderName = false, bool isReverse = false)
        {
            // Both strings are upper-cased so the search ignores case. The first match is used,
            // and a folder name that does not appear returns null.
            int startIndex = fullName.ToUpper().IndexOf(folderName.ToUpper());
            if (startIndex == -1)
            {
                return null;
            }

            string temp;
            if (!isReverse)
            {
                // Keeps everything before the match. For @"E:\Public\Data\file.txt" and "Data" the
                // index is 10, giving "E:\Public\"; with includeFolderName it becomes
                // "E:\Public\Data". The trailing separator is trimmed in either case, and the
                // appended name uses the caller's casing, not the path's.
                temp = fullName.Substring(0, startIndex);
                if (includeFolderName)
                {
                    temp += folderName;
                }
                temp = temp.TrimEnd(System.IO.Path.DirectorySeparatorChar);
            }
            else
            {
                // Skips the folder name plus one separator character. In the same example that is
                // 10 + 4 + 1 = 15, which leaves "file.txt", and any leading separators are then
                // trimmed.
                int endIndex = folderName.Length + startIndex + 1;
                temp = fullName.Substring(endIndex, fullName.Length - endIndex);
                if (includeFolderName)
                {
                    temp = folderName + temp;
                }
                temp = temp.TrimStart(System.IO.Path.DirectorySeparatorChar);
            }
            return temp;
        }

        #endregion 指定文件或文件夹的绝对路径中级别对应的文件夹名称

        #region 获取系统临时目录

        /// <summary>
        /// 返回系统的临时目录的路径。
        /// </summary>
        public static string GetSystemTempDirectory()
        {
            // GetTempPath returns a path that ends with a directory separator.
            return System.IO.Path.GetTempPath();
        }

        #endregion 获取系统临时目录

        #region 清空文件夹内的文件和子文件夹

        /// <summary>
        /// 清空文件夹内的文件和子文件夹。不清空传入文件夹。
        /// </summary>
        /// <param name="path">传入文件夹路径</param>
        /// <returns></returns>
        public static void ClearDirectory(string path)
        {
            // Files anywhere under path are deleted first, using the recursive FileSearch listing.
            FileSearch.InitFileInfoList();
            var filelist = FileSearch.GetFilesByDictionary(path);
            foreach (var item in filelist)
            {
                DeleteFile(item);
            }

            FileSearch.InitFileInfoList();
            // Each entry from the current-level listing is passed to DeleteDirectory, which
            // ignores anything that is not an existing directory. So only subfolders are removed
            // here, and path itself survives.
            var folderlist = FileSearch.GetFileInfoAtCurrentDirectory(path);
            foreach (var item in folderlist)
            {
                DeleteDirectory(item);
            }
        }

        #endregion 清空文件夹内的文件和子文件夹

        #region 删除文件或文件夹的只读属性

        /// <summary>
        /// 删除文件夹内的所有文件与子文件夹的只读属性。包括传入的文件夹。
        /// </summary>
        /// <param name="path">传入文件夹路径</param>
        public static void RemoveDirectoryReadonly(string path)
        {
            DirectoryInfo info = new DirectoryInfo(path);
            // Only the directory at path is changed. Its attribute flags are set to the zero value
            // of FileAttributes, which clears ReadOnly together with Hidden, System and every
            // other flag. Files and subfolders inside keep their attributes.
            info.Attributes = default(FileAttributes);
        }

        /// <summary>
        /// 删除指定的文件只读属性
        /// </summary>
        /// <param name="path">文件路径</param>
        public static void RemoveFileReadonly(string path)
        {
            // Normal replaces all existing attributes, so Hidden or Archive flags are cleared
            // along with ReadOnly. File.SetAttributes throws if the file does not exist.
            File.SetAttributes(path, FileAttributes.Normal);
        }

        #endregion 删除文件或文件夹的只读属性

        #region 根据文件流判断文件类型

        public static FileType GetFileType(FileStream fs)
        {
            BinaryReader r = new BinaryReader(fs);
            string fileclass = "";
            try
            {
                // The two bytes are turned into decimal text and joined, so bytes 1 and 23 give
                // "123".
                fileclass = r.ReadByte().ToString();
                fileclass = fileclass + r.ReadByte().ToString();
            }
            catch (IOException ex)
            {
                // A file shorter than two bytes makes ReadByte throw EndOfStreamException, which
                // derives from IOException, so that case also arrives wrapped in this Exception.
                throw new Exception("读取文件第一个字节过程中发生错误。", ex);
            }

            // Closing the reader and the stream means the FileStream passed in can no longer be
            // used by the caller after a successful call.
            r.Close();
            fs.Close();

            // Enum.Parse accepts a numeric string even when no member has that value, returning an
            // undefined FileType instead of throwing. Members sharing a value cannot be told apart
            // in the result.
            return (FileType)Enum.Parse(typeof(FileType), fileclass.ToString());
        }

        public static FileType GetFileType(string fileName)
        {
            // Opened read-only. The overload above closes the stream once both bytes are read.
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            return GetFileType(fs);
        }

        #region FileType

        /// <summary>
        /// 文件类型
        /// </summary>
        public enum FileType
        {
            /// <summary>
            /// Each value is the decimal text of a file's first two bytes read together as one
            /// number, in the form GetFileType builds.
            /// </summary>
            JPG = 255216,
            GIF = 7173,
            BMP = 6677,
            PNG = 13780,
            EXE = 7790,
            /// <summary>
            /// EXE and DLL share a value, as do SQL and RDP and the DOC, XLS, DOCX and XLSX
            /// entries. A parsed result equal to one of them therefore also equals the others.
            /// </summary>
            DLL = 7790,
            RAR = 8297,
            ZIP = 8075,
            XML = 6063,
            HTML = 6033,
            ASPX = 239187,
            CS = 117115,
            JS = 119105,
            TXT = 210187,
            SQL = 255254,
            BAT = 64101,
            BTSEED = 10056,
            RDP = 255254,
            PSD = 5666,
            PDF = 3780,
            CHM = 7384,
            LOG = 70105,
            REG = 8269,
            HLP = 6395,
            DOC = 208207,
            XLS = 208207,
            DOCX = 208207,
            XLSX = 208207,
            _7Z = 55122
        }

        #endregion FileType

        #endregion 根据文件流判断文件类型

        #region 判断文件夹或文件是否存在

        /// <summary>
        /// 判断文件或文件夹是否存在。
        /// </summary>
        /// <param name="path">文件或文件夹路径</param>
        public static bool ExistsDirectoryOrFile(string path)
        {
            // True when path names either an existing file or an existing directory. Null or empty
            // paths give false.
            bool exists = false;
            if (File.Exists(path))
            {
                exists = true;
            }
            if (Directory.Exists(path))
            {
                exists = true;
            }
            return exists;
        }

        #endregion 判断文件夹或文件是否存在

        #region 读、写文件

        /// <summary>
        /// 读文本文件
        /// </summary>
        /// <param name="path">完整的文件次路径</param>
        /// <returns>读出的文件内容的字符串</returns>
        public static string ReadFile(string path)
        {
            string content = "";
            // OpenOrCreate means a missing file is created empty and "" is returned instead of an
            // exception. The meaning of Encoding.Default depends on the runtime, and StreamReader
            // still switches encoding when the file starts with a byte order mark.
            FileStream fileStream = new FileStream(path, System.IO.FileMode.OpenOrCreate);
            // 构造一个读取器
            StreamReader sReader = new StreamReader(fileStream, System.Text.Encoding.Default);
            // 将内容读出
            content = sReader.ReadToEnd();
            // Closing the reader also closes the stream, so the next Close call has no further
            // effect.
            sReader.Close();
            fileStream.Close();
            return content;
        }

        /// <summary>
        /// 将字符串写入文件
        /// </summary>
        /// <param name="path">完整的文件路径</param>
        /// <param name="content">要写入的字符串</param>
        /// <param name="append">true pend, false fresh</param>
        public static void WriteFile(string path, string content, bool append = true)
        {
            FileStream fileStream;
            // There are three cases. An existing file with append set is opened at its end, an
            // existing file without append is emptied first, and a missing file is created with
            // CreateNew.
            if (File.Exists(path))
            {
                if (append == true)
                {
                    fileStream = new FileStream(path, System.IO.FileMode.Append);
                }
                else
                {
                    fileStream = new FileStream(path, System.IO.FileMode.Truncate);
                }
            }
            else
            {
                fileStream = new FileStream(path, System.IO.FileMode.CreateNew);
            }
            // StreamWriter writes UTF-8 without a byte order mark. Close flushes the buffered text
            // before the stream is released.
            StreamWriter swriter = new StreamWriter(fileStream);
            swriter.Write(content);
            swriter.Close();
            fileStream.Close();
        }

        /// <summary>
        /// 将字符串写入文件
        /// </summary>
        /// <param name="path">完整的文件路径</param>
        /// <param name="content">要写入的字符串</param>
        /// <param name="encoding">编码格式</param>
        /// <remarks>
        /// 替换现有文件中的内容。
        /// UTF8 "utf8", CodePage 65001
        /// ASCII "us-ascii", CodePage 20127
        /// Unicode "utf-16", CodePage 1200
        /// </remarks>
        public static void WriteFile(string path, string content, Encoding encoding)
        {
            // CreateFile makes the file only if it is missing. File.WriteAllText then replaces any
            // content with the text in the given encoding.
            CreateFile(path);
            File.WriteAllText(path, content, encoding);
        }

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="fullName">文件路径</param>
        /// <param name="content">写入的内容</param>
        public static void CreateFile(string fullName, byte[] content)
        {
            // FileMode.Create truncates an existing file, so the bytes replace the old content. A
            // null array throws at content.Length after the file has already been opened and
            // emptied.
            using (FileStream sw = new FileStream(fullName, System.IO.FileMode.Create))
            {
                // A freshly opened stream is already at position 0, so the seek leaves the
                // position unchanged.
                sw.Seek(0, SeekOrigin.Begin);
                sw.Write(content, 0, content.Length);
            }
        }

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="fullName">文件路径</param>
        /// <param name="content">写入的字符串</param>
        public static void BeginWrite(string fullName, string content)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(content);

            // Opened with no sharing and the async flag set, so other readers and writers are
            // blocked until Close. The text is encoded as UTF-8 with no byte order mark.
            FileStream fs = new FileStream(fullName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None, 4096, true);

            IAsyncResult result = fs.BeginWrite(data, 0, data.Length, null, null);

            // EndWrite blocks until the write started above has finished, so the method returns
            // only after the write completes, just as a plain Write would.
            fs.EndWrite(result);
            fs.Close();
        }

        #endregion 读、写文件

        #region 获取文件名

        /// <summary>
        /// 递归文件路径及文件名到集合中，根据设定的搜索文件名、搜索方式。
        /// </summary>
        /// <param name="searchKey">搜索文件名。</param>
        /// <param name="path">文件路径。</param>
        /// <param name="isVague">搜索方式是否为模糊搜索。true：模糊搜索，false：精确搜索。</param>
        /// <param name="isIgnoreCase">忽略大小写。true：忽略大小写，false：区分大小写。</param>
        public static List<string> GetFileInfo(string searchKey, string path, bool isVague, bool isIgnoreCase)
        {
            List<string> fileInfoList = new List<string>();
            // One list is created here and filled by the ref overload across every level of
            // recursion.
            GetFileInfo(ref fileInfoList, searchKey, path, isVague, isIgnoreCase);
            return fileInfoList;
        }

        /// <summary>
        /// 递归文件路径及文件名到集合中，根据设定的搜索文件名、搜索方式。
        /// </summary>
        /// <param name="fileInfoList">返回搜索的文件路径集合。</param>
        /// <param name="searchKey">搜索文件名。</param>
        /// <param name="path">文件路径。</param>
        /// <param name="isVague">搜索方式是否为模糊搜索。true：模糊搜索，false：精确搜索。</param>
        /// <param name="isIgnoreCase">忽略大小写。true：忽略大小写，false：区分大小写。</param>
        private static List<string> GetFileInfo(ref List<string> fileInfoList, string searchKey, string path,
            bool isVague, bool isIgnoreCase)
        {
            FileSystemInfo[] fileSystemInfos;
            DirectoryInfo directory;
            try
            {
                // Any exception from opening or listing the directory, such as a missing path or
                // denied access, is rethrown unchanged and ends the whole search.
                directory = new DirectoryInfo(path);
                fileSystemInfos = directory.GetFileSystemInfos();
            }
            catch (Exception)
            {
                throw;
            }

            FileInfo fileInfo;
            StringComparison sc;
            foreach (FileSystemInfo fileSystemInfo in fileSystemInfos)
            {
                // Entries that are not directories are tested against the key. Directories are
                // searched recursively in the else branch.
                if (!Directory.Exists(fileSystemInfo.FullName))
                {
                    fileInfo = new FileInfo(fileSystemInfo.FullName);
                    if (isIgnoreCase)
                    {
                        sc = StringComparison.OrdinalIgnoreCase;
                    }
                    else
                    {
                        sc = StringComparison.Ordinal;
                    }
                    if (isVague)
                    {
                        // Fuzzy mode matches when the key appears anywhere in the file name. For
                        // example, key "log" with case ignored matches "App.LOG" and "logger.txt".
                        // An empty key matches every file, because IndexOf of an empty string
                        // returns 0.
                        if (fileInfo.Name.IndexOf(searchKey, sc) != -1)
                        {
                            fileInfoList.Add(fileInfo.FullName);
                        }
                    }
                    else
                    {
                        // Exact mode compares the whole name including any extension. Key "log"
                        // therefore matches only a file named "log", or also "LOG" when case is
                        // ignored.
                        if (string.Equals(fileInfo.Name, searchKey, sc))
                        {
                            fileInfoList.Add(fileInfo.FullName);
                        }
                    }
                }
                else
                {
                    // Recursion appends to the same list, so results appear depth first, in the
                    // order GetFileSystemInfos lists each directory.
                    GetFileInfo(ref fileInfoList, searchKey, fileSystemInfo.FullName, isVague, isIgnoreCase);
                }
            }
            return fileInfoList;
        }

        /// <summary>
        /// 递归文件路径及文件名到集合中，根据设定的搜索文件名、搜索方式。并根据账户获取文件权限。
        /// </summary>
        /// <param name="searchKey">搜索文件名。</param>
        /// <param name="path">文件路径。</param>
        /// <param name="isVague">搜索方式是否为模糊搜索。true：模糊搜索，false：精确搜索。</param>
        /// <param name="isIgnoreCase">忽略大小写。true：忽略大小写，false：区分大小写。</param>
        public static List<string> GetFileInfo(string searchKey, string path, bool isVague, bool isIgnoreCase,
            string account)
        {
            List<string> fileInfoList = new List<string>();
            GetFileInfo(ref fileInfoList, searchKey, path, isVague, isIgnoreCase, account);
            return fileInfoList;
        }

        /// <summary>
        /// 递归文件路径及文件名到集合中，根据设定的搜索文件名、搜索方式。并根据账户获取文件权限。
        /// </summary>
        /// <param name="fileInfoList">返回搜索的文件路径集合。</param>
        /// <param name="searchKey">搜索文件名。</param>
        /// <param name="path">文件路径。</param>
        /// <param name="isVague">搜索方式是否为模糊搜索。true：模糊搜索，false：精确搜索。</param>
        /// <param name="isIgnoreCase">忽略大小写。true：忽略大小写，false：区分大小写。</param>
        private static List<string> GetFileInfo(ref List<string> fileInfoList, string searchKey, string path,
            bool isVague, bool isIgnoreCase, string account)
        {
            FileSystemInfo[] fileSystemInfos = null;
            try
            {
                DirectoryInfo directory = new DirectoryInfo(path);
                // A directory is listed only when the rights text that FileRight.GetRightByAccount
                // returns for this account contains "Read" or "Full". Otherwise fileSystemInfos
                // stays null, and that directory and everything below it are skipped without
                // error.
                if (FileRight.GetRightByAccount(path, account).IndexOf("Read") != -1
                    || FileRight.GetRightByAccount(path, account).IndexOf("Full") != -1)
                {
                    fileSystemInfos = directory.GetFileSystemInfos();
                }
            }
            catch (Exception)
            {
                throw;
            }

            // The null check covers the skipped case and returns the list unchanged for this
            // level.
            if (fileSystemInfos != null)
            {
                FileInfo fileInfo;
                StringComparison sc;
                foreach (FileSystemInfo fileSystemInfo in fileSystemInfos)
                {
                    if (!Directory.Exists(fileSystemInfo.FullName))
                    {
                        fileInfo = new FileInfo(fileSystemInfo.FullName);
                        if (isIgnoreCase)
                        {
                            sc = StringComparison.OrdinalIgnoreCase;
                        }
                        else
                        {
                            sc = StringComparison.Ordinal;
                        }
                        if (isVague)
                        {
                            if (fileInfo.Name.IndexOf(searchKey, sc) != -1)
                            {
                                fileInfoList.Add(fileInfo.FullName);
                            }
                        }
                        else
                        {
                            if (string.Equals(fileInfo.Name, searchKey, sc))
                            {
                                fileInfoList.Add(fileInfo.FullName);
                            }
                        }
                    }
                    else
                    {
                        GetFileInfo(ref fileInfoList, searchKey, fileSystemInfo.FullName, isVague, isIgnoreCase,
                            account);
                    }
                }
            }
            return fileInfoList;
        }

        /// <summary>
        /// 获取文件下一级目录中的文件完整路径和目录集合。
        /// </summary>
        /// <param name="path">文件路径。</param>
        /// <returns>返回文件下一级目录中的文件路径和目录集合。</returns>
        public static List<string> GetFileInfoFullNamesAtCurrentDirectory(string path)
        {
            List<string> fileInfoList = new List<string>();
            DirectoryInfo directory = new DirectoryInfo(path);
            // Lists only the immediate children, files and folders alike, without recursing.
            FileSystemInfo[] fileSystemInfos = directory.GetFileSystemInfos();
            foreach (FileSystemInfo fileSystemInfo in fileSystemInfos)
            {
                fileInfoList.Add(fileSystemInfo.FullName);
            }
            return fileInfoList;
        }

        /// <summary>
        /// 获取文件夹下所有文件的文件路径集合，不包括目录。
        /// </summary>
        /// <param name="path">文件路径。</param>
        /// <returns>返回文件下一级目录中的文件路径集合。</returns>
        public static List<string> GetFileFullNamesAtCurrentDirectory(string path)
        {
            List<string> fileInfoList = new List<string>();
            DirectoryInfo directory = new DirectoryInfo(path);
            FileSystemInfo[] fileSystemInfos = directory.GetFileSystemInfos();
            foreach (FileSystemInfo fileSystemInfo in fileSystemInfos)
            {
                // File.Exists is false for directories, so only files at this level are kept.
                if (File.Exists(fileSystemInfo.FullName)) fileInfoList.Add(fileSystemInfo.FullName);
            }
            return fileInfoList;
        }

        /// <summary>
        /// 递归文件路径及文件名到集合中。
        /// </summary>
        /// <param name="path">文件路径。</param>
        /// <returns>返回文件下一级目录中的文件路径和目录集合。</returns>
        public static List<string> GetFileFullNamesByDictionary(string path)
        {
            List<string> fileInfoList = new List<string>();
            GetFileFullNamesByDictionary(ref fileInfoList, path);
            return fileInfoList;
        }

        /// <summary>
        /// 递归文件路径及文件名到集合中。
        /// </summary>
        /// <param name="fileInfoList">文件路径和目录集合。</param>
        /// <param name="path">文件路径。</param>
        /// <returns>返回文件下一级目录中的文件路径和目录集合。</returns>
        private static List<string> GetFileFullNamesByDictionary(ref List<string> fileInfoList, string path)
        {
            FileSystemInfo[] fileSystemInfos;
            DirectoryInfo directory;
            try
            {
                directory = new DirectoryInfo(path);
                fileSystemInfos = directory.GetFileSystemInfos();
            }
            catch (Exception)
            {
                throw;
            }

            FileInfo fileInfo;
            foreach (FileSystemInfo fileSystemInfo in fileSystemInfos)
            {
                // Only file paths are collected. Folders are entered but never added themselves.
                if (!Directory.Exists(fileSystemInfo.FullName))
                {
                    fileInfo = new FileInfo(fileSystemInfo.FullName);
                    fileInfoList.Add(fileInfo.FullName);
                }
                else
                {
                    GetFileFullNamesByDictionary(ref fileInfoList, fileSystemInfo.FullName);
                }
            }
            return fileInfoList;
        }

        /// <summary>
        /// 递归文件夹路径到集合中。
        /// </summary>
        /// <param name="path">文件路径。</param>
        /// <returns>返回文件下一级目录中的文件路径和目录集合。</returns>
        public static List<string> GetDirectoryFullNamesByDictionary(string path)
        {
            List<string> fileInfoList = new List<string>();
            GetDirectoryFullNamesByDictionary(ref fileInfoList, path);
            return fileInfoList;
        }

        /// <summary>
        /// 递归文件夹路径到集合中。
        /// </summary>
        /// <param name="fileInfoList">文件路径和目录集合。</param>
        /// <param name="path">文件路径。</param>
        /// <returns>返回文件下一级目录中的文件路径和目录集合。</returns>
        private static List<string> GetDirectoryFullNamesByDictionary(ref List<string> fileInfoList, string path)
        {
            FileSystemInfo[] fileSystemInfos;
            DirectoryInfo directory;
            try
            {
                directory = new DirectoryInfo(path);
                fileSystemInfos = directory.GetFileSystemInfos();
            }
            catch (Exception)
            {
                throw;
            }

            FileInfo fileInfo;
            foreach (FileSystemInfo fileSystemInfo in fileSystemInfos)
            {
                // Only directories are kept here, and each is added before its own subfolders, so
                // a parent always comes before its children in the list.
                if (Directory.Exists(fileSystemInfo.FullName))
                {
                    fileInfo = new FileInfo(fileSystemInfo.FullName);
                    fileInfoList.Add(fileInfo.FullName);
                    GetDirectoryFullNamesByDictionary(ref fileInfoList, fileSystemInfo.FullName);
                }
            }
            return fileInfoList;
        }

        /// <summary>
        /// 获取指定修改时段文件路径集合
        /// </summary>
        /// <param name="modifyStartDateTime">开始日期</param>
        /// <param name="modifyEndDateTime">结束日期</param>
        /// <returns></returns>
        public static List<string> GetFileInfo(DateTime modifyStartDateTime, DateTime modifyEndDateTime, string path)
        {
            List<string> fileInfoList = new List<string>();
            GetFileInfo(ref fileInfoList, modifyStartDateTime, modifyEndDateTime, path);
            return fileInfoList;
        }

        private static List<string> GetFileInfo(ref List<string> fileInfoList, DateTime modifyStartDateTime,
            DateTime modifyEndDateTime, string path)
        {
            FileSystemInfo[] fileSystemInfos;
            DirectoryInfo directory;
            try
            {
                directory = new DirectoryInfo(path);
                fileSystemInfos = directory.GetFileSystemInfos();
            }
            catch (Exception)
            {
                throw;
            }

            FileInfo fileInfo;
            DateTime tempTime;
            foreach (FileSystemInfo fileSystemInfo in fileSystemInfos)
            {
                if (!Directory.Exists(fileSystemInfo.FullName))
                {
                    fileInfo = new FileInfo(fileSystemInfo.FullName);
                    tempTime = fileInfo.LastWriteTime;
                    // Both bounds are inclusive and are compared against LastWriteTime in local
                    // time, so a file written at exactly the end time is included. A start later
                    // than the end matches nothing.
                    if (tempTime.CompareTo(modifyStartDateTime) >= 0 && tempTime.CompareTo(modifyEndDateTime) <= 0)
                    {
                        fileInfoList.Add(fileInfo.FullName);
                    }
                }
                else
                {
                    // Subfolders are searched with the same range and add to the same list.
                    GetFileInfo(ref fileInfoList, modifyStartDateTime, modifyEndDateTime, fileSystemInfo.FullName);
                }
            }
            return fileInfoList;
        }
        #endregion 获取文件名
    }
}
