/*
 * Wraps SharpZipLib to write zip archives from one file, a list of files or a whole folder tree,
 * and to extract archives either keeping their folder layout or flattening every entry into one
 * folder. The compression level and optional password are fixed per instance by the constructors;
 * the level applies to archives the instance writes, and the password to archives it writes or
 * reads. An empty password means no password is set. For folder compression, CompressDirectory
 * stores the prefix to strip from entry names in an instance field that the recursive
 * CompressByDirectory reads, so one instance should not compress two folders at the same time.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using ICSharpCode.SharpZipLib.GZip;


namespace SolraDex.Framework.IO
{
   public class FileCompress
    {
        /// <summary>
        /// 压缩级别(0-9)  0不压缩  9最好压缩
        /// </summary>
       private int compressLevel=9;
        /// <summary>
        /// 文件密码
        /// </summary>
       private string password = "";
        /// <summary>
        /// 压缩文件夹时的源目录(不创建源目录时使用)
        /// </summary>
       private string _compressDirectorySourceFolder = string.Empty;

       /// <summary>
       /// Keeps the defaults of level 9 and no password.
       /// </summary>
       public FileCompress()
       {
          
       }

       public FileCompress(int compressLevel)
       {
           this.compressLevel = compressLevel;
       }

       public FileCompress(string password)
       {
           this.password = password;
       }

       public FileCompress(int compressLevel,string password)
       {
           this.compressLevel = compressLevel;
           this.password = password;
       }


       /// <summary>
       ///  压缩单个文件
       /// </summary>
       /// <param name="sourcePath">源文件路径</param>
       /// <param name="destinationPath">压缩后文件路径</param>
       public void Compress(string sourcePath, string destinationPath)
       {
           #region 创建压缩文件
           // The check runs before the output is created, so a missing source leaves no empty
           // archive behind.
           if (!File.Exists(sourcePath))
           {
               throw new Exception("源文件路径不存在！");
           }
           using (ZipOutputStream s = new ZipOutputStream(File.Create(destinationPath)))
           {
               s.SetLevel(compressLevel);    // 设置压缩级别
               if (password != string.Empty)
               {
                   s.Password = password;    //设定是否有Password
               }
               byte[] buffer = new byte[4096]; //缓冲区大小

               // The entry gets only the file name, so the archive holds no folder path; its
               // timestamp is the time of compression, not the file's own.
               ZipEntry entry = new ZipEntry(System.IO.Path.GetFileName(sourcePath));//获得文件详细信息
               entry.DateTime = System.DateTime.Now;
               s.PutNextEntry(entry);
               using (FileStream fs = File.OpenRead(sourcePath))
               {

                   int sourceBytes = 0;
                   // Copies 4096 bytes at a time until Read returns 0; the final zero-length Write
                   // adds nothing.
                   do
                   {
                       sourceBytes = fs.Read(buffer, 0, buffer.Length); // 读取缓冲区的大小  
                       s.Write(buffer, 0, sourceBytes); // 写入缓冲区的大小  
                   } while (sourceBytes > 0);
               }
               // Finish writes the zip central directory, which readers need to list the entries.
               s.Finish();
               s.Close();
           }
           #endregion
       }

       /// <summary>
       /// 批量压缩文件
       /// </summary>
       /// <param name="sourcePaths">源文件路径集合</param>
       /// <param name="destinationPath">压缩后文件路径</param>
       public void Compress(List<string> sourcePaths, string destinationPath)
       {
           using (ZipOutputStream s = new ZipOutputStream(File.Create(destinationPath)))
           {
               s.SetLevel(compressLevel);    // 设置压缩级别
               if (password !=string.Empty)
               {
                   s.Password = password;    //设定是否有Password
               }
               byte[] buffer = new byte[4096]; //缓冲区大小
               foreach (string sourcePath in sourcePaths)
               {

                   // Entries are named by file name only, so two sources with the same name in
                   // different folders produce two entries with the same name.
                   ZipEntry entry = new ZipEntry(System.IO.Path.GetFileName(sourcePath));//获得文件详细信息
                   entry.DateTime = System.DateTime.Now;
                   s.PutNextEntry(entry);
                   // A path that does not exist makes File.OpenRead throw here, after that entry's
                   // header has already been written; the using block then closes the partly
                   // written archive.
                   using (FileStream fs = File.OpenRead(sourcePath))
                   {
                       if (!File.Exists(sourcePath))
                       {
                           throw new Exception("源文件路径不存在！");
                       }
                       int sourceBytes = 0;
                       do
                       {
                           sourceBytes = fs.Read(buffer, 0, buffer.Length); // 读取缓冲区的大小  
                           s.Write(buffer, 0, sourceBytes); // 写入缓冲区的大小  
                       } while (sourceBytes > 0);
                   }
               }
               s.Finish();
               s.Close();
           }
       }


       /// <summary> 
       /// 压缩文件夹
       /// </summary> 
       ///<param name="sourceDirectory">被压缩的文件夹</param> 
       /// <param name="destinationPath">压缩后文件</param>
       ///<param  name="createSourceDirectory">目标文件夹和文件是否创建被压缩文件夹主目录,true为创建(即压缩后的文件内部还有层被压缩文件夹)</param> 

       public void CompressDirectory(string sourceDirectory, string destinationPath, bool createSourceDirectory)
       {
           //通过目录最后面是否有\判断用户是否输入了目录最后的\，若没有则加上
           //Path.DirectorySeparatorChar 返回的是平台特定的目录分割符即：windows 中是“\” 在 Unix 中是“/”
           if (sourceDirectory[sourceDirectory.Length-1] != System.IO.Path.DirectorySeparatorChar)
           {
               sourceDirectory += System.IO.Path.DirectorySeparatorChar;
           }

           ZipOutputStream s = new ZipOutputStream(File.Create(destinationPath));
           s.SetLevel(compressLevel);    // 设置压缩级别
           if (password !=string.Empty)
           {
               s.Password = password;    //设定是否有Password
           }
           if(!createSourceDirectory)
           {
               _compressDirectorySourceFolder = sourceDirectory;
           }
           else
           {
               _compressDirectorySourceFolder = string.Empty;
           }
           // The third argument is the source without its trailing separator, so its last
           // backslash sits just before the folder's own name.
           CompressByDirectory(sourceDirectory, s, sourceDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar));
           s.Finish();
           s.Close();
       }
       /// <summary>
       /// 压缩文件夹
       /// </summary> 
       ///<param name="sourceDirectory">被压缩的文件夹</param> 
       /// <param name="destinationPath">目标文件夹和文件</param> ///目标文件夹和文件是否创建被压缩文件夹主目录为不创建
       public void CompressDirectory(string sourceDirectory, string destinationPath)
       {
           CompressDirectory(sourceDirectory, destinationPath, false);
       }
       /// <summary> 
       /// 递归压缩源目录及子目录
       /// </summary> 
       /// <param name="sourceDirectory">源目录路径</param> 
       /// <param name="s">一个 Zip 格式的输出流</param> 
       /// <param name="destinationPath">压缩后文件路径,用于截取文件在压缩文件中的相对路径</param> 
       private void CompressByDirectory(string sourceDirectory, ZipOutputStream s, string destinationPath)
       {
           // Each level appends the separator, recurses into subfolders and adds every file as an
           // entry; empty folders get no entry.
           if (sourceDirectory[sourceDirectory.Length-1] != System.IO.Path.DirectorySeparatorChar)
           {
               sourceDirectory += System.IO.Path.DirectorySeparatorChar;
           }
           string[] sourceFiles = Directory.GetFileSystemEntries(sourceDirectory);
           foreach (string sourceFile in sourceFiles)
           {
               //Directory.Exists(目录名) 判断指定目录是否存在
               if (Directory.Exists(sourceFile))
               {
                   CompressByDirectory(sourceFile, s, destinationPath);
               }
               else
               {
                   // The whole file is read into one buffer sized to its length, so memory use
                   // grows with the largest file.
                   FileStream ss = File.OpenRead(sourceFile);
                   byte[] buffer = new byte[ss.Length];
                   ss.Read(buffer, 0, buffer.Length);
                   string tempFile = string.Empty;
                   // Take the source C:\data\photos as an example. With the field set to
                   // C:\data\photos\, the file C:\data\photos\a\b.jpg becomes a\b.jpg. With the
                   // field empty, the text after the last backslash of C:\data\photos starts at
                   // photos, giving photos\a\b.jpg.
                   if (_compressDirectorySourceFolder!=string.Empty)
                   {
                       //不创建原始目录时,将原始目录名从文件路径中移除
                       tempFile = sourceFile.Replace(_compressDirectorySourceFolder, "");
                   }
                   else
                   {
                       //通过截取方式获得文件在压缩文件中的相对路径
                       tempFile = sourceFile.Substring(destinationPath.LastIndexOf('\\') + 1);
                   }

                   ZipEntry entry = new ZipEntry(tempFile);
                   entry.DateTime = System.DateTime.Now;
                   // Size is set before PutNextEntry so that the entry header carries the file
                   // length.
                   entry.Size = ss.Length;
                   ss.Close();
                   s.PutNextEntry(entry);
                   s.Write(buffer, 0, buffer.Length);
               }
           }

       }

       /// <summary>
       /// 解压目录下所有文件(包括子目录文件)
       /// </summary>
       /// <param name="sourceFile">压缩文件路径</param>
       /// <param name="destinationDirectory">要解压到哪个目录</param>
       public string DeCompressDirectory(string sourceFile, string destinationDirectory)
       {
           // Returns the name of the last file found at the archive root, a single space if there
           // is none, or error: followed by the message, since every exception is caught below.
           string first = " ";

           try
           {
               ZipInputStream s = new ZipInputStream(File.OpenRead(sourceFile.Trim()));
               if (password != string.Empty)
               {
                   s.Password = password;    //设定是否有Password
               }
               ZipEntry theEntry;
               string path = destinationDirectory;
               string fName = " ";
               while ((theEntry = s.GetNextEntry()) != null)
               {
                   // fName is the entry's first folder including its backslash, such as a\ for
                   // a\b\c.txt. For a one-level folder such as a it stays a, which the
                   // directoryName == fName check further down relies on.
                   fName = System.IO.Path.GetDirectoryName(theEntry.Name);
                   if (fName.IndexOf("\\") >= 0)
                   {
                       fName = fName.Substring(0, fName.IndexOf("\\") + 1);
                   }
                   string directoryName = System.IO.Path.GetDirectoryName(theEntry.Name);//和解压的目录直接子目录的话，此变量为空串
                   string fileName = System.IO.Path.GetFileName(theEntry.Name);//提取文件名
                   // An entry inside a folder gets path rebuilt under destinationDirectory, and
                   // the folder is created if needed. A folder that resolves outside
                   // destinationDirectory, for example through ..\.., causes the entry to be
                   // skipped.
                   if (directoryName != string.Empty)
                   {
                       //生成位置的目录(在之前的存放位置加载目录directoryName) 
                       path = destinationDirectory + "\\" + directoryName;
                       if (!IsWithinDirectory(destinationDirectory, path))
                       {
                           continue;
                       }
                       if (!Directory.Exists(path))
                       {
                           Directory.CreateDirectory(path);
                       }
                   }
                   else if (directoryName == string.Empty && fileName != "")//存放在根目录下的文件
                   {
                       path = destinationDirectory;
                       first = fileName;
                   }
                   else if (directoryName != string.Empty && fileName != "")//存放在子目录下的文件
                   {                
                       if (directoryName.IndexOf("\\") > 0)
                       {
                           path = destinationDirectory + "\\" + directoryName;
                       }
                   }
                   // For a one-level folder such as a, this sets path to destinationDirectory\a,
                   // the same value assigned above.
                   if (directoryName == fName)
                   {
                       path = destinationDirectory + "\\" + fName;
                   }
                   //生成文件
                   if (fileName != String.Empty)
                   {
                       string filePath = path + "\\" + fileName;
                       // The full file path is checked again before creation; File.Create
                       // overwrites any existing file at that path.
                       if (!IsWithinDirectory(destinationDirectory, filePath))
                       {
                           continue;
                       }
                       FileStream streamWriter = File.Create(filePath);
                       int size = 2048;
                       byte[] data = new byte[2048];
                       while (true)
                       {
                           // ZipInputStream.Read returns the decompressed bytes of the current
                           // entry only and 0 at its end, so this loop copies exactly one entry.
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
               return first;
           }
           catch (Exception ex)
           {
               return "error:" + ex.Message;
           }
       }

       /// <summary>
       /// 判断路径是否位于指定目录之内
       /// </summary>
       private static bool IsWithinDirectory(string baseDirectory, string targetPath)
       {
           // A trailing backslash on both paths stops a sibling with a longer name from matching.
           // For example, base C:\out gives C:\out\, and C:\out2\x gives C:\out2\x\, which does
           // not start with it. GetFullPath resolves .. segments first, and the comparison ignores
           // case.
           string basePath = System.IO.Path.GetFullPath(baseDirectory + "\\");
           string fullPath = System.IO.Path.GetFullPath(targetPath + "\\");
           return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
       }

       /// <summary>
       /// 解压单个文件
       /// </summary>
       /// <param name="sourcePath">源文件路径</param>
       /// <param name="destinationDirectory">要解压到哪个目录</param>
       public void DeCompress(string sourcePath, string destinationDirectory)
       {
           // Extracts every entry straight into destinationDirectory by file name alone, dropping
           // folder structure. Entries with the same name overwrite each other in archive order,
           // and folder entries, whose file name is empty, write nothing.
           if (!File.Exists(sourcePath))
           {
               throw new Exception("源文件路径不存在！");
           }

           using (ZipInputStream s = new ZipInputStream(File.OpenRead(sourcePath)))
           {
               ZipEntry theEntry = null;
               // The password is set before the first entry is read.
               if (password != string.Empty)
               {
                   s.Password = password;    //设定是否有Password
               }
               while ((theEntry = s.GetNextEntry()) != null)
               {
                   string fileName = System.IO.Path.GetFileName(theEntry.Name);//提取文件名
                   // Creates the destination on first use if it is missing; the check repeats for
                   // each entry.
                   if (!Directory.Exists(destinationDirectory))
                   {
                       Directory.CreateDirectory(destinationDirectory);
                   }
                   if (fileName != string.Empty)
                   {
                       using (FileStream streamWriter = File.Create(destinationDirectory + @"\" + fileName))
                       {
                           int size = 0;
                           byte[] data = new byte[2048];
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
                       }
                   }
               }
           }
       }

    }
}
