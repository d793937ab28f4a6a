/*
 * Moves selected people out through ZuzhiGuanxiData.MoveOutDataBase_kqx without producing an
 * export file. For each id it reads the person's bjxa0112 and passes it to the data layer, along
 * with zwjd_value and the job, date and change-type values. A false result stops the loop. Log
 * text for each moved person builds up in the static Person.strLogNewrydc and is written once, and
 * the context receives the flag, the quoted id list and the person details.
 */
using SolraDex.DataMove.Data;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using NVelocity.Context;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    internal class MemberMoveOutKqxExportDown : Action
    {
        /// <summary>
        /// Read from the session when the object is constructed, so NODE_ID must exist at that
        /// point.
        /// </summary>
        private string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
        private string zwzz = "";
        private string dwrq = "";
        private string bdlb = "";
        private string strSql2 = "";
        private DataTable dt2;
        private SolraDex.ezWeb.Log.DataOpType logType;
        /// <summary>
        /// Shared lock object; MemberMoveOutExportDown locks it too, so the two actions never run
        /// their move and log sections at the same time.
        /// </summary>
        internal static readonly object logSync = new object();

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personIDs = WebCommon.GetContextValue(form, request, "A00_dc");
            string personfieldids = WebCommon.GetContextValue(form, request, "A00_kqx_dc");
            string zwjd_value = WebCommon.GetContextValue(form, request, "zwjd_value");
            // Only one trailing comma is removed. ids feeds GetPersonDetails, and pids below holds
            // the quoted parts, which have their quotes stripped at each use.
            personIDs = GetLastDelete(personIDs, ",");             //删掉最后的逗号
            string[] ids = personIDs.Split(',');    //插入最后转接表用A00

            //获取调出人员基本信息
            DataTable dtpersonsth = TransferPerson.GetPersonDetails(ids);

            // For example, "a,b" becomes "a','b", and splitting that on commas gives a' and 'b.
            personIDs = personIDs.Replace(",", "','");
            string[] pids = personIDs.Split(',');                                 //取得导出人员列表
            string zwzz = WebCommon.GetContextValue(form, request, "C0327_dc");                //职务职级
            this.zwzz = zwzz;
            string dwrq = WebCommon.GetContextValue(form, request, "C0317_dc");                //党务日期
            this.dwrq = dwrq;
            string bdlb = WebCommon.GetContextValue(form, request, "C0307_dc");                //变动类别
            this.bdlb = bdlb;
            string logPersonId = "";                                        //记录人员日志信息
            string flag = "true";
            // The move loop and the log write sit inside the lock because both read and clear the
            // static log strings.
            lock (logSync)
            {
            if (personIDs.Trim().Length > 0)
            {
                for (int i = 0; i < pids.Length; i++)
                {
                    string sql = "select bjxa0112 from a01 where a00 = '" + pids[i].ToString().Replace("'", "") + "'";
                    DataTable dtsql = DataSource.ExecuteQuery(sql);
                    // Needs an a01 row for each id, since Rows[0] is read; its bjxa0112 goes to
                    // the data layer along with zwjd_value.
                    flag = ZuzhiGuanxiData.MoveOutDataBase_kqx(pids[i].ToString().Replace("'", ""), zwjd_value, dtsql.Rows[0].ItemArray[0].ToString(), zwzz, bdlb, dwrq);
                    // Stops at the first false. That person is not logged, and earlier ones are
                    // not undone here.
                    if (flag == "false") { break; }
                    strSql2 = "select A0101 as 党员名 from A01 where A00='" + pids[i].ToString().Replace("'", "") + "'";
                    logPersonId += pids[i].ToString().Replace("'", "") + ",";
                    dt2 = DataSource.ExecuteQuery(strSql2);
                    Dyxxgl.Data.Person.Person.strLogNewrydc = Dyxxgl.Data.Person.Person.strLogNewrydc + "人员调出:" + CodeSimple.getLogStringByDataTable(dt2, 0) + "人员ID," + pids[i].ToString().Replace("'", "") + ";调出时间," + dwrq + ";";
                }
            }
            form.Ctx.Put("flag", flag);
			form.Ctx.Put("PersonIDs", personIDs);
			form.Ctx.Put("personsth", dtpersonsth);

			logType = DataOpType.E;
			// The logger is taken for the MemberMoveOutExportDown type, so entries from both
			// actions are logged under that type.
			IevLog ievlog = LogManage.getLogger(typeof(MemberMoveOutExportDown));
			Regex rx = new Regex(@",\b.*;");


			// The log is written only when the text has a comma followed by a word character
			// before a later semicolon; both static strings are cleared afterwards.
			if (rx.IsMatch(Dyxxgl.Data.Person.Person.strLogNewrydc) && Dyxxgl.Data.Person.Person.strLogNewrydc != "")
			{
				ievlog.DataModify(Dyxxgl.Data.Person.Person.strLogNewrydc, Dyxxgl.Data.Person.Person.strLogOldrydc, "A01,C03,C05", logType, logPersonId);
				Dyxxgl.Data.Person.Person.strLogNewrydc = "";
				Dyxxgl.Data.Person.Person.strLogOldrydc = "";
			}
            }
			return mapping.FindForward("success");
		}
		/// <summary>
		/// 删掉符号
		/// </summary>
		/// <param name="Str"></param>
		/// <param name="sign"></param>
		/// <returns></returns>
		public static string GetLastDelete(string Str, string sign)
        {
            // Removes a single trailing sign, so "1,2," becomes "1,2"; an empty input returns
            // unchanged.
            if (Str.Length > 0)
            {
                if (Str.LastIndexOf(sign) == Str.Length - 1)
                {
                    Str = Str.Substring(0, Str.Length - 1);
                }
            }
            return Str;
        }
        /// <summary>
        /// 删掉符号
        /// </summary>
        /// <param name="Str"></param>
        /// <param name="sign"></param>
        public static void GetLastDelete(ref string Str, string sign)
        {
            // In-place version of the same trim, through ref.
            if (Str.Length > 0)
            {
                if (Str.LastIndexOf(sign) == Str.Length - 1)
                {
                    Str = Str.Substring(0, Str.Length - 1);
                }
            }

        }
    }
}
