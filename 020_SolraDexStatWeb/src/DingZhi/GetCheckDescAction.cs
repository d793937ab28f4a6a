/*
 * Turns encoded check-point references into readable Chinese descriptions of tables, rows and
 * columns. Execute splits the request's str on '§', finds the group of the requesting template
 * Tid, and passes each non-empty segment to getDesc. getDesc scans a segment one character at a
 * time. A '[' followed by a 36-character template id becomes that template's name from getTemDesc.
 * Numbers after commas, or after ';H' or ';L', become display row or column numbers; getDisplayNum
 * computes them from the area, display and merge tables that GetInfoByTid loads. The descriptions
 * go into "result", one per line.
 */
using System;
using System.IO.Compression;
using System.Web;
using System.Net.Mail;

using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using log4net;
using log4net.Core;
using NVelocity.App;
using NVelocity.Context;

using System.Data;
using System.Data.SqlClient;
using System.Web.SessionState;
using Aspose.Cells;

namespace SolraDex.Stat.Web.DingZhi
{
    class GetCheckDescAction : SolraDex.ezWeb.Controller.Action
    {

        #region IExcuteAction 成员

        public GetCheckDescAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Missing parameters become empty strings, so an absent str yields a single empty
            // segment and an empty result.
            string str = request["str"] == null ? "" : request["str"].ToString();
            string OTid = request["Tid"] == null ? "" : request["Tid"].ToString();

