/*
 * Builds a one-line text summary of a reporting unit for the view. The summary always holds the
 * count of related organizations, can add party member counts and can add applicant counts. One
 * SELECT returns a single row whose columns are appended in a fixed order, depending on which
 * flags are present. The reading code walks those columns with a moving index in the same order.
 * The text, or an error message when uid is missing, is put into the context as result, and the
 * request always forwards to success.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;

namespace SolraDex.Stat.Web.MeldaLin.HuiZong
{
    public class GetUnitInfoShowAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string uid = request["uid"];
            // Only presence matters: any non-empty showParty or showApply switches its extra
            // counts on.
            string showParty = request["showParty"];
            string showApply = request["showApply"];
            if (string.IsNullOrEmpty(uid))
            {
                form.Ctx.Put("result", "填表单位信息获取失败！");
            }
            else
            {
                string result;
                int index = 0;
                // {0} is filled once by string.Format with uid after its quotes are doubled, and
                // every subquery reuses it.
                string sql = @"
                SELECT
                (SELECT COUNT(1) FROM dbo.Stat_RptUnitRel WHERE Uid = '{0}') AS unitCount";
                // The party block adds two columns right after unitCount: zsCount then ybCount,
                // split by A0141 and shown as formal and probationary members.
                if (!string.IsNullOrEmpty(showParty))
                {
                    sql += @"
                    ,(SELECT COUNT(1) FROM dbo.A01 WHERE BJXA0111 = 'P1' AND BJXA0112 IN (SELECT RelB00 FROM dbo.Stat_RptUnitRel WHERE Uid = '{0}') AND A0141 = '01') AS zsCount
                    ,(SELECT COUNT(1) FROM dbo.A01 WHERE BJXA0111 = 'P1' AND BJXA0112 IN (SELECT RelB00 FROM dbo.Stat_RptUnitRel WHERE Uid = '{0}') AND A0141 = '02') AS ybCount
                    ";
                }
                // The apply block adds three columns in the order sqCount, jjCount, fzCount, split
                // by C0117.
                if (!string.IsNullOrEmpty(showApply))
                {
                    sql += @"
                    ,(SELECT COUNT(1) FROM dbo.A01 LEFT JOIN dbo.C01 ON C01.A00 = A01.A00 WHERE BJXA0111 = 'P2' AND BJXA0112 IN (SELECT RelB00 FROM dbo.Stat_RptUnitRel WHERE Uid = '{0}') AND C0117 = '03') AS sqCount
                    ,(SELECT COUNT(1) FROM dbo.A01 LEFT JOIN dbo.C01 ON C01.A00 = A01.A00 WHERE BJXA0111 = 'P2' AND BJXA0112 IN (SELECT RelB00 FROM dbo.Stat_RptUnitRel WHERE Uid = '{0}') AND C0117 = '02') AS jjCount
                    ,(SELECT COUNT(1) FROM dbo.A01 LEFT JOIN dbo.C01 ON C01.A00 = A01.A00 WHERE BJXA0111 = 'P2' AND BJXA0112 IN (SELECT RelB00 FROM dbo.Stat_RptUnitRel WHERE Uid = '{0}') AND C0117 = '01') AS fzCount";
                }
                System.Data.DataTable dtResult = DataSource.ExecuteQuery(string.Format(sql, uid.Replace("'", "''")));
                // Column 0 is always unitCount; when it is zero the text starts empty instead of
                // showing 0个组织.
                int unitCount = int.Parse(dtResult.Rows[0][index].ToString());
                result = unitCount > 0 ? unitCount + "个组织" : "";
                if (!string.IsNullOrEmpty(showParty))
                {
                    int zsCount = int.Parse(dtResult.Rows[0][index + 1].ToString());
                    int ybCount = int.Parse(dtResult.Rows[0][index + 2].ToString());
                    int allCount = zsCount + ybCount;
                    if (allCount > 0)
                    {
                        string tempResult = "";
                        if (zsCount > 0)
                        {
                            tempResult += zsCount + "名正式党员";
                        }
                        if (ybCount > 0)
                        {
                            tempResult = string.IsNullOrEmpty(tempResult) ? ybCount + "名预备党员" : tempResult + "," + ybCount + "名预备党员";
                        }
                        // The total is appended with its non-zero parts in parentheses, but when
                        // no organization text exists yet only the total is written; e.g. 3 orgs,
                        // 5 formal and 0 probationary give 3个组织,5名党员(5名正式党员).
                        result = string.IsNullOrEmpty(result) ? allCount + "名党员" : result + "," + allCount + "名党员(" + tempResult + ")";
                    }
                    // Moves the index past the two party columns, so the apply block then reads
                    // columns 3 to 5; without the party block it reads columns 1 to 3.
                    index += 2;
                }
                if (!string.IsNullOrEmpty(showApply))
                {
                    int sqCount = int.Parse(dtResult.Rows[0][index + 1].ToString());
                    int jjCount = int.Parse(dtResult.Rows[0][index + 2].ToString());
                    int fzCount = int.Parse(dtResult.Rows[0][index + 3].ToString());
                    // sqCount adds to the total, but the breakdown names only the jjCount and
                    // fzCount labels.
                    int allCount = sqCount + jjCount + fzCount;
                    if (allCount > 0)
                    {
                        string tempResult = "";
                        if (jjCount > 0)
                        {
                            tempResult += jjCount + "名入党积极分子";
                        }
                        if (fzCount > 0)
                        {
                            tempResult = string.IsNullOrEmpty(tempResult) ? fzCount + "名发展对象" : tempResult + "," + fzCount + "名发展对象";
                        }
                        // E.g. with earlier text, sq 2, jj 1 and fz 0 append ,3名入党(1名入党积极分子).
                        result = string.IsNullOrEmpty(result) ? allCount + "名入党" : result + "," + allCount + "名入党(" + tempResult + ")";
                    }
                }
                form.Ctx.Put("result", result);
            }
            return mapping.FindForward("success");
        }
    }
}
