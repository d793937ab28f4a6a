/*
 * For each comma-separated person id, writes the text returned by A17_Jianli_GWY as ID.txt. It
 * also copies the person's photo, named by a01.bjxa0106 under ZHAOPIAN_PATH, as ID.jpg into a new
 * guid-named temp folder. The folder is then zipped and the zip is streamed straight to the
 * response.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Report.Data;
using System.IO;
using System.Configuration;
using SolraDex.BAP.Util;



namespace SolraDex.Report.Web
{
    class OutPutJianLiToTxt : Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // An empty id_person still yields one empty key, so one query runs with '' and a file
            // named ".txt" is written.
            string ids = request["id_person"] ?? "";
            string filesguid = Guid.NewGuid().ToString() ?? "";
            string[] keys = ids.Split(',');
            if (!Directory.Exists(Constant.AppPath + "modules\\report\\doc\\temp\\" + filesguid))
            {
                Directory.CreateDirectory(Constant.AppPath + "modules\\report\\doc\\temp\\" + filesguid);
            }
            for (int i = 0; i < keys.Length; i++)
            {
                //调用存储过程
                string Sql = "Select dbo.A17_Jianli_GWY('" + keys[i].Replace("'", "''") + "')";
                string strresult = "" + DataSource.ExecuteScalar(Sql);
                //生成txt
                String txtFilePath = Constant.AppPath + "modules\\report\\doc\\temp\\" + filesguid + "\\" + Path.GetFileName(keys[i]).ToUpper() + ".txt";
                // File.Create makes an empty file first; WriteAllText then replaces its content.
                FileStream fileStream3 = File.Create(txtFilePath);
                fileStream3.Close();
                if (File.Exists(txtFilePath))
                {
                    File.WriteAllText(txtFilePath, strresult);
                }
                Sql = "Select bjxa0106 from a01 where a00='" + keys[i].Replace("'", "''") + "'";
                strresult = "" + DataSource.ExecuteScalar(Sql);
                // Photos that do not exist are skipped. A repeated id makes File.Copy throw
                // because the .jpg already exists.
                string strfrom = Constant.AppPath + ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"] + "\\" + strresult;
                txtFilePath = Constant.AppPath + "modules\\report\\doc\\temp\\" + filesguid + "\\" + Path.GetFileName(keys[i]).ToUpper() + ".jpg";
                if (File.Exists(strfrom))
                {
                    File.Copy(strfrom, txtFilePath);
                }
            }
            string outputFile = Constant.AppPath + "modules\\report\\doc\\temp\\" + filesguid + ".zip";

            // Any zip error is swallowed, and the response step runs regardless.
            try
            {
                string serverDirectory = Constant.AppPath + "modules\\report\\doc\\temp\\" + filesguid + "\\";
                string sourceFolder = serverDirectory.Substring(0, (serverDirectory.Length - 1));
                ZipUtil.ServerDir = serverDirectory;
                ZipUtil.ZipFolder(sourceFolder, outputFile);
            }
            catch
            {

            }

            // The zip bytes are the whole response; Response.End stops the request, so the forward
            // below is normally not reached.
            response.Buffer = true;
            response.Clear();
            response.WriteFile(outputFile);
            response.Flush();
            response.End();
            return mapping.FindForward("success");

        }


    }
}
