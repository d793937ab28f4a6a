/*
 * Serves a unit's leadership-team analysis pages. It reads a unit key B00 and a verb "type" from
 * the request, and on "search" first runs stored procedures that recompute that unit's statistics.
 * It then reads the unit's row in B09_PeiZhi to classify it as SJ, QLD or RDZX and to find the
 * linked unit keys stored in CombinebB00. Finally it dispatches on verb plus unit kind to helper
 * methods of this partial class that load, save, confirm or list history, puts the resulting
 * DataTables and titles into the NVelocity context, and returns a named forward. getCePingNianDu
 * supplies the latest Niandu value shown on SJ pages.
 */
using System;
using System.Linq;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;

namespace SolraDex.GBXXGL.Web
{
    public partial class JiBenQingKuangStateInfoAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Both request["B00"] and request["type"] must be present, because calling ToString() on a
        /// missing value throws NullReferenceException before any branch runs. Every path reads the
        /// B09_PeiZhi row, and only "init" returns before the B01 title lookup.
        /// </summary>
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            IContext ctx = form.Ctx;
            string ID = "";
            // B00 may arrive as "ID|key"; for "X|Y" this yields ID "X" and B00 "Y", and anything
            // after a second pipe is dropped. ID is only consumed by the confirmQLD branch.
            string B00 = request["B00"].ToString();
            if(B00.Contains("|")){
                ID = B00.Split('|')[0];
                B00 = B00.Split('|')[1];
            }
            // The group value and the cleaned B00 are placed in the context before any branch, so
            // every forward, including "init", can use them.
            string GroupID = GetUserGroup();
            ctx.Put("GroupID", GroupID);
            ctx.Put("B00", B00);
            string type = request["type"].ToString();

            #region 计算统计信息
            // The statistics are recomputed only for "search", so the getDataTable* reads in the
            // search branches see fresh numbers, while edit, confirm and history requests work on
            // what is already stored.
            if (type == "search")
            {
                // The batch chooses procedures by the unit's Template. A linked unit group is
                // recomputed as a whole: RD or ZX runs ComputeStatInfoRDZX for itself and then
                // splits CombindB00 at fixed positions, recomputing the first part as RDZX and the
                // rest as FJLZ. FJLZ does the reverse. QW and ZF recompute themselves and the
                // partner with ComputeStatInfoQLD. If no config row exists, @temp becomes NULL and
                // the ELSE path runs ComputeStatInfoQTDW. In SQL Server, SET from a subquery
                // raises an error if more than one distinct Template or CombinebB00 exists for the
                // key.
                string sp_QLD = @"DECLARE @temp NVARCHAR(100)
								DECLARE @CombindB00 NVARCHAR(300)
								SET @CombindB00=''
								SET @temp=''
                                SET @temp= (SELECT DISTINCT Template FROM dbo.B09_PeiZhi WHERE B00='{0}')
                                SET @CombindB00=(SELECT DISTINCT CombinebB00 FROM dbo.B09_PeiZhi WHERE B00='{0}')
                                IF(@temp='SJDW')
									EXEC ComputeStatInfoSJDW '{0}'
                                ELSE IF(@temp='RD' OR @temp ='ZX')
                                BEGIN
									EXEC ComputeStatInfoRDZX '{0}'
									DECLARE @RDZX  NVARCHAR(100)
									DECLARE @FJLZ NVARCHAR(100)
									SET @RDZX =(SELECT SUBSTRING(@CombindB00,0,37))
									SET @FJLZ=(SELECT SUBSTRING(@CombindB00,38,LEN(@CombindB00)))
									EXEC ComputeStatInfoRDZX @RDZX
									EXEC ComputeStatInfoFJLZ @FJLZ
                                END
                                ELSE IF(@temp='FJLZ')
                                BEGIN
									EXEC ComputeStatInfoFJLZ '{0}'
									DECLARE @RD  NVARCHAR(100)
									DECLARE @ZX NVARCHAR(100)
									SET @RD =(SELECT SUBSTRING(@CombindB00,0,37))
									SET @ZX=(SELECT SUBSTRING(@CombindB00,38,LEN(@CombindB00)))
									EXEC ComputeStatInfoRDZX @RD
									EXEC ComputeStatInfoRDZX @ZX
                                end
                                ELSE IF(@temp='QW' OR @temp ='ZF')
									BEGIN
									EXEC ComputeStatInfoQLD '{0}'
									EXEC dbo.ComputeStatInfoQLD @CombindB00
									END
                                ELSE
									BEGIN
									EXEC ComputeStatInfoQTDW '{0}'
									END";
                // Every {0} in the batch receives the same key, with single quotes doubled so the
                // value stays inside its string literal.
                sp_QLD = string.Format(sp_QLD, B00.Replace("'", "''"));
                DataSource.ExecuteNonQuery(sp_QLD);


            }
            #endregion

