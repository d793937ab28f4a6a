/*
 * Builds and unpacks archives. ZipFileMain packs a folder's own files and then each subfolder,
 * through the recursive zip helper, into one zip stream. ZipFile packs a single file, and UnZip
 * extracts a zip into a target folder. The two RAR methods start an external archiver and wait for
 * it to exit. Every zip writer reads each file into one buffer and computes its CRC before
 * PutNextEntry, so a single Crc32 is reset per entry and shared down the recursion. Each instance
 * owns one WriteLog named after the time it was created, and all methods write their progress and
 * errors there.
 */
using System;
using System.Web;
using System.IO;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using System.Diagnostics;

namespace SolraDex.DataMove.Data
{
    /// <summary>
    /// CompressData 的摘要说明
    /// </summary>
    public class CompressData
    {
        /// <summary>
        /// Created once in the constructor, so every call on one instance writes to the same log
        /// file.
        /// </summary>
        private WriteLog log;
       
      /// <summary>
        /// 初始化日志
      /// </summary>
      public CompressData()
      {
        // The colons of the long time string are removed because they are not allowed in file
        // names, which gives one log file name per second of construction.
        log = new WriteLog("压缩日志" + System.DateTime.Now.ToLongTimeString().Replace(":","") + ".txt");
          
      }
      /// <summary>
      /// 从整理好的文件夹压缩文件主程序
      /// </summary>
      public void ZipFileMain(string[] args)
      {
          // args[0] is the source folder and args[1] the output zip path; each "//" pair is
          // deleted outright and the result is written back into the caller's array.
          args[0] = args[0].ToString().Replace("//", "");   //替换路径[2013.11.11]
          // Only files directly in the folder are taken here; subfolders are handled after this
          // loop by the recursive zip helper.
          string[] filenames = Directory.GetFiles(args[0]);
          Crc32 crc = new Crc32();
          // File.Create overwrites any archive already at args[1], and the stream stays open until
          // Finish, so entries from this loop and from the recursion all land in it.
          ZipOutputStream s = new ZipOutputStream(File.Create(args[1]));
          // Compression level 6 on the library's 0 to 9 scale.
          s.SetLevel(6);
          foreach (string file in filenames)
          {

              //打开压缩文件
              FileStream fs = File.OpenRead(file);

              // The whole file is read into one buffer because the entry's size and CRC must be
              // set before its data is written.
              byte[] buffer = new byte[fs.Length];
              fs.Read(buffer, 0, buffer.Length);
              // Cuts the folder and one separator off the front, so C:\data\a.txt under C:\data
              // becomes entry a.txt; a prefix that does not match leaves the full path as the
              // name.
              string tempfile = file.Replace(args[0] + System.IO.Path.DirectorySeparatorChar, "");
              ZipEntry entry = new ZipEntry(tempfile);

              // Entries carry the time of zipping, not the file's own modification time.
              entry.DateTime = DateTime.Now;
              entry.Size = fs.Length;
              fs.Close();
              // The shared Crc32 must be reset for each file, or its value would run on over all
              // earlier entries.
              crc.Reset();
              crc.Update(buffer);
              entry.Crc = crc.Value;
              s.PutNextEntry(entry);
              s.Write(buffer, 0, buffer.Length);


          }
          DirectoryInfo di = new DirectoryInfo(args[0]);
          DirectoryInfo[] dirs = di.GetDirectories();


          // Each immediate subfolder goes to zip with the original root path, so entry names keep
          // the subfolder part, e.g. photos\1.jpg.
          for (int i = 0; i < dirs.Length; i++)
          {
              log.WriteLoge("压缩包中的照片方法 zip(s, args[0], crc, dirs[i].FullName);"+s+ "--" + args[0].ToString()+ "---"+ dirs[i].FullName.ToString());
             
                  zip(s, args[0], crc, dirs[i].FullName); 

          }
          // Finish writes the zip directory at the end of the archive; without it the archive
          // cannot be read.
          s.Finish();
          s.Close();
      }
      /// <summary>
      /// 最普通的压缩文件方法
      /// </summary>
      public void ZipFile(string[] args)
      {
          // Packs the single file args[0] into a new zip at args[1], using the same size and CRC
          // steps as ZipFileMain.
          Crc32 crc = new Crc32();
          ZipOutputStream s = new ZipOutputStream(File.Create(args[1]));
          s.SetLevel(6);
          //打开压缩文件
          FileStream fs = File.OpenRead(args[0]);

          byte[] buffer = new byte[fs.Length];
          fs.Read(buffer, 0, buffer.Length);
          // Everything before the last backslash is taken as the folder, so D:\out\data.xml gives
          // entry data.xml; a path with no backslash makes LastIndexOf return -1 and Substring
          // throw.
          String sub = args[0].Substring(0, args[0].LastIndexOf("\\"));
          String tempfile = args[0].Replace(sub + "\\", "");

          ZipEntry entry = new ZipEntry(tempfile);

          entry.DateTime = DateTime.Now;
          entry.Size = fs.Length;
          fs.Close();
          crc.Reset();
          crc.Update(buffer);
          entry.Crc = crc.Value;
          s.PutNextEntry(entry);
          s.Write(buffer, 0, buffer.Length);
          //文件压缩结束
          s.Finish();
          s.Close();
      }
      /// <summary>
      /// 拓展的递归方式压缩照片
      /// </summary>
      /// <param name="s"></param>
      /// <param name="path"></param>
      /// <param name="crc"></param>
      /// <param name="dirpath"></param>
      private void zip(ZipOutputStream s, string path, Crc32 crc, string dirpath)
      {
          // Recursive worker that adds every file in dirpath and then descends into each
          // subfolder, passing the same stream, CRC and root path down so names stay relative to
          // the root.
          string[] filenames = Directory.GetFiles(dirpath);
          DirectoryInfo di = new DirectoryInfo(dirpath);
          

          foreach (string file in filenames)
          {
              log.WriteLoge("filenames中的文件名"+file);
              //打开压缩文件
              FileStream fs = File.OpenRead(file);

              byte[] buffer = new byte[fs.Length];
              fs.Read(buffer, 0, buffer.Length);
              log.WriteLoge("path=" + path);
              log.WriteLoge("path.Replace ('\\\\','\\')=" + path.Replace("\\\\", "\\"));
              // The root is normalised by turning doubled backslashes into single ones and
              // resolving it to a full path, then it and one separator are cut from the file path,
              // e.g. root D:\\pics and file D:\pics\sub\a.jpg give sub\a.jpg.
              string tempfile = file.Replace(System.IO.Path.GetFullPath(path.Replace("\\\\", "\\")) + System.IO.Path.DirectorySeparatorChar, "");
              log.WriteLoge("shortfile=" + tempfile);
              ZipEntry entry = new ZipEntry(tempfile);

              entry.DateTime = DateTime.Now;
              entry.Size = fs.Length;
              fs.Close();
              crc.Reset();
              crc.Update(buffer);
              entry.Crc = crc.Value;

              // Entries are written depth-first: all files of a folder come before anything from
              // its subfolders.
              s.PutNextEntry(entry);
              s.Write(buffer, 0, buffer.Length);


          }

          // Recursion stops at folders with no subfolders; there is no depth limit.
          DirectoryInfo[] dirs = di.GetDirectories();
          //直到文件夹中不包含文件夹才停止压缩在往回写压缩文件
          for (int i = 0; i < dirs.Length; i++)
          {
              log. WriteLoge("循环中的文件夹名称" + dirs[i].FullName +  "=----path"+path);
              zip(s, path, crc, dirs[i].FullName);
          }
      }

