/*
 * Checks file extensions against a pipe-separated allow-list. The list comes from the EXTNAMES
 * entry of Constant.s_ConstantHashtable when that entry is present, and otherwise from a built-in
 * default. UploadFileCheck inspects every file in a posted collection. ZipFileCheck walks a folder
 * tree depth-first and deletes the folder when any file in it fails. The overloads that take no
 * list fall back to extName, and matching ignores case and compares whole entries only.
 */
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
        // The hashtable is read on every access, so a new EXTNAMES value applies from the next
        // check onward.
        return !Constant.s_ConstantHashtable.ContainsKey("EXTNAMES") ? ".doc|.docx|.xls|.xlsx|.ppt|.pptx|.pdf|.txt|.mpp|.vsd|.zip|.rar|.jpg|.png|.jpeg|.gif|.rmb|.rmbx|.lrm|.lrmx|.xml" : Constant.s_ConstantHashtable["EXTNAMES"].ToString();
      }
    }

    public static bool UploadFileCheck(HttpFileCollection files)
    {
      return FileUploadTerminator.UploadFileCheck(files, FileUploadTerminator.extName);
    }

    public static bool UploadFileCheck(HttpFileCollection files, string LegalExts)
    {
      bool allLegal = true;
      string extension = "";
      // An empty collection passes, because the loop never runs and allLegal stays true.
      if (files.Count > 0)
      {
        for (int index = 0; index < files.Count; ++index)
        {
          extension = System.IO.Path.GetExtension(files[index].FileName);
          // Both sides are wrapped in pipes so that only whole entries match. For "a.doc" the
          // search is for "|.doc|" inside "|.doc|.docx|...|", and ".do" would not match. A file
          // name with no extension always fails.
          if (extension.Length == 0 || ("|" + LegalExts.ToLower() + "|").IndexOf("|" + extension.ToLower() + "|") < 0)
          {
            allLegal = false;
            break;
          }
        }
      }
      return allLegal;
    }

    public static bool ZipFileCheck(string folderPath)
    {
      return FileUploadTerminator.ZipFileCheck(folderPath, FileUploadTerminator.extName);
    }

    public static bool ZipFileCheck(string folderPath, string LegalExts)
    {
      bool allLegal = true;
      string extension = "";
      foreach (string file in System.IO.Directory.GetFiles(folderPath))
      {
        extension = System.IO.Path.GetExtension(file);
        if (extension.Length == 0 || ("|" + LegalExts.ToLower() + "|").IndexOf("|" + extension.ToLower() + "|") < 0)
        {
          allLegal = false;
          break;
        }
      }
      if (allLegal)
      {
        foreach (string directory in System.IO.Directory.GetDirectories(folderPath))
        {
          // Subfolders are checked only after every file at this level has passed, and the first
          // failing subfolder stops the loop.
          allLegal = FileUploadTerminator.ZipFileCheck(directory, LegalExts);
          if (!allLegal)
            break;
        }
      }
      // On failure this folder and everything under it is deleted. The deletion repeats at each
      // level on the way back up the recursion, so the whole tree from the starting folder is
      // removed.
      if (!allLegal)
        System.IO.Directory.Delete(folderPath, true);
      return allLegal;
    }
  }
}
