/*
 * Handles a batch of records in the "arr" request parameter, one record per person. Each record is
 * comma-separated and ends with '@'. For each record it reads the person id, the node id and the
 * month field, queries the person's A0101 value from A01, and joins field values with Chinese
 * labels into strLogsum. It then reports an update of a01 and C02 for all listed ids through
 * obbevikOperation. If the static Person.strLogNewybdyzz string matches a pattern, it writes a log
 * entry from it and its old-value partner and clears both. Exceptions are rethrown rather than
 * mapped to a forward.
 */
using System;
using System.Web;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Collections;
using System.Data.SqlClient ;
using SolraDex.Dyxxgl.Data ;
using SolraDex.DXA.Adapter.JalviRex;
using System.Text.RegularExpressions;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb.Log;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.ApplyPerson
{
    internal class YubeidangyuanZZAction : ezWeb.Controller.Action
    {
        #region Action创建的地方
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            try
            {
                string arr = System.Web.HttpUtility.UrlDecode(request["arr"]);
                // Turning "@," into "@" lets records joined as "p1,...@,p2,...@" split into
                // ["p1,...", "p2,...", ""].
                arr = arr.Replace("@,", "@");
                string[] sqls = arr.Split('@');
                string personid = "";
                string nodeid = "";
                string nodename = "";
                string month = "";
                const int cnt = 2;
                string ids="";
                string pidlst="" , strLogsum = "";

                // Array length is (number of records) × cnt, with the empty tail element left out.
                EnumCommon.HandleTypes[] types = new EnumCommon.HandleTypes[(sqls.Length-1)*cnt];
                //全部根据人员ID来进行操作
                for (int i = 0;i<sqls.Length-1;i++)
                {
                    // Each record needs at least 18 comma-separated fields because index 17 is
                    // read, and a comma inside a value would shift every later field.
                    string[] sql = sqls[i].Split(',');
                    ArrayList lst = new ArrayList();
                    //关键信息
                    personid = sql[0].Replace("'", "''");
                    nodeid = sql[1];
                    nodename = sql[17];
                    month = sql[2];

                    // A month of "11" labels fields 3–10. Any other value labels fields 11–16 and
                    // uses field 3 again.
                    if (month == "11")
                    {

                        // Field 3 is cut before its first "T". A value without "T" gives
                        // Substring(0, -1), which throws and is rethrown.
                        strLogsum = strLogsum + SolraDex.Dyxxgl.Data.CodeSimple.getLogStringByDataTable(DataSource.ExecuteQuery("select A0101 as 集体讨论 from A01 where A00='" + personid + "'"), 0)
                        + "日期,"   + sql[3].Substring(0,sql[3].IndexOf("T")) +";是否取得联系人同意,"  +sql[4] + ";党支部研究情况,";
                        //党支部研究情况处理
                        strLogsum = strLogsum + sql[5] + ";";

                        strLogsum = strLogsum + "与同意人谈话情况,";

                        //与同意人谈话情况
                        strLogsum = strLogsum + sql[6] + ";";

                        strLogsum = strLogsum + "人选一致情况,";

                        //人选一致情况
                        strLogsum = strLogsum + sql[7] + ";";

                        strLogsum = strLogsum + "是否终止程序,";

                        strLogsum = strLogsum + sql[8] + ";";
                        strLogsum = strLogsum + "集体讨论,";
                        strLogsum = strLogsum + sql[9] + ";";

                        strLogsum = strLogsum + "备注,";
                        // The literal token (空格) in field 10 becomes a real space.
                        strLogsum = strLogsum + sql[10].Replace("(空格)", " ") + ";";
                    }
                    else
                    {
                        strLogsum = strLogsum + SolraDex.Dyxxgl.Data.CodeSimple.getLogStringByDataTable(DataSource.ExecuteQuery("select A0101 as 转正人名 from A01 where A00='" + personid + "'"), 0)
                       + "审批结果," + sql[11] + ";";

                        strLogsum = strLogsum + ";拟延长预备期,";

                        //拟延长预备期
                        strLogsum = strLogsum + sql[12] + ";";
                        strLogsum = strLogsum + "延长时间,";

                        strLogsum = strLogsum + sql[13] + ";";
                        strLogsum = strLogsum + "转正日期," + sql[14] + ";";

                        strLogsum = strLogsum + "是否取消预备党员资格,";

                        strLogsum = strLogsum + sql[15] + ";";

                        strLogsum = strLogsum + "恢复预备期,";

                        strLogsum = strLogsum + sql[16] + ";";

                        strLogsum = strLogsum + "入党日期," +sql[3] + ";";
                    }

                    // Two ids give ",'p1','p2'", and Substring(1) at 723 yields "'p1','p2'". An
                    // empty "arr" leaves ids empty, so Substring(1) throws.
                    ids += ",'" + personid + "'";
                }

                pidlst = ids.Substring(1);

                //发送到服务中心
                DataSource.obbevikOperation("a01,C02", pidlst, EnumCommon.HandleTypes.Update, nodeid, "", true);


                DataOpType optype = DataOpType.Modify;


                IevLog log = LogManage.getLogger(typeof(YubeidangyuanZZAction));

                // The pattern needs only a comma, then any text up to a semicolon, which is looser
                // than the pattern in UpdateA01Action.
                Regex rx = new Regex(@",\b.*;");
                if (rx.IsMatch(SolraDex.Dyxxgl.Data.Person.Person.strLogNewybdyzz) && SolraDex.Dyxxgl.Data.Person.Person.strLogNewybdyzz != "")
                {
                    log.DataModify(SolraDex.Dyxxgl.Data.Person.Person.strLogNewybdyzz, SolraDex.Dyxxgl.Data.Person.Person.strLogOldybdyzz, "a01,C02", optype, pidlst);
                    SolraDex.Dyxxgl.Data.Person.Person.strLogNewybdyzz = "";
                    SolraDex.Dyxxgl.Data.Person.Person.strLogOldybdyzz = "";
                }



                return mapping.FindForward("success");
            }

            catch (Exception e)
            {
                // Rethrowing with "throw e" starts the stack trace here, and the caller gets the
                // exception instead of an "error" forward.
                throw e;
            }

        }
        #endregion Action创建的地方



    }
}
