/*
 * Builds ZIP archives with SharpZipLib from one file, a list of files or a whole folder tree, and
 * extracts ZIP archives into a folder. Each instance fixes a compression level and a password
 * through its constructors. The compress methods apply both, and the two extract methods apply the
 * password; an empty password leaves the archive unencrypted. CompressDirectory stores its
 * path-prefix choice in a shared field before the recursive CompressByDirectory walk reads it, so
 * one instance must not run two folder compressions at once. DeCompressDirectory keeps entry
 * subfolders and returns errors as text, while DeCompress writes every file flat into one folder
 * and throws.
 */
using System;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace SolraDex.Report.Web.Controller.WordReport
{

    #region FileCompress:文件压缩类
    /// <summary>
    /// FileCompress:文件压缩
    /// </summary>
    /// <remarks>
    ///  功能：可压缩文件、文件夹为ZIP文件，压缩过程中途可停止，可为其设定文件注释，可设定密码；可解开有密码的ZIP文件。
    ///  引用：ICSharpCode.SharpZipLib.dll
    ///  官方：http://www.icsharpcode.net/OpenSource/SharpZipLib/Download.aspx
    /// </remarks>
    public class FileCompress
    {
        #region 字段和属性

        /// <summary>
        /// Default 9 gives the smallest archives; the int constructors store any value unchanged,
        /// and it first reaches SharpZipLib when a compress method calls SetLevel.
        /// </summary>
        private int compressLevel = 9;//压缩级别
        /// <summary>
        /// Empty means no encryption: every method compares against string.Empty before setting
        /// Password, so only a non-empty value from a constructor turns it on.
        /// </summary>
        private string password = "";//密码
        /// <summary>
        /// Written by CompressDirectory just before each walk. It holds the source folder with its
        /// trailing separator when entry paths should be relative to it, or empty when entries
        /// should start with the source folder's own name.
        /// </summary>
        private string _compressDirectorySourceFolder = string.Empty;
        
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public FileCompress()
        {
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="compressLevel">压缩级别</param>
        public FileCompress(int compressLevel)
        {
            this.compressLevel = compressLevel;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="password">密码</param>
        public FileCompress(string password)
        {
            this.password = password;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="compressLevel">压缩级别</param>
        /// <param name="password">密码</param>
        public FileCompress(int compressLevel, string password)
        {
            this.compressLevel = compressLevel;
            this.password = password;
        }
        #endregion

        #region 压缩文件—Compress(待压缩文件路径，压缩包文件路径)
        /// <summary>
        /// 压缩文件—Compress(待压缩文件路径，压缩包文件路径)
        /// </summary>
        /// <param name="sourcePath">待压缩文件路径</param>        
        /// <param name="destinationPath">压缩包文件路径</param>
        public void Compress(string sourcePath, string destinationPath)
        {
            // Checked before File.Create so a missing source does not leave an empty or truncated
            // archive behind at destinationPath.
            if (!File.Exists(sourcePath))
            {
                throw new Exception("源文件路径不存在！");
            }

            // File.Create truncates any existing file at destinationPath; the ZipOutputStream owns
            // that file stream and releases it when disposed.
            using (ZipOutputStream strmZipOutputStream = new ZipOutputStream(File.Create(destinationPath)))   //创建压缩包文件。
            {
                //设置压缩质量，压缩级别0-9。0:不压缩，直接存储，速度最快。9:最大限度压缩，速度最慢。
                strmZipOutputStream.SetLevel(this.compressLevel);

                //如果需要密码
                if (this.password != string.Empty)
                {
                    // Password must be set before PutNextEntry, because the entry's encryption is
                    // set up when the entry is opened.
                    strmZipOutputStream.Password = this.password;
                }

                // A fixed 4 KB buffer keeps memory use independent of the source file's size.
                byte[] buffer = new byte[4096];

                //创建一个ZipEntry,并设置Zip条目的详细信息
                ZipEntry zipEntry = new ZipEntry(Path.GetFileName(sourcePath));

                // The entry carries the time of compression, not the source file's last-write
                // time.
                zipEntry.DateTime = DateTime.Now;

                //将创建的zipEntry添加到创建的ZipOutputStream（压缩包文件）中。
                strmZipOutputStream.PutNextEntry(zipEntry);

                //创建要压缩的文件的FileStream文件
                using (FileStream strmIn = File.OpenRead(sourcePath))
                {

                    // Read returns 0 at end of file; that last pass writes zero bytes and ends the
                    // loop. A 10,000-byte file is copied in passes of 4096, 4096, 1808 and 0
                    // bytes.
                    int sizeRead = 0;

                    //循环——将要压缩的文件中的byte写入Zip条目中。                        
                    do
                    {
                        sizeRead = strmIn.Read(buffer, 0, buffer.Length);
                        strmZipOutputStream.Write(buffer, 0, sizeRead); //写入压缩包文件  

                    }
                    while (sizeRead > 0);

                }
                // Finish writes the ZIP central directory, without which the archive cannot be
                // listed or opened.
                strmZipOutputStream.Finish();
                strmZipOutputStream.Close();
            }
        }
        #endregion

        #region 压缩文件—Compress(待压缩的文件列表（带路径），压缩包文件路径)
        /// <summary>
        /// 压缩文件—Compress(待压缩的文件列表（带路径），压缩包文件路径)
        /// </summary>
        /// <param name="sourcePaths">待压缩的文件列表（带路径）</param>
        /// <param name="destinationPath">压缩包文件路径</param>
        public void Compress(ArrayList sourcePaths, string destinationPath)
        {
            // Entries are named by file name only, so two paths with the same file name in
            // different folders give two entries with the same name in one archive.
            using (ZipOutputStream strmZipOutputStream = new ZipOutputStream(File.Create(destinationPath)))   //创建压缩包文件。
            {
                //设置压缩质量，压缩级别0-9。0:不压缩，直接存储，速度最快。9:最大限度压缩，速度最慢。
                strmZipOutputStream.SetLevel(this.compressLevel);

                //如果需要密码
                if (this.password != string.Empty)
                {
                    strmZipOutputStream.Password = this.password;
                }

                byte[] buffer = new byte[4096];

                // Every element must be a string path; entries are written in list order into the
                // same open stream.
                foreach (string path in sourcePaths)
                {
                    //创建一个ZipEntry,并设置Zip条目的详细信息
                    ZipEntry zipEntry = new ZipEntry(Path.GetFileName(path));

                    zipEntry.DateTime = DateTime.Now;

                    //将创建的zipEntry添加到创建的ZipOutputStream（压缩包文件）中。
                    strmZipOutputStream.PutNextEntry(zipEntry);

                    //创建要压缩的文件的FileStream文件
                    using (FileStream strmIn = File.OpenRead(path))
                    {
                        if (!File.Exists(path))
                        {
                            throw new Exception("源文件路径不存在！");
                        }

                        int sizeRead = 0;

                        //循环——将要压缩的文件中的byte写入Zip条目中。                        
                        do
                        {
                            sizeRead = strmIn.Read(buffer, 0, buffer.Length);
                            strmZipOutputStream.Write(buffer, 0, sizeRead); //写入压缩包文件  

                        }
                        while (sizeRead > 0);

                    }
                }
                strmZipOutputStream.Finish();
                strmZipOutputStream.Close();
            }
        }
        #endregion

        #region 压缩文件 —Compress(待压缩的文件夹，压缩包文件路径)
        /// <summary>
        /// 压缩文件 —Compress(待压缩的文件夹，压缩包文件路径)
        /// </summary>
        /// <param name="sourceDirectory">待压缩的文件夹</param>        
        /// <param name="destinationPath">压缩包文件路径</param>
        /// <param name="createSourceDirectory">True:是否在ZIP文件中创建源文件夹；false:不在ZIP文件中创建源文件夹.</param>
        public void CompressDirectory(string sourceDirectory, string destinationPath, bool createSourceDirectory)
        {
            // Ensures a trailing separator so the prefix stored for relative names also removes
            // the separator after the folder. An empty sourceDirectory throws
            // IndexOutOfRangeException here.
            if (sourceDirectory[sourceDirectory.Length - 1] != Path.DirectorySeparatorChar)
            {
                sourceDirectory += Path.DirectorySeparatorChar;
            }

            // Opened before the walk; an existing file at destinationPath is truncated, and every
            // file found in the tree is appended to this one stream.
            ZipOutputStream strmZipOutputStream = new ZipOutputStream(File.Create(destinationPath));   //创建压缩包文件。

            //压缩质量和压缩
            strmZipOutputStream.SetLevel(this.compressLevel);

            //如果需要密码
            if (this.password != string.Empty)
            {
                strmZipOutputStream.Password = this.password;
            }

            //压缩文件到指定目录中
            if (!createSourceDirectory)
            {
                // With false, entry names are relative to the source: for source C:\data\ the file
                // C:\data\sub\a.txt is stored as sub\a.txt.
                _compressDirectorySourceFolder = sourceDirectory;//如果为false
            }
            else
            {
                // Empty selects the branch in CompressByDirectory that keeps the source folder's
                // own name, storing C:\data\sub\a.txt as data\sub\a.txt.
                _compressDirectorySourceFolder = string.Empty;
            }

      
            // The third argument is the source without its trailing separator. It is only used to
            // find the last backslash before the folder name, and it stays the same through every
            // recursive call.
            CompressByDirectory(sourceDirectory, strmZipOutputStream, sourceDirectory.TrimEnd(Path.DirectorySeparatorChar));

            strmZipOutputStream.Finish();
            strmZipOutputStream.Close();
            
        }
     
        /// <summary>
        /// 压缩文件 —Compress(待压缩的文件夹，压缩包文件路径)
        /// </summary>
        /// <param name="sourceDirectory">待压缩的文件夹</param>        
        /// <param name="destinationPath">压缩包文件路径</param>
        public void CompressDirectory(string sourceDirectory, string destinationPath)
        {
            // Defaults to names relative to the source folder, without the folder itself.
            CompressDirectory(sourceDirectory, destinationPath, false);
        }

        /// <summary>
        /// 壓縮一個目錄內的所有子目錄及文件
        /// </summary>
        /// <param name="sourceDirectory">待压缩的文件夹</param>  
        /// <param name="s">壓縮文件的數據流</param>
        ///  <param name="destinationPath">压缩包文件路径</param>
        private void CompressByDirectory(string sourceDirectory, ZipOutputStream s, string destinationPath)
        {
            // Recursive calls receive paths from GetFileSystemEntries without a trailing
            // separator, so the separator is added again before listing.
            if (sourceDirectory[sourceDirectory.Length - 1] != Path.DirectorySeparatorChar)
            {
                sourceDirectory += Path.DirectorySeparatorChar;
            }

            //得到当前目录中的文件和子目录
            string[] sourceArr = Directory.GetFileSystemEntries(sourceDirectory);

            //遍历所有的文件和目录
            foreach (string path in sourceArr)
            {
                // Subfolders recurse with the same stream and root, so the whole tree ends up in
                // one archive. An empty subfolder produces no entry.
                if (Directory.Exists(path))//如果是目录，则递归调用本函数
                {
                    CompressByDirectory(path, s, destinationPath);
                }
                else//如果是文件，开始压缩
                {

                    // The whole file is loaded into one array sized from its length, so memory use
                    // grows with the largest file in the tree.
                    FileStream fileStream = File.OpenRead(path);

                    byte[] fileBuffer = new byte[fileStream.Length];

                    fileStream.Read(fileBuffer, 0, fileBuffer.Length);

                    string temporaryPath;
                    // The two branches follow the choice stored by CompressDirectory. With a
                    // prefix, Replace removes it, e.g. C:\data\ leaves sub\a.txt. Without one, the
                    // name is cut after the last backslash of the root, e.g. root C:\data cuts at
                    // its backslash before data and leaves data\sub\a.txt.
                    if (_compressDirectorySourceFolder != string.Empty)
                    {
                        //在ZIP文件内的路径和名称和源目录中的路径和名称相同
                        temporaryPath = path.Replace(_compressDirectorySourceFolder, "");
                    }
                    else
                    {
                        //在ZIP文件中创建源文件夹
                        temporaryPath = path.Substring(destinationPath.LastIndexOf("\\") + 1);
                    }

                    ZipEntry zipEntry = new ZipEntry(temporaryPath);

                    zipEntry.DateTime = DateTime.Now;

                    // Size is filled in before PutNextEntry from the file length already read.
                    zipEntry.Size = fileStream.Length;

                    // The bytes are already held in fileBuffer, so the source file is released
                    // before the entry is written.
                    fileStream.Close();

                    //将压缩的文件信息指定到zipEntry对象中。
                    s.PutNextEntry(zipEntry);

                    //压缩文件
                    s.Write(fileBuffer, 0, fileBuffer.Length);

                }
            
            }
        }
        #endregion

        #region 解压缩一个 zip 文件->DeCompressDirectory(待解压文件，解压后目录)
        /// <summary>
        /// 解压缩一个 zip 文件。
        /// </summary>
        /// <param name="sourceFile">要解压的文件</param>
        /// <param name="destinationDirectory">解压后的目标路径</param>
        /// <returns>返回解压后的目录名称</returns>
        public string DeCompressDirectory(string sourceFile, string destinationDirectory)
        {
            // Returned on success. It is replaced by an entry's file name only in the branch where
            // that entry's directory name is a single space.
            string rootDirectory = " ";                       //根目录下的第一个子文件夹的名称

            try
            {
                // The source path is trimmed of surrounding whitespace before opening. Entries are
                // read one after another from this single stream.
                ZipInputStream s = new ZipInputStream(File.OpenRead(sourceFile.Trim()));       //解压出来
                if (this.password != string.Empty)
                {
                    s.Password = this.password;
                }

                ZipEntry theEntry;
                string path = destinationDirectory;
                string directoryName = " ";

                // GetNextEntry returns null after the last entry; each entry's data must be read
                // from s before the next call moves on.
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Entry names that resolve outside destinationDirectory, such as ..\x.txt, are
                    // rejected before any folder or file is made for them. The exception becomes
                    // the returned error text and stops the remaining entries.
                    if (!IsUnderFolder(Path.Combine(destinationDirectory, theEntry.Name), destinationDirectory))
                    {
                        throw new Exception("压缩包条目路径无效：" + theEntry.Name);
                    }

                    // For entry a\b\c.txt this yields a\b, which is then reduced to its first
                    // segment plus a backslash, a\; for a\c.txt it stays a.
                    directoryName = Path.GetDirectoryName(theEntry.Name);    //得到文件目录名

                    if (directoryName.IndexOf(@"\") >= 0)
                    {
                        directoryName = directoryName.Substring(0, directoryName.IndexOf(@"\") + 1);
                    }


                    // Unlike directoryName, this keeps the full folder part, such as a\b.
                    // fileNameStr is the last segment and is empty for folder entries such as
                    // a\b\.
                    string fileName = Path.GetDirectoryName(theEntry.Name);  //得到文件目录名
                    string fileNameStr = Path.GetFileName(theEntry.Name);
                    //创建目录

                    if (fileName != " ")        //如果没有子目录
                    {
                        // Builds and creates the entry's folder under the destination, e.g.
                        // dest\a\b for a\b\c.txt; CreateDirectory also creates missing parent
                        // folders.
                        path = destinationDirectory + @"\" + fileName;
                        if (!Directory.Exists(path))            //如果不存在即创建子文件夹
                        {
                            Directory.CreateDirectory(path);
                        }
                    }
                    else if (fileName == " " && fileNameStr != "") //如果是根目录下的文件
                    {
                        path = destinationDirectory;
                        rootDirectory = fileNameStr;

                    }
                    else if (fileName != " " && fileNameStr != "")//根目录下的文件夹,子文件夹下的文件
                    {
                        if (fileName.IndexOf(@"\") > 0)   //判断子文件夹下是否还存在文件夹
                        {
                            path = destinationDirectory + @"\" + fileName;
                        }

                    }

                    // Matches when the entry's folder has only one level, e.g. a\c.txt gives a for
                    // both names, and path becomes dest\a.
                    if (fileName == directoryName)        //是根目录下的第一个子文件夹
                    {
                        path = destinationDirectory + @"\" + directoryName;
                    }


                    //以下为解压缩zip文件的基本步骤
                    //step1:创建目录
                    //step2:创建空文件
                    //step3:写入文件

                    //step2:创建文件
                    if (fileNameStr != string.Empty)//如果存在
                    {
                        // File.Create overwrites any existing file of that name; the bytes come
                        // from the current entry, decrypted when a password was set.
                        FileStream streamWriter = File.Create(path + @"\" + fileNameStr);

                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            // Read returns 0 at the end of the current entry, not the end of the
                            // archive, so the next GetNextEntry continues with the following
                            // entry.
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);   //step3:写入文件
                            }
                            else
                            {
                                break;
                            }
                        }
                        streamWriter.Close();
                    }

                }
                s.Close();
                return rootDirectory;
            }
            catch (Exception ex)
            {
                // Every failure, including a rejected entry path, comes back as text starting with
                // "error:" instead of an exception, so callers must inspect the returned string.
                return "error:" + ex.Message;
            }
        }

        private static bool IsUnderFolder(string path, string baseFolder)
        {
            // Both paths are made absolute first, which resolves .. segments. The trailing
            // separator keeps a sibling such as C:\dest2 from counting as inside C:\dest. Case is
            // ignored, and an empty base means the current directory.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region 解压缩有密码的文件->DeCompress(待解压文件，解压后目录)
        /// <summary>
        /// 解压缩一个 zip 文件。
        /// </summary>
        /// <param name="sourcePath">要解压的文件</param>
        /// <param name="destinationDirectory">解压后目标路径</param>
        public void DeCompress(string sourcePath, string destinationDirectory)
        {
            // A missing archive throws a plain Exception before any folder is created.
            if (!File.Exists(sourcePath))
            {
                throw new Exception("源文件路径不存在！");
            }
            using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(sourcePath)))
            {
                ZipEntry theEntry = null;
                //如果需要密码
                if (this.password != string.Empty)
                {
                    zipInputStream.Password = this.password;
                }

                // Every file entry is written straight into destinationDirectory by its file name
                // alone, so folder structure is dropped and same-named files from different
                // folders overwrite each other. Folder entries have an empty file name and are
                // skipped.
                while ((theEntry = zipInputStream.GetNextEntry()) != null)
                {

                    string fileName = Path.GetFileName(theEntry.Name);

                    //创建目录
                    if (!Directory.Exists(destinationDirectory))
                    {
                        Directory.CreateDirectory(destinationDirectory);
                    }

                    //创建文件
                    if (fileName != string.Empty)
                    {
                        using (FileStream streamWriter = File.Create(destinationDirectory + @"\" + fileName))
                        {
                            int size = 0;
                            byte[] data = new byte[2048];

                            while (true)
                            {
                                size = zipInputStream.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

            }
        }
        #endregion  
    }
    #endregion

}
