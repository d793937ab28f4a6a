/*
 * Runs a person synchronisation in the background. runwork starts a new thread that passes each
 * comma-separated id in PersonId to DataSource.ExecuteNonQuery with "SYNPerson_wh " and an @A00
 * parameter. The thread then records success or the error message in SynA01Log.txt through
 * WriteMyLog. runwork returns at once, and the lock covers only the starting of the thread.
 */
using System;
using System.Data.SqlClient;
using System.Threading;

namespace SolraDex.GBXXGL.Web
{
    public class ThreadWork
    {        
        public ThreadWork()
        {
        }

        /// <summary>
        /// 带参的构造函数
        /// </summary>
        /// <param name="personID"></param>
        public ThreadWork(string personID)
        {
            this.PersonId = personID;
        }

        public void runwork()
        {
            lock (this)
            {
                Thread pThread = new Thread(new ThreadStart(dowork));
                pThread.Start();
            }
        }

        private WriteMyLog log;

        /// <summary>
        /// Every exception is caught here, so none leaves the thread. Ids after the one that failed
        /// are not processed.
        /// </summary>
        private void dowork()
        {
            try
            {
                this.SynA01();
                log = new WriteMyLog("SynA01Log.txt", "人员同步Function成功！");
            }
            catch (Exception ex)
            {
                log = new WriteMyLog("SynA01Log.txt", "人员同步Function出错！" + ex.Message);
            }
            finally
            {

            }
        }

        private void SynA01()
        {
            string[] a0m;
            string m00List;
            m00List = this.PersonId;
            // An empty PersonId still yields one empty id, so one call is made.
            a0m = m00List.Split(',');
            for (int i = 0; i < a0m.Length; i++)
            {
                SqlParameter[] sqlpram = new SqlParameter[]
				{
					new SqlParameter("@A00", a0m[i])
				};
                DataSource.ExecuteNonQuery("SYNPerson_wh ", sqlpram);
            }
        }

        public string PersonId
        {
            get { return personId; }
            set { personId = value; }
        }
        private string personId = "";
    }
}
