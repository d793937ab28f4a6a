/*
 * Loads the saved column definition for one data source of a report file and splits it for the
 * page. Execute builds the path modules\report\doc\<filename>.data.definition.xml under the
 * application path, rejects paths that resolve outside that folder, and reads the table named by
 * filedatasource. Rows whose flagview is "1" go to viewjsdata and all others go to jsdata. When
 * the file is missing, an empty one is written and both tables come from S_GetOutPutSQLInfo
 * instead.
 */
using System;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using System.IO;
using SolraDex.XTDZ.Data.OutPutDZ;

namespace SolraDex.XTDZ.Web.Condition
{
    public class TemplateTypeListAction : SolraDex.ezWeb.Controller.Action
    {
        public TemplateTypeListAction()
            : base()
        {

        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string filename = request["filename"].ToString().Trim();
            string filedatasource = request["filedatasource"].ToString();
            string filepath = SolraDex.ezWeb.Constant.AppPath;
            filepath = filepath + "modules\\report\\doc\\" + filename + ".data.definition.xml";
            // GetFullPath resolves segments such as "..", so a filename like "..\x" lands in
            // modules\report and is rejected before any file is touched.
            if (!IsUnderFolder(filepath, SolraDex.ezWeb.Constant.AppPath + "modules\\report\\doc\\"))
                throw new ArgumentException("filename");


            DataSet ds = new DataSet();
            DataTable dt = new DataTable();

            DataTable viewdt = new DataTable();
            DataTable handledt = new DataTable();

            if (!File.Exists(filepath))
            {
                ds.WriteXml(filepath);

                viewdt = new S_GetOutPutSQLInfo().newDataTable(filedatasource);
                handledt = new S_GetOutPutSQLInfo().newDataTable(filedatasource);
            }
            else
            {
                // An empty file, or one without the requested table, leaves both tables empty with
                // no columns.
                if (File.ReadAllText(filepath) != "")
                {
                    ds.ReadXml(filepath);
                    if (ds.Tables.Contains(filedatasource))
                    {
                        dt = ds.Tables[filedatasource];

                        // Clone copies only the schema, so ImportRow can add the split rows to
                        // tables with matching columns.
                        viewdt = dt.Clone();
                        handledt = dt.Clone();

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (dt.Rows[i]["flagview"].ToString() == "1")
                            {
                                viewdt.ImportRow(dt.Rows[i]);
                            }
                            else
                            {
                                handledt.ImportRow(dt.Rows[i]);
                            }
                        }
                    }
                }
            }

            form.Ctx.Put("viewjsdata", viewdt);
            form.Ctx.Put("jsdata", handledt);
            form.Ctx.Put("dataSource", new DataSource());
            form.Ctx.Put("filename", filename.Replace("\\", "\\\\"));
            form.Ctx.Put("filedatasource", filedatasource);
            form.Ctx.Put("request", request);
            return mapping.FindForward("success");

        }

        private static bool IsUnderFolder(string path, string folder)
        {
            // The trailing separator keeps a sibling folder such as "docs" from passing a prefix
            // test against "doc".
            string baseDir = Path.GetFullPath(folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        public string GetCodeIDByCodeValue(string codevalue)
        {
            string sql = "select top 1 codeid from BAP_CT_QUERY_TEMPLATE_TYPE where   codevalue='" + (codevalue ?? "").Replace("'", "''") + "'";
            // Quotes are doubled for the SQL literal; when no row matches, the null scalar plus ""
            // yields an empty string.
            string resultstr = DataSource.ExecuteScalar(sql) + "";
            return resultstr;
        }
    }
}
