/*
 * Declares an internal class with only an empty constructor.
 */
namespace  SolraDex.XTDZ.Data.dbTableDZ
{
    class dbFieldsDZ
    {
        public dbFieldsDZ()
        { }
    }
}
