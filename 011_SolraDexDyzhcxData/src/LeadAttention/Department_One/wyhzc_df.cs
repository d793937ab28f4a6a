/*
 * Builds an HTML fragment that, for one organization, compares approved post counts with the
 * people who actually hold those posts. It covers a committee (secretary, deputy secretaries,
 * standing members, members, alternates) and a discipline committee (secretary, deputies,
 * members). Statistic_GetdfwyhInfo runs two queries per post. One reads a single approved-count
 * column from D03 joined to D01. The other lists holders through C05 joined to A01. Each shortfall
 * is the approved count minus the holder count, floored at zero. All counts and DataTables are
 * locals filled before either rendering branch runs, because both branches read them. The two
 * private helpers encode ids and names for the person links.
 */
using System;
using System.Data;
using System.Net;

namespace SolraDex.Dyzhcx.Data.LeadAttention.Department_One
{
    /// <summary>
    /// Has only static members and no fields, so every call queries the data source again and no
    /// state carries between calls.
    /// </summary>
    public class wyhzc_df
    {
        /// <summary>
        /// Converts the cell to text and URL-encodes it, because the id is placed inside the
        /// personId query string of the openWindow link.
        /// </summary>
        private static string EncodeId(object value)
        {
            return WebUtility.UrlEncode(Convert.ToString(value));
        }

