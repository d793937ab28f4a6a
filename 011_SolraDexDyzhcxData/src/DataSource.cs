namespace SolraDex.Dyzhcx.Data
{
    /// <summary>
    /// The data source this assembly's classes and 005 call. 029's SolraDex.Daily.Data.DataSource is
    /// the renamed copy of it (it still maps "SolraDex.Dyzhcx.Data"), so this one takes all of its
    /// members from there.
    /// </summary>
    public class DataSource : SolraDex.Daily.Data.DataSource
    {
    }
}
