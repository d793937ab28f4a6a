/*
 * Regenerates the stored postil text of one template after a single cell changes. Execute reads
 * Cid, Uid, Tid and the changed cell as (RelRid,Rowid,Colid), builds the period-suffixed table
 * names and calls GetTemplateExpData. That method takes one definition whose dataSrc mentions the
 * cell. Cell values are read from the Stat_RptPostil table and the result is written to the
 * Stat_RptTemplatesExpData table. Flags other than 5 join the current values of every listed
 * source cell. Flag 5 builds a $-separated list of text areas, either from the previously stored
 * text or from the StartRow settings. Exceptions go into the context, and the request always
 * forwards to success.
 */
using System;
using NVelocity.Context;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using System.Text.RegularExpressions;
using Aspose.Cells;
using SolraDex.BAP.Util;

namespace SolraDex.Stat.Web.MeldaLin.Postil
{
    class SynPostil : ezWeb.Controller.Action
    {
        public SynPostil()
            : base()
        {

        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Cid is only a bracketed table-name suffix, so only ] is doubled in it; the other ids
            // are quote-doubled for string literals.
            string Cid = request["Cid"] == null ? "" : request["Cid"];//当前period
            string Uid = request["Uid"] == null ? "" : request["Uid"].Replace("'", "''");
            string Tid = request["Tid"] == null ? "" : request["Tid"].Replace("'", "''");
            string RelRid = request["RelRid"] == null ? "" : request["RelRid"].Replace("'", "''");
            string Rowid = request["Rowid"] == null ? "" : request["Rowid"].Replace("'", "''");
            string Colid = request["Colid"] == null ? "" : request["Colid"].Replace("'", "''");
            string dataTbl = "[Stat_RptTemplatesExpData" + Cid.Replace("]", "]]") + "]";//取数表
            string StatDataTbl = "[Stat_RptPostil" + Cid.Replace("]", "]]") + "]";

            // The changed cell in the same (relrid,rowid,colid) form that dataSrc uses, e.g.
            // (102,18,15), so it can be found by substring search.
            string nowdataSrc = "(" + RelRid + "," + Rowid + "," + Colid + ")";

