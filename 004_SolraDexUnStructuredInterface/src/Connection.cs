/*
 * Holds the server, database, user ID and password that the config loader reads from a provider's
 * connection element and hands to the provider through its Connction property.
 */
namespace SolraDex.UnStructured.Interface
{
    /// <summary>
    /// 连接类
    /// </summary>
    public class Connection
    {
        private string server;

        private string database;

        private string uid;

        private string pwd;

        /// <summary>
        /// Server Name
        /// </summary>
        public string Server
        {
            get { return this.server; }
            set { this.server = value; }
        }

        /// <summary>
        /// Database Name
        /// </summary>
        public string Database
        {
            get { return this.database; }
            set { this.database = value; }
        }

        /// <summary>
        /// User ID
        /// </summary>
        public string Uid
        {
            get { return this.uid; }
            set { this.uid = value; }
        }

        /// <summary>
        /// Password text exactly as read from the config attribute.
        /// </summary>
        public string Pwd
        {
            get { return this.pwd; }
            set { this.pwd = value; }
        }
    }
}
