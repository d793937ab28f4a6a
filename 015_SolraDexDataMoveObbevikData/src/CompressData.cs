/*
 * Packs folders or single files into zip archives with SharpZipLib, unpacks zip archives, and runs
 * an external WinRAR.exe to extract or build rar archives. The zip methods read each file fully
 * into memory and compute its CRC-32 with one shared Crc32 instance that is reset for each entry.
 * They then write the entry header and bytes into a single ZipOutputStream, and subfolders are
 * walked recursively by zip so that entry names keep their path relative to the root folder. UnZip
 * streams each entry out in 2048-byte chunks after IsInsideFolder checks its target path. The
 * WinRAR methods build a command line, wait for the process to exit and log the outcome through
 * WriteLog.
 */
using System;
using System.Diagnostics;
using System.IO;
using SolraDex.DXA.Adapter.Common;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using System.Diagnostics;
namespace SolraDex.DataMoveObbevik.Data
{
    /// <summary>
    ///	基于SharpLib和Winrar实现文件的解压缩方法
    /// SharpZipLib方法来自：http://www.icsharpcode.net/OpenSource/SharpZipLib
    /// </summary>
    public class CompressData
    {
        public CompressData()
        {
        }

        #region 压缩文件夹 方法
        //压缩方法，args[0] 为需要压缩的文件夹，args[1] 为压缩结果的路径+文件名；
        public void ZipFileMain(string[] args)
        {
            // Strips every forward slash from the source folder path, not only a trailing one, so
            // the path is expected in backslash form; args[1] names the zip file to create.
            args[0] = args[0].ToString().Replace("/", "");            //去除/号
            string[] filenames = Directory.GetFiles(args[0]);     //文件夹名
            Crc32 crc = new Crc32();                                                 //调用SharpZipLib库
            // The same stream stays open across the loop below and the whole recursion into zip,
            // so every entry from every depth lands in this one archive.
            ZipOutputStream s = new ZipOutputStream(File.Create(args[1]));  // 创建空的zip包ArgZipFileName=args[1]
            // Compression level 6 on SharpZipLib's 0 to 9 scale.
            s.SetLevel(6);
            foreach (string file in filenames)                              //filenames =lujing+文件名 
            {
                //打开压缩文件
                FileStream fs = File.OpenRead(file);
                // The whole file is buffered, so memory use grows with the largest file; this one
                // buffer is both the CRC input and the entry data.
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);

                // 处理障碍文件的情况
                FileInfo infoMyzipFile = new FileInfo(file);
                if (infoMyzipFile.Exists)
                {
                    // Top-level files are stored under their bare name, with no folder prefix.
                    string filename = infoMyzipFile.Name;
                    //建立压缩实体
                    ZipEntry entry = new ZipEntry(filename);
                    //写入文件信息
                    entry.DateTime = System.DateTime.Now;
                    entry.Size = fs.Length;
                    fs.Close();
                    // Reset is required because the same Crc32 instance is reused for every entry;
                    // without it each CRC would also cover the bytes of earlier files.
                    crc.Reset();
                    crc.Update(buffer);
                    entry.Crc = crc.Value;
                    //创建压缩文件
                    s.PutNextEntry(entry);
                    //写入压缩包
                    s.Write(buffer, 0, buffer.Length);

                }
            }// end of foreach
            // Subfolders are handed to zip together with the original root, so their entries get
            // names relative to args[0]. Empty subfolders add no entry, because only files are
            // written.
            DirectoryInfo directoryInfo = new DirectoryInfo(args[0]);
            DirectoryInfo[] directoryInfoArray = directoryInfo.GetDirectories();

            for (int i = 0; i < directoryInfoArray.Length; i++)
            {
                zip(s, args[0], crc, directoryInfoArray[i].FullName);   //zip为内部私有方法FullName为绝对路径+文件名
            }  
            // Finish writes the zip's closing directory, and Close then closes the stream and the
            // file beneath it.
            s.Finish();
            s.Close();
        }

