/*
 * Lists the records of one uploaded package together with the current user's group. The foldername
 * parameter, in the "ticks/name" form the upload action stores as FilePath, is resolved under
 * DataImport and every top-level .lrm file there becomes one row of dtinfo; hasgbsf and hasglcs
 * are passed on as gbsf and glcs. Failures here only set err. The group lookup for USER_ID runs
 * afterwards regardless, and the action always forwards to "success".
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using System.Data;
using System.IO;
namespace SolraDex.GBXXGL.Web
{
    class LoadPersonAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string foldername = request.Params["foldername"] ?? "";
            string hasgbsf = request.Params["hasgbsf"] ?? "";
            string hasglcs = request.Params["hasglcs"] ?? "";
            string SourcePath = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            try
            {
                if (foldername != "")
                {
                    // Both paths are made absolute before the prefix test, so a foldername
                    // containing ".." that resolves outside DataImport is rejected with the same
                    // message as a missing folder.
                    string basePath = Path.GetFullPath(SourcePath);
                    SourcePath = Path.GetFullPath(SourcePath + foldername);
                    if (!SourcePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new Exception("没有找到压缩包");
                    }
                    DataTable dtinfo = ReadFileInfo(SourcePath);
                    form.Ctx.Put("dtinfo", dtinfo);
                    form.Ctx.Put("gbsf", hasgbsf);
                    form.Ctx.Put("glcs", hasglcs);
                }
                else
                {
                    throw new Exception("没有找到压缩包");
                }
            }
            catch (Exception er)
            {
                // Exceptions from ReadFileInfo, such as a folder that does not exist, also end
                // here, so dtinfo is then absent from the context.
                form.Ctx.Put("err", er.Message.ToString() + "没有找到压缩包");
            }
            string userCode = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string sql = "select bap_groups.groupname as cs,bap_groups.jb01_dmcod as cscode from bap_user inner join bap_groups on bap_user.groupid=bap_groups.groupid where user_id='" + userCode.Replace("'", "''") + "';";
            DataTable dt = SolraDex.GBXXGL.DataSource.ExecuteQuery(sql);
            string cs = "";
            string cscode = "";
            // cs and cscode stay "" unless the user maps to exactly one group row; zero or several
            // rows both leave them empty.
            if (dt.Rows.Count == 1)
            {
                cs = dt.Rows[0][0].ToString();
                cscode = dt.Rows[0][1].ToString();
            }
            form.Ctx.Put("cs", cs);
            form.Ctx.Put("cscode", cscode);
            string forwa = "success";
            return mapping.FindForward(forwa);
        }
        /// <summary>
        /// Builds one row per *.lrm file directly in folderPath, each read with code page 936: A00
        /// is the file's index in the GetFiles result, A0101 the first comma-separated field of the
        /// first line without double quotes, and info every line joined with '~' after each '"'
        /// becomes '^'.
        /// </summary>
        public DataTable ReadFileInfo(string folderPath)
        {

            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("A00");
            dt.Columns.Add(dc);

            dc = new DataColumn("A0101");
            dt.Columns.Add(dc);

            dc = new DataColumn("info");
            dt.Columns.Add(dc);
            DirectoryInfo folder = new DirectoryInfo(folderPath);
            FileInfo[] files = folder.GetFiles("*.lrm", SearchOption.TopDirectoryOnly);
            string allinfo = "";
            string A0000 = "";
            for (int i = 0; i < files.Length; i++)
            {
                string filepath = folderPath + "\\" + files[i].Name;
                StreamReader sr = new StreamReader(filepath, System.Text.Encoding.GetEncoding(936));
                allinfo = "";
                string firstline = "";
                string textstr = "";
                int j = 0;
                while ((textstr = sr.ReadLine()) != null)
                {
                    j++;
                    if (j == 1)
                        firstline = textstr;
                    textstr = textstr.Replace("\"", "^");
                    allinfo = (allinfo == "" ? textstr : allinfo + "~" + textstr);
                }
                sr.Close();
                // Example: lines "A1","x" and "b" give A0101 A1 and info ^A1^,^x^~^b^. An empty
                // file leaves firstline "", so A0101 is "".
                string[] list = firstline.Split(new char[] { ',' });
                A0000 = list[0].Replace("\"", "");
                DataRow row = dt.NewRow();
                row.ItemArray = new object[] { i, A0000, allinfo };
                dt.Rows.Add(row);
            }
            return dt;
        }
    }
}
