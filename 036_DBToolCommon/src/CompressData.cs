/*
 * Packs files and folders into zip archives with SharpZipLib, extracts zip archives back to disk,
 * and runs an external rar executable to pack and unpack rar archives. The zip writers all follow
 * one pattern. Each opens a ZipOutputStream on the target and copies every file through a 1 MB
 * buffer under an entry named relative to a base folder. Each hands subfolders to the recursive
 * zip helper, which reads the isZipSubDir field to decide whether to go deeper. Only
 * ZipFileAndDirMain sets that field, and the value carries over to later calls on the same
 * instance. Every instance writes its progress lines to its own log file.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;
using System.Diagnostics;
using System.Data.OleDb;

namespace DBTool.Common
{
    public class CompressData
    {
        /// <summary>
        /// Each instance creates its own log in the constructor. The file name is a fixed prefix
        /// plus the current long time with colons removed, so two instances made in the same second
        /// share one file.
        /// </summary>
        WriteLog log;
        /// <summary>
        /// Controls whether zip goes into nested subfolders. It starts true and ZipFileAndDirMain
        /// overwrites it, so a later ZipFileMain on the same instance inherits the last value.
        /// </summary>
        bool isZipSubDir = true;
        public CompressData()
        {
            log = new WriteLog("压缩日志" + DateTime.Now.ToLongTimeString().Replace(":", "") + ".txt");
        }

        /// <summary>
        /// 压缩一个文件夹下面的所有文件(只包括子目录)
        /// </summary>
        /// <param name="args"></param>
        public void ZipFileMain(string[] args)
        {
            //要进行压缩的文件名
            args[0] = args[0].ToString().Replace("/", "");
            // args[0] is the source folder, with every forward slash removed, and args[1] is the
            // zip path. Only the files directly in the folder are read here; subfolders are
            // handled below.
            String[] filenames = Directory.GetFiles(args[0]);
            Crc32 crc = new Crc32() ;
            using (ZipOutputStream s = new ZipOutputStream(File.Create(args[1])))
            {
                // Level 6 on the 0 to 9 scale trades some speed for smaller output.
                s.SetLevel(6);
                byte[] buffer = new byte[1048576];
                foreach (string file in filenames)
                {
                    //打开要压缩的文件
                    using (FileStream fs = File.OpenRead(file))
                    {

                        // The entry name is the path relative to the source folder, e.g. C:\data
                        // with file C:\data\a.txt gives a.txt. The prefix is matched as args[0]
                        // plus one backslash, so a trailing backslash in args[0] leaves names
                        // unstripped.
                        string shortfile = file.Replace(args[0] + "\\", "");
                        ZipEntry entry = new ZipEntry(shortfile);
                        entry.DateTime = DateTime.Now;
                        entry.Size = fs.Length;

                        s.PutNextEntry(entry);
                        int sourceBytes;
                        // Copies in 1 MB chunks until Read returns 0. The entry size was already
                        // set from the file length.
                        do
                        {
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);
                            s.Write(buffer, 0, sourceBytes);
                        } while (sourceBytes > 0);
                        fs.Close();
                    }
                }

            //压缩包中加入文件夹
                DirectoryInfo di = new DirectoryInfo(args[0]);
                DirectoryInfo[] dirs = di.GetDirectories();
                for (int i = 0; i < dirs.Length; i++)
                {
                    log.WriteLoge("压缩包中的照片方法 zip(s, args[0], crc, dirs[i].FullName);" + s + "--" + args[0].ToString() + "---" + dirs[i].FullName.ToString());
                    // Each top-level subfolder is zipped with args[0] as its base, so its files
                    // keep their folder path, e.g. C:\data\sub\x.jpg becomes sub\x.jpg.
                    zip(s, args[0], crc, dirs[i].FullName);
                }
                // Finish writes the zip central directory, which the archive needs before it can
                // be opened.
                s.Finish();
                s.Close();
            }
        }

        /// <summary>
        /// 压缩一个文件
        /// </summary>
        /// <param name="args"></param>
        public void ZipFile(string[] args)
        {
            // Zips the single file args[0] into a new archive args[1]. It reads the whole file
            // into memory so the entry's CRC can be set before the data is written. The entry is
            // named after the text following the last backslash, so args[0] must contain one;
            // otherwise Substring receives -1 and throws.
            Crc32 crc = new Crc32();
            ZipOutputStream s = new ZipOutputStream(File.Create(args[1]));
            s.SetLevel(6);

            //打开要压缩的文件
            FileStream fs = File.OpenRead(args[0]);
            byte[] buffer = new byte[fs.Length];
            fs.Read(buffer, 0, buffer.Length);

            //获取路径
            string pathtemp = args[0].Substring(0, args[0].LastIndexOf("\\"));
            string shortfile = args[0].Replace(pathtemp + "\\", "");
            ZipEntry entry = new ZipEntry(shortfile);
            entry.DateTime = DateTime.Now;
            entry.Size = fs.Length;
            fs.Close();


            crc.Reset();
            crc.Update(buffer);
            entry.Crc = crc.Value;
            s.PutNextEntry(entry);
            s.Write(buffer, 0, buffer.Length);

            s.Finish();
            s.Close();
        }

		/// <summary>    
		/// 递归压缩文件夹    
		/// </summary>    
		/// <param name="s"></param>    
		/// <param name="path"></param>    
		/// <param name="crc"></param>    
		/// <param name="dirpath"></param>    
		private void zip(ZipOutputStream s, string path, Crc32 crc, string dirpath)    
		{
            // Recursive worker. It writes every file in dirpath under a name relative to path,
            // then, if isZipSubDir is set, calls itself for each child folder with the same base
            // path, so nesting is kept in entry names.
            String[] filenames = Directory.GetFiles(dirpath);
            DirectoryInfo di = new DirectoryInfo(dirpath);
			
            byte[] buffer = new byte[1048576];
            foreach (string file in filenames)
            {
                log.WriteLoge("filenames中的文件名" + file);
                using (FileStream fs = File.OpenRead(file))
                {
                    log.WriteLoge("path=" + path);
                    log.WriteLoge("path.Replace ('\\\\','\\')=" + path.Replace("\\\\", "\\"));
                    // Before the base is stripped, it is normalised: doubled backslashes are
                    // collapsed, it is resolved to a full path and it is given exactly one
                    // trailing backslash. For example, base C:\data and file C:\data\sub\x.jpg
                    // give sub\x.jpg.
                    string shortfile = file.Replace(Path.GetFullPath(path.Replace("\\\\", "\\")).TrimEnd('\\') + "\\", "");
                    log.WriteLoge("shortfile=" + shortfile);

                    ZipEntry entry = new ZipEntry(shortfile);
                    entry.DateTime = DateTime.Now;
                    entry.Size = fs.Length;
                    s.PutNextEntry(entry);
                    int sourceBytes;
                    do
                    {
                        sourceBytes = fs.Read(buffer, 0, buffer.Length);
                        s.Write(buffer, 0, sourceBytes);
                    } while (sourceBytes > 0);
                    fs.Close();
                }
            }
			// When false, only the files directly in dirpath are written and deeper folders are
			// skipped entirely.
			if (isZipSubDir)//如果要压缩子目录
			{
			DirectoryInfo[] dirs = di.GetDirectories();
				for(int i=0;i<dirs.Length;i++)
				{
                    log.WriteLoge("循环中的文件夹名称" + dirs[i].FullName + "=----path" + path);
					zip(s,path,crc,dirs[i].FullName);
				}
			}
        }

        /// <summary>
        /// 压缩文件和文件夹
        /// </summary>
        /// <param name="files">要压缩的文件</param>
        /// <param name="dirs">要压缩的文件夹</param>
        /// <param name="zipPath">压缩包路径</param>
        /// <param name="zipSubDir">是否压缩子目录</param>
        public void ZipFileAndDirMain(string[] files, string[] dirs,string zipPath,bool zipSubDir)
        {
            // Stored in the field so the recursive zip calls below can see it. It stays set for
            // later calls on this instance.
            isZipSubDir = zipSubDir;
            Crc32 crc = new Crc32();
            using (ZipOutputStream s = new ZipOutputStream(File.Create(zipPath)))
            {
                //set compression level
                s.SetLevel(6);
                //压缩缓冲区大小为1M
                byte[] buffer = new byte[1048576];
                foreach (string file in files)
                {
                    // Paths that do not name an existing file are skipped without logging.
                    if (File.Exists(file))
                    {
                        using (FileStream fs = File.OpenRead(file))
                        {
                            // Loose files go in at the archive root under their bare name, so two
                            // inputs with the same file name from different folders get the same
                            // entry name.
                            string shortfile = file.Substring(file.LastIndexOf("\\") + 1);
                            ZipEntry entry = new ZipEntry(shortfile);
                            entry.DateTime = DateTime.Now;
                            entry.Size = fs.Length;
                            s.PutNextEntry(entry);
                            int sourceBytes;
                            do
                            {
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                s.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                            fs.Close();
                        }
                    }
                    
                }

            //压缩包中加入文件夹
                for (int i = 0; i < dirs.Length; i++)
                {
                    // Null or empty folder paths are skipped.
                    if (!string.IsNullOrEmpty(dirs[i]))
                    {
                        string diTemp = dirs[i].ToString().Replace("/", "");
                        DirectoryInfo di = new DirectoryInfo(diTemp);
                        log.WriteLoge("压缩包中的照片方法 zip(s, args[0], crc, dirs[i].FullName);" + s + "--" + diTemp.ToString() + "---" + di.FullName.ToString());
                        // The base passed to zip is the folder's parent, so entries start with the
                        // folder's own name, e.g. C:\data\photos\a.jpg becomes photos\a.jpg. The
                        // folder path must contain a backslash for this Substring.
                        zip(s, diTemp.Substring(0, diTemp.LastIndexOf("\\")), crc, di.FullName);
                    }
                    
                }
                s.Finish();
                s.Close();
            }
        }

        /// <summary>
        /// 内部解压包
        /// </summary>
        /// <param name="args">第一个是压缩包的地址和名称，第二个是解压地址</param>
        public void UnZip(string[] args)
        {
            // args[0] is the archive and args[1] the target folder. The target should end with a
            // separator, because entry names are appended to it by plain concatenation.
            ZipInputStream s = new ZipInputStream(File.OpenRead(args[0]));
            ZipEntry theEntry;
            while ((theEntry = s.GetNextEntry()) != null)
            {
                // For a target ending in a separator, GetDirectoryName returns the folder itself,
                // e.g. C:\out\ gives C:\out. It is created again for every entry, which does
                // nothing once it exists.
                string directoryName = Path.GetDirectoryName(args[1]);
                string fileName = Path.GetFileName(theEntry.Name);
                //create directory
                Directory.CreateDirectory(directoryName);

                // Entries with an empty file name are folder entries and write nothing. Their
                // folders are created when a file inside them is extracted.
                if (fileName != String.Empty)
                {
                    // Entries whose resolved path falls outside the target folder, such as names
                    // with ..\ segments, are skipped rather than written.
                    if (!IsInsideFolder(directoryName, args[1] + theEntry.Name))
                    {
                        continue;
                    }
                    // Entry folders are created using whichever separator the name uses, so
                    // a/b/c.txt and a\b\c.txt both create C:\out\a\b first.
                    if (theEntry.Name.IndexOf("/") != -1)
                    {
                        DirectoryInfo filepath = new DirectoryInfo(args[1] + theEntry.Name.Substring(0, theEntry.Name.LastIndexOf("/")));
                        if (!filepath.Exists)
                        {
                            filepath.Create();
                        }
                    }
                    if (theEntry.Name.IndexOf("\\") != -1)
                    {
                        DirectoryInfo filepath = new DirectoryInfo(args[1] + theEntry.Name.Substring(0, theEntry.Name.LastIndexOf("\\")));
                        if (!filepath.Exists)
                        {
                            filepath.Create();
                        }
                    }
                    FileStream streamWriter = File.Create(args[1] + theEntry.Name);

                    int size = 2048;
                    byte[] data = new byte[2048];
                    // Copies the current entry's decompressed data in 2 KB reads. Read returns 0
                    // at the end of this entry, not at the end of the archive.
                    while (true)
                    {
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
        /// Appends a trailing separator before the prefix test so that a sibling such as C:\outside
        /// does not count as inside C:\out. The comparison ignores case, as Windows paths do.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string target)
        {
            string root = Path.GetFullPath(baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(target).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 文件压缩成rar包(使用winrar.exe程序)
        /// </summary>
        /// <param name="args"></param>
        public bool RARFileMainProcess(string[] args,string RarExePath)
        {
            // An empty or null path falls back to a fixed default location for the executable.
            if (RarExePath == "" || RarExePath == null)
                RarExePath = @"D:\Program Files\WinRAR\WinRAR.exe";
            ProcessStartInfo startinfo;
            //把目录下的文件压缩成rar
            Process p = new Process();
            try
            {
                startinfo = new ProcessStartInfo();
                startinfo.FileName = RarExePath;
                // Runs the a command with args[1] as the archive and args[0] as what to add. Both
                // are quoted so that paths with spaces stay whole.
                startinfo.Arguments = @"a  """ + args[1].ToString() + @"""  """ + args[0].ToString() + @"""";
                startinfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.StartInfo = startinfo;
                p.Start();
                // Blocks until the process exits. The method returns true whatever the exit code,
                // and false only when setting up or starting the process throws, after logging the
                // message.
                p.WaitForExit();
                p.Close();
                return true;
            }
            catch (Exception ex)
            {
                log.WriteLoge(ex.Message.ToString());
                p.Close();
                return false;
            }
            finally
            {
                p.Close();
            }
            
        }
        /// <summary>
        /// 解压rar包
        /// </summary>
        /// <param name="args"></param>
        public bool UnRARMainProcess(string[] args,string RarExePath)
        {
            if (RarExePath == "" || RarExePath == null)
                RarExePath = @"D:\Program Files\WinRAR\WinRAR.exe";
            ProcessStartInfo startinfo;
            Process p = new Process();
            try
            {
                startinfo = new ProcessStartInfo();
                startinfo.FileName = RarExePath;
                // Runs the e command on archive args[0] with args[1] as the destination, both
                // quoted. It returns the same way as RARFileMainProcess.
                startinfo.Arguments = @"e  """ + args[0].ToString() + @"""  """ + args[1].ToString() + @"""";
                startinfo.WindowStyle = ProcessWindowStyle.Hidden; 
                p.StartInfo = startinfo;
            
                p.Start();
                p.WaitForExit();
                p.Close();
                return true;
            }
            catch(Exception ex)
            {
                log.WriteLoge(ex.Message.ToString());
                p.Close();
                return false;
            }
            finally
            {
                p.Close();
            }
            
        }
    }
}
