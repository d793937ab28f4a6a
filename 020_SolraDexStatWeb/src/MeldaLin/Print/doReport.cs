/*
 * Two print actions and a small row type. PrintOut prepares the preview and print page: it
 * resolves the catalog id from the session's current period, splits the Paths parameter and
 * creates a per-user output folder. It then makes sure cover cell files exist for the catalog and
 * for each path entry, and puts cover position lists for the catalog's matched groups into the
 * context. PrintOutSelect lists the templates a unit is related to within one catalog and group,
 * each with its name and check-state description, as PrintOutSelectItem objects. Both actions
 * report errors through the context and always forward to success.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Stat.Web.DingZhi.Cover;

namespace SolraDex.Stat.Web.MeldaLin.Print
{
	/// <summary>
	/// 预览、打印
	/// </summary>
	class PrintOut : SolraDex.ezWeb.Controller.Action
	{
		/// <summary>
		/// Shared logger that Execute and CreateStatExcelDir use to record exception messages and
		/// stack traces.
		/// </summary>
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(PrintOut));
		#region Method - public Print_Result Execute(  )
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                // The session's CurrentPid is looked up in the period-catalog relation to get the
                // catalog id; a null scalar result makes ToString throw, which lands in the catch
                // block.
                string tempCid = Convert.ToString(HttpContext.Current.Session["CurrentPid"]);
                string sqlquery = @"select cid from [Stat_RptPeriodsCatalog_R] where [Pid]='" + SqlText(tempCid) + "'";
                string pCid = DataSource.ExecuteScalar(sqlquery).ToString();
                // Every one of these request values is required; a missing one throws in ToString,
                // and the view then gets only the exception.
                string kong = request["theKong"].ToString();
                string cover = request["theCover"].ToString();
                string zhibiao = request["theZhiBiao"].ToString();
                string Uid = request["theUid"].ToString();
                string flag = request["flag"].ToString();
                string Paths = request["Paths"].ToString();
                // Paths holds two parts split at the first '$': the text after it becomes arrtype,
                // the text before it the path list. For 'g1|t1|$2', arrtype is '2' and Paths is
                // 'g1|t1|'. Without a '$', arrtype is the whole text and the next Substring
                // throws.
                string arrtype = Paths.Substring(Paths.IndexOf('$') + 1, Paths.Length - 1 - Paths.IndexOf('$'));
                Paths = Paths.Substring(0, Paths.IndexOf('$'));

                form.Ctx.Put("arrtype", arrtype);
                form.Ctx.Put("pUid", Uid);
                form.Ctx.Put("pCid", pCid);
                form.Ctx.Put("theKong", kong);
                form.Ctx.Put("theCover", cover);
                form.Ctx.Put("theZhiBiao", zhibiao);
                form.Ctx.Put("flag", flag);

                string unitName = Convert.ToString(DataSource.ExecuteScalar(string.Format("select name from stat_RptUnits where Uid='{0}'", SqlText(Uid))));
                string perName = Convert.ToString(DataSource.ExecuteScalar(string.Format("select name from stat_rptcatalog where Cid='{0}'", SqlText(pCid))));
                //统一日期格式
                string ExcelName = unitName.Trim() + perName.Trim() + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");

                // Trailing backslashes and spaces are trimmed, and a null configured path becomes
                // empty, in which case the Path.Combine calls below build a relative path.
                string templateZIPPath = (StatWebConstant.Instance.TemplateZIPPath ?? "").TrimEnd('\\', ' ');
                form.Ctx.Put("templateZIPPath", templateZIPPath);

                // The output folder nests the session's user_id, then a name built from the
                // trimmed unit name, catalog name and the current time to the second. Two runs for
                // the same unit in the same second therefore share one folder.
                string statExcelPath = Path.Combine(templateZIPPath, "报表Excel");
                statExcelPath = Path.Combine(statExcelPath, HttpContext.Current.Session["user_id"] + "");
                statExcelPath = Path.Combine(statExcelPath, ExcelName);

                // 创建文件夹
                CreateStatExcelDir(statExcelPath);

                form.Ctx.Put("statExcelPath", statExcelPath);
                form.Ctx.Put("statExcelDirNamePath", ExcelName);

                string oldPaths = Paths;
                string _Paths = "";
                // Removes every 'pCid|' from Paths, while oldPaths keeps the full list for the
                // cover loop; an occurrence of pCid not followed by '|' stays in place.
                if (Paths.IndexOf(pCid) > -1)
                {
                    _Paths = pCid + "|";
                    Paths = Paths.Replace(_Paths, "");
                }

                string sql = "SELECT Gid FROM dbo.Stat_RptGroupsCatalog_R WHERE cid='" + SqlText(pCid) + "'";
                DataTable dtGid = DataSource.ExecuteQuery(sql);
                string gidstr = "";
                string words = "";
                string gid = "";
                string _gid = "";
                if (dtGid.Rows.Count > 0)
                {
                    // Each group of the catalog has its 'gid|' entries removed from Paths and is
                    // added to the comma-separated gidstr. After the loop, Paths holds only
                    // entries that are neither the catalog nor one of its groups.
                    foreach (DataRow dr in dtGid.Rows)
                    {
                        gid = dr["Gid"] + "";
                        if (Paths.IndexOf(gid) > -1)
                        {
                            _gid = gid + "|";
                            Paths = Paths.Replace(_gid, "");
                        }
                        if (gidstr == "")
                        {
                            gidstr = gid;
                        }
                        else
                        {
                            gidstr = gidstr + "," + gid;
                        }
                    }
                }
                form.Ctx.Put("gidsStr", gidstr);
                form.Ctx.Put("pathsStr", Paths);

                //打印封面
                string coverpath = SolraDex.ezWeb.Constant.AppPath + "modules\\Stat\\doc\\CoverTemp\\" + pCid + ".cll";
                // Ensures the catalog's cover cell file, named after pCid under CoverTemp, exists.
                dlgCoverAction.keepCellFileExist(coverpath, pCid);

                //拆分表名
                string[] pathssplit = oldPaths.Split('|');
                //拆分分表
                int count = 0;
                string templateCoverpath = "";

                for (int i = 0; i < pathssplit.Length; i++)
                {
                    string strrr = pathssplit[i];

                    // Entries of the original list that are group ids of this catalog are counted
                    // and collected in words, in the order they appear in Paths.
                    if (strrr != "" && Array.IndexOf(gidstr.Split(','), strrr) > -1)
                    {
                        if (words == "")
                        {
                            words = strrr;
                        }
                        else
                        {
                            words = words + "," + strrr;
                        }
                        count++;
                    }
                    // Every non-empty entry with no invalid file-name character and no '..' gets
                    // its template cell file under doc\temp ensured; other entries are skipped
                    // without error.
                    if (strrr != "" && strrr.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && strrr.IndexOf("..") < 0)
                    {
                        templateCoverpath = SolraDex.ezWeb.Constant.AppPath + "modules\\Stat\\doc\\temp\\" + pathssplit[i] + ".cll";
                        dlgCoverAction.keepCellFileExist(templateCoverpath, pathssplit[i]);
                    }
                }
                //分表个数
                form.Ctx.Put("count", count);
                //判断是否是匹配分表的封面
                string[] words3 = words.Split(',');
                // Split always returns at least one element, so with no matched group
                // unitInfoList0 is still put, built from an empty group id. Otherwise the keys run
                // from unitInfoList0 up to count minus one.
                for (int i = 0; i < words3.Length; i++)
                {
                    form.Ctx.Put("unitInfoList" + i, dlgCoverAction.turnCoverPosList(Uid, pCid, words3[i]));
                }
            }
            catch (Exception exception)
            {
                // The exception is both logged and put into the context, and the forward stays
                // success.
                form.Ctx.Put("exception", exception);
                log.Error(exception.Message);
                log.Error(exception.StackTrace);
            }
            return mapping.FindForward("success");            
        }
        #endregion
        #region 新创建 报表Excel文件夹 - private void CreateStatExcelDir(string statExcelPath)
        /// <summary>
        /// Creates the folder only when it is missing. A failure is logged and swallowed, so
        /// Execute continues and still publishes statExcelPath.
        /// </summary>
        private static void CreateStatExcelDir(string statExcelPath)
        {
            try
            {
                // 创建文件夹
                if (!Directory.Exists(statExcelPath))
                {
                    SolraDex.BAP.Util.FileUtil.CreateDirectory(statExcelPath);
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
            }
        }
        #endregion
        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal; null gives an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
    }
	class PrintOutSelect : SolraDex.ezWeb.Controller.Action 
	{
		#region Method - public Print_Result Execute(  )
		/// <summary>
		/// Lists the templates related to unit focusUid in catalog focusCid and group focusGid. All
		/// four request values must be present; a missing one throws, and the catch then puts an
		/// empty items list.
		/// </summary>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			try
			{
				//0.Parameter_Declare
				string cc = "";
				string fc = "";
				string gc = "";
				string tc = "";
				//0.Parameter_Val_Analyse
				cc = request["focusUid"].ToString();
				fc = request["focusCid"].ToString();
                gc = request["focusGid"].ToString();
				tc = request["focusTid"].ToString();
				form.Ctx.Put("uid",cc);
				form.Ctx.Put("cid",fc);
				form.Ctx.Put("gid",gc);
				form.Ctx.Put("tid",tc);
				//1.Query_Data_List
				//1.1.Get_RptUnitRptRelate
				string tsql1 = @"select [Tid] from [Stat_RptUnitRptRelate] where [Uid]='" + SqlText(cc) + @"' and [Cid]='"+SqlText(fc)+@"' and [Gid]='"+SqlText(gc)+@"'";
				DataTable dt1 = DataSource.ExecuteQuery(tsql1);
				string tsql2 = @"select [Tid],[name] from [Stat_RptTemplates] where [Gid]='" + SqlText(gc) + @"'";
				DataTable dt2 = DataSource.ExecuteQuery(tsql2);
				string tsql3 = @"select * from [Stat_RptCheckStateDesc]";
				DataTable dt3 = DataSource.ExecuteQuery(tsql3);
				// Check states are kept in a per-catalog table whose name ends with the Cid;
				// SqlName keeps that name one bracketed identifier.
				string tsql4 = @"select * from [Stat_RptCheckState"+SqlName(fc)+@"] where [Uid]='"+SqlText(cc)+@"'";
				DataTable dt4 = DataSource.ExecuteQuery(tsql4);
				ArrayList items = new ArrayList();
				// For each related Tid, FilePathTemp is the Tid and FilePathData wraps 'uid-tid'
				// in braces. Name comes from the first template row with that Tid. Checkout is the
				// description whose State equals the unit's state for that Tid, and a missing
				// match leaves Name or Checkout empty.
				foreach(DataRow dr in dt1.Rows)
				{
					PrintOutSelectItem item = new PrintOutSelectItem();
					item.FilePathTemp = dr["Tid"].ToString();
					item.FilePathData = "{"+cc+"-"+item.FilePathTemp+"}";
					item.Name = "";
					foreach(DataRow drs in dt2.Rows)
					{
						if(dr["Tid"].ToString() == drs["Tid"].ToString())
						{
							item.Name = drs["name"].ToString();
							break;
						}
					}
					item.Checkout = "";
					foreach(DataRow dradd in dt4.Rows)
					{
						if(dr["Tid"].ToString() == dradd["Tid"].ToString())
						{
							foreach(DataRow crached in dt3.Rows)
							{
								if(dradd["State"].ToString() == crached["State"].ToString())
								{
									item.Checkout = crached["StatDesc"].ToString();
									break;
								}
							}
							break;
						}
					}
					items.Add(item);
				}
				form.Ctx.Put("items",items);
			}
			catch 
			{
				// Any failure, including a missing parameter, gives the view an empty list instead
				// of an exception; the uid, cid, gid and tid values already put stay in the
				// context.
				form.Ctx.Put("items",new ArrayList());
			}
			return mapping.FindForward("success");
		}
		#endregion
		private static string SqlText(string value)
		{
			return value == null ? "" : value.Replace("'", "''");
		}
		private static string SqlName(string value)
		{
			return value == null ? "" : value.Replace("]", "]]");
		}
	}
	/// <summary>
	/// Plain row type for the print-selection view; each property only reads or writes its backing
	/// field.
	/// </summary>
	public class PrintOutSelectItem
	{
		private string name;
		private string checkout;
		private string filePathTemp;
		private string filePathData;

		public PrintOutSelectItem()
		{
		}
		public string Name
		{
			get{return name;}
			set{name = value;}
		}
		public string Checkout
		{
			get{return checkout;}
			set{checkout=value;}
		}
		public string FilePathTemp
		{
			get{return filePathTemp;}
			set{filePathTemp=value;}
		}
		public string FilePathData
		{
			get{return filePathData;}
			set{filePathData=value;}
		}
	}
}
