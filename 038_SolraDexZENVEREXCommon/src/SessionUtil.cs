namespace SolraDex.ZENVEREX.Common
{
    /// <summary>
    /// Session工具类
    /// </summary>
    public class SessionUtil
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public const string USER_ID = "USER_ID";
        /// <summary>
        /// 用户对象
        /// </summary>
        public const string USER_OBJECT = "USER";
        /// <summary>
        /// 角色
        /// </summary>
        public const string ROLE_ID = "ROLE_ID";
        /// <summary>
        /// 角色对象
        /// </summary>
        public const string ROLE_OBJECT = "ROLE";
        /// <summary>
        /// 节点ID
        /// </summary>
        public const string NODE_ID = "NODE_ID";
        /// <summary>
        /// 系统ID
        /// </summary>
        public const string SYSTEM_ID = "SYSTEM_ID";

        /// <summary>
        /// 业务系统参数 G_CurrentSystem
        /// </summary>
        public const string G_CurrentSystem = "G_CurrentSystem";
        /// <summary>
        /// 系统菜单列表 G_SystemList
        /// </summary>
        public const string G_SystemList = "G_SystemList";



        /// <summary>
        /// The class holds only constants, so this constructor is never needed to read a key. Note
        /// that USER_OBJECT and ROLE_OBJECT map to "USER" and "ROLE", not to their field names, so
        /// stored data depends on those exact strings.
        /// </summary>
        public SessionUtil()
        {
        }
    }
}
