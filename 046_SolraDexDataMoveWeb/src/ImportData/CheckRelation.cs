/*
 * Checks whether ParentItem already lies anywhere below LocalItem in the hierarchy stored in an
 * agent XML file under the import folder. Execute reads the request values and picks the code
 * column and file by relation type. It keeps the file path inside the import root, then walks
 * LocalItem's children and, through checkparent, all deeper descendants. The two instance fields
 * carry the chosen column into checkparent, so Execute must set them before the walk. The outcome
 * goes into the form context under "error".
 */
using System;
using System.Data;
using System.IO;

using SolraDex.DataMove.Data;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using System.Web;
using System.Data.SqlClient;



using ICSharpCode.SharpZipLib;

using ICSharpCode.SharpZipLib.Zip;


namespace SolraDex.DataMove.Web.ImportData
{
    class CheckRelation : Action
    {
        /// <summary>
        /// Execute overwrites this column and AgentName on every request: "U" picks 单位ID with
        /// B01_Agent.xml, and any other value, null included, picks D00 with D01_Agent.xml.
        /// </summary>
        string codename = "单位ID";
        string AgentName = "B01_Agent.xml";

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string relationType = WebCommon.GetContextValue(form, request, "relationType");
            // Example: "new_ab12" is upper-cased to "NEW_AB12" and becomes "AB12". ParentItem's
            // Replace is case-sensitive and removes every "Local_", not only a leading one.
            string LocalItem = WebCommon.GetContextValue(form, request, "LocalItem").ToUpper().Replace("NEW_", "");
            string ParentItem = WebCommon.GetContextValue(form, request, "ParentItem").Replace("Local_", "");
            string foldername = WebCommon.GetContextValue(form, request, "foldername");

            if ((relationType == "U"))
            {
                codename = "单位ID";
                AgentName = "B01_Agent.xml";
            }
            else
            {
                codename = "D00";
                AgentName = "D01_Agent.xml";
            }
            string importRoot = ezWeb.Constant.AppPath + "modules\\datamove\\ZipFolder\\DataImport\\";
            string path = importRoot;
            if (foldername != null && foldername != "")
            {
                path += foldername;
            }
            string agentFile = path + "\\" + AgentName;
            // Both paths are resolved first, so a foldername such as "..\\x" that leaves the
            // import root throws instead of reading another file.
            if (!IsInsideFolder(importRoot, agentFile))
            {
                throw new ArgumentException("foldername");
            }
            bool flagResult = true;
            DataSet xmldte;
            xmldte = new DataSet();
            xmldte.ReadXml(agentFile, XmlReadMode.ReadSchema);
            // Rows whose dmparentcod equals LocalItem are its direct children. Doubling single
            // quotes keeps the value one literal inside the filter expression.
            DataRow[] tempdt = xmldte.Tables[0].Select("dmparentcod='" + LocalItem.ToString().Replace("'", "''") + "'");
            if (tempdt.Length > 0)
            {
                for (int i = 0; i < tempdt.Length; i++)
                {
                    if (tempdt[i][codename].ToString().ToUpper().Trim() == ParentItem.ToUpper().Trim())
                    {
                        flagResult = false;
                        break;
                    }
                    checkparent(xmldte.Tables[0], tempdt[i][codename].ToString().ToUpper(), ParentItem.ToUpper().Trim(), ref flagResult);
                    if (!flagResult)
                    {
                        break;
                    }
                }
            }
            // True means no descendant matched, which includes a LocalItem with no children. False
            // means some descendant's code equals ParentItem.
            form.Ctx.Put("error", flagResult);
            return mapping.FindForward("success");
        }

        private static bool IsInsideFolder(string baseDir, string candidate)
        {
            // The trailing separator stops a sibling folder such as "DataImportOld" from passing
            // the prefix test.
            string root = Path.GetFullPath(baseDir).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(candidate);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Depth-first search below parentid. The shared ref flag lets every level break its loop
        /// once a deeper call has found ParentItem.
        /// </summary>
        private void checkparent(DataTable dt, string parentid, string ParentItem, ref bool flagResult)
        {
            DataRow[] tempdt = dt.Select("dmparentcod='" + parentid.Replace("'", "''") + "'");
            if (tempdt.Length > 0)
            {
                for (int i = 0; i < tempdt.Length; i++)
                {
                    if (tempdt[i][codename].ToString().ToUpper().Trim() == ParentItem.ToUpper().Trim())
                    {
                        flagResult = false;
                        break;
                    }
                    checkparent(dt, tempdt[i][codename].ToString(), ParentItem, ref flagResult);
                    if (!flagResult)
                    {
                        break;
                    }
                }
            }
        }
    }
}
