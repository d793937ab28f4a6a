/*
 * Pairs the comma-separated request values a00 and importa00 by index and hands each pair to
 * ImportA002A00 along with the unpacked upload folder. It then records every pair in
 * A01_ImportRelation, with the current time, in one SQL batch.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMove.Data;
using SolraDex.GBXXGL.Data.DataMoveObbevik;
using SolraDex.GBXXGL.Web;
using System.Data.SqlClient;
namespace SolraDex.GBDataMove.Web.ImportData
{
    class UpdateA00 : ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request,
                                               HttpResponse response,
                                               ActionForm form,
                                               ActionMapping mapping)
        {
            // Convert.ToString turns a missing session value into an empty string, and then the
            // DataImport root itself is used.
            string FilePath = Convert.ToString(HttpContext.Current.Session["FilePathname"]);
            // Slashes become backslashes, so a value like 123/data joins the path as 123\data.
            FilePath = FilePath.Replace("/", @"\");
            string filePath = ezWeb.Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            if (FilePath != null && FilePath != "")
            {
                filePath += FilePath;
            }
            string A00Str = request["a00"]??"";
            string importA00Str = request["importa00"]??"";
            string[]  A00arr= null;
            string[] importA00Arr= null;
            // importa00 must have at least as many entries as a00, or the indexing below throws.
            if (A00Str.Length != 0)
            {
                A00Str.Substring(0,A00Str.Length-1);
                importA00Str.Substring(0, importA00Str.Length - 1);
                A00arr = A00Str.Split(',');
                importA00Arr = importA00Str.Split(',');
            }
               
            WriteLog log = new WriteLog();
            UpdateA00Data Data = new UpdateA00Data();
            string sql = "";
            Data.Path = filePath;
            if (A00arr!= null)
            {
                // The bound Length - 1 skips the last element: "7,9," splits into 7, 9 and an
                // empty string, so exactly the pairs 7 and 9 are processed.
                for (int i = 0; i < A00arr.Length - 1; i++)
                {
                    Data.ImportA002A00(A00arr[i], importA00Arr[i], log);
                    // Single quotes are doubled so each ID stays inside its SQL string literal.
                    sql += "INSERT [dbo].[A01_ImportRelation] ([ID], [A00], [ImportA00], [Date] ) VALUES (NEWID(),'" + A00arr[i].Replace("'", "''") + "' ,'" + importA00Arr[i].Replace("'", "''") + "' ,GETDATE() ) ; ";
                }          
                SolraDex.DataMove.Data.DataSource.ExecuteNonQuery(sql);
            }

            return mapping.FindForward("success");

        }
    }
}
