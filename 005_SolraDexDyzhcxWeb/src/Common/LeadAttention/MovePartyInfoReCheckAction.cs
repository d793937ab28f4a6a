/*
 * Counts members per place for an organisation unit and its child units, and puts the resulting
 * table into the form context under "objects". The "strflag" value picks one of four queries: 1
 * and 3 count BJJA98 rows with BJXA0111 'p4', while 2 and 4 count BJJA95 rows with 'p1'. Flags 3
 * and 4 add a current-year filter, and only flag 1 pages its result. Every query groups by
 * zb01.dmcpt and returns the columns Place and NumOfParty. A flag outside 1 to 4 leaves "objects"
 * unset, and the action still forwards to "success".
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyzhcx.Web.Util;
using SolraDex.Dyzhcx.Data.Organ;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyzhcx.Web.Common.LeadAttention
{
    class MovePartyInfoReCheckAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The flag is written back into the context so it sits next to "objects" after the
            // forward, whichever source it was read from.
            string strFlag = SolraDex.Dyzhcx.Web.Util.Common.GetContextValue(form, request, "strflag");
            form.Ctx.Put("strflag", strFlag);
            // The four tests are separate ifs, not else-ifs, but a string can equal only one
            // literal, so at most one query runs per request.
            if (strFlag == "1")
            {
                string so = request["organID"];
                // pageno and pageSize are passed on as raw strings; GetPartyOfMoveIn decides
                // whether to page from them.
                string pageno = request["pageno"];
                string page_Size = request["pageSize"];
                DataTable tempLogTable = GetPartyOfMoveIn(so, pageno, page_Size);
                form.Ctx.Put("objects", tempLogTable);

            }
            if (strFlag == "2")
            {
                string so = request["organID"];
                DataTable tempLogTable = GetPartyOfMoveOut(so);
                form.Ctx.Put("objects", tempLogTable);

            }
            if (strFlag== "3")
            {
                string so = request["organID"];
                DataTable tempLogTable = GetPartyOfMoveIn_thisYear(so);
                form.Ctx.Put("objects", tempLogTable);
            }
            if (strFlag == "4")
            {
                string so = request["organID"];
                DataTable tempLogTable = GetPartyOfMoveOut_thisYear(so);
                form.Ctx.Put("objects", tempLogTable);
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Doubles each single quote so the value can be placed inside a '...' SQL literal: "a'b"
        /// becomes "a''b". A null input stays null, and concatenating null into the SQL text yields
        /// an empty literal ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取该单位的转入	
        /// </summary>
        /// <param name="organID"></param>
        /// <returns></returns>
        public DataTable GetPartyOfMoveIn(string organID,string pageno,string pageSize)
        {
            
            string tempSql="";
            // Only this method trims the id, and it trims before escaping. A null organID throws
            // here, so flag 1 needs an organID parameter.
            organID = organID.Trim();
            organID = SqlText(organID);
            // Paging applies only when pageno is non-null, non-empty and not "0", and pageSize is
            // non-null and non-empty; otherwise the unpaged query runs. A non-numeric value makes
            // int.Parse throw below.
            if (pageno != "0" && pageno != "" && pageSize != "" && pageSize != null && pageno != null)
            {
              // pageno is 1-based, so this is the number of places already shown: pageno 3 with
              // pageSize 15 gives 30.
              int  tempLast = (int.Parse(pageno) - 1) * int.Parse(pageSize);
                // Emulates paging with TOP: the query takes the first pageSize places, ordered by
                // dmcpt, whose name is not among the first tempLast places in the same order. On
                // page 1, tempLast is 0, the inner "top 0" returns nothing, and the query returns
                // the first 15 places.
                tempSql = "select top " + int.Parse(pageSize) + " zb01.dmcpt as Place,count(*) as NumOfParty from BJJA98 "
                + " inner join A01 on A01.A00 = BJJA98.A00 "
                + " inner join zb01 on zb01.dmcod = BJJA98.BJJA9840 "
                + " where  a01.BJXA0111='p4' and (a01.BJXA0112 ='" + organID
                + "' or a01.BJXA0112 in (select dmcod from partymana_hiber "
                + " where dmParentcod ='" + organID + "' )) and zb01.dmcpt not in (select top " + tempLast + " zb01.dmcpt "
                 + "from BJJA98 "
                + " inner join A01 on A01.A00 = BJJA98.A00"
                + " inner join zb01 on zb01.dmcod = BJJA98.BJJA9840 "
                + "where  a01.BJXA0111='p4' and (a01.BJXA0112 ='" + organID
                + "' or a01.BJXA0112 in (select dmcod from partymana_hiber "
                + " where dmParentcod ='" + organID + "')) group by zb01.dmcpt order by zb01.dmcpt) group by zb01.dmcpt order by zb01.dmcpt";
            }else
            {
                // The unpaged form has no ORDER BY, so the row order is left to the database.
                tempSql = "select zb01.dmcpt as Place,count(*) as NumOfParty from BJJA98 "
            + " inner join A01 on A01.A00 = BJJA98.A00 "
            + " inner join zb01 on zb01.dmcod = BJJA98.BJJA9840 "
            + " where  a01.BJXA0111='p4' and (a01.BJXA0112 = '" + organID
            + "' or a01.BJXA0112 in (select dmcod from partymana_hiber "
            + " where dmParentcod = '" + organID + "')) group by zb01.dmcpt";
            }
            
            DataTable tempDataTable = DataSource.ExecuteQuery(tempSql);

            if (tempDataTable != null)
            {
                return tempDataTable;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// 获取该单位的转出
        /// </summary>
        /// <param name="organID"></param>
        /// <returns></returns>
        public DataTable GetPartyOfMoveOut(string organID)
        {
            organID = SqlText(organID);
            // Move-out reads BJJA95 joined on BJJA9507 with BJXA0111 'p1', and does not trim the
            // id.
            string tempSql = "select zb01.dmcpt as Place,count(*) as NumOfParty from BJJA95"
            + " inner join A01 on A01.A00 = BJJA95.A00 "
            + " inner join zb01 on zb01.dmcod = BJJA95.BJJA9507"
            + " where a01.BJXA0111='p1' and (a01.BJXA0112 = '" + organID
            + "' or a01.BJXA0112 in (select dmcod from partymana_hiber "
            + " where dmParentcod = '" + organID + "')) group by zb01.dmcpt";
            DataTable tempDataTable = DataSource.ExecuteQuery(tempSql);

            if (tempDataTable != null)
            {
                return tempDataTable;
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        ///  获取该单位今年的转入
        /// </summary>
        /// <param name="organID"></param>
        /// <returns></returns>
        public DataTable GetPartyOfMoveIn_thisYear(string organID)
        {
            organID = SqlText(organID);
            // Same as the unpaged move-in query, limited to rows whose BJJA9801 falls in the year
            // of dbo.GetCurDate(), the database's date function, not the web server's clock.
            string tempSql = "select zb01.dmcpt as Place,count(*) as NumOfParty from BJJA98"
            + " inner join A01 on A01.A00 = BJJA98.A00 "
            + " inner join zb01 on zb01.dmcod = BJJA98.BJJA9840"
            + " where  a01.BJXA0111='p4' and (a01.BJXA0112 = '" + organID
            + "' or a01.BJXA0112 in (select dmcod from partymana_hiber "
            + " where dmParentcod = '" + organID + "'))"
            + "and Year(BJJA98.BJJA9801) = Year(dbo.GetCurDate()) group by zb01.dmcpt";
            DataTable tempDataTable = DataSource.ExecuteQuery(tempSql);

            if (tempDataTable != null)
            {
                return tempDataTable;
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        ///  获取该单位今年的转出
        /// </summary>
        /// <param name="organID"></param>
        /// <returns></returns>
        public DataTable GetPartyOfMoveOut_thisYear(string organID)
        {
            organID = SqlText(organID);
            // Move-out counterpart, filtering BJJA95 by the year of BJJA9501.
            string tempSql = "select zb01.dmcpt as Place,count(*) as NumOfParty from BJJA95"
            + " inner join A01 on A01.A00 = BJJA95.A00 "
            + " inner join zb01 on zb01.dmcod = BJJA95.BJJA9507"
            + " where a01.BJXA0111='p1' and (a01.BJXA0112 = '" + organID
            + "' or a01.BJXA0112 in (select dmcod from partymana_hiber "
            + " where dmParentcod = '" + organID + "'))"
            + "and Year(BJJA95.BJJA9501) = Year(dbo.GetCurDate()) group by zb01.dmcpt";
            DataTable tempDataTable = DataSource.ExecuteQuery(tempSql);

            if (tempDataTable != null)
            {
                return tempDataTable;
            }
            else
            {
                return null;
            }

        }
    }
}
