// Stand-in for WinRAR.exe as its only caller (015 CompressData) runs it: the two command lines it runs,
//   a <switches> "<archive>" "<folder>\*.xml"   add the matching files, without their folder (-ep/-ep1)
//   x <switches> "<archive>" "<folder>"         extract every entry into the folder, overwriting (-o+)
// Switches (-inul -IBCK -y -o+ -ep -ep1) are accepted and ignored. Exit codes are the ones the caller maps
// (AppVariable.RARError): 0 done, 2 fatal (unreadable archive), 6 file open error, 7 bad command line.
// The archive is ZIP, written by System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace WinRAR
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            List<string> names = new List<string>();
            foreach (string a in args)
                if (!a.StartsWith("-")) names.Add(Path.DirectorySeparatorChar == '/' ? a.Replace('\\', '/') : a);
            if (names.Count != 3 || (names[0] != "a" && names[0] != "x")) return 7;
            try
            {
                if (names[0] == "a") Add(names[1], names[2]);
                else Extract(names[1], names[2]);
                return 0;
            }
            catch (InvalidDataException) { return 2; }
            catch (IOException) { return 6; }
            catch (UnauthorizedAccessException) { return 6; }
        }

        static void Add(string archive, string filePattern)
        {
            string folder = Path.GetDirectoryName(filePattern), pattern = Path.GetFileName(filePattern);
            bool update = File.Exists(archive);
            using (ZipArchive zip = ZipFile.Open(archive, update ? ZipArchiveMode.Update : ZipArchiveMode.Create))
                foreach (string file in Directory.GetFiles(folder, pattern))
                {
                    ZipArchiveEntry old = update ? zip.GetEntry(Path.GetFileName(file)) : null;
                    if (old != null) old.Delete();
                    zip.CreateEntryFromFile(file, Path.GetFileName(file));
                }
        }

        static void Extract(string archive, string folder)
        {
            string root = Path.GetFullPath(folder);
            using (ZipArchive zip = ZipFile.OpenRead(archive))
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    string target = Path.GetFullPath(Path.Combine(root, e.FullName.Replace('\\', '/')));
                    if (!target.StartsWith(root, StringComparison.Ordinal)) continue;
                    if (e.FullName.EndsWith("/")) { Directory.CreateDirectory(target); continue; }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    e.ExtractToFile(target, true);
                }
        }
    }
}
