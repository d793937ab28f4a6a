/*
 * Checks whether another person under a node already has the same name and type, or the same
 * shenfenId, and hands the results to the view. With an empty personid the Person lookups count
 * every match; with a personid they use the ExceptSelf variants so the edited person does not
 * match itself. Matching rows are formatted into strMessage. When the shenfenId is already taken,
 * the A01_BJXA0112 value of its holder is looked up as suozaizhuzhi. Any exception is logged and
 * the same success forward is returned, with any keys not yet put left unset.
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using SolraDex.Dyxxgl.Data.Person;
using log4net;
using NVelocity.Context;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    /// <summary>
    /// 检查人员姓名重名
    /// </summary>
    public class CheckPersonNameAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Shared logger; only the stack trace of a failure is written to it.
        /// </summary>
        private static readonly ILog log = log4net.LogManager.GetLogger(typeof(CheckPersonNameAction));

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            bool bIsExistSameNamePerson = false;
            bool isDuiYingYiGeShenFenZhengKa = false;
            bool isEmptyShenfenId = false;

            try
            {
                AbstractContext context = (AbstractContext)form.Ctx;
                System.Data.DataTable SameNamePersonTable;
                string strMessage = "";
                // personname, nodeid, personid and personType must all be posted. ToString on a
                // missing value throws, which lands in the catch and returns success with no keys
                // put.
                string personname = request["personname"].ToString();
                string nodeid = request["nodeid"].ToString();
                string personid = request["personid"].ToString();
                string personType = request["personType"].ToString();
                // shenfenId comes through WebCommon.GetContextValue rather than the request
                // indexer. An empty or absent value only sets isEmptyShenfenId and is still passed
                // to the lookups below.
                string shenfenId = WebCommon.GetContextValue(form, request, "shenfenId");
                if (String.IsNullOrEmpty(shenfenId))
                {
                    // 空的
                    isEmptyShenfenId = true;
                }

                // With no personid there is no own row to exclude, so every match under nodeid
                // counts.
                if (personid == "")
                {
                    //通过人员姓名去人员库中查询节点

                    bIsExistSameNamePerson = SolraDex.Dyxxgl.Data.Person.Person.isExistPersonByName(nodeid, personname, personType);
                    isDuiYingYiGeShenFenZhengKa = SolraDex.Dyxxgl.Data.Person.Person.isExistPersonByPersonId(nodeid, shenfenId);
                    SameNamePersonTable = SolraDex.Dyxxgl.Data.Person.Person.GetPersonByName(nodeid, personname,personType);
                }
                else
                {
                    //通过人员姓名去人员库中查询节点，在进行判断与自己重名不算
                    bIsExistSameNamePerson = SolraDex.Dyxxgl.Data.Person.Person.isExistPersonByNameexceptself(nodeid, personname, personid,personType);
                    isDuiYingYiGeShenFenZhengKa = SolraDex.Dyxxgl.Data.Person.Person.isExistPersonByShenfenIdExcepSelf(nodeid, shenfenId, personid);
                    SameNamePersonTable = SolraDex.Dyxxgl.Data.Person.Person.GetPersonByNameExceptself(nodeid, personname, personid,personType);
                }

                
                // Each duplicate becomes one line of A0101, A0104 and A0107 joined by 、 and ended
                // with \n\r. For example, two rows give two such lines, and no rows give an empty
                // strMessage.
                if (SameNamePersonTable.Rows.Count > 0)
                {
                    for (int i = 0; i < SameNamePersonTable.Rows.Count; i++)
                    {
                        strMessage = strMessage + SameNamePersonTable.Rows[i]["A0101"].ToString() + "、" + SameNamePersonTable.Rows[i]["A0104"].ToString() + "、"
                            + SameNamePersonTable.Rows[i]["A0107"].ToString() + "\n\r";
                    }
                }
                context.Put("strMessage", strMessage);
                context.Put("isChongming", bIsExistSameNamePerson);
                context.Put("isEmptyShenfenId", isEmptyShenfenId);
                // isMutiShenfenId carries the yes/no result of the shenfenId match, not a count.
                context.Put("isMutiShenfenId", isDuiYingYiGeShenFenZhengKa);

                string suozaizhuzhi = String.Empty;
                // The holder lookup runs only when the shenfenId already belongs to someone;
                // otherwise suozaizhuzhi stays empty.
                if (isDuiYingYiGeShenFenZhengKa)
                {
                    string strSql = @"
                    SELECT  afd.A01_BJXA0112
                    FROM    dbo.A01
                            LEFT JOIN dbo.A01_Function_Dygl afd ON afd.A00 = A01.A00
                    WHERE   A0184 = '{0}'";

                    // Quotes in shenfenId are doubled before it is placed in the literal. The
                    // query is not limited to nodeid, so a holder anywhere in A01 is found, and
                    // only the first row's value is used.
                    System.Data.DataTable sameShenfenDT = Data.DataSource.ExecuteQuery(String.Format(strSql, (shenfenId ?? "").Replace("'", "''")));
                    if (sameShenfenDT.Rows.Count > 0)
                    {
                        suozaizhuzhi = sameShenfenDT.Rows[0]["A01_BJXA0112"].ToString();
                    }
                    else
                    {
                        // When no A01 row has that A0184, suozaizhuzhi gets the fixed text 未知
                        // instead of an empty value.
                        suozaizhuzhi = "未知";
                    }
                }
                context.Put("suozaizhuzhi", suozaizhuzhi);

                return mapping.FindForward("success");

            }
            catch (Exception e)
            {
                // The caller still gets the success forward, so the view must cope with keys that
                // were never put.
                log.Error(e.StackTrace);
                return mapping.FindForward("success");
            }


        }


    }
}
