/*
 * Runs the SYNPerson_wh stored procedure once for each id in a comma-separated PersonId list, on a
 * new background thread, and records success or the first error message through WriteLog.
 */
using System;
using System.Threading;
using SolraDex.DataMove.Data;
using System.Data.SqlClient;
namespace SolraDex.DataMove.Web.ZALDETOR.ImportData
{
    public class ThreadWork
    {
        private WriteLog log;
        private string personId = "";


        public string PersonId
        {
            get { return personId; }
            set { personId = value; }
        }

        public ThreadWork()
        {
        }
        public ThreadWork(string personID)
        {
            this.PersonId = personID;
        }
        /// <summary>
        /// 线程方法
        /// </summary>
        public void runwork()
        {
            // The lock covers only the creation and start of the thread. runwork returns at once
            // while dowork carries on.
            lock (this)
            {
                Thread thr = new Thread(new ThreadStart(dowork));
                thr.Start();
            }
        }

        private void dowork()
        {
            try
            {
                // An exception from any id stops the remaining ids, and only its message is
                // logged.
                SynA01();
                log = new WriteLog("SynA01Log.txt", "人员同步Function成功！");
            }
            catch (Exception e)
            {
                log = new WriteLog("SynA01Log.txt", "人员同步Function出错！" + e.Message);
            }

        }
        private void SynA01()
        {
            string personId = PersonId;
            // "a,b" gives one call each for a and b; an empty PersonId gives a single call with an
            // empty id.
            string[] Ids=personId.Split(',');

            foreach (string AS00 in Ids)
            {
                SqlParameter[] spa = {
                new SqlParameter( "@A00", AS00),
               };
                DataSource.ExecuteNonQuery("SYNPerson_wh ", spa);
            }
        }
        
    }
}
