/*
 * Records the configured module path in a static field that SQL file lookups read.
 */
using SolraDex.ezWeb;

namespace SolraDex.DQuery
{
	public class DQueryModuleConfig:IModuleConfig
	{
		public static string ModulePath="";
		public void ConfigModule(string modulePath)
		{
			ModulePath=modulePath;
		}
	}
}
