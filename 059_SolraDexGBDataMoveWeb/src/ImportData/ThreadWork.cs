/*
 * Runs person synchronisation on a background thread. runwork starts a new thread on dowork, which
 * splits PersonId on commas and calls the stored procedure SYNPerson_Function once per piece,
 * passing it as @A00. The outcome, success or the exception message, is handed to a new WriteLog
 * with the name SynA01Log.txt. runwork returns as soon as Start is called, so the caller never
 * sees the result.
 */
using System;
using System.Data.SqlClient;
using System.Threading;

using SolraDex.DataMove.Data;

namespace SolraDex.GBDataMove.Web.ImportData
{
    /// <summary>
    /// 多线程调用工作类
    /// </summary>
    public class ThreadWork
    {
        private WriteLog log ;
        #region 属性

        public string PersonId
        {
            get { return personId; }
            set { personId = value; }
        }
        private string personId = "";

        #endregion        
        #region 构造

        public ThreadWork() { }

        public ThreadWork(string personID)
        {
            this.PersonId = personID;
        }

        #endregion
        #region 阻塞线程 等待线程起来

        public void runwork()
        {
            // The lock only covers creating and starting the thread; the synchronisation itself
            // runs outside it.
            lock (this)
            {
                Thread myThreads;
                //开启工作线程

                myThreads = new Thread(new ThreadStart(dowork));
                myThreads.Start();
            }
        }
        #endregion
        /// <summary>
        /// 开启线程工作
        /// </summary>
        private void dowork()
        {
            try
            {
                //人员同步Function
                SynA01();
                log = new WriteLog("SynA01Log.txt", "人员同步Function成功！");
            }
            catch (Exception ex) {
                log = new WriteLog("SynA01Log.txt", "人员同步Function出错！" + ex.Message);
            }
            finally
            {
            }
        }
        /// <summary>
        /// 同步Ａ01
        /// </summary>
        private void SynA01()
        {
            string selectDataStr = PersonId;
            // Example: "12,34" gives two procedure calls, one with 12 and one with 34; an
            // exception on any call stops the remaining ones.
            string[] p00 = selectDataStr.Split(',');
            for (int i = 0; i < p00.Length; i++)
            {
                    SqlParameter[] paras = { new SqlParameter("@A00", p00[i]) };
                    DataSource.ExecuteNonQuery("SYNPerson_Function ",paras );
            }
        }
    }
}
