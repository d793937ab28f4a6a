/*
 * Key-value setting stored per user. A new instance gets random UserConfigID and Userid Guids, so
 * Userid has to be assigned before the setting belongs to an existing user.
 */
using System;
namespace SolraDex.GBXXGL.Data 
{
	public class Bap_Userconfig  
	{
		public Bap_Userconfig()
		{
		}
		//用户配置ID
		private Guid userConfigID = Guid.NewGuid();
		//用户ID
		private Guid userid = Guid.NewGuid();
		//配置键
		private string configKey="";
		//配置值
		private string configValue="";
		public Guid UserConfigID
		{
			get { return userConfigID;}
			set {userConfigID= value;}
		}
		public Guid Userid
		{
			get { return userid;}
			set {userid= value;}
		}
		public string ConfigKey
		{
			get { return configKey;}
			set {configKey= value;}
		}
		public string ConfigValue
		{
			get { return configValue;}
			set {configValue= value;}
		}
	}
}
