using SolraDex.ezWeb;
using System;
using System.Web;

namespace SolraDex.GBXXGL.Web.AttackTerminator
{
  public static class FileUploadTerminator
  {
    public static string extName
    {
      get
      {
        return !Constant.s_ConstantHashtable.ContainsKey("EXTNAMES") ? ".doc|.docx|.xls|.xlsx|.ppt|.pptx|.pdf|.txt|.mpp|.vsd|.zip|.rar|.jpg|.png|.jpeg|.gif|.rmb|.rmbx|.lrm|.lrmx|.xml" : Constant.s_ConstantHashtable["EXTNAMES"].ToString();
      }
    }

    public static bool UploadFileCheck(HttpFileCollection files)
    {
      return FileUploadTerminator.UploadFileCheck(files, FileUploadTerminator.extName);
    }

    public static bool UploadFileCheck(HttpFileCollection files, string LegalExts)
    {
      bool flag = true;
      string extension = "";
      if (files.Count > 0)
      {
        for (int index = 0; index < files.Count; ++index)
        {
          extension = System.IO.Path.GetExtension(files[index].FileName);
          if (extension.Length == 0 || ("|" + LegalExts.ToLower() + "|").IndexOf("|" + extension.ToLower() + "|") < 0)
          {
            flag = false;
            break;
          }
        }
      }
      return flag;
    }

    public static bool ZipFileCheck(string folderPath)
    {
      return FileUploadTerminator.ZipFileCheck(folderPath, FileUploadTerminator.extName);
    }

    public static bool ZipFileCheck(string folderPath, string LegalExts)
    {
      bool flag1 = true;
      string extension = "";
      string path = folderPath;
      foreach (string file in System.IO.Directory.GetFiles(path))
      {
        extension = System.IO.Path.GetExtension(file);
        if (extension.Length == 0 || ("|" + LegalExts.ToLower() + "|").IndexOf("|" + extension.ToLower() + "|") < 0)
        {
          flag1 = false;
          break;
        }
      }
      if (flag1)
      {
        foreach (string directory in System.IO.Directory.GetDirectories(folderPath))
        {
          flag1 = FileUploadTerminator.ZipFileCheck(directory, LegalExts);
          if (!flag1)
            break;
        }
      }
      if (!flag1)
        System.IO.Directory.Delete(folderPath, true);
      return flag1;
    }
  }
}
