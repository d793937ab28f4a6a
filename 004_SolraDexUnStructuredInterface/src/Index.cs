/*
 * Pairs a system name with the path of its index files, using two settable properties that do no
 * checks.
 */
namespace SolraDex.UnStructured.Interface
{
    using System;

    /// <summary>
    /// 系统名称和索引目录结构类
    /// </summary>
    public class Index
    {
        private string systemName;

        private string indexFilePath;
        
        public string SystemName
        {
            get { return this.systemName; }
            set { this.systemName = value; }
        }

        public string IndexFilePath
        {
            get { return this.indexFilePath; }
            set { this.indexFilePath = value; }
        }
    }
}