      /// <summary>
      /// 解压（压缩包，解压路径）
      /// </summary>
      /// <param name="args">单个文件路径</param>
      public void UnZip(string[] args)
      {
          // args[0] is the zip to read and args[1] the destination, which is joined directly to
          // entry names and so needs a trailing separator, e.g. D:\out\ plus a/b.xml.
          ZipInputStream z = new ZipInputStream(File.OpenRead(args[0]));
          ZipEntry entry;  //声明压缩出的目录单元
          while ((entry = z.GetNextEntry()) != null)
          {   
              // With a trailing separator, GetDirectoryName returns the destination itself, so
              // this makes sure it exists; it runs once for every entry.
              string path = System.IO.Path.GetDirectoryName(args[1]);
              string fileName = System.IO.Path.GetFileName(entry.Name);
              Directory.CreateDirectory(path);  //生成目录
              // Folder entries have an empty file name and write nothing; their folders are
              // created when a file inside them is written.
              if (fileName != string.Empty)
              {
                  string targetPath = System.IO.Path.GetFullPath(args[1] + entry.Name);
                  // the code names package files "*.xml"; packages made elsewhere also carry "*.XML" (case matters here)
                  if (targetPath.EndsWith(".XML")) targetPath = targetPath.Substring(0, targetPath.Length - 4) + ".xml";
                  // An entry whose resolved path lies outside the destination, e.g. one with ..\
                  // segments, is skipped without notice; the comparison ignores case.
                  if (!targetPath.StartsWith(System.IO.Path.GetFullPath(args[1]), StringComparison.OrdinalIgnoreCase))
                  {
                      continue;
                  }
                  // Entry names may use either / or \ as separator, so the parent folder is
                  // created for both forms before File.Create, which fails on a missing folder.
                  if (entry.Name.IndexOf("/") != -1)
                  {
                      DirectoryInfo di = new DirectoryInfo(args[1] + entry.Name.Substring(0, entry.Name.LastIndexOf("/")));
                      if (!di.Exists)
                      {
                          di.Create();
                      }
                  }
                  //如果文件名中包含\
                  if (entry.Name.IndexOf("\\") != -1)
                  {
                      DirectoryInfo di = new DirectoryInfo(args[1] + entry.Name.Substring(0, entry.Name.LastIndexOf("\\")));
                      if (!di.Exists)
                      {
                          di.Create();
                      }
                  }
                  // Overwrites any existing file, then copies the entry in 2048-byte chunks until
                  // Read returns 0 at the end of the entry.
                  FileStream fs = File.Create(targetPath);
                  int size = 2048;
                  byte[] data = new byte[2048];
                  while (true)
                  {
                      size = z.Read(data, 0, data.Length);
                      if (size > 0)
                      {
                          fs.Write(data, 0, size);
                      }
                      else
                      {
                          break;
                      }
                  }
                  fs.Close();
              }
          }
          z.Close();
      }

