/*
 * Keeps one process-wide NHibernate session factory in a static field, with two ways to build it.
 * It can be built lazily from the default NHibernate configuration plus the mappings embedded in
 * the SolraDex.DataMove.Data assembly. Or ConfigFactory can build it explicitly, using a SQL
 * Server connection string assembled from its arguments. While ManualConfig is true,
 * GetSessionFactory never builds anything and returns only what ConfigFactory stored, which is
 * null until ConfigFactory has run, so manual setup sets the flag and calls ConfigFactory before
 * sessions are requested.
 */
using NHibernate;
using NHibernate.Cfg;


namespace SolraDex.DataMove.Data
{
	/// <summary>
	/// 数据资源管理器,可以获得NHibernate Session对象
	/// </summary>
	public partial class DataSource
	{
		/// <summary>
		/// NHibernate SessionFactory
		/// </summary>
		static ISessionFactory factory = null;

        /// <summary>
        /// Only GetSessionFactory reads this flag; ConfigFactory builds the factory whatever its
        /// value.
        /// </summary>
        static bool manualConfig = false;

		/// <summary>
		/// 默认构造函数
		/// </summary>
		public DataSource()
		{}

		/// <summary>
		/// 获取NHibernateSession工厂对象，返回ISessionFactory对象
		/// </summary>
		/// <returns></returns>
		public static ISessionFactory GetSessionFactory()
		{
			if (factory == null && !manualConfig)
			{
				Configuration cfg = new Configuration();
				cfg.AddAssembly("SolraDex.DataMove.Data");//添加映射嵌入程序集名
				factory = cfg.BuildSessionFactory(); 
			}

			return factory;
		}
        #region 通过代码设置配置文件
        /// <summary>
        /// 通过代码配置库链接参数
        /// </summary>
        /// <param name="server">服务器地址</param>
        /// <param name="user">登录用户</param>
        /// <param name="pwd">登录密码</param>
        /// <param name="db">数据库名</param>
        public static void ConfigFactory(string server, string user, string pwd,string db)
        {
            Configuration cfg = new Configuration();
            cfg = cfg.SetProperty("hibernate.show_sql", "false");//是否在控制台输出查询sql
            
            cfg = cfg.SetProperty("hibernate.connection.provider", "NHibernate.Connection.DriverConnectionProvider");//连接工具类
            cfg = cfg.SetProperty("hibernate.dialect", "NHibernate.Dialect.MsSql2000Dialect");
            cfg = cfg.SetProperty("hibernate.connection.driver_class", "NHibernate.Driver.SqlClientDriver");
            cfg = cfg.SetProperty("hibernate.connection.connection_string",string.Format("Persist Security Info=False;User ID={0};password={1};database={2};server={3}",user, pwd,db,server)); //链接字符串
            cfg = cfg.AddAssembly("SolraDex.DataMove.Data");//添加映射嵌入程序集名
            // Replaces any factory already stored, including one built lazily, so every later
            // GetSessionFactory call returns the factory from this call.
            factory = cfg.BuildSessionFactory(); 
        }
        #endregion

        /// <summary>
        /// 是否手动配置sessionFactory，为false时自动创建
        /// </summary>
        public static bool ManualConfig
        {
            get { return DataSource.manualConfig; }
            set { DataSource.manualConfig = value; }
        }
	}

}