        //简单打包一个文件，不加目录
        public void ZipFile(string[] args)
        {
            Crc32 crc = new Crc32();//调用SharpZipLib库
            // 创建空的zip包
            ZipOutputStream s = new ZipOutputStream(File.Create(args[1]));
            s.SetLevel(6);
            //打开压缩文件 args[0] 为需要压缩的文件，args[1] 为压缩结果的路径+文件名；
            FileStream fs = File.OpenRead(args[0]);
            byte[] buffer = new byte[fs.Length];
            fs.Read(buffer, 0, buffer.Length);
            // Requires a backslash in args[0]: with none, LastIndexOf returns -1 and Substring
            // throws. For C:\in\a.xml, path is C:\in and filename is a.xml.
            string path = args[0].Substring(0, args[0].LastIndexOf("\\"));
            string filename = args[0].Replace(path + "\\", "");
            //建立压缩实体
            ZipEntry entry = new ZipEntry(filename);
            //写入文件信息
            entry.DateTime = System.DateTime.Now;
            entry.Size = fs.Length;
            fs.Close();
            crc.Reset();
            crc.Update(buffer);
            entry.Crc = crc.Value;
            //创建压缩文件
            s.PutNextEntry(entry);
            //写入压缩包
            s.Write(buffer, 0, buffer.Length);
            s.Finish();
            s.Close();
        }

        /// <summary>
        /// 打包文件内的文件夹
        /// </summary>
        /// <param name="s"></param>
        /// <param name="path"></param>
        /// <param name="crc"></param>
        /// <param name="dirpath"> ZipOutputStream s,string args[0],Crc32 crc ,FullName绝对路径+文件夹名</param>
        private void zip(ZipOutputStream s, string path, Crc32 crc, string dirpath)  //path为需要打包的文件夹,dirpath为绝对路径+文件夹名
        {
            // Lists only the files directly in this folder; deeper levels are reached by the
            // recursive call at the end.
            string[] filenames = Directory.GetFiles(dirpath);  //此处方法与上述相同
            DirectoryInfo directoryInfo = new DirectoryInfo(dirpath);
            foreach (string file in filenames)
            {
                //打开压缩文件
                FileStream fs = File.OpenRead(file);
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);
                // Builds the entry name by cutting the root folder's full path off the file path,
                // after collapsing doubled backslashes and adding one trailing backslash. Example:
                // path C:\data and file C:\data\sub\a.txt give sub\a.txt, so entry names keep
                // backslash separators.
                string entryname = file.Replace(Path.GetFullPath(path.Replace("\\\\", "\\")).TrimEnd('\\') + "\\", "");
                ZipEntry entry = new ZipEntry(entryname);
                entry.DateTime = System.DateTime.Now;
                entry.Size = fs.Length;
                fs.Close();
                crc.Reset();
                crc.Update(buffer);
                entry.Crc = crc.Value;
                s.PutNextEntry(entry);
                s.Write(buffer, 0, buffer.Length);
            }
            DirectoryInfo[] directoryInfoArray = directoryInfo.GetDirectories();          //文件下的文件夹

