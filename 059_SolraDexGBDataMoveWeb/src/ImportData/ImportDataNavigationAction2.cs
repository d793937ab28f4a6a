/*
 * Reads an uploaded XML data file whose folder and name come from the session, cleans the A1201
 * text and maps each comma-separated entry to a zb01 dmcod in a new BJXA1201 column, then saves
 * the file back with its schema. Collected A00 values are narrowed by checkA00s to those already
 * in a01; if none exist, the request ends. Otherwise A1237 data sets month details for the view.
 * Rows whose codes could not all be mapped are gathered for the "dmcod" forward.
 */
using System;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using SolraDex.DataMove.Data;
using BuildXmlFile = SolraDex.DataMove.Web.ZALDETOR.ImportData.BuildXmlFile;

namespace SolraDex.GBDataMove.Web.ImportData
{
    class ImportDataNavigationAction2 : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string instMappingPath = HttpContext.Current.Session["FilePathname"].ToString();
            string instDataPath = HttpContext.Current.Session["FileName"].ToString();
            instMappingPath = instMappingPath.Replace("/", "\\");
            string path = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
            if (instMappingPath != null && instMappingPath != "")
            {
                path = path + instMappingPath;
            }
            DataSet ds = new DataSet();
            ds.ReadXml(path + "\\" + instDataPath, XmlReadMode.Auto);
            DataTable dd = ds.Tables[0];
            // The column must exist before checkA1201 writes mapped codes into it, and it is saved
            // by WriteXml below.
            if (!dd.Columns.Contains("BJXA1201")) dd.Columns.Add("BJXA1201", typeof(System.String));
            string ids = "";
            string A00s = "";
            string other = "";
            if (dd.Columns.Contains("A00"))
            {
                for (int i = 0; i < dd.Rows.Count; i++)
                {
                    string A00 = dd.Rows[i]["A00"].ToString();
                    // Line breaks and spaces are removed, so "12, 34\r\n" becomes "12,34" before
                    // lookup.
                    string A1201 = dd.Rows[i]["A1201"].ToString().Replace("\r\n", "").Replace(" ", "");
                    // A00 is appended only if its text does not already occur anywhere in ids.
                    if (ids.IndexOf(A00) < 0)
                    {
                        ids = ids == "" ? A00 : ids + "," + A00;
                    }
                    if (A1201 != "")
                    {
                        //去掉字符串中的换行符
                        dd.Rows[i]["A1201"] = dd.Rows[i]["A1201"].ToString().Replace("\r\n", "").Replace(" ", "");
                        //去掉字符串中的换行符
                        dd.Rows[i]["BJXA1212"] = dd.Rows[i]["BJXA1212"].ToString().Replace("\r\n", "").Replace(" ", "");
                        // When a lookup fails, the row's A00 is added to A00s (comma-joined) and
                        // its cleaned A1201 to other ('|'-joined). The two lists are used together
                        // in the Select below.
                        if (!checkA1201(A1201, ref dd, i))
                        {
                            A00s = A00s == "" ? A00 : A00s + "," + A00;
                            other = other == "" ? A1201 : other + "|" + A1201;
                        }
                    }

                }
            }
            // The cleaned table, including partial BJXA1201 values, is written back before any
            // forward is chosen.
            dd.WriteXml(path + "\\" + instDataPath, XmlWriteMode.WriteSchema);

            // checkA00s rewrites ids to the A00 values found in a01; with no match it returns
            // false and only isover is set.
            if (!checkA00s(ref ids))
            {
                form.Ctx.Put("isover", true);
                return mapping.FindForward("success");
            }

