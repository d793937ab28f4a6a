/*
 * Saves the column definition for one data source into a report's definition XML file. Execute
 * builds modules\report\doc\<filename>.data.definition.xml, rejects paths that resolve outside
 * that folder, and loads any existing non-empty file into a DataSet. The JSON in jsdata is turned
 * into a table by S_GetOutPutSQLInfo, any table already named filedatasource is removed, and the
 * new one is added. The whole DataSet is then written back, so other data sources in the file are
 * kept.
 */
using System;
using System.Collections.Generic;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Controller;
using System.IO;
using SolraDex.BAP.Util;
using System.Data;
using SolraDex.XTDZ.Data.OutPutDZ;



namespace SolraDex.XTDZ.Web.OutputDZ
{
    public class SaveOutPutSQLDefinition : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string filename = request["filename"].ToString().Trim();
            string filedatasource = request["filedatasource"].ToString();
            string jsdata = request["jsdata"].ToString().Trim();
            string filepath = SolraDex.ezWeb.Constant.AppPath;
            filepath = filepath + "modules\\report\\doc\\" + filename + ".data.definition.xml";
            if (!IsUnderFolder(filepath, SolraDex.ezWeb.Constant.AppPath + "modules\\report\\doc\\"))
                throw new ArgumentException("filename");
            DataSet ds = new DataSet();

            // A missing file is created empty, and a blank file is not read, since ReadXml fails
            // on empty input.
            if (!File.Exists(filepath))
            {
                FileUtil.WriteFile(filepath, "", true);
                DataTable dtsql = new DataTable();
                
            }
            else if (File.ReadAllText(filepath).Trim().Length > 0)
            {
                ds.ReadXml(filepath);
            }
            S_GetOutPutSQLInfo soutput = new S_GetOutPutSQLInfo();
            DataTable dt = soutput.JsonSerlizeMethon(jsdata, filedatasource);
            if (ds.Tables.Count > 0 && ds.Tables.Contains(filedatasource))
            {
                ds.Tables.Remove(filedatasource);
            }
            ds.Tables.Add(dt);
            ds.WriteXml(filepath);
            return mapping.FindForward("success");
        }

        internal static bool IsUnderFolder(string path, string folder)
        {
            string baseDir = Path.GetFullPath(folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }
    }
}
