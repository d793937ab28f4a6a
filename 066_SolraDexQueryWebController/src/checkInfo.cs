/*
 * Holds the summary for one jb01 category or for the overall total: people count, error count,
 * joined person ids and a per-person error table. Setting Dmcod also fills Dmcpt, either by
 * querying jb01 or with "合计" for "all", so Dmcpt is set only through that setter.
 */
using System;
using System.Collections;

namespace SolraDex.Query.Web.Controller
{
     public class checkInfo
    {
        //本身字段
        private String dmcod;
        private String dmcpt;

        private int personNo;
        private int errNo;
        private String a00s;

        /// <summary>
        /// pbeDone, ebeDone, pRate and eRate are plain settable values; nothing in this class
        /// computes them.
        /// </summary>
        private int pbeDone = 0;
        private int ebeDone = 0;

        //计算字段
        private Double pRate;
        private Double eRate;

        /// <summary>
        /// errHt starts empty; GetCheckInfo replaces it with its own table.
        /// </summary>
        private Hashtable errHt = new Hashtable();

         public String Dmcod
        {
            get { return dmcod; }
            set
            {
                dmcod = value;
                // Each assignment other than "all" runs one query. A null result becomes an empty
                // caption through + "".
                if (dmcod != "all")
                {
                    string getvalSql = "select dmcpt from jb01 where dmcod = '" + (dmcod + "").Replace("'", "''") + "'";
                    dmcpt = DataSource.ExecuteScalar(getvalSql) + "";
                }
                else
                {
                    dmcpt = "合计";
                }
            }
        }

        public String Dmcpt
        {
            get { return dmcpt; }

        }

        public int PersonNo
        {
            get { return personNo; }
            set { personNo = value; }
        }

        public int ErrNo
        {
            get { return errNo; }
            set { errNo = value; }
        }
        public String A00s
        {
            get { return a00s; }
            set { a00s = value; }
        }
        public int PbeDone
        {
            get { return pbeDone; }
            set { pbeDone = value; }
        }
        public int EbeDone
        {
            get { return ebeDone; }
            set { ebeDone = value; }
        }

        public Double PRate
        {
            get { return pRate; }
            set { pRate = value; }
        }
        public Double ERate
        {
            get { return eRate; }
            set { eRate = value; }
        }
        public Hashtable ErrHt
        {
            get { return errHt; }
            set { errHt = value; }
        }


    }
}