        /// <summary>
        /// HTML-encodes the display name, so characters such as &lt; or &amp; in a name show as
        /// text inside the link instead of being read as markup.
        /// </summary>
        private static string EncodeName(object value)
        {
            return WebUtility.HtmlEncode(Convert.ToString(value));
        }
        /// <summary>
        /// 地方委员会数据统计
        /// </summary>
        /// <param name="organID">组织ID</param>
        /// <param name="showType">显示方式：table 或 desc</param>
        /// <returns></returns>
        public static string Statistic_GetdfwyhInfo(string organID, string showType)
        {
            // Accumulates the output. When showType is neither "table" nor "desc" (null included),
            // neither branch runs and this stays empty, though all queries still execute.
            string zenverexInfo = "";
            // Doubles every single quote, because the id is concatenated inside quoted SQL
            // literals in each query below. A null organID stays null.
            string orgId = organID == null ? null : organID.Replace("'", "''");
            // Joined as beforeMark + afterMark + id + afterMark2 + name, these pieces form an
            // anchor whose onclick calls openWindow with the person edit page URL. The callers
            // below append the closing </a>.
            string beforeMark = "<a href='#' onclick=openWindow('";
            string afterMark = "/Dyzhcx/Common/PartyPerson/EditPersonInfo.do?pclass=P1&noheader=1&personbrouse=1&personId=";
            string afterMark2 = "')>";
            // Wraps each printed count in a coloured font tag; currentFontClose ends it with a
            // trailing space.
            string currentFont = "<font color=#0049D3> ";
            string currentFontClose = "</font> ";
            // The secretary approved count is never queried. The shortfall below subtracts from
            // the literal 1 rather than from this variable, so changing this alone only alters the
            // table display.
            int seczhis = 1;//书记职数
            int secShijispei = 0;//实配书记数
            int viceseczhis = 0;//副书记职数
            int viceShijispei = 0;//实配副书记职数
            int fwzhis = 0;//常委职数
            int fwShijispei = 0;//实配常委职数
            int wyzhis = 0;//委员职数
            int wyShijispei = 0;//实配委员职数
            int housuzhis = 0;//候补委员职数
            int housuShijis = 0;//候补委员实际数
            int jiniansejis = 1;//纪委书记职数
            int jijiansejis = 0;//实配纪委书记
            int jwfzhis = 0;//纪委副书记职数
            int jiweisejis = 0;//实配纪委副书记
            int weiyzhis = 0;//纪委委员
            int ssejw = 0;//实配纪委委员
            // Holder query: one row per person linked to the organization through C05 with C0504
            // '001A' and C0524 in '1','2','3'. Column 1 (A00) feeds the link id and column 2
            // (A0101) the shown name. The same shape recurs below with other C0504 values.
            string yyzhz = @"select D01.D00,c05.A00,A01.A0101 from D01 inner join C05 on D01.D00 = C05.C0501B inner join a01 on A01.A00 = C05.A00 where D01.D0121 like '1%' 
                                and C05.C0504 = '001A' and C05.C0524 in ('1','2','3') and d01.d00 =  '" + orgId + "'";
            DataTable yyzhzData = DataSource.ExecuteQuery(yyzhz);//实配书记
            secShijispei = yyzhzData.Rows.Count;
            // Floors the shortage at zero. Two holders give 1 - 2 = -1, reset to 0, so
            // overstaffing never shows as a negative shortage.
            int syss1 = 1 - secShijispei;
            if (!(syss1 >= 0)) { syss1 = 0; }
            // Approved-count query. The left join keeps the D01 row when no D03 row with D0399 = 1
            // exists, and IsNull turns the missing or null D0357 into 0. If no D01 row matches,
            // the table is empty instead.
            string fszhis = @"select D01.D00,IsNull(D0357,0) as zhishu from D01 left join D03 on D01.D00 = D03.D00 and D03.D0399 = 1 
                                 where D01.D0121 like '1%'and d01.d00 = '" + orgId + "'";
            DataTable fszhisData = DataSource.ExecuteQuery(fszhis);//副书记职数
            // Reads only the first row. Column 1 is parsed from text, so a non-numeric value
            // throws FormatException. An empty result gives 0.
            viceseczhis = fszhisData.Rows.Count > 0 ? int.Parse(fszhisData.Rows[0][1].ToString()) : 0;

            string fszsp = @"select D01.D00,c05.A00,A01.A0101 from D01 inner join C05 on D01.D00 = C05.C0501B inner join a01 on A01.A00 = C05.A00 where D01.D0121 like '1%' 
                                and C05.C0504 = '001B' and C05.C0524 in ('1','2','3') and d01.d00 =  '" + orgId + "'";
            DataTable fszspData = DataSource.ExecuteQuery(fszsp);//实配副书记
            viceShijispei = fszspData.Rows.Count;
            // Example: approved 3, holders 1 gives a shortage of 2. Holders 4 gives -1, which the
            // check below resets to 0.
            int fszs = viceseczhis - viceShijispei;
            if (!(fszs >= 0))
            {
                fszs = 0;
            }
            // Same approved-count pattern as above, reading D0361 for standing members.
            var cwzz = @"select D01.D00,IsNull(D0361,0) as zhishu from D01 left join D03 on D01.D00 = D03.D00 and D03.D0399 = 1 
                                 where D01.D0121 like '1%'and d01.d00 = '" + orgId + "'";
            DataTable cwzzData = DataSource.ExecuteQuery(cwzz);//常委职数
            // First row only, parsed as above. Zero when no organization row matches.
            fwzhis = cwzzData.Rows.Count > 0 ? int.Parse(cwzzData.Rows[0][1].ToString()) : 0;

            // Standing-member holders are rows with C0504 '002K'. Their count and rows feed both
            // the shortage and the desc link list.
            var spcw = @"select D01.D00,c05.A00,A01.A0101 from D01 inner join C05 on D01.D00 = C05.C0501B inner join a01 on A01.A00 = C05.A00 where D01.D0121 like '1%' 
                                and C05.C0504 = '002K' and C05.C0524 in ('1','2','3') and d01.d00 =  '" + orgId + "'";
            DataTable spcwData = DataSource.ExecuteQuery(spcw);//实配常委
            fwShijispei = spcwData.Rows.Count;
            int csszs = fwzhis - fwShijispei;
            if (!(csszs >= 0))
            {
                csszs = 0;
            }
            // Member approved count comes from BJXD0305, defaulting to 0 through IsNull.
            var wyzhiss = @"select D01.D00,IsNull(BJXD0305,0) as zhishu from D01 left join D03 on D01.D00 = D03.D00 and D03.D0399 = 1 
                                 where D01.D0121 like '1%'and d01.d00 = '" + orgId + "'";
            DataTable wyzhissData = DataSource.ExecuteQuery(wyzhiss);//委员职数
            wyzhis = wyzhissData.Rows.Count > 0 ? int.Parse(wyzhissData.Rows[0][1].ToString()) : 0;

            // Member holders use C0504 '002A'. The row count becomes wyShijispei, which the desc
            // branch also uses as its loop bound.
            var jwisciai = @"select D01.D00,c05.A00,A01.A0101 from D01 inner join C05 on D01.D00 = C05.C0501B inner join a01 on A01.A00 = C05.A00 where D01.D0121 like '1%' 
                                and C05.C0504 = '002A' and C05.C0524 in ('1','2','3') and d01.d00 =  '" + orgId + "'";
            DataTable jwisciaiData = DataSource.ExecuteQuery(jwisciai);//实配委员
            wyShijispei = jwisciaiData.Rows.Count;
            int wyShijispeiss = wyzhis - wyShijispei;
            if (!(wyShijispeiss >= 0))
            {
                wyShijispeiss = 0;
            }
            // Alternate-member approved count comes from BJXD0308.
            var hbclw = @"select D01.D00,IsNull(BJXD0308,0) as zhishu from D01 left join D03 on D01.D00 = D03.D00 and D03.D0399 = 1 
                                 where D01.D0121 like '1%'and d01.d00 = '" + orgId + "'";
            DataTable hbclwData = DataSource.ExecuteQuery(hbclw);//候补委员职数
            housuzhis = hbclwData.Rows.Count > 0 ? int.Parse(hbclwData.Rows[0][1].ToString()) : 0;

            // Alternate holders use C0504 '002P'. The row count becomes housuShijis.
            var jhbwy = @"select D01.D00,c05.A00,A01.A0101 from D01 inner join C05 on D01.D00 = C05.C0501B inner join a01 on A01.A00 = C05.A00 where D01.D0121 like '1%' 
                                and C05.C0504 = '002P' and C05.C0524 in ('1','2','3') and d01.d00 =  '" + orgId + "'";
            DataTable jhbwyData = DataSource.ExecuteQuery(jhbwy);//实配候补委
            housuShijis = jhbwyData.Rows.Count;
            int housuShijisi = housuzhis - housuShijis;
            if (!(housuShijisi >= 0))
            {
                housuShijisi = 0;
            }
            //*************************纪委
            var jwisc = @"select D01.D00,c05.A00,A01.A0101 from D01 inner join C05 on D01.D00 = C05.C0501B inner join a01 on A01.A00 = C05.A00 where D01.D0121 like '1%' 
                                and C05.C0504 = 'T71A' and C05.C0524 in ('1','2','3') and d01.d00 =  '" + orgId + "'";
            DataTable jwiscData = DataSource.ExecuteQuery(jwisc);//纪委书记
            jijiansejis = jwiscData.Rows.Count;
            // Like the committee secretary, the discipline secretary shortage is taken from the
            // literal 1, not from jiniansejis, and is floored at zero.
            int jijianssejw = 1 - jijiansejis;
            if (!(jijianssejw >= 0))
            {
                jijianssejw = 0;
            }
            // Discipline deputy approved count comes from BJXD0314.
            var jwcs = @"select D01.D00,IsNull(BJXD0314,0) as zhishu from D01 left join D03 on D01.D00 = D03.D00 and D03.D0399 = 1 
                                 where D01.D0121 like '1%'and d01.d00 = '" + orgId + "'";
            DataTable jwcsData = DataSource.ExecuteQuery(jwcs);//纪委副书记
            jwfzhis = jwcsData.Rows.Count > 0 ? int.Parse(jwcsData.Rows[0][1].ToString()) : 0;

            // Discipline deputy holders use C0504 'T71B'.
            var jwfs = @"select D01.D00,c05.A00,A01.A0101 from D01 inner join C05 on D01.D00 = C05.C0501B inner join a01 on A01.A00 = C05.A00 where D01.D0121 like '1%' 
                                and C05.C0504 = 'T71B' and C05.C0524 in ('1','2','3') and d01.d00 =  '" + orgId + "'";
            DataTable jwfsData = DataSource.ExecuteQuery(jwfs);//纪委副书记实际
            jiweisejis = jwfsData.Rows.Count;
            int jijianssejw1 = jwfzhis - jiweisejis;
            if (!(jijianssejw1 >= 0))
            {
                jijianssejw1 = 0;
            }
            // Discipline member approved count comes from BJXD0309.
            var jwzsz = @"select D01.D00,IsNull(BJXD0309,0) as zhishu from D01 left join D03 on D01.D00 = D03.D00 and D03.D0399 = 1 
                                 where D01.D0121 like '1%'and d01.d00 = '" + orgId + "'";
            DataTable jwzszData = DataSource.ExecuteQuery(jwzsz);//纪委委员职数
            weiyzhis = jwzszData.Rows.Count > 0 ? int.Parse(jwzszData.Rows[0][1].ToString()) : 0;

            // Discipline member holders use C0504 'T71C'. The row count becomes ssejw.
            var jwws = @"select D01.D00,c05.A00,A01.A0101 from D01 inner join C05 on D01.D00 = C05.C0501B inner join a01 on A01.A00 = C05.A00 where D01.D0121 like '1%' 
                                and C05.C0504 = 'T71C' and C05.C0524 in ('1','2','3') and d01.d00 =  '" + orgId + "'";
            DataTable jwwsData = DataSource.ExecuteQuery(jwws);//纪委委员
            ssejw = jwwsData.Rows.Count;
            int weiyzhis1 = weiyzhis - ssejw;
            if (!(weiyzhis1 >= 0))
            {
                weiyzhis1 = 0;
            }

            // The table form prints every approved and filled count, zeros included, in
            // label/value rows. A single shortage row follows each committee.
            if (showType == "table")
            {
                zenverexInfo += "<table width='100%' border=0 cellspacing=1 cellpadding=1 class='tabl DoubleColorTable'><tr><td colspan=2 class='tr-1'>地方委员会管理</td></tr>";
                //表达格式
                zenverexInfo += "<tr><td align=left width=243>书记职数</td><td  class='b-td' width=198>" + seczhis + "</td></tr>";
                zenverexInfo += "<tr><td align=left>实配书记</td><td  class='b-td'>" + secShijispei + "</td></tr>";
                zenverexInfo += "<tr><td align=left>副书记职数</td><td  class='b-td'>" + viceseczhis + "</td></tr>";
                zenverexInfo += "<tr><td align=left>实配副书记职数</td><td  class='b-td'>" + viceShijispei + "</td></tr>";
                zenverexInfo += "<tr><td align=left>常委职数</td><td  class='b-td'>" + fwzhis + "</td></tr>";
                zenverexInfo += "<tr><td align=left>实配常委职数</td><td  class='b-td'>" + fwShijispei + "</td></tr>";
                zenverexInfo += "<tr><td align=left>委员职数</td><td  class='b-td'>" + wyzhis + "</td></tr>";
                zenverexInfo += "<tr><td align=left>实配委员职数</td><td  class='b-td'>" + wyShijispei + "</td></tr>";
                zenverexInfo += "<tr><td align=left>候补委员职数</td><td  class='b-td'>" + housuzhis + "</td></tr>";
                zenverexInfo += "<tr><td align=left>实配候补委员职数</td><td  class='b-td'>" + housuShijis + "</td></tr>";
                // Lists all five shortages even when they are zero, unlike the desc branch, which
                // omits zero parts.
                zenverexInfo += "<tr><td colspan=2 align=center>目前尚缺：书记 " + syss1 + " 名，副书记" + fszs + " 名，常委 " + csszs + " 名，委员 " + wyShijispeiss + " 名，候补委员 " + housuShijisi
                   + " 名</td></tr>";
                // jiniansejis is always 1 here because nothing reassigns it.
                zenverexInfo += "<tr><td align=left width=243>纪委书记职数</td><td  class='b-td' width=198>" + jiniansejis + "</td></tr>";
                zenverexInfo += "<tr><td align=left>实配纪委书记</td><td  class='b-td'>" + jijiansejis + "</td></tr>";
                zenverexInfo += "<tr><td align=left>纪委副书记职数</td><td  class='b-td'>" + jwfzhis + "</td></tr>";
                zenverexInfo += "<tr><td align=left>实配纪委副书记职数</td><td  class='b-td'>" + jiweisejis + "</td></tr>";
                zenverexInfo += "<tr><td align=left>纪委委员职数</td><td  class='b-td'>" + weiyzhis + "</td></tr>";
                zenverexInfo += "<tr><td align=left>实配纪委委员职数</td><td  class='b-td'>" + ssejw + "</td></tr>";
                zenverexInfo += "<tr><td colspan=2 align=center>目前尚缺：纪委书记 " + jijianssejw + " 名，纪委副书记 " + jijianssejw1 + " 名，纪委委员 " + weiyzhis1
                       + " 名</td></tr></table>";
                //表达格式
            }
            // The prose form prints an approved count only when it is nonzero and a holder list
            // only when holders exist. Each holder becomes a link that opens the person edit page.
            if (showType == "desc")
            {
                zenverexInfo += "<br/>&nbsp; &nbsp; &nbsp; &nbsp;书记职数" + currentFont + seczhis + currentFontClose + " 名";
                // Only row 0 is rendered as a link, while the count printed is the full row count.
                if (seczhis > 0 && yyzhzData.Rows.Count > 0)
                {
                    zenverexInfo += "，实配书记" + currentFont + secShijispei + currentFontClose + "名（" + beforeMark + afterMark + EncodeId(yyzhzData.Rows[0][1]) + afterMark2 + EncodeName(yyzhzData.Rows[0][2]) + "</a>）；<br/> ";
                }
                else
                {
                    zenverexInfo += "";
                }
                // Compares the raw cell text with "0" and prints that cell rather than the parsed
                // viceseczhis. When the count is zero, only the indent is written.
                if (fszhisData.Rows.Count > 0 && fszhisData.Rows[0][1].ToString() != "0")
                {
                    zenverexInfo += "&nbsp; &nbsp; &nbsp; &nbsp;副书记职数" + currentFont + fszhisData.Rows[0][1] + currentFontClose + "名";
                }
                else
                {
                    zenverexInfo += "&nbsp; &nbsp; &nbsp; &nbsp;";
                }
                if (viceShijispei > 0 && fszspData.Rows.Count > 0)
                {
                    string yyys = string.Empty;
                    yyys = beforeMark + afterMark + EncodeId(fszspData.Rows[0][1]) + afterMark2 + EncodeName(fszspData.Rows[0][2]);
                    // Starts at 1 because row 0 already began the list. Later holders are joined
                    // with a full-width comma, and the closing tag is appended once after the
                    // list.
                    for (int i = 1; i < fszspData.Rows.Count; i++)
                    {
                        yyys += "，" + beforeMark + afterMark + EncodeId(fszspData.Rows[i][1]) + afterMark2 + EncodeName(fszspData.Rows[i][2]);
                    }
                    zenverexInfo += "，实配副书记" + currentFont + viceShijispei + currentFontClose + "名（" + yyys + "</a>）；<br/>";
                }
                else
                {
                    zenverexInfo += "";
                }
                if (cwzzData.Rows.Count > 0 && cwzzData.Rows[0][1].ToString() != "0")
                {
                    // Prints the parsed fwzhis, which the text check above guarantees is nonzero.
                    zenverexInfo += "&nbsp; &nbsp; &nbsp; &nbsp;常委职数" + currentFont + fwzhis + currentFontClose + "名";
                }
                else
                {
                    zenverexInfo += "";
                }
                if (fwShijispei > 0 && spcwData.Rows.Count > 0)
                {
                    string yyys = string.Empty;
                    yyys = beforeMark + afterMark + EncodeId(spcwData.Rows[0][1]) + afterMark2 + EncodeName(spcwData.Rows[0][2]);
                    for (int i = 1; i < spcwData.Rows.Count; i++)
                    {
                        yyys += "，" + beforeMark + afterMark + EncodeId(spcwData.Rows[i][1]) + afterMark2 + EncodeName(spcwData.Rows[i][2]);
                    }
                    zenverexInfo += "，实配常委" + currentFont + fwShijispei + currentFontClose + "名（" + yyys + "</a>）；<br/>";
                }
                else
                {
                    zenverexInfo += "";
                }
                if (wyzhissData.Rows.Count > 0 && wyzhissData.Rows[0][1].ToString() != "0")
                {
                    zenverexInfo += "&nbsp; &nbsp; &nbsp; &nbsp;委员职数" + currentFont + wyzhis + currentFontClose + "名";
                }
                else
                {
                    zenverexInfo += "";
                }
                if (wyShijispei > 0 && jwisciaiData.Rows.Count > 0)
                {
                    string yyys = string.Empty;
                    yyys = beforeMark + afterMark + EncodeId(jwisciaiData.Rows[0][1]) + afterMark2 + EncodeName(jwisciaiData.Rows[0][2]);
                    // wyShijispei was set from this table's row count, so this bound equals
                    // Rows.Count, as in the other loops.
                    for (int i = 1; i < wyShijispei; i++)
                    {
                        yyys += "，" + beforeMark + afterMark + EncodeId(jwisciaiData.Rows[i][1]) + afterMark2 + EncodeName(jwisciaiData.Rows[i][2]);
                    }
                    zenverexInfo += "，实配党委委员" + currentFont + wyShijispei + currentFontClose + "名（" + yyys + "</a>）；<br/>";
                }
                else
                {
                    zenverexInfo += "";
                }
                // Tests the parsed housuzhis instead of comparing text. The result is the same
                // because the value was parsed from that cell.
                if (hbclwData.Rows.Count > 0 && housuzhis != 0)
                {
                    zenverexInfo += "&nbsp; &nbsp; &nbsp; &nbsp;候补委员职数" + currentFont + housuzhis + currentFontClose + "名";
                }
                else
                {
                    zenverexInfo += "";
                }
                if (housuShijis > 0 && jhbwyData.Rows.Count > 0)
                {
                    string yyys = string.Empty;
                    yyys = beforeMark + afterMark + EncodeId(jhbwyData.Rows[0][1]) + afterMark2 + EncodeName(jhbwyData.Rows[0][2]);
                    // housuShijis equals jhbwyData.Rows.Count, so every alternate holder is
                    // linked.
                    for (int i = 1; i < housuShijis; i++)
                    {
                        yyys += "，" + beforeMark + afterMark + EncodeId(jhbwyData.Rows[i][1]) + afterMark2 + EncodeName(jhbwyData.Rows[i][2]);
                    }
                    zenverexInfo += "，实配候补委员" + currentFont + housuShijis + currentFontClose + "名（" + yyys + "</a>）；<br/>";
                }
                else
                {
                    zenverexInfo += "";
                }

                // Writes the shortage sentence only when some shortage is positive. Every part
                // except the secretary part starts with a comma. Example: syss1 0 and fszs 2 give
                // "目前尚缺，副书记 2 名".
                if (syss1 > 0 || fszs > 0 || csszs > 0 || wyShijispeiss > 0 || housuShijisi > 0)
                {
                    zenverexInfo += "<br />&nbsp; &nbsp; &nbsp; &nbsp;目前尚缺";
                    if (syss1 > 0)
                    {
                        zenverexInfo += "书记" + currentFont + syss1 + currentFontClose + "名";
                    }
                    if (fszs > 0)
                    {
                        zenverexInfo += "，副书记" + currentFont + fszs + currentFontClose + "名";
                    }
                    if (csszs > 0)
                    {
                        zenverexInfo += "，常委" + currentFont + csszs + currentFontClose + "名";
                    }
                    if (wyShijispeiss > 0)
                    {
                        zenverexInfo += "，委员" + currentFont + wyShijispeiss + currentFontClose + "名";
                    }
                    if (housuShijisi > 0)
                    {
                        zenverexInfo += "，候补委员" + currentFont + housuShijisi + currentFontClose + "名";
                    }
                    zenverexInfo += "；<br style=line-height:10px />";
                }
                // This spacer is always appended, so the discipline section starts on a separate
                // block even with no shortage line.
                zenverexInfo += "<br style=line-height:10px />";

                // The discipline secretary approved count is written as the literal "1", matching
                // the fixed value used for its shortage.
                zenverexInfo += "<br style=line-height:10px />&nbsp; &nbsp; &nbsp; &nbsp;纪委书记职数" + currentFont + "1" + currentFontClose + "名";
                if (jijiansejis > 0 && jwiscData.Rows.Count > 0)
                {
                    // As with the committee secretary, only the first holder row is linked.
                    zenverexInfo += "，实配纪委书记" + currentFont + jijiansejis + currentFontClose + "名（" + beforeMark + afterMark + EncodeId(jwiscData.Rows[0][1]) + afterMark2 + EncodeName(jwiscData.Rows[0][2]) + "</a>）；<br/> ";
                }
                else
                {
                    zenverexInfo += "";
                }
                // Prints the raw cell text, as the deputy secretary line does, and skips the line
                // when that text is "0".
                if (jwcsData.Rows.Count > 0 && jwcsData.Rows[0][1].ToString() != "0")
                {
                    zenverexInfo += "&nbsp; &nbsp; &nbsp; &nbsp;纪委副书记职数" + currentFont + jwcsData.Rows[0][1] + currentFontClose + "名";
                }
                else
                {
                    zenverexInfo += "";
                }
                if (jiweisejis > 0 && jwfsData.Rows.Count > 0)
                {
                    string yyys = string.Empty;
                    yyys = beforeMark + afterMark + EncodeId(jwfsData.Rows[0][1]) + afterMark2 + EncodeName(jwfsData.Rows[0][2]);
                    // jiweisejis came from jwfsData.Rows.Count, so the loop covers every row after
                    // the first.
                    for (int i = 1; i < jiweisejis; i++)
                    {
                        yyys += "，" + beforeMark + afterMark + EncodeId(jwfsData.Rows[i][1]) + afterMark2 + EncodeName(jwfsData.Rows[i][2]);
                    }
                    zenverexInfo += "，实配纪委副书记" + currentFont + jiweisejis + currentFontClose + "名（" + yyys + "</a>）；<br/>";
                }
                else
                {
                    zenverexInfo += "";
                }
                // Comparing weiyzhis.ToString() with "0" is equivalent to weiyzhis != 0, since
                // weiyzhis is an int.
                if (jwzszData.Rows.Count > 0 && weiyzhis.ToString() != "0")
                {
                    zenverexInfo += "&nbsp; &nbsp; &nbsp; &nbsp;纪委委员职数" + currentFont + weiyzhis + currentFontClose + "名";
                }
                else
                {
                    zenverexInfo += "";
                }
                if (ssejw > 0 && jwwsData.Rows.Count > 0)
                {
                    string yyys = string.Empty;
                    yyys = beforeMark + afterMark + EncodeId(jwwsData.Rows[0][1]) + afterMark2 + EncodeName(jwwsData.Rows[0][2]);
                    // ssejw equals jwwsData.Rows.Count, so every discipline member holder after
                    // row 0 is appended.
                    for (int i = 1; i < ssejw; i++)
                    {
                        yyys += "，" + beforeMark + afterMark + EncodeId(jwwsData.Rows[i][1]) + afterMark2 + EncodeName(jwwsData.Rows[i][2]);
                    }
                    zenverexInfo += "，实配委员" + currentFont + ssejw + currentFontClose + "名（" + yyys + "</a>）；<br/>";
                }
                else
                {
                    zenverexInfo += "";
                }

                // Mirrors the committee shortage sentence. It is written only when a discipline
                // shortage is positive, and parts after the first start with a comma.
                if (jijianssejw > 0 || jijianssejw1 > 0 || weiyzhis1 > 0)
                {
                    zenverexInfo += "<br/>&nbsp; &nbsp; &nbsp; &nbsp;目前尚缺";
                    if (jijianssejw > 0)
                    {
                        zenverexInfo += "纪委书记" + currentFont + jijianssejw + currentFontClose + "名";
                    }
                    if (jijianssejw1 > 0)
                    {
                        zenverexInfo += "，副书记" + currentFont + jijianssejw1 + currentFontClose + "名";
                    }
                    if (weiyzhis1 > 0)
                    {
                        zenverexInfo += "，纪委委员" + currentFont + weiyzhis1 + currentFontClose + "名";
                    }
                    zenverexInfo += "；<br  style=line-height:10px />";
                }
                // Trailing spacer, always appended in desc mode.
                zenverexInfo += "<br  style=line-height:10px />";
            }
            // Returns the accumulated HTML. Every query runs before this point whatever showType
            // is.
            return zenverexInfo;
        }
    }
}
