/*
 * Links imported person ids to existing ones. The action reads paired comma-separated lists a00
 * and importa00 from the request and calls ImportA002A00 for each pair with the session's upload
 * folder as Path. It then inserts one A01_ImportRelation row per pair, all in a single batch.
 */
using System;
using System.IO;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;

using SolraDex.DataMove.Web;
using ICSharpCode.SharpZipLib.Zip;
using NVelocity;
using System.Data.SqlClient;

namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    class UpdateA00 : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            //*********************更新A00***********************////
            string path = Convert.ToString(System.Web.HttpContext.Current.Session["FilePathname"]);
            path = path.Replace("/", "\\");
            string de_path = SolraDex.ezWeb.Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            // Convert.ToString never returns null here, so only the empty check matters; with no
            // session value, Path is the bare DataImport folder.
            if (path != null && path != "")
            {
                de_path += path;
            }
            string strid = request["a00"] ?? "";
            string importa00=request["importa00"]??"";
            string[] str_array= null;
            string[] importStr_array = null;
            if (strid.Length != 0)
            {
                 str_array = strid.Split(',');
                 // importa00 must have at least as many entries as a00, since both arrays are read
                 // with the same index.
                 importStr_array = importa00.Split(',');
                
            }

            WriteLog log = new WriteLog();
            UpdateA00Data upData = new UpdateA00Data();


            
            string strId = "";
            upData.Path = de_path;
            if (str_array != null)
            {
                // The loop stops before the last element, so lists are expected to end with a
                // comma: "x,y," splits into ["x","y",""] and only x and y are processed.
                for (int a = 0; a < str_array.Length - 1; a++)
                {
                    upData.ImportA002A00(str_array[a], importStr_array[a], log);
                    // Quotes in both ids are doubled, and each pair adds one INSERT statement to
                    // the batch sent below.
                    strId += "INSERT [dbo].[A01_ImportRelation] ([ID], [A00], [ImportA00], [Date] ) VALUES (NEWID(),'" + str_array[a].Replace("'", "''") + "' ,'" + importStr_array[a].Replace("'", "''") + "' ,GETDATE() ) ; ";


                }
                DataSource.ExecuteNonQuery(strId);
            }




            //*********************更新A00***********************////
            return mapping.FindForward("success");
        }
    }
}
