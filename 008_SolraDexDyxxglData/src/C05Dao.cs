/*
 * Reads and writes duty records in the C05 table. The two lookups build SQL that joins C05 to A01
 * and to code tables, keep rows with C0524 equal to '1' for one organization, and return a
 * DataTable, or null when an argument is empty. SaveEditInformation parses a packed string into
 * one record per ':' segment and turns each field into a name=type=value pair. For each record it
 * decides between update and insert, using the given id or IsNotExistDuty, and writes through
 * InfosetData. It collects log data for every record and sends it to
 * ObbevikCommon.obbevikWithPerson in one call at the end.
 */
using System.Data;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.Dyxxgl.Data.InfoMationAction;
using System;
using System.Collections;
using System.Text.RegularExpressions;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.Dyxxgl.Data
{
    /// <summary>
    /// 任职情况表数据库交互类
    /// </summary>
    public class C05Dao
    {
        /// <summary>
        /// 根据组织机构ID和岗位取得在任人员任职情况
        /// </summary>
        /// <param name="strOrganID">组织机构ID</param>
        /// <param name="strC0504">岗位代码</param>
        public DataTable GetC05_DutyByOrganID(string strOrganID, string strC0504)
        {
            // An empty or null argument returns null rather than an empty table, so callers must
            // check for null before reading Rows.
            if (strOrganID == "" || strOrganID == null)
            {
                return null;
            }
            if (strC0504 == "" || strC0504 == null)
            {
                return null;
            }
            string strsql;
            // Left joins keep C05 rows even when the person or code row is missing; IsNull turns
            // missing captions into ''. Style 21 cut to varchar(10) gives dates as yyyy-mm-dd, and
            // rows are sorted by BJXC0502.
            strsql = "select a01.a00,a01.a0101 as a0101," +
                "IsNull(partymana_BJXA0112.dmcpt,'') as BJXA0112," +
                "dbo.TinyintToChar(C0511) as C0511," +
                "convert(varchar(10),C0514,21) as C0514," +
                "IsNull(ZB11_C0507.DmCpt,'') as C0507,C05.ID as ID " +
                "from C05  left join A01 on C05.A00 = A01.A00 " +
                "left join partymana as partymana_BJXA0112 on A01.BJXA0112 = partymana_BJXA0112.DmCod " +
                "left join ZB11 as ZB11_C0507 on C05.C0507 = ZB11_C0507.DmCod " +
                "where C05.C0524 = '1' and C05.C0501B = '" + EscapeSql(strOrganID) + "' " +
                "and C05.C0504 = '" + EscapeSql(strC0504) + "' order by C05.BJXC0502";
            return DataSource.ExecuteQuery(strsql);
        }

        /// <summary>
        /// 根据组织机构ID取得在任人员任职情况
        /// </summary>
        /// <param name="strOrganID">组织机构ID</param>
        public DataTable GetC05_DutyByOrganID(string strOrganID)
        {
            if (strOrganID == "" || strOrganID == null)
            {
                return null;
            }
            string strsql;
            // Besides the fields of the two-argument overload, this adds the C0504 caption and
            // code, the C0507 code, the BJXC0503 date, and a constant C05_Add column holding '在任'
            // on every row.
            strsql = "select a01.a00,a01.a0101 as a0101," +
                "IsNull(partymana_BJXA0112.dmcpt,'') as BJXA0112," +
                "IsNull(KZ27_C0504.dmcpt,'') as C0504," +
                "IsNull(KZ27_C0504.dmcod,'') as C0504_ID," +
                "dbo.TinyintToChar(C0511) as C0511," +
                "convert(varchar(10),C0514,21) as C0514," +
                "IsNull(ZB11_C0507.DmCpt,'') as C0507," +
                "IsNull(ZB11_C0507.DmCod,'') as C0507_ID," +
                "convert(varchar(10),BJXC0503,21) as BJXC0503," +
                "C05_Add = '在任'," +
                "C05.ID as ID " +
                "from C05  left join A01 on C05.A00 = A01.A00 " +
                "left join partymana as partymana_BJXA0112 on A01.BJXA0112 = partymana_BJXA0112.DmCod " +
                "left join KZ27 as KZ27_C0504 on C05.C0504 = KZ27_C0504.DmCod " +
                "left join ZB11 as ZB11_C0507 on C05.C0507 = ZB11_C0507.DmCod " +
                "where C05.C0524 = '1' and C05.C0501B = '" + EscapeSql(strOrganID) + "' order by C05.BJXC0502";
            return DataSource.ExecuteQuery(strsql);
        }


        /// <summary>
        /// 保存人员任职编辑页面中输入的信息
        /// 形如：id=1,c0504=...:id=2,c0504=...
        /// </summary>
        /// <param name="strInfomation"></param>
        /// <param name="tableId"></param>
        public void SaveEditInformation(string strInfomation, string tableId)
        {
            // The input holds records separated by ':' and fields written as key=value separated
            // by ','. So a value that contains ':' or ',' will split the record in the wrong
            // place. Empty input saves nothing and writes no log entry.
            if (strInfomation != "")
            {
                //id
                string strA00 = "";
                //记录ID
                string strID = "";
                //可变字段集合
                string strPair = "";
                //字段类型
                string strFldType = "";
                //已存在任职记录的ID
                string strNewDutyID = "";
                //组织机构ID
                string strOrgID = "";
                //岗位名称
                string strDutyID = "";
                //任职时间
                string strInTime = "";
                string strC0517 = "";
                string strIsAge = "";
                string strOutTime = "";
                int intIsAge = 0;
                bool blnIsNotExist = false;

                // Empty segments, for example from a trailing ':', are skipped below, but each
                // still keeps a slot in the log arrays.
                string[] a = strInfomation.Split(':');    // 整条数据记录
                string w_ids = "";   // 处理完毕的记录IDs
                // 用来进行日志信息的记录
                string w_tableIds = "";  // 记录的tableid
                // With one operation per record, each record i owns slot i of w_handleTypes and
                // w_namesForLog; the slots of skipped segments stay at their default values.
                int w_oprRecordCount = 1;
                SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] w_handleTypes
                     = new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[a.Length * w_oprRecordCount];
                // 每条记录的名称
                string[] w_namesForLog = new string[a.Length];
                for (int i = 0; i < a.Length; i++)
                {
                    if (a[i] != "")
                    {
                        // Per-record values are reset here so they do not carry over between
                        // records. strA00 is not reset, so a record without a00, b00 or d00 keeps
                        // the key of the previous record.
                        ArrayList al = new ArrayList();
                        InfosetData id = new InfosetData();
                        s_FieldsDefineDao fd = null;
                        strNewDutyID = "";
                        strID = "";
                        strOrgID = "";
                        strDutyID = "";
                        strInTime = "";
                        strC0517 = "";
                        strIsAge = "";
                        strOutTime = "";
                        blnIsNotExist = false;
                        string[] b = a[i].Split(',');
                        for (int j = 0; j < b.Length; j++)
                        {
                            // a00, b00 and d00 are all accepted as the main key, and field names
                            // are matched case-insensitively. Split('=')[1] keeps only the text up
                            // to the next '=' and throws when a field has no '='.
                            if (b[j].ToString().Split('=')[0].ToLower() == "a00" || b[j].ToString().Split('=')[0].ToLower() == "b00" || b[j].ToString().Split('=')[0].ToLower() == "d00")
                            {
                                strA00 = b[j].ToString().Split('=')[1];
                            }
                            else if (b[j].ToString().Split('=')[0].ToLower() == "id")
                            {
                                strID = b[j].ToString().Split('=')[1];
                            }
                            else if (b[j].ToString().Split('=')[0].ToLower() == "c0501b")
                            {
                                strOrgID = b[j].ToString().Split('=')[1];
                                // A value containing CJK characters is treated as an organization
                                // name and turned into its id through Organ.GetIDByOrgName; any
                                // other value is used as the id.
                                if (System.Text.RegularExpressions.Regex.IsMatch(strOrgID, @"[\u4e00-\u9fa5]"))
                                {
                                    strOrgID = new Organ().GetIDByOrgName(strOrgID);
                                }
                            }
                            else if (b[j].ToString().Split('=')[0].ToLower() == "c0504")
                            {
                                strDutyID = b[j].ToString().Split('=')[1];
                            }
                            else if (b[j].ToString().Split('=')[0].ToLower() == "c0514")
                            {
                                strInTime = b[j].ToString().Split('=')[1];
                            }
                            else if (b[j].ToString().Split('=')[0].ToLower() == "bjxc0503")
                            {
                                strOutTime = b[j].ToString().Split('=')[1];
                                // An out time is stored only when it is non-empty, but strOutTime
                                // also controls C0524 further down.
                                if (strOutTime != "")
                                {
                                    strPair = "BJXC0503=T=" + strOutTime;
                                    al.Add(strPair);
                                }
                            }
                            else if (b[j].ToString().Split('=')[0].ToLower() == "c0511")
                            {
                                //处理脱产类型
                                if (b[j].ToString().Split('=')[1].ToLower() == "是" || b[j].ToString().Split('=')[1].ToLower() == "专职")
                                {
                                    strPair = "C0511=B=1";
                                }
                                else
                                {
                                    strPair = "C0511=B=0";
                                }
                                al.Add(strPair);
                            }
                            else
                            {
                                // Unknown fields are typed through the field definitions for
                                // tableId and written as name=type=value. The name is
                                // lower-cased.
                                fd = new s_FieldsDefineDao();
                                strFldType = fd.GetFieldType(tableId, b[j].ToString().Split('=')[0].ToLower());
                                // Other fields get their type from the field definitions of
                                // tableId. Splitting with a count of 2 keeps any '=' inside the
                                // value, so "note=a=b" stores the value "a=b".
                                strPair = b[j].ToString().Split('=')[0].ToLower() + "=" + strFldType + "=" + b[j].ToString().Split(new char[] { '=' }, 2)[1];
                                al.Add(strPair);
                            }
                        }
                        // A non-empty id means an edit of that record. Without one, an active
                        // record for the same person, organization and duty is searched for, and
                        // if found it is updated instead of adding a duplicate.
                        if (strID != null && strID != "")
                        {
                            blnIsNotExist = true;
                        }
                        else
                        {
                            //判断任职关系是否存在
                            blnIsNotExist = IsNotExistDuty(strA00, strOrgID, strDutyID, ref strNewDutyID, ref strC0517, ref strIsAge);
                        }


                        if (blnIsNotExist == true)
                        {
                            // On the update path C0514, C0501B and C0504 are always written, even
                            // when they are empty.
                            strPair = "C0514=T=" + strInTime;
                            al.Add(strPair);
                            strPair = "C0501B=C=" + strOrgID;
                            al.Add(strPair);
                            strPair = "C0504=C=" + strDutyID;
                            al.Add(strPair);

                            // When no id was supplied, the id of the matched existing record
                            // becomes the second key.
                            if (strID == "")
                            {
                                //如果记录已存在，则把读出的ID赋值给strID
                                strID = strNewDutyID;
                            }
                            // strC0517 holds the matched record's C0517 or C0514. If the new start
                            // year is later, C0521 counts up: "" or "1" becomes "2" and "3"
                            // becomes "4". For example, 2019-05-01 followed by 2021-03-01 gives
                            // "2"; a same-year date clears both. When an id was supplied, no
                            // lookup ran, so strC0517 is empty and nothing is added.
                            if (strInTime != "" && strC0517 != "")
                            {
                                // DateTime.Parse throws on an unreadable date. Earlier records
                                // have already been passed to InfosetData, and the log call at the
                                // end is not reached.
                                DateTime dtNewInTime = DateTime.Parse(strInTime);
                                DateTime dtNewOutTime = DateTime.Parse(strC0517);
                                if (dtNewInTime.Year > dtNewOutTime.Year)
                                {
                                    if (strIsAge == "" || strIsAge == "1")
                                    {
                                        strIsAge = "2";
                                    }
                                    else
                                    {
                                        intIsAge = int.Parse(strIsAge) + 1;
                                        strIsAge = intIsAge.ToString();
                                    }
                                }
                                else
                                {
                                    strC0517 = "";
                                    strIsAge = "";
                                }
                            }
                            else
                            {
                                strC0517 = "";
                                strIsAge = "";
                            }
                            if (strC0517 != "")
                            {
                                strPair = "C0517=T=" + strC0517;
                                al.Add(strPair);
                            }
                            if (strIsAge != "")
                            {
                                strPair = "C0521=I=" + strIsAge;
                                al.Add(strPair);
                            }

                        }
                        else
                        {
                            // On the insert path, organization, duty and start time are always
                            // added in this order.
                            strPair = "C0501B=C=" + strOrgID;
                            al.Add(strPair);
                            strPair = "C0504=C=" + strDutyID;
                            al.Add(strPair);
                            strPair = "C0514=T=" + strInTime;
                            al.Add(strPair);
                        }
                        // A past out time sets C0524 to '0', and a future one sets nothing.
                        // Without an out time only inserts set '1', so an update leaves C0524 as
                        // it was.
                        if (!string.IsNullOrEmpty(strOutTime))
                        {
                            if (DateTime.Parse(strOutTime) < DateTime.Now)
                            {
                                strPair = "C0524=C=0";
                                al.Add(strPair);
                            }
                        }
                        else
                        {
                            if (!blnIsNotExist)
                            {
                                strPair = "C0524=C=1";
                                al.Add(strPair);
                            }
                        }
                        // InfosetData receives the table, the person key, the record key and the
                        // collected pairs; it decides how the pairs are written.
                        id.TblCod = tableId;
                        id.MainKey = strA00;
                        id.SecondKey = strID;
                        id.FldCodAndValueLst = al;
                        if (blnIsNotExist)
                        {//update
                            id.UpdateRecord();
                            // 日志信息
                            if (!id.SingleRecord)
                            {
                                // 如果不是单记录表，
                                w_ids += ObbevikCommon.getKeys("recordid", tableId, id.Where, "", 3) + ",";
                            }
                            else
                            {
                                w_ids += strA00 + ",";
                            }
                            w_tableIds += tableId + ",";
                            w_namesForLog.SetValue(id.ProduceName + " '" + strA00 + "'", i);
                            w_handleTypes[i] = EnumCommon.HandleTypes.Edit;
                        }
                        else
                        {
                            id.AddNewRecord();
                            // 日志信息
                            if (!id.SingleRecord)
                            {
                                // 如果不是单记录表，
                                w_ids += id.strNewRecordID + ",";
                            }
                            else
                            {
                                w_ids += strA00 + ",";
                            }
                            w_tableIds += tableId + ",";
                            w_namesForLog.SetValue(id.ProduceName + " '" + strA00 + "'", i);
                            w_handleTypes[i] = EnumCommon.HandleTypes.Add;
                        }
                    }
                }
                // Logs all records in one call; w_ids and w_tableIds end with a trailing comma.
                ObbevikCommon.obbevikWithPerson(w_ids, w_tableIds, w_namesForLog, w_handleTypes);
            }
        }

        /// <summary>
        /// 检查该任职信息是否存在
        /// </summary>
        public bool IsNotExistDuty(string strA00, string strOrgID, string DutyID, ref string strID, ref string strC0517, ref string strC0521)
        {
            // Returns true when a matching record with C0524 equal to '1' exists, despite its
            // name. Only the first row is used when there are several.
            bool blnIsNotExist = false;
            string strsql = "";
            strC0517 = "";
            strC0521 = "";
            strsql = "select ID,C0514,C0517,C0521 from C05  where A00 = '" + EscapeSql(strA00) + "' and C0501B = '" + EscapeSql(strOrgID) + "' and C0504 = '" + EscapeSql(DutyID) + "' and C0524 = '1'";
            DataTable dt = null;

            dt = DataSource.ExecuteQuery(strsql);
            if (dt.Rows.Count > 0)
            {
                // The out parameters are cleared first and strID is set only on a match. strC0517
                // falls back to C0514 when C0517 is empty, and C0521 is copied only when C0517 has
                // a value.
                if (dt.Rows[0]["C0517"].ToString() != "")
                {
                    strC0517 = dt.Rows[0]["C0517"].ToString();
                }
                else
                {
                    strC0517 = dt.Rows[0]["C0514"].ToString();
                }
                if (dt.Rows[0]["C0517"].ToString() != "")
                {
                    strC0521 = dt.Rows[0]["C0521"].ToString();
                }
                strID = dt.Rows[0]["ID"].ToString();
                blnIsNotExist = true;
            }
            return blnIsNotExist;
        }

        private static string EscapeSql(string value)
        {
            // Doubles single quotes so person, organization and duty values stay inside their
            // quoted SQL literals; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
