/*
 * Rewrites every file directly under Path, replacing each occurrence of one A00 code with another,
 * so that an import package refers to the new person code. Path must be set before ImportA002A00
 * is called, and each step is reported through WriteLog.
 */
using System;
using System.IO;
using System.Text;
using System.Data.SqlClient;

namespace SolraDex.DataMove.Data
{
   public class UpdateA00Data
    {
       string A00 = "", importA00 = "";
       private string path = string.Empty;

       public string Path
       {
           get { return path; }
           set { path = value; }
       }
       /// <summary>
       /// 将路径下各文件中的importA00替换为A00
       /// </summary>
       /// <param name="A00">新的A00</param>
       /// <param name="importA00">要替换的A00</param>
       /// <param name="log">日志</param>
       /// <returns></returns>
       public bool ImportA002A00(string A00, string importA00,WriteLog log)
       {
           log.WriteLoge("开始有条件人员导入，替换" + importA00 + "为"+A00+"开始！");
           // A missing directory is logged and reported as false before any file is touched.
           if (!Directory.Exists(path))
           {
               log.WriteLoge("路径错误："+path );
               return false;
           }
           else
           {
               log.WriteLoge("路径正确:" + path);
           }
           string[] thefile = Directory.GetFiles(path);

           try
           {
               //遍历文件
               foreach (string NextFile in thefile)
               {
                   string FileName = NextFile.ToString();
                   log.WriteLoge("开始修改文件:" + FileName);
                   // Clearing the attributes removes read-only and similar flags, which would
                   // otherwise make the rewrite fail.
                   File.SetAttributes(FileName, FileAttributes.Normal);
                   string str1 = File.ReadAllText(FileName, Encoding.UTF8);
                   // Replace changes every matching substring anywhere in the text, not just whole
                   // codes. An exception stops the loop and returns false, and files already
                   // rewritten stay changed.
                   File.WriteAllText(FileName, str1.Replace(importA00, A00));
                   log.WriteLoge("完成:" + FileName);
               }
           }
           catch (Exception ex)
           {
               log.WriteLoge("修改文件失败:" + ex.Message);
               return false;
           }
           log.WriteLoge("本批修改完成！");
           return true;
       }

       
    }
}
