/*
 * Carries one search result: its id, title, abstract, URL, source system name and last update
 * time. It also defines string constants that name a field for each of these, plus a content field
 * that has no matching property. Providers return lists of these from Search.
 */
using System;

namespace SolraDex.UnStructured.Interface
{
    /// <summary>
    /// 实体类
    /// </summary>
    public class Entity
    {
        private string id;
        
        private string title;

        private string abs;

        private string url;

        private string systemName;

        private DateTime lastUpdate;

        public const string FIELDID = "id";
        
        public const string FIELDTITLE = "title";

        public const string FIELDABSTRACT = "abstract";

        public const string FIELDCONTENT = "content";

        public const string FIELDURL = "url";

        public const string FIELDSYSTEMNAME = "systemName";

        public const string FIELDLASTUPDATE = "lastUpdate";

        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        public string Abstract
        {
            get { return this.abs; }
            set { this.abs = value; }
        }

        public string Url
        {
            get { return this.url; }
            set { this.url = value; }
        }

        public string SystemName
        {
            get { return this.systemName; }
            set { this.systemName = value; }
        }

        public DateTime LastUpdate
        {
            get { return lastUpdate; }
            set { lastUpdate = value; }
        }

        /// <summary>
        /// Leaves every string null and LastUpdate at DateTime.MinValue.
        /// </summary>
        public Entity()
        { }
        
        /// <summary>
        /// This constructor does not set ID, which stays null until it is assigned through the
        /// property.
        /// </summary>
        public Entity(string title, string abs, string url, string systemName, DateTime lastUpdate)
        {
            this.title = title;
            this.abs = abs;
            this.url = url;
            this.systemName = systemName;
            this.lastUpdate = lastUpdate;
        }
    }
}
