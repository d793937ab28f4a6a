/*
 * Serves one level of the imported organisation tree: it loads D01_Agent.xml from the chosen
 * upload folder and, for a given parentid, hands the view the rows whose dmparentcod equals it.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using System.Data;
using SolraDex.DataMove.Data;
using System.IO;
using SolraDex.GBXXGL.Data;
namespace SolraDex.DataMove.Web.ImportData
{
    public class OrganTreeFromXML : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            DataSet ds = new DataSet();
            string foldername = WebCommon.GetContextValue(form, request, "foldername");
            string path = SolraDex.ezWeb.Constant.AppPath + @"modules\datamove\ZipFolder\DataImport\";
            if (foldername != null&&foldername!="")
            {
                string baseFolder = path;
                path += foldername + @"\D01_Agent.xml";
                // The file is read only when it exists and resolves inside the DataImport folder;
                // otherwise ds has no tables.
                if (File.Exists(path) && IsUnderFolder(baseFolder, path))
                {
                    ds.ReadXml(path, XmlReadMode.Auto); 
                }
            }
            string parentid = request["parentid"] ?? "";
            // Node ids from the page carry a "New_" prefix, which is removed so the value matches
            // dmparentcod.
            parentid = parentid.Replace("New_", "");
            // An empty parentid or the all-zero root GUID leaves Organs unset.
            if (parentid == "" || parentid == "00000000-0000-0000-0000-000000000000" || parentid==null)
            {
            }
            else
            {

                // Organs is also left unset when no table was loaded.
                if (ds.Tables.Count > 0)
                    form.Ctx.Put("Organs", ds.Tables[0].Select("dmparentcod='" + parentid + "'"));
            }
            return mapping.FindForward("success");
        }
        private static bool IsUnderFolder(string baseFolder, string filePath)
        {
            try
            {
                string root = Path.GetFullPath(baseFolder);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    root += Path.DirectorySeparatorChar;
                return Path.GetFullPath(filePath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
