/*
 * Stores the raw body of a request as a CellFile record and mirrors it to a .cll file. The row is
 * keyed by uid, tid, Gid and Yid. Any existing row with the same key is deleted before the new one
 * is inserted, so each key keeps a single record. The same bytes are then written to
 * modules\report\doc under a name built from the key and yidType, but only when the body is
 * non-empty and the path stays inside that folder.
 */
using System;
using System.IO;
using System.Linq;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;
using System.Data;
using SolraDex.ezWeb.Template;
using NVelocity;
using SolraDex.Report.Data;
using SolraDex.ezWeb.Action;
using System.Web;

namespace SolraDex.Report.Web
{
    class UpCellFileAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // uid, tid and Gid are required: a missing one throws, and a tid or Gid that is not an
            // integer throws from int.Parse.
            string _uid =request["uid"].ToString();
            int _tid = int.Parse(request["tid"].ToString());
            int _gid = int.Parse(request["Gid"].ToString());
            // Yid defaults to "05" and yidType to "Y" when not given.
            string _yid = "05";
            if (request["yid"] != null)
                _yid = request["yid"].ToString();
            string yidType = "Y";
            if (request["yidType"] != null)
                yidType = request["yidType"].ToString();
            SqlConnection objConnection = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
            // The select and the delete share tj. tid and Gid are already parsed integers, while
            // uid and yid go in as parameters.
            String tj = "uid = @uid and tid=" + _tid + "and Gid=" + _gid + "and Yid =@yid";
            SqlDataAdapter da = new SqlDataAdapter("select * from CellFile where " + tj, objConnection);
            da.SelectCommand.Parameters.AddWithValue("@uid", _uid);
            da.SelectCommand.Parameters.AddWithValue("@yid", _yid);
            DataSet ds = new DataSet();
            da.Fill(ds, "File");

            // Reads the whole request body; these bytes are what gets stored, not a form field.
            byte[] buffer = request.BinaryRead(request.TotalBytes); //将上传的二进制数据取出来

            String strSql = "";
            if (ds.Tables["File"].Rows.Count > 0)
            {
                strSql = "delete from CellFile where " + tj;

                SqlCommand command = new SqlCommand(strSql, objConnection);
                command.Parameters.AddWithValue("@uid", _uid);
                command.Parameters.AddWithValue("@yid", _yid);
                command.Connection.Open();
                command.ExecuteNonQuery();
                command.Connection.Close();
            }
            // The insert is positional: values go in the order uid, Gid, tid, data, Yid, matching
            // CellFile's column order.
            strSql = "insert into CellFile" + " values(@uid," + _gid + "," + _tid + ",@imgdata ,@yid)";
            SqlCommand cmd = new SqlCommand(strSql, objConnection);
            SqlParameter para = new SqlParameter("@imgdata", SqlDbType.Image);
            para.Value = buffer;
            cmd.Parameters.Add(para);
            cmd.Parameters.AddWithValue("@uid", _uid);
            cmd.Parameters.AddWithValue("@yid", _yid);
            cmd.Connection.Open();
            cmd.ExecuteNonQuery();
            cmd.Connection.Close();

            String docFolder = Constant.AppPath+"modules\\report\\doc\\";
            // The key parts are joined without separators. For example, uid "u1", tid 3, Gid 7,
            // Yid "05" and yidType "Y" give u13705Y.cll.
            String path = docFolder + _uid + _tid + _gid + _yid + yidType + ".cll";
            // An empty body still gets a database row but no file.
            if (buffer.Length != 0 && IsUnderFolder(docFolder, path))
            {
                if (File.Exists(path))
                    File.Delete(path);
                FileStream fs = new FileStream(path, FileMode.Create);
                fs.Write(buffer, 0, buffer.Length);
                fs.Close();
            }
            return mapping.FindForward("succe");
        }

        /// <summary>
        /// Resolves both paths to full form and tests the prefix, ignoring case. ".." segments are
        /// resolved before the test, and the appended separator keeps a sibling folder such as doc2
        /// from matching doc.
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
