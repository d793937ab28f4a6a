/*
 * Exports the stored description documents of the comma-separated template ids in "Tid". Each
 * matching Stat_RptTemplateDsc_Files row is written as a .doc into a folder unique to the request.
 * One match returns that file's web path; several are zipped and the zip's path is returned; none
 * returns "No".
 */
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using System.Web;
using SolraDex.BAP.Util;
using System.IO;
using System.Data;
using System.Collections;

namespace SolraDex.Stat.Web.DingZhi
{
    public class OutPutDescAction : Action
    {
        public OutPutDescAction()
        {
            
        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strTid=request["Tid"]??"";
            string idWhere="";
            string[] str=strTid.Split(',');
            string tid="";
            string repath="";       
            // The GUID makes the folder and zip names unique per request, so concurrent exports do
            // not mix files.
            string idTemp=System.Guid.NewGuid().ToString();
            for (int j = 0; j < str.Length; j++)
            {
                if (str [j]!= "")
                {
                    // Each non-empty id is quoted and followed by a comma; "a,b," becomes
                    // "'a','b'," before the trailing comma is trimmed.
                    idWhere = idWhere + "'" + str[j].Replace("'", "''") + "',";
                }
            }
            idWhere=  idWhere.Substring(0, idWhere.Length - 1);
            ArrayList al=new ArrayList();
            ArrayList al1=new ArrayList();
            int n = 255;
            var contents=new byte[n];
            string sql="select * from Stat_RptTemplateDsc_Files where fileId in ("+ idWhere +")";
            DataTable dt=DataSource.ExecuteQuery(sql);
            string path=Constant.AppPath+"modules\\stat\\doc\\dsczip";
            if (!Directory.Exists(path))
            {
                SolraDex.BAP.Util.FileUtil.CreateDirectory(path);
            }        
            string path2 = Constant.AppPath + "modules\\stat\\doc\\dsczip\\" + idTemp + "DscZip";
            if (!Directory.Exists(path2))
            {
                SolraDex.BAP.Util.FileUtil.CreateDirectory(path2);
            }
            string fileName = "";
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    fileName = dr["fileName"]+"";
                    contents=(byte[])dr["fileDocData"] ;
                    // Files are named after the fileName column, so two rows with the same name
                    // write to one file.
                    tid = Constant.AppPath + "modules\\stat\\doc\\dsczip\\" + idTemp + "DscZip\\" + fileName  + ".doc";
                    FileStream fsdoc = File.Create(tid);
                    fsdoc.Write(contents, 0, contents.Length);
                    fsdoc.Close();
                }
                if (dt.Rows.Count == 1)//当选择的只有一个时则不需要生成压缩文件
                {
                    repath = "/modules/stat/doc/dsczip/" + idTemp + "DscZip/" + fileName + ".doc";
                    form.Ctx.Put("repath", repath);
                }
                else
                {
                    string path1=Constant.AppPath + "modules\\stat\\doc\\dsczip\\" + idTemp + "DscZip.zip";
                    // ServerDir is set before ZipFolder is called, on every request.
                    ZipUtil.ServerDir = Constant.AppPath + "modules\\stat\\doc\\dsczip\\" + idTemp + "DscZip\\";
                    ZipUtil.ZipFolder(Constant.AppPath + "modules\\stat\\doc\\dsczip\\" + idTemp + "DscZip", path1);
                    repath = "/modules/stat/doc/dsczip/" + idTemp + "DscZip.zip"; ;
                    form.Ctx.Put("repath", repath);
                }
            }
            else
            {
                form.Ctx.Put("repath", "No");
               
            }
            return mapping.FindForward("success");
        }
    }
}