            //基础信息
            bool isfg = false;
            if (dd.Columns.Contains("A1237"))
            {
                //查询薪资表中是否已经存在当月的薪资表
                string sql = "select * from a12 where a00='" + SqlText(dd.Rows[0]["a00"].ToString()) + "' and datediff(month,a1237,'" + Convert.ToDateTime(dd.Rows[0]["a1237"].ToString()) + "')=0 ";
                DataTable ddd = DataSource.ExecuteQuery(sql);
                DateTime dt = Convert.ToDateTime(dd.Rows[0]["a1237"].ToString());
                string a1237 = dt.Year + "年" + dt.Month + "月";
                // Year and month are joined without padding, so month 5 adds "5" and month 11 adds
                // "11".
                string a12_A1237 = dt.Year.ToString() + dt.Month.ToString();
                if (ddd.Rows.Count > 0) isfg = true;

                BuildXmlFile build12 = new BuildXmlFile("A12", path);
                BuildXmlFile dd12 = new BuildXmlFile("A12", dd, path);
                form.Ctx.Put("a1237", a1237);
                form.Ctx.Put("a12_A1237", a12_A1237);
                form.Ctx.Put("a_ids", "A12");
                form.Ctx.Put("isfg", isfg);
                form.Ctx.Put("a01_ids", ids);
            }

            if (other != "")
            {
                if (checkA00s(ref A00s))
                {
                    // a0101 is filled per row from a01 by A00; a missing a01 row gives an empty
                    // string.
                    dd.Columns.Add("a0101", typeof(System.String));
                    for (int j = 0; j < dd.Rows.Count; j++)
                    {
                        dd.Rows[j]["a0101"] = Convert.ToString(DataSource.ExecuteScalar("select a0101 from a01 where a00 ='" + SqlText(dd.Rows[j]["A00"].ToString()) + "'"));
                    }
                    // Replace turns the lists into quoted IN lists, e.g. "1,2" becomes ('1','2').
                    DataRow[] drsss = dd.Select(" a00 in ('" + A00s.Replace(",", "','") + "') and a1201 in ('" + other.Replace("|", "','") + "')");
                    form.Ctx.Put("persondt", dd);
                    form.Ctx.Put("persondr", drsss);

                    return mapping.FindForward("dmcod");
                }
            }

            return mapping.FindForward("success");
        }

        /// <summary>
        ///修改查询重复的人员ID
        /// </summary>
        /// <param name="a00s">重复的ID</param>
        /// <returns></returns>
        private bool checkA00s(ref string a00s)
        {
            bool bl = false;
            // Quotes are doubled first, then each comma becomes "','", giving one quoted value per
            // id.
            string sql = "select  a00 from a01 where a00 in('" + SqlText(a00s).Replace(",", "','") + "')";
            DataTable dd = DataSource.ExecuteQuery(sql);
            // a00s is replaced only when rows are found; otherwise it keeps its input and false is
            // returned.
            if (dd.Rows.Count > 0)
            {
                a00s = "";
                for (int i = 0; i < dd.Rows.Count; i++)
                {
                    string just = dd.Rows[i]["A00"].ToString();
                    a00s = a00s == "" ? just : a00s + "," + just;
                }
                bl = true;
            }
            return bl;
        }

        /// <summary>
        /// Each comma-separated part is matched against dmcpt, inpabr, dmabr1 or dmabr2. The first
        /// miss returns false, leaving codes already appended to row j. Empty input returns true.
        /// </summary>
        private bool checkA1201(string a1201, ref DataTable dd, int j)
        {
            bool bl = true;
            if (a1201.Length > 0)
            {
                string[] a1201s = a1201.Split(',');
                for (int i = 0; i < a1201s.Length; i++)
                {
                    string value = SqlText(a1201s[i].ToString());
                    string sql = "select dmcod from zb01 where dmcpt ='" + value + "' or inpabr ='" + value + "' or dmabr1 ='" + value + "' or dmabr2 ='" + value + "'";
                    DataTable ds = DataSource.ExecuteQuery(sql);
                    if (ds.Rows.Count > 0)
                    {
                        // The first match's dmcod is appended: empty BJXA1201 plus "X" gives "X",
                        // then "Y" gives "X,Y".
                        dd.Rows[j]["BJXA1201"] = dd.Rows[j]["BJXA1201"].ToString().Replace("\r\n", "").Replace(" ", "") == "" ? ds.Rows[0]["dmcod"].ToString() : dd.Rows[j]["BJXA1201"].ToString().Replace("\r\n", "").Replace(" ", "") + "," + ds.Rows[0]["dmcod"].ToString();
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return bl;
        }

        private static string SqlText(string value)
        {
            // Single quotes are doubled so values can sit inside quoted SQL literals; null becomes
            // "".
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