            #region 获取类型
            // B01 is joined twice: the inner join requires the unit itself to exist in B01, and
            // the left join through B0144B fetches the B0101 of the referenced unit. That B0101
            // becomes checkB0101 or checkB0101_RDZX for the titles, and it is empty when no match
            // exists.
            string sqlStrH = @"
                SELECT DISTINCT Template,B09_PeiZhi.B00,CombinebB00 ,B.B0101 AS B0101 FROM dbo.B09_PeiZhi
                     INNER JOIN dbo.B01 ON B01.B00 = B09_PeiZhi.B00 LEFT JOIN dbo.B01 B ON B01.B0144B=B.B00 
                     WHERE B09_PeiZhi.B00='{0}'
            ";
            sqlStrH = string.Format(sqlStrH, B00.Replace("'", "''"));
            System.Data.DataTable njpdPZ = DataSource.ExecuteQuery(sqlStrH);
            // "SJ" is the fallback both when no config row comes back and when Template is a value
            // not handled below, so such units take the SJ branches.
            string unitType = "SJ";
            string checkB0101 = "";
            string checkB0101_RDZX = "";
            string qld_B00 = "", rdzx_B00 = "";
            string rd_B00 = "", zx_B00 = "", zf_B00 = "";
            if (njpdPZ.Rows.Count > 0)
            {
                // Only the first row is read; it supplies the template, the unit's own key and the
                // linked keys in CombinebB00.
                string Template = njpdPZ.Rows[0][0].ToString();
                if (Template == "SJDW")
                {
                    unitType = "SJ";
                }
                else if (Template == "QW" || Template == "ZF")
                {
                    // The QW and ZF units form a pair, and the keys are normalized so qld_B00
                    // always holds the QW-side key and rdzx_B00 the other one. For example,
                    // opening a ZF unit "A" whose CombinebB00 is "B" gives qld_B00 = "B" and
                    // rdzx_B00 = "A", so the column order stays the same whichever unit was
                    // opened.
                    unitType = "QLD";
                    checkB0101 = njpdPZ.Rows[0]["B0101"].ToString();
                    if (Template == "QW")
                    {
                        qld_B00 = njpdPZ.Rows[0]["B00"].ToString();
                        rdzx_B00 = njpdPZ.Rows[0]["CombinebB00"].ToString();
                    }
                    else
                    {
                        rdzx_B00 = njpdPZ.Rows[0]["B00"].ToString();
                        qld_B00 = njpdPZ.Rows[0]["CombinebB00"].ToString();
                    }
                }
                else if (Template == "RD" || Template == "ZX" || Template == "FJLZ")
                {
                    // An RD, ZX or FJLZ unit carries its two partners as a comma-separated
                    // CombinebB00, and the code always sorts them into rd_B00, zx_B00 and zf_B00.
                    // For example, RD unit "R" with "Z,F" gives rd "R", zx "Z", zf "F". A
                    // CombinebB00 without a comma throws IndexOutOfRangeException at index [1].
                    unitType = "RDZX";
                    checkB0101_RDZX = njpdPZ.Rows[0]["B0101"].ToString();
                    if (Template == "RD")
                    {
                        rd_B00 = njpdPZ.Rows[0]["B00"].ToString();
                        zx_B00 = njpdPZ.Rows[0]["CombinebB00"].ToString().Split(',')[0];
                        zf_B00 = njpdPZ.Rows[0]["CombinebB00"].ToString().Split(',')[1]; ;
                    }
                    else if (Template == "ZX")
                    {
                        zx_B00 = njpdPZ.Rows[0]["B00"].ToString();
                        rd_B00 = njpdPZ.Rows[0]["CombinebB00"].ToString().Split(',')[0];
                        zf_B00 = njpdPZ.Rows[0]["CombinebB00"].ToString().Split(',')[1];
                    }
                    else
                    {
                        zf_B00 = njpdPZ.Rows[0]["B00"].ToString();
                        rd_B00 = njpdPZ.Rows[0]["CombinebB00"].ToString().Split(',')[0];
                        zx_B00 = njpdPZ.Rows[0]["CombinebB00"].ToString().Split(',')[1];
                    }
                }

            }
            #endregion

            // "init" only renders the shell page with B00. It still pays for the template query
            // but never sets UnitType or TabUnitName.
            if (type == "init")
            {
                ctx.Put("B00", B00);
                return mapping.FindForward("success");
            }

            ctx.Put("UnitType", unitType);
            string sqlTabelTitle = "";
            // Rows[0] assumes the unit exists in B01; an unknown key throws here for every verb
            // except init.
            string sqlStr = "select B0101,B0104 from B01 where B00 = '" + B00.Replace("'", "''") + "'";
            System.Data.DataTable dtB0101 = DataSource.ExecuteQuery(sqlStr);
            // SJ pages are titled with B0104, while QLD and RDZX pages use B0101.
            if (unitType == "SJ")
            {
                sqlTabelTitle = dtB0101.Rows[0]["B0104"].ToString();
            }
            else
            {
                sqlTabelTitle = dtB0101.Rows[0]["B0101"].ToString();
            }
            // The dispatch key joins the verb and the unit kind, e.g. "edit" on a QLD unit becomes
            // "editQLD". A verb that does not match the unit kind hits no case and falls to the
            // final "success" forward with only the common context values.
            type = type + unitType;
            ctx.Put("TabUnitName", sqlTabelTitle);

