using System;
using System.Threading;
using System.Web;
using SolraDex.ezWeb.Action;
using System.Data.SqlClient;
using System.Data;

namespace SolraDex.GBXXGL.Web.GBCompare
{
	public class thdShenHeAllPerson
	{
		public int State = 0;  //0 待命  1 工作中  2 完成  3 错误
		public int Percent = 0;  //完成度 （ 0-100 ）
		public DateTime StartTime;  //开始时间
		public DateTime FinishTime;  //完成时间
		public DateTime ErrorTime;  //错误时间

		private string isbz = "0";  //是否开启边转边审功能

		public string IsBZ
		{
			set { this.isbz = value; }
			get { return this.isbz; }
		}

		public void runwork()
		{
			// The lock together with the State check stops a second worker from starting while one
			// is running; once the state is 2 or 3, another run can start.
			lock(this)
			{
				if (State == 1) return;
				State = 1;
				StartTime = DateTime.Now;
				Thread pthd = new Thread(new ThreadStart(dowork));
				pthd.Start();
			}
		}

		private void dowork()
		{
			try
			{
				ShenHeAllPerson();
				// State becomes 2 only when the procedure succeeded, because ShenHeAllPerson rethrows
				// its own exceptions.
				State = 2;
			}
			catch
			{
				ErrorTime = DateTime.Now;
				Percent = 0;
				State = 3;
			}
			finally
			{
				FinishTime = DateTime.Now;
				// Percent is always reset to 0 at the end, whether the run succeeded or failed.
				Percent = 0;
			}
	}

		//完成人员审核对比
		private void ShenHeAllPerson()
		{
			// Type 2 with an empty person list runs the comparison over all personnel, with
			// rebuild set to 1.
			SqlParameter[] param ={
										 new SqlParameter("@type","2"),
										 new SqlParameter("@personidstr",""),
										 new SqlParameter("@sqljoin",""),
										 new SqlParameter("@sqlwhere",""),
										 new SqlParameter("@isbz", this.isbz),
										 new SqlParameter("@isReBulit", 1)
			 };
			try
			{
				// Any database error is caught and rethrown here, so dowork reaches its error state
				// from this call.
				DataTable dataTable = DataSource.ExecuteQuery("proc_ComparePerson", param);
			}
			catch (Exception erro)
			{
				string ss = erro.Message;
				throw;
			}
		}
	}
}