            string Result = "";
            string singleStr="";
            string[] strArr = str.Split('§');
            DataTable thisdt = new DataTable();
            // The requesting template's group id OGid later decides whether a referenced template
            // is named by table order alone or by set and table order. Rows[0] needs Tid to exist
            // in Stat_RptTemplates.
            thisdt = GetInfoByTid("Stat_RptTemplates", OTid);
            string OGid = thisdt.Rows[0]["Gid"].ToString();
            for (int i = 0; i < strArr.Length; i++)
            {
                singleStr = strArr[i].Trim();
                // Blank segments are skipped, so "a§§b" yields two lines, each ending in a
                // newline.
                if (singleStr != "")
                {
                    Result += getDesc(singleStr, OGid);
                    Result += "\n";
                }
            }
            form.Ctx.Put("result", Result);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Works as a small state machine. targetTable stays true until a ';' is seen, and while it
        /// is true '[' references and comma markers are recognised. oldWord flips on each comma to
        /// alternate row and column. newWord is false right after a converted number, so the next
        /// character is copied unchanged.
        /// </summary>
        private string getDesc(string str,string OGid)
        {
            string Result="";
            bool targetTable=true;
            bool oldWord = true;
            bool newWord = true;
            int count = 0;
            string desc = "";
            string addStr = "";
            string newAddStr = "";
            DataTable AreaDfndt = new DataTable();
            DataTable Displaydt = new DataTable();
            DataTable MergeDispt = new DataTable();
            string nowTid = "";
            string Tid = "";
            int pos = 0;
            // Branches that consume several characters leave pos on the last consumed character,
            // because the pos++ at the bottom of every pass moves past it.
            while (pos < str.Length) { 
                // '[' starts a template reference only while targetTable is true; after a ';' it
                // is copied as plain text.
                if (str.Substring(pos,1) == "[" & targetTable)
                {
                    count = 1;
                    // count ends as 1 plus the number of blank characters after '[', so the id
                    // starts at the first non-blank character.
                    for(int i=1;i<str.Length-pos;i++){
                        if(str.Substring(pos+i,1).Trim()!=""){
                            break;
                        }
                        count++;
                    }
                    // The template id is taken as exactly 36 characters, and the segment must hold
                    // that many after the blanks or Substring throws.
                    Tid = str.Substring(pos + count,36);
                    desc = getTemDesc(Tid, OGid);
                    Result = Result + "[" + desc;
                    // Example: '[' at pos 0 followed by one blank gives count 2. The id covers
                    // positions 2..37, pos becomes 37, and the loop's pos++ resumes at 38, just
                    // after the id.
                    pos = pos + count + 35;
                }
                else
                {
                    // Commas alternate the marker: the first comma sets 行 (row), the next 列
                    // (column), the third row again. The comma itself still falls through to the
                    // final else and is copied.
                    if (str.Substring(pos,1) == "," & targetTable & oldWord)
                    {
                        addStr = "行";
                        oldWord = false;
                    }
                    else if (str.Substring(pos,1) == "," & targetTable & !oldWord)
                    {
                        addStr = "列";
                        oldWord = true;
                    }

                    // Area tables are reloaded only after a new template id has been read. Before
                    // the first '[' both ids are empty, so nothing is loaded and getDisplayNum
                    // returns numbers unchanged.
                    if (nowTid != Tid)
                    {
                        nowTid = Tid;
                        AreaDfndt = GetInfoByTid("Stat_RptAreaDfn", nowTid);
                        Displaydt = GetInfoByTid("Stat_RptAreaDfnDisplay", nowTid);
                        MergeDispt = GetInfoByTid("stat_cellmerge", nowTid);
                    }

                    // A ';' ends the reference part. The following H or L picks the marker for
                    // later numbers, addStr is cleared and targetTable turns off, so addStr and
                    // newAddStr are never set at the same time.
                    if (str.Substring(pos,1) == ";")
                    {
                        if (str.Substring(pos + 1,1) == "H")
                        {
                            newAddStr = "行";
                        }
                        else if (str.Substring(pos + 1,1) == "L")
                        {
                            newAddStr = "列";
                        }
                        addStr = "";
                        targetTable = false;
                    }

                    // A digit, H or L starts a token only while newWord is true; otherwise the
                    // character is copied as it is.
                    if ((!isNaN(str.Substring(pos,1)) || str.Substring(pos,1) == "H" || str.Substring(pos,1) == "L") & newWord)
                    {
                        int rowColNum = 0;
                        string toDo = "";
                        // Each of the four blocks below reads the whole run of digits and steps
                        // pos back to the last digit. It then maps the number to its display
                        // position. When the current character is H or L instead of a digit, that
                        // character is copied unchanged.
                        if (addStr == "列")
                        {
                            string numStr = "";
                            while (!isNaN(str.Substring(pos,1)))
                            {
                                numStr += str.Substring(pos,1);
                                pos++;
                                if(pos ==str.Length){
                                    break;
                                }
                            }
                            if (numStr != "")
                            {
                                pos--;
                                rowColNum = Convert.ToInt32(numStr);
                                // Zero is looked up as 1. Column numbers are passed as colid with
                                // row 1, row numbers as rowid with column 1, both always under
                                // relrid 1.
                                rowColNum = rowColNum == 0 ? 1 : rowColNum;
                                rowColNum = getDisplayNum(1, rowColNum, 1, AreaDfndt, Displaydt, MergeDispt, "C");
                                toDo = rowColNum.ToString();
                            }
                            else
                            {
                                toDo = str.Substring(pos,1);
                            }
                        }
                        if (addStr == "行")
                        {
                            string numStr = "";
                            while (!isNaN(str.Substring(pos,1)))
                            {
                                numStr += str.Substring(pos,1);
                                pos++;
                                if(pos ==str.Length){
                                    break;
                                }
                            }
                            if (numStr != "")
                            {
                                pos--;
                                rowColNum = Convert.ToInt32(numStr);
                                rowColNum = rowColNum == 0 ? 1 : rowColNum;
                                rowColNum = getDisplayNum(1, 1, rowColNum, AreaDfndt, Displaydt, MergeDispt, "R");
                                toDo = rowColNum.ToString();
                            }
                            else
                            {
                                toDo = str.Substring(pos,1);
                            }
                        }
                        if (newAddStr == "列")
                        {
                            string numStr = "";
                            while (!isNaN(str.Substring(pos,1)))
                            {
                                numStr += str.Substring(pos,1);
                                pos++;
                                if(pos ==str.Length){
                                    break;
                                }
                            }
                            if (numStr != "")
                            {
                                pos--;
                                rowColNum = Convert.ToInt32(numStr);
                                rowColNum = rowColNum == 0 ? 1 : rowColNum;
                                rowColNum = getDisplayNum(1, rowColNum, 1, AreaDfndt, Displaydt, MergeDispt, "C");
                                toDo = rowColNum.ToString();
                            }
                            else
                            {
                                toDo = str.Substring(pos,1);
                            }
                        }

                        if (newAddStr == "行")
                        {
                            string numStr = "";
                            while (!isNaN(str.Substring(pos,1)))
                            {
                                numStr += str.Substring(pos,1);
                                pos++;
                                if(pos ==str.Length){
                                    break;
                                }
                            }
                            if (numStr != "")
                            {
                                pos--;
                                rowColNum = Convert.ToInt32(numStr);
                                rowColNum = rowColNum == 0 ? 1 : rowColNum;
                                rowColNum = getDisplayNum(1, 1, rowColNum, AreaDfndt, Displaydt, MergeDispt, "R");
                                toDo = rowColNum.ToString();
                            }
                            else
                            {
                                toDo = str.Substring(pos,1);
                            }
                        }

                        // The marker goes before the number, so ",3" after the first comma becomes
                        // ",行N", where N is the display row of row 3.
                        Result = Result + addStr + toDo;
                        newWord = false;
                    }
                    else
                    {
                        Result += str.Substring(pos,1);
                        newWord = true;
                    }
                }
                pos++;
            }
            // Semicolons that remain in the text are shown as commas.
            Result=Result.Replace(";", ",");
            return Result;
        }

