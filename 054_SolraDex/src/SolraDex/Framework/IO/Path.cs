/*
 * Resolves file-system locations for the running code. The first four methods map virtual paths of
 * the current web request to physical ones through the server. The properties read locations from
 * the process, the application domain and Windows Forms. The Combine overloads fold left over
 * System.IO.Path.Combine, and ChangeFileName builds on the FileBase helpers.
 */
using System;
using System.Web;
using System.Windows.Forms;

namespace SolraDex.Framework.IO
{
    public static class Path
    {
        public static string GetPathOfCurrentFile()
        {
            // Needs a live request, because HttpContext.Current is null outside one; "./" maps
            // relative to the directory of the current request path.
            return HttpContext.Current.Server.MapPath("./");
        }

        public static string GetPathOfRoot()
        {
            return HttpContext.Current.Server.MapPath("/");
        }

        public static string GetPathOfApplication()
        {
            return HttpContext.Current.Server.MapPath("~/");
        }

        public static string GetLastLevelPath()
        {
            return HttpContext.Current.Server.MapPath("../");
        }

        public static string CurrentDirectory
        {
            get { return Environment.CurrentDirectory; }
        }

        public static string BaseDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static string ApplicationBase
        {
            get { return AppDomain.CurrentDomain.SetupInformation.ApplicationBase; }
        }

        public static string StartupPath
        {
            get { return Application.StartupPath; }
        }

        public static string ExecutablePath
        {
            get { return Application.ExecutablePath; }
        }

        public static string CurrentProcessFileName
        {
            get { return System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName; }
        }

        public static string Combine(string path1, string path2)
        {
            return System.IO.Path.Combine(path1, path2);
        }

        public static string Combine(string path1, string path2, string path3)
        {
            // Example: Combine("a", "b", "c") becomes Combine("a\b", "c") and yields "a\b\c" on
            // Windows; a rooted later part discards everything before it.
            return Combine(Combine(path1, path2), path3);
        }

        public static string Combine(string path1, string path2, string path3, string path4)
        {
            return Combine(Combine(path1, path2, path3), path4);
        }

        public static string ChangeExtension(string path, string extension)
        {
            return System.IO.Path.ChangeExtension(path, extension);
        }

        public static string ChangeFileName(string path, string fileName)
        {
            string baseFilename = FileBase.GetFileNameWithoutExtension(path);
            string baseExtension = FileBase.GetFileExtension(path);
            string baseDirectoryName = FileBase.GetDirectoryByFullName(path);

            // Keeps the directory and the extension of path and puts fileName in place of the base
            // name, so fileName should carry no extension of its own.
            return Combine(baseDirectoryName, fileName + baseExtension);
        }
    }
}
