namespace SolraDex.DataShare.Data
{
    /// <summary>
    /// The data source this assembly's classes and 007 call (systemid, obbevikOperation, ExecuteQuery, …).
    /// Its classes are edited copies of 008's, whose SolraDex.Dyxxgl.Data.DataSource has every member
    /// they use, so this one takes them from there.
    /// </summary>
    public class DataSource : SolraDex.Dyxxgl.Data.DataSource
    {
    }
}
