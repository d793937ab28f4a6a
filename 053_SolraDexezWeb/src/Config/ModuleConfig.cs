/*
 * Describes one module, or the aggregate of all modules: its config path, relative path, name,
 * child modules, master pages and a table of actions keyed by lowercased request path.
 * ConfigLoader fills it through AddActionConfig and MasterPages, and the lookup side uses
 * GetActionConfig with any casing. GetDebugInfo renders the action list either through a
 * configured NVelocity template or as plain HTML links.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using NVelocity;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using SolraDex.ezWeb.Util;

namespace SolraDex.ezWeb.Config
{

    public class ModuleConfig
    {
        public ModuleConfig()
        { 
        }
        /// <summary>
        /// 包含的模块
        /// </summary>
        IList<ModuleConfig> modules = new List<ModuleConfig>();
        public IList<ModuleConfig> Modules
        {
            get { return modules; }
        }

        /// <summary>
        /// 根据path获取相应的ActionMapping
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public ActionMapping GetActionConfig(string path)
        { 
            // Lowercasing here and in AddActionConfig makes lookup case-insensitive, e.g.
            // "/User/List.do" and "/user/list.do" find the same mapping; an unknown path gives
            // null, a null path throws NullReferenceException.
            object ac=actionConfigs[path.ToLower()];
            if(ac!=null) return (ActionMapping)ac;
            return null;
        } 

        /// <summary>
        /// 获取所有配置的描述信息
        /// </summary>
        /// <returns></returns>
        public string GetDebugInfo()
        { 
            string templaceCon=Constant.DEBUG_ACTION_MAPPING_TEMPLATE;
            // A non-empty template is rendered with this module as mc, the child modules as mcs
            // and a ViewHelper as vh.
            if (templaceCon != "")
            {
                VelocityContext context = new VelocityContext();
                context.Put("mc", this);
                context.Put("mcs", modules);
                context.Put("vh", new ViewHelper());

                return VelocityHelper.Evaluate(context, templaceCon);
            }
            else
            {

                // The HTML path gives a heading and one link per action of this module, then
                // appends a heading and each child module's ToString text.
                StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("<hr/><h3>" + RelativePath + "</h3>");
                foreach (ActionConfig config in actionConfigs.Values)
                {
                    sb.Append(string.Format("<a target=_blank href={0}>{0}</a><br>", config.Path));
                }

                foreach (ModuleConfig module in modules)
                {

                    sb.Append("<hr/><h3>" + RelativePath + "</h3>");
                    sb.Append(module.ToString());
                }

                return sb.ToString();
            }
        }
        

        
         
        /// <summary>
        /// masterpage名称和路径的对应
        /// </summary>
        Dictionary<string,MasterPage> masterPages = new Dictionary<string,MasterPage>();

        public Dictionary<string,MasterPage> MasterPages
        {
            get { return masterPages; }
        }

        //========================================

        /// <summary>
        /// Action
        /// </summary>
        Hashtable actionConfigs=new Hashtable();

        public void AddActionConfig(ActionConfig ac)
        {
            try
            {
                // Hashtable.Add throws on a repeated lowercased path; the rethrow adds the path
                // and the owning module's config path so the clashing file can be found.
                actionConfigs.Add(ac.Path.ToLower(), ac);
            }
            catch (Exception e)
            {
                throw new ApplicationException("loading " + ac.Path.ToString()+"\r\n"+ac.Module.Path, e);
            }
        }

        public Hashtable ActionConfigs
        {
            get { return actionConfigs; }
        }
        //========================================

        /// <summary>
        /// 本模块默认assembly
        /// </summary>
        string defaultAssembly;

        public string DefaultAssembly
        {
            get { return defaultAssembly; }
            set { defaultAssembly = value; }
        }

        /// <summary>
        /// 本模块相应的命名空间
        /// </summary>
        string defaultNamespace;

        public string DefaultNamespace
        {
            get { return defaultNamespace; }
            set { defaultNamespace = value; }
        }

        /// <summary>
        /// 到根目录的名称
        /// </summary>
        string relativePath;

        public string RelativePath
        {
            get { return relativePath; }
            set { relativePath = value; }
        }

        /// <summary>
        /// 配置文件路径
        /// </summary>
           string path;

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// 模块的中文名称
        /// </summary>
        string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public void ReLoad()
        {

        }
    }
}
