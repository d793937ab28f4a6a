/*
 * Saves a user's roster of young cadres for one unit and returns recent saved rosters for display.
 * Execute parses the JSON rows in listData. For SaveType "SaveAndNew" it also creates a named
 * history list and links the user's last saved people to it. It then replaces the user's current
 * roster rows through SavePersonListData and snapshots those rows into history through
 * SavePersonListData2His. The snapshot runs second because it reads back what the first call
 * wrote. Person rows already in history are found through the hisDt table and reused by their
 * RecordID rather than added again. Every list, person and link row written here carries MCType
 * "01".
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using Newtonsoft.Json;

namespace SolraDex.GBXXGL.Web.NianQingGanBu.NianQingGanBuMingCe 
{
    internal class SaveNQGBPersonListData : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Field copy of the current-roster entity. Execute uses it only for the group lookup;
        /// SavePersonListData works on its own local instance.
        /// </summary>
        BAP_PersonListData_Standard pld_sta = new BAP_PersonListData_Standard();
        /// <summary>
        /// Entity for named history lists. Its properties are set and then add() writes one list
        /// row, and it also serves the user-name, history and last-save queries.
        /// </summary>
        BAP_PersonListName_Standard_History pln_sta_his = new BAP_PersonListName_Standard_History();//人员名册名称
        /// <summary>
        /// Entity for history person rows. It is reused for each insert by overwriting all its
        /// properties before add().
        /// </summary>
        BAP_PersonListData_Standard_History pld_sta_his = new BAP_PersonListData_Standard_History();//标准名册
        /// <summary>
        /// Entity for link rows that join a history person record (PersonRecordID) to a named list
        /// (ListRecordID).
        /// </summary>
        BAP_PersonList_Name_Data_Standard_History pldn_sta_his = new BAP_PersonList_Name_Data_Standard_History();
        /// <summary>
        /// Errors anywhere in the parsing and saving block are swallowed, so the history query
        /// after it still runs and the request always forwards to "success".
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string listData = request["listData"] ?? "";
            string SaveType = request["SaveType"] ?? "";
            // Session must hold User_ID. This read happens before the try block, so a missing
            // session value raises NullReferenceException out of Execute.
            string userid = HttpContext.Current.Session["User_ID"].ToString();
            string userName = pln_sta_his.GetUserNameByUserID(userid);
            string B00 = request["B00"] ?? "";
            // B00s is a comma-separated list of unit codes and is used only in the SaveAndNew
            // branch. B00 is the single unit whose roster is saved.
            string B00s= request["B00s"] ?? "";
            // Identifier of the named list created in this request. The SaveAndNew name row and
            // every link row written in this request share it.
            string currentListRecordID = System.Guid.NewGuid().ToString();

            try
            {
                List<BAP_PersonListData_Standard> ListData = new List<BAP_PersonListData_Standard>();
                ListData = FCSqlsfunction.JSONStringToList<BAP_PersonListData_Standard>(listData);

                //获取历史纪录
                DataTable hisDt = new DataTable();
                // In-memory set of existing history person rows. Both loops filter it with
                // DataTable.Select to find a row with identical values, whose RecordID is then
                // reused.
                hisDt = pln_sta_his.GetHistoryData();


                if (SaveType == "SaveAndNew")
                {
                    // Drops trailing commas, so "u1,u2," becomes "u1,u2" before it is passed on
                    // and checked for a comma.
                    B00s = B00s.TrimEnd(',');
                    DataTable lastSaveDt = new DataTable();
                    lastSaveDt = pln_sta_his.GetLastSaveData(userid, B00s, "NQGBMC", UserRight.GetPersonRight());
                    string strUnitAbr = "select InpAbr from zb02 where dmcod = '" + EscapeSql(B00) + "'";
                    // The unit's short name from zb02. If B00 has no zb02 row, Rows[0] throws and
                    // the outer catch abandons the rest of the save.
                    string UnitAbr = DataSource.ExecuteQuery(strUnitAbr).Rows[0][0].ToString();
                    // A comma means several units were chosen, so "等" is appended to the first
                    // unit's name to mark the list as covering more than one unit.
                    if (B00s.IndexOf(',') > -1)
                    {
                        UnitAbr += "等";
                    }
                    // A 12-digit stamp down to the minute. It ends the list name and is the key
                    // that isSaveThisTime and deleteName_Person search for.
                    string str2 = DateTime.Now.ToString("yyyyMMddHHmm");
                    string xx = UnitAbr + "优秀年轻干部名册" + str2;
                    // A list of this user whose name already contains this minute's stamp is
                    // removed together with its links, so two saves in the same minute leave one
                    // list instead of two.
                    bool isLast = isSaveThisTime(str2, userid);
                    if (isLast == true)
                    {
                        deleteName_Person(str2, userid);
                    }
                    pln_sta_his.RecordID = currentListRecordID;
                    pln_sta_his.UserID = userid;
                    pln_sta_his.RecordName = xx;
                    pln_sta_his.ModifiedDate = DateTime.Now.ToString();
                    pln_sta_his.MCType = "01";
                    // Writes the named list row under currentListRecordID before any link rows
                    // that point to it are added.
                    pln_sta_his.add();

                    // Each row from the last save becomes a history person record, reused or newly
                    // added, plus one link to the new list.
                    for (int i = 0; i < lastSaveDt.Rows.Count; i++)
                    {
                        DataRow dr = lastSaveDt.Rows[i];
                        string A00 = dr["A00"] + "";
                        string B00_dr = dr["B00"] + "";
                        string A0101 = dr["af_A0101"] + "";
                        string A0201B = dr["A02_A0215_All_MingCe"] + "";
                        string A0107 = dr["A0107"] + "";
                        string A0111B = dr["A0111B"] + "";
                        string BJJA08_BJJA0812_BJJA0830 = dr["BJJA08_BJJA0812_BJJA0830"] + "";
                        string BJJA08_BJJA0806_BJJA0809 = dr["BJJA08_BJJA0806_BJJA0809"] + "";
                        // A0601B and UnitMemo are fixed to empty here, so the filter below matches
                        // them against '' only.
                        string A0601B = "";
                        string A0144B = dr["A01_A0144_2"] + "";
                        string A0134 = dr["A0134"] + "";
                        string A02_A0243_A0253 = dr["A02_A0243_A0253"] + "";
                        string RenXianZhiJiShiJian = dr["RenXianZhiJiShiJian"] + "";
                        string UnitMemo = "";
                        string Jiguan = dr["Jiguan"] + "";
                        string Zhengzhimianmao = dr["Zhengzhimianmao"] + "";
                        string ShuXiLingYu = dr["ShuXiLingYu"] + "";
                        string PeiYangFangXiang = dr["PeiYangFangXiang"] + "";
                        string PeiYangCuoShi = dr["PeiYangCuoShi"] + "";
                        string BJJA2501 = dr["BJJA2501"] + "";
                        string MCType = "01";
                        // Twenty placeholders are filled in order below. MCType is a literal "01"
                        // and is the only value not passed through EscapeSql.
                        string where = "A00='{0}' and af_A0101='{1}' and A02_A0215_All_MingCe ='{2}' and A0107= '{3}' " +
                                        "and A0111B='{4}' and BJJA08_BJJA0812_BJJA0830='{5}' and BJJA08_BJJA0806_BJJA0809='{6}' " +
                                        "and A06_A0601='{7}' and A01_A0144_2='{8}' and A0134='{9}' and A02_A0243_A0253='{10}' " +
                                        "and RenXianZhiJiShiJian='{11}' and UnitMemo='{12}' and Jiguan='{13}' and Zhengzhimianmao='{14}' " +
                                        "and ShuXiLingYu='{15}' and PeiYangFangXiang='{16}' and PeiYangCuoShi='{17}' and MCType='{18}' and BJJA2501='{19}' ";
                        where = string.Format(where, EscapeSql(A00), EscapeSql(A0101), EscapeSql(A0201B), EscapeSql(A0107), EscapeSql(A0111B), EscapeSql(BJJA08_BJJA0812_BJJA0830), EscapeSql(BJJA08_BJJA0806_BJJA0809), EscapeSql(A0601B), EscapeSql(A0144B), EscapeSql(A0134), EscapeSql(A02_A0243_A0253), EscapeSql(RenXianZhiJiShiJian), EscapeSql(UnitMemo), EscapeSql(Jiguan), EscapeSql(Zhengzhimianmao), EscapeSql(ShuXiLingYu), EscapeSql(PeiYangFangXiang), EscapeSql(PeiYangCuoShi), MCType, EscapeSql(BJJA2501));
                        // A DataTable filter of col='' does not match DBNull, so for each source
                        // value that is null the equality is rewritten. For example "A00=''"
                        // becomes "A00 is null".
                        if (dr.IsNull("A00"))
                        {
                            where = where.Replace("A00=''", "A00 is null");
                        }

                        if (dr.IsNull("af_A0101"))
                        {
                            where = where.Replace("af_A0101=''", "af_A0101 is null");
                        }
                        if (dr.IsNull("A02_A0215_All_MingCe"))
                        {
                            where = where.Replace("A02_A0215_All_MingCe=''", "A02_A0215_All_MingCe is null");
                        }
                        if (dr.IsNull("A0107"))
                        {
                            where = where.Replace("A0107=''", "A0107 is null");
                        }
                        if (dr.IsNull("A0111B"))
                        {
                            where = where.Replace("A0111B=''", "A0111B is null");
                        }
                        if (dr.IsNull("BJJA08_BJJA0812_BJJA0830"))
                        {
                            where = where.Replace("BJJA08_BJJA0812_BJJA0830=''", "BJJA08_BJJA0812_BJJA0830 is null");
                        }
                        if (dr.IsNull("BJJA08_BJJA0806_BJJA0809"))
                        {
                            where = where.Replace("BJJA08_BJJA0806_BJJA0809=''", "BJJA08_BJJA0806_BJJA0809 is null");
                        }
                        if (dr.IsNull("A01_A0144_2"))
                        {
                            where = where.Replace("A01_A0144_2=''", "A01_A0144_2 is null");
                        }
                        if (dr.IsNull("A0134"))
                        {
                            where = where.Replace("A0134=''", "A0134 is null");
                        }
                        if (dr.IsNull("A02_A0243_A0253"))
                        {
                            where = where.Replace("A02_A0243_A0253=''", "A02_A0243_A0253 is null");
                        }
                        if (dr.IsNull("RenXianZhiJiShiJian"))
                        {
                            where = where.Replace("RenXianZhiJiShiJian=''", "RenXianZhiJiShiJian is null");
                        }
                        if (dr.IsNull("Jiguan"))
                        {
                            where = where.Replace("Jiguan=''", "Jiguan is null");
                        }
                        if (dr.IsNull("Zhengzhimianmao"))
                        {
                            where = where.Replace("Zhengzhimianmao=''", "Zhengzhimianmao is null");
                        }
                        if (dr.IsNull("ShuXiLingYu"))
                        {
                            where = where.Replace("ShuXiLingYu=''", "ShuXiLingYu is null");
                        }
                        if (dr.IsNull("PeiYangFangXiang"))
                        {
                            where = where.Replace("PeiYangFangXiang=''", "PeiYangFangXiang is null");
                        }
                        if (dr.IsNull("PeiYangCuoShi"))
                        {
                            where = where.Replace("PeiYangCuoShi=''", "PeiYangCuoShi is null");
                        }
                        // Filter runs against hisDt in memory, not the database. With several
                        // matches, the first row's RecordID is taken.
                        DataRow[] fixmatchRecord = hisDt.Select(where);
                        string RecordID = "";
                        if (fixmatchRecord.Length > 0)
                        {
                            RecordID = fixmatchRecord[0]["RecordID"].ToString();
                        }
                        //需要添加修改历史纪录的有修改信息
                        else
                        {
                            // No identical history row exists, so a new one is written under a
                            // fresh Guid. The values are read from the columns named in these
                            // lines.
                            RecordID = System.Guid.NewGuid().ToString();
                            pld_sta_his.RecordID = RecordID;
                            pld_sta_his.A00 = dr["A00"] + "";
                            pld_sta_his.B00 = dr["B00"] + "";
                            pld_sta_his.A0101 = dr["A0101"] + "";
                            pld_sta_his.A0201B = dr["A0201B"] + "";
                            pld_sta_his.A0107 = dr["A0107"] + "";
                            pld_sta_his.A0111B = dr["A0111B"] + "";
                            pld_sta_his.BJJA08_BJJA0812_BJJA0830 = dr["BJJA08_BJJA0812_BJJA0830"] + "";
                            pld_sta_his.BJJA08_BJJA0806_BJJA0809 = dr["BJJA08_BJJA0806_BJJA0809"] + "";
                            pld_sta_his.A0601B = "";
                            pld_sta_his.A0144B = dr["A0144B"] + "";
                            pld_sta_his.A0134 = dr["A0134"] + "";
                            pld_sta_his.A02_A0243_A0253 = dr["A02_A0243_A0253"] + "";
                            pld_sta_his.RenXianZhiJiShiJian = dr["RenXianZhiJiShiJian"] + "";
                            pld_sta_his.UnitMemo = "";
                            pld_sta_his.Jiguan = dr["Jiguan"] + "";
                            pld_sta_his.Zhengzhimianmao = dr["Zhengzhimianmao"] + "";
                            pld_sta_his.ShuXiLingYu = dr["ShuXiLingYu"] + "";
                            pld_sta_his.PeiYangFangXiang = dr["PeiYangFangXiang"] + "";
                            pld_sta_his.PeiYangCuoShi = dr["PeiYangCuoShi"] + "";
                            pld_sta_his.BJJA2501 = dr["BJJA2501"] + "";
                            pld_sta_his.MCType = "01";
                            pld_sta_his.add();
                        }

                        //注：上面是判断人员数据BAP_PersonListData_Standard_History中有无数据基本信息修改，若有，则新增历史纪录，若没有则不变
                        //以下是根据史记录ID，在BAP_PersonList_Name_Data_Standard_History添加和名册名称对应关系，
                        pldn_sta_his.RecordID = System.Guid.NewGuid().ToString();
                        pldn_sta_his.PersonRecordID = RecordID;
                        pldn_sta_his.ListRecordID = currentListRecordID;
                        pldn_sta_his.Add();
                    }
                }
                // Replaces the user's current roster for unit B00 with the parsed JSON rows. The
                // snapshot below depends on this having run first.
                SavePersonListData(ListData, B00);

                // Snapshots the just-saved current roster into history and links it under
                // currentListRecordID, reusing hisDt for the identical-row lookup.
                SavePersonListData2His(currentListRecordID, B00, hisDt);
            }
            catch
            {
            }


            string GroupID = pld_sta.GetGroupIDByUserID(userid);
            // Up to six distinct list names of type "01" created by any user sharing a GroupID
            // with the current user that link to person rows of unit B00. There is no ORDER BY, so
            // the query does not fix which six come back.
            string str = @"SELECT DISTINCT TOP 6
                                        BAP_PersonListName_Standard_History.*
                                FROM    dbo.BAP_PersonListName_Standard_History
                                        LEFT JOIN dbo.BAP_PersonList_Name_Data_Standard_History ON dbo.BAP_PersonListName_Standard_History.RecordID = dbo.BAP_PersonList_Name_Data_Standard_History.ListRecordID
                                        LEFT JOIN dbo.BAP_PersonListData_Standard_History ON PersonRecordID = dbo.BAP_PersonListData_Standard_History.RecordID
                                WHERE   UserID IN (
                                        SELECT  user_ID
                                        FROM    dbo.BAP_USER
                                        WHERE   GroupID IN (
                                                SELECT  GroupID
                                                FROM    dbo.BAP_USER
                                                WHERE   User_ID = '{0}' ) )
                                AND B00 in ('{1}') and BAP_PersonListName_Standard_History.mctype='01'
            ";
            str = string.Format(str, EscapeSql(userid), EscapeSql(B00));
            DataTable historyGroup = DataSource.ExecuteQuery(str);
            // The result is put in the form context under "dt" for the page reached through the
            // "success" forward.
            form.Ctx.Put("dt", historyGroup);

            return mapping.FindForward("success");
        }
        /// <summary>
        /// 保存历史名册
        /// </summary>
        public void SavePersonListData2His(string ListRecordID, string unit, DataTable hisDt)
        {
            // Deletes the link rows of this list whose person rows belong to the unit before
            // re-linking, so running the snapshot again for the same list and unit does not
            // duplicate links.
            string selectDel = @"DELETE  FROM BAP_PersonList_Name_Data_Standard_History
                                WHERE   RecordID IN (
                                        SELECT  BAP_PersonList_Name_Data_Standard_History.RecordID
                                        FROM    dbo.BAP_PersonList_Name_Data_Standard_History
                                                LEFT JOIN dbo.BAP_PersonListData_Standard_History ON PersonRecordID = dbo.BAP_PersonListData_Standard_History.RecordID
                                        WHERE   ListRecordID = '{0}'
                                                AND B00 = '{1}' and BAP_PersonListData_Standard_History.mctype='01')";
            selectDel = string.Format(selectDel, EscapeSql(ListRecordID), EscapeSql(unit));
            DataSource.ExecuteNonQuery(selectDel);

            string userID = HttpContext.Current.Session["User_ID"].ToString();
            // These locals shadow the class fields of the same types, and each is reused across
            // iterations by overwriting its properties.
            BAP_PersonListData_Standard_History pld_sta_his = new BAP_PersonListData_Standard_History();
            BAP_PersonList_Name_Data_Standard_History pln_data_sta_his = new BAP_PersonList_Name_Data_Standard_History();
            // Reads back the roster rows for this user and unit that SavePersonListData just
            // wrote. The caller's order of the two saves matters for this.
            string selectSql = "SELECT * FROM dbo.BAP_PersonListData_Standard WHERE UserID = '{0}' AND B00 = '{1}'";
            selectSql = string.Format(selectSql, EscapeSql(userID), EscapeSql(unit));
            DataTable dt = DataSource.ExecuteQuery(selectSql);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                string B00 = dr["B00"] + "";
                string A00 = dr["A00"] + "";
                string A0101 = dr["A0101"] + "";
                string A0201B = dr["A0201B"] + "";
                string A0107 = dr["A0107"] + "";
                string A0111B = dr["A0111B"] + "";
                string BJJA08_BJJA0812_BJJA0830 = dr["BJJA08_BJJA0812_BJJA0830"] + "";
                string BJJA08_BJJA0806_BJJA0809 = dr["BJJA08_BJJA0806_BJJA0809"] + "";
                // Unlike the SaveAndNew loop, A0601B and UnitMemo here come from the row, so they
                // take part in the identical-row match.
                string A0601B = dr["A0601B"] + "";
                string A0144B = dr["A0144B"] + "";
                string A0134 = dr["A0134"] + "";
                string A02_A0243_A0253 = dr["A02_A0243_A0253"] + "";
                string RenXianZhiJiShiJian = dr["RenXianZhiJiShiJian"] + "";
                string UnitMemo = dr["UnitMemo"] + "";
                string Jiguan = dr["Jiguan"] + "";
                string Zhengzhimianmao = dr["Zhengzhimianmao"] + "";
                string ShuXiLingYu = dr["ShuXiLingYu"] + "";
                string PeiYangFangXiang = dr["PeiYangFangXiang"] + "";
                string PeiYangCuoShi = dr["PeiYangCuoShi"] + "";
                string BJJA2501 = dr["BJJA2501"] + "";
                string MCType = "01";
                // Same matching rule as in Execute, except that the column names are the
                // current-roster names, such as A0101 rather than af_A0101.
                string where = "A00='{0}' and A0101='{1}' and A0201B ='{2}' and A0107= '{3}' " +
                                "and A0111B='{4}' and BJJA08_BJJA0812_BJJA0830='{5}' and BJJA08_BJJA0806_BJJA0809='{6}' " +
                                "and A0601B='{7}' and A0144B='{8}' and A0134='{9}' and A02_A0243_A0253='{10}' " +
                                "and RenXianZhiJiShiJian='{11}' and UnitMemo='{12}' and Jiguan='{13}' and Zhengzhimianmao='{14}' " +
                                "and ShuXiLingYu='{15}' and PeiYangFangXiang='{16}' and PeiYangCuoShi='{17}' and MCType='{18}' and BJJA2501='{19}' ";
                where = string.Format(where, EscapeSql(A00), EscapeSql(A0101), EscapeSql(A0201B), EscapeSql(A0107), EscapeSql(A0111B), EscapeSql(BJJA08_BJJA0812_BJJA0830), EscapeSql(BJJA08_BJJA0806_BJJA0809), EscapeSql(A0601B), EscapeSql(A0144B), EscapeSql(A0134), EscapeSql(A02_A0243_A0253), EscapeSql(RenXianZhiJiShiJian), EscapeSql(UnitMemo), EscapeSql(Jiguan), EscapeSql(Zhengzhimianmao), EscapeSql(ShuXiLingYu), EscapeSql(PeiYangFangXiang), EscapeSql(PeiYangCuoShi), MCType, EscapeSql(BJJA2501));
                if (dr.IsNull("A00"))
                {
                    where = where.Replace("A00=''", "A00 is null");
                }
                if (dr.IsNull("A0101"))
                {
                    where = where.Replace("A0101=''", "A0101 is null");
                }
                if (dr.IsNull("A0201B"))
                {
                    where = where.Replace("A0201B=''", "A0201B is null");
                }
                if (dr.IsNull("A0107"))
                {
                    where = where.Replace("A0107=''", "A0107 is null");
                }
                if (dr.IsNull("A0111B"))
                {
                    where = where.Replace("A0111B=''", "A0111B is null");
                }
                if (dr.IsNull("BJJA08_BJJA0812_BJJA0830"))
                {
                    where = where.Replace("BJJA08_BJJA0812_BJJA0830=''", "BJJA08_BJJA0812_BJJA0830 is null");
                }
                if (dr.IsNull("BJJA08_BJJA0806_BJJA0809"))
                {
                    where = where.Replace("BJJA08_BJJA0806_BJJA0809=''", "BJJA08_BJJA0806_BJJA0809 is null");
                }
                if (dr.IsNull("A0601B"))
                {
                    where = where.Replace("A0601B=''", "A0601B is null");
                }
                if (dr.IsNull("A0144B"))
                {
                    where = where.Replace("A0144B=''", "A0144B is null");
                }
                if (dr.IsNull("A0134"))
                {
                    where = where.Replace("A0134=''", "A0134 is null");
                }
                if (dr.IsNull("A02_A0243_A0253"))
                {
                    where = where.Replace("A02_A0243_A0253=''", "A02_A0243_A0253 is null");
                }
                if (dr.IsNull("RenXianZhiJiShiJian"))
                {
                    where = where.Replace("RenXianZhiJiShiJian=''", "RenXianZhiJiShiJian is null");
                }
                if (dr.IsNull("UnitMemo"))
                {
                    where = where.Replace("UnitMemo=''", "UnitMemo is null");
                }
                if (dr.IsNull("Jiguan"))
                {
                    where = where.Replace("Jiguan=''", "Jiguan is null");
                }
                if (dr.IsNull("Zhengzhimianmao"))
                {
                    where = where.Replace("Zhengzhimianmao=''", "Zhengzhimianmao is null");
                }
                if (dr.IsNull("ShuXiLingYu"))
                {
                    where = where.Replace("ShuXiLingYu=''", "ShuXiLingYu is null");
                }
                if (dr.IsNull("PeiYangFangXiang"))
                {
                    where = where.Replace("PeiYangFangXiang=''", "PeiYangFangXiang is null");
                }
                if (dr.IsNull("PeiYangCuoShi"))
                {
                    where = where.Replace("PeiYangCuoShi=''", "PeiYangCuoShi is null");
                }
                // Any hisDt row equal on all twenty conditions counts as unchanged data, and its
                // RecordID is reused.
                DataRow[] fixmatchRecord = hisDt.Select(where);
                string RecordID = "";
                if (fixmatchRecord.Length > 0)
                {
                    RecordID = fixmatchRecord[0]["RecordID"].ToString();
                }
                //需要添加修改历史纪录的有修改信息
                else
                {
                    RecordID = System.Guid.NewGuid().ToString();
                    pld_sta_his.RecordID = RecordID;
                    pld_sta_his.A00 = dr["A00"] + "";
                    pld_sta_his.B00 = dr["B00"] + "";
                    pld_sta_his.A0101 = dr["A0101"] + "";
                    pld_sta_his.A0201B = dr["A0201B"] + "";
                    pld_sta_his.A0107 = dr["A0107"] + "";
                    pld_sta_his.A0111B = dr["A0111B"] + "";
                    pld_sta_his.BJJA08_BJJA0812_BJJA0830 = dr["BJJA08_BJJA0812_BJJA0830"] + "";
                    pld_sta_his.BJJA08_BJJA0806_BJJA0809 = dr["BJJA08_BJJA0806_BJJA0809"] + "";
                    pld_sta_his.A0601B = dr["A0601B"] + "";
                    pld_sta_his.A0144B = dr["A0144B"] + "";
                    pld_sta_his.A0134 = dr["A0134"] + "";
                    pld_sta_his.A02_A0243_A0253 = dr["A02_A0243_A0253"] + "";
                    pld_sta_his.RenXianZhiJiShiJian = dr["RenXianZhiJiShiJian"] + "";
                    pld_sta_his.UnitMemo = dr["UnitMemo"] + "";
                    pld_sta_his.Jiguan = dr["Jiguan"] + "";
                    pld_sta_his.Zhengzhimianmao = dr["Zhengzhimianmao"] + "";
                    pld_sta_his.ShuXiLingYu = dr["ShuXiLingYu"] + "";
                    pld_sta_his.PeiYangFangXiang = dr["PeiYangFangXiang"] + "";
                    pld_sta_his.PeiYangCuoShi = dr["PeiYangCuoShi"] + "";
                    pld_sta_his.BJJA2501 = dr["BJJA2501"] + "";
                    pld_sta_his.MCType = "01";
                    pld_sta_his.add();
                }

                //注：上面是判断人员数据BAP_PersonListData_Standard_History中有无数据基本信息修改，若有，则新增历史纪录，若没有则不变
                //以下是根据史记录ID，在BAP_PersonList_Name_Data_Standard_History添加和名册名称对应关系，
                pln_data_sta_his.RecordID = System.Guid.NewGuid().ToString();
                pln_data_sta_his.PersonRecordID = RecordID;
                pln_data_sta_his.ListRecordID = ListRecordID;
                pln_data_sta_his.Add();
            }
        }
        /// <summary>
        /// 保存人员名册
        /// </summary>
        public void SavePersonListData(List<BAP_PersonListData_Standard> DataList, string B00)
        {
            // UserID, GroupID, SaveDate and B00 are set on the entity before DeletePersonList
            // runs, and no row is added until after that call.
            BAP_PersonListData_Standard pld_sta = new BAP_PersonListData_Standard();
            pld_sta.UserID = HttpContext.Current.Session["User_ID"].ToString();
            pld_sta.GroupID = pld_sta.GetGroupIDByUserID(HttpContext.Current.Session["User_ID"].ToString());
            pld_sta.SaveDate = DateTime.Now.ToString();
            pld_sta.B00 = B00;
            pld_sta.DeletePersonList();
            // One instance is reused for every row, and each iteration gets a fresh RecordID.
            // UserID, GroupID and SaveDate keep the values set above for all rows.
            for (int i = 0; i < DataList.Count; i++)
            {
                string RecordID = System.Guid.NewGuid().ToString();
                pld_sta.RecordID = RecordID;

                pld_sta.A00 = DataList[i].A00;

                pld_sta.A0101 = DataList[i].A0101;
                // Turns CRLF into LF, so text from the browser is stored in one line-break form. A
                // null A0201B throws here, and the caller's catch then ends the save.
                pld_sta.A0201B = DataList[i].A0201B.Replace("\r\n", "\n");
                pld_sta.A0107 = DataList[i].A0107;
                pld_sta.A0111B = DataList[i].A0111B;
                pld_sta.BJJA08_BJJA0812_BJJA0830 = DataList[i].BJJA08_BJJA0812_BJJA0830;
                pld_sta.BJJA08_BJJA0806_BJJA0809 = DataList[i].BJJA08_BJJA0806_BJJA0809;
                pld_sta.A0601B = DataList[i].A0601B;
                pld_sta.A0144B = DataList[i].A0144B;
                pld_sta.A02_A0243_A0253 = DataList[i].A02_A0243_A0253;
                pld_sta.RenXianZhiJiShiJian = DataList[i].RenXianZhiJiShiJian;
                pld_sta.A0134 = DataList[i].A0134;
                pld_sta.UnitMemo = DataList[i].UnitMemo;
                pld_sta.Jiguan = DataList[i].Jiguan;
                pld_sta.Zhengzhimianmao = DataList[i].Zhengzhimianmao;
                pld_sta.ShuXiLingYu = DataList[i].ShuXiLingYu;
                pld_sta.PeiYangFangXiang = DataList[i].PeiYangFangXiang;
                pld_sta.PeiYangCuoShi = DataList[i].PeiYangCuoShi;
                pld_sta.BJJA2501 = DataList[i].BJJA2501;
                pld_sta.MCType = "01";

                // Each row stores its own B00 from the JSON, replacing the unit set before the
                // delete call.
                pld_sta.B00 = DataList[i].B00;
                pld_sta.AddPersonList();
            }
        }
        //用来判断是否保存过
        public bool isSaveThisTime(string timeStr,string userID)
        {
            bool isLast=false;
            string strS = "SELECT * FROM dbo.BAP_PersonListName_Standard_History where UserID = '{0}' and RecordName like '%{1}%' and mctype='01'";
            strS = string.Format(strS, EscapeSql(userID), EscapeSql(timeStr));
            DataTable dtS = DataSource.ExecuteQuery(strS);
            if (dtS.Rows.Count > 0)
            {
                isLast=true;
            }
            return isLast;
        }
        /// <summary>
        /// Link rows are deleted first because that statement finds them by joining to the list
        /// names. Removing the names first would leave it nothing to match. History person rows are
        /// left in place.
        /// </summary>
        public void deleteName_Person(string timeStr, string UserID)
        {
            //根据最后一次保存时间删除之前名册名称及人员，防止保存不成功的数据积累下来
            string sqlDelN = @"
                            DELETE  FROM BAP_PersonList_Name_Data_Standard_History
                            WHERE   RecordID IN (
                                    SELECT  BAP_PersonList_Name_Data_Standard_History.RecordID
                                    FROM    dbo.BAP_PersonList_Name_Data_Standard_History
                                            LEFT JOIN dbo.BAP_PersonListName_Standard_History ON ListRecordID = dbo.BAP_PersonListName_Standard_History.RecordID
                                    WHERE   RecordName LIKE '%{0}%'
                                    AND UserID = '{1}' and mctype='01'
                            );
                            DELETE FROM BAP_PersonListName_Standard_History 
                            WHERE RecordName LIKE '%{0}%' AND UserID = '{1}'  and mctype='01'
";
            // Both statements share the same two placeholders, so {0} and {1} fill the LIKE
            // pattern and the UserID in each.
            sqlDelN = string.Format(sqlDelN, EscapeSql(timeStr), EscapeSql(UserID));
            DataSource.ExecuteNonQuery(sqlDelN);
        }
        /// <summary>
        /// Sets a02_a0215_bjxa0202 and unitmemo on a02_function rows whose A00 matches and whose
        /// A0201B equals the B00 argument.
        /// </summary>
        public void UpdateListDuty(string A00, string B00, string duty, string memo)
        {
            string updateSql = @" 
                        update a02_function 
                            set a02_a0215_bjxa0202 = '{0}',
                            unitmemo='{1}' 
                        where A00='{2}' 
                            and A0201B='{3}'";
            updateSql = string.Format(updateSql, EscapeSql(duty), EscapeSql(memo), EscapeSql(A00), EscapeSql(B00));
            DataSource.ExecuteNonQuery(updateSql);
        }
        //转义SQL字符串中的单引号
        private static string EscapeSql(string value)
        {
            // Null becomes "", and each ' is doubled, so a'b becomes a''b. This is the quoting
            // that both SQL text and DataTable.Select filters read as one literal quote.
            return (value ?? "").Replace("'", "''");
        }

    }
}
