/*
 * Saves posted HTML as a template file and puts the outcome on the page. Execute reads the
 * templateid and html request values and builds a .htm path inside the changyongquery view folder
 * under the application base directory. The file is written only when IsInFolder confirms that the
 * resolved path stays in that folder, and CreateFile then reports whether the write succeeded.
 * Either way a message goes into form.Ctx under "info", and the "success" forward is returned.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 基础信息管理的生成模板
    /// </summary>
    public class GbxxglSaveTemplateAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GbxxglSaveTemplateAction() : base() { }
        
        /// <summary>
        /// 执行方法
        /// </summary>
        /// <param name="request">请求</param>
        /// <param name="response">响应</param>
        /// <param name="form">Action接受的对象</param>
        /// <param name="mapping">Action请求URL的配置信息</param>
        /// <returns>返回一个ActionForward</returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm  form, ActionMapping mapping)
        {
            string FilePath = string.Empty;
            string html = string.Empty;
            if ((request["templateid"] ?? "") != "")
                FilePath = request["templateid"];
            if ((request["html"] ?? "") != "")
                html = request["html"];
            string basepath = AppDomain.CurrentDomain.BaseDirectory;
            //模板文件保存路径
            string folder = basepath + "modules\\gbxxgl\\view\\query\\changyongquery\\";
            // An empty templateid gives the name ".htm" directly in the folder; a value such as
            // "..\\x" resolves one level up and is then refused by IsInFolder.
            string fileName = folder + FilePath + ".htm";
            //保存文件
            bool istrue = false;
            if (IsInFolder(folder, fileName))
                istrue = CreateFile(fileName, html);
            if (istrue)
                form.Ctx.Put("info", "模板生成成功！");
            else
                form.Ctx.Put("info", "模板生成失败！请查看modules\\gbxxgl\\view\\query\\changyongquery文件夹是否有读写权限！");
            return mapping.FindForward("success");
        }


        /// <summary>
        /// GetFullPath resolves ".." segments before the case-insensitive prefix test, and any
        /// exception it throws (for example on invalid path characters) counts as outside the
        /// folder.
        /// </summary>
        private static bool IsInFolder(string folder, string fileName)
        {
            try
            {
                string root = System.IO.Path.GetFullPath(folder);
                string full = System.IO.Path.GetFullPath(fileName);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 保存文本文件内容
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public bool CreateFile(string FileName, string FileContents)
        {
            try
            {
                // Creates the file or replaces an existing one; any exception during the write
                // becomes false, which shows the permission message.
                System.IO.File.WriteAllText(FileName, FileContents, System.Text.Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }
    }
}
