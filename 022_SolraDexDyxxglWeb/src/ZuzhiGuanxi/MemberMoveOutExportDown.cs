/*
 * Moves the selected people out through ZuzhiGuanxiData.MoveOutDataBase and then builds an export
 * file of them. The ids arrive as a comma list, and each one is moved in turn and logged into the
 * static Person.strLogNewrydc. Each is also removed from fssm.dbo.SMA01 when that database exists,
 * and a false result stops the loop. ExportFile then writes the export into a folder named by the
 * current tick count, and the context gets its path, the result flag and the person details. All
 * of this runs under the lock shared with MemberMoveOutKqxExportDown, which keeps the two actions
 * from mixing their log text.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using NVelocity.Context;
using System.Web;
using System.Data;
using SolraDex.DataMove.Data;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using System.IO;
using System.Data.SqlClient;
using SolraDex.Dyxxgl.Data.Person;
using System.Web.Configuration;
using SolraDex.Dyxxgl.Data;
using System.Text.RegularExpressions;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
	/// <summary>
	/// P008_T1_S01_新增_调出(组织关系)_导出并调出
	/// </summary>
	internal class MemberMoveOutExportDown : SolraDex.ezWeb.Controller.Action
	{
		public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			try
			{
	            string FlagAll = WebCommon.GetContextValue(form, request, "FlagAll");
	            string exportPath = SolraDex.ezWeb.Constant.AppPath + "modules\\dyxxgl\\view\\Manage\\ZuzhiGuanxi\\ZipFolder\\DataExport\\";
	            //创建导出临时文件夹
	            string Tick = System.DateTime.Now.Ticks.ToString();      //导出时间串
	            // DateTime ticks name a new subfolder per request, so exports made at different
	            // moments get separate folders.
	            exportPath += "//" + Tick + "//";
	            Directory.CreateDirectory(exportPath);

	            string personIDs = WebCommon.GetContextValue(form, request, "A00_dc");
	            personIDs = GetLastDelete(personIDs, ",");             //删掉最后的逗号
	            string[] ids = personIDs.Split(',');    //插入最后转接表用A00

	            //获取调出人员基本信息
	            DataTable dtpersonsth = TransferPerson.GetPersonDetails(ids);

	            // Turns a,b,c into a','b','c, the quoted form sent to exportPersonMoveFile and to
	            // the view. Split again, the parts are a', 'b' and 'c, so every use below strips
	            // the quotes.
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
				// Locks the static object owned by MemberMoveOutKqxExportDown, so only one of the
				// two export actions at a time builds, writes and clears the shared static log
				// strings.
				lock (MemberMoveOutKqxExportDown.logSync)
				{
				if (personIDs.Trim().Length > 0)
	            {
	                for (int i = 0; i < pids.Length; i++)
					{
						// A false result ends the loop before that person is logged. Earlier calls
						// are not undone here, and the export below still runs.
						flag = ZuzhiGuanxiData.MoveOutDataBase(pids[i].ToString().Replace("'", ""), zwzz, bdlb, dwrq);
						if (flag == "false") { break; }
						strSql2 = "select A0101 as 党员名 from A01 where A00='" + pids[i].ToString().Replace("'", "") + "'";
						logPersonId += pids[i].ToString().Replace("'", "") + ",";
						dt2 = DataSource.ExecuteQuery(strSql2);
						Dyxxgl.Data.Person.Person.strLogNewrydc = Dyxxgl.Data.Person.Person.strLogNewrydc + "人员调出:" + CodeSimple.getLogStringByDataTable(dt2, 0) + "人员ID," + pids[i].ToString().Replace("'", "") + ";调出时间," + dwrq + ";";

						#region 组织关系转接使用FSSM数据库则删除掉，解决组织转接报错
						string sql = "select * from master.sys.databases where  name ='fssm'";
						var dtFssm = DataSource.ExecuteQuery(sql);
						if (dtFssm.Rows.Count > 0)
						{
							string fssmId = string.Empty;
							string gfx_sql = "select a3707c from a37 where a00='{0}' and a3799=1";
							gfx_sql = string.Format(gfx_sql, pids[i].ToString().Replace("'", ""));
							fssmId = Convert.ToString(DataSource.ExecuteScalar(gfx_sql));

							gfx_sql = "delete  from fssm.dbo.SMA01 where  MobileID ='{0}' and a0101 in (select a0101 from a01 where a00 ='{1}')";
							gfx_sql = string.Format(gfx_sql, fssmId, pids[i].ToString().Replace("'", ""));
							DataSource.ExecuteNonQuery(gfx_sql);

						}
						#endregion
					}
				}
				//生成导出数据库
				ExportFile ef = new ExportFile();
				ef.Path = exportPath;

				// exportPersonMoveFile returns the archive file name, so the view gets the tick
				// folder joined with that name.
				string exportZip = ef.exportPersonMoveFile("人员调出", personIDs, zwzz, dwrq, nodeid);    //return zip & rar file name

				form.Ctx.Put("path", Tick + "/" + exportZip);
				form.Ctx.Put("flag", flag);
				form.Ctx.Put("PersonIDs", personIDs);
				form.Ctx.Put("personsth", dtpersonsth);

				logType = DataOpType.E;
				IevLog ievlog = LogManage.getLogger(typeof(MemberMoveOutExportDown));
				Regex rx = new Regex(@",\b.*;");


				if (rx.IsMatch(Dyxxgl.Data.Person.Person.strLogNewrydc) && Dyxxgl.Data.Person.Person.strLogNewrydc != "")
				{
					ievlog.DataModify(Dyxxgl.Data.Person.Person.strLogNewrydc, Dyxxgl.Data.Person.Person.strLogOldrydc, "A01,C03,C05", logType, logPersonId);
					Dyxxgl.Data.Person.Person.strLogNewrydc = "";
					Dyxxgl.Data.Person.Person.strLogOldrydc = "";
				}
				}
			}
			catch (Exception)
			{
				// Any exception anywhere above, including folder creation or the export, sends the
				// "failed" forward.
				return mapping.FindForward("failed");
			}

			return mapping.FindForward("success");
		}
		//私有变量
		private string DwxxXML = "Dwxx.XML";
		private string RymdXML = "Rymd.XML";
        /// <summary>
        /// Filled from the session when the action object is constructed, so NODE_ID must be
        /// present at that point; it is the node passed to the export.
        /// </summary>
        private string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();
        /// <summary>
        /// Copies of the request values kept on the instance; strSql2 and dt2 serve as per-person
        /// scratch values in the loop.
        /// </summary>
        private string zwzz = "";
        private string dwrq = "";
        private string bdlb = "";
        private string strSql2 = "";
        private DataTable dt2;
        private SolraDex.ezWeb.Log.DataOpType logType;

        /// <summary>
        /// Drops one trailing sign character: "a,b," gives "a,b" and "a,," gives "a,". An empty
        /// string, or one not ending in the sign, comes back unchanged, and only a one-character
        /// sign can match the Length - 1 test.
        /// </summary>
        public static string GetLastDelete(string Str, string sign)
        {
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
        /// The same trim, done in place through ref.
        /// </summary>
        public static void GetLastDelete(ref string Str, string sign)
        {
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
