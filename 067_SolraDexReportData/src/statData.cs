/*
 * Holds the counts for one code in a check-statistics table. The caller sets the current totals.
 * iniHValue then adds the totals stored in bap_datacheck_stat for a date range and code, and
 * derives the combined sums and a percentage rate.
 */
using System;
using System.Data;

namespace SolraDex.Report.Data
{
    /// <summary>
    /// 核对统计表数据类，存储预扫描统计信息数据
    /// </summary>
    public class statData
    {
        private int iTotalNo;
        private int iPartNo;
        private string iJb01Dmcpt;
        private string iJb01Dmcod;
        private string iRate;

        private int iHtotalNo;
        private int iHPartNo;
        private int iSumTotalNo;
        private int iSumPartNo;

        public int totalNo
        {
            get { return this.iTotalNo; }
            set { this.iTotalNo = value; }
        }

        public int partNo
        {
            get { return this.iPartNo; }
            set { this.iPartNo = value; }
        }

        public string jb01Dmcpt
        {
            get { return this.iJb01Dmcpt; }
            set { this.iJb01Dmcpt = value; }
        }

        public string jb01Dmcod
        {
            get { return this.iJb01Dmcod; }
            set { this.iJb01Dmcod = value; }
        }

        public string rate
        {
            get { return this.iRate; }
            set { this.iRate = value; }
        }

        public int HtotalNo
        {
            get { return this.iHtotalNo; }
            set { this.iHtotalNo = value; }
        }

        public int HPartNo
        {
            get { return this.iHPartNo; }
            set { this.iHPartNo = value; }
        }

        public int sumTotalNo
        {
            get { return this.iSumTotalNo; }
            set { this.iSumTotalNo = value; }
        }

        public int sumPartNo
        {
            get { return this.iSumPartNo; }
            set { this.iSumPartNo = value; }
        }

        public void iniHValue(string sdate, string edate, string dmcod)
        {
            string sql = "select HtotalNo ,HpartNo from bap_datacheck_stat "
                + "where starDate='" + (sdate + "").Replace("'", "''") + "' and endDate = '" + (edate + "").Replace("'", "''")
                + "' and JB01Dmcod = '" + (dmcod + "").Replace("'", "''") + "'";

            // totalNo and partNo must be set before this call, because the sums below add to them.
            DataTable dt = DataSource.ExecuteQuery(sql);

            if (dt.Rows.Count > 0)
            {
                // The direct int casts mean these columns must hold int values. A DBNull or a
                // value of another type makes the cast throw.
                this.iHtotalNo = (int)dt.Rows[0]["HtotalNo"];
                this.iHPartNo = (int)dt.Rows[0]["HpartNo"];
            }
            else
            {
                // When no stored row matches, the stored counts are 0, so the sums equal the
                // current counts.
                this.iHtotalNo = 0;
                this.iHPartNo = 0;
            }

            this.iSumTotalNo = this.iTotalNo + this.iHtotalNo;
            this.iSumPartNo = this.iPartNo + this.iHPartNo;
            // The division is done in integers before the result becomes a double, so the rate is
            // truncated. 1 part out of 3 gives 100 / 3 = 33, which is "33%". A zero total gives
            // "0%".
            double tmp = this.iSumTotalNo == 0 ? 0 : this.iSumPartNo * 100 / this.iSumTotalNo;
            this.iRate = tmp.ToString() + "%";
        }
    }
}
