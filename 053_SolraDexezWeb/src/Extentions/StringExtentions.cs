// StringExtentions.GetExtension: called by HttpResponseExtentions.WriteFile
// (file.FullName.GetExtension()): the file name's extension without its dot, the form SetContentType's
// table uses ("doc", "xlsx"); "" when there is none.
using System.IO;

namespace SolraDex.ezWeb.Extentions
{
    public static class StringExtentions
    {
        public static string GetExtension(this string path)
        {
            return Path.GetExtension(path).TrimStart('.');
        }
    }
}
