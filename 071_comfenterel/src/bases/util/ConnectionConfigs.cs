/*
 * Splits a configuration string at ';' into one ConnectionConfig per data source. The array is
 * built once in the constructor, and getConnectionConfigs returns that same array.
 */
using System;

namespace com.fenterel.bases.util
{
	/// <summary>
	/// 保存数据源信息
	/// </summary>
	public class ConnectionConfigs
	{
		private ConnectionConfig[] cfgs;
		
		/// <summary>
		/// 
		/// </summary>
		/// <param name="cfg">数据源配置信息，不同数据源之间以';'分隔
		/// </param>
		public ConnectionConfigs(String cfg)
		{
			// ';'将报表文件不同的数据源信息区分出来
			com.fenterel.bases.util.ArgumentTokenizer at = new com.fenterel.bases.util.ArgumentTokenizer(cfg, ';');
			
			// 每个数据源配置信息解释成一个数组
			cfgs = new ConnectionConfig[at.countTokens()];
			for (int i = 0; i < cfgs.Length; i++)
			{
				// Each token is trimmed first, so spaces around a ';' separator are not passed to
				// ConnectionConfig.
				cfgs[i] = new ConnectionConfig((String) at.nextToken().Trim());
			}
		}
		
		/// <summary>
		/// 获得数据源信息
		/// </summary>
		/// <returns></returns>
		public virtual ConnectionConfig[] getConnectionConfigs()
		{
			return cfgs;
		}
	}
}
