// FileSearch: the folder walker FileBase calls (InitFileInfoList before each query, then
// GetFilesByDictionary / GetDirectoriesByDictionary / GetFileInfoAtCurrentDirectory). The queries fill
// one shared list that InitFileInfoList empties. Sub-folders are listed deepest first, so
// FileBase.DeleteDirectory can remove them in order.
using System.Collections.Generic;
using System.IO;

namespace SolraDex.Framework.IO
{
    public static class FileSearch
    {
        private static List<string> fileInfoList = new List<string>();

        public static void InitFileInfoList()
        {
            fileInfoList = new List<string>();
        }

        /// <summary>Every file under path, at any depth.</summary>
        public static List<string> GetFilesByDictionary(string path)
        {
            fileInfoList.AddRange(Directory.GetFiles(path, "*", SearchOption.AllDirectories));
            return fileInfoList;
        }

        /// <summary>Every folder under path, at any depth, each after its own sub-folders.</summary>
        public static List<string> GetDirectoriesByDictionary(string path)
        {
            foreach (string dir in Directory.GetDirectories(path))
            {
                GetDirectoriesByDictionary(dir);
                fileInfoList.Add(dir);
            }
            return fileInfoList;
        }

        /// <summary>The files and folders directly in path.</summary>
        public static List<string> GetFileInfoAtCurrentDirectory(string path)
        {
            fileInfoList.AddRange(Directory.GetFileSystemEntries(path));
            return fileInfoList;
        }
    }
}
