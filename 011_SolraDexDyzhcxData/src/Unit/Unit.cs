using System.Data;
using System.Data.SqlClient;

namespace SolraDex.Dyzhcx.Data.Unit
{
    /// <summary>Units of an organisation (D01_B01_R), as 005's unit list pages read them.</summary>
    public class Unit
    {
        public static DataTable GetUnitB01ByD00(string d00)
        {
            return DataSource.ExecuteQuery("select B01.* from B01 inner join D01_B01_R r on r.B00 = B01.B00 where r.D00 = @d00 order by B01.B0101",
                new SqlParameter("@d00", d00 ?? ""));
        }
    }
}
