/*
 * Prepares the view context for the paste page: it puts a newline string, an empty Hashtable, a
 * fresh Guid, constants, several utility instances and the action itself into form.Ctx, then
 * returns the "success" forward. Because the action is stored under "this", its public helper
 * methods below can be called from the view.
 */
using System.Collections;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;

using SolraDex.Stat.Data;
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Web;
using SolraDex.Stat.Web.Util;

namespace SolraDex.Stat.Web
{
    internal class Paste : SolraDex.ezWeb.Controller.Action
    {
        #region IAction 成员

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            form.Ctx.Put("newLine", System.Environment.NewLine);
            form.Ctx.Put("hash", new Hashtable());
            form.Ctx.Put("guid", System.Guid.NewGuid());
            form.Ctx.Put("this", this);
            form.Ctx.Put("StatWebConstant", StatWebConstant.Instance);
            form.Ctx.Put("rightUtil", new RightUtil2());
            form.Ctx.Put("submitUtil", new SubmitUtil());
            form.Ctx.Put("DataSource", new DataSource());
            return mapping.FindForward("success");
        }

        #endregion

        #region 实用方法
        public System.Guid NewGuid()
        {
            return System.Guid.NewGuid();
        }

        public string NewGuid2String()
        {
            return NewGuid().ToString();
        }

        public string TrimTableName(string input)
        {
            // Removes every run of word characters followed by a dot, e.g. "dbo.Stat_RptUnits"
            // becomes "Stat_RptUnits" and "a.b.c" becomes "c".
            string result = Regex.Replace(input, @"\w+\.", "");
            return result;
        }

        public DateTime GetDateTime(int year, int month, int day)
        {
            return new DateTime(year, month, day);
        }

        /// <summary>
        /// 字符串转换为Guid
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public System.Guid Guid(string guid)
        {
            // Null or empty input yields a new random Guid rather than Guid.Empty; other text that
            // is not a Guid makes the constructor throw.
            if (string.IsNullOrEmpty(guid))
            {
                return System.Guid.NewGuid();
            }
            else
            {
                return new System.Guid(guid);
            }
        }
        public bool IsMatch(string input, string pattern)
        {
            return Regex.IsMatch(input, pattern);
        }
        public bool FileIsExist(string fiel)
        {
            return File.Exists(fiel);
        }
        #endregion
    }
}
