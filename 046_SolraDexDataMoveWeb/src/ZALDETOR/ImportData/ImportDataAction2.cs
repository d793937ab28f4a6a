/*
 * Runs the overseas-travel (出国（境）) import. Only A01_ids, A_ids, a12_A1237 and A1201Str come from
 * the request, and every other ImportEngine argument is fixed empty. When A1201Str is present, the
 * uploaded XML file named in the session is rewritten before the engine is built. The engine's
 * properties, including a12_A1237, are then copied into the view context.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;

namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    class ImportDataAction2 : ezWeb.Controller.Action
    {
        WriteLog log = new WriteLog("干部出国（境）导入");
        /// <summary>
        /// All missing request values default to "", so the engine never receives null from these
        /// parameters.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            log.SetFileName("干部出国（境）导入");
            string datarule = "";                        //EXCEL需要处理的数据校验 //数据校验
            string A01_ids_Rule = "";//已经存在本系统且需要更新的人员
            string B01_ids_Rule = "";
            string A01_ids = request["A01_ids"] ?? "";//已经存在本系统且需要更新的人员
            string B01_ids = "";//已经存在本系统且需要更新的单位
            string D01_ids = "";//已经存在本系统且需要更新的人员
            string A_ids = request["A_ids"] ?? "";  //人员要导入的信息集
            string B_ids = "";//单位要导入的信息集
            string D_ids = "";  //人员要导入的信息集
            // The session must already hold the package folder name.
            string Forlder = System.Web.HttpContext.Current.Session["FilePathname"].ToString(); //上载的数据压缩包名字
            string ishavegk = "";//是否导入归口
            string ishaveglcs = "";//是否导入管理处室
            string ishavegbsf = "";
            string A12_A1237 = request["a12_A1237"] ?? "";
            string A1201Str = request["A1201Str"] ?? "";//出国信息串
            log.WriteLoge("update a00s:" + A01_ids);
            log.WriteLoge("A_ids:" + A_ids);
            Forlder = Forlder.Replace("/", "\\");
            string Filepath = ezWeb.Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            if (Forlder != null && Forlder != "")
            {
                Filepath = Filepath + Forlder;
            }
            // The package file is rewritten only when A1201Str is non-empty, and it must happen
            // before ImportEngine is constructed.
            if (A1201Str != "")
            {
                reBuildXmlFile(A1201Str, Filepath);
            }
            // Here D01_ids fills the third argument and datarule the fourth, and A12_A1237 is
            // added as the last argument.
            ImportEngine importengin = new ImportEngine(A01_ids, B01_ids, D01_ids, datarule, A01_ids_Rule, B01_ids_Rule, A_ids, B_ids, D_ids, "", Filepath, int.Parse("1011"), 1, ishavegk, ishaveglcs, ishavegbsf, log, A12_A1237);

            ((IContext)form.Ctx).Put("Index", importengin.Index.ToString());
            ((IContext)form.Ctx).Put("AlertMessage", importengin.AlertMessage.ToString());
            ((IContext)form.Ctx).Put("FLAGSuccess", importengin.FLAGSuccess.ToString());
            ((IContext)form.Ctx).Put("FLAGEnd", importengin.FLAGEnd.ToString());
            ((IContext)form.Ctx).Put("OrganForPerson", importengin.OrganForPerson.ToString());
            ((IContext)form.Ctx).Put("D_ids", null);
            ((IContext)form.Ctx).Put("D01_ids", null);
            ((IContext)form.Ctx).Put("D01_ids_Rule", null);

            ((IContext)form.Ctx).Put("A_ids", importengin.A_ids.ToString());
            ((IContext)form.Ctx).Put("A01_ids", importengin.A01_ids.ToString());
            ((IContext)form.Ctx).Put("A01_ids_Rule", importengin.A01_ids_Rule.ToString());
            ((IContext)form.Ctx).Put("B_ids", importengin.B_ids.ToString());
            ((IContext)form.Ctx).Put("B01_ids", importengin.B01_ids.ToString());
            ((IContext)form.Ctx).Put("B01_ids_Rule", importengin.B01_ids_Rule.ToString());
            ((IContext)form.Ctx).Put("havegk", importengin.Havegk.ToString());
            ((IContext)form.Ctx).Put("haveglcs", importengin.Haveglcs.ToString());
            ((IContext)form.Ctx).Put("havegbsf", importengin.Havegbsf.ToString());

            ((IContext)form.Ctx).Put("logFileName", importengin.Log.FFileName);
            ((IContext)form.Ctx).Put("a12_A1237", importengin.A12_A1237);
            ((IContext)form.Ctx).Put("ForlderPath", importengin.ForlderPath.ToString());
            return mapping.FindForward("success");
        }
        private void reBuildXmlFile(string s, string path)
        {
            DataSet ds = new DataSet();
            // The file to rewrite is named by the session value FileName inside the package
            // folder, and that value must be set.
            string fileAdress = path + "\\" + HttpContext.Current.Session["FileName"].ToString();
            ds.ReadXml(fileAdress, XmlReadMode.Auto);
            DataTable dt = ds.Tables[0];
            // Entries are separated by '#', and each reads "a00=oldA1201=BJXA1201=newA1201"; the
            // first two parts choose rows through a Select filter.
            string[] A1201Strs = s.Split('#');
            for (int i = 0; i < A1201Strs.Length; i++)
            {
                string temStr = A1201Strs[i].ToString();
                string temStrf = "a00='" + temStr.Split('=')[0].ToString() + "' and a1201 ='" + temStr.Split('=')[1].ToString() + "'";
                DataRow[] rows = dt.Select(temStrf);
                if (rows.Length > 0)
                {
                    for (int j = 0; j < rows.Length; j++)
                    {
                        // Every matching row gets part 3 as its new a1201 and part 2 as BJXA1201,
                        // so "P1=X=Y=Z" changes rows with a00 'P1' and a1201 'X'.
                        rows[j]["a1201"] = temStr.Split('=')[3].ToString();
                        rows[j]["BJXA1201"] = temStr.Split('=')[2].ToString();
                    }
                    dt.AcceptChanges();
                }
            }
            // Only this first table is written back, with its schema, over the same file.
            dt.WriteXml(fileAdress, XmlWriteMode.WriteSchema);
        }
    }
}
