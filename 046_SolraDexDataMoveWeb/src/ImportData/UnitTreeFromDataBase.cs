/*
 * Serves one level of the unit tree for the matching page. It reads B01_Agent.xml from the upload
 * folder when the file is present. For a given parentid, it then builds B01 entries for the rows
 * returned by B01.GetB01sByParent, each with a "1" or "0" child flag, and puts them under Units.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using System.Data;
using SolraDex.DataMove.Data;
using System.IO;
namespace SolraDex.DataMove.Web.ImportData
{
    public class UnitTreeFromDataBase : SolraDex.ezWeb.Controller.Action
    {

         public override ActionForward Execute(HttpRequest request, HttpResponse response,
             ActionForm form, ActionMapping mapping)
        {
            DataSet ds = new DataSet();
            string foldername = WebCommon.GetContextValue(form, request, "foldername");
            string path = SolraDex.ezWeb.Constant.AppPath + @"modules\datamove\ZipFolder\DataImport\";
            if (foldername != null && foldername != "")
            {
                string baseFolder = path;
                path += foldername + "\\B01_Agent.xml";
                if (File.Exists(path) && IsUnderFolder(baseFolder, path))
                {
                    ds.ReadXml(path, XmlReadMode.Auto);
                }
            }
            
            string parentid = request["parentid"] ?? "";
            // Node ids carry a "Local_" prefix that is removed before the lookup, and an empty id
            // or the all-zero root GUID leaves Units unset.
            parentid = parentid.Replace("Local_", "");
            if (parentid == "" || parentid == "00000000-0000-0000-0000-000000000000" || parentid==null)
            {
            }
            else
            {
                DataRow[] rows = B01.GetB01sByParent(parentid).Select("");
                IList units = new ArrayList();
                for (int i = 0; i < rows.Length; i++)
                {
                    B01 b = new B01();

                    // One extra GetB01sByParent call per child decides HasChild: "1" if it returns
                    // any rows, and "0" otherwise.
                    if (B01.GetB01sByParent(rows[i]["b00"].ToString()).Rows.Count > 0)
                    {
                        b.HasChild = "1";
                    }
                    else
                    {
                        b.HasChild = "0";
                    }
                    b.Dmcod = rows[i]["b00"].ToString();
                    b.Dmcpt = rows[i]["B0101"].ToString();
                    b.ParentID = rows[i]["dmparentcod"].ToString();
                    // DmLevCod is left empty for these entries, and ParentID comes from the
                    // dmparentcod column.
                    b.DmLevCod = "";
                    units.Add(b);

                }
                form.Ctx.Put("Units", units);
            }
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Returns true only when the resolved path is inside the DataImport folder, and false on
        /// any path error.
        /// </summary>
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
