/*
 * Builds the routing configuration from XML. LoadConfig loads action-mapping.xml from the
 * application's bin folder as the root module, then one module per subfolder of
 * Constant.ModulesPath, then master page files, and returns one aggregate ModuleConfig whose
 * Modules list holds every module and whose action table holds every action from all of them.
 * LoadConfigFile parses a single file, follows its configfiles references recursively, runs an
 * optional module configurator class and turns every other element into an ActionMapping with its
 * forwards. The static files list is shared by all calls so a file is read once per load.
 */
using System;
using System.Web;
using System.Collections;
using System.Resources;
using System.IO;
using System.Reflection;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using SolraDex.BAP.Util;
using log4net;
using log4net.Appender;
using log4net.Layout;
using System.Xml;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.ezWeb.Config
{
    /// <summary>
    /// 配置文件载入器
    /// </summary>
    public class ConfigLoader
    {
        private static ILog logger = LogManager.GetLogger(typeof(ConfigLoader));
        /// <summary>
        /// Full paths of config files already read; static, so LoadConfig must clear it before a
        /// new load.
        /// </summary>
        private static IList files = new ArrayList();
        public ConfigLoader()
        {
        }
        #region public method

        /// <summary>
        /// 载入配置文件总入口
        /// </summary>
        public ModuleConfig LoadConfig()
        {
            //配置文件存放位置
            string filename = "action-mapping.xml";

            ModuleConfig allmc = new ModuleConfig();

            // Clearing both lets LoadConfig run again, for a reload, without every file being
            // treated as already loaded.
            files.Clear();
            ReflectionUtil.Reset();

            //加载应用程序的根模块
            ModuleConfig rootMc = new ModuleConfig();
            // The root module's Path is the application folder, while each submodule's Path is its
            // config file.
            rootMc.Path = Constant.AppPath;
            rootMc.RelativePath = "/";
            allmc.Modules.Add(rootMc);
            // The bare file name is prefixed inside LoadConfigFile with AppPath + "/bin/".
            LoadConfigFile(allmc, filename, rootMc,false);


            //加载各个子模块
            LoadModulesConfig(allmc);

            //加载masterpage配置文件
            string masterpagesConfig=System.IO.Path.Combine(Constant.AppPath,"bin\\masterpage.config");
            // Master pages here are attached to the aggregate module, not rootMc; its Name is
            // never set in this loader, so MasterPage.TemplatePath resolves them directly under
            // AppPath. A missing name or path attribute throws NullReferenceException, and a
            // repeated name throws ArgumentException from Dictionary.Add.
            if (File.Exists(masterpagesConfig))
            {
                XmlDocument d = new XmlDocument();
                try
                {
                    d.Load(masterpagesConfig);
                }
                catch (Exception e)
                {
                    throw new ApplicationException("load " + masterpagesConfig, e);
                }


                XmlNodeList nodeList = d.SelectNodes("pages/page");

                foreach (XmlNode node in nodeList)
                {
                    string name = node.Attributes["name"].Value;
                    string path = node.Attributes["path"].Value;
                    

                    MasterPage masterpage = new MasterPage();
                    masterpage.Name = name;
                    masterpage.Path = path;

                    //关联到根模块
                    masterpage.Module = allmc;
                    allmc.MasterPages.Add(name, masterpage);
                }
            }


            logger.Info("finish LoadModulesConfig");

            
            // Logging is set up only after every file has loaded; an exception above skips it.
            Constant.InitLog();
            return allmc;
        }

        /// <summary>
        /// 载入子模块
        /// </summary>
        /// <param name="allmc"></param>
        public void LoadModulesConfig(ModuleConfig allmc)
        {
            // No modules folder means the application has only the root module.
            if (!Directory.Exists(Constant.ModulesPath))
            {
                return;
            }
            //所有子模块目录
            DirectoryInfo basedi=new DirectoryInfo(Constant.ModulesPath);

            //每个子目录即一个子模块
            foreach (DirectoryInfo dirinfo in basedi.GetDirectories())
            {
                //创建 子模块对象
                ModuleConfig modulecConfig = new ModuleConfig();
                // Each ModuleConfig is freshly created, so this list check finds no earlier entry
                // and every subfolder is added as its own module.
                if (!allmc.Modules.Contains(modulecConfig))
                {
                    allmc.Modules.Add(modulecConfig);
                }

                // The full path holds a volume separator on Windows drive paths, so LoadConfigFile
                // uses it unchanged instead of prefixing the application bin folder.
                modulecConfig.Path = dirinfo.FullName + "/bin/action-mapping.xml";

                // For ModulesPath "D:\app\modules" and folder "D:\app\modules\crm" this gives
                // "\crm", the fallback module Name when the name attribute is blank.
                modulecConfig.RelativePath = dirinfo.FullName.Substring(Constant.ModulesPath.Length);
                LoadConfigFile(allmc, modulecConfig.Path, modulecConfig, false);

                //加载masterpage配置文件
                string masterpagesConfig = System.IO.Path.Combine(dirinfo.FullName, "bin\\masterpage.config");
                if (File.Exists(masterpagesConfig))
                {
                    XmlDocument d = new XmlDocument();
                    try
                    {
                        d.Load(masterpagesConfig);
                    }
                    catch (Exception e)
                    {
                        throw new ApplicationException("load " + masterpagesConfig, e);
                    }


                    XmlNodeList nodeList = d.SelectNodes("pages/page");

                    foreach (XmlNode node in nodeList)
                    {
                        string name = node.Attributes["name"].Value;
                        string path = node.Attributes["path"].Value;


                        MasterPage masterpage = new MasterPage();
                        masterpage.Name = name;
                        masterpage.Path = path;

                        //关联到模块
                        masterpage.Module = modulecConfig;
                        // Master pages here belong to the submodule, so TemplatePath resolves them
                        // under that module's view folder; duplicate names throw as at the root.
                        modulecConfig.MasterPages.Add(name, masterpage);
                    }
                }

            }
        #endregion
        }

        #region 具体配置文件载入
        /// <summary>
        /// 载入具体配置文件xml
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="currentMc"></param>
        private void LoadConfigFile(ModuleConfig allMc, string filename, ModuleConfig currentMc,bool refpath)
        {
            // refpath true marks a file reached through a configfiles element; its assembly is
            // then looked up in the enclosing bin folder rather than the file's own folder.
            string oldfilenam=filename;

            //如果内容不包含‘：’ 将文件添加到后面
            if (!oldfilenam.Contains(Path.VolumeSeparatorChar.ToString()))
                filename = Constant.AppPath + "/bin/" + filename;

            logger.Debug("loading config:" + filename);

            //判断是否存在该文件
            if (!File.Exists(filename))
            {
                 // A missing file is logged and skipped, not thrown, so a module folder without a
                 // config file loads nothing.
                 logger.Error("file " + filename +" not found");
                 return;
            }

            //定义路径为private路径
            AppDomain.CurrentDomain.AppendPrivatePath(FileUtil.GetFilePath(filename));
            //已载入过该文件
            if (files.Contains(filename))
            {
                logger.Error("already contain config file:" + filename);
                return;
            }
            // Recording the file before parsing means a configfiles chain that leads back to it
            // stops with an error log instead of recursing without end.
            files.Add(filename);

            //载入xml文件
            XmlDocument xmldocCurrent = new XmlDocument();
            try
            {
                xmldocCurrent.Load(filename);
            }
            catch (Exception e)
            {
                // Malformed XML aborts the whole load, wrapped with the file name.
                throw new ApplicationException("load " + filename, e);
            }

            string defaultassembly = "";
            int index = 0;

            //查看xml文件是否正确格式
            if (xmldocCurrent.ChildNodes[0].NodeType == XmlNodeType.Element)
            {
                // When the first child is not an element, e.g. an XML declaration, the root
                // element is taken as the second child, and index records which one for all later
                // reads. The root must carry default-assembly, or Value on a null attribute throws
                // NullReferenceException.
                defaultassembly = xmldocCurrent.ChildNodes[0].Attributes["default-assembly"].Value;

            }
            else
            {
                defaultassembly = xmldocCurrent.ChildNodes[1].Attributes["default-assembly"].Value;
                index = 1;
            }

            //获取config属性，这个配置是否添加内容
            XmlAttribute xaConfig = xmldocCurrent.ChildNodes[index].Attributes["config"];

            //设置模块名称
            if (xmldocCurrent.ChildNodes[index].Attributes["name"] != null)
            {
                // Without a name attribute the module keeps whatever Name it already had.
                currentMc.Name = xmldocCurrent.ChildNodes[index].Attributes["name"].Value;

                //如果名称空白，设置默认名
                if (string.IsNullOrEmpty(currentMc.Name))
                {
                    currentMc.Name = currentMc.RelativePath;
                }
            }

            string path = FileUtil.GetFilePath(filename);

            //引用的配置文件，从其所在bin目录载入程序集
            if (refpath)
            {
                //取到文件路径
                string fullPath = FileUtil.GetFilePath(filename);

                //查找“bin”检索条件
                int local = fullPath.IndexOf("bin");

                // With fullPath "D:\app\modules\crm\bin\sub", IndexOf finds the first "bin" and
                // Substring(0, local + 3) gives "D:\app\modules\crm\bin", the folder passed to
                // ReflectionUtil.AddAssembly; with no "bin" after the first character no assembly
                // is added.
                if (local > 0)
                {
                    try
                    {
                        //载入路径
                        ReflectionUtil.AddAssembly(defaultassembly, fullPath.Substring(0, local + 3));
                    }
                    catch (Exception e)
                    {
                        throw new ApplicationException("loading " + filename, e);
                    }
                }
            }
            else
                ReflectionUtil.AddAssembly(defaultassembly, path);
            //包含config属性节点 
            if (xaConfig != null)
            {
                // The configurator runs before this file's actions are read, with the parent of
                // the file's folder as the module path.
                RunModuleConfig(FileUtil.GetParentPath(path), xaConfig.Value.ToString(), defaultassembly);
            }



            #region 处理每个节点
            foreach (XmlNode node in xmldocCurrent.ChildNodes[index].ChildNodes)
            {
                //跳过注释的节点
                if (node.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }
                else if (node.Name == "configfiles")
                {
                    #region 读取分布式配置点
                    foreach (XmlNode settingsNode in node.ChildNodes)
                    {
                        //跳过注释的节点
                        if (settingsNode.NodeType == XmlNodeType.Comment)
                        {
                            continue;
                        }

                        string newFileName = settingsNode.Attributes["path"].Value;
                        // The referenced path is joined with a backslash to this file's folder and
                        // loaded with the same current module, so its actions belong to this
                        // module; a folder path containing ':' keeps it from being prefixed again.
                        newFileName = path + "\\" + newFileName;
                        LoadConfigFile(allMc, newFileName, currentMc, true);
                    }
                    #endregion
                }
                else
                {
                    ActionMapping config = new ActionMapping();
                    // path, form and type are required; any of them missing throws
                    // NullReferenceException and stops the load.
                    config.Path = node.Attributes["path"].Value;
                    config.Form = node.Attributes["form"].Value;
                    config.Type = node.Attributes["type"].Value;
                    config.Asm = defaultassembly;
                    if (node.Attributes["name"] != null)
                        config.Name = node.Attributes["name"].Value;
                    if (node.Attributes["id"] != null)
                        config.Id = node.Attributes["id"].Value;
                    if (node.Attributes["desc"] != null)
                        config.Desc = node.Attributes["desc"].Value;

                    // Catalog is lowercased so later comparisons can ignore case.
                    if (node.Attributes["catalog"] != null)
                        config.Catalog = node.Attributes["catalog"].Value.ToLower();

                    config.Module = currentMc;


                    //处理子节点
                    foreach (XmlNode childnode in node.ChildNodes)
                    {
                        switch (childnode.Name.ToLower())
                        {
                            case "forward":
                                AddActionForward(childnode, config);
                                break;
                            case "desc":
                                // Only a desc or description element with exactly one child node,
                                // e.g. plain text, is used; it overrides the desc attribute
                                // because it is read afterwards.
                                if (childnode.ChildNodes.Count == 1)
                                {
                                    config.Desc = childnode.ChildNodes[0].Value;
                                }
                                break;
                            case "description":
                                if (childnode.ChildNodes.Count == 1)
                                {
                                    config.Desc = childnode.ChildNodes[0].Value;
                                }
                                break;
                            default:
                                break;
                        }

                    }

                    // Each action goes into its own module's table and into the aggregate one; a
                    // path repeated within a module, or across modules since both tables use the
                    // lowercased path, throws ApplicationException from AddActionConfig.
                    currentMc.AddActionConfig(config);

                    allMc.AddActionConfig(config);
                }
            }
            #endregion
            logger.Debug("loading config ok");

        }

        private void LoadAllAssemblyInBin(string path)
        {
            String[] files = System.IO.Directory.GetFiles(path, "*.dll");

            foreach (string f in files)
            {
                string asm = f.Substring(f.LastIndexOf("\\"));
                ReflectionUtil.AddAssembly(asm.Substring(0, asm.Length - 4), path);
            }

        }

        /// <summary>
        /// forward标签，构建本地的结果
        /// </summary>
        /// <param name="childnode"></param>
        /// <param name="am"></param>
        private void AddActionForward(XmlNode childnode, ActionMapping am)
        {
            //name,path,redirect
            ActionForward af = new ActionForward();
            af.Action = am;
            af.Name = childnode.Attributes["name"].Value;
            af.Path = childnode.Attributes["path"].Value;
            af.MasterPage = childnode.Attributes["masterpage"] == null ? string.Empty : childnode.Attributes["masterpage"].Value;
            if (childnode.Attributes["redirect"] != null)
            {
                // Only the exact lowercase "true" turns redirect on; "True" or "yes" give false.
                if (childnode.Attributes["redirect"].Value == "true")
                    af.Redirect = true;
                else
                    af.Redirect = false;
            }
            else//没有配置redirect
            {
                // Without the attribute, a path containing Constant.PAGE_END after its first
                // character is treated as a page and redirected; a position of zero does not
                // count.
                if (af.Path.IndexOf(Constant.PAGE_END) > 0)//是页面
                {
                    //自动设为true
                    af.Redirect = true;
                }
                else
                {
                    af.Redirect = false;
                }

            }


            // A forward name repeated in one action throws ArgumentException from Hashtable.Add.
            am.Forwards.Add(af.Name, af);
        }

        private void RunModuleConfig(string modulePath, string className, string asm)
        {
            try
            {
                Object configModule = ReflectionUtil.GetInstance(className, asm);
                if (configModule != null)
                {
                    ((IModuleConfig)configModule).ConfigModule(modulePath);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a class that does not implement IModuleConfig, is only
                // logged, so loading continues; a null instance is skipped silently.
                logger.Error("创建：" + asm + "实例抛出异常" + ex.Message );
            }
        }
        #endregion
    }
}
