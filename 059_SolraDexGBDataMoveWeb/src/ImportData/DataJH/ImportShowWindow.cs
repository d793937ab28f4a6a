/*
 * Runs a further import transaction from request parameters named like the form.Ctx keys that
 * ImportDataActionJH and this action set. It rebuilds an ImportObject with the carried Index and
 * batch size and lets ImportNewEngine update it. It then puts the new state back into form.Ctx
 * under the same names, so the cycle can repeat.
 */
using System;
using System.IO;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.DataMove.Data;
namespace SolraDex.GBDataMove.Web.ImportData.DataJH
{
    class ImportShowWindow : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Convert.ToInt16 turns a missing Index into 0 and throws on non-numeric text.
            Int16 index = Convert.ToInt16(request["Index"]);
            string AlertMessage = request["AlertMessage"];
            string A_ids = request["A_ids"];
            string A01_ids = request["A01_ids"];
            string A01_ids_Rule = request["A01_ids_Rule"];
            string ForlderPath = request["ForlderPath"];
            // A missing ForlderPath is not checked. Any other value must resolve inside the import
            // root, or the request ends with HTTP 400.
            if (ForlderPath != null && !IsInImportFolder(ForlderPath))
            {
                throw new HttpException(400, "导入路径无效");
            }
            string havegk = request["havegk"];
            string haveglcs = request["haveglcs"];
            string havegbsf = request["havegbsf"];
            string logFileName = request["logFileName"];
            string percount = request["PerTranCount"];
            //切换数据库
            WriteLog log = new WriteLog(logFileName, "开始另一次事务转换");
            ImportObject javacol = new ImportObject();
            javacol.A01_ids = A01_ids;
            javacol.A01_ids_Rule = A01_ids_Rule;
            javacol.A_ids = A_ids;
            javacol.ForlderPath = ForlderPath;
            javacol.Systemid = 1011;
            javacol.Index = index;//判断是否为第一次事务
            javacol.Haveglcs = haveglcs;
            javacol.Havegbsf = havegbsf;
            javacol.Havegk =havegk;
            javacol.Log = log;
            // PerTranCount must be present and an integer; unlike the first step, there is no
            // fallback.
            javacol.PersonCountPerTran = int.Parse(percount);

            ImportNewEngine newechol = new ImportNewEngine(javacol);
            form.Ctx.Put("Index", javacol.Index.ToString());
            // The carried message is HTML-encoded, and only encoded <br> tags are restored before
            // the new message is appended; e.g. "a<br>b<i>" becomes "a<br>b&lt;i&gt;".
            form.Ctx.Put("AlertMessage", HttpUtility.HtmlEncode(AlertMessage+"").Replace("&lt;br&gt;", "<br>")+"<br>"+javacol.AlertMessage.ToString());
            form.Ctx.Put("FLAGSuccess", javacol.FLAGSuccess.ToString());
            form.Ctx.Put("FLAGEnd", javacol.FLAGEnd.ToString());
            form.Ctx.Put("A_ids", javacol.A_ids.ToString());
            form.Ctx.Put("A01_ids", javacol.A01_ids.ToString());
            form.Ctx.Put("A01_ids_Rule", javacol.A01_ids_Rule.ToString());
            form.Ctx.Put("havegk", javacol.Havegk.ToString());
            form.Ctx.Put("haveglcs", javacol.Haveglcs.ToString());
            form.Ctx.Put("havegbsf", javacol.Havegbsf.ToString());
            form.Ctx.Put("logFileName", javacol.Log.FFileName);
            form.Ctx.Put("ForlderPath", javacol.ForlderPath.ToString());
            form.Ctx.Put("D_ids", null);
            form.Ctx.Put("D01_ids", null);
            form.Ctx.Put("D01_ids_Rule", null);
            form.Ctx.Put("LogZip", javacol.LogZipPath);
            form.Ctx.Put("PerTranCount", javacol.PersonCountPerTran);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Path.GetFullPath resolves ".." segments before comparing, so "DataImport\..\other" falls
        /// outside the root and fails. Because root keeps its trailing backslash, a sibling such as
        /// DataImport2 fails the case-insensitive prefix test, while the equality test accepts the
        /// root written without that backslash.
        /// </summary>
        private static bool IsInImportFolder(string path)
        {
            string root = Path.GetFullPath(Constant.AppPath + @"modules\gbxxgl\ZipFolder\DataImport\");
            string full = Path.GetFullPath(path.Replace("/", @"\"));
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                || full.Equals(root.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase);
        }
    }
}
