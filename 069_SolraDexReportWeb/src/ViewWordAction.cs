/*
 * Fetches a stored document by file name from s_System_Files and writes it to modules\report\doc
 * as <filename>.doc for display. ObjectID and filename are also copied into public static fields.
 * The view gets the file name with its extension under "fileName".
 */
using System;
using System.IO;
using System.Linq;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;
using System.Data;
using SolraDex.ezWeb.Action;
using System.Web;
namespace SolraDex.Report.Web
{
    public class ViewWordAction : SolraDex.ezWeb.Controller.Action
    {
        public  static String _objectId;
        public static String fname;
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // ObjectID is taken from the query string only, while filename may come from any
            // request collection; either one missing throws.
            String _objectId = request.QueryString["ObjectID"].ToString();
            String fname = request["filename"].ToString();
            ViewWordAction._objectId = _objectId; //供GetXmlAction读取
            ViewWordAction.fname = fname;
            SqlConnection objConnection = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            // The name is matched with LIKE, so % or _ in filename act as wildcards, and the first
            // matching row is used.
            SqlDataAdapter da = new SqlDataAdapter("select FileData from s_System_Files where FileName like @fname", objConnection);
            da.SelectCommand.Parameters.AddWithValue("@fname", fname);
            DataSet ds = new DataSet();
            da.Fill(ds, "temdata");
            DataTable tt = new DataTable();
            tt = ds.Tables["temdata"];
            string docFolder = Constant.AppPath + "modules\\report\\doc\\";
            string paths = docFolder + fname + ".doc";
            // Throws when no row matches.
            byte[] buffer = (byte[])tt.Rows[0][0];
            if (buffer.Length != 0 && IsUnderFolder(docFolder, paths))
            {
                if (File.Exists(paths))
                    File.Delete(paths);
                FileStream fs = new FileStream(paths, FileMode.Create);
                fs.Write(buffer, 0, buffer.Length);
                fs.Close();
            }
            object temfile = fname + ".doc";
            form.Ctx.Put("fileName", temfile);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Resolves both paths fully, adds a trailing separator to the root and compares by
        /// case-insensitive prefix, so only files inside the doc folder are written.
        /// </summary>
        private static bool IsUnderFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

    }
}
