/*
 * Prepares printing of one unit's report set together with its covers. In group mode ("G") it
 * reads every Tid of the unit/catalog/group relation in orderid order and joins them with '|'.
 * Otherwise it uses the single theTid. It then checks that the catalog and group ids are plain
 * file names, passes their CoverTemp .cll paths to keepCellFileExist, and puts the cover position
 * list into the context. Any failure is reported to the view under "exception".
 */
using System;
using System.Data;
using System.Linq;
using System.Web;

using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Web.DingZhi.Cover;

namespace SolraDex.Stat.Web.MeldaLin.Print
{
    class PrintOutGT : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                // request returns null for a missing parameter, so ToString throws here. The
                // action then goes straight to the catch with nothing yet in the context.
                string theKong = request["theKong"].ToString();
                string theCover = request["theCover"].ToString();
                string theZhiBiao = request["theZhiBiao"].ToString();
                string theUid = request["theUid"].ToString();
                string theGid = request["theGid"].ToString();
                string theCid = request["theCid"].ToString();
                string theTid = request["theTid"].ToString();
                string theType = request["theType"].ToString();
                form.Ctx.Put("pUid", theUid);
                form.Ctx.Put("pCid", theCid);
                form.Ctx.Put("pGid", theGid);
                form.Ctx.Put("theKong", theKong);
                form.Ctx.Put("theCover", theCover);
                form.Ctx.Put("theZhiBiao", theZhiBiao);
                string pathsStr = "";
                string sql = "";
                if (theType == "G")
                {
                    sql = "select Tid from dbo.Stat_RptUnitRptRelate where uid='{0}' and cid='{1}' and gid='{2}' order by orderid";
                    sql = string.Format(sql, SqlText(theUid), SqlText(theCid), SqlText(theGid));
                    DataTable dtTids = DataSource.ExecuteQuery(sql);
                    if (dtTids.Rows.Count > 0)
                    {
                        // Joins the Tids with '|' in the order the query returns them. With no
                        // rows, pathsStr stays empty.
                        foreach (DataRow drTid in dtTids.Rows)
                        {
                            if (pathsStr == "")
                            {
                                pathsStr = "" + drTid["Tid"];
                            }
                            else
                            {
                                pathsStr = pathsStr + "|" + drTid["Tid"];
                            }
                        }
                    }
                }
                else
                {
                    pathsStr = theTid;
                }
                // pathsStr is stored before the id check below, so the view still receives it if
                // that check throws.
                form.Ctx.Put("pathsStr", pathsStr);
                //取封面路径
                if (!IsPlainName(theCid) || !IsPlainName(theGid))
                {
                    throw new ArgumentException("Invalid cover id.");
                }
                // The catalog cover and the group cover each get a .cll path in CoverTemp named
                // after their id, and each path is passed with its id to keepCellFileExist.
                string coverPath = Constant.AppPath + "modules\\Stat\\doc\\CoverTemp\\" + theCid + ".cll";
                dlgCoverAction.keepCellFileExist(coverPath, theCid);
                //取组号封面ID
                string gidStr = Constant.AppPath + "modules\\Stat\\doc\\CoverTemp\\" + theGid + ".cll";
                dlgCoverAction.keepCellFileExist(gidStr, theGid);
                form.Ctx.Put("unitInfoList", SolraDex.Stat.Web.DingZhi.Cover.dlgCoverAction.turnCoverPosList(theUid, theCid, theGid));
            }
            catch (Exception ex)
            {
                form.Ctx.Put("exception", ex);
            }
            return mapping.FindForward("success");
        }

        private static bool IsPlainName(string value)
        {
            // Rejects values that contain a slash or backslash, and the names "." and "..". This
            // keeps each id to one file name inside CoverTemp. The argument is never null here,
            // because the ToString calls above would already have thrown.
            return value.IndexOfAny(new[] { '/', '\\' }) < 0 && value != "." && value != "..";
        }

        private static string SqlText(string value)
        {
            // Doubles every single quote so the value fits inside a quoted SQL literal. Null
            // becomes an empty string.
            return (value ?? "").Replace("'", "''");
        }
    }
}
