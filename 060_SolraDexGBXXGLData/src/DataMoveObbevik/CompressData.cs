/*
 * Packs and unpacks message bags in two ways: in process with SharpZipLib zip streams, or by
 * starting an external RAR executable stored under the application path. ZipFileMain stores the
 * top-level files under their bare names and passes each subdirectory to the recursive zip helper,
 * which names entries relative to the root so the tree is kept. UnZip rebuilds that tree under a
 * target prefix and skips entries that would resolve outside it. The RAR methods check the target
 * folder with CheckDirectoryName, build a command line, wait for the process and log its exit code
 * to a new file under MessageLog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using System.Diagnostics;
using SolraDex.ezWeb;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.GBXXGL.Data.DataMoveObbevik
{
    /// <summary>
    /// Keeps no state between calls; every method opens and closes its own streams or process.
    /// </summary>
    public class CompressData
    {
        /// <summary>
        /// 压缩文件构造函数
        /// </summary>
        public CompressData()
        {
        }
        #region 使用ICSharpCode.SharpZipLib.909.dll压缩目录

        /// <summary>
        /// 压缩目录
        /// </summary>
        public void ZipFileMain(string[] args) //args为字符串数组 含两个元素
        {//外部定义两个元素 第一个为需要压缩的目录 第二个为压缩文件的保存路径
            // Forward slashes are removed rather than turned into backslashes, so the source path
            // is expected in backslash form.
            args[0] = args[0].ToString().Replace("/", "");
            String[] filenames = System.IO.Directory.GetFiles(args[0]); //获取目录下的所有文件名
            //定义校验中需要的变量
            Crc32 crc = new Crc32();
            //定义萃取的文件的保存路径
            ZipOutputStream s = new ZipOutputStream(File.Create(args[1]));
            // Level 6 is a middle setting on SharpZipLib's 0–9 compression scale.
            s.SetLevel(6);

            //循环压缩包中的所有文件
            foreach (String file in filenames)
            {
                FileStream fs = File.OpenRead(file);//打开文件
                // Each file is read whole into memory by one Read call sized to the stream length.
                byte[] buffer = new byte[fs.Length];//定义存储
                fs.Read(buffer, 0, buffer.Length);
                FileInfo fi = new FileInfo(file);
                if (fi.Exists)
                {
                    String tempfile = fi.Name;
                    //定义压缩文件中的zip对象
                    ZipEntry entry = new ZipEntry(tempfile);
                    // Entries are stamped with the packing time, not with the file's own
                    // modification time.
                    entry.DateTime = DateTime.Now;

                    // Size and CRC are set before PutNextEntry so the entry header carries them
                    // ahead of the data.
                    entry.Size = fs.Length;
                    fs.Close();
                    //更新Crc32的值
                    crc.Reset();
                    // One Crc32 is shared by all entries, and the Reset before each Update keeps
                    // every value limited to its own file.
                    crc.Update(buffer);

                    //设置校验
                    entry.Crc = crc.Value;
                    s.PutNextEntry(entry);

                    s.Write(buffer, 0, buffer.Length);
                }
            }
            // Subdirectories are passed on with args[0] as the fixed root, so their entries get
            // relative names such as "sub\a.xml".
            DirectoryInfo di = new DirectoryInfo(args[0]);
            DirectoryInfo[] dirs = di.GetDirectories();
            //循环压缩包所有目录
            for (int i = 0; i < dirs.Length; i++)
            {
                zip(s, args[0], crc, dirs[i].FullName);//此方法继续打包所有目录
            }
            // Finish writes the zip central directory; Close then closes the file opened by
            // File.Create.
            s.Finish();
            s.Close();
        }

        /// <summary>
        /// 压缩当个文件
        /// </summary>
        /// <param name="args"></param>
        public void ZipFile(string[] args)
        {
            //定义校验中需要的变量
            Crc32 crc = new Crc32();
            //定义萃取的文件的保存路径
            ZipOutputStream s = new ZipOutputStream(File.Create(args[1]));
            // args[0] is one file and args[1] is the archive; the single entry is named after the
            // file alone.
            s.SetLevel(6);
            FileStream fs = File.OpenRead(args[0]);//打开文件
            byte[] buffer = new byte[fs.Length];//定义存储
            fs.Read(buffer, 0, buffer.Length);

            // The folder is the text before the last backslash, so "C:\bag\a.xml" gives "C:\bag"
            // and the entry name "a.xml". A path with no backslash makes LastIndexOf return -1,
            // and Substring then throws ArgumentOutOfRangeException.
            String strPath = args[0].Substring(0, args[0].LastIndexOf("\\"));//得到路径
            String tempfile = args[0].Replace(strPath + "\\", "");//获取文件名

            //定义压缩文件中的zip对象
            ZipEntry entry = new ZipEntry(tempfile);
            entry.DateTime = DateTime.Now;

            entry.Size = fs.Length;
            fs.Close();
            //更新Crc32的值
            crc.Reset();
            crc.Update(buffer);

            //设置校验
            entry.Crc = crc.Value;
            s.PutNextEntry(entry);

            s.Write(buffer, 0, buffer.Length);
            s.Finish();
            s.Close();
        }

        /// <summary>
        /// Recursive helper that shares the caller's stream and Crc32. path stays the root at every
        /// depth while dirpath moves down the tree.
        /// </summary>
        private void zip(ZipOutputStream s, String path, Crc32 crc, String dirpath)
        {
            String[] filenames = System.IO.Directory.GetFiles(dirpath);//获取文件名
            //循环压缩包中的所有文件
            foreach (String file in filenames)
            {
                FileStream fs = File.OpenRead(file);//打开文件
                byte[] buffer = new byte[fs.Length];//定义存储
                fs.Read(buffer, 0, buffer.Length);
                // The entry name is the file path with the normalised root plus one backslash
                // removed; with root "C:\bag", the file "C:\bag\sub\a.xml" becomes "sub\a.xml".
                String tempfile = file.Replace(Path.GetFullPath(path.Replace(@"\\", "\\")).TrimEnd('\\') + "\\", "");
                //定义压缩文件中的zip对象
                ZipEntry entry = new ZipEntry(tempfile);
                entry.DateTime = DateTime.Now;

                entry.Size = fs.Length;
                fs.Close();
                //更新Crc32的值
                crc.Reset();
                crc.Update(buffer);

                //设置校验
                entry.Crc = crc.Value;
                s.PutNextEntry(entry);

                s.Write(buffer, 0, buffer.Length);
            }
            DirectoryInfo di = new DirectoryInfo(dirpath);
            DirectoryInfo[] dirs = di.GetDirectories();
            //循环压缩包中的所有目录
            for (int i = 0; i < dirs.Length; i++)
            {
                // Recurses depth-first through every nested folder, always with the same root.
                zip(s, path, crc, dirs[i].FullName);
            }
        }

        /// <summary>
        /// 解压目录或文件
        /// </summary>
        public void UnZip(string[] args)
        {
            // args[0] is the zip file and args[1] is the target prefix. Entry names are appended
            // to the prefix directly, so it should end with a separator.
            ZipInputStream s = new ZipInputStream(File.OpenRead(args[0]));
            ZipEntry theEntry;
            //通过循环得到zip文件中的所有目录和文件
            while ((theEntry = s.GetNextEntry()) != null)
            {
                // For a prefix such as "C:\out\", GetDirectoryName gives "C:\out", and that folder
                // is created for every entry.
                string directoryName = System.IO.Path.GetDirectoryName(args[1]);
                string fileName = Path.GetFileName(theEntry.Name);

                Directory.CreateDirectory(directoryName); //生成解压目录
                // Entries with an empty file name, which are folder entries, are skipped. So is
                // any entry whose resolved path does not lie under args[1].
                if (fileName != String.Empty && IsInsideFolder(args[1], args[1] + theEntry.Name))
                {
                    // Entry names may use either "/" or "\" as separator, so both are checked and
                    // the parent folder is created before the file is written.
                    if (theEntry.Name.IndexOf("/") != -1)//如果是目录需要先创建
                    {
                        DirectoryInfo di = new DirectoryInfo(args[1] + theEntry.Name.Substring(0, theEntry.Name.LastIndexOf("/")));
                        if (!di.Exists)
                            di.Create();
                    }
                    if (theEntry.Name.IndexOf("\\") != -1)//如果是目录需要先创建
                    {
                        DirectoryInfo di = new DirectoryInfo(args[1] + theEntry.Name.Substring(0, theEntry.Name.LastIndexOf("\\")));
                        if (!di.Exists)
                            di.Create();
                    }
                    FileStream streamWriter = File.Create(args[1] + theEntry.Name);//如果不是目录则创建文件
                    //设置文件流大小
                    int size = 2048;
                    byte[] data = new byte[2048];
                    // Copies the current entry in 2048-byte chunks until Read returns 0, which
                    // ZipInputStream does at the end of that entry.
                    while (true)
                    {
                        //对每个文件，循环写入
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

        /// <summary>
        /// 判断解压路径是否位于解压目录之内
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string targetPath)
        {
            // Both paths are made absolute first, which resolves ".." segments, so
            // "C:\out\..\x.xml" becomes "C:\x.xml" and fails the prefix test. Requiring a longer
            // path excludes the folder itself, and the comparison ignores case.
            string basePath = Path.GetFullPath(baseFolder);
            string fullPath = Path.GetFullPath(targetPath);
            return fullPath.Length > basePath.Length
                && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region 使用WinRAR.exe(V3.91)压缩、解压

        #region   解压给定的rar文件至目标目录.
        /// <summary>
        /// 解压给定的rar文件至目标目录.
        /// <param name="rarFileToDecompress">被解压的给定rar文件.</param>
        /// <param name="directoryToSave">保存被解压文件的目录.</param>
        /// 参数描述
        ///    e　　　　解压缩文件。
        ///    l　　　　列出压缩后的文件。
        ///    t　　　　测试压缩后的文件。
        ///    p　　　　解压到stdout显示器上,管道到其他程序。
        ///    x　　　　解压文件，带目录。
        ///    -ap　　　为压缩的文件指定文件路径(实际上/ap开关仅适用于添加文件修改或的更新任务)。
        ///    /dh　　　打开共享文件,这个选项会打开被其他进程锁住的文件,可能会发生危险!
        ///    -ep　　　压缩后文件不包含路径信息,只存储文件名。不包含驱动器符与根目录。
        ///    -f　　　 更新压缩包中的文件,这个操作相当于新文件覆盖旧文件，WinRAR只更新比压缩包中相同文件还要新的文件。
        ///    -k　　　 锁定压缩包,将压缩包锁定后,将只能从中提取文件,阻止Archive Manipulation:“压缩管理命令”
        ///    -ow　　　只保留压缩文件的备份。
        ///    -r　　　 递归压缩子文件夹。
        ///    -s　　　 压缩固以创建固实压缩包。
        ///    -t　　　 压缩时测试压缩文件。
        ///    -u　　　 更新压缩包中的文件,和-f参数效果相同,不同之处在于它会将旧的压缩文件删除。
        ///    -x　　　 指定有文件需要排除。
        ///    例如:c:\>WinRAR.exe　 a　 -k　 -x*.txt　 data.rar　   c:\data
        ///         
        ///    无退出代码 退出代码
        ///    0　　:　　成功
        ///    1　　:　　非致命错误(Warning)
        ///    2　　:　　致命错误（FatalError）
        ///    3　　:　　校验和错误发生在已损坏的压缩包
        ///    4　　:　　锁定，阻止修改压缩包的原因
        ///    5　　:　　磁盘写入错误
        ///    6　　:　　打开错误
        ///    7　　:　　命令行选项错误。
        ///    8　　:　　分配太多的内存(例如,在一个字典大于可用内存)
        ///    255　:　　终止用户（UserBreak）.
        ///                       
        /// </param>
        public void DecompressRAR(string rarFileToDecompress, string directoryToSave, bool deleteRarFile)
        {

            // The current Ticks value gives each call its own log file name.
            string path = System.DateTime.Now.Ticks.ToString();
            string path1 = Constant.AppPath + "\\MessageLog\\";
            WriteLog wl1 = new WriteLog(path1, "数据批量上报（Message物理传输--解压日志)" + path + ".txt");
            // When the executable is missing, only a log line is written and nothing is extracted.
            string exePath = Constant.AppPath + "\\modules\\DatamoveObbevik\\view\\WinRar\\WinRAR.exe";
           
            if (new FileInfo(exePath).Exists)
            {
                bool extracted = false;
                // CheckDirectoryName creates the target folder when it does not exist.
                directoryToSave = CheckDirectoryName(directoryToSave);

                try
                {
                    if (!directoryToSave.Equals(""))
                    {
                        //使用Process类执行外部程序并指定参数       

                        Process process = new Process();
                        process.StartInfo.FileName =exePath; //指定WinRAR程序

                        //设置运行参数
                        string argument = "x -inul -IBCK -y -o+"; //解压缩相应选项的意思已经在上面的注释中说明

                        // Both paths are wrapped in double quotes so spaces survive; the archive
                        // comes first and the target folder second.
                        argument = argument + " \"" + rarFileToDecompress + "\" \"" + directoryToSave + "\"";

                        process.StartInfo.Arguments = argument;
                        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;       //设置开关，是否为隐藏进程       

                        process.Start();
                        while (!process.HasExited)
                        {
                        }
                        process.WaitForExit();
                        // Only exit code 0 counts as success, and only this flag allows the
                        // archive to be deleted.
                        extracted = process.ExitCode == 0;
                        wl1.WriteLoge(argument);
                        // The exit code is logged as the name of its AppVariable.RARError member;
                        // Enum.Parse turns a code with no member into the bare number.
                        wl1.WriteLoge("操作结果:" + Enum.Parse(typeof(AppVariable.RARError), process.ExitCode.ToString()).ToString());
                        process.Close();
                    }
                    else
                    {
                        wl1.WriteLoge("保存解压的文件目录不存在，请确认！");
                    }
                }
                catch (System.Exception ex)
                {
                    // Failures are logged but not rethrown, so the caller cannot tell from the
                    // call whether extraction happened.
                    wl1.WriteLoge("解压消息包时出现错误:" + ex.Message.ToString());
                    wl1.WriteLoge("解压消息包时出现错误！请联系管理员检查您是否有对相应目录的写入权限！");

                }

                //解压成功后删除rar文件
                if (deleteRarFile && extracted)
                {
                    // Deletion runs only when it was requested and the tool returned 0.
                    File.Delete(rarFileToDecompress);
                }
            }
            else
            {
                wl1.WriteLoge("系统服务器上缺少必须的winrar.exe文件，不能完成相应操作请联系管理员!");
            }
        }
        /// <summary>
        /// 压缩消息包到目标目录下
        /// </summary>
        /// <param name="rarFileToDecompress">消息包名称</param>
        /// <param name="directoryToSave">当前消息包所在目录</param>
        /// <param name="deleteRarFile"></param>
        public void Decompress2RAR(string rarFileToDecompress, string directoryToSave, bool deleteRarFile)
        {
            // Creates a rar archive: rarFileToDecompress is the archive to write, and
            // directoryToSave is the folder whose XML files go into it.
            string exePath = Constant.AppPath + "\\modules\\DatamoveObbevik\\View\\WinRar\\WinRAR.exe";
            string path = System.DateTime.Now.Ticks.ToString();
            string path1 = Constant.AppPath + "\\MessageLog\\";
            WriteLog wl1 = new WriteLog(path1, "数据批量上报（Message物理传输--压缩日志)" + path + ".txt");
            wl1.WriteLoge("文件压缩开始------------------------------------->>");

            if (new FileInfo(exePath).Exists)
            {
                directoryToSave = CheckDirectoryName(directoryToSave);

                try
                {
                    if (!directoryToSave.Equals(""))
                    {
                        ProcessStartInfo proc = new ProcessStartInfo();
                        proc.FileName = exePath;       //指定WinRAR程序

                        //强制，开、关无关
                        proc.WindowStyle = ProcessWindowStyle.Hidden;       //设置开关，是否为隐藏进程       

                        Process process = new Process();
                        process.StartInfo.FileName = exePath;

                        //设置运行参数
                        string argument = "a -inul -y -IBCK -ep -o+ -ep1";

                        // The source is the folder plus "\*.xml", so only XML files at the top of
                        // the folder are added.
                        argument = argument + " \"" + rarFileToDecompress + "\" \"" + directoryToSave + "\\*.xml\"";

                        process.StartInfo.Arguments = argument;

                        process.Start();
                        while (!process.HasExited)
                        {
                        }
                        process.WaitForExit();
                        wl1.WriteLoge("arguments:" + argument);
                        wl1.WriteLoge("操作结果:" + Enum.Parse(typeof(AppVariable.RARError), process.ExitCode.ToString()).ToString());
                        process.Close();
                    }
                    else
                    {
                        wl1.WriteLoge("保存压缩文件的目录不存在，请确认！");
                    }
                }
                catch (System.Exception ex)
                {
                    wl1.WriteLoge("压缩消息包时出现错误:" + ex.Message.ToString());
                    // Unlike extraction, a failure here is rethrown after logging, so RarBag's
                    // caller sees it.
                    throw new Exception("压缩消息包时出现错误！请联系管理员检查您是否有对相应目录的写入权限！");
                }

                //成功后删除解压文件
                if (deleteRarFile)
                {
                    // With deleteRarFile true, the archive just written is deleted whatever exit
                    // code the tool returned.
                    File.Delete(rarFileToDecompress);
                }
            }
            else
            {
                wl1.WriteLoge("系统服务器中缺少必须的winrar.exe文件，不能完成相应操作，请联系系统管理员！");
            }

            // The end marker is logged on every path that does not throw.
            wl1.WriteLoge("文件压缩结束------------------------------------->>");
           

        }
        /// <summary>
        /// 检查字段名称是否合规定
        /// </summary>
        /// <param name="directoryToSave">包路径</param>
        /// <returns></returns>
        private string CheckDirectoryName(string directoryToSave)
        {
            // Returns the path exactly as given, after creating the folder when it is missing.
            string str = "";
            if (Directory.Exists(directoryToSave))
            {
                if (directoryToSave.EndsWith(@"\"))
                {
                   directoryToSave.Substring(0, directoryToSave.Length-2);
                   directoryToSave.Remove(directoryToSave.Length - 2,2);
                }
                str= directoryToSave;
            }
            else
            {
                Directory.CreateDirectory(directoryToSave);
                if (directoryToSave.EndsWith(@"\"))
                {
                    directoryToSave.Substring(0, directoryToSave.Length-2);
                    directoryToSave.Remove(directoryToSave.Length - 2, 2);
                }
                str= directoryToSave;
            }
            return str;
        }
        #endregion

        #endregion

    }
}
