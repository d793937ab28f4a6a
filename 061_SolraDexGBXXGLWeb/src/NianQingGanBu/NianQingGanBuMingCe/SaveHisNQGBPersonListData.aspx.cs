/*
 * Saves a posted person list as a history list: the JSON rows in listData are parsed, all existing
 * history person rows are loaded once, and for each posted row the code either reuses a history
 * row whose fields all match or inserts a new one. It then writes a link row tying that person
 * record to a list. With type "new" it first creates a list-name record and copies links for other
 * units' people (MCType '01') from the list given by RecordID; any other type calls deleteByUnit
 * and re-adds the unit's links. The entity objects liname, linameDate and indexTa are reused, with
 * their fields reassigned before each add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Newtonsoft.Json;
using SolraDex.GBXXGL.Data;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.NianQingGanBu.NianQingGanBuMingCe
{
    /// <summary>
    /// Action subclass; all work happens in Execute, which reads request fields and the session and
    /// returns the "success" forward from either branch.
    /// </summary>
    class SaveHisNQGBPersonListData : SolraDex.ezWeb.Controller.Action
    {
        public SaveHisNQGBPersonListData()
        { }
        override public ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_PersonListData_Standard baf = new BAP_PersonListData_Standard();
            BAP_PersonListName_Standard_History liname = new BAP_PersonListName_Standard_History();
            BAP_PersonListData_Standard_History linameDate = new BAP_PersonListData_Standard_History();
            BAP_PersonList_Name_Data_Standard_History indexTa = new BAP_PersonList_Name_Data_Standard_History();
            string data = request["listData"] ?? "";
            // The session must hold User_ID; if it is absent, ToString on the null entry throws
            // NullReferenceException before anything is written.
            string Uid =HttpContext.Current.Session["User_ID"].ToString();
            List<BAP_PersonListData_Standard> ls = new List<BAP_PersonListData_Standard>();
            // The empty list built on the previous line is replaced by the parsed rows. The
            // per-row loops below run once per entry, so an empty array adds no posted persons,
            // though the "new" branch still writes the list name and the copied links.
            ls = FCSqlsfunction.JSONStringToList<BAP_PersonListData_Standard>(data);
            string B00 = request["B00"] ?? "";
            string ListRecordID = request["RecordID"] ?? "";
            // Only the exact value "new" takes the create path; anything else, including a missing
            // or empty type, goes to the update branch.
            string type = request["type"] ?? "";//new新建,"update"update
            DataTable stdthis = new DataTable();
            // The history person table is read once here. Every per-row lookup below filters this
            // in-memory DataTable with Select rather than querying the database again, and this
            // code does not add the rows it inserts during the loops to the table.
            stdthis = liname.GetHistoryData();

            if (type == "new")
            {
                string ListName = "";
                // The pattern uses hh, the 12-hour hour, so a save at 2:05 PM stamps "0205" for
                // the hour and minute part.
                string ModifiedDateString = System.DateTime.Now.ToString("yyyyMMddhhmm");
                string ModifiedTime = System.DateTime.Now.ToString();
                string recordid = Guid.NewGuid().ToString();
                string unitName = getunitname(B00);
                // If getunitname finds no unit for B00 it returns "", and the list name is then
                // just "名册" followed by the stamp.
                ListName = unitName + "名册" + ModifiedDateString;

                DataTable resulttt = new DataTable();
                // Picks history person rows linked to the old list whose b00 differs from the
                // posting unit and whose MCType is '01'. Other units' people are carried into the
                // new list from here, while this unit's people come from the posted data. DISTINCT
                // collapses a person row that the join returns more than once.
                string sqltop = "SELECT  DISTINCT BAP_PersonListData_Standard_History.*\r\n                                FROM    dbo.BAP_PersonListData_Standard_History\r\n                                        LEFT JOIN dbo.BAP_PersonList_Name_Data_Standard_History ON PersonRecordID = BAP_PersonListData_Standard_History.RecordID\r\n                                WHERE   ListRecordID = '{0}'\r\n                                        AND b00 != '{1}' and BAP_PersonListData_Standard_History.MCType='01'";
                // Single quotes are doubled before formatting, so a B00 of a'b is written into the
                // query as 'a''b'.
                sqltop = string.Format(sqltop, ListRecordID.Replace("'", "''"), B00.Replace("'", "''"));
                resulttt = DataSource.ExecuteQuery(sqltop);
                liname.RecordID = recordid;
                liname.RecordName = ListName;
                liname.ModifiedDate = ModifiedTime;
                liname.UserID = Uid;
                // The list-name record is written before any link row; every link written below
                // uses recordid as its ListRecordID.
                liname.add();

                // Each carried-over person gets a new link row with its own GUID, pointing at the
                // existing history person RecordID rather than at a copy of that row.
                for (int i = 0; i < resulttt.Rows.Count; i++)
                {
                    string PersonRecordID = resulttt.Rows[i]["RecordID"].ToString();
                    string RecordIDINdex = Guid.NewGuid().ToString();
                    indexTa.ListRecordID = recordid;
                    indexTa.RecordID = RecordIDINdex;
                    indexTa.PersonRecordID = PersonRecordID;
                    indexTa.Add();
                }

                for (int i = 0; i < ls.Count; i++)
                {
                    string A00 = ls[i].A00;
                    string b00 = ls[i].B00;
                    string name = ls[i].A0101;
                    string dw = ls[i].A0201B;
                    string sj = ls[i].A0107;
                    string szbj = ls[i].A0111B;
                    string time = ls[i].BJJA08_BJJA0812_BJJA0830;
                    string xlSchool = ls[i].BJJA08_BJJA0806_BJJA0809;
                    string dzzw = ls[i].A0144B;//担任职务
                    string sp = ls[i].A0134;
                    string RXT = ls[i].A02_A0243_A0253;
                    string RenXianSJ = ls[i].RenXianZhiJiShiJian;
                    string jiguan = ls[i].Jiguan;
                    string zzmm = ls[i].Zhengzhimianmao;
                    string shuXiLY = ls[i].ShuXiLingYu;
                    string pyfx = ls[i].PeiYangFangXiang;
                    string pycs = ls[i].PeiYangCuoShi;
                    string qbnbrq = ls[i].BJJA2501;
                    string MCType = ls[i].MCType;
                    // The filter matches a history row on every listed column, and B00 is not
                    // among them. In this branch the A0601B and UnitMemo slots are formatted as
                    // "", matching the empty values this branch stores for those columns on
                    // insert.
                    string sql = "A00='{0}' and A0101='{1}' and A0201B ='{2}' and A0107= '{3}' and A0111B='{4}' and BJJA08_BJJA0812_BJJA0830='{5}' and BJJA08_BJJA0806_BJJA0809='{6}' and A0601B='{7}' and A0144B='{8}' and A0134='{9}' and A02_A0243_A0253='{10}' and RenXianZhiJiShiJian='{11}' and UnitMemo='{12}'  and Jiguan='{13}' and Zhengzhimianmao='{14}' and ShuXiLingYu='{15}' and PeiYangFangXiang='{16}' and PeiYangCuoShi='{17}' and MCType='{18}' and BJJA2501='{19}' ";
                    // FilterLiteral turns null into "" and doubles quotes, which is how a quote is
                    // escaped inside a DataTable filter literal, so a name like O'Neil becomes
                    // 'O''Neil'.
                    sql = string.Format(sql, FilterLiteral(A00), FilterLiteral(name), FilterLiteral(dw), FilterLiteral(sj), FilterLiteral(szbj), FilterLiteral(time), FilterLiteral(xlSchool), "", FilterLiteral(dzzw), FilterLiteral(sp), FilterLiteral(RXT), FilterLiteral(RenXianSJ), "", FilterLiteral(jiguan), FilterLiteral(zzmm), FilterLiteral(shuXiLY), FilterLiteral(pyfx), FilterLiteral(pycs), FilterLiteral(MCType), FilterLiteral(qbnbrq));
                    // These checks rewrite a clause for a null or empty posted value into an is
                    // null test. For example, an empty Jiguan turns Jiguan='' into Jiguan is null.
                    // MCType and BJJA2501 have no such rewrite, so their empty values are compared
                    // as =''.
                    if (string.IsNullOrEmpty(ls[i].A00))
                    { sql = sql.Replace("A00=''", "A00 is null"); }
                    if (string.IsNullOrEmpty(ls[i].A0101))
                    { sql = sql.Replace("A0101=''", "A0101 is null"); }
                    if (string.IsNullOrEmpty(ls[i].A0201B))
                    { sql = sql.Replace("A0201B=''", "A0201B is null"); }
                    if (string.IsNullOrEmpty(ls[i].A0107))
                    { sql = sql.Replace("A0107=''", "A0107 is null"); }
                    if (string.IsNullOrEmpty(ls[i].A0111B))
                    { sql = sql.Replace("A0111B=''", "A0111B is null"); }
                    if (string.IsNullOrEmpty(ls[i].BJJA08_BJJA0812_BJJA0830))
                    { sql = sql.Replace("BJJA08_BJJA0812_BJJA0830=''", "BJJA08_BJJA0812_BJJA0830 is null"); }
                    if (string.IsNullOrEmpty(ls[i].BJJA08_BJJA0806_BJJA0809))
                    { sql = sql.Replace("BJJA08_BJJA0806_BJJA0809=''", "BJJA08_BJJA0806_BJJA0809 is null"); }
                    if (string.IsNullOrEmpty(ls[i].A0601B))
                    { sql = sql.Replace("A0601B=''", "A0601B is null"); }
                    if (string.IsNullOrEmpty(ls[i].A0144B))
                    { sql = sql.Replace("A0144B=''", "A0144B is null"); }
                    if (string.IsNullOrEmpty(ls[i].A0134))
                    { sql = sql.Replace("A0134=''", "A0134 is null"); }
                    if (string.IsNullOrEmpty(ls[i].A02_A0243_A0253))
                    { sql = sql.Replace("A02_A0243_A0253=''", "A02_A0243_A0253 is null"); }
                    if (string.IsNullOrEmpty(ls[i].RenXianZhiJiShiJian))
                    { sql = sql.Replace("RenXianZhiJiShiJian=''", "RenXianZhiJiShiJian is null"); }
                    if (string.IsNullOrEmpty(ls[i].UnitMemo))
                    { sql = sql.Replace("UnitMemo=''", "UnitMemo is null"); }
                    if (string.IsNullOrEmpty(ls[i].Jiguan))
                    { sql = sql.Replace("Jiguan=''", "Jiguan is null"); }
                    if (string.IsNullOrEmpty(ls[i].Zhengzhimianmao))
                    { sql = sql.Replace("Zhengzhimianmao=''", "Zhengzhimianmao is null"); }
                    if (string.IsNullOrEmpty(ls[i].ShuXiLingYu))
                    { sql = sql.Replace("ShuXiLingYu=''", "ShuXiLingYu is null"); }
                    if (string.IsNullOrEmpty(ls[i].PeiYangFangXiang))
                    { sql = sql.Replace("PeiYangFangXiang=''", "PeiYangFangXiang is null"); }
                    if (string.IsNullOrEmpty(ls[i].PeiYangCuoShi))
                    { sql = sql.Replace("PeiYangCuoShi=''", "PeiYangCuoShi is null"); }
                    // Select returns every matching row; only the first one's RecordID is used.
                    DataRow[] r = stdthis.Select(sql);
                    string index = "";
                    // A match means an identical history person already exists, so that record is
                    // shared instead of a duplicate being inserted.
                    if (r.Length > 0)
                    {
                        index = r[0]["RecordID"].ToString();
                    }
                    else
                    {
                        // No match: a new history person row is created under a fresh GUID, and
                        // the link below points to it.
                        index = Guid.NewGuid().ToString();
                        linameDate.RecordID = index;
                        linameDate.A00 = ls[i].A00;
                        linameDate.B00 = ls[i].B00;
                        linameDate.A0101 = ls[i].A0101;
                        linameDate.A0201B = ls[i].A0201B;
                        linameDate.A0107 = ls[i].A0107;
                        linameDate.A0111B = ls[i].A0111B;
                        linameDate.BJJA08_BJJA0812_BJJA0830 = ls[i].BJJA08_BJJA0812_BJJA0830;
                        linameDate.BJJA08_BJJA0806_BJJA0809 = ls[i].BJJA08_BJJA0806_BJJA0809;
                        // A0601B and UnitMemo are stored empty here, in line with the ""
                        // placeholders in this branch's filter.
                        linameDate.A0601B = "";
                        linameDate.A0144B = ls[i].A0144B;
                        linameDate.A0134 = ls[i].A0134;
                        linameDate.A02_A0243_A0253 = ls[i].A02_A0243_A0253;
                        linameDate.RenXianZhiJiShiJian = ls[i].RenXianZhiJiShiJian;
                        linameDate.UnitMemo = "";
                        linameDate.Jiguan = ls[i].Jiguan;
                        linameDate.Zhengzhimianmao = ls[i].Zhengzhimianmao;
                        linameDate.ShuXiLingYu = ls[i].ShuXiLingYu;
                        linameDate.PeiYangFangXiang = ls[i].PeiYangFangXiang;
                        linameDate.PeiYangCuoShi = ls[i].PeiYangCuoShi;
                        linameDate.BJJA2501 = ls[i].BJJA2501;
                        linameDate.MCType = ls[i].MCType;
                        linameDate.add();
                    }

                    // One link row is written per posted entry, tying the matched or newly
                    // inserted person to the new list.
                    indexTa.RecordID = Guid.NewGuid().ToString();
                    indexTa.PersonRecordID = index;
                    indexTa.ListRecordID = recordid;
                    indexTa.Add();
                }
                // The create path ends here, so the update code below never runs for a "new"
                // request.
                return mapping.FindForward("success");
            }
            else
            {
                // Called once, with the posted unit and list ids, before any of this unit's rows
                // are re-added in the loop.
                indexTa.deleteByUnit(B00, ListRecordID);

                for (int i = 0; i < ls.Count; i++)
                {
                    string A00 = ls[i].A00;
                    string b00 = ls[i].B00;
                    string name = ls[i].A0101;
                    string dw = ls[i].A0201B;
                    string sj = ls[i].A0107;
                    string szbj = ls[i].A0111B;
                    string time = ls[i].BJJA08_BJJA0812_BJJA0830;
                    string xlSchool = ls[i].BJJA08_BJJA0806_BJJA0809;
                    string a0601b = ls[i].A0601B;
                    string dzzw = ls[i].A0144B;//担任职务
                    string sp = ls[i].A0134;
                    string RXT = ls[i].A02_A0243_A0253;
                    string RenXianSJ = ls[i].RenXianZhiJiShiJian;
                    string jiguan = ls[i].Jiguan;
                    string zzmm = ls[i].Zhengzhimianmao;
                    string shuXiLY = ls[i].ShuXiLingYu;
                    string pyfx = ls[i].PeiYangFangXiang;
                    string pycs = ls[i].PeiYangCuoShi;
                    string qbnbrq = ls[i].BJJA2501;
                    string MCType = ls[i].MCType;
                    // Unlike the create branch, the posted A0601B is part of the match here; the
                    // UnitMemo slot is still formatted as "".
                    string sql = "A00='{0}' and A0101='{1}' and A0201B ='{2}' and A0107= '{3}' and A0111B='{4}' and BJJA08_BJJA0812_BJJA0830='{5}' and BJJA08_BJJA0806_BJJA0809='{6}' and A0601B='{7}' and A0144B='{8}' and A0134='{9}' and A02_A0243_A0253='{10}' and RenXianZhiJiShiJian='{11}' and UnitMemo='{12}' and Jiguan='{13}' and Zhengzhimianmao='{14}' and ShuXiLingYu='{15}' and PeiYangFangXiang='{16}' and PeiYangCuoShi='{17}' and MCType='{18}' and BJJA2501='{19}' ";
                    sql = string.Format(sql, FilterLiteral(A00), FilterLiteral(name), FilterLiteral(dw), FilterLiteral(sj), FilterLiteral(szbj), FilterLiteral(time), FilterLiteral(xlSchool), FilterLiteral(a0601b), FilterLiteral(dzzw), FilterLiteral(sp), FilterLiteral(RXT), FilterLiteral(RenXianSJ), "", FilterLiteral(jiguan), FilterLiteral(zzmm), FilterLiteral(shuXiLY), FilterLiteral(pyfx), FilterLiteral(pycs), FilterLiteral(MCType), FilterLiteral(qbnbrq));
                    if (string.IsNullOrEmpty(ls[i].A00))
                    { sql = sql.Replace("A00=''", "A00 is null"); }
                    if (string.IsNullOrEmpty(ls[i].A0101))
                    { sql = sql.Replace("A0101=''", "A0101 is null"); }
                    if (string.IsNullOrEmpty(ls[i].A0201B))
                    { sql = sql.Replace("A0201B=''", "A0201B is null"); }
                    if (string.IsNullOrEmpty(ls[i].A0107))
                    { sql = sql.Replace("A0107=''", "A0107 is null"); }
                    if (string.IsNullOrEmpty(ls[i].A0111B))
                    { sql = sql.Replace("A0111B=''", "A0111B is null"); }
                    if (string.IsNullOrEmpty(ls[i].BJJA08_BJJA0812_BJJA0830))
                    { sql = sql.Replace("BJJA08_BJJA0812_BJJA0830=''", "BJJA08_BJJA0812_BJJA0830 is null"); }
                    if (string.IsNullOrEmpty(ls[i].BJJA08_BJJA0806_BJJA0809))
                    { sql = sql.Replace("BJJA08_BJJA0806_BJJA0809=''", "BJJA08_BJJA0806_BJJA0809 is null"); }
                    if (string.IsNullOrEmpty(ls[i].A0601B))
                    { sql = sql.Replace("A0601B=''", "A0601B is null"); }
                    if (string.IsNullOrEmpty(ls[i].A0144B))
                    { sql = sql.Replace("A0144B=''", "A0144B is null"); }
                    if (string.IsNullOrEmpty(ls[i].A0134))
                    { sql = sql.Replace("A0134=''", "A0134 is null"); }
                    if (string.IsNullOrEmpty(ls[i].A02_A0243_A0253))
                    { sql = sql.Replace("A02_A0243_A0253=''", "A02_A0243_A0253 is null"); }
                    if (string.IsNullOrEmpty(ls[i].RenXianZhiJiShiJian))
                    { sql = sql.Replace("RenXianZhiJiShiJian=''", "RenXianZhiJiShiJian is null"); }
                    if (string.IsNullOrEmpty(ls[i].UnitMemo))
                    { sql = sql.Replace("UnitMemo=''", "UnitMemo is null"); }
                    if (string.IsNullOrEmpty(ls[i].Jiguan))
                    { sql = sql.Replace("Jiguan=''", "Jiguan is null"); }
                    if (string.IsNullOrEmpty(ls[i].Zhengzhimianmao))
                    { sql = sql.Replace("Zhengzhimianmao=''", "Zhengzhimianmao is null"); }
                    if (string.IsNullOrEmpty(ls[i].ShuXiLingYu))
                    { sql = sql.Replace("ShuXiLingYu=''", "ShuXiLingYu is null"); }
                    if (string.IsNullOrEmpty(ls[i].PeiYangFangXiang))
                    { sql = sql.Replace("PeiYangFangXiang=''", "PeiYangFangXiang is null"); }
                    if (string.IsNullOrEmpty(ls[i].PeiYangCuoShi))
                    { sql = sql.Replace("PeiYangCuoShi=''", "PeiYangCuoShi is null"); }
                    // The lookup again searches only the table loaded before the branch, so the
                    // same rules as the create branch decide between reuse and insert.
                    DataRow[] r = stdthis.Select(sql);
                    string index = "";
                    if (r.Length > 0)
                    {
                        index = r[0]["RecordID"].ToString();
                    }
                    else
                    {
                        // New history rows in this branch keep the posted A0601B and UnitMemo
                        // instead of blanking them.
                        index = Guid.NewGuid().ToString();
                        linameDate.RecordID = index;
                        linameDate.A00 = ls[i].A00;
                        linameDate.B00 = ls[i].B00;
                        linameDate.A0101 = ls[i].A0101;
                        linameDate.A0201B = ls[i].A0201B;
                        linameDate.A0107 = ls[i].A0107;
                        linameDate.A0111B = ls[i].A0111B;
                        linameDate.BJJA08_BJJA0812_BJJA0830 = ls[i].BJJA08_BJJA0812_BJJA0830;
                        linameDate.BJJA08_BJJA0806_BJJA0809 = ls[i].BJJA08_BJJA0806_BJJA0809;
                        linameDate.A0601B = ls[i].A0601B;
                        linameDate.A0144B = ls[i].A0144B;
                        linameDate.A0134 = ls[i].A0134;
                        linameDate.A02_A0243_A0253 = ls[i].A02_A0243_A0253;
                        linameDate.RenXianZhiJiShiJian = ls[i].RenXianZhiJiShiJian;
                        linameDate.UnitMemo = ls[i].UnitMemo;
                        linameDate.Jiguan = ls[i].Jiguan;
                        linameDate.Zhengzhimianmao = ls[i].Zhengzhimianmao;
                        linameDate.ShuXiLingYu = ls[i].ShuXiLingYu;
                        linameDate.PeiYangFangXiang = ls[i].PeiYangFangXiang;
                        linameDate.PeiYangCuoShi = ls[i].PeiYangCuoShi;
                        linameDate.BJJA2501 = ls[i].BJJA2501;
                        linameDate.MCType = ls[i].MCType;
                        linameDate.add();
                    }
                    // Each posted entry gets a fresh link RecordID pointing at the reused or newly
                    // inserted person record.
                    indexTa.RecordID = Guid.NewGuid().ToString();
                    indexTa.PersonRecordID = index;
                    indexTa.Add();
                }

                return mapping.FindForward("success");
            }

        }
        /// <summary>
        /// Escapes a value for use inside a quoted literal: null becomes "" and each single quote
        /// is doubled, so it's becomes it''s.
        /// </summary>
        private static string FilterLiteral(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
        /// <summary>
        /// 根据b00找数据库得单位名称
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public string getunitname(string unit)
        {
            string str = "";
            // Looks up the unit by its code in zb02 and returns the Dmcpt caption of the first
            // matching row.
            string sql = "select * from zb02 where dmcod = '{0}'";
            // A null unit is treated as "" and quotes are doubled, in the same way as
            // FilterLiteral.
            sql = string.Format(sql, (unit ?? "").Replace("'", "''"));
            DataTable dataC = DataSource.ExecuteQuery(sql);
            // When no row matches, str stays "", so the caller gets an empty caption rather than
            // an exception.
            if (dataC.Rows.Count > 0)
            {
                str = dataC.Rows[0]["Dmcpt"].ToString();
            }
            return str;
        }
    }
}
