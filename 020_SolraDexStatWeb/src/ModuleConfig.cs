/*
 * Stores the module's physical path and its view subfolder in shared static fields and loads the
 * module's constant configuration file, so ConfigModule must run before any code reads ViewPath or
 * ModulePath.
 */
using log4net;

using SolraDex.ezWeb;
using SolraDex.BAP.Util;

namespace SolraDex.Stat.Web
{
	/// <summary>
	/// ModuleConfig 的摘要说明。
	/// </summary>
	internal class ModuleConfig : IModuleConfig
	{
		public static string ViewPath = "", ModulePath = "";

		#region ModuleConfig 成员
        /// <summary>
        /// 模块配置
        /// </summary>
        /// <param name="modulePath">模块物理路径</param>
		public void ConfigModule(string modulePath)
		{
			ViewPath = modulePath + @"\view";
			ModulePath = modulePath;

			ConstantConfig.LoadConfig(modulePath + @"\config\constant.cfg.xml");
		}
		#endregion
	}
}
