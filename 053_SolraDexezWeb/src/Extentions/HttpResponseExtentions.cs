/*
 * Response helpers. They send a file as a download with a content type picked from its extension,
 * write an object as JSON, and set a content type from a short extension table.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;

namespace SolraDex.ezWeb.Extentions
{
    public static class HttpResponseExtentions
    {
        public static void WriteFile(this HttpResponse response, FileInfo file, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = file.Name;
            }
            // The name is URL-encoded as UTF-8 so non-ASCII names fit in the header. An empty name
            // falls back to the file's own name.
            response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}", 
                HttpUtility.UrlEncode(fileName, Encoding.UTF8)));
            response.SetContentType(file.FullName.GetExtension());
            response.TransmitFile(file.FullName);
        }

        public static void WriteObjectByJsonFormat(this HttpResponse response, object o, bool endResponse)
        {
            string s = o.ToJson();
            response.Write(s);
            if (endResponse)
            {
                // Ending the response stops any further output for this request.
                response.End();
            }
        }

        public static void SetContentType(this HttpResponse response, string extensionName)
        {
            if (string.IsNullOrEmpty(extensionName))
            {
                return;
            }
            // The table is rebuilt on each call. Keys have no leading dot, so "jpg" matches but
            // ".jpg" gets the octet-stream default, as does any unlisted extension; case is
            // ignored.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("bmp", "image/bmp");
            dict.Add("gif", "image/gif");
            dict.Add("jpg", "image/jpeg");
            dict.Add("jpeg", "image/jpeg");
            dict.Add("doc", "application/msword");
            dict.Add("docx",
                "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
            dict.Add("xls", "application/vnd.ms-excel");
            dict.Add("xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");

            string contentType = "application/octet-stream";
            extensionName = extensionName.ToLower();
            if (dict.ContainsKey(extensionName))
            {
                contentType = dict[extensionName];
            }
            response.ContentType = contentType;
        }
    }
}
