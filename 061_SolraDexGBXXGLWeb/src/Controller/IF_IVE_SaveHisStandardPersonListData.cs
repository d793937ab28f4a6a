/*
 * Saves an edited standard person list as history. Each posted JSON row is matched against the
 * stored history person rows on thirteen fields. A match reuses the stored RecordID; otherwise a
 * new history person row is inserted. Either way, a link row ties that person to a list. With type
 * "new", a fresh list header is created, and the previous list's links for other units are copied
 * to it before the posted people are linked. Otherwise the existing list is relinked in place.
 * GK2orderAction, in the same file, writes a batch of unit order values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using System.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    class SaveHisStandardPersonListData : ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {


            BAP_PersonListData_Standard spl = new BAP_PersonListData_Standard();
            // shl, shpl and histslpl are single instances reused for every insert below. Each step
            // sets every field it needs before calling add, so no value carries over from the
            // previous row.
            BAP_PersonListName_Standard_History shl = new BAP_PersonListName_Standard_History();
            BAP_PersonListData_Standard_History shpl = new BAP_PersonListData_Standard_History();
            BAP_PersonList_Name_Data_Standard_History histslpl = new BAP_PersonList_Name_Data_Standard_History();


            string listData = request["listData"] == null ? "" : request["listData"];
            // The session must hold User_ID; calling ToString on a missing entry throws before
            // anything is written.
            string UserID = System.Web.HttpContext.Current.Session["User_ID"].ToString();
            List<BAP_PersonListData_Standard> PersonListData = new List<BAP_PersonListData_Standard>();
            // listData is a JSON array of BAP_PersonListData_Standard objects; each element
            // becomes one person to link.
            PersonListData = FCSqlsfunction.JSONStringToList<BAP_PersonListData_Standard>(listData);


            string B00 = request["B00"] == null ? "" : request["B00"];

            // RecordID is the existing list. When type is "new", it is the source of links to
            // copy; otherwise it is the list being rebuilt.
            string RecordID = request["RecordID"] == null ? "" : request["RecordID"];
            string type = request["type"] == null ? "" : request["type"];



            DataTable HistoryData = new DataTable();

            // All stored history person rows are loaded once and then searched in memory with
            // DataTable.Select for each posted person.
            HistoryData = shl.GetHistoryData();

            // Only type "new" creates a new list; any other value, including none, updates the
            // list named by RecordID.
            if (type == "new")
            {


                string listName = "";
                // date is the list name suffix: twelve digits of year, month, day, hour and
                // minute. SaveDate is the full DateTime text, stored as ModifiedDate.
                string date = DateTime.Now.ToString("yyyyMMddhhmm");
                string SaveDate = DateTime.Now.ToString();
                string newRecordID = Guid.NewGuid().ToString();
                string unitName = this.getunitname(B00);
                // The list name is the unit's Dmcpt from zb02, then a fixed word, then the date
                // digits. An unknown B00 gives a name that starts with the fixed word.
                listName = unitName + "名册" + date;


                DataTable dt_lastData = new DataTable();
                // Selects the history person rows linked to the old list that belong to other
                // units and have an empty or null mctype. DISTINCT collapses rows repeated by
                // several links to the same person.
                string sql_getlastData = @"SELECT  DISTINCT BAP_PersonListData_Standard_History.*
                                FROM    dbo.BAP_PersonListData_Standard_History
                                        LEFT JOIN dbo.BAP_PersonList_Name_Data_Standard_History ON PersonRecordID = BAP_PersonListData_Standard_History.RecordID
                                WHERE   ListRecordID = '{0}'  and isnull(BAP_PersonListData_Standard_History.mctype,'')=''
                                        AND b00 != '{1}'";
                // Single quotes are doubled so the ids stay inside the quoted SQL literals.
                sql_getlastData = string.Format(sql_getlastData, RecordID.Replace("'", "''"), B00.Replace("'", "''"));
                dt_lastData = DataSource.ExecuteQuery(sql_getlastData);
                // The header row is added before any link, so every link written below points at a
                // list that already exists.
                shl.RecordID = newRecordID;
                shl.RecordName = listName;
                shl.ModifiedDate = SaveDate;
                shl.UserID = UserID;
                shl.add();





                //1、将非当前企业的历史数据关联起来
                for (int a = 0; a < dt_lastData.Rows.Count; a++)
                {
                    // Each copied link gets a new RecordID but points at the same stored person
                    // row. Those people are therefore shared between the old and the new list
                    // rather than duplicated.
                    string PersonRecordID = dt_lastData.Rows[a]["RecordID"].ToString();
                    string newPersonRecordID = Guid.NewGuid().ToString();

                    histslpl.ListRecordID = newRecordID;
                    histslpl.RecordID = newPersonRecordID;
                    histslpl.PersonRecordID = PersonRecordID;
                    histslpl.Add();
                }


                //2、处理需要修改的企业
                for (int b = 0; b < PersonListData.Count; b++)
                {
                    string A00 = PersonListData[b].A00;
                    string B00_v = PersonListData[b].B00;
                    string A0101 = PersonListData[b].A0101;
                    string A0201B = PersonListData[b].A0201B;
                    string A0107 = PersonListData[b].A0107;
                    string A0111B = PersonListData[b].A0111B;
                    string BJJA08_BJJA0812_BJJA0830 = PersonListData[b].BJJA08_BJJA0812_BJJA0830;
                    string BJJA08_BJJA0806_BJJA0809 = PersonListData[b].BJJA08_BJJA0806_BJJA0809;
                    string A0601B = PersonListData[b].A0601B;
                    string A0144B = PersonListData[b].A0144B;
                    string A0134 = PersonListData[b].A0134;
                    string A02_A0243_A0253 = PersonListData[b].A02_A0243_A0253;
                    string RenXianZhiJiShiJian = PersonListData[b].RenXianZhiJiShiJian;
                    string UnitMemo = PersonListData[b].UnitMemo;
                    // The filter tests all thirteen fields for equality, so a stored row is reused
                    // only when every field matches. B00 is not part of the filter.
                    string curDr = "A00='{0}' and A0101='{1}' and A0201B ='{2}' and A0107= '{3}' and A0111B='{4}' and BJJA08_BJJA0812_BJJA0830='{5}' and BJJA08_BJJA0806_BJJA0809='{6}' and A0601B='{7}' and A0144B='{8}' and A0134='{9}' and A02_A0243_A0253='{10}' and RenXianZhiJiShiJian='{11}' and UnitMemo='{12}'";

                    // EscapeFilter doubles single quotes, so ab'c becomes ab''c and stays one
                    // literal in the Select expression. A null value is formatted as empty text.
                    curDr = string.Format(curDr, EscapeFilter(A00), EscapeFilter(A0101), EscapeFilter(A0201B), EscapeFilter(A0107), EscapeFilter(A0111B), EscapeFilter(BJJA08_BJJA0812_BJJA0830), EscapeFilter(BJJA08_BJJA0806_BJJA0809), EscapeFilter(A0601B), EscapeFilter(A0144B), EscapeFilter(A0134), EscapeFilter(A02_A0243_A0253), EscapeFilter(RenXianZhiJiShiJian), EscapeFilter(UnitMemo));

                    // For an empty or null posted field, the equality test is rewritten to "is
                    // null" so it can match stored rows where that column is null; for example,
                    // A00='' becomes A00 is null. Each check below tries the same replacement for
                    // its own field.
                    if (string.IsNullOrEmpty(PersonListData[b].A00))
                    {
                        curDr = curDr.Replace("A00=''",  "A00 is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A0101))
                    {
                        curDr = curDr.Replace("A0101=''", "A0101 is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A0201B))
                    {
                        curDr = curDr.Replace("A0201B=''", "A0201B is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A0107))
                    {
                        curDr = curDr.Replace("A0107=''", "A0107 is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A0111B))
                    {
                        curDr = curDr.Replace("A0111B=''", "A0111B is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].BJJA08_BJJA0812_BJJA0830))
                    {
                        curDr = curDr.Replace("BJJA08_BJJA0812_BJJA0830=''", "BJJA08_BJJA0812_BJJA0830 is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].BJJA08_BJJA0806_BJJA0809))
                    {
                        curDr = curDr.Replace("BJJA08_BJJA0806_BJJA0809=''", "BJJA08_BJJA0806_BJJA0809 is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A0601B))
                    {
                        curDr = curDr.Replace("A0601B=''", "A0601B is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A0144B))
                    {
                        curDr = curDr.Replace("A0144B=''", "A0144B is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A0134))
                    {
                        curDr = curDr.Replace("A0134=''", "A0134 is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A02_A0243_A0253))
                    {
                        curDr = curDr.Replace("A02_A0243_A0253=''", "A02_A0243_A0253 is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].RenXianZhiJiShiJian))
                    {
                        curDr = curDr.Replace("RenXianZhiJiShiJian=''", "RenXianZhiJiShiJian is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].UnitMemo))
                    {
                        curDr = curDr.Replace("UnitMemo=''", "UnitMemo is null");
                    }

                    DataRow[] rows;
                    // Select returns every stored row that matches; there may be several, and only
                    // the first is used.
                    rows = HistoryData.Select(curDr);

                    string PersonRecordID_v = "";
                    if (rows.Length != 0)
                    {
                        // A matching stored person is reused by its RecordID, so no duplicate
                        // history person row is written.
                        PersonRecordID_v = rows[0]["RecordID"].ToString();
                    }
                    else
                    {
                        // With no stored match, a new history person row is inserted with a fresh
                        // GUID and the posted values. The link below points at that GUID.
                        PersonRecordID_v = Guid.NewGuid().ToString();

                        shpl.RecordID = PersonRecordID_v;
                        shpl.A00 = PersonListData[b].A00;
                        shpl.B00 = PersonListData[b].B00;
                        shpl.A0101 = PersonListData[b].A0101;
                        shpl.A0201B = PersonListData[b].A0201B;
                        shpl.A0107 = PersonListData[b].A0107;
                        shpl.A0111B = PersonListData[b].A0111B;
                        shpl.BJJA08_BJJA0812_BJJA0830 = PersonListData[b].BJJA08_BJJA0812_BJJA0830;
                        shpl.BJJA08_BJJA0806_BJJA0809 = PersonListData[b].BJJA08_BJJA0806_BJJA0809;
                        shpl.A0601B = PersonListData[b].A0601B;
                        shpl.A0144B = PersonListData[b].A0144B;
                        shpl.A0134 = PersonListData[b].A0134;
                        shpl.A02_A0243_A0253 = PersonListData[b].A02_A0243_A0253;
                        shpl.RenXianZhiJiShiJian = PersonListData[b].RenXianZhiJiShiJian;
                        shpl.UnitMemo = PersonListData[b].UnitMemo;

                        shpl.add();
                    }

                    // Exactly one link row per posted person, whether its person row was reused or
                    // new, joins it to the new list.
                    histslpl.RecordID = Guid.NewGuid().ToString();
                    histslpl.PersonRecordID = PersonRecordID_v;
                    histslpl.ListRecordID = newRecordID;
                    histslpl.Add();

                }



            }
            else
            {
                // Called with B00 and the existing RecordID before any link is added, so the rows
                // it clears are rebuilt from the posted data in the loop below.
                histslpl.deleteByUnit(B00,RecordID);
                for (int b = 0; b < PersonListData.Count; b++)
                {
                   

                    string A00 = PersonListData[b].A00;
                    string B00_v = PersonListData[b].B00;
                    string A0101 = PersonListData[b].A0101;
                    string A0201B = PersonListData[b].A0201B;
                    string A0107 = PersonListData[b].A0107;
                    string A0111B = PersonListData[b].A0111B;
                    string BJJA08_BJJA0812_BJJA0830 = PersonListData[b].BJJA08_BJJA0812_BJJA0830;
                    string BJJA08_BJJA0806_BJJA0809 = PersonListData[b].BJJA08_BJJA0806_BJJA0809;
                    string A0601B = PersonListData[b].A0601B;
                    string A0144B = PersonListData[b].A0144B;
                    string A0134 = PersonListData[b].A0134;
                    string A02_A0243_A0253 = PersonListData[b].A02_A0243_A0253;
                    string RenXianZhiJiShiJian = PersonListData[b].RenXianZhiJiShiJian;
                    string UnitMemo = PersonListData[b].UnitMemo;




                    // Same thirteen-field match as in the new-list path, including the "is null"
                    // rewrites for empty fields.
                    string curDr = "A00='{0}' and A0101='{1}' and A0201B ='{2}' and A0107= '{3}' and A0111B='{4}' and BJJA08_BJJA0812_BJJA0830='{5}' and BJJA08_BJJA0806_BJJA0809='{6}' and A0601B='{7}' and A0144B='{8}' and A0134='{9}' and A02_A0243_A0253='{10}' and RenXianZhiJiShiJian='{11}' and UnitMemo='{12}'";

                    curDr = string.Format(curDr, EscapeFilter(A00), EscapeFilter(A0101), EscapeFilter(A0201B), EscapeFilter(A0107), EscapeFilter(A0111B), EscapeFilter(BJJA08_BJJA0812_BJJA0830), EscapeFilter(BJJA08_BJJA0806_BJJA0809), EscapeFilter(A0601B), EscapeFilter(A0144B), EscapeFilter(A0134), EscapeFilter(A02_A0243_A0253), EscapeFilter(RenXianZhiJiShiJian), EscapeFilter(UnitMemo));

                    if (string.IsNullOrEmpty(PersonListData[b].A00))
                    {
                        curDr = curDr.Replace("A00=''",  "A00 is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A0101))
                    {
                        curDr = curDr.Replace("A0101=''", "A0101 is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A0201B))
                    {
                        curDr = curDr.Replace("A0201B=''", "A0201B is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A0107))
                    {
                        curDr = curDr.Replace("A0107=''", "A0107 is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A0111B))
                    {
                        curDr = curDr.Replace("A0111B=''", "A0111B is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].BJJA08_BJJA0812_BJJA0830))
                    {
                        curDr = curDr.Replace("BJJA08_BJJA0812_BJJA0830=''", "BJJA08_BJJA0812_BJJA0830 is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].BJJA08_BJJA0806_BJJA0809))
                    {
                        curDr = curDr.Replace("BJJA08_BJJA0806_BJJA0809=''", "BJJA08_BJJA0806_BJJA0809 is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A0601B))
                    {
                        curDr = curDr.Replace("A0601B=''", "A0601B is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A0144B))
                    {
                        curDr = curDr.Replace("A0144B=''", "A0144B is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A0134))
                    {
                        curDr = curDr.Replace("A0134=''", "A0134 is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].A02_A0243_A0253))
                    {
                        curDr = curDr.Replace("A02_A0243_A0253=''", "A02_A0243_A0253 is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].RenXianZhiJiShiJian))
                    {
                        curDr = curDr.Replace("RenXianZhiJiShiJian=''", "RenXianZhiJiShiJian is null");
                    }
                    if (string.IsNullOrEmpty(PersonListData[b].UnitMemo))
                    {
                        curDr = curDr.Replace("UnitMemo=''", "UnitMemo is null");
                    }
                    DataRow[] rows;
                    rows = HistoryData.Select(curDr);

                    string PersonRecordID_v = "";
                    if (rows.Length != 0)
                    {
                        // As in the new-list path, the first matching stored row supplies the
                        // person RecordID.
                        PersonRecordID_v = rows[0]["RecordID"].ToString();
                    }
                    else
                    {
                        // An unmatched person gets a new history person row whose GUID becomes the
                        // link target.
                        PersonRecordID_v = Guid.NewGuid().ToString();

                        shpl.RecordID = PersonRecordID_v;
                        shpl.A00 = PersonListData[b].A00;
                        shpl.B00 = PersonListData[b].B00;
                        shpl.A0101 = PersonListData[b].A0101;
                        shpl.A0201B = PersonListData[b].A0201B;
                        shpl.A0107 = PersonListData[b].A0107;
                        shpl.A0111B = PersonListData[b].A0111B;
                        shpl.BJJA08_BJJA0812_BJJA0830 = PersonListData[b].BJJA08_BJJA0812_BJJA0830;
                        shpl.BJJA08_BJJA0806_BJJA0809 = PersonListData[b].BJJA08_BJJA0806_BJJA0809;
                        shpl.A0601B = PersonListData[b].A0601B;
                        shpl.A0144B = PersonListData[b].A0144B;
                        shpl.A0134 = PersonListData[b].A0134;
                        shpl.A02_A0243_A0253 = PersonListData[b].A02_A0243_A0253;
                        shpl.RenXianZhiJiShiJian = PersonListData[b].RenXianZhiJiShiJian;
                        shpl.UnitMemo = PersonListData[b].UnitMemo;

                        shpl.add();
                    }

                    histslpl.RecordID = Guid.NewGuid().ToString();
                    histslpl.PersonRecordID = PersonRecordID_v;
                    // Here the link goes to the existing list RecordID instead of a newly created
                    // list.
                    histslpl.ListRecordID = RecordID;
                    histslpl.Add();

                }
            }








            return mapping.FindForward("success");
        }
        /// <summary>
        /// Looks up a unit code in zb02 and returns the Dmcpt of the first row, or an empty string
        /// when nothing matches. Prefixing "" turns a null code into an empty one before the quotes
        /// are doubled.
        /// </summary>
        public string getunitname(string unit)
        {

            string unitName = "";
            string sqlgjtype = @"select * from zb02 where dmcod = '{0}'";
            sqlgjtype = string.Format(sqlgjtype, ("" + unit).Replace("'", "''"));
            DataTable dt = DataSource.ExecuteQuery(sqlgjtype);
            if (dt.Rows.Count > 0)
            {
                unitName = dt.Rows[0]["Dmcpt"].ToString();
            }
            return unitName;
        }
        /// <summary>
        /// Doubles each single quote for use inside quoted filter or SQL literals, so ab'c becomes
        /// ab''c; null is passed through unchanged.
        /// </summary>
        private static string EscapeFilter(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }



    /// <summary>
    /// Writes posted display orders into B01. arrb00 and arrporder are parallel comma lists, and
    /// the i-th order goes to the i-th B00. Both parameters must be posted, and arrporder needs at
    /// least as many entries as arrb00.
    /// </summary>
    class GK2orderAction : ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string oo = "123";
            string arrb00 = request["arrb00"];
            string arrporder = request["arrporder"];
            string[] newb00 = arrb00.Split(',');
            string[] newporder = arrporder.Split(',');

            // Template for one statement; the placeholders receive the order value and the unit
            // code with single quotes doubled.
            string updateSingleSql = @"    UPDATE B01 SET BJXB0123 = '{0}'
                                            WHERE B00 = '{1}' ; ";
            string updateSingleSqlNew = "";
            string updateSqlAll = "";
            // The statements are concatenated, each ending in a semicolon, and sent in one
            // ExecuteNonQuery. With arrb00 "x,y" and arrporder "2,1", x gets 2 and y gets 1.
            for (int i = 0; i <= newb00.Length - 1; i++)
            {
                updateSingleSqlNew = string.Format(updateSingleSql, newporder[i].Replace("'", "''"), newb00[i].Replace("'", "''"));
                updateSqlAll = updateSqlAll + updateSingleSqlNew;
            }
            DataSource.ExecuteNonQuery(updateSqlAll);
            // The user and unit right strings are HTML-encoded before they reach the view; the
            // node id is passed as is.
            form.Ctx.Put("userRight", HttpUtility.HtmlEncode(UserRight.GetPersonRight()));
            form.Ctx.Put("unitRight", HttpUtility.HtmlEncode(UserRight.GetUnitRight()));
            form.Ctx.Put("userNode", UserRight.GetNodeId());
            return mapping.FindForward("success");
        }
    }
}
