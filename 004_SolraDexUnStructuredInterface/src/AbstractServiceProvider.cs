/*
 * Gives service provider plugins a base class that keeps the settings the config loader assigns
 * through IServiceProvider in plain backing fields: name, type, index path, connection and view
 * URL. Each subclass must implement index building and both search overloads.
 */
namespace SolraDex.UnStructured.Interface
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using SolraDex.UnStructured.Interface;

    public abstract class AbstractServiceProvider : IServiceProvider
    {
        private string name;

        private string type;

        private string path;

        private Connection conn;

        private string indexPath;

        private Url url;

        public abstract void BuildeIndex();

        public abstract List<Entity> Search(string a);

        /// <summary>
        /// The overload with start and limit must assign count before returning, as C# requires of
        /// out parameters.
        /// </summary>
        public abstract List<Entity> Search(string a, int start, int limit, out int count);

        #region IServiceProvider 成员

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// Path is not a member of IServiceProvider, so it can only be reached through this class
        /// or its subclasses.
        /// </summary>
        public string Path
        {
            get { return this.path; }
            set { this.path = value; }
        }

        public Connection Connction
        {
            get { return this.conn; }
            set { this.conn = value; }
        }

        public string IndexPath
        {
            get { return this.indexPath; }
            set { this.indexPath = value; }
        }

        public Url ViewUrl
        {
            get { return this.url; }
            set { this.url = value; }
        }

        #endregion
    }
}