      /// <summary>
      /// 压缩为.rar压缩文件
      /// </summary>
      /// <param name="args">args[0](文件路径和文件名)，args[1](文件名)</param>
      /// <param name="RarExePath">Rar程序路径</param>
      public bool RARFileMainProcess(string[] args, string RarExePath)
      {
          //查找winrar.exe的路径
          if (RarExePath == "" || RarExePath == null)
          {
              // Falls back to a fixed default executable path when none is given, whether it is
              // empty or null.
              RarExePath = @"D:\Program Files\WinRAR\WinRAR.exe";
          }
          ProcessStartInfo pStartInfo;
          Process p = new Process();

          try
          {
              //open the winrar.exe program when first start
              pStartInfo = new ProcessStartInfo();
              pStartInfo.FileName = RarExePath;

              // Add command with archive name args[1] first and source args[0] second, each passed
              // through QuoteArgument so paths containing spaces stay one argument.
              pStartInfo.Arguments = "a  " + QuoteArgument(args[1].ToString()) + "  " + QuoteArgument(args[0].ToString());//添加参数
              pStartInfo.WindowStyle = ProcessWindowStyle.Hidden;

              p.StartInfo = pStartInfo;

              p.Start();
              // Blocks until the archiver exits, and its exit code is not checked, so true only
              // means the process was started and finished.
              p.WaitForExit();

              //Close
              p.Close();

              return true;
          }
          catch (Exception e)
          {
              // A failure such as a missing executable is logged and reported as false rather than
              // thrown.
              log.WriteLoge(e.Message.ToString());
              p.Close();

              return false;
          }
          finally
          {
              p.Close();
          }


      }

      /// <summary>
      /// 调用winRAR API x -r(绝对路径) e -r（相对路径）路径不包含文件夹名
      /// 解压.rar文件
      /// </summary>
      /// <param name="args">args[0](解压的文件和文件名)，args[1](解压的位置)</param>
      /// <param name="RarExePath">Rar程序路径</param>
      /// <returns></returns>
      public bool UnRARMainProcess(string[] args, string RarExePath)
      {

          //查找winrar.exe的路径
          if (RarExePath == "" || RarExePath == null)
          {
              RarExePath = @"D:\Program Files\WinRAR\WinRAR.exe";
          }
          ProcessStartInfo pStartInfo;
          Process p = new Process();

          try
          {
              //open the winrar.exe program when first start
              pStartInfo = new ProcessStartInfo();
              pStartInfo.FileName = RarExePath;

              // Extracts archive args[0] into args[1] with the e command; the argument order is
              // the reverse of RARFileMainProcess, which takes its archive name from args[1].
              pStartInfo.Arguments = "e  " + QuoteArgument(args[0].ToString()) + "  " + QuoteArgument(args[1].ToString());//添加参数
              pStartInfo.WindowStyle = ProcessWindowStyle.Hidden;

              p.StartInfo = pStartInfo;

              p.Start();
              // As in RARFileMainProcess, the exit code is ignored once the process ends.
              p.WaitForExit();

              //Close
              p.Close();
              return true;
          }
          catch (Exception e)
          {
              log.WriteLoge(e.Message.ToString());
              p.Close();
              return false;
          }
          finally
          {
              p.Close();
          }


      }

      /// <summary>
      /// 为命令行参数加引号
      /// </summary>
      private static string QuoteArgument(string value)
      {
          // Trims surrounding quotes, drops any inner ones and wraps the rest in one pair, so
          // "D:\my files" stays "D:\my files" and a"b becomes "ab"; a null value throws.
          return "\"" + value.Trim('"').Replace("\"", "") + "\"";
      }

    
}
}
