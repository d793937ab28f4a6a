/*
 * Maps a configured master page name to its template file, resolving the relative path against the
 * application folder or the owning module's view folder.
 */
using System;
using System.IO;

namespace SolraDex.ezWeb.Config
{
    public class MasterPage
    {
        public MasterPage()
        {
        }
        private string path;
        /// <summary>
        /// 相对模块文件夹路径
        /// </summary>
        public string Path
        {
            get { return path; }
            set { path = value; }
        }
        private string name;
        /// <summary>
        /// 配置文件布局的名字
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 文件的绝对路径
        /// </summary>
        public string TemplatePath
        {
            get
            {
                // Module must be set; a module with no Name, such as the aggregate module,
                // resolves the path directly under AppPath.
                if (string.IsNullOrEmpty( module.Name))
                {
                    return System.IO.Path.Combine(Constant.AppPath, path);
                }
                
                string templatepath = System.IO.Path.Combine(Constant.AppPath, "modules\\" + module.Name + "\\view");
                string p=path;
                
                // Path.Combine returns its second argument alone when it is rooted, so a leading
                // '/' would drop the view folder; for module crm and "/layout/main.vm" the result
                // is AppPath\modules\crm\view\layout/main.vm. Only '/' is trimmed, not '\'.
                if(path.StartsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
                {
                    p= path.TrimStart(System.IO.Path.AltDirectorySeparatorChar);
                }

                templatepath = System.IO.Path.Combine(templatepath, p);
                return templatepath;
            }
            
        }

        private ModuleConfig module;
        public ModuleConfig Module
        {
            get { return module; }
            set { module = value; }
        }
    }
}
