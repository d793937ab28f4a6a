namespace SolraDex.Framework.IO
{
    /// <summary>
    /// INI文件操作类。
    /// </summary>
    public class INI
    {
        /// <summary>
        /// Holds no members; creating an instance reads or writes no file.
        /// </summary>
        public INI()
        {
        }
    }
}
