/*
 * Writes a directory tree into one zip file, adding each file's bytes and an entry for each
 * subdirectory. Entry names are made relative by removing the ServerDir prefix.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;


namespace SolraDex.BAP.Util
{
	public class ZipUtil
	{
		private static string serverDir;

		public ZipUtil()
		{

		}
		public static string ServerDir
		{
			set
			{
				serverDir =value;
				// Stored with exactly one trailing backslash, so "C:\site\\" becomes "C:\site\".
				serverDir= serverDir.TrimEnd('\\')+"\\";
			}
			get
			{
				if (serverDir==null)
					serverDir="";
				return serverDir;
			}
		}

		public static void ZipFolder(string path, string zipname) 
		{ 
			path = path.Replace('\\', Path.DirectorySeparatorChar); zipname = zipname.Replace('\\', Path.DirectorySeparatorChar);   // the platform's separator
			// A missing source directory returns before the zip file is created.
			if(!Directory.Exists(path)) 
				return; 
			// creates zip file in current directory of server 
			ZipOutputStream z = new ZipOutputStream(File.Create(zipname)); 

			//开始压缩
			ZipFolder(path,z,out z);

			// Finish/Close arc driver file 
			((ICSharpCode.SharpZipLib.Zip.Compression.Streams.DeflaterOutputStream)z).Finish(); 
			z.Close(); 
		} 

		/// <summary>
		/// 要破压缩的目录和根路径ServerDir相同 是删掉该打头的前缀(相对路径)
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private static string ShortName(string s )
		{
			// Removes every occurrence of ServerDir. For example, ServerDir "C:\site\" and
			// "C:\site\a\b.txt" give "a\b.txt". With no ServerDir, the full path is kept.
			string result= ServerDir.Length==0 ? s : s.Replace(ServerDir,"");
			return result;
		}
		private static void ZipFolder(string path,ZipOutputStream u,out ZipOutputStream zos)
		{
			DirectoryInfo di = new DirectoryInfo(path);

			DirectoryInfo[] children  = di.GetDirectories();
			FileInfo[]fis=di.GetFiles();
			//把本层的文件压缩
			for(int i=0;i<fis.Length;i++) 
			{ 
				//从流中把文件读到内存Byte[] 
				FileStream fsin = File.OpenRead(fis[i].FullName); 
				byte[] b = new byte[fsin.Length];
				fsin.Read(b,0,b.Length); 
				fsin.Close(); 
				ZipEntry oe =new ZipEntry(ShortName(fis[i].FullName)); //ZipEntry
				u.PutNextEntry(oe);//压缩流开始
				u.Write(b,0,b.Length); 
				
			} //压缩文件继续和开始时必须打开压缩流
			//递归调用自身 继续压缩目录
			for(int i=0;i<children.Length;i++) 
			{ 
			// Directory entries end in a backslash and are written before that directory's
			// contents.
			ZipEntry oe =new ZipEntry(ShortName(children[i].FullName)+"\\"); //ZipEntry
			u.PutNextEntry(oe);//压缩流开始
			ZipFolder(children[i].FullName,u,out zos);
			} 
		
			zos=u;
		}
	}
}