            // Without Tid nothing is done, and the request still forwards to success.
            if (Tid != "")
            {
                try
                {
                    // dataTbl receives the generated text, and StatDataTbl supplies the cell
                    // values.
                    GetTemplateExpData(Uid, Tid, dataTbl, StatDataTbl, nowdataSrc);
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("exception", ex);
                }
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 取得批注的值
        /// </summary>
        /// <param name="Uid"></param>
        /// <param name="Tid"></param>
        private static void GetTemplateExpData(string Uid, string Tid, string strData, string strSrcData, string nowdataSrc)
        {
            string orderid = "";
            string dataSrc = "";
            string tempval = "";
            string valTitle = "";
            string val = "";
            string flagval = "";
            string startRowsExp = "";

            // 先清数据
            string deletedata = "DELETE FROM {0} WHERE Tid = '{1}' AND Uid = '{2}' AND OrderId = '{3}'";



            string insertsql = "INSERT INTO {0} SELECT '{1}','{2}','{3}','{4}','{5}'";
            //×1、批注读取方式，dataSrc=(102,18,15)|(102,8,15) flag=1：文字直接取数添加  2:文字取数分行显示  3:分割图片方式(,或|)  4:list(每个文本是超链接) 5。通用标注区
            string gettempsql = "SELECT TOP 1 OrderId,dataSrc,flag,StartRow FROM Stat_RptTemplatesExpDfn WHERE Tid = '{0}' AND dataSrc LIKE '%{1}%' ORDER BY flag";
            // TOP 1 with ORDER BY flag picks the definition with the smallest flag among those
            // containing this cell, so only that one definition is rebuilt.
            gettempsql = string.Format(gettempsql, Tid, nowdataSrc);
            DataTable dtDfn = DataSource.ExecuteQuery(gettempsql);
            // When no definition references the cell, nothing is deleted or inserted.
            if (dtDfn.Rows.Count > 0)
            {
                orderid = dtDfn.Rows[0][0].ToString();
                dataSrc = dtDfn.Rows[0][1].ToString();
                flagval = dtDfn.Rows[0][2].ToString();
                startRowsExp = dtDfn.Rows[0][3].ToString();

                if (flagval != "5")
                {
                    // For these flags dataSrc is a |-separated list of (relrid,rowid,colid) cells,
                    // read in stored order.
                    string[] arrsrc = dataSrc.Split('|');
                    for (int i = 0; i < arrsrc.Length; i++)
                    {
                        string temssrc = arrsrc[i];
                        // Each item must be wrapped in exactly one pair of parentheses:
                        // (102,18,15) becomes 102,18,15 before the comma split.
                        temssrc = temssrc.Substring(1, temssrc.Length - 2);
                        string[] arrtmp = temssrc.Split(',');


                        string getexpsql = "SELECT val,isnull(valTitle,'') FROM {0} WHERE uid = '{1}' AND tid = '{2}' AND relrid = '{3}' AND rowid = '{4}' AND colid = '{5}'";  //可能有取批注
                        getexpsql = string.Format(getexpsql, strSrcData, Uid, Tid, SqlText(arrtmp[0]), SqlText(arrtmp[1]), SqlText(arrtmp[2]));
                        DataTable dtExp = DataSource.ExecuteQuery(getexpsql);
                        if (dtExp.Rows.Count > 0)
                        {
                            val = dtExp.Rows[0][0].ToString();
                            // valTitle is overwritten by every source cell that has a row, so the
                            // title of the last such cell is stored.
                            valTitle = dtExp.Rows[0][1].ToString();

                            if (val != "")
                            {
                                // Flag 4 turns # into #： and its own CRLFs into ∮, and it joins
                                // items with ∮; the other flags join items with CRLF.
                                if (flagval == "4")
                                {
                                    val = val.Replace("#", "#：");//批注增加超链接问题
                                    while (val.IndexOf("\r\n") > -1)
                                    {
                                        val = val.Replace("\r\n", "∮");
                                    }
                                }
                                // Empty values are skipped, so the joined text has no leading or
                                // doubled separators.
                                if (tempval == "")
                                {
                                    tempval = val;
                                }
                                else
                                {
                                    if (flagval == "4")
                                    {
                                        tempval = tempval + "∮" + val;
                                    }
                                    else
                                    {
                                        tempval = tempval + "\r\n" + val;
                                    }
                                }
                            }
                        }
                    }
                    //解决：自定义批注类型为1或2时（文字显示），前面有数字的情况无法插入问题语句
                    //将‘中年的无车族由31.18%增加至39.79%，增加8.61个百分点；63岁以上老年的无车族占到了43.79%。\r\n 备注：其中39.79是增长率’中的备注两字分割为一列
                    //将‘1、中年的无车族由31.18%增加至39.79%，增加8.61个百分点；63岁以上老年的无车族占到了43.79%。\r\n 备注：其中39.79是增长率’中的备注两字分割为一列
                    if (flagval == "1" || flagval == "2")
                    {
                        // Renumbers the second §-field of each line; see UpdatePostilTypeOneOrTwo.
                        tempval = UpdatePostilTypeOneOrTwo(tempval);
                    }
                }
                else
                {
                    //编目标题通用文本区域批注自定义           
                    // 先看自定义效果表中是否有之前批注值
                    string getHistoryPostil = "SELECT ISNULL(val, '') FROM {0} WHERE UID = '{1}' AND TID = '{2}' AND ORDERID = '{3}'";
                    // Flag 5 first looks for the text stored earlier in the output table under
                    // this OrderId.
                    object P_ohostryPostil = DataSource.ExecuteScalar(string.Format(getHistoryPostil, strData, Uid, Tid, SqlText(orderid)));

                    // Here dataSrc is ;-separated with one item per text area, and each item may
                    // hold several |-separated cells.
                    string[] arrsrc = dataSrc.Split(';');

                    // 有就取以前自定义的批注
                    if (P_ohostryPostil != null && !string.IsNullOrEmpty(P_ohostryPostil.ToString()))
                    {
                        string oldVal = P_ohostryPostil.ToString();
                        string[] ValArr = oldVal.Split('$');
                        // Old areas are matched to dataSrc items by position after splitting on $.
                        tempval = genPostilFlag5ByOldVal(ValArr, arrsrc, strSrcData, Uid, Tid, nowdataSrc);
                    }
                    else // 生成新的批注————根据编目中的开始行
                    {
                        // Both builders end every area with $, and the caller drops the last one;
                        // Split always returns at least one element, so there is always one to
                        // drop.
                        string[] arrRow = startRowsExp.Split('|');
                        tempval = genPostilFlag5ByStartRow(arrRow, arrsrc, strSrcData, Uid, Tid, nowdataSrc);
                    }
                    // 这里去掉最后一个（$）
                    tempval = tempval.Substring(0, tempval.Length - 1);
                }

                deletedata = string.Format(deletedata, strData, Tid, Uid, SqlText(orderid));
                // The delete runs even when the new text is empty, so a postil whose sources are
                // all empty is removed.
                DataSource.ExecuteNonQuery(deletedata);

                if (tempval != "")
                {
                    // The values are inserted positionally with no column list, in the order Uid,
                    // Tid, OrderId, text, title.
                    insertsql = string.Format(insertsql, strData, Uid, Tid, SqlText(orderid), SqlText(tempval), SqlText(valTitle));
                    DataSource.ExecuteNonQuery(insertsql);
                }
            }
        }
        /// <summary>
        /// 生成 flag = 5 的批注 
        /// </summary>
        /// <param name="startRowArr">StartRow数组</param>
        /// <param name="srcArr">dataSrc数组</param>
        /// <param name="dataTblName">token表名</param>
        /// <param name="uid">uid</param>
        /// <param name="tid">tid</param>
        /// <returns></returns>
        public static string genPostilFlag5ByStartRow(string[] startRowArr, string[] srcArr, string dataTblName, string uid, string tid, string nowdataSrc)
        {
            string postil = "";

            // Builds one area per StartRow entry; an entry with no dataSrc item at its index gets
            // Ψ, which holds no cell, so that area ends as null.
            for (int i = 0; i < startRowArr.Length; i++)
            {
                string startRow = startRowArr[i];
                string src = i < srcArr.Length ? srcArr[i] : "Ψ"; // 为空  则将null进行替换
                // An area stays empty, and later becomes null, unless the TK branch or a source
                // holding the changed cell fills it; this discards any earlier text of the other
                // areas.
                string tmpVal = "";

                //因为产品设计的较为灵活，根据登记起始行中如果有以TK开始的数字串，则去掉其中的数字，那么剩余文本 + "@"即为该批注框的批注默认文本
                if (startRow.IndexOf("TK") == 0 && startRow.IndexOf("@") > 0)
                {
                    // Digits are removed and @ becomes Ψ, e.g. TK3abc@ gives TKabcΨ, and no cell
                    // values are read for that area.
                    tmpVal = Regex.Replace(startRow, @"\d", "");
                    tmpVal = tmpVal.Replace('@', 'Ψ');
                }
                else
                {
                    // 先找有没有匹配的
                    if (src.IndexOf(nowdataSrc) >= 0)
                    {
                        // 此批注存在多数据源的情况
                        string[] mapDatsSrc = src.Split('|');  // Div1 --> (102,18,15)
                        for (int j = 0; j < mapDatsSrc.Length; j++)
                        {
                            string val = "";
                            string mapSrc = (mapDatsSrc[j]);
                            // Keeps the text between the first character and the last ), so
                            // (102,18,15) yields 102,18,15.
                            mapSrc = mapSrc.Substring(1, mapSrc.LastIndexOf(')') - 1);//(102,18,15) 
                            string[] arr = mapSrc.Split(',');

                            string getexpsql = @"
                            SELECT val,isnull(valTitle,'') 
                            FROM {0} 
                            WHERE uid = '{1}' AND tid = '{2}' 
                            AND relrid = {3} AND rowid = {4} AND colid = {5} 
                            AND NOT EXISTS(SELECT 1 FROM Stat_RptTemplatesExpDfn WHERE Tid = '{2}' AND flag <> 5 AND dataSrc LIKE '%({6})%')";
                            // The NOT EXISTS clause drops cells that a non-5 definition of the
                            // same template also lists, matched with LIKE '%(102,18,15)%'.
                            getexpsql = string.Format(getexpsql, dataTblName, uid, tid, "'" + SqlText(arr[0]) + "'", "'" + SqlText(arr[1]) + "'", "'" + SqlText(arr[2]) + "'", SqlText(mapSrc));
                            DataTable dtExp = DataSource.ExecuteQuery(getexpsql);

                            if (dtExp.Rows.Count > 0)
                            {
                                val = dtExp.Rows[0][0].ToString();
                                if (val != "")
                                {
                                    val = val.Replace("#", "#：");
                                    tmpVal = tmpVal == "" ? val : tmpVal + "∮" + val;
                                }
                            }
                        }
                    }
                }

                // An empty area is written as the literal null, which keeps one $-terminated slot
                // per entry.
                tmpVal = tmpVal == "" ? "null" : tmpVal;//""空值 改为null

                postil += tmpVal + "$";
            }
            return postil;
        }

        /// <summary>
        /// 生成 flag = 5 的批注 根据以前的值
        /// </summary>
        /// <param name="startRowArr">之前批注的值</param>
        /// <param name="srcArr">dataSrc数组</param>
        /// <param name="dataTblName">token表名</param>
        /// <param name="uid">uid</param>
        /// <param name="tid">tid</param>
        /// <returns></returns>
        public static string genPostilFlag5ByOldVal(string[] valArr, string[] srcArr, string dataTblName, string uid, string tid, string nowdataSrc)
        {
            string postil = "";

            // Walks the previously stored areas instead of StartRow, so the old text decides how
            // many areas there are.
            for (int i = 0; i < valArr.Length; i++)
            {
                // Unlike the StartRow builder, an area whose source does not hold the changed cell
                // keeps its earlier text, and an earlier null stays null.
                string tempVal = valArr[i];
                string src = i < srcArr.Length ? srcArr[i] : "Ψ"; // 为空  则将null进行替换
                string tmpVal = "";

                //因为产品设计的较为灵活，根据登记起始行中如果有以TK开始的数字串，则去掉其中的数字，那么剩余文本 + "@"即为该批注框的批注默认文本
                if (tempVal.IndexOf("TK") == 0 && tempVal.IndexOf("@") > 0)
                {
                    // An old area still in TK…@ form is kept unchanged and never refilled.
                    tmpVal = tempVal;
                }
                else
                {
                    // 先找有没有匹配的
                    if (src.IndexOf(nowdataSrc) >= 0)
                    {
                        // 此批注存在多数据源的情况
                        string[] mapDatsSrc = src.Split('|');  // Div1 --> (102,18,15)
                        for (int j = 0; j < mapDatsSrc.Length; j++)
                        {
                            string val = "";
                            string mapSrc = (mapDatsSrc[j]);
                            mapSrc = mapSrc.Substring(1, mapSrc.LastIndexOf(')') - 1);//(102,18,15) 
                            string[] arr = mapSrc.Split(',');

                            string getexpsql = @"
                            SELECT val,isnull(valTitle,'') 
                            FROM {0} 
                            WHERE uid = '{1}' AND tid = '{2}' 
                            AND relrid = {3} AND rowid = {4} AND colid = {5} 
                            AND NOT EXISTS(SELECT 1 FROM Stat_RptTemplatesExpDfn WHERE Tid = '{2}' AND flag <> 5 AND dataSrc LIKE '%({6})%')";
                            getexpsql = string.Format(getexpsql, dataTblName, uid, tid, "'" + SqlText(arr[0]) + "'", "'" + SqlText(arr[1]) + "'", "'" + SqlText(arr[2]) + "'", SqlText(mapSrc));
                            DataTable dtExp = DataSource.ExecuteQuery(getexpsql);

                            if (dtExp.Rows.Count > 0)
                            {
                                val = dtExp.Rows[0][0].ToString();
                                if (val != "")
                                {
                                    val = val.Replace("#", "#：");
                                    // Matching areas are rebuilt entirely from current values
                                    // joined with ∮; if all of them are empty the area becomes
                                    // null.
                                    tmpVal = tmpVal == "" ? val : tmpVal + "∮" + val;
                                }
                            }
                        }
                    }
                    else
                    {
                        // 否则还用那个值
                        tmpVal = tempVal;
                    }
                }
                tmpVal = tmpVal == "" ? "null" : tmpVal;//""空值 改为null

                postil += tmpVal + "$";
            }
            return postil;
        }

        /// <summary>
        /// 解决：自定义批注类型为1或2时（文字显示），前面有数字的情况无法插入问题语句
        /// 将‘中年的无车族由31.18%增加至39.79%，增加8.61个百分点；63岁以上老年的无车族占到了43.79%。\r\n 备注：其中39.79是增长率’中的备注两字分割为一列
        /// 将‘1、中年的无车族由31.18%增加至39.79%，增加8.61个百分点；63岁以上老年的无车族占到了43.79%。\r\n 备注：其中39.79是增长率’中的备注两字分割为一列
        /// </summary>
        /// <param name="tempval"></param>
        /// <returns></returns>
        public static string UpdatePostilTypeOneOrTwo(string tempval)
        {
            // Every line-break form and <br> become Ʊ and all spaces are removed, then doubled Ʊ
            // pairs are collapsed once, so a\r\n\r\nb gives the elements a and b.
            string[] arrtamp = tempval.Replace("\r\n\r\n", "Ʊ").Replace("\r\n", "Ʊ").Replace("\r", "Ʊ").Replace("\n", "Ʊ")
                .Replace("\r", "Ʊ").Replace("\n", "Ʊ").Replace(" ", "").Replace("<br>", "Ʊ").Replace("ƱƱ", "Ʊ").Split('Ʊ');

            string desval = "";

            for (int i = 0; i < arrtamp.Length; i++)
            {
                string valtemp = arrtamp[i];
                string[] arrtpm = valtemp.Split('§');//区块记录的条数    如果月前面带有数字               
                for (int j = 0; j < arrtpm.Length; j++)
                {
                    if (j == 1)
                    {
                        //如果只带于前面那么前面的部分记录方式为 Tid,Uid,1,0 去掉了数字
                        int pm = i + 1;
                        desval = desval + pm + "§";
                    }
                    else
                    {
                        desval = desval + arrtpm[j] + "§";
                    }
                }
                // Drops the trailing § and ends the line with CRLF; a line without § is copied
                // unchanged.
                desval = desval.Substring(0, desval.Length - 1) + "\r\n";
            }
            // Removes the final CRLF, so an empty input returns empty.
            desval = desval.Substring(0, desval.Length - 2);

            return desval;
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal and turns null into an empty
        /// string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

    }
}
