/*
 * Loads a report's data-definition XML file from the application's modules\report\doc folder and
 * passes one of its tables to the view. The file name comes from the "filename" request value, and
 * the table name from "fileDataSource". If the file is missing, an empty file is created. For flag
 * "query", only rows whose flagView is "0" are kept; for "view", only rows whose flagView is "1".
 * An empty file, a missing table or any other flag gives an empty table, which is stored as
 * "jsdata" before the "success" forward is returned.
 */
using System;
using System.Linq;
using System.Web;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;

namespace SolraDex.XTDZ.Web.OutputDZ
{
    public class GetOutPutSQLDefinition:SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(HttpRequest request,HttpResponse response, ActionForm form, ActionMapping mapping)
        {
           string  _fileName1;
           string fileDataSource;
           string flag;
           _fileName1=request["filename"].ToString().Trim();
           fileDataSource = request["fileDataSource"].ToString();
           flag = request["flag"].ToString();
           string physicalFildPath = SolraDex.ezWeb.Constant.AppPath;
           physicalFildPath = physicalFildPath + "modules\\report\\doc\\" + _fileName1 + ".data.definition.xml";
           // The built path must pass IsUnderFolder against the doc folder before any file access;
           // otherwise ArgumentException is thrown.
           if (!SaveOutPutSQLDefinition.IsUnderFolder(physicalFildPath, SolraDex.ezWeb.Constant.AppPath + "modules\\report\\doc\\"))
               throw new ArgumentException("filename");
           System.Data.DataSet _ds = new System.Data.DataSet();
           System.Data.DataTable dt = new System.Data.DataTable();
           if (!System.IO.File.Exists(physicalFildPath))
           {
               //xml文件创建
               FileUtil.WriteFile(physicalFildPath, "", true);
           }
            else if (System.IO.File.ReadAllText(physicalFildPath) != "")
            {
                _ds.ReadXml(physicalFildPath);
                
                if (_ds.Tables.Contains(fileDataSource) && flag.ToLower() =="query")
                {
                    dt = _ds.Tables[fileDataSource];
                    // Clone copies only the columns, so ImportRow fills a new table and the loaded
                    // one is left unchanged.
                    System.Data.DataTable dtNew = dt.Clone();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // The value is compared as text, so a null flagView (which becomes "")
                        // matches neither filter.
                        if (dt.Rows[i]["flagView"].ToString() == "0")
                        {
                            dtNew.ImportRow(dt.Rows[i]);
                        }
                    }
                    dt = dtNew;
                }
                else if (_ds.Tables.Contains(fileDataSource) && flag.ToLower() == "view")
                {
                    dt = _ds.Tables[fileDataSource];
                  System.Data.DataTable dtNew = dt.Clone();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows[i]["flagView"].ToString()=="1")
                        {
                            dtNew.ImportRow(dt.Rows[i]);
                        }
                    }
                    dt = dtNew;
                }
            }
            form.Ctx.Put("jsdata", dt);
            return mapping.FindForward("success");
        }
    }
}
