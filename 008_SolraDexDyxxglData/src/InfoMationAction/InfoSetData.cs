/*
 * Represents one record of an information-set table and writes it to the database as dynamic SQL.
 * The caller sets TblCod, MainKey, an optional SecondKey and a list of "field=type=value" strings.
 * Group, SingleRecord and ProduceName are read from table-definition data on every access. Group
 * picks the key column (A00, B00 or D00), and SingleRecord decides whether rows are further told
 * apart by an ID column. ProduceName names a procedure that is executed with the main key after
 * each insert, update or delete. Errors inside the write methods are caught and show up only as a
 * false result.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using SolraDex.Dyxxgl.Data.Common;


namespace SolraDex.Dyxxgl.Data.InfoMationAction
{
    public class InfosetData
    {

        #region Attributes

        private string tblCod = "";
        public string TblCod
        {
            get { return tblCod; }
            set { tblCod = value; }
        }

        /// <summary>
        /// The getter reloads the value from s_InfsetDefineDAO on every read, so a value given to
        /// the setter is replaced at the next read.
        /// </summary>
        private Boolean blnSingleRecord = true;
        public Boolean SingleRecord
        {
            get
            {
                s_InfsetDefineDAO objInfsetDefineDAO = new s_InfsetDefineDAO();
                blnSingleRecord = objInfsetDefineDAO.IsSingleRecord(tblCod);
                return blnSingleRecord;
            }
            set { blnSingleRecord = value; }
        }

        private string strGroup = "";
        public string Group
        {
            get
            {
                // Group falls back to "A" when no definition is found for the table.
                strGroup = "A";
                s_InfsetDefineDAO objInfsetDefineDAO = new s_InfsetDefineDAO();
                s_InfsetDefine m_InfsetDefine = new s_InfsetDefine();
                m_InfsetDefine = objInfsetDefineDAO.Gets_InfsetDefine(tblCod);

                if (m_InfsetDefine != null)
                {
                    strGroup = m_InfsetDefine.GrpCod; ;
                }
                return strGroup;
            }
            set { strGroup = value; }
        }

        private string strProduceName = "";
        public string ProduceName
        {
            get
            {
                string strSQL;
                DataTable dtPName = null;
                DataRow drPName = null;
                strProduceName = "";

                if (tblCod != "")
                {
                    // Runs on every read of ProduceName. It returns an empty string when tblCod is
                    // empty or no procedure is mapped for the table.
                    strSQL = "select a.PName as ProduceName from s_ProduceList as a,JB_SystemID_ProduceList_R as b where a.ProduceID = b.ProduceID and a.TblName = '" + tblCod.Replace("'", "''") + "' and b.SystemID = '2000'";
                    dtPName = DataSource.ExecuteQuery(strSQL);

                    if (dtPName != null && dtPName.Rows.Count > 0)
                    {
                        drPName = dtPName.Rows[0];
                        strProduceName = drPName["ProduceName"].ToString();
                    }
                }
                return strProduceName;
            }
            set { strProduceName = value; }
        }

        private string strMainKey = "";
        public string MainKey
        {
            get { return strMainKey; }
            set { strMainKey = value; }
        }

        private string strSecondKey = "";
        public string SecondKey
        {
            get { return strSecondKey; }
            set { strSecondKey = value; }
        }

        /// <summary>
        /// Null until set; AddNewRecord and UpdateRecord return false without writing while it is
        /// null.
        /// </summary>
        private ArrayList objFldCodAndValueLst = null;
        public ArrayList FldCodAndValueLst
        {
            get { return objFldCodAndValueLst; }
            set { objFldCodAndValueLst = value; }
        }

        /// <summary>
        /// Filled by AddNewRecord with the GUID written to the RecordID column for multi-record
        /// tables.
        /// </summary>
        private string strnewrecordID = "";
        public string strNewRecordID
        {
            get { return strnewrecordID; }
            set { strnewrecordID = value; }
        }
        private string strwhere = "";
        public string strWhere
        {
            get { return strwhere; }
            set { strwhere = value; }
        }
        /// <summary>
        /// UpdateRecord sets this to its WHERE clause for multi-record tables.
        /// </summary>
        private string where = "";
        public string Where
        {
            get { return where; }
            set { where = value; }
        }
        #endregion

        #region 方法
        /// <summary>
        /// Returns true when a row with this main key, and for multi-record tables this ID, is
        /// found.
        /// </summary>
        public bool IsNotExist()
        {
            bool blnResult = false;
            string strSql = "";
            string strSqlWhere = "";
            string strPKeyValue = "";
            string strPGroup = Group.ToLower();

            if ((tblCod == "") || (strMainKey == ""))
            {
                return blnResult;
            }

            try
            {
                // Groups a and c both use A00, b uses B00, and any other group falls through to
                // D00.
                if ((strPGroup == "a") || (strPGroup == "c"))
                {
                    strPKeyValue = "A00";
                }
                else if (strPGroup == "b")
                {
                    strPKeyValue = "B00";
                }
                else
                {
                    strPKeyValue = "D00";
                }


                strSqlWhere = " where " + strPKeyValue + " = '" + strMainKey.Replace("'", "''") + "'";

                if (!SingleRecord)
                {
                    // A multi-record table with no SecondKey returns false without querying.
                    if ((strSecondKey ?? "") == "")
                    {
                        return blnResult;
                    }
                    else
                        strSqlWhere += " and Id = '" + strSecondKey.Replace("'", "''") + "'";
                }

                strSql = "select * from dbo." + QuoteName(tblCod) + strSqlWhere;


                DataTable objDTLst = null;

                objDTLst = DataSource.ExecuteQuery(strSql);
               

                if (objDTLst.Rows.Count > 0)
                {
                    blnResult = true;
                }
            }
            catch (Exception)
            {
            }
            // A failed query also ends here as false, the same result as no row found.
            return blnResult;
        }

        public bool AddNewRecord()
        {
            bool blnResult = false;
            string strSql = "";
            string strPKeyName = "";
            string strPKeyValue = "";
            string strPGroup = Group.ToLower();
            string strProdurceName = ProduceName.ToLower();
            string strWhereValue = string.Empty;
            string[] FldTypeValues = null;
            string tempString = string.Empty;
            ArrayList lstSQL = new ArrayList();


            // Returns false without writing when the table or main key is empty or no field list
            // has been set.
            if (!(tblCod != "" && strMainKey != "") || objFldCodAndValueLst == null)
            {
                return blnResult;
            }

            try
            {
                if ((strPGroup == "a") || (strPGroup == "c"))
                {
                    strPKeyName = "A00";
                }
                else if (strPGroup == "b")
                {
                    strPKeyName = "B00";
                }
                else
                {
                    strPKeyName = "D00";
                }

                strPKeyValue = "'" + strMainKey.Replace("'", "''") + "'";

                // Multi-record tables also get an ID and a RecordID. The ID is the next number for
                // this main key from Get_IDValue, and the RecordID is a fresh GUID kept in
                // strNewRecordID.
                if (!SingleRecord)
                {
                    strNewRecordID = Guid.NewGuid().ToString();
                    strPKeyName += ",ID,RecordID";
                    strPKeyValue += "," + Get_IDValue(tblCod, strMainKey).ToString() + ",'" + strNewRecordID + "'";
                }

                for (int i = 0; i < objFldCodAndValueLst.Count; i++)
                {
                    tempString = objFldCodAndValueLst[i].ToString();
                    // Each entry is "field=type=value", split into at most three parts so an '='
                    // in the value survives. For example, "name=C=Tom" gives column [name] and
                    // value 'Tom'. An entry with fewer than two '=' throws here, and the method
                    // returns false.
                    FldTypeValues = tempString.Split(new char[] { '=' }, 3);
                    if (FldTypeValues[0] != "")
                    {
                        strPKeyName = strPKeyName + "," + QuoteName(FldTypeValues[0]);
                        strPKeyValue = strPKeyValue + "," + GetTypeValue(FldTypeValues[1], FldTypeValues[2]);
                    }
                }

                strSql = "Insert into dbo." + QuoteName(tblCod) + " (" + strPKeyName + ") values (" + strPKeyValue + ")";

                lstSQL.Add(strSql);
                // The insert and the procedure call are joined with "\n;\n" and sent as one batch;
                // lstSQL only counts them.
                strWhereValue = strWhereValue + strSql + "\n;\n";
                if (strProdurceName != "")
                {
                    // The procedure name comes lowercased from ProduceName and gets the main key
                    // as its only argument.
                    strSql = "execute " + strProdurceName + "  '" + strMainKey.Replace("'", "''") + "'";
                    lstSQL.Add(strSql);
                    strWhereValue = strWhereValue + strSql + "\n;\n";

                }
                if (lstSQL.Count > 0)
                {
                    DataSource.ExecuteNonQuery(strWhereValue);
                }
                // True means the batch was sent without an exception; the affected row count is
                // not checked.
                blnResult = true;
            }
            catch (Exception)
            {
            }
            return blnResult;
        }


        public bool DeleteRecord()
        {
            bool blnResult = false;
            string strSqlWhere = "";
            string strGroup = Group.ToLower();
            string strProdurceName = ProduceName.ToLower();
            string strSql = "";
            ArrayList lstSQL = new ArrayList();

            if (tblCod == "" || strMainKey == "")
            {
                return blnResult;
            }

            try
            {
                if ((strGroup == "a") || (strGroup == "c"))
                {
                    strSqlWhere = " where A00 = '" + strMainKey.Replace("'", "''") + "'";
                    strSql = "delete from dbo." + QuoteName(tblCod) + " where A00 = '" + strMainKey.Replace("'", "''") + "'";
                }
                else if (strGroup == "b")
                {
                    strSqlWhere = " where B00 = '" + strMainKey.Replace("'", "''") + "'";
                }
                else
                {
                    strSqlWhere = " where D00 = '" + strMainKey.Replace("'", "''") + "'";
                }

                // Single-record tables delete every row of the main key, while multi-record tables
                // narrow the delete to SecondKey.
                if (!SingleRecord)
                {
                    strSqlWhere = strSqlWhere + " and ID = '" + strSecondKey.Replace("'", "''") + "'";
                }
                strSql = "delete from dbo." + QuoteName(tblCod) + strSqlWhere;
                lstSQL.Add(strSql);
                if (strProdurceName != "")
                {
                    strSql = "execute " + strProdurceName + "  '" + strMainKey.Replace("'", "''") + "'";
                    lstSQL.Add(strSql);
                }
                if (lstSQL.Count > 0)
                {
                    // Unlike insert and update, the delete and the procedure call are handed to
                    // DataSource.ExecuteNonQueryLst as a list.
                    DataSource.ExecuteNonQueryLst(ref lstSQL);
                }
                blnResult = true;
            }
            catch (Exception)
            {
            }
            return blnResult;
        }

        public bool UpdateRecord()
        {
            bool blnResult = false;
            string strWhereValue =string.Empty;
            string strSqlWhere = "";
            string strPGroup = Group.ToLower();
            string strProdurceName = ProduceName.ToLower();
            string strFldSql = "";

            string[] FldTypeValues = null;
            string tempString = string.Empty;

            ArrayList lstSQL = new ArrayList();

            if (!(tblCod != "" && strMainKey != "") || objFldCodAndValueLst == null)
            {
                return blnResult;
            }

            try
            {
                if ((strPGroup == "a") || (strPGroup == "c"))
                {
                    strSqlWhere = " where A00 = '" + strMainKey.Replace("'", "''") + "'";
                }
                else if (strPGroup == "b")
                {
                    strSqlWhere = " where B00 = '" + strMainKey.Replace("'", "''") + "'";
                }
                else
                {
                    strSqlWhere = " where D00 = '" + strMainKey.Replace("'", "''") + "'";
                }

                if (!SingleRecord)
                {
                    strSqlWhere += " and ID = '" + strSecondKey.Replace("'", "''") + "'";
                    Where = strSqlWhere;
                }


                for (int i = 0; i < objFldCodAndValueLst.Count; i++)
                {
                    tempString = objFldCodAndValueLst[i].ToString();
                    FldTypeValues = tempString.Split(new char[] { '=' }, 3);
                    if (FldTypeValues[0] != "")
                    {
                        // Builds "[f1] = v1,[f2] = v2"; entries with an empty field name are
                        // skipped.
                        if (strFldSql == "")
                        {
                            strFldSql = QuoteName(FldTypeValues[0]) + " = " + GetTypeValue(FldTypeValues[1], FldTypeValues[2]);
                        }
                        else
                        {
                            strFldSql = strFldSql + "," + QuoteName(FldTypeValues[0]) + " = " + GetTypeValue(FldTypeValues[1], FldTypeValues[2]);
                        }
                    }

                }

                string strSql = "update dbo." + QuoteName(tblCod) + "  set " + strFldSql + " " + strSqlWhere;
                lstSQL.Add(strSql);
                if (strProdurceName != "")
                {
                    strSql = "execute " + strProdurceName + "  '" + strMainKey.Replace("'", "''") + "'";
                    lstSQL.Add(strSql);
                }
                if (lstSQL.Count > 0)
                {

                    for (int i = 0; i < lstSQL.Count; i++)
                    {
                        // Statements are joined with " \n;\n " and sent as one batch.
                        strWhereValue = strWhereValue + lstSQL[i] + " \n;\n ";
                    }
                    DataSource.ExecuteNonQuery(strWhereValue);
                }

                blnResult = true;
            }
            catch (Exception)
            {
            }
            return blnResult;
        }

        public string GetTypeValue(string strType, string strValue)
        {
            string strResult = "";

            // A value of "null" in any case becomes SQL null, whatever the type.
            if (strValue.ToLower() == "null")
            {
                strResult = strValue.ToLower();
                return strResult;
            }
            strType = strType.ToUpper();

            // For types D, I, L and R a blank value gives null and anything else is quoted, so
            // ("I"," ") gives null and ("I","5") gives '5'.
            if ((strType == "D") || (strType == "I") || (strType == "L") || (strType == "R"))
            {
                if (strValue.Trim() == "")
                {
                    strResult = "null";
                }
                else
                {
                    strResult = "'" + strValue.Replace("'", "''") + "'";
                }
            }
            else if (strType == "B")
            {
                // Type B maps "1" or "true" (trimmed, any case) to 1, and everything else, blank
                // included, to 0.
                if ((strValue.Trim() == "1") || (strValue.Trim().ToLower() == "true"))
                {
                    strResult = "1";
                }
                else
                {
                    strResult = "0";
                }
            }
            else if (strType == "T")
            {
                if (strValue.Trim() != "")
                {
                    strResult = "'" + strValue.Replace("'", "''") + "'";
                }
                else
                {
                    strResult = "null";
                }
            }
            else if (strType == "G")
            {
                if (strValue.Trim() != "")
                {
                    strResult = "'" + strValue.Replace("'", "''") + "'";
                }
                else
                {
                    strResult = "null";
                }
            }
            else
            {
                // Any other type is always quoted, so a blank value is written as '' rather than
                // null.
                strResult = "'" + strValue.Replace("'", "''") + "'";
            }
            return strResult;
        }
        /// <summary>
        /// 获取ID的值
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="personId"></param>
        /// <returns></returns>
        public int Get_IDValue(string tableName, string personId)
        {
            // Empty or null arguments fall back to TblCod and MainKey. An empty TblCod is in turn
            // set from tableName, so Group reads that table's definition.
            if ((tableName ?? "") == "")
            {
                tableName = TblCod;
            }
            if ((personId ?? "") == "")
            {
                personId = MainKey;
            }
            if ((TblCod ?? "") == "")
            {
                TblCod = tableName;
            }

            string strPtype = Group.ToLower();
            string strPkeyName = "A00";
            if ((strPtype == "a") || (strPtype == "c"))
            {
                strPkeyName = "A00";
            }
            else if (strPtype == "b")
            {
                strPkeyName = "B00";
            }
            else
            {
                strPkeyName = "D00";
            }

            // The next ID is the highest ID for this key plus 1, or 1 when the key has no rows;
            // IDs 1, 2 and 5 give 6.
            string stuSql = "select isnull(max([ID]),0)+1 as Id from " + QuoteName(tableName) + " where " + strPkeyName + " = '" + personId.Replace("'", "''") + "'";
            DataTable dt = DataSource.ExecuteQuery(stuSql);

            string strID = dt.Rows[0]["Id"].ToString();
            int iID = int.Parse(strID);
            return iID;
        }

        private static string QuoteName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        #endregion

    }
}
