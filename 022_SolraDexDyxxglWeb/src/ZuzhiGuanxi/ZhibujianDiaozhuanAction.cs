/*
 * Moves persons between branches. Execute passes the Infomation parameter to converPara, which
 * calls ZuzhiGuanxiData.MoveFromBranch for each id and returns the non-empty results, which
 * Execute puts into form.Ctx as "errInfo". Log text in the static Person.Person.strLogNewzbdz is
 * then written and cleared when it matches the expected pattern.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.DXA.Adapter.JalviRex;
using System.Text.RegularExpressions;
using SolraDex.ezWeb.Log;
using Person = SolraDex.Dyxxgl.Data.Person;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class ZhibujianDiaozhuanAction:Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            
            string Infomation = "";
            string coupid = "";

            Infomation = request["Infomation"] ?? "";
            // Without Infomation no move happens and errInfo is not set.
            if (Infomation !="")
            {
                string  str = converPara(Infomation);
                form.Ctx.Put("errInfo", str);
            }
            
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 编辑itgrow传过来的参数
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string converPara(string strInfomation)
        {
            string sql = "";
            string strA00 = "";
            string strA00Total = "";
            string strC0428 = "";
            string strcoupName = "";
            strInfomation = strInfomation.Trim();
            DataOpType dataOpType;//日志记录类型
            // The expected shape is "ids,C0428::unitName". For "a:b,X::Y", the part after the
            // first "::" is Y, and removing "::Y" leaves "a:b,X"; the first comma then yields
            // C0428 X and ids a and b. A missing "::" or comma throws ApplicationException.
            int pos = strInfomation.IndexOf("::");
            if (pos < 0)
            {
                throw new ApplicationException(" not found , pos in " + strInfomation);
            }
            ///TagValue32去掉后的状态
            strcoupName = strInfomation.Substring(pos + 2);

            ///去掉最后一个TagValue
            strInfomation = strInfomation.Replace("::" + strcoupName, "");
            
            pos = strInfomation.IndexOf(',');
            if (pos < 0)
            {
                throw new ApplicationException(" not found , pos in " + strInfomation);
            }

            strC0428 = strInfomation.Substring(pos + 1);


            string strInformationall = strInfomation.Substring(0, pos);
            string[] strInformation = strInformationall.Split(':');
            string strRetrunAll = "";
            string results;//记录耦合单位操作返回值。
            //////有几个A00，几个字符串。
            for (int i = 0; i < strInformation.Length; i++)
            {
                if (strInformation[i] != "")
                {
                    strA00 = strInformation[i];
                    strA00Total = strA00Total + strInformation[i] + ",";
                    // Ids go to MoveFromBranch unaltered. Each non-empty result is kept with a
                    // trailing comma, so the returned string ends in a comma whenever any result
                    // exists.
                    results = ZuzhiGuanxiData.MoveFromBranch(strA00, strC0428, strcoupName);
                    if ((results != null) && (results != ""))
                    {
                        strRetrunAll = strRetrunAll + results + ",";
                    }
                }
            }
            dataOpType = DataOpType.Modify;
            IevLog log = LogManage.getLogger(typeof(ZhibujianDiaozhuanAction));

            Regex regex = new Regex(",\\b.*;");
            //由于字符串带,故特做此判断
            if (regex.IsMatch(Person.Person.strLogNewzbdz) && Person.Person.strLogNewzbdz != "")
            {
                // Both static strings are cleared only after a write; text that fails the pattern
                // stays for the next call.
                log.DataModify(Person.Person.strLogNewzbdz, Person.Person.strLogOldzbdz, "A01/A01,C03", dataOpType, strA00Total);
                Person.Person.strLogNewzbdz = "";
                Person.Person.strLogOldzbdz = "";

            }
                return strRetrunAll;
        }

    }
}