            System.Data.DataTable dt = new System.Data.DataTable();


            // QLD and RDZX cases return their own forwards. The SJ render cases (search, edit,
            // confirmSpan, confirm, rerender) break instead and reach the shared "success" forward
            // at the end.
            switch (type)
            {
                case "searchQLD":
                    // Each unit of the pair gets its own detail table, and their QLD tables are
                    // merged by Combine2Table into the single dtQLD the template shows.
                    System.Data.DataTable dtDW = getDataTableDWZF(qld_B00);//第一家单位

                    System.Data.DataTable dtZF = getDataTableDWZF(rdzx_B00);//第二家单位

                    System.Data.DataTable dtDWQLD = getDataTableQLD(qld_B00);

                    System.Data.DataTable dtZFQLD = getDataTableQLD(rdzx_B00);

                    System.Data.DataTable dtQLD = Combine2Table(dtDWQLD, dtZFQLD);

                    string tableTitle_QLD = checkB0101 + "党委政府领导班子分析表";
               
                    // These two fixed keys override both the displayed name and the title. The
                    // same override is repeated in the editQLD, confirmQLD and rerenderinfolistQLD
                    // branches, so a change must be made in all four places.
                    if (B00 == "0D8327C4-3A83-4160-B1F8-C2156C4D237F" || B00 == "050D7071-7D01-4BD5-9DF7-A1561A91928F")
                    {
                        checkB0101 = "示例新区";
                        tableTitle_QLD = "示例新区领导班子分析表";
                    }

                    // A short label for the hidden title: names longer than 6 characters keep the
                    // first 6 plus "..." with any full-width "（" removed, so an 8-character name
                    // becomes 6 characters followed by "...".
                    ctx.Put("hiddenTableTitle", checkB0101.Length > 6 ? (checkB0101.Substring(0, 6) + "...").Replace("（", "") : checkB0101);
                    ctx.Put("tableTitle", tableTitle_QLD);
                    ctx.Put("dtDW", dtDW);
                    ctx.Put("dtZF", dtZF);
                    ctx.Put("dtQLD", dtQLD);
                    ctx.Put("ishistory", "");
                    return mapping.FindForward("successQLD");
                case "changePersonQLD":
                    // Per-person change details use both the row ID and the person's A00, while
                    // changeQLD below passes only the ID.
                    string ID_QLD = request["ID"].ToString();
                    string ID_QLD_A00 = request["A00"].ToString();
                    dt = GetQLDPersonChangeInfo(B00, ID_QLD, ID_QLD_A00);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("success");
                case "changeQLD":
                    string ID_QLD_B00 = request["ID"].ToString();
                    dt = GetQLDChangeInfo(B00, ID_QLD_B00);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("success");
                case "editQLD":
                    // savetype, tabletitle, json and historyid must all be posted, since each
                    // ToString() throws on a missing value. The tabletitle is echoed back as
                    // DateTime.
                    string savetype_QLD = request["savetype"].ToString();
                    string tabletitle_QLD = request["tabletitle"].ToString();
                    ctx.Put("DateTime", tabletitle_QLD);
                    string json_QLD = request["json"].ToString();
                    string historyid_QLD = request["historyid"].ToString();
                    // The save runs before the reload, so the tables built next already reflect
                    // the posted JSON.
                    UpdateTableQLD(qld_B00, rdzx_B00, savetype_QLD, tabletitle_QLD, json_QLD, historyid_QLD);

                    dtDW = new System.Data.DataTable();
                    dtZF = new System.Data.DataTable();
                    System.Data.DataTable dtDWQLD_DZ = new System.Data.DataTable();
                    System.Data.DataTable dtZFQLD_DZ = new System.Data.DataTable();
                    System.Data.DataTable dtQLD_DZ = new System.Data.DataTable();

                    // An empty historyid means the current data was edited, so the _NoCompare
                    // loaders read live tables. Otherwise the tables are rebuilt from the stored
                    // history record with that id.
                    if (historyid_QLD == "")
                    {
                        dtDW = getDataTableDWZF_NoCompare(qld_B00);//第一家单位
                        dtZF = getDataTableDWZF_NoCompare(rdzx_B00);//第二家单位
                        dtDWQLD_DZ = getDataTableQLD_NoCompare(qld_B00);
                        dtZFQLD_DZ = getDataTableQLD_NoCompare(rdzx_B00);
                        dtQLD_DZ = Combine2Table(dtDWQLD_DZ, dtZFQLD_DZ);
                    }
                    else
                    {
                        dtDW = RerenderinfolistDWZF(qld_B00, historyid_QLD);
                        dtZF = RerenderinfolistDWZF(rdzx_B00, historyid_QLD);
                        dtQLD_DZ = RerenderinfolistQLD(qld_B00, rdzx_B00, historyid_QLD);
                    }
                    tableTitle_QLD = "党委政府领导班子分析表";
                    // The conditional covers the whole concatenation: names of 6 characters or
                    // fewer give name plus suffix, and longer names give only the first 6
                    // characters plus "..." with no suffix.
                    string tableTitleText_QLD = checkB0101.Length > 6 ? checkB0101.Substring(0, 6) + "..." : checkB0101 + tableTitle_QLD;
                    if (B00 == "0D8327C4-3A83-4160-B1F8-C2156C4D237F" || B00 == "050D7071-7D01-4BD5-9DF7-A1561A91928F")
                    {
                        checkB0101 = "示例新区";
                        tableTitle_QLD = "领导班子分析表";
                        tableTitleText_QLD = checkB0101 + tableTitle_QLD;
                    }
                    ctx.Put("tableTitle", tableTitleText_QLD);
                    ctx.Put("ishistory", historyid_QLD);

                    ctx.Put("dtDW", dtDW);
                    ctx.Put("dtZF", dtZF);
                    ctx.Put("dtQLD", dtQLD_DZ);

                    return mapping.FindForward("successQLD");
                case "historyQLD":
                    string historyID_QLD = request["historyID"] ?? "";
                    // The two keys are joined with "','", e.g. "A','B". The RDZX history branch
                    // builds the same form for three keys.
                    dt = GetHistoryInfo(qld_B00 + "','" + rdzx_B00, unitType, historyID_QLD);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("success");
                case "historyInfoQLD":
                    // Convert.ToBoolean treats a missing value as false, accepts "true" or "false"
                    // in any case, and throws FormatException on anything else.
                    bool isall_QLD = System.Convert.ToBoolean(request["isall"]);
                    dt = GetHistoryInfoQLDToDisplay(B00, isall_QLD);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("success");
                case "editTitleQLD":
                    string recordid_QLD = request["recordid"].ToString();
                    string value_QLD = request["value"].ToString();
                    editTitleInfoQLD(recordid_QLD, value_QLD);
                    dt = GetHistoryInfoQLDToDisplay(B00, false);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("success");
                    //保存和提交信息  
                case "confirmQLD":
                    // Spaces are stripped from the posted ID list before confirming. The ID taken
                    // from an "ID|key" B00 is passed alongside it.
                    string ID_QLD_Confirm = request["ID"].ToString().Replace(" ", "");
                    bool isall_QLD_Confirm = System.Convert.ToBoolean(request["isall"]);
                    // The confirmed changes are written first and the four tables are rebuilt
                    // afterwards, so the page shows the confirmed state with no history id.
                    ConfirmQLDChangeInfo(ID, B00, qld_B00, rdzx_B00, ID_QLD_Confirm, isall_QLD_Confirm);
                    dtDW = getDataTableDWZF(qld_B00);//第一家单位
                    dtZF = getDataTableDWZF(rdzx_B00);//第二家单位
                    dtDWQLD = getDataTableQLD(qld_B00);
                    dtZFQLD = getDataTableQLD(rdzx_B00);
                    dtQLD = Combine2Table(dtDWQLD, dtZFQLD);
                    tableTitle_QLD = "党委政府领导班子分析表";
                    string tableTitleText2_QLD = checkB0101.Length > 6 ? checkB0101.Substring(0, 6) + "..." : checkB0101 + tableTitle_QLD;
                    if (B00 == "0D8327C4-3A83-4160-B1F8-C2156C4D237F" || B00 == "050D7071-7D01-4BD5-9DF7-A1561A91928F")
                    {
                        checkB0101 = "示例新区";
                        tableTitle_QLD = "领导班子分析表";
                        tableTitleText2_QLD = checkB0101 + tableTitle_QLD;
                    }
                    ctx.Put("tableTitle", tableTitleText2_QLD);
                    ctx.Put("dtDW", dtDW);
                    ctx.Put("dtZF", dtZF);
                    ctx.Put("dtQLD", dtQLD);
                    ctx.Put("ishistory", "");
                    return mapping.FindForward("successQLD");

                case "rerenderinfolistQLD":
                    string recordid_QLD_rerender = request["recordid"].ToString();
                    // Both units and the combined QLD table are rebuilt from the same history
                    // record id.
                    System.Data.DataTable filldt1_QLD_rerender = RerenderinfolistDWZF(qld_B00, recordid_QLD_rerender);
                    System.Data.DataTable filldt2_QLD_rerender = RerenderinfolistDWZF(rdzx_B00, recordid_QLD_rerender);
                    System.Data.DataTable filldt3_QLD_rerender = RerenderinfolistQLD(qld_B00, rdzx_B00, recordid_QLD_rerender);

                    tableTitle_QLD = "党委政府领导班子分析表";
                    if (B00 == "0D8327C4-3A83-4160-B1F8-C2156C4D237F" || B00 == "050D7071-7D01-4BD5-9DF7-A1561A91928F")
                    {
                        checkB0101 = "示例新区";
                        tableTitle_QLD = "领导班子分析表";
                    }

                    string DateTime_QLD_rerender = "";
                    // The history record must produce at least one row; its tableTitle column is
                    // reused as the DateTime label.
                    DateTime_QLD_rerender = filldt3_QLD_rerender.Rows[0]["tableTitle"].ToString();
                    string tableTitleText3_QLD = checkB0101 + tableTitle_QLD;

                    ctx.Put("hiddenTableTitle", checkB0101.Length > 6 ? (checkB0101.Substring(0, 6) + "...").Replace("（", "") : checkB0101);
                    ctx.Put("DateTime", DateTime_QLD_rerender);
                    ctx.Put("tableTitle", tableTitleText3_QLD);
                    ctx.Put("dtDW", filldt1_QLD_rerender);
                    ctx.Put("dtZF", filldt2_QLD_rerender);
                    ctx.Put("dtQLD", filldt3_QLD_rerender);
                    ctx.Put("ishistory", recordid_QLD_rerender);
                    return mapping.FindForward("successQLD");
                case "deletehistoryQLD":
                    string recordid_QLD_delete = request["recordid"].ToString();
                    bool isall_QLD_delete = System.Convert.ToBoolean(request["isall"]);
                    // The history row is deleted first and the list is reloaded for the same B00
                    // with the posted isall flag.
                    DeleteHistoryInfoQLD(recordid_QLD_delete);
                    dt = GetHistoryInfoQLDToDisplay(B00, isall_QLD_delete);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("success");
                #region 人大政协

                case "searchRDZX":
                    // RD and ZX are merged into one table, while the FJLZ unit gets a separate
                    // table and title on the same page.
                    System.Data.DataTable dtRD = getDataTableRDZX(rd_B00);//第一家单位

                    System.Data.DataTable dtZX = getDataTableRDZX(zx_B00);//第二家单位

                    System.Data.DataTable dtRDZX = Combine2Table(dtRD, dtZX);

                    System.Data.DataTable dtFJLZ = getDataTableFJLZ(zf_B00);

                    string tableTitle_RDZX = checkB0101_RDZX + "人大政协领导班子分析表";

                    string tableTitleFJ_RDZX = checkB0101_RDZX + "法检“两长”情况分析";

                    ctx.Put("hiddenTableTitle", checkB0101_RDZX.Length > 6 ? (checkB0101_RDZX.Substring(0, 6) + "...").Replace("（", "") : checkB0101_RDZX);
                    ctx.Put("dtFJ", dtFJLZ);
                    ctx.Put("tableTitleFJ", tableTitleFJ_RDZX);
                    ctx.Put("dt", dtRDZX);
                    ctx.Put("ishistory", "");
                    ctx.Put("tableTitle", tableTitle_RDZX);

                    return mapping.FindForward("successRDZX");
                case "editRDZX":
                    string savetype_RDZX = request["savetype"].ToString();
                    string tabletitle_RDZX = request["tabletitle"].ToString();
                    ctx.Put("DateTime", tabletitle_RDZX);
                    string json_RDZX = request["json"].ToString();
                    string historyid_RDZX = request["historyid"].ToString();
                    // Like editQLD, the save happens before the reload, and all three linked keys
                    // are passed so the JSON can update every unit.
                    UpdateTableRDZX(rd_B00, zx_B00, zf_B00, json_RDZX, savetype_RDZX, tabletitle_RDZX, historyid_RDZX);
                    System.Data.DataTable dtRDRDZX_DZ = new System.Data.DataTable();
                    System.Data.DataTable dtZXRDZX_DZ = new System.Data.DataTable();
                    System.Data.DataTable dtRDZX_DZ = new System.Data.DataTable();
                    System.Data.DataTable dtFJLZ_DZ = new System.Data.DataTable();

                    if (historyid_RDZX == "")
                    {
                        dtRDRDZX_DZ = getDataTableRDZX_NoCompare(rd_B00);//第一家单位
                        dtZXRDZX_DZ = getDataTableRDZX_NoCompare(zx_B00);//第二家单位
                        dtRDZX_DZ = Combine2Table(dtRDRDZX_DZ, dtZXRDZX_DZ);

                        dtFJLZ_DZ = getDataTableFJLZ_NoCompare(zf_B00);
                    }
                    else
                    {
                        // History reloads pass the RD and ZX keys as one comma-separated string,
                        // and FJLZ is reloaded separately by its own key.
                        dtRDZX_DZ = RerenderinfolistRDZX(rd_B00 + "," + zx_B00, historyid_RDZX);
                        dtFJLZ_DZ = RerenderinfolistFJLZ(zf_B00, historyid_RDZX);
                    }





                    // The same precedence as the QLD titles applies: names longer than 6
                    // characters show only the truncated name, without the suffix.
                    string tableTitle_RDZX2 = checkB0101_RDZX.Length > 6 ? checkB0101_RDZX.Substring(0, 6) + "..." : checkB0101_RDZX + "人大政协领导班子分析表";
                    string tableTitleText_RDZX = checkB0101_RDZX.Length > 6 ? checkB0101_RDZX.Substring(0, 6) + "..." : checkB0101_RDZX + "法检“两长”情况分析";

                    ctx.Put("dtFJ", dtFJLZ_DZ);
                    ctx.Put("tableTitleFJ", tableTitleText_RDZX);
                    ctx.Put("dt", dtRDZX_DZ);
                    ctx.Put("ishistory", historyid_RDZX);
                    ctx.Put("tableTitle", tableTitle_RDZX2);
                    ctx.Put("hiddenTableTitle", checkB0101_RDZX.Length > 6 ? (checkB0101_RDZX.Substring(0, 6) + "...").Replace("（", "") : checkB0101_RDZX);
                    return mapping.FindForward("successRDZX");
                case "changePersonRDZX":
                    string ID_RDZX = request["ID"].ToString();
                    // B00 is replaced by the posted A00, so the shared GetRDZXChangeInfo call
                    // looks up a person's changes instead of the unit's.
                    B00 = request["A00"].ToString();
                    dt = GetRDZXChangeInfo(B00, ID_RDZX);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("success");
                case "changeRDZX":
                    string ID_RDZX_B00 = request["ID"].ToString();
                    dt = GetRDZXChangeInfo(B00, ID_RDZX_B00);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("success");
                case "confirmRDZX":
                    string ID_RDZX_Confirm = request["ID"].ToString().Replace(" ", "");
                    bool isall_RDZX_Confirm = System.Convert.ToBoolean(request["isall"]);
                    // With isall, the changes are confirmed for all three linked units as a
                    // comma-separated key list; otherwise only for the unit that was opened.
                    if (isall_RDZX_Confirm)
                    {
                        ConfirmRDZXChangeInfo(rd_B00 + "," + zx_B00 + "," + zf_B00, ID_RDZX_Confirm, isall_RDZX_Confirm);
                    }
                    else
                    {
                        ConfirmRDZXChangeInfo(B00, ID_RDZX_Confirm, isall_RDZX_Confirm);
                    }
                    dtRD = getDataTableRDZX(rd_B00);//第一家单位
                    dtZX = getDataTableRDZX(zx_B00);//第二家单位
                    dtRDZX = Combine2Table(dtRD, dtZX);
                    dtFJLZ = getDataTableFJLZ(zf_B00);
                    tableTitle_RDZX = checkB0101_RDZX.Length > 6 ? checkB0101_RDZX.Substring(0, 6) + "..." : checkB0101_RDZX + "人大政协领导班子分析表";
                    tableTitleFJ_RDZX = checkB0101_RDZX.Length > 6 ? checkB0101_RDZX.Substring(0, 6) + "..." : checkB0101_RDZX + "法检“两长”情况分析";
                    ctx.Put("dtFJ", dtFJLZ);
                    ctx.Put("tableTitleFJ", tableTitleFJ_RDZX);
                    ctx.Put("dt", dtRDZX);
                    ctx.Put("tableTitle", tableTitle_RDZX);
                    ctx.Put("ishistory", "");
                    ctx.Put("hiddenTableTitle", checkB0101_RDZX.Length > 6 ? (checkB0101_RDZX.Substring(0, 6) + "...").Replace("（", "") : checkB0101_RDZX);
                    return mapping.FindForward("successRDZX");
                case "historyRDZX":
                    string historyID_RDZX = request["historyID"] ?? "";
                    // Three keys are joined with "','", e.g. "R','Z','F", in the same form the QLD
                    // branch uses for two.
                    dt = GetHistoryInfo(rd_B00 + "','" + zx_B00 + "','" + zf_B00, unitType, historyID_RDZX);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("success");
                case "historyInfoRDZX":
                    bool isall_RDZX = System.Convert.ToBoolean(request["isall"]);
                    // The list is keyed by zf_B00, which is the same value whichever of the three
                    // linked units was opened.
                    dt = GetHistoryInfoRDZXToDisplay(zf_B00, isall_RDZX);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("success");
                case "editTitleRDZX":
                    string recordid_RDZX = request["recordid"].ToString();
                    string value_RDZX = request["value"].ToString();
                    // After renaming, the history list is reloaded with isall false and returned
                    // through the "editTitlesuccess" forward, as deletehistoryRDZX does.
                    editTitleInfoRDZX(recordid_RDZX, value_RDZX);
                    dt = GetHistoryInfoRDZXToDisplay(B00, false);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("editTitlesuccess");
                case "deletehistoryRDZX":
                    string recordid_RDZX_delete = request["recordid"].ToString();

                    DeleteHistoryInfoRDZX(recordid_RDZX_delete);
                    dt = GetHistoryInfoRDZXToDisplay(B00, false);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("editTitlesuccess");
                case "rerenderinfolistRDZX":
                    string recordid_RDZX_rerender = request["recordid"].ToString();
                    dt = RerenderinfolistRDZX(rd_B00 + "," + zx_B00, recordid_RDZX_rerender);
                    string DateTime_RDZX_rerender = "";

                    // Rows[0] requires the record to produce a row; its tableTitle becomes the
                    // DateTime label.
                    DateTime_RDZX_rerender = dt.Rows[0]["tableTitle"].ToString();


                    System.Data.DataTable dtFJ_RDZX_rerender = RerenderinfolistFJLZ(zf_B00, recordid_RDZX_rerender);
                    string tableTitle_RDZX_rerender = checkB0101_RDZX + "人大政协领导班子分析表";

                    string tableTitleFJ_RDZX_rerender = checkB0101_RDZX + "法检“两长”情况分析";

                    ctx.Put("hiddenTableTitle", checkB0101_RDZX.Length > 6 ? (checkB0101_RDZX.Substring(0, 6) + "...").Replace("（", "") : checkB0101_RDZX);
                    ctx.Put("dtFJ", dtFJ_RDZX_rerender);
                    ctx.Put("tableTitleFJ", tableTitleFJ_RDZX_rerender);
                    ctx.Put("DateTime", DateTime_RDZX_rerender);
                    ctx.Put("dt", dt);
                    ctx.Put("tableTitle", tableTitle_RDZX_rerender);
                    ctx.Put("ishistory", recordid_RDZX_rerender);
                    return mapping.FindForward("successRDZX");
                #endregion
                //搜索统计结果
                case "searchSJ":
                    // Rows[0] assumes the SJ data returns at least one row; B0104 from that row
                    // names the table.
                    dt = getDataTableSJ(B00);
                    string title = dt.Rows[0]["B0104"].ToString();
                    string tableTitle = title + "领导班子情况分析";
                    // This label keeps the first 5 characters for titles longer than 6, e.g. an
                    // 8-character title becomes 5 characters plus "...", while the other SJ
                    // branches keep 6.
                    ctx.Put("hiddenTableTitle", title.Length > 6 ? (title.Substring(0, 5) + "...").Replace("（", "") : title);
                    ctx.Put("dt", dt);
                    ctx.Put("tableTitle", tableTitle);
                    ctx.Put("ishistory", "");
                    // The latest Niandu is added on every SJ render so the page can show the
                    // current assessment period.
                    ctx.Put("dateTime", getCePingNianDu(B00));
                    break;
                //编辑信息
                case "editSJ":
                    string strHtWy = "<(?!br|/b|b|/p).*?>";
                    string tabletitle_SJ = request["tabletitle"].ToString();
                    string savetype_SJ = request["savetype"].ToString();
                    ctx.Put("DateTime", tabletitle_SJ);
                    string historyid_SJ = request["historyid"].ToString();
                    string json_SJ = request["json"].ToString();

                    // Saving first means the reload below shows the posted JSON, whether it comes
                    // from live data (empty historyid) or from the history record.
                    UpdateTableSJDW(B00, json_SJ, savetype_SJ, tabletitle_SJ, historyid_SJ);

                    if (historyid_SJ == "")
                    {
                        dt = getDataTableSJ_NoCompare(B00);

                    }
                    else
                    {
                        dt = RerenderinfolistSJ(B00, historyid_SJ);
                    }
                    string title_SJ = dt.Rows[0]["B0104"].ToString();
                    string tableTitle_SJ = title_SJ + "领导班子情况分析";

                    ctx.Put("hiddenTableTitle", title_SJ.Length > 6 ? (title_SJ.Substring(0, 6) + "...").Replace("（", "") : title_SJ);
                    ctx.Put("dt", dt);
                    ctx.Put("tableTitle", tableTitle_SJ);
                    ctx.Put("ishistory", historyid_SJ);
                    ctx.Put("dateTime", getCePingNianDu(B00));
                    break;
                //保存和提交信息                  
                case "confirmSpanSJ":
                    string stmHtWy_Confirm = "<(?!br|/b|b|/p).*?>";
                    string confirmtitle_SJ = request["tabletitle"].ToString();
                    ctx.Put("DateTime", confirmtitle_SJ);
                    string json_SJ_Confirm = request["json"].ToString();

                    // The confirm writes the posted JSON and title, then the page is rebuilt from
                    // current data with no history id.
                    ConfirmSJDW(B00, json_SJ_Confirm, confirmtitle_SJ);
                    dt = getDataTableSJ(B00);
                    string title_SJ_Confirm = dt.Rows[0]["B0104"].ToString();
                    string tableTitle_SJ_Confirm = title_SJ_Confirm + "领导班子情况分析";

                    ctx.Put("hiddenTableTitle", title_SJ_Confirm.Length > 6 ? (title_SJ_Confirm.Substring(0, 6) + "...").Replace("（", "") : title_SJ_Confirm);
                    ctx.Put("tableTitle", tableTitle_SJ_Confirm);
                    ctx.Put("ishistory", "");
                    ctx.Put("dt", dt);
                    ctx.Put("dateTime", getCePingNianDu(B00));
                    break;

                case "historySJ":
                    string historyID_SJ = request["historyID"] ?? "";
                    dt = GetHistoryInfo(B00, unitType, historyID_SJ);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("success");
                case "changeSJ":
                    string ID_SJ = request["ID"].ToString();
                    dt = GetChangeInfo(B00, ID_SJ);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("success");
                case "confirmSJ":
                    string ID_Confirm = request["ID"].ToString().Replace(" ", "");
                    bool isall_SJ_Confirm = System.Convert.ToBoolean(request["isall"]);
                    // "undefined" is removed before lowercasing, and the replacement is
                    // case-sensitive, so "TRUEundefined" becomes "true".
                    string value_Confirm = request["value"].ToString().Replace("undefined", "").ToLower();
                    ConfirmChangeInfo(B00, ID_Confirm, isall_SJ_Confirm, value_Confirm);
                    dt = getDataTableSJ(B00);
                    string title_Confirm = dt.Rows[0]["B0104"].ToString();
                    string tableTitle_Confirm = title_Confirm + "领导班子情况分析";

                    ctx.Put("hiddenTableTitle", title_Confirm.Length > 6 ? (title_Confirm.Substring(0, 6) + "...").Replace("（", "") : title_Confirm);
                    ctx.Put("tableTitle", tableTitle_Confirm);
                    ctx.Put("ishistory", "");
                    ctx.Put("dt", dt);
                    ctx.Put("dateTime", getCePingNianDu(B00));
                    break;
                case "historyInfoSJ":
                    bool isall_SJ = System.Convert.ToBoolean(request["isall"]);
                    dt = GetHistoryInfoToDisplay(B00, isall_SJ);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("success");
                case "editTitleSJ":
                    string recordid_SJ = request["recordid"].ToString();
                    // value_Confirm is the variable declared in the confirmSJ section, which C#
                    // allows because all switch sections share one scope. Here it is neither
                    // cleaned nor lowercased.
                    value_Confirm = request["value"].ToString();
                    editTitleInfoSJ(recordid_SJ, value_Confirm);
                    dt = GetHistoryInfoToDisplay(B00, false);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("editTitlesuccess");
                case "deletehistorySJ":
                    string recordid_SJ_delete = request["recordid"].ToString();

                    DeleteHistoryInfo(recordid_SJ_delete);
                    dt = GetHistoryInfoToDisplay(B00, false);
                    ctx.Put("dt", dt);
                    return mapping.FindForward("editTitlesuccess");
                case "rerenderinfolistSJ":
                    string recordid_SJ_rerender = request["recordid"].ToString();
                    dt = RerenderinfolistSJ(B00, recordid_SJ_rerender);
                    string DateTime_SJ_rerender = "";
                    // For SJ history, the display date comes from BJJB6040 and the history marker
                    // from the row's recordid, both from the first row.
                    DateTime_SJ_rerender = dt.Rows[0]["BJJB6040"].ToString();
                    string title_SJ_rerender = dt.Rows[0]["B0104"].ToString();
                    string tableTitle_SJ_rerender = title_SJ_rerender + "领导班子情况分析";

                    ctx.Put("hiddenTableTitle", title_SJ_rerender.Length > 6 ? (title_SJ_rerender.Substring(0, 6) + "...").Replace("（", "") : title_SJ_rerender);
                    ctx.Put("dt", dt);
                    ctx.Put("tableTitle", tableTitle_SJ_rerender);
                    ctx.Put("DateTime", DateTime_SJ_rerender);
                    ctx.Put("ishistory", dt.Rows[0]["recordid"].ToString());
                    ctx.Put("dateTime", getCePingNianDu(B00));
                    break;


            }


            // This is reached by the SJ render cases, by "init"-like verbs that do not return
            // earlier, and by any verb with no matching case.
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Returns the largest Niandu in Examine_A01 as text. The SQL has no placeholder, so B00
        /// does not narrow the result. An aggregate always yields one row, and an empty table gives
        /// NULL, which ToString() turns into an empty string.
        /// </summary>
        public string getCePingNianDu(string B00)
        {
            string YearMonth = "";
            string sqlStr = @"SELECT MAX(Niandu) as Niandu FROM dbo.Examine_A01";
            sqlStr = string.Format(sqlStr, B00);
            System.Data.DataTable dt = DataSource.ExecuteQuery(sqlStr);
            if (dt.Rows.Count > 0)
            {
                YearMonth = dt.Rows[0]["Niandu"].ToString();
            }

            return YearMonth;
        }
    }

}
