/*
 * Lists the files extracted by FileUpload, located through the session value "unZipFilePath". Each
 * xml name becomes "name:description" using tableDsc from s_InfsetDefine, and other files become
 * "". If the lookup throws, that xml file is read as a DataSet, and its first row's first two
 * columns supply the counts for a "message". The array is stored under "fileName".
 */
using System;
using System.Data;
using System.Web;
using System.Xml;
using SolraDex.BAP.Util;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.DataMove.Web.ImportTable
{
    class GetFileName:Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Requires FileUpload to have set the session value first; otherwise ToString on the
            // missing entry throws.
            string strFlbwh = System.Web.HttpContext.Current.Session["unZipFilePath"].ToString();
            string[] filenames = FileUtil.GetAllFile(strFlbwh);
            int j = 0, k=0;
            for (int i = 0; i < filenames.Length; i++)
            {
                // Matches any name ending in "xml", with or without a dot.
                if (filenames[i].ToLower().EndsWith("xml"))
                {
                    int m = filenames[i].LastIndexOf(System.IO.Path.DirectorySeparatorChar)+1, n=filenames[i].Length-4;
                    // The full path is kept for the fallback read in the catch.
                    string filename = filenames[i];
                    filenames[i] = filenames[i].Substring(m, n - m);
                    try
                    {
                        // Any exception, from the query or from calling ToString on its result,
                        // falls to the catch.
                        filenames[i] = filenames[i] + ":" + DataSource.ExecuteScalar("SELECT top 1 tableDsc FROM dbo.s_InfsetDefine WHERE tblcod = '" + filenames[i].Replace("'", "''") + "'").ToString();
                    }
                    catch (Exception ex)
                    {
                        DataSet xmldataset = new DataSet();
                        XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                        using (XmlReader reader = XmlReader.Create(filename, settings))
                        {
                            xmldataset.ReadXml(reader);
                        }
                        DataTable dt = xmldataset.Tables[0];
                        if (dt.Rows.Count > 0)
                        {
                            // Convert.ToInt16 throws above 32767, and that exception is not
                            // caught. The message is overwritten by each later xml file that
                            // reaches this path.
                            j = Convert.ToInt16(dt.Rows[0][0].ToString());
                            k = Convert.ToInt16(dt.Rows[0][1].ToString());
                            string message = "当前导入数据的人员有" + j + "人。导入的培训数据有" + k + "条。";
                            form.Ctx.Put("message", message);
                        }
                   }
                }
                else
                {
                    // Non-xml entries are blanked rather than removed, so the array keeps its
                    // length.
                    filenames[i]="";
                }
                
            }
            form.Ctx.Put("fileName", filenames);
            return mapping.FindForward("success");
        }
    }
}