        /// <summary>
        /// 根据Templates的id来获得表名及所属套表名
        /// </summary>
        public string getTemDesc(string Tid, string OGid)
        {
            // Returns an empty string when the template id is not found.
            string desc = "";
            DataTable thisdt = new DataTable();
            thisdt = GetInfoByTid("Stat_RptTemplates", Tid);
            if (thisdt.Rows.Count == 0)
            {
                return desc;
            }
            string nowGid = thisdt.Rows[0]["Gid"].ToString();
            // When the referenced template is in the requesting template's group, only the table
            // order is named: cmpodr 12 gives 第十二表. Otherwise the group's order comes first, as in
            // 第二套表第十二表.
            if (nowGid == OGid)
            {
                string addChina = thisdt.Rows[0]["cmpodr"].ToString();
                addChina = getChinaDesc(addChina);
                desc = desc + "第" + addChina +"表";
            }
            else
            {
                string sql = "SELECT * FROM dbo.Stat_RptGroups where gid ='{0}'";
                sql=string.Format(sql,nowGid);
                // The group is found by the referenced template's Gid, and Rows[0] needs that
                // group to exist.
                DataTable gidDt = DataSource.ExecuteQuery(sql);
                string addChina = gidDt.Rows[0]["cmpodr"].ToString();
                addChina = getChinaDesc(addChina);
                desc = desc + "第" + addChina+"套表";

                addChina = thisdt.Rows[0]["cmpodr"].ToString();
                addChina = getChinaDesc(addChina);
                desc = desc + "第"+addChina+"表";

            }
            return desc;
        }
        /// <summary>
        /// 判断是否是数字
        /// </summary>
        public bool isNaN(string str)
        {
            // Returns false when the string converts to an Int32 and true otherwise, so !isNaN on
            // one character means the character is a decimal digit.
            try
            {
                int number = Convert.ToInt32(str);

                return false;
            }
            catch
            {

                return true;
            }
        }
        /// <summary>
        /// 获得转后的中文的数字
        /// </summary>
        public string getChinaDesc(string str)
        {
            string result = "";
            string danwei = "";
            // Each pass names the leading digit with the unit set by how many digits remain, then
            // drops that digit. Example "12": length 2 gives 十, and a leading 1 before 十 is left
            // out, giving 十. Then "2" gives 二, for 十二. Zeros add nothing, so "20" gives 二十 and
            // "10" gives 十.
            while (str.Length > 0)
            {

                switch (str.Length)
                {
                    case 1:
                        danwei = "";
                        break;
                    case 2:
                        danwei = "十";
                        break;
                    case 3:
                        danwei = "百";
                        break;
                    case 4:
                        danwei = "千";
                        break;
                    case 5:
                        danwei = "万";
                        break;
                    default:
                        break;
                }
                switch (str.Substring(0, 1))
                {
                    case "1":
                        if (result == "" && danwei == "十")
                        {
                            result += danwei;
                        }
                        else
                        {
                            result = result + "一" + danwei;//加一
                        }
                        break;
                    case "2":
                        result = result + "二" + danwei;
                        break;
                    case "3":
                        result = result + "三" + danwei;
                        break;
                    case "4":
                        result = result + "四" + danwei;
                        break;
                    case "5":
                        result = result + "五" + danwei;
                        break;
                    case "6":
                        result = result + "六" + danwei;
                        break;
                    case "7":
                        result = result + "七" + danwei;
                        break;
                    case "8":
                        result = result + "八" + danwei;
                        break;
                    case "9":
                        result = result + "九" + danwei;
                        break;
                    case "0":
                        result = result + "";
                        break;
                    default:
                        break;
                }
                str = str.Substring(1, str.Length - 1);
            }
            return result;
        }