            // Depth-first: each folder's files are written before its subfolders are visited, all
            // into the same stream s.
            for (int i = 0; i < directoryInfoArray.Length; i++) //递归调用zip方法打包文件
            {
                zip(s, path, crc, directoryInfoArray[i].FullName);
            }
        }

        #endregion

        #region 解压文件 方法
        // 动态解压方法，args[0] 为解压文件，args[1]为解压文件目录
        public void UnZip(string[] args)
        {
            // args[1] is joined to entry names by plain concatenation, so it needs a trailing
            // separator for files to land inside it.
            ZipInputStream s = new ZipInputStream(File.OpenRead(args[0]));

            // 开始解压
            ZipEntry theEntry;
            // GetNextEntry returns null after the last entry, which ends the loop.
            while ((theEntry = s.GetNextEntry()) != null)
            {
                // For C:\out\ this is C:\out. It is created again for every entry, and
                // CreateDirectory does nothing when the folder already exists.
                string directoryName = Path.GetDirectoryName(args[1]);
                string fileName = Path.GetFileName(theEntry.Name);

                // 生成解压目录
                Directory.CreateDirectory(directoryName);
                // Directory entries, whose names end in a slash, give an empty fileName and are
                // skipped. File entries are written only when IsInsideFolder accepts the joined
                // target path.
                if (fileName != String.Empty && IsInsideFolder(args[1], args[1] + theEntry.Name))  // 解压文件到指定的目录
                {
                    // 如果是带有路径的文件，需要先建立路径
                    if (theEntry.Name.IndexOf("/") != -1)
                    {
                        DirectoryInfo directorys;
                        directorys = new DirectoryInfo(args[1] + theEntry.Name.Substring(0, theEntry.Name.LastIndexOf("/")));

                        if (!directorys.Exists)
                            directorys.Create();
                    }
                    if (theEntry.Name.IndexOf("\\") != -1)
                    {
                        DirectoryInfo directorys;
                        directorys = new DirectoryInfo(args[1] + theEntry.Name.Substring(0, theEntry.Name.LastIndexOf("\\")));

                        if (!directorys.Exists)
                            directorys.Create();
                    }
                    // 解压到文件
                    FileStream streamWriter = File.Create(args[1] + theEntry.Name);

                    int size = 2048;
                    byte[] data = new byte[2048];
                    while (true)
                    {
                        // Read returns bytes of the current entry only and 0 at its end, which
                        // ends the copy for this entry.
                        size = s.Read(data, 0, data.Length);
                        if (size > 0)
                        {
                            streamWriter.Write(data, 0, size);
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

        }

        // 判断解压目标是否位于解压目录之内
        private static bool IsInsideFolder(string folder, string target)
        {
            // A folder path with a trailing separator is used as the base as is; otherwise its
            // parent becomes the base, so C:\out gives C:\. The target is normalised by
            // GetFullPath, which resolves .. segments, and must start with that base, ignoring
            // case.
            string basePath = Path.GetFullPath(folder);
            string separator = Path.DirectorySeparatorChar.ToString();
            if (!basePath.EndsWith(separator))
            {
                string parent = Path.GetDirectoryName(basePath);
                if (parent != null)
                    basePath = parent;
                if (!basePath.EndsWith(separator))
                    basePath += separator;
            }
            string fullTarget = Path.GetFullPath(target);
            return fullTarget.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region WinRar 压缩/解压 方法

        /// <summary>
        /// Extracts a rar archive into directoryToSave by running the WinRAR.exe kept under the
        /// application's modules folder; failures are written to the log, not thrown.
        /// </summary>
        public void DecompressRAR(string rarFileToDecompress, string directoryToSave, bool deleteRarFile)
        {
            // Tick counts give each call's log file a distinct name.
            string millSeconds = System.DateTime.Now.Ticks.ToString();
            string msg = SolraDex.ezWeb.Constant.AppPath + "\\MessageLog\\";
            WriteLog log = new WriteLog(msg, "数据批量上报（Message物理传输--解压日志)" + millSeconds + ".txt");
            string winRarPath;
            winRarPath = SolraDex.ezWeb.Constant.AppPath + "\\modules\\DatamoveObbevik\\view\\WinRar\\WinRAR.exe";
           
            if (new FileInfo(winRarPath).Exists)
            {
                bool extracted = false;
                // Creates the folder when it does not exist yet.
                directoryToSave = CheckDirectoryName(directoryToSave);
                try
                {
                    if (!directoryToSave.Equals(""))
                    {
                        Process proc = null;
                        proc = new Process();
                        proc.StartInfo.FileName = winRarPath;
                        // x extracts with stored paths, -inul suppresses messages, -IBCK runs in
                        // the background, -y answers yes to prompts and -o+ overwrites existing
                        // files.
                        string arguments = "x -inul -IBCK -y -o+";
                        // Any quotes inside either path are removed so that each path stays a
                        // single argument.
                        arguments += " \"" + rarFileToDecompress.Replace("\"", "") + "\" \"" + directoryToSave.Replace("\"", "").TrimEnd('\\') + "\""; // a closing \" is an escaped quote to Mono's process launcher

                        proc.StartInfo.Arguments = arguments;
                        proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        proc.Start();
                        while (!proc.HasExited)
                        {
                        }
                        proc.WaitForExit();
                        // Exit code 0 is the only value treated as success, and only success
                        // allows the archive to be deleted below.
                        extracted = proc.ExitCode == 0;
                        log.WriteLoge(arguments);

                        // The numeric exit code is converted to its AppVariable.RARError name for
                        // the log.
                        log.WriteLoge("操作结果:" + Enum.Parse(typeof(AppVariable.RARError), proc.ExitCode.ToString()).ToString());

                        proc.Close();
                    }
                    else
                        log.WriteLoge("保存解压的文件目录不存在，请确认！");
                }
                catch (Exception e)
                {
                    // Exceptions, including a failure to start the process, are logged and
                    // swallowed; extracted stays false, so the archive is kept.
                    log.WriteLoge("解压消息包时出现错误:" + e.Message.ToString());
                    log.WriteLoge("解压消息包时出现错误！请联系管理员检查您是否有对相应目录的写入权限！");
                }
                // The archive is deleted only after a successful extraction.
                if (deleteRarFile && extracted)
                    File.Delete(rarFileToDecompress);
            }
            else
            {
                log.WriteLoge("系统服务器上缺少必须的winrar.exe文件，不能完成相应操作请联系管理员!");
            }
        }
        /// <summary>
        /// Builds rather than extracts: it adds the *.xml files of directoryToSave to the archive
        /// named by rarFileToDecompress.
        /// </summary>
        public void Decompress2RAR(string rarFileToDecompress, string directoryToSave, bool deleteRarFile)
        {
           
            string winRarPath;
            winRarPath = SolraDex.ezWeb.Constant.AppPath + "\\modules\\DatamoveObbevik\\View\\WinRar\\WinRAR.exe";
            string millSeconds = System.DateTime.Now.Ticks.ToString();
            string msg = SolraDex.ezWeb.Constant.AppPath + "\\MessageLog\\";
            WriteLog log = new WriteLog(msg, "数据批量上报（Message物理传输--压缩日志)" + millSeconds + ".txt");
            log.WriteLoge("文件压缩开始------------------------------------->>");
            if (new FileInfo(winRarPath).Exists)
            {
                Process proc = null;
                ProcessStartInfo si;

                directoryToSave = CheckDirectoryName(directoryToSave);
                try
                {
                    if (!directoryToSave.Equals(""))
                    {
                        si = new System.Diagnostics.ProcessStartInfo();
                        si.FileName = winRarPath;
                        si.WindowStyle = ProcessWindowStyle.Hidden;
                        proc = new Process();
                        proc.StartInfo.FileName = winRarPath;

                        // a adds files to the archive, and -ep stores bare file names without
                        // their folders; the remaining switches match the ones used in
                        // DecompressRAR.
                        string arguments = "a -inul -y -IBCK -ep -o+ -ep1";
                        // Only *.xml files lying directly in directoryToSave match the wildcard;
                        // subfolders are not searched.
                        arguments += " \"" + rarFileToDecompress.Replace("\"", "") + "\" \"" + directoryToSave.Replace("\"", "") + "\\*.xml\"";
                        proc.StartInfo.Arguments = arguments;

                        proc.Start();

                        while (!proc.HasExited)
                        {
                        }
                        proc.WaitForExit();
                        log.WriteLoge("arguments:" + arguments);
                        log.WriteLoge("操作结果:" + Enum.Parse(typeof(AppVariable.RARError), proc.ExitCode.ToString()).ToString());

                        proc.Close();
                    }
                    else
                        log.WriteLoge("保存压缩文件的目录不存在，请确认！");
                }
                catch (Exception e)
                {
                    log.WriteLoge("压缩消息包时出现错误:" + e.Message.ToString());
                    // Unlike DecompressRAR, a failure is logged and then rethrown as a new
                    // Exception, which skips the deletion and the closing log line.
                    throw new Exception("压缩消息包时出现错误！请联系管理员检查您是否有对相应目录的写入权限！");
                }
                // Reached whenever the try block did not throw, whatever WinRAR's exit code was,
                // and it deletes the archive path itself.
                if (deleteRarFile)
                    File.Delete(rarFileToDecompress);
            }
            else
            {
                log.WriteLoge("系统服务器中缺少必须的winrar.exe文件，不能完成相应操作，请联系系统管理员！");
            }
            log.WriteLoge("文件压缩结束------------------------------------->>");
        }

        /// <summary>
        /// Makes sure the directory exists, creating any missing parents, and returns the path
        /// string as it was passed in.
        /// </summary>
        private string CheckDirectoryName(string directoryToSave)
        {
            string directoryName = "";
            if (Directory.Exists(directoryToSave))
            {
                if (directoryToSave.EndsWith("\\"))
                {
                    directoryToSave.Substring(0, directoryToSave.Length - 2);
                    directoryToSave.Remove(directoryToSave.Length - 2, 2);
                }
                directoryName = directoryToSave;
            }
            else
            {
                Directory.CreateDirectory(directoryToSave);
                if (directoryToSave.EndsWith("\\"))
                {
                    directoryToSave.Substring(0, directoryToSave.Length - 2);
                    directoryToSave.Remove(directoryToSave.Length - 2, 2);
                }
                directoryName = directoryToSave;
            }
            return directoryName;
        }
        #endregion

    }
}
