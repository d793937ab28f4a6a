/*
 * Writes the Stat_RptPostil rows for one unit and template into a UTF-8 text file under
 * modules\stat\doc\pizhu. It passes the file's web path to the view as filePath. Type C writes
 * only the first row's val to PZ{tid}.txt. Any other type writes every row, with group, template
 * and cell headings, to PZ{cid}.txt.
 */
using System;
using System.Text;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using System.IO;
using NVelocity.Context;
using SolraDex.ezWeb;

namespace SolraDex.Stat.Web.MeldaLin
{
   class DownloadPZAction:Action
    {
        public DownloadPZAction()
        {
        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string uid = request["uid"] == null ? "" : request["uid"];
            string Cid = request["cid"] == null ? "" : request["cid"];
            string Tid = request["tid"] == null ? "" : request["tid"];
            string type = request["type"] == null ? "" : request["type"];
            string isDi = "";
            // The table name is built from cid inside brackets, with ']' doubled so cid cannot end
            // the bracketed name early.
            string postilTbl = "[Stat_RptPostil" + Cid.Replace("]", "]]") + "]";
            string sql = "select A.tid as tid,B.gid as gid,T.name as Tname,G.name as Gname,A.RelRid as RelRid,A.RowId as RowId,A.ColId as ColId,A.val as val from " + postilTbl + " A left join Stat_RptUnitRptRelate as B on A.uid = B.uid and A.tid = B.tid left join Stat_RptTemplates as T on A.tid = T.tid left join Stat_RptGroups as G on G.gid = B.gid where A.tid = '" + Tid.Replace("'", "''") + "' and A.uid='" + uid.Replace("'", "''") + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            String filePath = Constant.AppPath + "modules\\stat\\doc\\pizhu";

            if (!Directory.Exists(filePath))
            {
                SolraDex.BAP.Util.FileUtil.CreateDirectory(filePath);
            }
            string baseDir = Path.GetFullPath(filePath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            if (type == "C")
            {
                filePath = filePath + "\\PZ" + Tid + ".txt";
            }
            else
                filePath = filePath + "\\PZ" + Cid + ".txt";

            // The resolved target must lie under the pizhu folder; otherwise nothing is written
            // and filePath is empty.
            if (!Path.GetFullPath(filePath).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                form.Ctx.Put("filePath", isDi);
                return mapping.FindForward("success");
            }


            // Existing file content is overwritten, since append is false.
            StreamWriter sw = new StreamWriter(filePath, false, Encoding.UTF8);
            String nowGroupId = "";
            string nowTid = "";
            if (type == "C")
            {
                // For type C the link is set only when a row exists, though an empty file is still
                // created.
                if (dt.Rows.Count > 0)
                {
                    string strText = dt.Rows[0]["val"].ToString();
                    sw.WriteLine(strText);
                    isDi = "/modules/stat/doc/pizhu/PZ" + Tid + ".txt";
                }
            }
            else
            {
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        string strSpace = "";
                        string tempgrp = "";
                        string temptbl = "";
                        // RelRid picks the area label: below 0 gives 框外, 1–100 数据区域, 101–200 特殊区域,
                        // and 0 or above 200 名册区. For example, 150 gives 特殊区域. A non-integer
                        // RelRid makes int.Parse throw.
                        int iRelRid = int.Parse(dr["RelRid"] + "");
                        if (iRelRid < 0)
                        {
                            strSpace = "框外";
                        }
                        else if (iRelRid > 0 && iRelRid <= 100)
                        {
                            strSpace = "数据区域";
                        }
                        else if (iRelRid > 100 && iRelRid <= 200)
                        {
                            strSpace = "特殊区域";
                        }
                        else
                        {
                            strSpace = "名册区";
                        }
                        // Group and template headings are written only when gid or tid differs
                        // from the previous row. Rows must therefore arrive grouped to avoid
                        // repeated headings.
                        if (nowGroupId != dr["gid"] + "")
                        {
                            tempgrp = "*" + dr["Gname"] + "\r\n";
                        }
                        if (nowTid != dr["tid"] + "")
                        {
                            temptbl = "**" + dr["Tname"] + "\r\n";
                        }

                        string text = tempgrp + temptbl + "***[" + strSpace + "，行" + dr["RowId"] + "，列" + dr["ColId"] + "]\r\n" + dr["val"] + "\r\n";
                        sw.WriteLine(text);
                        nowGroupId = dr["gid"] + "";
                        nowTid = dr["tid"] + "";
                    }
                }
                // Other types return the link even when no rows were written.
                isDi = "/modules/stat/doc/pizhu/PZ" + Cid + ".txt";
            }

            sw.Flush();
            sw.Close();

            form.Ctx.Put("filePath", isDi);

            return mapping.FindForward("success");
        }
    }
}