        public DataTable GetInfoByTid(string tablename,  string Tid)
        {
           
            // Any failure is swallowed and an empty table is returned, so callers see Rows.Count
            // == 0. Quotes in Tid are doubled; tablename is inserted as given, and every caller
            // here passes a fixed table name.
            DataTable ds = new DataTable();
            try
            {
                string sql = "select * from {0} where tid='{1}'";
                sql = string.Format(sql, tablename, Tid.Replace("'", "''"));
                ds = DataSource.ExecuteQuery(sql);
            }
            catch { }
            return ds;

        }
        /// <summary>
        ///通过relrid,rowid,colid计算批注对应的行列号，
        ///type判断是计算行号 R还是列号C
        /// </summary>
        public int getDisplayNum(int relrid, int colid, int rowid, DataTable dtAreaDfn, DataTable dtAreaDfnDisplay, DataTable dtCellMerge, string type)
        {
            string sqlCondition = "";
            int DisplayData = 0;
            // When no area matches, the raw rowid or colid is returned unchanged.
            if (type == "R")
            {
                DisplayData = rowid;
            }
            if (type == "C")
            {
                DisplayData = colid;
            }
            if (dtAreaDfn.Rows.Count > 0)
            {
                sqlCondition = "relrid='" + relrid + "'";

                if (dtAreaDfn.Select(sqlCondition).Length > 0)
                {
                    foreach (DataRow dr in dtAreaDfn.Select(sqlCondition))
                    {
                        string itemvalue = dr["RelCol"].ToString();
                        // int.Parse throws if any of these columns is empty or not numeric.
                        int RelCol = int.Parse(itemvalue);
                        itemvalue = dr["RelRow"].ToString();
                        int RelRow = int.Parse(itemvalue);

                        itemvalue = dr["RowNum"].ToString();
                        int RowNum = int.Parse(itemvalue);
                        itemvalue = dr["ColNum"].ToString();
                        int ColNum = int.Parse(itemvalue);

                        // An area covers rows RelRow..RelRow+RowNum-1 and columns
                        // RelCol..RelCol+ColNum-1. When several areas contain the cell, the last
                        // one Select returns decides the result.
                        if (rowid >= RelRow && rowid < (RelRow + RowNum) && colid >= RelCol && colid < (RelCol + ColNum))
                        {
                            sqlCondition = "relrid='" + relrid + "' AND RelRow='" + RelRow + "' AND RelCol='" + RelCol + "'";
                            if (dtAreaDfnDisplay.Select(sqlCondition).Length > 0)
                            {
                                DataRow displayRow = dtAreaDfnDisplay.Select(sqlCondition)[0];
                                itemvalue = displayRow["displayColNum"].ToString();
                                int displayColNum = int.Parse(itemvalue);

                                itemvalue = displayRow["displayRowNum"].ToString();
                                int displayRowNum = int.Parse(itemvalue);
                                if (type == "C")
                                {
                                    sqlCondition = "relrid='" + relrid + "' AND colid>='" + RelCol + "' AND rowid='" + rowid + "'  AND colid<='" + colid + "'";
                                    int isdispcell = dtCellMerge.Select(sqlCondition).Length;
                                    // The display column is the area's first display column, plus
                                    // the offset into the area, minus the merge entries on the
                                    // same row from RelCol through colid. Example: displayColNum
                                    // 5, RelCol 2, colid 4 and one merge entry at column 3 give 5
                                    // + 4 - 2 - 1 = 6.
                                    DisplayData = displayColNum + colid - RelCol - isdispcell;
                                }
                                if (type == "R")
                                {
                                    sqlCondition = "relrid='" + relrid + "' AND colid='" + colid + "' AND rowid>='" + RelRow + "' AND rowid<='" + rowid + "'";
                                    int isdispcell = dtCellMerge.Select(sqlCondition).Length;
                                    // Rows are counted the same way down the same column. Example:
                                    // displayRowNum 3, RelRow 1, rowid 4 and no merges give 3 + 4
                                    // - 1 - 0 = 6.
                                    DisplayData = displayRowNum + rowid - RelRow - isdispcell;
                                }
                            }

                        }

                    }
                }
            }

            return DisplayData;
        }
        #endregion

    }
}
