/*
 * Builds HTML comparison and history data for a unit's situation records, which are stored as
 * paired columns with suffixes 01 and 02 in BJJB60, BJJB63 and the BJJB64 tables. getDataTableSJ
 * seeds the 02 columns once, reads the 01 and 02 sets through two matching queries, and merges
 * them column by column. It splits text on bold tags and passes line lists to DifferentText, which
 * pairs lines by their text before a full-width '（' via GetDataByPersonName. Changed text becomes
 * red spans whose onclick calls check with the new and old values. The other methods read
 * before/after pairs or the BJJB61 edit log, or copy before into after.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Data;
using System.Web;
using System.Text.RegularExpressions;


namespace SolraDex.GBXXGL.Web
{
    public partial class JiBenQingKuangStateInfoAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 对比已确认与需调整的表格
        /// </summary>
        /// <param name="B00"></param>
        /// <returns></returns>
        public DataTable getDataTableSJ(string B00)
        {
            // Runs only while isFirstLoad is NULL or empty for the unit. It builds BJJB604201 as
            // HTML from B02.BJXB0271 and BJJB6001, using '无' for blanks, and copies every 01
            // column into its 02 partner. It then sets isFirstLoad to 'false', so later calls
            // leave the 02 columns alone. If the unit has no BJJB60 row, the subquery yields NULL,
            // NULL = '' is not true, and nothing runs.
            string stryz = @"
                            IF( SELECT ISNULL(isFirstLoad,'') as isFirstLoad FROM bjjb60 WHERE B00='{0}')=''	
							    BEGIN						
                                     UPDATE dbo.BJJB60 SET  BJJB604201=(SELECT '<br><b>职数</b><br>' + CASE ISNULL(BJXB0271, '')
                                            WHEN '' THEN '无'  ELSE ISNULL(BJXB0271, '')   END + '<br><br><b>机构设置及编制</b><br>'  + CASE WHEN ISNULL(BJJB6001, '') = '' THEN '无'  ELSE ISNULL(BJJB6001, '')  END
                                    FROM    BJJB60 LEFT JOIN B02 ON B02.B00='{0}'
                                    WHERE   BJJB60.B00 = '{0}') WHERE B00='{0}' 
									UPDATE bjjb60 SET  BJJB604202=BJJB604201 ,BJJB603102=BJJB603101, BJJB604602=BJJB604601 ,BJJB604702=BJJB604701
											,BJJB604302=BJJB604301,BJJB604502=BJJB604501,BJJB603702=BJJB603701,BJJB604402=BJJB604401  WHERE B00 = '{0}';
									UPDATE bjjb60 SET isFirstLoad ='false'	WHERE B00='{0}';
							    END
							";
            // Every {0} sits inside single quotes in the SQL, so SqlText doubles any quote in B00
            // before it is substituted.
            stryz = string.Format(stryz, SqlText(B00));
            // Must run before the two queries below. On a first load the 02 columns then already
            // equal the 01 columns, so every column compares equal and no red marks appear.
            DataSource.ExecuteNonQuery(stryz);
            // Reads the 01 columns under their base names, for example BJJB604201 AS BJJB6042. The
            // cursor takes the unit's latest Niandu in Examine_A01 and appends each row's A0101
            // plus Pingjunfen rounded to two decimals, with '<br>', into @INFO. Rows are ordered
            // by score descending, then A02_Order. @INFO is NVARCHAR(1000), so a longer list is
            // cut there. @tb1 exposes it for the LEFT JOIN that builds the BJJB6044 HTML block.
            String newSql = @"
                    DECLARE @INFO NVARCHAR(1000)
                                SET @INFO='' 
                                DECLARE @fenshu NVARCHAR(100)
                                DECLARE CUR_A0101 CURSOR FOR	
                                    SELECT A0101 + '  '  + CONVERT(NVARCHAR(10), CAST(Pingjunfen AS decimal(15,2)))
									AS info FROM dbo.Examine_A01
									INNER JOIN a01 ON A01.A00 = Examine_A01.A00
									LEFT JOIN dbo.A02_Function ON dbo.A01.A00=dbo.A02_Function.A00 AND A02_function.A0201B = '{0}'
									
									WHERE unitid='{0}' AND Niandu = (SELECT MAX(Niandu) FROM dbo.Examine_A01 WHERE unitid='{0}')   ORDER BY pingjunfen DESC ,A02_Order 
                                OPEN CUR_A0101
                                FETCH NEXT FROM CUR_A0101 INTO @fenshu
                                WHILE @@FETCH_STATUS=0
                                BEGIN
	                                SET @INFO=@INFO+@fenshu+'<br>'
                                FETCH NEXT FROM CUR_A0101 INTO @fenshu
                                END     
                                CLOSE CUR_A0101
                                DEALLOCATE CUR_A0101
                    
            DECLARE @tb1 Table
            (
	            info NVARCHAR(1000),B00 UNIQUEIDENTIFIER
            )
            INSERT INTO @tb1 SELECT @INFO,'{0}'
                SELECT DISTINCT  B01.B00,B01.B0104,BJJB6040,
				                                 BJJB604201 AS BJJB6042 ,   --BJJB604202 
												 BJJB603101 AS BJJB6031 ,
				                                 BJJB604601 AS BJJB6046 ,
				                                 BJJB604701 as  BJJB6047,
				                                 BJJB604301  AS  BJJB6043 ,
				                                 BJJB604501  AS BJJB6045 ,
				                                 BJJB603701  AS BJJB6037 ,
												'<span id=''BJJB6044''  >'+'<br><b>领导班子考核</b><br>得分前三项:<br>'
                                             + case ISNULL(Qiansanxiang, '') when '' then '无' else REPLACE(Qiansanxiang,char(13)+char(10),'<br/>') end +'<br>得分后三项:<br>'+ case isnull(Housanxiang,'') when '' then '无' else REPLACE(Housanxiang,char(13)+char(10),'<br/>') end+'<br><br><b>领导干部考核</b><br>'+case isnull([@tb1].info,'') when '' then '无' else [@tb1].info end +'</span>' AS BJJB6044 ,
			                                    isnull(BJJB6038,'')  as BJJB6038 ,
			                                    isnull(BJJB6039,'')   as BJJB6039                                   
	                                FROM    B01
			                                INNER JOIN BJJB60 ON BJJB60.B00 = B01.B00
                                    left join Examine_B01 on Examine_B01.B00='{0}'  AND Examine_B01.Niandu=(SELECT MAX(Niandu) FROM dbo.Examine_B01 WHERE B00='{0}') 
                                     LEFT JOIN    
                                    @tb1 on [@tb1].B00='{0}'
                           where B01.B00 = '{0}' 
            ";
            // Same statement as newSql except that it reads the 02 columns under the same aliases,
            // so both result tables have identical column names and order. The loop below relies
            // on that, since it matches columns by index. BJJB6044, B00, B0104, BJJB6040, BJJB6038
            // and BJJB6039 come from the same sources in both queries, so those columns normally
            // compare equal.
            String oldSql = @"
                            DECLARE @INFO NVARCHAR(1000)
                                SET @INFO='' 
                                DECLARE @fenshu NVARCHAR(100)
                               DECLARE CUR_A0101 CURSOR FOR	
                                    SELECT A0101 + '  '  + CONVERT(NVARCHAR(10), CAST(Pingjunfen AS decimal(15,2)))
									AS info FROM dbo.Examine_A01
									INNER JOIN a01 ON A01.A00 = Examine_A01.A00
									LEFT JOIN dbo.A02_Function ON dbo.A01.A00=dbo.A02_Function.A00 AND A02_function.A0201B = '{0}'
									WHERE unitid='{0}' AND Niandu = (SELECT MAX(Niandu) FROM dbo.Examine_A01 WHERE unitid='{0}')   ORDER BY pingjunfen DESC ,A02_Order 
                                OPEN CUR_A0101
                                FETCH NEXT FROM CUR_A0101 INTO @fenshu
                                WHILE @@FETCH_STATUS=0
                                BEGIN
	                                SET @INFO=@INFO+@fenshu+'<br>'
                                FETCH NEXT FROM CUR_A0101 INTO @fenshu
                                END     
                                CLOSE CUR_A0101
                                DEALLOCATE CUR_A0101
                    
            DECLARE @tb1 Table
            (
	            info NVARCHAR(1000),B00 UNIQUEIDENTIFIER
            )
            INSERT INTO @tb1 SELECT @INFO,'{0}'
            SELECT DISTINCT  B01.B00,B01.B0104,BJJB6040,
				                                 BJJB604202 AS BJJB6042 ,
												 BJJB603102 AS BJJB6031 ,
				                                 BJJB604602 AS BJJB6046 ,
				                                 BJJB604702 as  BJJB6047,
				                                 BJJB604302 AS  BJJB6043 ,
				                                 BJJB604502  AS BJJB6045 ,
				                                 BJJB603702  AS BJJB6037 ,
                                               	'<span id=''BJJB6044''  >'+'<br><b>领导班子考核</b><br>得分前三项:<br>'
                                             + case ISNULL(Qiansanxiang, '') when '' then '无' else REPLACE(Qiansanxiang,char(13)+char(10),'<br/>') end +'<br>得分后三项:<br>'+ case isnull(Housanxiang,'') when '' then '无' else REPLACE(Housanxiang,char(13)+char(10),'<br/>') end+'<br><br><b>领导干部考核</b><br>'+case isnull([@tb1].info,'') when '' then '无' else  [@tb1].info end +'</span>' AS BJJB6044 ,
			                                  isnull(BJJB6038,'')  as BJJB6038 ,
			                                    isnull(BJJB6039,'')   as BJJB6039                                   
	                                FROM    B01
			                                INNER JOIN BJJB60 ON BJJB60.B00 = B01.B00
                                    left join Examine_B01 on Examine_B01.B00='{0}'  AND Examine_B01.Niandu=(SELECT MAX(Niandu) FROM dbo.Examine_B01 WHERE B00='{0}')
                                   LEFT JOIN    
                                   @tb1 on [@tb1].B00='{0}'
                            where B01.B00 = '{0}' 
            ";
            newSql = string.Format(newSql, SqlText(B00));
            // Both statements receive the same escaped B00.
            oldSql = string.Format(oldSql, SqlText(B00));
            DataTable dt = new DataTable();
            DataTable newTable = DataSource.ExecuteQuery(newSql);
            DataTable oldTable = DataSource.ExecuteQuery(oldSql);
            // Clone copies only oldTable's schema, so dr below has the same columns as both query
            // results and starts with every cell DBNull.
            dt = oldTable.Clone();
            DataRow dr = dt.NewRow();
            // If either query returns no row, the comparison is skipped and the empty row dr is
            // still added at the end.
            if (newTable.Rows.Count > 0 && oldTable.Rows.Count > 0)
            {
                // Splitting on "<b>" leaves the text before the first bold label in part 0. Each
                // later part starts with a label, then "</b>", then its body. For example
                // "<br><b>职数</b><br>X<br><br><b>机构设置及编制</b><br>Y" gives "<br>",
                // "职数</b><br>X<br><br>" and "机构设置及编制</b><br>Y".
                Regex rboldtag = new Regex("<b>");
                Regex rsboldtag = new Regex("</b>");
                for (int i = 0; i < newTable.Columns.Count; i++)
                {
                    // Caption is not set on these columns, so it returns the column name, such as
                    // "BJJB6042".
                    string strcolumncaption = newTable.Columns[i].Caption;
                    // Only the first row of each table is compared.
                    string newData = newTable.Rows[0][i].ToString();
                    string oldData = oldTable.Rows[0][i].ToString();
                    // This outer test ignores case, but the segment tests below are
                    // case-sensitive.
                    if (newData.ToLower() != oldData.ToLower())
                    {
                        string returndata = "";
                        string[] newParts = rboldtag.Split(newData);
                        string[] oldParts = rboldtag.Split(oldData);
                        // Segments are compared one by one only when both values have the same
                        // number of bold sections. For example, if new has two "<b>" and old has
                        // three, the whole new value is wrapped in one update span instead.
                        if (newParts.Length == oldParts.Length)
                        {
                            for (int l = 0; l < newParts.Length; l++)
                            {
                                // An unchanged segment is copied from the old side; "<b>" is put
                                // back there because Split removed it.
                                if (newParts[l] != oldParts[l])
                                {
                                    // A segment with "</b>" is split into the label (part 0) and
                                    // the body after it (part 1).
                                    if (newParts[l].Contains("</b>"))
                                    {
                                        string[] newBoldParts = rsboldtag.Split(newParts[l]);
                                        string[] oldBoldParts = rsboldtag.Split(oldParts[l]);
                                        // Same label: it is written back as plain bold text.
                                        // Different label: the new label is shown inside a red
                                        // update span that records the old one.
                                        if (newBoldParts[0] == oldBoldParts[0])
                                        {
                                            returndata += "<b>" + oldBoldParts[0] + "</b>";
                                        }
                                        else
                                        {
                                            // The span layout is shared by all update marks in
                                            // this file. deal='no' and operate='update' are set,
                                            // oldValue holds the attribute-encoded old text, and
                                            // onclick calls check('update', new, old, this).
                                            // Values inside onclick are first
                                            // JavaScript-string-encoded, because they sit in a
                                            // quoted JS literal, then attribute-encoded, because
                                            // that literal sits in a double-quoted HTML attribute.
                                            returndata += "<b><span deal='no' operate='update'oldValue='" + HttpUtility.HtmlAttributeEncode(oldBoldParts[0]) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(newBoldParts[0])) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(oldBoldParts[0])) + "',this)\">" + newBoldParts[0] + "</span></b>";
                                        }
                                        // Bodies are compared after Trim, so differences in
                                        // leading or trailing whitespace alone keep the untrimmed
                                        // new body (see the else branch).
                                        if (newBoldParts[1].Trim() != oldBoldParts[1].Trim())
                                        {
                                            // The BJJB6042 body (posts and staffing) is always
                                            // marked as one trimmed block followed by "<br>",
                                            // never diffed line by line.
                                            if (strcolumncaption == "BJJB6042")
                                            {
                                                returndata += "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlAttributeEncode(oldBoldParts[1].Trim()) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(newBoldParts[1].Trim())) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(oldBoldParts[1].Trim())) + "',this)\">" + newBoldParts[1].Trim() + "</span><br>";
                                            }
                                            else
                                            {
                                                // Bodies containing "<br>（" are marked as one block.
                                                // Bodies with a full-width "（" elsewhere go to
                                                // DifferentText for line-level marks, wrapped in
                                                // "<br>". Any other body is marked as one block.
                                                if (newBoldParts[1].Contains("<br>（"))
                                                {
                                                    returndata += "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlAttributeEncode(oldBoldParts[1]) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(newBoldParts[1])) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(oldBoldParts[1])) + "',this)\">" + newBoldParts[1] + "</span>";
                                                }
                                                else if (newBoldParts[1].Contains("（"))
                                                {
                                                    returndata += "<br>" + DifferentText(newBoldParts[1], oldBoldParts[1]) + "<br>";
                                                }
                                                else
                                                {
                                                    returndata += "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlAttributeEncode(oldBoldParts[1]) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(newBoldParts[1])) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(oldBoldParts[1])) + "',this)\">" + newBoldParts[1] + "</span>";
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The body matched the old one after trimming, so the
                                            // new body is appended untrimmed.
                                            returndata += newBoldParts[1];
                                        }
                                    }
                                    else
                                    {
                                        // A segment without "</b>" is usually the text before the
                                        // first label. It gets the same line-level or whole-block
                                        // handling as a body.
                                        if (newParts[l].Contains("（"))
                                        {
                                            returndata += "<br>" + DifferentText(newParts[l], oldParts[l]) + "<br>";
                                        }
                                        else
                                        {
                                            returndata += "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlAttributeEncode(oldParts[l]) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(newParts[l])) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(oldParts[l])) + "',this)\">" + newParts[l] + "</span>";
                                        }
                                    }
                                }
                                else
                                {
                                    if (oldParts[l].Contains("</b>"))
                                    {
                                        returndata += "<b>" + oldParts[l];
                                    }
                                    else
                                    {
                                        returndata += oldParts[l];
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The section counts differ, so the whole new value becomes one update
                            // span carrying the whole old value.
                            returndata += "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlAttributeEncode(oldData) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(newData)) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(oldData)) + "',this)\">" + newData + "</span>";
                        }
                        // The merged HTML replaces the cell. Columns that compared equal keep the
                        // old cell object, including DBNull.
                        dr[i] = returndata;
                    }
                    else
                    {
                        dr[i] = oldTable.Rows[0][i];
                    }
                }
            }
            // The result therefore always holds exactly one row.
            dt.Rows.Add(dr);
            return dt;
        }

        /// <summary>
        /// 比较加粗label元素
        /// </summary>
        /// <param name="newBoldText">新内容</param>
        /// <param name="OldBoldText">旧内容</param>
        /// <returns></returns>
        public string CompareBoldText(string newBoldText, string OldBoldText)
        {
            // Applies the same label-and-body comparison as the inner branch of getDataTableSJ to
            // one segment whose leading "<b>" is already removed. BJJB6042 gets no special case
            // here.
            Regex rsboldtag = new Regex("</b>");
            string returndata = "";
            // Text containing "</b>" is split into label and body; text without it is treated as a
            // body only.
            if (newBoldText.Contains("</b>"))
            {
                string[] newBoldParts = rsboldtag.Split(newBoldText);
                string[] oldBoldParts = rsboldtag.Split(OldBoldText);
                // A matching label is written back as plain bold text; a changed label is put in a
                // red update span inside <b>.
                if (newBoldParts[0] == oldBoldParts[0])
                {
                    returndata += "<b>" + oldBoldParts[0] + "</b>";
                }
                else
                {
                    returndata += "<b><span deal='no' operate='update'oldValue='" + HttpUtility.HtmlAttributeEncode(oldBoldParts[0]) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(newBoldParts[0])) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(oldBoldParts[0])) + "',this)\">" + newBoldParts[0] + "</span></b>";
                }
                // Trimmed bodies that differ are handled by the "<br>（" / "（" / plain rules, as in
                // getDataTableSJ.
                if (newBoldParts[1].Trim() != oldBoldParts[1].Trim())
                {
                    if (newBoldParts[1].Contains("<br>（"))
                    {
                        returndata += "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlAttributeEncode(oldBoldParts[1]) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(newBoldParts[1])) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(oldBoldParts[1])) + "',this)\">" + newBoldParts[1] + "</span>";
                    }
                    else if (newBoldParts[1].Contains("（"))
                    {
                        returndata += "<br>" + DifferentText(newBoldParts[1], oldBoldParts[1]) + "<br>";
                    }
                    else
                    {
                        returndata += "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlAttributeEncode(oldBoldParts[1]) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(newBoldParts[1])) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(oldBoldParts[1])) + "',this)\">" + newBoldParts[1] + "</span>";
                    }
                }
                else
                {
                    // The body is unchanged apart from surrounding whitespace, so the new body is
                    // kept as is.
                    returndata += newBoldParts[1];
                }
            }
            else
            {
                // Text with a full-width "（" is diffed line by line; other text is marked as one
                // update block.
                if (newBoldText.Contains("（"))
                {
                    returndata += "<br>" + DifferentText(newBoldText, OldBoldText) + "<br>";
                }
                else
                {
                    returndata += "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlAttributeEncode(OldBoldText) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(newBoldText)) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(OldBoldText)) + "',this)\">" + newBoldText + "</span>";
                }
            }
            // Returns "" only if every branch above appended nothing, which cannot happen here;
            // the string holds the HTML fragment for one segment.
            return returndata;
        }
        /// <summary>
        /// 以行作为比较参数
        /// </summary>
        /// <param name="newText">新内容</param>
        /// <param name="oldText">旧内容</param>
        /// <returns></returns>
        public string DifferentText(string newText, string oldText)
        {
            string returndata = "";
            // "<br>" is turned into "|" so Split can break the text into lines. Any literal "|" in
            // the text also becomes a line break. The IndexOf checks below search these "|"-joined
            // strings.
            newText = newText.Replace("<br>", "|");
            oldText = oldText.Replace("<br>", "|");
            string[] NewArr = newText.Split('|');
            string[] OldArr = oldText.Split('|');
            int difLength = 0;
            int NewLength = NewArr.Length;
            int OldLength = OldArr.Length;
            // A positive value means old has more lines than new; those extra old lines are
            // handled after the main loop.
            difLength = OldLength - NewLength;
            // Both texts are non-empty here. If both are empty, no branch runs and "" is returned.
            if (newText != "" && oldText != "")
            {
                for (int i = 0; i < NewLength; i++)
                {
                    string NewRowText = NewArr[i].Trim();
                    // A line without "（" uses the whole trimmed line as its key.
                    string NewSName = NewRowText.Split('（')[0].Trim();
                    // New line i is paired with old line i while old has one; past that point
                    // every new line is checked as an addition.
                    if (OldLength > i)
                    {
                        string OldRowText = OldArr[i].Trim();
                        if (NewRowText != "" && OldRowText != "")
                        {
                            string OldSName = OldRowText.Split('（')[0].Trim();
                            // Identical lines are copied as plain text.
                            if (NewRowText.Trim() == OldRowText.Trim())
                            {
                                returndata += NewRowText + "<br>";
                            }
                            else
                            {
                                // Same key but different detail, for example "A（1）" against
                                // "A（2）": one update span. It is skipped when the key already
                                // occurs in the output built so far, which is a substring search
                                // over the HTML.
                                if (NewSName == OldSName)
                                {
                                    if (returndata.IndexOf(NewSName) == -1)
                                    {
                                        returndata += "<span deal='no' operate='update'oldValue='" + HttpUtility.HtmlAttributeEncode(OldRowText) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(NewRowText)) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(OldRowText)) + "',this)\">" + NewRowText + "</span><br>";
                                    }
                                }
                                else
                                {
                                    // The keys differ at this position, so the new line's key is
                                    // looked up in the whole old text. If found, the lines are
                                    // matched by key in both arrays, which realigns entries that
                                    // moved. If not found, the new line is marked as an addition.
                                    if (oldText.IndexOf(NewSName) > -1)
                                    {
                                        OldRowText = GetDataByPersonName(OldArr, NewSName);
                                        NewRowText = GetDataByPersonName(NewArr, NewSName);
                                        if (NewRowText.Trim() != OldRowText.Trim())
                                        {
                                            returndata += "<span deal='no' operate='update' oldValue='" + HttpUtility.HtmlAttributeEncode(OldRowText) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(NewRowText)) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(OldRowText)) + "',this)\">" + NewRowText + "</span><br>";
                                        }
                                        else
                                        {
                                            if (returndata.IndexOf(NewSName) == -1)
                                            {
                                                // The lines matched by key are equal, so the line is
                                                // shown unmarked, once.
                                                returndata += "<span >" + NewRowText + "</span><br>";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (returndata.IndexOf(NewSName) == -1)
                                        {
                                            returndata += "<span deal='no'operate='new' style=\"color:Red;cursor:pointer;\" onclick=\"check('new','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(NewRowText)) + "','',this)\">" + NewRowText + "</span><br>";
                                        }
                                    }
                                    // Next the old line's key is checked against the whole new
                                    // text. If present, that entry is compared by key; if absent,
                                    // the old line is marked deleted.
                                    if (newText.IndexOf(OldSName) > -1)
                                    {
                                        NewRowText = GetDataByPersonName(NewArr, OldSName);
                                        OldRowText = GetDataByPersonName(OldArr, OldSName);
                                        if (NewRowText != OldRowText)
                                        {
                                            if (NewRowText != OldRowText)
                                            {
                                                // This guard tests the new line's key, not OldSName.
                                                if (returndata.IndexOf(NewSName) == -1)
                                                {
                                                    returndata += "<span deal='no'operate='update' oldValue='" + HttpUtility.HtmlAttributeEncode(OldRowText) + "' style=\"color:Red;cursor:pointer;\" onclick=\"check('update','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(NewRowText)) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(OldRowText)) + "',this)\">" + NewRowText + "</span><br>";
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (returndata.IndexOf(OldSName) == -1)
                                            {
                                                returndata += "<span>" + NewRowText + "</span><br>";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (returndata.IndexOf(OldSName) == -1)
                                        {
                                            OldRowText = GetDataByPersonName(OldArr, OldSName);
                                            // When the new text uses four ideographic-space
                                            // indents and the deleted line has none, the same
                                            // prefix is added, provided output already exists, so
                                            // the struck-out line lines up with the lines around
                                            // it.
                                            if (returndata != "" && newText.Contains("　　　　") && !OldRowText.Contains("　　　　")) OldRowText = "　　　　" + OldRowText;
                                            returndata += "<span deal='del' operate='del' style=\"color:Red;cursor:pointer;text-decoration: line-through;\" onclick=\"check('del','','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(OldRowText)) + "',this)\"><span style=\"color:#000000\">" + OldRowText + "</span></span><br>";
                                        }
                                    }
                                }
                            }
                        }
                        else if (NewRowText != "" && OldRowText == "")
                        {
                            // The old line at this position is blank. The new line is marked as an
                            // addition only if it appears neither in the output so far nor
                            // anywhere in the old text.
                            if (returndata.IndexOf(NewRowText) < 0 && !oldText.Contains(NewRowText))
                            {
                                returndata += "<span deal='no' operate='new' style=\"color:Red;cursor:pointer;\" onclick=\"check('new','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(NewRowText)) + "','',this)\">" + NewRowText + "</span><br>";
                            }
                        }
                        else if (NewRowText.Trim() == "" && OldRowText.Trim() != "")
                        {
                            // The new line is blank. The old line is marked deleted only if it
                            // appears neither in the output nor anywhere in the new text.
                            if (returndata.IndexOf(OldRowText) < 0 && !newText.Contains(OldRowText))
                                returndata += "<span deal='no' operate='del' style=\"color:Red;text-decoration: line-through;cursor:pointer;\" onclick=\"check('del','','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(OldRowText)) + "',this)\"><span style=\"color:#000000\">" + OldRowText + "</span></span><br>";
                        }
                    }
                    else
                    {
                        // Old has no line at this position, so the new line is an addition unless
                        // already output.
                        if (returndata.IndexOf(NewRowText) == -1)
                        {
                            returndata += "<span deal='no' operate='new' style=\"color:Red;cursor:pointer;\" onclick=\"check('new','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(NewRowText)) + "','',this)\">" + NewRowText + "</span><br>";
                        }
                    }
                }
                // Old lines past the end of new are marked deleted when their key is absent from
                // the new text. These lines are not trimmed first, unlike the main loop.
                if (difLength > 0)
                {

                    for (int i = NewLength; i < OldLength; i++)
                    {
                        string OldRowText = OldArr[i];
                        string OldSName = OldRowText.Split('（')[0];
                        if (newText.IndexOf(OldSName) == -1)
                        {
                            returndata += "<span deal='no' operate='del' style=\"color:Red;text-decoration: line-through;cursor:pointer;\" onclick=\"check('del','','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(OldRowText)) + "',this)\"><span style=\"color:#000000\">" + OldRowText + "</span></span><br>";
                        }
                    }

                }
            }
            else if (newText == "" && oldText != "")
            {
                // The new text is empty, so every old line becomes a deletion span; Split of a
                // non-empty text yields at least one entry.
                for (int i = 0; i < OldLength; i++)
                {
                    string OldRowText = OldArr[i];
                    returndata += "<span deal='no' operate='del' style=\"color:Red;text-decoration: line-through;cursor:pointer;\" onclick=\"check('del','','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(OldRowText)) + "',this)\"><span style=\"color:#000000\">" + OldRowText + "</span></span><br>";

                }
            }
            else if (newText != "" && oldText == "")
            {
                // The old text is empty, so every new line becomes an addition span.
                for (int i = 0; i < NewLength; i++)
                {
                    string NewRowText = NewArr[i];
                    returndata += "<span deal='no'  operate='new' style=\"color:Red;cursor:pointer;\" onclick=\"check('new','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(NewRowText)) + "','',this)\">" + NewRowText + "</span><br>";

                }
            }
            return returndata;
        }
        /// <summary>
        /// Returns the index of the last element equal to Data, using case-sensitive ordinal string
        /// equality, or -1 if none matches.
        /// </summary>
        public int GetIndexInArray(string[] Arr, string Data)
        {
            int index = -1;
            for (int i = 0; i < Arr.Length; i++)
            {
                if (Arr[i] == Data)
                {
                    index = i;
                }
            }
            return index;
        }
        /// <summary>
        /// Returns the last element whose trimmed text before the first "（" equals the trimmed
        /// PersonName, or "" when nothing matches. Callers therefore get an empty string for a
        /// missing key and compare it like any other line.
        /// </summary>
        public string GetDataByPersonName(string[] Arr, string PersonName)
        {
            string returndata = "";
            for (int i = 0; i < Arr.Length; i++)
            {
                string Sname = Arr[i].Split('（')[0];
                if (Sname.Trim() == PersonName.Trim())
                {
                    returndata = Arr[i];
                }
            }
            return returndata;
        }
        /// <summary>
        /// 获得历史轨迹表格数据
        /// </summary>
        /// <param name="B00"></param>
        /// <param name="UnitType"></param>
        /// <param name="HistoryID"></param>
        /// <returns></returns>
        public DataTable GetHistoryInfo(string B00, string UnitType, string HistoryID)
        {
            // Selects the editTable value or values used to filter the BJJB61 edit log.
            string Table = "";
            if (UnitType == "RDZX")
            {
                Table = "BJJB63";
            }
            else if (UnitType == "SJ")
            {
                Table = "BJJB60";
            }
            else
            {
                // The embedded "','" splits this into two literals once it is placed inside IN
                // ('{1}'), giving IN ('BJJB64_Person','BJJB64_Unit').
                Table = "BJJB64_Person','BJJB64_Unit";
            }
            string HistorywhereStr = "";
            // An empty HistoryID selects rows whose isHistoryTable is NULL or empty; any other
            // value selects rows tagged with it. A null HistoryID takes the else branch, where
            // SqlText returns null and the concatenation yields "= ''", so it behaves like "".
            if (HistoryID == "")
            {
                HistorywhereStr = " and isNULL(isHistoryTable,'') = '' ";
            }
            else
            {
                HistorywhereStr = " and isnull(isHistoryTable,'') = '" + SqlText(HistoryID) + "' ";
            }
            // CONVERT style 102 formats the date as yyyy.mm.dd. Each text column is wrapped in
            // <span>. The raw edittime is also selected, so DISTINCT keeps separate edits made on
            // the same day and the ORDER BY below can use the full timestamp.
            string sql = @"
                    SELECT DISTINCT CONVERT(VARCHAR(12), t1.edittime, 102) AS editTime ,
                            '<span>'+t1.editA0101+'</span>' AS A0101,
                            '<span>'+t2.B0104 +'</span>' AS B0104,
                            '<span>'+t1.editinfo+'</span>' AS info ,
                            '<span>'+t1.editbefore+'</span>' AS beforeinfo,
                            '<span>'+t1.editafter+'</span>' AS afterinfo,
                            t1.edittime
                    FROM    BJJB61 t1
                            INNER JOIN B01 t2 ON t1.editB00 = t2.B00
                    WHERE   editB00 IN ('{0}') AND editTable IN ('{1}')  
            ";
            if (HistorywhereStr != "")
            {
                sql += HistorywhereStr;
            }
            // Newest edits come first.
            sql += " ORDER BY t1.edittime DESC ";
            // Formatting runs after the WHERE suffix is appended, so the whole statement goes
            // through string.Format once.
            sql = string.Format(sql, SqlText(B00), Table);
            return DataSource.ExecuteQuery(sql);
        }
        /// <summary>
        /// 获取同步历史轨迹信息
        /// </summary>
        /// <param name="B00"></param>
        /// <returns></returns>
        public DataTable GetHistoryInfoRDZX(string B00)
        {
            // Returns a table with no columns and no rows for any B00.
            return new DataTable();
        }
        /// <summary>
        /// 获得基本情况状况变化轨迹的表格数据
        /// </summary>
        /// <param name="B00"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public DataTable GetChangeInfo(string B00, string ID)
        {
            // ID is put into the SQL unquoted, as column names, so it must contain only \w
            // characters (letters, digits, underscore). Otherwise an empty table is returned.
            if (ID != null && !Regex.IsMatch(ID, @"^\w*$"))
            {
                return new DataTable();
            }
            string strTitle = "";
            // An ID not listed here still queries, with an empty title.
            switch (ID)
            {
                case "BJJB6042":
                    strTitle = "领导职数和机构编制情况";
                    break;
                case "BJJB6031":
                    strTitle = "现有人员";
                    break;
                case "BJJB6046":
                    strTitle = "空缺职位";
                    break;
                case "BJJB6047":
                    strTitle = "班子结构";
                    break;
                case "BJJB6043":
                    strTitle = "近三年到龄干部";
                    break;
                case "BJJB6045":
                    strTitle = "任职较长时间干部";
                    break;
                case "BJJB6037":
                    strTitle = "后备干部";
                    break;
                case "BJJB6044":
                    strTitle = "年度考核情况";
                    break;
            }
            // Columns follow the 01/02 pairing used by getDataTableSJ. For example, BJJB6042
            // yields before = BJJB604201 and after = BJJB604202.
            string strbefore = ID + "01";
            string strafter = ID + "02";
            string sql = @"
                select   B00, '{0}' as title,{1} as before,{2} as after,'{4}'as id from bjjb60 where b00 ='{3}'
            ";
            // Placeholders: {0} title, {1} before column, {2} after column, {3} escaped B00, {4}
            // ID echoed as a literal.
            sql = string.Format(sql, strTitle, strbefore, strafter, SqlText(B00), ID);
            return DataSource.ExecuteQuery(sql);
        }

        public DataTable GetRDZXChangeInfo(string B00, string ID)
        {
            // Same word-character check as GetChangeInfo, since ID becomes the before column.
            if (ID != null && !Regex.IsMatch(ID, @"^\w*$"))
            {
                return new DataTable();
            }
            string strTitle = "";
            string strAfter = "";
            switch (ID)
            {
                // Most IDs are already the 01 column and map to their 02 partner.
                case "BJJB630101":
                    strTitle = "单位（职数）";
                    strAfter = "BJJB630102";
                    break;
                case "BJJB630201":
                    strTitle = "现状";
                    strAfter = "BJJB630202";
                    break;
                case "BJJB630301":
                    strTitle = "空缺职位/超龄人员";
                    strAfter = "BJJB630302";
                    break;
                case "BJJB630401":
                    strTitle = "50岁左右及以下党员副职";
                    strAfter = "BJJB630402";
                    break;
                case "BJJB630501":
                    strTitle = "女干部";
                    strAfter = "BJJB630502";
                    break;
                case "BJJB630601":
                    strTitle = "党外干部";
                    strAfter = "BJJB630602";
                    break;
                case "BJJB630701":
                    strTitle = "满两届的党员干部及满三届的党外干部-政协";
                    strAfter = "BJJB630702";
                    break;
                // These IDs map to themselves, so before and after read the same column.
                case "BJJB6314":
                    strTitle = "分析研判";
                    strAfter = "BJJB6314";
                    break;
                case "BJJB6315":
                    strTitle = "调整优化方案";
                    strAfter = "BJJB6315";
                    break;
                case "BJJB6316":
                    strTitle = "备 注";
                    strAfter = "BJJB6316";
                    break;
                case "BJJB6308":
                    strTitle = "法院院长现状";
                    strAfter = "BJJB630802";
                    // ID is rewritten to the 01 column, so the before column and the returned id
                    // both use BJJB630801.
                    ID = "BJJB630801";
                    break;
                case "BJJB6311":
                    strTitle = "法院院长现状";
                    strAfter = "BJJB631102";
                    ID = "BJJB631101";
                    break;
            }
            string sql = @"
                select   B00, '{0}' as title,{1} as before,{2} as after,'{4}'as id from bjjb63 where b00 ='{3}'
            ";
            // ID serves both as the unquoted before column ({1}) and as an escaped literal ({4}).
            sql = string.Format(sql, strTitle, ID, strAfter, SqlText(B00), SqlText(ID));
            return DataSource.ExecuteQuery(sql);
        }
        /// <summary>
        /// 获得其他请详述变化轨迹的表格数据
        /// </summary>
        /// <param name="B00"></param>
        /// <param name="A00"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public DataTable GetQLDPersonChangeInfo(string B00, string A00, string ID)
        {
            // Rejects IDs that are not plain word characters, as in the other change-info methods.
            if (ID != null && !Regex.IsMatch(ID, @"^\w*$"))
            {
                return new DataTable();
            }
            string strTitle = "";
            string strAfter = "";
            switch (ID)
            {
                case "BJJB640501":
                    strTitle = "人员姓名";
                    strAfter = "BJJB640502";
                    break;
                case "BJJB640101":
                    strTitle = "现任职务";
                    strAfter = "BJJB640102";
                    break;
                case "BJJB640201":
                    strTitle = "出生年月/（ 岁）";
                    strAfter = "BJJB640202";
                    break;
                case "BJJB640301":
                    strTitle = "学历学位";
                    strAfter = "BJJB640302";
                    break;
                case "BJJB640401":
                    strTitle = "任现职时间";
                    strAfter = "BJJB640402";
                    break;
            }
            // The B00 column returns "A00|B00" as one composite key. Rows are filtered on both the
            // person (A00) and the unit (B00).
            string sql = @"
                select   CONVERT(NVARCHAR(200), A00)+'|'+CONVERT(NVARCHAR(200), B00) AS B00, '{0}' as title,{1} as before,{2} as after,'{4}'as id from BJJB64_Person where a00 ='{3}' AND B00='{5}'
            ";
            // Placeholder order differs from the other methods: {3} takes A00 and {5} takes B00.
            sql = string.Format(sql, strTitle, ID, strAfter, SqlText(A00), SqlText(ID), SqlText(B00));
            return DataSource.ExecuteQuery(sql);
        }
        /// <summary>
        /// 获得其他情况变化轨迹的表格数据
        /// </summary>
        /// <param name="B00"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public DataTable GetQLDChangeInfo(string B00, string ID)
        {
            // Same word-character check before ID is used as a column name.
            if (ID != null && !Regex.IsMatch(ID, @"^\w*$"))
            {
                return new DataTable();
            }
            string strAfter = "";
            string strTitle = "";
            switch (ID)
            {
                case "BJJB640601":
                    strAfter = "BJJB640602";
                    strTitle = "班子职数及空缺职位";
                    break;
                case "BJJB640701":
                    strAfter = "BJJB640702";
                    strTitle = "年龄结构";
                    break;
                case "BJJB640801":
                    strAfter = "BJJB640802";
                    strTitle = "女干部";
                    break;
                case "BJJB640901":
                    strAfter = "BJJB640902";
                    strTitle = "党外和少数民族干部";
                    break;
                case "BJJB641001":
                    strAfter = "BJJB641002";
                    strTitle = "经历和专业结构";
                    break;
                // These columns hold a single value, so before and after are the same column.
                case "BJJB6411":
                    strAfter = "BJJB6411";
                    strTitle = "综合分析研判";
                    break;
                case "BJJB6412":
                    strAfter = "BJJB6412";
                    strTitle = "需要关注的问题";
                    break;
                case "BJJB6413":
                    strAfter = "BJJB6413";
                    strTitle = "备注";
                    break;
            }
            string sql = @"
                select   B00, '{0}' as title,{1} as before,{2} as after,'{4}'as id from BJJB64_Unit where B00 ='{3}'
            ";
            // Reads one BJJB64_Unit row per unit with the selected pair.
            sql = string.Format(sql, strTitle, ID, strAfter, SqlText(B00), SqlText(ID));
            return DataSource.ExecuteQuery(sql);
        }
        /// <summary>
        /// 人大政协确认修改
        /// </summary>
        /// <param name="B00"></param>
        /// <param name="ID"></param>
        /// <param name="isall"></param>
        public void ConfirmRDZXChangeInfo(string B00, string ID, bool isall)
        {
            // Uses the pattern year 年 month 日 with no leading zeros, so it contains no quote
            // characters for the tableTitle literal.
            string nowTime = DateTime.Now.ToString("yyyy年M月d日");
            string sql = "";
            string strAfter = "";
            // Maps each before column to its after partner, including the 03-to-04 pairs and the
            // 0801 and 1101 columns. An unlisted ID leaves strAfter empty.
            switch (ID)
            {
                case "BJJB630101":
                    strAfter = "BJJB630102";
                    break;
                case "BJJB630201":
                    strAfter = "BJJB630202";
                    break;
                case "BJJB630301":
                    strAfter = "BJJB630302";
                    break;
                case "BJJB630401":
                    strAfter = "BJJB630402";
                    break;
                case "BJJB630501":
                    strAfter = "BJJB630502";
                    break;
                case "BJJB630601":
                    strAfter = "BJJB630602";
                    break;
                case "BJJB630701":
                    strAfter = "BJJB630702";
                    break;
                case "BJJB630103":
                    strAfter = "BJJB630104";
                    break;
                case "BJJB630203":
                    strAfter = "BJJB630204";
                    break;
                case "BJJB630303":
                    strAfter = "BJJB630304";
                    break;
                case "BJJB630403":
                    strAfter = "BJJB630404";
                    break;
                case "BJJB630503":
                    strAfter = "BJJB630504";
                    break;
                case "BJJB630603":
                    strAfter = "BJJB630604";
                    break;
                case "BJJB630801":
                    strAfter = "BJJB630802";
                    break;
                case "BJJB631101":
                    strAfter = "BJJB631102";
                    break;
            }
            // The single-column path copies one before value into its after column for one unit.
            // The ID check applies only here, because ID is written unquoted into the SET clause.
            if (!isall)
            {
                if (ID != null && !Regex.IsMatch(ID, @"^\w*$"))
                {
                    return;
                }
                sql += " update BJJB63 SET {0}={1} WHERE B00='{2}'";
                sql = string.Format(sql, strAfter, ID, SqlText(B00));
            }
            else
            {
                // The bulk path reads B00 as a comma-separated list of unit ids and ignores ID.
                // Each id adds its own UPDATE, and an empty entry, as in "a,,b", adds one with B00
                // = ''.
                foreach (string unitId in B00.Split(','))
                {
                    // Copies seven 01 columns into their 02 partners and stamps tableTitle with
                    // today's date. The 0402 and 0702 lines are commented out in the SQL, so those
                    // after columns keep their values.
                    string unitSql = @"
                    UPDATE  BJJB63
                    SET     BJJB630102 = BJJB630101 ,
                            BJJB630202 = BJJB630201 ,
                            BJJB630302 = BJJB630301 ,
                            --BJJB630402 = BJJB630401 ,
                            BJJB630502 = BJJB630501 ,
                            BJJB630602 = BJJB630601 ,
                            --BJJB630702 = BJJB630701 ,
                            BJJB630802 = BJJB630801 ,
                            BJJB631102 = BJJB631101 ,
                            tableTitle = '{1}'
                    WHERE   B00 = '{0}';
                ";
                    unitSql = string.Format(unitSql, SqlText(unitId), nowTime);
                    sql += unitSql;
                }
            }
            // All the UPDATE statements are sent in one ExecuteNonQuery call.
            DataSource.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(string value)
        {
            // Doubles each single quote so the value stays inside a '...' literal, for example
            // O'Neil becoming O''Neil. A null input returns null, which string.Format renders as
            // empty text.
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
