/*
 * StatData carries the ids of a statistics request together with the period bounds for its PID.
 * The constructor stores the ids, then at once queries Stat_RptPeriodsCatalog_R for the PID and
 * takes StartTime and EndTime from the first returned row. When no row matches, both times keep
 * the DateTime default, DateTime.MinValue.
 */
using System;
using System.Data;
namespace SolraDex.Stat.Web.Template
{
    public class StatData
    {
        private string uID;
        private string cID;
        private string tID;
        private string pID;

        private DateTime startTime;
        private DateTime endTime;
        public StatData(string uID, string cID, string tID, string pID)
        {
            this.uID = uID;
            this.cID = cID;
            this.tID = tID;
            this.pID = pID;

            string sql = "select * from Stat_RptPeriodsCatalog_R where PID='{0}'";
            // Doubling each single quote keeps any quote characters in pID inside the SQL string
            // literal; a null pID is queried as empty text.
            sql = string.Format(sql, (pID ?? string.Empty).Replace("'", "''"));

            DataTable dt = SolraDex.Stat.DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                string strStartTime = dt.Rows[0]["StartTime"].ToString();
                string strEndTime = dt.Rows[0]["EndTime"].ToString();

                // DateTime.Parse uses the current culture and throws FormatException on text it
                // cannot read, which makes the whole construction fail.
                startTime = DateTime.Parse(strStartTime);
                endTime = DateTime.Parse(strEndTime);
            }
        }
        public string UID {
            get {
                return uID;
            } 
        }
        public string CID {
            get {
                return cID;
            } 
        }
        public string TID {
            get {
                return tID;
            } 
        }
        public string PID {
            get {
                return pID;
            } 
        }

        public DateTime StartTime {
            get {
                return startTime;
            } 
        }
        public DateTime EndTime {
            get {
                return endTime;
            } 
        }

    }
}
